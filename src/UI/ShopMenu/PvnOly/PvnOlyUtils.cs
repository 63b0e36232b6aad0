/*
 * Builds resource paths for the event's images by placing an image name into one of several fixed
 * folder formats, and wraps the sound, resource and game managers for the event's guild master
 * voices and effect asset bundles. Voice keys are resolved through a team's voice dictionary into
 * bundle names, which are then downloaded, played with a "voice_" prefix, or released together by
 * the UI voice group. Effect bundles are queued as load commands, and their load results can be
 * checked with the validation helper. The last helper styles a team name border by ranking place.
 */
using System;
using System.Collections.Generic;

public static class PvnOlyUtils {
	#region const

	/// <summary>
	/// Each format puts the image name at {0} and adds ".png", so the name "abc" becomes
	/// "pvn2nd/banner/abc.png".
	/// </summary>
	const string BANNER_PATH_FORMAT = "pvn2nd/banner/{0}.png";
	const string GM_PATH_FORMAT = "pvn2nd/gm/{0}.png";
	const string GM_BANNER_PATH_FORMAT = "pvn2nd/gm_banner/{0}.png";
	const string GUILD_BG_PATH_FORMAT = "pvn2nd/guild_bg/{0}.png";
	const string TEAM_LOGO_PATH_FORMAT = "pvn2nd/tm_logo/{0}.png";
	const string TEAM_SMALL_LOGO_PATH_FORMAT = "pvn2nd/tm_logo_s/{0}.png";
	const string AREA_ICON_PATH_FORMAT = "pvn2nd/area_icon/{0}.png";
	const string QUEST_BTN_IMG_PATH_FORMAT = "pvn2nd/quest_btn/{0}.png";
	const string QUEST_LIST_BANNER_IMG_PATH_FORMAT = "pvn2nd/quest_banner/{0}.png";
	const string RANKING_RULE_IMG_PATH_FORMAT = "pvn2nd/rule/{0}.png";
	const string QUEST_BONUS_TAG_IMG_PATH_FORMAT = "pvn2nd/quest_effect/{0}.png";

	#endregion

	public static string GetOpenActBannerPath(string imgName) { return string.Format(BANNER_PATH_FORMAT, imgName); }
	public static string GetGMPath(string imgName) { return string.Format(GM_PATH_FORMAT, imgName); }
	public static string GetGMBannerPath(string imgName) { return string.Format(GM_BANNER_PATH_FORMAT, imgName); }
	public static string GetGuildBGPath(string imgName) { return string.Format(GUILD_BG_PATH_FORMAT, imgName); }
	public static string GetTeamLogoPath(string imgName) { return string.Format(TEAM_LOGO_PATH_FORMAT, imgName); }
	public static string GetTeamSmallLogoPath(string imgName) { return string.Format(TEAM_SMALL_LOGO_PATH_FORMAT, imgName); }
	public static string GetAreaIconPath(string imgName) { return string.Format(AREA_ICON_PATH_FORMAT, imgName); }
	public static string GetQuestButtonImgPath(string imgName) { return string.Format(QUEST_BTN_IMG_PATH_FORMAT, imgName); }
	public static string GetQuestListBannerImgPath(string imgName) { return string.Format(QUEST_LIST_BANNER_IMG_PATH_FORMAT, imgName); }
	public static string GetRankingRuleImgPath(string imgName) { return string.Format(RANKING_RULE_IMG_PATH_FORMAT, imgName); }
	public static string GetQuestBonusTagImgPath(string imgName) { return string.Format(QUEST_BONUS_TAG_IMG_PATH_FORMAT, imgName); }

	#region voice

	/// <summary>
	/// Returns null when the team info, its voice dictionary or the key is missing.
	/// </summary>
	public static string GetVoiceBundleName(PvnOlyEvData.TeamInfo teamInfo, string key) {
		if (teamInfo == null) return null;

		Dictionary<string, string> dict = teamInfo.gmVoiceDict;
		if (dict == null) return null;

		return dict.ContainsKey(key) ? dict[key] : null;
	}

