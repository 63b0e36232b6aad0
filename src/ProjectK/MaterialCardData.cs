/// <summary>
/// Holds one material card read from a JSON object. json2Data fills the fields from shared card
/// keys and a material-box count key, and uses defaults for any missing key. validateData accepts
/// the record only when the id is not negative. Clone copies every field into a new instance.
/// </summary>
public class MaterialCardData : AbstractData
{
    #region Variables

    public int id;

    public string image;
    public int rarity;
    public int attr;
    public int subAttr;
    public int count;

    #endregion

    #region Super methods

    public MaterialCardData()
    {
    }

    public override void json2Data(JSONObject jsonObject)
    {
        if (jsonObject == null)
        {
            return;
        }

        // A missing id yields -1, which validateData rejects, while an id of 0 still passes.
        id = jsonObject.GetInt(CardData.SHORT_KEY_ID, -1);
        image = jsonObject.GetString(CardData.SHORT_KEY_SMALLIMG, string.Empty);
        rarity = jsonObject.GetInt(CardData.SHORT_KEY_RARITY, 0);
        attr = jsonObject.GetInt(CardData.SHORT_KEY_ATTRIBUTE, -1);
        subAttr = jsonObject.GetInt(CardData.SHORT_KEY_SUBATTRIBUTE, -1);
        count = jsonObject.GetInt(UserCardData.MATERIALBOXCARDCOUNT, 0);
    }

    public override bool validateData()
    {
        return (id >= 0);
    }

    #endregion

    #region Public methods

    public MaterialCardData Clone()
    {
        MaterialCardData cloned = new MaterialCardData();
        cloned.id = this.id;
        cloned.image = this.image;
        cloned.rarity = this.rarity;
        cloned.attr = this.attr;
        cloned.subAttr = this.subAttr;
        cloned.count = this.count;

        return cloned;
    }

    #endregion
}
