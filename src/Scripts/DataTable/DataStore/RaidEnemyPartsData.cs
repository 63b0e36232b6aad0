/// <summary>
/// Stores one part of a raid enemy (id, part id, max HP, attribute and name), read from server JSON
/// by json2Data. A null object returns early and leaves every field as it was. A missing key gives
/// 0, or whatever getJsonStrField returns for the name. MakeLSData and AttachLSData copy the same
/// five fields in opposite directions, to and from an LSRaidPartsData, so a round trip keeps every
/// field.
/// </summary>
public class RaidEnemyPartsData : AbstractData
{
    public int id;
    public int partsID;
    public int maxHp;
    public int attr;
    public string partsName;

    public RaidEnemyPartsData()
    {

    }

    //	-== Json To Data ==-
    public override void json2Data(JSONObject jsonObj)
    {
        if (jsonObj == null)
        {
            return;
        }
        
        this.id = base.getJsonIntField(jsonObj, "id", 0);
        this.partsID = base.getJsonIntField(jsonObj, "pid", 0);
        this.maxHp = base.getJsonIntField(jsonObj, "hp", 0);
        this.attr = base.getJsonIntField(jsonObj, "attr", 0);
        this.partsName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObj, "name"), false);
    }

    public LSRaidPartsData MakeLSData()
    {
        LSRaidPartsData data = new LSRaidPartsData();
        data.id = this.id;
        data.partsID = this.partsID;
        data.attr = this.attr;
        data.maxHp = this.maxHp;
        data.partsName = this.partsName;

        return data;
    }

    public void AttachLSData( LSRaidPartsData lsData )
    {
        this.id = lsData.id;
        this.partsID = lsData.partsID;
        this.attr = lsData.attr;
        this.maxHp = lsData.maxHp;
        this.partsName = lsData.partsName;
    }

    //	-== Check Data is valid? ==-
    public override bool validateData()
    {
        return true;
    }
}
