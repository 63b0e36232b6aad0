/*
 * Viewport decal pass: SetMask feeds _MaskTex on the material from Initialize and Render blits
 * source to destination through it; instances are equal whenever both are this type or a subclass.
 */
using UnityEngine;

public class PostEffectViewportDecal : PostEffectBase
{
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.ViewportDecal;
	}
	
	public override void SetMask (RenderTexture mask)
	{
		m_Material.SetTexture ("_MaskTex", mask);
	}

	public override void Render(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, m_Material);
	}
	
	public override bool Equals(object obj)
	{
		if(null == obj)
			return false;

		PostEffectViewportDecal temp = (obj as PostEffectViewportDecal);
		if(null == temp)
			return false;

		return true;
	}
	
	public override int GetHashCode()
	{
		return typeof(PostEffectViewportDecal).GetHashCode();
	}
}
