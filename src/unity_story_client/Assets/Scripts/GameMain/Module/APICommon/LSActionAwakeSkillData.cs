/*
 * Turns the action-awake skills of a card list into one MsgPack string for local saving, and reads
 * it back. MakeSaveString keys each skill list by the card's position in the given list and stores
 * each skill's category as an int, its index and its int values. Parse unpacks the same dictionary
 * shape, so LSActionAwakeSkillData's fields must match on both sides.
 */
using System.Collections.Generic;

/// <summary>
/// アクション覚醒スキルのLSデータ.
/// </summary>
public class LSActionAwakeSkillData
{
    public int category;
    public int index;
    public Dictionary<string, int> intValues;
}

/// <summary>
/// アクション覚醒スキルのLSデータ管理クラス.
/// </summary>
public class LSActionAwakeSkillDataManager
{
    /// <summary>
    /// アクション覚醒LSデータの作成
    /// </summary>
    public static string MakeSaveString(List<Card> cardList)
    {
        if(cardList == null || cardList.Count == 0)
        {
            return string.Empty;
        }

        // Null cards and cards whose skill list is null get no entry, so keys can skip positions:
        // for [cardA, null, cardB] the keys are 0 and 2.
        Dictionary<int, List<LSActionAwakeSkillData>> lsDataDict = new Dictionary<int, List<LSActionAwakeSkillData>>();

        int cardListCount = cardList.Count;
        for(int i = 0; i < cardListCount; ++i)
        {
            if(lsDataDict.ContainsKey(i))
            {
                continue;
            }

            var card = cardList[i];
            if(card == null)
            {
                continue;
            }

            var actionAwakeSkillList = card.GetActionAwakeSkillList();
            if(actionAwakeSkillList == null)
            {
                continue;
            }

            var actionAwakeSkillListCount = actionAwakeSkillList.Count;
            var dataList = new List<LSActionAwakeSkillData>(actionAwakeSkillListCount);
            for (var j = 0; j < actionAwakeSkillListCount; ++j)
            { 
                var skill = actionAwakeSkillList[j];
                var data = new LSActionAwakeSkillData();
                data.category = (int)skill.Category;
                data.index = skill.Index;
                data.intValues = skill.GetIntValues();

                dataList.Add(data);
            }

            lsDataDict.Add(i, dataList);
        }

        // If no card had a skill list, this returns an empty string instead of a packed empty
        // dictionary, and Parse maps that back to null.
        if(lsDataDict.Count == 0)
        {
            return string.Empty;
        }

        //=====================================
        //  LS_Infomationデータ作成
        //=====================================
        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        string ret;
        ret = packer.PackAndStringizing(lsDataDict);

        return ret;
    }

    /// <summary>
    /// LSからlsDataListを生成
    /// </summary>
    public static Dictionary<int, List<LSActionAwakeSkillData>> Parse(string str)
    {
        // Null or empty input yields null rather than an empty dictionary, so callers must check
        // for null.
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        
        return packer.Unpack<Dictionary<int, List<LSActionAwakeSkillData>>>(packer.GetBytes(str));
    }

}
