/*
 * Finds the BGM vote window's UI parts by matching child names, then shows BGM playback progress
 * as a time bar and a seconds readout. Parse first runs the base parse, then picks the BGM root
 * from RootObject's children. ParseBGMDisplay then finds the title text, the controller root and
 * the play area. After that, ParseController finds the left, play and right icons, and
 * ParsePlayArea finds the time text and the bar. ResetPlayArea and UpdatePlayArea use TimeBarObj
 * and PlayTimeText without null checks, so Parse must have found both first.
 */
using UnityEngine;

public class BGMVoteWindow : EventVoteWindowBase
{
    /// <summary>
	/// 	BGM投稿詳細領域RootObject.
	/// </summary>
	protected GameObject	m_displayBGMRoot = null;

	/// <summary>
	/// 	[読み取り専用]BGM投稿詳細領域RootObject.
	/// </summary>
	public GameObject DisplayBGMRoot
	{
		get { return m_displayBGMRoot; }
	}



	/// <summary>
	/// 	楽曲タイトル表示テキスト
	/// </summary>
	protected SysFontText	m_eventTitleText = null;

	/// <summary>
	/// 	[読み取り専用]楽曲タイトル表示テキスト
	/// </summary>
	public SysFontText EventTitleText
	{
		get { return m_eventTitleText; }
	}



	/// <summary>
	/// 	コントローラー領域RootObject.
	/// </summary>
	protected GameObject	m_uiControllerRoot = null;

	/// <summary>
	/// 	[読み取り専用]コントローラー領域RootObject.
	/// </summary>
	public GameObject UIControllerRoot
	{
		get { return m_uiControllerRoot; }
	}



	/// <summary>
	/// 	左ボタン
	/// </summary>
	protected GameObject	m_iconLeft = null;

	/// <summary>
	/// 	[読み取り専用]左ボタン
	/// </summary>
	public GameObject IconLeft
	{
		get { return m_iconLeft; }
	}



	/// <summary>
	/// 	再生アイコン
	/// </summary>
	protected GameObject	m_iconPlay = null;

	/// <summary>
	/// 	[読み取り専用]再生アイコン
	/// </summary>
	public GameObject IconPlay
	{
		get { return m_iconPlay; }
	}



	/// <summary>
	/// 	右ボタン
	/// </summary>
	protected GameObject	m_iconRight = null;

	/// <summary>
	/// 	[読み取り専用]右ボタン
	/// </summary>
	public GameObject IconRight
	{
		get { return m_iconRight; }
	}



	/// <summary>
	/// 	表示エリア（ビジュアル＋情報）領域RootObject.
	/// </summary>
	protected GameObject	m_displayAreaRoot = null;

	/// <summary>
	/// 	[読み取り専用]表示エリア（ビジュアル＋情報）領域RootObject.
	/// </summary>
	public GameObject DisplayAreaRoot
	{
		get { return m_displayAreaRoot; }
	}



	/// <summary>
	/// 	再生時間 
	/// </summary>
	protected exSpriteFont	m_playTimeText = null;

	/// <summary>
	/// 	[読み取り専用]再生時間
	/// </summary>
	public exSpriteFont PlayTimeText
	{
		get { return m_playTimeText; }
	}	



	/// <summary>
	/// 	タイムバー.
	/// </summary>
	protected GameObject	m_timeBarObj = null;

	/// <summary>
	/// 	[読み取り専用]タイムバー.
	/// </summary>
	public GameObject TimeBarObj
	{
		get { return m_timeBarObj; }
	}



	/// <summary>
	/// Each key only has to appear somewhere in a child's name, since the lookups use Contains
	/// rather than equality.
	/// </summary>
	private readonly string UI_BGM_ROOT				= "UI_DISPLAY_BGM_BASE";
	private readonly string UI_EVENT_TEXT			= "EVENT_TEXT";
	private readonly string UI_CONTROLLER_ROOT		= "CONTROLLER";
	private readonly string UI_CONTROLLER_ICON_ROOT	= "ICON";
	private readonly string UI_CONTROLLER_LEFT		= "LEFT";
	private readonly string UI_CONTROLLER_PLAY		= "PLAY";
	private readonly string UI_CONTROLLER_RIGHT		= "RIGHT";
	private readonly string UI_PLAY_AREA_ROOT		= "PLAY_AREA";
	private readonly string UI_BGM_TIME_COUNT		= "TIME_COUNT";
	private readonly string UI_BGM_PLAY_BAR			= "BAR";



