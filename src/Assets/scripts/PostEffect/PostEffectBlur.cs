/*
 * Blur pass that blits source to destination through the material set at Initialize; every
 * instance equals every other and hashes by type, so a set holds at most one.
 */
using UnityEngine;

public class PostEffectBlur : PostEffectBase
{
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.Blur;
	}
	
	public override void Render(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, m_Material);
	}
	
	public override bool Equals(object obj)
	{
		if(null == obj)
			return false;

		PostEffectBlur temp = (obj as PostEffectBlur);
		if(null == temp)
			return false;

		return true;
	}
	
	public override int GetHashCode()
	{
		return typeof(PostEffectBlur).GetHashCode();
	}
}
