/*
 * After the delay and bundle animation, sets up a special haste on DeckManager, with param2 = 1
 * turning on its fourth argument, then starts legend mode. A correct question that is not
 * unsettled goes through ActivateLegendModeByOtherProc; otherwise, including when QuizManager is
 * missing, SetupLegendMode(null) is used. The routine then polls until the legend effect finishes,
 * waits one second and calls onEnd.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionHaste : SupporterActionBase {
	
	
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

		/// 祝福セット
		SkillData skill = Param.skillData;
		
		DeckManager deckMng = EL_Singleton<DeckManager>.GetInstance();
		
		// 祝福セット
		deckMng.SetupSpecialHaste(
			null,
			skill.param,
			skill.MakeAttributeBit(),
			skill.param2 == 1 ? true : false,
			true
		);
		
		// レジェンドモードセット(相手の回答で発動しているかどうか)
		if (EL_Singleton<QuizManager>.GetInstance() != null && EL_Singleton<QuizManager>.GetInstance().IsUnsettledQuestion)
		{
			// 相手の回答で発動しているレジェンド
			deckMng.SetupLegendMode(null);
		}
		else if (EL_Singleton<QuizManager>.GetInstance() != null && EL_Singleton<QuizManager>.GetInstance().IsCorrectQuestion)
		{
			// 正解による発動のときは特別な処理を挟む
			deckMng.ActivateLegendModeByOtherProc();
		}
		else
		{
			
			deckMng.SetupLegendMode (null);
		}

		/// 演出中の場合は演出終了まで待つ
		while (EL_Singleton<DeckManager>.GetInstance().IsFinishEffectInvokeLegendMode() == false)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(1.0f);
		if (onEnd != null) { onEnd(); }
	}
}
