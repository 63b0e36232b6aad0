/*
 * Builds a list of BuffInfo objects from the "BuffData" array in JSON. Each element is parsed in
 * order and appended to buffDataList.
 */
using System.Collections.Generic;

/// <summary>
/// クエストバフデータ
/// </summary>
public class QuestBuffData : AbstractData
{
    /// <summary>バフ配列キー</summary>
    public const string BUFF_DATA = "BuffData";

    /// <summary>
    /// バフリスト
    /// </summary>
    public List<BuffInfo> buffDataList = new List<BuffInfo>();

    public override void json2Data(JSONObject jsonObj)
    {
        // A missing key leaves buffDataList unchanged. A second json2Data call appends to the
        // entries already there instead of replacing them.
        if (jsonObj.HasField(BUFF_DATA))
        {
            JSONObject buffList = jsonObj.GetField(BUFF_DATA);
            for (int i = 0; i < GetJsonListCount(buffList); i++)
            {
                BuffInfo buff = new BuffInfo();
                buff.json2Data(buffList[i]);
                buffDataList.Add(buff);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    ///     jsonされたリストの返す
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    private int GetJsonListCount(JSONObject json)
    {
        System.Collections.ArrayList list = json.list;
        // A null list is counted as 0, so the loop body in json2Data is skipped.
        return (list != null) ? list.Count : 0;
    }
}
