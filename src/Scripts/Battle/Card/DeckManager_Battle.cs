using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// DeckManager の戦闘の流れ(正解時・反射・覚醒スキル・ターン更新)
//-------------------------------------------------------------------
public partial class DeckManager : EL_Singleton<DeckManager>
{
    //!< 属性(ビット).
    public enum Attr
    {
        FIRE	= Consts.CARD_ATTR_BIT_F,
        WATER	= Consts.CARD_ATTR_BIT_W,
        THUNDER	= Consts.CARD_ATTR_BIT_T,
        ALL		= Consts.CARD_ATTR_BIT_F | Consts.CARD_ATTR_BIT_W | Consts.CARD_ATTR_BIT_T,
    }

    //!< 覚醒スキルの実行情報(State.AwakeSkill で1つずつ実行する).
    public class AwakeSkillExecInfo
    {
        public SkillData.AwakeType type;
        public Card card;

        public AwakeSkillExecInfo(SkillData.AwakeType type, Card card)
        {
            this.type = type;
            this.card = card;
        }
    }

    //!< カードの解答スキル準備(InitAnswerSkill で使い回す).
    Action<Card> cof = null;

    //!< スペシャルスキルの発動後追加効果の値.
    int m_ssPostActionPartyHp = 0;
    int m_ssPostActionOwnHp = 0;
    int m_ssPostActionChain = 0;

    // 正解数.
    int m_collectCount = 0;

