/*
 * Keeps a list of IQuestEventReciever objects and forwards each EventData given to UpdateEvent to
 * every non-null receiver in the order they were added.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;

public class QuestEventMediator : MonoBehaviour 
{
	protected List<IQuestEventReciever> m_recieverList = new List<IQuestEventReciever>();

	public virtual void UpdateEvent(EventData data)
	{
		if(m_recieverList == null)
		{
			return;
		}

		// Count is read once before the loop, so a receiver added during dispatch is first
		// notified on the next event.
		var recieverSize = m_recieverList.Count;
		for(var i = 0; i < recieverSize; i++)
		{
			var reciever = m_recieverList[i];
			if(reciever == null)
			{
				continue;
			}
			m_recieverList[i].RecieveNotification(data);
		}
	}

	public void AddReciever(IQuestEventReciever reciever)
	{
		if(reciever == null)
		{
			return;
		}
		m_recieverList.Add(reciever);
	}

	public void RemoveReciver(IQuestEventReciever reciever)
	{
		if(reciever == null)
		{
			return;
		}
		m_recieverList.Remove(reciever);
	}
}
