/*
 * Drives the tower dungeon event screen as a singleton. Init asks the server for the event's quest
 * list and stores it in GameManager, then builds the UI prefab, preloads deck textures and event
 * assets through TowerDungeonResourceManager, and finally hands the matching quest to the UI
 * controller and fades in. m_state keeps network work from overlapping, and m_scene tracks INIT,
 * INVOKE and MAIN so that BackScene acts only once the screen is shown. The floor level seen when
 * the list loaded is kept, so that leaving the screen can send a changed floor to the server,
 * retrying through a dialog on error.
 */
using UnityEngine;
using System.Collections;

public class TowerDungeonManager : EL_Singleton<TowerDungeonManager>
{
	/// <summary>
	/// Local position given to the background object once it is parented under the controller's
	/// window.
	/// </summary>
	private static readonly Vector3 TOWERDUNGEON_BG_AST_POS = new Vector3(0f, 2000f, 0f);

	public enum STATE
	{
		NONE = 0,
		NETWORK_REQUEST,
		CHANGE_SCENE_EXEC,
	};

	public enum SCENE
	{
		NONE = 0,
		INIT,
		INVOKE,
		MAIN,
	};

	/// <summary>
	/// RequestQuestList sets NETWORK_REQUEST, and it stays set through CreateQuestListUI until the
	/// deck texture preload finishes. While it holds, RequestQuestList and BackScene return early.
	/// </summary>
	private STATE			m_state;
	private SCENE			m_scene;

	[SerializeField]
	private GameObject m_cover;

	[SerializeField]
	private TowerDungeonResourceManager m_resourceManagerObject = null;

	private string			m_eventTitle;
	private int				m_eventId;

	private ActScoreEventTop m_eventTopData						= new ActScoreEventTop();
	private TowerDungeonFloorListData m_towerDungeonFloorListData				= new TowerDungeonFloorListData();

	// 階層が変更されているかどうか
	private int m_currentFloorLevel;

	public string GetEventTitle()
	{
		return m_eventTitle;
	}

	public int GetEventId()
	{
		return m_eventId;
	}

	/// <summary>
	/// Copied from the serialized m_resourceManagerObject on first access. It returns null while
	/// that field is unassigned.
	/// </summary>
	private TowerDungeonResourceManager m_resourceMgr = null;
	public TowerDungeonResourceManager ResourceMgr
	{
		get
		{
			if( m_resourceMgr == null )
			{
				m_resourceMgr = m_resourceManagerObject;
			}

			return m_resourceMgr;
		}
	}

	//--------------------------
	// Event情報の更新.
	//--------------------------
	// 外部アイテム受け取り後のEventポイントの変化に対応するため、Listの更新含めて呼び出す
	public void SetActScoreEventTopData(ActScoreEventTop data)
	{
		m_eventTopData = data;
	}

	// Eventポイントなど、イベント情報を取得する
	public ActScoreEventTop GetActScoreEventTopData()
	{
		return m_eventTopData;
	}

	//--------------------------
	// Quest情報の更新
	//--------------------------
	// FloorBadgeの情報
	public TowerDungeonFloorListData GetTowerDungeonFloorListData()
	{
		return m_towerDungeonFloorListData;
	}

	public void SetTowerDungeonFloorListData(TowerDungeonFloorListData data)
	{
		m_towerDungeonFloorListData = data;
	}

	protected override void Initialize() {
	}

	//--------------------------
	// SCENE操作.
	//--------------------------
	public void ChangeScene(SCENE _scene)
	{
		// The scene is recorded before the switch, so NONE and INIT only update m_scene.
		m_scene = _scene;

		// INVOKE shows the extended loading display if a fader exists. MAIN fades in and passes
		// HideCover, so the cover is removed through the fader's callback.
		switch( _scene )
		{
		case SCENE.INIT:
			break;
		case SCENE.INVOKE:
			if( EL_Singleton<FaderManager>.IsValid() )
			{
				EL_Singleton<FaderManager>.GetInstance().GetNowloadingExtend();
			}
			break;
		case SCENE.MAIN:
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( HideCover );
			break;
		}
	}

	public void BackScene()
	{
		// Back input is ignored while a network request is in flight, and does nothing outside
		// MAIN.
		if( m_state == STATE.NETWORK_REQUEST ) return;

		switch( m_scene )
		{
		case SCENE.MAIN:
			{
				// Resetting to NONE first makes a second BackScene call fall through the switch.
				// The floor update request is started before GameManager switches to the world
				// scene.
				ChangeScene( SCENE.NONE );
				CheckSetFloorLevel();

				// 終了
				EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
			}
			break;
		}
	}

	public SCENE GetScene()
	{
		return m_scene;
	}


	//--------------------------
	// STATE操作.
	//--------------------------
	public void SetState(STATE state) {
		m_state = state;
	}

	public STATE GetState() {
		return m_state;
	}

