using UnityEngine;
using System.Globalization;

/// <summary>
/// アセットバンドルパラメータ ( AssetBundleParameter ) の読み出し
/// キーは文字列か ABPUtils の列挙値 ( 列挙名がキー ) で指定し、見つからなければ既定値を返す
/// </summary>
public class ABPController : MonoBehaviour
{
	/// <summary>
	/// Filled on the first lookup for this object. Parameters added under it later are not seen
	/// until Initialize runs again.
	/// </summary>
	private AssetBundleParameter[] m_params;

	/// <summary>
	/// 自身以下のパラメータを集める
	/// </summary>
	public void Initialize()
	{
		// true also collects parameters on inactive children.
		m_params = GetComponentsInChildren<AssetBundleParameter>(true);
	}

	#region 自身以下のパラメータ
	public float GetFloat<T>(T key, float defaultValue)
	{
		return GetFloat(gameObject, key, defaultValue);
	}

	public int GetInt<T>(T key, int defaultValue)
	{
		return GetInt(gameObject, key, defaultValue);
	}

	public bool GetBool<T>(T key, bool defaultValue)
	{
		return GetBool(gameObject, key, defaultValue);
	}

	public string GetString<T>(T key, string defaultValue)
	{
		return GetString(gameObject, key, defaultValue);
	}

	public Vector3 GetVector3<T>(T key, Vector3 defaultValue)
	{
		return GetVector3(gameObject, key, defaultValue);
	}
	#endregion

	#region 指定オブジェクト以下のパラメータ
	public float GetFloat<T>(GameObject obj, T key, float defaultValue)
	{
		string value;
		float result;
		// Invariant culture makes "1.5" parse the same whatever the device locale.
		if(TryGetValue(obj, key, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return defaultValue;
	}

	public int GetInt<T>(GameObject obj, T key, int defaultValue)
	{
		string value;
		int result;
		if(TryGetValue(obj, key, out value) && int.TryParse(value, out result))
		{
			return result;
		}
		return defaultValue;
	}

	public bool GetBool<T>(GameObject obj, T key, bool defaultValue)
	{
		string value;
		if(!TryGetValue(obj, key, out value))
		{
			return defaultValue;
		}

		bool result;
		// "true"/"false" is tried first, then any integer, where nonzero means true, so "2" is
		// true. Anything else gives the default.
		if(bool.TryParse(value, out result))
		{
			return result;
		}
		int intValue;
		if(int.TryParse(value, out intValue))
		{
			return intValue != 0;
		}
		return defaultValue;
	}

	public string GetString<T>(GameObject obj, T key, string defaultValue)
	{
		string value;
		if(TryGetValue(obj, key, out value))
		{
			return value;
		}
		return defaultValue;
	}

	// "x,y,z"
	public Vector3 GetVector3<T>(GameObject obj, T key, Vector3 defaultValue)
	{
		string value;
		if(!TryGetValue(obj, key, out value))
		{
			return defaultValue;
		}

		string[] values = value.Split(',');
		// Fewer than three parts gives the default. Parts after the third are ignored, so
		// "1,2,3,4" yields (1,2,3).
		if(values.Length < 3)
		{
			return defaultValue;
		}

		float x, y, z;
		if(!float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
			|| !float.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
		{
			return defaultValue;
		}
		return new Vector3(x, y, z);
	}

	public T GetObject<T>(GameObject obj, string key) where T : Object
	{
		foreach(AssetBundleParameter param in GetParams(obj))
		{
			Object value;
			if(param != null && param.TryGetObject(key, out value))
			{
				// The first parameter holding the key wins. If its object is not a T, the result
				// is null and the search stops.
				return value as T;
			}
		}
		return null;
	}
	#endregion

	private AssetBundleParameter[] GetParams(GameObject obj)
	{
		// Only this object uses the cache. Any other object is searched afresh on every call.
		if(obj == gameObject)
		{
			if(m_params == null)
			{
				Initialize();
			}
			return m_params;
		}
		return (obj != null) ? obj.GetComponentsInChildren<AssetBundleParameter>(true) : new AssetBundleParameter[0];
	}

	private bool TryGetValue<T>(GameObject obj, T key, out string value)
	{
		AssetBundleParameter[] paramList = GetParams(obj);

		// An enum key matches by its name. The first parameter holding it, in
		// GetComponentsInChildren order, wins.
		string keyString = key.ToString();
		for(int i = 0; i < paramList.Length; ++i)
		{
			if(paramList[i] != null && paramList[i].TryGetValue(keyString, out value))
			{
				return true;
			}
		}
		value = null;
		return false;
	}
}
