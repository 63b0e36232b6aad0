/*
 * Describes one tower dungeon floor: titles, an enemy link, character and background asset names
 * with versions, a list of character voices and optional background music. json2Data fills all of
 * these from one JSON object, using empty strings and 0 as fallbacks. GetVoiceInfoForRandom picks
 * a voice from the parsed list. TowerDungeonFloorListData parses one instance per floor entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class TowerDungeonData : AbstractData
{
	public int charaEffectVer = 0;
	public int bgAstVer = 0;
	public int towerLevel = 0;
	public int eventDungeonQuestId = 0;
	public string charaEffect = string.Empty;
	public string bgAst = string.Empty;
	public string rewardTex = string.Empty;
	public string enemyURL = string.Empty;
	public string enemyTitle = string.Empty;
	public string floorTitle = string.Empty;
	public List<VoiceInfo> charaVoiceList = new List<VoiceInfo>();
	
	static readonly string KEY_FLOOR_LEVEL = "floor";
	static readonly string KEY_FLOOR_TITLE = "title";
	static readonly string KEY_ENEMY_URL = "dungeonEnemyUrl";
	static readonly string KEY_ENEMY_TITLE = "dungeonEnemyTitle";
	static readonly string KEY_CHARA_ASSET = "charaAstName";
	static readonly string KEY_CHARA_ASSET_VERSION = "charaAstVer";
	static readonly string KEY_BG_ASSET = "bgAstName";
	static readonly string KEY_BG_ASSET_VERSION = "bgAstVer";
	static readonly string KEY_CHARA_VOICE = "charaVoiceList";
	static readonly string KEY_QUEST_DUNGEON_ID = "eventDungeonQuestId";
	static readonly string KEY_BGM = "bgmId";
	static readonly string KEY_BGM_INTRO = "bgmIntr";
	static readonly string KEY_BGM_INTRO_ID = "id";
	static readonly string KEY_BGM_INTRO_LENGTH = "lngth";

	/// <summary>
	/// Stays null unless the JSON has a bgmId key, so callers of BGMParam must handle null.
	/// </summary>
	private SoundManager.BgmParam m_bgmParam;
	public SoundManager.BgmParam BGMParam { get { return m_bgmParam; } }

	public TowerDungeonData()
	{
		
	}
	
	public override bool validateData()
	{
		return true;
	}

	public override void json2Data(JSONObject jsonObject)
	{
		this.enemyTitle = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_ENEMY_TITLE, string.Empty));
		this.enemyURL = jsonObject.GetString(KEY_ENEMY_URL, string.Empty);
		this.charaEffect = jsonObject.GetString(KEY_CHARA_ASSET, string.Empty);
		this.charaEffectVer = jsonObject.GetInt(KEY_CHARA_ASSET_VERSION, 0);
		this.bgAst = jsonObject.GetString(KEY_BG_ASSET, string.Empty);
		this.bgAstVer = jsonObject.GetInt(KEY_BG_ASSET_VERSION, 0);
		this.charaVoiceList = jsonObject.GetDataList<TowerDungeonData.VoiceInfo>(KEY_CHARA_VOICE);
		this.towerLevel = jsonObject.GetInt(KEY_FLOOR_LEVEL, 0);
		this.floorTitle = convertJSONUnicode2UTF8(jsonObject.GetString(KEY_FLOOR_TITLE, string.Empty));
		this.eventDungeonQuestId = jsonObject.GetInt(KEY_QUEST_DUNGEON_ID, 0);
		// The intro track is read only inside a bgmId block; a missing intro id becomes -1 and a
		// missing length becomes 0.
		if (jsonObject.HasField(KEY_BGM))
		{
			m_bgmParam = new SoundManager.BgmParam();
			m_bgmParam.bgmId = jsonObject.GetInt(KEY_BGM, -1);
			if (jsonObject.HasField(KEY_BGM_INTRO))
			{
				JSONObject intro = jsonObject.GetField(KEY_BGM_INTRO);
				m_bgmParam.introBgmId = intro.GetInt(KEY_BGM_INTRO_ID, -1);
				m_bgmParam.introSecLength = intro.GetFloat(KEY_BGM_INTRO_LENGTH, 0f);
			}
		}
	}
	
	/// <summary>
	/// Returns null when no voices were parsed; otherwise returns one entry of charaVoiceList.
	/// </summary>
	public TowerDungeonData.VoiceInfo GetVoiceInfoForRandom()
	{
		if (this.charaVoiceList.Count < 1)
		{
			return null;
		}
		int lot = UnityEngine.Random.Range(0, 100);
		int targetIndex = 0;
		int currentRate = 0;
		for (targetIndex = 0; targetIndex < this.charaVoiceList.Count; targetIndex++)
		{
			if (lot <= currentRate)
			{
				return this.charaVoiceList[targetIndex];
			}
		}
		// Range with int bounds excludes the upper bound, so the index stays within 0 to Count −
		// 1.
		return this.charaVoiceList[UnityEngine.Random.Range(0, this.charaVoiceList.Count)];
	}
	
	/// <summary>
	/// Each voice entry is a bare JSON string, read through str rather than from a keyed field.
	/// </summary>
	public class VoiceInfo : AbstractData
	{
		public string voiceAssetName = string.Empty;
		
		public override bool validateData()
		{
			return true;
		}

		public override void json2Data(JSONObject jsonObj)
		{
			this.voiceAssetName = convertJSONUnicode2UTF8(jsonObj.str);
		}
	}
}
