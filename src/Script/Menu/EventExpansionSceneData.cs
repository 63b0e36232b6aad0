/// <summary>
/// Reads "extensionType" and, only for RELOADED2 or MARELESS_REVERIE, parses the same JSON object
/// into the matching extension data; for any other value both extension fields stay null.
/// </summary>
public class EventExpansionSceneData : AbstractData
{
    public static readonly string KEY_EXTENSION_TYPE = "extensionType";

    public enum ExtensionType
    {
        IDOL_CATS2 = 1,
        TOWER_DUNGEON = 2,
        RELOADED2 = 3,
        MARELESS_REVERIE = 4,
        /// <summary>
        /// Follows 4, so NONE is 5.
        /// </summary>
        NONE
    }

    public ExtensionType extensionType;

    public Reloaded2LaboratoryData reloaded2LaboratoryData;

    public MarelessReverieFacilityData marelessReverieFacilityData;

    public override void json2Data(JSONObject jsonObj)
    {
        this.extensionType = (ExtensionType)getJsonIntField(jsonObj, KEY_EXTENSION_TYPE);
        // The whole jsonObj is passed down, not a nested field, so the extension data reads its
        // keys from the same level as "extensionType".
        switch (this.extensionType)
        {
            case ExtensionType.RELOADED2:
                this.reloaded2LaboratoryData = new Reloaded2LaboratoryData();
                this.reloaded2LaboratoryData.json2Data(jsonObj);
                break;
            case ExtensionType.MARELESS_REVERIE:
                this.marelessReverieFacilityData = new MarelessReverieFacilityData();
                this.marelessReverieFacilityData.json2Data(jsonObj);
                break;
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
