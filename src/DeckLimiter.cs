using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Every condition must pass for the deck to be accepted. Unknown condition types are skipped.
/// </summary>
public class DeckLimiterClientJudge : IDeckLimiter
{
     /// <summary>
    /// セルフ判定とサーバ判定で処理を共通して扱えるようにする用のIF
    /// つまり、入れ替えさせたくないケースに使うやつ
    /// In order to be able to handle processing in common with self-judgment and server judgment
    /// I.e. The one to use in the A case that you do not want to replace
    /// </summary>

    public List<QuestData.ClientCheckLimit> LimitConditions;
    public DeckLimiterClientJudge(List<QuestData.ClientCheckLimit> limitConditions)
    {
        LimitConditions = limitConditions;
    }

    /// <summary>
    /// Limits are stored as strings and read back with getIntValue. Any other rule leaves the list
    /// empty, so every deck passes.
    /// </summary>
    public DeckLimiterClientJudge(Consts.PVN_EV_RULE rule, int limitValue)
    {
        LimitConditions = new List<QuestData.ClientCheckLimit>();
        switch (rule)
        {
            case Consts.PVN_EV_RULE.LIMITED_CARD_NUM:
                // It is not an attribute count but the number of cards is increased.
                // Naming on the conditions side is the design administrator's choice.
                // Although the item name has the attribute cnt, the NUM card is treated
                // 属性カウントではなくカード数が増える
                // 条件側の命名はデザイン管理者の選択によるもの
                // 項目名は attr cnt が付いているが、NUM カードは扱います 
                LimitConditions.Add(new QuestData.ClientCheckLimit(Consts.LIMIT_QUEST_TYPE.DECK_CARD_CNT, limitValue.ToString()));

                break;
            case Consts.PVN_EV_RULE.LIMITED_DECK_COST:
                LimitConditions.Add(new QuestData.ClientCheckLimit(Consts.LIMIT_QUEST_TYPE.DECK_COST, limitValue.ToString()));
            break;
        }

    }

    public bool CheckDeckLimit(int deckNo)
    {
        // A null list means the deck has no limits.
        if (LimitConditions == null)
        {
            return true;
        }

        for (int i = 0; i < LimitConditions.Count; i++)
        {
            QuestData.ClientCheckLimit item = LimitConditions[i];
            UserDeckData[] deckData = EL_Singleton<GameManager>.GetInstance().GetUserDeck(deckNo);
            if (item.TYPE == Consts.LIMIT_QUEST_TYPE.ATTR_CNT)
            {
                if (!CardUtils.CheckAttributeCountLessThanNumber(deckData, item.getIntValue()))
                    return false;
            }
            else if (item.TYPE == Consts.LIMIT_QUEST_TYPE.DECK_COST)
            {
                int deckCount = 0;
                foreach (UserDeckData card in deckData)
                {
                    // The limit is inclusive. Costs of 10, 12 and 8 total 30, which passes a limit
                    // of 30 and fails a limit of 29.
                    deckCount += card.cost;
                }
                if (item.getIntValue() < deckCount)
                    return false;
            }
            else if (item.TYPE == Consts.LIMIT_QUEST_TYPE.DECK_CARD_CNT)
            {
                // Every entry in the deck counts. A limit of 4 rejects a deck of 5.
                if (item.getIntValue() < deckData.Length)
                    return false;
            }


        }

        return true;
    }
}

/// <summary>
/// Only listed deck numbers are accepted. A null list allows every deck, and an empty list allows
/// none.
/// </summary>
public class DeckLimiterServerJudge : IDeckLimiter
{
    /// <summary>
    /// セルフ判定とサーバ判定で処理を共通して扱えるようにする用のIF
    /// 入れ替わらないのを強要するのではなく、そもそマッチング時に指定したデッキしか使えなくするパターン
    /// In order to be able to handle processing in common with self-judgment and server judgment
    /// It is not to force the same thing to be replaced but to use only the decks specified at the time of matching
    /// </summary>

    public List<int> AllowedDeckNoList;

    public DeckLimiterServerJudge(List<int> allowedDeckNoList)
    {
        AllowedDeckNoList = allowedDeckNoList;
    }

    public bool CheckDeckLimit(int deckNo)
    {
        if (AllowedDeckNoList == null)
        {
            return true;
        }

        if (AllowedDeckNoList.Contains(deckNo))
        {
            return true;
        }

        return false;
    }
}
