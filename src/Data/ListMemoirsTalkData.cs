/*
 * Builds one memoir scene's talk script and optional quest link from JSON. json2Data turns each
 * element of the talk array into a TalkScript, passing its strings through the base unicode
 * conversion, then reads the quest fields from a nested object when one is present.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 回想シーン時のデータ解析
/// </summary>
public class ListMemoirsTalkData : AbstractData
{
	/// <summary>
	/// 共通部分ここから
	/// </summary>

	public const string TALK = "talkScript";

	public const string QUEST = "questData";

	public int id;
	public string title;
	public List<TalkScript> talkScript = new List<TalkScript>();
	public int talkType;
	public int viewStatus;
	public int questId;
	public int stageId;
	public string stageName = string.Empty;

	public class TalkScript
	{
		public int id = -1;
		public string talkText = string.Empty;
		public string talkImg = string.Empty;
		public string talkSound = string.Empty;
		public string talkSE = string.Empty;
		public int uiType = 1;
	}
	/// <summary>
	/// 共通部分ここまで
	/// </summary>
	public ListMemoirsTalkData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	/// <param name="jsonObject">JSONデータ.</param>
	public override void json2Data(JSONObject jsonObject)
	{
		// The talk array is read without a presence check, so the JSON must carry the talkScript
		// key; elements keep their array order.
		ArrayList _talkScriptList = jsonObject.GetField(TALK).list;
		foreach (JSONObject _talkScriptObject in _talkScriptList)
		{
			TalkScript data = new TalkScript();
			data.id = getJsonIntField(_talkScriptObject, "talkId");
			data.talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "talkText"));
			data.talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "talkImg"));
			data.talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "talkSound"));
			data.talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "talkSE"));
			data.uiType = getJsonIntField(_talkScriptObject, "uiType");

			// Appends without clearing, so a second json2Data call on the same instance adds the
			// scripts again after the first set.
			this.talkScript.Add(data);
		}
		JSONObject questDataObject = jsonObject.GetField(QUEST);
		// With no quest object the method returns here, and questId, stageId and stageName keep
		// their current values (0, 0 and empty for a fresh instance).
		if(questDataObject == null) {
			return;
		}
		questId = getJsonIntField(questDataObject, "questId");
		stageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(questDataObject, "title"));
		stageId = getJsonIntField(questDataObject, "stageId");

	}

	public void printData()
	{
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
