/*
 * Parses the evidence UI block of an event area. KonyEvidenceUIData reads three flags, the answer
 * text and image, and optional corner object, table object and tutorial talk data; unlike the area
 * parser it sets each optional part to null when its key is missing, so a reparse clears it.
 * Corner and table entries are each parsed from their own array element, while the tutorial talk
 * parser receives the whole block and finds its talk object itself, reading talks from numbered
 * keys in sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 証拠UI用データ.
/// </summary>
public class KonyEvidenceUIData : AbstractData
{
	public static string KEY_SHOW_EVIDENCE_UI_FLAG = "shwNoteFlg";             // 証拠UI表示フラグ
	public static string KEY_TUTORIAL_FLAG = "shwNoteTtrilFLg";             // チュートリアル表示フラグ
	public static string KEY_SHOW_ANSWER_FLG = "shwAnsFlg";                 // 答え表示フラグ
	public static string KEY_SHOW_ANSWER_INFO = "showAnsInfo";              // 答え表示時のメッセージ
	public static string KEY_ANSWER_IMG = "ansImg";                         // 答えの画像
	public static string KEY_CORNER_OBJ_ARRAY = "crnrObjArray";             // 隅オブジェクトのリスト
	public static string KEY_TABLE_OBJ_ARRAY = "tblClrArray";               // 机オブジェクトのリスト

	public bool isEnableShowUIFlag = false;     // UI表示フラグ
	public bool isTutorialFlag = false;			// チュートリアル表示フラグ
	public bool isShowAnswerFlag = false;       // 答え表示フラグ
	public string answerInfoText;    // 答え表示メッセージ
	public string answerImageName;   // 答えに使用する画像名
	public KonyCornerObjectData[] cornerObjDataArray = null;   // 隅オブジェクトリスト
	public KonyTableObjectData[] tableObjDataArray = null;     // 机オブジェクトリスト
	public KonyTutorialTalkData talkData;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyEvidenceUIData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		// Missing flags read as false and missing strings as empty before the unicode conversion.
		isEnableShowUIFlag = jsonObject.GetBool(KEY_SHOW_EVIDENCE_UI_FLAG, false);
		isTutorialFlag = jsonObject.GetBool(KEY_TUTORIAL_FLAG, false);
		isShowAnswerFlag = jsonObject.GetBool(KEY_SHOW_ANSWER_FLG, false);
		answerImageName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_ANSWER_IMG, string.Empty));
		answerInfoText = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_SHOW_ANSWER_INFO, string.Empty));

		// 隅オブジェクトリスト
		if(jsonObject.HasField(KEY_CORNER_OBJ_ARRAY)) {
			ArrayList cornerObjJsonArray = jsonObject.GetField(KEY_CORNER_OBJ_ARRAY).list;
			// A present key whose value is not an array leaves cornerObjDataArray unchanged,
			// unlike the missing-key case below, which nulls it.
			if(cornerObjJsonArray != null) {
				cornerObjDataArray = new KonyCornerObjectData[cornerObjJsonArray.Count];
				for(int i = 0; i < cornerObjJsonArray.Count; i++) {
					KonyCornerObjectData cornerObjData = new KonyCornerObjectData();
					cornerObjData.json2Data((JSONObject)cornerObjJsonArray[i]);
					cornerObjDataArray[i] = cornerObjData;
				}
			}
		}
		else {
			// Cleared explicitly so a block parsed again without corner objects drops the earlier
			// array.
			cornerObjDataArray = null;
		}

		// 机オブジェクトリスト
		if(jsonObject.HasField(KEY_TABLE_OBJ_ARRAY)) {
			ArrayList tableObjJsonArray = jsonObject.GetField(KEY_TABLE_OBJ_ARRAY).list;
			if(tableObjJsonArray != null) {
				tableObjDataArray = new KonyTableObjectData[tableObjJsonArray.Count];
				for(int i = 0; i < tableObjJsonArray.Count; i++) {
					KonyTableObjectData tableObjData = new KonyTableObjectData();
					tableObjData.json2Data((JSONObject)tableObjJsonArray[i]);
					tableObjDataArray[i] = tableObjData;
				}
			}
		}
		else {
			tableObjDataArray = null;
		}

		// KonyTutorialTalkData.json2Data checks KEY_TALKS itself, so this block, not its child, is
		// passed; a new instance each time keeps its appending list from growing across reparses.
		if (jsonObject.HasField(KonyTutorialTalkData.KEY_TALKS))
		{
			talkData = new KonyTutorialTalkData();
			talkData.json2Data (jsonObject);
		}
		else
		{
			talkData = null;
		}
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// 隅オブジェクトデータ.
/// </summary>
public class KonyCornerObjectData : AbstractData
{
	public static string KEY_ID = "id";         // ID
	public static string KEY_NAME = "name";     // オブジェクト名

	/// <summary>
	/// IDの種類.
	/// </summary>
	public enum ID
	{
		UNDEFINED = 0,

		FOOD = 1,
		MC = 2,
		BAR = 3,
		TREE = 4,

		STAGE = 100,
	}

	/// <summary>
	/// Starts at UNDEFINED (0), but json2Data stores -1 when the id key is missing, a value outside
	/// the ID enum.
	/// </summary>
	public int id = (int)ID.UNDEFINED;
	public string name;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyCornerObjectData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		id = jsonObject.GetInt(KEY_ID, -1);
		name = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_NAME, string.Empty));
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// 机オブジェクトデータ.
/// </summary>
public class KonyTableObjectData : AbstractData
{
	public static string KEY_ID = "id";         // ID
	public static string KEY_NAME = "name";     // オブジェクト名

	/// <summary>
	/// IDの種類.
	/// </summary>
	public enum COLOR_ID
	{
		NONE = 0,

		RED = 1,
		BLUE = 2,
		YELLOW = 3,
	}

	/// <summary>
	/// As with corner objects, a missing id parses to -1 rather than NONE (0).
	/// </summary>
	public int id = (int)COLOR_ID.NONE;
	public string name;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyTableObjectData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		id = jsonObject.GetInt(KEY_ID, -1);
		name = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_NAME, string.Empty));
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// ツテリアル用の会話データ
/// </summary>
public class KonyTutorialTalkData : AbstractData
{
	/// <summary>
	/// Immutable once built: the fields are set only by the constructors and exposed through
	/// getters.
	/// </summary>
	public class TalkData
	{
		protected string m_talkText;
		protected string m_talkImg;
		protected string m_talkSound;
		protected string m_talkSe;
		protected int m_talkUIType;

		public TalkData()
		{
			m_talkText = string.Empty;
			m_talkImg = string.Empty;
			m_talkSound = string.Empty;
			m_talkSe = string.Empty;
			// A default entry uses UI type 1, the same fallback json2Data applies to a missing
			// uiType key.
			m_talkUIType = 1;
		}
		public TalkData(string _text,string _img, string _sound, string _se, int _uiType) 
		{
			m_talkText = _text;
			m_talkImg = _img;
			m_talkSound = _sound;
			m_talkSe = _se;
			m_talkUIType = _uiType;
		}

		public string TalkText { get { return m_talkText; } }
		public string TalkImg { get { return m_talkImg; } }
		public string TalkSound { get { return m_talkSound; } }
		public string TalkSE { get { return m_talkSe; } }
		public int TalkUIType { get { return m_talkUIType; } }
	}

	/// <summary>
	/// Key of the child object holding the talks; each talk's fields inside it carry a 1-based
	/// suffix such as talkText1 and talkImg1.
	/// </summary>
	public static string KEY_TALKS = "ttralTalkData";
	public static string KEY_TALK_TEXT = "talkText";
	public static string KEY_TALK_IMG = "talkImg";
	public static string KEY_TALK_SOUND = "talkSound";
	public static string KEY_TALK_SE = "talkSE";
	public static string KEY_TALK_UI_TYPE = "uiType";

	/// <summary>
	/// 会話リスト
	/// </summary>
	public List<TalkData> talkDataList = new List<TalkData>();

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyTutorialTalkData()
	{
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject.HasField(KEY_TALKS))
		{
			JSONObject talkDatas = jsonObject.GetField(KEY_TALKS);
			// Counts from 1 and stops at the first index whose text key is absent; e.g. talkText1,
			// talkText2 and talkText4 give two talks, since the missing talkText3 ends the loop.
			// Only the text key decides; a missing image, sound or SE becomes empty and a missing
			// UI type becomes 1.
			int count = 1;
			while (true)
			{
				if (talkDatas.HasField(KEY_TALK_TEXT + count.ToString()))
				{
					TalkData newData = new TalkData(
						convertJSONUnicode2UTF8WithoutEncoding(talkDatas.GetString(KEY_TALK_TEXT + count.ToString(), string.Empty)),
						convertJSONUnicode2UTF8WithoutEncoding(talkDatas.GetString(KEY_TALK_IMG + count.ToString(), string.Empty)),
						convertJSONUnicode2UTF8WithoutEncoding(talkDatas.GetString(KEY_TALK_SOUND + count.ToString(), string.Empty)),
						convertJSONUnicode2UTF8WithoutEncoding(talkDatas.GetString(KEY_TALK_SE + count.ToString(), string.Empty)),
						talkDatas.GetInt(KEY_TALK_UI_TYPE + count.ToString(), 1));
					// Appends without clearing, so calling json2Data twice on one instance
					// duplicates the talks.
					talkDataList.Add(newData);
					++count;
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
