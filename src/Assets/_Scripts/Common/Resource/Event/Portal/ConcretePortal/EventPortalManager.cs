/*
 * Singleton that drives the event portal screen. Init stores the portal data and spawns the UI
 * prefab, then RequestMapModel creates an EventPortalMapController and asks it to load the map. If
 * the map fails, a network error dialog offers a retry or the FATAL scene. If it succeeds, the
 * resource manager downloads the remaining assets, and a non-negative result moves the screen to
 * MAIN and initialises the UI at the data's current index. BackScene walks from CHOOSE_DECK to
 * CHOOSE_LEVEL to MAIN and then to WORLD, while a NETWORK_REQUEST state blocks going back.
 * Destroying the object releases the holder, the map controller and the UI voice group.
 */
using UnityEngine;
using System.Collections;

public class EventPortalManager : EL_Singleton< EventPortalManager >
{
	#region enums
	/// <summary>
	/// Screen steps that are recorded by ChangeScene and read by BackScene.
	/// </summary>
	public enum SCENE {
		NONE = 0,
		INIT,       //!<　初期化中
		INVOKE,     //!<　出現演出中
		MAIN,       //!<　メイン
		CHOOSE_MODE,//!<　スタイル選択中
		CHOOSE_LEVEL,//!<　レベル選択中
		CHOOSE_DECK,//!<　デッキ選択中
		CONFIRM,    //!<　確認画面表示中
	}

	/// <summary>
	/// Only NETWORK_REQUEST blocks BackScene; ChanChanageScene treats any state other than NONE as
	/// busy.
	/// </summary>
	public enum STATE {
		NONE = 0,            //!<　なし
		NETWORK_REQUEST,     //!<　ネットワーク通信中
		CHANGE_SCENE_EXEC,   //!<　シーン遷移中
	}
	#endregion enums

	//--------------------------------------------
	// member
	//--------------------------------------------
	#region - member -
	STATE m_state = STATE.NONE;
	SCENE m_scene = SCENE.NONE;


	/// <summary>
	/// The cover is shown when leaving level selection and hidden when the MAIN fade-in finishes.
	/// </summary>
	[SerializeField] GameObject m_Cover;

	[SerializeField] GameObject m_resourceManagerObject;
	EventPortalResourceManager  m_resourceMgr;


	EventPortalData m_eventPortalData;

	public string bannerPath;


	EventPortalUI m_portalUI = null;
	EventPortalMapController m_mapCtl;

	GameObject m_map;

	System.Action OnCompleteHelperTexture;
	
	QuestDataForEventDungeon m_questData;
	ArrayList m_questList;

	#endregion member

	//--------------------------------------------
	// function
	//--------------------------------------------
	#region - function - 
	public EventPortalResourceManager ResourceMgr {
		// Fetched lazily from the serialized object, so the first access needs
		// m_resourceManagerObject to be assigned.
		get {
			if( m_resourceMgr == null ) {
				m_resourceMgr = m_resourceManagerObject.GetComponent< EventPortalResourceManager >();
			}
			return m_resourceMgr;
		}
	}

	/// <summary>
	/// 現在利用中のイベント情報を返します
	/// </summary>
	public EventPortalData EventPortalData {
		get {
			return m_eventPortalData;
		}
	}
	
	/// <summary>
	/// Returns null when no data is set or the index is out of range; for example, with 3 entries,
	/// index 3 gives null.
	/// </summary>
	public EventPortalData.PortalInfo GetPortalInfo(int index){
		//! 未初期化時のnullポインタ回避
		if( m_eventPortalData == null || m_eventPortalData.portalInfoList == null ){
			return null;
		}
	
		//! 範囲外時のリストアクセスで落ちる..
		if( index < 0 || m_eventPortalData.portalInfoList.Count <= index ){
			return null;
		}
		
		return m_eventPortalData.portalInfoList[index];
	}
	
	public EventPortalUI GetPortalUI(){
		// Both branches return m_portalUI.
		return m_portalUI == null ? null : m_portalUI;
	}
	