	/// <summary>
	/// When teamInfo or voiceKeys is null, no download is requested and onEnd is never called.
	/// </summary>
	public static void StartDownloadGuildMasterVoice(PvnOlyEvData.TeamInfo teamInfo, List<string> voiceKeys, Action<int> onEnd) {
		if (teamInfo == null || voiceKeys == null) return;

		var nameList = new List<string>();
		string key = string.Empty,
			   name = null;

		for (int i = 0; i < voiceKeys.Count; ++i) {
			key = voiceKeys[i];
			name = GetVoiceBundleName(teamInfo, key);
			// A key with no bundle still adds null here, so nameList keeps the same order and
			// length as voiceKeys.
			nameList.Add(name);
		}

		// The download state is passed on unchanged to onEnd when one is given.
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(nameList, SoundManager.VOICE_GROUP.UI, (state) => {
			if(onEnd != null) {
				onEnd(state);
			}
		}, true);
	}

	/// <summary>
	/// teamInfo must be non-null here, because it is read before any check; an unknown key plays
	/// nothing.
	/// </summary>
	public static void PlayGuildMasterVoice(PvnOlyEvData.TeamInfo teamInfo, string key) {
		Dictionary<string, string> dict = teamInfo.gmVoiceDict;
		if (dict == null) return;

		if (dict.ContainsKey(key)) {
			EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + dict[key], SoundManager.VOICE_PRIORITY.PLAYER);
		}
	}

	/// <summary>
	/// Releases the whole UI voice group, which is the group the downloads above request into.
	/// </summary>
	public static void ReleaseGuildMasterVoice() {
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.UI);
	}

	#endregion

	/// <summary>
	/// Each key becomes a bundle name with the "eact_" prefix, and each value is used as its
	/// version. Any exception while building or starting the load, including a null dictionary,
	/// switches the game to the FATAL scene instead of propagating.
	/// </summary>
	public static void StartDownloadEffectActAssetBundle(Dictionary<string, int> nameVersionPair, ResourceManager.DelegateComplete onComplete)
	{
		try{
			var list = new List<LoadCommand>();
			foreach(var pair in nameVersionPair){
				
				var payload = "eact_" + pair.Key;
				list.Add(new LoadCommand(payload, pair.Value, string.Empty));
			}

			var resMane = EL_Singleton<ResourceManager>.GetInstance();
			resMane.Load(list, onComplete);
		}
		catch(Exception){
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	/// <summary>
	/// Throws when the loaded list is null or empty, which counts as a failed download, or when it
	/// lacks bundleName.
	/// </summary>
	public static void ValidateAssetBundleWithException(string bundleName, Dictionary<string, ResourceHolder> loadedResourceList)
	{
		if(loadedResourceList == null || loadedResourceList.Count <= 0)
			throw new Exception("Failed to download " + bundleName + " !!");

		if(!loadedResourceList.ContainsKey(bundleName)) throw new Exception("invalid data " + bundleName);
	}
	
	/// <summary>
	/// A null border leaves the method with no change. Order 2 selects silver, order 3 selects
	/// bronze, and any other value, including 1, selects gold.
	/// </summary>
	public static void SetupTeamNameBorder(ref exSpriteBorder border, PvnOlyConsts.TeamNameBorderSetting setting,int order){
		if(border == null)	return;

		exGUIBorder border_default = null;
		int atlasIndex = -1;
		switch(order){
		case 2:
			border_default = setting.silver;
			atlasIndex = border.atlas.GetIndexByName("pl_ranking_2");
			break;
		case 3:
			border_default = setting.bronze;
			atlasIndex = border.atlas.GetIndexByName("pl_ranking_3");
			break;
		case 1:
		default:
			border_default = setting.gold;
			atlasIndex = border.atlas.GetIndexByName("pl_ranking_1");
			break;
		}

		border.SetBorder(border_default, border.atlas, atlasIndex);
		border.Commit();
	}
}
