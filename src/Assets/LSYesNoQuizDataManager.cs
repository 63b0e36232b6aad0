// ランサークイズ管理クラス

using UnityEngine;
using System;
using System.Collections.Generic;

using MsgPack;

/// <summary>
/// ランサークイズデータクラス
/// </summary>
public class LSYesNoQuizData
{
    /// <summary>
    /// Written as the list count by MakeSaveString; Parse loops over this count rather than the
    /// list's own size, so the two must agree.
    /// </summary>
    public int itemLength = 0;                             /// データ数
    public List <LSYesNoQuizDataItem> dataItemList;        /// KW判定残的データ
}


/// <summary>
/// ランサークイズデータ要素クラス
/// </summary>
public class LSYesNoQuizDataItem
{
    public int id;
    public int type;
    public int ri;
    public string text;             /// 単語
}


/// <summary>
/// ランサークイズデータ管理クラス
/// 送られてくるKWいるデータ形式
/// </summary>
public class LSYesNoQuizDataManager
{
    /// <summary>
    /// Copies each YesNoQuizData's id, type, ri and text into a flat LSYesNoQuizDataItem, swaps
    /// newlines in text for "@@", and packs the wrapper into a string with ObjectPacker; a null
    /// list gives String.Empty instead of a packed empty list.
    /// </summary>
    public static string MakeSaveString(List <YesNoQuizData> yesNoQuizDataList)
    {
        if (yesNoQuizDataList == null)
            return String.Empty;

        LSYesNoQuizData lsymQuizData    = new LSYesNoQuizData();
        int dataLength                  = yesNoQuizDataList.Count;

        lsymQuizData.itemLength         = dataLength;
        lsymQuizData.dataItemList       = new List <LSYesNoQuizDataItem>();

        for (int i = 0; i < dataLength; ++i)
        {
            LSYesNoQuizDataItem dataItem    = new LSYesNoQuizDataItem();
            YesNoQuizData yesNoQuizDataTmp  = yesNoQuizDataList[i];

            dataItem.id     = yesNoQuizDataTmp.id;
            dataItem.type   = yesNoQuizDataTmp.type;
            dataItem.ri     = yesNoQuizDataTmp.ri;

            // Null text is saved as an empty string, so after Parse such an entry comes back as ""
            // rather than null.
            if (yesNoQuizDataTmp.text != null)
                dataItem.text = yesNoQuizDataTmp.text.Replace("\n", "@@");
            else
                dataItem.text = String.Empty;

            lsymQuizData.dataItemList.Add(dataItem);
        }

        // Parse reverses this step with GetBytes followed by Unpack, so both sides must use the
        // same ObjectPacker format.
        ObjectPacker packer     = new ObjectPacker();
        return packer.PackAndStringizing(lsymQuizData);
    }
    /// <summary>
    /// 読込結果をもとにクイズデータを返す処理
    /// </summary>
    /// <returns>The data.</returns>
    public static List <YesNoQuizData> Parse(string str)
    {
        // Null or empty input gives null, not an empty list, so a null list passed to
        // MakeSaveString round-trips to null; callers must check for null.
        if (String.IsNullOrEmpty(str))
            return null;

        ObjectPacker packer                     = new ObjectPacker();
        LSYesNoQuizData lsYesNoQuizData         = packer.Unpack <LSYesNoQuizData>(packer.GetBytes(str));

        // A saved empty list has itemLength 0 and yields an empty, non-null list.
        int dataLength                          = lsYesNoQuizData.itemLength;        
        List <YesNoQuizData> yesNoQuizDataList  = new List <YesNoQuizData>();
        
        for (int i = 0; i < dataLength; i++)
        {
            YesNoQuizData yesNoQuizData     = new YesNoQuizData();
            LSYesNoQuizDataItem dataItem    = lsYesNoQuizData.dataItemList[i];

            yesNoQuizData.id    = dataItem.id;
            yesNoQuizData.type  = dataItem.type;
            yesNoQuizData.ri    = dataItem.ri;
            // Undoes the newline swap, e.g. saved "A@@B" becomes "A\nB"; null text stays null.
            yesNoQuizData.text  = (dataItem.text != null) ? dataItem.text.Replace("@@", "\n") : null;

            yesNoQuizDataList.Add(yesNoQuizData);
        }

        return yesNoQuizDataList;
    }


}
