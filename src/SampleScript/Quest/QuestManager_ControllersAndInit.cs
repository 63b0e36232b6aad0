/*
 * Finds per-event controller objects through m_questEventObserver and shows, hides or queries
 * them. It also keeps the combo and correct-answer counters, places the battle cameras, releases
 * quest resources when the manager is destroyed, and resets quest state when a quest starts or
 * resumes. Each controller helper looks up a GameObject by AdditionalEventType and may then read a
 * component from it. When the observer or the object is missing, these helpers do nothing or
 * return null, false or 0. The cut-in helpers all end in SetCutInEffectPoint. Init clears the
 * fields that the combo and counter members read, and it builds the observer through
 * InitializeQuestEventobserver.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class QuestManager : EL_Singleton<QuestManager> {
    /// <summary>
    /// スコアアタックコントローラを取得する
    /// </summary>
    public GameObject GetScoreAttackControllerObject()
    {
        // Stays null unless the observer exists and holds one of the two score-attack controller
        // kinds.
        GameObject controllerObj = null;

        if(m_questEventObserver != null)
        {
            // The ranked ScoreAttack controller is preferred. The unranked ScoreAttackNoRank
            // controller is tried only if the ranked lookup returns null.
            controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.ScoreAttack);
            
            if(controllerObj == null)
            {
                controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.ScoreAttackNoRank);
            }
        }

        return controllerObj;
    }
    
   
    /// <summary>
    /// 討伐報酬コントローラを表示／非表示にする
    /// </summary>
    /// <param name="isActive"> 表示する場合は、true </param>
    public void SetActiveKillRewardController(bool isActive)
    {
        // Does nothing when there is no observer or no KillReward controller, so callers can use
        // it whether or not the quest has that event.
        if(m_questEventObserver != null)
        {
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.KillReward);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    /// <summary>
    /// コイン獲得スコアンコントローラを表示／非表示にする
    /// </summary>
    /// <param name="isActive"> 表示する場合は、true </param>
    public void SetActiveCollectCoinsScoreController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // Uses the same CollectCoinsScore lookup as GetCollectCoinsScoreControllerObject. A
            // missing object is skipped without an error.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.CollectCoinsScore);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    /// <summary>
    /// Returns null when there is no observer or when the quest has no CollectCoinsScore
    /// controller.
    /// </summary>
    public GameObject GetCollectCoinsScoreControllerObject()
    {
        GameObject controllerObj = null;

        if(m_questEventObserver != null)
        {
            controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.CollectCoinsScore);
        }

        return controllerObj;
    }

    /// <summary>
    /// シンクロパネルコントローラを表示／非表示にする
    /// </summary>
    /// <param name="isActive"> 表示する場合は、true </param>
    public void SetActivSynchroPanelController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // The synchro panel is stored under the NewSuzaku event type. AddSynchroPoint and
            // GetCurrentSynchroPoint look it up the same way.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.NewSuzaku);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    /// <summary>
    /// Passes plusPoint to the SynchroPanelController on the NewSuzaku object. The value is not
    /// checked here. Nothing happens if the observer, the object or the component is missing.
    /// </summary>
    public void AddSynchroPoint(int plusPoint)
    {
        if(m_questEventObserver != null)
        {
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.NewSuzaku);
            
            if(controllerObj != null)
            {
                var synchroPanelCtrler = controllerObj.GetComponent<SynchroPanelController>();
                
                if(synchroPanelCtrler != null)
                {
                    synchroPanelCtrler.AddSynchroPoint(plusPoint);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns 0 whenever the observer, the NewSuzaku object or its SynchroPanelController is
    /// missing. A quest without the panel therefore reads as zero points.
    /// </summary>
    public int GetCurrentSynchroPoint()
    {
        int result = 0;
        
        if(m_questEventObserver == null)
        {
            return 0;
        }
        
        var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.NewSuzaku);
        
        if(controllerObj == null)
        {
            return 0;
        }
        
        var synchroPanelCtrler = controllerObj.GetComponent<SynchroPanelController>();

        if(synchroPanelCtrler != null)
        {
            result = synchroPanelCtrler.GetCurrentSynchroPoint();
        }

        return result;
    }
    
    /// <summary>
    /// Returns true only when synchro points have reached 100 and the current quest has not yet
    /// played its before-attack cut-in. For example, 99 points gives false, and 100 points with the
    /// flag unset gives true. A missing panel reads as 0, so it also gives false.
    /// </summary>
    public bool IsPlayCutInSynchroEffect()
    {
        if(GetCurrentSynchroPoint() < 100)
        {
            return false;
        }
        
        var currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        
        // The isAlreadyPlayedBeforeAttackCuttInEffect flag is not set in this method, so repeated
        // calls keep returning true until it is set elsewhere.
        if(currentQuestData == null || currentQuestData.isAlreadyPlayedBeforeAttackCuttInEffect)
        {
            return false;
        }

        return true;        
    }
    
    public void SetCutInEffectSynchroPoint(GameObject cutInObj)
    {
        // Reads the current synchro point count and writes it into the cut-in's counter text.
        this.SetCutInEffectPoint(cutInObj, this.GetCurrentSynchroPoint());
    }
    
    /// <summary>
    /// Shared writer for every cut-in counter. It finds a child named CountNum under cutInObj,
    /// formats the EVENT_ENDLESSBATTLE_CUTIN_KILLCOUNT string with point, and assigns the result to
    /// that child's exSpriteFont.
    /// </summary>
    public void SetCutInEffectPoint(GameObject cutInObj, int point)
    {
        if(cutInObj == null)
        {
            return;
        }
        
        // The second argument true is passed to FindChildWithAll. If no CountNum child is
        // returned, the method stops and nothing is written.
        var countNumObj = cutInObj.FindChildWithAll("CountNum", true);
        
        if(countNumObj == null)
        {
            return;
        }
        
        exSpriteFont spriteFont = countNumObj.GetComponent<exSpriteFont>();

        // The localized string is used as a format pattern with point as argument {0}. It is built
        // even when the sprite font turns out to be missing.
        string displayKillNum = string.Format(GameString.GetString("EVENT_ENDLESSBATTLE_CUTIN_KILLCOUNT"), point);
        
        if(spriteFont != null)
        {
            spriteFont.text = displayKillNum;
        }
    }

    /// <summary>
    /// 無限討伐with周回限定コントローラを表示／非表示にする
    /// </summary>
    public void SetActiveEndlessBattleWithOrbController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // The EndlessBattleWithOrb controller is shown or hidden only if it exists. No other
            // state is touched.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.EndlessBattleWithOrb);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    public GameObject GetEBWithOrbControllerObject()
    {
        GameObject controllerObj = null;

        if(m_questEventObserver != null)
        {
            controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.EndlessBattleWithOrb);
        }

        return controllerObj;
    }
    
    /// <summary>
    /// False when the EndlessBattleWithOrb controller or its component is missing. Otherwise the
    /// controller's own IsShowCutinEffect decides.
    /// </summary>
    public bool IsNeedPlayEndlessBattleWithOrbCutinEffect()
    {
        var ebWithOrbCtrler = GetEBWithOrbController();
        
        if(ebWithOrbCtrler == null)
        {
            return false;
        }
        
        return ebWithOrbCtrler.IsShowCutinEffect();
    }

    /// <summary>
    /// Combines GetEBWithOrbControllerObject with GetComponent and returns null at the first
    /// missing step. The other EB-with-orb helpers go through this method.
    /// </summary>
    public EndlessBattleWithOrbController GetEBWithOrbController()
    {
        var controllerObj = GetEBWithOrbControllerObject();
        
        if(controllerObj == null)
        {
            return null;
        }
        
        return controllerObj.GetComponent<EndlessBattleWithOrbController>();
    }
    
    /// <summary>
    /// Asks the orb controller to record its kill count through UpdatePreKillCount. Without a
    /// controller the call does nothing.
    /// </summary>
    public void UpdateEBWithOrbKillCount()
    {
        var endlessBattleWithOrbCtrler = GetEBWithOrbController();
        
        if(endlessBattleWithOrbCtrler != null)
        {
            endlessBattleWithOrbCtrler.UpdatePreKillCount();
        }
    }

    /// <summary>
    /// Writes the orb controller's GetCutinEffectByCurrentKillCount value into the cut-in. When
    /// there is no controller, the cut-in text is left as it was.
    /// </summary>
    public void SetCutInEffectKillWithOrbCount(GameObject cutInObj)
    {
        var endlessBattleWithOrbCtrler = GetEBWithOrbController();
        
        if(endlessBattleWithOrbCtrler != null)
        {
            this.SetCutInEffectPoint(cutInObj, endlessBattleWithOrbCtrler.GetCutinEffectByCurrentKillCount());
        }
    }
    
    /// <summary>
    /// 無限討伐コントローラを表示／非表示にする
    /// </summary>
    /// <param name="isActive"> 表示する場合は、true </param>
    public void SetActiveEndlessBattleController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // Plain endless battle uses the EndlessBattle event type, which is separate from
            // EndlessBattleWithOrb.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.EndlessBattle);
            
            if(controllerObj != null)
            {
                
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    public GameObject GetEBControllerObject()
    {
        GameObject controllerObj = null;

        if(m_questEventObserver != null)
        {
            controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.EndlessBattle);
        }

        return controllerObj;
    }

    /// <summary>
    /// Starts as false, so a missing EndlessBattleController means no cut-in.
    /// </summary>
    public bool IsPlayCutinEffectEndlessBattle()
    {
        bool isShowCutin = false;
        var endlessBattleCtrler = GetEBController();
        
        if(endlessBattleCtrler != null)
        {
            isShowCutin = endlessBattleCtrler.IsPlayCutinEffect();
        }
        
        return isShowCutin;
    }
    
    /// <summary>
    /// Returns null when the EndlessBattle object is missing or has no EndlessBattleController.
    /// Otherwise it returns the component.
    /// </summary>
    public EndlessBattleController GetEBController()
    {
        EndlessBattleController endlessBattleController = null;
        var controllerObj = GetEBControllerObject();
        
        if(controllerObj != null)
        {
            endlessBattleController = controllerObj.GetComponent<EndlessBattleController>();
        }
        
        return endlessBattleController;
    }
    
    /// <summary>
    /// Forwards to the controller's UpdateKillCount. Without a controller nothing happens.
    /// </summary>
    public void UpdateEBKillCount()
    {
        var endlessBattleCtrler = GetEBController();
        
        if(endlessBattleCtrler != null)
        {
            endlessBattleCtrler.UpdateKillCount();
        }
    }

    /// <summary>
    /// Uses the kill count that EndlessBattleController.GetCutinEffectKillCount reports for the
    /// cut-in number.
    /// </summary>
    public void SetCutInEffectKillCountPoint(GameObject cutInObj)
    {
        var endlessBattleCtrler = GetEBController();
        
        if(endlessBattleCtrler != null)
        {
            this.SetCutInEffectPoint(cutInObj, endlessBattleCtrler.GetCutinEffectKillCount());
        }
    }

    public void SetActiveTurnStartController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // The turn-start controller is found under the TurnStartAction event type and only has
            // its active state changed.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.TurnStartAction);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    /// <summary>
    /// 「開始時の自動カード変化」で使用しているアニメーションが再生すべきかを確認する
    /// </summary>
    /// <returns>true: 再生する予定、false: 再生しない（もしくは済み)</returns>
    public bool IsPlayCutInTurnStartEffect()
    {
        // Unlike the synchro check, this one has no point threshold. It depends only on the
        // current quest data and its isAlreadyPlayedTurnStartCuttInEffect flag.
        var currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        if(currentQuestData == null || currentQuestData.isAlreadyPlayedTurnStartCuttInEffect)
        {
            return false;
        }

        return true;        
    }
    
     public void SetActiveIngameRuleController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            // The in-game rule controller is the one registered under IdolCats2.
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.IdolCats2);
            
            if(controllerObj != null)
            {
                controllerObj.SetActive(isActive);
            }
        }
    }
    
    
    /// <summary>
    /// 塔Dungeonコントローラを表示／非表示にする
    /// </summary>
    /// <param name="isActive"> 表示する場合は、true </param>
    public void SetActiveTowerDungeonFloorController(bool isActive)
    {
        if(m_questEventObserver != null)
        {
            var controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.TowerDungeon);
            
            if(controllerObj != null)
            {
                
                // The floor UI is refreshed right after the active state changes, so showing the
                // controller also updates its floor display.
                controllerObj.SetActive(isActive);
                SetCurrentFloorLevel();
            }
        }
    }
    
    
    /// <summary>
    /// Looks up the TowerDungeon object and passes m_questWinCount to the
    /// TowerDungeonFloorController's SetCurrentFloorUI.
    /// </summary>
    public void SetCurrentFloorLevel()
    {
        GameObject controllerObj = null;

        if(m_questEventObserver != null)
        {
            controllerObj = m_questEventObserver.GetControllerObject(QuestData.AdditionalEventType.TowerDungeon);
        }

        TowerDungeonFloorController towerDungeonFloorCtrler  = controllerObj.GetComponent<TowerDungeonFloorController>();
        if(towerDungeonFloorCtrler != null)
        {
            towerDungeonFloorCtrler.SetCurrentFloorUI(m_questWinCount);
        }
    }
    
    public void ResetCurrentBattleTurn()
    {
        currentBattleTurn = 0;
    }
    
    /// <summary>
    /// 指定したジャンルIDの正解数をインクリメントする
    /// </summary>
    /// <param name="genreID"></param>
    public void IncrementGenreCorrectCount(int genreID)
    {
        // The dictionary is created on first use, so counting works even before Init has run.
        if(genreCorrectList == null)
        {
            genreCorrectList = new Dictionary<int, int>();
        }

        // A genre's first correct answer adds it with count 1, and later answers increase it. For
        // example, two correct answers in genre 3 leave {3: 2}.
        if(genreCorrectList.ContainsKey(genreID))
        {
            int num = genreCorrectList[genreID];
            genreCorrectList[genreID] = num + 1;
        }
        else
        {
            genreCorrectList.Add(genreID, 1);
        }
    }
    
    /// <summary>
    /// 指定されたクイズタイプの正解数をインクリメントする
    /// </summary>
    /// <param name="quizType"></param>
    public void IncrementQuizTypeCorrectCount(int quizType)
    {
        // Built and counted the same way as genreCorrectList, but keyed by quiz type.
        if(quizTypeCorrectList == null)
        {
            quizTypeCorrectList = new Dictionary<int, int>();
        }
        
        if(quizTypeCorrectList.ContainsKey(quizType))
        {
            int num = quizTypeCorrectList[quizType];
            quizTypeCorrectList[quizType] = num + 1;
        }
        else
        {
            quizTypeCorrectList.Add(quizType, 1);
        }
    }
    
    /// <summary>
    /// Writes go through the private setter, so any change to the combo also updates comboMax.
    /// Outside code has to use SetComboNum, AddComboNum, SubComboNum or ResetComboNum.
    /// </summary>
    public int comboNum
    {
        get { return _comboNum; }
        private set {
            _comboNum = value;

            // Keeps comboMax as the highest combo reached. For example, a combo of 5 followed by a
            // reset to 0 leaves comboMax at 5.
            UpdateComboMax();
        }
    }
    
    public int comboMax
    {
        get { return _comboMax; }
        set { _comboMax = value; }
    }

    public void SetComboNum(int newComboNum, bool notifyObserver)
    {
        // Observers are told only about decreases, and only when notifyObserver is true. Going
        // from 7 to 3 sends a reduction of 4. The notification is sent before comboNum changes, so
        // during it comboNum still holds the old value.
        if (notifyObserver && comboNum > newComboNum)
        {
            NotifyObserverChainReduced(comboNum - newComboNum);
        }

        comboNum = newComboNum;
    }

    public void ResetComboNum(bool notifyObserver)
    {
        SetComboNum(0, notifyObserver);
    }
    
    /// <summary>
    /// Only raises comboMax and never lowers it. Init clears both backing fields directly, so a new
    /// quest starts its maximum from 0.
    /// </summary>
    public void UpdateComboMax()
    {
        if(_comboNum > _comboMax)
        {
            _comboMax = _comboNum;
        }
    }

    public void AddComboNum(int addComboNum, bool notifyObserver)
    {
        //不動の障壁中は連撃を増やさない
        if(EL_Singleton<FieldBuffManager>.IsValid() &&
            EL_Singleton<FieldBuffManager>.GetInstance().IsExistsFieldBuff(FieldBuff.BuffType.ChainStun))
        {
            return;
        }
        // Passes the caller's notifyObserver through. An increase never triggers the reduction
        // notification in SetComboNum.
        SetComboNum(comboNum + addComboNum, notifyObserver);
    }

    public void SubComboNum(int subComboNum, bool notifyObserver)
    {
        // The result is clamped at zero. For example, a combo of 2 minus 5 becomes 0, and with
        // notifyObserver the reduction sent is 2, not 5.
        int value = comboNum - subComboNum;
        if(value < 0)
        {
            value = 0;
        }
        SetComboNum(value, notifyObserver);
    }

    private void NotifyObserverChainReduced(int reduceNum)
    {
        // The reduction amount travels in a Hashtable under
        // QuestEventControllerBase.KEY_CHAIN_REDUCE_NUM, wrapped in a ChainReduced EventData for
        // NotifyObserver.
        var hashTable = new Hashtable();
        hashTable.Add(QuestEventControllerBase.KEY_CHAIN_REDUCE_NUM, reduceNum);

        var eventData = new EventData(EventData.Pattern.ChainReduced, hashTable);

        NotifyObserver(eventData);
    }

    /// <summary>
    /// 負攻撃による連撃数
    /// </summary>
    public int negativeComboNum
    {
        get { return _negativeComboNum; }
        set { _negativeComboNum = value; }
    }

    /// <summary>
    /// カードの手札が何周目かの正解数
    /// </summary>
    public int totalCorrectNum
    {
        get { return _totalCorrectNum; }
        set { _totalCorrectNum = value; }
    }

    /// <summary>
    /// クエストのレイド復活回数
    /// </summary>
    public int totalRaidResurrectionCount
    {
        get { return m_totalRaidResurrectionCount; }
        set { m_totalRaidResurrectionCount = value; }
    }

    /// <summary>
    /// 制限時間切れになったクイズの回数
    /// </summary>
    public int totalQuizTimeupNum
    {
        get { return m_totalQuizTimeupNum; }
        set { m_totalQuizTimeupNum = value; }
    }
    
    /// <summary>
    /// クエストが最終関門かを調べます
    /// </summary>
    /// <returns>
    /// クエストが最終関門ならtrue、それ以外はfalse
    /// </returns>
    public bool IsFinalQuestStep()
    {
        // Defaults to 5 steps when there is no step data or no step list.
        int questStepCount = 5;

        QuestStepData data = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        if (data != null && data.questStepList != null)
        {
            questStepCount = data.questStepList.Count;
        }

        // currentStep counts from zero, so with 5 steps the final step is index 4.
        return (currentStep == questStepCount - 1);
    }

    private void SetDefaultCamera()
    {
        var gameManager = EL_Singleton<GameManager>.GetInstance();
        // Puts the battle camera back at its base position and rotation. SetUpperCamera changes
        // both of these.
        gameManager.BattleCamera.transform.localPosition = new Vector3(0, 0, -10f);
        gameManager.BattleCamera.transform.rotation = Quaternion.identity;

        Camera perspectiveCamera = gameManager.BattleCamera;
        // The base field of view is 60 plus the device adjustment. For example, an adjustment of 5
        // gives 65. The same value goes to both the field camera and the battle camera.
        float baseCameraFov = 60f + PhoneTypeAdjustManager.GetAdjustFov();
        gameManager.FieldCamera.fieldOfView = baseCameraFov;
        perspectiveCamera.fieldOfView = baseCameraFov;
    }

    private void SetUpperCamera()
    {
        // Moves only the battle camera, to a fixed offset with m_upperCameraEuler as rotation. The
        // field of view stays as SetDefaultCamera left it.
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.localPosition = new Vector3(-46.5f,17.50f,-10f);
        EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation = Quaternion.Euler(m_upperCameraEuler);
    }

    // マップマネージャーのプロパティ
    public QuestMapManager MapManager {
        get { return m_mapManager; }
    }
    public bool HasMapManager {
        // HasBattleCam and HasBattleCamAnim rely on this check before they touch m_mapManager.
        get { return (m_mapManager != null); }
    }

    public bool HasFieldModel {
        // Only the first slot of m_fieldModel is checked.
        get { return (m_fieldModel[0] != null); }
    }

    // マップマネージャーのバトルカメラプロパティ
    public bool HasBattleCam {
        // The && stops early, so m_mapManager is read only when it is non-null.
        get { return (HasMapManager && m_mapManager.HasBattleCamera); }
    }

    public bool HasBattleCamAnim {
        get { return (HasMapManager && m_mapManager.HasBattleCamAnim); }
    }

    // 歪み発生
    public void SetDistortionFlag(bool enable)
    {
        m_distortionFlag = enable;
    }

    /// <summary>
    /// 地形戦（スポットライト使用）を、指定の状態に切り替える
    /// </summary>
    public void SetSpotLightMapFlag(bool enable)
    {
        m_spotLightMapFlag = enable;
    }
    

    /// <summary>
    /// 敵の怒りのアニメーションを予約しているかを判定する処理
    /// </summary>
    public bool IsReserveMapAngryEffect
    {
        // True while any entry remains in m_MAEReserveDataList.
        get { return m_MAEReserveDataList.Count > 0; }
    }

    /// <summary>
    /// クイズのコンボ数設定を取得する
    /// </summary>
    public List<int> ExQuizComboCountList
    {
        get { return m_exQuizComboCountList; }
    }
    
     /// <summary>
    /// クイズのジャンルを取得する
    /// </summary>
    public List<int> ExQuizJunreList
    {
        get { return m_exQuizJunreList; }
    }
    
    /// <summary>
    /// クイズのサブジャンルを取得する
    /// </summary>
    public List<int> ExQuizSubJunreList
    {
        get { return m_exQuizSubJunreList; }
    }

    void OnDestroy() {
        // Frees scene objects first, then the resource managers' holders, and finally destroys the
        // quest event observer object.
        if (m_mapManager != null) {
            m_mapManager.Destroy();
            m_mapManager = null;
        }
        if (m_fieldModel != null) {
            for (int i = 0; i < m_fieldModel.Length; i++) {
                // Each non-null field model slot is destroyed and then cleared, so the array keeps
                // its length but holds no stale references.
                if (m_fieldModel[i] != null) {
                    Destroy(m_fieldModel[i]);
                    m_fieldModel[i] = null;
                }
            }
        }

        Destroy(drop);
        drop = null;
        Destroy(m_fieldBg);
        m_fieldBg = null;
        if (m_fieldSubBg != null) {
            Destroy(m_fieldSubBg);
            m_fieldSubBg = null;
        }

        // Utils.SafeDestroy receives m_middleGround by ref.
        Utils.SafeDestroy(ref m_middleGround);
        
        if (pvn != null)
        {
            Destroy(pvn);
            pvn = null;
        }
        if (pvnResult != null)
        {
            Destroy(pvnResult);
            pvnResult = null;
            // Freeing the PvN result also switches off the only-top-image fill-in-blank mode in
            // PhoneTypeAdjustManager, which is tied to that result.
            PhoneTypeAdjustManager.GetInstance().SetFillInBlankActiveOnlyTopImage(false);
        }   
        if (weatherEffect != null)
        {
            Destroy(weatherEffect);
            weatherEffect = null;
        }
        
        DestroyScreenEffect();
        DestroyTreasureBox();

        // Every manager release is guarded by its own instance check, so the managers that exist
        // are released whatever the order of scene teardown.
        if (CardVoiceManager.GetInstance() != null)
        {
            CardVoiceManager.GetInstance().ReleaseCardVoiceAll();
        }
        if (SupporterResourceManager.GetInstance() != null)
        {
            SupporterResourceManager.GetInstance().ReleaseBundleHolderAll();
        }
        if (UnSupporterResourceManager.GetInstance() != null)
        {
            UnSupporterResourceManager.GetInstance().ReleaseBundleHolderAll();
        }
        if (ExAwakeSupporterResourceManager.GetInstance() != null)
        {
            ExAwakeSupporterResourceManager.GetInstance().ReleaseAll();
        }
        if (QuizOverrideInfoResourceManager.GetInstance() != null)
        {
            QuizOverrideInfoResourceManager.GetInstance().ReleaseResource();
        }
        if (m_shownQuizOverrideInfoIDList != null)
        {
            m_shownQuizOverrideInfoIDList.Clear();
        }
        m_quizOverrideImmortalModeIdx = 0;

        if (SpotPictureQuizResourceManager.GetInstance() != null)
        {
            SpotPictureQuizResourceManager.GetInstance().ReleaseResource();
        }

        //100% ないと思うが、シーン切り捨てで戻ってきた時にクイズ演出が残りっぱなしなるので、放置
        if(BattleSkillManager.GetInstance() != null)
        {
            BattleSkillManager.GetInstance().ReleaseBattleSkillHolderAll();
        }

        if(EL_Singleton<BattleBundleManager>.IsValid())
        {
            BattleBundleManager.GetInstance().ReleaseAllResources();
        }

        // Each registered twirl effect is cleaned before the list is emptied.
        foreach(CameraQuestTwirl twirl in m_twirlList)
        {
            twirl.cleanTwirl();
        }
        m_twirlList.Clear();

        m_noise.cleanNoise();

        // The observer GameObject is destroyed, but m_questEventObserverObject keeps its
        // reference.
        if(this.m_questEventObserverObject != null)
        {
            Destroy(m_questEventObserverObject);
        }
    }

    protected override void Initialize()
    {
        // クエストメニュープラスが有効な場合
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // The Retire and Menu buttons are swapped only when quest menu plus is enabled and a
        // current quest exists.
        if (EL_Singleton<PlayersStatus>.GetInstance().IsQuestMenuPlusEnabled() && questData != null)
        {
            // ボタンの表示を切り替えます
            Transform tfRetireButtonObject = this.transform.FindChild("Retire");
            Transform tfMenuButtonObject = this.transform.FindChild("Menu");
            // The swap happens only if both children are found, so one button is never hidden
            // without the other being shown.
            if (tfRetireButtonObject != null && tfMenuButtonObject != null)
            {
                tfRetireButtonObject.gameObject.SetActive(false);
                tfMenuButtonObject.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// クエスト挑戦情報の初期化
    /// </summary>
    public void Init(bool is_resume, bool is_play_bgm = true)
    {
        var gameManager = EL_Singleton<GameManager>.I;
        // The player's current experience is saved before any quest state is reset.
        PlayersStatus.GetInstance().SaveCurrentExp();

        QuestData questData = gameManager.GetCurrentQuestData();
        var soundManager = EL_Singleton<SoundManager>.GetInstance();

        m_bgmPauseTime = 0f;    // ポーズ解除時にBGMの再生タイム算出に使用

        SetDefaultCamera();

        // prevProgress starts at -1, so the first progress value differs from the stored one.
        prevProgress = -1;

        // Clears the backing fields directly instead of using SetComboNum. This avoids sending a
        // reduction notification and lets comboMax drop back to 0.
        _comboNum = 0;
        _comboMax = 0;
        _negativeComboNum = 0;
        totalCorrectCnt = 0;    // QuestManager.totalCorrectNum とは別物。
        totalAnswerCnt = 0;
        totalMultipleStick = 0;
        totalClearTurn = 0;
        totalDeadCnt = 0;
        continueCnt = 0;
        _totalCorrectNum = 0;

        smComboNum = 0;
        smComboNumMax = 0;

        currentBattleTurn = 0;
        m_smSumAnswerTime = 0;
        m_smTotalExcellentCnt = 0;
        m_smKillType = KillType.Normal;

        genreCorrectList = new Dictionary<int, int>();
        genreCorrectList.Clear();

        quizTypeCorrectList = new Dictionary<int, int>();

        state = 0;
        m_BeginProgress = false;
        // Progress starts at 0. The tower dungeon branch below may move it forward.
        setProgressNum(0);
        DeactivateLogoClear();

        // リトライダイアログ用にクリア目標を保持しておく
        var questStepDialogData = gameManager.CurrentQuestStepDialogData;
        if (questStepDialogData != null)
        {
            ClearDialogMessage = questStepDialogData.clearDialogMessage;
        }

        // The observer is built before any controller setup, visibility change or event-type check
        // that follows.
        this.InitializeQuestEventobserver(questData, is_resume);

        if(this.m_questEventObserver != null)
        {
            // These setups need the observer. Talk-in-battle is set up only when the game manager
            // has talk data.
            this.m_questEventObserver.SetupExAwakeSupporterQuestEventController();

            if(gameManager.GetTalkInBattleData() != null)
            {
                this.m_questEventObserver.SetupTalkInBattleController();
            }
        }

        var quizOverrideOption = EL_Singleton<GameManager>.I.GetQuizOverrideOption();
        if (quizOverrideOption != null) {
            // The single-QTE speed is the override's speedRate times
            // SKIP_UPDATE_TIME_BOSS_ONLY_QUEST, and it is set only when an override option exists.
            m_singleQteSpeed = quizOverrideOption.speedRate * SKIP_UPDATE_TIME_BOSS_ONLY_QUEST;
        }

        // Tournament, defender and single 3D battles hide the info panel, bottom bar, menu and
        // battle speed button. Of these three, only the single 3D battle starts field music here.
        if(gameManager.IsTournament() || gameManager.IsDefender() || gameManager.IsSingle3dBattle())
        {
            info.SetActive(false);
            obj_bottom_bar.SetActive(false);
            obj_menu.SetActive(false);
            m_battleSpeedButtonRoot.gameObject.SetActive(false);
            if (gameManager.IsSingle3dBattle())
            {
                // The field BGM is played with its intro track and intro length when the quest
                // defines one. Otherwise the plain bgmId is played.
                if(!questData.HasFieldIntroBGM)
                {
                    soundManager.PlayBgm((SoundManager.BGM)questData.bgmId);
                }
                else
                {
                    soundManager.PlayBGMwithIntro((SoundManager.BGM)questData.IntroFieldBgmId, (SoundManager.BGM)questData.bgmId, questData.IntroFieldBgmLength);
                }
            }
        }
        else if (gameManager.IsTalkQuest())
        {
            // Talk quests hide only the menu and the speed button. No music is started here.
            obj_menu.SetActive(false);
            m_battleSpeedButtonRoot.gameObject.SetActive(false);
        }
        else
        { 
            if(is_play_bgm) {
                // When the field is skipped, music is chosen in this order: boss intro, then
                // battle intro, then plain boss BGM.
                if (questData.fieldSkipFlag) {
                    // クリーチャーとの戦い開始するための演出BGM設定
                    if (questData.HasBossIntroBGM) {
                        soundManager.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBossBgmId, (SoundManager.BGM)questData.bossBgmId, questData.IntroBossBgmLength);
                    } else if (questData.HasBattleIntroBGM) {
                        soundManager.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBattleBgmId, (SoundManager.BGM)questData.btlBgmId, questData.IntroBattleBgmLength);
                    } else {
                        soundManager.PlayBgm((SoundManager.BGM)(questData == null ? 7 : questData.bossBgmId));
                    }
                } else {
                    // Field music starts here only when the StartQuest talk has no text.
                    if (questData.GetTalkData(QuestData.TalkType.StartQuest).talkText == null) {
                        if(!questData.HasFieldIntroBGM)
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)questData.bgmId);
                        }
                        else
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlayBGMwithIntro((SoundManager.BGM)questData.IntroFieldBgmId, (SoundManager.BGM)questData.bgmId, questData.IntroFieldBgmLength);
                        }
                    }
                }

                // Event controllers are hidden at quest start. The treasure-skill event is then
                // put into quest view mode when the observer exists.
                ChangeEventControllersSetActive(false);

                if(this.IsEventType(QuestData.AdditionalEventType.CollectTreasureUseSkill))
                {
                    if(this.m_questEventObserver != null)
                    {
                        this.m_questEventObserver.ChangeViewMode(QuestData.AdditionalEventType.CollectTreasureUseSkill, QuestEventControllerBase.VIEW_MODE.QUEST);
                    }
                }
            }

            // Skipping the field hides the same HUD parts as tournament mode and also hides the
            // treasure-skill controller.
            if (questData.fieldSkipFlag) {
                info.SetActive(false);
                obj_bottom_bar.SetActive(false);
                obj_menu.SetActive(false);
                m_battleSpeedButtonRoot.gameObject.SetActive(false);
                
                if(this.IsEventType(QuestData.AdditionalEventType.CollectTreasureUseSkill))
                {
                    SetActiveEventController(QuestData.AdditionalEventType.CollectTreasureUseSkill, false);
                }
            }

            //塔ダンジョンの場合、どのフロアからチャレンジするかを決める
            if(this.IsEventType(QuestData.AdditionalEventType.TowerDungeon) && is_resume == false) {
                // The starting floor is the last digit of towerLevel. The steps before it are
                // replaced with empty QuestSteps, and progress jumps by 10 per skipped floor. For
                // example, towerLevel 23 gives floorID 3, so steps 0 to 2 are replaced and
                // progress becomes 30.
                int floorID = (gameManager.getActScoreEventTop().towerdungeonData.towerLevel % 10) ;
                for (int i=0; i<floorID; i++ ) {
                    
                    gameManager.GetCurrentQuestStepData().questStepList[i] = new QuestStep(
                                                                                           0, 
                                                                                           0, 
                                                                                           0, 
                                                                                           0, 
                                                                                           null, 
                                                                                           0, 
                                                                                           0);
                }

                // Mathf.Max keeps progress at zero or above. In C#, a negative towerLevel makes %
                // return a negative value, and then the loop above does not run.
                setProgressNum(Mathf.Max(floorID * 10, 0));
            }
        }
       
        // Runs for every quest type, after the mode-specific HUD and music setup.
        InstantiateDropItemMain();

        PlayersStatus.GetInstance().LoadTreasureResultDataFromLS();

        //トーナメント
        if(gameManager.IsTournament())
        {
            // Tournament runs start with the result set to Win, and the PvN battle manager is
            // created with the resume flag.
            SetResultType(QuestResult.Win, LoseType.None);
            Instantiate_PvnBattleManager(is_resume);
            GameManager.PVN_EX_MODE ex_mode = gameManager.GetPvnExMode();

            // Tournament mode moves this object to x = 1000 in local space.
            this.transform.localPosition = new Vector3(1000f, 0f, 0f);

            int questState = PlayersStatus.GetInstance().GetQuestState();

            //attack のリザルト中に再開したのであれば
            if (is_resume == true && questState == 10)
            {
                // Both resume paths take currentStep from the saved player status. Only state 10
                // on resume sets up the PvN result at once.
                currentStep = PlayersStatus.GetInstance().GetCurrentStep();
                SetupPvnResult();
            }
            else if (questState == 3)
            {
                currentStep = PlayersStatus.GetInstance().GetCurrentStep();
            }

            //初クリア時の抽選
            if (is_resume == false && ex_mode == GameManager.PVN_EX_MODE.HIGH_QUIZ && currentStep == 0)
            {
                // A fresh HIGH_QUIZ run at step 0 enters the PvN event entry state and hides the
                // drop. It then plays the start talk if one exists, otherwise it sets up the
                // result, and in both cases it fades in.
                SetState(QuestManager.STATE_PVN_EVENT_ENTRY);

                drop.SetActive(false);

                if (ex_mode == GameManager.PVN_EX_MODE.HIGH_QUIZ && IsPvnTalk(QuestData.TalkType.StartQuest))
                {
                    StartPvnTalkStory(QuestData.TalkType.StartQuest);
                }
                else
                {
                    SetupPvnResult();
                }

                FaderManager.GetInstance().FadeIn_Master(null);
            }
        }

        //defender もしくは 3Dバトル
        else if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
        {
            // Defender and 3D battles always restore currentStep. They request the result only
            // when resuming at saved state 10.
            currentStep = PlayersStatus.GetInstance().GetCurrentStep();

            int questState = PlayersStatus.GetInstance().GetQuestState();

            //defender attack のリザルト中に再開したのであれば
            if (is_resume == true && questState == 10)
            {
                this.RequestResultWithChangeState(10);
            }
        }
        else if (questData.fieldSkipFlag)
        {
            // Field-skip quests follow the same resume rule as defender: restore the step, and
            // request the result at state 10.
            currentStep = PlayersStatus.GetInstance().GetCurrentStep();

            int questState = PlayersStatus.GetInstance().GetQuestState();

            if (is_resume == true && questState == 10)
            {
                this.RequestResultWithChangeState(10);
            }
        }
        
        if(gameManager.IsEventTalkScript())
        {
            if(is_resume)
            {
                // A resumed event talk script takes back the saved quest state and shows the
                // progress bar as full at 100%.
                state = PlayersStatus.GetInstance().GetQuestState();

                encounted = false;
                progressBar.transform.localScale = new Vector3(1f, 1f, 1f);
                progressNumber.text = "100%";
                progressNumber.Commit();
            }
        }
        
        if(gameManager.IsTalkQuest())
        {
            // Talk quests always start with encounted cleared, whether or not they are resumed.
            encounted = false;
        }

        //ヘルパー召喚が行われているかどうかを確認する
        bool hasSaversIndex = Game.SaveData.GetInt("HELPER_HAS_SAVE", 0) == 1;
        // The saved helper index is used only when HELPER_HAS_SAVE is 1. Otherwise saversIndex is
        // -1. The flag is set back to 0 right after, so a saved index is read at most once for
        // each time the flag is set.
        PlayersStatus.GetInstance().saversIndex = hasSaversIndex ? Game.SaveData.GetInt("SAVERS_INDEX", -1) : -1;
        // 今までのセーブファイルのせいで invalid データが読み込まれるのが
        // 怖いので処理追加しておく。
        Game.SaveData.SetInt("HELPER_HAS_SAVE", 0);


        // android かつ Tegra の場合は、16:9 が基本
        if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9) {
            // 全体的にy軸30下げる
            this.transform.FindChild("Bg").transform.Translate((Vector3.up * 30.0f));
            // On 16:9 Android screens the background moves up 30 units. The bottom bar, menu and
            // retire buttons move down 30 units in world space.
            Vector3 moveVec = (Vector3.down * 30.0f);
            this.transform.FindChild("BottomBar").transform.Translate(moveVec, Space.World);
            if(this.transform.FindChild("Menu") != null) {
                this.transform.FindChild("Menu").transform.Translate(moveVec, Space.World);
            }
            if(this.transform.FindChild("Retire") != null) {
                this.transform.FindChild("Retire").transform.Translate(moveVec, Space.World);
            }
            // Unlike the moves above, this Translate has no Space argument, so it uses the speed
            // button root's own local axes.
            this.m_battleSpeedButtonRoot.Translate(moveVec);
        }
        
        //-- Coop2P --//
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            // InitCoop2P runs first, and then the menu's local z is set to -350.
            InitCoop2P();
            {
                // Coop2P時はバトルメニューaboutボタンを1P側にしか持ってないので、表示位置を微調整
                var adj_pos = obj_menu.transform.localPosition;
                adj_pos.z = -350f;
                obj_menu.transform.localPosition = adj_pos;
            }
        }
        
	}
}
