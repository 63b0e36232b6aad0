/*
 * After the delay and the bundle animation, registers a special guard on DeckManager once per
 * target card. The guard uses the skill's attribute bits, power, fixed-power type, duration and
 * param3, and onEnd is called one second later.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionGuard : SupporterActionBase {


	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		
		yield return new WaitForSeconds(delay);

		if (BundleCtrl != null) {

			// ズーム/アニメ
			bool isWait = true;
			BundleCtrl.Play(
				()=> { isWait = false; },
				true
			);
			while (isWait) { yield return 0; }
		}

		// 特殊ガードを付与
		SkillData	skill		= Param.skillData;
		
		for (int i = 0; i < Param.targetCardList.Length; ++i) {

			EL_Singleton<DeckManager>.GetInstance().SetupSpecialGuard(
				skill.MakeAttributeBit(),	// 対象ヘルパー
				skill.param,				// 威力
				skill.paramType,			// 威力固定
				skill.param2,				// 持続ターン
				skill.param3				// 錠前
			);
		}
		
		yield return new WaitForSeconds(1.0f);
		if (onEnd != null) { onEnd(); }
	}
}
