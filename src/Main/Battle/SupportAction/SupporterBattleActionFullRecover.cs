/*
 * After the delay and the bundle animation, applies up to three independent effects from the skill
 * data, then waits one second before calling onEnd. HP recovery runs when param is positive,
 * special status recovery when param2 is zero or more, and resurrection when param3 is positive.
 * For example, param 0, param2 -1 and param3 1 gives only the resurrection.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionFullRecover : SupporterActionBase {
	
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

		
		// 回復効果
		SkillData skill = Param.skillData;
		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
		
		// HP回復
		if (skill.param > 0) {
			
			deckMgr.RecoverParty(
				skill.paramType, skill.param, skill.MakeAttributeBit(), true
				);
		}
		
		// 特殊ステータス変化
		if (skill.param2 >= 0) {
			
			deckMgr.SetupSpecialRecoverStatus(skill.param2);
		}
		
		// 復活
		if (skill.param3 > 0) {
			
			deckMgr.Resurrection(
				skill.MakeAttributeBit(),
				skill.paramType,
				skill.param3,
				null
			);
		}
		
		
		yield return new WaitForSeconds(1.0f);
		if (onEnd != null) { onEnd(); }
	}
	
}
