using UnityEngine;

/// <summary>
/// 旅の手帳のウィンドウ (Prefabs/Mission/TravelJournalWindow).
/// とくべつ・いべんと・うぃーくりーのタブを持ち、押されたタブのデータを読み込んでからそのページを開きます.
/// 閉じるボタンで本を閉じ、ミッションを終えます.
/// </summary>
public class TravelJournalWindow : MonoBehaviour
{
	// タブ (とくべつ・いべんと・うぃーくりーの順)
	[SerializeField] private GameObject m_normalTab = null;
	[SerializeField] private GameObject m_eventTab = null;
	[SerializeField] private GameObject m_weeklyTab = null;
	// タブのNEW・達成アイコン (タブと同じ順)
	[SerializeField] private GameObject[] m_tabNewIcons = null;
	[SerializeField] private GameObject[] m_tabClearIcons = null;
	// 選んでいるタブを手前に出す量
	[SerializeField] private float m_selectedTabOffsetZ = -5.0f;
	// 選んでいないタブの色
	[SerializeField] private Color m_unselectedTabColor = Color.gray;
	// 通信中の入力ブロック
	[SerializeField] private GameObject m_inputBlock = null;

	private System.Action m_onPressedNormalTab;
	private System.Action m_onPressedEventTab;
	private System.Action m_onPressedWeeklyTab;
	private float[] m_tabDefaultZ = null;

	public GameObject GetNormalTabObj() { return m_normalTab; }
	public GameObject GetEventTabObj() { return m_eventTab; }
	public GameObject GetWeeklyTabObj() { return m_weeklyTab; }

	public void SetOnPressedNormalTab(System.Action act) { m_onPressedNormalTab = act; }
	public void SetOnPressedEventTab(System.Action act) { m_onPressedEventTab = act; }
	public void SetOnPressedWeeklyTab(System.Action act) { m_onPressedWeeklyTab = act; }

	private GameObject[] GetTabs()
	{
		return new GameObject[] { m_normalTab, m_eventTab, m_weeklyTab };
	}

	/// <summary>
	/// 初期化. 有効なタブだけを出し、選んでいるタブを手前にします.
	/// </summary>
	public void Initialize()
	{
		GameObject[] tabs = GetTabs();
		if (m_tabDefaultZ == null)
		{
			m_tabDefaultZ = new float[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				m_tabDefaultZ[i] = (tabs[i] != null) ? tabs[i].transform.localPosition.z : 0.0f;
			}
		}

		TravelJournalData data = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
		if (data != null)
		{
			SetTabEnable(m_normalTab, data.isEnableNormalTab);
			SetTabEnable(m_eventTab, data.isEnableEventTab);
			SetTabEnable(m_weeklyTab, data.isEnableWeeklyTab);
		}
		SetInputBlock(false);
		AdjustTabPosition();
		SetTabMaterialColor();
	}

	private void SetTabEnable(GameObject tab, int isEnable)
	{
		if (tab != null)
		{
			tab.SetActive(isEnable == (int)TravelJournalData.IsEnableTab.ENABLE);
		}
	}

	/// <summary>
	/// タブのNEW・達成アイコンを手帳のデータに合わせます.
	/// </summary>
	public void SetTabStateIcon()
	{
		TravelJournalData data = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
		if (data == null)
		{
			return;
		}
		int[] states = new int[] { data.normalTabState, data.eventTabState, data.weeklyTabState };
		for (int i = 0; i < states.Length; i++)
		{
			if (m_tabNewIcons != null && i < m_tabNewIcons.Length && m_tabNewIcons[i] != null)
			{
				m_tabNewIcons[i].SetActive(states[i] == (int)TravelJournalData.TabState.NEW);
			}
			if (m_tabClearIcons != null && i < m_tabClearIcons.Length && m_tabClearIcons[i] != null)
			{
				m_tabClearIcons[i].SetActive(states[i] == (int)TravelJournalData.TabState.CLEAR);
			}
		}
	}

	/// <summary>
	/// 選んでいるタブを手前に出します.
	/// </summary>
	public void AdjustTabPosition()
	{
		GameObject[] tabs = GetTabs();
		int selected = (int)EL_Singleton<MissionManager>.GetInstance().GetMissionType() - 1;
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i] == null || m_tabDefaultZ == null)
			{
				continue;
			}
			Vector3 pos = tabs[i].transform.localPosition;
			pos.z = m_tabDefaultZ[i] + ((i == selected) ? m_selectedTabOffsetZ : 0.0f);
			tabs[i].transform.localPosition = pos;
		}
	}

	/// <summary>
	/// 選んでいないタブを暗くします.
	/// </summary>
	public void SetTabMaterialColor()
	{
		GameObject[] tabs = GetTabs();
		int selected = (int)EL_Singleton<MissionManager>.GetInstance().GetMissionType() - 1;
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i] == null)
			{
				continue;
			}
			foreach (Renderer r in tabs[i].GetComponentsInChildren<Renderer>(true))
			{
				r.material.color = (i == selected) ? Color.white : m_unselectedTabColor;
			}
		}
	}

	/// <summary>
	/// 通信中などに入力を止めます.
	/// </summary>
	public void SetInputBlock(bool active)
	{
		if (m_inputBlock != null)
		{
			m_inputBlock.SetActive(active);
		}
	}

	//------------------------------
	// タブ
	//------------------------------
	void OnPressedNormalTab(EX2D_Button button)
	{
		ChangeTab(Consts.MISSION_TYPE.NORMAL, m_onPressedNormalTab);
	}

	void OnPressedEventTab(EX2D_Button button)
	{
		ChangeTab(Consts.MISSION_TYPE.EVENT, m_onPressedEventTab);
	}

	void OnPressedWeeklyTab(EX2D_Button button)
	{
		ChangeTab(Consts.MISSION_TYPE.WEEKLY, m_onPressedWeeklyTab);
	}

	private void ChangeTab(Consts.MISSION_TYPE type, System.Action onPressed)
	{
		MissionManager missionManager = EL_Singleton<MissionManager>.GetInstance();
		if (missionManager.GetMissionType() == type || NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}

		missionManager.SetMissionType(type);
		TravelJournalController journalCtrl = transform.parent.GetComponent<TravelJournalController>();
		if (journalCtrl != null)
		{
			journalCtrl.isNeedPageAnim = true;
		}
		missionManager.StartLoadTravelJournalData(true, () =>
		{
			SetInputBlock(false);
			SetTabStateIcon();
			if (onPressed != null)
			{
				onPressed();
			}
		});
	}

	//------------------------------
	// 閉じる
	//------------------------------
	void OnPressedClose(EX2D_Button button)
	{
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}

		// 本を閉じてからミッションを終える (開いた画面へ戻る)
		SetInputBlock(true);
		transform.parent.GetComponent<TravelJournalController>().PlayAnimation(TravelJournalController.UIP_TJ_ANIM_CLOSE, EL_Singleton<MissionManager>.GetInstance().OnFinish);
	}
}
