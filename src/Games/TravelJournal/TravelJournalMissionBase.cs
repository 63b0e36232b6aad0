/*
 * Base behaviour for a travel journal mission page. Initialize finds the TravelJournalController
 * on the parent object and arms OnGetReward as a one-shot reward callback. A get-button press
 * fires that callback once and then disarms it, so further presses do nothing until it is set
 * again. Reward requests go to the MissionManager singleton, and JournalMissionData flattens a
 * TravelJournalMissionData into the reward-window fields that the page displays.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelJournalMissionBase : MonoBehaviour
{
	protected TravelJournalController m_journalCtrl;
	/// <summary>
	/// Single-reward handler, consumed and cleared by OnPressedGetButton on first use.
	/// </summary>
	private System.Action<JournalMissionData> m_onGetReward;
	/// <summary>
	/// Protected so derived pages can reach it; unlike the single handler, nothing here clears it
	/// after a call.
	/// </summary>
	protected System.Action<List<JournalMissionData>> m_onGetRewardTogether;

	#region アクセサ
	public TravelJournalController GetTravelJournalCtrl()
	{
		return m_journalCtrl;
	}
	#endregion

	#region 初期化
	/// <summary>
	/// Must run with this object parented under the TravelJournalController; the controller calls
	/// it whenever the page is set up, which also re-arms the get-button callback.
	/// </summary>
	public virtual void Initialize()
	{
		// Reads the direct parent only; if the parent has no TravelJournalController,
		// m_journalCtrl becomes null.
		m_journalCtrl = gameObject.transform.parent.gameObject.GetComponent<TravelJournalController>();
		SetOnGetReward(OnGetReward);
	}

	public void SetOnGetReward(System.Action<JournalMissionData> cb)
	{
		m_onGetReward = cb;
	}
	public void SetOnGetRewardTogether(System.Action<List<JournalMissionData>> cb)
	{
		m_onGetRewardTogether = cb;
	}

	/// <summary>
	/// Ignores the press when no callback is armed.
	/// </summary>
	public void OnPressedGetButton(JournalMissionData reward)
	{
		if (m_onGetReward != null)
		{
			m_onGetReward(reward);
			// Disarming here makes a double tap send one request; another press works only after
			// Initialize or SetOnGetReward runs again.
			m_onGetReward = null;
		}
	}
	public void OnPressedDetailButton(JournalMissionData reward)
	{
		Utils.ShowSimpleOkDialog(reward.detailText, null);
	}

	/// <summary>
	/// Default single-reward handler: sends the mission id and reward type to MissionManager.
	/// </summary>
	public void OnGetReward(JournalMissionData reward)
	{
		MissionManager missionManager = EL_Singleton<MissionManager>.GetInstance();
		missionManager.StartRequestGetReward(reward.missionID, reward.m_type);
	}

	/// <summary>
	/// Bulk variant that passes the whole list on unchanged.
	/// </summary>
	public void OnGetRewardTogether(List<JournalMissionData> rewards)
	{
		MissionManager missionManager = EL_Singleton<MissionManager>.GetInstance();
		missionManager.StartRequestGetRewardTogether(rewards);
	}
	#endregion


	/// <summary>
	/// 旅の手帳に表示されるミッションのデータ
	/// </summary>
	public class JournalMissionData : AbstractRewardWindow.RewardData
	{
		public int missionID;
		public string dateText;
		public string detailText;
		public bool isGotReward;
		public bool isNew;
		public long progressCurrent;
		public long progressMax;
		public int rewardCount;
		public string rewardValUnit;
		public int jumpSceneType;
		public int jumpSubSceneType;
		public int jumpSubSceneType2;
		public int hasGachaMark;
		public string weeklyIconImage;
		public bool rewardAcceptImp;
		public string rewardAcceptImpText;


		/// <summary>
		/// Copies display and state values from the mission record; base RewardData fields are
		/// filled first, then the journal-specific ones.
		/// </summary>
		public JournalMissionData(TravelJournalMissionData missionData)
		{
			m_cardData			= missionData.rewardCardData;
			m_isAchieve			= missionData.IsMissionAchieved();
			m_rewardMainText	= missionData.mainText;
			m_rewardSubText		= string.Empty;
			m_rewardImage		= missionData.rewardImage;	// JournalItemControllerクラスで画像リソースをセット
			m_type				= missionData.getRewardType();
			// The count is kept in rewardCount instead, so the base reward number stays 0.
			m_rewardNum			= 0;
			missionID			= missionData.id;
			dateText			= missionData.limitDate;
			detailText			= missionData.detailText;
			isGotReward			= missionData.IsGotReward();
			isNew				= missionData.IsNew();
			progressCurrent		= missionData.progressCount;
			progressMax			= missionData.maxCount;
			// For card rewards rewardCount stays 0 and rewardValUnit stays null, since the card
			// itself is carried in m_cardData.
			if (m_type != Consts.PRESENT_TYPE.CARD)
			{
				rewardCount			= missionData.rewardCount;
				rewardValUnit		= missionData.rewardValUnit;
			}
			jumpSceneType		= missionData.jumpSceneType;
			jumpSubSceneType	= missionData.jumpSubSceneType;
			jumpSubSceneType2	= missionData.jumpSubSceneType2;
			hasGachaMark		= missionData.hasGachaMark;
			weeklyIconImage		= missionData.weeklyIconImage;
			shoutName			= missionData.shoutName;
			shoutImage			= missionData.shoutImage;
			rewardAcceptImp		= missionData.IsRewardAcceptImpossible();
			rewardAcceptImpText	= missionData.rewardAcceptImpText;
		}
	}

}
