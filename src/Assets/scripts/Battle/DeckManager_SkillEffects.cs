/*
 * Runs the helper card's arrival sequence and applies skill effects across the party deck.
 * SetupSaverArrivedEffect is a coroutine: for a living card it first plays a glow effect, then
 * opens a window under battleUI showing m_escapeCard. iTween completion callbacks then run
 * OnWindowOpened, OnSaverArrived and OnWindowClosed in that order, passing state through the
 * fields escapeEffect, window, escapePosition, saverArrivedCardID, isSaverDeadArrived and
 * mutualFollowBonus. OnSaverArrived swaps m_escapeCard into the deck slot, writes the new deck to
 * PlayersStatus and sets up the SP effect. The remaining methods loop over m_cards or
 * GetCardListAll to search skills, sum damage bonuses, recover or reduce HP, add guards and attack
 * buffs, and track confusion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Deckとその周辺の管理を行う
/// </summary>
public partial class DeckManager : EL_Singleton<DeckManager> {

	/// <summary>
	/// カード到着エフェクトのセットアップ & れっつごー
	/// 助っ人からBattleUIへ引き継ぎ
	/// </summary>
	/// <param name="card">助っ人カード</param>
	/// <returns>IEnumerator</returns>
	public IEnumerator SetupSaverArrivedEffect(Card card) {
		// A non-null escapeEffect or window means an arrival sequence is still running, so a
		// second call ends here without touching any state. window stays set until OnWindowClosed,
		// so the whole chain blocks new arrivals.
		if (escapeEffect != null || window != null) { yield break; }
		// A negative index means the card is not in the deck. The check comes before SetState, so
		// a rejected card leaves the state unchanged.
		int index = GetIndex(card);
		if (index < 0) { yield break; }

		SetState(DeckManager.State.SaverArrive);
		///BattleUI移行後の不正防止用
		saverArrivedCardID = card.param.id;
		///HPが0かどうか
		isSaverDeadArrived = card.IsDead();
		///到着位置のセット
		escapePosition = card.transform.localPosition;
		///てぃんからの発光演出
		if (!isSaverDeadArrived) {
			// Only a living card gets the escape glow. A card arriving with 0 HP skips straight to
			// the window.
			UnityEngine.Object res = Resources.Load("Prefabs/Battle/Effect/CardEscape");
			GameObject obj = (GameObject)Instantiate(res);
			escapeEffect = obj;
			Transform parent = card.transform.parent;
			//converted dummy card position to effect position
			obj.transform.localPosition = card.transform.position + new Vector3(0f, 0f, -10f);
			// The card is parented under the effect's "Root" child with zero local offset, so it
			// follows the effect's animation until it is put back.
			card.transform.SetParent(obj.transform.FindChild("Root"));
			card.transform.localPosition = Vector3.zero;
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.ESCAPE);
			OneShotEffectChecker checker = obj.GetComponent<OneShotEffectChecker>();
			// Polls once per frame until the one-shot effect reports it has finished. The card is
			// only restored after that.
			while (!checker.IsEnd) {
				yield return null;
			}
			//エフェクトから元の親へ戻す
			card.transform.SetParent(parent);
			//エフェクト用の位置や回転を初期化
			card.transform.localScale = Vector3.one;
			card.transform.localRotation = Quaternion.identity;
			// Clearing escapeEffect releases half of the guard. window is assigned just below, so
			// new arrivals stay blocked.
			Destroy(obj);
			escapeEffect = null;
		}
		//ウインドウのエフェクトを作成してBattleUIに親子付け、カードも子付け
		window = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"));
		// The window is parented to battleUI and placed 150 up and 100 toward the camera. Its
		// children below inherit that placement.
		window.transform.parent = EL_Singleton<GameManager>.GetInstance().battleUI.transform;
		window.transform.localPosition = new Vector3(0f, 150f, -100f);
		GameObject alphaWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AlphaWindowChange"));
		alphaWindow.transform.parent = window.transform;
		alphaWindow.transform.localPosition = new Vector3(100f, 0f, -10f);
		alphaWindow.SetActive(true);
		// m_escapeCard is the card shown in the window. Its world position is set 100 left, 15
		// down and 30 nearer than the window's centre, and it is enlarged to 1.5.
		m_escapeCard.gameObject.SetActive(true);
		m_escapeCard.transform.parent = window.transform;
		m_escapeCard.transform.position = new Vector3(window.transform.position.x - 100f, window.transform.position.y - 15f, window.transform.position.z - 30f);
		m_escapeCard.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		//HPゲージはこの時点では出さない
		m_escapeCard.CardHPBG.gameObject.SetActive(false);
		//バトルのデッキに登録されてないのでここで呼んでおく(ここを呼ばないと助っ人の記録情報が取られないので回復できなくなってしまう)
		m_escapeCard.OnPreDeck();
		//エフェクトを開く
		window.transform.localScale = new Vector3(1f, 0f, 1f);
		// The window starts at y scale 0 and grows to 1 over LEGEND_FINISH_WAIT_TIMER_ADDITIONAL.
		// On completion iTween calls OnWindowOpened by name on this object, which continues the
		// chain.
		iTween.ScaleTo(window.gameObject,
				iTween.Hash("y", 1f,
				"time", LEGEND_FINISH_WAIT_TIMER_ADDITIONAL,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnWindowOpened",
				"oncompletetarget", gameObject,
				"absoluteapply", true,
				"absolutecomplete", true
				));
		///到着ジングル
		if (!isSaverDeadArrived) {
			// The jingle depends on isSaverDeadArrived: one for a living arrival, another for a
			// card that arrived with 0 HP.
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.SAVER);
		} else {
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.BattleReinforce);
		}

	}

	/// <summary>
	/// ウインドウが開いた時のコールバック
	/// </summary>
	private void OnWindowOpened() {
		// The card leaves the window for m_deckRoot before moving. The MoveTo below uses islocal,
		// so escapePosition is read in m_deckRoot's space.
		m_escapeCard.transform.parent = m_deckRoot.transform;
		//元の位置に近づける
		iTween.MoveTo(m_escapeCard.gameObject, iTween.Hash(
						"position", escapePosition,
						"islocal", true,
						"time", 0.5f,
						"delay", 1f,
						"easetype", iTween.EaseType.easeInOutQuad,
						"oncomplete", "OnSaverArrived",
						"oncompleteparams", saverArrivedCardID,
						"oncompletetarget", gameObject,
						"absoluteapply", true,
						"absolutecomplete", true
						));
		// After the same 1 s delay as the move, the card shrinks from 1.5 back to 1 over 0.4 s.
		iTween.ScaleTo(m_escapeCard.gameObject, iTween.Hash(
						"scale", Vector3.one,
						"time", 0.4f,
						"delay", 1f,
						"easetype", iTween.EaseType.linear,
						"absoluteapply", true
						));
		// Tweens a value from 360 to 0 over 0.4 s and feeds it to OnRotateUpdate, so the card
		// spins one full turn about z while it moves.
		iTween.ValueTo(gameObject, iTween.Hash(
						"from", 360f,
						"to", 0,
						"delay", 1f,
						"time", 0.4f,
						"easetype", iTween.EaseType.linear,
						"onupdate", "OnRotateUpdate",
						"oncomplete", "OnRotateComplete",
						"absoluteapply", true,
						"absolutecomplete", true
						));

		//(不正チェック済みで)相互フォロー助っ人だった場合の演出。
		if ( m_escapeCard == m_saverCard && EL_Singleton<PlayersStatus>.GetInstance().isSaverFollow == 1 && EL_Singleton<PlayersStatus>.GetInstance().isSaverFollower == 1 ) {
			// Only when the shown card is m_saverCard and both follow flags are 1. The bonus
			// effect is a child of the card, 70 units above it, and starts at twice its size.
			mutualFollowBonus = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/MutualFollowBonus") );
			mutualFollowBonus.transform.parent = m_escapeCard.transform;
			mutualFollowBonus.transform.localPosition = new Vector3( 0, 70, 0 );
			mutualFollowBonus.transform.localScale = Vector3.one * 2;
			iTween.ScaleTo (mutualFollowBonus,
			                iTween.Hash(
				                "scale", Vector3.one,
				                "time", FADE_IN_FINISH_TIME));
			// This second tween waits 0.6 s, then shrinks the bonus to zero. OnSaverArrived later
			// destroys the object when it sees mutualFollowBonus is non-null.
			iTween.ScaleTo (mutualFollowBonus, 
			                iTween.Hash(
				                "scale", Vector3.zero,
				                "time", FADE_IN_FINISH_TIME,
				                "delay", 0.6f,
				                "easetype", iTween.EaseType.easeInQuint,
				                "oncomplete", "OnMutualFollowEffectDeleted",
				                "oncompletetarget", gameObject,
				                "absoluteapply", true,
				                "absolutecomplete", true));
			//助っ人が死んでいたらエフェクトを出す
			if( isSaverDeadArrived ){
				// Only a mutual-follow helper that arrived with 0 HP gets the charge effect. It
				// matches the forced SP activation in OnSaverArrived.
				m_escapeCard.SetupSpecialSkillChargeEffect();
			}
		}
		//アニメーション開始
		m_escapeCard.InitAttack();
		//助っ人カード紹介
		m_escapeCard.Speak(CardVoiceConsts.Kind.HELPER, false);
	}

	/// <summary>
	/// Exists only as the target name for the shrink tween's oncomplete. The bonus object is
	/// destroyed in OnSaverArrived.
	/// </summary>
	private void OnMutualFollowEffectDeleted() {
		//do nothing.
	}

	/// <summary>
	/// 助っ人回転
	/// </summary>
	/// <param name="_val"></param>
	private void OnRotateUpdate(float _val) {
		// Unity's overloaded bool check also skips the update when m_escapeCard has been
		// destroyed.
		if (m_escapeCard) {
			m_escapeCard.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _val));
		}
	}

	/// <summary>
	/// 助っ人到着後のコールバック
	/// </summary>
	private void OnSaverArrived(long cardID) {
		//不正防止
		Card currentEscapeCard = GetCardByID(cardID);
		// The ID passed through the tween is looked up again. If that card is no longer in
		// m_cards, the method returns without going back to Idle or closing the window.
		int index = GetIndex(currentEscapeCard);
		if (index < 0 || m_cards.Count <= index) { return; }

		SetState(DeckManager.State.Idle);
	
		//今の助っ人をデッキに補充
		Card card = m_cards[index];
		m_cards[index] = m_escapeCard;
		//HPゲージを表示設定
		m_cards[index].CardHPBG.gameObject.SetActive(true);
		m_cards[index].isDamageShakeEnable = true;
		//回転もどしておく
		m_cards[index].transform.localRotation = Quaternion.identity;

		//入れ替わったカードを控えにする
		m_escapeCard = card;
		m_escapeCard.gameObject.SetActive(false);
		//デッキデータの再設定 to playersStatus
		EL_Singleton<PlayersStatus>.GetInstance().deckCardID = GetDeckCardID().ToArray();
		EL_Singleton<PlayersStatus>.GetInstance().escapeCardID = m_escapeCard.param.id;
		//助っ人Index更新
		EL_Singleton<PlayersStatus>.GetInstance().saversIndex = index;

		// Becomes true only for a mutual-follow helper that arrived with 0 HP and whose SP was not
		// already active.
		bool isLegendEffectSkill = false;

		//相互フォロー助っ人、特殊効果のセットアップはここ。
		if( mutualFollowBonus != null ){
			Destroy( mutualFollowBonus );
			mutualFollowBonus = null;
			//助っ人が倒されて到着した時だけ相互フォロー助っ人に対してSP効果を追加してあげる。
			if( isSaverDeadArrived ){
				// If the advanced skill was already active, the result is false. Otherwise it is
				// whatever ForceActiveSpecialSkill returns. ForceActiveSpecialSkill is called in
				// both cases.
				isLegendEffectSkill = m_cards [index].IsAdsSkillActive ();
				bool isForceActivated = m_cards [index].ForceActiveSpecialSkill ();
				isLegendEffectSkill = isLegendEffectSkill ? false : isForceActivated;
			}
		}
		//SP
		SetupSpSkillActivate(index, isLegendEffectSkill, true);

		// OnEscape runs on the card leaving the deck before OnDeck runs on the card entering it.
		m_escapeCard.OnEscape();
		m_cards[index].OnDeck();

		EnemyManager enmManager = EL_Singleton<EnemyManager>.GetInstance();
		// The provocation lines are drawn again because a new card now sits in the deck slot.
		if (enmManager.IsExistProvocationEnemy()) {
			CreateProvocationTargetLines();
		}
		//ウインドウ閉じる
		iTween.ScaleTo(window.gameObject,
				iTween.Hash("y", 1f,
				"time", LEGEND_FINISH_WAIT_TIMER_ADDITIONAL,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "OnWindowClosed",
				"oncompletetarget", gameObject,
				"absoluteapply", true,
				"absolutecomplete", true
				));
	}

	/// <summary>
	/// with special atk and legend buff
	/// </summary>
	public void SetupSpSkillActivate(int index, bool isLegendEffectSkill, bool isClear) {
		// Nothing happens unless the card's SP skill is active. Only the advanced-skill branch
		// touches the legend buff collections.
		if (m_cards [index].IsSSkillActive ()) {
			if (m_cards [index].IsAdsSkillActive ()) {
				m_cards [index].SetupLegendModeEffect ();
				if (isClear) {
					// The dictionary and list are cleared together so they keep the same entries.
					m_legendEffectSkillDataDic.Clear ();
					m_legendEffectSkillDataList.Clear ();
				}
				if (isLegendEffectSkill) {
					var awakeSkillList = m_cards [index].GetLegendBuffAwakeSkills ();
					if (awakeSkillList.Count > 0) {
						foreach (var skillData in awakeSkillList) {
							// Dictionary.Add throws on a duplicate key. A skill already stored
							// from an earlier call with isClear false would throw here.
							m_legendEffectSkillDataDic.Add (skillData, m_cards [index]);
							m_legendEffectSkillDataList.Add (skillData);
						}
					}
					if (m_legendEffectSkillDataList.Count > 0) {
						// Checked after adding, so entries left over from an earlier call made
						// with isClear false also start the legend buff step.
						m_effectState = EffectState.InvokeLegendBuff;
					}
				}
				// The invoke flag is reset every time this branch runs, whether or not any buffs
				// were queued.
				m_cards [index].param.ResetAdSSInvokeEffectFlag ();
			}
			// Every card whose SP skill is active gets the ready effect, with or without an
			// advanced skill.
			m_cards [index].SetupSpSkillOkEffect ();
		}
	}

	/// <summary>
	/// ウインドウ閉じた時(助っ人到着演出引継ぎの時)
	/// </summary>
	private void OnWindowClosed() {
		// Clearing window releases the arrival guard in SetupSaverArrivedEffect.
		Destroy(window);
		window = null;
	}

	#region 覚醒スキル

	/// <summary>
	/// 指定タイプの覚醒スキルを持つカードを1枚返す
	/// </summary>
	/// <param name="awakeType">覚醒スキルタイプ</param>
	/// <returns>指定タイプの覚醒スキルを持っているカード</returns>
	public Card SearchCardByAwakeSkillType(SkillData.AwakeType awakeType) {
		// Returns the first matching card in GetCardListAll order. Cards with null param are
		// skipped, and the result is null when nothing matches.
		var list = GetCardListAll();
		foreach (var card in list) {
			if (card.param == null) { continue; }
			if (card.HasAwakeSkill(awakeType)) {
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// 指定タイプの覚醒スキル情報のリストを返す
	/// </summary>
	/// <param name="awakeType">覚醒スキルタイプ</param>
	/// <returns>指定タイプの覚醒スキル情報のリスト</returns>
	public List<SkillData> GetAwakeSkillsByType(SkillData.AwakeType awakeType) {
		// Takes one skill per matching card through SearchAwakeSkill.
		List<SkillData> resultList = new List<SkillData>();
		var list = GetCardListAll();
		foreach (var card in list) {
			if (card.param == null) { continue; }
			if (card.HasAwakeSkill(awakeType)) {
				SkillData skill = card.SearchAwakeSkill(awakeType);
				if (skill != null) {
					resultList.Add(skill);
				}
			}
		}
		// Returns null instead of an empty list, so callers must check for null.
		if (resultList.Count > 0) {
			return resultList;
		}
		return null;
	}

	/// <summary>
	/// 指定タイプの覚醒スキル情報のリストを返す
	/// 複数持っていた場合に足し算を実行できる用のメソッド
	/// </summary>
	/// <param name="awakeType">覚醒スキルタイプ</param>
	/// <returns>指定タイプの覚醒スキル情報のリスト</returns>
	public List<SkillData> GetAwakeSkillAllByType(SkillData.AwakeType awakeType) {
		// Unlike GetAwakeSkillsByType, this collects every matching skill on each card. A card
		// holding two skills of the type adds two entries, so the values can be summed.
		List<SkillData> resultList = new List<SkillData>();
		var list = GetCardListAll();
		for (int i = 0; i < list.Count; ++i)
		{
			Card card = list[i];
			if (card.param == null) { continue; }
			if (card.HasAwakeSkill(awakeType)) { 
				List<SkillData> skillList = card.SearchAwakeSkillAll(awakeType);
				if (skillList != null) {
					resultList.AddRange (skillList);
				}
			}
		}
		if (resultList.Count > 0) {
			return resultList;
		}
		return null;
	}

	/// <summary>
	/// パーティー全体の覚醒スキルと進化スキルのダメージ増加値を合算して返す
	/// </summary>
	private AwakeDamageUpParam GetAllAwakeAndAdvDamageUpParam()
	{
		// Sums over every card in GetCardListAll. A card's advanced skills are counted only while
		// its IsAdSSActiveFlag is set.
		List<Card> tcardList = this.GetCardListAll();
		int tcardCnt = tcardList.Count;
		int rate = 0;
		int value = 0;
		//パーティー全体を見る
		for (int i = 0; i < tcardCnt; i++) {
			//各キャラの覚醒スキルと進化スキルの持つ情報
			UserDeckData tcardParam = tcardList [i].param;
			//各キャラの覚醒スキルリスト
			SkillData[] tawkSkillList = Utils.GetValidAwakeSkills (tcardParam);
			//各キャラの進化スキルリスト
			SkillData[] tadvSkillList;

			if( tcardParam.IsAdSSActiveFlag && tcardParam.GetAdvancedStatusSkills() !=null)
			{
				tadvSkillList = tcardParam.GetAdvancedStatusSkills();
			}
			else
			{
				tadvSkillList = new SkillData[]{};
			}

			// Builds one array with the awake skills first and the advanced skills after them, so
			// both are checked in the same loop.
			SkillData[] tallSkillList = new SkillData[tawkSkillList.Length + tadvSkillList.Length];
			Array.Copy(tawkSkillList, tallSkillList, tawkSkillList.Length);
			Array.Copy(tadvSkillList, 0, tallSkillList, tawkSkillList.Length, tadvSkillList.Length);
			var skillListCnt = tallSkillList.Length;

			//各キャラの覚醒スキルと進化スキルを両者見ていって％ならrate、実数ならvalueに加算しておく
			for (int s = 0; s < skillListCnt; s++) {
				SkillData tskillData = tallSkillList [s];
				// Only Analyze4 returns a non-zero amount (its param2), so all other skill types
				// add 0. Example: Analyze4 with PERCENT and 10, plus Analyze4 with VALUE and 50,
				// gives rate 10 and value 50.
				int damageUpParam = GetAwakeDamageUpParamToParty (tskillData); //ここで味方チーム用にしたフィルタを通す
				// Any paramType other than PERCENT or VALUE is ignored.
				switch ((SkillData.VALUE_TYPE)tskillData.paramType) {
				case SkillData.VALUE_TYPE.PERCENT:
					rate += damageUpParam;
					break;
				case SkillData.VALUE_TYPE.VALUE:
					value += damageUpParam;
					break;
				}
			}
		}
		// AwakeDamageUpParam is a struct, so its fields are assigned on the uninitialised local
		// and the result is returned by value.
		AwakeDamageUpParam param;
		param.rate = rate;
		param.value = value;
		return param;
	}

	/// <summary>
	/// 全体用パラメータへの対象かどうか（値を取得するのを片方にして判定を絞りたい時に使用するかもしれない関数）
	/// </summary>
	/// <param name="awake"></param>
	/// <returns></returns>
	private int GetAwakeDamageUpParamToParty(SkillData awake)
	{
		int param = 0;
		// Only Analyze4 yields a value, taken from param2. Every other type returns 0.
		switch( (SkillData.AwakeType)awake.type) {
		case SkillData.AwakeType.Analyze4:
			param = awake.param2;
			break;
		}

		return param;
	}

	/// <summary>
	/// 取得した合算値を用いて全体にくばーる
	/// </summary>
	public void SetCardAllAwakeAndAdvDamageUpParam()
	{
		//めんどくさいので構造体のなかにいれて配ればよいかと
		AwakeDamageUpParam adup = GetAllAwakeAndAdvDamageUpParam ();

		List<Card> tcardList = this.GetCardListAll();
		int tcardCnt = tcardList.Count;

		//パーティー全体を見て、それぞれ用意されたフィールドパラメータに積み上げる
		for (int i = 0; i < tcardCnt; i++) {
			// Every card receives the same party-wide totals, including the cards that supplied
			// them.
			tcardList [i].SetAllAwakeDamageUp (adup.rate, adup.value);
		}
	}
	#endregion

	#region SP(アクティブスキル)

	/// <summary>
	/// 指定したスキルタイプを持っているカードを1枚返す。持っていない場合はnull
	/// </summary>
	/// <param name="skillType">スキルタイプ</param>
	/// <returns>指定したスキルタイプを持っているカード</returns>
	public Card SearchFirstBySpSkillType(SkillData.Type skillType) {
		// Returns the first card in GetCardListAll order whose SP skill has the type, skipping
		// cards with null param.
		var list = GetCardListAll();
		foreach (var card in list) {
			if (card.param == null) { continue; }
			if (card.HasSpSkill(skillType)) {
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// 指定したスキルタイプを持っているカードが存在するか
	/// </summary>
	/// <param name="skillType">スキルタイプ</param>
	/// <returns>指定したスキルタイプを持っているカードが存在するか</returns>
	public bool CheckExistSpSkillCard(SkillData.Type skillType) {
		Card card = SearchFirstBySpSkillType(skillType);
		return (card != null);
	}

	#endregion

	#region 覚醒発動部
	
	/// <summary>
	/// 覚醒スキル処理(戦闘前スキルなどを実行)
	/// スキル名称とか置き換えで逐次エフェクト出して終わる
	/// </summary>
	private void InvokeAwakeSkill(AwakeSkillExecInfo awakeInfo) {
		// A null info is ignored. Only the three after-battle recovery types are handled, and any
		// other type does nothing.
		if (awakeInfo == null) { return; }
		switch (awakeInfo.type) {
		case SkillData.AwakeType.RecoverHpAfterBattle:
		case SkillData.AwakeType.RecoverHpAfterBattleByGroup:
		case SkillData.AwakeType.LegendMusicRecoverHpAfterBattle:
			RecoverHpByAwakeSkill(awakeInfo);
			break;

		}
	}

	#endregion

	#region スキル効果

	#region damage

	/// <summary>
	/// 1体を回復
	/// </summary>
	/// <param name="card">回復対象カード</param>
	/// <param name="type">回復種別</param>
	/// <param name="param">回復量</param>
	/// <param name="_attr">属性</param>
	/// <param name="is_super_skill">必殺スキルか</param>
	public void Recover(Card card, int type, int param, int _attr, bool is_super_skill) {

		// A dead card is never healed. This keeps every party and group recovery that goes through
		// here from reviving cards.
		if (card.IsDead()) { return; }

		// Type 1 is a percentage of max health, computed with integer division: health 2000 at 15
		// gives 300, and health 999 at 10 gives 99. Any other type uses param as a flat amount.
		if (type == 1) {// 割合
			param = (int)card.param.health * param / 100;
		}

		card.RecoverHp(param, _attr, is_super_skill, true);
	}

	/// <summary>
	/// 全体を回復
	/// </summary>
	/// <param name="type">回復種別</param>
	/// <param name="param">回復量</param>
	/// <param name="_attr">属性</param>
	/// <param name="is_super_skill">必殺スキルか</param>
	public void RecoverParty(int type, int param, int _attr, bool is_super_skill) {
		// Dead cards in m_cards are skipped inside Recover.
		m_cards.ForEach((Card c) => {
			Recover(c, type, param, _attr, is_super_skill);
		});
	}

	/// <summary>
	/// 指定グループに該当するカードを回復
	/// </summary>
	/// <param name="type">回復種別</param>
	/// <param name="param">回復量</param>
	/// <param name="_attr">属性</param>
	/// <param name="is_super_skill">必殺スキルか</param>
	/// <param name="groupId">グループID</param>
	public void RecoverPartyByGroup(int type, int param, int _attr, bool is_super_skill, int groupId) {
		m_cards.ForEach((Card c) => {
			// A card is healed only if CardIdGroupData puts its cardId in groupId.
			if (IsAwakeHpRecoverParamByGroupId(groupId, c.param.cardId)) {
				Recover(c, type, param, _attr, is_super_skill);
			}
		});
	}


	/// <summary>
	/// 全体を回復、対象種族には回復量を加算
	/// </summary>
	/// <param name="type">回復種別</param>
	/// <param name="param">回復量</param>
	/// <param name="breedParam">対象種族への加算量</param>
	/// <param name="_attr">属性</param>
	/// <param name="breeds">対象種族</param>
	public void BreedRecover(int type, int param, int breedParam, int _attr, int[] breeds) {
		m_cards.ForEach((Card c) => {

			// Each card starts from its own copy of param, so the breed bonus never builds up
			// across cards. Example: param 100, breedParam 50 gives a matching card 150 and any
			// other card 100.
			int p = param;

			if (CheckBreedContains(breeds, c.param.breedNum)) {//対象種族
				p += breedParam;
			}

			// Breed recovery is always passed as not a super skill.
			Recover(c, type, p, _attr, false);

		});
	}

	/// <summary>
	/// 全体を回復、対象サブ属性には回復量を加算
	/// </summary>
	/// <param name="type">回復種別</param>
	/// <param name="param">回復量</param>
	/// <param name="param2">対象サブ属性への加算量</param>
	/// <param name="_attr">属性</param>
	/// <param name="_subAttr">対象サブ属性 ビットで複数指定</param>
	/// <param name="is_super_skill">必殺スキルか</param>
	public void SubAttrPartyRecover(int type, int param, int param2, int _attr, int _subAttr, bool is_super_skill) {
		m_cards.ForEach((Card c) => {

			int p = param;

			// The sub-attribute is tested as a bit: sub-attribute 2 maps to mask 4, so _subAttr 5
			// (bits 0 and 2) matches it. Cards without a sub-attribute get only the base amount.
			if (c.param.HasSubAttribute && ((1 << c.GetSubAttr()) & _subAttr) > 0) {// 対象サブ属性
				p += param2;
			}

			Recover(c, type, p, _attr, is_super_skill);

		});
	}

	/// <summary>
	/// 指定groupIdがグループ設定に合致するかどうか
	/// </summary>
	/// <param name="groupId"></param>
	/// <returns></returns>
	private bool IsAwakeHpRecoverParamByGroupId(int groupId, int cardId) {
		// カードID→グループIDに変換。変換出来なければ対象でない
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
		// A missing GameManager or group data means no card matches, so group recovery heals
		// nobody.
		if (gameMgr == null) { return false; }
		CardIdGroupData cardGroupData = gameMgr.GetCardIdGroupData();
		if (cardGroupData == null) { return false; }
		if (cardGroupData.IsContainTargetGroup(groupId, cardId)) { return true; }
		return false;
	}


	/// <summary>
	/// パーティー全体のHPを減少させる
	/// カードのアイコンにひっかき傷のエフェクトを付ける
	/// SEは継承先のモードごとに叩くこと
	/// </summary>
	/// <param name="param2">減少実量</param>
	/// <param name="param3">減少割合</param>
	public void PartyHpReduce(int param2, int param3, bool noDamageSkip = false) {
		//ひっかき傷エフェクト
		UnityEngine.Object prefabObj = Resources.Load ("Prefabs/Battle/Effect/DamageClaw");
		// Cards at 0 HP or less are skipped before any damage is calculated.
		foreach( Card _card in m_cards )
		{
			//現在のＨＰが0以下だったら無視
			if( _card.param.currentHp <= 0 )
				continue;
			int damage = _card.CalcHpReduceDamage( param2, param3 );

			// With noDamageSkip false, a damage of 0 or less still goes through HpReduceProcess,
			// so the scratch effect is still shown.
			if (damage <= 0 && noDamageSkip != false) {
				continue;
			}

			HpReduceProcess (_card, damage, prefabObj);
		}
	}

	/// <summary>
	/// Single-card version of PartyHpReduce. Unlike the party loop, it does not skip a card whose
	/// HP is already 0.
	/// </summary>
	public void HpReduceByCard(Card targetCard, int param2, int param3, bool noDamageSkip = false)
	{
		//ひっかき傷エフェクト
		UnityEngine.Object prefabObj = Resources.Load ("Prefabs/Battle/Effect/DamageClaw");
		int damage = targetCard.CalcHpReduceDamage( param2, param3 );
		if (damage <= 0) {

			if( noDamageSkip ) {
				return;
			}

		}
		
		HpReduceProcess (targetCard, damage, prefabObj);
	}

	/// <summary>
	/// HP減少スキル処理だけで使いたい処理を集めそして参照
	/// </summary>
	/// <param name="targetCard">Hp対象カード</param>
	/// <param name="damage">スキルで減る量。覚醒で決め打ちコードしない場合はデフォルトを外側で引いて渡す</param>
	/// <param name="prefabEffectObj">与えられたプレファブをインスタンス化して生成して親子付けまでされるもの</param>
	private void HpReduceProcess(Card targetCard, int damage, UnityEngine.Object prefabEffectObj)
	{
		float HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_R = 1.0f;
		float HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_G = 0.61960787f;
		float HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_B = 0.6745098f;
		// The state is saved before AddDamage and restored only if the card survives. A card that
		// died keeps the state AddDamage gave it.
		Card.State tmp_state = targetCard.state;//stateに突っ込むと何か起こるので、一旦保持
		
		// The damage is applied using the card's own attribute.
		targetCard.AddDamage(targetCard.GetAttr(), damage, true, true, null, false, false, true, false, true, true);
		
		if (!targetCard.IsDead()) {
			// A surviving card's thumbnail is tinted pink and fades back to white over 1 second.
			targetCard.ChangeThumbnailColor(new UnityEngine.Color(HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_R, HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_G, HP_STATE_ICON_SCRATCH_ACTIVE_BACK_HSV_COLOR_BUF_B), UnityEngine.Color.white, 1f);
			targetCard.state = tmp_state;
		}
		//ひっかき傷エフェクトを生成
		UnityEngine.GameObject prefabEffect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefabEffectObj);
		
		// The scratch effect is attached to CardBody. Its rotation and scale are reset first, so
		// it is then turned exactly 35° about z and placed at a fixed local offset.
		prefabEffect.transform.parent = targetCard.CardBody.transform;
		//なんか継承してくれるみたいなんで一旦継承解除
		prefabEffect.transform.localRotation = UnityEngine.Quaternion.identity;
		prefabEffect.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
		prefabEffect.transform.localRotation = UnityEngine.Quaternion.AngleAxis(35, UnityEngine.Vector3.forward);
		
		prefabEffect.transform.localPosition = new UnityEngine.Vector3(9.07f, -10.05f, -33.0f);
	}

	/// <summary>
	/// 解答スキルによるHP減少
	/// </summary>
	public void InvokeAnswerSkillHpReduce() {
		UnityEngine.Object prefabObj = Resources.Load("Prefabs/Battle/Effect/DamageClaw");
		// The counter starts at 0 and is set to 0.5 whenever at least one card takes damage. If no
		// card is damaged, IsFinishAnswerSkillHpReduce is true on its first call.
		m_asHpReduceEffectCounter = 0f;
		foreach (Card card in m_cards) {
			if (card.IsDead()) { continue; }
			int damage = 0;
			int resultParam = card.GetAnswerSkillHpReduceValue();
			damage = resultParam;
			//減少量が0以下だったら無視
			if (damage <= 0) {
				continue;
			}
			HpReduceProcess(card, damage, prefabObj);
			// The stored value is reset after it is applied, so the same reduction is not applied
			// again on a later call.
			card.ResetAnswerSkillHpReduceValue();
			m_asHpReduceEffectCounter = 0.5f;
		}
	}

	/// <summary>
	/// 解答スキルHP減少完了待ち
	/// </summary>
	/// <returns>解答スキルHP減少完了待ち</returns>
	public bool IsFinishAnswerSkillHpReduce() {
		// Each call subtracts the frame time, so it is meant to be polled once per frame. Example:
		// 0.5 at 60 fps reports finished after about 30 calls.
		m_asHpReduceEffectCounter -= Time.deltaTime;
		if (m_asHpReduceEffectCounter <= 0f) { return true; }
		return false;
	}

	/// <summary>
	/// 覚醒スキルによるHP減少
	/// </summary>
	public void InvokeAwakeSkillHpReduce() {
		UnityEngine.Object prefabObj = Resources.Load("Prefabs/Battle/Effect/DamageClaw");
		// Same flow as the answer-skill version, but reads the awake-skill value and uses its own
		// counter, so both waits can run independently.
		m_awakeHpReduceEffectCounter = 0f;
		foreach (Card card in m_cards) {
			if (card.IsDead()) { continue; }
			int damage = 0;
			int resultParam = card.GetAwakeSkillHpReduceValue();
			damage = resultParam;
			//減少量が0以下だったら無視
			if (damage <= 0) {
				continue;
			}
			HpReduceProcess(card, damage, prefabObj);
			card.ResetAwakeSkillHpReduceValue();
			m_awakeHpReduceEffectCounter = 0.5f;
		}
	}

	/// <summary>
	/// 覚醒スキルHP減少完了待ち
	/// </summary>
	/// <returns>覚醒スキルHP減少完了待ち</returns>
	public bool IsFinishAwakeHpReduce() {
		// Polled once per frame like IsFinishAnswerSkillHpReduce. It is true at once when no card
		// was damaged.
		m_awakeHpReduceEffectCounter -= Time.deltaTime;
		if (m_awakeHpReduceEffectCounter <= 0f) { return true; }
		return false;
	}

	/// <summary>
	/// 混乱時の味方同士における攻撃を行う
	/// </summary>
	public void InvokeConfuseAttackToCard() {
		// Only living cards that are currently confused attack their allies.
		foreach(Card card in m_cards) {
			if (card.IsDead()) { continue; }
			if( !card.IsConfusing() ) {
				continue;
			}
			// 混乱時の味方同士における攻撃を行う
			card.InvokeConfuseAttackToCard();
		}
	}
	
	/// <summary>
	/// 混乱による敵からの攻撃を終了させる
	/// </summary>
	public void FinishConfuseToEnemy()
	{
		foreach(Card card in m_cards)
		{
			// Ends enemy-directed confusion for every card that has it, without checking whether
			// the card is alive.
			if( card.IsConfusingAttackToEnemy() )
			{
				card.SetConfuseInvoke( false );
				card.ClearConfusedTarget();
			}
		}
	}
	/// <summary>
	/// 混乱による味方同士の攻撃を終了させる
	/// </summary>
	public void FinishConfuseToCard()
	{
		foreach(Card card in m_cards)
		{
			if( card.IsConfusingAttackToCard() )
			{
				// Card-directed confusion ends once the target is dead or no attack ball for this
				// card remains in the list.
				if( card.TargetCardByConfuse.IsDead() ||
				   !card.IsExistsAttackBallInList() )	// カードを攻撃する攻撃ボールがもう存在しなくなったので終了させる
				{
					card.SetConfuseInvoke( false );
					card.ClearConfusedTarget();
				}
			}
		}
	}
	/// <summary>
	/// 味方による混乱攻撃がすべて終わったかどうか
	/// </summary>
	public bool IsFinishConfuse()
	{
		foreach(Card card in m_cards)
		{
			// Any card still confused, living or dead, keeps the result false.
			if( card.IsConfusing() )
				return false;
		}
		return true;
	}

	/// <summary>
	/// Sets up each after-battle recovery type a card has, so one card can queue several. The music
	/// variant also needs IsMusicRecoverHpAfterBattle to be true.
	/// </summary>
	public void RecoverHpByAwakeSkill() {
		var list = GetCardListAll();
		foreach (var card in list) {
			if (card.param == null) { continue; }
			if( card.HasAwakeSkill( SkillData.AwakeType.RecoverHpAfterBattle) ) {
				SetupAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattle, card);
			}
			if( card.HasAwakeSkill( SkillData.AwakeType.RecoverHpAfterBattleByGroup) ) {
				SetupAwakeSkill(SkillData.AwakeType.RecoverHpAfterBattleByGroup, card);
			}
			if (card.HasAwakeSkill(SkillData.AwakeType.LegendMusicRecoverHpAfterBattle) && card.IsMusicRecoverHpAfterBattle()) {
				SetupAwakeSkill(SkillData.AwakeType.LegendMusicRecoverHpAfterBattle, card);
			}
		}
	}

	/// <summary>
	/// HP回復
	/// </summary>
	private void RecoverHpByAwakeSkill(AwakeSkillExecInfo info) {
		// Awake-skill recovery always counts as a super skill.
		bool is_super_skill = true;

		// 実行情報からパラメータ取得して、HP回復を実行
		Card card = info.card;
		int attr, value, type, isParty, groupId;

		// For group recovery, isParty 0 heals only the owning card, and only if it is alive and in
		// groupId. Any other isParty value heals every group member in m_cards.
		if (info.type == SkillData.AwakeType.RecoverHpAfterBattleByGroup) {
			card.CalculateRecoverAwakeSkill(info.type, out attr, out value, out type, out isParty, out groupId);
			if (isParty == 0) {
				if (card.param.currentHp <= 0) { return; }
				if (IsAwakeHpRecoverParamByGroupId(groupId, card.param.cardId)) {
					Recover(card, type, value, attr, is_super_skill);
				}
			} else {
				RecoverPartyByGroup(type, value, attr, is_super_skill, groupId);
			}
		} else {
			// The music condition is checked again when the skill runs, because it can change
			// after setup.
			if (info.type == SkillData.AwakeType.LegendMusicRecoverHpAfterBattle && !card.IsMusicRecoverHpAfterBattle()) {
				return;
			}
			card.CalculateRecoverAwakeSkill(info.type, out attr, out value, out type, out isParty, out groupId);
			if (isParty == 0) {
				if (card.param.currentHp <= 0) { return; }
				Recover(card, type, value, attr, is_super_skill);
			} else {
				RecoverParty(type, value, attr, is_super_skill);
			}
		}
	}

	#endregion

	#region ガード

	/// <summary>
	/// 1体に対しガード付加
	/// </summary>
	/// <param name="card">対象カード</param>
	/// <param name="attr">属性(起動対象)</param>
	/// <param name="type">ガード種別</param>
	/// <param name="param">ガード強度</param>
	public void Guard(Card card, int attr, int type, int param) {
		card.AddGuard(attr, type, param);
	}


	/// <summary>
	/// 全体にガード付加
	/// </summary>
	/// <param name="attr">属性(起動対象)</param>
	/// <param name="type">ガード種別</param>
	/// <param name="param">ガード強度</param>
	public void GuardParty(int attr, int type, int param) {
		m_cards.ForEach((Card c) => {
			// A card is treated as alive when currentHp is above 0, and only those cards get the
			// guard.
			if (c.param.currentHp > 0) {
				Guard(c, attr, type, param);
			}
		});
	}

	/// <summary>
	/// 指定属性のパーティーに攻撃力アップ効果を付与する
	/// </summary>
	/// <param name="_attrBit">対象属性</param>
	/// <param name="percentage">割合増加の量</param>
	/// <param name="value">実数増加</param>
	/// <param name="targetBreeds">対象種族</param>
	/// <param name="breedAtkUpValue">対象種族への実数増加</param>
	/// <param name="breedAtkUpPercentage">対象種族への割合増加の量</param>
	public void AttackUpParty(int _attrBit, float percentage, int value, int[] targetBreeds, int breedAtkUpValue, float breedAtkUpPercentage ) {
		// Skips cards in the DEAD state and cards whose attribute bit is not in _attrBit.
		foreach( Card card in m_cards )
		{
			//生死
			if( card.state == Card.State.DEAD )
				continue;
			//属性
			if( !Utils.IsContainAttrBit( _attrBit, 1 << card.GetAttr() ) )
			{
				continue;
			}

			// The AS fields are added to, so repeated calls stack.
			card.attackUpPercentageAS += percentage;
			card.attackUpValueAS += value;

			// 種族で攻撃力UP
			if( targetBreeds != null && targetBreeds.Length > 0 ) {
				// Stops after the first matching breed, so a breed listed twice in targetBreeds
				// still adds the bonus only once. Example: percentage 0.1 plus breed bonus 0.05
				// adds 0.15.
				foreach( int breed in targetBreeds ) {
					if( breed == card.param.breedNum ) {
						card.attackUpPercentageAS += breedAtkUpPercentage;
						card.attackUpValueAS += breedAtkUpValue;
						break;
					}
				}
			}
		}
	}


	/// <summary>
	/// 指定パーティーにステータス増加効果を付与する
	/// </summary>
	/// <param name="attr">対象属性</param>
	/// <param name="percentage">割合増加の量</param>
	/// <param name="value">実数増加</param>
	/// <param name="subAttr">対象サブ属性</param>
	/// <param name="subPercentage">割合増加の量</param>
	/// <param name="subValue">実数増加</param>
	public void AttackUpPartyAttribute(int attr, float percentage, int value, int subAttr, float subPercentage, int subValue) {
		foreach (Card card in m_cards) {
			if (card.state == Card.State.DEAD)
				continue;

			// The sub-attribute bonus is added only to cards that already passed the main
			// attribute check.
			if ((attr & (1 << card.GetAttr())) != 0) {
				card.attackUpPercentageAS += percentage;
				card.attackUpValueAS += value;
			
				//サブ属性の追加増加値を加える
				if(card.param.HasSubAttribute && (subAttr & (1 << card.GetSubAttr())) != 0 ){ //引数subAttr
					card.attackUpPercentageAS += subPercentage;
					card.attackUpValueAS += subValue;
				}
			}
		}
	}
	
	/// <summary>
	/// 指定パーティーに攻撃力がアップした通常攻撃時の演出再生を開始する
	/// </summary>
	/// <param name="_attrBit">対象属性</param>
	public void AttackUpPartyEffect( int _attrBit )
	{
		foreach( Card card in m_cards )
		{
			// Plays the effect only for living cards whose attribute is in _attrBit, matching the
			// filter in AttackUpParty.
			if( Utils.IsContainAttrBit( _attrBit, 1 << card.GetAttr() ) && card.state != Card.State.DEAD )
			{
				card.AnswerAttackUpEffect(); // アタックアップ演出
			}
		}
	}

	//SPカードの効果演出

	/// <summary>
	/// 生存しているパーティーに攻撃力アップ演出を再生する
	/// </summary>
	public void SpPanelAttackUpPartyEffect() {
		foreach( Card card in m_cards ) {
			// Every card with HP above 0 plays the effect, whatever its attribute.
			if( card.param.currentHp > 0 ){
				card.AnswerAttackUpEffect(); // アタックアップ演出
			}
		}
	}
	
	/// <summary>
	/// 指定属性のパーティーに攻撃フィールド効果を付与する
	/// </summary>
	/// <param name="targetAttr">対象属性</param>
	/// <param name="attackValue">攻撃値</param>
	/// <param name="valueType">値の種別</param>
	/// <param name="attackAttr">攻撃属性</param>
	/// <param name="turn">継続ターン</param>
	public void SetupSpecialPartyATFiled(int targetAttr, int attackValue, int valueType, int attackAttr, int turn) {
		// A duration of 0 turns adds nothing.
		if (turn == 0) { return; }
		foreach( Card card in m_cards ){
			if( card.param.currentHp <= 0 ){ continue; }
			// << binds tighter than &, so this tests whether the card's attribute bit (1 << attr)
			// is set in targetAttr.
			if( (1 << card.GetAttr () & targetAttr) == 0 ){ continue; }
			card.PartyATFiledEffect( attackValue );
			card.SetupBuff(Card.BuffType.PartyATFiled, attackValue, valueType, attackAttr, turn);
			// As defender, the send happens once for each card that receives the buff, not once
			// per call.
			if( EL_Singleton<GameManager>.GetInstance ().IsDefender () ){
				EL_Singleton<QuizManager>.GetInstance ().SendEffectiveMemberSS ();
			}
		}
	}

	/// <summary>
	/// Single-card overload: it has no zero-turn check, no attribute filter and no defender send.
	/// </summary>
	public void SetupSpecialPartyATFiled( Card card, int attackValue, int valueType, int attackAttr, int turn )
	{
		if( card.param.currentHp <= 0 ){ return; }
		card.PartyATFiledEffect( attackValue );
		card.SetupBuff(Card.BuffType.PartyATFiled, attackValue, valueType, attackAttr, turn);
	}

	#endregion
	#endregion
}
