/*
 * Drives the event headquarters flow. Setup requests HQ data from the server, then chains the
 * background load and the voice step, and finally builds the main HQ scene. Each scene prefab is
 * loaded from Resources, parented under sceneRoot and handed an end callback. The main scene's
 * result routes to ranking, to move, or back to the area, and the ranking and move scenes both
 * return to the main scene when they end. m_state records which scene was last built, and the map
 * manager created for the background is deleted when this manager is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DieEventHQManager : EL_Singleton< DieEventHQManager > {
	#region 定数宣言
	public enum State {
		NONE = 0,
		WAIT_DOWNLOAD,
		MAIN,
		RANKING,
		MOVE,
	};
	#endregion // 定数宣言

	#region プロパティ宣言
	public	DieEventHQData		HQData	{ get { return m_hqData ;} }
	#endregion // プロパティ宣言
	
	#region 変数宣言
	[SerializeField] private Transform sceneRoot;

	// シーンのステート
	State m_state = State.NONE;

	// リソース
	GameObject m_sceneObj;

	// HQデータ
	DieEventHQData m_hqData;

	PvnOlyWorldMapManager m_worldMapManager;
	#endregion // 変数宣言

	#region メソッド定義
	protected override void Initialize() {
	}

	public void Setup() {
		// リクエスト
		NetworkRequestManager.GetInstance().RequestDieEventGetHQ( (result, hqData) => {
			// The data is kept for the background asset name and version and is passed to the main
			// and move scenes.
			m_hqData = hqData;

			// BG
			_RequestDownloadBG( () => {
				// ボイス
				_RequestDownloadVoice( () => {
					// 画面
					_InvokeMainScene();
				} );
			} );
		} );
		// This marks the wait for the request and downloads; _InvokeMainScene sets MAIN when the
		// chain completes.
		m_state = State.WAIT_DOWNLOAD;
	}

	void Update() {
		switch( m_state ) {
		case State.NONE:
			break;

		case State.WAIT_DOWNLOAD:
			break;

		case State.MAIN:
			break;

		case State.RANKING:
			break;

		case State.MOVE:
			break;
		}
	}

	void OnDestroy() {
		// Deletes the map manager created in _RequestDownloadBG, and clearing the field keeps a
		// second call from deleting it again.
		if( m_worldMapManager != null ) {
			m_worldMapManager.DeleteThis();
			m_worldMapManager = null;
		}
	}

	void _InvokeMainScene() {
		// HQシーンを生成
		m_sceneObj = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Event/Die/DieEventHQScene" ) );
		Transform sceneTrans = m_sceneObj.transform;
		// Parenting under sceneRoot and then resetting local position and scale aligns the new
		// scene with the root whatever transform the prefab was saved with.
		sceneTrans.parent = sceneRoot;
		sceneTrans.localPosition = Vector3.zero;
		sceneTrans.localScale = Vector3.one;

		DieEventHQScene scene = m_sceneObj.GetComponent< DieEventHQScene >();
		// Without the expected component the flow cannot go on, so it leaves for the event quest
		// area instead.
		if( scene == null ) {
			_BackToArea();
			return;
		}

		scene.Setup( m_hqData,
					 ( DieEventHQScene.EndResult endResult ) => {
						 switch( endResult ) {
						 case DieEventHQScene.EndResult.BACK:
						 // BACK and any result not listed both return to the area.
						 default:
							 _BackToArea();
							 break;

						 case DieEventHQScene.EndResult.RANKING:
							_InvokeRankingScene();
							 break;

						 case DieEventHQScene.EndResult.MOVE:
							 _InvokeMoveScene();
							 break;
						 }
					 } );
		m_state = State.MAIN;
	}

	void _InvokeRankingScene() {
		// ランキングシーンを生成
		m_sceneObj = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Event/Die/DieEventRankingScene" ) );
		Transform sceneTrans = m_sceneObj.transform;
		sceneTrans.parent = sceneRoot;
		sceneTrans.localPosition = Vector3.zero;
		sceneTrans.localScale = Vector3.one;

		DieEventRankingScene scene = m_sceneObj.GetComponent< DieEventRankingScene >();
		if( scene == null ) {
			_BackToArea();
			return;
		}

		//とりあえず固定で二つのタグを
		List< DieEventRankingScene.TagInfo > tabList = new List< DieEventRankingScene.TagInfo >();
		tabList.Add( new DieEventRankingScene.TagInfo{ title = "デイリー", type = DieEventRankingScene.TagType.Daily } );
		// This tab sets no type, so it keeps the enum's default value.
		tabList.Add( new DieEventRankingScene.TagInfo{ title = "チーム" } );

		scene.Setup( tabList,
					 ( DieEventRankingScene.EndResult endResult ) => {
						 switch( endResult ) {
						 case DieEventRankingScene.EndResult.BACK:
						 default:
							 break;
						 }

						 // Whatever the result, closing the ranking scene rebuilds the main HQ
						 // scene, which sets the state back to MAIN.
						 _InvokeMainScene();
					 } );
		m_state = State.RANKING;
	}

	void _InvokeMoveScene() {
		// 移動シーンを生成
		m_sceneObj = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Event/Die/DieEventMoveScene" ) );
		Transform sceneTrans = m_sceneObj.transform;
		sceneTrans.parent = sceneRoot;
		sceneTrans.localPosition = Vector3.zero;
		sceneTrans.localScale = Vector3.one;

		DieEventMoveScene scene = m_sceneObj.GetComponent< DieEventMoveScene >();
		if( scene == null ) {
			_BackToArea();
			return;
		}
		
		scene.Setup( m_hqData,
					 ( DieEventMoveScene.EndResult endResult ) => {
						 switch( endResult ) {
						 case DieEventMoveScene.EndResult.BACK:
						 default:
							 break;
						 }

						 // As with ranking, any result from the move scene leads back to a freshly
						 // built main HQ scene.
						 _InvokeMainScene();
					 } );
		m_state = State.MOVE;
	}

	void _BackToArea() {
		// Re-enters the current area by setting it as the next area before switching to the event
		// quest area scene.
		GameManager gm = EL_Singleton< GameManager >.GetInstance();
		AreaData areaData = gm.GetCurrentAreaData();
		gm.SetNextAreaData( areaData );
		gm.ChangeScene( GameManager.SceneState.EVENT_QUEST_AREA );
	}

	void _RequestDownloadBG( Action onEndDownload ) {
		// 世界地図管理
		GameObject gobj = new GameObject( "PvnOlyMapManager" );
		m_worldMapManager = gobj.AddComponent< PvnOlyWorldMapManager >();
		m_worldMapManager.RequestInitialize( m_hqData.bgAssetName,
											 m_hqData.bgAssetVer,
											 delegate ( int result ) {
												 // A result of -1 falls back to the built-in default
												 // background prefab; in every case onEndDownload
												 // still runs, so the chain continues.
												 if( result == -1 ) {
													 UnityEngine.Object res = Resources.Load( "Prefabs/Guild/PvnOly/PvnOlyWorldDefaultBG" );
													 InstantiateBG( res );
												 }

												 if( onEndDownload != null ) {
													 onEndDownload();
												 }
											 } );
	}

	void _RequestDownloadVoice( Action onEndDownload ) {
		// ※ボイスは未導入につき、ダウンロード処理は行わない.

		if( onEndDownload != null ) {
			// The callback runs at once, so the chain in Setup goes straight on to build the main
			// scene.
			onEndDownload();
		}
	}

	void InstantiateBG( UnityEngine.Object res ) {
		GameObject obj = (GameObject)GameObject.Instantiate( res );
		// The fallback background is parented to this manager rather than to sceneRoot and placed
		// at its local origin.
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
	}
	#endregion // メソッド定義
}
