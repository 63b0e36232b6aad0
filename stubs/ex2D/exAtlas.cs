// Stands in for the ex2D plug-in's assets: the atlas (its elements by name), the GUI border and the bitmap font.
// Without the project's art these are blank: an atlas with no elements, a font with no characters.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	[System.Serializable]
	public class Element
	{
		public string name = "";
	}

	public Element[] elements = new Element[0];
	public Texture2D texture;

	// the index of the element of that name, or -1
	public int GetIndexByName(string name)
	{
		for(int i = 0; i < elements.Length; i++)
		{
			if(elements[i] != null && elements[i].name == name) return i;
		}
		return -1;
	}
}

public class exGUIBorder : ScriptableObject
{
	public RectOffset border = new RectOffset();
}

public class exBitmapFont : ScriptableObject
{
	[System.Serializable]
	public class CharInfo
	{
		public int id;
		public int xadvance;
	}

	public List<CharInfo> charInfos = new List<CharInfo>();
	public int lineHeight;

	public CharInfo GetCharInfo(char c)
	{
		foreach(CharInfo info in charInfos)
		{
			if(info.id == c) return info;
		}
		return null;
	}
}

public class exViewportPosition : MonoBehaviour
{
	public float x;
	public float y;
}

namespace ex2D
{
	// GameManager names it in a using alias (env2d) and uses nothing from it
	public static class Environment
	{
	}
}
