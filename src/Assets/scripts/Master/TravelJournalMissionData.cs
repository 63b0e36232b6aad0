/*
 * Turns one travel journal mission JSON entry into fields on top of what MissionData parses, and
 * answers status questions about the mission. Run json2Data before the Is* checks. They read
 * status and isNew, inherited from MissionData, and rewardAcceptImp, which is set here.
 */
using UnityEngine;

public class TravelJournalMissionData : MissionData {
	public int jumpSceneType;
	public int jumpSubSceneType;
	public int jumpSubSceneType2;
	public int hasGachaMark;
	public string weeklyIconImage;
	/** 報酬受け取り拒否 */
	public int rewardAcceptImp;
	public string rewardAcceptImpText;

	private readonly string JUMP_SCENE = "jumpScene";
	private readonly string JUMP_SUB_SCENE = "jumpSubScene";
	private readonly string JUMP_SUB_SCENE2 = "jumpSubScene2";
	private readonly string HAS_STAR = "hasStar";         // 1:あり、null:なし
	private readonly string WEEKLY_ICON_IMAGE = "iconImg";

	/** 報酬受取拒否項目名 */
	private readonly string REWARD_ACCEPT_IMPOSSIBLE = "rewardAcceptImp";
	/** 報酬受取拒否テキスト項目名 */
	private readonly string REWARD_ACCEPT_IMPOSSIBLE_TEXT = "rewardAcceptImpDlg";

	public TravelJournalMissionData() : base() {}


	/**
	 * JSONオブジェクトをデータ化
	 * @Override
	 */
	public override void json2Data(JSONObject jsonObject) {
		// The MissionData parse runs first, and the keys below only add fields to the same object.
		base.json2Data(jsonObject);
		// Jump and mark fields change only when their key is present; an absent key leaves the
		// previous value, which is 0 on a fresh object.
		if (jsonObject.HasField(JUMP_SCENE)) {
			jumpSceneType = getJsonIntField(jsonObject, JUMP_SCENE, 0);
		}
		if (jsonObject.HasField(JUMP_SUB_SCENE)) {
			jumpSubSceneType = getJsonIntField(jsonObject, JUMP_SUB_SCENE, 0);
		}
		if (jsonObject.HasField(JUMP_SUB_SCENE2)) {
			jumpSubSceneType2 = getJsonIntField(jsonObject, JUMP_SUB_SCENE2, 0);
		}
		if (jsonObject.HasField(HAS_STAR)) {
			hasGachaMark = getJsonIntField(jsonObject, HAS_STAR, 0);
		}
		if (jsonObject.HasField(WEEKLY_ICON_IMAGE)) {
			weeklyIconImage = TravelJournalMissionData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, WEEKLY_ICON_IMAGE));
		}

		// Unlike the keys above, the refusal flag and its dialog text are reset to 0 and empty
		// when absent, so re-parsing an entry that no longer carries a refusal clears it.
		if (jsonObject.HasField(REWARD_ACCEPT_IMPOSSIBLE)) {
			rewardAcceptImp = getJsonIntField(jsonObject, REWARD_ACCEPT_IMPOSSIBLE, 0);
		}
		else{
			rewardAcceptImp = 0;
		}
		if (jsonObject.HasField(REWARD_ACCEPT_IMPOSSIBLE_TEXT)) {
			rewardAcceptImpText = TravelJournalMissionData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, REWARD_ACCEPT_IMPOSSIBLE_TEXT));
		}
		else{
			rewardAcceptImpText = string.Empty;
		}
	}

	/** 達成済みか */
	public bool IsMissionAchieved() {
		return status == (int)MissionData.Status.Complete;
	}

	/** 報酬受取済みか */
	public bool IsGotReward() {
		return status == (int)MissionData.Status.GetReward;
	}

	/** New文字ありか */
	public bool IsNew() {
		return this.isNew == 1;
	}

	/** 報酬受取拒否中か */
	public bool IsRewardAcceptImpossible() {
		// Only the exact value 1 counts; 0, 2 or any other number reads as not refused.
		return this.rewardAcceptImp == 1;
	}
}
