using UnityEngine;

/// <summary>
/// 地形戦のスポットライト: パラメータのオブジェクトの位置をライトの中心としてマテリアルに渡す.
/// </summary>
public class SpotLightMapEffect : MonoBehaviour
{
	private Material m_material;
	private GameObject m_paramRoot;

	public void StartEffect(Material material, GameObject paramRoot)
	{
		m_material = material;
		m_paramRoot = paramRoot;
		UpdateParam();
	}

	void LateUpdate()
	{
		UpdateParam();
	}

	private void UpdateParam()
	{
		if (m_material == null || m_paramRoot == null)
		{
			return;
		}
		Vector3 pos = m_paramRoot.transform.position;
		m_material.SetVector("_Center", new Vector4(pos.x, pos.y, pos.z, 0f));
	}
}
