/*
 * Revives or heals every other card in the deck and then makes the casting card take damage equal
 * to its own health. SetupHealLine draws heal lines only to cards matching the skill's attribute
 * mask. OnAction acts on every other card with parameters, whatever its attribute. After the loop
 * it completes all resurrections together and syncs state in defender or two-player co-op games.
 */
using UnityEngine;
using System.Collections.Generic;

//リザレクション
class SpecialSkill_Kerplunk : SpecialSkill_Recover
{
	public SpecialSkill_Kerplunk(Card card) : base(card)
	{
	}

	///HEALのラインを生成
	protected override void SetupHealLine()
	{
		int attr = MakeAttributeBit();
		List<Card> cards = DeckManager.GetInstance().GetCardList();
		
		foreach(Card obj in cards){
			if(obj == this._card) continue;
			if(obj.param == null) continue;
			//属性フィルタ
			if(( 1 << obj.param.attr & attr ) == 0) continue;
			
			_heals.Add( CreateHealLine( obj , attr , 200f ));
		}
	}
	
	
	protected override void OnAction()
	{
		//終了
		EndAction();

		int count = 0;
		List<Card> cards = DeckManager.GetInstance().GetCardList();

		foreach (Card obj in cards) {
			if (obj == this._card) continue;
			if (obj.param == null) continue;

			if (obj.IsDead()) {
				// 蘇生処理

				// スティールがかかっている場合は
				// スティールの状態を解除する（特殊技SSスティール状態）
				obj.DestroyBuff(Card.BuffType.SSSteal, true);

				// hpを最大値に戻す
				obj.param.ResetHpMax ();

				// setup recovery value
				int res_param = SSParam;
				// Percent mode scales the revived card's health after the reset: health 2000 with
				// SSParam 50 gives 1000.
				if (_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT) {
					res_param = (int)((int)obj.param.health * (SSParam / 100.0f));
				}


				// 再生
				GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_raise"));
				effect.transform.parent = obj.transform;
				effect.transform.localPosition = new Vector3(0.0f, 0.0f, -1f);
				effect.transform.localScale = Vector3.one;
				effect.transform.rotation = obj.transform.rotation;

				// 回復描画処理(blend, font)
				obj.PlayHealFlash();
				obj.AddRecoverFont(res_param);

				// set stock
				obj.SetResurrection (res_param);

			} else {
				//全体回復
				DeckManager.GetInstance().Recover( obj, this._card.param.spSkillData.paramType,  SSParam , 31, true );
			}

			// count includes revived and healed cards alike, and the recovery sound plays if at
			// least one was processed.
			count++;
		}

		// 蘇生演出シンクロ
		DeckManager.GetInstance().OnCompleteResurrectionAll();

		if(GameManager.GetInstance().IsDefender()){
			QuizManager.GetInstance().SyncMyInfo(false);
		}
		else if (GameManager.GetInstance().IsCoop2P()) {
			QuizManager.GetInstance().SyncMyInfo_Coop2P();
		}

		if (count > 0) {
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Recovery);
		}
	}

	protected override void OnReturn()
	{
		//道連れ
		_card.AddDamage(_card.GetAttr(),(int)_card.param.health,true,true,null,false,false,true,false,true);
	}
}
