/*
 * Vortex pass that starts with a shader found by name, radius 0.4, angle 50 and center (0.5, 0.5),
 * then on the first Render builds its material and each frame hands these public values to
 * ImageEffects.RenderDistortion.
 */
using UnityEngine;

/// <summary>
/// ポストエフェクト
/// 渦
/// </summary>
public class PostEffectVortexEffect : PostEffectBase
{
	public Shader shader;
	public	Vector2		radius;
	public	float		angle;
	public	Vector2		center;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public	PostEffectVortexEffect()
	{
		// Shader.Find returns null when no shader of that name is in the build, and the Material
		// constructor in Render then receives that null.
		shader = Shader.Find("Hidden/Twist Effect");
		radius = new Vector2(0.4f, 0.4f);
		angle = 50;
		center = new Vector2(0.5f, 0.5f);
	}


	/// <summary>
	/// エフェクトタイプを取得
	/// </summary>
	protected override PostEffectController.TYPE GetEffectType()
	{
		return PostEffectController.TYPE.VortexEffect;
	}
	




	/// <summary>
	/// フレーム毎のレンダリング
	/// </summary>
	public override void Render(RenderTexture src, RenderTexture dest)
	{
		// マテリアルが作られていなかったら作成する
		if (m_Material == null)
		{
			m_Material = new Material(shader);
			m_Material.hideFlags = HideFlags.HideAndDontSave;
		}


		ImageEffects.RenderDistortion(m_Material, src, dest, angle, center, radius);

	}
	
	
	/// <summary>
	/// 比較
	/// </summary>
	public override bool Equals(object obj)
	{
		if(null == obj)
			return false;

		PostEffectVortexEffect temp = (obj as PostEffectVortexEffect);
		if(null == temp)
			return false;

		return true;
	}
	

	public override int GetHashCode()
	{
		return typeof(PostEffectVortexEffect).GetHashCode();
	}
}
