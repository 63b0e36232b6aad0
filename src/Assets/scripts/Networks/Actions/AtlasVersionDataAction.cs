using System.Collections.Generic;

/// <summary>
/// AssetFileに上げたAtlasのバージョン一覧の取得
/// </summary>
public class AtlasVersionDataAction : AbstractNetworkAction
{
	public const string KEY_ATLAS_VERSION = "AtlasVersion";

	public void Request2Server()
	{
		url = HOST + "/atlas/version";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if (result < 0)
		{
			NetworkRequestManager.GetInstance().recieveAtlasVersionData(result, null);
			return;
		}

		List<AtlasVersionData> atlasVersionDataList = new List<AtlasVersionData>();
		if (jsonObject.HasField(KEY_ATLAS_VERSION))
		{
			foreach (JSONObject json in jsonObject.GetField(KEY_ATLAS_VERSION).list)
			{
				AtlasVersionData data = new AtlasVersionData();
				data.json2Data(json);
				atlasVersionDataList.Add(data);
			}
		}

		NetworkRequestManager.GetInstance().recieveAtlasVersionData(result, atlasVersionDataList);
	}
}
