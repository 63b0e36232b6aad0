/*
 * Sets up the post-effect side of a camera: Initialize makes the background opaque and builds a
 * child object holding a PostEffectMaskCreator and its own mask camera, then the Active/Deactive
 * pairs toggle that child and add or remove a PostEffectRendereImpl wired to the mask creator.
 * Initialize must run before the other methods, which use m_MaskCreator directly.
 */
using UnityEngine;


/// <summary>
/// ポストエフェクト用カメラ
/// </summary>
public class PostEffectCamera : MonoBehaviour
{
	private	Camera						m_Camera;
	private	PostEffectMaskCreator		m_MaskCreator;
	private	PostEffectRendereImpl		m_renderImpl;



	/// <summary>
	/// 初期設定
	/// </summary>
	public	void	Initialize(bool hasEffect)
	{
		// カメラを取得
		m_Camera = GetComponent<Camera>();

		// 背景色を不透明にする
		Color backgroundColor = m_Camera.backgroundColor;
		backgroundColor.a = 1.0f;
		m_Camera.backgroundColor = backgroundColor;


		// マスク生成オブジェクトを作成
		GameObject maskObj = new GameObject(typeof(PostEffectMaskCreator).ToString());
		// worldPositionStays false keeps the new object's identity local transform, so the mask
		// camera shares this camera's position and rotation.
		maskObj.transform.SetParent(transform, false);
		m_MaskCreator = maskObj.AddComponent<PostEffectMaskCreator>();


		// マスク画像を描画するカメラを作成
		Camera maskerCamera = maskObj.AddComponent<Camera>();
		maskerCamera.clearFlags = CameraClearFlags.SolidColor;
		// Ten below the main camera's depth, so the mask camera renders before it each frame,
		// clearing to opaque black.
		maskerCamera.depth = m_Camera.depth - 10.0f;
		maskerCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

		
		// フレアレイヤーを追加
		maskObj.AddComponent("FlareLayer");


		// マスク生成オブジェクトの初期化
		m_MaskCreator.Initialize(m_Camera);


		// エフェクトパネルに初期有効を移譲
		m_MaskCreator.gameObject.SetActive(hasEffect);
	}


	/// <summary>
	/// マスク処理のアクティブ化
	/// </summary>
	public	void	ActiveMask()
	{
		if (m_MaskCreator.gameObject.activeSelf == false)
		{
			m_MaskCreator.gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// マスク処理の非アクティブ化
	/// </summary>
	public	void	DeactiveMask()
	{
		if (m_MaskCreator.gameObject.activeSelf)
		{
			m_MaskCreator.gameObject.SetActive(false);
		}
	}



	/// <summary>
	/// レンダリング処理のアクティブ化
	/// </summary>
	public	void	ActiveRender()
	{
		// Adds the render component only once; repeated calls keep the existing one.
		if (m_renderImpl == null)
		{
			m_renderImpl = gameObject.AddComponent<PostEffectRendereImpl>();
			m_renderImpl.Initialize(m_MaskCreator);
		}
	}


	/// <summary>
	/// レンダリング処理の非アクティブ化
	/// </summary>
	public	void	DeactiveRender()
	{
		Destroy(m_renderImpl);
		m_renderImpl = null;
	}


	/// <summary>
	/// マスクの生成モードを変更
	/// </summary>
	public	void	SetMaskCreatorRenderMode(PostEffectMaskCreator.MaskRenderMode mode)
	{
		if (m_MaskCreator != null)
		{
			m_MaskCreator.SetMaskRenderMode(mode);
		}
	}


	/// <summary>
	/// 自分の破棄処理
	/// </summary>
	private	void	OnDestroy()
	{
		// Unregisters from the controller first, then removes the render component and the mask
		// child this camera created.
		PostEffectController.I.Unregister(this);

		DeactiveRender();

		if (m_MaskCreator != null)
		{
			Destroy(m_MaskCreator.gameObject);
			m_MaskCreator = null;
		}
	}

}
