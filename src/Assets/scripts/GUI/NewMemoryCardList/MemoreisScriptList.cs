/*
 * Drives one row of a selectable list. The row is filled either by Open, from an index, id, type
 * and title, or by OpenNormal, from quest data that also decides whether the unread icon and new
 * mark show. Each open stores its callback and clears the other one, so a press on the background
 * reports the row's index to at most one listener. SetEventButtonImg can afterwards swap the
 * normal button image for a textured event image.
 */
using UnityEngine;

public class MemoreisScriptList : MonoBehaviour
{
	public delegate void OnCloseCompleteDelegate(int result);

	[SerializeField]
	private SysFontText m_text_name;
	[SerializeField]
	private EX2D_Button m_obj_button_bg;
	private int id;
	[SerializeField]
	private GameObject m_unReadIcon;
	[SerializeField]
	private GameObject m_newMark;
	private int type;
	private int index;
	private int onlyTalkFlg;
	[SerializeField]
	private GameObject m_buttonImageObj;
	[SerializeField]
	private Renderer m_eventButtonImageObj;
	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	private OnCloseCompleteDelegate onClosenormalCompleteDelegate;

	public int GetIndex()
	{
		return index;
	}

	public void Open(int _index, int _id, int _type, string _title, OnCloseCompleteDelegate handle)
	{
		id = _id;
		index = _index;
		type = _type;
		onCloseCompleteDelegate = handle;
		onClosenormalCompleteDelegate = null;
		m_text_name.Text = _title;
	}

	public void OpenNormal(int _index, QuestData _quest_data, OnCloseCompleteDelegate handle)
	{
		id = _quest_data.id4StepGen;
		index = _index;
		onClosenormalCompleteDelegate = handle;
		onCloseCompleteDelegate = null;
		m_text_name.Text = _quest_data.title;
		onlyTalkFlg = _quest_data.onlyTalkFlg;
		// States 4 and 3, and the index -1, count as read and hide both marks; any other state,
		// e.g. state 1 at index 2, shows them.
		if (_quest_data.state == 4 || _quest_data.state == 3 || index == -1)
		{
			SetReadIcon();
		}
		else
		{
			SetUnReadIcon();
		}
	}

	public void OnPressedBG(EX2D_Button button)
	{
		if (onClosenormalCompleteDelegate != null)
		{
			onClosenormalCompleteDelegate(index);
		}
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(index);
		}
	}

	public void SetButtonEnable(bool flag)
	{
		m_obj_button_bg.ButtonEnable = flag;
	}

	private void SetReadIcon()
	{
		SwitchReadIcon(false);
	}

	private void SetUnReadIcon()
	{
		SwitchReadIcon(true);
	}

	/// <summary>
	/// Both marks are optional fields and are toggled together; a missing one is skipped.
	/// </summary>
	private void SwitchReadIcon(bool _active)
	{
		if (m_unReadIcon != null)
		{
			m_unReadIcon.SetActive(_active);
		}
		if (m_newMark != null)
		{
			m_newMark.SetActive(_active);
		}
	}

	public void SetEventButtonImg(Texture2D texture, bool isShowTitleText)
	{
		m_buttonImageObj.SetActive(false);
		m_unReadIcon.SetActive(false);
		m_eventButtonImageObj.gameObject.SetActive(true);
		Utils.SetRendererMainTexture(m_eventButtonImageObj, texture, true);
		m_text_name.gameObject.SetActive(isShowTitleText);
	}
}
