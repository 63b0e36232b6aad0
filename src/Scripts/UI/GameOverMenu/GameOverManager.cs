/*
 * Plays the game-over presentation and runs the choice between continuing and giving up. Init
 * stores the caller's callback and hides the logo and fader. On the next Update, the INIT state
 * shows the logo and half-fades the screen, then a 2 s tween opens OpenContinueConfirm. That
 * method either ends at once, through the tips window or the no-continue dialog, or opens a
 * limited or plain continue dialog; defender mode adds a countdown. Accepting leads to
 * RequestContinue, whose server callbacks retry, offer the shop or apply the continue. Close
 * notifies the caller, stops the BGM and destroys the object.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲームオーバー表示処理.
/// </summary>
public partial class GameOverManager : EL_Singleton<GameOverManager>
{
    #region --------ENUM
    /// <summary>
    /// ステート.
    /// </summary>
    private enum STATE
    {
        /// <summary>
        /// Update starts the logo and tweens on the next frame, then moves to EXEC.
        /// </summary>
        INIT,               //初期化.
        /// <summary>
        /// Update does nothing in this state; tween and dialog callbacks drive everything from
        /// here.
        /// </summary>
        EXEC,               //実行.
        /// <summary>
        /// Update moves to EXEC_DEFENDER and spawns the defender game-over animation, which ends
        /// the game when it finishes.
        /// </summary>
        INIT_DEFENDER,      //初期化(ディフェンダー)
        EXEC_DEFENDER,      //実行(ディフェンダー)
    }

    /// <summary>
    /// 戻り値.
    /// </summary>
    public enum RESULT
    {
        /// <summary>
        /// Passed to the Init callback by Close; defender timeouts, give-ups and the defender
        /// animation also report GAME_OVER.
        /// </summary>
        GAME_OVER,          //ゲームオーバー

        /// <summary>
        /// Sent only from OnContinueComplete, after the server has accepted the continue.
        /// </summary>
        CONTINUE,           //再開.
        RAID_TIMEUP,        //時間切れ(ディフェンダー)
    }

    #endregion //ENUM


    #region --------DELEGATE

    /// <summary>
    /// 完了通知.
    /// </summary>
    public delegate void OnCloseCompleteDelegate(RESULT _result);

    #endregion //DELEGATE

    /// <summary>
    /// 再開確定可能進行表示数.
    /// </summary>
    private const int CONTINUE_TIPS_MAX_NUM = 5;

    /// <summary>
    /// Compared in OnUsingCrystalComplete before the generic `result &lt; RESULT_OK` branch, so a
    /// crystal shortage gets the shop or cannot-continue dialog instead of the network-error
    /// dialog.
    /// </summary>
    public const int ERROR_SHORTAGE_CRYSTAL = -1;

    //---------------------------------------
    //演出用制御.
    //---------------------------------------
    [SerializeField]				    //フェーダー画像.
    private exSprite fader;
    /// <summary>
    /// Hidden by Init; Update activates it and plays its animation.
    /// </summary>
    [SerializeField]				    //GAME OVER 表示画像.
    private GameObject logo;

    /// <summary>
    /// Set to INIT by Init and read only by Update.
    /// </summary>
    private STATE state;				//ステート.

    //---------------------------------------

    public bool isInitialized;

    /// <summary>
    /// Defender countdown, created on the first plain continue dialog in defender mode and kept
    /// afterwards, so reopening the dialog reuses the running timer. IsTimeup is checked in
    /// OpenContinueConfirm and OpenGameOverConfirm.
    /// </summary>
    private RaidContinueCtrl m_continueCtrl = null;

    /// <summary>
    /// Countdown length in seconds, set just before the countdown is created.
    /// </summary>
    private float m_continueTime = 0f;

    /// <summary>
    /// Dialog that the defender timeout force-closes; reassigned whenever a dialog prefab is
    /// instantiated here.
    /// </summary>
    private Dialog m_contDialog = null;

    /// <summary>
    /// Cleared after the first call in Close, so the caller is notified once.
    /// </summary>
    private OnCloseCompleteDelegate onCloseCompleteDelegate;    //完了通知.

    /// <summary>
    /// Read by the countdown callback. It is true while the player is choosing and false once a
    /// continue request is in flight, so a timeout during the server round trip does not end the
    /// game. Reset to true whenever the confirm or an error dialog is reopened.
    /// </summary>
    private bool m_isTimeUpEnable = true;

    private static Action<int> cpu = null;


    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {
    }



    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(OnCloseCompleteDelegate _handle)
    {
        // Resetting to INIT makes the next Update start the presentation.
        state = STATE.INIT;

        // Invoked once, from Close.
        onCloseCompleteDelegate = _handle;

        logo.SetActive(false);
        // White and fully transparent; OnFadeOut raises the alpha later, and Commit is needed for
        // the color change to take effect.
        fader.color = new Color(1, 1, 1, 0);
        fader.Commit();

        isInitialized = true;

    }


    /// <summary>
    /// 終了.
    /// </summary>
    public void Close(RESULT _result)
    {
        // The null check plus clearing means a repeated Close does not notify the caller again.
        if (onCloseCompleteDelegate != null)
        {
            onCloseCompleteDelegate(_result);
            onCloseCompleteDelegate = null;
        }

        //--------------------
        GameObject.Destroy(this.gameObject);
        // Destroy is deferred to the end of the frame, so these lines still run. The BGM is
        // stopped on every close.
        SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
        soundMan.StopBGM();
        isInitialized = false;
        //--------------------
    }


    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {

        // The state moves to EXEC first, so the tweens below are created only once.
        if (state == STATE.INIT)
        {
            state = STATE.EXEC;
            logo.SetActive(true);
            logo.animation.Play();
            // Drives OnFadeOut from 0 to 0.5 over 0.5 s, leaving the white fader half opaque.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                                                    "from", (int)0f,
                                                    "to", 0.5f,
                                                    "time", 0.5f,
                                                    "onupdate", "OnFadeOut",
                                                    "esetype", iTween.EaseType.linear
                                                ));

			// Serves only as a 2 s timer. iTween calls `oncomplete` and `onupdate` by method name
			// on this GameObject, so renaming OpenContinueConfirm or OnFadeOut silently breaks the
			// link.
			iTween.ValueTo(this.gameObject, iTween.Hash(
												"from", (int)0f,
												"to", (int)(1f),
												"time", 2.0f,
												"onupdate", "dummy",
												"oncomplete", "OpenContinueConfirm"
											));
			
            // Returns so the defender branch is not checked in the same frame.
            return;
        }

        // Runs once, because the state moves to EXEC_DEFENDER before the animation is spawned.
        if (state == STATE.INIT_DEFENDER)
        {
            state = STATE.EXEC_DEFENDER;
            OnDefenderLogo();
        }
    }


    /// <summary>
    /// フェードアウト.
    /// </summary>
    private void OnFadeOut(float _val)
    {
        // `_val` comes from the first tween, ranging 0 to 0.5.
        fader.color = new Color(1, 1, 1, _val);
        fader.Commit();
    }



    /// <summary>
    /// 再開確認.
    /// </summary>
    private void OpenContinueConfirm()
    {
        // Re-arms the timeout each time this dialog is reopened, whether from the give-up NO, from
        // the shop, or from a network error NO.
        m_isTimeUpEnable = true;

        GameManager gameMan = EL_Singleton<GameManager>.I;

        // In defender mode the game ends with no dialog if the countdown has already run out, or
        // if the quest or the raid step forbids continuing. OpenTipsWindow then closes the raid
        // socket and closes as GAME_OVER.
        if (gameMan.IsDefender())
        {
            if (m_continueCtrl != null && m_continueCtrl.IsTimeup())
            {
                PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                player.SetDisableResume();
                gameMan.SetGotoOutGame(true);
                OpenTipsWindow();
                return;
            }

            QuestData qd = gameMan.GetCurrentQuestData();
            RaidStepData rsd = gameMan.m_RaidStepData;

            // Either flag alone blocks continuing.
            if (qd.isRaidNoContinue || rsd.isRaidNoContinue)
            {
                PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                player.SetDisableResume();
                gameMan.SetGotoOutGame(true);
                OpenTipsWindow();
                return;
            }
        }

        // Non-defender checks, in this order: PvN continue disabled, then the quest's continue
        // limit, then the limited-count dialog.
        if (!gameMan.IsDefender())
        {
            QuestData qd = gameMan.GetCurrentQuestData();
            // Checked first, so a disabled PvN quest shows the PvN text and closes without
            // offering a retry.
            if (qd != null && qd.isPvnMode)
            {
                if (EL_Singleton<PlayersStatus>.GetInstance().IsPvnContinueDisabled())
                {
                    PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                    player.SetDisableResume();
                    gameMan.SetGotoOutGame(true);
                    OpenNoContinueAllowedDialog(true);
                    return;
                }
            }

            // CheckContinueEnable receives the number of continues already used. When it fails,
            // the no-continue dialog leads to the retry dialog and then to tips.
            if (qd != null && !qd.CheckContinueEnable(EL_Singleton<QuestManager>.GetInstance().continueCnt))
            {
                PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                player.SetDisableResume();
                gameMan.SetGotoOutGame(true);
                OpenNoContinueAllowedDialog(false);
                return;
            }

            // A null quest or a negative count means no limit and falls through to the plain
            // dialog. Example: a limit of 3 with continueCnt 1 shows 2 remaining.
            int continueEnableCount = (qd != null) ? qd.GetContinueEnableCount() : -1;
            if (0 <= continueEnableCount)
            {
                GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
                m_contDialog = dialogObj.GetComponent<Dialog>();

                // コンティンュー確認のダイアログ表示.
                DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();
                // Format arguments: {0} is the crystal count and {1} is the continues left.
                dialogMan.SetDialogInfo(DialogManager.TYPE.YES_NO1, GameString.GetString("CONTINUE_HEAD"),
                                        string.Format(GameString.GetString("CONTINUE_BODY_LIMIT_QUEST"), EL_Singleton<PlayersStatus>.GetInstance().Crystal, continueEnableCount - EL_Singleton<QuestManager>.GetInstance().continueCnt));
                dialogMan.SetAutoDestroy(true);
                // YES disables the timeout and requests the continue; NO opens the give-up
                // confirmation; other results do nothing.
                dialogMan.SetOnCloseCompleteDelegate((int _result) =>
                {
                    if (_result == DialogManager.RETURN_YES)
                    {
                        m_isTimeUpEnable = false;
                        //---------------------
                        RequestContinue();
                        //---------------------
                    }
                    else if (_result == DialogManager.RETURN_NO)
                    {
                        OpenGameOverConfirm();
                    }
                });

                // In single 3D battle the dialog is moved to local z -300 so it draws in front.
                if (gameMan.IsSingle3dBattle())
                {
                    dialogMan.GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
                }

                // Returns so the plain dialog below is not also opened.
                return;
            }
        }

        {
            // Reached by defenders allowed to continue and by non-defender quests with no continue
            // limit.
            GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            m_contDialog = dialogObj.GetComponent<Dialog>();

            // コンティンュー確認のダイアログ表示.
            DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();
            dialogMan.SetDialogInfo(DialogManager.TYPE.YES_NO1, GameString.GetString("CONTINUE_HEAD"),
                                    string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
            dialogMan.SetAutoDestroy(true);
            dialogMan.SetOnCloseCompleteDelegate((int _result) =>
            {
                if (_result == DialogManager.RETURN_YES)
                {
                    m_isTimeUpEnable = false;
                    //---------------------
                    RequestContinue();
                    //---------------------
                }
                else if (_result == DialogManager.RETURN_NO)
                {
                    OpenGameOverConfirm();
                }
            });



            if (gameMan.IsDefender())
            {
                // Created only once; later reopenings keep the existing countdown.
                if (m_continueCtrl == null)
                {
                    // Seconds the defender has to decide.
                    m_continueTime = 11f;

                    GameObject continueObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidContinue"));
                    continueObj.transform.parent = this.transform;
                    continueObj.transform.localPosition = new Vector3(0, 0, -571);
                    continueObj.transform.localScale = Vector3.one;

                    m_continueCtrl = continueObj.GetComponent<RaidContinueCtrl>();

                    // The callback returns true when it acts on the timeout, by closing the dialog
                    // and ending the game. It returns false while a continue request is pending,
                    // leaving the timeout ignored.
                    m_continueCtrl.Init(m_continueTime, () =>
                    {
                        if (m_isTimeUpEnable)
                        {
                            // Closes the open dialog first so it does not outlive the destroyed
                            // manager.
                            m_contDialog.ForceClose();

                            PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                            player.SetDisableResume();
                            gameMan.SetGotoOutGame(true);

                            Close(RESULT.GAME_OVER);
                            return true;
                        }

                        return false;
                    });
                }

                // Defender dialogs are always moved to z -300.
                dialogMan.GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
            }
            else if (gameMan.IsSingle3dBattle())
            {
                dialogMan.GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
            }
        }
    }

    /// <summary>
    /// Pushes the countdown 200 units along world z; this does nothing before the countdown exists.
    /// </summary>
    public void SetFaderBackDepthRaidContinueCtrl()
    {
        if (m_continueCtrl != null)
        {
            m_continueCtrl.transform.position += new Vector3(0, 0, 200);
        }
    }

    private void OnDefenderLogo()
    {
        GameObject continueObj = null;

        // Spawns the defender game-over animation; OneShotAnim calls back with the played object
        // when it finishes.
        continueObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/Btl_gameover"));

        continueObj.GetComponent<OneShotAnim>().PlayAnim(string.Empty, OnDefenderLogoAnimComplete);
    }

    private void OnDefenderLogoAnimComplete(GameObject playObj)
    {
        // Destroys the animation object, then ends the game as GAME_OVER via OnDef2Result.
        GameObject.Destroy(playObj);
        OnDef2Result();
    }

    /// <summary>
    /// コンティニューリクエスト.
    /// </summary>
    private void RequestContinue()
    {
        // コンティニュー値をチェックして通信先を変えます.
        int continueValue = EL_Singleton<PlayersStatus>.GetInstance().continueValue;

        // A free continue only asks the server to check. Otherwise crystals are spent, with a
        // defender-specific action code.
        if (continueValue == PlayersStatus.CONTINUE_VALUE_FREE)
        {   // フリーの場合.
            NetworkRequestManager.GetInstance().requestCheckContinue(OnCheckContinueComplete);
        }
        else
        {   // フリー以外の場合.
            if (EL_Singleton<GameManager>.GetInstance().IsDefender())
            {   // ディフェンダー.
                NetworkRequestManager.GetInstance().requestUsingCrystal(NetworkRequestManager.ACTION_DEF2_CONTINUE_BEGIN, OnUsingCrystalComplete);
            }
            else
            {   // その他.
                NetworkRequestManager.GetInstance().requestUsingCrystal(NetworkRequestManager.ACTION_CONTINUE_BEGIN, OnUsingCrystalComplete);
            }
        }
    }

    /// <summary>
    /// コンティニュー確認通信の完了.
    /// </summary>
    private void OnCheckContinueComplete(int result, UserStatusData userStatusData)
    {
        // The user status is applied before the result is checked, so local values follow the
        // server even on an error.
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData);

        // On error, closing the network-error dialog retries RequestContinue whichever button is
        // pressed.
        if (result < AbstractNetworkAction.RESULT_OK)
        {                                                                                                                                                                       
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.OK, result, (int _result) => { RequestContinue(); });

            GameManager gameMan = EL_Singleton<GameManager>.I;
            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
            {
                EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
            }
        }
        else
        {
            // コンティニューが開始できるので、メソッドをコール.
            OnContinueComplete();
        }
    }

    /// <summary>
    /// クリスタルを使用して再開した場合の完了コールバック
    /// </summary>
    /// <param name="result"></param>
    /// <param name="userStatusData"></param>
    private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
    {
        // Applied before branching, so the crystal count shown in later dialogs is current.
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData);

        GameManager gameMan = EL_Singleton<GameManager>.I;

        // On a shortage, defenders get an OK dialog that ends the game; other players are offered
        // the shop.
        if (result == ERROR_SHORTAGE_CRYSTAL)
        {
            GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            m_contDialog = dialogObj.GetComponent<Dialog>();

            if (gameMan.IsDefender())
            {
                // ディフェンダー失敗時.
                m_isTimeUpEnable = true;
                // The countdown stays armed while this dialog is open, so a timeout can still end
                // the game.
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("EV_RAID_CANT_CONTINUE"));
                // Pressing OK disarms the timeout first, so the countdown cannot act after this
                // Close.
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => 
                {
                    m_isTimeUpEnable = false;

                    PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                    player.SetDisableResume();
                    gameMan.SetGotoOutGame(true);

                    Close(RESULT.GAME_OVER);
                });


                // Moved to z -300, as for the other defender dialogs.
                EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
            }
            else
            {
                // 通常時.
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE.YES_NO1, null, GameString.GetString("STAGE_NO_CRYSTAL"));
                // YES opens the shop and NO returns to the continue dialog; see
                // OnShopDialogComplete.
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
            }

            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        }
        else if (result < AbstractNetworkAction.RESULT_OK)
        {
            // Re-armed so the countdown can end the game while the error dialog is open.
            m_isTimeUpEnable = true;
            // その他のエラー.
            m_contDialog = EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.YES_NO1, result, (int _result) => 
            {
                // NO returns to the continue dialog, which re-arms the timeout. Any other button
                // disarms it and sends the request again.
                if ( _result == DialogManager.RETURN_NO )
                {
                    OpenContinueConfirm();
                }
                else
                {
                    m_isTimeUpEnable = false;
                    RequestContinue();
                }
            });

            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
            {
                EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
            }
        }
        else
        {
            // コンティニューが開始できるので、もう一度通信メソッドを呼ぶ.
            RequestContinue();
        }
    }

    /// <summary>
    /// コンティニュー開始.
    /// </summary>
    private void OnContinueComplete()
    {
        //スキル効果を剥がす.
        EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();

        //フィールドエフェクトを剥がす.
        if (EL_Singleton<FieldBuffManager>.GetInstance() != null)
        {
            // Guarded because the field-buff manager may be absent in some battles.
            EL_Singleton<FieldBuffManager>.GetInstance().DestroyBuffAll();
        }

        //リトライ用のフラグをリセット.
        EL_Singleton<PlayersStatus>.GetInstance().ResetContinueToken();

        //コンティニュー回数加算.
        EL_Singleton<PlayersStatus>.GetInstance().IncrementContinueCnt();

        //HP復活.
        EL_Singleton<QuizManager>.GetInstance().SetResurrectionAll();

        EL_Singleton<QuizManager>.GetInstance().ResetExAwakeSupporterQuizEffect(true);

        //コンティニューさせてくれた感謝.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);

        //BGM再開.
        EL_Singleton<SoundManager>.GetInstance().ResumeBGM();

        //----------------------------------------------
        Close(RESULT.CONTINUE);
    }



    /// <summary>
    /// ショップ確認ダイアログ完了.
    /// </summary>
    private void OnShopDialogComplete(int result)
    {
        // YES opens the shop at z -450. Closing the shop returns to the continue dialog so the
        // player can try again with the new crystals.
        if (result == DialogManager.RETURN_YES)
        {
            // ショップを開く.
            GameObject shopObject = Utils.OpenShop(new Vector3(0.0f, 0.0f, -450.0f), () => 
            {
                OpenContinueConfirm();
            });

            // In 2-player coop the shop's objects are moved to the "Dialog" layer.
            if (shopObject != null && EL_Singleton<GameManager>.GetInstance().IsCoop2P())
            {
                Utils.SetLayerChildren(shopObject, "Dialog");
            }
        }
        else
        {
            // Declining the shop goes straight back to the continue dialog.
            OpenContinueConfirm();
        }
    }

    /// <summary>
    /// ゲームオーバー確認.
    /// </summary>
    private void OpenGameOverConfirm()
    {
        GameManager gameMan = EL_Singleton<GameManager>.I;

        // A defender whose countdown has already expired skips the give-up question and ends.
        if (gameMan.IsDefender() && m_continueCtrl != null && m_continueCtrl.IsTimeup())
        {
            PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
            player.SetDisableResume();
            gameMan.SetGotoOutGame(true);
            OpenTipsWindow();
            return;
        }

        GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        m_contDialog = dialogObj.GetComponent<Dialog>();

        //---ダイアログ表示
        DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();
        // Asks the player to confirm giving up.
        dialogMan.SetDialogInfo(DialogManager.TYPE.YES_NO1, GameString.GetString("CONTINUE_HEAD"),
                                 GameString.GetString("CONTINUE_CHECK"));
        dialogMan.SetAutoDestroy(true);
        dialogMan.SetOnCloseCompleteDelegate(delegate(int _result)
        {
            // YES offers a retry where allowed, then ends through the tips window; NO goes back to
            // the continue dialog.
            if (_result == DialogManager.RETURN_YES)
            {
                //---リトライ確認
                SetUpRetryDialog(delegate()
                {
                    //------------------------------------------
                    PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
                    player.SetDisableResume();
                    gameMan.SetGotoOutGame(true);
                    OpenTipsWindow();
                    //------------------------------------------
                }
                                );
            }
            else if (_result == DialogManager.RETURN_NO)
            {
                //------------------------------------------
                OpenContinueConfirm();
                //------------------------------------------
            }
        });

        // Pulled forward to z -300 in defender and single 3D battles.
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
        {
            dialogMan.GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
        }
    }

    private void OpenTipsWindow()
    {
        // Defenders get no tips. The raid socket is closed and the manager closes as GAME_OVER at
        // once.
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
            RaidWebSocket ws = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
            if (ws != null)
            {
                // A no-op closed handler is installed before closing the socket.
                ws.SetWSClosed((_code) => {});
                ws.Close();
            }

            Close(RESULT.GAME_OVER);
            return;
        }

        DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));

        // The tip index cycles through the saved counter. Example: a saved 7 gives 7 % 5 = 2, so
        // the keys are GAMEOVER_TIPS_02 and GAMEOVER_TIPS_02_TITLE, and 3 is stored.
        int count = ( Game.SaveData.GetInt( "TIPS_COUNT" , 0 ) ) % CONTINUE_TIPS_MAX_NUM;

        string tips = string.Format( "GAMEOVER_TIPS_{0:D2}" , count );
        string title = string.Format( "{0}_TITLE" , tips );

        dialogMan.SetDialogInfo(DialogManager.TYPE.OK, GameString.GetString( title ), GameString.GetString( tips ));

        dialogMan.SetAutoDestroy(true);
        dialogMan.SetOnCloseCompleteDelegate((int _result) =>
        {
            Close( RESULT.GAME_OVER );
        });

        // Advanced and saved immediately, so the next game over shows the next tip even if this
        // dialog is never dismissed.
        count = ( count + 1 ) % CONTINUE_TIPS_MAX_NUM;

        Game.SaveData.SetInt( "TIPS_COUNT" , count );
    }

    private void OpenNoContinueAllowedDialog( bool isPvn )
    {
        DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));

        // Default keys for the per-quest continue limit; PvN swaps in its own keys.
        string gextTitle = "GAMEOVER_CONTINUE_LIMITED_TITLE";
        string gextText  = "GAMEOVER_CONTINUE_LIMITED_TEXT";

        if ( isPvn )
        {
            gextTitle = "GAMEOVER_CONTINUE_LIMITED_PVN_TITLE";
            gextText  = "GAMEOVER_CONTINUE_LIMITED_PVN_TEXT";
        }

        dialogMan.SetDialogInfo(DialogManager.TYPE.OK, GameString.GetString( gextTitle ), GameString.GetString( gextText ));

        dialogMan.SetAutoDestroy(true);
        dialogMan.SetOnCloseCompleteDelegate((int _result) =>
        {
            // PvN closes directly; other quests first pass through the retry dialog, then the tips
            // window.
            if ( isPvn )
            {
                Close( RESULT.GAME_OVER );
            }
            else
            {
                SetUpRetryDialog( () => { OpenTipsWindow(); } );
            }
        });

        // Only single raid moves this dialog to z -300.
        if (EL_Singleton<GameManager>.I.IsSingleRaid())
        {
            dialogMan.GetDialog().gameObject.transform.localPosition = new Vector3(0, 0, -300);
        }
    }

    /// <summary>
    /// Ends the defender game without a dialog; it is called after the defender animation.
    /// </summary>
    private void OnDef2Result()
    {
        PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
        player.SetDisableResume();
        EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);

        Close( RESULT.GAME_OVER );
    }

    /// <summary>
    /// Runs onClose directly when a retry is not allowed. Otherwise it shows a retire/retry dialog
    /// whose NO runs onClose.
    /// </summary>
    private void SetUpRetryDialog( Action onClose )
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();

        QuestRetryData qdata = gm.GetCurrentQuestRetryData();
        bool canAgain = false;

        if ( qdata != null )
        {
            // All three must hold: the retry data allows again, the GAMEOVER limit type is
            // allowed, and the player's retry status is YES.
            canAgain = qdata.canAgain && qdata.CanAgainLimitType( (int)QuestRetryData.AGAIN_TYPE.GAMEOVER ) && EL_Singleton<PlayersStatus>.GetInstance().retryStatus == (int)PlayersStatus.RETRY_STATUS.YES;
        }

        // 2-player coop and defender never offer a retry, whatever the retry data says.
        if ( gm.IsCoop2P() || gm.IsDefender() )
        {
            canAgain = false;
        }

        if ( !canAgain )
        {
            onClose();
            return;
        }

        DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));

        dialogMan.SetDialogInfo(DialogManager.TYPE.RETIRE_RETRY, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("RETIRE_MENU_RETRY"));
        dialogMan.SetAutoDestroy(true);
        dialogMan.SetOnCloseCompleteDelegate((int _result) =>
        {
                // Only RETURN_NO calls onClose; other results leave onClose uncalled.
                if (_result == DialogManager.RETURN_NO)
                {
                    onClose();
                }
        });
    }
}
