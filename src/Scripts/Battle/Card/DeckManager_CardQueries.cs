/*
 * Queries and bulk updates over the deck's cards in m_cards, plus the optional escape card in
 * m_escapeCard. Most methods loop over m_cards directly, while GetCardListAll builds a fresh list
 * that also holds the escape card when it has param data. Turn-start actions and quest-wide buffs
 * run once each, guarded by isAct flags on the data objects they read. The SS steal check moves
 * m_esSSStealState from Ready through Play back to Idle with coroutines, waiting on the shared
 * m_effectState. Hiding the deck saves its root position and moves it off screen; unhiding
 * restores it, with m_isHiding keeping the two calls paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class DeckManager : EL_Singleton<DeckManager>
{
    /// <summary>
    /// Result of GetDeckAnalyzeState: each flag tells whether some card in the deck carries the
    /// matching analyze-type awake skill.
    /// </summary>
    public struct DeckAnalyzeState
    {
        public bool analyze;
        public bool analyzeNextAction;
        public bool analyzeHP;
        public bool analyzeAccuracy;
        /// <summary>
        /// Highest param among the deck's AnalyzeAngry awake skills, cast to the dialog enum; NONE
        /// when the skill lookup returns null.
        /// </summary>
        public DialogInfo.AnalyzeAngryType analyzeAngryType;
        public bool analyzeCounter;
    }
    /// <summary>
    /// スキル効果中に一時的にカードを表示非表示するときの理由
    /// </summary>
    public enum DeckHideType
    {
        GenreSelect = 0,            // ジャンル選択時
        Collect,                    // 正解演出時からスキル演出まで
        Collect_QuestionOut,        // 正解演出時にスキル演出が無く次のクイズが出力された=>隠さず邪魔なので画面外に移動
        Incollect,                  // 不正解演出時からスキル演出まで
        Incollect_QuestionOut,      // 不正解演出時にスキル演出が無く次のクイズが出力された=>隠さず邪魔なので画面外に移動
        TimeOver,                   // タイムオーバー演出時からスキル演出まで
        TimeOver_QuestionOut,       // タイムオーバー演出時にスキル演出が無く次のクイズが出力された=>隠さず邪魔なので画面外に移動
        LineMatchingQuiz_END,       // クイズモード「つなげ！どうぶつしりトリ」の終了演出
        OffScreen,                  // リトライなどのオーバーレイ表示される時.必要ならカードを消す.
        OffQuizUI,                  // Quiz以外でUIを表現したいとき
        QuestionStart,              // クイズ出題（常時隠したままをゲームオーバー時のみ解除）
        /// <summary>
        /// Max follows the distinct values, so it equals 11 here; the aliases below reuse earlier
        /// values and do not move it, so any new distinct reason must go before Max.
        /// </summary>
        Max,
        Correct = Collect,
        Incorrect = Incollect,
        Mistake = Incollect,
        UnCorrect_QuestionOut = Incollect_QuestionOut,
        Draw_QuestionOut = Collect_QuestionOut,  // 描画パネル(NewSpotPicture)正解時
        Gamble = Collect,
        GachaCorrect = Collect,
        GachaMistake = Incollect,
    }
    /// <summary>
    /// Tracked in m_effectState; the SS steal sequence waits until it returns to None before going
    /// back to Idle.
    /// </summary>
    private enum EffectState
    {
        None,
        InvokeLegendMode,
        InvokeLegendBuff,
        InvokeLegendBuffAdditionalEffect,
        InvokeBattleStartAwake,
        InvokeDeathAwake,
        InvokeRewindQuizAwake,
    }
    public enum State
    {
        Idle,
        AnswerSkill,
        Summon,
        SaverArrive,
        AwakeSkill,
        Reflection,
        EffectBeforeATK,
        ExAwakeSupporterSummonInit,
        ExAwakeSupporterSummon,
        Max,
    }
    /// <summary>
    /// Cycle driven by CheckSSStealAfterSkillChage: Ready starts the effects, Play lasts while they
    /// run, and Idle means nothing is pending.
    /// </summary>
    public enum ES_SSStealState
    {
        Idle,
        Ready,
        Play,
    }

    /// <summary>
    /// Returns the first buff of the given type found on a living deck card, checking the escape
    /// card last and only when includeEscapeCard is true; returns null if nothing matches.
    /// SpSupport has its own branch because a buff of that type counts only when it has more than
    /// one turn left.
    /// </summary>
    public Card.Buff GetExistsCardBuff(Card.BuffType buffType, bool includeEscapeCard = false)
    {
        if (buffType == Card.BuffType.SpSupport)
        {
            foreach (Card card in m_cards)
            {
                if (card == null)
                    continue;

                // 死んでいるカードはスルー
                if (card.IsDead())
                    continue;

                // バフを取得
                Card.Buff buff = card.GetBuff(buffType);
                if (buff == null)
                    continue;

                // For SpSupport, a buff with turn 1 is skipped and the search goes on, so a later
                // card with turn 3 would be returned instead.
                if (buff.turn > 1)
                    return buff;
            }
            // The escape card is checked only when it exists, has param data and is alive, so
            // buffs on deck cards always take precedence.
            if (includeEscapeCard && m_escapeCard != null && 
                (m_escapeCard.param != null) &&
                !m_escapeCard.IsDead())
            {
                Card.Buff buff2 = m_escapeCard.GetBuff(buffType);
                if (buff2 != null && buff2.turn > 1)
                    return buff2;
            }
            return null;
        }
        else
        {
            foreach (Card card in m_cards)
            {
                if (card == null)
                    continue;

                // 死んでいるカードはスルー
                if (card.IsDead())
                    continue;

                // バフを取得
                Card.Buff buff = card.GetBuff(buffType);
                if (buff != null)
                    return buff;
            }
            if (includeEscapeCard && m_escapeCard != null && (
                m_escapeCard.param != null
                ) && !m_escapeCard.IsDead())
            {
                Card.Buff buff2 = m_escapeCard.GetBuff(buffType);
                if (buff2 != null)
                    return buff2;
            }
            return null;
        }
    }
    /// <summary>
    /// Returns the largest remaining turn count of the buff type among living cards, or 0 if no
    /// card has it. For example, turns 2 and 5 on two cards give 5. The escape card is compared
    /// only when includeEscapeCard is true.
    /// </summary>
    public int GetMaxTurnExistsBuff(Card.BuffType buffType, bool includeEscapeCard = false, long ignoreCardID = -1)
    {
        int turn = 0;
        for (int i = m_cards.Count, j = 0; j < i; ++j)
        {
            Card card = m_cards[j];
            // Dead cards are skipped, and so is the card whose id equals ignoreCardID; with the
            // default -1, only a card with id -1 would be excluded.
            if(card == null || card.IsDead() || card.param.id == ignoreCardID)
            {
                continue;
            }

            // バフを取得
            Card.Buff buff = card.GetBuff(buffType);
            // Only a strictly larger turn replaces the current maximum; a missing buff or an equal
            // or smaller turn leaves it unchanged.
            if (buff == null || turn >= buff.turn)
                continue;
            turn = buff.turn;
        }

        if (includeEscapeCard && m_escapeCard != null &&
            (m_escapeCard.param != null
            ) && !m_escapeCard.IsDead())
        {
            Card.Buff buff2 = m_escapeCard.GetBuff(buffType);
            if (buff2 != null && turn < buff2.turn)
                turn = buff2.turn;
        }
        return turn;
    }

    /// <summary>
    /// Takes the largest power-up maximum over all cards, including the escape card. Starting at 0
    /// means the result is never negative, and it is 0 when the list is empty.
    /// </summary>
    public int GetPowerUpHpMaxValue()
    {
        int result = 0;
        List<Card> cards = GetCardListAll();
        foreach ( Card card in cards )
        {
            result = Mathf.Max( result, card.GetPowerUpMaxFromBuff() );
        }
        return result;
    }

    public void ResetManualTarget()
    {
        List<Card> cards = GetCardListAll();
        foreach( Card card in cards )
        {
            card.InitializeTargeting();
        }
    }

    /// <summary>
    /// True as soon as any card in m_cards reports an effect before attack; the escape card is not
    /// checked.
    /// </summary>
    bool HasEffectBeforeATK()
    {
        foreach(Card card in m_cards)
        {
            if(card.HasEffectBeforeATK())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new list on every call, so callers can change it without touching m_cards. The
    /// escape card is added last and only when it has param data.
    /// </summary>
    public List<Card> GetCardListAll()
    {
        List<Card> cards = new List<Card>();
        cards.AddRange( m_cards );
        // 脱出カードも追加
        if( m_escapeCard != null && m_escapeCard.param != null )
        {
            cards.Add( m_escapeCard );
        }
        return cards;
    }
    public bool IsLeaderActive()
    {
        // Compares by reference, so this is true only while the leader card object is still in
        // m_cards.
        return m_cards.Exists( (card) => { return card == m_leaderCard; } );
    }
    public bool IsSpeakCardActive()
    {
        // Without this guard, a null speak card would match any null entry in m_cards.
        if (m_speakCard == null)
            return false;

        return m_cards.Exists((card) => { return card == m_speakCard; });
    }

    /// <summary>
    /// Sums each deck card's chain boost; the escape card is not included.
    /// </summary>
    public int GetAwakeSkillChainBoostValue()
    {
        int value = 0;
        for ( int i = 0 ; i < m_cards.Count ; ++i )
        {
            value += m_cards[ i ].GetAwakeSkillChainBoostValue();
        }
        return value;
    }

    public int GetLegendCardCount()
    {
        int count = 0;
        // Counts only cards returned by GetAliveCards that report legend mode.
        List<Card> cards = GetAliveCards();
        for(int i=0; i<cards.Count; ++i )
        {
            Card card = cards[i];
            if( card.IsLegendModeSafety() )
            {
                count++;
            }
        }
        return count;
    }

    public void SetEnableAllCardCollider( bool is_active )
    {
        for( int i = 0 ; i < m_cards.Count ; ++i )
        {
            Card card = m_cards[ i ];
            if( card == null || card.param == null ) continue;
            // Only cards with HP above 0 have their BoxCollider toggled; dead cards keep whatever
            // state their collider already had.
            if( card.param.currentHp > 0 )
            {
                card.CardBody.GetComponent<BoxCollider>().enabled = is_active;
            }
        }
    }

    public void RepaintCardFrameByInverseAttr()
    {
        // Uses GetCardListAll, so the escape card is repainted too when it has the inverse
        // attribute.
        List<Card> cards = GetCardListAll();
        if( cards == null || cards.Count < 1 )
        {
            return;
        }

        for( int i = 0; i< cards.Count; ++i )
        {
            if( cards[i].IsInverseAttr())
            {
                cards[i].SetInverseAttrView();
            }
        }
    }


    /// <summary>
    /// 属性反転バフが消えたタイミング(敵のスキル使用時)でリソースをリセット
    /// </summary>
    public void ResetCardFrameByInverseAttr()
    {
        // For each card flagged for reset, clears the flag, removes its looping attribute-inverse
        // face effect, and spawns an out effect on the card that shows the card's attribute icons.
        // Reads GetCardList rather than GetCardListAll.
        List<Card> cards = GetCardList();
        if (cards == null || cards.Count < 1)
        {
            return;
        }

        var bm = BattleSkillManager.I;
        // The battle skill manager's bundle resource list is rebuilt once before the loop, ahead
        // of the per-card SearchAndInstantiate calls made through the same manager.
        bm.ClearBundleResourceList();
        bm.MakeESBundleResourceList("EF_EN_AttrInverse_u8dh20ojdd");


        GameObject cardLoop = null;
        for ( int i = 0, max = cards.Count; i< max; ++i )
        {
            // Cards that have not requested the reset are skipped entirely.
            if (!cards [i].IsEffectRequiredFlag_ResetInverseAttr)continue;

            // The flag is cleared first, so a later call does not replay the effect for this card.
            cards[i].ResetInvokeFlag_ResetInverseAttrEffect();
           
            cardLoop = cards[i].GetFaceEffect("2D_Card_Loop");
            if ( cardLoop != null )
            {
                // The effect is unregistered before it is destroyed, so the card's face-effect
                // registry keeps no reference to a destroyed object.
                cards[i].UnRegisterFaceEffect( cardLoop );
                GameObject.DestroyImmediate( cardLoop );
            }
            GameObject work = bm.SearchAndInstantiate("2D_Card_Out");
            if (work != null)
            {
                // Attaches the spawned effect to the skill manager's object for notifications
                // before it is positioned on the card.
                Utils.AttachNotifyObject(work, bm.gameObject);

                AttrIconController ctrl = work.GetComponentInChildren<AttrIconController>();
                if (ctrl != null)
                {
                    // The controller is parsed before its icons are set from the card's main and
                    // sub attributes.
                    ctrl.Parse();
                    ctrl.SetIconActive(cards[i].GetAttr(), cards[i].GetSubAttr());
                }
                work.SetActive(true);
                // The effect is parented to the card body and then set to local zero, which places
                // it exactly at the card's origin.
                work.transform.parent = cards[i].CardBody.transform;
                work.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// 主属性が単色の属性の総数
    /// </summary>
    /// <returns></returns>
    public int GetSingleAttrCardCount()
    {
        // Counts deck cards with no sub attribute; the escape card is not included.
        int count = 0;
        for(int i=0; i<m_cards.Count; ++i)
        {
            if (!m_cards[i].HasSubAttr())
                count++;
        }
        return count;
    }

    /// <summary>
    /// デッキの属性の総数
    /// </summary>
    /// <param name="isIgnoreDead">死亡時に無視するか</param>
    /// <returns></returns>
    public int GetDeckAttrCount( bool isIgnoreDead = false )
    {
        // Collects the distinct attribute values from each card's main and sub attribute in a set.
        // For example, cards with main 0 and sub 2 plus main 2 with no valid sub give {0, 2}, so
        // the result is 2. The result is at most 5.
        List<Card> listCard = GetCardList();
        var count = new HashSet<int>();
        for( int i = 0, max = listCard.Count; i < max; ++i )
        {
            if( isIgnoreDead && listCard[ i ].IsDead() ) {
                continue;
            }
            // Only values from 0 to 4 are added; any other value is not counted.
            if( listCard[i].param.BasisAttr >= 0 && listCard[ i ].param.BasisAttr <= 4 )
            {
                count.Add( listCard[ i ].param.BasisAttr );
            }
            if( listCard[ i ].param.BasisSubAttr >= 0 && listCard[ i ].param.BasisSubAttr <= 4 )
            {
                count.Add( listCard[ i ].param.BasisSubAttr );
            }
        }

        return count.Count;
    }

    /// <summary>
    /// ギャンブルクリティカル対象をクリアする
    /// </summary>
    public void ClearGambleCriticalTarget()
    {
        // Clears the target only on cards that currently have a gamble critical.
        foreach (Card card in m_cards)
        {
            if (card.HasGambleCritical())
            {
                card.ClearGambleCriticalTarget();
            }
        }
    }

    /// <summary>
    /// 指定した敵IDの手動ターゲットを解除する.
    /// </summary>
    /// <param name="enemyID"></param>
    public void RemoveManualTargetByEnemyID( int enemyID )
    {
        // Tolerates both a null list and null entries, unlike most loops in this class.
        if( m_cards == null )
        {
            return;
        }
        for( int i = 0; i < m_cards.Count; ++i )
        {
            if( m_cards[ i ] != null )
            {
                m_cards[ i ].RemoveManualTargetByEnemyID( enemyID );
            }
        }
    }

    /// <summary>
    /// 恐怖ステータス有効化.
    /// </summary>
    public void UpdateBuffFearState() {
        // Caches the count at the start; each card updates its own fear state.
        for ( int i = m_cards.Count, n = 0; n < i; ++n ) {
            m_cards[n].UpdateBuffFearState();
        }
    }

    /// <summary>
    /// 指定属性カード一覧
    /// </summary>
    /// <param name="attr">属性</param>
    public List<Card> GetContainsAttrCards(int attr)
    {
        // Returns a new list of deck cards whose attributes include attr, skipping null cards and
        // cards without param data. The escape card is not searched.
        List<Card> result = new List<Card>();
        foreach( Card card in m_cards )
        {
            if( card == null || (card.param == null ) )
            {
                continue;
            }

            // 属性チェック
            if (card.ContainsAttr(attr))
            {
                result.Add( card );
            }
        }
        return result;
    }

    /// <summary>
    /// 指定属性カードの数
    /// </summary>
    /// <param name="attr">属性</param>
    public int GetContainsAttrCount(int attr)
    {
        // Builds the full list only to take its count.
        return GetContainsAttrCards(attr).Count;
    }

    /// <summary>
    /// 指定属性の組み合わせのカード一覧
    /// </summary>
    /// <param name="mainAttr">メイン属性</param>
    /// <param name="subAttr">サブ属性</param>
    /// <param name="isDeadCount">死亡でもカウント</param>
    public List<Card> GetMatchMainAndSubAttrCards( int mainAttr, int subAttr, bool isDeadCount = false )
    {
        // Same filtering as GetContainsAttrCards; isDeadCount is passed on so that each card
        // decides whether being dead excludes it.
        List<Card> result = new List<Card>();
        foreach( Card card in m_cards )
        {
            if( card == null || ( card.param == null ) )
            {
                continue;
            }

            // 属性チェック
            if( card.IsMatchMainAndSubAttr(mainAttr, subAttr, isDeadCount) )
            {
                result.Add( card );
            }
        }
        return result;
    }

    /// <summary>
    /// 指定属性の組み合わせのカード総数
    /// </summary>
    /// <param name="mainAttr">メイン属性</param>
    /// <param name="subAttr">サブ属性</param>
    /// <param name="isDeadCount">死亡でもカウント</param>
    public int GetMatchMainAndSubAttrCount( int mainAttr, int subAttr, bool isDeadCount = false )
    {
        return GetMatchMainAndSubAttrCards( mainAttr, subAttr, isDeadCount ).Count;
    }

    struct AwakeDamageUpParam
    {
        public int rate;    // 何%上げる.
        public int value;   // 増加数値.
    }

    #region パーティ全体ASダメージアップ

    /// <summary>
    /// Forwards the same enhance settings to every card in m_cards; the escape card does not
    /// receive them.
    /// </summary>
    public void SetupPartyASDamageEnhance(int effectValue ,int valueType, int mainAttr, int subAttr, int turn, bool isMax)
    {
        foreach (Card card in m_cards)
        {
            card.SetupASDamageEnhance(effectValue, valueType, mainAttr, subAttr, turn, isMax);
        }
    }
    #endregion


    /// <summary>
    /// Runs the current quest step's turn-start actions once: filling special skill gauges,
    /// applying quest-wide buffs, and swapping card images. Setting tsad.isAct at the end makes
    /// later calls do nothing for the same data.
    /// </summary>
    public void PlayTurnStartAction()
    {
        GameManager gm = GameManager.I;
        QuestStepData qsd = gm.GetCurrentQuestStepData();
        QuestStepEventInfo qsei = qsd.eventInfo;

        if ( qsei != null)
        {
            TurnStartActionData tsad = qsei.tnStActData;
            List<Card> cards = GetCardListAll();
            int cardCount = cards.Count;
            if (tsad != null && !tsad.isAct )
            {
                if( tsad.ssFull && cards != null )
                {
                    //キャラのスキルゲージをMaX
                    for (int i = 0; i < cardCount; ++i)
                    {
                        Card card = cards[i];
                        if ( card.param != null )
                        {
                            // Adds exactly the turns each card still needs, which fills its gauge
                            // to maximum; the special skill effect is then refreshed to match.
                            card.AddSSTurn(card.GetNeedTurnForMaxSSTurn(), true);
                            card.SetSpecialSkillEffect();
                        }
                    }
                }

                if (tsad.buffs != null)
                {
                    // SetAllQuestBuff also skips buffs that are already applied, so calling it
                    // again does not stack them.
                    SetAllQuestBuff(tsad.buffs);
                }

                if (tsad.ChangeCardImg != null)
                {
                    Texture2D[] tex2 = tsad.ChangeCardImg;

                    ChangeCardImg(tex2 , tsad);
                }

                tsad.isAct = true;
            }
        }
    }

    /// <summary>
    /// The texture array holds two textures per card in list order. Card i uses entries i*2 and
    /// i*2+1, so the card at index 2 gets textures 4 and 5. Each card id is mapped to its index so
    /// that ResumeChangeCardImg can rebuild the same pairing.
    /// </summary>
    public void ChangeCardImg(Texture2D[] cardTex , TurnStartActionData data)
    {
        List<Card> cards = GetCardListAll();
        for (int i = 0; i < cards.Count; i++)
        {
            data.ChangeCardImgDic.Add(cards[i].param.id, i);
            cards[i].SetChangeCardImg(cardTex[i * 2], cardTex[(i * 2) + 1]);
        }
    }

    public void ResumeChangeCardImg(Texture2D[] cardTex, TurnStartActionData data)
    {
        List<Card> cards = GetCardListAll();
        for (int i = 0; i < cards.Count; i++)
        {
            // Looks up the saved index by card id instead of using the current position, so each
            // card gets its original pair even if the list order has changed.
            int cardNo = data.ChangeCardImgDic[cards[i].param.id];
            cards[i].SetChangeCardImg(cardTex[(cardNo * 2)], cardTex[(cardNo * 2) + 1]);
        }
        // Marks the action as done, so PlayTurnStartAction will not apply the images a second
        // time.
        data.isAct = true;
    }

    /// <summary>
    /// 一箇所でクエスト次に発動するバフ（クエスト全体で効果が残る）
    /// </summary>
    /// <param name="data"></param>
    public void SetAllQuestBuff(List<BuffInfo> data)
    {
        // Each BuffInfo not yet flagged is applied to every card with param data, including the
        // escape card, and then flagged, so each buff is set up once per quest.
        List<BuffInfo> buff = data;
        List<Card> cards = GetCardListAll();
        int buffCount = buff.Count;
        int cardCount = cards.Count;

        for (int i = 0; i < buffCount; i++)
        {
            BuffInfo temp = buff[i];
            if ( !buff[i].isAct )
            {
                for (int n = 0; n < cardCount; ++n)
                {
                    if (cards[n].param != null)
                    {
                        cards[n].SetupBuff(temp.type, temp.value, temp.valueType, temp.attr,
                            temp.turn, temp.value2, false);
                    }
                }
                buff[i].isAct = true;
            }
        }
    }

    /// <summary>
    /// 覚醒スキル[分析]のスキルを持っているかを、カテゴリ別に取得
    /// </summary>
    /// <returns></returns>
    public DeckAnalyzeState GetDeckAnalyzeState()
    {
        // Analyze, Analyze3 and Analyze2 only need some card to have the skill; accuracy, enemy HP
        // and angry type also depend on each skill's param value.
        DeckAnalyzeState result = new DeckAnalyzeState();
        result.analyze = this.DeckHasAwakeSkill( SkillData.AwakeType.Analyze );
        result.analyzeNextAction = this.DeckHasAwakeSkill( SkillData.AwakeType.Analyze3 );
        result.analyzeAccuracy = this.DeckHasAnalyzeTypeAccuracyRate();
        result.analyzeHP = this.DeckHasAnalyzeTypeEnemyHp();
        result.analyzeAngryType = this.GetAnalyzeAngryType();
        result.analyzeCounter = this.DeckHasAwakeSkill( SkillData.AwakeType.Analyze2 );
        return result;
    }

    /// <summary>
    /// 指定した覚醒スキルを持つカードがいるか
    /// </summary>
    /// <returns></returns>
    public bool DeckHasAwakeSkill(SkillData.AwakeType awakeType)
    {
        // 指定したタイプの覚醒スキルを持つカード取得
        Card card = this.SearchCardByAwakeSkillType( awakeType );
        // True whenever SearchCardByAwakeSkillType finds any card with that awake type.
        if (card != null)
            return true;

        return false;
    }

    /// <summary>
    /// 指定覚醒スキル[分析]の命中率説明を持っているか
    /// </summary>
    /// <returns></returns>
    public bool DeckHasAnalyzeTypeAccuracyRate()
    {
        List<SkillData> listSkills = GetAwakeSkillsByType( SkillData.AwakeType.Analyze4 );
        if( listSkills == null )
        {
            return false;
        }

        for( int i = 0; i < listSkills.Count; ++i )
        {
            // An Analyze4 param of 0 or 1 enables the accuracy display.
            if( listSkills[ i ].param == 0 || listSkills[ i ].param == 1 )
                return true;
        }

        return false;
    }

    /// <summary>
    /// 指定覚醒スキル[分析]の敵残体力情報を持っているか
    /// </summary>
    /// <returns></returns>
    public bool DeckHasAnalyzeTypeEnemyHp()
    {
        List<SkillData> listSkills = GetAwakeSkillsByType( SkillData.AwakeType.Analyze4 );
        if( listSkills == null )
        {
            return false;
        }
        for( int i = 0; i < listSkills.Count; ++i )
        {
            // A param of 1 or 2 enables enemy HP, so param 1 turns on both this and the accuracy
            // display.
            if( listSkills[ i ].param == 1 || listSkills[ i ].param == 2 )
                return true;
        }

        return false;
    }

    /// <summary>
    /// 指定覚醒スキル[敵の怒りを知る]のタイプ
    /// </summary>
    /// <returns></returns>
    public DialogInfo.AnalyzeAngryType GetAnalyzeAngryType()
    {
        List<SkillData> listSkills = GetAwakeSkillAllByType( SkillData.AwakeType.AnalyzeAngry );
        if( listSkills == null )
        {
            return DialogInfo.AnalyzeAngryType.NONE;
        }

        // Starts at 0, so an empty list gives the enum value 0. Params 1 and 3 give 3, the
        // highest.
        int analyzeAngryType = 0;
        for( int i = 0; i < listSkills.Count; ++i )
        {
            analyzeAngryType = Math.Max( analyzeAngryType, listSkills[ i ].param );
        }
        return (DialogInfo.AnalyzeAngryType)analyzeAngryType;
    }


    public ES_SSStealState SSStealState
    {
        get { return m_esSSStealState; }
        set { m_esSSStealState = value; }
    }
    /// <summary>
    /// Returns true while an SS steal is pending (Ready or Play) and false when Idle. In Ready, it
    /// starts the effect on each card that has a steal target and waits for the longest one; it
    /// switches to Play, and after that delay it waits until m_effectState is None before returning
    /// to Idle. With no effect time it goes straight to Idle, but this call still returns true.
    /// </summary>
    public bool CheckSSStealAfterSkillChage()
    {
        switch (m_esSSStealState )
        {
            case ES_SSStealState.Ready:
                {

                    // Set from the quiz manager's pre-genre-entry flag before any effect starts:
                    // true when that trigger is off.
                    m_isNotCallLegendEffectEndAction = !(EL_Singleton<QuizManager>.I.IsPreGenreEntryTrigger);
                    float waitTime = 0f;
                    for (int i = 0, max = m_cards.Count; i < max; ++i)
                    {
                        Card c = m_cards[i];
                        if (c.SSStealEnemyIndex >= 0)
                        {
                            // Keeps the longest effect duration; with durations of 0.8 and 1.5 the
                            // wait is 1.5 seconds.
                            waitTime = Mathf.Max(c.PlaySSStealAfterSkillCherge(), waitTime);
                        }
                    }

                    if (waitTime > 0f)
                    {
                        m_esSSStealState = ES_SSStealState.Play;
                        Action onPlayed = () =>
                        {
                            StartCoroutine(Utils.WaitForUpdateFunction(() =>
                            {
                                return m_effectState == EffectState.None;
                            }, () =>
                            {
                                m_esSSStealState = ES_SSStealState.Idle;
                            }));
                        };
                        // The timer starts now; when it ends, onPlayed starts the second coroutine
                        // that polls the effect state.
                        StartCoroutine(Utils.WaitForSecondsCallback(waitTime, onPlayed));
                    }
                    else
                    {
                        m_esSSStealState = ES_SSStealState.Idle;
                    }
                }
                return true;
            case ES_SSStealState.Play:
                {

                    return true;
                }
           
        }
        return false;
    }

    /// <summary>
    /// 指定属性一致の単色カードリストを返す
    /// </summary>
    /// <param name="mainAttrBit"></param>
    /// <returns></returns>
    public List<Card> GetSingleAttrCardList(int mainAttrBit)
    {
        List<Card> listResult = new List<Card>();

        for (int i= 0 , max = m_cards.Count ; i < max ;i++)
            
        {
            Card card = m_cards[i];
            if (card == null)
                continue;

            if (card.param == null)
                continue;

            //単色のカードの主属性とカードの主のビットが一致
            if( card.IsMatchMainAttrAndSingleAttr( mainAttrBit ) )
            {
                listResult.Add(card);
            }
        }

        return listResult;
    }

    /// <summary>
    /// 指定属性一致の単色カード数を返す
    /// </summary>
    /// <param name="mainAttrBit"></param>
    /// <returns></returns>
    public int GetSingleAttrCardCount(int mainAttrBit)
    {
        return GetSingleAttrCardList(mainAttrBit).Count;
    }

    /// <summary>
    /// ダメージアキュムレーションを積む
    /// ターン経過
    /// </summary>
    public void AddDamageAccumulatedValue(int value) {
        // Adds the value to each deck card and then to the escape card whenever it is non-null,
        // without the param check that GetCardListAll uses.
        foreach (Card card in m_cards) {
            card.AddDamageAccumulatedValue(value);
        }

        if (m_escapeCard != null) {
            m_escapeCard.AddDamageAccumulatedValue(value);
        }
    }

    /// <summary>
    /// 回復アキュムレーションを積む
    /// ターン終了
    /// </summary>
    public void AddRecoverAccumulatedValue(int value) {
        // Same pattern as damage accumulation: every deck card, then the escape card if present.
        foreach (Card card in m_cards) {
            card.AddRecoverAccumulatedValue(value);
        }

        if (m_escapeCard != null) {
            m_escapeCard.AddRecoverAccumulatedValue(value);
        }
    }

    /// <summary>
    /// 援護キャラを設定する
    /// </summary>
    public void SetExAwakeSupporter(ExAwakeSupporterData data,bool isResume )
    {
        // Creates the supporter from a Resources prefab and parents it under
        // m_exAwakeSupporterRoot when set, otherwise under this object. If the prefab has an
        // ExAwakeSupporter component, it is set up with data and isResume and stored in
        // m_exAwakeSupporter. Finally it is registered with the QuestManager when one exists.
        GameObject supporter = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporter"));
        Transform trSupporter = supporter.transform;

        //親を設定
        trSupporter.parent = this.gameObject.transform; // とりあえずデフォの親
        if ( m_exAwakeSupporterRoot != null )
        {
            // 特殊設定があったら、
            trSupporter.parent = m_exAwakeSupporterRoot.transform;
        }

        //位置とスケールを調整
        trSupporter.localPosition = Vector3.zero;

        // Setting Transform.parent keeps the world transform, so the local position and scale are
        // reset after parenting to fit the new root.
        trSupporter.localScale = Vector3.one;

        ExAwakeSupporter exAwakeSupporter = supporter.GetComponent<ExAwakeSupporter>();

        if (exAwakeSupporter != null)
        {
            exAwakeSupporter.Setup( data , isResume);
            m_exAwakeSupporter = exAwakeSupporter;
        }

        // 援護キャラをQuestManager.Controllerのメンバに登録する.
        if( EL_Singleton<QuestManager>.IsValid() )
        {
            EL_Singleton<QuestManager>.I.SetExAwakeSupporterToController( exAwakeSupporter );
        }
    }

    /// <summary>
    /// 援護キャラの吹き出しを表示するかどうかを設定する
    /// </summary>
    public void SetExAwakeSupporterToastSetActive(bool isActive)
    {
        // Does nothing until SetExAwakeSupporter has stored a supporter.
        if (m_exAwakeSupporter == null)
        {
            return;
        }
        m_exAwakeSupporter.SetToastSetActive( isActive );
    }

    /// <summary>
    /// 強制的に全カードをIdle状態にする
    /// </summary>
    public void ForceSetAllCardIdle()
    {
        // Returns each non-null, living deck card to idle through OnCardReturn; dead cards and the
        // escape card are left as they are.
        for (int i = 0; i < m_cards.Count; i++)
        {
            if (m_cards[i] == null)
                continue;

            Card card = m_cards[i];

            // 死んでいる場合、スルー
            if (card.IsDead())
                continue;

            card.OnCardReturn();
        }
    }

    /// <summary>
    /// デッキアタックを飛ばす処理
    /// </summary>
    public void SkipDeckAttack()
    {
        // ASラベルアニメーション破棄.
        DestroyASLabelAnimation();
        // ダメージ・エフェクトクリア
        ClearParameter();

        //デッキを片付ける
        ForceSetAllCardIdle();
    }

    /// <summary>
    /// デッキを可視化状態を設定する.
    /// </summary>
    public void SetHideDeck( bool isHide )
    {
        // Hiding and unhiding are each ignored when the deck is already in that state, so repeated
        // calls are harmless.
        if( isHide )
        {
            HideDeck();
        }
        else
        {

            UnhideDeck();
        }
    }

    /// <summary>
    /// デッキ非表示
    /// </summary>
    void HideDeck()
    {
        // 既に非表示の場合は何もしない.
        if( m_isHiding )
        {
            return;
        }

        if( m_deckRoot == null )
        {
            return;
        }

        // 一応、iTween停止.
        iTween.Complete( m_deckRoot );

        // 非表示にするときは、元の位置を保存して画面外へ移動させる
        m_deckPrevPosForHiding = m_deckRoot.transform.localPosition;
        // The tween is completed before the position is saved, so the saved value is the final
        // position and not a point mid-tween; the root is then moved 1000 units up, off screen.
        m_deckRoot.transform.localPosition = new Vector3( 0.0f, 1000.0f, 0.0f );

        // This flag makes a second HideDeck return early, so the saved position is never
        // overwritten by the off-screen one.
        m_isHiding = true;
    }

    /// <summary>
    /// デッキ表示
    /// </summary>
    void UnhideDeck()
    {
        // 非表示になっていない場合は何もしない.
        if( !m_isHiding )
        {
            return;
        }

        if( m_deckRoot == null )
        {
            // If the root is gone, only the flag is cleared, so a later hide is not blocked.
            m_isHiding = false;
            return;
        }

        // 移動させた位置を元に戻して、表示状態に
        m_deckRoot.transform.localPosition = m_deckPrevPosForHiding;

        m_isHiding = false;
    }

    public List<Card> GetCardListIgnoreTargetCardAndDeadCard(Card card)
    {
        // Returns a new list of deck cards other than the given card (compared by reference) that
        // are still alive; the escape card is never included.
        return m_cards.Where(c => c != card && !c.IsDead()).ToList();
    }

}
