/*
 * Drives the in-quest pause dialog: it fills stage and quest titles, a progress gauge, and the
 * sub-mission and current-state texts, and it can hide the header, sub-mission or state block,
 * shrinking the dialog for each. When opened it shows the retire and back buttons and grays out
 * retry unless the player's status, the quest's retry data and the play mode allow it. Retire and
 * back close the dialog with 1 and 0, and retry spawns a RetryDialog as a child. The buttons act
 * only in the wait or open state.
 */
using System;
using UnityEngine;

public class QuestDialog : DialogBase
{
	[SerializeField]
	private GameObject Header;
	[SerializeField]
	private SysFontText StageTitle;
	[SerializeField]
	private SysFontText QuestTitle;
	[SerializeField]
	private GameObject Gauge;
	[SerializeField]
	private exSpriteFont ProgressNumber;
	[SerializeField]
	protected GameObject ButtonRetire;
	[SerializeField]
	protected GameObject ButtonBack;
	[SerializeField]
	private GameObject ButtonRetry;
	[SerializeField]
	protected SysFontText Text;
	[SerializeField]
	private GameObject m_SubMissionTitle;
	[SerializeField]
	private SysFontText[] m_SubMissionTextList;
	[SerializeField]
	private GameObject m_CurrentStates;
	[SerializeField]
	private SysFontText[] m_CurrentStateTitleList;
	[SerializeField]
	private SysFontText[] m_CurrentStateValueList;
	[SerializeField]
	private float m_HeaderHeight;
	[SerializeField]
	private float m_CurrentStatesHeight;
	[SerializeField]
	private float m_SubMissionHeight;

	/// <summary>
	/// 現在の状況の並び (m_CurrentStateTitleList, m_CurrentStateValueList の添字)
	/// </summary>
	public static class CurrentState
	{
		public const int Num = 0;
		public const int Combo = 1;
		public const int Speed = 2;
		public const int Perfect = 3;
	}

	/// <summary>
	/// Sets the progress.
	/// </summary>
	/// <param name="progress">Progress.</param>
	public void SetProgress(int progress)
	{
		if (Gauge == null || ProgressNumber == null)
		{
			return;
		}

		// Progress is a percentage with no clamping: 45 gives an x scale of 0.45 and the text 45%.
		Gauge.transform.localScale = new Vector3((float)progress / 100.0f, 1.0f, 1.0f);

		ProgressNumber.text = "" + progress + "%";

		// Commit applies the new text to the sprite font.
		ProgressNumber.Commit();
	}

	/// <summary>
	/// Sets the title of the stage.
	/// </summary>
	/// <param name="title">Title.</param>
	public void SetStageTitle(string title)
	{
		if (StageTitle == null)
		{
			return;
		}

		StageTitle.Text = title;
	}

	/// <summary>
	/// Sets the title of the quest.
	/// </summary>
	/// <param name="title">Title.</param>
	public void SetQuestTitle(string title)
	{
		if (QuestTitle == null)
		{
			return;
		}

		QuestTitle.Text = title;
	}

	/// <summary>
	/// サブミッションの表示設定
	/// </summary>
	public void SetSubMissionDisplayed(bool enabled)
	{
		if (m_SubMissionTitle == null)
		{
			return;
		}

		m_SubMissionTitle.SetActive(enabled);

		// Hiding passes the section height negated to AddHeight and half of it to AddYPos, then
		// translates the header and state block by the full height on y. Showing changes only
		// visibility.
		if (enabled == false)
		{
			float hideHeight = m_SubMissionHeight;
			float halfHideHeight = hideHeight / 2.0f;

			AddHeight(-hideHeight);
			AddYPos(halfHideHeight);

			if (Header != null)
			{
				Header.transform.Translate(new Vector3(0.0f, -hideHeight, 0.0f));
			}

			if (m_CurrentStates != null)
			{
				m_CurrentStates.transform.Translate(new Vector3(0.0f, -hideHeight, 0.0f));
			}
		}
	}

	/// <summary>
	/// 現在の状況の表示設定
	/// </summary>
	public void SetCurrentStatesDisplayed(bool enabled)
	{
		if (m_CurrentStates == null)
		{
			return;
		}

		m_CurrentStates.SetActive(enabled);

		if (enabled == false)
		{
			// Same as hiding the sub-mission block, except that only the header is moved.
			float hideHeight = m_CurrentStatesHeight;
			float halfHideHeight = hideHeight / 2.0f;

			AddHeight(-hideHeight);
			AddYPos(halfHideHeight);

			if (Header != null)
			{
				Header.transform.Translate(new Vector3(0.0f, -hideHeight, 0.0f));
			}
		}
	}

