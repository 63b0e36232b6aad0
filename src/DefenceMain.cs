/*
 * Drives the defence main screen: Initialize builds the field map and UI, then LoadNetworkData
 * optionally fetches room info before the first automatic data load. Only after that load succeeds
 * does DelegateLoadDataFirst start the enemies and set RUN, which lets Update begin. Update ticks
 * the enemy manager, adds up real time and calls DataUpdate when the hold time runs out or no
 * enemies remain. The m_dataUpdate flag keeps a second reload from being issued while one is
 * pending. DelegateDataUpdate then applies the result and sets the next hold time from the
 * server's interval.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DefenceMain : IDefenceScene {

	private enum State{
		INIT = 0,
		RUN
	};

	/// <summary>
	/// Seconds between the periodic updateUIParams calls made from Update.
	/// </summary>
	private static readonly float		SCORE_UPDATE_TIME = 5;

	[SerializeField]
	private Camera			m_viewCamera;
	[SerializeField]
	private GameObject		m_fieldParent;
	[SerializeField]
	private GameObject		m_charaManager;
	[SerializeField]
	private GameObject		m_touchCollision;
	[SerializeField]
	private GameObject		m_objRoot;

	private State			m_state = State.INIT;

	private DefenceUI		m_ui;
	private GameObject		m_enemyWindow;
	private GameObject		m_fieldMap;
	private DefenceField	m_field;
	private DefenceEnemyManager m_enemyManager = new DefenceEnemyManager();

	/// <summary>
	/// Seconds of accumulated real time before Update triggers a reload; DelegateDataUpdate
	/// rewrites it after every response.
	/// </summary>
	private float			m_keepTime = 120;

	private bool			m_dataUpdate;
	private bool			m_isTimer;
	/// <summary>
	/// Set when the last response failed or held no enemies, so Update waits out the hold time
	/// instead of reloading every frame on an empty field.
	/// </summary>
	private bool			m_waitReload;

	private bool			m_isUITimer = true;
	private float			m_loadTime, m_loadInterval;
	private float			m_passTimer;
	private float			m_uiUpdateTime = SCORE_UPDATE_TIME;

	public DefenceField getField(){
		return m_field;
	}

	public Camera getViewCamera(){
		return m_viewCamera;
	}

	public DefenceUI GetUI(){
		return m_ui;
	}

	public override void Initialize(){
		m_isTimer = false;
		CreateFieldObject ();
		CreateUI ();

		// シーンクエスト進行タイプ：ディフェンダー
		EL_Singleton<GameManager>.GetInstance().SetQuestMode(GameManager.QUEST_MODE.DEFENDER);

		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.PvNBoss);
	}

	public override void FinalizeScene(){
		// DisposeDefenceMain is called only while a reload started by DataUpdate has not yet been
		// answered.
		if (this.m_dataUpdate) { 
			NetworkRequestManager.GetInstance().DisposeDefenceMain ();
		}
	}

	/// <summary>
	/// ネットワークデータ読込
	/// </summary>
	public override void LoadNetworkData(Action act){
		m_networkCallBack = act;
		// The flag is cleared once room info has been applied, so later entries go straight to the
		// data load.
		if ( EL_Singleton<GameManager>.GetInstance().IsLoadRoomInfo) {
		
			NetworkRequestManager.GetInstance().requestDefenceRoomInfo( this.DelegateDefenceRoomInfo );
		
		} else {

			EL_Singleton<DefenceManager>.GetInstance().LoadDefenceDataAuto(this.DelegateLoadDataFirst);
		}
	}


	/// <summary>
	/// リクエストに対して応答
	/// </summary>
	private void DelegateDefenceRoomInfo(int result, DefenceRoomInfoData _roomInfo){
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (_result) => {
				// A dialog answer of 0 abandons to the fatal scene; any other answer repeats the
				// same request with this handler.
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene (GameManager.SceneState.FATAL);
				} else {
					NetworkRequestManager.GetInstance ().requestDefenceRoomInfo (this.DelegateDefenceRoomInfo);
				}
			}, 0);
			return;
		} 

		EL_Singleton<GameManager>.GetInstance ().DefenceAutoLoadInterval = _roomInfo.autoInterval;
		EL_Singleton<DefenceManager>.GetInstance ().GetRoomInfo ().roomID = _roomInfo.roomID;
		// Cleared only after the room ID and reload interval are stored, so a failed request is
		// retried on the next entry.
		EL_Singleton<GameManager>.GetInstance ().IsLoadRoomInfo = false;

		EL_Singleton<DefenceManager>.GetInstance().LoadDefenceDataAuto(this.DelegateLoadDataFirst);
	}


	/// <summary>
	/// リクエストに対して応答
	/// </summary>
	private void DelegateLoadDataFirst(int result){
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (_result) => {
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene (GameManager.SceneState.FATAL);
				} else {
					EL_Singleton<DefenceManager>.GetInstance().LoadDefenceDataAuto(this.DelegateLoadDataFirst);
				}
			}, 0);
			return;
		} 


		// StartUpScene must run before DelegateDataUpdate, which refreshes enemies through the
		// enemy manager that StartUpScene initializes.
		updateUIParams ();
		StartUpScene ();

		this.DelegateDataUpdate (result);

		// The scene's load callback runs only after the scene is populated.
		m_networkCallBack ();

		// RUN is set last, so Update stays inert until the first data is in place.
		m_state = State.RUN;
	}



	/// <summary>
	/// Onフェードイン完了
	/// </summary>
	public override void OnFadeInCompleted(){
	}

	/// <summary>
	/// シーンの開始
	/// </summary>
	public void StartUpScene(){

		m_enemyManager.Initialize (m_field, m_objRoot, (go, offset) => CreateEnemyWindow(go, offset));
		m_enemyManager.updateEnemies ();

		m_isTimer = true;
		// Baseline for the real-time accumulation in Update; realtimeSinceStartup keeps counting
		// when timeScale is 0.
		m_passTimer = Time.realtimeSinceStartup;
	}

	void Update(){
		if(m_state == State.INIT)
		{
			return;
		}
		m_enemyManager.Update ();

		if (m_isTimer) {

			//解析用タイマー計測
			m_loadTime += Time.realtimeSinceStartup - m_passTimer;
			m_passTimer = Time.realtimeSinceStartup;
		}

		if (!m_dataUpdate) { 
			// The empty-field trigger is skipped while m_waitReload is set, leaving the hold-time
			// branch as the only path to the next reload.
			if (m_loadTime >= m_keepTime || ( m_enemyManager.IsEnemyEmpty() && !m_waitReload ) ) {
				m_loadTime = 0;
				// The timer is paused until DelegateDataUpdate turns it back on.
				m_isTimer = false;
				DataUpdate ();
			}
		}

		if (m_isUITimer) {
			m_uiUpdateTime -= Time.deltaTime;

			// With a 5 s period and about 60 fps, this fires roughly every 300 frames; deltaTime
			// is scaled time, unlike the reload timer.
			if (m_uiUpdateTime <= 0) {
				updateUIParams ();

				m_uiUpdateTime = SCORE_UPDATE_TIME;
			}
		}
	}



	// スコアの更新
	public void DataUpdate(){
		// Set before the request so Update cannot start another until DelegateDataUpdate clears
		// it.
		m_dataUpdate = true;
		EL_Singleton<DefenceManager>.GetInstance().LoadDefenceDataAuto(this.DelegateDataUpdate);
	}



	/// <summary>
	/// フィールドオブジェクトの作成
	/// </summary>
	private void CreateFieldObject(){
		string folderPath = "Models/EventMap/";
		string fileName = "ev_fieldmap01";
        m_fieldMap = (GameObject)Instantiate(Resources.Load(folderPath + fileName));
        m_fieldMap.transform.parent = m_fieldParent.transform;
        m_fieldMap.transform.localPosition = Vector3.zero;
        m_fieldMap.transform.localScale = Vector3.one;
		m_field = (DefenceField)m_fieldMap.GetComponent( typeof(DefenceField) );
		m_field.Initialize ();
	}

	/// <summary>
	/// UIの生成
	/// </summary>
	private void CreateUI(){
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceUI"));
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0, 2000, 0);
		obj.transform.localScale = Vector3.one;
		m_ui = (DefenceUI)obj.GetComponent(typeof(DefenceUI));
		m_ui.Initialize(DelegateOpenMiniMap);

		//ログ仮設定
		List<DefenceLogCtrl.LogData> logList = new List<DefenceLogCtrl.LogData> ();
		List<DefenceLogData> list = EL_Singleton<DefenceManager>.GetInstance ().GetLogList ();
		if( list != null ){
			// GetLogList is null before any successful data load, in which case the ticker
			// receives an empty list.
			foreach (var item in list) {

				DefenceLogCtrl.LogData logData = new DefenceLogCtrl.LogData();

				// Timestamp and text are concatenated with nothing between them.
				logData.m_logText = item.time + item.logText;
				logData.m_dispType = DefenceLogCtrl.LogData.DispType.LOOP;
				logData.m_frameType = DefenceLogCtrl.LogData.FrameType.NORMAL;
				logList.Add( logData );
			}
		}
		m_ui.setLogs (logList);
	}

	/// <summary>
	/// 敵説明用ウインドウの作成
	/// </summary>
	private GameObject CreateEnemyWindow(GameObject obj, Vector3 offset){
		GameObject window;

		Vector3 objPos = obj.transform.position + offset;
		// The offset is added in world space before projecting, so the window sits at that offset
		// from the object rather than at its pivot.
		Vector3 screen = m_viewCamera.WorldToScreenPoint (objPos);

		// アタッチしているゲームオブジェクトをビューポートからスクリーン座標に変換
		float screenX, screenY;
		// Moves the origin from the bottom-left corner to the screen centre: with a 1280x720 UI
		// camera, a screen point of (800, 500) becomes (160, 140), used as the local position
		// under the UI.
		screenX = screen.x - EL_Singleton<GameManager>.GetInstance ().UICamera.pixelRect.width / 2;
		screenY = screen.y - EL_Singleton<GameManager>.GetInstance ().UICamera.pixelRect.height / 2;
		screen = new UnityEngine.Vector3(screenX, screenY, screen.z);

		window = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceEnemyWindow"));
		window.transform.parent = m_ui.transform;
		window.transform.localPosition = new Vector3(screen.x, screen.y, screen.z);
		window.transform.localScale = new Vector3(1, 1, 1);
		((DefenceEnemyWindow)window.GetComponent(typeof(DefenceEnemyWindow))).Initialize(obj, m_viewCamera);
		
		return window;
	}

	public void DestroyEnemyWindow(){
	}

	public void DelegateDataUpdate(int result){

		// The interval is read before the check below, so a value under 5 s still drives this
		// response's hold time; only later loads see the replacement of 60.
		m_loadInterval = EL_Singleton<GameManager>.GetInstance ().DefenceAutoLoadInterval;
		m_isTimer = true;

		if (m_loadInterval < 5.0f) { 
			EL_Singleton<GameManager>.GetInstance ().DefenceAutoLoadInterval = 60;
		}
	
		if (result < 0) {
			m_waitReload = true;
			// After a failure the next attempt comes at half the interval, e.g. 30 s for an
			// interval of 60.
			m_keepTime = m_loadInterval * 0.5f;
		} else {

			m_enemyManager.updateEnemies ();

			List<DefenceLogCtrl.LogData> logList = new List<DefenceLogCtrl.LogData> ();
			List<DefenceLogData> list = EL_Singleton<DefenceManager>.GetInstance ().GetLogList ();
			if( list != null ){
				foreach (var item in list) {

					DefenceLogCtrl.LogData logData = new DefenceLogCtrl.LogData();

					logData.m_logText = item.time + item.logText;
					logData.m_dispType = DefenceLogCtrl.LogData.DispType.LOOP;
					logData.m_frameType = DefenceLogCtrl.LogData.FrameType.NORMAL;
					logList.Add( logData );
				}
			}

			m_ui.setLogs (logList);

			// An empty field also gets the half interval, and m_waitReload stops Update from
			// reloading on every frame in the meantime.
			if ( m_enemyManager.IsEnemyEmpty() == true ){
				m_waitReload = true;
				m_keepTime = m_loadInterval * 0.5f;
			} else {
				m_waitReload = false;
				// With enemies present, the full interval is used and the empty-field trigger is
				// enabled again.
				m_keepTime = m_loadInterval;
			}
		}
		m_dataUpdate = false;
	}

	private void updateUIParams(){
		DefenceRoomInfoData _roomInfo = EL_Singleton<DefenceManager>.GetInstance ().GetRoomInfo ();

		// Resetting here restarts the 5 s period, including when Update makes the call.
		m_uiUpdateTime = SCORE_UPDATE_TIME;
		m_isUITimer = true;
	}

	void OnTutorialComplete(){
	}

	/// <summary>
	/// ミニマップ開く
	/// </summary>
	void DelegateOpenMiniMap(){

		List<GameObject> list = m_enemyManager.GetEnemyObjList ();
		List<DefenceMiniMap.MapObject> mapObjList = new List<DefenceMiniMap.MapObject> ();
		// IDs start at 1 and follow the order of the enemy manager's object list.
		int uniqueID = 1;

		foreach (var item in list) {

			DefenceMiniMap.MapObject obj = new DefenceMiniMap.MapObject ();
			obj.uniqueID = uniqueID;
			obj.obj = item;

			mapObjList.Add (obj);

			uniqueID++;
		}

		GameObject miniMapObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMiniMap"));
		miniMapObj.transform.parent = m_ui.transform;
		miniMapObj.transform.localPosition = new Vector3 (0, 0, -400);
		DefenceMiniMap miniMapComp = miniMapObj.GetComponent<DefenceMiniMap>();
		// The map covers a 160 by 160 area whose origin is the object root's x and its z shifted
		// by 60.
		Rect mapRect = new Rect (m_objRoot.transform.position.x, m_objRoot.transform.position.z + 60, 160, 160);
		miniMapComp.Open ( mapObjList, mapRect );

	}
}
