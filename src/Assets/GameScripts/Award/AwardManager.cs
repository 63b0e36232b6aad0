/*
 * Drives the award screen through a state machine it owns. CreateManager builds a GameObject
 * carrying this component plus the UI and resource managers under the GUI controller, Initialize
 * starts the state machine after a short delay, and Update advances it every frame once it exists
 * and is running. It also holds a stack of pending area state types and the current contest and
 * evolution-festival indices that other code reads and writes. OnClose saves page-view data,
 * re-enables the bottom menu, resets the BGM, fades out, shows the header and footer, frees
 * resources, switches to the world scene and destroys itself. OnSoftwareReset runs similar cleanup
 * at once, with no fade and no scene change.
 */
using UnityEngine;
using System.Collections;


public class AwardManager : EL_Singleton<AwardManager>
{
	AwardAreaStateMachine<AwardAreaState>   m_stateMachine  = null;
	bool									m_isForceChangeState	= false;

	/// <summary>
	/// Pending area state types are kept last-in-first-out, so the most recently pushed type is the
	/// one returned first.
	/// </summary>
	System.Collections.Generic.Stack<System.Type>			m_nextAreaState =
			new System.Collections.Generic.Stack<System.Type>();

	// コンテストの汎用データ
	ContestBaseInfo m_currentContestBaseInfo = null;

	// 進化祭り
	int m_evolFestivalCurrentListIndex = 0;
	int m_evolFestivalCurrentDetailIndex = 0;


	public  AwardAreaStateMachine<AwardAreaState>   StateMachine { get { return m_stateMachine; } }
	public  void PushNextAreaState( System.Type _s ) { m_nextAreaState.Push( _s ); }
	/// <summary>
	/// Returns null on an empty stack instead of throwing.
	/// </summary>
	public  System.Type GetTopState () { return m_nextAreaState.Count <= 0 ? null : m_nextAreaState.Peek() ; }
	/// <summary>
	/// Unlike GetTopState, Stack.Pop throws InvalidOperationException when the stack is empty, so
	/// check GetTopState first.
	/// </summary>
	public  System.Type PopState() { return m_nextAreaState.Pop(); }

	public bool IsForceChangeState {
		get {
			return m_isForceChangeState;
		}
		set {
			m_isForceChangeState = value;
		}
	}

	public ContestBaseInfo CurrentContestBaseInfo {
		get {
			return m_currentContestBaseInfo;
		}
		set {
			m_currentContestBaseInfo = value;
		}
	}
	public int EvolFestivalCurrentListIndex {
		get {
			return m_evolFestivalCurrentListIndex;
		}
		set {
			m_evolFestivalCurrentListIndex = value;
		}
	}
	public int EvolFestivalCurrentDetailIndex {
		get {
			return m_evolFestivalCurrentDetailIndex;
		}
		set {
			m_evolFestivalCurrentDetailIndex = value;
		}
	}




	////////////////////////////////////////////////////////
	//
	#region Initialize
	
	public  static AwardManager     CreateManager()
	{
		GameObject gameObj	= new GameObject( "AwardManager" );
		AwardManager awardManager	= gameObj.AddComponent<AwardManager>();
		gameObj.AddComponent<AwardUIManager>();
		gameObj.AddComponent<AwardResourceDataManager>();

		awardManager.transform.SetParent(EL_Singleton<EX2D_GUIController>.I.transform, false);

		return awardManager;
	}


	protected override void Initialize()
	{
		// The state machine is created only after a 0.1 second wait, so until then StateMachine is
		// null and Update returns early.
		StartCoroutine(Utils.WaitForSecondsCallback(0.1f, () => {
			m_stateMachine	= new AwardAreaStateMachine<AwardAreaState>();
			StateMachine.Initialize( this );
			
			StateMachine.AddListener(OnChangeAreaState);
			
			StateMachine.Start(typeof(AwardAreaState_Init));
		}));
	}
	#endregion



	////////////////////////////////////////////////////////
	//
	#region Update

	void	Update()
	{
		// Covers the frames before the delayed callback in Initialize has created the state
		// machine.
		if( StateMachine == null ) { return; }
		if( StateMachine.IsRun() == false ) { return; }
		StateMachine.Update( Time.deltaTime );
	}
	#endregion


