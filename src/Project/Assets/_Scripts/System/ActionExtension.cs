using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// Every overload does nothing on a null delegate. Only the Delegate overload catches exceptions;
/// the typed ones let handler exceptions reach the caller.
/// </summary>
public static class ActionExtension
{
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェック以外にも、Try-Catchもしてくれるよ。
	/// つまり、なんか起きたら、エラー吐いてスルーしてくれるよ！
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke(this Delegate action, params object[] args)
	{
		// Any failure is logged, not thrown: a wrong argument count or type as well as an
		// exception from the handler.
		try
		{
			if (action != null)
			{
				// Late-bound call; exceptions from the handler arrive wrapped in
				// TargetInvocationException, so the log shows that wrapper with the real one as
				// inner.
				action.DynamicInvoke(args);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke(this Action action)
	{
		// A plain Action binds here rather than to the Delegate overload, as this match is more
		// specific, so no try-catch applies.
		if (action != null) { action(); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="p">P.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static void SafeInvoke<T>(this Action<T> action, T p)
	{
		if (action != null) { action(p); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 p1, T2 p2)
	{
		if (action != null) { action(p1, p2); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 p1, T2 p2, T3 p3)
	{
		if (action != null) { action(p1, p2, p3); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 p1, T2 p2, T3 p3, T4 p4)
	{
		if (action != null) {action(p1, p2, p3, p4);
		}
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke(this UnityAction action)
	{
		if (action != null) { action(); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="p">P.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static void SafeInvoke<T>(this UnityAction<T> action, T p)
	{
		if (action != null) { action(p); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2>(this UnityAction<T1, T2> action, T1 p1, T2 p2)
	{
		if (action != null) { action(p1, p2); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2, T3>(this UnityAction<T1, T2, T3> action, T1 p1, T2 p2, T3 p3)
	{
		if (action != null) { action(p1, p2, p3); }
	}
	
	/// <summary>
	/// Actionの安全呼び出し用の拡張メソッド。
	/// nullチェックしてから呼び出す。
	/// </summary>
	/// <param name="action">Action.</param>
	public static void SafeInvoke<T1, T2, T3, T4>(this UnityAction<T1, T2, T3, T4> action, T1 p1, T2 p2, T3 p3, T4 p4)
	{
		if (action != null) { action(p1, p2, p3, p4); }
	}
}
