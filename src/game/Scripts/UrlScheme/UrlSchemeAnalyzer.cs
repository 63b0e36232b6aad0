using System;
using System.Collections.Generic;

/// <summary>
/// URLスキーム文字列(scheme://host?key=value&amp;key=value)を解析します.
/// ホスト名がQueryDataBase.QueryDataTypeの種類になります.
/// </summary>
public class UrlSchemeAnalyzer
{
	private QueryDataBase m_queryData;

	public UrlSchemeAnalyzer(string urlScheme)
	{
		QueryDataBase.QueryDataType type = QueryDataBase.QueryDataType.NONE;
		Dictionary<string, string> queryDict = new Dictionary<string, string>();

		if (!string.IsNullOrEmpty(urlScheme))
		{
			string body = urlScheme;
			int schemeEnd = body.IndexOf("://");
			if (schemeEnd >= 0)
			{
				body = body.Substring(schemeEnd + 3);
			}

			string query = string.Empty;
			int queryStart = body.IndexOf('?');
			if (queryStart >= 0)
			{
				query = body.Substring(queryStart + 1);
				body = body.Substring(0, queryStart);
			}

			string host = body.Trim('/');
			int pathStart = host.IndexOf('/');
			if (pathStart >= 0)
			{
				host = host.Substring(0, pathStart);
			}
			foreach (QueryDataBase.QueryDataType t in Enum.GetValues(typeof(QueryDataBase.QueryDataType)))
			{
				if (t != QueryDataBase.QueryDataType.NONE && string.Equals(t.ToString(), host, StringComparison.OrdinalIgnoreCase))
				{
					type = t;
				}
			}

			foreach (string pair in query.Split('&'))
			{
				if (string.IsNullOrEmpty(pair))
				{
					continue;
				}
				int eq = pair.IndexOf('=');
				string key = (eq >= 0) ? pair.Substring(0, eq) : pair;
				string value = (eq >= 0) ? pair.Substring(eq + 1) : string.Empty;
				queryDict[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
		}

		m_queryData = new QueryDataBase(urlScheme, type, queryDict);
	}

	/// <summary>
	/// URLスキームの種類を返します.
	/// </summary>
	public QueryDataBase.QueryDataType GetUrlSchemeType()
	{
		return m_queryData.GetUrlSchemeType();
	}

	/// <summary>
	/// 指定の種類のURLスキームか.
	/// </summary>
	public bool IsMatchType(QueryDataBase.QueryDataType type)
	{
		return m_queryData.GetUrlSchemeType() == type;
	}

	/// <summary>
	/// 解析したクエリのデータを返します.
	/// </summary>
	public QueryDataBase GetQueryData()
	{
		return m_queryData;
	}

	/// <summary>
	/// クエリの値を返します. 無い時は空文字.
	/// </summary>
	public string GetQueryValueByKey(string key)
	{
		return m_queryData.GetValue(key);
	}
}
