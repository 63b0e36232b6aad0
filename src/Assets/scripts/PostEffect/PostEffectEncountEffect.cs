/*
 * Encounter transition pass that builds its material from the public shader on the first Render,
 * then each frame pushes progress and transitionTex into it before blitting source to destination.
 */
using UnityEngine;


/// <summary>
/// ポストエフェクト
/// エンカウントエフェクト
/// </summary>
public class PostEffectEncountEffect : PostEffectBase
{
	public	float			progress;
	public	Texture2D		transitionTex;
	public	Shader			shader;

	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.EncountEffect;
	}


	// フレーム毎の更新
	public override void Render(RenderTexture src, RenderTexture dest)
	{
		if (m_Material == null)
		{
			// Built here on demand rather than passed to Initialize; HideAndDontSave keeps the
			// material out of the hierarchy and out of saved scenes.
			m_Material = new Material(shader);
			m_Material.hideFlags = HideFlags.HideAndDontSave;
		}

		m_Material.SetFloat("_Progress", progress);
		m_Material.SetTexture("_TransitionTex", transitionTex);

		Graphics.Blit(src, dest, m_Material);
	}


	// イコール処理
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		PostEffectEncountEffect temp = (obj as PostEffectEncountEffect);
		if (temp == null)
			return false;

		return true;
	}


	// ハッシュコード取得
	public override int GetHashCode()
	{
		return typeof(PostEffectEncountEffect).GetHashCode();
	}
}
