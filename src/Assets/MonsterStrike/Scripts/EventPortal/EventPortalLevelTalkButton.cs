/*
 * Shows one quest as a pressable row: Open stores the index, quest data and callback, sets the
 * title and decides on the new mark, and a background press passes the stored quest to that
 * callback.
 */
using UnityEngine;

public class EventPortalLevelTalkButton : MonoBehaviour
{
	[SerializeField]
	private SysFontText text_name;
	[SerializeField]
	private EX2D_Button obj_button_bg;
	[SerializeField]
	private GameObject newMark;
	private int index;
	private QuestDataForEventDungeon m_questData;
	private EventPortalLevelTalkButton.OnCloseCompleteDelegate onCloseCompleteDelegate;
	public delegate void OnCloseCompleteDelegate(QuestDataForEventDungeon questData);
	public int GetIndex()
	{
		return this.index;
	}
	public void Open(int _index, QuestDataForEventDungeon _quest_data, EventPortalLevelTalkButton.OnCloseCompleteDelegate handle, bool displayNew)
	{
		this.index = _index;
		this.m_questData = _quest_data;
		this.onCloseCompleteDelegate = handle;
		this.text_name.Text = _quest_data.title;
		// The new mark shows only when displayNew is set, the quest was never cleared and the
		// index is not -1; e.g. clearCount 0 at index 2 shows it.
		if (!displayNew)
		{
			this.newMark.SetActive(false);
		}
		else if (_quest_data.clearCount != 0 || this.index == -1)
		{
			this.newMark.SetActive(false);
		}
		else
		{
			this.newMark.SetActive(true);
		}
	}
	public void OnPressedBG(EX2D_Button button)
	{
		if (this.onCloseCompleteDelegate != null)
		{
			this.onCloseCompleteDelegate(this.m_questData);
		}
	}
}
