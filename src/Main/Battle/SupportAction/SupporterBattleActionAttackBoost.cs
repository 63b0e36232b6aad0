/*
 * After the delay, plays the bundle animation if there is one and waits for its callback. It then
 * registers a special attack boost on DeckManager from the skill's attribute bits and params, and
 * calls onEnd one second later.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionAttackBoost : SupporterActionBase {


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

		/// 特攻セット
		SkillData	skill		= Param.skillData;
		
		EL_Singleton<DeckManager>.GetInstance().SetupSpecialAttackBoost(
			skill.MakeAttributeBit(),
			skill.param,
			skill.paramType,
			skill.MakeAttributeBit(),
			skill.param3,
			false
		);

		yield return new WaitForSeconds(1.0f);
		if (onEnd != null) { onEnd(); }
	}

}
