using System.Collections.Generic;
using System.Globalization;

// ComposedCardData, CollectVariousPieceQuestData and CutInEffectData name this namespace in a using;
// the helpers stand in the global namespace, where the other files call them without one.
namespace ExtensionsModule
{
}

//--------------------------------------------------
/// <summary>
/// JSONObject の値取得拡張
/// キーが無い、または値が null の時は既定値を返す
/// </summary>
//--------------------------------------------------
public static class JSONObjectExtensions
{
	public static int GetInt(this JSONObject json, string key, int defaultValue = 0)
	{
		return (int)json.GetLong(key, defaultValue);
	}

	public static long GetLong(this JSONObject json, string key, long defaultValue = 0)
	{
		JSONObject obj = json.GetField(key);
		if(obj == null) return defaultValue;
		switch(obj.type)
		{
		case JSONObject.Type.NUMBER:
			return obj.n == obj.l ? obj.l : (long)obj.n;
		case JSONObject.Type.BOOL:
			return obj.b ? 1 : 0;
		case JSONObject.Type.STRING:
			long val;
			return long.TryParse(obj.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
		}
		return defaultValue;
	}

	public static float GetFloat(this JSONObject json, string key, float defaultValue = 0f)
	{
		JSONObject obj = json.GetField(key);
		if(obj == null) return defaultValue;
		switch(obj.type)
		{
		case JSONObject.Type.NUMBER:
			return (float)obj.n;
		case JSONObject.Type.STRING:
			float val;
			return float.TryParse(obj.str, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
		}
		return defaultValue;
	}

	public static bool GetBool(this JSONObject json, string key, bool defaultValue = false)
	{
		JSONObject obj = json.GetField(key);
		if(obj == null) return defaultValue;
		switch(obj.type)
		{
		case JSONObject.Type.BOOL:
			return obj.b;
		case JSONObject.Type.NUMBER:
			return obj.n != 0;
		case JSONObject.Type.STRING:
			return obj.str == "true" || obj.str == "1";
		}
		return defaultValue;
	}

	public static string GetString(this JSONObject json, string key, string defaultValue = "")
	{
		JSONObject obj = json.GetField(key);
		if(obj == null) return defaultValue;
		switch(obj.type)
		{
		case JSONObject.Type.STRING:
			return obj.str;
		case JSONObject.Type.NUMBER:
		case JSONObject.Type.BOOL:
			return obj.print();
		}
		return defaultValue;
	}

	// 数値配列 (キーが無い時は null)
	public static int[] GetIntArray(this JSONObject json, string key)
	{
		JSONObject obj = json.GetField(key);
		if(obj == null || obj.type != JSONObject.Type.ARRAY) return null;
		int[] result = new int[obj.Count];
		for(int i = 0; i < result.Length; i++)
		{
			result[i] = (int)obj[i].n;
		}
		return result;
	}

	// 文字列配列 (キーが無い時は null)。isConvert で \uXXXX を戻す、isNewLine で「\n」を改行にする
	public static string[] GetStringArray(this JSONObject json, string key, bool isConvert = true, bool isNewLine = false)
	{
		JSONObject obj = json.GetField(key);
		if(obj == null || obj.type != JSONObject.Type.ARRAY) return null;
		string[] result = new string[obj.Count];
		for(int i = 0; i < result.Length; i++)
		{
			string str = obj[i].str ?? string.Empty;
			result[i] = isConvert ? AbstractData.convertJSONUnicode2UTF8WithoutEncoding(str, isNewLine) : str;
		}
		return result;
	}

	// データクラス (キーが無い時は null)
	public static T GetData<T>(this JSONObject json, string key) where T : AbstractData, new()
	{
		JSONObject obj = json.GetField(key);
		if(obj == null || obj.type == JSONObject.Type.NULL) return null;
		T data = new T();
		data.json2Data(obj);
		return data;
	}

	// データクラスのリスト (キーが無い時は空)
	public static List<T> GetDataList<T>(this JSONObject json, string key) where T : AbstractData, new()
	{
		List<T> result = new List<T>();
		JSONObject obj = json.GetField(key);
		if(obj == null || obj.type != JSONObject.Type.ARRAY) return result;
		for(int i = 0; i < obj.Count; i++)
		{
			T data = new T();
			data.json2Data(obj[i]);
			result.Add(data);
		}
		return result;
	}
}
