// Stands in for the Unity engine (Resources, AsyncOperation, TextAsset, PlayerPrefs): a plain stand-in, not the engine.
// The project has no assets: Resources.Load of a missing asset gives a blank placeholder (shared/parts.md):
// an 8x8 blank Texture2D, an empty AudioClip, an empty TextAsset, and for a prefab a blank GameObject.
// A file under Host.ResourcesPath with the asset's path (any extension) is read as a TextAsset or a texture; a text that
// the host says an asset holds (Host.AddText) is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction, IPolledYield
	{
		internal bool m_Done;
		internal float m_Progress;
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		bool IPolledYield.Done { get { return m_Done; } }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		// what the host says a prefab holds (Host.AddPrefab): it fills the blank prefab when it is loaded, and what the
		// host adds to it (Host.AddToPrefab) after that, whichever was said first
		static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<string, Action<GameObject>> s_Additions = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>();

		internal static void Clear() { s_Loaded.Clear(); s_Prefabs.Clear(); s_Additions.Clear(); s_Texts.Clear(); }
		internal static void AddText(string path, string text) { s_Texts[path] = text; }
		internal static void AddPrefab(string path, Action<GameObject> populate) { s_Prefabs[path] = populate; }
		internal static void AddToPrefab(string path, Action<GameObject> populate)
		{
			Action<GameObject> before;
			s_Additions.TryGetValue(path, out before);
			s_Additions[path] = before + populate;
		}

		public static Object Load(string path) { return Load(path, GuessType(path)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(Object)) type = GuessType(path);
			string key = type.FullName + ":" + path;
			Object o;
			if (s_Loaded.TryGetValue(key, out o) && Object.IsAlive(o)) return o;
			o = FromFile(path, type) ?? Blank(path, type);
			s_Loaded[key] = o;
			return o;
		}
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, GuessType(path)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.m_Asset = Load(path, type);
			r.m_Done = true;
			return r;
		}
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return (Object[])Array.CreateInstance(systemTypeInstance, 0); }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject g in PlayerLoop.AllGameObjects())
			{
				if (type.IsAssignableFrom(typeof(GameObject))) l.Add(g);
				else foreach (Component c in g.m_Components) if (type.IsInstanceOfType(c)) l.Add(c);
			}
			return l.ToArray();
		}
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			Object[] all = FindObjectsOfTypeAll(typeof(T));
			T[] r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }

		// an untyped load names no type: a text said by the host is a text asset, else the asset's folder tells (textures, text
		// data, sounds; else a prefab), and a voice's bundle (voice_NAME, SoundManager.MakeVoiceString) holds its clip
		static Type GuessType(string path)
		{
			if (s_Texts.ContainsKey(path)) return typeof(TextAsset);
			string p = path.Replace('\\', '/');
			string file = p.Substring(p.LastIndexOf('/') + 1);
			if (p.IndexOf("Textures/", StringComparison.OrdinalIgnoreCase) >= 0 || file.StartsWith("TX_", StringComparison.OrdinalIgnoreCase)) return typeof(Texture2D);
			if (p.StartsWith("JSON/", StringComparison.OrdinalIgnoreCase) || p.StartsWith("CSV/", StringComparison.OrdinalIgnoreCase) || p.EndsWith(".json", StringComparison.OrdinalIgnoreCase) || p.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) return typeof(TextAsset);
			if (p.StartsWith("Sound/", StringComparison.OrdinalIgnoreCase) || p.StartsWith("Sounds/", StringComparison.OrdinalIgnoreCase) || p.StartsWith("Audio/", StringComparison.OrdinalIgnoreCase) || file.StartsWith("voice_")) return typeof(AudioClip);
			return typeof(GameObject);
		}

		static Object FromFile(string path, Type type)
		{
			if (string.IsNullOrEmpty(Host.ResourcesPath) || !(type == typeof(TextAsset) || type == typeof(Texture2D) || type == typeof(Texture))) return null;
			string full = Path.Combine(Host.ResourcesPath, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string found = File.Exists(full) ? full : null;
			if (found == null)
				foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) { found = f; break; }
			if (found == null) return null;
			byte[] bytes = File.ReadAllBytes(found);
			Object o;
			if (type == typeof(TextAsset)) o = new TextAsset { m_Bytes = bytes };
			else { Texture2D t = new Texture2D(8, 8); t.LoadImage(bytes); o = t; }
			o.name = Path.GetFileNameWithoutExtension(path);
			return o;
		}

		static GameObject Prefab(string path, string name)
		{
			GameObject g = Placeholders.BlankPrefab(name);
			Action<GameObject> populate;
			if (s_Prefabs.TryGetValue(path, out populate)) populate(g);
			if (s_Additions.TryGetValue(path, out populate)) populate(g);
			return g;
		}

		static Object Blank(string path, Type type)
		{
			string name = path.Substring(path.Replace('\\', '/').LastIndexOf('/') + 1);
			if (type == typeof(GameObject)) return Prefab(path, name);
			string text;
			if (type == typeof(TextAsset)) return s_Texts.TryGetValue(path, out text) ? new TextAsset(text) { name = name } : new TextAsset { name = name };
			if (typeof(Component).IsAssignableFrom(type)) return Prefab(path, name).GetComponent(type);
			return Placeholders.BlankAsset(type, name);
		}
	}

	// PlayerPrefs: kept in a file (PlayerPrefs.txt) under Application.persistentDataPath, written at each change
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;

		internal static void Unload() { s_Values = null; }
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return s_Values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		static void Write()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values) lines.Add(Escape(p.Key) + "\t" + Escape(p.Value));
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, lines, Encoding.UTF8);
		}
		static void Set(string key, string value) { Values[key] = value; Write(); }

		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			// as Unity's, never null: a null default comes back empty
			return Values.TryGetValue(key, out v) && v[0] == 's' ? v.Substring(1) : defaultValue ?? "";
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) && v[0] == 'i' ? int.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
		public static void DeleteAll() { Values.Clear(); Write(); }
		public static void Save() { Write(); }
	}
}
