/*
 * Parses the top-level state of an idol event from server JSON: asset names and versions, an
 * optional BGM with intro, fan counts and bonuses, profile titles, quiz answers, and lists of
 * per-idol and level-up records built by IdolCats2IdolData and IdolCats2LvupData. json2Data fills
 * everything in one pass and ends with CompletePath, which turns the title image name into a path.
 * Release frees the textures held by both child lists and by titleImgTexture. The Get…AssetPath
 * methods prefix the stored asset names.
 */
using System.Collections.Generic;
using UnityEngine;

public class IdolCats2Data : AbstractData
{
	#region Member Variables
	private static readonly string KEY_BG_ASSET_NAME			= "bgAstName";
	private static readonly string KEY_BG_ASSET_VER				= "bgAstVer";
	private static readonly string KEY_IDOL_ASSET_NAME			= "idolAstName";
	private static readonly string KEY_IDOL_ASSET_VER			= "idolAstVer";
	private static readonly string KEY_EFF_PRODUCTION_UP_ASSET_NAME	= "proAstName";
	private static readonly string KEY_EFF_PRODUCTION_UP_ASSET_VER	= "proAstVer";
	private static readonly string KEY_EFF_FAN_UP_ASSET_NAME		= "fanAstName";
	private static readonly string KEY_EFF_FAN_UP_ASSET_VER			= "fanAstVer";
	private static readonly string KEY_BGM						= "bgmId";
	private static readonly string KEY_BGM_INTRO				= "bgmIntr";
	private static readonly string KEY_BGM_INTRO_ID				= "id";
	private static readonly string KEY_BGM_INTRO_LENGTH			= "lngth";
	private static readonly string KEY_LVUP						= "lvup";
	private static readonly string KEY_TITLE					= "title";
	private static readonly string KEY_TITLE_IMG				= "titleImg";
	private static readonly string KEY_IDOLS					= "idols";
	private static readonly string KEY_NEXT_FAN					= "nextFan";
	private static readonly string KEY_NOW_FAN					= "nowFan";
	private static readonly string KEY_PREV_FAN					= "prevFan";
	private static readonly string KEY_NOW_BONUS				= "bonus";
	private static readonly string KEY_PREV_BONUS				= "prevBonus";
	private static readonly string KEY_ANSWER_INFO				= "quizAnswerInfo";
	private static readonly string KEY_CLEAR_VOICE				= "clearVoice";
	private static readonly string KEY_PROF_TITLES				= "prKeys";
	private static readonly string KEY_INCRESE_FAN				= "incrFan";

	private static readonly string FORMAT_TITLE_IMG				= "event/idol/{0}.png";

	public string bgAsset;
	public int bgAssetVer;
	public string idolAsset;
	public int idolAssetVer;
	public string proAsset;
	public int proAssetVer;
	public string fanAsset;
	public int fanAssetVer;

	public string clearVoicePath;
	public float bonusRate;

	private SoundManager.BgmParam m_bgmParam;
	public SoundManager.BgmParam BGMParam
	{
		get{ return m_bgmParam; }
	}

	public string title;
	public string titleImgPath;

	public int nextFan;
	public int nowFan;
	public int prevFan;
	public int increseFan;

	public float bonus;
	public float prevBonus;

	public Dictionary<string, int> answerList;
	public Dictionary<string, string> profileTitleList;

	public List<IdolCats2IdolData> idolDataList;
	public List<IdolCats2LvupData> idolLvupDataList;
	public Texture2D titleImgTexture;
	#endregion

