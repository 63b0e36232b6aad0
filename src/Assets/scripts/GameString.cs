using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲーム内文字列テーブル.
/// Resources/GameString (キー[TAB]文字列 の1行1件, 文字列中の \n は改行) を読み込む.
/// </summary>
public static class GameString
{
	private const string TABLE_PATH = "GameString";

	private static Dictionary<string, string> m_Table = null;

	/// <summary>
	/// キーの文字列を前後の空白を除いて返す. 無いキーはキーそのままを返す.
	/// </summary>
	public static string GetString(string key)
	{
		return GetStringNoTrim(key).Trim();
	}

	/// <summary>
	/// キーの文字列をそのまま返す (改行だけの文字列など).
	/// </summary>
	public static string GetStringNoTrim(string key)
	{
		if(m_Table == null)
		{
			Load();
		}
		string text;
		if(key != null && m_Table.TryGetValue(key, out text))
		{
			return text;
		}
		Debug.LogWarning("GameString: not found " + key);
		return key ?? string.Empty;
	}

	private static void Load()
	{
		m_Table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(TABLE_PATH, typeof(TextAsset)) as TextAsset;
		if(asset == null || string.IsNullOrEmpty(asset.text))
		{
			return;
		}
		foreach(string line in asset.text.Split('\n'))
		{
			string row = line.TrimEnd('\r');
			int tab = row.IndexOf('\t');
			if(tab <= 0 || row.StartsWith("#"))
			{
				continue;
			}
			m_Table[row.Substring(0, tab)] = row.Substring(tab + 1).Replace("\\n", "\n");
		}
	}
}
