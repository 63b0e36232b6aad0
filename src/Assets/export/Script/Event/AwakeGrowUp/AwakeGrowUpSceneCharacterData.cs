/*
 * Turns JSON sent for the awakening growth reward screen into character objects with public
 * fields, each holding a list of nested growth-node objects. jsonList2AvatarList walks the array
 * under a given key and calls json2Data on a new instance for each element. json2Data then calls
 * GrowthData.jsonList2GrowthDataList, which in turn calls GrowthData.json2Data for each node.
 * Display text goes through convertJSONUnicode2UTF8WithoutEncoding, and longer text also goes
 * through Utils.ReplaceReturnCodeToLocal. The only state is each instance's own fields.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 覚醒成長報酬キャラクターデータ
/// </summary>
public class AwakeGrowUpSceneCharacterData : AbstractData
{
	// キー
	public static readonly string KEY_ID = "id";														// 解放キャラクターID
	/// <summary>
	/// The int array under this key is stored in eventDungeonQuestIdArray, not in a field named
	/// after target types.
	/// </summary>
	public static readonly string KEY_TARGET_TYPE_IDS = "targetTypeIds";								// 選択可能なターゲットタイプ
	public static readonly string KEY_SKILL_ID = "skillId";											// スキルID
	/// <summary>
	/// Read into supporterAssetName as a plain string, with no unicode conversion.
	/// </summary>
	public static readonly string KEY_SUPPORTER_ASSET_NAME = "supporterAssetName";
	public static readonly string KEY_GROWTH_VOICE = "growthVoiceList";								// 成長時ボイス
	public static readonly string KEY_COMPLETE_VOICE = "compVoice";									// 成長完了時ボイス
	public static readonly string KEY_NAME_IMAGE = "nameImg";											// 名前画像コード
	public static readonly string KEY_OPEN_REQUIRE_TEXT = "openReqTxt";								// 解放条件説明文
	public static readonly string KEY_OPEN_REQUIRE_TITLE = "openReqTitle";							// 解放条件タイトル
	public static readonly string KEY_GROWTH_LIST = "growthList";										// 成長ノードリスト
	public static readonly string KEY_SKILL_INFO = "skillInfo";										// スキル情報
	public static readonly string KEY_SKILL_INFO_NAME = "name";										// スキル名
	public static readonly string KEY_SKILL_INFO_INFO = "info";										// 説明文
	public static readonly string KEY_SKILL_INFO_TIMING = "timing";									// 効果発動タイミング
	public static readonly string KEY_IS_ACTIVE = "isActive";											// 攻略メモ用フラグ
	public static readonly string KEY_MEMO_IMG_NAME = "memoImg";										// 攻略メモ用キャラクタ画像
	
	/// <summary>
	/// 成長ノードデータ
	/// </summary>
	public class GrowthData : AbstractData
	{
		// キー
		public static readonly string KEY_ID = "id";													// 成長ノードID
		public static readonly string KEY_TYPE = "type";												// ステータス成長タイプ
		public static readonly string KEY_OPEN_REQUIRED_POINT = "reqPt";								// 開放条件ポイント
		public static readonly string KEY_VOICE = "voice";											// 囁きボイス
		public static readonly string KEY_GROW_UP_NODE_INFO = "info";									// 成長ノードパラメータ
		public static readonly string KEY_STATUS = "status";											// 習得状態
		public static readonly string KEY_CONFIRM_DIALOG_MESSAGE = "cfmDlgMsg";						// 確認ダイアログ用メッセージ
		public static readonly string KEY_ICON_TYPE = "iconType";										// アイコンタイプ
		/// <summary>
		/// This key and the next fill extraReleaseAssetName and extraReleaseAssetVersion, the asset
		/// played when the node is acquired.
		/// </summary>
		public static readonly string KEY_EXTRA_RELEASE_ASSET = "extGrwthEffAstName";					// 取得演出アセット名
		public static readonly string KEY_EXTRA_RELEASE_ASSET_VERSION = "extGrwthEffAstVer";			// 取得演出アセットバージョン

		// 習得状態 (status の値)
		public const int LOCKED_STATUS = -1;															// 解放できない
		public const int UNLOCKED_STATUS = 0;															// 解放可能
		public const int ON_STATUS = 1;																// 習得済み (使用中)
		
		/// <summary>
		/// 成長ノードID
		/// </summary>
		public int id;
		/// <summary>
		/// ステータス成長タイプ
		/// </summary>
		public int type;
		/// <summary>
		/// 開放条件ポイント
		/// </summary>
		public int requiredPoint;
		/// <summary>
		/// 囁きボイス
		/// </summary>
		public string voice;
		/// <summary>
		/// 成長ノードパラメータ
		/// </summary>
		public SkillData growUpNodeData = new SkillData();
		/// <summary>
		/// 取得状態
		/// </summary>
		public int status;
		/// <summary>
		/// アイコンタイプ
		/// </summary>
		public int iconType;
		/// <summary>
		/// 確認ダイアログメッセージ
		/// </summary>
		public string confirmDialogMessage;
		/// <summary>
		/// 開放演出名称
		/// </summary>
		public string extraReleaseAssetName = string.Empty;
		/// <summary>
		/// 開放演出バージョン
		/// </summary>
		public int extraReleaseAssetVersion = 1;
		/// <summary>
		/// JSONデータから情報を設定
		/// </summary>
		/// <param name="jsonObj">jsonデータオブジェクト</param>
		public override void json2Data(JSONObject jsonObj)
		{
			id = getJsonIntField(jsonObj, KEY_ID);
			type = getJsonIntField(jsonObj, KEY_TYPE);
			requiredPoint = getJsonIntField(jsonObj, KEY_OPEN_REQUIRED_POINT);
			voice = getJsonStrField(jsonObj, KEY_VOICE);
			// The "info" sub-object is handed to the SkillData created in the field initializer,
			// so growUpNodeData is never null before this call.
			growUpNodeData.json2SkillMini(jsonObj.GetField(KEY_GROW_UP_NODE_INFO));
			status = getJsonIntField(jsonObj, KEY_STATUS);
			iconType = getJsonIntField(jsonObj, KEY_ICON_TYPE);
			// Unicode escapes are converted first and return codes replaced after, so the dialog
			// gets real line breaks.
			confirmDialogMessage = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_CONFIRM_DIALOG_MESSAGE)));
			extraReleaseAssetName = getJsonStrField(jsonObj, KEY_EXTRA_RELEASE_ASSET);
			// The extra argument 1 is the same as the field's initial value, so the version read
			// here matches the default for a new node.
			extraReleaseAssetVersion = getJsonIntField(jsonObj, KEY_EXTRA_RELEASE_ASSET_VERSION, 1);
		}
		
		/// <summary>
		/// データのバリデート
		/// </summary>
		/// <returns>データに問題があればtrue</returns>
		public override bool validateData()
		{
			return true;
		}
	
		/// <summary>
		/// jsonオブジェクトからリスト情報を生成する。
		/// </summary>
		/// <returns>リスト情報</returns>
		/// <param name="jsonObj">json object</param>
		/// <param name="key">Key</param>
		public static List<GrowthData> jsonList2GrowthDataList(JSONObject jsonObj, string key)
		{
			// A missing key gives null, while an empty array gives an empty list, so callers must
			// handle both.
			if(!jsonObj.HasField(key))
			{
				return null;
			}

			ArrayList list = jsonObj.GetField(key).list;
			var newList = new List<GrowthData>();
			for(int i=0; i<list.Count; i++)
			{
				GrowthData data = new GrowthData();
				// Each element is cast to JSONObject. An element of another type throws
				// InvalidCastException. The list keeps the source order.
				data.json2Data((JSONObject)list[i]);
				newList.Add(data);
			}
			return newList;
		}
	}

	/// <summary>
	/// キャラクターID
	/// </summary>
	public int id;
	// 発生ターゲット
	public int[] eventDungeonQuestIdArray;
	/// <summary>
	/// スキルID
	/// </summary>
	public int skillId;
	/// <summary>
	/// サポーターアセット名
	/// </summary>
	public string supporterAssetName;
	/// <summary>
	/// 成長時ボイスコード配列
	/// </summary>
	public string[] growthVoiceArray;
	/// <summary>
	/// 成長完了時ボイスコード
	/// </summary>
	public string completeVoice;
	/// <summary>
	/// 名前画像コード
	/// </summary>
	public string nameImagePath;
	/// <summary>
	/// 解放条件タイトル
	/// </summary>
	public string openRequireTitle;
	/// <summary>
	/// 解放条件説明
	/// </summary>
	public string openRequireText;
	/// <summary>
	/// 成長ノードリスト
	/// </summary>
	public List<AwakeGrowUpSceneCharacterData.GrowthData> growthList;
	/// <summary>
	/// スキル名
	/// </summary>
	public string skillName;
	/// <summary>
	/// 説明文
	/// </summary>
	public string skillInfo;
	/// <summary>
	/// 効果発動タイミング
	/// </summary>
	public int skillTiming;
	/// <summary>
	/// 攻略メモ用
	/// </summary>
	public bool isActive;
	/// <summary>
	/// 攻略メモ用キャラクタ画像名
	/// </summary>
	public string memoImgName;

	/// <summary>
	/// JSONデータから情報を設定
	/// </summary>
	/// <param name="jsonObj">jsonデータオブジェクト</param>
	public override void json2Data(JSONObject jsonObj)
	{
		id = getJsonIntField(jsonObj, KEY_ID);
		// Filled from targetTypeIds through GetIntArray. It does not go through the
		// getJsonIntField helper used for id.
		eventDungeonQuestIdArray = jsonObj.GetIntArray(KEY_TARGET_TYPE_IDS);
		skillId = jsonObj.GetInt(KEY_SKILL_ID);
		supporterAssetName = getJsonStrField(jsonObj, KEY_SUPPORTER_ASSET_NAME);
		// Stays null when growthList is absent, because jsonList2GrowthDataList returns null for a
		// missing key.
		growthList = GrowthData.jsonList2GrowthDataList(jsonObj, KEY_GROWTH_LIST);
		// The title gets only unicode conversion. The description on the next line also gets
		// return codes replaced.
		openRequireTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_OPEN_REQUIRE_TITLE));
		openRequireText = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_OPEN_REQUIRE_TEXT)));
		// growthVoiceArray keeps the raw codes from the JSON array. completeVoice holds the single
		// code played when growth completes.
		growthVoiceArray = jsonObj.GetStringArray(KEY_GROWTH_VOICE);
		completeVoice = getJsonStrField( jsonObj, KEY_COMPLETE_VOICE );
		nameImagePath = getJsonStrField( jsonObj, KEY_NAME_IMAGE );
		// Without skillInfo, skillName, skillInfo and skillTiming keep their previous values. On a
		// new instance those are null, null and 0.
		if(jsonObj.HasField(KEY_SKILL_INFO))
		{
			var jsonSkillInfo = jsonObj.GetField(KEY_SKILL_INFO);
			skillName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonSkillInfo, KEY_SKILL_INFO_NAME));
			skillInfo = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonSkillInfo, KEY_SKILL_INFO_INFO)));
			skillTiming = jsonSkillInfo.GetInt(KEY_SKILL_INFO_TIMING);
		}
		// Only a value above zero counts as active. For example, 1 gives true, and 0 or -1 give
		// false.
		isActive = getJsonIntField(jsonObj, KEY_IS_ACTIVE) > 0;
		// Read with GetString directly instead of getJsonStrField.
		memoImgName = jsonObj.GetString(KEY_MEMO_IMG_NAME);
	}

	/// <summary>
	/// データのバリデート
	/// </summary>
	/// <returns>データに問題があればtrue</returns>
	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// jsonオブジェクトからリスト情報を生成する。
	/// </summary>
	/// <returns>リスト情報</returns>
	/// <param name="jsonObj">json object</param>
	/// <param name="key">Key</param>
	public static List<AwakeGrowUpSceneCharacterData> jsonList2AvatarList(JSONObject jsonObj, string key)
	{
		// As with growth nodes, a missing key returns null, not an empty list.
		if(!jsonObj.HasField(key))
		{
			return null;
		}

		ArrayList list = jsonObj.GetField(key).list;

		List<AwakeGrowUpSceneCharacterData> newList = new List<AwakeGrowUpSceneCharacterData>();

		for(int i=0; i<list.Count; i++)
		{
			AwakeGrowUpSceneCharacterData data = new AwakeGrowUpSceneCharacterData();
			// Each element's json2Data also builds that character's growth-node list.
			data.json2Data((JSONObject)list[i]);
			newList.Add(data);
		}

		return newList;
	}
}
