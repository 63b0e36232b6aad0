/*
 * Buffers raid battle commands in one FIFO queue per kind (party attack, enemy attack, death,
 * shout, new shout, coop start, coop attack, async). Producers call the Enque methods, and a
 * consumer polls with the Has and Deque methods. Order is kept only within a queue; nothing here
 * orders commands across queues. Initialize and ResetAllQue empty every queue, and
 * MergePartyAttackQue can collapse pending party attacks to one per member before they are
 * drained.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleQueue : MonoBehaviour
{
	public enum CommandType
	{
		PartyAttack,
		EnemyAttack,
		Shout,
		CoopQuiz,
		CoopAttack,
		Died,
		Continue,
		Logout,
		Login,
		Reconnect,
		CoopMemberStart,
		CoopMemberComplete,
		ClientReconnect,
		NewShout,
		Max
	}

	/// <summary>
	/// Base payload shared by every queue. skillType stays -1 unless the producer sets it.
	/// </summary>
	public class CommandData
	{
		public int type;
		public long memberID;
		public int data;
		public int skillType = -1;
	}

	public class CommandDataAttack : CommandData
	{
		public List<RaidDamageInfo> damage;
		public bool isQuizAnswerAttack;
	}

	public class CommandDataShout : CommandData
	{
		public int emoType;
	}

	public class CommandDataNewShout : CommandData
	{
		public int shoutID;
		public int shoutType;
	}

	public class CommandDataBool : CommandData
	{
		public bool isTrue;
	}

	public class CommandDataUser : CommandData
	{
		public int attr;
	}

	public class CommandDataCoopAttack : CommandData
	{
		public int damage;
		public int mode;
	}

	public class CommandDataLogin : CommandData
	{
		public long loginTime;
	}

	Queue<CommandData> m_asyncQue = new Queue<CommandData>();
	Queue<CommandData> m_partyAttackQue = new Queue<CommandData>();
	Queue<CommandData> m_enemyAttackQue = new Queue<CommandData>();
	Queue<CommandData> m_partyDieQue = new Queue<CommandData>();
	Queue<CommandData> m_shoutQue = new Queue<CommandData>();
	Queue<CommandData> m_coopStartQue = new Queue<CommandData>();
	Queue<CommandData> m_coopAttackQue = new Queue<CommandData>();
	Queue<CommandData> m_newShoutQue = new Queue<CommandData>();

	/// <summary>
	/// Returns a copy in queue order and leaves the queue itself untouched.
	/// </summary>
	public CommandData[] GetPartyAttackList()
	{
		return m_partyAttackQue.ToArray();
	}

	public void ClearPartyAttackQue()
	{
		m_partyAttackQue.Clear();
	}

	public void Initialize()
	{
		ResetAllQue();
	}

	public void ResetAllQue()
	{
		m_asyncQue.Clear();
		m_partyAttackQue.Clear();
		m_enemyAttackQue.Clear();
		m_partyDieQue.Clear();
		m_shoutQue.Clear();
		m_coopStartQue.Clear();
		m_coopAttackQue.Clear();
		m_newShoutQue.Clear();
	}

	public void ClearEnemyAttackData()
	{
		m_enemyAttackQue.Clear();
	}

	/// <summary>
	/// Drains the party attack queue and refills it with at most one command per memberID, in order
	/// of each member's first appearance. The kept object is the first one seen, so its type, data,
	/// skillType and isQuizAnswerAttack stay as they were, while later commands overwrite its
	/// damage entries slot by slot.
	/// </summary>
	public void MergePartyAttackQue()
	{
		List<CommandDataAttack> list = new List<CommandDataAttack>();
		while (m_partyAttackQue.Count > 0)
		{
			bool isNoList = true;
			// The cast holds because EnquePartyAttack only accepts CommandDataAttack.
			CommandDataAttack data = (CommandDataAttack)m_partyAttackQue.Dequeue();
			list.ForEach((CommandDataAttack tempData) =>
			{
				if (tempData.memberID == data.memberID)
				{
					isNoList = false;

					// Pads the kept list with placeholder entries when the newer list is longer.
					// For example, kept [a,b] and newer [c,d,e] gives one pad, then [c,d,e].
					int addCount = data.damage.Count - tempData.damage.Count;
					for (int i = 0; i < addCount; ++i)
					{
						RaidDamageInfo newData = new RaidDamageInfo();
						newData.type = 0;
						newData.attr = -1;
						newData.damage = 0;

						tempData.damage.Add(newData);
					}

					// A shorter newer list leaves the trailing old entries: kept [a,b,c] and newer
					// [d] gives [d,b,c].
					for (int i = 0; i < data.damage.Count; ++i)
					{
						tempData.damage[i] = data.damage[i];
					}
				}
			});

			if (isNoList)
			{
				list.Add(data);
			}
		}

		m_partyAttackQue.Clear();

		// Re-enqueues in list order, so members keep the order in which they first queued.
		list.ForEach((CommandDataAttack tempData) =>
		{
			m_partyAttackQue.Enqueue(tempData);
		});
	}

	public bool HasEnemyAttackCommand()
	{
		return false;
	}

	public bool HasCoopQuizStartCommnad()
	{
		return m_coopStartQue.Count > 0;
	}

	public bool HasCoopQuizAttackCommnad()
	{
		return m_coopAttackQue.Count > 0;
	}

	public bool HasPartyAttackCommand()
	{
		return m_partyAttackQue.Count > 0;
	}

	/// <summary>
	/// Every Deque method returns null on an empty queue instead of throwing, so callers can poll
	/// until they get null.
	/// </summary>
	public CommandData DequePartyAttackData()
	{
		if (m_partyAttackQue.Count > 0)
		{
			return m_partyAttackQue.Dequeue();
		}
		return null;
	}

	public CommandData DequeEnemyAttackData()
	{
		if (m_enemyAttackQue.Count > 0)
		{
			return m_enemyAttackQue.Dequeue();
		}
		return null;
	}

	public CommandData DequePartyDieData()
	{
		if (m_partyDieQue.Count > 0)
		{
			return m_partyDieQue.Dequeue();
		}
		return null;
	}

	public CommandData DequeShoutData()
	{
		if (m_shoutQue.Count > 0)
		{
			return m_shoutQue.Dequeue();
		}
		return null;
	}

	public CommandData DequeNewShoutData()
	{
		if (m_newShoutQue.Count > 0)
		{
			return m_newShoutQue.Dequeue();
		}
		return null;
	}
	public CommandData DequeAsyncData()
	{
		if (m_asyncQue.Count > 0)
		{
			return m_asyncQue.Dequeue();
		}
		return null;
	}

	public CommandData DequeCoopStartData()
	{
		if (m_coopStartQue.Count > 0)
		{
			return m_coopStartQue.Dequeue();
		}
		return null;
	}

	public CommandData DequeCoopAttackData()
	{
		if (m_coopAttackQue.Count > 0)
		{
			return m_coopAttackQue.Dequeue();
		}
		return null;
	}

	public void EnquePartyAttack(CommandDataAttack data)
	{
		m_partyAttackQue.Enqueue(data);
	}

	public void EnqueEnemyAttack(CommandData data)
	{
		m_enemyAttackQue.Enqueue(data);
	}

	public void EnquePartyDie(CommandData data)
	{
		m_partyDieQue.Enqueue(data);
	}

	public void EnqueShout(CommandDataShout data)
	{
		m_shoutQue.Enqueue(data);
	}

	public void EnqueAsync(CommandData data)
	{
		m_asyncQue.Enqueue(data);
	}

	public void EnqueCoopStartData(CommandData data)
	{
		m_coopStartQue.Enqueue(data);
	}

	public void EnqueCoopAttackData(CommandDataCoopAttack data)
	{
		m_coopAttackQue.Enqueue(data);
	}

	public void EnqueNewShout(CommandDataNewShout data)
	{
		m_newShoutQue.Enqueue(data);
	}
}
