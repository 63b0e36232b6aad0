// Stands in for the host: what the game's prefabs hold that its code reads (shared/parts.md), as Player.BuildMain says
// what the scene "Main" holds. The project has no prefab files; each prefab on a job's way is said here in its plainest
// form: the scripts that it starts, the named children that the code finds, the serialized fields that the code reads
// or indexes, and each button's CallBackClass, MethodToInvoke and ButtonID. No art, no positions. The engine stand-in
// applies it when it loads the prefab (Host.AddPrefab); one file a part of the game.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class PrefabContent
{
	/// <summary>
	/// Tells the engine stand-in what each prefab holds (after Host.Reset, with the scene table).
	/// </summary>
	public static void Add()
	{
		AddStart();
		AddBattle();
		AddOutGame();
		AddCards();
		AddMultiplayer();
		AddEvents();
		AddCoop();
		AddPvn();
	}

	// A child of a prefab (or of a prefab's child), named as the code finds it.
	static GameObject Child(GameObject parent, string name)
	{
		return Host.AddChild(parent, name);
	}

	// A button of a prefab: the child of that name, its EX2D_Button sending MethodToInvoke to CallBackClass.
	static EX2D_Button Button(GameObject parent, string name, GameObject callBack, string method, int id = 0)
	{
		Transform found = parent.transform.Find(name);
		return CallBack((found != null ? found.gameObject : Child(parent, name)).AddComponent<EX2D_Button>(), callBack, method, id);
	}

	// The button that a script's field holds (a GameObject or an EX2D_Button), named as the player sees it, under the
	// parent given (else under the script's object), sending MethodToInvoke to the script's object.
	static EX2D_Button Button(Component script, string field, string name, string method, int id = 0, GameObject parent = null)
	{
		FieldInfo f = Field(script, field);
		GameObject g = f.FieldType == typeof(GameObject) ? (GameObject)f.GetValue(script) : null;
		if (g == null) g = Child(script.gameObject, name);
		g.name = name;
		if (parent != null) g.transform.parent = parent.transform;
		EX2D_Button button = CallBack((EX2D_Button)g.AddComponent(f.FieldType == typeof(GameObject) ? typeof(EX2D_Button) : f.FieldType), script.gameObject, method, id);
		if (f.FieldType != typeof(GameObject)) f.SetValue(script, button);
		return button;
	}

	// A button's callback: the blank child that its CallBackClass field was filled with when it was made goes.
	static EX2D_Button CallBack(EX2D_Button button, GameObject callBack, string method, int id)
	{
		if (button.CallBackClass != callBack) UnityEngine.Object.DestroyImmediate(button.CallBackClass);
		button.CallBackClass = callBack;
		button.MethodToInvoke = method;
		button.ButtonID = id;
		return button;
	}

	static FieldInfo Field(object component, string field)
	{
		for (Type t = component.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new MissingFieldException(component.GetType().Name, field);
	}

	// A serialized field of a prefab's script, public or private, as the prefab holds it.
	static void Set(object component, string field, object value)
	{
		Field(component, field).SetValue(component, value);
	}

	// A serialized field of a prefab's script as the prefab holds it filled (a blank child made for it), to add to.
	static T Get<T>(object component, string field)
	{
		return (T)Field(component, field).GetValue(component);
	}
}
