using System.Collections.Generic;

/// <summary>
/// 投票イベント(MVE)のイベント一覧 (コンテスト情報の "eventList")
/// </summary>
public class AwardVoteEventData : AbstractData
{
	private const string KEY_EVENT_LIST = "eventList";
	private const string KEY_VOTE_ID = "voteId";
	private const string KEY_ENTRY_NO = "entryNo";
	private const string KEY_EVENT_NAME = "eventName";
	private const string KEY_BANNER_IMAGE = "bannerImg";
	private const string KEY_SERIES_LIST = "seriesList";
	private const string KEY_OUTLINE_TEXT = "outlineText";
	private const string KEY_LOGO_IMAGE = "logoImg";
	private const string KEY_ART_IMAGES = "artImgs";
	private const string KEY_BGM_LOOP_ID = "bgmId";
	private const string KEY_BGM_INTRO_ID = "introbgmId";
	private const string KEY_BGM_INTRO_LENGTH = "lngth";

	/// <summary>
	/// イベント1件
	/// </summary>
	public class EventData
	{
		public int VoteID;
		public int EntryNo;
		public string EventName = string.Empty;
		public string BannerImagePath = string.Empty;
		public SoundManager.BgmParam BGM = new SoundManager.BgmParam();
		public List<EventSeriesData> SeriesInfo = new List<EventSeriesData>();

		public bool HasOutlineText(int index)
		{
			return SeriesInfo != null && 0 <= index && index < SeriesInfo.Count && !string.IsNullOrEmpty(SeriesInfo[index].OutlineText);
		}
	}

	/// <summary>
	/// イベントのシリーズ1件
	/// </summary>
	public class EventSeriesData
	{
		public string OutlineText = string.Empty;
		public string LogoImagePath = string.Empty;
		public List<string> ArtImages = new List<string>();
	}

	public List<EventData> EventInfo = new List<EventData>();

	public override void json2Data(JSONObject jsonObject)
	{
		EventInfo = new List<EventData>();
		if (jsonObject == null || !jsonObject.HasField(KEY_EVENT_LIST))
		{
			return;
		}

		foreach (JSONObject eventJson in jsonObject.GetField(KEY_EVENT_LIST).list)
		{
			EventData data = new EventData();
			data.VoteID = eventJson.GetInt(KEY_VOTE_ID, 0);
			data.EntryNo = eventJson.GetInt(KEY_ENTRY_NO, 0);
			data.EventName = convertJSONUnicode2UTF8WithoutEncoding(eventJson.GetString(KEY_EVENT_NAME, string.Empty), false);
			data.BannerImagePath = convertJSONUnicode2UTF8WithoutEncoding(eventJson.GetString(KEY_BANNER_IMAGE, string.Empty), false);
			data.BGM = new SoundManager.BgmParam() {
				bgmId			= eventJson.GetInt(KEY_BGM_LOOP_ID, -1),
				introBgmId		= eventJson.GetInt(KEY_BGM_INTRO_ID, -1),
				introSecLength	= eventJson.GetFloat(KEY_BGM_INTRO_LENGTH, 0f),
			};

			if (eventJson.HasField(KEY_SERIES_LIST))
			{
				foreach (JSONObject seriesJson in eventJson.GetField(KEY_SERIES_LIST).list)
				{
					EventSeriesData series = new EventSeriesData();
					series.OutlineText = convertJSONUnicode2UTF8WithoutEncoding(seriesJson.GetString(KEY_OUTLINE_TEXT, string.Empty), true);
					series.LogoImagePath = convertJSONUnicode2UTF8WithoutEncoding(seriesJson.GetString(KEY_LOGO_IMAGE, string.Empty), false);
					if (seriesJson.HasField(KEY_ART_IMAGES))
					{
						series.ArtImages = new List<string>(seriesJson.GetStringArray(KEY_ART_IMAGES, true));
					}
					data.SeriesInfo.Add(series);
				}
			}
			EventInfo.Add(data);
		}
	}

	public override bool validateData()
	{
		return EventInfo != null;
	}
}
