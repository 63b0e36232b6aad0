using UnityEngine;
using System.IO;

// シーン内のオブジェクトの階層とコンポーネントをテキストに書き出す
public static class SceneDumper
{
	public static void DumpScene(string path)
	{
		using (StreamWriter writer = new StreamWriter(path))
		{
			foreach (GameObject obj in Object.FindObjectsOfType(typeof(GameObject)))
			{
				if (obj.transform.parent == null)
				{
					DumpGameObject(writer, obj, string.Empty);
				}
			}
		}
	}

	private static void DumpGameObject(StreamWriter writer, GameObject obj, string indent)
	{
		writer.WriteLine(indent + obj.name + (obj.activeSelf ? string.Empty : " (inactive)"));
		foreach (Component comp in obj.GetComponents<Component>())
		{
			writer.WriteLine(indent + "  - " + comp.GetType().Name);
		}
		foreach (Transform child in obj.transform)
		{
			DumpGameObject(writer, child.gameObject, indent + "    ");
		}
	}
}