	#region AreaState
	
	public System.Type GetCurrentStateType()
	{
		return StateMachine.CurrentStateType;
	}
	
	public System.Type GetPrevStateType()
	{
		return StateMachine.PrevStateType;
	}
	
	void	OnChangeAreaState( System.Type currentType, System.Type prevType )
	{
	}
	#endregion


	public void OnClose()
	{
		SavePageViewData();

		EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();

		ResetBGMVolume();
		
		if( EL_Singleton<SoundManager>.I.IsPlayingVoice ) {
			EL_Singleton<SoundManager>.I.StopVoice( SoundManager.VOICE_PRIORITY.PLAYER );
		}

		StartCoroutine( CloseAction() );
	}
	IEnumerator CloseAction()
	{
		// The fade-out callback sets this flag, and the loop below checks it once per frame until
		// the fade has finished.
		bool isCompleteFadeOut = false;
		EL_Singleton<FaderManager>.I.FadeOut_Master(delegate {
			isCompleteFadeOut = true;
		});

		while(isCompleteFadeOut == false) {
			yield return null;
		}

		// ヘッダー・フッターを表示
		SetVisibleHeaderAndFooter();
		// Yields one frame between the header/footer switch, the disposal of resources and the
		// scene change.
		yield return null;

		EL_Singleton<AwardResourceDataManager>.I.DisposeAllResources();
		yield return null;

		OnCompleteClose();
	}

	void OnCompleteClose()
	{
		// The scene change is requested before Destroy, and Unity carries out Destroy only at the
		// end of the current frame.
		EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.WORLD);

		Destroy( this.gameObject );
	}



	public void SetVisibleHeaderAndFooter()
	{
		SwitchHeaderAndFooterActive( true );
	}
	public void SetInvisibleHeaderAndFooter()
	{
		SwitchHeaderAndFooterActive( false );
	}
	protected void SwitchHeaderAndFooterActive( bool _flag )
	{
		EL_Singleton<GameManager>.I.ActiveTopMenu( _flag );
	}


	public void InvokeCoroutine( IEnumerator _enumerator ) {
		StartCoroutine( _enumerator );
	}

	public void OnSoftwareReset()
	{
		// Setting the Y scale to zero hides this object straight away, without waiting for a fade.
		this.transform.localScale	= new Vector3( 1f, 0f, 1f );

		// ヘッダー・フッターを表示
		SetVisibleHeaderAndFooter();

		// リソース破棄
		EL_Singleton<AwardResourceDataManager>.I.DisposeAllResources();

		// Fader制御
		EL_Singleton<FaderManager>.I.ResetForceDisableUpdateFlag();

		// pageViewIndex 保存
		SavePageViewData();

		EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();

		ResetBGMVolume();

		if (EL_Singleton<SoundManager>.I.IsPlayingVoice) {
			EL_Singleton<SoundManager>.I.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
		}

		Destroy( this.gameObject );
	}

	public void SavePageViewData()
	{
		// Nothing is saved when the PlayersStatus instance is not valid.
		if(EL_Singleton<PlayersStatus>.IsValid() == false) { return; }
		
		EL_Singleton<PlayersStatus>.I.SaveAwardPageViewData();
	}

	public void ResetBGMVolume()
	{
		// Fades to the volume that GetBGMVolume currently reports, over 0.1 seconds.
		float originalBGMVolume = EL_Singleton<SoundManager>.I.GetBGMVolume();
		EL_Singleton<SoundManager>.I.ChangeBGMVolumeWithFade(originalBGMVolume, 0.1f);
	}


	public EvolFestivalData GetEvolFestivalCurrentData()
	{
		if(EL_Singleton<AwardResourceDataManager>.IsValid() == false) {
			return null;
		}

		System.Collections.Generic.List<EvolFestivalData> dataList = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;

		// The detail index, not the list index, selects the entry; for example, with 3 entries an
		// index of 3 returns null.
		if(dataList == null || dataList.Count <= EvolFestivalCurrentDetailIndex) {
			return null;
		}
		
		return dataList[EvolFestivalCurrentDetailIndex];
	}
}
