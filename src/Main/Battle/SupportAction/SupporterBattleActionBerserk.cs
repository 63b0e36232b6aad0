/*
 * After the delay, plays the bundle animation and waits for its callback. It then reads the
 * berserk settings from the skill's param fields, passes them to SetupSpecialBerserk and waits 0.3
 * seconds before calling onEnd. The attribute bit mask from MakeAttributeBit is passed twice.
 * Param.skillData must be non-null, because it is read without a check.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionBerserk : SupporterActionBase {
		

	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		
		yield return new WaitForSeconds(delay);

		if (BundleCtrl != null) {

			// ズーム/アニメ
			bool isWait = true;
			BundleCtrl.Play(
				()=> { isWait = false; },
				false
			);
			while (isWait) { yield return null; }
		}

		/// 狂化セット
		SkillData	skillData		= Param.skillData;
		
		int targetAttr				= skillData.MakeAttributeBit();			// 対象属性
		int paramType				= skillData.paramType;					// Atkは パーセント　ConstDam 固定値
		int attackUpValue			= skillData.param;						// 加算値（パーセント値）
		int criticalRatio			= skillData.param2;						// 会心率
		int hpReduceRatio			= skillData.param3;						// 毎ターン(回復時)HP消費(-%)
		int turn					= skillData.param4;						// 持続ターン
		
		// 狂化セット
		EL_Singleton<DeckManager>.I.SetupSpecialBerserk(
			targetAttr, 
			attackUpValue, 
			paramType,					// Atkは パーセント　ConstDam 固定値
			targetAttr,
			turn,	
			criticalRatio, 
			hpReduceRatio,
			false
		);

		yield return new WaitForSeconds(0.3f);
		if (onEnd != null) { onEnd(); }
	}


}
