using System;
using UnityEngine;

/// <summary>
/// 討伐エリアのクエスト参加ダイアログ（デッキを選んで参加する）
/// </summary>
public class RaidAreaJoinRoomDialog : MonoBehaviour, RaidAreaUIInterface {

	[SerializeField] private DeckSelector m_Deck;
	[SerializeField] private SysFontText m_titleText;
	[SerializeField] private SysFontText m_npcSerifText;
	[SerializeField] private RaidAreaSpeedModeButton m_speedModeButton;
	[SerializeField] private EX2D_Button m_yesButton;
	[SerializeField] private EX2D_Button m_noButton;
	[SerializeField] private EX2D_Button m_submissionButton;

	private QuestData m_questData;
	private Action<bool, int> m_onClose;
	private Action<int> m_onRequestOpenSubmission;

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="isDeckLock">デッキを変えられないようにするか</param>
	/// <param name="isEnableHurry">スピードモードを選べるか</param>
	/// <param name="onClose">閉じる時の処理（YESが押されたか, クエストID）</param>
	/// <param name="onRequestOpenSubmission">報酬一覧を開く（クエストID）</param>
	public void Open(bool isDeckLock, bool isEnableHurry, QuestData questData, string title, string npcSerif,
	                 Action<bool, int> onClose, Action<int> onRequestOpenSubmission)
	{
		m_questData = questData;
		m_onClose = onClose;
		m_onRequestOpenSubmission = onRequestOpenSubmission;

		m_titleText.Text = title;
		m_npcSerifText.Text = npcSerif;
		// サブミッションのあるクエストだけ報酬一覧を開ける
		m_submissionButton.gameObject.SetActive(questData.isExistRaidSubmission);

		m_speedModeButton.gameObject.SetActive(isEnableHurry);
		if (isEnableHurry)
		{
			m_speedModeButton.Init(EL_Singleton<GameManager>.I.IsRaidSpeedMode, (bool isActive) => {
				EL_Singleton<GameManager>.I.IsRaidSpeedMode = isActive;
			});
		}

		m_Deck.lockDeck = isDeckLock;
		m_Deck.gameObject.SetActive(false);
		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(() => {
			m_Deck.gameObject.SetActive(true);
			m_Deck.InitDeck(() => { }, m_questData, null);
		});
	}

	/****** デッキNo返却 ******/
	public int getDeckNo() {
		return m_Deck.currentDeckNo;
	}

	public void OnPressedYes(EX2D_Button button) {
		if (m_Deck.isMoving || m_Deck.IsOpenCardStatusView) {
			return;
		}
		Close(true);
	}

	public void OnPressedNo(EX2D_Button button) {
		if (m_Deck.IsOpenCardStatusView) {
			return;
		}
		Close(false);
	}

	public void OnPressedSubmission(EX2D_Button button) {
		if (m_onRequestOpenSubmission != null) {
			m_onRequestOpenSubmission(m_questData.id);
		}
	}

	private void Close(bool isPressYES) {
		m_Deck.lockDeck = true;
		if (m_onClose != null) {
			m_onClose(isPressYES, m_questData.id);
		}
	}

	#region interface

	public void OnChangeAreaState(Type currentType, Type prevType) {
	}

	public void OnEnableTouch() {
		m_yesButton.ButtonEnable = true;
		m_noButton.ButtonEnable = true;
	}

	public void OnDisableTouch() {
		m_yesButton.ButtonEnable = false;
		m_noButton.ButtonEnable = false;
	}

	#endregion
}
