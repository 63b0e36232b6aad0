using UnityEngine;
using System;

/// <summary>
/// アセットバンドルのオブジェクトに持たせるパラメータ ( キーと値の組 )
/// ABPController で読み出す
/// </summary>
public class AssetBundleParameter : MonoBehaviour
{
	[Serializable]
	public class Param
	{
		public string key = string.Empty;
		public string value = string.Empty;
	}

	[Serializable]
	public class ObjectParam
	{
		public string key = string.Empty;
		public UnityEngine.Object value;
	}

	[SerializeField]
	private Param[] m_params = new Param[0];

	[SerializeField]
	private ObjectParam[] m_objectParams = new ObjectParam[0];

	/// <summary>
	/// キーに対応する値を取得する
	/// </summary>
	public bool TryGetValue(string key, out string value)
	{
		for(int i = 0; i < m_params.Length; ++i)
		{
			if(m_params[i] != null && m_params[i].key == key)
			{
				value = m_params[i].value;
				return true;
			}
		}
		value = null;
		return false;
	}

	/// <summary>
	/// キーに対応するオブジェクト ( テクスチャなど ) を取得する
	/// </summary>
	public bool TryGetObject(string key, out UnityEngine.Object value)
	{
		for(int i = 0; i < m_objectParams.Length; ++i)
		{
			if(m_objectParams[i] != null && m_objectParams[i].key == key)
			{
				value = m_objectParams[i].value;
				return true;
			}
		}
		value = null;
		return false;
	}
}
