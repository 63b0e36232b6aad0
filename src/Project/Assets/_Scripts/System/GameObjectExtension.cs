using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// ゲームオブジェクトが非Activeでも子供まで再帰的に探索して名前で見つける。
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="name">Name.</param>
	/// <param name="includeInactive">If set to <c>true</c> include inactive.</param>
	public static GameObject FindChildWithAll(this GameObject go, string name, bool includeInactive = false)
	{
		Transform[] ts = go.GetComponentsInChildren<Transform>(includeInactive);
		foreach (Transform t in ts)
		{
			if (t.name == name)
			{
				return t.gameObject;
			}
		}
		return null;
	}
}
