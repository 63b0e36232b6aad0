// Stands in for the ex2D plug-in's sprite animation: clips of frames (an atlas and an index each, for a length of
// time), played on the player loop. Play keeps the clip and its time, Update moves the time on and sets the
// sprite's frame; a clip that is not Loop or PingPong stops at its end. A clip of no frames (the blank one that a
// missing prefab holds) stops at once.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
	[System.Serializable]
	public class FrameInfo
	{
		public exAtlas atlas;
		public int index;
		public float length;
	}

	public WrapMode wrapMode = WrapMode.Once;
	public List<FrameInfo> frameInfos = new List<FrameInfo>();

	public float length
	{
		get
		{
			float l = 0f;
			foreach(FrameInfo f in frameInfos) l += f.length;
			return l;
		}
	}

	// the frame at a time of the clip
	public FrameInfo GetFrame(float time)
	{
		float t = 0f;
		foreach(FrameInfo f in frameInfos)
		{
			t += f.length;
			if(time < t) return f;
		}
		return frameInfos.Count > 0 ? frameInfos[frameInfos.Count - 1] : null;
	}
}

public class exSpriteAnimState
{
	public string name;
	public exSpriteAnimClip clip;
	public float time;

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		this.clip = clip;
		name = clip.name;
	}
}

public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically = true;

	exSpriteAnimState curAnimation;
	bool playing;

	void Start()
	{
		if(playAutomatically) PlayDefault();
	}

	void Update()
	{
		if(!playing || curAnimation == null) return;
		curAnimation.time += Time.deltaTime;
		exSpriteAnimClip clip = curAnimation.clip;
		float length = clip.length;
		float time = curAnimation.time;
		if(time >= length)
		{
			if(clip.wrapMode == WrapMode.Loop && length > 0f) time %= length;
			else if(clip.wrapMode == WrapMode.PingPong && length > 0f) time = Mathf.PingPong(time, length);
			else
			{
				ApplyFrame(clip.GetFrame(length));
				playing = false;
				return;
			}
		}
		ApplyFrame(clip.GetFrame(time));
	}

	exSpriteAnimClip GetClip(string name)
	{
		if(defaultAnimation != null && defaultAnimation.name == name) return defaultAnimation;
		foreach(exSpriteAnimClip clip in animations)
		{
			if(clip != null && clip.name == name) return clip;
		}
		return null;
	}

	public void Play(string name)
	{
		exSpriteAnimClip clip = GetClip(name);
		if(clip == null) return;
		curAnimation = new exSpriteAnimState(clip);
		playing = true;
		ApplyFrame(clip.GetFrame(0f));
	}

	public void PlayDefault()
	{
		if(defaultAnimation != null) Play(defaultAnimation.name);
	}

	public void Stop()
	{
		curAnimation = null;
		playing = false;
	}

	public bool IsPlaying(string name)
	{
		return playing && curAnimation != null && (string.IsNullOrEmpty(name) || curAnimation.name == name);
	}

	public exSpriteAnimState GetCurrentAnimation()
	{
		return curAnimation;
	}

	// shows a frame of a clip without playing it
	public void SetFrame(string name, int index)
	{
		exSpriteAnimClip clip = GetClip(name);
		if(clip == null) return;
		curAnimation = new exSpriteAnimState(clip);
		playing = false;
		float time = 0f;
		for(int i = 0; i < index && i < clip.frameInfos.Count; i++) time += clip.frameInfos[i].length;
		curAnimation.time = time;
		if(index >= 0 && index < clip.frameInfos.Count) ApplyFrame(clip.frameInfos[index]);
	}

	void ApplyFrame(exSpriteAnimClip.FrameInfo frame)
	{
		if(frame == null) return;
		exSprite sprite = GetComponent<exSprite>();
		if(sprite != null) sprite.SetSprite(frame.atlas, frame.index);
	}
}
