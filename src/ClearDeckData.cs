/*
 * Parses the server's clear-deck list into ClearDeckUserData items, each with the player's name,
 * level, clear turn, comment, cost, tag bits and deck cards, plus the favoritable deck IDs, the
 * favorites limit and an optional notification link. validateData is true only when at least one
 * deck survived its own check. GetTagInfoList turns a tag bitmask into TAG_TYPE values that index
 * the two icon string arrays. EvolMapData separately reads one owned card from a nested "evoInfo"
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


// ------------------------------------------------------------------------------
// NOTE: スタートの時、サーバから受けたクリアデッキリスト情報
//       ClearDeckData -> ClearDeckUserData -> List<IndexStructStartupDeck>
// ------------------------------------------------------------------------------
public class ClearDeckData : AbstractData
{
	/// <summary>
	/// Values are bit positions in the tag integer. MAX equals the count of real tags and must stay
	/// last, and ICON_SPRITE_NAME and ICON_DETAIL_EXPLAANTION_KEY must keep this order and length.
	/// </summary>
	public enum TAG_TYPE
	{
		NONE = -1,
		NO_DEATH = 0,
		SUB_QUEST_COMPLETE,
		MAX,			// 最大値取得用
	}
	
	public static readonly string[]	ICON_SPRITE_NAME = 
	{
		"icn_deckPost_noDeath",
		"icn_deckPost_sabQueComp",
	};
	
	public static readonly string[]	ICON_DETAIL_EXPLAANTION_KEY =
	{
		"CLEAR_DECK_ICON_NO_DETH",
		"CLEAR_DECK_ICON_SUBQUEST_COMPLETE",
	};
	 
	private readonly string CLEAR_DECK_DATA = "clearDeckData"; 
	private readonly string FAVORITE_IDS 	= "favoriteId";
	private readonly string LIMIT_FAVORITE_NUM = "favoriteMax";
	
	private List<ClearDeckUserData> m_clearDeckUserDataList = null;
	public List<ClearDeckUserData> clearDeckUserDataList {
		get { return m_clearDeckUserDataList; }
	}
	// お気に入り可能なデッキID
	public List<long> favoriteIds = new List<long>();
	// お気に入り登録できる最大数
	public int limitFavoriteNum = 0;
	
	// サーバが登録したURL、空なら無効
	protected readonly string NOTIFICATION_URL = "helpUrl";
	// サーバが登録したタイトル、空なら無効
	protected readonly string NOTIFICATION_TITLE = "helpTitle";
	
	public string notificationUrl = string.Empty;
	public string notificationTitle = string.Empty;
	
	/**
	 * タグの配列を個数分に作成する
	 */
	public static List<TAG_TYPE> GetTagInfoList(int inttaginfo)
	{
		// 作成していく所個数
		int makeTagsCount = (int)TAG_TYPE.MAX;
		// Bit t set in inttaginfo adds (TAG_TYPE)t for each t below MAX. For example, 3 gives
		// NO_DEATH and SUB_QUEST_COMPLETE, 2 gives only SUB_QUEST_COMPLETE, and bits 2 and higher
		// are ignored.
		List<TAG_TYPE> tTagTypeList = new List<TAG_TYPE>();
		// int版から作っていく
		for ( int t_i = 0; t_i < makeTagsCount ; ++t_i )
		{
			// int版の情報が対象bitにあるか確認
			if ( (( 1 << t_i ) & inttaginfo) != 0 )
			{
				// あった場合は作成した配列に入れておく
				tTagTypeList.Add( (TAG_TYPE)t_i );
			}
		}
		
		// 出来た配列info
		return tTagTypeList;
	}
	
	// JSONからデータを読み込む
	public override void json2Data(JSONObject jsonObject)
	{
		// Without "clearDeckData", the list stays null and validateData returns false. Entries
		// whose id is not positive are dropped.
		if(jsonObject.HasField(CLEAR_DECK_DATA))
		{
			m_clearDeckUserDataList = new List<ClearDeckUserData>();
			ArrayList jsonList = jsonObject.GetField(CLEAR_DECK_DATA).list;
			int nCount = jsonList.Count;
			for(int i=0; i<nCount; i++)
			{
				ClearDeckUserData tData = new ClearDeckUserData();
				tData.json2Data((JSONObject)jsonList[i]);
				if(tData.validateData())
				{
					m_clearDeckUserDataList.Add(tData);
				}
			}
		}
		
		// For example, "12,,x,-3,40" becomes [12, 40], because empty, non-numeric and non-positive
		// parts are skipped. When the field is empty or missing, the previous list is kept.
		string favoriteIdsStr = jsonObject.GetString(FAVORITE_IDS, string.Empty);
		if( false == string.IsNullOrEmpty(favoriteIdsStr) )
		{
			this.favoriteIds = new List<long>();
			string[] strFavoriteIds = favoriteIdsStr.Split(',');
			for (int i = 0; i < strFavoriteIds.Length; i++)
			{
				if (string.IsNullOrEmpty(strFavoriteIds[i])) { continue; }
				long tmpValue = 0;
				if (long.TryParse(strFavoriteIds[i], out tmpValue) == false) { continue; }
				// 0以下は避ける
				if( tmpValue <= 0) { continue; }
				this.favoriteIds.Add(tmpValue);
			}
		}
		this.limitFavoriteNum = jsonObject.GetInt(LIMIT_FAVORITE_NUM, 0);
		
		// Both default to empty when the server omits them; per the field comments, an empty value
		// means the notification is off.
		notificationUrl 	= convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(NOTIFICATION_URL, string.Empty), false );
		notificationTitle 	= convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(NOTIFICATION_TITLE, string.Empty), false );
    }
	
	public override bool validateData()
	{
		if( m_clearDeckUserDataList != null && m_clearDeckUserDataList.Count > 0)
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// This is virtual so FavoriteClearDeckData can walk its own list instead. Decks with a null or
	/// empty card list are skipped.
	/// </summary>
	public virtual void ReleaseCardTexture()
	{
		if( m_clearDeckUserDataList == null || m_clearDeckUserDataList.Count <= 0 )
		{
			return;	
		}
	
		foreach(ClearDeckUserData clearDeckData in m_clearDeckUserDataList)
		{
			if(clearDeckData.deckCardDataList == null || clearDeckData.deckCardDataList.Count <= 0 )
			{
				continue;	
			}
			
			foreach(UserDeckData userDeckData in clearDeckData.deckCardDataList)
			{
				Utils.DestroyTexture(ref userDeckData.smallTexture);
			}
		}
	}
	
}


