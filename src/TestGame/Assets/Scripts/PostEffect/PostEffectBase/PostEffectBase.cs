using UnityEngine;

/// <summary>
/// ポストエフェクトインターフェイス
/// </summary>
public abstract class PostEffectBase
{
	protected Material	m_Material;


	/// <summary>
	/// エフェクトタイプを取得
	/// </summary>
	protected abstract PostEffectController.TYPE	GetEffectType();


	/// <summary>
	/// コンストラクタ
	/// </summary>
	protected	PostEffectBase()
	{
		Enabled = true;
	}


	/// <summary>
	/// プロパティ
	/// </summary>
	public	PostEffectController.TYPE		Type
	{
		get { return GetEffectType(); }
	}


	/// <summary>
	/// プロパティ
	/// </summary>
	public	Material	material
	{
		get { return m_Material; }
	}


	/// <summary>
	/// プロパティ
	/// </summary>
	public	bool	Enabled
	{
		get;
		set;
	}


	/// <summary>
	/// 初期化処理
	/// </summary>
	public	virtual void	Initialize(Material material)
	{
		m_Material = material;
	}


	/// <summary>
	/// マスクをセット
	/// </summary>
	public	virtual void	SetMask(RenderTexture mask)
	{}
	

	/// <summary>
	/// レンダリング処理
	/// </summary>
	public	virtual void	Render(RenderTexture src, RenderTexture dest)
	{}
}
