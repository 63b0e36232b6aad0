/// <summary>
/// バフ情報クラス
/// </summary>
public class BuffInfo : AbstractData
{
    /// <summary>バフタイプ</summary>
    public Card.BuffType type;
    /// <summary>バフバリュー</summary>
    public int value;
    /// <summary>バフバリュータイプ</summary>
    public int valueType;
    /// <summary>バフ属性(0は全属性)</summary>
    public int attr;
    /// <summary>ターン</summary>
    public int turn;
    /// <summary>バフバリュー2</summary>
    public int value2;
    /// <summary>無限かどうか</summary>
    public bool isEndless;
    /// <summary>復活するかどうか</summary>
    public bool isResume;
    /// <summary>バフバリュー3</summary>
    public int value3;
    /// <summary>友情が効くカードが始めから出ているか</summary>
    public bool isSpSupportChild;
    /// <summary>先頭に追加するか</summary>
    public bool isAddFront;
    /// <summary>次ターンから効くか(ロジック内のみ)</summary>
    public bool isAct = false;
    /// <summary>復活する時に使用する応援のインデックス</summary>
    public int enemyDeadRecoverIndex = -1;
    /// <summary>エフェクトを表示するか</summary>
    public bool isDispEffect = true;
    /// <summary>友情ボーナス時発動するカード</summary>
    public long spSupportUserCardId = -1;

    /// <summary>
    /// バフ情報が正しいか判定する
    /// </summary>
    /// <returns>バフ情報は正しい</returns>
    public override bool validateData()
    {
        // Every parsed buff is accepted, because no field is checked.
        return true;
    }

    /// <summary>
    /// jsonからバフ情報クラスに変換する
    /// </summary>
    /// <param name="jsonObj">SerializeされたBuffInfoの詳細キー</param>
    public override void json2Data(JSONObject jsonObj)
    {
        // The integer under "t" is cast directly to Card.BuffType; any missing key reads as 0.
        // Only these five fields come from JSON. value2, value3 and the flags keep their initial
        // values, for example -1 for enemyDeadRecoverIndex and spSupportUserCardId, and true for
        // isDispEffect.
        type = (Card.BuffType)jsonObj.GetInt("t", 0);
        value = jsonObj.GetInt("v1", 0);
        valueType = jsonObj.GetInt("vt", 0);
        attr = jsonObj.GetInt("at", 0);
        // turn keeps 0 when "tn" is absent, as do the other integer reads above.
        turn = jsonObj.GetInt("tn", 0);
    }
}
