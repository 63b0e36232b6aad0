/*
 * Holds one collect-various-piece quest record parsed from JSON, plus a nested VoiceInfo that
 * gathers voice asset names and versions. json2Data fills the top-level fields and, when a voice
 * block exists, builds a VoiceInfo and hands it that block. VoiceInfo.json2Data feeds each voice
 * category array through ParseVoiceList into its own name list and one shared version list.
 * GetVariousPieceQuestCharaVoiceDict later joins the five name lists in a fixed order and pairs
 * them with versions by position. GetSpecialPieceGetStatusStrCSV turns the special-piece status
 * array back into a comma-separated string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExtensionsModule;

//--------------------------------------------------
// 各種ピース集めクエストデータ
//--------------------------------------------------
public class CollectVariousPieceQuestData : AbstractData
{
	// Json key
	private const string ASSET_NAME = "assetName";
	private const string ASSET_VER = "astVer";
	private const string PANEL_BG_IMAGE = "panelBgImg";
	private const string VOICE_INFO = "voiceInfo";
	private const string SPECIAL_PIECE_STATUS = "extItemStatus";
	private const string SPECIAL_PIECE_DUPLICATE_VALUE = "rareDupRatio";
	private const string SPECIAL_PIECE_COMP_VALUE = "rareCompRatio";

	// 初期ピース枚数
	public const int INIT_PIECE_COUNT = 0;

	// 最大ピース枚数
	public const int MAX_PIECE_COUNT = 9999;

	// AssetName
	public string assetName = string.Empty;

	// AssetVersion
	public int astVer = 1;

	// パネル背景画像
	public string panelBgImage = string.Empty;

	// 現在のピース数
	public int currentCount;

	// ボイス情報
	public VoiceInfo voiceInfo;

	// 特化ピース獲得状態
	public int[] specialPieceGetStatus;

	// 特化ピース被りポイント量
	public int specialPieceDuplicateValue;

	// 特化ピースコンプボーナス
	public int specialPieceCompBonusValue;

	//--------------------------------------------------
	/// <summary>
	/// Json2Data
	/// </summary>
	//--------------------------------------------------
	public override void json2Data(JSONObject jsonObj)
	{
		assetName = jsonObj.GetString(ASSET_NAME, string.Empty);
		astVer = jsonObj.GetInt(ASSET_VER, INIT_PIECE_COUNT);
		panelBgImage = jsonObj.GetString(PANEL_BG_IMAGE, string.Empty);
		// The piece count is not part of the JSON, so each parse resets it to 0 instead of keeping
		// a previous value.
		currentCount = 0;
		// Without a voice block, voiceInfo is left as it was, which is null on a fresh instance,
		// so callers must check it before use.
		if(jsonObj.HasField(VOICE_INFO))
		{
			JSONObject voiceInfoJsonObj = jsonObj.GetField(VOICE_INFO);
			voiceInfo = new VoiceInfo();
			voiceInfo.json2Data(voiceInfoJsonObj);
		}
		// Starts as three zero entries, but a nonempty parsed status list replaces the whole
		// array, so its length then follows the CSV rather than staying at 3.
		specialPieceGetStatus = new int[3];
		string specialPieceGetStatusStr = jsonObj.GetString(SPECIAL_PIECE_STATUS, string.Empty);
		if(!string.IsNullOrEmpty(specialPieceGetStatusStr))
		{
			List<int> specialPieceGetStatusList = Utils.GetCSVStringSplitList(specialPieceGetStatusStr);
			// A null or empty parse result keeps the three-zero default.
			if(specialPieceGetStatusList != null && specialPieceGetStatusList.Count > 0)
			{
				specialPieceGetStatus = specialPieceGetStatusList.ToArray();
			}
		}
		// Both point values fall back to 0 when their key is absent.
		specialPieceDuplicateValue = jsonObj.GetInt(SPECIAL_PIECE_DUPLICATE_VALUE, 0);
		specialPieceCompBonusValue = jsonObj.GetInt(SPECIAL_PIECE_COMP_VALUE, 0);
	}

	//--------------------------------------------------
	/// <summary>
	/// Validate
	/// </summary>
	//--------------------------------------------------
	public override bool validateData()
	{
		return true;
	}

	//--------------------------------------------------
	/// <summary>
	/// 特化ピースが獲得済みか記録した配列の各要素をカンマ区切りで結合した文字列
	/// </summary>
	//--------------------------------------------------
	public string GetSpecialPieceGetStatusStrCSV()
	{
		string retStr = string.Empty;
		if(specialPieceGetStatus != null && specialPieceGetStatus.Length > 0)
		{
			for(int i = 0; i < specialPieceGetStatus.Length; ++i)
			{
				// A comma goes before every element but the first, so there is no trailing comma;
				// for {1,0,2} the string grows as "1", "1,", "1,0", "1,0,", "1,0,2", and a null or
				// empty array returns an empty string.
				if(i > 0)
				{
					retStr = string.Format("{0},", retStr);
				}
				int specialPieceCount = specialPieceGetStatus[i];
				retStr = string.Format("{0}{1}", retStr, specialPieceCount);
			}
		}
		return retStr;
	}

	//--------------------------------------------------
	/// <summary>
	/// ボイスパス情報
	/// </summary>
	//--------------------------------------------------
	public class VoiceInfo : AbstractData
	{
		// JSONデータキー
		private const string VOICE_ASSET_NAME = "ast";
		private const string VOICE_ASSET_VER = "astVer";
		private const string SELECT = "select";
		private const string CORRECT = "correct";
		private const string INCORRECT = "incorrect";
		private const string RARE_SELECT = "rareSelect";
		private const string RARE_CORRECT = "rareCorrect";

		// ボイスAssetName
		public List<string> selectVoiceStrList = new List<string>();
		public List<string> correctVoiceStrList = new List<string>();
		public List<string> incorrectVoiceStrList = new List<string>();
		public List<string> rareSelectVoiceStrList = new List<string>();
		public List<string> rareCorrectVoiceStrList = new List<string>();

		// ボイスAssetVer
		public List<int> voiceAssetVerList = new List<int>();

		//--------------------------------------------------
		/// <summary>
		/// Json2Data
		/// </summary>
		//--------------------------------------------------
		public override void json2Data(JSONObject jsonObj)
		{
			// The lists start empty and are only appended to here, so parsing twice into the same
			// instance accumulates entries.
			if(jsonObj.HasField(SELECT))
			{
				ArrayList list = jsonObj.GetField(SELECT).list;
				ParseVoiceList(list, selectVoiceStrList);
			}
			if(jsonObj.HasField(CORRECT))
			{
				ArrayList list = jsonObj.GetField(CORRECT).list;
				ParseVoiceList(list, correctVoiceStrList);
			}
			if(jsonObj.HasField(INCORRECT))
			{
				ArrayList list = jsonObj.GetField(INCORRECT).list;
				ParseVoiceList(list, incorrectVoiceStrList);
			}
			if(jsonObj.HasField(RARE_SELECT))
			{
				ArrayList list = jsonObj.GetField(RARE_SELECT).list;
				ParseVoiceList(list, rareSelectVoiceStrList);
			}
			if(jsonObj.HasField(RARE_CORRECT))
			{
				ArrayList list = jsonObj.GetField(RARE_CORRECT).list;
				ParseVoiceList(list, rareCorrectVoiceStrList);
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// ボイスを分解パース
		/// </summary>
		//--------------------------------------------------
		private void ParseVoiceList(ArrayList list, List<string> voiceStrList)
		{
			// Each element is cast to JSONObject, and a name and a version are added only when
			// their own keys exist, so the name list and the version list can grow independently.
			for(int i = 0; i < list.Count; ++i)
			{
				JSONObject voiceJsonObj = (JSONObject)list[i];
				if(voiceJsonObj.HasField(VOICE_ASSET_NAME))
				{
					string assetName = voiceJsonObj.GetString(VOICE_ASSET_NAME, string.Empty);
					voiceStrList.Add(assetName);
				}
				if(voiceJsonObj.HasField(VOICE_ASSET_VER))
				{
					int assetVer = voiceJsonObj.GetInt(VOICE_ASSET_VER, 0);
					// All five categories append to this one version list in the order json2Data
					// visits them, which matches the order GetVoiceList joins the names.
					voiceAssetVerList.Add(assetVer);
				}
			}
		}

		//--------------------------------------------------
		/// <summary>
		/// ボイス辞書を取得
		/// </summary>
		//--------------------------------------------------
		public Dictionary<string, int> GetVariousPieceQuestCharaVoiceDict()
		{
			// Pairs each name in the combined list with the version at the same index; names past
			// the end of the version list get version 1, and a repeated name keeps its first
			// version, so names [a,b,a] with versions [3] give a→3 and b→1 and skip the second a.
			Dictionary<string, int> voiceDict = new Dictionary<string, int>();
			List<string> voiceList = GetVoiceList();
			int voiceCnt = voiceList.Count;
			int verCnt = voiceAssetVerList.Count;
			for(int i = 0; i < voiceCnt; ++i)
			{
				string key = voiceList[i];
				int value = (verCnt <= i) ? 1 : voiceAssetVerList[i];
				if(!voiceDict.ContainsKey(key))
				{
					voiceDict.Add(key, value);
				}
			}
			return voiceDict;
		}

		//--------------------------------------------------
		/// <summary>
		/// ボイスリスト取得
		/// </summary>
		//--------------------------------------------------
		private List<string> GetVoiceList()
		{
			// The order select, correct, incorrect, rareSelect, rareCorrect must match the parse
			// order in json2Data, because versions are matched by index.
			List<string> voiceList = new List<string>();
			voiceList.AddRange(selectVoiceStrList);
			voiceList.AddRange(correctVoiceStrList);
			voiceList.AddRange(incorrectVoiceStrList);
			voiceList.AddRange(rareSelectVoiceStrList);
			voiceList.AddRange(rareCorrectVoiceStrList);
			return voiceList;
		}

		//--------------------------------------------------
		/// <summary>
		/// Validate
		/// </summary>
		//--------------------------------------------------
		public override bool validateData()
		{
			return true;
		}
	}
}