	//--------------------------
	// TowerDungeonQuestList 起動.
	//--------------------------
	public void Init(int eventId, string eventTitle)
	{
		// When the quest list request completes, it calls CreateQuestListUI, which continues the
		// startup chain.
		ChangeScene( SCENE.INIT );
		RequestQuestList( eventId, eventTitle, CreateQuestListUI );
	}

	/// <summary>
	/// リソース取得完了時処理.
	/// </summary>
	/// <param name="result">Result.</param>
	private void OnCompleteResourceDownload(int result)
	{
		// A negative result (DOWNLOAD_FAILED) stops here and leaves the scene at INVOKE.
		// DOWNLOAD_SKIP is 0 and continues, and the null checks below then skip any asset that was
		// not loaded.
		if(result < 0)
		{
			return;
		}

		if( EL_Singleton<FaderManager>.IsValid() )
		{
			EL_Singleton<FaderManager>.GetInstance().ClearEventLoadingExtensionObj();
		}

		TowerDungeonUIController controller = m_towerDungeonUI.GetComponent<TowerDungeonUIController>();

		// Each name is built with the same Utils.MakeUIPartsString call the resource manager used
		// as its load key. SearchBundleObject returns one cached instance per name.
		string effectPrefabStr = Utils.MakeUIPartsString(m_eventTopData.towerdungeonData.charaEffect);
		GameObject effectPrefab = ResourceMgr.SearchBundleObject(effectPrefabStr);
		if(effectPrefab != null)
		{
			effectPrefab.transform.parent = controller.obj_window.transform;
		}

		string bgAstStr = Utils.MakeUIPartsString(m_eventTopData.towerdungeonData.bgAst);
		GameObject bgAstPrefab = ResourceMgr.SearchBundleObject(bgAstStr);
		if(bgAstPrefab != null)
		{
			bgAstPrefab.transform.parent = controller.obj_window.transform;
			bgAstPrefab.transform.localPosition = TOWERDUNGEON_BG_AST_POS;
		}


		// 全階層取得する
		ArrayList questList = EL_Singleton<GameManager>.GetInstance().GetQuestDataList();
		// Picks, from the list stored in OnCompleteRequestQuestList, the quest whose id equals the
		// dungeon's eventDungeonQuestId. The result is null when none matches.
		QuestDataForEventDungeon questData = GetCurrentQuestData( questList, m_eventTopData.towerdungeonData );

		controller.Init( questData, m_eventTopData );
		// Only after this switch to MAIN does BackScene act.
		ChangeScene( SCENE.MAIN );
	}

	public QuestDataForEventDungeon GetCurrentQuestData( ArrayList questList, TowerDungeonData dungeonData )
	{
		// The do/while(false) lets a null list break out to the shared null return. The scan
		// returns the first matching id, and every element must be a QuestDataForEventDungeon or
		// the cast throws.
		do
		{
			if( questList == null )
			{
				break;
			}
			int max = questList.Count;
			for( int i = 0; i < max; i++ )
			{
				QuestDataForEventDungeon questData = (QuestDataForEventDungeon)questList[ i ];

				if( questData.id != dungeonData.eventDungeonQuestId ) continue;

				return questData;
			}
		} while( false );

		return null;
	}

