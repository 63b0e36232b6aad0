/*
 * Plays a haste special skill: it draws lines from the skill card to each eligible party member,
 * waits until every line finishes, then applies haste through DeckManager and may mark the caster
 * as charged. SetupAction builds the lines once. Action is polled until every Ball reports IsEnd,
 * then it destroys them, runs OnAction and sets a wait counter. The static IsSkillTarget checks on
 * its own whether a given card qualifies.
 */
using UnityEngine;
using System.Collections.Generic;

//ハイスト
class SpecialSkill_Haste : SpecialSkill_Base
{
	/// <summary>
	/// Set to null after teardown, so the cleanup block in Action runs only once.
	/// </summary>
	protected List<Ball> m_balls = new List<Ball>();

	//スキル発動位置を保持しとく
	private Vector3 m_skillCardPos;

	public SpecialSkill_Haste(Card card) : base(card)
	{
		// Captured at construction; used later as the end of the self line and as the position of
		// the charge effect.
		m_skillCardPos = card.transform.position;
	}

	///ボールラインを生成
	protected virtual void SetupBallLine()
	{
		// A card passes the attribute filter when its bit (1 << attr) is set in this mask. For
		// example, attr 2 gives bit 4; a mask of 5 gives 4 & 5 = 4, so the card is kept.
		int attr = MakeAttributeBit();
		List<Card> cards = null;
		// A single target is used only when a QuizManager exists; otherwise left/right neighbours,
		// otherwise the whole deck.
		if (SkillData.IsTargetPartyMemberSingle(this._card.param.spSkillData.target) && QuizManager.GetInstance() != null)
		{
			cards = new List<Card>();
			cards.Add(QuizManager.I.GetSkillSingleTarget());
		}
		else
		if (SkillData.IsTargetPartyMemberLeftRight(this._card.param.spSkillData.target))
		{
			cards = DeckManager.GetInstance().GetCardListLeftRight(this._card);
		}
		else
		{
			cards = DeckManager.GetInstance().GetCardList();
		}

		foreach(Card card in cards)
		{
			if(card == null)	continue;
			// The caster is skipped here and only gets a line through the SSParam2 check below.
			if(card == this._card) continue;
			if(card.param == null) continue;
			if(card.param.currentHp <= 0) continue;
			//属性フィルタ
			if(( 1 << card.param.attr & attr ) == 0) continue;

			//金枠スキル発動状態
			if (card.param.isSkillCharged) {
				continue;
			}

			m_balls.Add( CreateBallLine( card.transform.position , attr ));
		}

		//金枠スキル持ち＆発動
		//スキルレベルで効果発動決められるので、param2にしておく
		if (SSParam2 == 1) {
			m_balls.Add(CreateBallLine(m_skillCardPos, attr));
		}
	}
	///該当キャラへのボールラインを生成
	protected Ball CreateBallLine(Vector3 targetPos , int color_attr )
	{
		Ball ball = (Ball)GameObject.Instantiate(_card.ball);
		// The path runs from 200 units above the card object to the target.
		Vector3[] path = new Vector3[2]{
			_card.cardObject.transform.position + new Vector3(0f, 200f, 0f),
			targetPos
		};
		ball.Setup (4, path, SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "", null, null, false);
		// A zero scale hides the ball, so only its line is visible.
		ball.ball.transform.localScale = Vector3.zero;
		ball.line.transform.parent = _card.transform;
		ball.line.gameObject.SetActive (true);
		ball.line.SetColors(
			new Color(1f, 1f, 1f),
			kColorList [color_attr] );
		ball.line.SetWidth (100.0f, 50.0f);
		
		return ball;
	}
	
	///ボール実行処理直前
	protected override void SetupAction()
	{
		SetupBallLine();
	}
	///ボール実行
	protected override bool Action()
	{
		//終了判定
		bool isEnd = true;
		if(m_balls != null){
			foreach(Ball ball in m_balls){
				if(ball.IsEnd == false){
					isEnd = false;
					break;
				}
			}
		}
		// An empty list counts as finished at once.
		if(isEnd)
		{
			//破棄
			if(m_balls != null){
				foreach(Ball ball in m_balls){
					ball.Cleanup();
					UnityEngine.Object.Destroy(ball.gameObject);
				}
				m_balls.Clear();
				m_balls = null;
				OnAction();
				bool finish = DeckManager.GetInstance().SetupLegendMode(null); // 伝説演出の設定
				if (!finish) {
					// _counter is set here to 2 seconds without a legend effect, or 3 seconds with
					// one.
					_counter = 2.0f; // 伝説演出がなければ2秒待つ
				} else {
					_counter = 3.0f; // 伝説演出がセットされていたら3秒待つ
				}

			}
			return true;
		}
		return false;
	}

	///実行時の処理
	protected virtual void OnAction()
	{
		SkillData spSkill = _card.param.spSkillData;
		//setup
		int attr = MakeAttributeBit();

		// For HasteCharged the parameters shift by one: SSParam2 is the amount and SSParam3 is the
		// self/loop flag.
		int tmpParam = SSParam;
		bool loop = SSParam2 == 1;
		if (_card.GetSpSkillData().type == (int)SkillData.Type.HasteCharged) {
			tmpParam = SSParam2;
			loop = SSParam3 == 1;
		}

		if (SkillData.IsTargetPartyMemberSingle(spSkill.target) && QuizManager.GetInstance() != null)
		{
			DeckManager.GetInstance().SetupSpecialHaste( _card, QuizManager.I.GetSkillSingleTarget()
			                                            , spSkill, tmpParam, attr);
		}
		else if (SkillData.IsTargetPartyMemberLeftRight(spSkill.target))
		{
			DeckManager.GetInstance().SetupSpecialHasteLeftRight(_card 
			                                                     , spSkill, tmpParam, attr);
		}
		else
		{
			DeckManager.GetInstance().SetupSpecialHaste(_card, tmpParam, attr);
		}

		//金枠スキル発動効果
		//special_skill_value2 は条件変更
		if (loop && !_card.param.isSkillCharged) {

			//id読み替え
			_card.AddSSTurn(tmpParam, true);
			// This runs only while the card is uncharged. Setting isSkillCharged makes it run
			// once, and it also makes SetupBallLine skip this card.
			_card.SetSpecialSkillEffect ();
			_card.param.isSkillCharged = true;

			GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste"));
			effect.transform.position = m_skillCardPos;
			effect.transform.localScale = Vector3.one;
		}
	}


	/// スキルで影響を受けるカード判定
	public static bool IsSkillTarget(Card _skillCard, Card _targetCard, SkillData _skillData)
	{
		// These rules mirror SetupBallLine, but rarity 11 cards use a separate active-skill check.
		if (_targetCard == null || _targetCard.param == null
			|| _skillCard == null || _skillData == null) return false;

		// 倒れているカードは対象外
		if (_targetCard.param.currentHp <= 0) return false;

		// スキル発動状態のカードは対象外
		if (_targetCard.param.rarity == 11)
		{
			if (_targetCard.IsAdsSkillActive()) return false;
		}
		else if (_targetCard.IsSSkillActive()) return false;

		//属性フィルタ
		if ((1 << _targetCard.param.attr & _skillData.MakeAttributeBit()) == 0) return false;

		// 自分自身にも効果を使用するか
		bool includeSelf = _skillData.param2 == 1;
		if (_skillData.type == (int)SkillData.Type.HasteCharged)
		{
			// Same shift as in OnAction: HasteCharged reads the include-self flag from param3.
			includeSelf = _skillData.param3 == 1;
		}
		if (!includeSelf && _targetCard == _skillCard) return false;

		return true;
	}
}
