using UnityEngine;
using System;

/// <summary>
/// レイドクエスト選択UIのレベルボタン.
/// 通常表示(タイトル・説明・難易度)とサブミッション表示を切り替える.
/// </summary>
public class RaidAreaLevelButtonNew : MonoBehaviour
{
	private const string SUBMISSION_ICON_FRAME = "icon_subquest_frame_s";
	private const string SUBMISSION_ICON_CLEAR = "icon_subquest_s";

	/// <summary>ボタン.</summary>
	[SerializeField]	private EX2D_Button m_Button = null;
	/// <summary>通常表示のルート.</summary>
	[SerializeField]	private GameObject m_MainInfoRoot = null;
	/// <summary>タイトル.</summary>
	[SerializeField]	private SysFontText m_TitleText = null;
	/// <summary>説明.</summary>
	[SerializeField]	private SysFontText m_CommentText = null;
	/// <summary>難易度.</summary>
	[SerializeField]	private SysFontText m_DifficultyText = null;
	/// <summary>サブミッション表示のルート.</summary>
	[SerializeField]	private GameObject m_SubMissionRoot = null;
	/// <summary>サブミッションの条件.</summary>
	[SerializeField]	private SysFontText[] m_SubMissionTextList = new SysFontText[0];
	/// <summary>サブミッションの達成アイコン.</summary>
	[SerializeField]	private exSprite[] m_SubMissionIconList = new exSprite[0];

	private QuestData m_QuestData = null;
	private Action<int> m_OnSelect = null;

	/// <summary>
	/// 表示するクエストを設定する.
	/// </summary>
	/// <param name="labelDif">表示する難易度(-1は表示しない).</param>
	/// <param name="questData">クエスト.</param>
	/// <param name="onSelect">選ばれた時の処理(クエストID).</param>
	public void SetData(int labelDif, QuestData questData, Action<int> onSelect)
	{
		m_QuestData = questData;
		m_OnSelect = onSelect;

		m_TitleText.Text = questData.title;
		m_CommentText.Text = questData.text;
		m_DifficultyText.gameObject.SetActive(labelDif >= 0);
		m_DifficultyText.Text = "★ " + labelDif.ToString();

		// HasSubMission reads m_QuestData, so m_QuestData has to be set above before this check.
		if (HasSubMission())
		{
			SubMissionData[] subMissionList = questData.subMissionDataList;
			// Stops at the shortest of the three arrays. Rows past the quest's submission count
			// are not touched and keep whatever they showed before.
			for (int i = 0; i < subMissionList.Length && i < m_SubMissionTextList.Length && i < m_SubMissionIconList.Length; ++i)
			{
				m_SubMissionTextList[i].Text = Utils.IgnoreNewLineSymbol(subMissionList[i].conditionText);
				// A clearFlag of 0 or below shows the frame icon. Any positive value shows the
				// clear icon.
				Utils.ReplaceSpriteByName(m_SubMissionIconList[i], (subMissionList[i].clearFlag <= 0) ? SUBMISSION_ICON_FRAME : SUBMISSION_ICON_CLEAR, false, true);
			}
		}
		// New data always opens in the normal view.
		ChangeView(false);
	}

	/// <summary>サブミッションがあるか.</summary>
	public bool HasSubMission()
	{
		return m_QuestData != null && m_QuestData.isExistSubMission;
	}

	/// <summary>通常表示とサブミッション表示の切り替え.</summary>
	public void ChangeView(bool isShowSubMission)
	{
		// A request for the submission view is ignored when the quest has no submissions.
		bool isSubMission = isShowSubMission && HasSubMission();
		m_MainInfoRoot.SetActive(!isSubMission);
		m_SubMissionRoot.SetActive(isSubMission);
	}

	public void EnableTouch()
	{
		m_Button.ButtonEnable = true;
	}

	public void DisableTouch()
	{
		m_Button.ButtonEnable = false;
	}

	/// <summary>
	/// m_OnSelect is only set by SetData, together with m_QuestData, so the quest is present
	/// whenever the callback is.
	/// </summary>
	private void OnClick(EX2D_Button button)
	{
		if (m_OnSelect != null)
		{
			m_OnSelect(m_QuestData.id);
		}
	}
}