// ------------------------------------------------------------------------------
// NOTE: スタートの時、サーバから受けたクリアデッキリストアイテム
//  	 サーバから受けたデータはクリアデッキユーザデータに変わり
//       IndexStructStartupDeck用のデータ<List>は５枚カードを代表する
// ------------------------------------------------------------------------------
public class ClearDeckUserData : AbstractData
{
	protected const string DECK_DATA_ID 	= "id";
	protected const string USER_NAME 		= "name";
	protected const string USER_LEVEL 		= "level";
	protected const string CLEAR_TURN 		= "clrTrn";
	protected const string CLEAR_COMMENT 	= "comment";
	protected const string CLEAR_DECKCOST 	= "dckCst";
	protected const string CLEAR_TAG 		= "tag";
	
    public string userName = string.Empty;
    public int userLevel = 0;
	public List<UserDeckData> deckCardDataList = null;

	public int clearTurn = 0;
	public long id = 0;
	public string comment = null;
	public int deckCost = 0;
	public int tag = 0;
		
    // JSONからデータを読み込む
    public override void json2Data(JSONObject jsonObject)
    {
		if(jsonObject.HasField(DECK_DATA_ID))
        {
            // A missing field leaves id at 0, which validateData rejects. Convert.ToInt64 throws
            // if the field text is not a valid integer.
            id = (System.Convert.ToInt64(getJsonStrField(jsonObject, DECK_DATA_ID)));
        }
		
		userName 		= convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(USER_NAME, string.Empty), false);
        userLevel 		= jsonObject.GetInt(USER_LEVEL, 0);
		clearTurn 		= jsonObject.GetInt(CLEAR_TURN, 0);
        comment 		= convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(CLEAR_COMMENT, string.Empty), false);
        deckCost 		= jsonObject.GetInt(CLEAR_DECKCOST, 0);
		tag				= jsonObject.GetInt(CLEAR_TAG, 0);
		
		// The card list is rebuilt on every call. Each item returned for "UserDeck" is cast to
		// UserDeckData by the foreach.
		deckCardDataList = new List<UserDeckData>();
        ArrayList childrenData = JsonManager.parseJson("UserDeck", jsonObject);   //ArrayList
        foreach (UserDeckData userDeckData in childrenData)
        {
       		deckCardDataList.Add(userDeckData);
		}
    }
	
	public override bool validateData()
    {
		// Only a positive id makes a valid deck, so ClearDeckData.json2Data drops entries with a
		// missing or zero id.
		if(0 < id)
        {
            return true;  
        }
        return false;
    }

}

/// <summary>
/// Reads "evoInfo.haveCard" into a single UserDeckData through json2UserDeck. If either level is
/// missing, haveCardData is left unchanged, which is null on a fresh object.
/// </summary>
public class EvolMapData : AbstractData {
	
    private const string EVOL_INFO = "evoInfo";
	private const string HAVE_CARD_DATA = "haveCard";
	
	private UserDeckData m_haveCardData;
	public UserDeckData haveCardData { get { return m_haveCardData; } }
	
	// コンストラクタ
	public EvolMapData(){}
	
	//JSONから読みだし
	public override void json2Data(JSONObject jsonObject){
		if (jsonObject.HasField(EVOL_INFO)) {
			JSONObject jsonInfo = jsonObject.GetField(EVOL_INFO);
			if (jsonInfo.HasField(HAVE_CARD_DATA)) {
				m_haveCardData = new UserDeckData();
				m_haveCardData.json2UserDeck(jsonInfo.GetField(HAVE_CARD_DATA));
			}
		}
	}
	
	public override bool validateData(){
		return true;
	}
	
	public void ReleaseCardTexture()
	{
		if( haveCardData != null) {
			Utils.DestroyTexture(ref haveCardData.smallTexture);
		}
	}
	
}
