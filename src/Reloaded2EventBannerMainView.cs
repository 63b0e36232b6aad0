/*
 * Binds one awake info component to each avatar id by finding a named child object for that id,
 * then passes each avatar's growth list to the matching component. Registration happens in Awake,
 * so SetAwakeInfo can only reach components for ids whose child object existed at that point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Reloaded2EventBannerMainView : EventTopBannerBase
{
	private static readonly string						NAME_REGULU_OBJ = "REGULU";
	private static readonly string						NAME_TAISHI_OBJ = "TAISHI";
	private static readonly string						NAME_FALSA_OBJ = "FALSA";
	private static readonly string						NAME_TERRA_OBJ = "TERRA";
	private static readonly string						NAME_ALL_OBJ = "ALL";


	private Dictionary<AvatarData.AvatarId, Reloaded2EventBannerAvatarAwakeInfo> 
														m_avatarAwakeListDictionary = new Dictionary<AvatarData.AvatarId, Reloaded2EventBannerAvatarAwakeInfo>();

	/*-----------------------------------------------------------------------------------*/
	//
	public Reloaded2EventBannerMainView()
	{	
	}	
//
	/*-----------------------------------------------------------------------------------*/

	/*-----------------------------------------------------------------------------------*/
	//
	#region Unity_Events
	
	/*-----------------------------------------------------------------------------------*/
	//
	private void Awake()
	{
		RegisterObjects();
	}
	//
	/*-----------------------------------------------------------------------------------*/

	#endregion
	/*-----------------------------------------------------------------------------------*/
	//
	private void RegisterObjects()
	{
		// Each value of the AvatarId enum is tried; an id with no named child, or one already
		// registered, is skipped, so the dictionary holds at most one component per id.
		Array typeArray = Enum.GetValues(typeof(AvatarData.AvatarId));
		foreach (AvatarData.AvatarId id in typeArray)
		{
			var awakeInfo = Reloaded2EventBannerCommonView.SafeFindChildWithAllAndAddComponent<Reloaded2EventBannerAvatarAwakeInfo>(gameObject, GetAwakeInfoObjectName(id));
			if (awakeInfo == null)
			{
				continue;
			}
			if (m_avatarAwakeListDictionary.ContainsKey(id) == true)
			{
				continue;
			}
			m_avatarAwakeListDictionary.Add(id, awakeInfo);
		}
	}
	//
	public void SetAwakeInfo(List<AvatarData> avatarDataList)
	{
		if (avatarDataList == null)
		{
			return;
		}

		for (int avatarIndex = 0; avatarIndex < avatarDataList.Count; ++avatarIndex)
		{
			AvatarData avatarData = avatarDataList[avatarIndex];
			// The lookup uses avatarData.id, and growth data can only reach components registered
			// in Awake.
			Reloaded2EventBannerAvatarAwakeInfo target = GetAvatarAwakeInfo(avatarData.id);
			if (target == null)
			{
				return;
			}
			target.SetAwakeInfo(avatarData.growthList);
		}
	}
	//
	private Reloaded2EventBannerAvatarAwakeInfo GetAvatarAwakeInfo(AvatarData.AvatarId avatarId)
	{
		Reloaded2EventBannerAvatarAwakeInfo awakeInfo;
		// Returns null rather than throwing when the id was never registered.
		if( !m_avatarAwakeListDictionary.TryGetValue(avatarId, out awakeInfo))
		{
			return null;
		}
		return awakeInfo;
	}
	//
	private string GetAwakeInfoObjectName(AvatarData.AvatarId avatarId)
	{
		switch (avatarId)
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
		}
		// Any id outside the five listed cases maps to an empty name.
		return string.Empty;
	}
	//
	/*-----------------------------------------------------------------------------------*/
	//

}
