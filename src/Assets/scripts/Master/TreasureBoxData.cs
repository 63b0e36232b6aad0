/*
 * Maps a treasure box entry to asset, texture and voice settings, with separate success and
 * failure voice string lists. The entry is valid only when assetName is non-empty.
 */
using System;  
using System.Collections.Generic;  

public class TreasureBoxData : AbstractData {
	public string assetName = string.Empty;
	public int assetVer;
	public int boxType;
	public string textureName = string.Empty;
	public int characterVoiceVer = 1;
	public List<string> successCharacterVoice;
	public List<string> failedCharacterVoice;
	public TreasureBoxData() {}

	public override void json2Data(JSONObject jsonObject) {
		assetName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "assetName"));
		assetVer = getJsonIntField(jsonObject, "assetVer", 0);
		// The box type is taken from the entry's "id" key.
		boxType = getJsonIntField(jsonObject, "id", 0);
		textureName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "texture"));
		// Always overwritten, so the initial value of 1 survives only on an object that is never
		// parsed; 0 is the default passed in.
		characterVoiceVer = getJsonIntField(jsonObject, "cvVer", 0);
		Json2DataCharacterVoice(out successCharacterVoice, jsonObject, "successCv");
		Json2DataCharacterVoice(out failedCharacterVoice, jsonObject, "failureCv");
	}

	private void Json2DataCharacterVoice(out List<string> voiceList, JSONObject jsonObject, string fieldName) {
		// The out list is null when the field is absent, so callers must handle null; a present
		// empty array gives an empty list.
		List<string> voiceListData = null;
		if (jsonObject.HasField(fieldName)) {
			JSONObject voiceJsonObject = jsonObject.GetField(fieldName);
			voiceListData = new List<string>(voiceJsonObject.list.Count);
			for (int i=0; i<voiceJsonObject.list.Count; i++) {
				JSONObject successVoiceJsonObject = (JSONObject)voiceJsonObject.list[i];
				voiceListData.Add(convertJSONUnicode2UTF8(successVoiceJsonObject.str));
			}
		}
		voiceList = voiceListData;
	}

	public override bool validateData () {
		return !string.IsNullOrEmpty(assetName);
	}

}
