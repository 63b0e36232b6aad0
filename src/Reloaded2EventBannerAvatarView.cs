/*
 * Banner view for a single avatar that shows its background and its completed special-skill
 * entries as awake balls. Awake maps each AvatarId to a background child found by name and creates
 * a ball under each of SKILL_INFO_1 to SKILL_INFO_6. SetAvatarData hides every background, shows
 * the one for the given id, refills the balls in list order and hides the unused slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reloaded2EventBannerAvatarView : EventTopBannerBase
{
	private const int SKILL_INFO_MIN_NUM	= 1;
	private const int SKILL_INFO_MAX_NUM	= 6;

	private CardAwakeBall[]									m_cardAwakeBalls 		= null;
	private Dictionary<AvatarData.AvatarId, GameObject> 	m_backGroundDictionary	= null;
	
	private static readonly string 		NAME_REGULU_OBJ			= "REGULU";
	private static readonly string 		NAME_TAISHI_OBJ			= "TAISHI";
	private static readonly string 		NAME_FALSA_OBJ			= "FALSA";
	private static readonly string 		NAME_TERRA_OBJ			= "TERRA";
	private static readonly string 		NAME_ALL_OBJ			= "ALL";
	
	private static readonly string 		NAME_SKILL_INFO_PART	= "SKILL_INFO_";
	
	private void Awake()
	{
		RegisterObjects();
	}
	
	private void RegisterObjects()
	{
		m_backGroundDictionary = GetBackGroundDictionaly(gameObject);
		m_cardAwakeBalls = GetSkillInfoArray(gameObject);
	}
	
	//////////////////////////
	// Setter
	//////////////////////////
	public void SetAvatarData(AvatarData avatarData)
	{
		// Hiding every background first leaves at most the given avatar's background visible.
		SetActiveAllBackGround(false);
		
		SetActiveBackGround(avatarData.id, true);
		SetAwakeBall(avatarData);
	}
	
	//////////////////////////
	// BackGround
	//////////////////////////
	private void SetActiveAllBackGround(bool isActive)
	{
		foreach(AvatarData.AvatarId index in System.Enum.GetValues (typeof (AvatarData.AvatarId)))
		{
			SetActiveBackGround(index, isActive);
		}
	}
	
	private void SetActiveBackGround(AvatarData.AvatarId id, bool isActive)
	{
		GameObject obj = null;
		// Ids with no background child are absent from the dictionary and are ignored here.
		if(!m_backGroundDictionary.TryGetValue(id, out obj))
		{
			return;
		}
		
		obj.SetActive(isActive);
	}
	
	private void SetAwakeBall(AvatarData avatarData)
	{
		int ballIndex = 0;
		// Uses the same fill rule as the awake-info banner, but for SPECIAL_SKILL entries.
		for(int dataIndex = 0; dataIndex < avatarData.growthList.Count; dataIndex++)
		{
			AvatarData.GrowthData data = avatarData.growthList[dataIndex];
			
			if(data == null || data.type != AvatarData.GrowthData.Type.SPECIAL_SKILL)
			{
				continue;
			}
			
			if(data.status != AvatarData.GrowthData.Status.COMPLETE)
			{
				continue;
			}
			
			// Unlike the awake-info banner, this loop stops once all slots are used, since no
			// later entry could be shown.
			if(ballIndex >= m_cardAwakeBalls.Length)
			{
				break;
			}
			
			if(m_cardAwakeBalls[ballIndex] == null)
			{
				continue;
			}
			
			m_cardAwakeBalls[ballIndex].gameObject.SetActive(true);
			m_cardAwakeBalls[ballIndex].SetBall(data.growUpNodeData, true);
			ballIndex++;
		}
		
		// __ここより下に無効なボールを作る
		for(int ballIndex2 = ballIndex; ballIndex2 < m_cardAwakeBalls.Length; ballIndex2++)
		{
			if(m_cardAwakeBalls[ballIndex2] == null)
			{
				continue;
			}
			
			m_cardAwakeBalls[ballIndex2].gameObject.SetActive(false);
		}
	}
	
	//////////////////////////
	// Static
	//////////////////////////
	private static Dictionary<AvatarData.AvatarId, GameObject> GetBackGroundDictionaly(GameObject root)
	{
		Dictionary<AvatarData.AvatarId, GameObject> result = new Dictionary<AvatarData.AvatarId, GameObject>();
		
		// Only ids whose named child is found get an entry, so the dictionary can hold fewer keys
		// than the enum has values.
		foreach(AvatarData.AvatarId id in System.Enum.GetValues (typeof (AvatarData.AvatarId)))
		{
			GameObject obj = root.FindChildWithAll(GetAwakeInfoObjectName(id));
			
			if(obj == null)
			{
				continue;
			}
			
			result.Add( id, obj );
		}
		
		return result;
	}
	
	private static CardAwakeBall[] GetSkillInfoArray(GameObject root)
	{
		CardAwakeBall[] result = new CardAwakeBall[SKILL_INFO_MAX_NUM];
		
		// Suffixes 1 to 6 map to slots 0 to 5; a missing child leaves its slot null, and
		// SetAwakeBall skips null slots.
		for(int i = SKILL_INFO_MIN_NUM, index = 0; i <= SKILL_INFO_MAX_NUM && index < result.Length; i++, index++)
		{
			GameObject obj = root.FindChildWithAll(NAME_SKILL_INFO_PART + i.ToString());
			
			if(obj == null)
			{
				continue;
			}
			
			result[index] = Reloaded2EventBannerCommonView.CreateAwakeBall(obj);
		}
		
		return result;
	}
	
	/// <summary>
	/// Maps each listed id to its background child name; any other id falls to the default branch.
	/// </summary>
	private static string GetAwakeInfoObjectName(AvatarData.AvatarId avatarId)
	{
		switch(avatarId)
		{
		case AvatarData.AvatarId.REGULU:
			return NAME_REGULU_OBJ;
		case AvatarData.AvatarId.TAISHI:
			return NAME_TAISHI_OBJ;
		case AvatarData.AvatarId.FALSA:
			return NAME_FALSA_OBJ;
		case AvatarData.AvatarId.TERRA:
			return NAME_TERRA_OBJ;
		case AvatarData.AvatarId.ALL:
			return NAME_ALL_OBJ;
			
		default:
			return string.Empty;
		}
	}
}