	public void SetQuestData(QuestDataForEventDungeon data)
	{
		m_questData = data;
		// The quest is also pushed to GameManager as the current quest.
		EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(data) ;
	}
	
	public QuestDataForEventDungeon GetQuestData()
	{
		return m_questData;
	}

	/// <summary>
	/// //Init
	/// </summary>
	protected override void Initialize() {
	}

	/// <summary>
	/// シーンチェンジ
	/// </summary>
	/// <param name="scene">Scene.</param>
	public void ChangeScene(SCENE _scene) {
		// The scene is stored before the switch, so GetScene reports the new scene even for INIT,
		// INVOKE, CONFIRM and NONE, which do no extra work here.
		m_scene = _scene;

		switch( m_scene ) {
		case SCENE.INIT:
			break;
		case SCENE.INVOKE:
			break;
		case SCENE.MAIN:
			// Needs m_portalUI to exist. The cover is hidden only after the fade-in completes.
			EL_Singleton< FaderManager >.GetInstance().FadeIn_Master( HideCover );
			m_portalUI.SetActiveButtonIcon(true);
			break;
		case SCENE.CHOOSE_LEVEL:
			// Set to true when entering level selection and to false when moving on to deck
			// selection.
			m_portalUI.AdjustScrollCameraDepthForDisplaying(true);
			break;
		case SCENE.CHOOSE_DECK:
			{
				m_portalUI.AdjustScrollCameraDepthForDisplaying(false);
			}
			break;
		case SCENE.CONFIRM:
			break;
		
		}
	}

	public void BackScene() {
		if( m_state == STATE.NETWORK_REQUEST ) {
			return;
		}

		switch ( m_scene ) {
		case SCENE.MAIN:
			// Clears the scene to NONE before GameManager leaves for the world scene.
			ChangeScene( SCENE.NONE ); 
			EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
			break;
		case SCENE.CHOOSE_LEVEL:
			// Reverses level selection: shows the cover, moves the UI back, hides the list and
			// disables the arrows. Entering MAIN then fades in and hides the cover again.
			ShowCover();
			m_portalUI.MoveUIPosition(false);
			m_portalUI.HideQuestList();
			m_portalUI.CheckArrowButtonEnable(false);
			ChangeScene( SCENE.MAIN );
			break;
		case SCENE.CHOOSE_DECK:
			ChangeScene( SCENE.CHOOSE_LEVEL );
			break;
		}
	}

	public SCENE GetScene() {
		return m_scene;
	}

	public void SetState(STATE state) {
		m_state = state;
	}

	public STATE GetState() {
		return m_state;
	}

	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <returns><c>true</c>, if changes is possible, <c>false</c> otherwise.</returns>
	public bool ChanChanageScene(SCENE nextScene) {
		// The result depends only on m_state: true when it is NONE, false otherwise.
		if( m_state != STATE.NONE ) {
			return false;
		}else {
			return true;
		}
	}

	public void Init(EventPortalData _eventPortalData) {
		ChangeScene( SCENE.INIT );
		// The data must be set before RequestMapModel runs, because that method reads the map
		// asset name and version from it.
		m_eventPortalData = _eventPortalData;

		//! cocos2dxの処理対策
		if( EL_Singleton<FaderManager>.IsValid() ){
			EL_Singleton<FaderManager>.GetInstance().ClearEventLoadingExtensionObj();
		}

		//! ポータル UI生成
		GameObject prefabUI = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalUI"));
		// The UI is parented under this manager at zero local position.
		prefabUI.transform.parent = transform;
		prefabUI.transform.localPosition = Vector3.zero;
		m_portalUI = prefabUI.GetComponent<EventPortalUI>();

		//! リソース読み込みへ
		RequestMapModel();
	}

