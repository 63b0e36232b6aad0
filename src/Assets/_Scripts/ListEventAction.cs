/*
 * Fetches the dungeon list, updates GameManager's top-banner state from the response, and passes
 * the dungeons that pass validation to recieveListEvent. The banner path and texture are cleared
 * first and then set only from keys present in the response. A response without those keys
 * therefore leaves the banner cleared rather than keeping old values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListEventAction : AbstractNetworkAction
{
	#region constants
	public const string DUNGEON = "dungeon";
	public const string TOPBANNERIMG = "topBannerImg";
	public const string TOPBANNEREVENTDUNGEONID = "topBannerEventDungeonId";
	public const string TOPBANNEREVENTDUNGEONID_TOP = "topBannerEventDungeonTopId";
	public static readonly string TOP_BANNER_IMG_COOP2P								= "topBannerTmcImg";
	public static readonly string TOP_BANNER_EVENT_DUNGEON_ID_TOP_COOP2P			= "topBannerTmcEventDungeonTopId";
	#endregion

	public int evid;

	public virtual void request2Server()
	{
		url = DataRequestAction.HOST + "/dataresponse/dungeonlist";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if(resultData < 0)
		{
			NetworkRequestManager.GetInstance().recieveListEvent(resultData , new List<DungeonData>());
			return;
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();

		if(gm != null)
		{
			gm.SetEventQuestTopBannerPath(null);
			gm.SetTopBannerTexture(null);
		}
	
		string bannerPath = null;
		if(jsonObject.GetField(TOPBANNERIMG) != null)
		{
			// The path is applied below only if it is non-empty; otherwise it stays cleared from
			// the reset above.
			bannerPath = jsonObject.GetField(TOPBANNERIMG).str;
		}

		if(!string.IsNullOrEmpty(bannerPath) && gm != null)
		{
			gm.SetEventQuestTopBannerPath(bannerPath);
		}

		// When their keys are absent, the Coop2P banner values fall back to an empty string and 0.
		string bannerPath2 = jsonObject.GetString( TOP_BANNER_IMG_COOP2P , string.Empty );
		gm.Coop2PEventTopBannerPath = bannerPath2;

		int iCoop2pAER = jsonObject.GetInt( TOP_BANNER_EVENT_DUNGEON_ID_TOP_COOP2P , 0 );
		gm.Coop2pTopBannerEventDungeonId = iCoop2pAER;

		int evtDngnId = 0;

		Dictionary<string , bool> tapbannerDic = new Dictionary<string, bool>();

		if(jsonObject.HasField(TOPBANNEREVENTDUNGEONID))
		{
			ArrayList taps = jsonObject.GetField(TOPBANNEREVENTDUNGEONID).list;
			foreach(JSONObject tap in taps)
			{
				// Each entry's key is the numeric shop id field turned into text; a repeated id
				// would make Dictionary.Add throw.
				string bID = tap.GetField(DataRequestAction.PURCHASE_SHOP_ID).n.ToString();
				bool bFlag = tap.GetField("flag").b;
				tapbannerDic.Add(bID , bFlag);
			}

			if(jsonObject.HasField(TOPBANNEREVENTDUNGEONID_TOP))
			{
				// The top dungeon id is read only inside this branch and stays 0 if its key is
				// missing.
				evtDngnId = (int)jsonObject.GetField(TOPBANNEREVENTDUNGEONID_TOP).n;
			}

			// The dungeon id and the tap map are applied only when at least one tap entry was
			// read. The same id goes to both the current setter and the choice setter.
			if(gm != null && tapbannerDic.Count != 0)
			{
				gm.SetEventQuestTopBannerEventDungeonId(evtDngnId);
				gm.SetEventQuestTopBannerEventDungeonIdChoice(evtDngnId);
				gm.SetQuestBannerTap(tapbannerDic);
			}
		}

		List<DungeonData> dungeonList = new List<DungeonData>();
		ArrayList dungeons = jsonObject.GetField(DUNGEON).list;
		
		for( int i = 0; i < dungeons.Count; i++ )
		{
			DungeonData data = new DungeonData();
			data.json2Data((JSONObject)dungeons[i]);
			
			// Entries that fail validateData are dropped, so the list passed on can be shorter
			// than the response array.
			if(data.validateData()) 
			{
				data.printData();
				dungeonList.Add(data);
			}
		}

		NetworkRequestManager.GetInstance().recieveListEvent(resultData , dungeonList);
	}
}
