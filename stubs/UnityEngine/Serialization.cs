// Stands in for the Unity engine: the serialized fields of scripts, as Instantiate copies them and as a
// blank placeholder prefab holds them (a plain stand-in, not the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialized
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// the fields Unity saves: public or [SerializeField], not static, readonly or [NonSerialized], of a type it can save
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
					if (f.Name.Contains("<")) continue;
					if (!CanSave(f.FieldType)) continue;
					l.Add(f);
				}
			r = l.ToArray();
			s_Fields[type] = r;
			return r;
		}

		internal static bool CanSave(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && CanSaveElement(t.GetElementType());
			if (IsList(t)) return CanSaveElement(t.GetGenericArguments()[0]);
			return CanSaveElement(t);
		}
		static bool CanSaveElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsGenericType || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t == typeof(AnimationCurve) || t == typeof(RectOffset);
			if (t.Assembly == typeof(object).Assembly || t.IsAbstract) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}
		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static object NewPlain(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}
	}

	// Instantiate: a copy of an object, of a GameObject with its children and components
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return CloneTree(g, position, rotation);
			if (original is Component c)
			{
				GameObject copy = CloneTree(c.m_GameObject, position, rotation);
				return copy.m_Components[c.m_GameObject.m_Components.IndexOf(c)];
			}
			Object o = original.ShallowCopy();
			o.name = original.name + "(Clone)";
			return o;
		}

		static GameObject CloneTree(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject root = CopyObjects(original, map);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component src && !(src is Transform)) CopyFields(src, (Component)p.Value, map);
			Transform rt = root.transform;
			Transform ot = original.transform;
			rt.localPosition = position ?? ot.position;
			rt.localRotation = rotation ?? ot.rotation;
			rt.localScale = ot.localScale;
			// now the copy joins the scene: Awake and OnEnable for what is active
			List<GameObject> all = new List<GameObject>(rt.Subtree());
			foreach (GameObject go in all)
			{
				go.m_IsAsset = false;
				PlayerLoop.Register(go);
			}
			foreach (GameObject go in all)
				foreach (Component c in go.m_Components)
				{
					if (c is MonoBehaviour mb) PlayerLoop.Adopt(mb);
					else if (c is Animation a) Animation.Track(a);
				}
			bool wanted = root.m_ActiveSelf;
			root.m_ActiveSelf = false;
			PlayerLoop.ChangeActivation(root, () => root.m_ActiveSelf = wanted);
			return root;
		}

		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			if (src.transform is RectTransform) Transform.Replace(dst, new RectTransform());
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_IsPlaceholder = src.m_IsPlaceholder;
			dst.m_IsPartHolder = src.m_IsPartHolder;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				dst.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CopyObjects(child.m_GameObject, map);
				Transform ct = cc.transform;
				ct.m_Parent = dst.transform;
				dst.transform.m_Children.Add(ct);
				ct.localPosition = child.localPosition; ct.localRotation = child.localRotation; ct.localScale = child.localScale;
			}
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			// an engine holder keeps its state in its own fields: copied as they are
			for (Type t = src.GetType(); t != null && t.Assembly == typeof(Object).Assembly && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(dst, CopyHeld(f.GetValue(src), map));
			foreach (FieldInfo f in Serialized.Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
		}

		static object CopyHeld(object v, Dictionary<Object, Object> map)
		{
			Object m;
			if (v is Object o) return map.TryGetValue(o, out m) ? m : o;
			if (v is Array a) return a.Clone();
			if (v != null && v.GetType().IsGenericType && v is ICollection) return Activator.CreateInstance(v.GetType(), v);
			return v;
		}

		internal static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			if (v is string || type.IsPrimitive || type.IsEnum) return v;
			if (depth > 7) return null;
			if (v is Array a)
			{
				Type et = a.GetType().GetElementType();
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
				return na;
			}
			if (Serialized.IsList(v.GetType()))
			{
				Type et = v.GetType().GetGenericArguments()[0];
				IList nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) nl.Add(CopyValue(e, et, map, depth + 1));
				return nl;
			}
			Type vt = v.GetType();
			if (vt.Assembly == typeof(Object).Assembly && vt.IsValueType) return v;
			if (vt == typeof(AnimationCurve)) return v;
			object copy = vt.IsValueType ? v : Serialized.NewPlain(vt);
			foreach (FieldInfo f in Serialized.Fields(vt))
				f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return copy;
		}
	}


	internal sealed class ReferenceComparer : IEqualityComparer<Object>
	{
		internal static readonly ReferenceComparer Instance = new ReferenceComparer();
		public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
		public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
	}

	// the blank placeholders of missing assets (shared/parts.md)
	internal static class Placeholders
	{
		[ThreadStatic] static List<Component> s_Filling;

		internal static GameObject BlankPrefab(string name)
		{
			GameObject g = new GameObject(name, true);
			g.m_IsPlaceholder = true;
			return g;
		}

		// a blank prefab answers GetComponent<T>() by adding a blank T of the engine or a plug-in, as a saved prefab holds its
		// parts; it holds none of the game's scripts but those that the host's prefab content gives it (Host.AddPrefab)
		internal static Component AddBlank(GameObject g, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
			if (OfGame(type) || !Held(type)) return null;
			// a sprite's camera child is given no sprite (and that sprite no camera child, without end)
			if (g.m_IsPartHolder && type.Assembly != typeof(Object).Assembly) return null;
			return g.AddComponent(type);
		}

		static bool OfGame(Type type) { return type.Assembly.GetName().Name == "Assembly-CSharp"; }

		// what a saved prefab holds: the game's own components, the engine's, and those of a plug-in that the game's
		// classes keep in their fields (ex2D's sprites, SysFontText), as parts of their objects. A plug-in's component that
		// the plug-in adds only at runtime (iTween, one for each tween) is in no prefab, and no field of the game's holds it.
		static HashSet<Type> s_PluginHeld;
		static bool Held(Type type)
		{
			if (type.Assembly == typeof(Object).Assembly || OfGame(type)) return true;
			if (s_PluginHeld == null)
			{
				s_PluginHeld = new HashSet<Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if (a.GetName().Name == "Assembly-CSharp")
						foreach (Type t in a.GetTypes())
							if (!t.Name.Contains("<"))
								foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
								{
									Type ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : Serialized.IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
									for (; ft != null && typeof(Component).IsAssignableFrom(ft) && ft.Assembly != typeof(Object).Assembly; ft = ft.BaseType) s_PluginHeld.Add(ft);
								}
			}
			return s_PluginHeld.Contains(type);
		}

		// a component made on a placeholder: its serialized fields as a saved prefab holds them
		internal static void Fill(Component c)
		{
			if (s_Filling == null) s_Filling = new List<Component>();
			if (s_Filling.Count > 8) return;
			s_Filling.Add(c);
			// the engine's own holders: a blank clip, as a saved prefab holds one
			if (c is Animation anim && anim.clip == null) anim.clip = new AnimationClip { name = c.name };
			if (c is AudioSource audio && audio.clip == null) audio.clip = AudioClip.Blank(c.name);
			if (c is Renderer r && r.sharedMaterial == null) r.sharedMaterial = (Material)BlankAsset(typeof(Material), c.name);
			try
			{
				foreach (FieldInfo f in Serialized.Fields(c.GetType()))
				{
					object v = f.GetValue(c);
					object nv = Blank(v, f.FieldType, f.Name, c.m_GameObject, 0);
					if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
				}
			}
			finally { s_Filling.Remove(c); }
		}

		static object Blank(object v, Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(string)) return v ?? "";
			if (type.IsArray) return v ?? Array.CreateInstance(type.GetElementType(), 0);
			if (Serialized.IsList(type)) return v ?? Activator.CreateInstance(type);
			if (typeof(Object).IsAssignableFrom(type)) return Object.IsAlive((Object)v) ? v : BlankObject(type, name, owner, depth);
			if (type.IsPrimitive || type.IsEnum || depth > 6) return v;
			if (type.IsValueType)
			{
				if (type.Assembly == typeof(Object).Assembly) return v;
				object box = v;
				FillPlain(box, owner, depth);
				return box;
			}
			if (v == null) v = Serialized.NewPlain(type);
			FillPlain(v, owner, depth);
			return v;
		}

		static void FillPlain(object o, GameObject owner, int depth)
		{
			if (o.GetType() == typeof(AnimationCurve) || o.GetType() == typeof(RectOffset)) return;
			foreach (FieldInfo f in Serialized.Fields(o.GetType()))
			{
				object v = f.GetValue(o);
				object nv = Blank(v, f.FieldType, f.Name, owner, depth + 1);
				if (!ReferenceEquals(v, nv)) f.SetValue(o, nv);
			}
		}

		static Object BlankObject(Type type, string name, GameObject owner, int depth)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type) && depth > 2) return null;
			if (owner == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return null;
			// a reference of no particular type is most often a prefab
			if (type == typeof(Object)) return Placeholders.BlankPrefab(name);
			if (OfGame(type) && typeof(Component).IsAssignableFrom(type)) return null;
			if (type == typeof(GameObject) || type == typeof(Transform))
			{
				GameObject child = Child(name, owner);
				return type == typeof(GameObject) ? (Object)child : child.transform;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
				foreach (Component c in s_Filling) if (type.IsInstanceOfType(c)) return c;
				GameObject holder = Child(name, owner);
				holder.m_IsPartHolder = true;
				return holder.AddComponent(type);
			}
			return BlankAsset(type, name);
		}

		internal static GameObject Child(string name, GameObject owner)
		{
			GameObject child = new GameObject(name, owner.m_IsAsset);
			child.m_IsPlaceholder = true;
			child.transform.m_Parent = owner.transform;
			owner.transform.m_Children.Add(child.transform);
			return child;
		}

		internal static Object BlankAsset(Type type, string name)
		{
			Object o = null;
			if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(8, 8);
			else if (type == typeof(AudioClip)) o = AudioClip.Blank(name);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(8, 8) };
			else if (type == typeof(Shader)) o = Shader.Find(name);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) { o = ScriptableObject.CreateInstance(type); FillPlain(o, null, 1); }
			else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				o = (Object)Activator.CreateInstance(type, true);
			if (o != null) o.name = name;
			return o;
		}
	}
}
