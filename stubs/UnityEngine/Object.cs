// Stands in for the Unity engine (UnityEngine.Object): a plain stand-in, not the engine.
// Unity's null rules: a destroyed object compares equal to null and is false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class Object
	{
		static int s_NextId;
		internal bool m_Destroyed;
		int m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_Id; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && !IsAlive(this);
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
			return o;
		}

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool ax = IsAlive(x), ay = IsAlive(y);
			if (!ax || !ay) return ax == ay;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		// Instantiate copies a GameObject with its children, components and their serialized field values.
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		// the copy is placed before its scripts wake
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			PlayerLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj)) return;
			PlayerLoop.DestroyNow(obj);
		}
		[Obsolete] public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		[Obsolete] public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject;
			if (g == null && target is Component c) g = c.gameObject;
			if (g != null) g.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in PlayerLoop.AllGameObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(g); continue; }
				foreach (Component c in g.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
			}
			// as Unity, an array of the type asked for (the game casts it: "FindObjectsOfType(typeof(MonoBehaviour)) as MonoBehaviour[]")
			if (!typeof(Object).IsAssignableFrom(type)) return found.ToArray();
			Object[] r = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(r);
			return r;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}
	}
}
