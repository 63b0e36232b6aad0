/*
 * Drives the defence screen's bottom menu and its resizable log panel. Every button handler first
 * checks m_btnBlock, and most also check m_blockBottom or m_backBlock, which callers toggle from
 * outside. Handlers that change scene set these locks and leave them set, while the shop clears
 * them again through the ShopManager.Init callback. Toggling the log runs an iTween from 120 to
 * 360 in height or back; each tween frame calls UpdateLogScale to resize the window, move the log
 * button and re-lay the text, and LogChangeComplete releases the lock.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceUI : MonoBehaviour {

	[SerializeField] private exSpriteBorder	m_logWindow;
	[SerializeField] private GameObject		m_logRootObj;
	[SerializeField] private GameObject		m_logButtonObj;
	
	[SerializeField] private DefenceLogCtrl m_slideLog;
	
	/// <summary>
	/// Log view height when the window is at its normal height of 120; UpdateLogScale adds the
	/// window's growth to it.
	/// </summary>
	private static readonly float LOG_HEIGHT_NORMAL = 78.0f;
	
	private MenuState m_menuState;
	private LogDispType m_logType;
	private List< SysFontText_exDiv > m_logList = new List< SysFontText_exDiv >();
	/// <summary>
	/// Set while a scene change, the shop or a log tween is in progress; every button handler
	/// returns early while it is set.
	/// </summary>
	private bool m_btnBlock;
	private bool m_blockBottom;
	private bool m_backBlock;
	
	private float	m_logViewSize;
	private Vector3	m_logButtonBasePos;
	private float	m_screenRightLimit;
	
	private System.Action	m_onMiniMap;
	
	private enum LogDispType
	{
		UNDISP = 0,
		NORMAL,
		MAX,
		NUM,
	}
	
	private enum MenuState
	{
		UNDISP = 0,
		DISP,
		MAX,
	}
	
	/// <summary>
	/// Must run before the log is toggled, because it stores the log button's rest position that
	/// UpdateLogScale offsets from.
	/// </summary>
	public void Initialize( System.Action _onMiniMap )
	{
		m_logType = LogDispType.NORMAL;
		m_btnBlock = false;
		
		m_logViewSize = LOG_HEIGHT_NORMAL;
		m_logButtonBasePos = m_logButtonObj.transform.localPosition;

		m_onMiniMap = _onMiniMap;
		
		resetLogs();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetBottomButtonBlock( bool isEnable )
	{
		m_blockBottom = isEnable;
	}
	
	public void SetBackButtonBlock( bool isEnable )
	{
		m_backBlock = isEnable;
	}
	
	/// <summary>
	/// Toggles between NORMAL and MAX; m_btnBlock stays set until LogChangeComplete, so taps during
	/// the 0.3 s tween are ignored.
	/// </summary>
	private void OnLogChange()
	{
		if( m_btnBlock )return;
		m_btnBlock = true;
		
		ChangeLogType( m_logType != LogDispType.NORMAL ? LogDispType.NORMAL : LogDispType.MAX );
	}
	
	public void OnViewHelp()
	{
		if (m_btnBlock)
		{
			return;
		}
		
		if (m_blockBottom)
		{
			return;
		}
		
		// Each call opens a new DefenceOption under the GUI manager at z -540 and takes no lock of
		// its own.
		var defhelp = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceOption"));
		defhelp.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		defhelp.transform.localPosition = new Vector3( 0.0f, 0.0f, -540f );
		defhelp.transform.localScale = Vector3.one;
		defhelp.GetComponent<DefenceOption>().Initialize();
	}
	
	private void OnBackButton()
	{
		if( m_btnBlock ){
			return;
		}
		
		if( m_backBlock ){
			return;
		}
		
		// Both locks stay set; this class does not clear them after the scene change.
		m_btnBlock = true;
		m_backBlock = true;
		
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene( DefenceManager.Scene.PORTAL );
	}
	
	private void OnChangeCard()
	{
		if( m_btnBlock )return;
		if( m_blockBottom )return;
		m_btnBlock = true;
		m_blockBottom = true;
		
		EL_Singleton< GameManager >.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
	}
	
	private void OnChangeMember()
	{
		if( m_btnBlock )return;
		if( m_blockBottom )return;
		m_btnBlock = true;
		m_blockBottom = true;
		
		EL_Singleton< DefenceManager >.GetInstance().ChangeScene( DefenceManager.Scene.MEMBER );
	}
	
	private void OnChangeRanking()
	{
		if( m_btnBlock )return;
		if( m_blockBottom )return;
		m_btnBlock = true;
		m_blockBottom = true;
		
		EL_Singleton< DefenceManager >.GetInstance().ChangeScene( DefenceManager.Scene.RANKING );
	}
	
	/// <summary>
	/// Only checks the locks and opens the help panel, so no lock is taken here.
	/// </summary>
	private void OnChangeRule()
	{
		if( m_btnBlock )return;
		if( m_blockBottom )return;
		
		OnViewHelp();
	}
	
	private void OnChangeShop()
	{
		if( m_btnBlock )return;
		if( m_blockBottom )return;
		m_btnBlock = true;
		m_blockBottom = true;
		
		GameObject newObj = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
		newObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		newObj.transform.localPosition = new Vector3( 0.0f, 0.0f, -450f );
		
		// The shop's Init callback is what releases both locks again.
		EL_Singleton<ShopManager>.GetInstance().Init( () => {
			m_btnBlock = false;
			m_blockBottom = false;
		} );
	}
	
	private void resetLogs()
	{
		// ログ削除
		for ( int i = m_logList.Count - 1; i >= 0; i-- )
		{
			// Walks the list backward and destroys each entry's GameObject before the list is
			// cleared.
			Destroy( m_logList[ i ].gameObject );
		}
		m_logList.Clear();
	}
	
	private void ChangeLogType( LogDispType type )
	{
		// ログスケール設定
		m_logType = type;
		
		float from;
		float to;
		
		// NORMAL shrinks the window from 360 to 120, and MAX grows it from 120 to 360, eased over
		// 0.3 s.
		if ( m_logType == LogDispType.NORMAL )
		{
			from = 360f;
			to = 120f;
		}
		else
		{
			from = 120f;
			to = 360f;
		}
		
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", 0.3f,
			"onupdate", "UpdateLogScale",
			"oncomplete", "LogChangeComplete",
			"oncompletetarget", gameObject,
			"easeType", iTween.EaseType.easeOutCubic
			) );
		
	}
	
	private void UpdateLogScale( float val )
	{
		// At val 360 the view size is 78 + 240 = 318, and the button rises by the same 240.
		m_logViewSize = LOG_HEIGHT_NORMAL + ( val - 120f );
		m_logWindow.height = val;
		
		UpdateLogText();
		
		m_logButtonObj.transform.localPosition = m_logButtonBasePos + new Vector3( 0.0f, val - 120f, 0.0f );
	}
	
	private void LogChangeComplete()
	{
		m_btnBlock = false;
	}
	
	public void setLogs( List< DefenceLogCtrl.LogData > textList )
	{
		m_slideLog.SetLog( textList );
	}
	
	private void UpdateLogText()
	{
		if ( m_logList.Count == 0 ) return;
		// Entries are stacked from the first entry's position, each one offset by the text heights
		// of the entries before it.
		Vector3 firstPos = m_logList[0].gameObject.transform.localPosition;
		var viewSize = m_logViewSize;
		
		float newOffset = 0;
		foreach ( SysFontText_exDiv obj in m_logList )
		{
			obj.IsUserVertex = true;
			obj.gameObject.transform.localPosition = new Vector3( firstPos.x, firstPos.y + newOffset, firstPos.z );
			
			// In NORMAL mode an entry is hidden when its starting offset is past the view size;
			// MAX mode runs the test after adding the entry's own height.
			if ( m_logType == LogDispType.NORMAL )
			{
				if ( newOffset > m_logViewSize )
				{
					obj.gameObject.SetActive( false );
				}
				else
				{
					obj.gameObject.SetActive( true );
				}
			}
			
			// Fontサイズがログウィンドウサイズを超える場合は
			// 超えた分だけテキスト幅を圧縮する
			if ( viewSize > 0 && viewSize < obj.TextHeightPixels )
			{
				// The first entry taller than the remaining budget is squeezed to what is left;
				// the budget then drops to 0, and later entries keep their full height. With a
				// budget of 78 and heights of 30, 30 and 30, the third entry is squeezed to 18.
				obj.ReCalcVertex( viewSize );
				newOffset += obj.TextHeightPixels;
				viewSize = 0;
			}
			else
			{
				obj.ReCalcVertex( obj.TextHeightPixels );
				newOffset += obj.TextHeightPixels;
				if ( viewSize > 0 )
				{
					viewSize -= obj.TextHeightPixels;
				}
			}
			
			// Assigns Text to itself so that its setter runs again after ReCalcVertex.
			obj.Text = obj.Text;
			
			if ( m_logType == LogDispType.MAX )
			{
				if ( newOffset > m_logViewSize )
				{
					obj.gameObject.SetActive( false );
				}
				else
				{
					obj.gameObject.SetActive( true );
				}
			}
		}
	}
}
