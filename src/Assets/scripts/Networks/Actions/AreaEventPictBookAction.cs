using UnityEngine;

/// <summary>
/// エリアイベントの図鑑情報の取得
/// </summary>
public class AreaEventPictBookAction : AbstractNetworkAction
{
	public const string KEY_BANNER_PATH = "bannerPath";

	public void Request2Server()
	{
		url = HOST + "/area-event/get-pict-book";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if (result < 0)
		{
			NetworkRequestManager.GetInstance().receiveAreaEventPictBook(result, null, string.Empty);
			return;
		}

		EventPictBookData pBookData = new EventPictBookData();
		pBookData.json2Data(jsonObject);

		string bannerPath = string.Empty;
		if (jsonObject.HasField(KEY_BANNER_PATH))
		{
			bannerPath = jsonObject.GetField(KEY_BANNER_PATH).str;
		}

		NetworkRequestManager.GetInstance().receiveAreaEventPictBook(result, pBookData, bannerPath);
	}
}
