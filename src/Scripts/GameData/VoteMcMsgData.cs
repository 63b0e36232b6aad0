using UnityEngine;

/// <summary>
/// MCメッセージ情報.
/// </summary>
public class VoteMcMsgData : AbstractData
{
    /// <summary>メッセージ</summary>
    public string[] msg = new string[5];

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public VoteMcMsgData()
    {
    }

    /// <summary>
    /// JSON→データ変換(基本).
    /// </summary>
    /// <param name="jsonObject">JSONObject.</param>
    public override void json2Data(JSONObject jsonObject)
    {
        for (int i = 0; i < msg.Length; i++)
        {
            this.msg[i] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg" + (i + 1)));
        }
    }

    public void printVoteMsgData()
    {
    }

    /// <summary>
    /// 情報をﾊﾟｰｽ.
    /// </summary>
    /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
        return true;
    }
}
