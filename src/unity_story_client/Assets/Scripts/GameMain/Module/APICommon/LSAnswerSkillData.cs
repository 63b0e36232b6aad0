/*
 * Records each card's guard data for local saving as a MsgPack string and unpacks it again. Each
 * saved entry carries the card's position in the input list, so Parse returns LSAnswerSkillData
 * entries rather than cards, and the caller matches them back by cardIndex.
 */
using System.Collections.Generic;

/// <summary>
/// 設問スキルのLSデータ.
/// </summary>
public class LSAnswerSkillData
{
    public int cardIndex;
    public List<Card.AsGuardData> guardDataList;
}

/// <summary>
/// 設問スキルLSデータ管理クラス.
/// </summary>
public class LSAnswerSkillDataManager
{
    /// <summary>
    /// 設問スキルLSデータの作成
    /// </summary>
    public static string MakeSaveString(List<Card> cardList)
    {
        if(cardList == null || cardList.Count == 0)
        {
            return string.Empty;
        }

        List<LSAnswerSkillData> lsDataList = new List<LSAnswerSkillData>();

        for(int i = 0; i < cardList.Count; ++i)
        {
            var card = cardList[i];
            if(card == null)
            {
                continue;
            }

            var data = new LSAnswerSkillData();
            // The index is taken before null cards are dropped, so for [cardA, null, cardB] the
            // entries have cardIndex 0 and 2.
            data.cardIndex = i;
            data.guardDataList = new List<Card.AsGuardData>();
            foreach(var guardData in card.guardDataList)
            {
                // A new AsGuardData holding only attr, paramType and param is built for each
                // entry, so the saved list carries just those three fields.
                var tmpData = new Card.AsGuardData();
                tmpData.attr = guardData.attr;
                tmpData.paramType = guardData.paramType;
                tmpData.param = guardData.param;
                data.guardDataList.Add(tmpData);
            }

            lsDataList.Add(data);
        }

        if(lsDataList.Count == 0)
        {
            return string.Empty;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        string ret;
        ret = packer.PackAndStringizing(lsDataList);

        return ret;
    }

    /// <summary>
    /// LSから設問スキルLSデータを生成
    /// </summary>
    public static List<LSAnswerSkillData> Parse(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        
        return packer.Unpack<List<LSAnswerSkillData>>(packer.GetBytes(str));
    }
}
