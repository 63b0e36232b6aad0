/*
 * Point distortion pass: SetMask hands a mask texture to the material's _MaskTex, Render blits
 * through that material, and instances compare equal by type.
 */
using UnityEngine;

public class PostEffectPointDistortion : PostEffectBase
{
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.PointDistortion;
	}
	
	public override void SetMask (RenderTexture mask)
	{
		// m_Material is set only by Initialize, so calling this before Initialize throws on the
		// null material.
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

		PostEffectPointDistortion temp = (obj as PostEffectPointDistortion);
		if(null == temp)
			return false;

		return true;
	}
	
	public override int GetHashCode()
	{
		return typeof(PostEffectPointDistortion).GetHashCode();
	}
}