	/// <summary>
	/// ヘッダーの表示設定
	/// </summary>
	public void SetHeaderDisplayed(bool enabled)
	{
		if (Header == null)
		{
			return;
		}

		Header.SetActive(enabled);

		if (enabled == false)
		{
			// Hiding the header adjusts only the dialog's own height and position; no other block
			// moves.
			float hideHeight = m_HeaderHeight;
			float halfHideHeight = hideHeight / 2.0f;

			AddHeight(-hideHeight);
			AddYPos(halfHideHeight);
		}
	}

	/// <summary>
	/// All three text setters share SetSystemFontTextToList, each with its own list.
	/// </summary>
	public void SetSubMissionText(int index, string text)
	{
		SetSystemFontTextToList(m_SubMissionTextList, index, text);
	}

	public void SetCurrentStateTitle(int index, string text)
	{
		SetSystemFontTextToList(m_CurrentStateTitleList, index, text);
	}

	public void SetCurrentStateValue(int index, string text)
	{
		SetSystemFontTextToList(m_CurrentStateValueList, index, text);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake ()
	{
		// 親初期化
		Initialize();
	}

	/// <summary>
	/// 開かれた時
	/// </summary>
	/// <param name="dialogInfo"></param>
	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		base.SetDialogInfo(dialogInfo);

		// Text styling is reset every time dialog info is set.
		Text.FontSize = 22;
		Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		Text.FontColor = Color.white;

		// ボタン
		ButtonRetire.SetActive(true);
		ButtonBack.SetActive(true);

		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

		QuestRetryData _retryData = gameManager.GetCurrentQuestRetryData();

		bool _isRetry = false;

		if (_retryData != null)
		{
			// Retry needs retry data that allows another attempt and whose limit type permits
			// quests; with no data, retry counts as not allowed.
			_isRetry = _retryData.canAgain && _retryData.CanAgainLimitType((int)QuestRetryData.AGAIN_TYPE.QUEST);
		}
		//クエスト中ポーズダイアログの再挑戦ボタン可否表示条件
		if (playerStatus.retryStatus != 1 || !_isRetry || (gameManager.IsCoop2P() || gameManager.IsNormalPvn()))
		{
			// Retry is grayed when the player's retry status is not 1, the check above failed, or
			// the game is 2P co-op or normal PvN; otherwise the button keeps its default state.
			if(ButtonRetry != null)
			{
				var QuestButtonRetry = ButtonRetry.GetComponent<EX2D_Button>();
				
				if (QuestButtonRetry != null)
				{
					Utils.SetButtonEnableWithGrayScale (QuestButtonRetry);
				}
			}
		}
	}

	/// <summary>
	/// リタイアボタンが押されたイベント
	/// </summary>
	/// <param name="button"></param>
	private void OnRetireButtonPressed(EX2D_Button button)
	{
		// 開いている時以外は押せない
		if (state == STATE_WAIT || state == STATE_OPEN)
		{
			// 1 marks retire and 0 marks back in the close result.
			Close(1);
		}
	}

	/// <summary>
	/// もどるボタンが押されたイベント
	/// </summary>
	/// <param name="button"></param>
	private void OnBackButtonPressed(EX2D_Button button)
	{
		// 開いている時以外は押せない
		if (state == STATE_WAIT || state == STATE_OPEN)
		{
			Close(0);
		}
	}

	/// <summary>
	/// 再挑戦ボタンが押されたイベント
	/// </summary>
	/// <param name="button"></param>
	private void OnRetryButtonPressed(EX2D_Button button)
	{
		// 開いている時以外は押せない
		if (state == STATE_WAIT || state == STATE_OPEN)
		{
			// The retry dialog is parented to this dialog and offset to z -30 relative to it.
			GameObject questRetryDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));

			RetryDialog dialog = questRetryDialog.GetComponent<RetryDialog>();

			// 親ダイアログの子要素に
			questRetryDialog.transform.parent = base.gameObject.transform;

			// 表示位置をずらす
			questRetryDialog.transform.localPosition = new Vector3(0.0f, 0.0f, -30.0f);

			dialog.Request();
		}
	}
}