    #region 攻撃者
    //!< カード・覚醒サポーターに攻撃するものがいるか.
    public bool IsAttacker(int exAwakeSupporterId)
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            if (CheckValidAttackAttribute(m_cards[i], m_activeAttr))
            {
                return true;
            }
        }
        return m_exAwakeSupporter != null && exAwakeSupporterId != 0 && m_exAwakeSupporter.GetId() == exAwakeSupporterId;
    }

    //!< 正解数を加え、生きているカードのスペシャルスキルを溜める.
    public void AddCollect(int num)
    {
        m_collectCount += num;
        foreach (var card in m_cards)
        {
            if (card.IsDead() || card.m_isDied)
            {
                continue;
            }
            card.AddSSTurn(num);
        }
    }

    //!< スペシャルスキルが溜まったカードの演出.
    public void SetSpecialSkillEffect()
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            card.SetSpecialSkillEffect();
        }
    }

    //!< 解答スキルの演出が終わったか.
    public bool CheckFinishAnswerSkillEffect()
    {
        if (m_state == State.AnswerSkill || m_state == State.EffectBeforeATK)
        {
            return false;
        }
        foreach (var card in m_cards)
        {
            if (card.state == Card.State.AnswerSkill)
            {
                return false;
            }
        }
        return true;
    }

    //!< 指定のバフを持つカードがいるか.
    public bool ExistsCardHasBuff(Card.BuffType buffType)
    {
        return GetExistsCardBuff(buffType) != null;
    }

    //!< 正解で他の処理(ヘイストなど)からレジェンドモードになったカードを、次の SetupLegendMode で演出させる.
    public void ActivateLegendModeByOtherProc()
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead() || card.param == null || !card.param.IsBasisAdSSActiveFlag)
            {
                continue;
            }
            card.param.ActivateLegendModeByOtherProc();
        }
    }

    //!< カードの登場.
    public void CardApear(float delay)
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            m_cards[i].SetDefaultPos(0.5f + delay, iTween.EaseType.easeOutBack);
        }
        ShowMove(DeckHideType.GenreSelect, delay);
    }

    //!< ユーザーカードIDからデッキのカードを探す.
    public Card SearchByUserCardID(long userCardID)
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            if (m_cards[i] != null && m_cards[i].param != null && m_cards[i].param.id == userCardID)
            {
                return m_cards[i];
            }
        }
        return null;
    }

    //!< カードの登場を終わらせる(演出を飛ばした).
    public void ApearComplete()
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            iTween.Stop(m_cards[i].gameObject);
            m_cards[i].SetDefaultPos(0f, iTween.EaseType.linear);
        }
    }

    //!< 攻撃対象をランダムに選ぶ(指定のカードは除く).
    public Card[] RandomPickupTargetList(int num, Card ignoreCard)
    {
        List<Card> list = new List<Card>(GetTargets());
        list.Remove(ignoreCard);
        while (list.Count > num)
        {
            list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
        }
        return list.ToArray();
    }

    private int GetIndex(Card card)
    {
        return GetCardIndex(card);
    }

    //!< 種族が含まれているか.
    public bool CheckBreedContains(int[] breeds, int breed)
    {
        if (breeds == null)
        {
            return false;
        }
        return Array.IndexOf(breeds, breed) >= 0;
    }

    //!< 敵が倒れた.
    public void OnEnemyDead(Enemy enemy)
    {
        IncrementEnemyKillCount();
        foreach (var card in m_cards)
        {
            card.RemoveManualTargetByEnemyID(enemy.GetEnemyID());
        }
    }
    #endregion

    #region ターン
    //!< 初回のパネル出題時の更新.
    public void FirstUpdate()
    {
        foreach (var card in GetCardListAll())
        {
            foreach (var buff in card.buffs)
            {
                if (buff.IsTurnStartSkipJustOnce)
                {
                    buff.IsTurnStartSkipJustOnce = false;
                }
            }
        }
    }

    //!< ターンの始めのバフのターン数の更新.
    public void FirstUpdateByTurn()
    {
        foreach (var card in GetCardListAll())
        {
            card.UpdateBuffTurn(Card.BuffTurnCount.TurnStart);
        }
    }

    //!< 状態異常の処理の後(毒・狂戦士など)の更新.
    public void UpdateByProcessBuff()
    {
        foreach (var card in m_cards)
        {
            card.UpdateHpGage();
        }
    }

    //!< 士気高揚のターン更新.
    public void UpdateMoraleEnhance()
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            card.UpdateBuffTurn(Card.BuffTurnCount.TurnEnd);
        }
    }

    //!< 全てのカードのバフを消す.
    public void DestroyBuffAll()
    {
        foreach (var card in GetCardListAll())
        {
            card.DestroyBuffs(false);
        }
    }

    //!< 敵の攻撃で倒れたカードのうち、戦闘後に戻すものを戻す.
    public void ForceEnemyDeadRecover()
    {
        foreach (var card in m_cards)
        {
            foreach (var buff in card.GetBuffs(Card.BuffType.Zombi))
            {
                if (buff.enemyDeadRecoverIndex >= 0 && card.IsDead())
                {
                    card.param.currentHp = (XorInt)1;
                    card.UpdateHpGage();
                }
            }
        }
    }

    //!< サポーターの初回狂化スキルの狂化を解く.
    public void DoSupporterInitAngry()
    {
        foreach (var card in m_cards)
        {
            card.DestroyBuff(Card.BuffType.Berserk);
        }
    }
    #endregion

    #region 反射
    //!< 跳ね返しの相手を受け付けたカード.
    List<Card> m_reflectionReservedCardList = new List<Card>();

    //!< 跳ね返しの相手を受け付けたカードを覚える(PrepareReflection で跳ね返す).
    public void ReserveReflection(Card card)
    {
        if (!m_reflectionReservedCardList.Contains(card))
        {
            m_reflectionReservedCardList.Add(card);
        }
    }

    //!< 跳ね返すカードをまとめる.
    public void PrepareReflection()
    {
        m_reflectionCardList.Clear();
        m_reflectionCount = 0;
        foreach (var card in m_reflectionReservedCardList)
        {
            if (card.IsDead())
            {
                continue;
            }
            m_reflectionCardList.Add(card);
        }
        m_reflectionReservedCardList.Clear();
    }

    public bool HasReflection()
    {
        return m_reflectionCardList.Count > 0;
    }

    //!< 跳ね返しを始める(Update の State.Reflection で1枚ずつ出す).
    public void DoReflection()
    {
        m_reflectionCount = 0;
        m_reflectionTime = 0f;
        ClearSEFlag();
        SetState(State.Reflection);
    }

    //!< 跳ね返し中か.
    public bool IsReflecting()
    {
        if (m_state == State.Reflection)
        {
            return true;
        }
        foreach (var card in m_reflectionCardList)
        {
            if (card.state != Card.State.None && card.state != Card.State.Idle && card.state != Card.State.DEAD)
            {
                return true;
            }
        }
        m_reflectionCardList.Clear();
        return false;
    }
    #endregion

    #region SPサポート
    //!< SPサポートの効果を付け直す.
    public void ReactivateSpSupport(Action onComplete, bool isResume = false)
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead() || card.GetBuff(Card.BuffType.SpSupport) == null)
            {
                continue;
            }
            SetupSpSupport(card, isResume);
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion

    #region スペシャルスキル
    //!< スペシャルスキルを指定の ID のものに差し替える.
    public void SwitchSpSkillData(Card card, int skillId, long userCardId)
    {
        SkillData skillData = SearchSkillData(null, skillId, userCardId);
        if (skillData == null)
        {
            return;
        }
        card.param.PrepareTemporarySpSkillData(skillData);
    }

    //!< デッキのカードのスキルから探す(card が null なら全員).
    public SkillData SearchSkillData(Card card, int skillId, long userCardId)
    {
        foreach (var c in GetCardListAll())
        {
            if (card != null && c != card)
            {
                continue;
            }
            if (userCardId >= 0 && c.param.id != userCardId)
            {
                continue;
            }
            if (c.param.spSkillData != null && c.param.spSkillData.id == skillId)
            {
                return c.param.spSkillData;
            }
            if (c.param.m_advancedSpSkillData != null && c.param.m_advancedSpSkillData.id == skillId)
            {
                return c.param.m_advancedSpSkillData;
            }
        }
        return null;
    }

    //!< 最後に使われたスペシャルスキル(card が指定されたらそのカードのもの).
    public SkillData SearchLastExecSpSkillData(Card card)
    {
        if (card != null)
        {
            return card.GetSpSkillData();
        }
        // the skill that the card's UseSpecialSkill keeps in PlayersStatus
        PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
        return SearchSkillData(null, playersStatus.GetLastExecSpSkillID(), playersStatus.GetLastExecSpSkillUserCardID());
    }

    //!< 発動後追加効果の値をリセット.
    public void ResetSSPostActionValues()
    {
        m_ssPostActionPartyHp = 0;
        m_ssPostActionOwnHp = 0;
        m_ssPostActionChain = 0;
    }

    //!< 発動後追加効果の値を計算.
    public void CalcSSPostActionValues(Card.PostActionType type, int value, Card card)
    {
        switch (type)
        {
        case Card.PostActionType.HpReducePartyValue:
            m_ssPostActionPartyHp -= value;
            break;
        case Card.PostActionType.HpReducePartyPercentage:
            m_cards.ForEach(c => m_ssPostActionPartyHp -= c.GetMaxHP() * value / 100);
            break;
        case Card.PostActionType.HpRecoverPartyValue:
            m_ssPostActionPartyHp += value;
            break;
        case Card.PostActionType.HpRecoverPartyPercentage:
            m_cards.ForEach(c => m_ssPostActionPartyHp += c.GetMaxHP() * value / 100);
            break;
        case Card.PostActionType.AddChain:
            m_ssPostActionChain += value;
            break;
        case Card.PostActionType.HpReduceOwnValue:
            m_ssPostActionOwnHp -= value;
            break;
        case Card.PostActionType.HpReduceOwnPercentage:
            m_ssPostActionOwnHp -= card.GetMaxHP() * value / 100;
            break;
        case Card.PostActionType.HpRecoverOwnValue:
            m_ssPostActionOwnHp += value;
            break;
        case Card.PostActionType.HpRecoverOwnPercentage:
            m_ssPostActionOwnHp += card.GetMaxHP() * value / 100;
            break;
        }
    }
    #endregion

    #region 覚醒スキル
    //!< 覚醒スキルの実行を積む.
    private void SetupAwakeSkill(SkillData.AwakeType type, Card card)
    {
        m_awakeSkillExecList.Add(new AwakeSkillExecInfo(type, card));
        m_awakeSkillTime = 0f;
        SetState(State.AwakeSkill);
    }

    //!< 問題を戻す覚醒スキルを持つカードがいるか.
    public bool CheckValidRewindQuizAwake()
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            if (card.HasAwakeSkill(SkillData.AwakeType.RewindQuiz))
            {
                return true;
            }
        }
        return false;
    }

    //!< 問題を戻す覚醒スキルの演出.
    public void SetupRewindQuizAwake(Action onEnd)
    {
        m_rewindQuizAwakeEndAction = onEnd;
        m_isFinishedQuizIncorrectAwakeEffect = false;
        m_effectState = EffectState.InvokeRewindQuizAwake;
    }

    //!< レジェンド覚醒: 味方の回復.
    private void SetupRecoverByAwake(SkillData awake)
    {
        int value = awake.param2;
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            int recover = awake.paramType == SkillData.PARAM_PERCENT ? card.GetMaxHP() * value / 100 : value;
            card.RecoverHp(recover, (int)Attr.ALL, false, true);
        }
    }

    //!< レジェンド覚醒: ダメージブロック.
    private void SetupDamageBlockByAwake(SkillData awake)
    {
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            card.SetupBuff(Card.BuffType.AwakeDamageBlock, awake.param3, awake.paramType, (int)Attr.ALL, -1, 0, true);
        }
    }

    //!< レジェンド覚醒: 回避.
    private void SetupEvasionByAwake(SkillData awake, Card card)
    {
        if (card.IsDead())
        {
            return;
        }
        card.SetupBuff(Card.BuffType.Evasion, awake.param, awake.paramType, card.GetAttr(), awake.param2);
    }

    //!< レジェンド覚醒: 敵の行動を遅らせる.
    private void SetupDelayByAwake(SkillData awake)
    {
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
        foreach (var enemy in enemyMgr.GetAllEnemy())
        {
            if (enemy.IsDead())
            {
                continue;
            }
            if (!enemy.IsAbnormalStatus(Enemy.Status.Slowly))
            {
                enemy.SetSlowly(awake.param2);
                enemy.RefreshAttackTurnSpr();
            }
        }
    }

    //!< レジェンド覚醒: 会心アップ.
    private void SetupCriticalUpByAwake(SkillData awake, Card card)
    {
        if (card.IsDead())
        {
            return;
        }
        card.SetupBuff(Card.BuffType.AwakeCriticalUp, awake.param2, awake.paramType, card.GetAttr(), -1, 0, true);
    }

    //!< レジェンド覚醒: 死の宣告. 付けられた敵がいたら true.
    private bool SetupDeathWarrantByAwake(SkillData awake, Card card)
    {
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
        m_awakeDeathWarrantTargetEnemy = new List<Enemy>();
        foreach (var enemy in enemyMgr.GetAllEnemy())
        {
            if (enemy.IsDead())
            {
                continue;
            }
            enemy.SetupBuff(Enemy.BuffType.DeathWarrant, 0, awake.paramType, 1 << card.GetAttr(), awake.param);
            m_awakeDeathWarrantTargetEnemy.Add(enemy);
        }
        return m_awakeDeathWarrantTargetEnemy.Count > 0;
    }

    //!< 死の宣告の追加演出.
    private void SetupDeathWarrantByAwakeAdditional(SkillData awake, Card card)
    {
        if (m_awakeDeathWarrantTargetEnemy == null)
        {
            return;
        }
        CreateLegendSkillEffect(SkillData.AwakeType.LegendDeathWarrant, card);
        m_awakeDeathWarrantTargetEnemy = null;
    }

    //!< 死亡時の覚醒スキル(ゲートディフェンダー)の演出.
    private void CreateGateDefendersDeathEffect(SkillData skillData, string effectAssetName, Action onEnd)
    {
        CreateMusicRecoverHpAfterBattleEffect(effectAssetName, 0f);
        if (onEnd != null)
        {
            onEnd();
        }
    }

    //!< レジェンドモードのカードの覚醒スキルで target が受ける値(target が Own なら自分だけ).
    private int GetLegendAwakeValue(Card card, SkillData skill, UserDeckData target, int baseValue, int value)
    {
        if (skill.target == (int)SkillData.Target.Own && card.param != target)
        {
            return 0;
        }
        return skill.paramType == SkillData.PARAM_PERCENT ? baseValue * value / 100 : value;
    }

    //!< レジェンド覚醒による最大HPの増減(HP減少攻撃アップはHPを減らす).
    private void CalcAdvMaxHpUpByLegendAwake(UserDeckData target, bool isLegendBySpPanel, out int hpUp)
    {
        hpUp = 0;
        foreach (var card in m_cards)
        {
            if (card.IsDead())
            {
                continue;
            }
            bool isLegend = card.param.IsBasisAdSSActiveFlag || (isLegendBySpPanel && card.IsLegendBySpPanel());
            if (!isLegend)
            {
                continue;
            }
            foreach (var skill in card.SearchAwakeSkillAll(SkillData.AwakeType.LegendHpReduseAttackUp))
            {
                hpUp -= GetLegendAwakeValue(card, skill, target, (int)target.m_initHealth, skill.param2);
            }
        }
    }

    //!< レジェンド覚醒による攻撃力アップ.
    private void CalcAdvAttackUpByLegendAwake(UserDeckData target, out int atkUpValue, out float atkUpRate)
    {
        atkUpValue = 0;
        atkUpRate = 0f;
        SkillData.AwakeType[] types = {
            SkillData.AwakeType.LegendAttackUpRecover,
            SkillData.AwakeType.LegendHpReduseAttackUp,
            SkillData.AwakeType.LegendAtkUpRecoverDamageBlock,
            SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck,
        };
        foreach (var card in m_cards)
        {
            if (card.IsDead() || !card.param.IsBasisAdSSActiveFlag)
            {
                continue;
            }
            foreach (var type in types)
            {
                foreach (var skill in card.SearchAwakeSkillAll(type))
                {
                    if (skill.target == (int)SkillData.Target.Own && card.param != target)
                    {
                        continue;
                    }
                    if (skill.paramType == SkillData.PARAM_PERCENT)
                    {
                        atkUpRate += skill.param / 100f;
                    }
                    else
                    {
                        atkUpValue += skill.param;
                    }
                }
            }
        }
    }
    #endregion

    #region カードの準備
    //!< デッキのカードの横の間隔.
    const float CARD_INTERVAL_X = 120f;

    //!< デッキのカードを並べて表示し、撤退カードは隠す.
    private void InitCardObject()
    {
        for (int i = 0; i < m_cards.Count; i++)
        {
            Card card = m_cards[i];
            card.gameObject.SetActive(true);
            card.transform.localPosition = new Vector3((i - (m_cards.Count - 1) * 0.5f) * CARD_INTERVAL_X, DEFAULT_CARD_POSITION.y, DEFAULT_CARD_POSITION.z);
        }
        if (m_escapeCard != null)
        {
            m_escapeCard.transform.localPosition = DEFAULT_ESCAPE_CARD_POSITION;
            m_escapeCard.gameObject.SetActive(false);
        }
    }

    //!< カードの状態の初期化.
    private void InitCardState()
    {
        foreach (var card in m_cards)
        {
            card.SetState(card.IsDead() ? Card.State.DEAD : Card.State.Idle);
            card.m_isDied = card.IsDead();
        }
        m_state = State.Idle;
        m_effectState = EffectState.None;
    }
    #endregion

    //!< 行動覚醒スキルを初期化する(初回バトル開始時).
    public void InitializeAwakeSkillList()
    {
        foreach (Card card in GetCardListAll())
        {
            if (card != null && card.param != null)
            {
                card.InitializeActionAwakeSkill();
            }
        }
    }

    //!< アプリが中断から戻った時、途中の移動演出を終わらせておく.
    public void ApplicationPauseFalseAction()
    {
        ApearComplete();
    }

    #region 敵を倒したときの行動覚醒スキル
    public bool IsNeedExecuteActionAwakeSkillOnKillEnemy()
    {
        foreach (Card card in GetCardList())
        {
            if (card != null && card.IsNeedExecuteActionAwakeSkillOnKillOnEnemy())
            {
                return true;
            }
        }
        return false;
    }

    //!< カードの行動覚醒スキルを順に発動し、全部終わったら onComplete.
    public void ExecuteActionAwakeSkillOnKillEnemy(Action onComplete)
    {
        StartCoroutine(ExecuteActionAwakeSkillOnKillEnemyRoutine(onComplete));
    }

    private IEnumerator ExecuteActionAwakeSkillOnKillEnemyRoutine(Action onComplete)
    {
        foreach (Card card in GetCardList())
        {
            if (card != null && card.IsNeedExecuteActionAwakeSkillOnKillOnEnemy())
            {
                yield return card.ExecuteActionAwakeSkillOnKillEnemy();
            }
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion
}
