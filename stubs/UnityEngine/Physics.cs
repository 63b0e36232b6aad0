// Stands in for the Unity engine (colliders, Physics, RaycastHit, LayerMask, Input, Touch): a plain stand-in, not the engine.
// There is no physics world: a raycast hits nothing, but for a ray from a point (the touch that ex2D's card cells cast
// where they are let go), which meets the nearest enabled collider box of an active object. Input reports the touches
// and mouse the host feeds (Host.Touches).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}
	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}
	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}
	public sealed class MeshCollider : Collider
	{
	}
	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
	}
	public sealed class InteractiveCloth : Cloth
	{
		public Vector3 randomAcceleration { get; set; }
		public float stretchingStiffness { get; set; } = 1f;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public sealed class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{

		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Hit(new Ray(origin, direction), out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float distance) { return false; }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return new RaycastHit[0]; }

		// the nearest collider box that the ray meets (at once when it starts inside), of the layers Unity casts by default
		static bool Hit(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject g in PlayerLoop.AllGameObjects())
			{
				if (!g.activeInHierarchy || g.layer == 2) continue;
				foreach (Component c in g.m_Components)
				{
					Collider collider = c as Collider;
					float d;
					if (collider == null || c.m_Destroyed || !collider.enabled || !Meets(ray, collider.bounds, out d) || (found && d >= hitInfo.distance)) continue;
					hitInfo = new RaycastHit { collider = collider, distance = d, point = ray.GetPoint(d) };
					found = true;
				}
			}
			return found;
		}

		static bool Meets(Ray ray, Bounds box, out float distance)
		{
			float near = 0f, far = float.MaxValue;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], min = box.min[i], max = box.max[i];
				if (Mathf.Abs(d) < 1e-6f)
				{
					if (o < min || o > max) return false;
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}

	// layers: the built-in ones, then the game's as they are first named
	[Serializable]
	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = s_Names.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_Names.Count < 8) s_Names.AddRange(new string[8 - s_Names.Count]);
			if (s_Names.Count >= 32) return -1;
			s_Names.Add(layerName);
			return s_Names.Count - 1;
		}
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }
	// no location device: Start fails
	public struct LocationInfo
	{
		public float latitude { get; set; }
		public float longitude { get; set; }
	}
	public sealed class LocationService
	{
		public LocationInfo lastData { get { return new LocationInfo(); } }
		LocationServiceStatus m_Status = LocationServiceStatus.Stopped;
		public LocationServiceStatus status { get { return m_Status; } }
		public void Start() { m_Status = LocationServiceStatus.Failed; }
		public void Start(float desiredAccuracyInMeters) { Start(); }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
		public void Stop() { m_Status = LocationServiceStatus.Stopped; }
	}


	public static class Input
	{
		static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
		static readonly LocationService s_Location = new LocationService();

		// the host's mouse buttons of this frame against the last one
		internal static void BeginFrame()
		{
			s_Down.Clear(); s_Up.Clear();
			foreach (int b in Host.MouseButtons) if (!s_Held.Contains(b)) s_Down.Add(b);
			foreach (int b in s_Held) if (!Host.MouseButtons.Contains(b)) s_Up.Add(b);
			s_Held.Clear();
			s_Held.UnionWith(Host.MouseButtons);
		}

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return Host.Touches.Count; } }
		public static Touch[] touches { get { return Host.Touches.ToArray(); } }
		public static Vector3 mousePosition { get { return Host.MousePosition; } }
		public static bool GetMouseButton(int button) { return s_Held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(button); }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static LocationService location { get { return s_Location; } }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
	// the player types on it what the host was given (Host.Type), else the text stays as opened; done at once
	public sealed class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }
		public bool wasCanceled { get { return false; } }
		public bool done { get { return true; } }
		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = Host.TakeTyped(text) }; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return Open(text); }
	}
}
