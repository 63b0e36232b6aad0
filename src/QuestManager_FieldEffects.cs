/*
 * Collects QuestManager helpers around the quest field: scroll-speed blending, camera twirl and
 * noise setup, Field-layer assignment, and the camera split that follows from them. The twirl and
 * noise setup methods raise flags that IsUseSpCameraSettings reads, so they must run before
 * SetupSpCameraSettings decides whether the battle camera draws the Field layer itself or leaves
 * it to the field camera. A debug boss effect is built and repositioned every frame by a coroutine
 * that StartDispBossEffect and StopDispBossEffect own through a stored handle. The rest covers
 * coop start sync, first-battle checks, quiz override lookups, event-observer buffs and talks, and
 * nested data types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public partial class QuestManager : EL_Singleton<QuestManager>
{
void ChangeSpeed( bool isChangeMapSpeed ) {
    // Blends from normal speed 1.0 toward the saved rate by the road speed rate; Mathf.Lerp clamps
    // t to 0..1, so with a saved rate of 2.0 and t = 0.5 the result is 1.5. The map animation is
    // only rescaled when asked and a map manager exists.
    m_ScrollSpeedRate = Mathf.Lerp( 1.0f, m_backupSclollSpeedRate, TimeScaleController.I.GetRoadSpeedRate());
    if ( isChangeMapSpeed && HasMapManager ) {
        MapManager.SetAnimScale(m_ScrollSpeedRate);
    }
}
// 中腹に出現する施設(サロンやチェスト)の数を取得
private int GetEncountNum(QuestStepData qsData)
{
    // Missing data yields -1, which is distinct from a real count of zero.
    if (qsData == null || qsData.questStepList == null)
        return -1;

    QuestStep step;

    int encountNum = 0;

    // The loop stops before the final entry, so the last step is never counted; every other step
    // with a non-zero type counts as one. Example: types 0,1,0,2,1 give 2, since the trailing 1 is
    // excluded.
    for (int i = 0; i < qsData.questStepList.Count - 1; i++)
    {
        step = (QuestStep)qsData.questStepList[i];

        if (step.type != 0)
        {
            encountNum++;
        }
    }

    return encountNum;
}
/// <summary>
/// カメラの歪みエフェクトの用意をする
/// </summary>
public void SetupFieldTwirlEffect()
{
    // The flag lets setup run only once, and IsUseSpCameraSettings reads it afterwards to switch
    // the camera setup.
    if (!m_twirlFlag)
    {
        //1つ目の設定ののち、追加してNo.2とするので複数設定可能です。
        m_twirlFlag = true;
        // One twirl per slot on the field camera; TwirlCenterPos needs at least MaxTwirlNum
        // entries or the indexing fails.
        for (int i = 0; i < MaxTwirlNum; i++)
        {
            CameraQuestTwirl twirl = new CameraQuestTwirl();
            twirl.createTwirl(GameManager.GetInstance().FieldCamera);
            twirl.setCenter(TwirlCenterPos[i]);
            m_twirlList.Add(twirl);
        }
    }
}
/// <summary>
/// ノイズエフェクトを設定する
/// </summary>
public void SetupFieldNoiseEffect()
{
    // Same once-only guard as the twirl setup, but the noise is created on the UI camera; its flag
    // also feeds IsUseSpCameraSettings.
    if (!m_noiseFlag)
    {
        m_noiseFlag = true;
        m_noise.createNoise(GameManager.GetInstance().UICamera);
    }
}
/// <summary>
/// デバッグ用。ステートを文字列で取得。
/// </summary>
/// <returns>stateの持つ値によって文字列。不正ならUnDefined!!</returns>
public string GetCurrentState()
{
    // Maps the numeric state to a label for debugging; values outside 0 to 20 fall back to the
    // default string.
    switch (state)
    {
    case 0: return "INIT";
    case 1: return "START";
    case 2: return "PROGRESS";
    case 3: return "ENCOUNT";
    case 4: return "TREASURE";
    case 5: return "BOSS";
    case 6: return "GOAL";
    case 7: return "RESUME";
    case 8: return "DESTROY";
    case 9: return "SUSPEND";
    case 10: return "RESULT";
    case 11: return "MENU";
    case 12: return "PVN_RESULT";
    case 13: return "STATE_BOSS_ENCOUNT";
    case 14: return "STATE_EVENT_BOSS_BEFORE";
    case 15: return "STATE_EVENT_BOSS_CONNECT";
    case 16: return "STATE_EVENT_BOSS_CONNECT2";
    case 17: return "STATE_EVENT_BOSS_BATTLE";
    case 18: return "STATE_EVENT_BOSS_AFTER";
    case 19: return "STATE_RETIRE";
    case 20: return "STATE_TALK_BOSS_AFTER";
    default: return "UnDefined!!";
    }
}
// field_tag をふってるモデルにfield  layer つける
public void SetFieldModelLayer()
{
    // Null references are skipped, so a field without background, middle ground or some model
    // slots still works; m_fieldModel itself must not be null. The map manager applies its own
    // layer setup.
    if (m_fieldBg != null)
        Utils.SetLayerChildren(m_fieldBg, "Field");

    for (int i = 0; i < m_fieldModel.Length; i++)
    {
        if (m_fieldModel[i] != null)
        {
            Utils.SetLayerChildren(m_fieldModel[i], "Field");
        }
    }
    if (m_middleGround != null)
        Utils.SetLayerChildren(m_middleGround, "Field");

    if (m_mapManager != null)
        m_mapManager.SetupFieldLayer();
}
/// <summary>
/// UIカメラの場所をフィールドカメラに移した場合、演出するカメラの数が変わるので背景描画カメラを設定する
/// </summary>
/// <param name="force">モード問わず強制的に設定を切り替える</param>
public void SetupSpCameraSettings(bool force = false)
{
    GameManager gameMgr = GameManager.GetInstance();
    // The Field layer must already be assigned, as SetFieldModelLayer does, for this split to
    // separate the field from the battle view.
    int layerField = LayerMask.NameToLayer("Field");
    if ( IsUseSpCameraSettings() || force )
    {
        // Special-effect mode: the battle camera drops the Field layer and clears only depth, so
        // it draws over the image the enabled field camera produced. Example: if Field were layer
        // 8, bit 256 is cleared from the mask.
        gameMgr.BattleCamera.cullingMask &= ~(1 << layerField);// just LayerMask
        gameMgr.BattleCamera.clearFlags = CameraClearFlags.Depth;
        gameMgr.FieldCamera.enabled = true;
    }
    else
    {
        // Normal mode: the battle camera draws the Field layer itself on a solid-color background,
        // and the separate field camera is switched off.
        gameMgr.BattleCamera.cullingMask |= (1 << layerField);
        gameMgr.BattleCamera.clearFlags = CameraClearFlags.SolidColor;
        gameMgr.FieldCamera.enabled = false;
    }
}
/// <summary>
/// ゲーム開始時に専用のカメラ演出があるかどうかを調べる
/// </summary>
/// <returns></returns>
public bool IsUseSpCameraSettings()
{ 
    // True when any of the four effect flags is set; the twirl and noise flags come from the setup
    // methods above and nothing here clears them.
    return m_noiseFlag || m_twirlFlag || m_distortionFlag|| m_spotLightMapFlag;
}
private void InitCoop2P() {
    var coop2pManager = Coop2PManager.GetInstance();
    // The start-quest sync state is announced to the other members before any local setup.
    coop2pManager.SetStateWithSendMember( Coop2PManager.State.SyncStartQuest );
    var coop2pUI = coop2pManager.GetCoop2PUI();
    coop2pUI.SetQuestEmotionPos();
    // Fresh start: enter the sync state and prepare the turn list; only the host builds, stores
    // and sends the quest sync data.
    if (coop2pManager.IsResume == false) {
        SetState( STATE_COOP2P_SYNC );

        // ゲスト同期用初期化
        m_Coop2PTurnList = coop2pManager.GetCoop2PTurnList();
        m_Coop2PTurnList.gameObject.SetActive( true );
        m_Coop2PTurnList.Initialize();
        if (coop2pManager.IsHost()) {
            Coop2PSyncQuestData stData = CreateCoop2PSyncQuestData();
            coop2pManager.QuestSyncData = stData;
            coop2pManager.GetWebSocket().SendQuestSyncData( stData );
        }
        coop2pManager.GetCoop2PUI().SetEmotionMode( Coop2PShoutData.Type.BTL_TAB_01 );
    }
    else {
        // State 0 is the one GetCurrentState labels INIT.
        SetState( 0 );    // 再開の場合はステートを元に戻す
    }
}
private Coop2PSyncQuestData CreateCoop2PSyncQuestData() {
    Coop2PSyncQuestData syncData = new Coop2PSyncQuestData();
    // The sync payload carries only the user boost color array.
    syncData.boostColorStack = Coop2PManager.GetInstance().GetUserBoostColorArray();
    return syncData;
}
/// <summary>
/// 今回遊んだクエストの最初の戦闘かどうか(コンティニュー対応)
/// </summary>
/// <returns>true - 1戦目</returns>
public bool IsFirstBattle()
{
    // Tournaments count PvN battles from zero, while normal quests count rounds from one, hence
    // the two different tests.
    if (GameManager.I.IsTournament())
    {
        return PlayersStatus.I.pvnBattleCnt == 0;
    }
    else
    {
        return GetBattleRound() == 1;
    }
}
private void StartPlayDemoBossEncount()
{
    if (bossEncountEffect != null)
    {
        return;
    }
    // The previous state is saved so StopPlayDemoBossEffect can restore it; a second start while
    // the effect exists returns early and keeps the first saved state.
    debug_prevState = state;
    state = STATE_DEBUG_BOSS;
    SetBossEffect(true);
}

private void StopPlayDemoBossEffect()
{
    if (bossEncountEffect == null)
    {
        return;
    }
    // A negative saved state counts as none, and the current state is kept.
    if (debug_prevState >= 0)
    {
        state = debug_prevState;
    }
    if (bossEncountEffect != null)
    {
        Destroy(bossEncountEffect);
        bossEncountEffect = null;
    }
}

private void StartDispBossEffect()
{
    // Only one display coroutine runs at a time; the stored handle lets StopDispBossEffect stop it
    // and clear the way for a new start.
    if (dispBossEffectCoroutine != null)
    {
        return;
    }
    dispBossEffectCoroutine = StartCoroutine(PlayDispBossEffect());
}

/// <summary>
/// Chooses placement below: OLD_DEFAULT sits closer to the camera and keeps a depth scale of 1,
/// other types sit further out with uniform half scale.
/// </summary>
private enum BOSS_EFFECT_TYPE
{
    UNDEFINED = 0,
    OLD_DEFAULT, // カメラ基準に表示位置の座標を調整する新しい実装がされていない戦闘開始前演出
    NEW_DEFAULT, // カメラ基準に表示位置の座標を調整する新しい実装がされている戦闘開始前演出
    ASSET_BUNDLE, // スペシャルイベント用にAssetBundleから落とす演出。
    MAX
}

//--------------------単執筆が物凄いのでコルーチンのThis郡---------------------

private IEnumerator PlayDispBossEffect()
{
    BOSS_EFFECT_TYPE effectType = BOSS_EFFECT_TYPE.UNDEFINED;
    // GenerateBossEffect reports which kind of effect it built through the out parameter, and
    // every placement branch depends on it.
    debugBossEffect = GenerateBossEffect(out effectType);
    debugBossEffect.AddComponent<DebugBoss>();
    OverrideRenderQueue ovr = debugBossEffect.AddComponent<OverrideRenderQueue>();
    ovr.IsRecursive = true;
    // Queue 4000 is Unity's Overlay queue, applied to all children, so the effect draws after
    // geometry and transparent objects.
    ovr.RenderQueue = 4000;
    // The Field layer puts the effect under whichever camera currently renders the field, as set
    // by SetupSpCameraSettings.
    Utils.SetLayerChildren(debugBossEffect, "Field");
    Transform bossTr = debugBossEffect.transform;
    Vector3 camera_X_axis, camera_Y_axis, camera_Z_axis;
    bossTr.parent = this.transform;

    // Repositions every frame until the reference is null; destroyed Unity objects also compare
    // equal to null, so destroying the effect ends the loop.
    while (debugBossEffect != null)
    {
            // マップ上を移動する演出が  ある場合これを使用する
        if ( m_moveType == MoveType.UPPER
          || HasMapManager )
        {
            QuestMapManager mapMan = MapManager;
            if ( mapMan != null && mapMan.HasBossLocater == true)
            {
                Transform locaterTr = mapMan.GetBossLocaterTransform();

                // カメラを中心に、X・Y座標を回転させつつ座標を設定
                Transform battleCamTr = GameManager.GetInstance().BattleCamera.transform;
                // The locator's local position is read as offsets along the battle camera's right,
                // up and forward axes. Example: locator (1, 2, 10) places the effect at camera
                // position + 1 right + 2 up + 10 forward.
                camera_X_axis = battleCamTr.TransformDirection(Vector3.right);
                camera_X_axis = camera_X_axis.normalized;
                camera_Y_axis = battleCamTr.TransformDirection(Vector3.up);
                camera_Y_axis = camera_Y_axis.normalized;
                camera_Z_axis = battleCamTr.TransformDirection(Vector3.forward);
                camera_Z_axis = camera_Z_axis.normalized;
                camera_X_axis *= locaterTr.localPosition.x;
                camera_Y_axis *= locaterTr.localPosition.y;
                camera_Z_axis *= locaterTr.localPosition.z;

                // The computed point is stored in m_bossAppearPos as well as applied.
                m_bossAppearPos = (battleCamTr.position + camera_X_axis + camera_Y_axis + camera_Z_axis);
                bossTr.position = m_bossAppearPos;

                bossTr.localRotation = battleCamTr.localRotation;

                // With IsOverWriteBossScale the locator's scale is copied; otherwise a fixed half
                // scale is used.
                if ( mapMan.IsOverWriteBossScale ) {
                    bossTr.localScale = locaterTr.localScale;
                }
                else {
                    bossTr.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
            }
            else
            {
                Transform battleCamTr = GameManager.GetInstance().BattleCamera.transform;
                // Without a locator: start at (0, -3, 5), push 8.5 further forward unless
                // OLD_DEFAULT, rotate into camera orientation, then add 3 world-up. With an
                // unrotated camera, OLD_DEFAULT ends 5 units ahead at camera height and other
                // types 13.5 ahead.
                Vector3 target = new Vector3(0f, -3f, 5f);
                if (effectType != BOSS_EFFECT_TYPE.OLD_DEFAULT)
                {
                    target.z += 8.5f;
                }
                target = battleCamTr.localRotation * target;
                
                // ゲームワールドにおける十分に手前かつボスに重ならない座標
                bossTr.position = battleCamTr.position + target + new Vector3(0f, 3f, 0f);// モンスターエフェクトの位置がおかしい？なので+3fしました。
                bossTr.localRotation = battleCamTr.localRotation;
                // OLD_DEFAULT keeps depth scale 1, others use uniform 0.5.
                bossTr.localScale = (effectType == BOSS_EFFECT_TYPE.OLD_DEFAULT)?new Vector3(0.5f, 0.5f, 1f):new Vector3(0.5f, 0.5f, 0.5f);
            }
        }
        else
        {
            // 新規の場合、カメラ相対で指定
            if (effectType != BOSS_EFFECT_TYPE.OLD_DEFAULT)
            {
                bossTr.position = new Vector3(0f, -2f, 18.5f);
            }
            else
            {
                bossTr.position = new Vector3(0f, -2f, 10f);
            }
            
        }
        // Wait one frame before repositioning.
        yield return null;
    }

    if (debugBossEffect != null)
    {
        Destroy(debugBossEffect);
        debugBossEffect = null;
    }
}
#pragma warning disable 162
private void StopDispBossEffect()
{
    // Does nothing unless the display coroutine was started.
    if (dispBossEffectCoroutine == null)
    {
        return;
    }

    // The effect is destroyed before the coroutine is stopped, and the handle is cleared so
    // StartDispBossEffect can run again.
    if (debugBossEffect != null)
    {
        Destroy(debugBossEffect);
        debugBossEffect = null;
    }
    StopCoroutine(dispBossEffectCoroutine);
    dispBossEffectCoroutine = null;
}
#pragma warning restore 162

//--------------------単執筆が物凄いのでコルーチンのThis郡 終---------------------

//--------------------小規模do-one-thing---------------------

public bool IsFirstBattleAndFirstTurn()
{
    bool isFirstBattle = false;
    isFirstBattle = IsFirstBattle();

    bool isFirstTurn = false;
    // Turns count from zero, so turn 0 is the first; both the first battle of the quest and its
    // first turn must hold.
    if (currentBattleTurn == 0)
    {
        isFirstTurn = true;
    }
    return (isFirstBattle && isFirstTurn);
}

//--------------------小規模do-one-thing 終---------------------
void OnApplicationPause(bool _isPause) {
    // Unity passes false when the app comes back; only in state 2 (PROGRESS) or the coop wait
    // state is the menu opened as if pressed, with no sender.
    if (_isPause == false) {
        int targetStateArr = state;
        if (targetStateArr != 2 && targetStateArr != STATE_COOP2P_WAIT) {
            return;
        }
        this.OnMenuPressed(null);
    }
}
/// <summary>
/// クエスト突入時のクイズルールオーバーライド情報取得
/// </summary>
/// <param name="isImmortalMode">死なずにボタンモード判定</param>
public int GetQuizOverrideInfoID( bool isImmortalMode )
{
    List<QuizOverrideInfo> infos = GameManager.GetInstance().GetQuizOverrideInfoList();
    // An empty or missing list gives 0, the same value returned when nothing matches.
    if (infos == null || infos.Count <= 0)
    {
        return 0;
    }

    if ( isImmortalMode )
    {
        // Immortal mode cycles through all entries in order, wrapping at the end: with 3 entries,
        // calls return entries 0, 1, 2, 0 and so on. A null entry returns 0 without advancing the
        // index.
        if ( m_quizOverrideImmortalModeIdx >= infos.Count )
        {
            m_quizOverrideImmortalModeIdx = 0;
        }

        QuizOverrideInfo info = infos[m_quizOverrideImmortalModeIdx];
        if ( info != null )
        {
            m_quizOverrideImmortalModeIdx++;
            return info.id;
        }
    }
    else
    {
        // Normal mode returns the first entry for the current round whose id was not handed out
        // yet, and records it so each id is returned at most once while the list is kept; entries
        // sharing an id count as one.
        if (m_shownQuizOverrideInfoIDList == null){ m_shownQuizOverrideInfoIDList = new List<int>(); }
        int round = GetBattleRound();

        for (int i = 0; i < infos.Count; i++)
        {
            if (infos[i].battleNo == round)
            {
                int id = infos[i].id;
                if (!m_shownQuizOverrideInfoIDList.Contains(id))
                {
                    m_shownQuizOverrideInfoIDList.Add(id);
                    return id;
                }
            }
        }
    }

    return 0;
}
/// <summary>
/// 引数として渡した識別IDから情報を得る
/// </summary>
/// <param name="infoID">識別ID</param>
/// <returns>存在しない場合null</returns>
public QuizOverrideInfo GetQuizOverrideInfoByID( int infoID )
{
    List<QuizOverrideInfo> infos = GameManager.GetInstance().GetQuizOverrideInfoList();
    if ( infos == null || infos.Count <= 0 )
    {
        return null;
    }
    // Linear search; with duplicate ids the first match wins.
    for (int i = 0; i < infos.Count; i++)
    {
        if ( infos[i].id == infoID )
        {
            return infos[i];
        }
    }
    return null;
}
/// <summary>
/// 攻撃力アップ割合を返してくれる。
/// </summary>
public float GetQuestAttPercentageUpBuffFromObserver()
{
    float upValue = 0.0f;
    // Only the NewSuzaku event gives a bonus; a missing observer, controller object or component
    // yields 0.
    if (IsEventType(QuestData.AdditionalEventType.NewSuzaku))
    {
        if (m_questEventObserver == null)
        {
            return upValue;
        }
        GameObject gameobj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.NewSuzaku);
        if (gameobj == null)
        {
            return upValue;
        }
        SynchroPanelController controller = gameobj.GetComponent<SynchroPanelController>();
        if (controller == null)
        {
            return upValue;
        }
        upValue = controller.GetAttPercentageUp();
    }
    return upValue;
}

public int GetQuestAttValueUpBuffFromObserver()
{
    return 0;
}

public bool IsNeedShowTalkInBattle()
{
    // True when the talk controller has queued talks; pairs with ShowTalkInBattle, which plays
    // them.
    if (m_questEventObserver != null && m_questEventObserver.GetTalkInBattleController() != null)
    {
        TalkInBattleController talkController = m_questEventObserver.GetTalkInBattleController();
        return talkController.GetQueueCount() > 0;
    }
    return false;
}

public void ShowTalkInBattle()
{
    if (m_questEventObserver != null && m_questEventObserver.GetTalkInBattleController() != null)
    {
        TalkInBattleController talkController = m_questEventObserver.GetTalkInBattleController();
        talkController.PlayTalk();
    }
}

public bool IsCheckTowerDungeonResult()
{
    // Needs the tower dungeon event and at least one win.
    if( IsEventType(QuestData.AdditionalEventType.TowerDungeon) && 0 < this.GetQuestWinCount() ){
        return true;
    }
    return false;
}
	private class Navigator
	{
		public enum Type
		{
			Wiz	= 0,
			Special	= 1,
		}
		
		public GameObject		obj;
		public Type				type;
	}
	
	struct TalkScriptSoundParam
    {
        public int endBgmId;
        public int endIntroBgmId;
        public float fadeStartTime;
        public string bgmStrings;
        public string seStrings;

        /// <summary>
        /// Parameter order is intro then loop, while the fields store the loop id in endBgmId and
        /// the intro id in endIntroBgmId.
        /// </summary>
        public TalkScriptSoundParam(int bgmIntroId,int bgmLoopId,float _fadeTime, string _bgmStrings, string _seStrings)
        {
            endBgmId = bgmLoopId;
            endIntroBgmId = bgmIntroId;
            fadeStartTime = _fadeTime;
            bgmStrings = _bgmStrings;
            seStrings = _seStrings;
        }
    }
	
	/// <summary>
	/// Values are not in declaration order: Epilogue is 3 and StartBoss is 5, so go by name, not
	/// position.
	/// </summary>
	private enum TalkIds
    {
        All = 0,
        Start = 1,
        BeforeBoss = 2,
        StartBoss = 5,
        AfterBoss = 4,
        Epilogue = 3
    };
    
    private enum CONNECT_MODE
    { 
        /// <summary>
        /// NONE uses -1, outside the range 0 to 4 of the real modes.
        /// </summary>
        NONE = -1,
        TUTORIAL_BOSS = 0,
        TEX_SMALL=1,
        TEX_BIG=2,
        RETIRE=3,
        TEX_ENEMY = 4,
    }
    
    /// <summary>
    /// クエスト結果状態を定義する.
    /// </summary>
    public enum QuestResult
    {
        Win,    // 勝利
        Lose,   // 敗北
        /// <summary>
        /// WIN_LOSE_CHECK shares Win's value, so a comparison or switch cannot tell the two apart.
        /// </summary>
        WIN_LOSE_CHECK = Win,   // 別の版の名前(PvN の順位勝利)
    }
    /// <summary> メイン状態: リタイアしたか </summary>
    public enum LoseType      {None, Retire, GameOver}
    
    /// <summary>クエストフィールドのマップの進行方向のタイプ</summary>
    public enum MoveType
    {
        NORMAL,
        /// <summary>
        /// UPPER is one of the cases where PlayDispBossEffect places the boss effect relative to
        /// the battle camera.
        /// </summary>
        UPPER,
        RUN,
        JOG,
        ROLLING,
        MAX
    }
    public enum MapType
    { 
        NORMAL = 0,
        UPSTAIR,
        LONG,
        ROLLING,
        ORLANDI_BRIDGE, // ディメンジョンボーダー
        SKY, // 天空要塞
        UNDULATING, //大気でぐねぐねする道
        MAX
    }

    
    /// <summary>
    /// プレイヤーのスキル攻撃で倒したかチェック
    /// </summary>
    public enum KillType
    {
        Normal		= 0
,        SpSkill		= 1
,        Poison		= 2 //! 敵の毒で倒れた
    };
    
    private class MapAngryEffectReserveData
    {
        public int enemyId;
        public bool isResume;
        public bool isBoss;
        public MapAngryEffectReserveData(int _enemyId, bool _isResume, bool _isBoss)
        {
            enemyId = _enemyId;
            isResume = _isResume;
            isBoss = _isBoss;
        }
    }
	
	struct NaviInfo
	{
	    /// <summary>クエスト進捗度</summary>
		public int progress;
		public string msg;
		
		public NaviInfo(int p, string m)
		{
			progress = p;
			msg = m;
		}
	}
	
	struct BackupQuizSubmissionData
    {
        /// <summary>
        /// The dictionaries are references, so copying this struct shares them rather than
        /// duplicating their contents.
        /// </summary>
        public int smComboNum;
        public int smComboNumMax;
        public Dictionary<int, int> genreCorrectList;
        public Dictionary<int, int> quizTypeCorrectList;
        public int smTotalExcellentCnt;
        public float smSumAnswerTime;
    }
	
	/// <summary>
	/// クエスト進捗度
	/// </summary>
	public enum PROGRESS_VALUE
	{
  		/// <summary>
  		/// Milestones on a 0 to 100 progress scale, ascending from start through the pre-boss steps
  		/// to completion.
  		/// </summary>
  		START = 0 	        // START
, LAST_EVENT_TIMING = 90//エンカウントまでに処理したかったもの、会話を挟むタイミング
, PRE_BOSS_ENCOUNT	 = 95	            //幕間前
,BOSS_ENCOUNT	 = 99      //ボス前
, COMPLETE = 100 	// 完了
	};
	
    public enum TransitionType
    {
        Vortex	= 0,
        FishEye	= 1,
        WaveV	= 2,
        BlockFade=3,
        Tex = 4,//!テクスチャ使用するやつ。引数方式に注意してください
        Max		= 5
    }
}
