// Stands in for the Unity engine: the player loop (a plain stand-in, not the engine).
// One frame: Start (of scripts not started yet), Update, Invoke, coroutines, the animations' events, LateUpdate,
// WaitForEndOfFrame coroutines, delayed Destroy, then a scene change that was asked for.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static bool s_InFrame;

		internal static void Register(GameObject g) { s_GameObjects.Add(g); }
		internal static IEnumerable<GameObject> AllGameObjects() { return s_GameObjects.ToArray(); }
		internal static List<GameObject> Roots()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject g in s_GameObjects) if (g.transform.m_Parent == null) l.Add(g);
			return l;
		}

		internal static Component AddComponent(GameObject g, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: '" + type + "' is not a component type"); return null; }
			if (type == typeof(Transform)) return g.transform;
			if (type == typeof(RectTransform)) return g.transform as RectTransform ?? Transform.Replace(g, new RectTransform());
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && g.GetComponent(req) == null && !req.IsAbstract) AddComponent(g, req);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = g;
			g.m_Components.Add(c);
			if (g.m_IsPlaceholder) Placeholders.Fill(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !g.m_IsAsset)
			{
				s_Behaviours.Add(mb);
				if (g.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		// a component that is already on its object (Instantiate): join it to the loop
		internal static void Adopt(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Call(mb, "Awake");
			}
			if (mb.m_Enabled && Object.IsAlive(mb) && mb.m_GameObject.activeInHierarchy) Enable(mb);
		}
		static void Enable(MonoBehaviour mb)
		{
			if (!mb.m_Started) mb.m_StartPending = true;
			Messages.Call(mb, "OnEnable");
		}
		static void Disable(MonoBehaviour mb)
		{
			Messages.Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Enable(mb); else Disable(mb);
		}

		// runs a change to the active state or the parent, then sends Awake/OnEnable/OnDisable to what changed
		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> sub = new List<GameObject>(root.transform.Subtree());
			bool[] was = new bool[sub.Count];
			for (int i = 0; i < sub.Count; i++) was[i] = sub[i].activeInHierarchy;
			change();
			for (int i = 0; i < sub.Count; i++)
			{
				GameObject g = sub[i];
				if (g.m_Destroyed || g.m_IsAsset) continue;
				bool now = g.activeInHierarchy;
				if (now == was[i]) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (now) { if (g.activeInHierarchy) Wake(mb); }
					else
					{
						Coroutines.Stop(mb, co => true);
						if (mb.m_Awoken && mb.m_Enabled) Disable(mb);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!s_InFrame && t <= 0f) { DestroyNow(obj); return; }
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject g) DestroyGameObject(g);
			else if (obj is Component c) DestroyComponent(c, true);
			else obj.m_Destroyed = true;
		}

		// the objects whose destruction is under way: a Destroy of one of them from its own OnDestroy does nothing, as in Unity
		static readonly HashSet<GameObject> s_Destroying = new HashSet<GameObject>();

		static void DestroyGameObject(GameObject g)
		{
			if (g.m_Destroyed || !s_Destroying.Add(g)) return;
			bool active = g.activeInHierarchy;
			// the object's own components first, then its children, as in Unity (a manager's OnDestroy still finds its children)
			foreach (Component c in g.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
			foreach (Transform child in g.transform.m_Children.ToArray()) DestroyGameObject(child.m_GameObject);
			g.m_Destroyed = true;
			g.transform.m_Destroyed = true;
			if (g.transform.m_Parent != null) g.transform.m_Parent.m_Children.Remove(g.transform);
			s_GameObjects.Remove(g);
			s_Destroying.Remove(g);
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed || c is Transform) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.Stop(mb, co => true);
				Invokes.Cancel(mb, null);
				if (mb.m_Awoken && mb.m_Enabled && c.m_GameObject.activeInHierarchy) Disable(mb);
				if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			for (int round = 0; round < 100; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!mb.m_StartPending || mb.m_Started || !Runs(mb)) continue;
					mb.m_StartPending = false;
					mb.m_Started = true;
					any = true;
					Messages.CallStart(mb);
				}
				if (!any) return;
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && Runs(mb)) Messages.Call(mb, message);
		}

		internal static void Step(float deltaTime)
		{
			WWW.WaitForPending(deltaTime);
			Time.Advance(deltaTime);
			s_InFrame = true;
			try
			{
				RunStarts();
				Broadcast("FixedUpdate");
				Host.OnBeforeUpdate();
				Broadcast("Update");
				Invokes.Run();
				Coroutines.Run(false);
				Animation.RunEvents();
				RunStarts();
				Broadcast("LateUpdate");
				Coroutines.Run(true);
				DestroyDue();
			}
			finally { s_InFrame = false; }
			Application.FinishLoadIfAsked();
		}

		internal static void Quit() { Broadcast("OnApplicationQuit"); }

		// what is due goes before the frame ends, with what an OnDestroy destroys on the way (a manager's own children)
		static void DestroyDue()
		{
			int i;
			while ((i = s_PendingDestroy.FindIndex(d => d.Value <= Time.time)) >= 0)
			{
				Object o = s_PendingDestroy[i].Key;
				s_PendingDestroy.RemoveAt(i);
				DestroyNow(o);
			}
		}

		// a scene change: every root object not kept by DontDestroyOnLoad is destroyed
		internal static void DestroySceneObjects()
		{
			foreach (GameObject g in Roots())
				if (!g.m_DontDestroyOnLoad) DestroyNow(g);
		}

		internal static void Reset()
		{
			foreach (GameObject g in Roots()) DestroyNow(g);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			Coroutines.Clear();
			Invokes.Clear();
		}
	}
}
