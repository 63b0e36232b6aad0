/*
 * Packs match-opponent data into MsgPack strings and unpacks it again, in three shapes: a list of
 * PvnMatchUserData, a single PvnMatchUserData for the player, and an EventPortalPvnData with its
 * asset names and opponent list. Each Make method flattens the runtime object into an LS record,
 * reducing the leader card to four plain fields and the team info to just its name, then packs it.
 * The matching Parse method unpacks the same LS type and rebuilds the runtime objects field by
 * field. Parse and ParseSelfData repeat the same per-item copy, as do MakeSaveString and
 * MakeSaveStringSelfData, so a field change must be made in both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LSPVNData
{
	/// <summary>
	/// The count Parse loops over, so it must equal the number of entries in items.
	/// </summary>
	public int itemLength;
	public LSPVNDataItem[] items;
}

/// <summary>
/// One opponent as saved. teamName stays null when there is no team name, and musouItem stays null
/// when the opponent had no musou info.
/// </summary>
public class LSPVNDataItem
{
	public int id;

	public int pvnRank;
	public int userId;
	public string quizResult;
	public string quizTime;
	public string name;
	public int lv;
	public string comment;

	public string leaderSmallImg;
	public int leaderLevel;
	public int leaderAttr;
	public int leaderSubAttr;

	public string teamName;
	
	public LSPVNMusouDataItem musouItem;
}
public class LSPVNMusouDataItem
{
	public int maxTurnCount;															// 最大ターン数
	public List<int> totalKillCount;	// 属性殺の合計値
	public int oneTurnMaxKillRecord;													// 一回のターンの中の最大殺戮値
	/// <summary>
	/// Filled from the CurrentRank and PrevRank properties, and restored through two UpdateRank
	/// calls rather than by direct assignment.
	/// </summary>
	public int m_currentRank;
	public int m_prevRank;
}
/// <summary>
/// Packed form of EventPortalPvnData: the round, the border rank and four asset name/version pairs,
/// plus the opponent records counted by itemLength.
/// </summary>
public class LSPVNEventData
{
    public int itemLength;
    public LSPVNEventDataItem[] items;

	public int boaderRank;
	public int roundIndex;
	public string commonAsset;
	public int commonAssetVer;
	public string questAsset;
	public int questAssetVer;
	public string bgAsset;
	public int bgAssetVer;
    public string resultAsset;
    public int resultAssetVer;
}
public class LSPVNEventDataItem
{
	public int id;
	public int cmId;
	public int userId;
	public string quizResult;
	public string quizTime;
	public string comment;
	public string assetName;
	public int assetVer;
}


public class LSPVNDataManager
{
	/// <summary>
	/// A null list gives an empty string. Every entry is cast to PvnMatchUserData, so an entry of
	/// any other type throws InvalidCastException. Each entry's leaderCard is read without a null
	/// check.
	/// </summary>
	public static string MakeSaveString( System.Collections.ArrayList list )
	{
		if( null == list )
		{
			return string.Empty;
		}

		LSPVNData saveData = new LSPVNData();
		saveData.itemLength = list.Count;
		saveData.items = new LSPVNDataItem[list.Count];

		for( int i=0;i<list.Count;i++ )
		{
			PvnMatchUserData tmp = (PvnMatchUserData)list[i];
			LSPVNDataItem item = new LSPVNDataItem();
			item.id = tmp.id;

			item.userId = tmp.userId;
			item.lv = tmp.lv;
			item.name = tmp.name;
			item.comment = tmp.comment;

			item.pvnRank = tmp.pvnRank;
			item.quizResult = tmp.quizResult;
			item.quizTime = tmp.quizTime;

			item.leaderSmallImg = tmp.leaderCard.smallImg;
			item.leaderLevel = tmp.leaderCard.level;
			item.leaderAttr = tmp.leaderCard.attr;
			item.leaderSubAttr = tmp.leaderCard.GetSubAttribute();

			// Team info with a null or empty name is saved as no team, so Parse will not recreate
			// it.
			if( null != tmp.evTeamInfo && !string.IsNullOrEmpty( tmp.evTeamInfo.name ) )
			{
				item.teamName = tmp.evTeamInfo.name;
			}
			
			item.musouItem = null;
			if ( null != tmp.musouInfo ) {
				item.musouItem  = new LSPVNMusouDataItem();
				item.musouItem.maxTurnCount = tmp.musouInfo.maxTurnCount;
				item.musouItem.totalKillCount = tmp.musouInfo.totalKillCount;
				item.musouItem.oneTurnMaxKillRecord = tmp.musouInfo.oneTurnMaxKillRecord;

				item.musouItem.m_currentRank = tmp.musouInfo.CurrentRank;
				item.musouItem.m_prevRank    = tmp.musouInfo.PrevRank;
			}
			

			saveData.items[i] = item;
		}

		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		return op.PackAndStringizing( saveData );
	}

	/// <summary>
	/// Returns an empty string for null input. matchDataList is read without a null check, so it
	/// must be set.
	/// </summary>
	public static string MakeEventSaveString( EventPortalPvnData evPvnData )
	{
		string resultStr = string.Empty;
		if( null == evPvnData )
		{
			return resultStr;
		}
		
		LSPVNEventData saveData = new LSPVNEventData();
		saveData.boaderRank = evPvnData.boaderRank;
		saveData.roundIndex = evPvnData.roundIndex;
		saveData.commonAsset = evPvnData.commonAssetName;
		saveData.commonAssetVer = evPvnData.commonAssetVer;
		saveData.questAsset = evPvnData.questAssetName;
		saveData.questAssetVer = evPvnData.questAssetVer;
		saveData.bgAsset = evPvnData.bgAssetName;
		saveData.bgAssetVer = evPvnData.bgAssetVer;
        saveData.resultAsset = evPvnData.resultAssetName;
        saveData.resultAssetVer = evPvnData.resultAssetVer;

		List<EventPortalMatchUserData> list = evPvnData.matchDataList;
		
		saveData.itemLength = list.Count;
		saveData.items = new LSPVNEventDataItem[list.Count];
		
		for( int i=0;i<list.Count;i++ )
		{
			EventPortalMatchUserData tmp = list[i];
			LSPVNEventDataItem item = new LSPVNEventDataItem();
			item.id = tmp.id;

			item.cmId = tmp.cmId;
			item.userId = tmp.userId;
			item.quizResult = tmp.quizResult;
			item.quizTime = tmp.quizTime;
			item.comment = tmp.comment;
			item.assetName = tmp.assetName;
			item.assetVer = tmp.assetVer;
			
			saveData.items[i] = item;
		}
		
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		resultStr = op.PackAndStringizing( saveData );
		return resultStr;
	}

	/// <summary>
	/// There is no guard for a null or empty string. The loop runs to the saved itemLength rather
	/// than items.Length, so the two must agree.
	/// </summary>
	public static System.Collections.ArrayList Parse( string str )
	{
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		LSPVNData saveData = op.Unpack<LSPVNData>( op.GetBytes( str ) );
		
		int length = saveData.itemLength;
		System.Collections.ArrayList list = new System.Collections.ArrayList( length );

		for( int i=0;i<length;i++ )
		{
			LSPVNDataItem tmp = saveData.items[i];
			PvnMatchUserData oneData = new PvnMatchUserData();
			oneData.id = tmp.id;

			oneData.userId = tmp.userId;
			oneData.lv = tmp.lv;
			oneData.name = tmp.name;
			oneData.comment = tmp.comment;

			oneData.pvnRank		 = tmp.pvnRank;
			oneData.quizResult	 = tmp.quizResult;
			oneData.quizTime	 = tmp.quizTime;

			// Only the four saved leader fields are restored; every other member of the new
			// UserCardData keeps its default.
			oneData.leaderCard = new UserCardData();
			oneData.leaderCard.smallImg = tmp.leaderSmallImg;
			oneData.leaderCard.level = tmp.leaderLevel;
			oneData.leaderCard.attr = tmp.leaderAttr;
			oneData.leaderCard.SetSubAttribute( tmp.leaderSubAttr );

			if( !string.IsNullOrEmpty( tmp.teamName ) )
			{
				oneData.evTeamInfo = new PvnMatchUserData.EventTeamInfo();
				oneData.evTeamInfo.name = tmp.teamName;
			}
			
			oneData.musouInfo = null;
			if ( null != tmp.musouItem ) {
				oneData.musouInfo    = new PvnMatchUserData.PvnMusouDataInfo();
				oneData.musouInfo.maxTurnCount  = tmp.musouItem.maxTurnCount;
				oneData.musouInfo.totalKillCount = tmp.musouItem.totalKillCount;
				oneData.musouInfo.oneTurnMaxKillRecord = tmp.musouItem.oneTurnMaxKillRecord;
				// The previous rank is passed first and the current rank last, so the saved
				// current rank is the final value UpdateRank receives.
				oneData.musouInfo.UpdateRank( tmp.musouItem.m_prevRank );
				oneData.musouInfo.UpdateRank( tmp.musouItem.m_currentRank );
			}
			
			list.Add( oneData );
		}
		
		return list;
	}

	/// <summary>
	/// Saves only a player whose musouInfo is set. A null item, or one without musou info, returns
	/// an empty string.
	/// </summary>
	public static string MakeSaveStringSelfData( PvnMatchUserData item )
	{
		if( null == item||null==item.musouInfo)
		{
			return string.Empty;
		}
		LSPVNDataItem tmp = new LSPVNDataItem();
		tmp.id = item.id;
		
		tmp.userId = item.userId;
		tmp.lv = item.lv;
		tmp.name = item.name;
		tmp.comment = item.comment;
		
		tmp.pvnRank = item.pvnRank;
		tmp.quizResult = item.quizResult;
		tmp.quizTime = item.quizTime;
		
		tmp.leaderSmallImg = item.leaderCard.smallImg;
		tmp.leaderLevel = item.leaderCard.level;
		tmp.leaderAttr = item.leaderCard.attr;
		tmp.leaderSubAttr = item.leaderCard.GetSubAttribute();
		
		if( null != item.evTeamInfo && !string.IsNullOrEmpty( item.evTeamInfo.name ) )
		{
			tmp.teamName = item.evTeamInfo.name;
		}
		
		tmp.musouItem = null;
		if( null != item.musouInfo )
		{
			tmp.musouItem  = new LSPVNMusouDataItem();
			tmp.musouItem.maxTurnCount = item.musouInfo.maxTurnCount;
			tmp.musouItem.totalKillCount = item.musouInfo.totalKillCount;
			tmp.musouItem.oneTurnMaxKillRecord = item.musouInfo.oneTurnMaxKillRecord;
			tmp.musouItem.m_currentRank = item.musouInfo.CurrentRank;
			tmp.musouItem.m_prevRank = item.musouInfo.PrevRank;
		}
		
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		return op.PackAndStringizing( tmp );
	}
	
	/// <summary>
	/// Same per-item rebuild as Parse, for a single LSPVNDataItem packed by MakeSaveStringSelfData.
	/// The string is not checked for null or empty.
	/// </summary>
	public static PvnMatchUserData ParseSelfData(string str )
	{
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		LSPVNDataItem tmp = op.Unpack<LSPVNDataItem>( op.GetBytes( str ) );
		
		PvnMatchUserData oneData = new PvnMatchUserData();
		oneData.id = tmp.id;
		
		oneData.userId = tmp.userId;
		oneData.lv = tmp.lv;
		oneData.name = tmp.name;
		oneData.comment = tmp.comment;
		
		oneData.pvnRank		 = tmp.pvnRank;
		oneData.quizResult	 = tmp.quizResult;
		oneData.quizTime	 = tmp.quizTime;
		
		oneData.leaderCard = new UserCardData();
		oneData.leaderCard.smallImg = tmp.leaderSmallImg;
		oneData.leaderCard.level = tmp.leaderLevel;
		oneData.leaderCard.attr = tmp.leaderAttr;
		oneData.leaderCard.SetSubAttribute( tmp.leaderSubAttr );
		
		if( !string.IsNullOrEmpty( tmp.teamName ) )
		{
			oneData.evTeamInfo = new PvnMatchUserData.EventTeamInfo();
			oneData.evTeamInfo.name = tmp.teamName;
		}
		
		oneData.musouInfo = null;
		if ( null != tmp.musouItem ) {
			oneData.musouInfo    = new PvnMatchUserData.PvnMusouDataInfo();
			oneData.musouInfo.maxTurnCount  = tmp.musouItem.maxTurnCount;
			oneData.musouInfo.totalKillCount = tmp.musouItem.totalKillCount;
			oneData.musouInfo.oneTurnMaxKillRecord = tmp.musouItem.oneTurnMaxKillRecord;
			oneData.musouInfo.UpdateRank( tmp.musouItem.m_prevRank );
			oneData.musouInfo.UpdateRank( tmp.musouItem.m_currentRank );
		}
		
		return oneData;
	}

	/// <summary>
	/// The returned object gets a new matchDataList holding itemLength entries in saved order. The
	/// asset names are copied back from the shorter LS field names.
	/// </summary>
	public static EventPortalPvnData ParseEvent( string str )
	{
		EventPortalPvnData saveData = new EventPortalPvnData();

		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		LSPVNEventData tmpData = op.Unpack<LSPVNEventData>( op.GetBytes( str ) );
		saveData.boaderRank = tmpData.boaderRank;
		saveData.roundIndex = tmpData.roundIndex;
		saveData.commonAssetName = tmpData.commonAsset;
		saveData.commonAssetVer = tmpData.commonAssetVer;
		saveData.questAssetName = tmpData.questAsset;
		saveData.questAssetVer = tmpData.questAssetVer;
		saveData.bgAssetName = tmpData.bgAsset;
		saveData.bgAssetVer = tmpData.bgAssetVer;
        saveData.resultAssetName = tmpData.resultAsset;
        saveData.resultAssetVer = tmpData.resultAssetVer;

		List<EventPortalMatchUserData> dataList = new List<EventPortalMatchUserData>();
		
		int length = tmpData.itemLength;
		for( int i=0;i<length;i++ )
		{
			LSPVNEventDataItem tmp = tmpData.items[i];
			EventPortalMatchUserData oneData = new EventPortalMatchUserData();
			oneData.id = tmp.id;
			
			oneData.cmId = tmp.cmId;
			oneData.userId = tmp.userId;
			oneData.quizResult = tmp.quizResult;
			oneData.quizTime = tmp.quizTime;
			oneData.comment = tmp.comment;
			oneData.assetName = tmp.assetName;
			oneData.assetVer = tmp.assetVer;
			
			dataList.Add( oneData );
		}
		
		saveData.matchDataList = dataList;

		return saveData;
	}
}
