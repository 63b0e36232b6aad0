/// <summary>
/// Loads top banner event data from /dungeon/topbannereventdata and parses it into
/// TopBannerEventData. It passes that object with the result code to recieveTopBannerEventData.
/// </summary>
public class TopBannerEventDataAction : AbstractNetworkAction
{
	public const string POSTDATA_EVENTDUNGEONQUEST_ID = "topbannerEvId";
	
	public TopBannerEventDataAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/dungeon/topbannereventdata";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
	
		if(result < 0)
		{
			NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
			// A negative result still sends a fresh, unfilled TopBannerEventData, so the receiver
			// never gets null.
			networkRequestManager.recieveTopBannerEventData(result, new TopBannerEventData());

			return;
		}
		
		TopBannerEventData topBannerEventData = new TopBannerEventData();
		topBannerEventData.json2Data(jsonObject);
		
		NetworkRequestManager networkRequestManager1 = NetworkRequestManager.GetInstance();
		networkRequestManager1.recieveTopBannerEventData(result, topBannerEventData);
	}
}
