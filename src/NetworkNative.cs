using UnityEngine;
using System;

/// <summary>
/// 通信まわりの端末(ネイティブプラグイン)への橋渡し.
/// エディタ上ではネイティブ機能が無いので、エディタと同じ答えを返す.
/// </summary>
public class NetworkNative
{
	/// <summary>
	/// 端末のGoogleアカウント.
	/// </summary>
	public class GoogleAccount
	{
		public string name;
		public string key;
	}

	/// <summary>エディタでのアプリのバージョン名</summary>
	private const string EDITOR_VERSION_NAME = "1.0.0";

	private static string m_sidToken = null;
	private static string m_registrationId = null;

	public static string getNativeVersionName()
	{
		return EDITOR_VERSION_NAME;
	}

	/// <summary>
	/// バージョン名を数値にする ("1.2.3" → 10203).
	/// </summary>
	public static int convertNativeVersionNameToInt()
	{
		int result = 0;
		foreach (string num in getNativeVersionName().Split('.'))
		{
			int value = 0;
			// A part that is not a number counts as 0 instead of throwing.
			int.TryParse(num, out value);
			// Each dot-separated part takes two decimal digits, so parts must stay below 100. The
			// editor's "1.0.0" gives 10000.
			result = result * 100 + value;
		}
		return result;
	}

	/// <summary>ストアに新しいバージョンがあるか. エディタでは無い.</summary>
	public static bool IsNewVersionAppExists()
	{
		return false;
	}

	public static string getUniqueDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string getDefaultUserAgent()
	{
		return "UnityEditor";
	}

	/// <summary>端末のGoogleアカウント. エディタには無い.</summary>
	public static GoogleAccount[] getGoogleAccounts()
	{
		// Returns an empty array, never null, so callers can iterate it without a check.
		return new GoogleAccount[0];
	}

	/// <summary>プッシュ通知の登録. エディタでは登録しない.</summary>
	public static void createRegistrationId()
	{
	}

	public static void setGCMRegistrationId(string registrationId)
	{
		m_registrationId = registrationId;
	}

	public static void setSidToken(string token)
	{
		m_sidToken = token;
	}

	public static void setHost()
	{
	}
}
