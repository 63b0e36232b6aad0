using UnityEngine;

/// <summary>
/// レイヤーを上書きする
/// </summary>
public class OverrideLayer : MonoBehaviour
{
	private LayerMask m_layer = 0;
	private bool m_isRecursive = false;

	// 上書きするレイヤー ( マスクの一番下のビット )
	public LayerMask Layer
	{
		get { return m_layer; }
		set { m_layer = value; Apply(); }
	}

	// 子にも反映するか
	public bool IsRecursive
	{
		get { return m_isRecursive; }
		set { m_isRecursive = value; Apply(); }
	}

	void Start ()
	{
		Apply();
	}

	private void Apply()
	{
		int mask = m_layer.value;
		if(mask == 0)
		{
			return;
		}

		int layer = 0;
		while((mask & (1 << layer)) == 0)
		{
			++layer;
		}

		if(m_isRecursive)
		{
			foreach(Transform child in GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = layer;
			}
		}
		else
		{
			gameObject.layer = layer;
		}
	}
}