	#region Public Methods
	public override void json2Data(JSONObject jsonObject)
	{
		// A null object leaves every field untouched.
		if(jsonObject == null)
		{
			return;
		}

		// JSONの取得
		this.bgAsset   = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_BG_ASSET_NAME,   string.Empty), false);
		// Missing asset versions fall back to 1, not 0.
		this.bgAssetVer    = jsonObject.GetInt(KEY_BG_ASSET_VER, 1);
		this.idolAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_IDOL_ASSET_NAME, string.Empty), false);
		this.idolAssetVer  = jsonObject.GetInt(KEY_IDOL_ASSET_VER, 1);
		this.proAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_EFF_PRODUCTION_UP_ASSET_NAME, string.Empty), false);
		this.proAssetVer  = jsonObject.GetInt(KEY_EFF_PRODUCTION_UP_ASSET_VER, 1);
		this.fanAsset = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_EFF_FAN_UP_ASSET_NAME, string.Empty), false);
		this.fanAssetVer  = jsonObject.GetInt(KEY_EFF_FAN_UP_ASSET_VER, 1);
		this.clearVoicePath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_CLEAR_VOICE, string.Empty), false);

		// BGMに関しては、KEYが存在したら格納
		if(jsonObject.HasField(KEY_BGM)) {
			this.m_bgmParam = new SoundManager.BgmParam();
			// -1 is the fallback passed for bgmId; the intro below likewise falls back to id -1
			// and a length of 0.
			this.m_bgmParam.bgmId = jsonObject.GetInt(KEY_BGM, -1);

			// BGMが指定されている場合のみ、INTROの取得を行なう
			if(jsonObject.HasField(KEY_BGM_INTRO)) {
				JSONObject subObject = jsonObject.GetField(KEY_BGM_INTRO);
				this.m_bgmParam.introBgmId = subObject.GetInt(KEY_BGM_INTRO_ID, -1);
				this.m_bgmParam.introSecLength = subObject.GetFloat(KEY_BGM_INTRO_LENGTH, 0.0f);
			}
		}

		this.title   = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_TITLE, string.Empty), false);
		this.titleImgPath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_TITLE_IMG, string.Empty), false);

		// An explicit nextFan of 0 is kept as 0, which differs from the -1 set when the key is
		// absent.
		this.nowFan  = jsonObject.GetInt(KEY_NOW_FAN, 0);
		if(jsonObject.HasField(KEY_NEXT_FAN)) {
			this.nextFan = jsonObject.GetInt(KEY_NEXT_FAN, 0);
		} else {
			// 次がない場合は -1 にする
			this.nextFan = -1;
		}
		this.prevFan = jsonObject.GetInt(KEY_PREV_FAN, 0);

		// Both bonuses fall back to 1.0 when absent, whereas level-up records use 0.0 for a
		// missing bonus.
		this.bonus  = jsonObject.GetFloat(KEY_NOW_BONUS, 1.0f);
		this.prevBonus = jsonObject.GetFloat(KEY_PREV_BONUS, 1.0f);

		this.increseFan = jsonObject.GetInt(KEY_INCRESE_FAN, 0);

		// Each key of the prKeys object becomes a dictionary key mapped to its decoded string. The
		// dictionary is only created when the key exists, so profileTitleList can stay null.
		if(jsonObject.HasField(KEY_PROF_TITLES))
		{
			var pfTitleList = jsonObject.GetField(KEY_PROF_TITLES);
			this.profileTitleList = new Dictionary<string, string>();
			var lvlist = pfTitleList.keys;
			for(int i = 0; i < lvlist.Count; i++)
			{
				string key = lvlist[i] as string;
				this.profileTitleList.Add(key, AbstractData.convertJSONUnicode2UTF8WithoutEncoding(pfTitleList.GetString(key, string.Empty), false));
			}
		}

		if(jsonObject.HasField(KEY_IDOLS)) {
			// The list is built only when idols is present; otherwise idolDataList keeps its
			// earlier value, and Release checks it for null.
			this.idolDataList = this.getJsonListField<IdolCats2IdolData>(jsonObject, KEY_IDOLS);
		}

		if(jsonObject.HasField(KEY_ANSWER_INFO)) {
			JSONObject subObject = jsonObject.GetField(KEY_ANSWER_INFO);
			this.answerList = new Dictionary<string, int>();
			// Every key of quizAnswerInfo is mapped to its int value, with 0 as fallback; for
			// example, {"q1": 2} gives answerList["q1"] = 2.
			for(int i = 0; i < subObject.keys.Count; i++) {
				string key = subObject.keys[i] as string;
				this.answerList.Add(key, subObject.GetInt(key, 0));
			}
		}

		if(jsonObject.HasField(KEY_LVUP)) {
			this.idolLvupDataList = this.getJsonListField<IdolCats2LvupData>(jsonObject, KEY_LVUP);
		}

		// パスの補完
		CompletePath();
	}

	/// <summary>
	/// Runs once, at the end of json2Data: a name "t01" becomes "event/idol/t01.png". Calling it
	/// again would wrap the path a second time.
	/// </summary>
	private void CompletePath()
	{
		if(!string.IsNullOrEmpty(this.titleImgPath)) {
			this.titleImgPath = string.Format(FORMAT_TITLE_IMG, this.titleImgPath);
		}
	}

	/// <summary>
	/// Child records free their own textures first, then the title texture is destroyed.
	/// </summary>
	public void Release()
	{
		if(this.idolDataList != null && this.idolDataList.Count > 0) {
			for(int i = 0; i < this.idolDataList.Count; i++) {
				IdolCats2IdolData data = this.idolDataList[i];
				data.Release();
			}
		}

		if(this.idolLvupDataList != null && this.idolLvupDataList.Count > 0) {
			for(int i = 0; i < this.idolLvupDataList.Count; i++) {
				IdolCats2LvupData data = this.idolLvupDataList[i];
				data.Release();
			}
		}

		Utils.DestroyTexture(this.titleImgTexture);
	}

	/// <summary>
	/// The stored name gets "uip_" in front, so "stage" becomes "uip_stage"; the other three asset
	/// path methods work the same way.
	/// </summary>
	public string GetBGAssetPath()
	{
		return "uip_" + this.bgAsset;
	}

	public string GetIdolAssetPath()
	{
		return "uip_" + this.idolAsset;
	}

	public string GetProductionAssetPath()
	{
		return "uip_" + this.proAsset;
	}

	public string GetFanAssetPath()
	{
		return "uip_" + this.fanAsset;
	}

	public override bool validateData()
	{
		return true;
	}
	#endregion
}
