// Stands in for the Unity engine: coroutines, yield instructions and Invoke (a plain stand-in, not the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// something a coroutine waits on until it is done (WWW, AsyncOperation)
	internal interface IPolledYield { bool Done { get; } }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Finished;
		internal Coroutine m_Waiting;      // the coroutine that waits for this one to end
		internal object m_Wait;             // what this one waits on
		internal float m_WaitUntil;
		internal int m_WaitFrame;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_All.Add(c);
			Resume(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_All.ToArray())
				if (ReferenceEquals(c.m_Owner, owner) && which(c)) Finish(c, false);
		}

		internal static void Clear() { s_All.Clear(); }

		static void Finish(Coroutine c, bool resumeWaiting)
		{
			if (c.m_Finished) return;
			c.m_Finished = true;
			s_All.Remove(c);
			Coroutine w = c.m_Waiting;
			c.m_Waiting = null;
			if (resumeWaiting && w != null && !w.m_Finished) Resume(w);
		}

		// runs the routine to its next yield and notes what it waits on
		static void Resume(Coroutine c)
		{
			c.m_Wait = null;
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e, c.m_Owner);
				c.m_Finished = true;
				s_All.Remove(c);
				return;
			}
			if (c.m_Finished) return;
			if (!more) { Finish(c, true); return; }
			object y = c.m_Routine.Current;
			c.m_WaitFrame = Time.frameCount;
			if (y is WaitForSeconds ws) { c.m_Wait = y; c.m_WaitUntil = Time.time + ws.m_Seconds; }
			else if (y is Coroutine inner)
			{
				if (inner.m_Finished) { c.m_Wait = null; return; }
				inner.m_Waiting = c;
				c.m_Wait = inner;
			}
			else if (y is IEnumerator nested)
			{
				Coroutine child = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
				c.m_Wait = child;
				child.m_Waiting = c;
				s_All.Add(child);
				Resume(child);
			}
			else c.m_Wait = y;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return false;
			if (c.m_WaitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil;
			if (w is IPolledYield p) return p.Done;
			return true;
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Finished || !Ready(c, endOfFrame)) continue;
				if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c, false); continue; }
				Resume(c);
			}
		}
	}

	internal static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string name; public float due; public float rate; }
		static readonly List<Entry> s_All = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			s_All.Add(new Entry { owner = owner, name = name, due = Time.time + time, rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string name)
		{
			s_All.RemoveAll(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_All.Exists(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
		}
		internal static void Clear() { s_All.Clear(); }

		internal static void Run()
		{
			foreach (Entry e in s_All.ToArray())
			{
				if (e.due > Time.time || !s_All.Contains(e)) continue;
				if (!Object.IsAlive(e.owner)) { s_All.Remove(e); continue; }
				if (e.rate > 0f) e.due += e.rate; else s_All.Remove(e);
				if (!e.owner.m_GameObject.activeInHierarchy) continue;
				MethodInfo[] ms = Messages.Find(e.owner.GetType(), e.name);
				MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); continue; }
				try { m.Invoke(e.owner, null); }
				catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, e.owner); }
			}
		}
	}
}
