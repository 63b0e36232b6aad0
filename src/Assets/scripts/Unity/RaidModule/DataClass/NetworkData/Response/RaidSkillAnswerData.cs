/// <summary>
/// Reads the "ssri" array into removeIndexes, truncating each number to int, then an attribute from
/// "ssattr", before the base class fills the common skill fields.
/// </summary>
public class RaidSkillAnswerData : RaidSkillData
{
	public int[] removeIndexes;
	public int attr;

	public RaidSkillAnswerData()
	{
	}

	public override void Deserialize( JSONObject obj )
	{
		JSONObject removeList = obj.GetField ("ssri");
		removeIndexes = new int[removeList.list.Count];
		for(int i = 0; i < removeList.list.Count; i++){
			JSONObject num = (JSONObject)removeList.list[i];
			removeIndexes[i] = (int)num.n;
		}
		attr = obj.GetInt( "ssattr", 0 );
		base.Deserialize( obj );
	}
}
