/*
 * Singleton that owns the award UI. Initialize creates UI_ROOT under the manager, and
 * GenerateBGAsset creates the downloaded background under that root once. Window controllers are
 * kept in a list in registration order and are looked up by type; the last one registered counts
 * as the top window. Destroying a controller both unregisters it and destroys its GameObject. The
 * manager also keeps the last pressed button ID and the contest title texture for other screens to
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 結果UIマネージャー.
/// UIのルートオブジェクト、共通背景、ウィンドウのコントローラ群を管理する。
/// </summary>
public class AwardUIManager : EL_Singleton<AwardUIManager>
{
	public const float DIALOG_POSITION_Z = -400;

	/// <summary>
	/// IDs are grouped by range: 1–15 content categories, the 100s navigation and playback
	/// controls, the 200s filters, 300 art display, and 1000 and up EvolFestival.
	/// </summary>
	public enum BUTTON_ID
	{
		INVALID         = 0,
		MVE             = 1,
		FEMALE          = 2,
		MALE            = 3,
		VOICE           = 4,
		BGM             = 5,
		ART             = 6,
		RESULT          = 7,
		RULE            = 8,
		FEMALE1314      = 9,
		MALE1314        = 10,
		FEMALE1516      = 11,
		MALE1516        = 12,
		FEMALE1718      = 13,
		MALE1718        = 14,
		MVES            = 15,

		BACKBUTTON      = 100,
		FIRST_ARROW     = 101,
		LEFT_ARROW      = 102,
		SWITCH_PAGE     = 103,
		RIGHT_ARROW     = 104,
		LAST_ARROW      = 105,
		VOTE            = 106,
		STATUS          = 107,
		PLAY            = 108,
		STOP            = 109,
		PLUS            = 110,
		MINUS           = 111,
		SLIDER          = 112,

		FILTER_FIRE     = 200,
		FILTER_WATER    = 201,
		FILTER_THUNDER  = 202,
		FILTER_EVENT    = 203,
		FILTER_STRING   = 204,

		DISPLAY_UI_ART  = 300,

		// EvolFestival用.
		EVOLFES_GROUPS   = 1000,
		EVOLFES_SELECTION = 1100,
		EVOLFES_MIDDLE	  = 1101,
		EVOLFES_RULE      = 1102,
	}

	// ウィンドウのコントローラ群は管理マネージャーで管理する
	private List<AbstractAwardWindowController> m_windowControllers = new List<AbstractAwardWindowController>();

	// UIを管理するルートオブジェクト
	private GameObject m_uiRootObj;
	public  GameObject UiRootObj { get { return m_uiRootObj; } }

	/// <summary>
	/// 前回押されたボタンIDの保存.
	/// </summary>
	private int m_prevPressedButtonId = (int)BUTTON_ID.INVALID;

	private GameObject    m_bgAssetObject   = null;

	private Texture2D     m_contestTitleImage   = null;

	/// <summary>
	/// 押されたボタンIDの保存.
	/// </summary>
	/// <param name="_id">ボタンのID</param>
	public void SetPressedButtonID( int _id )
	{
		m_prevPressedButtonId = _id;
	}

	public int GetPressedButtonID()
	{
		return m_prevPressedButtonId;
	}

	public Texture2D ContestTitleImage { get { return m_contestTitleImage; } }

	/// <summary>
	/// コンテストのタイトル画像のセット
	/// </summary>
	public void SetContestTitleImage( Texture2D _tex )
	{
		m_contestTitleImage = _tex;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Initialize()
	{
		m_uiRootObj = new GameObject();
		m_uiRootObj.name = "UI_ROOT";

		Transform tra = m_uiRootObj.transform;
		tra.parent = transform;
		tra.localPosition = Vector3.zero;
		tra.localScale    = Vector3.one;
	}

	/// <summary>
	/// 共通背景アセットの生成
	/// </summary>
	public bool GenerateBGAsset()
	{
		// Once the background exists, later calls return true without creating it again.
		if ( m_bgAssetObject != null )
		{
			return true;
		}

		// ダウンロード済みのアセットを取得
		Object asset = EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( EL_Singleton<AwardResourceDataManager>.I.GetBGAssetData().FileName );
		if ( asset == null )
		{
			return false;
		}

		// 生成してみる
		m_bgAssetObject = (GameObject)Instantiate( asset );

		// UIマネージャとバインド
		Transform tra = m_bgAssetObject.transform;
		tra.parent = m_uiRootObj.transform;

		return true;
	}

	/// <summary>
	/// ウィンドウのコントローラを登録する
	/// </summary>
	public void RegisterWindowController( AbstractAwardWindowController _wc )
	{
		if ( _wc == null )
		{
			return;
		}

		// Duplicates are checked by reference, so the same controller is never listed twice, but
		// two instances of one type can both be registered.
		if ( IsRegisteredWindowController( _wc ) )
		{
			return;
		}

		m_windowControllers.Add( _wc );
	}

	/// <summary>
	/// 指定したコントローラが存在するかどうか
	/// </summary>
	public bool HasController( System.Type type )
	{
		// Checks exact runtime types, whereas GetController uses an is test that also accepts
		// subclasses.
		return m_windowControllers.Select(o => o.GetType()).Contains( type );
	}

	/// <summary>
	/// 指定したコントローラが登録されているかどうか
	/// </summary>
	public bool IsRegisteredWindowController( AbstractAwardWindowController _wc )
	{
		if ( _wc == null )
		{
			return false;
		}
		return m_windowControllers.Contains( _wc );
	}

	/// <summary>
	/// 指定したコントローラの登録を解除する
	/// </summary>
	public void UnRegisterController<T>()
		where T : AbstractAwardWindowController
	{
		T wc = GetController<T>();
		if ( wc != null )
		{
			m_windowControllers.Remove( wc );
		}
	}

	/// <summary>
	/// 指定したウィンドウコントローラを破棄する
	/// </summary>
	public void DestroyController<T>()
		where T : AbstractAwardWindowController
	{
		T wc = GetController<T>();
		if ( wc != null )
		{
			// UnRegisterController finds the controller again through GetController, which returns
			// this same wc because the list has not changed yet.
			UnRegisterController<T>();
			Destroy( wc.gameObject );
		}
	}

	/// <summary>
	/// 指定したウィンドウコントローラを取得する
	/// </summary>
	public T GetController<T>()
		where T : AbstractAwardWindowController
	{
		foreach ( var wc in m_windowControllers )
		{
			// Returns the first registered controller that is a T or a subclass, in registration
			// order, or null if there is none.
			if ( wc is T )
			{
				return (T)wc;
			}
		}
		return null;
	}

	/// <summary>
	/// 一番上に出ているコントローラ
	/// </summary>
	public T GetTopController<T>()
		where T : AbstractAwardWindowController
	{
		if ( m_windowControllers.Count > 0 )
		{
			// The most recently registered controller counts as the top window. Null is returned
			// when the list is empty or that last entry is not a T.
			var wc = m_windowControllers[ m_windowControllers.Count - 1 ];
			if ( wc is T )
			{
				return (T)wc;
			}

			return null;
		}

		return null;
	}

	/// <summary>
	/// UIのルートオブジェクトの表示ON
	/// </summary>
	public void ActivateRootObject()
	{
		SwitchRootObjectActivation( true );
	}

	/// <summary>
	/// UIのルートオブジェクトの表示OFF
	/// </summary>
	public void DeactivateRootObject()
	{
		SwitchRootObjectActivation( false );
	}

	protected void SwitchRootObjectActivation( bool _flg )
	{
		// Skips SetActive when the root has not been created yet or is already in the requested
		// state.
		if ( m_uiRootObj == null || m_uiRootObj.activeSelf == _flg )
		{
			return;
		}
		m_uiRootObj.SetActive( _flg );
	}
}
