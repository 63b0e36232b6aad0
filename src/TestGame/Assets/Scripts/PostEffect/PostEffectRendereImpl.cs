using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ポストエフェクトのレンダリング処理
/// カメラの描画結果に有効なエフェクトを順にかける
/// </summary>
public class PostEffectRendereImpl : MonoBehaviour
{
	private	PostEffectMaskCreator	m_MaskCreator;



	/// <summary>
	/// 初期設定
	/// </summary>
	public	void	Initialize(PostEffectMaskCreator maskCreator)
	{
		m_MaskCreator = maskCreator;
	}


	/// <summary>
	/// レンダリング処理
	/// </summary>
	private	void	OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		List<PostEffectBase> effectList = null;
		if (EL_Singleton<PostEffectController>.IsValid())
		{
			effectList = PostEffectController.I.GetActiveEffectList();
		}

		if (effectList == null || effectList.Count <= 0)
		{
			Graphics.Blit(src, dest);
			return;
		}

		RenderTexture mask = null;
		if (m_MaskCreator != null && m_MaskCreator.gameObject.activeSelf)
		{
			mask = m_MaskCreator.MaskTexture;
		}

		RenderTexture current = src;
		foreach (PostEffectBase effect in effectList)
		{
			if (mask != null)
			{
				effect.SetMask(mask);
			}

			RenderTexture next = RenderTexture.GetTemporary(src.width, src.height);
			effect.Render(current, next);

			if (current != src)
			{
				RenderTexture.ReleaseTemporary(current);
			}
			current = next;
		}

		Graphics.Blit(current, dest);
		RenderTexture.ReleaseTemporary(current);
	}
}
