/*
 * Builds a quest-linked talk from JSON: talk script elements, a clear-present flag and an optional
 * quest link. json2Data maps each array element into a TalkScript, reads the flag from the
 * top-level object, then fills the quest fields from a nested object if there is one.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエスト入ったタイプのトーク情報
/// </summary>
public class ListTalkQuestData : AbstractData
{
	/// <summary>
	/// 共通部分ここから
	/// </summary>

	public const string TALK = "TalkScript";

	public const string QUEST = "questData";

	public int id;
	public string title;
	public List<TalkScript> talkScript = new List<TalkScript>();
	public int talkType;
	public int viewStatus;
	public bool clearPresentFlg;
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
	public ListTalkQuestData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	/// <param name="jsonObject">JSONデータ.</param>
	public override void json2Data(JSONObject jsonObject)
	{
		// Uses the key "TalkScript" with a capital T, unlike the memoir parser, and reads it
		// without a presence check.
		ArrayList _talkScriptList = jsonObject.GetField(TALK).list;
		foreach (JSONObject _talkScriptObject in _talkScriptList)
		{
			TalkScript data = new TalkScript();
			// Element keys differ from the memoir format: script, imgList, soundList and seList
			// fill talkText, talkImg, talkSound and talkSE.
			data.id = getJsonIntField(_talkScriptObject, "id");
			data.talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "script"));
			data.talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "imgList"));
			data.talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "soundList"));
			data.talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(_talkScriptObject, "seList"));
			data.uiType = getJsonIntField(_talkScriptObject, "uiType");
			this.talkScript.Add(data);
		}
		// Read before the quest check, so the flag is set even when the quest object is missing.
		clearPresentFlg = getJsonBoolField(jsonObject, "clearPresent");
		JSONObject questDataObject = jsonObject.GetField(QUEST);
		// Without a quest object the quest id, stage id and stage name keep their current values.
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
