using System.Collections.Generic;

/// <summary>
/// URLスキームで受け取ったクエリのデータ.
/// 元のURL文字列と、種類(ホスト名)と、クエリのキーと値を保持します.
/// </summary>
public class QueryDataBase
{
	/// <summary>
	/// URLスキームの種類. ホスト名を大文字にしたもの(friend_follow → FRIEND_FOLLOW).
	/// </summary>
	public enum QueryDataType
	{
		NONE,
		FRIEND_FOLLOW,
	}

	private string m_rawUrlString;
	private QueryDataType m_urlSchemeType;
	private Dictionary<string, string> m_queryDict;

	public QueryDataBase(string rawUrlString, QueryDataType urlSchemeType, Dictionary<string, string> queryDict)
	{
		m_rawUrlString = rawUrlString;
		m_urlSchemeType = urlSchemeType;
		m_queryDict = queryDict;
	}

	/// <summary>
	/// 元のURL文字列を返します.
	/// </summary>
	public string GetRawUrlString()
	{
		return m_rawUrlString;
	}

	/// <summary>
	/// URLスキームの種類を返します.
	/// </summary>
	public QueryDataType GetUrlSchemeType()
	{
		return m_urlSchemeType;
	}

	/// <summary>
	/// クエリの値を返します. 無い時は空文字.
	/// </summary>
	public string GetValue(string key)
	{
		string value;
		if (m_queryDict == null || !m_queryDict.TryGetValue(key, out value))
		{
			return string.Empty;
		}
		return value;
	}
}
