/*
 * Base class for the award result windows. Subclasses implement Parse to find their own parts, and
 * this class supplies the helpers they share. ParseTitleBanner finds the title banner under a
 * given root, reads its texture and sizes the banner from that texture. GenerateBackButton loads
 * and places one back button per window, and GenerateExSpriteFontObj creates a scaled text object
 * under any parent. The nested ImageObject wraps one GameObject and its Renderer, so its texture,
 * scale and visibility can be changed through calls that check for null first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 結果UIのウィンドウベースクラス
/// </summary>
public abstract class AbstractAwardWindow : MonoBehaviour
{
	/// <summary>
	/// 一枚絵の画像オブジェクト
	/// </summary>
	[System.Serializable]
	public class ImageObject
	{
		private GameObject m_gameObject;
		private Renderer m_renderer;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ImageObject()
		{
			m_gameObject = null;
			m_renderer   = null;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ImageObject( GameObject _go, Renderer _r )
		{
			m_gameObject = _go;
			m_renderer   = _r;
		}

		public GameObject GetGameObject { get { return m_gameObject; } }
		/// <summary>
		/// The Renderer is found with GetComponent on first access and cached in m_renderer, so
		/// later calls reuse it.
		/// </summary>
		public Renderer   GetRenderer   { get { return m_renderer ?? ( m_renderer = GetGameObject.GetComponent<Renderer>() ); } }
		public Transform  GetTransform  { get { return GetGameObject.transform; } }

		/// <summary>
		/// テクスチャのset
		/// </summary>
		public bool SetTexture( Texture2D _tex )
		{
			if ( _tex == null )
			{
				return false;
			}
			// オブジェクト、レンダラーどちらかでもnullならリターン
			if (GetGameObject == null || GetRenderer == null)
			{
				return false;
			}
			// Assigning through material gives this renderer its own material instance in Unity,
			// so other objects that share the original material keep their texture.
			GetRenderer.material.mainTexture = _tex;
			return true;
		}

		/// <summary>
		/// 画像の拡大率の調整
		/// </summary>
		public void AdjustTextureScale()
		{
			if ( GetRenderer == null )
			{
				return ;
			}
			Texture2D tex = (Texture2D)GetRenderer.material.mainTexture;
			// Sizes the object at one unit per 100 pixels, so a 512x256 texture gives a local
			// scale of (5.12, 2.56, 1).
			GetRenderer.transform.localScale = new Vector3( tex.width / 100f, tex.height / 100f, 1f );
		}

		/// <summary>
		/// オブジェクトの表示／非表示を切り替えます
		/// </summary>
		void SwitchObjectActivation( bool _visible )
		{
			if ( GetGameObject == null )
			{
				return;
			}
			if ( GetGameObject.activeSelf == _visible )
			{
				return;
			}
			GetGameObject.SetActive( _visible );
		}
		/// <summary>
		/// オブジェクトの表示ON
		/// </summary>
		public void ActivateObject()
		{
			SwitchObjectActivation( true );
		}
		/// <summary>
		/// オブジェクトの表示OFF
		/// </summary>
		public void DeactivateObject()
		{
			SwitchObjectActivation( false );
		}

		/// <summary>
		/// RendererのEnableの切り替え
		/// </summary>
		/// <param name="_visible"></param>
		void SwtichRendererEnable( bool _visible )
		{
			if ( GetRenderer == null )
			{
				return;
			}

			// Unlike ActivateObject and DeactivateObject, this only turns drawing on or off; the
			// GameObject and its other components stay active.
			GetRenderer.enabled = _visible;
		}
		/// <summary>
		/// Rendererの可視化
		/// </summary>
		public void SetVisible()
		{
			SwtichRendererEnable( true );
		}
		/// <summary>
		/// Rendererの不可視化
		/// </summary>
		public void SetInvisible()
		{
			SwtichRendererEnable( false );
		}
	}

	// ウィンドウ描画に必要なルートオブジェクト
	protected GameObject m_rootObject;
	public  GameObject RootObject { get { return m_rootObject; } }
	// トップバナー（タイトル部分）のビルボード座標調整用
	protected GameObject m_titleBannerRoot;
	public  GameObject TitleBannerRoot { get { return m_titleBannerRoot; } }

	// UIのトップタイトルオブジェクト
	protected GameObject m_titleBannerObject;
	public  GameObject TitleBannerObject { get { return m_titleBannerObject; } }

	// コンテストのタイトル画像
	protected Texture2D m_titleTexture;
	public  Texture2D TitleTexture { get { return m_titleTexture; } }

	// 戻るボタンのルートオブジェクト
	protected GameObject m_backButtonObject;
	public  GameObject BackButtonObj { get { return m_backButtonObject; } } 

	// ボタンのゲームオブジェクトリスト
	protected List<GameObject> m_buttonObjList = new List<GameObject>();
	public List<GameObject> ButtonObjList { get { return m_buttonObjList; } }

	// UIオブジェクトの設定ファイルパス系
	protected readonly string UI_TOP_BANNER_ROOT = "UI_TOP_BANNER";
	readonly string UI_TOP_TITLE_OBJ = "TITLE";
	protected static readonly string UI_BACK_BUTTON  = "Prefabs/Award/UI_BackButton";
	private static readonly Vector3 POSITION_BACK_BUTTON = new Vector3( -180, 370, -100 );

	protected static readonly string EX_SPRITE_FONT_OBJECT = "Prefabs/System/FontObject";
	protected static readonly Vector2 EX_SPRITE_FONT_SCALE = new Vector2( 0.64f, 0.64f );

	/// <summary>
	/// 戻るボタンオブジェクトの生成
	/// </summary>
	protected bool GenerateBackButton()
	{
		// Only one back button is made per window: a second call returns false without loading the
		// prefab again.
		if ( BackButtonObj != null )
		{
			return false;
		}

		GameObject backButtonObj = (GameObject)Instantiate( Resources.Load( UI_BACK_BUTTON ) );
		if ( backButtonObj == null )
		{
			return false;
		}

		m_backButtonObject = backButtonObj;

		Transform tra = BackButtonObj.transform;
		// Parented to this window so it moves and hides with it. The local position comes from the
		// virtual GetBackButtonPosition, which returns (-180, 370, -100) unless a subclass
		// overrides it.
		tra.parent        = transform;
		tra.localPosition = GetBackButtonPosition();
		return true;
	}

	/// <summary>
	/// ウィンドウ上部のタイトルバナー部分のパース.
	/// </summary>
	protected void ParseTitleBanner( Transform _root )
	{
		if ( _root == null )
		{
			return;
		}

		// Matches direct children whose name contains TITLE anywhere in it; if several match, the
		// last one in hierarchy order wins.
		foreach ( Transform child in _root )
		{
			if ( child.name.Contains( UI_TOP_TITLE_OBJ ) )
			{
				m_titleBannerObject = child.gameObject;
			}
		}
		if ( TitleBannerObject != null )
		{
			Renderer tRenderer = TitleBannerObject.GetComponent<Renderer>();

			if ( tRenderer != null )
			{
				m_titleTexture = (Texture2D)tRenderer.material.mainTexture;
			}
		}

		// テクスチャの大きさで調整
		int contestId = EL_Singleton<GameManager>.GetInstance().WorldContestId;
		// When Consts.IsAward2018 holds for the contest, the banner keeps its authored scale.
		// Otherwise it uses the same 100-pixels-per-unit rule, so a 300x80 title texture gives (3,
		// 0.8, 1).
		if( TitleTexture != null && !Consts.IsAward2018( contestId )){
			TitleBannerObject.transform.localScale = new Vector3(TitleTexture.width / 100f, TitleTexture.height / 100f, 1 );
		}
	}

	/// <summary>
	/// imageのテクスチャ設定
	/// </summary>
	protected bool SetTexture( ImageObject _obj, Texture2D _tex )
	{
		if ( _obj == null || _tex == null )
		{
			return false;
		}

		// Returns false for a null wrapper or texture, otherwise whatever ImageObject.SetTexture
		// reports.
		return _obj.SetTexture( _tex );
	}
	
	/// <summary>
	/// ウィンドウのパースを規定するメソッド
	/// </summary>
	public abstract bool Parse();

	/// <summary>
	/// 戻るボタンの座標の取得
	/// </summary>
	protected virtual Vector3 GetBackButtonPosition()
	{
		return POSITION_BACK_BUTTON;
	}

	public static exSpriteFont GenerateExSpriteFontObj( GameObject _parentObj )
	{
		// Static, so a text object can be created without a window instance. The new object is
		// parented under _parentObj and its transform goes through Utils.InitTransform before the
		// exSpriteFont scale is set to 0.64 on both axes.
		GameObject obj = (GameObject)Instantiate( Resources.Load( EX_SPRITE_FONT_OBJECT ) );
		obj.transform.parent = _parentObj.transform;
		Utils.InitTransform(obj.transform);

		exSpriteFont sf = obj.GetComponent<exSpriteFont>();
		sf.scale = EX_SPRITE_FONT_SCALE;
		return sf;
	}
}
