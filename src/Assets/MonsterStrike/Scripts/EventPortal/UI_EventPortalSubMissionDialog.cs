/*
 * Shows a quest's sub-mission conditions in a popup. Open registers the dialog with the dialog
 * manager, parents it under the GUI controller, fills one text per sub-mission, grows the window
 * and disables swiping. Close shrinks the window, and when that tween ends, OnCompleteCloseWindow
 * unregisters and destroys the dialog and re-enables swiping.
 */
using System;
using System.Collections;
using UnityEngine;

public class EventPortalSubMissionDialog : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_title;
	[SerializeField]
	private SysFontText[] m_conditionTextList;
	[SerializeField]
	private GameObject m_window;
	public void Open(QuestDataForEventDungeon questData)
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(base.gameObject);
		}
		base.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
		base.transform.localPosition = new Vector3(0f, 0f, -500f);
		SysFontText[] array = this.m_conditionTextList;
		// Every condition text is hidden first, so only slots that get a sub-mission are shown.
		for (int i = 0; i < array.Length; i++)
		{
			SysFontText sysFontText = array[i];
			sysFontText.gameObject.SetActive(false);
		}
		SubMissionData[] subMissionDataList = questData.subMissionDataList;
		if (subMissionDataList != null && subMissionDataList.Length > 0)
		{
			int num = subMissionDataList.Length;
			int num2 = 0;
			while (num2 < num)
			{
				SubMissionData subMissionData = subMissionDataList[num2];
				string text = subMissionData.conditionText;
				// Slots are matched by position, so m_conditionTextList needs at least as many
				// entries as there are sub-missions.
				SysFontText sysFontText2 = this.m_conditionTextList[num2];
				// Each line gets a bullet prefix and has every "@@" marker removed.
				sysFontText2.Text = "・" + text.Replace("@@", string.Empty);
				sysFontText2.gameObject.SetActive(true);
				num2++;
			}
		}
		this.m_title.Text = questData.title + " " + GameString.GetString("SUBMISSION_LABEL");
		GameObject window = this.m_window;
		if (window != null)
		{
			// The window starts at zero height and grows to full height over 0.3 seconds.
			this.m_window.transform.localScale = new Vector3(1f, 0f, 1f);
			Hashtable args = iTween.Hash(new object[]
			{
				"y",
				1f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeInOutQuad,
				"time",
				0.3f
			});
			iTween.ScaleTo(window, args);
		}
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
	}
	public void Close()
	{
		GameObject window = this.m_window;
		if (window != null)
		{
			// The oncomplete string must match OnCompleteCloseWindow, which iTween calls on this
			// object once the shrink ends.
			iTween.ScaleTo(window, iTween.Hash(new object[]
			{
				"scale",
				Vector3.zero,
				"islocal",
				true,
				"time",
				0.2f,
				"oncomplete",
				"OnCompleteCloseWindow",
				"oncompletetarget",
				base.gameObject
			}));
		}
	}
	public void OnCompleteCloseWindow()
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(base.gameObject);
		}
		UnityEngine.Object.Destroy(base.gameObject);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
	}
	public void OnClickButtonOK(EX2D_Button button)
	{
		this.Close();
	}
}
