using UnityEngine;

/// <summary>
/// デバッグ出力
/// </summary>
public static class PrefsUtil
{
	public static void DebugWriteLine(string message)
	{
		Debug.Log(message);
	}
}
