/*
 * Stores a quest and a callback together, and when the button is pressed passes that quest to the
 * callback.
 */
using UnityEngine;


public class ClearDeckButton : MonoBehaviour
{
	private System.Action<QuestData> m_onPressDeleaget;
	private QuestData m_questData;
	public void SetQuestIdAndOnPressDelegate(QuestData questData ,System.Action<QuestData> _del)
	{
		m_onPressDeleaget = _del;
		m_questData = questData;
	}

	public void OnPressedButton(EX2D_Button button)
	{
		// A press before SetQuestIdAndOnPressDelegate, or with either value null, is ignored.
		if(m_onPressDeleaget != null && m_questData != null)
		{
			m_onPressDeleaget(m_questData);
		}
	}
}
