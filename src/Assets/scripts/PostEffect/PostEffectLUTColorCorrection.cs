/*
 * LUT color correction pass that blits source to destination through the material passed to
 * Initialize; any two instances are equal and hash alike, so collections keep one of this type.
 */
using UnityEngine;

public class PostEffectLUTColorCorrection : PostEffectBase
{
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.LUTColorCorrection;
	}
	
	public override void Render(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, m_Material);
	}
	
	public override bool Equals(object obj)
	{
		if(null == obj)
			return false;

		PostEffectLUTColorCorrection temp = (obj as PostEffectLUTColorCorrection);
		if(null == temp)
			return false;

		return true;
	}
	
	public override int GetHashCode()
	{
		return typeof(PostEffectLUTColorCorrection).GetHashCode();
	}
}
