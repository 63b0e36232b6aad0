/*
 * Parses an event area screen from JSON: screen state, chosen team id, back-dialog flag and
 * message, opening cut-scene talk and asset, selectable teams and base info. The selected team is
 * not stored. teamInfo finds it on each read by matching teamId against teamList. The nested
 * TalkData parses the opening conversation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// エリア情報
/// </summary>
public class DieEventAreaData : AbstractData
{
	//------------------------------
	// JSONキー
	//------------------------------

	private const string KEY_STATE = "state";	// 画面状態
	private const string KEY_OPENING_TALK = "openingTalkData";	// 遭遇イベント用データ（オープニングカットシーン用）
	private const string KEY_TEAM_ID = "teamId";	// 選択されたチームのID
	private const string KEY_TEAM_INFO = "teamInfo";	// 選択されたチームのデータ
	private const string KEY_TEAM_LIST = "teamList";	// 候補チームのリスト
	private const string KEY_BASE_INFO = "baseInfo";	// 拠点情報
	private const string KEY_BACK_DLG_FLAG = "showBackDialogFlg";	// 戻るダイアログ表示フラグ
	private const string KEY_BACK_DLG_MSG = "showBackDialogMsg";	// 戻るダイアログメッセージ
	private const string KEY_OPENING_ASSET_NAME = "openingAsset";	// 遭遇イベント用オープニングカットシーンアセット名
	private const string KEY_OPENING_ASSET_VER = "openingAssetVersion";	// 遭遇イベント用オープニングカットシーンアセットバージョン

	//------------------------------
	// デシリアライズ用クラス
	//------------------------------

	/// <summary>
	/// 対話データ
	/// </summary>
	public class TalkData : AbstractData
	{
		public string script;
		public string images;
		public string sounds;
		public string ses;
		public int uiType = 0;

		public TalkData()
		{

		}

		/// <summary>
		/// Each text field is unescaped, and uiType defaults to 0.
		/// </summary>
		public override void json2Data(JSONObject jsonObj)
		{
			script = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText"), false);
			images = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg"), false);
			sounds = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound"), false);
			ses = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE"), false);
			uiType = getJsonIntField(jsonObj, "uiType", 0);
		}

		public override bool validateData()
		{
			return true;
		}
	}

	//------------------------------
	// enum
	//------------------------------

	public enum STATE
	{
		FIRST = 0,			// 遭遇直後
		SELECT_TEAM = 1,	// チーム選択
		DECIDE_TEAM = 2,	// チーム決定
		APPEAR_BOSS = 3,	// ボス出現
	}

	//------------------------------
	// public変数
	//------------------------------

	public int state = (int)STATE.DECIDE_TEAM;	// 現在の画面状態
	public int teamId = 0;	// ユーザが選択したチームのID
	public bool showBackDialogFlg = false;	// 戻るダイアログ表示フラグ
	public string backDialogMsg = string.Empty;	// 戻るダイアログメッセージ
	public TalkData openingTalkData = null;	// 遭遇イベント用オープニングカットシーンの会話データ
	public int openingAssetVer = 0;	// 遭遇イベント用カットシーンのアセットバージョン
	public DieEventTeamData[] teamList = null;	// ユーザが選択できるチームリスト
	public DieEventHQData baseInfo = null;	// 拠点情報

	/// <summary>
	/// 選択されたチームのデータ
	/// </summary>
	public DieEventTeamData teamInfo
	{
		// Searches on each read. With teamId 2 and teams with ids 1, 2, 3, it returns the second
		// entry. It returns null when teamList is null or no id matches.
		get
		{
			if (teamList == null)
			{
				return null;
			}
			for (int i = 0; i < teamList.Length; i++)
			{
				if (teamList[i].id == teamId)
				{
					return teamList[i];
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// 遭遇イベント用オープニングカットシーンアセット名
	/// </summary>
	public string openingAssetName = string.Empty;

	//------------------------------
	// コンストラクタ
	//------------------------------

	public DieEventAreaData()
	{

	}

	//------------------------------
	// データ設定処理
	//------------------------------
	
	/**
	 * JSONオブジェクトからデータ設定処理.
	 */
	public override void json2Data(JSONObject jsonObject)
	{
		// A null object leaves every field at its previous value.
		if (jsonObject == null)
		{
			return;
		}

		state = getJsonIntField(jsonObject, KEY_STATE, 0);

		teamId = getJsonIntField(jsonObject, KEY_TEAM_ID, 0);

		// Only 1 turns the dialog flag on; a missing key or any other value turns it off.
		showBackDialogFlg = (getJsonIntField(jsonObject, KEY_BACK_DLG_FLAG, 0) == 1);
		backDialogMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_BACK_DLG_MSG), false);
		// The message is unescaped first, then its return codes are converted by
		// Utils.ReplaceReturnCodeToLocal.
		backDialogMsg = Utils.ReplaceReturnCodeToLocal(backDialogMsg);

		// Talk data is replaced only when present; otherwise the earlier openingTalkData is kept.
		if (jsonObject.HasField(KEY_OPENING_TALK))
		{
			JSONObject json = jsonObject.GetField(KEY_OPENING_TALK);
			if (json != null)
			{
				openingTalkData = new TalkData();
				openingTalkData.json2Data(json);
			}
		}
		openingAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_OPENING_ASSET_NAME), false);
		openingAssetVer = getJsonIntField(jsonObject, KEY_OPENING_ASSET_VER, 0);
		
		// teamList is rebuilt at the array's length only when "teamList" exists and holds a list;
		// otherwise the earlier array is kept.
		if (jsonObject.HasField(KEY_TEAM_LIST))
		{
			ArrayList list_json = jsonObject.GetField(KEY_TEAM_LIST).list;
			if (list_json != null)
			{
				teamList = new DieEventTeamData[list_json.Count];
				for (int i = 0; i < list_json.Count; i++)
				{
					DieEventTeamData data = new DieEventTeamData();
					data.json2Data((JSONObject)list_json[i]);
					teamList[i] = data;
				}
			}
		}

		// Unlike teamList and openingTalkData, baseInfo is cleared first, so JSON without
		// "baseInfo" leaves it null.
		baseInfo = null;
		if (jsonObject.HasField(KEY_BASE_INFO))
		{
			JSONObject json = jsonObject.GetField(KEY_BASE_INFO);
			if (json != null)
			{
				baseInfo = new DieEventHQData();
				baseInfo.json2Data(json);
			}
		}
	}

	/**
	 * データの妥当性チェック.
	 */
	public override bool validateData()
	{
		return true;
	}
}
