/*
 * Holds the settings for one single-player 3D battle event: its type, per-enemy HP layer info, and
 * asset names and versions for the enemy HP bar and progress bar. json2Data fills these from short
 * JSON keys with defaults. The setters let code overwrite the values afterwards, and the current
 * event point is set only through its setter. The lookup methods scan the HP layer list by enemy
 * id to answer HP-lock questions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Single3dBattleData : AbstractData 
{
	//--- Field -------------------------------
	private EventType m_eventType;
	/// <summary>
	/// Stays null until JSON carries the enmyHpBar field or the setter runs; the lookups treat null
	/// as no data for any enemy.
	/// </summary>
	private List<EnemyLayerHpInfoData> m_enemyLayerHpInfoList;
	/// <summary>
	/// Never read from JSON; only SetCurrentEventPoint changes it.
	/// </summary>
	private int m_currentEventPoint;
	private string m_enemyLayerHpAssetName = string.Empty;
	private int m_enemyLayerHpAssetVer = 1;
	private string m_progressBarAssetName = string.Empty;
	private int m_progressBarAssetVer = 1;
	//--- Method ------------------------------
	public Single3dBattleData() {}

	//--- JSON Key ------
	private static readonly string EVENT_TYPE = "type";
	private static readonly string ENEMY_HP_BAR_INFO = "enmyHpBar";
	private static readonly string ENEMY_HP_BAR_ASSET_NAME = "enmyHpBarAstNm";
	private static readonly string ENEMY_HP_BAR_ASSET_VER = "enmyHpBarAstVer";
	private static readonly string PROGRESS_BAR_ASSET_NAME = "prgrsBarAstNm";
	private static readonly string PROGRESS_BAR_ASSET_VER = "prgrsBarAstVer";
	//--- JSONメソッド --------------------------
	public override void json2Data(JSONObject jsonObj)
	{
		// A missing type key gives 0, which is EventType.None.
		m_eventType = (EventType)(jsonObj.GetInt(EVENT_TYPE, 0));
		// When the field is absent, a list left by an earlier call or by the setter stays in
		// place.
		if(jsonObj.HasField(ENEMY_HP_BAR_INFO))
		{
			m_enemyLayerHpInfoList = new List<EnemyLayerHpInfoData>();
			ArrayList infoList = jsonObj.GetField(ENEMY_HP_BAR_INFO).list;
			for(int i = 0; i < infoList.Count; i++)
			{
				// Each element is cast to JSONObject and parsed by the entry's own json2Data.
				JSONObject tempJsonObj = (JSONObject)infoList[i];
				EnemyLayerHpInfoData tempData = new EnemyLayerHpInfoData();
				tempData.json2Data(tempJsonObj);
				m_enemyLayerHpInfoList.Add(tempData);
			}
		}
		// Missing asset keys fall back to an empty name and version 1, the same values as the
		// field initializers.
		m_enemyLayerHpAssetName = jsonObj.GetString(ENEMY_HP_BAR_ASSET_NAME, string.Empty);
		m_enemyLayerHpAssetVer = jsonObj.GetInt(ENEMY_HP_BAR_ASSET_VER, 1);
		m_progressBarAssetName = jsonObj.GetString(PROGRESS_BAR_ASSET_NAME, string.Empty);
		m_progressBarAssetVer = jsonObj.GetInt(PROGRESS_BAR_ASSET_VER, 1);
	}

	public override bool validateData()
	{

		return true;
	}

	//--- Getter / Setter -----------------------
	public EventType GetSingle3dEventType()
	{
		return m_eventType;
	}
	public string GetEnemyLayerHpAssetName()
	{
		return m_enemyLayerHpAssetName;
	}
	public int GetEnemyLayerHpAssetVer()
	{
		return m_enemyLayerHpAssetVer;
	}
	public string GetProgressBarAssetName()
	{
		return m_progressBarAssetName;
	}
	public int GetProgressBarAssetVer()
	{
		return m_progressBarAssetVer;
	}
	public List<EnemyLayerHpInfoData> GetEnemyLayerHpInfoList()
	{
		return m_enemyLayerHpInfoList;
	}
	public int GetCurrentEventPoint()
	{
		return m_currentEventPoint;
	}
	public void SetSingle3dEventType(EventType eventType)
	{
		m_eventType = eventType;
	}
	public void SetEnemyLayerHpAssetName(string assetName)
	{
		m_enemyLayerHpAssetName = assetName;
	}
	public void SetEnemyLayerHpAssetVer(int assetVer)
	{
		m_enemyLayerHpAssetVer = assetVer;
	}
	public void SetProgressBarAssetName(string assetName)
	{
		m_progressBarAssetName = assetName;
	}
	public void SetProgressBarAssetVer(int assetVer)
	{
		m_progressBarAssetVer = assetVer;
	}
	public void SetEnemyLayerHpInfoList(List<EnemyLayerHpInfoData> infoList)
	{
		m_enemyLayerHpInfoList = infoList;
	}
	public void SetCurrentEventPoint(int point)
	{
		m_currentEventPoint = point;
	}
	public EnemyLayerHpInfoData GetTargetEnemyLayerHpInfoData(int enemyId)
	{
		// Linear scan; if several entries share an enemyId, the first one wins.
		if(m_enemyLayerHpInfoList == null || m_enemyLayerHpInfoList.Count <= 0)
		{
			return null;
		}
		for(int i = 0; i < m_enemyLayerHpInfoList.Count; i++)
		{
			EnemyLayerHpInfoData enimyLayerHpInfoData = m_enemyLayerHpInfoList[i];
			if(enemyId == enimyLayerHpInfoData.enemyId)
			{
				return enimyLayerHpInfoData;
			}
		}
		return null;
	}
	public List<int> GetEnemyHpLockRatioList(int enemyId)
	{
		EnemyLayerHpInfoData enemyLayerHpInfoData = GetTargetEnemyLayerHpInfoData(enemyId);
		if(enemyLayerHpInfoData == null)
		{
			return null;
		}
		// An enemy with an entry but no lock info gets an empty list, while an enemy with no entry
		// gets null; ratios keep the order of the lock info list.
		List<int> ratioList = new List<int>();
		List<EnemyLayerHpInfoData.EnemyHpLockInfo> lockInfoList = enemyLayerHpInfoData.enemyHpLockInfoList;
		if(lockInfoList != null)
		{
			for(int i = 0; i < lockInfoList.Count; i++)
			{
				EnemyLayerHpInfoData.EnemyHpLockInfo lockInfo = lockInfoList[i];
				ratioList.Add(lockInfo.hpLockRatio);
			}
		}
		return ratioList;
	}
	public bool IsLockEnemyHp(int enemyId)
	{
		// Returns false both for an enemy with no entry and for one whose isLockHp is false.
		EnemyLayerHpInfoData enemyLayerHpInfoData = GetTargetEnemyLayerHpInfoData(enemyId);
		if(enemyLayerHpInfoData == null)
		{
			return false;
		}
		if(enemyLayerHpInfoData.isLockHp)
		{
			return true;
		}
		return false;
	}
	//--- Type ----------------------------------
	public enum EventType
	{
		None = 0,
		DefenseLineBattle,
		Max,
	}
}
