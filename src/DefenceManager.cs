/*
 * Singleton that hosts the defence event's sub-screens (portal, main, member, ranking, history),
 * keeping one instantiated prefab at a time as a child. Init creates the raid manager and friend
 * object once, loads option save data and picks main or portal. Every scene then goes through
 * Initialize, LoadNetworkData, a fade-in, OnFadeInCompleted and finally RUN. ChangeScene repeats
 * that after a fade-out, finalizing and destroying the old screen first. LoadDefenceDataAuto
 * fetches the room, enemy and log data that scenes read through the getters, and RequestBattle
 * loads a quest and opens the stage screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DefenceManager : EL_Singleton<DefenceManager>{
	public enum State{
		IDLE = 0,
		RUN,
		CHANGE
	}

	public enum Scene{
		PORTAL = 0,
		MAIN,
		MEMBER,
		RANKING,
		HISTORY,

		MAX
	};

	/// <summary>
	/// ディフェンスオプションデータクラス
	/// </summary>
	public class DefenceOptData{
		public bool isShout;
		
		
		public DefenceOptData(){

		}

		// セーブデータのロード
		public void LoadSaveData(){
			// A missing save value defaults to 1, so shouting is on unless 0 was stored.
			this.isShout = (Game.SaveData.GetInt(DefenceOption.SAVE_NAME_SHOUT, 1) != 0)? true : false;
		}


		// オプションデータの更新
		public void SetShout( bool isEnable ){
			this.isShout = isEnable;
		}
	};

	private State				m_state = State.IDLE;
	private Scene				m_scene;

	private GameObject			m_obj;
	private IDefenceScene		m_sceneObj;

	/// <summary>
	/// Event clock: set from the device at Init, replaced by the server time on each successful
	/// load and advanced by real time in Update.
	/// </summary>
	private DateTime			m_nowTime;
	private float				m_passTimer;
	private List<DefenceEnemyData>	m_enemyList;
	private List<DefenceLogData>	m_logList;
	private DefenceRewardData	m_rewardData;
	private RaidManager				m_raidMng;
	private DefenceOptData		m_optionData = new DefenceOptData();

	GameObject					m_friendObject;
	GameObject					m_stageManager;

	StageData					commonStageData		= new StageData();

	/// <summary>
	/// Only one pending callback is held: a second LoadDefenceDataAuto before the response arrives
	/// replaces it, and both responses go to the newer callback.
	/// </summary>
	Action<int>					m_networkCallBack;

	List<DefenceQuestMemberData>	m_memberList;

	int							m_enemyUniqueID;
	long						m_roomID;

	public DateTime GetNowTime(){
		return m_nowTime;
	}

	public State GetState(){
		return m_state;
	}

	public DefenceRoomInfoData GetRoomInfo(){
		return EL_Singleton<GameManager>.GetInstance ().m_defRoomInfo;
	}

	public List<DefenceEnemyData> GetEnemyList(){
		return m_enemyList;
	}

	public List<DefenceLogData> GetLogList(){
		return m_logList;
	}

	public DefenceRewardData GetRewardData(){
		return m_rewardData;
	}

	public DefenceOptData GetOptionData(){
		return m_optionData;
	}

	public IDefenceScene GetSceneObj(){
		return m_sceneObj;
	}

	protected override void Initialize(){
	}

	public void Init(){
		// The null checks make repeated Init calls reuse the raid manager and friend object rather
		// than creating new ones.
		if (m_raidMng == null) {
			m_raidMng = ((GameObject)Instantiate (Resources.Load ("Prefabs/Battle/RaidBattle/RaidManager"))).GetComponent<RaidManager> ();
			m_raidMng.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;

			m_raidMng.GetWebSocket ().Initialize ();
			m_raidMng.GetWebSocket ().Connect ("raid-server.example:8080");
		}
		// イベントスタート時、ディフェンスオプションデータを設定
		m_optionData.LoadSaveData();
		


		// フレンド画面オブジェクトを生成する
		if (m_friendObject == null) {
			m_friendObject = (GameObject)Instantiate (Resources.Load ("Prefabs/Friend/FriendMain"));

			m_friendObject.transform.parent = this.transform;

			// 位置と拡大率を正規化
			m_friendObject.transform.localScale = Vector3.zero;
		}
		

		m_nowTime = DateTime.Now;
		m_passTimer = Time.realtimeSinceStartup;

		// A pending result hand-off opens the main screen directly and clears the flag so the next
		// entry lands on the portal.
		if (EL_Singleton<GameManager>.GetInstance ().IsChangeResult) {
			m_scene = Scene.MAIN;
			CreateMainScene ();
			EL_Singleton<GameManager>.GetInstance ().IsChangeResult = false;
		} else {
			m_scene = Scene.PORTAL;
			CreatePortalScene();
		}
		
		m_sceneObj = (IDefenceScene)m_obj.GetComponent( typeof(IDefenceScene) );
		m_sceneObj.Initialize();

		// Only the Init path clears the masking menu fader after the fade-in; ChangeScene's
		// fade-in leaves it alone.
		m_sceneObj.LoadNetworkData( ()=>{
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master (() => {

				EL_Singleton<FaderManager>.GetInstance().Clear(FaderManager.TYPE.MASKING_MENU);

				m_sceneObj.OnFadeInCompleted();
				m_state = State.RUN;
			});
		});
	}

	public void Exit(){
		if (m_sceneObj != null) {
			m_sceneObj.FinalizeScene ();
		}
	}
	
	void Start(){
	}
	

	void Update(){
		float time = Time.realtimeSinceStartup - m_passTimer;
		m_passTimer = Time.realtimeSinceStartup;
		
		// Adds the real seconds since the previous frame, e.g. a 0.016 s frame advances the clock
		// by 0.016 s regardless of timeScale.
		m_nowTime = m_nowTime.AddSeconds((double)time);
	}
	
	public void ChangeScene(Scene scene){
        // Asking for the current scene is a no-op, so no fade or reload happens.
        if (scene == m_scene)
        {
            return;
        }
		// CHANGE covers the whole transition; RUN returns only after the new scene's data load and
		// fade-in finish.
		m_state = State.CHANGE;
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master (()=>{
			m_scene = scene;
			if (m_sceneObj != null) {
				m_sceneObj.FinalizeScene ();
			}

			Destroy (m_obj);
			// Runs after Destroy so assets used only by the old screen can be released before the
			// next prefab loads.
			Resources.UnloadUnusedAssets ();
			switch (scene) {
				case Scene.PORTAL: 	
					CreatePortalScene();
					break;
				case Scene.MAIN: 	
					CreateMainScene();
					break;
				case Scene.MEMBER: 	
					CreateMemberScene();
					break;
				case Scene.RANKING: 	
					CreateRankingScene();
					break;
				case Scene.HISTORY:
					CreateHistoryScene();
					break;
			}

			m_sceneObj = (IDefenceScene)m_obj.GetComponent( typeof(IDefenceScene) );
			m_sceneObj.Initialize();
			m_sceneObj.LoadNetworkData( ()=>{
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master (() => {
					m_sceneObj.OnFadeInCompleted();
					m_state = State.RUN;
				});
			});
		});
	}

	/// <summary>
	/// ポータル画面
	/// </summary>	
	private void CreatePortalScene(){
		m_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefencePortal"));
		m_obj.transform.parent = this.transform;
		// The portal sits at y 2000 with the top menu shown; the other screens sit at the origin.
		m_obj.transform.localPosition = new Vector3(0, 2000, 0);
		m_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu (true);
		EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.NONE, false);
	}

	/// <summary>
	/// メイン画面
	/// </summary>	
	private void CreateMainScene(){
		m_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMain"));
		m_obj.transform.parent = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu (false);
		// The main screen hides the top menu and removes the bottom one; member, ranking and
		// history remove both.
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
	}

	/// <summary>
	/// 参加メンバー画面
	/// </summary>	
	private void CreateMemberScene(){
		m_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMember"));
		m_obj.transform.parent = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu ();
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
	}

	/// <summary>
	/// ランキング画面
	/// </summary>	
	private void CreateRankingScene(){
		m_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceRanking"));
		m_obj.transform.parent = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu ();
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
	}

	/// <summary>
	/// 討伐履歴
	/// </summary>	
	private void CreateHistoryScene(){
		m_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceHistory"));
		m_obj.transform.parent = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu ();
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
	}

	
	/// ディフェンス画面を閉じる
	public void ExitDefenceScene(){
		//ワールド画面に戻る
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}



	public void LoadDefenceDataAuto(Action<int> act){
		// The callback runs whether the request fails or succeeds, with the raw result code.
		m_networkCallBack = act;
		NetworkRequestManager.GetInstance().requestDefenceMainAuto (this.LoadDefenceDataAutoComplete);
	}

	void LoadDefenceDataAutoComplete(int result, DefenceRoomData _roomData, List<DefenceEnemyData> _enemyList, List<DefenceLogData> _logList ){
		//通信に成功したか
		if(result >= 0){
			m_nowTime = _roomData.nowTime;
			m_enemyList = _enemyList;

			//ルートの引き継ぎ
			if (this.GetRoomInfo ().roomID == _roomData.roomID && EL_Singleton<GameManager>.GetInstance ().m_defOldEnemyList != null) {
				foreach (DefenceEnemyData NewEnemy in m_enemyList) {
					foreach (DefenceEnemyData OldEnemy in EL_Singleton<GameManager>.GetInstance ().m_defOldEnemyList) {
						// Matching is by enemyID and stops at the first match; an enemy new to
						// this load keeps its default route fields.
						if ( NewEnemy.enemyID == OldEnemy.enemyID) {
							NewEnemy.isSceneOver = true;
							NewEnemy.savedRouteNo = OldEnemy.savedRouteNo;
							break;
						}
					}
				}
			}
			// The list is shared with GameManager so the next load, even from a later visit, can
			// match against it.
			EL_Singleton<GameManager>.GetInstance ().m_defOldEnemyList = m_enemyList;

			this.GetRoomInfo().roomID = _roomData.roomID;
			m_logList = _logList;
		}
		m_networkCallBack (result);
	}

		// アクセサ
	public int EnemyUniqueID {
		get {
			return m_enemyUniqueID;
		}
	}

	public long RoomID {
		get {
			return m_roomID;
		}
	}

	// クエスト情報要求
	public void RequestBattle(long roomID, int enemy_id) {
		// Stored so the retry path and OnCloseStageComplete can reuse them after the response.
		m_enemyUniqueID = enemy_id;
		m_roomID = roomID;


		// クエスト表示
		if (m_stageManager != null) {
        	// Any stage screen left from an earlier request is removed before a new one is
        	// requested.
        	GameObject.Destroy(m_stageManager.gameObject);
			m_stageManager 				= null;
		}
		NetworkRequestManager.GetInstance().RequestDefenderQuestData( m_roomID , m_enemyUniqueID, this.OnRecieveDefenderQuestData );
	}


	// クエストデータ
	void OnRecieveDefenderQuestData(int result, QuestData questData, List<DefenceQuestMemberData> memberData) {

		//======================================
		// エラー判定
		//======================================
		if (result < 0) {

			// 通信エラーダイアログ表示
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, (_result) => {
				// Choosing 0 in the error dialog is handled as if the stage screen had been closed
				// with back.
				if (_result == 0) {
					// ゲーム終了
					OnCloseStageComplete(-1);
				} else {
					// 通信エラーのためやり直し
					NetworkRequestManager.GetInstance().RequestDefenderQuestData( m_roomID , m_enemyUniqueID, this.OnRecieveDefenderQuestData );
				}
			}, 

			0);
		}
		else {

			//デフェンス用の参加メンバーを保持
			m_memberList = memberData;

			// ステージ情報構造体にデータ格納
			commonStageData.id   			= m_enemyUniqueID;
			// Besides the ID, which is the enemy's unique ID, every field is a fixed value.
			commonStageData.worldId 		= 0;
			commonStageData.areaId 			= 0;
			commonStageData.name 			= "test";
			commonStageData.text 			= String.Empty;
			commonStageData.prevStageId 	= 0;
			commonStageData.iconType 		= 0;
			commonStageData.x 				= 0.0f;
			commonStageData.y 				= 0.0f;
			commonStageData.crystal 		= 1;
			commonStageData.crystalEasy 	= 1;
			commonStageData.crystalHard 	= 1;
			commonStageData.state 			= 2;
			commonStageData.stateEasy 		= 2;
			commonStageData.stateHard 		= 2;
			commonStageData.npcImg 			= String.Empty;
			commonStageData.questNew 		= false;
			commonStageData.questClearTotal = 0;
			commonStageData.boss 			= false;


			//---------------------------------------------
			// ゲーム外部グローバル変数に値を設定する.
			//---------------------------------------------
			GameManager stageGameMgr = EL_Singleton<GameManager>.GetInstance ();
			
			// ステージ情報構造体を指定
			stageGameMgr.SetCurrentStageData( commonStageData );
			
			// クエスト情報を取得
			ArrayList quest_array = new ArrayList();
			// The quest list holds exactly the one quest returned for this enemy.
			quest_array.Add( questData );
			stageGameMgr.SetQuestDataList( quest_array );
			

			// The close delegate is registered below before StageManager.Init, so closing the
			// stage always routes back to OnCloseStageComplete.
			m_stageManager 				= (GameObject)Instantiate(Resources.Load("Prefabs/Stage/Stage"));
			m_stageManager.transform.parent = this.gameObject.transform;
			// ポジション調整(適当)が、もうちょっと変な方がよい. ex)ポジション変更のここではなく、prefab内にすべき...
			m_stageManager.transform.localPosition 	= new Vector3(0.0f, 2000.0f, -410.0f);
			
			// ステージにコールバック
			EL_Singleton<StageManager>.GetInstance().SetCloseStageCompleteDelegate( this.OnCloseStageComplete );
			
			// ステージ初期化
			EL_Singleton<StageManager>.GetInstance().Init();

		}
	}
	
	//---------------------------------------------------
	// クエスト開始画面閉じた後にコールバックする
	//---------------------------------------------------
	void OnCloseStageComplete(int result) {		
		((DefenceMain)m_sceneObj).GetUI ().SetBottomButtonBlock (false);
		((DefenceMain)m_sceneObj).GetUI ().SetBackButtonBlock (false);
			
		// 戻るボタン押下
		if (result < 0) {
			// Back (a negative result) closes the stage screen only if one was created; the error
			// path can arrive here without one.
			if (m_stageManager != null) {
				// クエスト情報シーンを削除する
				EL_Singleton<StageManager>.GetInstance().Close();
				m_stageManager = null;
			}
		} 
		else {
			// The chosen enemy's ID is stored for the quest scene before the scene change.
			EL_Singleton<PlayersStatus>.GetInstance().currentGateEnemyId = this.m_enemyUniqueID;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.QUEST );
			
			//同時にBGMの再生も開始
			SoundManager _sndMng = EL_Singleton<SoundManager>.GetInstance();
			// The current BGM is stopped before the boss track starts.
			_sndMng.StopBGM();
			_sndMng.PlayBgm( SoundManager.BGM.BossM );
		}
	}

}
