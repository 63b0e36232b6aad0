using UnityEngine;
using System.Collections.Generic;

public class AchievementManager :  EL_Singleton<AchievementManager> {
	private class AreaAchievement {
		public int areaId;
		public string androidAchievementId;
		
		public void Json2Data(JSONObject json) {
			areaId = json.GetInt("AreaID", 0);
			androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
		}
	}
	
	private class PictBookAchievement {
		public int count;
		public string androidAchievementId;
		
		public void Json2Data(JSONObject json) {
			count = json.GetInt("Count", 0);
			androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
		}
	}
	
	private AreaAchievement[] areaAchievements;
	private PictBookAchievement[] pictBookAchievements;

	private const string TutorialClearAndroidId = "YOUR_TUTORIAL_CLEAR_ACHIEVEMENT_ID";

	protected override void Initialize() {
		TextAsset areaAchievement = (TextAsset)Resources.Load("JSON/AreaAchievement.json");
		JSONObject jsonAreaAchievement = new JSONObject(areaAchievement.text);
		List<AreaAchievement> listAreaAchievement = new List<AreaAchievement>();
		foreach (JSONObject json in jsonAreaAchievement.list) {
			AreaAchievement data = new AreaAchievement();
			data.Json2Data(json);
			listAreaAchievement.Add(data);
		}
		areaAchievements = listAreaAchievement.ToArray();
		
		TextAsset pictBookAchievement = (TextAsset)Resources.Load("JSON/PictBookAchievement.json");
		JSONObject jsonPictBookAchievement = new JSONObject(pictBookAchievement.text);
		List<PictBookAchievement> listPictBookAchievement = new List<PictBookAchievement>();
		foreach (JSONObject json in jsonPictBookAchievement.list) {
			PictBookAchievement data = new PictBookAchievement();
			data.Json2Data(json);
			listPictBookAchievement.Add(data);
		}
		pictBookAchievements = listPictBookAchievement.ToArray();
	}

	public void UnlockTutorialClearAchievement() {
		GooglePlayGameService.GetInstance().UnlockAchievement(TutorialClearAndroidId, 100f);
	}

	public void UnlockAreaAchievement(int areaId) {
		foreach (AreaAchievement areaAchievement in areaAchievements) {
			if (areaAchievement.areaId == areaId) {
				GooglePlayGameService.GetInstance().UnlockAchievement(areaAchievement.androidAchievementId, 100f);
				break;
			}
		}
	}
	
	
	public void UnlockAreaAchievementWithTutorialStep(int step) {
	}
	

	public void UnlockPictBookAchievement(int collectCount) {
		foreach (PictBookAchievement pictBookAchievement in pictBookAchievements) {
			if (pictBookAchievement.count <= collectCount) {
				GooglePlayGameService.GetInstance().UnlockAchievement(pictBookAchievement.androidAchievementId, 100f);
			}
		}
	}
}
