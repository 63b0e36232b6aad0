/// <summary>
/// Parses a reward-acceptance response: a present flag, a product view state that defaults to -1,
/// and one Group entry per element of the groupViewStates array. Each group has an id (default 0)
/// and a view state (default -1). If that array is missing or empty, groupViewStates stays null
/// rather than becoming an empty array. validateData accepts every response.
/// </summary>
public class GoldDungeonAcceptReward : AbstractData
{
	// プレゼントの有無
	public bool present;
	// 各グループの表示状態
	public Group[] groupViewStates;
	// 商品の表示状態
	public int productViewState = -1;

	/// <summary>
	/// グループの表示状態
	/// </summary>
	public class Group
	{
		// グループID
		public int id;
		// 表示状態
		public int viewState = -1;
	}

	public GoldDungeonAcceptReward()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		this.present = getJsonBoolField(jsonObject, "present", false);
		this.productViewState = getJsonIntField(jsonObject, "productViewState", -1);

		JSONObject groupArray = jsonObject.GetField("groupViewStates");
		if (groupArray != null && groupArray.list != null && groupArray.list.Count > 0)
		{
			this.groupViewStates = new Group[groupArray.list.Count];
			for (int i = 0; i < groupArray.list.Count; i++)
			{
				JSONObject groupObj = (JSONObject)groupArray.list[i];
				Group group = new Group();
				group.id = getJsonIntField(groupObj, "id", 0);
				group.viewState = getJsonIntField(groupObj, "viewState", -1);
				this.groupViewStates[i] = group;
			}
		}
	}

	/// <summary>
	/// 検証
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
