using UnityEngine;

/// <summary>
/// 描画順 ( マテリアルの renderQueue ) を上書きする
/// </summary>
public class OverrideRenderQueue : MonoBehaviour
{
	private int m_renderQueue = 3000;
	private bool m_isRecursive = false;

	public int RenderQueue
	{
		get { return m_renderQueue; }
		set { m_renderQueue = value; Apply(); }
	}

	// 子のレンダラーにも反映するか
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
		Renderer[] renderers = m_isRecursive ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>();
		foreach(Renderer target in renderers)
		{
			foreach(Material material in target.materials)
			{
				material.renderQueue = m_renderQueue;
			}
		}
	}
}
