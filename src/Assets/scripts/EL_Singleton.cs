using UnityEngine;

/// <summary>
/// 常駐マネージャの基底クラス.
/// シーンに置かれたインスタンス(Awakeで登録)を返す. 無ければ null.
/// </summary>
public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	private static T m_Instance = null;

	/// <summary>インスタンスの取得.</summary>
	public static T GetInstance()
	{
		if(m_Instance == null)
		{
			T found = (T)FindObjectOfType(typeof(T));
			// 見つけた時にAwakeで登録済みならそのまま使う
			if(m_Instance == null && found != null)
			{
				m_Instance = found;
				m_Instance.Initialize();
			}
		}
		return m_Instance;
	}

	/// <summary>GetInstance()の略.</summary>
	public static T I
	{
		get { return GetInstance(); }
	}

	/// <summary>インスタンスが存在するか.</summary>
	public static bool IsValid()
	{
		return GetInstance() != null;
	}

	protected virtual void Awake()
	{
		if(m_Instance == null)
		{
			m_Instance = (T)this;
			Initialize();
		}
	}

	protected virtual void OnDestroy()
	{
		if(m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>初期化.</summary>
	protected virtual void Initialize()
	{
	}
}
