/// <summary>
/// Holds the travel journal screen settings: an asset name and version, an enable value and a state
/// for each of the Normal, Event and Weekly tabs, and reward-multiplier and renewal flags.
/// json2Data reads each tab's isEnable and state from that tab's own sub-object. It overwrites a
/// value only when its key is present, so on a fresh instance the tabs stay enabled (1) and their
/// states stay 0 when the JSON omits them.
/// </summary>
public class TravelJournalData : AbstractData
{
	public enum IsEnableTab
	{
		NOTENABLE = 0,
		ENABLE	  = 1,
	}

	public enum TabState
	{
		NONE	= 0,
		NEW		= 1,
		CLEAR	= 2
	}
	
	public enum MissionEntryScene
	{
		NONE				= 0,	//無し
		WORLD				= 1,	//ワールドマップ
		AREA				= 2,	//エリアマップ
		EVENT_QUEST_AREA	= 3,	//イベントエリアマップ
		PVN_TOURNAMENT		= 4,	//PvNトーナメント準備画面のイベント情報画面
		RAID_BATTLE			= 5,	//RAIDバトル準備画面のイベント情報画面
		EVENT_PORTAL_UI		= 6,	//フレンド検索ボタン押下、やり直し案内ボタン押下、シリアルコード入力の結果のポータルUI
	}

	#region field
	public int normalTabState = 0;
	public int eventTabState = 0;
	public int weeklyTabState = 0;
	public int getRewardMulti = 0;					// 表示しているバナーのイベントが獲得報酬倍増対象のフラグ
	public int getRewardMultiMax = 0;				// 表示しているバナーのイベントが獲得報酬倍増対象最大値フラグ
	public int renewal = 0;							// Lv更新表示フラグ
	
	public string assetName = string.Empty;
	public int assetVer = 1;
	public int isEnableNormalTab = 1;
	public int isEnableEventTab = 1;
	public int isEnableWeeklyTab = 1;

	private readonly string ASSET_NAME = "assetName";
	private readonly string ASSET_VER = "assetVer";
	private readonly string NORMAL = "Normal";
	private readonly string EVENT = "Event";
	private readonly string WEEKLY = "Weekly";
	private readonly string IS_ENABLE = "isEnable";
	private readonly string TAB_STATE = "state";
	private readonly string GET_REWARD_MULTI = "grm";
	private readonly string GET_REWARD_MULTI_MAX = "grmMx";
	private readonly string RENEWAL = "renewal";
	#endregion field

	public TravelJournalData() : base ()
	{
	}

	#region mathod
	public override void json2Data(JSONObject jsonObject)
	{
		// assetName and assetVer are always reassigned, with 0 passed as the fallback version in
		// place of the initial 1.
		this.assetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, this.ASSET_NAME), false);
		this.assetVer = getJsonIntField(jsonObject, this.ASSET_VER, 0);
		// The three tab blocks follow the same pattern; a tab without its sub-object keeps its
		// current values.
		if (jsonObject.HasField(this.NORMAL))
		{
			var normal = jsonObject.GetField(this.NORMAL);
			if (normal.HasField(this.IS_ENABLE))
			{
				this.isEnableNormalTab = getJsonIntField(normal, this.IS_ENABLE, 0);
			}
			if (normal.HasField(this.TAB_STATE))
			{
				this.normalTabState = getJsonIntField(normal, this.TAB_STATE, 0);
			}
		}
		if (jsonObject.HasField(this.EVENT))
		{
			var even = jsonObject.GetField(this.EVENT);
			if (even.HasField(this.IS_ENABLE))
			{
				this.isEnableEventTab = getJsonIntField(even, this.IS_ENABLE, 0);
			}
			if (even.HasField(this.TAB_STATE))
			{
				this.eventTabState = getJsonIntField(even, this.TAB_STATE, 0);
			}
		}
		if (jsonObject.HasField(this.WEEKLY))
		{
			var weekly = jsonObject.GetField(this.WEEKLY);
			if (weekly.HasField(this.IS_ENABLE))
			{
				this.isEnableWeeklyTab = getJsonIntField(weekly, this.IS_ENABLE, 0);
			}
			if (weekly.HasField(this.TAB_STATE))
			{
				this.weeklyTabState = getJsonIntField(weekly, this.TAB_STATE, 0);
			}
		}

		// The multiplier and renewal flags are overwritten only when present, so reusing an
		// instance keeps earlier values for missing keys.
		if (jsonObject.HasField(this.GET_REWARD_MULTI))
		{
			this.getRewardMulti = getJsonIntField(jsonObject, this.GET_REWARD_MULTI, 0);
		}

		if (jsonObject.HasField(this.GET_REWARD_MULTI_MAX))
		{
			this.getRewardMultiMax = getJsonIntField(jsonObject, this.GET_REWARD_MULTI_MAX, 0);
		}

		if (jsonObject.HasField(this.RENEWAL))
		{
			this.renewal = getJsonIntField(jsonObject, this.RENEWAL, 0);
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
	#endregion mathod
}
