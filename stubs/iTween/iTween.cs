// Stands in for the iTween plug-in, written from the calls that src/ makes.
// Each call adds an iTween component to its GameObject; the player loop's Update runs it: after its delay it takes
// its start values, calls onstart, and each frame sets the eased value (move, scale, rotate, colour, value, shake,
// punch) and calls onupdate, then at its end sets the end value and calls oncomplete (or loops, or ping-pongs).
// The callbacks are sent with SendMessage to their target (onXtarget, else the tweened GameObject) with onXparams
// (a value tween's onupdate gets the value); a delegate given instead of a method name is called. Keys are read
// without regard to case. absoluteapply / absolutecomplete: a tween that is stopped early still sets its end value /
// still calls oncomplete, when its component goes (at the frame's end), not within the Stop call. A new tween of a kind
// (move, scale, ...) stops the running one of that kind on the object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum ValueKind { Float, Int, Vector2, Vector3, Color, Rect }

	static readonly List<iTween> tweens = new List<iTween>();

	public string _name;
	public float delay;
	public bool isPaused;

	string type;
	string method;
	Hashtable args;
	float time;
	EaseType easeType;
	LoopType loopType;
	bool isLocal;
	bool ignoreTimeScale;
	bool absoluteApply;
	bool absoluteComplete;
	bool completeOnDestroy;

	bool isRunning;
	bool isDisposed;
	bool reverse;
	float runningTime;
	float delayLeft;

	Vector4 from;
	Vector4 to;
	ValueKind valueKind;
	Vector3[] path;
	List<Renderer> renderers;
	List<Color> colorsFrom;
	List<Color> colorsTo;
	string colorName;

	//---- the calls ----

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(args.Length / 2);
		if(args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for(int i = 0; i < args.Length - 1; i += 2)
		{
			hashTable.Add(args[i], args[i + 1]);
		}
		return hashTable;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, "move", "from"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
	public static void RotateAdd(GameObject target, Vector3 amount, float time) { RotateAdd(target, Hash("amount", amount, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }

	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, args, "color", "from"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "fade"); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }

	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }

	// every tween in the scene
	public static void Stop()
	{
		foreach(iTween item in All()) item.StopTween();
	}

	// every tween of a kind ("move", "MoveTo", ...) in the scene
	public static void Stop(string type)
	{
		foreach(iTween item in All())
		{
			if(item.IsType(type)) item.StopTween();
		}
	}

	public static void Stop(GameObject target)
	{
		foreach(iTween item in On(target)) item.StopTween();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if(!includechildren) return;
		foreach(Transform child in target.transform) Stop(child.gameObject, true);
	}

	public static void Stop(GameObject target, string type)
	{
		foreach(iTween item in On(target))
		{
			if(item.IsType(type)) item.StopTween();
		}
	}

	public static void StopByName(string name)
	{
		foreach(iTween item in All())
		{
			if(item._name == name) item.StopTween();
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach(iTween item in On(target))
		{
			if(item._name == name) item.StopTween();
		}
	}

	// sets every tween of the object to its end at once, as if its time had run out
	public static void Complete(GameObject target)
	{
		foreach(iTween item in On(target))
		{
			if(!item.isRunning) item.TweenStart();
			item.Apply(item.reverse ? 0f : 1f);
			item.CallBack("onupdate");
			item.Dispose();
			item.CallBack("oncomplete");
		}
	}

	public static void Pause(GameObject target, bool includechildren)
	{
		foreach(iTween item in On(target)) item.isPaused = true;
		if(!includechildren) return;
		foreach(Transform child in target.transform) Pause(child.gameObject, true);
	}

	public static void Resume(GameObject target, bool includechildren)
	{
		foreach(iTween item in On(target)) item.isPaused = false;
		if(!includechildren) return;
		foreach(Transform child in target.transform) Resume(child.gameObject, true);
	}

	public static void Resume(GameObject target, string type, bool includechildren)
	{
		foreach(iTween item in On(target))
		{
			if(item.IsType(type)) item.isPaused = false;
		}
		if(!includechildren) return;
		foreach(Transform child in target.transform) Resume(child.gameObject, type, true);
	}

	// plays the tween again from its start
	public void Restart()
	{
		runningTime = 0f;
		reverse = false;
		if(delay > 0f)
		{
			isRunning = false;
			delayLeft = delay;
		}
		else if(isRunning)
		{
			Apply(0f);
		}
	}

	//---- set-up ----

	// the tweens that run in the scene
	static List<iTween> All()
	{
		tweens.RemoveAll(t => t == null || t.isDisposed);
		return new List<iTween>(tweens);
	}

	// the tweens that run on an object
	static List<iTween> On(GameObject target)
	{
		List<iTween> list = new List<iTween>(target.GetComponents<iTween>());
		list.RemoveAll(t => t.isDisposed || t.args == null);
		return list;
	}

	// a kind as the callers name it: "move", "scale", "value", "MoveTo", "ShakePosition", ...
	bool IsType(string name)
	{
		return (type + method).StartsWith(name.ToLowerInvariant());
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if(target == null || args == null) return;
		Hashtable clean = new Hashtable();
		foreach(DictionaryEntry e in args)
		{
			clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.Init(type, method, clean);
	}

	void Init(string type, string method, Hashtable args)
	{
		this.type = type;
		this.method = method;
		this.args = args;
		_name = args.Contains("name") ? (string)args["name"] : null;
		time = Num("time", 1f);
		delay = Num("delay", 0f);
		easeType = (EaseType)Enumerated(typeof(EaseType), "easetype", EaseType.easeOutExpo);
		loopType = (LoopType)Enumerated(typeof(LoopType), "looptype", LoopType.none);
		isLocal = Flag("islocal", false);
		ignoreTimeScale = Flag("ignoretimescale", false);
		absoluteApply = Flag("absoluteapply", false);
		absoluteComplete = Flag("absolutecomplete", false);
		tweens.Add(this);
	}

	float Num(string key, float def)
	{
		object v = args[key];
		if(v == null) return def;
		return Convert.ToSingle(v);
	}

	bool Flag(string key, bool def)
	{
		object v = args[key];
		return v == null ? def : Convert.ToBoolean(v);
	}

	object Enumerated(Type enumType, string key, object def)
	{
		object v = args[key];
		if(v == null) return def;
		if(v.GetType() == enumType) return v;
		try
		{
			return Enum.Parse(enumType, v.ToString(), true);
		}
		catch(ArgumentException)
		{
			return def;
		}
	}

	// a Vector3 given under the key (or a Transform's), with x, y, z given alone put over the default
	Vector3 Vec(string key, Vector3 def, Func<Transform, Vector3> ofTransform)
	{
		Vector3 v = def;
		object o = args[key];
		if(o is Vector3) v = (Vector3)o;
		else if(o is Vector2) { Vector2 v2 = (Vector2)o; v = new Vector3(v2.x, v2.y, v.z); }
		else if(o is Transform) v = ofTransform((Transform)o);
		if(args.Contains("x")) v.x = Num("x", 0f);
		if(args.Contains("y")) v.y = Num("y", 0f);
		if(args.Contains("z")) v.z = Num("z", 0f);
		return v;
	}

	//---- the player loop ----

	// (an iTween that no call launched has no arguments and does nothing)
	void Start()
	{
		if(isDisposed || args == null) return;
		delayLeft = delay;
		if(delayLeft <= 0f) TweenStart();
	}

	void Update()
	{
		if(isPaused || isDisposed || args == null) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if(!isRunning)
		{
			delayLeft -= dt;
			if(delayLeft <= 0f) TweenStart();
			return;
		}
		runningTime += dt;
		if(runningTime >= time)
		{
			TweenComplete();
			return;
		}
		float percentage = runningTime / time;
		Apply(reverse ? 1f - percentage : percentage);
		CallBack("onupdate");
	}

	void OnDestroy()
	{
		tweens.Remove(this);
		if(completeOnDestroy) CallBack("oncomplete");
	}

	void TweenStart()
	{
		if(isRunning) return;
		GenerateTargets();
		if(args.Contains("speed"))
		{
			float distance = type == "move" && path != null ? PathLength() : Vector3.Distance(V3(from), V3(to));
			time = distance / Num("speed", 1f);
		}
		CallBack("onstart");
		ConflictCheck();
		runningTime = 0f;
		isRunning = true;
		if(method == "from") Apply(0f);
	}

	void TweenComplete()
	{
		Apply(reverse ? 0f : 1f);
		CallBack("onupdate");
		if(loopType == LoopType.none)
		{
			Dispose();
		}
		else
		{
			runningTime = 0f;
			if(loopType == LoopType.pingPong) reverse = !reverse;
			else Apply(0f);
		}
		CallBack("oncomplete");
	}

	void StopTween()
	{
		if(absoluteApply)
		{
			if(!isRunning) GenerateTargets();
			Apply(reverse ? 0f : 1f);
		}
		Dispose();
		completeOnDestroy = absoluteComplete;
	}

	void Dispose()
	{
		tweens.Remove(this);
		isRunning = false;
		isDisposed = true;
		Destroy(this);
	}

	// a new tween of a kind stops the one that runs on the object (value tweens run side by side)
	void ConflictCheck()
	{
		if(type == "value") return;
		foreach(iTween item in GetComponents<iTween>())
		{
			if(item == this || !item.isRunning || item.type != type) continue;
			item.Dispose();
		}
	}

	void CallBack(string callbackType)
	{
		object callback = args[callbackType];
		if(callback == null) return;
		object param = args[callbackType + "params"];
		if(callbackType == "onupdate" && type == "value") param = CurrentValue();
		Delegate d = callback as Delegate;
		if(d != null)
		{
			d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? new object[0] : new object[] { param });
			return;
		}
		GameObject target = args[callbackType + "target"] as GameObject;
		if((object)target == null) target = gameObject;
		if(target == null) return;
		target.SendMessage(callback.ToString(), param, SendMessageOptions.DontRequireReceiver);
	}

	//---- start and end values ----

	void GenerateTargets()
	{
		Transform t = transform;
		switch(type)
		{
		case "move":
			Vector3 position = isLocal ? t.localPosition : t.position;
			from = V4(position);
			if(args["path"] != null)
			{
				GeneratePath(position);
				break;
			}
			if(method == "add") to = V4(position + Vec("amount", Vector3.zero, x => x.position));
			else if(method == "by") to = V4(position + (isLocal ? t.localRotation : t.rotation) * Vec("amount", Vector3.zero, x => x.position));
			else to = V4(Vec("position", position, x => isLocal ? x.localPosition : x.position));
			if(method == "from") Swap();
			break;
		case "scale":
			from = V4(t.localScale);
			to = V4(Vec("scale", t.localScale, x => x.localScale));
			if(method == "from") Swap();
			break;
		case "rotate":
			Vector3 angles = isLocal ? t.localEulerAngles : t.eulerAngles;
			from = V4(angles);
			if(method == "add") to = V4(angles + Vec("amount", Vector3.zero, x => x.eulerAngles));
			else if(method == "by") to = V4(angles + Vec("amount", Vector3.zero, x => x.eulerAngles) * 360f);
			else
			{
				// the shorter way round
				Vector3 r = Vec("rotation", angles, x => isLocal ? x.localEulerAngles : x.eulerAngles);
				to = new Vector4(angles.x + Mathf.DeltaAngle(angles.x, r.x), angles.y + Mathf.DeltaAngle(angles.y, r.y), angles.z + Mathf.DeltaAngle(angles.z, r.z), 0f);
			}
			break;
		case "shake":
		case "punch":
			from = V4(method == "position" ? (isLocal ? t.localPosition : t.position) : method == "rotation" ? (isLocal ? t.localEulerAngles : t.eulerAngles) : t.localScale);
			to = V4(Vec("amount", Vector3.zero, x => x.position));
			break;
		case "color":
			GenerateColors();
			break;
		case "value":
			GenerateValues();
			break;
		}
	}

	void Swap()
	{
		Vector4 tmp = from;
		from = to;
		to = tmp;
	}

	void GeneratePath(Vector3 position)
	{
		List<Vector3> points = new List<Vector3>();
		if(Flag("movetopath", true)) points.Add(position);
		object p = args["path"];
		if(p is Vector3[])
		{
			points.AddRange((Vector3[])p);
		}
		else if(p is Transform[])
		{
			foreach(Transform tr in (Transform[])p) points.Add(isLocal ? tr.localPosition : tr.position);
		}
		path = points.ToArray();
		to = V4(path[path.Length - 1]);
	}

	void GenerateColors()
	{
		colorName = args["namedcolorvalue"] != null ? args["namedcolorvalue"].ToString() : "_Color";
		renderers = new List<Renderer>(Flag("includechildren", true) ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>());
		colorsFrom = new List<Color>();
		colorsTo = new List<Color>();
		foreach(Renderer r in renderers)
		{
			Color c = r.material.GetColor(colorName);
			Color target = c;
			if(method == "fade")
			{
				target.a = args.Contains("alpha") ? Num("alpha", c.a) : Num("amount", c.a);
			}
			else
			{
				if(args["color"] is Color) target = (Color)args["color"];
				if(args.Contains("r")) target.r = Num("r", 0f);
				if(args.Contains("g")) target.g = Num("g", 0f);
				if(args.Contains("b")) target.b = Num("b", 0f);
				if(args.Contains("a")) target.a = Num("a", 0f);
			}
			colorsFrom.Add(method == "from" ? target : c);
			colorsTo.Add(method == "from" ? c : target);
		}
	}

	void GenerateValues()
	{
		from = ToVector(args["from"], out valueKind);
		ValueKind kind;
		to = ToVector(args["to"], out kind);
		// an int only from an int to an int
		if(valueKind == ValueKind.Int && kind != ValueKind.Int) valueKind = ValueKind.Float;
	}

	static Vector4 ToVector(object o, out ValueKind kind)
	{
		if(o is Vector2) { kind = ValueKind.Vector2; Vector2 v = (Vector2)o; return new Vector4(v.x, v.y, 0f, 0f); }
		if(o is Vector3) { kind = ValueKind.Vector3; Vector3 v = (Vector3)o; return new Vector4(v.x, v.y, v.z, 0f); }
		if(o is Color) { kind = ValueKind.Color; Color c = (Color)o; return new Vector4(c.r, c.g, c.b, c.a); }
		if(o is Rect) { kind = ValueKind.Rect; Rect r = (Rect)o; return new Vector4(r.x, r.y, r.width, r.height); }
		if(o is int) { kind = ValueKind.Int; return new Vector4((int)o, 0f, 0f, 0f); }
		kind = ValueKind.Float;
		return new Vector4(o == null ? 0f : Convert.ToSingle(o), 0f, 0f, 0f);
	}

	object CurrentValue()
	{
		Vector4 v = Lerp(from, to, Ease(easeType, Progress()));
		switch(valueKind)
		{
		case ValueKind.Vector2: return new Vector2(v.x, v.y);
		case ValueKind.Vector3: return new Vector3(v.x, v.y, v.z);
		case ValueKind.Color: return new Color(v.x, v.y, v.z, v.w);
		case ValueKind.Rect: return new Rect(v.x, v.y, v.z, v.w);
		case ValueKind.Int: return Mathf.RoundToInt(v.x);
		}
		return v.x;
	}

	float Progress()
	{
		if(!isRunning) return reverse ? 0f : 1f;
		float percentage = time <= 0f ? 1f : Mathf.Clamp01(runningTime / time);
		if(runningTime >= time) percentage = 1f;
		return reverse ? 1f - percentage : percentage;
	}

	static Vector4 Lerp(Vector4 a, Vector4 b, float k)
	{
		return new Vector4(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k, a.w + (b.w - a.w) * k);
	}

	static Vector4 V4(Vector3 v)
	{
		return new Vector4(v.x, v.y, v.z, 0f);
	}

	static Vector3 V3(Vector4 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}

	//---- applying a point of the tween ----

	void Apply(float percentage)
	{
		Transform t = transform;
		float k = Ease(easeType, percentage);
		switch(type)
		{
		case "move":
			Vector3 pos = path != null ? PathPoint(k) : V3(Lerp(from, to, k));
			if(isLocal) t.localPosition = pos;
			else t.position = pos;
			break;
		case "scale":
			t.localScale = V3(Lerp(from, to, k));
			break;
		case "rotate":
			if(isLocal) t.localEulerAngles = V3(Lerp(from, to, k));
			else t.eulerAngles = V3(Lerp(from, to, k));
			break;
		case "shake":
			Vector3 shake = V3(from);
			if(percentage > 0f && percentage < 1f)
			{
				float left = 1f - percentage;
				shake += new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * left;
			}
			SetOwn(shake);
			break;
		case "punch":
			SetOwn(new Vector3(from.x + Punch(to.x, percentage), from.y + Punch(to.y, percentage), from.z + Punch(to.z, percentage)));
			break;
		case "color":
			for(int i = 0; i < renderers.Count; i++)
			{
				if(renderers[i] == null) continue;
				Color c = colorsFrom[i] + (colorsTo[i] - colorsFrom[i]) * k;
				renderers[i].material.SetColor(colorName, c);
			}
			break;
		}
	}

	void SetOwn(Vector3 v)
	{
		Transform t = transform;
		if(method == "position")
		{
			if(isLocal) t.localPosition = v;
			else t.position = v;
		}
		else if(method == "rotation")
		{
			if(isLocal) t.localEulerAngles = v;
			else t.eulerAngles = v;
		}
		else
		{
			t.localScale = v;
		}
	}

	// Catmull-Rom through the path's points
	Vector3 PathPoint(float k)
	{
		if(path.Length == 1) return path[0];
		int sections = path.Length - 1;
		float u = Mathf.Clamp01(k) * sections;
		int i = Mathf.Min(Mathf.FloorToInt(u), sections - 1);
		u -= i;
		Vector3 p0 = path[Mathf.Max(i - 1, 0)];
		Vector3 p1 = path[i];
		Vector3 p2 = path[i + 1];
		Vector3 p3 = path[Mathf.Min(i + 2, path.Length - 1)];
		return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (-p0 + p2) * u + 2f * p1);
	}

	float PathLength()
	{
		float length = 0f;
		for(int i = 1; i < path.Length; i++) length += Vector3.Distance(path[i - 1], path[i]);
		return length;
	}

	//---- the ease curves (0..1 to 0..1) ----

	static float Ease(EaseType ease, float v)
	{
		const float PI = Mathf.PI;
		float s;
		switch(ease)
		{
		case EaseType.easeInQuad: return v * v;
		case EaseType.easeOutQuad: return -v * (v - 2f);
		case EaseType.easeInOutQuad: v *= 2f; if(v < 1f) return 0.5f * v * v; v--; return -0.5f * (v * (v - 2f) - 1f);
		case EaseType.easeInCubic: return v * v * v;
		case EaseType.easeOutCubic: v--; return v * v * v + 1f;
		case EaseType.easeInOutCubic: v *= 2f; if(v < 1f) return 0.5f * v * v * v; v -= 2f; return 0.5f * (v * v * v + 2f);
		case EaseType.easeInQuart: return v * v * v * v;
		case EaseType.easeOutQuart: v--; return -(v * v * v * v - 1f);
		case EaseType.easeInOutQuart: v *= 2f; if(v < 1f) return 0.5f * v * v * v * v; v -= 2f; return -0.5f * (v * v * v * v - 2f);
		case EaseType.easeInQuint: return v * v * v * v * v;
		case EaseType.easeOutQuint: v--; return v * v * v * v * v + 1f;
		case EaseType.easeInOutQuint: v *= 2f; if(v < 1f) return 0.5f * v * v * v * v * v; v -= 2f; return 0.5f * (v * v * v * v * v + 2f);
		case EaseType.easeInSine: return 1f - Mathf.Cos(v * PI / 2f);
		case EaseType.easeOutSine: return Mathf.Sin(v * PI / 2f);
		case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(PI * v) - 1f);
		case EaseType.easeInExpo: return v <= 0f ? 0f : Mathf.Pow(2f, 10f * (v - 1f));
		case EaseType.easeOutExpo: return v >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * v);
		case EaseType.easeInOutExpo:
			if(v <= 0f || v >= 1f) return v;
			v *= 2f; if(v < 1f) return 0.5f * Mathf.Pow(2f, 10f * (v - 1f)); v--; return 0.5f * (2f - Mathf.Pow(2f, -10f * v));
		case EaseType.easeInCirc: return -(Mathf.Sqrt(1f - v * v) - 1f);
		case EaseType.easeOutCirc: v--; return Mathf.Sqrt(1f - v * v);
		case EaseType.easeInOutCirc: v *= 2f; if(v < 1f) return -0.5f * (Mathf.Sqrt(1f - v * v) - 1f); v -= 2f; return 0.5f * (Mathf.Sqrt(1f - v * v) + 1f);
		case EaseType.spring:
			v = Mathf.Clamp01(v);
			return (Mathf.Sin(v * PI * (0.2f + 2.5f * v * v * v)) * Mathf.Pow(1f - v, 2.2f) + v) * (1f + 1.2f * (1f - v));
		case EaseType.easeInBounce: return 1f - Ease(EaseType.easeOutBounce, 1f - v);
		case EaseType.easeOutBounce:
			if(v < 1f / 2.75f) return 7.5625f * v * v;
			if(v < 2f / 2.75f) { v -= 1.5f / 2.75f; return 7.5625f * v * v + 0.75f; }
			if(v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return 7.5625f * v * v + 0.9375f; }
			v -= 2.625f / 2.75f; return 7.5625f * v * v + 0.984375f;
		case EaseType.easeInOutBounce:
			if(v < 0.5f) return Ease(EaseType.easeInBounce, v * 2f) * 0.5f;
			return Ease(EaseType.easeOutBounce, v * 2f - 1f) * 0.5f + 0.5f;
		case EaseType.easeInBack: s = 1.70158f; return v * v * ((s + 1f) * v - s);
		case EaseType.easeOutBack: s = 1.70158f; v--; return v * v * ((s + 1f) * v + s) + 1f;
		case EaseType.easeInOutBack:
			s = 1.70158f * 1.525f; v *= 2f;
			if(v < 1f) return 0.5f * (v * v * ((s + 1f) * v - s));
			v -= 2f; return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
		case EaseType.easeInElastic:
			if(v <= 0f || v >= 1f) return v;
			v--; return -(Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - 0.075f) * (2f * PI) / 0.3f));
		case EaseType.easeOutElastic:
			if(v <= 0f || v >= 1f) return v;
			return Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - 0.075f) * (2f * PI) / 0.3f) + 1f;
		case EaseType.easeInOutElastic:
			if(v <= 0f || v >= 1f) return v;
			v = v * 2f - 1f;
			if(v < 0f) return -0.5f * (Mathf.Pow(2f, 10f * v) * Mathf.Sin((v - 0.1125f) * (2f * PI) / 0.45f));
			return Mathf.Pow(2f, -10f * v) * Mathf.Sin((v - 0.1125f) * (2f * PI) / 0.45f) * 0.5f + 1f;
		case EaseType.punch: return Punch(1f, v);
		}
		return v;
	}

	// a punch: out by the amount and back, dying away
	static float Punch(float amplitude, float v)
	{
		if(v <= 0f || v >= 1f) return 0f;
		const float period = 0.3f;
		return amplitude * Mathf.Pow(2f, -10f * v) * Mathf.Sin(v * (2f * Mathf.PI) / period);
	}
}