	/// <summary>
	/// クエスト一覧の作成.
	/// </summary>
	public void RequestQuestList(int eventid, string eventtitle, System.Action onComp)
	{
		if(m_state == STATE.NETWORK_REQUEST)
		{
			return;
		}

		// Title and id are stored before the request, so a retry from the error dialog can reuse
		// them.
		m_eventTitle = eventtitle;
		m_eventId = eventid;

		SetState(STATE.NETWORK_REQUEST);

		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();

		NetworkRequestManager.GetInstance().requestListEventDungeon(m_eventId, 
		                                                            (int _result, ArrayList _questDataList) =>
		                                                            {
			// When GameManager flags this result for the area event, the player goes to the world
			// scene and both the error handling and onComp are skipped.
			if(gameMgr.IsNeedAreaEventGoToWorld(_result))
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
				return;
			}
			else if(_result < 0)
			{
				// 任務通信エラーハンドリングのため
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
					DialogManager.NetworkErrorType.RETRY_TITLE, _result, 
					(int _r) =>
					{
						if(_r == DialogManager.RETRY)
						{
							// The state is cleared first; otherwise the guard at the top of
							// RequestQuestList would drop the retry.
							SetState(TowerDungeonManager.STATE.NONE);

							RequestQuestList(m_eventId, m_eventTitle, onComp);
						}
						else
						{
							// Any dialog answer other than RETRY moves to the FATAL scene.
							gameMgr.ChangeScene(GameManager.SceneState.FATAL);
						}
						return;
					});
				return;
			}

			OnCompleteRequestQuestList(_questDataList, onComp);

		}, 0, false);
	}
	
	private void OnCompleteRequestQuestList( ArrayList questList, System.Action onComp )
	{

		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();

		gameMgr.SetQuestDataList(questList);
		// The event data is taken from GameManager, not from the response, and overwrites anything
		// set through SetActScoreEventTopData.
		m_eventTopData = gameMgr.getActScoreEventTop();

		// フロアデータを保存しておく
		m_currentFloorLevel = m_eventTopData.towerdungeonData.towerLevel;
		// onComp is called without a null check, so callers must pass a delegate.
		onComp();
	}

	// カードのリソース先読み
	public void RequestCardSmallTexture()
	{
		// The state is cleared before the asset download starts, so BackScene is no longer blocked
		// during it, though it still acts only in MAIN.
		SetState( STATE.NETWORK_REQUEST );

		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(
			() =>
			{
				SetState( STATE.NONE );

				ResourceMgr.StartDownloadProcess( m_eventTopData, OnCompleteResourceDownload );
			});
	}

	//--------------------------
	// クエストシーンへ移動.
	//--------------------------
	public void ChangeSceneToQuest()
	{
		// The current scene is stored as the previous quest scene before switching to QUEST.
		GameManager.SceneState currentScene = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
		EL_Singleton<GameManager>.GetInstance().SetPrevQuestScene(currentScene);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

		// SE
		if(EL_Singleton<SoundManager>.IsValid())
		{
			// The BGM is stopped and the quest start jingle played only when a SoundManager
			// exists.
			SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
			sm.StopBGM();
			sm.PlayJingle(SoundManager.JINGLE.QuestStart, false);
		}
	}

	//--------------------------
	// 読み込んだリソースの開放.
	//--------------------------

	/// <summary>
	/// Releaseses all resource.
	/// </summary>
	private void ReleaseAllResource()
	{
		// Called both before a new UI is built and on destroy. It disposes the downloaded holders
		// and also releases SoundManager's BGM and voice holders.
		if( ResourceMgr != null )
		{
			ResourceMgr.ReleaseHolder();
		}

		EL_Singleton<SoundManager>.GetInstance().ForceReleaseBgmHolderList();
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderAll();
	}

	public void ShowCover()
	{
		// Both cover methods do nothing when no cover object is assigned.
		if(m_cover == null)
		{
			return;
		}

		m_cover.SetActive(true);
	}

	public void HideCover()
	{
		if(m_cover == null)
		{
			return;
		}
		
		m_cover.SetActive(false);
	}

	void OnDestroy()
	{
		ReleaseAllResource();
	}

	//--------------------------
	// クエスト一覧生成.
	//--------------------------

	GameObject m_towerDungeonUI = null;

	public void CreateQuestListUI()
	{
		// Entering INVOKE first brings up the loading display, and previously loaded assets are
		// released before the new download.
		ChangeScene( SCENE.INVOKE );

		ReleaseAllResource();

		// On a rebuild, the old UI is faded out and destroyed before the replacement is created.
		if( m_towerDungeonUI != null )
		{
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( HideCover );

			GameObject.Destroy( m_towerDungeonUI );
		}

		// The controller on this instance is what OnCompleteResourceDownload and
		// ChangeTowerDungeonLevel fetch.
		m_towerDungeonUI = (GameObject)Instantiate(Resources.Load("Prefabs/Event/TowerDungeon/TowerDungeonUI"));
		m_towerDungeonUI.transform.parent = gameObject.transform;

		// Continues the chain: deck textures, then the asset download, then
		// OnCompleteResourceDownload.
		RequestCardSmallTexture();
	}

	public void ChangeTowerDungeonLevel( int index )
	{
		// Does nothing before the UI exists; otherwise it forwards the index to the controller.
		if( m_towerDungeonUI == null )
		{
			return;
		}

		TowerDungeonUIController controller = m_towerDungeonUI.GetComponent<TowerDungeonUIController>();
		controller.OnPressTowerDungeonQuestList(index);
	}

	// 最終的に、MAINのシーンに遷移する場面で確認を行う
	public void CheckSetFloorLevel()
	{
		// フロアが違っていたら通信する
		if( m_eventTopData.towerdungeonData.towerLevel != m_currentFloorLevel )
		{
			// Example: if the list loaded at level 3 and towerLevel is now 5, this sends 5. An
			// unchanged level sends nothing.
			NetworkRequestManager.GetInstance().SetTowerDungeonFloor( m_eventId ,m_eventTopData.towerdungeonData.towerLevel, OnCompleteTowerDungeonFloor );
		}
	}

	private void OnCompleteTowerDungeonFloor(int result)
	{
		// 異常時は、リトライ表示し接続を行う
		if( result < 0 )
		{
			// Any answer other than CANCEL resends the current towerLevel with this same handler,
			// repeating until success or CANCEL, which goes to FATAL. A non-negative result does
			// nothing.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_TITLE, result, 
			                                                                   (int _result) =>
			                                                                   {
				// 終了所理のシステム値を取得し、UI表示を行う
				if( _result == DialogManager.CANCEL )
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					NetworkRequestManager.GetInstance().SetTowerDungeonFloor( m_eventId ,m_eventTopData.towerdungeonData.towerLevel, OnCompleteTowerDungeonFloor );
				}
				return;
			});
		}

	}
}
