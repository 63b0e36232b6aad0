/// <summary>
/// アトラスのアセットバンドルのバージョン (atlasVersion の "AtlasVersion")
/// </summary>
public class AtlasVersionData : AbstractData
{
	public string atlasName = string.Empty;
	public int atlasBundleVersion;

	public override void json2Data(JSONObject jsonObject)
	{
		atlasName = getJsonStrField(jsonObject, "name");
		atlasBundleVersion = getJsonIntField(jsonObject, "ver", 0);
	}

	public override bool validateData()
	{
		return !string.IsNullOrEmpty(atlasName);
	}
}
