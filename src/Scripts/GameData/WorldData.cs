using UnityEngine;

/// <summary>
/// ワールドマップデータ.
/// </summary>
public class WorldData : AbstractData
{
    /// <summary>マップID.</summary>
    public int id;
    /// <summary>ワールドID.</summary>
    public int worldId;
    /// <summary>エリアID.</summary>
    public int areaId;
    /// <summary>エリア名.</summary>
    public string name;
    /// <summary>エリア説明.</summary>
    public string text;
    /// <summary>アイコン種別 0:DRAGON, 1:MAGE, 2:KJ.</summary>
    public int iconType;
    /// <summary>X座標.</summary>
    public float x;
    /// <summary>Y座標.</summary>
    public float y;
    /// <summary>開放に必要な所持クリスタル数.</summary>
    public int crystal;
    /// <summary>ステータス.</summary>
    public int state;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public WorldData() {}

    /// <summary>
    /// データをﾊﾟｰｽ.
    /// </summary>
    /// <param name="jsonObject">JSONObject.</param>
    public override void json2Data(JSONObject jsonObject)
    {
        this.id = getJsonIntField(jsonObject, "id", 0);
        this.worldId = getJsonIntField(jsonObject, "worldId", 0);
        this.areaId = getJsonIntField(jsonObject, "areaId", 0);
        this.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
        this.text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
        this.iconType = getJsonIntField(jsonObject, "iconType", 0);
        this.x = getJsonFloatField(jsonObject, "x", 0);
        this.y = getJsonFloatField(jsonObject, "y", 0);
        this.crystal = getJsonIntField(jsonObject, "crystal", 0);
        this.state = getJsonIntField(jsonObject, "state", 0);
    }

    /// <summary>
    /// 描画処理.
    /// </summary>
    public void printWorldData() {}

    /// <summary>
    /// 情報をﾊﾟｰｽ.
    /// </summary>
    /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
        if (this.id > 0)
        {
            return true;
        }
        return false;
    }
}
