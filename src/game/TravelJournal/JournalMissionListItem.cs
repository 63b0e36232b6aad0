using UnityEngine;

/// <summary>
/// 旅の手帳のミッション (Prefabs/Mission/JournalMissionListItem). うぃーくりーでは選んだミッションの詳細に使います.
/// 受け取り・詳細・「移動する」ボタンは旅の手帳のミッションデータを返します.
/// </summary>
public class JournalMissionListItem : MissionListItem
{
	// 「移動する」ボタン
	[SerializeField] private GameObject m_destinationButton = null;
	[SerializeField] private exSprite m_destinationText = null;

	private System.Action<TravelJournalMissionBase.JournalMissionData> m_onPressedJournalGetButton = null;
	private System.Action<TravelJournalMissionBase.JournalMissionData> m_onPressedJournalDetailButton = null;
	private System.Action<int, int, int> m_onPressedDestinationButton = null;
	private GameObject m_getButtonLoopEffect = null;

	public override void SetData(AbstractRewardWindow.RewardData data, Texture2D cardIcon)
	{
		base.SetData(data, cardIcon);

		if (m_missionRewardData == null)
		{
			return;
		}

		// 未達成で移動先があれば「移動する」ボタンを出す
		if (m_destinationButton != null)
		{
			bool isEnableDestination = (m_missionRewardData.jumpSceneType != 0) && !m_missionRewardData.m_isAchieve && !m_missionRewardData.isGotReward;
			m_destinationButton.SetActive(isEnableDestination);
			if (isEnableDestination && m_destinationText != null)
			{
				EL_Singleton<MissionManager>.GetInstance().SetDestinationButtonTextAndWidth(m_missionRewardData.jumpSceneType, m_missionRewardData.jumpSubSceneType, ref m_destinationButton, ref m_destinationText);
			}
		}

		if (m_getButtonLoopEffect != null)
		{
			m_getButtonLoopEffect.SetActive(m_getButton != null && m_getButton.activeSelf);
		}
	}

	public void SetPressedGetButtonAction(System.Action<TravelJournalMissionBase.JournalMissionData> _onPressed)
	{
		m_onPressedJournalGetButton = _onPressed;
	}

	public void SetPressedDetailButtonAction(System.Action<TravelJournalMissionBase.JournalMissionData> _onPressed)
	{
		m_onPressedJournalDetailButton = _onPressed;
	}

	public void SetPressedDestinationButtonAction(System.Action<int, int, int> _onPressed)
	{
		m_onPressedDestinationButton = _onPressed;
	}

	/// <summary>
	/// 受け取りボタンの上に乗るループエフェクトを手帳のアセットから作ります(一度だけ).
	/// </summary>
	public void InstantiateWeeklyRewardGetButtonLoopEffect(GameObject assetbundle)
	{
		if (m_getButtonLoopEffect != null || m_getButton == null)
		{
			return;
		}
		GameObject effect = GameObjectExtension.FindChildWithAll(assetbundle, TravelJournalController.UIP_TJ_GET_BUTTON_LOOP, true);
		if (effect == null)
		{
			return;
		}
		m_getButtonLoopEffect = (GameObject)Instantiate(effect);
		m_getButtonLoopEffect.transform.parent = m_getButton.transform;
		m_getButtonLoopEffect.transform.localPosition = new Vector3(0f, 0f, -1f);
		m_getButtonLoopEffect.transform.localScale = Vector3.one;
		m_getButtonLoopEffect.SetActive(m_getButton.activeSelf);
	}

	private void OnPressedJournalGetButton(EX2D_Button button)
	{
		//通信中は個別のアイテムでの操作は禁止
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}
		if (m_onPressedJournalGetButton != null && m_missionRewardData != null)
		{
			m_onPressedJournalGetButton(m_missionRewardData);
		}
	}

	private void OnPressedJournalDetailButton(EX2D_Button button)
	{
		if (m_onPressedJournalDetailButton != null && m_missionRewardData != null)
		{
			m_onPressedJournalDetailButton(m_missionRewardData);
		}
	}

	private void OnPressedDestinationButton(EX2D_Button button)
	{
		if (m_onPressedDestinationButton != null && m_missionRewardData != null)
		{
			m_onPressedDestinationButton(m_missionRewardData.jumpSceneType, m_missionRewardData.jumpSubSceneType, m_missionRewardData.jumpSubSceneType2);
		}
	}
}
