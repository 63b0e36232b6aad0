/*
 * Holds the settings for a quest where the player gathers wish pieces: the asset bundle name and
 * version, the panel background image, a piece counter reset to INIT_PIECE_COUNT on each parse,
 * and optional voice lists. VoiceInfo reads select, correct and incorrect voice entries, each with
 * an asset name and version. GetPieceOfWishVoiceDict merges them into one name-to-version map, so
 * every voice can be prepared before it is known which one plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/*
 * 願いの欠片を集めるクエスト
 */
public class CollectPieceOfWishQuestData : AbstractData
{
    //==============================================
    // 定数定義
    //==============================================
	private const string ASSET_NAME = "assetName";
	/// <summary>
	/// Unlike the field default of 1, json2Data stores 0 when "astVer" is missing.
	/// </summary>
	private const string ASSET_VER = "astVer";
	private const string PANEL_BG_IMAGE = "panelBgImg";
	
	public const int INIT_PIECE_COUNT = 0;
	/// <summary>
	/// Nothing in this class checks this limit, and currentCount is not clamped here.
	/// </summary>
	public const int MAX_PIECE_COUNT = 999;
	
    //==============================================
    // メンバ変数
    //==============================================
	public int currentCount = 0;
	// アセットバンドル名
	public string assetName		= string.Empty;
	// アセットバンドルVer
	public int astVer 			= 1;
	// ステージの背景画像コンプリート前
	public string panelBgImage 	= string.Empty;
	
	// 音声情報
	public VoiceInfo voiceInfo;
	private const string VOICE_INFO = "voiceInfo";
	
	// 音声情報のクラス
	public class VoiceInfo : AbstractData
	{
		//==============================================
		// 定数定義
		//==============================================
		private const string VOICE_ASSET_NAME = "ast";
		private const string VOICE_ASSET_VER = "astVer";
		private const string SELECT = "select";
		private const string CORRECT = "correct";
		private const string INCORRECT = "incorrect";
		
		//==============================================
	    // メンバ変数
	    //==============================================
	    
		public List<string>		selectVoiceStrList		= new List<string>();			// 「どれかが正解」のボイス
		public List<string>		correctVoiceStrList		= new List<string>();			// ピース一つ選択して、正解だった際のボイスボイス
		public List<string>		incorrectVoiceStrList	= new List<string>();			// ピース一つ選択して、不正解で何も起きなかった際のボイス
		/// <summary>
		/// One version list serves all three name lists. It is filled in the order select, correct,
		/// incorrect, matching the order GetVoiceList uses.
		/// </summary>
		public List<int>		voiceAssetVerList		= new List<int>();				// 上記三種全ての割り当てられたバージョン
		
		public override void json2Data(JSONObject jsonObj)
	    {
			// 正解ではない＋何も起きない時のボイスリスト
			if( true == jsonObj.HasField(SELECT) )
			{
				ArrayList tSelectVoiceList = jsonObj.GetField(SELECT).list;
				ParseVoiceList(tSelectVoiceList, selectVoiceStrList);
			}
			
			// 正解だった時のボイスリスト
			if( true == jsonObj.HasField(CORRECT) )
			{
				ArrayList tCorrectVoiceList = jsonObj.GetField(CORRECT).list;
				ParseVoiceList(tCorrectVoiceList, correctVoiceStrList);
			}
			
			// 不正解で何も起きない時のボイスリスト
			if( true == jsonObj.HasField(INCORRECT) )
			{
				ArrayList tIncorrectVoiceList = jsonObj.GetField(INCORRECT).list;
				ParseVoiceList(tIncorrectVoiceList, incorrectVoiceStrList);
			}
		}
		
