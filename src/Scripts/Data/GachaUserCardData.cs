/**
 *   ガシャによって所持したカードの情報
 **/
public class GachaUserCardData : AbstractData
{
    public UserCardData cardData;
    public bool present;

    /// <summary>
    /// Parses the card with UserCardData.json2UserCard on the same object. It then sets present
    /// only when the "present" value is exactly 1.
    /// </summary>
    public void json2GachaUserCardData(JSONObject jsonObject)
    {
        cardData = new UserCardData();
        cardData.json2UserCard(jsonObject);
        int pre = getJsonIntField(jsonObject, "present", 0);
        if (pre == 1) present = true;
        else present = false; 
    }

    public void printCardData()
    {
        // cardData starts null, so this should only be called after parsing.
        cardData.printCardData();
    }

    public override bool validateData()
    {
        return true;
    }
}
