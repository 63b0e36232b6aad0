/*
 * Status guard skill: on action it ends the card's action, passes the skill's attribute bits and
 * both skill parameters to DeckManager to set up the guard, then ends the skill cut-in.
 */
using UnityEngine;
using System.Collections;

/**
* スキル:ステータス防御
*/
public partial class Card : Character {
	class SpecialSkill_StatusGuard : SpecialSkill_Recover {
		public SpecialSkill_StatusGuard(Card card) : base(card) {
		}
			
		protected override void OnAction() {
			// 行動終了
			EndAction();
			
			DeckManager.GetInstance().SetupStatusGuard(this.MakeAttributeBit(), this.SSParam, this.SSParam2);

			// スキルアクションカットイン終了
			_card.OnYieldActionInCard();
		}

		public override IEnumerator OnYieldAction() {
			// Each sound is skipped if it is already playing, so repeated triggers do not stack
			// it.
			if (SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Composition) == false) {
				SoundManager.GetInstance().PlaySE (SoundManager.SE.Composition, 3, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}

			// The second sound starts 1.4 seconds after the first.
			yield return new WaitForSeconds(1.4f);

			if (SoundManager.GetInstance ().IsPlayingSE (SoundManager.SE.Evolution) == false) {
				SoundManager.GetInstance().PlaySE (SoundManager.SE.Evolution, 4, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}
		}
	}
}