	/// <summary>
	/// 	パース 
	/// </summary>
	/// <returns>成功したか</returns>
	public override bool Parse()
	{
		bool res = base.Parse();
		if( !res )
		{
			return false;
		}

		// If several children match, the last one in transform order wins, because each match
		// overwrites the field.
		foreach( Transform pt in RootObject.transform )
		{
			if( pt.name.Contains( UI_BGM_ROOT ) )
			{
				m_displayBGMRoot = pt.gameObject;
			}
		}

		// Parse fails here only when the BGM root is missing. Missing inner parts do not make it
		// return false.
		return ParseBGMDisplay();
	}



	/// <summary>
	/// 	画像詳細領域パース 
	/// </summary>
	/// <returns><c>true</c>, if display was parsed, <c>false</c> otherwise.</returns>
	private bool ParseBGMDisplay()
	{
		if( DisplayBGMRoot == null )
		{
			return false;
		}
		foreach( Transform tt in DisplayBGMRoot.transform )
		{
			// The else-if order decides which field a name that contains more than one key fills.
			if( tt.name.Contains( UI_EVENT_TEXT ) )
			{
				m_eventTitleText = tt.GetComponent<SysFontText>();
			}
			else if( tt.name.Contains( UI_CONTROLLER_ROOT ) )
			{
				m_uiControllerRoot = tt.gameObject;
			}
			else if( tt.name.Contains( UI_PLAY_AREA_ROOT ) )
			{
				m_displayAreaRoot = tt.gameObject;
			}
		}

		// The results of these two calls are ignored. A missing controller or play area leaves its
		// fields null, and ParseBGMDisplay still returns true.
		ParseController();
		ParsePlayArea();

		return true;
	}



	/// <summary>
	/// 	操作パース 
	/// </summary>
	/// <returns><c>true</c>, if controller was parsed, <c>false</c> otherwise.</returns>
	private bool ParseController()
	{
		if( m_uiControllerRoot == null )
		{
			return false;
		}
		GameObject iiObj = null;
		foreach( Transform tt in UIControllerRoot.transform )
		{
			// Only the last child whose name holds the icon key is searched for the left, play and
			// right buttons.
			if( tt.name.Contains( UI_CONTROLLER_ICON_ROOT ) )
			{
				iiObj = tt.gameObject;
			}
		}
		if( iiObj == null )
		{
			return false;
		}
		foreach( Transform ttt in iiObj.transform )
		{
			if( ttt.name.Contains( UI_CONTROLLER_LEFT ) )
			{
				m_iconLeft = ttt.gameObject;
			}
			else if( ttt.name.Contains( UI_CONTROLLER_PLAY ) )
			{
				m_iconPlay = ttt.gameObject;
			}
			else if( ttt.name.Contains( UI_CONTROLLER_RIGHT ) )
			{
				m_iconRight = ttt.gameObject;
			}
		}

		return true;
	}



	/// <summary>
	/// 	楽曲プレイ領域ビジュアル、詳細パース 
	/// </summary>
	/// <returns><c>true</c>, if play area was parsed, <c>false</c> otherwise.</returns>
	private bool ParsePlayArea()
	{
		if( DisplayAreaRoot == null )
		{
			return false;
		}
		foreach( Transform tt in DisplayAreaRoot.transform )
		{
			if( tt.name.Contains( UI_BGM_TIME_COUNT ) )
			{
				m_playTimeText = tt.GetComponent<exSpriteFont>();
			}
			else if( tt.name.Contains( UI_BGM_PLAY_BAR ) )
			{
				m_timeBarObj = tt.gameObject;
				// The bar starts at zero scale so it stays hidden until an update sets its width.
				TimeBarObj.transform.localScale = Vector3.zero;
			}
		}

		return true;
	}



	public void ResetPlayArea()
	{
		// This throws if Parse did not find the bar or the time text.
		TimeBarObj.transform.localScale = Vector3.zero;
		PlayTimeText.text = "00.00";
		PlayTimeText.Commit();
	}



	public void UpdatePlayArea()
	{
		if( !EL_Singleton<SoundManager>.IsValid() )
		{
			return;
		}
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		// While no BGM is playing, every call puts the bar and text back to the zeroed state.
		if( !sm.IsBGMPlaying )
		{
			ResetPlayArea();
			return;
		}

		float len = sm.GetBGMLength();
		float rate = sm.GetCurrentBGMPlayRate();
		// The product treats rate as a fraction of the track length. For example, a length of 120
		// with a rate of 0.25 gives 30, which shows as "30.00".
		float prog = len * rate;
		// Only the x scale follows the rate. It is clamped to 0 to 0.99, so a rate of 1.2 gives
		// 0.99 and the bar never reaches full width.
		TimeBarObj.transform.localScale = new Vector3( Mathf.Clamp( rate, 0, 0.99f ), 1, 1 );
		PlayTimeText.text = string.Format( "{0:F2}", prog );
		PlayTimeText.Commit();
	}


}
