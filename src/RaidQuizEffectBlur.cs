using UnityEngine;

/// <summary>
/// 討伐クイズ演出中の画面エフェクト（カメラに付けて、シェーダーでぼかしとグレースケールをかける）
/// </summary>
public class RaidQuizEffectBlur : MonoBehaviour
{
	public Shader shader;				// Raid/MotionBlur
	public float grayOutRate = 0f;		// グレースケールの割合（0:カラー 1:グレー）

	private Material m_material;

	/// <summary>
	/// Without a shader the frame is copied unchanged. The material is made once and receives
	/// grayOutRate every frame.
	/// </summary>
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (shader == null)
		{
			Graphics.Blit(source, destination);
			return;
		}
		if (m_material == null)
		{
			m_material = new Material(shader);
		}
		m_material.SetFloat("_GrayOutRate", grayOutRate);
		Graphics.Blit(source, destination, m_material);
	}

	private void OnDestroy()
	{
		if (m_material != null)
		{
			DestroyImmediate(m_material);
			m_material = null;
		}
	}
}
