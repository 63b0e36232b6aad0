/*
 * Shows the quest-end status as title and value texts written by index into two parallel arrays,
 * makes the OK button visible when dialog info is set, and closes with a yes result when OK is
 * pressed.
 */
using UnityEngine;

/// <summary>
/// クエスト終了時のステータス。
/// </summary>
public class ResultQuestStatusDialog : DialogBase
{
	#region UI参照
	[SerializeField] protected GameObject ButtonOK;
	[SerializeField] private GameObject m_CurrentStates;
	[SerializeField] private SysFontText[] m_CurrentStateTitleList;
	[SerializeField] private SysFontText[] m_CurrentStateValueList;
	[SerializeField] private float m_HeaderHeight;
	[SerializeField] private float m_CurrentStatesHeight;
	[SerializeField] private float m_SubMissionHeight;
	#endregion

	/// <summary>
	/// A title and the value at the same index form one status row.
	/// </summary>
	public void SetCurrentStateTitle(int index, string text)
	{
		SetSystemFontTextToList(m_CurrentStateTitleList, index, text);
	}

	public void SetCurrentStateValue(int index, string text)
	{
		SetSystemFontTextToList(m_CurrentStateValueList, index, text);
	}
	
	void Awake()
	{
		Initialize();
	}

	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		base.SetDialogInfo(dialogInfo);

		// Base setup runs first, then the OK button is made visible.
		ButtonOK.SetActive(true);
	}

	private void OnOKPressed (EX2D_Button button)
	{
		// Presses in any other state are ignored, so the dialog closes only from the wait or init
		// state.
		if (state == STATE_WAIT || state == STATE_INIT)
		{
			Close(DialogManager.RESULT_YES);
		}
	}
}
