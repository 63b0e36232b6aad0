/*
 * Sets up and tears down the IdolCats2 event screen as a singleton. CreateInstance loads its
 * prefab, and Initialize parents it under the GUI controller, fetches the event data from
 * GameManager and builds an IdolCats2Base child that reports success or failure through callbacks.
 * Success registers the return button, hides the top and bottom menus and fades in; failure shows
 * an error dialog and moves to the fatal scene. Each exit path ends in Release, which restores the
 * menus and fader state, clears the stored event data and destroys the object.
 */
using UnityEngine;

public class IdolCats2SceneManager : EL_Singleton<IdolCats2SceneManager>
{
	public static void CreateInstance()
	{
		Object.Instantiate(Resources.Load("Prefabs/Event/IdolCats2/IdolCats2SceneManager"));
	}

    #region SerializeField
    
	[SerializeField] private EX2D_Button	m_returnButton;
	[SerializeField] private exAtlas		m_detailCloseAtlas;	// 詳細ウィンドウ閉じるボタン画像 収録用

    #endregion

	private IdolCats2Data					m_data;
	private IdolCats2Base					m_base;
	private Transform						m_cachedTransform;
	public Transform CachedTransform { get { return m_cachedTransform; } }

    // 初期化
	protected override void Initialize()
    {
		m_cachedTransform = transform;
		m_cachedTransform.parent = EL_Singleton<EX2D_GUIController>.I.transform;
		Utils.InitTransform(m_cachedTransform);

		var I = EL_Singleton<GameManager>.GetInstance();
		m_data = I.GetIdolCats2Data();

		// 土台セットアップ
		var baseObj = new GameObject("IdolCatsBase");
		baseObj.transform.parent		= transform;
		baseObj.transform.localPosition = Vector3.zero;
		m_base = baseObj.AddComponent< IdolCats2Base >();
		m_base.Setup( m_data, false, OnCompleteBaseSetup, OnErrorExit );
    }
	
	private void OnCompleteBaseSetup()
	{
		// 戻るボタン登録
		EL_Singleton<EX2D_GUIController>.I.PushBackButton( m_returnButton );

		// フッター、ヘッダー消す
		GameManager.I.ActiveTopMenu(false);
		GameManager.I.ActiveBottomMenu(false);

		// フェードイン
		EL_Singleton<FaderManager>.I.FadeIn_Master(null);
	}

	public exAtlas GetDetailCloseAtlas()
	{
		return m_detailCloseAtlas;
	}

	/// <summary>
	/// エラー処理の完了
	/// ダイアログ出してからの閉じるとなる。
	/// </summary>
	private void OnErrorExit( )
	{
		// The dialog result is ignored: closing it switches to the FATAL scene and then releases.
		EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog( DialogManager.TYPE_OK, -1, (int _result) => 
		{
			// エラー確定
			GameManager.I.ChangeScene( GameManager.SceneState.FATAL );
			Release();
		});
	}
	
	private void Release()
	{
		// m_base is nulled after release, so the repeated Release from OnDestroy, reached through
		// the Destroy call below, does not release the base a second time.
		if( m_base != null )
		{
			m_base.Release();
			m_base = null;
		}
		
		// フェードの設定を元に戻す
		EL_Singleton<FaderManager>.I.ResetForceDisableUpdateFlag();
		
		// フッター、ヘッダー戻す
		GameManager.I.ActiveTopMenu(true);
		GameManager.I.ActiveBottomMenu(true);
		
		// データ消さないとキャンペーン画面とか飛んだ時におかしなことになる可能性あり
		GameManager.I.SetIdolCats2Data(null);
		
		// 破棄
		Destroy( gameObject );
	}
	
	public void OnSoftwareReset()
	{
		Release();
		GameManager.I.ResetBackFromDeckData();
		GameManager.I.reOpenEventDungeonIndex=-1;
		PlayersStatus.GetInstance().isLastOpenTalkQuest=false;
	}

	#region Event System
	
    /// <summary>
    /// 戻るボタンタップ時 
    /// </summary>
    private void OnClickReturn()
    {
		// 画面を切り替える
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() => 
		{
			// Release runs only after the fade-out completes and the area scene change is
			// requested, so the screen stays visible during the fade.
			GameManager.GetInstance().ChangeAreaScene(true);
			Release();
		});
    }

	private void OnDestroy() 
	{
		Release();
	}

	#endregion
}
