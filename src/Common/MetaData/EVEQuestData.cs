/*
 * Parses a UI asset name and version, plus a JSON object of named experience values, into
 * eveExpDict.
 */
using UnityEngine;
using System.Collections.Generic;

public class EVEQuestData : AbstractData {

	public const string EVE_UI_ASSET_NAME = "uiAstName";
	public const string EVE_UI_ASSET_VER = "uiAstVer";
	public const string EVE_EXP_ARRAY = "expArray";
	public int uiAssetVer;
	public string uiAssetName = string.Empty;
	public Dictionary<string, int> eveExpDict = new Dictionary<string, int>();
	
	public EVEQuestData()
	{
		
	}

	public override void json2Data(JSONObject jsonObj)
	{
		uiAssetName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVE_UI_ASSET_NAME));
		uiAssetVer = getJsonIntField(jsonObj, EVE_UI_ASSET_VER, 0);
		
		JSONObject eveExpJson = jsonObj.GetField(EVE_EXP_ARRAY);
		if (eveExpJson != null)
		{
			// keys[i] and list[i] describe the same member, so each name is paired with its
			// number. The cast to int drops any fraction, and Dictionary.Add throws if a name
			// repeats, including across repeated calls.
			for (int i = 0; i < eveExpJson.list.Count; ++i)
			{
				JSONObject itemElemJson = (JSONObject)eveExpJson.list[i];
				int exp = (int)itemElemJson.n;
				string idx = (string)eveExpJson.keys[i];
				eveExpDict.Add(idx, exp);
			}
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
	
}
