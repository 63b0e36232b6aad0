/*
 * Saves a list of CardData as a MsgPack string and restores it. Each card is converted to and from
 * LSCardData through LSAreaDataManager in both directions, and list order is kept.
 */
using System.Collections.Generic;

/// <summary>
/// 「加算報酬カードリスト」のLSデータ管理クラス.
/// </summary>
public class LSAdditionalRewardCardListManager
{
    /// <summary>
    /// 「加算報酬カードリスト」LSデータの作成
    /// </summary>
    public static string MakeSaveString(List<CardData> tmpDataList)
    {
        if(tmpDataList == null || tmpDataList.Count == 0)
        {
            return string.Empty;
        }

        // No element is skipped, so the packed list has exactly as many entries as the input, in
        // the same order.
        List<LSCardData> lsDataDict = new List<LSCardData>();

        int cardListCount = tmpDataList.Count;
        for(int i = 0; i < cardListCount; ++i)
        {
            var lsCardData = LSAreaDataManager.CardData2LSCardData(tmpDataList[i]);
            lsDataDict.Add(lsCardData);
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
    public static List<CardData> Parse(string str)
    {
        // Null or empty input returns null; a non-empty string is unpacked as List<LSCardData>,
        // and each entry is converted back into a new CardData list.
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        
        var lsDataDict = packer.Unpack<List<LSCardData>>(packer.GetBytes(str));

        List<CardData> cardDataList = new List<CardData>();
        int cardListCount = lsDataDict.Count;
        for(int i = 0; i < cardListCount; ++i)
        {
            var cardData = LSAreaDataManager.LSCardData2CardData(lsDataDict[i]);
            cardDataList.Add(cardData);
        }

        return cardDataList;
    }

}
