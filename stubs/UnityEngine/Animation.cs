// Stands in for the Unity engine (Animation, AnimationState, AnimationClip, AnimationEvent, AnimationCurve, Animator): a
// plain stand-in, not the engine. Nothing moves: a played clip reports isPlaying for its length (on the scaled time),
// then stops, and sends its events as its time passes them. A clip that the object does not hold (the project has no
// animation assets) is blank: length 0.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }


	public sealed class AnimationClip : Object
	{
		List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events = new List<AnimationEvent>(value); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time);
		}
	}

	// an event of a clip: when the clip's time passes it, the Animation sends functionName to its object's scripts, with
	// its stringParameter to a function that takes a string
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float time { get; set; }
	}

	public sealed class AnimationState : IEnumerable
	{
		internal Animation m_Animation;
		float m_StartTime, m_Speed = 1f, m_TimeAtStart;
		bool m_Enabled;
		// the clip's time up to which its events were sent, while they are due (from Play to the clip's end or a stop)
		float m_EventsSent;
		bool m_EventsDue;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation; this.clip = clip; this.name = name;
		}
		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		WrapMode Wrap { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Animation.wrapMode != WrapMode.Default ? m_Animation.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default; return w; } }
		bool Looping { get { WrapMode w = Wrap; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }

		public bool enabled
		{
			get { Settle(); return m_Enabled; }
			set { Settle(); if (value && !m_Enabled) { m_StartTime = Time.time; } m_Enabled = value; if (!value) m_EventsDue = false; }
		}
		public float speed
		{
			get { return m_Speed; }
			set { float t = time; m_Speed = value; time = t; }
		}
		public float time
		{
			get { Settle(); return m_Enabled ? m_TimeAtStart + (Time.time - m_StartTime) * m_Speed : m_TimeAtStart; }
			set { m_TimeAtStart = value; m_StartTime = Time.time; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		internal void Play() { m_TimeAtStart = m_Speed < 0f ? length : 0f; m_StartTime = Time.time; m_Enabled = true; m_EventsSent = -1f; m_EventsDue = true; }
		internal void Stop() { m_Enabled = false; m_TimeAtStart = 0f; m_EventsDue = false; }
		// the clip's events that its time has passed since the last frame (to its end, once it has ended); a looping clip
		// sends them once
		internal void SendEvents(GameObject target)
		{
			if (!m_EventsDue || clip == null) return;
			bool playing = enabled;
			float t = playing ? time : length;
			foreach (AnimationEvent e in clip.events)
				if (e.time > m_EventsSent && e.time <= t) Messages.Send(target, e.functionName, e.stringParameter);
			m_EventsSent = t;
			m_EventsDue = playing;
		}
		// a clip that does not loop stops at its end (and rewinds), as Unity's does
		void Settle()
		{
			if (!m_Enabled || Looping) return;
			float t = m_TimeAtStart + (Time.time - m_StartTime) * m_Speed;
			if ((m_Speed >= 0f && t >= length && Time.time > m_StartTime) || (m_Speed < 0f && t <= 0f)) { m_Enabled = false; m_TimeAtStart = 0f; }
		}
		internal bool Playing { get { return enabled; } }

		public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] List<AnimationState> m_States;
		// the clips this object holds, by state name (kept when copied)
		List<KeyValuePair<string, AnimationClip>> m_Clips = new List<KeyValuePair<string, AnimationClip>>();
		AnimationClip m_Clip;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && GetClip(value.name) == null) AddClip(value, value.name); } }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		// the Animations of the objects made from prefabs: each frame after Update, one that plays automatically starts
		// its clip once its object is active (a blank clip, of no length, has nothing to play), and each clip that
		// plays sends the events that its time passed
		static readonly List<Animation> s_Live = new List<Animation>();
		bool m_Started;
		internal static void Track(Animation animation) { s_Live.Add(animation); }
		internal static void RunEvents()
		{
			s_Live.RemoveAll(a => !IsAlive(a));
			foreach (Animation a in s_Live.ToArray())
			{
				if (!IsAlive(a) || !a.enabled || !a.m_GameObject.activeInHierarchy) continue;
				if (!a.m_Started)
				{
					a.m_Started = true;
					if (a.playAutomatically && a.m_Clip != null && a.m_Clip.length > 0f) a.Play();
				}
				foreach (AnimationState s in a.States.ToArray()) s.SendEvents(a.m_GameObject);
			}
		}

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (KeyValuePair<string, AnimationClip> p in m_Clips) m_States.Add(new AnimationState(this, p.Value, p.Key));
				}
				return m_States;
			}
		}
		AnimationState Find(string name)
		{
			foreach (AnimationState s in States) if (s.name == name) return s;
			return null;
		}
		// a state that a blank (placeholder) object was never given: a blank clip of that name
		AnimationState FindOrBlank(string name)
		{
			AnimationState s = Find(name);
			if (s != null || name == null) return s;
			AnimationClip c = new AnimationClip { name = name };
			AddClip(c, name);
			return Find(name);
		}

		public AnimationState this[string name] { get { return FindOrBlank(name); } }
		public bool isPlaying { get { foreach (AnimationState s in States) if (s.Playing) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.Playing; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = FindOrBlank(animation);
			if (s == null) return false;
			foreach (AnimationState o in States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Stop();
			s.Play();
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return Find(animation); }
		public void Stop() { foreach (AnimationState s in States) s.Stop(); }
		public void Stop(string name) { AnimationState s = Find(name); if (s != null) s.Stop(); }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.time = 0f; }

		public AnimationClip GetClip(string name)
		{
			foreach (KeyValuePair<string, AnimationClip> p in m_Clips) if (p.Key == name) return p.Value;
			return null;
		}
		public int GetClipCount() { return m_Clips.Count; }
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_Clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
			if (m_States != null) m_States.Add(new AnimationState(this, clip, newName));
		}
		public void RemoveClip(string clipName)
		{
			m_Clips.RemoveAll(p => p.Key == clipName);
			if (m_States != null) m_States.RemoveAll(s => s.name == clipName);
		}
		public void RemoveClip(AnimationClip clip)
		{
			m_Clips.RemoveAll(p => ReferenceEquals(p.Value, clip));
			if (m_States != null) m_States.RemoveAll(s => ReferenceEquals(s.clip, clip));
		}
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }
	}

	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys { get { return m_Keys.ToArray(); } set { m_Keys = new List<Keyframe>(value); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); } }
		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		// Hermite interpolation between keys, with their tangents
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) return 0f;
			Keyframe first = m_Keys[0], last = m_Keys[m_Keys.Count - 1];
			if (m_Keys.Count == 1) return first.value;
			if (time >= last.time) return last.value;
			if (time <= first.time) return first.value;
			int i = 1;
			while (i < m_Keys.Count - 1 && m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}

	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }


	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_Length, m_NormalizedTime;
		internal bool m_Loop;
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Name; }
		public int nameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return m_Loop; } }
	}
	public struct AnimationInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	// a state machine without its controller asset: Play keeps the state's name; a state of length 0 is at its end at once
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		int m_State;
		float m_StateStart;

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_State = stateNameHash; m_StateStart = Now; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_Length = 0f, m_NormalizedTime = 1f };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }
		public bool IsInTransition(int layerIndex) { return false; }

		public void SetTrigger(string name) { m_Bools[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Bools[id] = true; }
		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }
		public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }
		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

		public void Update(float deltaTime) { }
	}
}
