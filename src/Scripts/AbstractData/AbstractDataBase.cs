using System.Globalization;

/**
 * @file  AbstractDataBase.cs
 * @brief AbstractData の基底. JSONから値を取り出す静的な関数 (AbstractData.getJsonIntField の形で呼ばれる).
 *        AbstractData は同じ名前のインスタンス関数 (this. / base. の形で呼ばれる) を持ち、ここに渡す.
 */
public abstract class AbstractDataBase
{
	/**
	 * int値の取得 (文字列で来た場合は変換する)
	 */
	protected static int getJsonIntField(JSONObject jsonObject, string name, int defaultValue = 0)
	{
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null)
		{
			return defaultValue;
		}
		if (obj.type == JSONObject.Type.STRING)
		{
			int val;
			return int.TryParse(obj.str, out val) ? val : defaultValue;
		}
		if (obj.type == JSONObject.Type.BOOL)
		{
			return obj.b ? 1 : 0;
		}
		if (obj.type != JSONObject.Type.NUMBER)
		{
			return defaultValue;
		}
		return (int)obj.n;
	}

	/**
	 * long値の取得
	 */
	protected static long getJsonLongField(JSONObject jsonObject, string name, long defaultValue = 0)
	{
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null)
		{
			return defaultValue;
		}
		if (obj.type == JSONObject.Type.STRING)
		{
			long val;
			return long.TryParse(obj.str, out val) ? val : defaultValue;
		}
		if (obj.type != JSONObject.Type.NUMBER)
		{
			return defaultValue;
		}
		return (long)obj.n;
	}

	/**
	 * float値の取得
	 */
	protected static float getJsonFloatField(JSONObject jsonObject, string name, float defaultValue = 0.0f)
	{
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null)
		{
			return defaultValue;
		}
		if (obj.type == JSONObject.Type.STRING)
		{
			float val;
			return float.TryParse(obj.str, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
		}
		if (obj.type != JSONObject.Type.NUMBER)
		{
			return defaultValue;
		}
		return (float)obj.n;
	}

	/**
	 * 文字列の取得 (無い場合は空文字)
	 */
	protected static string getJsonStrField(JSONObject jsonObject, string name)
	{
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null)
		{
			return string.Empty;
		}
		if (obj.type == JSONObject.Type.NUMBER)
		{
			return obj.n.ToString(CultureInfo.InvariantCulture);
		}
		if (obj.type != JSONObject.Type.STRING || obj.str == null)
		{
			return string.Empty;
		}
		return obj.str;
	}

	protected static JSONObject getJsonField(JSONObject jsonObject, string name)
	{
		if (jsonObject == null || !jsonObject.HasField(name))
		{
			return null;
		}
		JSONObject obj = jsonObject.GetField(name);
		if (obj == null || obj.type == JSONObject.Type.NULL)
		{
			return null;
		}
		return obj;
	}
}
