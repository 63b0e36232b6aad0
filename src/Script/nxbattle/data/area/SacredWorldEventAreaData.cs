/*
 * Parses an area's four background asset names and up to four BGM entries from JSON, each keyed by
 * its slot index as a string "0" to "3", plus a BGM version number.
 */
using UnityEngine;

public class SacredWorldEventAreaData : AbstractData
{
	public string[] bgAssetNames = new string[4];

	public AreaData.BGM[] bgms = new AreaData.BGM[4];
	
	public int bgmVer = 1;
	
	public SacredWorldEventAreaData()
		: base()
	{
		for (int i = 0; i < this.bgAssetNames.Length; i++)
		{
			this.bgAssetNames[i] = string.Empty;
		}
		for (int i = 0; i < this.bgms.Length; i++)
		{
			// A null slot means that slot has no BGM; json2Data fills only the slots whose index
			// appears under bgms.
			this.bgms[i] = null;
		}
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		if (jsonObj.HasField("bgs"))
		{
			JSONObject bgsJson = jsonObj.GetField("bgs");
			for (int i = 0; i < 4; i++)
			{
				// Each of the four names is read without checking that its index key exists, so
				// every slot is overwritten once bgs is present.
				bgAssetNames[i] = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(bgsJson, i.ToString()), false);
			}
		}
		if (jsonObj.HasField("bgms"))
		{
			JSONObject bgmsJson = jsonObj.GetField("bgms");
			for (int i = 0; i < 4; i++)
			{
				if (bgmsJson.HasField(i.ToString()))
				{
					this.bgms[i] = new AreaData.BGM();
					AreaData.BGM _bgm = this.bgms[i];
					JSONObject bgmJson = bgmsJson.GetField(i.ToString());
					if (bgmJson.HasField("bgmId"))
					{
						_bgm.bgmId = getJsonIntField(bgmJson, "bgmId", 0);
					}
					if (bgmJson.HasField("bgmIntr"))
					{
						JSONObject bgmIntrJson = bgmJson.GetField("bgmIntr");
						_bgm.bgmIntroId = bgmIntrJson.GetInt("id", -1);
						_bgm.bgmIntroLength = bgmIntrJson.GetFloat("lngth", 0);
					}
					else
					{
						_bgm.bgmIntroId = -1;
						_bgm.bgmIntroLength = 0;
					}
				}
			}
		}
		bgmVer = getJsonIntField(jsonObj, "bgmVer", 1);
	}
	
	public override bool validateData()
	{
		return true;
	}
}
