/*
 * Requests the guild information for one area and turns the response into a
 * NetworkRequestManager.GuildInfoData, which it hands to recieveGuildInfo. request2Server builds
 * the URL from areaId, so areaId must be set before the call. openConnection then leads to
 * doAction with the parsed response. A negative result code sends back an empty data object at
 * once. Otherwise the guild master, PvN and user status parts are always filled, while the event,
 * reward and ending-talk parts are filled only when their keys are present and stay null if not.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildInfoAction : AbstractNetworkAction
{
	private static readonly string KEY_PVN_OLYMPIC_SHOP_ID = "pvnOlyShopId";
	private static readonly string KEY_IS_OPENED_PVN_OLYMPIC_SHOP = "isOpnPvnOlyShop";
	private static readonly string KEY_PVN_OLYMPIC_SHOP_POINT = "pvnOlyShopPoint";

	/// <summary>
	/// エリアID
	/// </summary>
	public int areaId;

	public virtual void request2Server()
	{
		// areaId is sent as the query parameter a; for example, areaId 3 gives /guild/info?a=3.
		url = DataRequestAction.HOST + "/guild/info?a=" + areaId;

		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		NetworkRequestManager.GuildInfoData data = new NetworkRequestManager.GuildInfoData();

		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		// Even on a negative result code the receiver gets a non-null data object, but none of its
		// fields are filled in.
		if(resultData < 0)
		{
			NetworkRequestManager.GetInstance().recieveGuildInfo(resultData, data);
			return;
		}

		// ギルドマスター情報 =====================================================
		data.guildMasterData = new GuildMasterData();
		// The guild master data is parsed from the whole response object, not from a sub-field.
		data.guildMasterData.json2Data(jsonObject);

		// PvN情報 =================================================================
		data.pvnData = new PvnData();
		// The Pvn field is read without a HasField check, unlike the optional event fields below.
		data.pvnData.json2Data(jsonObject.GetField("Pvn"));
		
		// PvNイベント情報 =================================================================
		data.pvnEvData = null;
		if(jsonObject.HasField("evInfo")){
			data.pvnEvData = new PvnEvData();
			data.pvnEvData.json2Data(jsonObject.GetField("evInfo"));
		}
				
		// オリンピックPvNイベント情報 =================================================================
		data.pvnOlyEvData = null;
		if(jsonObject.HasField("evO2Info")){
			data.pvnOlyEvData = new PvnOlyEvData();
			data.pvnOlyEvData.json2Data(jsonObject.GetField("evO2Info"));
		}
		
		// イベント終了時報酬情報 =========================================================
		data.pvnEvPresent = null;

		if(jsonObject.HasField("pvnEveReward")){
			data.pvnEvPresent = new PvnEventPresent();
			data.pvnEvPresent.json2Data(jsonObject.GetField("pvnEveReward"));
		}

		// The personal reward list is always created, and stays empty when pvnEvntPsnlRwd is
		// absent, so callers can iterate it without a null check.
		data.pvnEvPersonal = new System.Collections.Generic.List<PvnEventPresentPersonalData>();
		if(jsonObject.HasField("pvnEvntPsnlRwd")){
			JSONObject pvnEvntPsnlRwd = jsonObject.GetField("pvnEvntPsnlRwd");
			foreach(JSONObject personal in pvnEvntPsnlRwd.list)
			{
				PvnEventPresentPersonalData pvnEvntPsnlData = new PvnEventPresentPersonalData();
				pvnEvntPsnlData.json2Data(personal);
				data.pvnEvPersonal.Add(pvnEvntPsnlData);
			}
		}

		data.pvnEvTotal = null;

		if(jsonObject.HasField("pvnEvntTtlRwd")){
			data.pvnEvTotal = new PvnEventPresentTotalData();
			data.pvnEvTotal.json2Data(jsonObject.GetField("pvnEvntTtlRwd"));
		}

		data.pvnEvTeamPresent = null;
		if( jsonObject.HasField( "pvnEvntTmRwd" ) ){
			// Team rewards reuse the total-reward data type.
			data.pvnEvTeamPresent = new PvnEventPresentTotalData();
			data.pvnEvTeamPresent.json2Data(jsonObject.GetField("pvnEvntTmRwd"));
		}

		// イベント終了時ＰｖＮギルド / 総獲得ＰｖＮトーク情報 ====================================
		data.endingTalkData = null;

		if(jsonObject.HasField(DataRequestAction.PVN_ENDING_TALK_DATA))
		{
			data.endingTalkData = new PvnEventEndingTalk();
			data.endingTalkData.json2Data(jsonObject.GetField(DataRequestAction.PVN_ENDING_TALK_DATA));
		}

		// ステータス情報 =========================================================
		ArrayList userStatusList = JsonManager.parseJson("UserStatus", jsonObject);
		// Only the first parsed UserStatus entry is kept.
		data.userStatusData = (UserStatusData)(userStatusList[0]);
		// The shop fields fall back to false and 0 when their keys are absent.
		data.isOpenedPvnOlyShop = jsonObject.GetBool( KEY_IS_OPENED_PVN_OLYMPIC_SHOP , false );
		data.pvnOlyShopId = jsonObject.GetInt( KEY_PVN_OLYMPIC_SHOP_ID , 0 );
		data.pvnOlyShopPoint = jsonObject.GetInt( KEY_PVN_OLYMPIC_SHOP_POINT , 0 );
		
		NetworkRequestManager.GetInstance().recieveGuildInfo(resultData, data);
	}
}
