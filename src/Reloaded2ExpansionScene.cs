/*
 * Supplies the Reloaded2 laboratory's BGM, voice list and asset downloads to the expansion scene
 * base, all read from the event data's reloaded2LaboratoryData. After the downloads finish, it
 * builds the laboratory object under this scene and hands the growth and completion effect prefabs
 * to the classes that play them. The asset names requested here and the names later used to fetch
 * prefabs come from the same prefix methods, so they match.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reloaded2ExpansionScene : EventExpansionSceneBase
{
	/*-----------------------------------------------------------------------------------*/
	//
	public Reloaded2ExpansionScene()
	{	
	}	
//
	/*-----------------------------------------------------------------------------------*/

	/*-----------------------------------------------------------------------------------*/
	//
	protected override SoundManager.BgmParam GetBgmParam(EventExpansionSceneData data)
	{
		// This may be null when the laboratory data had no BGM key, because json2BgmParam returns
		// null in that case.
		return data.reloaded2LaboratoryData.bgmParam;
	}
	//
	protected override List<string> GetVoiceList(EventExpansionSceneData data)
	{
		var voiceList = new List<string>();

		// Voices are gathered in first-seen order, with no duplicates or empty strings: each
		// avatar's complete voice, then its growth voices, and finally the enter voices. For
		// example, two avatars that both use "v1" yield a single entry.
		List<AvatarData> avatarDataList = data.reloaded2LaboratoryData.avatarDataList;
		for (int index = 0; index < avatarDataList.Count; ++index)
		{
			AvatarData avatarData = avatarDataList[index];
			if ((string.IsNullOrEmpty(avatarData.completeVoice) == false) && (voiceList.Contains(avatarData.completeVoice) == false))
			{
				voiceList.Add(avatarData.completeVoice);
			}

			List< AvatarData.GrowthData > growthList =  avatarData.growthList;
			for(int growthIndex = 0; growthIndex < growthList.Count ; ++growthIndex)
			{
				var voice = growthList[growthIndex].voice;
				if (string.IsNullOrEmpty(voice) == true)
				{
					continue;
				}
				if (voiceList.Contains(voice) == true)
				{
					continue;
				}
				voiceList.Add(voice);
			}
		}

		// ##### マッチングボイス #####
		if( data.reloaded2LaboratoryData.enterVoiceList != null)
		{
			for(int idx = 0; idx < data.reloaded2LaboratoryData.enterVoiceList.Length; idx++)
			{
				string voice = data.reloaded2LaboratoryData.enterVoiceList[idx];

				if (string.IsNullOrEmpty(voice) == true)
				{
					continue;
				}
				if (voiceList.Contains(voice) == true)
				{
					continue;
				}
				voiceList.Add(voice);
			}
		}

		return voiceList;
	}
	//
	protected override List<LoadCommand> GetDownloadAssetList(EventExpansionSceneData data)
	{
		var r2LaboratoryData = data.reloaded2LaboratoryData;
		var loadCommands = new List<LoadCommand>();
		
		// Laboratory
		if (string.IsNullOrEmpty(r2LaboratoryData.laboratoryPrefabPath) == false)
		{
			// Each asset is requested only when its path is set, with its own version; the
			// laboratory name gets the uip_ prefix and the effect names get eact_.
			loadCommands.Add(new LoadCommand(r2LaboratoryData.LaboratoryPrefabPathWithPrefix(), r2LaboratoryData.laboratoryPrefabAssetVersion, string.Empty));
		}
		
		// GrowUp
		if (string.IsNullOrEmpty(r2LaboratoryData.growUpEffectAssetPath) == false)
		{
			loadCommands.Add(new LoadCommand(r2LaboratoryData.GrowUpEffectAssetPathWithPrefix(), r2LaboratoryData.growUpEffectAssetVersion, string.Empty));
		}
		
		// Complete
		if (string.IsNullOrEmpty(r2LaboratoryData.completeEffectAssetPath) == false)
		{
			loadCommands.Add(new LoadCommand(r2LaboratoryData.CompleteEffectAssetPathWithPrefix(), r2LaboratoryData.completeEffectAssetVersion, string.Empty));
		}

		return loadCommands;
	}
	//
	protected override void OnCompleteDownloads(EventExpansionSceneData data)
	{
		// Laboratory
		var r2LaboratoryData = data.reloaded2LaboratoryData;
		// The laboratory is built before the effect prefabs are handed out.
		MakeLaboratory(r2LaboratoryData);
		RegistarPrefabs(r2LaboratoryData);
	}
	//
	private void RegistarPrefabs(Reloaded2LaboratoryData data)
	{
		// Avatar育成シーンの演出に大量の処理が必要なのでPrefabのRegistarを使わない
		// GrowUp
		GrowUpAvatarButtonEffect.SetGrowUpEffectPrefab(GetPrefab(data.GrowUpEffectAssetPathWithPrefix()));
		// Complete
		GrowUpAvatarSceneViewer.SetCompletePrefab(GetPrefab(data.CompleteEffectAssetPathWithPrefix()));
	}
	//
	private void MakeLaboratory(Reloaded2LaboratoryData data)
	{
		// The created object is parented to this scene at the local origin and given the
		// controller that runs the growth scene.
		var labObj = SafeCreateAsset(data.LaboratoryPrefabPathWithPrefix(), false);
		labObj.transform.parent = transform;
		labObj.transform.localPosition = Vector3.zero;
		labObj.AddComponent<GrowUpAvatarSceneController>();
	}
	//
	/*-----------------------------------------------------------------------------------*/
}
