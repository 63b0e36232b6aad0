/*
 * Runs the deck's battle sequencing and card queries. Update first refreshes effects, then
 * advances a state machine on m_state. Each active state takes the front entry of a queue built by
 * a setup call (SetupAnswerSkill, Summon, and others that set the state) whenever its countdown
 * timer runs out, and it returns to Idle once the queue is empty. The remaining methods filter
 * m_cards by HP, death flags and attributes to pick attack targets or mark attackers. They also
 * tween the deck and supporter UI off screen and back, storing the prior position so it can be
 * restored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// デッキ管理
/// </summary>
public partial class DeckManager : EL_Singleton<DeckManager>
{
	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update() {
		//エフェクトの更新.
		UpdateEffect();

		//State.Idle状態は、すぐに抜ける.
		if(m_state==State.Idle)
		{
			// UpdateEffect has already run, so effects keep animating while no sequence is in
			// progress.
			return;
		}
		
		//ステート処理.
		switch(m_state){
		//攻撃前のエフェクト中.
		case State.EffectBeforeATK:
			// SetupAnswerSkill ends in this state, so answer skills wait until every pre-attack
			// effect has finished.
			if (HasEffectBeforeATK() == false) {
				SetState(State.AnswerSkill);
			}
			break;

		//解答スキル中.
		case State.AnswerSkill:
			// The queue is drained one card per timer period; an empty queue ends the sequence.
			if(m_answerSkillList.Count==0){
				SetState(State.Idle);
			} else {
				// SetupAnswerSkill sets ASkillTime to 0.5, so the first card fires after about
				// half a second and each later card after FADE_IN_FINISH_TIME.
				ASkillTime -= Time.deltaTime;
				if(ASkillTime<0){
					ASkillTime = FADE_IN_FINISH_TIME;

					// The card is started before it is taken off the front of the queue, so index
					// 0 always refers to the next card to fire.
					m_answerSkillList[0].SetupAnswerSkill();
					m_answerSkillList.Remove(m_answerSkillList[0]);
				}
			}
			break;

		//召喚.
		case State.Summon:{
			// This local total shadows the field this.summonCount, which is the index of the next
			// unit to dispatch. Cards are dispatched first, then supporters.
			var summonCount = m_supportSummonList.Count + m_summonList.Count;

			if(summonCount<=0){
				SetState(State.Idle);
				break;
			}

			// Summon resets SummonTime to 0, so the first unit is dispatched on the first frame in
			// this state. Each later unit waits LEGEND_FINISH_WAIT_TIMER_ADDITIONAL.
			SummonTime -= Time.deltaTime;
			if (SummonTime <= 0){
				SummonTime = LEGEND_FINISH_WAIT_TIMER_ADDITIONAL;

				if(this.summonCount < m_summonList.Count)
				{
					// The row is picked by m_summonList.Count - 1 and the column by the card's
					// index, so this table lays out one to five cards. For example, with three
					// cards the second card moves to (0, 1780, -100).
					Vector3[][] summonPos = {
						new Vector3[]{
							new Vector3(0f, 1780f, -100f),	// 1枚目.
						},
						new Vector3[]{
							new Vector3(-100f, 1780f, -100f),	// 1枚目.
							new Vector3(100f, 1780f, -100f),	// 2枚目.
						},
						new Vector3[]{
							new Vector3(-140f, 1780f, -100f),	// 1枚目.
							new Vector3(0, 1780f, -100f),		// 2枚目.
							new Vector3(140, 1780f, -100f),		// 3枚目.
						},
						new Vector3[]{
							new Vector3(-165f, 1780f, -100f),	// 1枚目.
							new Vector3(-55, 1780f, -100f),		// 2枚目.
							new Vector3(55, 1780f, -100f),		// 3枚目.
							new Vector3(170, 1780f, -100f),		// 4枚目.
						},
						new Vector3[]{
							new Vector3(-180f, 1740f, -100f),	// 1枚目.
							new Vector3(-90,   1740f, -100f),	// 2枚目.
							new Vector3(0,     1740f, -100f),	// 3枚目.
							new Vector3(90,    1740f, -100f),	// 4枚目.
							new Vector3(180,   1740f, -100f),	// 5枚目.
						},
					};

					// A dead card still uses up its slot and one timer period, so the positions of
					// the other cards stay unchanged.
					if (m_summonList[this.summonCount].IsDead() == false) {
						// A card confused into attacking allies takes the limited summon path and
						// gets no position.
						if (m_summonList[this.summonCount].IsConfusingAttackToCard()) {
							//混乱中なので制限攻撃
							m_summonList[this.summonCount].LimitedSummon();
						} else {
							m_summonList[this.summonCount].Summon(summonPos[m_summonList.Count - 1][this.summonCount]);
						}
					}
				}
				else
				{	
					// Supporters are numbered after the cards. With two cards, index 2 maps to
					// supporter 0.
					var supporterNumber = this.summonCount - m_summonList.Count;

					//〜2.2f秒の間は通常マーキー、〜0.8f秒の間は連戦マーキー.
					var markerSummonTime = m_summonList.Count <= 0 ? 0.8f : 2.2f;	

					// The marker runs 0.8 seconds when no card was summoned and 2.2 seconds
					// otherwise.
					m_supportSummonList[supporterNumber].StartBattleAction(markerSummonTime);
				}

				// The check runs right after the increment, so the state becomes Idle as soon as
				// the last unit is dispatched, without waiting another period. For example, with a
				// total of 3 this happens on the third dispatch.
				this.summonCount++;
				if(this.summonCount>=summonCount){
					SetState(State.Idle);
				}
			}
			break;}

		//覚醒スキル発動中.
		case State.AwakeSkill:{
			// list is the same object as m_awakeSkillExecList, so removing from it consumes the
			// field's queue.
			var list = m_awakeSkillExecList;
			if(list.Count==0){
				SetState(State.Idle);

			}else{

				m_awakeSkillTime -= Time.deltaTime;
				if(m_awakeSkillTime<0){

					// Awake skills use the same pacing as summons: one skill each time the timer
					// drops below zero.
					m_awakeSkillTime = LEGEND_FINISH_WAIT_TIMER_ADDITIONAL;

					InvokeAwakeSkill(list[0]);
					list.Remove(list[0]);
				}
			}
		}
			break;

		//リフレクション.
		case State.Reflection: {

				// An empty reflection list exits right away, before the list is indexed.
				if (m_reflectionCardList.Count <= 0)
				{
					SetState(State.Idle);
					break;
				}

				m_reflectionTime -= Time.deltaTime;

				if (m_reflectionTime <= 0f)
				{
					// The timer is reloaded with LEGENDMODE_EFFECT_START_TIMER, which spaces the
					// cards that follow.
					m_reflectionTime = LEGENDMODE_EFFECT_START_TIMER;		//!< エフェクトスタートタイマーをリセット

					Vector3[][] actionPositions = CARD_ACTION_POSITIONS;
					// The row is chosen by the number of reflecting cards and the column by
					// m_reflectionCount. For example, with two cards the second one goes to
					// CARD_ACTION_POSITIONS[1][1].
					Vector3 position = actionPositions[m_reflectionCardList.Count - 1][m_reflectionCount];
					m_reflectionCardList[m_reflectionCount].MoveToReflectionPostion(position);
					m_reflectionCount += 1;
				}

				// 最後の表示.
				if (m_reflectionCount >= m_reflectionCardList.Count)
				{
					// This check sits outside the timer branch, so the state becomes Idle on the
					// same frame the last card starts moving.
					SetState(State.Idle);
				}

			}
			break;

		// This state does its work once and then switches to ExAwakeSupporterSummon at the end.
		// That state has no case in this switch, so nothing happens per frame until the delayed
		// callback sets Summon or Idle.
		case State.ExAwakeSupporterSummonInit:
			if (m_exAwakeSupporterSummonList.Count > 0)
			{
				ExAwakeSupporter supporter = null;
				if(m_exAwakeSupporterSummonList != null && m_exAwakeSupporterSummonList.Count > 0) {
					supporter = m_exAwakeSupporterSummonList[0];
				}

				// Without a supporter, the code goes straight to what Summon would have chosen:
				// summon if any card or supporter is queued, otherwise Idle.
				if(supporter == null) {
					if(m_summonList.Count > 0 || m_supportSummonList.Count > 0){
						SetState(State.Summon);
					} else {
						SetState(State.Idle);
					}
					break;
				}

				// Preparation runs now. StartSummonSkill is deferred by one second through a
				// coroutine, and it is called on the m_exAwakeSupporter field.
				supporter.PrepareStartSummonSkill();

				//長い出現モーションから始まる覚醒サポーター案件のためちょっとまつ
				StartCoroutine( Utils.DelayMethod(1f, ()=>
				{
					m_exAwakeSupporter.StartSummonSkill(0f, () =>
					{
						bool aliveEnemy = true;
						// The enemy estimates are refreshed after the skill resolves. If no
						// EnemyManager exists, aliveEnemy stays true and the summon proceeds.
						if(EL_Singleton<EnemyManager>.IsValid()) {
							EL_Singleton<EnemyManager>.I.AdjustEstimateAbsoluteLayerBlockValue();
							EL_Singleton<EnemyManager>.I.AdjustEstimateBarrierValue();
							EL_Singleton<EnemyManager>.I.AdjustSimulateAttrIncreaseGuardValue();
							aliveEnemy = EL_Singleton<EnemyManager>.I.GetAliveEnemyNum() > 0;
						}

						if (aliveEnemy) {
							if(m_summonList.Count > 0 || m_supportSummonList.Count > 0){
								SetState(State.Summon);
							} else {
								SetState(State.Idle);
							}
						} else {
							//敵が死んだ場合はスキル発動をスキップ
							//覚醒サポーターのバトルアクションで使用される覚醒スキル用の黒穴が出現しているはずなので、消去しておく.
							//本当は黒穴側で自動消去したいが、棺桶ギミック用に自動消去しない本来動作はあり得るのでここで.
							if (m_summonList.Count > 0)
							{
								// When every enemy has died, each summoned card's attack-active
								// state is cleared and the summon is skipped by going to Idle.
								for (int i = 0, max = m_summonList.Count; i < max; ++i)
								{
									m_summonList[i].SetAttackActive(false, true, iTween.EaseType.easeInOutQuart);
								}
							}
							SetState(State.Idle);
						}
					});
				}));
				// The state is switched right away, so this setup branch does not run again on the
				// next frames while the delay is pending.
				SetState(State.ExAwakeSupporterSummon);
			}
			break;
		}
	}
	
	/// <summary>
	/// 全てのデッキのダメージ計算を行う.
	/// </summary>
	public void CalculateContructDamages(){
		// Each card computes its own damage; the deck only fans the call out.
		foreach(var a in m_cards){
			a.CalculateContructDamage();
		}
	}

	/// <summary>
	/// 攻撃対象を取得
	/// </summary>
	/// <returns>The target.</returns>
	public Card GetTarget(){
		// A living card with the Provoking buff is returned at once. Otherwise a random living
		// card is returned, or null if none are alive.
		int[] tableTarget = new int[m_cards.Count];
		int count = 0;
		for( int i = 0; i< m_cards.Count; i++){
			Card card = m_cards[i];
			// HP is truncated to int, so 0.9 HP counts as dead here. This differs from
			// GetRandomCard, which uses IsDead.
			if((int)card.param.currentHp <= 0){
				continue;
			}else if (card.GetBuff(Card.BuffType.Provoking) != null) {
				return card;
			}
			tableTarget[count] = i;
			count++;
		}
		if(count == 0) return null;
		if(count == 1) return m_cards[tableTarget[0]];
		
		// Random.Range with ints excludes the upper bound. For example, with HP values [0, 10, 5]
		// the table holds indices [1, 2], and Range(0, 2) picks one of them.
		return m_cards[tableTarget[UnityEngine.Random.Range(0,count)]];
	}

	/// <summary>
	/// 敵のターゲットとなるカード1枚をランダムで取得.
	/// 死亡済みのカードは取得しない
	/// </summary>
	/// <remarks>土星の輪とかで複数のカードの値を取得する場合は分けて使おう</remarks>
	public Card GetRandomCard()
	{
		// Unlike GetTarget, Provoking is ignored here and liveness comes from IsDead.
		int[] aliveCard = new int[m_cards.Count];
		int count = 0;
		for (int i = 0; i < m_cards.Count; i++)
		{
			Card card = m_cards[i];
			if (card.IsDead() == false)
			{
				aliveCard[count] = i;
				count++;
			}
		}
		if (count == 0) return null;
		if (count == 1) return m_cards[aliveCard[0]];

		return m_cards[aliveCard[UnityEngine.Random.Range(0, count)]];
	}

	
	/// <summary>
	/// 生存しているカード取得.
	/// </summary>
	public Card[] GetTargets() {
		// Returns the living cards in deck order, with the same truncated-HP rule as GetTarget.
		List<Card> list = new List<Card>();
		foreach(var card in m_cards){
			if((int)card.param.currentHp <= 0){
				continue;
			}
			list.Add(card);
		}
		return list.ToArray();
	}

	/// <summary>
	/// 生存しているカードからランダムで取得.
	/// </summary>
	public Card[] GetRandomTargets(int num){
		List<Card> list = new List<Card>(GetTargets());
		if(list.Count<=0) {
			// When nothing is alive the result is null, not an empty array.
			return null;
		}

		// Only the first Provoking card found is protected. It is removed first, then removeCount
		// random cards are dropped, then it is added back at the end. For example, with 5 alive,
		// num 2 and one provoker: 4 remain, 3 are dropped, and the provoker is added back, leaving
		// 2.
		if(list.Count > num) {
			int removeCount = list.Count-num;
			Card provokingCard = null;
			foreach(var card in list){
				if (card.GetBuff(Card.BuffType.Provoking) != null) {
					provokingCard = card;
					list.Remove(card);
					break;
				} 
			}

			for(int i=0; i< removeCount; i++) {
				list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
			}

			if (provokingCard != null) {
				list.Add(provokingCard);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// 召喚
	/// </summary>
	public void Summon(int supporterId, int exAwakeSupporterId = 0) {
		// The counters and all three queues are reset, then rebuilt from the current card state
		// and m_activeAttr.
		summonCount = 0;
		SummonTime = 0;

		m_summonList.Clear();
		m_supportSummonList.Clear();
		m_exAwakeSupporterSummonList.Clear();

		// カード.
		foreach(var card in m_cards){
			UserDeckData param = card.param;
			if((int)param.currentHp <= 0){
				continue;
			}
			if (card.m_isDied == true)
			{
				continue;
			}

			// マーカー行動できないカードの場合.
			if (card.IsStun() == true || card.IsCharge() == true || card.IsDancing() == true || card.IsAbsoluteGuard() == true || card.IsActionReflection())
			{
				// 選択状態になっていたら解除.
				if (card.state == Card.State.Active ||
					(card.IsZombie() && card.state == Card.State.Damage))
				{
					// A card that cannot act has its selected highlight cleared, so it does not
					// look like it will attack.
					card.SetAttackActive(false, true, iTween.EaseType.easeInOutQuart);
				}
			}
			else
			{
				if (card.IsContainMainAttr(m_activeAttr))
				{		
					m_summonList.Add(card);
					if (card.HasSubAttr())
					{
						// 軽減属性が設定されている.
						card.SubAttrAttackActive();
					}
				}
				// This adds cards that match m_activeAttr only through their sub attribute.
				// Contains stops a card that matched its main attribute from being added twice.
				if (m_summonList.Contains(card) == false && param.HasSubAttribute && card.IsContainSubAttr(m_activeAttr))
				{
					m_summonList.Add(card);
					card.SubAttrAttackActive();
				}
			}
		}
		
		// サポーター.
		foreach(var support in m_supporterList){
			// IDの一致を確認.
			if(support.ID != supporterId){
				// Only the first supporter with the matching ID that is alive, panel-type and able
				// to act for the current quiz is queued, because of the break below.
				continue;
			}

			if (support.IsDead() == true){
				continue;
			}

			// サポーターの攻撃方式がパネルタッチの場合.
			if (support.GetSupporterType() != Supporter.SupporterType.Panel){
				continue;
			}

			// サポーターがバトルアクション可能か確認.
			if (!support.CanBattleAction(EL_Singleton<QuizManager>.GetInstance().currentQuiz)){
				continue;
			}
			m_supportSummonList.Add(support);
			break;
		}

		// EX覚醒サポーター.
		if(m_exAwakeSupporter != null && m_exAwakeSupporter.GetId() == exAwakeSupporterId){
			// With the default ID 0, this matches only if the supporter's ID is 0.
			m_exAwakeSupporterSummonList.Add(m_exAwakeSupporter);
		}

		if(m_exAwakeSupporterSummonList.Count > 0) {
			// The EX awake supporter goes first, and its delayed callback later chooses between
			// Summon and Idle.
			SetState( State.ExAwakeSupporterSummonInit );
		} else {
			if(m_summonList.Count > 0 || m_supportSummonList.Count > 0){
				SetState(State.Summon);
			} else {
				SetState(State.Idle);
			}
		}
	}

	/// <summary>
	/// デッキのポジション変更
	/// </summary>
	/// <param name="type">Type.</param>
	public void HideDeck(DeckHideType type, float delay = 0)
	{
		// Uses HideMove's default 0.5 s duration and easing.
		HideMove(type, delay);
	}

	public void InitAnswerSkill()
	{
		// The delegate is built once and cached in cof, then reused on later calls. It skips cards
		// that have no HP or are flagged m_isDied.
		if(cof == null)
			cof = (card) => 
            {
                if ((int)card.param.currentHp > 0 &&
                    !card.m_isDied)
                {
                    card.InitAnswerSkill();
                }
            };
		
		m_cards.ForEach(cof);
	}

	/// <summary>
	/// 攻撃前処理
	/// </summary>
	public void InitAttack(){
		foreach(var card in m_cards){

			// Cards with no HP get InitAttackDied only in defender mode.
			if((int)card.param.currentHp > 0){
				card.InitAttack();
			}else if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
				card.InitAttackDied();
			}
		}
		// 撤退したら.
		if(m_escapeCard != null){
			// 撤退者.
			if(m_escapeCard.IsDead()){
				m_escapeCard.InitAttackDied();
			}
		}

		// Records the quest combo count and clears the extra combo that SetupAnswerSkill
		// calculates later.
		ComboNumForAS = EL_Singleton<QuestManager>.GetInstance().comboNum;
		ASVariableComboNum = 0;
	}

	/// <summary>
	/// 基礎攻撃判定を行う。ゾンビなどの影響をうける場合は処理が変わるため、攻撃前に先に判定しておく。
	/// </summary>
	public void CalcBaseAttack()
	{
		foreach (var card in m_cards)
		{
			if (card.IsDead())
			{
				continue;
			}

			// The base attack is fixed here before the attack starts, so later effects such as
			// zombie do not change this check.
			card.CalcBaseAttack();
		}
	}

	/// <summary>
	/// SP 盤面の属性と一致したカードに対して強化状態を設定する
	/// </summary>
	/// <param name="isBoosted">If set to <c>true</c> is boosted.</param>
	public void SetSpPanelBoosted(bool isBoosted)
	{
		foreach (var card in m_cards)
		{
			card.SetSpPanelBoosted(isBoosted);
		}
	}

	/// <summary>
	/// 戦闘終了時のダメージを負う処理が一周したので死亡状態を解除する.
	/// </summary>
	public void ResetDiedState() {
		foreach(var card in m_cards){
			card.ResetAttackDied();
		}
	}

	public void HideMove(DeckHideType type, float delay = 0, float time = 0.5f, iTween.EaseType easetype = iTween.EaseType.easeInOutQuart)
	{
		// Any running tween is finished first, so the saved Y is the settled position. A second
		// HideMove without a ShowMove in between saves the hidden Y.
		iTween.Complete(this.gameObject);

		// 上書きされないように移動前の値を保持.
		hideMovePrevPosY = this.transform.localPosition.y;

		// The target Y comes from offset_y indexed by the hide type.
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"y", offset_y[(int)type],
			"time", time,
            "delay", delay,
		    "islocal", true,
		    "easetype", easetype,
		    "absoluteapply", true
			));
	}

	public void ShowMove(DeckHideType type, float delay = 0, float time = 0.5f, iTween.EaseType easetype = iTween.EaseType.easeInOutQuart)
	{
		iTween.Complete(this.gameObject);

		// Returns to the Y saved by the last HideMove.
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"y", hideMovePrevPosY,
			"time", time,
            "delay", delay,
		    "islocal", true,
		    "easetype", easetype,
		    "absoluteapply", true
			));
	}

	// カード・サポーター.
	public void HideMoveAllUI(bool isHide, float time, float delay = 0, DeckHideType deckHideType = DeckHideType.OffScreen)
	{
		// The deck tween uses the default time and no delay; time and delay are applied only to
		// the supporter UIs.
		if (isHide == true)
		{
			HideMove(deckHideType);
		}
		else
		{
			ShowMove(deckHideType);
		}
		HideMoveExAwakeSupporterUI(isHide, time, delay);
		HideMoveSupporterUI(isHide, time, delay);
	}
	public void HideMoveSupporterUI(bool isHide, float time, float delay = 0)
	{
		MonoBehaviour supportUI = GetSupporterUI();
		if (supportUI == null)
		{
			return;
		}

		// A request for the state the UI is already in does nothing. The flag changes only when
		// the helper reports the move started, and it saves the X to restore through the ref
		// argument.
		if (m_isHidingSupporterUI == isHide)
		{
			return;
		}
		float hdieMoveSupporterPosX = isHide == true ? SUPPORTER_HIDE_LOCAL_POSITION_X : m_hideMoveSupporterUIPrevPosX;

		if (Utils.UIHorizontalMoveCommonProcess(supportUI.gameObject, hdieMoveSupporterPosX, time, delay, ref m_hideMoveSupporterUIPrevPosX, true, true))
		{
			m_isHidingSupporterUI = isHide;
		}
	}

	public void HideMoveExAwakeSupporterUI(bool isHide, float time, float delay = 0)
	{
		if (m_exAwakeSupporter == null)
		{
			return;
		}
		var proggress = m_exAwakeSupporter.GetProgressToast();
		if (proggress == null)
		{
			return;
		}

		// The same pattern as the supporter UI, applied to the EX awake supporter's progress
		// toast.
		if (m_isHidingExAwakeSupporter == isHide)
		{
			return;
		}
		float hideMoveExAwakePosX = isHide == true ? EX_AWAKE_SUPPORTER_HIDE_LOCAL_POSITION_X : m_hideMoveExAwakeSupporterPrevPosX;

		if (Utils.UIHorizontalMoveCommonProcess(proggress.gameObject, hideMoveExAwakePosX, time, delay, ref m_hideMoveExAwakeSupporterPrevPosX, true, true))
		{
			m_isHidingExAwakeSupporter = isHide;
		}
	}

	public bool IsFinishedExAwakeSupporterUIMove()
	{
		if (m_exAwakeSupporter == null)
		{
			return true;
		}
		if (m_exAwakeSupporter.gameObject.activeSelf == false)
		{
			return true;
		}
		// iTween puts an iTween component on the object while a tween runs, so its absence means
		// the move is done. A missing or inactive supporter also counts as finished.
		if (m_exAwakeSupporter.GetComponent<iTween>() == null)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Unlike HideMove, this neither saves the previous Y nor takes a delay.
	/// </summary>
	public void HideMoveOnTime(DeckHideType type, float time)
	{
		iTween.Complete(this.gameObject);

		iTween.MoveTo(this.gameObject, iTween.Hash(
			"y", offset_y[(int)type],
			"time", time,
		    "islocal", true,
		    "easetype", iTween.EaseType.easeInOutQuart,
		    "absoluteapply", true
			));
	}

	public void Move(DeckHideType type, float delay = 0)
	{
		iTween.Complete(this.gameObject);

		// With a delay, a zero-length tween jumps after the delay. Without one, the position is
		// set on this frame.
		if(delay > 0) {
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"y", offset_y[(int)type],
				"time", 0f,
	            "delay", delay,
			    "islocal", true,
			    "easetype", iTween.EaseType.easeInOutQuart,
			    "absoluteapply", true
				));
		} else {
			Vector3 pos = this.transform.localPosition;
			pos.y = offset_y[(int)type];
			this.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// モード別処理 解答スキルの使用判定を行います。
	/// </summary>
	public void SetupAnswerSkill(QuizManager.TimeState timeState)
	{
		// The condition value is the quest combo plus the combo panel's value (type 4), unless the
		// ChainStun field buff is active.
		ASVariableComboNum = 0;

		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();

		// 解答スキル発動に必要な値
		int conditionValue = questManager.comboNum;
		if (EL_Singleton<FieldBuffManager>.GetInstance ().IsExistsFieldBuff (FieldBuff.BuffType.ChainStun) == false) {
			conditionValue += quizManager.GetCurrentPanelValueMax (4);			// コンボ配置数に応じたコンボ増加効果.
		}

		// 解答スキル本来の発動に必要な値.
		int baseConditionValue = conditionValue;

		//コンボ数を保持しておく
		ComboNumForAS = conditionValue;

		// ソロバンの効果量を取得.
		int increaseSSTurnValue = 0;
		// The abacus panel's value (type 5) is added to skill turns before the checks, so a card
		// can become charged in time to fire this turn.
		increaseSSTurnValue = quizManager.GetCurrentPanelValueMax(5);

		//解答スキル用のタイムカウントを初期化.
		ASkillTime = 0.5f;

		//解答スキルリストをクリア.
		m_answerSkillList.Clear();

		// 全体覚醒ダメージアップアビリティ発動.
		var increaseAllAwakeDamageParam = GetAllAwakeAndAdvDamageUpParam();

		// カード.
		foreach(var card in m_cards){
			// Every living card gets the deck-wide awake damage bonus, even if it does not fire.
			if(card.IsDead() || card.m_isDied){
				continue;
			}

			// 覚醒ダメージアップ効果設定.
			card.SetAllAwakeDamageUp(increaseAllAwakeDamageParam.rate, increaseAllAwakeDamageParam.value);

			// ソロバンの効果量を解答スキル計算前にスキルタービンに足しておく（解答スキルダメージアップ効果を得る為）
			if (increaseSSTurnValue > 0 && card.param.isSkillCharged == false)
			{
				card.AddSSTurn(increaseSSTurnValue, true);		// スキル上昇ターン数を更新.
				card.SetSpPanelBoosted(true);					// 発動タイミング.
			}

			// Only Active, Resurrection or SpecialSkill cards continue, plus, in co-op 2P, a
			// damaged card whose saved state was Active.
			if(card.state != Card.State.Active && card.state != Card.State.Resurrection
				&& card.state != Card.State.SpecialSkill 
				&& !(EL_Singleton<GameManager>.GetInstance().IsCoop2P () && card.state == Card.State.Damage && card.state_backup == Card.State.Active)){
				continue;
			}
			// 蘇生を確認
			if( card.state == Card.State.Resurrection )	{
				//パズルクリア出来ていなければ蘇生時には解答スキルが発動しない
				if (quizManager == null) continue;
				// A resurrected card fires only if its main or sub attribute is among the current
				// quiz's attributes.
				if (!quizManager.isAttrInCurrentQuizAttr(card.GetAttr()) && !quizManager.isAttrInCurrentQuizAttr(card.GetSubAttr())) continue;
			}
			if(card.IsStun()){
				continue;
			}
			if(card.IsCharge()){
				continue;
			}
			if(card.IsDancing ()){
				continue;
			}
			if (card.IsAbsoluteGuard())
			{
				continue;
			}
			if (card.IsActionReflection())
			{
				continue;
			}
			// Confusion is set up before the timing check, so confused cards get their effect and
			// target even when the time state is not AutoCorrect.
			if (card.IsInvokedConfuse())
			{
				card.SetConfuseInvoke(true);	// 混乱解答スキル発動.
				card.AddConfuseEffectBeforeATK();
				card.SetupConfuseTarget();
				if (card.IsConfusingAttackToCard())
				{
					continue;	// 混乱時は味方にかける場合、解答スキルは発動しない.
				}
			}

			// 解答スキル発動タイミングを確認.
			if(timeState != QuizManager.TimeState.AutoCorrect){
				continue;
			}

			// 解答スキルデータを確認.
			if(card.param.answerSkillData == null){
				continue;
			}

			// 条件判断.
			if(card.CanInvokeAnswerSkill(conditionValue, ref baseConditionValue) == false){
				continue;
			}
			
			// 解答スキルは、死亡していたら発動しないようにする(防衛戦).
			if(EL_Singleton<GameManager>.GetInstance().IsDefender() == true){
				if(card.m_isDied == false){
					m_answerSkillList.Add(card);
				}
			}else{
				// 攻撃戦の場合は、例外なし.
				m_answerSkillList.Add(card);
			}
		}

		// 解答スキルの処理量を計算しておく
		PrepareAnswerSkillHpReduce();

		// This stores the difference between the ref-adjusted base value and the condition value.
		ASVariableComboNum = baseConditionValue - conditionValue;			// ソロバンによってコンボが増加した量

		//攻撃前処理に移動.
		SetState(State.EffectBeforeATK);
	}

	public bool IsAllCardEnableInvokeAnswerSkill()
	{
		// IsValidAnswerSkill is counted over every card, but only living cards are counted in
		// cardNum. For example, with 4 cards, 1 dead and 3 valid, the result is true.
		int cardNum = 0;
		int enableCardNum = 0;

		// カード.
		foreach(var card in m_cards){
			if (card.IsValidAnswerSkill == true)
			{
				enableCardNum ++;
			}

			if(card.IsDead() || card.m_isDied){
				continue;
			}

			cardNum ++;
		}

		return (enableCardNum == cardNum);
	}


	/// <summary>
	/// 解答スキル処理ダメージを計算する
	/// </summary>
	private void PrepareAnswerSkillHpReduce()
	{
		// The totals are summed by ref over the firing cards and then applied to every living
		// card. With an empty list, zeros are applied.
		int totalRate = 0;
		int totalValue = 0;

		// いずれかのカードの解答スキル基礎ダメージを取得し、どっちをたすのか計算させる
		if (m_answerSkillList.Count > 0)
		{
			foreach (var card in m_answerSkillList)
			{
				card.CalcAnswerSkillHpReduceValue(ref totalRate, ref totalValue);
			}
		}

		// カードに各カードが受けるダメージ量をそーとする
		foreach (var card in m_cards)
		{
			if (card.IsDead())
			{
				continue;
			}

			card.AddAnswerSkillHpReduceValue(totalRate, totalValue);
		}
	}

	/// <summary>
	/// 指定した属性が攻撃できるカードのリストを返します。
	/// なお、死亡カードと撤退したカードの場合は、含まれません。
	/// </summary>
	/// <returns>The active card list.</returns>
	/// <param name="attr">Attr.</param>
	public List<Card> GetActiveCardList(int attr){
		// Uses the same filter as Summon and SetAttr.
		List<Card> list = new List<Card>();

		// 死亡カードと撤退したカードの場合
		foreach(var card in m_cards){
			if(CheckValidAttackAttribute(card, attr)){
				list.Add(card);
			}
		}

		return list;
	}

	/// <summary>
	/// 属性をセットする
	/// </summary>
	/// <param name="attr">Attr.</param>
	public void SetAttr(int attr){
		// The attribute is stored before highlighting, so later IsActiveAttr and
		// CheckAttackPossibleCards calls use it.
		m_activeAttr = attr;

		// 任意の属性の攻撃キャラに対して bouon アニメ再生開始
		for (int i = 0; i < m_cards.Count; i++)
		{
			if (CheckValidAttackAttribute(m_cards[i], attr))
			{
				m_cards[i].SetAttackActive(true, true, iTween.EaseType.easeInOutQuart);
			}
		}
	}

	/// <summary>
	/// 有効な攻撃属性か確認をとる
	/// </summary>
	/// <returns><c>true</c>, if valid attack attribute was checked, <c>false</c> otherwise.</returns>
	/// <param name="card">Card.</param>
	/// <param name="panelAttr">Attr.</param>
	private bool CheckValidAttackAttribute(Card card, int panelAttr){
		// 生存状態を確認.
		UserDeckData param = card.param;
		// The exclusions match Summon: no HP, m_isDied, stun, charge, dance, absolute guard or
		// action reflection.
		if((int)param.currentHp <= 0){
			return false;
		}
		if (card.m_isDied == true)
		{
			return false;
		}

		// マーカー行動できないカードの場合.
		if (card.IsStun() == true || card.IsCharge() == true || card.IsDancing() == true || card.IsAbsoluteGuard() == true || card.IsActionReflection())
		{
			return false;
		}

		// メイン属性確認
		if(card.IsContainMainAttr(panelAttr)){
			return true;
		}

		// サブ属性確認
		if (param.HasSubAttribute && card.IsContainSubAttr(panelAttr))
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// 有効な攻撃属性をチェックする
	/// </summary>
	/// <returns><c>true</c>, if valid attack attribute was checked, <c>false</c> otherwise.</returns>
	public bool IsActiveAttr(Card card){
		return CheckValidAttackAttribute(card, m_activeAttr);
	}
	
	/// <summary>
	/// 攻撃可能なキャラを選択する。
	/// </summary>
	public void CheckAttackPossibleCards(){
		// Same as SetAttr, but uses the stored attribute.
		for (int i = 0, max = m_cards.Count; i < max; ++i)
		{
			if (CheckValidAttackAttribute (m_cards [i], m_activeAttr)) {
				m_cards [i].SetAttackActive (true, true, iTween.EaseType.easeInOutQuart);
			}
		}
	}
	
	/// <summary>
	/// アクティブ状態のカードが一枚でもあるか確認する
	/// </summary>
	/// <returns><c>true</c>, if attack active was hased, <c>false</c> otherwise.</returns>
	public bool hasAttackActive(){
		for(int i =0; i< m_cards.Count; i++){
			// A card counts only if it is alive by HP, not flagged m_isDied, and marked
			// attack-active.
			if((int)m_cards[i].param.currentHp > 0 
					&& m_cards[i].isAttackActive()
					&& !m_cards[i].m_isDied){
				return true;
			}
		}
		
		return false;
	}	
	
	/// <summary>
	/// 攻撃可能カードを全てIdlingの状態に戻す
	/// </summary>
	public void SetAllIdle(){
		for(int i =0; i< m_cards.Count; i++){
			if((int)m_cards[i].param.currentHp > 0 
					&& !m_cards[i].m_isDied){
				m_cards[i].SetAttackActive(false, true, iTween.EaseType.easeInOutQuart);
			}
		}
			
	}

	/// <summary>
	/// カードのSP盤面パネルバフ発動前にエフェクトを出す処理
	/// </summary>
	/// <param name="panelType">panel属性</param>
	/// <param name="emissionPos">エフェクトの発射元座標（エフェクトを受ける側の座標）</param>
	public void SetSpPanelEffectLine(SPPANELTYPE panelType, int ratioType, int ratioValue, Vector3 emissionPos)
	{
		// Null and dead cards are skipped.
		foreach (var card in m_cards)
		{
			if (card == null)
			{
				continue;
			}

			if (card.IsDead())
			{
				continue;
			}

			card.SetSpPanelEffectLine(panelType, ratioType, ratioValue, emissionPos);
		}
	}


	/// <summary>
	/// 指定した属性のカードに攻撃対象マーカーを付けます。
	/// </summary>
	/// <param name="panelAttr">属性.</param>
	public void SetGenreLine(int panelAttr, Vector3 initPos){
		m_activeAttr = panelAttr;
		foreach(var card in m_cards){
			// Flags are prepared and reset on every card, including dead ones, so no stale line
			// flag remains. Lines are drawn only for living cards, and a card can get both a main
			// and a sub line.
			card.PrepareAttackFlag(panelAttr);

			// まずメインとサブ両方の設定をFalseにする
			card.ResetMainAndSubAttrAttackFlag();

			UserDeckData param = card.param;
			if((int)param.currentHp <= 0){
				continue;
			}

			// メイン属性確認
			if(card.IsContainMainAttr(panelAttr))
			{
				card.SetGenreLine(initPos);
			}
			
			if (param.HasSubAttribute){
				if(card.IsContainSubAttr(panelAttr))
				{
					card.SetSubGenreLine(initPos);
				}
			}

		}
	}
	
	/// <summary>
	/// 選択しているパネル属性のビットフラグを作る
	/// </summary>
	public int MakeSelectPanelAttributeBitFlag(){
		QuizManager manager = EL_Singleton<QuizManager>.GetInstance();
		
		int attr = manager.GetCurrentQuizAttr();
		// A negative attribute from the quiz is treated as 0 (no bits).
		if(attr < 0){
			attr = 0;
		}
		return attr;
	}
	
	/// <summary>
	/// 戦闘が終了しているのか確認を行う。
	/// </summary>
	/// <returns><c>true</c>, if over was gamed, <c>false</c> otherwise.</returns>
	public bool IsGameOver(){
		foreach(var card in m_cards){
			// A deck with no cards also counts as over.
			if((int)card.param.currentHp > 0f){
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// 死亡者のビットフラグを作る
	/// </summary>
	public int IsDeadAttr(){
		
		int bit = 0;
		foreach(var card in m_cards){
			if((int)card.param.currentHp <= 0f){
				// The mask keeps the shift within 0–31. For example, a dead card with attr 3 sets
				// bit value 8, and attr 33 wraps to 1 and sets 2.
				bit |= 1 << (card.param.attr&0x1F);
			}
		}
		return bit;
	}

	/// <summary>
	/// 攻撃が終了しているか.
	/// </summary>
	public bool IsAttackFinished()
	{
		// The attack counts as finished only when every card is in None, every supporter is idle,
		// no deck effect is running and the EX awake supporter is idle.
		foreach (var card in m_cards)
		{
			if (card.state != Card.State.None)
			{
				return false;
			}
		}
		foreach (var supporter in m_supporterList)
		{
			if (supporter != null && !supporter.IsIdle)
			{
				return false;
			}
		}
		if (m_effectState != DeckManager.EffectState.None)
		{
			return false;
		}
		if (m_exAwakeSupporter != null && !m_exAwakeSupporter.IsIdle)
		{
			return false;
		}
		return true;
	}

	public bool IsSaverArrive()
	{
		if (m_escapeCard == null)
		{
			return false;
		}
		// An escape card or a pending reflection rules out a saver arrival.
		if (HasReflection())
		{
			return false;
		}

		// ステートかコンスタントスキルのどちらか.
		if (m_state == State.SaverArrive)
		{
			return true;
		}
		if (HasEscapeCard == true)
		{
			foreach (var card in m_cards)
			{
				if (card.IsDead() == true)
				{
					// This query has a side effect: it starts the arrival effect on the first dead
					// card found.
					SetupSaverArrived(card);
					return true;
				}
			}
		}
		return false;
	}

	public void SetupSaverArrived(Card card)
	{
		// The arrival runs as a coroutine, so this method returns before the effect finishes.
		StartCoroutine(SetupSaverArrivedEffect(card));
	}
}
