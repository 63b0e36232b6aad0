/*
 * Supplies the background music, preload voice list and download list for a facility scene, all
 * read from the facility data inside the scene data. Once downloads finish, it builds the
 * facility. It instantiates the main prefab under this object and builds a model over the data and
 * the downloaded assets. It then adds a controller and a viewer component to the prefab, links
 * them, and initializes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MarelessReverieExpansionScene : EventExpansionSceneBase {
	protected override SoundManager.BgmParam GetBgmParam(EventExpansionSceneData data) {
		return data.marelessReverieFacilityData.bgmParam;
	}

	/// <summary>
	/// Collects voices in first-seen order, skipping empty and duplicate names: each character's
	/// complete voice, then that character's growth voices, then the enter voices. For example, one
	/// character with complete voice "a" and growth voices "x" and "a", plus enter voices "x" and
	/// "e", gives "a", "x", "e". Only enterVoiceList is null-checked; the character and growth
	/// lists must exist.
	/// </summary>
	protected override List<string> GetVoiceList(EventExpansionSceneData data) {
		List<string> list = new List<string>();
		List<AwakeGrowUpSceneCharacterData> characterDataList = data.marelessReverieFacilityData.characterDataList;
		for (int i = 0; i < characterDataList.Count; ++i) {
			AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
			if (!string.IsNullOrEmpty(characterData.completeVoice) && !list.Contains(characterData.completeVoice)) {
				list.Add(characterData.completeVoice);
			}
			List<AwakeGrowUpSceneCharacterData.GrowthData> growthList = characterData.growthList;
			for (int j = 0; j < growthList.Count; ++j) {
				string voiceName = growthList[j].voice;
				if (string.IsNullOrEmpty(voiceName)) {
					continue;
				}
				if (list.Contains(voiceName)) {
					continue;
				}
				list.Add(voiceName);
			}
		}
		string[] enterVoiceList = data.marelessReverieFacilityData.enterVoiceList;
		if (enterVoiceList != null) {
			for (int i = 0; i < enterVoiceList.Length; ++i) {
				string voiceName = enterVoiceList[i];
				if (string.IsNullOrEmpty(voiceName)) {
					continue;
				}
				if (list.Contains(voiceName)) {
					continue;
				}
				list.Add(voiceName);
			}
		}
		return list;
	}

	/// <summary>
	/// Each of the three fixed assets is queued only when its path is set. The command is built
	/// from the prefixed path and that asset's version.
	/// </summary>
	protected override List<LoadCommand> GetDownloadAssetList(EventExpansionSceneData data) {
		MarelessReverieFacilityData facilityData = data.marelessReverieFacilityData;
		List<LoadCommand> commandList = new List<LoadCommand>();
		if (!string.IsNullOrEmpty(facilityData.mainAssetPath)) {
			commandList.Add(new LoadCommand(facilityData.MainAssetPrefabPathWithPrefix(), facilityData.mainAssetVersion, string.Empty));
		}
		if (!string.IsNullOrEmpty(facilityData.growUpEffectAssetPath)) {
			commandList.Add(new LoadCommand(facilityData.GrowUpEffectAssetPathWithPrefix(), facilityData.growUpEffectAssetVersion, string.Empty));
		}
		if (!string.IsNullOrEmpty(facilityData.completeEffectAssetPath)) {
			commandList.Add(new LoadCommand(facilityData.CompleteEffectAssetPathWithPrefix(), facilityData.completeEffectAssetVersion, string.Empty));
		}
		
		AddExtraReleaseEffectPathList(ref commandList, data.marelessReverieFacilityData.characterDataList);
		
		return commandList;
	}
	
	/// <summary>
	/// Deduplicates by asset name across all characters, so the version of the first occurrence
	/// wins. For example, two growths naming "b" with versions 3 and 5 give one command "eact_b"
	/// with version 3.
	/// </summary>
	private void AddExtraReleaseEffectPathList(ref List<LoadCommand> commandList, List<AwakeGrowUpSceneCharacterData> characterDataList) {
		int characterCount = characterDataList.Count;
		List<string> addedPathList = new List<string>();
		for (int characterIndex = 0; characterIndex < characterCount; ++characterIndex) {
			List<AwakeGrowUpSceneCharacterData.GrowthData> growthList = characterDataList [characterIndex].growthList;
			for (int i = 0, count = growthList.Count; i < count; ++i) {
				string extraReleaseAssetName = growthList [i].extraReleaseAssetName;
				int extraReleaseAssetVersion = growthList [i].extraReleaseAssetVersion;
				if (string.IsNullOrEmpty(extraReleaseAssetName) || addedPathList.Contains(extraReleaseAssetName)) {
					continue;
				}
				addedPathList.Add(extraReleaseAssetName);
				commandList.Add(new LoadCommand("eact_" + extraReleaseAssetName, extraReleaseAssetVersion, string.Empty));
			}
		}
	}

	protected override void OnCompleteDownloads(EventExpansionSceneData data) {
		MarelessReverieFacilityData facilityData = data.marelessReverieFacilityData;
		MakeFacility(facilityData);
	}
	
	/// <summary>
	/// The instance is placed at the scene object's origin. SetInfo must come before Initialize on
	/// both components, and the viewer is initialized first because the controller's Initialize
	/// immediately registers callbacks on the viewer and asks it to draw.
	/// </summary>
	private void MakeFacility(MarelessReverieFacilityData data) {
		GameObject go = SafeCreateAsset(data.MainAssetPrefabPathWithPrefix(), false);
		
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		
		MarelessReverieFacilityModel model = new MarelessReverieFacilityModel(data, 1, DownloadAssetDictionary);
		
		MarelessReverieFacilityController controller = go.AddComponent<MarelessReverieFacilityController>();
		MarelessReverieFacilityViewer viewer = go.AddComponent<MarelessReverieFacilityViewer>();
		
		controller.SetInfo(model, viewer);
		viewer.SetInfo(model);
		
		viewer.Initialize();
		controller.Initialize();
	}
}
