/*
 * Requests the quest list for one stage from the server and stores the reply in game-manager
 * state. request2Server builds the URL from stageId, may ask for a helper list, and opens the
 * connection; doAction then handles the parsed reply. On success it replaces the helpers when
 * helper info is present, clears three event-data slots, fills at most one event slot chosen by
 * the event type, records the banner asset name and version, and passes the quest list on. On a
 * negative result code it passes null instead and changes no stored state.
 */
using UnityEngine;
using System.Collections;

public class QuestAction : AbstractNetworkAction
{
    public const string EVENT_QUEST_INFO = "evInfo";

    public const string EVENT_TYPE = "evArType";

    public const string EVENT_BANNER_ASSET_NAME = "topBannerAsset";

    public const string EVENT_BANNER_ASSET_VER = "topBannerAssetVer";

    /// <summary>
    /// Stage whose quests are requested; set it before calling request2Server, since the URL reads
    /// it there.
    /// </summary>
    public int stageId;

    public QuestAction()
    {
    }

    public void request2Server()
    {
        // For example, stageId 3 gives HOST + "/quest/list?stageid=3".
        this.url = HOST + "/quest/list?stageid=" + this.stageId;

        // At most one help-list flag is appended. Tutorial ids up to 12 request the tutorial list.
        // Otherwise the normal list is requested only while no helper version is stored, so later
        // calls skip it.
        if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() <= 12)
        {
            this.url += "&reqtutorialhelplist=1";
        }
        else if (string.IsNullOrEmpty(EL_Singleton<GameManager>.GetInstance().GetHelperVersion()))
        {
            this.url += "&reqhelplist=1";
        }

        this.openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int returnCode = (int)jsonObject.GetField(RESULTDATA).n;

        // A negative code ends handling here and reports null quests, leaving the helpers, event
        // data and banner fields untouched.
        if (returnCode < 0)
        {
            NetworkRequestManager.GetInstance().recieveQuestDataList(returnCode, null);
            return;
        }

        ArrayList htmpHelper = JsonManager.parseJson("helpinfo", jsonObject);

        string helperVersion;
        HelperData[] helpers;

        // Helper info must hold the version at index 0 and the array at index 1; with fewer
        // entries the stored helpers and version stay as they were.
        if (htmpHelper != null && htmpHelper.Count >= 2)
        {
            helperVersion = (string)htmpHelper[0];
            helpers = (HelperData[])htmpHelper[1];

            // Deleting before setting makes the new array replace the stored helpers rather than
            // add to them.
            EL_Singleton<GameManager>.GetInstance().DeleteHelpers();
            EL_Singleton<GameManager>.GetInstance().SetHelperVersion(helperVersion);
            EL_Singleton<GameManager>.GetInstance().SetHelpers(helpers);
        }

        ArrayList tmpQuest = JsonManager.parseJson("Quest", jsonObject);

        // These three slots are cleared on every successful reply, so a slot keeps data only when
        // this reply's event type fills it again.
        EL_Singleton<GameManager>.GetInstance().setActScoreEventTopWithRewardItemData(null);
        EL_Singleton<GameManager>.GetInstance().setEventRuleBannerData(null);
        EL_Singleton<GameManager>.GetInstance().SetAreaAwakeFacilityEventData(null);

        if (jsonObject.HasField(EVENT_QUEST_INFO))
        {
            JSONObject evInfo = jsonObject.GetField(EVENT_QUEST_INFO);

            if (evInfo != null)
            {
                // A missing type reads as 0, which matches no case, so no event data is stored but
                // the banner fields still are.
                int evType = evInfo.GetInt(EVENT_TYPE, 0);
                switch (evType)
                {
                    case 4:
                        // The EVE data is stored only when an area manager instance is present.
                        if (EL_Singleton<AreaManager>.GetInstance() != null)
                        {
                            EVEQuestData evInfoObj = new EVEQuestData();
                            evInfoObj.json2Data(evInfo);
                            EL_Singleton<GameManager>.GetInstance().SetEVEQuestData(evInfoObj);
                        }
                        break;
                    case 5:
                    case 9:
                        if (EL_Singleton<AreaManager>.IsValid())
                        {
                            ActScoreEventTopWithRewardItemData evInfoObj = new ActScoreEventTopWithRewardItemData();
                            evInfoObj.json2Data(evInfo);
                            EL_Singleton<GameManager>.GetInstance().setActScoreEventTopWithRewardItemData(evInfoObj);
                        }
                        break;
                    case 6:
                        EventRuleBannerData tmpEventRuleBanner = new EventRuleBannerData();
                        tmpEventRuleBanner.json2Data(evInfo);
                        EL_Singleton<GameManager>.GetInstance().setEventRuleBannerData(tmpEventRuleBanner);
                        break;
                    case 7:
                        AreaAwakeFacilityEventData tmpEventRuleBanner2 = new AreaAwakeFacilityEventData();
                        tmpEventRuleBanner2.json2Data(evInfo);
                        EL_Singleton<GameManager>.GetInstance().SetAreaAwakeFacilityEventData(tmpEventRuleBanner2);
                        break;
                    case 10:
                        MarelessReverieFacilityData tmpFacilityData = new MarelessReverieFacilityData();
                        tmpFacilityData.json2Data(evInfo);
                        EL_Singleton<GameManager>.GetInstance().SetMarelessReverieEventData(tmpFacilityData);
                        break;
                }

                EL_Singleton<GameManager>.GetInstance().eventBannerAssetName = evInfo.GetString(EVENT_BANNER_ASSET_NAME, string.Empty);
                EL_Singleton<GameManager>.GetInstance().eventBannerAssetVer = evInfo.GetInt(EVENT_BANNER_ASSET_VER, 0);
            }
        }
        else
        {
            // Without an event block, the banner fields come from the top level. Missing keys give
            // an empty name and version 0, which replace any earlier values.
            EL_Singleton<GameManager>.GetInstance().eventBannerAssetName = jsonObject.GetString(EVENT_BANNER_ASSET_NAME, string.Empty);
            EL_Singleton<GameManager>.GetInstance().eventBannerAssetVer = jsonObject.GetInt(EVENT_BANNER_ASSET_VER, 0);
        }

        // This is called after all state updates, so the receiver sees the new helpers and event
        // data.
        NetworkRequestManager.GetInstance().recieveQuestDataList(returnCode, tmpQuest);
    }
}
