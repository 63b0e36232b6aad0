/// <summary>
/// Carries a massive raid's helper count, boss HP before and after, and asset and jingle names and
/// versions; IsPlayBattleStartAsset decides from these whether the battle-start asset should play.
/// </summary>
public class MassiveRaidData : AbstractData
{
    public int helpPlayerNum;
    public int lastBossHp;
    public int currentBossHp;
    public string battleStartAssetName;
    public int assetVersion;
    public string escapeVictoryAssetName;
    public int escapeVictoryAssetVer;
    public int escapeVictoryJingleId;

    public override void json2Data(JSONObject jsonObj)
    {
        helpPlayerNum = jsonObj.GetInt("helpPlayerNum", 0);
        lastBossHp = jsonObj.GetInt("lastBossHp", 0);
        currentBossHp = jsonObj.GetInt("currentBossHp", 0);
        battleStartAssetName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "battleStartAssetName"), false);
        assetVersion = jsonObj.GetInt("assetVer", 0);
        escapeVictoryAssetName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "escapeVictoryAssetName"), false);
        escapeVictoryAssetVer = jsonObj.GetInt("escapeVictoryAssetVer", 0);
        escapeVictoryJingleId = jsonObj.GetInt("escapeVictoryJingleId", 0);
    }

    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    /// True only when helpers exist, the boss had HP, that HP has dropped and an asset name is set;
    /// e.g. 3 helpers, last 1000, current 800 and a name give true, while current 1000 gives false.
    /// </summary>
    public bool IsPlayBattleStartAsset() {
        return 0 < this.helpPlayerNum && 0 < this.lastBossHp && this.currentBossHp < this.lastBossHp && false == string.IsNullOrEmpty(this.battleStartAssetName);
    }
}
