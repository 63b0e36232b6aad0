// Stands in for the Unity engine: messages sent to scripts by method name (a plain stand-in, not the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		// the methods of that name, from the most derived class up (private ones of base classes too)
		internal static MethodInfo[] Find(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
			found = l.ToArray();
			s_Cache[key] = found;
			return found;
		}

		// the method that takes the value (or any reference when the value is null), else the one that takes nothing;
		// a message of the loop (no value) goes only to a method that takes nothing; an int goes to a float too
		static MethodInfo Pick(Type type, string name, object arg, bool argGiven, bool loop = false)
		{
			MethodInfo noArg = null;
			foreach (MethodInfo m in Find(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (noArg == null) noArg = m; continue; }
				if (loop && !argGiven) continue;
				if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg) || arg is int && ps[0].ParameterType == typeof(float)) return m;
				if (!argGiven && ps[0].IsOptional) return m;
			}
			return noArg;
		}

		static object Invoke(Object target, MethodInfo m, object arg)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		internal static bool Call(MonoBehaviour mb, string name) { return Call(mb, name, null, false, true); }
		internal static bool Call(MonoBehaviour mb, string name, object arg) { return Call(mb, name, arg, true, true); }
		static bool Call(MonoBehaviour mb, string name, object arg, bool argGiven, bool loop)
		{
			MethodInfo m = Pick(mb.GetType(), name, arg, argGiven, loop);
			if (m == null) return false;
			object r = Invoke(mb, m, arg);
			// a message written as a coroutine (Start, OnEnable, ...) runs as one
			if (r is IEnumerator e && Object.IsAlive(mb)) Coroutines.Start(mb, e, null);
			return true;
		}

		internal static void CallStart(MonoBehaviour mb) { Call(mb, "Start"); }

		// StartCoroutine by name: a method that is no coroutine is called at once, as Unity does
		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object arg, out bool found)
		{
			MethodInfo m = Pick(mb.GetType(), name, arg, arg != null);
			found = m != null;
			if (m == null) return null;
			return Invoke(mb, m, arg) as IEnumerator;
		}

		// SendMessage: every script of the object that has the method gets it (disabled ones too)
		internal static bool Send(GameObject g, string name, object arg)
		{
			if (g == null || !g.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in g.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (Call(mb, name, arg, arg != null, false)) any = true;
			}
			return any;
		}
	}
}
