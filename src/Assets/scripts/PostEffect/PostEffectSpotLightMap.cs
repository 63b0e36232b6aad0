/*
 * Spot light map pass that takes a mask into _MaskTex and blits through the material from
 * Initialize.
 */
using UnityEngine;

public class PostEffectSpotLightMap : PostEffectBase
{
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.SpotLightMap;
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

		// Compares exact runtime types, so a subclass instance is never equal to a plain
		// PostEffectSpotLightMap.
		if(obj.GetType() != this.GetType())
			return false;
		
		return true;
	}
	
	public override int GetHashCode()
	{
		return this.GetType().GetHashCode();
	}
}
