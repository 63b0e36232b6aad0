using UnityEngine;


/// <summary>
/// ポストエフェクト用マスク画像の生成
/// 対象カメラと同じ画角でマスク用テクスチャに描画する
/// </summary>
public class PostEffectMaskCreator : MonoBehaviour
{
	/// <summary>
	/// マスクの生成モード
	/// </summary>
	public	enum	MaskRenderMode
	{
		Normal,		// 対象カメラと同じものを描画
		None,		// 何も描画しない ( マスクなし )
	}


	private	Camera			m_Camera;
	private	Camera			m_TargetCamera;
	private	RenderTexture	m_MaskTexture;



	/// <summary>
	/// プロパティ
	/// </summary>
	public	RenderTexture	MaskTexture
	{
		get { return m_MaskTexture; }
	}


	/// <summary>
	/// 初期設定
	/// </summary>
	public	void	Initialize(Camera targetCamera)
	{
		m_TargetCamera = targetCamera;
		m_Camera = GetComponent<Camera>();

		m_MaskTexture = new RenderTexture(Screen.width, Screen.height, 16);
		m_Camera.targetTexture = m_MaskTexture;

		CopyCameraSetting();
		SetMaskRenderMode(MaskRenderMode.Normal);
	}


	/// <summary>
	/// マスクの生成モードを変更
	/// </summary>
	public	void	SetMaskRenderMode(MaskRenderMode mode)
	{
		m_Camera.cullingMask = (mode == MaskRenderMode.Normal) ? m_TargetCamera.cullingMask : 0;
	}


	/// <summary>
	/// 対象カメラの画角に合わせる
	/// </summary>
	private	void	LateUpdate()
	{
		if (m_TargetCamera != null)
		{
			CopyCameraSetting();
		}
	}


	private	void	CopyCameraSetting()
	{
		m_Camera.orthographic		= m_TargetCamera.orthographic;
		m_Camera.orthographicSize	= m_TargetCamera.orthographicSize;
		m_Camera.fieldOfView		= m_TargetCamera.fieldOfView;
		m_Camera.nearClipPlane		= m_TargetCamera.nearClipPlane;
		m_Camera.farClipPlane		= m_TargetCamera.farClipPlane;
	}


	/// <summary>
	/// 破棄処理
	/// </summary>
	private	void	OnDestroy()
	{
		if (m_MaskTexture != null)
		{
			m_MaskTexture.Release();
			m_MaskTexture = null;
		}
	}
}
