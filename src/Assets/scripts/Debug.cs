/*
 * Turns logging calls into no-ops: the Conditional attribute strips each call, argument evaluation
 * included, unless DEBUG_LOG_CUSTOMIZE is defined, and the bodies do nothing even then.
 * Unqualified Debug calls from global-namespace code bind here before UnityEngine.Debug.
 */
using System.Diagnostics;
using UnityEngine;

public static class Debug
{
	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void Log(object message)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void Log(object message, Object context)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void LogWarning(object message)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void LogWarning(object message, Object context)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void LogError(object message)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void LogError(object message, Object context)
	{
	}

	[Conditional("DEBUG_LOG_CUSTOMIZE")]
	public static void LogAssertion(object message)
	{
	}
}
