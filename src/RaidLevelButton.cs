/*
 * A quest entry button that shows one quest's title, description, rating info and action cost.
 * Clicking it passes the quest to a RaidPortal, while a second button can open a submission
 * dialog. SetData must run before either click handler.
 */
using UnityEngine;

public class RaidLevelButton : MonoBehaviour {

	[SerializeField] private SysFontText titleText;
	[SerializeField] private SysFontText commentText;
	[SerializeField] private SysFontText lvText;
	[SerializeField] private SysFontText costText;
	[SerializeField] private GameObject m_btnSubmission;

	private QuestData   questData;
	private RaidPortal	m_raidPortal;
	/// <summary>
	/// SetData resets this to m_raidPortal, so call SetRaidPortalForSubmission after SetData or the
	/// override is lost.
	/// </summary>
	private RaidPortal	m_raidPortalForSubmission;
	private bool		m_isEvent;
	private int			m_requiredMP;

	public void SetData(QuestData data, bool isEvent, RaidPortal callbackTarget) {
		questData = data;
		m_raidPortal = callbackTarget;
		m_raidPortalForSubmission = m_raidPortal;
		m_isEvent = isEvent;
		titleText.Text = data.title;
		commentText.Text = data.text;
		lvText.Text = data.pvnRatingInfo;
		m_requiredMP = data.requiredAction;
		this.SetMPText();

		if (m_btnSubmission != null) {
			m_btnSubmission.SetActive(data.isExistRaidSubmission);
		}
	}

	public void SetMPText() {
		var sm = EL_Singleton<RaidSceneManager>.GetInstance();
		// With a friend, the cost shows as 0. For example, a requiredAction of 20 still displays
		// 0. A missing manager falls back to the real cost.
		if ((sm != null) && sm.PlayWithFriend()) {
			costText.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), 0);
		}
		else {
			costText.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), m_requiredMP);
		}
	}

    private void OnClick(EX2D_Button button) {
		if(m_raidPortal) {
			// Clicks are ignored while the portal plays a move-state animation.
			if(m_raidPortal.IsMoveStateAnim) {
				return;
			}
			m_raidPortal.SelectedQuestData(questData, m_isEvent);
			m_raidPortal.AdjustScrollCameraDepthForDisplaying(false);
			RaidSceneManager manager = EL_Singleton<RaidSceneManager>.GetInstance();
			if (manager) {
				manager.SetEventQuestFlag(m_isEvent);
			}
		}
	}

	private void OnClickRaidSubmission(EX2D_Button button) {
		if (!this.questData.isExistRaidSubmission) {
			return;
		}

		// An existing dialog instance blocks opening a second one.
		if (EL_Singleton<RaidSubmissionDialog>.GetInstance() != null) {
			return;
		}

    	GameObject tmpObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSubmission/RaidSubmissionDialog"));
		RaidSubmissionDialog submiDlg = tmpObj.GetComponent<RaidSubmissionDialog>();
		submiDlg.Open(questData.raidSubmissionRecvData, m_raidPortal);

		// The dialog gets m_raidPortal, but the camera depth is adjusted on the submission portal,
		// which may differ.
		m_raidPortalForSubmission.AdjustScrollCameraDepthForDisplaying(false);
	}

	public void SetRaidPortalForSubmission(RaidPortal raidPortal) {
		m_raidPortalForSubmission = raidPortal;
	}
}
