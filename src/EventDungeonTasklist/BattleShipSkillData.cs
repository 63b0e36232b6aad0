/// <summary>
/// Parses one battle-ship skill's id, turn count, name, description and two image names from a
/// server JSON object, then turns both image names into full paths under event/questListTop.
/// BattleShipData creates one instance per entry of its skills list and looks skills up by skillId.
/// </summary>
public class BattleShipSkillData : AbstractData
{
    public int skillId = 0;
    public int skillTurn = 0;
    public string imageLongPath     = string.Empty;
    public string imageShortPath    = string.Empty;

    public string skillName         = string.Empty;
    public string skillDirctions    = string.Empty;
    
    const string SKILL_IMAGE_LONG_PATH  = "skillImgLong";
    const string SKILL_IMAGE_SHORT_PATH = "skillImgShort";
    public const string ITEM_SKILL_ID   = "skillId";
    public const string ITEM_SKILL_NAME = "skillName";
    public const string ITEM_SKILL_DIRECTIONS = "skillDetail";
    public const string ITEM_SKILL_TURN       = "skillTurn";
    
    public override void json2Data(JSONObject jsonObj)
    {
        // Both image names go through the same convert helper before completeImagePath adds the
        // folder and extension.
        imageLongPath = getJsonStrFieldWithConvert(jsonObj, SKILL_IMAGE_LONG_PATH);
        imageShortPath = getJsonStrFieldWithConvert(jsonObj, SKILL_IMAGE_SHORT_PATH);
        skillId = getJsonIntField(jsonObj, ITEM_SKILL_ID, 0);
        skillName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, ITEM_SKILL_NAME));
        skillDirctions = convertJSONUnicode2UTF8WithoutEncoding(
            getJsonStrField(jsonObj, ITEM_SKILL_DIRECTIONS));
        skillTurn = getJsonIntField(jsonObj, ITEM_SKILL_TURN, 0);
        completeImagePath();
    }




    /// <summary>
    /// Reads a string field and passes it through convertJSONUnicode2UTF8; the description is read
    /// separately with the WithoutEncoding variant.
    /// </summary>
    string getJsonStrFieldWithConvert(JSONObject jsonObj, string name)
    {
        return convertJSONUnicode2UTF8(getJsonStrField(jsonObj, name));
    }

    /// <summary>
    /// Unlike AutoCompleteFilePrefix in EVELCLItemData, this adds the prefix and extension even to
    /// an empty name, e.g. "sk01" becomes "event/questListTop/sk01.png".
    /// </summary>
    void completeImagePath()
    {
        this.imageLongPath  = "event/questListTop/" + imageLongPath + ".png";
        this.imageShortPath = "event/questListTop/" + imageShortPath + ".png";
    }

    public override bool validateData()
    {
        return true;
    }
}