	private void RequestMapModel()
	{
		// A new host object and controller are created on every call, including each retry.
		GameObject prefabModel = new GameObject ("EventPortalMapController");
		prefabModel.transform.parent = transform;
		m_mapCtl = prefabModel.AddComponent< EventPortalMapController >();
		m_mapCtl.RequestInitialize (m_eventPortalData.mapAssetName, m_eventPortalData.mapAssetVer, ( int result ) => {
			// The value -1 matches RESULT_FAILED. Answering YES retries the whole request; any
			// other answer switches to the FATAL scene.
			if (result == -1) {
				EL_Singleton< DialogManager >.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result,
				                                                                     (int _result) => {
					if(_result == DialogManager.RESULT_YES) {
						RequestMapModel();
					} else {
						EL_Singleton< GameManager >.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				}
				);
				return;
			}
			// The remaining asset download starts only after the map has loaded successfully.
			ResourceMgr.StartDownloadProess( m_eventPortalData, OnCompleteResourceDownload );
		} );
	}

	private void OnCompleteResourceDownload( int result )
	{
		// A negative result returns without a scene change, so the scene stays at INIT.
		if( result < 0 )
		{
			return;
		}

		ChangeScene(SCENE.MAIN);
		CreatePortal_Impl();
	}

	private void CreatePortal_Impl()
	{
		//! ポータルのオブジェクト生成
		m_portalUI.Initialize ( m_eventPortalData.currentIndex , this);
	}

	public void RequestCardSmallTexture()
	{
		// NETWORK_REQUEST blocks BackScene, and nothing here sets it back. The deck dialog is
		// built from m_questData once the textures have loaded.
		SetState(STATE.NETWORK_REQUEST);
		EL_Singleton< GameManager >.GetInstance().LoadAllUserDeckSmallTextures(() =>
		{
			m_portalUI.CreateDeckChoiceDialog(m_questData);
		} ) ;
	}

	/// <summary>
	/// //クエスト画面へ
	/// </summary>
	public void ChangeSceneToQuest(){
		// The current scene is saved as the previous quest scene before switching to QUEST. If
		// SoundManager exists, its BGM is stopped and the start jingle is played.
		GameManager.SceneState _cureentSceneState = EL_Singleton< GameManager >.GetInstance().GetCurrentScene();
		EL_Singleton< GameManager >.GetInstance().SetPrevQuestScene(_cureentSceneState);
		EL_Singleton< GameManager >.GetInstance().ChangeScene(GameManager.SceneState.QUEST);
		if(EL_Singleton< SoundManager >.IsValid()){
			SoundManager _soundMgr = EL_Singleton<SoundManager>.GetInstance();
			_soundMgr.StopBGM();
			_soundMgr.PlayJingle( SoundManager.JINGLE.QuestStart, false );
		}
	}


	public void RequestChangeCameraRotation( Quaternion quat ) {
		// Ignored until RequestMapModel has created the map controller.
		if( m_mapCtl != null ) {
			m_mapCtl.RotateCamera(quat);
		}
	}

	public void RequestChangeEffect(int index) {
		if( m_mapCtl != null ) {
			m_mapCtl.PlayExtendEffect(index);
		}
	}


	/// <summary>
	/// 使用リソースの解放
	/// </summary>
	private void ReleaseAllResource()
	{
		if( ResourceMgr != null)
		{
			// Releases the download holder first, then deletes the map controller and model, then
			// releases the UI voice group.
			ResourceMgr.ReleaseHolder();
		}

		if( m_mapCtl != null ) {
			m_mapCtl.DeleteThis();
			m_mapCtl = null;
		}

		EL_Singleton< SoundManager >.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.UI );
	}

	public void ShowCover(){
		if( m_Cover == null ){
			return;
		}
		m_Cover.SetActive(true);
	}

	public void HideCover(){
		if( m_Cover == null ){
			return;
		}
		m_Cover.SetActive(false);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() {
		// Releases all resources when this singleton's object is destroyed.
		ReleaseAllResource();
	}
	
	
	#region - call back -
	public virtual void OnTapLegendButton(bool _isLegend){
		// Forwards the tap to the UI when the UI exists.
		if(m_portalUI != null){
			m_portalUI.OnTapLegendButton(_isLegend);
		}
	}
	#endregion call back
	#endregion function
}
