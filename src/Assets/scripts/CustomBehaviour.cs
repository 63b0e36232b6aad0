using UnityEngine;

/// <summary>
/// 機能(Function)と状態(State)で動くビヘイビアの基底クラス.
/// RequestFunction で機能を始めると状態は 1 から始まり、ForwardState / BackState で進む・戻る.
/// FinishFunction で機能を終える. Sleep すると Update が止まる.
/// </summary>
public class CustomBehaviour : MonoBehaviour
{
	/// <summary>機能なし</summary>
	public const int FUNCTION_NONE = 0;
	/// <summary>機能を始めた時の状態</summary>
	public const int STATE_START = 1;

	private int m_gameFunction = FUNCTION_NONE;
	private int m_gameState = 0;
	private Transform m_cachedTransform = null;

	/// <summary>実行中の機能</summary>
	public int GameFunction
	{
		get { return m_gameFunction; }
	}

	/// <summary>機能の中の状態</summary>
	public int GameState
	{
		get { return m_gameState; }
	}

	/// <summary>動いている(Sleepしていない)か</summary>
	public bool IsValid
	{
		get { return enabled; }
	}

	/// <summary>実行中の機能が無いか</summary>
	public bool IsRequestEnd
	{
		get { return m_gameFunction == FUNCTION_NONE; }
	}

	public Transform CachedTransform
	{
		get
		{
			if(m_cachedTransform == null)
			{
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
	}

	protected virtual void Awake()
	{
		m_cachedTransform = transform;
	}

	/// <summary>機能を始める</summary>
	public void RequestFunction(int function)
	{
		m_gameFunction = function;
		m_gameState = STATE_START;
	}

	/// <summary>機能を始めて、Updateを動かす</summary>
	public void RequestFunctionWithWakeup(int function)
	{
		RequestFunction(function);
		Wakeup();
	}

	/// <summary>機能を終える</summary>
	public void FinishFunction()
	{
		m_gameFunction = FUNCTION_NONE;
		m_gameState = 0;
	}

	/// <summary>機能を終えて、Updateを止める</summary>
	public void FinishFunctionWithSleep()
	{
		FinishFunction();
		Sleep();
	}

	/// <summary>次の状態へ</summary>
	public void ForwardState()
	{
		m_gameState++;
	}

	/// <summary>前の状態へ</summary>
	public void BackState()
	{
		m_gameState--;
	}

	/// <summary>状態を変える</summary>
	public void SetState(int state)
	{
		m_gameState = state;
	}

	public void Sleep()
	{
		enabled = false;
	}

	public void Wakeup()
	{
		enabled = true;
	}

	/// <summary>名前で子を探す (root が null なら全体から)</summary>
	public GameObject SearchGameObject(string name, GameObject root)
	{
		if(root == null)
		{
			return GameObject.Find(name);
		}
		Transform found = root.transform.Find(name);
		if(found != null)
		{
			return found.gameObject;
		}
		foreach(Transform child in root.GetComponentsInChildren<Transform>(true))
		{
			if(child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	public void SetLocalScale(Vector3 scale)
	{
		CachedTransform.localScale = scale;
	}
}