		private void ParseVoiceList(ArrayList list, List<string> voiceStrList)
		{
			// An entry with "ast" but no "astVer" adds a name without a version, and the reverse
			// also happens. Either case shifts every later name-to-version pair.
			for(int i=0; i < list.Count; i++)
			{
				JSONObject resJson =(JSONObject)list[i];
				if(resJson.HasField(VOICE_ASSET_NAME))
				{
					string voiceStr = resJson.GetString(VOICE_ASSET_NAME, string.Empty);
					voiceStrList.Add(voiceStr);
				}
				if(resJson.HasField(VOICE_ASSET_VER))
				{
					int voiceAssetVer = resJson.GetInt(VOICE_ASSET_VER, 0);
					voiceAssetVerList.Add(voiceAssetVer);
				}
			}
		}
		
		// 再生用のリストと対応するアセットバージョンを一緒に辞書型にして再設定する
		// 願いの欠片クエストは音声が複数設定されていて、
		// そのどれが設定されるかが失敗した時でないとわからない為、
		// AssetKeyをリストにしております。
		public Dictionary< string, int > GetPieceOfWishVoiceDict()
		{
			// リソース名と対応したバージョン情報になります
			Dictionary< string, int > voiceDict = new Dictionary< string, int >();
			
			// 再生用ボイスリストを取得
			List< string > tVoiceList = GetVoiceList();
			int voiceCount = tVoiceList.Count;
			int assetVerCount = voiceAssetVerList.Count;
			
			// 一致しているかの簡易判定用のボイスリスト
			// 一致しない場合は、バージョンを不正な物にして、アセット変換を失敗させる。
			for( int i=0; i < voiceCount; ++i)
			{
				string 	resourceName 	= tVoiceList[i];	// リソース名
				// For example, names [a, b, c] with versions [3, 5] give a→3, b→5, c→1, because a
				// name with no matching version falls back to 1. A repeated name keeps the version
				// of its first occurrence.
				int 	version 		= assetVerCount <= i ? 1 : voiceAssetVerList[i];
				
				// ボイスのリソース名が保存されていない時は、代入しておく
				if(voiceDict.ContainsKey(resourceName) == false)
				{
					voiceDict.Add(resourceName, version);
				}
			}

			return voiceDict;
		}
		
		// ボイスのリストを、String型のリストにして扱う
		private List< string > GetVoiceList()
		{
			// The order select, correct, incorrect must match the order in which json2Data appends
			// versions.
			List< string > voiceList = new List<string>();
			// 選択音リスト
			voiceList.AddRange( selectVoiceStrList );
			// 大成功音リスト
			voiceList.AddRange( correctVoiceStrList );
			// 不正解音リスト
			voiceList.AddRange( incorrectVoiceStrList );
			
			return voiceList;
		}
		
		public override bool validateData()
	    {
			return true;	
		}
	}
	
	
	// コンストラクタ
	public CollectPieceOfWishQuestData(){}

    //==============================================
    // データ付与
    //==============================================
    public override void json2Data(JSONObject jsonObj)
    {
		// アセットバンドル名
		assetName 	= jsonObj.GetString(ASSET_NAME, string.Empty);
		// AssetBundle Verの有無を調査する
		astVer 		= jsonObj.GetInt(ASSET_VER, 0);
		// ステージの背景画像コンプリート前
		panelBgImage = jsonObj.GetString(PANEL_BG_IMAGE, string.Empty);
		
		// 最初は0のはず
		currentCount = INIT_PIECE_COUNT;
		
		// 音声情報取得
		if( true == jsonObj.HasField(VOICE_INFO) )
		{
			// Without "voiceInfo", the field keeps its prior value, which is null on a fresh
			// object, so it must be checked before GetPieceOfWishVoiceDict is called.
			JSONObject voiceInfoObj = jsonObj.GetField(VOICE_INFO);
			this.voiceInfo = new VoiceInfo();
			this.voiceInfo.json2Data(voiceInfoObj);
		}
    }
	
	public override bool validateData()
    {
		return true;	
	}
	
	private int GetJsonListCount(JSONObject json)
	{
		System.Collections.ArrayList jsonList = json.list;
		if ( null == jsonList )
		{
			return 0;
		}
		return jsonList.Count;
	}
}
