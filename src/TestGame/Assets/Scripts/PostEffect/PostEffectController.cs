using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ポストエフェクト管理
/// 登録したカメラに、追加したエフェクトをかける
/// </summary>
public class PostEffectController : EL_Singleton<PostEffectController>
{
	/// <summary>
	/// エフェクトタイプ
	/// </summary>
	public	enum	TYPE
	{
		NONE,
		Blur,
		EncountEffect,
		LUTColorCorrection,
		PointDistortion,
		SpotLightMap,
		ViewportDecal,
		VortexEffect,
	}


	/// <summary>
	/// マスクに使うチャンネル ( マテリアルの _Mask )
	/// </summary>
	public	enum	MaskType
	{
		NONE,
		R,
		G,
		B,
		A,
	}


	private	List<PostEffectCamera>	m_CameraList = new List<PostEffectCamera>();
	private	List<PostEffectBase>	m_EffectList = new List<PostEffectBase>();



	/// <summary>
	/// 初期化
	/// </summary>
	protected override void	Initialize()
	{
	}


	/// <summary>
	/// エフェクトを生成
	/// </summary>
	public	static	PostEffectBase	CreateEffect(TYPE type, Material material)
	{
		PostEffectBase effect = null;
		switch (type)
		{
		case TYPE.Blur:					effect = new PostEffectBlur();					break;
		case TYPE.EncountEffect:		effect = new PostEffectEncountEffect();			break;
		case TYPE.LUTColorCorrection:	effect = new PostEffectLUTColorCorrection();	break;
		case TYPE.PointDistortion:		effect = new PostEffectPointDistortion();		break;
		case TYPE.SpotLightMap:			effect = new PostEffectSpotLightMap();			break;
		case TYPE.ViewportDecal:		effect = new PostEffectViewportDecal();			break;
		case TYPE.VortexEffect:			effect = new PostEffectVortexEffect();			break;
		default:
			return null;
		}

		effect.Initialize(material);
		return effect;
	}


	/// <summary>
	/// マスクタイプからマテリアルの _Mask に渡す値を取得
	/// </summary>
	public	static	Vector4	GetMaterialMaskVector(MaskType maskType)
	{
		switch (maskType)
		{
		case MaskType.R:	return new Vector4(1.0f, 0.0f, 0.0f, 0.0f);
		case MaskType.G:	return new Vector4(0.0f, 1.0f, 0.0f, 0.0f);
		case MaskType.B:	return new Vector4(0.0f, 0.0f, 1.0f, 0.0f);
		case MaskType.A:	return new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
		}
		return Vector4.zero;
	}


	/// <summary>
	/// カメラを登録
	/// </summary>
	public	void	Register(Camera camera)
	{
		if (camera == null || IsRegister(camera))
		{
			return;
		}

		PostEffectCamera postEffectCamera = camera.gameObject.AddComponent<PostEffectCamera>();
		postEffectCamera.Initialize(HasActiveEffect());
		m_CameraList.Add(postEffectCamera);

		UpdateCamera(postEffectCamera);
	}


	/// <summary>
	/// 登録済みのカメラか
	/// </summary>
	public	bool	IsRegister(Camera camera)
	{
		return (FindPostEffectCamera(camera) != null);
	}


	/// <summary>
	/// 登録を解除 ( PostEffectCamera の破棄時 )
	/// </summary>
	public	void	Unregister(PostEffectCamera postEffectCamera)
	{
		m_CameraList.Remove(postEffectCamera);
	}


	/// <summary>
	/// カメラからポストエフェクトを外す
	/// </summary>
	public	void	DestroyPostEffectCamera(Camera camera)
	{
		PostEffectCamera postEffectCamera = FindPostEffectCamera(camera);
		if (postEffectCamera == null)
		{
			return;
		}

		m_CameraList.Remove(postEffectCamera);
		Destroy(postEffectCamera);
	}


	/// <summary>
	/// エフェクトを追加 ( 同じタイプのエフェクトは一つだけ )
	/// </summary>
	public	bool	AddPostEffect(PostEffectBase effect)
	{
		if (effect == null || m_EffectList.Contains(effect))
		{
			return false;
		}

		m_EffectList.Add(effect);
		UpdateCameraAll();
		return true;
	}


	/// <summary>
	/// エフェクトを削除
	/// </summary>
	public	void	RemovePostEffect(PostEffectBase effect)
	{
		m_EffectList.Remove(effect);
		UpdateCameraAll();
	}


	/// <summary>
	/// エフェクトを全て削除
	/// </summary>
	public	void	ClearAllPostEffect()
	{
		m_EffectList.Clear();
		UpdateCameraAll();
	}


	/// <summary>
	/// タイプを指定してエフェクトの有効を切り替える
	/// </summary>
	public	void	SetPostEffectActive(TYPE type, bool isActive)
	{
		foreach (PostEffectBase effect in m_EffectList)
		{
			if (effect.Type == type)
			{
				effect.Enabled = isActive;
			}
		}
		UpdateCameraAll();
	}


	/// <summary>
	/// 有効なエフェクトを追加順に取得
	/// </summary>
	public	List<PostEffectBase>	GetActiveEffectList()
	{
		return m_EffectList.FindAll(effect => effect.Enabled);
	}


	private	bool	HasActiveEffect()
	{
		return m_EffectList.Exists(effect => effect.Enabled);
	}


	private	PostEffectCamera	FindPostEffectCamera(Camera camera)
	{
		if (camera == null)
		{
			return null;
		}

		m_CameraList.RemoveAll(postEffectCamera => postEffectCamera == null);
		return m_CameraList.Find(postEffectCamera => postEffectCamera.gameObject == camera.gameObject);
	}


	private	void	UpdateCameraAll()
	{
		m_CameraList.RemoveAll(postEffectCamera => postEffectCamera == null);
		foreach (PostEffectCamera postEffectCamera in m_CameraList)
		{
			UpdateCamera(postEffectCamera);
		}
	}


	// 有効なエフェクトがあるときだけマスク生成とレンダリングを行う
	private	void	UpdateCamera(PostEffectCamera postEffectCamera)
	{
		if (HasActiveEffect())
		{
			postEffectCamera.ActiveMask();
			postEffectCamera.ActiveRender();
		}
		else
		{
			postEffectCamera.DeactiveMask();
			postEffectCamera.DeactiveRender();
		}
	}
}
