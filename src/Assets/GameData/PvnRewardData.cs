/// <summary>
/// Extends RewardData by reading an int "battlePoint" after the base reward parsing; validation
/// always passes and printing defers to the base.
/// </summary>
public class PvnRewardData : RewardData
{
    public int battlePoint;

    public override void jsonToReward(JSONObject jsonObject)
	{
        base.jsonToReward(jsonObject);
        battlePoint			= getJsonIntField(jsonObject, "battlePoint");
    }

	public override bool validateData()
	{
        return true;
    }

    public override void printReward()
    {
        base.printReward();
    }

}
