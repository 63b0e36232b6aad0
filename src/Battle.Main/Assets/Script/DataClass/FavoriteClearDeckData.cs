/*
 * Parses the favorites variant of the clear-deck list from a server JSON object, building
 * FavoriteClearDeckUserData entries from the "favoriteDeckData" array and keeping only those that
 * pass their own validateData. Because the list property is hidden with new rather than
 * overridden, code holding a ClearDeckData reference reads the base list, while code holding a
 * FavoriteClearDeckData reads the favorites list. validateData and ReleaseCardTexture are
 * overridden to act on the favorites list instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


// ------------------------------------------------------------------------------
// NOTE: スタートの時、サーバから受けたクリアデッキ(お気にリスト)情報
//       ClearDeckData -> ClearDeckUserData -> List<IndexStructStartupDeck>
// ------------------------------------------------------------------------------
public class FavoriteClearDeckData : ClearDeckData
{
	private const string FAVORITE_DECK_DATA = "favoriteDeckData";
	private List<FavoriteClearDeckUserData> m_favoriteClearDeckUserDataList = null;
	public new List<FavoriteClearDeckUserData> clearDeckUserDataList {
		get { return m_favoriteClearDeckUserDataList; }
	}
	
	// JSONからデータを読み込む
	public override void json2Data(JSONObject jsonObject)
	{	// フィールドの存在判定（存在しない時は処理を終了）
		// base.json2Data is not called, so favoriteIds, limitFavoriteNum and the base list keep
		// their defaults. When the field is missing, the favorites list stays null and
		// validateData returns false.
		if (jsonObject.HasField(FAVORITE_DECK_DATA))
		{
			m_favoriteClearDeckUserDataList = new List<FavoriteClearDeckUserData>();
			ArrayList jsonList = jsonObject.GetField(FAVORITE_DECK_DATA).list;
			int nCount = jsonList.Count;
			for(int i=0; i < nCount; i++)
			{
				FavoriteClearDeckUserData tData = new FavoriteClearDeckUserData();
				tData.json2Data((JSONObject)jsonList[i]);
				if(tData.validateData())
				{
					m_favoriteClearDeckUserDataList.Add(tData);
				}
			}
		}
		
		this.notificationUrl 	= convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(NOTIFICATION_URL, string.Empty), false );
		this.notificationTitle 	= convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(NOTIFICATION_TITLE, string.Empty), false );
    }
	
	public override bool validateData()
	{
		if( m_favoriteClearDeckUserDataList != null && m_favoriteClearDeckUserDataList.Count > 0)
		{
			return true;	
		}
		return false;
	}
	
	public override void ReleaseCardTexture()
	{
		if( m_favoriteClearDeckUserDataList == null || m_favoriteClearDeckUserDataList.Count <= 0 )
		{
			return;	
		}
	
		foreach(FavoriteClearDeckUserData clearDeckData in m_favoriteClearDeckUserDataList)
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
