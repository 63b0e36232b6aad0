using UnityEngine;

/// <summary>
/// iOS端末(ネイティブプラグイン)への橋渡し.
/// エディタ上ではネイティブ機能が無いので、Native と同じく何もしない.
/// </summary>
public class iPhoneNative
{
	/// <summary>
	/// This only logs the call. It has no store behaviour of its own.
	/// </summary>
	public static void RequestOpenAppStore()
	{
		Debug.Log("iPhoneNative.RequestOpenAppStore");
	}
}
