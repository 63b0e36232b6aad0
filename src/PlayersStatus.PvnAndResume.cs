/*
 * Keeps the player-versus-N battle progress, per-quest skill state and resume markers in
 * Game.SaveData, and reacts to app pause, resume and quit. InitPvnData either reloads the pvn
 * counters from saved keys when resuming or resets them for a new run. AddUserPvnLog then adds to
 * the player's turn and time totals and builds '|'-separated battle groups of ','-separated
 * entries, which SetPvnBattleCnt opens through CheckAddLogEnable. SaveAllPlayerStatus chooses a
 * HAS_SAVEDATA code (0 none, 1 quest, 2 battle, 3 guild), and CheckSaveData maps that code back to
 * a scene on the next launch after version checks. Pause and quit both save through
 * ApplicationQuitAction, and resume checks the elapsed time before refreshing managers and UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class PlayersStatus : EL_Singleton<PlayersStatus> {

    /// <summary>
    /// When resuming, _num and rule are ignored: the player count comes from GameManager and every
    /// other value from saved keys. Otherwise the arrays are sized from _num and the player's own
    /// saved results are wiped.
    /// </summary>
    public void InitPvnData( int _num, Consts.PVN_EV_RULE rule, bool is_resume )
    {
        if (is_resume == true)
        {
            GameManager.PVN_EX_MODE _ex_mode = GameManager.GetInstance().GetPvnExMode();
            switch (_ex_mode)
            {
                case GameManager.PVN_EX_MODE.HIGH_QUIZ:
                    EventPortalPvnData ep_pvn_data = GameManager.GetInstance().GetEventPortalPvnData();
                    if (ep_pvn_data != null)
                    {
                        // In HIGH_QUIZ mode the count is one less than the match list size, so 5
                        // entries give 4 players. If the portal data is null, pvnPlayerNum keeps
                        // whatever value it already had.
                        pvnPlayerNum = ep_pvn_data.matchDataList.Count - 1;
                    }
                    break;
                default:
                    pvnPlayerNum = GameManager.GetInstance().GetPvnMatchUserDataList().Count;
                    break;
            }

            // These keys must match the ones written by ResetPvnMySaveData, AddUserPvnLog and the
            // setters, or a resumed run starts from the defaults.
            pvnBattleCnt = Game.SaveData.GetInt(KEY_PVN_BATTLE_NUM, 0);
            pvnMaxBattleCnt = Game.SaveData.GetInt(KEY_PVN_MAX_BATTLE_NUM, 0);
            pvnMyTotalTurn = Game.SaveData.GetInt("PVN_MY_TURN", 0);
            pvnMyTotalTime = Game.SaveData.GetFloat("PVN_MY_TIME", 0.0f);
            pvnMyBestTime = Game.SaveData.GetFloat("PVN_MY_BEST_TIME", 0.0f);
            pvnSendLogTime = Game.SaveData.GetString("PVN_LOG_TIME", string.Empty);
            pvnSendLogCollect = Game.SaveData.GetString("PVN_LOG_COLLECT", string.Empty);
            pvnMyTotalCardDeadCnt = Game.SaveData.GetInt("PVN_MY_TOTAL_CARD_DEAD_CNT", 0);
            pvnSendLogHit = Game.SaveData.GetString(KEY_PVN_SEND_LOG_HIT, string.Empty);
            LoadPvnRule();
            LoadMusouSkillCount();

            // The per-player arrays are rebuilt with indexed keys, so index 2 reads
            // "PVN_TOTAL_TURN2" and "PVN_TOTAL_TIME2". Missing keys give 0.
            pvnTotalTurn = new int[pvnPlayerNum];
            pvnTotalTime = new float[pvnPlayerNum];
            for (int i = 0; i < pvnPlayerNum; ++i)
            {
                pvnTotalTurn[i] = Game.SaveData.GetInt("PVN_TOTAL_TURN" + i, 0);
                pvnTotalTime[i] = Game.SaveData.GetFloat("PVN_TOTAL_TIME" + i, 0.0f);
            }
        }
        else
        {
            pvnPlayerNum = _num;
            // New arrays start zeroed, which gives every opponent a clean total for the new run.
            pvnTotalTurn = new int[pvnPlayerNum];
            pvnTotalTime = new float[pvnPlayerNum];
            ResetPvnMySaveData();

            // ResetPvnMySaveData has just stored NORMAL as the rule, so this call must come after
            // it for the requested rule to survive.
            SetPvnRule(rule);
            
            ResetMusouSkillCount();
        }
    }

    // 「自身の戦闘結果」のデータのみクリアする
    public void ResetPvnMySaveData()
    {
        // Zeroes the player's own counters and log strings and writes them under the keys
        // InitPvnData reads on resume. pvnSendLogHit is written as it currently stands, and
        // pvnMyBestTime is not touched.
        pvnBattleCnt = 0;
        pvnMaxBattleCnt = 0;
        pvnMyTotalTurn = 0;
        pvnMyTotalTime = 0.0f;
        pvnSendLogTime = string.Empty;
        pvnSendLogCollect = string.Empty;
        pvnMyTotalCardDeadCnt = 0;
        pvnRule = (int)Consts.PVN_EV_RULE.NORMAL;

        Game.SaveData.SetInt(KEY_PVN_BATTLE_NUM, pvnBattleCnt);
        Game.SaveData.SetInt(KEY_PVN_MAX_BATTLE_NUM, pvnMaxBattleCnt);
        Game.SaveData.SetInt("PVN_MY_TURN", pvnMyTotalTurn);
        Game.SaveData.SetFloat("PVN_MY_TIME", pvnMyTotalTime);
        Game.SaveData.SetString("PVN_LOG_TIME", pvnSendLogTime);
        Game.SaveData.SetString("PVN_LOG_COLLECT", pvnSendLogCollect);
        Game.SaveData.SetInt("PVN_MY_TOTAL_CARD_DEAD_CNT", pvnMyTotalCardDeadCnt);
        Game.SaveData.SetInt("PVN_RULE", pvnRule);
        Game.SaveData.SetString(KEY_PVN_SEND_LOG_HIT, pvnSendLogHit);
    }

    /// <summary>
    /// Setting a nonzero count may close the current log group by appending '|' to both log
    /// strings. Example: time log "12.30,8.50" with count 1 splits into 1 group, so
    /// CheckAddLogEnable is true and the log becomes "12.30,8.50|".
    /// </summary>
    public void SetPvnBattleCnt(int _cnt)
    {
        pvnBattleCnt = _cnt;

        // コレクトとTimescaleのログ同期作業
        if (pvnBattleCnt != 0 && CheckAddLogEnable(pvnBattleCnt, pvnSendLogTime))
        {
            // Both strings get the separator together so their groups stay aligned, even though
            // only pvnSendLogTime is checked.
            pvnSendLogTime += "|";
            pvnSendLogCollect += "|";
        }

        // Only the count is written here. The log strings are stored the next time AddUserPvnLog,
        // RestoreBackupUserPvnLogData or ResetPvnMySaveData writes them.
        Game.SaveData.SetInt(KEY_PVN_BATTLE_NUM, pvnBattleCnt);
    }

    public void SetPvnMaxBattleCnt(int _cnt)
    {
        // Clamped to at least 1, so 0 or a negative value is stored as 1.
        pvnMaxBattleCnt = _cnt < 1 ? 1 : _cnt;
        Game.SaveData.SetInt(KEY_PVN_MAX_BATTLE_NUM, pvnMaxBattleCnt);
    }

    public void SetPvnRule(Consts.PVN_EV_RULE rule)
    {
        pvnRule = (int)rule;
        Game.SaveData.SetInt("PVN_RULE", pvnRule);
    }

    //リザルト表示用「無双」技ターン数加入処理
    public void AddMusouSkillCount()
    {
        // Stored at once so a resumed run gets it back through LoadMusouSkillCount.
        ++m_MusouSkillCount;
        Game.SaveData.SetInt("MUSOU_SKILL_COUNT", m_MusouSkillCount);
    }

    public void ResetMusouSkillCount()
    {
        m_MusouSkillCount = 0;
        Game.SaveData.SetInt("MUSOU_SKILL_COUNT", m_MusouSkillCount);
    }


    public void LoadMusouSkillCount()
    {
        m_MusouSkillCount = Game.SaveData.GetInt("MUSOU_SKILL_COUNT", 0);
    }

    public void LoadPvnRule()
    {
        // Falls back to NORMAL when the key was never written.
        pvnRule = Game.SaveData.GetInt("PVN_RULE", (int)Consts.PVN_EV_RULE.NORMAL);
    }


    /// <summary>
    /// Returns false for a null log, a zero count, or a log already ending in '|'. An empty log
    /// returns true, so the first call turns "" into "|". Otherwise the result is true only when
    /// the number of groups equals cnt: "1.00|2.00" with cnt 2 is true, and with cnt 3 is false.
    /// </summary>
    private bool CheckAddLogEnable(int cnt, string log)
    {
        if (log == null || cnt == 0)
        {
            return false;
        }

        if (log == string.Empty)
        {
            return true;
        }

        if (log[log.Length - 1] == '|')
        {
            return false;
        }

        // With no trailing '|', the number of split parts equals the number of groups already in
        // the log.
        string[] splitLog = log.Split(new char[] { '|' });
        return splitLog.Length == cnt;
    }

    /// <summary>
    /// Snapshots only the four values AddUserPvnLog changes. Battle count, dead-card count and the
    /// hit log are not included.
    /// </summary>
    public void MakeBackupUserPvnLogData()
    {
        m_backupUserPvnLogData.pvnMyTotalTurn = pvnMyTotalTurn;
        m_backupUserPvnLogData.pvnMyTotalTime = pvnMyTotalTime;
        m_backupUserPvnLogData.pvnSendLogTime = pvnSendLogTime;
        m_backupUserPvnLogData.pvnSendLogCollect = pvnSendLogCollect;
    }

    public void RestoreBackupUserPvnLogData()
    {
        // Puts the snapshot back in memory and in save data, which discards any AddUserPvnLog
        // calls made after MakeBackupUserPvnLogData.
        pvnMyTotalTurn = m_backupUserPvnLogData.pvnMyTotalTurn;
        pvnMyTotalTime = m_backupUserPvnLogData.pvnMyTotalTime;
        pvnSendLogTime = m_backupUserPvnLogData.pvnSendLogTime;
        pvnSendLogCollect = m_backupUserPvnLogData.pvnSendLogCollect;

        Game.SaveData.SetInt("PVN_MY_TURN", pvnMyTotalTurn);
        Game.SaveData.SetFloat("PVN_MY_TIME", pvnMyTotalTime);
        Game.SaveData.SetString("PVN_LOG_TIME", pvnSendLogTime);
        Game.SaveData.SetString("PVN_LOG_COLLECT", pvnSendLogCollect);
    }

    // プレイヤー対戦中、自身の情報を書き込む
    public void AddUserPvnLog(int _turn, int _collect, float _time)
    {
        // ターン代入
        pvnMyTotalTurn += _turn;

        // プレイヤー対戦制限時間の足し算
        float tTime = 0;
        // _time is rounded to two decimals by formatting with F2 and parsing back, so 12.3456 is
        // added as 12.35. If the parse fails, nothing is added.
        if (float.TryParse(_time.ToString("F2"), out tTime))
        {
            pvnMyTotalTime += tTime;
        }

        // 小数点破棄最適化
        float test_1 = 0;
        // The running total is rounded again so repeated float additions do not build up digits
        // past two decimals in the saved total.
        if (float.TryParse(pvnMyTotalTime.ToString("F2"), out test_1))
        {
            pvnMyTotalTime = test_1;
        }

        // The separator is decided from the collect log alone, and the time log gets the same
        // comma so both stay aligned. Collect "3" becomes "3,5", "3|" becomes "3|5", and an empty
        // log gets no leading comma.
        if (pvnSendLogCollect != string.Empty)
        {
            if (pvnSendLogCollect.Substring(pvnSendLogCollect.Length - 1) != "|")
            {
                // 最終文字が「|」でない場合「，」を追加する
                pvnSendLogTime += ',';
                pvnSendLogCollect += ',';
            }
        }

        // ログ書き込み
        pvnSendLogTime += _time.ToString("F2");
        // The time log holds the F2 text of _time, the same rounding that was added to the total,
        // and the collect log holds the plain integer.
        pvnSendLogCollect += _collect.ToString();


        // SaveDataに保存
        Game.SaveData.SetInt("PVN_MY_TURN", pvnMyTotalTurn);
        // Save() is not called here; these writes reach storage at the next flush, such as the one
        // at the end of SaveAllPlayerStatus.
        Game.SaveData.SetFloat("PVN_MY_TIME", pvnMyTotalTime);
        Game.SaveData.SetString("PVN_LOG_TIME", pvnSendLogTime);
        Game.SaveData.SetString("PVN_LOG_COLLECT", pvnSendLogCollect);
    }

    // プレイヤー対戦中、自身の情報を書き込む
    public void AddUserPvnLog(int _turn, int _collect, float _time, int[] killCountArray)
    {
        // Does the normal turn, time and collect logging first, then replaces (does not extend)
        // pvnSendLogHit. A null or empty array leaves the previous hit log unchanged.
        AddUserPvnLog(_turn, _collect, _time);

        if (killCountArray == null || killCountArray.Length < 1)
        {
            return;
        }

        System.Text.StringBuilder strCountList = new System.Text.StringBuilder();
        // The first value has no comma and later values get a leading comma, so {3,0,12} becomes
        // "3,0,12". D formats each integer in plain decimal.
        strCountList.AppendFormat("{0:D}", killCountArray[0]);
        for (int i=1; i<killCountArray.Length; i++) {
            strCountList.AppendFormat(",{0:D}", killCountArray[i]);
        }
        pvnSendLogHit = strCountList.ToString();
        Game.SaveData.SetString(KEY_PVN_SEND_LOG_HIT, pvnSendLogHit);
    }

    /// <summary>
    /// Updates memory only. InitPvnData must have built the arrays first, and _index must lie in
    /// 0..pvnPlayerNum-1 or the access throws.
    /// </summary>
    public void AddPvnData(int _index, int _turn, float _time)
    {
        pvnTotalTime[_index] += _time;
        pvnTotalTurn[_index] += _turn;
    }


    /// <summary>
    /// Works out the displayed stamina from the seconds since refreshTime plus t_time, adding one
    /// point per full TIME_CYCLE and capping at MaxStamina. Example: TIME_CYCLE 300, time_span 650,
    /// Stamina 10, MaxStamina 20 gives add_am 2 and StaminaView 12. The next recovery is then
    /// 300*3-650=250 seconds away, and full recovery is 10*300-650=2350 seconds away.
    /// </summary>
    private void life_view_update() {
        if (IsSetUserStatusData) {
            TimeSpan span = this.ServerTime - this.refreshTime;
            int time_span = (int)span.TotalSeconds + t_time;
            
            // Requiring TIME_CYCLE > 0 keeps the division below from dividing by zero. A
            // non-positive span leaves every value as it was.
            if ( time_span > 0 && TIME_CYCLE > 0 ) {
                int add_am = (int)Mathf.Floor((float)time_span / (float)TIME_CYCLE);
                //サーバータイムで計算されたスタミナ
                if ( Stamina >= MaxStamina) {
                    // At or above max, the view shows Stamina as is, so a value over the cap is
                    // not clipped here.
                    StaminaView = Stamina;
                } else {
                    StaminaView = Stamina + add_am;
                    if (StaminaView > MaxStamina) {
                        StaminaView = MaxStamina;
                    }
                }

                // The countdowns are only updated below max; once full, they keep their last
                // values.
                if (StaminaView < MaxStamina) {
                    int recov_add = MaxStamina - Stamina;
                    int one_cycle = TIME_CYCLE * (add_am + 1);
                    SecondsBeforeNextRecovery = one_cycle - time_span;
                    SecondsBeforeFullRecovery = recov_add * TIME_CYCLE - time_span;
                }
            }
        }
    }


    public bool IsFirstBoot()
    {
        // The first-boot flag is kept unencrypted, and SetBooted stores 1 and flushes at once.
        return Game.SaveData.GetIntNotEncrypt(FIRST, 0) == 0;
    }

    public void SetBooted()
    {
        Game.SaveData.SetIntNotEncrypt(FIRST, 1);
        Game.SaveData.Save();
    }

    public void SetDisableResume()
    {
        // Zero makes CheckSaveData return NONE, so the next launch offers no resume.
        Game.SaveData.SetInt(HAS_SAVEDATA, 0);
        Game.SaveData.Save();
    }

    public void SaveCurrentVersion()
    {
        // The stored version is what CheckSaveData compares against on the next launch.
        Game.SaveData.SetString(APP_VERSION_NAME, NetworkNative.getNativeVersionName());
        Game.SaveData.Save();
    }

    public bool IsAutoLoginPGS()
    {
        // Defaults to 1, so auto-login counts as enabled until the player turns it off.
        return Game.SaveData.GetInt(PGS_AUTO_LOGIN, 1) == 1;
    }

    public void SaveAutoLoginPGS(bool isUse)
    {
        Game.SaveData.SetInt(PGS_AUTO_LOGIN, (isUse) ? 1 : 0);
        Game.SaveData.Save();
    }

    public void ResetContinueToken()
    {
        // Each call makes a fresh GUID string, which SaveAllPlayerStatus stores under
        // CONTINUE_TOKEN.
        ContinueToken = System.Guid.NewGuid().ToString();
    }

    public GameManager.SceneState CheckSaveData()
    {
        // new Version throws if either version string is not a dotted number, so both strings must
        // be well formed.
        int hasSaveData = Game.SaveData.GetInt(HAS_SAVEDATA, 0);
        string version = Game.SaveData.GetString(APP_VERSION_NAME, "1.0.0");
        string currentVersion = NetworkNative.getNativeVersionName();

        Version vData = new Version(version);
        Version vCurrent = new Version(currentVersion);

        // A save from before 1.2.7 is never resumed. The "1.0.0" default, used when no version was
        // ever saved, falls here too.
        if(vData < new Version("1.2.7"))
        {
            return GameManager.SceneState.NONE;
        }

        // 異なるバージョンが一度ゲームをしている時　
        if (vCurrent < vData) {
            return GameManager.SceneState.NONE;
        }

        // Codes 1, 2 and 3 match the values SaveAllPlayerStatus writes. Any other value gives
        // NONE.
        if (hasSaveData == 1) {
            return GameManager.SceneState.QUEST;
        } else if (hasSaveData == 2) {
            return GameManager.SceneState.BATTLE;
        } else if (hasSaveData == 3) {
            return GameManager.SceneState.GUILD_MAIN;
        }

        return GameManager.SceneState.NONE;
    }

    void CheckAudioState() {

        // soundResumeFlag records that this method muted audio, so a muted or unmuted state is
        // applied only once per change of nowstate.
        int nowstate = Native.getSoundResume();

        if (nowstate == 0 && soundResumeFlag == true) {
            AudioListener.pause = false;
            AudioListener.volume = 1.0f;
            soundResumeFlag = false;
        } else if (nowstate != 0 && soundResumeFlag == false) {
            AudioListener.pause = true;
            AudioListener.volume = 0.0f;
            soundResumeFlag = true;
        }
    }

    void ApplicationTerminate() {
        // Saving runs before the native kill so the process does not end with unsaved state.
        ApplicationQuitAction();
        Native.ProcessKillCommit();
    }

    /// <summary>
    /// Unity pause callback. On pause it stamps the time, runs the pause handler and saves with
    /// isPause true. On resume the checks run first, then the resume handler, then any pending URL
    /// scheme. Nothing happens without a GameManager.
    /// </summary>
    void OnApplicationPause(bool iPaused) {
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager == null) {
            return;
        }

        if (iPaused) {
            // Local time, read again on resume to measure how long the app was paused.
            this.pauseTimer = DateTime.Now;
            this.m_onPauseHandler.Invoke();
			ApplicationQuitAction (true);
        } else {
            ApplicationPauseFalseAction();
            this.m_onResumeHandler.Invoke();

            PopUrlSchemeByNative();
        }
    }

    void ApplicationPauseFalseAction() {
        //タイマーのセットに失敗、もしくはデバイスの時刻設定がおかしい状況だと起動時に時間差がマイナスになることがあるので
        //その場合はFATAL画面に遷移する
        float deltaTime = (float)(DateTime.Now - pauseTimer).TotalSeconds;

        // The negative-time check only applies while a QuizManager exists. Otherwise the delta
        // reaches WizQuizManager unchecked.
        if (QuizManager.GetInstance() != null) {  
            if (deltaTime < 0.0f) {
                // A defender's raid socket gets an empty closed callback and is then closed before
                // the FATAL switch.
                if (GameManager.GetInstance().IsDefender()) {
                    RaidManager raidManager = RaidManager.GetInstance();
                    if (raidManager != null) {
                        RaidWebSocket webSocket = raidManager.GetWebSocket();
                        if (webSocket != null) {
                            webSocket.SetWSClosed((_code) =>
                                {
                                });

                            webSocket.Close();
                        }
                    }
                }

                SoundManager.GetInstance().StopBGM();
                SoundManager.I.ResetCurrentBGMVolume();
                // After stopping the music, the scene switches to FATAL and returns, skipping the
                // deck, WizQuiz and UI refresh below.
                GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                return;
            } else {
                // A non-negative pause length is passed on as the boot delta.
                QuizManager.GetInstance().SetBootDeltaTime(deltaTime);
            }
        }

        DeckManager deckManager = DeckManager.GetInstance();
        if (deckManager != null) {
            deckManager.ApplicationPauseFalseAction();
        }

        if (WizQuizManager.IsValid()) {
            WizQuizManager.GetInstance().ApplicationPauseFalseAction(deltaTime);
        }

        // System-font texts active in the hierarchy are redrawn and every web view is refreshed
        // after returning to the foreground.
        SysFontText[] sysFontTexts = (SysFontText[])FindObjectsOfType(typeof(SysFontText));
        foreach (SysFontText sysFontText in sysFontTexts) {
            if (sysFontText.gameObject.activeInHierarchy) {
                sysFontText.Redraw();
            }
        }

        WebViewObject[] webViewObjects = (WebViewObject[])FindObjectsOfType(typeof(WebViewObject));
        foreach (WebViewObject webViewObject in webViewObjects) {
            webViewObject.Refresh();
        }
    }

    /// <summary>
    /// Writes world and area ids and coming-soon markers, then exactly one HAS_SAVEDATA code, then
    /// the token, Kony layout, award and follow data, and flushes once at the end. The
    /// do/while(false) lets a resume-in-progress break out and leave the resume marker and battle
    /// data untouched.
    /// </summary>
    public void SaveAllPlayerStatus(bool isPause = false) {
        Game.SaveData.SetInt(CURRENT_WORLD_ID, currentWorldId);
        Game.SaveData.SetInt(CURRENT_AREA_ID, currentAreaId);

        Game.SaveData.SetInt(COMING_SOON_VIEWED, m_ComingSoonViewed);
        Game.SaveData.SetInt(COMING_SOON_VIEWED_WORLDID, m_ComingSoonViewedWroldId);

        GameManager.SceneState currentScene = GameManager.GetInstance().GetCurrentScene();
        QuestManager questManager = QuestManager.GetInstance();
        bool isBossQuestResult = questManager != null && questManager.isEventBossState();

        bool IsGotoInGame  = GameManager.GetInstance().IsGotoInGame();
        bool IsGotoOutGame = GameManager.GetInstance().IsGotoOutGame();
        bool IsResumeGame  = GameManager.GetInstance().IsResumeGame();

        do {
            bool IsTournament = GameManager.GetInstance().IsTournament();

            if (IsGotoOutGame) {
                // Leaving for out-game clears the resume marker and battle data whatever the scene
                // is.
                Game.SaveData.SetInt(HAS_SAVEDATA, 0);
                ClearBattleData();
            } else {
                if (IsResumeGame) {
                    break;
                }

                // クエストの中断セーブ
                // currentScene==QUESTはノーマルのレイドをゲスト側で辞めた場合に必要       
                if (currentScene == GameManager.SceneState.QUEST || isBossQuestResult || IsGotoInGame) {
                    // ノーマルRaid戦かどうか
                    if (currentScene != GameManager.SceneState.RAID_BATTLE) {
                        // Outside a raid battle, quest data is saved under code 1, and a defender
                        // also saves raid data.
                        SaveQuestData();
                        Game.SaveData.SetInt(HAS_SAVEDATA, 1);
                        if (GameManager.GetInstance().IsDefender()) {
                            SaveRaidBattleData();
                        }
                    } else {
                        // In a raid battle, a defender tutorial status other than -1 disables
                        // resume. Otherwise the battle is saved as code 2 together with raid data.
                        if (GetDefenderTutorialStatus() != -1) {
                            Game.SaveData.SetInt(HAS_SAVEDATA, 0);
                        } else {
                            SaveBattleData(isPause);
                            Game.SaveData.SetInt(HAS_SAVEDATA, 2);
                            SaveRaidBattleData();
                        }
                    }
                } else if (currentScene == GameManager.SceneState.BATTLE) {
                    // A normal battle resumes as code 2. For a defender, the tutorial status is
                    // set to -1, the value the raid-battle branch above needs before it saves.
                    SaveBattleData(isPause);
                    Game.SaveData.SetInt(HAS_SAVEDATA, 2);

                    if (GameManager.GetInstance().IsDefender()) {
                        SetDefenderTutorialStatus(-1);
                        SaveRaidBattleData();
                    }

                // ギルドタワーの中断セーブ
                } else if (IsTournament && currentScene == GameManager.SceneState.GUILD_MAIN) {
                    // A tournament in the guild scene resumes as code 3.
                    SaveBattleData(isPause);
                    Game.SaveData.SetInt(HAS_SAVEDATA, 3);

                // 通常クエストリトライ
                } else if (currentScene == GameManager.SceneState.RETRY_QUEST || GameManager.GetInstance().isRetry) {
                    // A quest retry resumes as a quest, code 1.
                    SaveQuestData();
                    Game.SaveData.SetInt(HAS_SAVEDATA, 1);

                } else {
                    // Any other scene leaves nothing to resume.
                    Game.SaveData.SetInt(HAS_SAVEDATA, 0);
                }
            }
        } while(false);

        // コンティニュートークンの保存
        if (ContinueToken != null) {
            // A null token leaves the previously saved token in place, while an empty string is
            // written as is.
            Game.SaveData.SetString(CONTINUE_TOKEN, ContinueToken);
        }
        
        //KonySketchMapのレイアウト情報保存処理
        if(GameManager.IsValid()){
            AreaData areaData = GameManager.GetInstance().GetCurrentAreaData();
            // The layout is stored only for a KONY event area and only while its UI manager
            // exists.
            if(areaData != null && areaData.eventAreaType == (int)AreaData.AREA_EVENT_TYPE.KONY){
                if(KonySketchMapUIManager.IsValid() == true){
                    this.SetKonySketchMapLayout(KonySketchMapUIManager.I.GetListData());
                }

            }
        }

        //アワードページ表示情報保存
        if (AwardManager.IsValid()) {
            SaveAwardPageViewData();
        }

        //フォローフレンドアプローチURL情報保存
        SaveFriendFollowUrlData();

        // This single flush stores every Set call made since the last Save, including the pvn log
        // writes above.
        Game.SaveData.Save();
    }

    private void LoadCommonData() {
        // Missing ids default to world 1 and area 1.
        currentWorldId = Game.SaveData.GetInt(CURRENT_WORLD_ID, 1);
        currentAreaId = Game.SaveData.GetInt(CURRENT_AREA_ID, 1);
        m_ComingSoonViewed = Game.SaveData.GetInt(COMING_SOON_VIEWED, 0);
        m_ComingSoonViewedWroldId = Game.SaveData.GetInt(COMING_SOON_VIEWED_WORLDID, 1);

        ContinueToken = Game.SaveData.GetString(CONTINUE_TOKEN, string.Empty);

        var MinimumVersions = new Dictionary<int, string>() {
            {3,"1.1.6"}
            ,{4,"1.2.8"}  
        };

        string version = NetworkNative.getNativeVersionName();

        // An area listed here falls back to area 1 when the app is older than that area's minimum.
        // For example, area 4 on 1.2.7 is below 1.2.8 and becomes 1; areas not listed are kept.
        if (MinimumVersions.ContainsKey(currentAreaId)) {
            if (new Version(version) < new Version(MinimumVersions[currentAreaId])) {
                currentAreaId = 1;
            }
        }
    }

    void OnApplicationQuit() {
        // Map targets are checked before the final save on quit.
        CPCMapObject.CheckTargets();
        ApplicationQuitAction();
    }

    void ApplicationQuitAction(bool isPause = false) {
        // isPause is passed through to SaveBattleData inside SaveAllPlayerStatus.
        SaveAllPlayerStatus(isPause);
    }

    public int GetQuizNum() {
        // These getters read save data on every call instead of caching, and return the given
        // default when the key is missing.
        return Game.SaveData.GetInt(BATTLE_QUIZ_NUM, 0);
    }

    public int GetEnemyKillCount() {
        return Game.SaveData.GetInt("CURRENT_ENEMY_KILL_COUNT", 0);
    }

    public bool IsDoneAwakeSkillRecoverHp() {
        return (Game.SaveData.GetInt("DONE_AWAKESKILL_RECOVERHP", 0) == 1);
    }


    public void OnStartQuest() {
        // Clears the last special skill, the extended skill parameters and the deck data at quest
        // start.
        ResetLastExecSpSkillData();
        ResetExtendASInvokeParam();
        ResetDeckData();
    }

    private void ResetLastExecSpSkillData() {
        // -1L for the card ID and None for the type mark that no special skill has run yet.
        m_lastExecSpSkillUserCardID = -1L;
        m_lastExecSpSkillType = (int)SkillData.Type.None;
        m_lastExecSpSkillID = 0;
        m_lastExecSpSkillRarity = 0;
        m_lastExecSpSkillMainAttr = Consts.ATTR_NONE;
        m_lastExecSpSkillSubAttr = Consts.ATTR_NONE;

        Game.SaveData.SetInt("LAST_EXEC_SPSKILL_TYPE", m_lastExecSpSkillType);
        Game.SaveData.SetInt("LAST_EXEC_SPSKILLID", m_lastExecSpSkillID);
        Game.SaveData.SetInt("LAST_EXEC_SPSKILL_RARITY", m_lastExecSpSkillRarity);
        Game.SaveData.SetInt("LAST_EXEC_SPSKILL_MAIN_ATTR", m_lastExecSpSkillMainAttr);
        Game.SaveData.SetInt("LAST_EXEC_SPSKILL_SUB_ATTR", m_lastExecSpSkillSubAttr);
        // The long card ID is stored as its decimal string.
        Game.SaveData.SetString("LAST_EXEC_SPSKILL_USERCARDID", m_lastExecSpSkillUserCardID.ToString());
    }

    public void SetLastExecSpSkillUserCardID(long userCardID) {
        // The setters below change memory only and write nothing to save data.
        m_lastExecSpSkillUserCardID = userCardID;
    }
    public long GetLastExecSpSkillUserCardID() {
        return m_lastExecSpSkillUserCardID;
    }

    public void SetLastExecSpSkillType(int spSkillType) {
        m_lastExecSpSkillType = spSkillType;
    }
    public int GetLastExecSpSkillType() {
        return m_lastExecSpSkillType;
    }

    public void SetLastExecSpSkillID(int spSkillID) {
        m_lastExecSpSkillID = spSkillID;
    }
    public int GetLastExecSpSkillID() {
        return m_lastExecSpSkillID;
    }

    public void SetLastExecSpSkillRarity(int rarity) {
        m_lastExecSpSkillRarity = rarity;
    }
    public int GetLastExecSpSkillRarity() {
        return m_lastExecSpSkillRarity;
    }
    
    public void SetLastExecSpSkillMainAttr(int _attr){
        m_lastExecSpSkillMainAttr = _attr;
    }
    public int GetLastExecSpSkillMainAttr(){ return m_lastExecSpSkillMainAttr; }
    
    public void SetLastExecSpSkillSubAttr(int _attr){
        m_lastExecSpSkillSubAttr = _attr;
    }
    public int GetLastExecSpSkillSubAttr(){ return m_lastExecSpSkillSubAttr; }

    private void ResetExtendASInvokeParam() {
        // Reset values are written at once so a resumed quest does not reload stale ones.
        extendASInvokeTime = 0.0f;
        extendASInvokeNumTurn = 0;

        Game.SaveData.SetFloat("EXTEND_AS_INVOKE_TIME", extendASInvokeTime);
        Game.SaveData.SetInt("EXTEND_AS_INVOKE_NUM_TURN", extendASInvokeNumTurn);
    }

    public float GetExtendASInvokeTime() {
        return extendASInvokeTime;
    }
    public int GetExtendASInvokeNumTurn() {
        return extendASInvokeNumTurn;
    }

    public int GetTreasureState() {
        return Game.SaveData.GetInt("TREASURE_STATE", 0);
    }

    public int GetAllBarrierValue() {
        return Game.SaveData.GetInt("ENEMY_ALL_BARRIER_VALUE", 0);
    }

    public int GetTreasureDroppedEnemyIndex() {
        // -1 here and for the enemy ID below is the value returned when nothing was saved.
        return Game.SaveData.GetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
    }

    public int GetGateDefendersEnemyID() {
        return Game.SaveData.GetInt("GATEDEFENDERS_ENEMYID", -1);
    }

    public bool IsAnswerdQuiz() {
        return (Game.SaveData.GetInt("QUIS_ISANSWERD", 0) == 1);
    }

    public int GetSingleRaidBattleMapIndex()
    {
        return Game.SaveData.GetInt(SINGLERAID_MAP_INDEX_LS, 0);
    }

    public Dictionary<int, LSSingleRaidEnemyData> GetSingleRaidEnemyData()
    {
        // Missing data is passed to the parser as an empty string.
        return LSSingleRaidEnemyDataManager.Parse(Game.SaveData.GetString(SINGLERAID_ENEMY_DATA_LS, string.Empty));
    }

    /// <summary>
    /// Always returns four entries in fixed key order, with -1 for any key never saved.
    /// </summary>
    public List<int> GetQuizInfosStackIDList() {
        List<int> quizInfoStackIDList = new List<int>();

        string[] keyList = new string[]{ QUIZINFOS_STACKID_1_LS, QUIZINFOS_STACKID_2_LS, QUIZINFOS_STACKID_3_LS, QUIZINFOS_STACKID_4_LS };
        foreach (string key in keyList) {
            int stackID = Game.SaveData.GetInt(key, -1);
            quizInfoStackIDList.Add(stackID);
        }

        return quizInfoStackIDList;
    }

    /// <summary>
    /// Joins each of the three lists with commas after dropping the trailing comma, so [2,5,1] is
    /// stored as "2,5,1" and an empty list as "". Nothing is written when QuestManager is invalid.
    /// </summary>
    private void SaveExQuizComboCount()
    {
        if (QuestManager.IsValid())
        {
            string jStr = string.Empty;
            QuestManager qm = QuestManager.I;
            if (qm.ExQuizComboCountList.Count > 0)
            {
                for (int i = 0; i < qm.ExQuizComboCountList.Count; i++)
                {
                    jStr += qm.ExQuizComboCountList[i].ToString() + ",";
                }
                // Only reached when the list has items, so the string ends with a comma that can
                // be removed.
                jStr = jStr.Substring(0, jStr.Length - 1);
            }
            Game.SaveData.SetString(KEY_SM_EX_QUIZ_COMBO_COUNT, jStr);

            jStr = string.Empty;
            if (qm.ExQuizJunreList.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < qm.ExQuizJunreList.Count; i++)
                {
                    sb.Append(qm.ExQuizJunreList[i]);
                    sb.Append(",");
                }
                jStr = sb.ToString();
                jStr = jStr.Substring(0, jStr.Length - 1);
            }
            Game.SaveData.SetString(KEY_SM_EX_QUIZ_JUNRE_LIST, jStr);

            jStr = string.Empty;
            if (qm.ExQuizSubJunreList.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < qm.ExQuizSubJunreList.Count; i++)
                {
                    sb.Append(qm.ExQuizSubJunreList[i]);
                    sb.Append(",");
                }
                jStr = sb.ToString();
                jStr = jStr.Substring(0, jStr.Length - 1);
            }
            Game.SaveData.SetString(KEY_SM_EX_QUIZ_SUBJUNRE_LIST, jStr);
        }
    }

    /// <summary>
    /// Each saved list replaces the current one. Split on "" gives one empty part, which fails
    /// TryParse, so a missing key leaves the list empty. Any part that is not an integer is
    /// skipped.
    /// </summary>
    public void LoadExQuizComboCount()
    {
        if (QuestManager.IsValid())
        {
            string[] strArr = Game.SaveData.GetString(KEY_SM_EX_QUIZ_COMBO_COUNT, string.Empty).Split(',');
            List<int> list = QuestManager.I.ExQuizComboCountList;
            // Clearing first keeps entries already in QuestManager from being mixed with the
            // loaded ones.
            list.Clear();
            for (int i = 0; i < strArr.Length; i++)
            {
                int intNum = 0;
                if (int.TryParse(strArr[i], out intNum))
                {
                    list.Add(intNum);
                }
            }

            strArr = Game.SaveData.GetString(KEY_SM_EX_QUIZ_JUNRE_LIST, string.Empty).Split(',');
            list = QuestManager.I.ExQuizJunreList;
            list.Clear();
            for (int i = 0; i < strArr.Length; i++)
            {
                int intNum = 0;
                if (int.TryParse(strArr[i], out intNum))
                {
                    list.Add(intNum);
                }
            }

            strArr = Game.SaveData.GetString(KEY_SM_EX_QUIZ_SUBJUNRE_LIST, string.Empty).Split(',');
            list = QuestManager.I.ExQuizSubJunreList;
            list.Clear();
            for (int i = 0; i < strArr.Length; i++)
            {
                int intNum = 0;
                if (int.TryParse(strArr[i], out intNum))
                {
                    list.Add(intNum);
                }
            }
        }
    }
}
