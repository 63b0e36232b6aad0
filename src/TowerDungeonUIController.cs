/*
 * Runs the tower dungeon event top screen. Init wires the deck selector and deck list callbacks,
 * places the top panel and effect, fills in the point and floor text, and shows the reward. All
 * tap handlers share the m_isEnableButton flag: while it is true an action is running and further
 * taps are ignored. The handlers also stay blocked while the deck selector's status view is open,
 * while it is moving, or while the deck jump list is shown. Pressing yes runs QuestConfirm's
 * checks and then the step request. Its callback either shows a stamina, cost or network dialog,
 * which can retry or unlock the screen through OnQuestConfirmComplete, or copies the step result
 * into GameManager and PlayersStatus and enters the quest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerDungeonUIController : MonoBehaviour
{
    /// <summary>
    /// Receives whether yes was pressed; OnCompleteCloseWindow calls it once, after the window's
    /// shrink tween ends.
    /// </summary>
    public delegate void OnCloseCompleteDelegate(bool pressedYES);

    /// <summary>
    /// Sent as the helper user id in every requestEventDungeonStep call here, because a tower
    /// dungeon step is always started without a helper.
    /// </summary>
    private static readonly int NOHELPER_USER_ID = 0;     //ヘルパーを使わない場合はこちら);
    private static readonly int TOTALPOINT_MAX = 9999999; //表示可能な合計ポイント数の上限値

	/// <summary>
	/// Top panel offset for 9:16 screens; Init uses TOWERDUNGEON_TOP_POS instead and passes it
	/// through PhoneTypeAdjustManager.
	/// </summary>
	private static readonly Vector3 TOWERDUNGEON_TOP_POS_TYPE_9_16 = new Vector3(0, 367f, 0);

	private static readonly Vector3 TOWERDUNGEON_TOP_POS = new Vector3(0, 343f, 0);



    /// <summary>
    /// Root of the window; CloseWindow shrinks its y scale, and OnTapLegendButton hides it while
    /// the legend view is active.
    /// </summary>
    public GameObject obj_window;

    [SerializeField]
    private EX2D_Button m_backButton;          //戻るボタン


    [SerializeField]
    private DeckSelector m_deckSelector;     //デッキ画像配置クラス


    [SerializeField]
    private DeckListManager m_deckListManager;     //デッキ一覧表示クラス

    /// <summary>
    /// Effect objects found in Init are parented here, and OverButton and RemoveButton scale this
    /// object for press feedback.
    /// </summary>
    [SerializeField]
    private GameObject m_moveButton; // 挑戦することができる敵座標

    [SerializeField]
    private exSpriteFont m_level;



	[SerializeField]
	private GameObject m_bgRootObject;

	[SerializeField]
	private GameObject m_cover;
	[SerializeField]
	private exSpriteFont m_costText;

	[SerializeField]
	private SysFontText m_currentPoint;

	[SerializeField]
	private SysFontText m_nextPoint;

	[SerializeField]
	private GameObject m_topObject;

    [SerializeField]
    private exSprite m_icon; //リワードアイコン

	[SerializeField]
	private GameObject m_rewardCard;
	
	// ステージフロアリスト 1ボタン上下位置
	private static readonly float CHANGE_LEVEL_BUTTON_Y = 90f;	
	
	// ステージフロアリスト 表示ボタン数
	private static readonly int CHANGE_FLOORLEVEL_BUTTON_MAX = 6;		
	
	// ステージフロアリスト スロールのオーバー時の数字
	private static readonly int CHANGE_FLOORLEVEL_BUTTON_SCROLL_OVER_NUM = 5;								
	
	// ステージフロアリスト 現在位置時に上にくるボタン数
	private static readonly int CHANGE_FLOORLEVEL_BUTTON_NOW_POINT_NUM = 2;								

	// 展開されているステージフロアリストボタン一覧
	private List<GameObject> m_floorLevelbutton;




    /// <summary>
    /// Screen phases; ChangeState is the only writer of currentState in this class.
    /// </summary>
    private enum STATE
    {
        INIT,                       //初期化中
        CONFIRM,                    //クエスト開始確認中
        BEFORE_CONFIRM,             //許可情報確認中
        CLOSE                       //終了確認中
    }

    private STATE currentState;

    private OnCloseCompleteDelegate onCloseCompleteDelegate;



    private QuestDataForEventDungeon m_questData;

    private DefenceDamageRankingData.RewardData m_rewardData;



    /// <summary>
    /// Event top data from Init; its towerdungeonData supplies the floor level for step requests
    /// and can be replaced in OnPressTowerDungeonQuestList.
    /// </summary>
    private ActScoreEventTop m_actEventTop;

    /// <summary>
    /// Created anew by each QuestConfirm, then reused unchanged for every retry of the step
    /// request, including the retry after stamina recovery.
    /// </summary>
    private string m_token;

    /// <summary>
    /// Despite the wording of the comment, true means an action is already running: every tap
    /// handler returns early while it is true. Init, OnQuestConfirmComplete and
    /// OnCompleteTowerDungeonList set it back to false.
    /// </summary>
    private bool m_isEnableButton;                          //ボタンを押せるか


    public bool IsEnableButton { get { return m_isEnableButton; } }

    private bool m_pressedYes = false; // ボタンがおされたかどうか

    // デッキ解放所へ行くデッキ画面に移行中か
    private bool m_isShowingDeckJumpList;

	/// <summary>
	/// Registers the legend callback in Awake, so that it is in place before Init runs.
	/// </summary>
	void Awake()
	{
        if (m_deckSelector != null)
        {
            m_deckSelector.SetOnLegendActiveCallback( OnTapLegendButton);
        }
	}

    /// <summary>
    /// bool値をFalseにするためのメソッド
    /// 戦法を見る場合、コールバック内でステータスウィンドウを開かないようにしている
    /// </summary>
    private void SetViewCharaStatusFlag()
    {
        m_IsEnableToViewCharaStatus = false;
    }

    /// <summary>
    /// bool値をTrueにするためのメソッド
    /// 戦法を開かない場合を表現している
    /// </summary>
    private void ResetViewCharaStatusFlag()
    {
        m_IsEnableToViewCharaStatus = true;
    }

    /// <summary>
    /// 戦法が開けるかどうかの確認用メソッド
    /// デリゲートに渡されて、現在開いているかどうかの判定に使われている
    /// </summary>
    private bool m_IsEnableToViewCharaStatus = true;
    /// <summary>
    /// Passed as a lambda to the deck selector in Init, so the selector reads the current flag
    /// value each time a card is tapped.
    /// </summary>
    private bool IsEnableToViewCharaStatus()
    {
        return m_IsEnableToViewCharaStatus;
    }
    
    /// <summary>
    /// Stores a listener that OnTapLegendButton forwards the legend state to; null means nothing is
    /// notified.
    /// </summary>
    public void SetOnLegendActiveCallback(System.Action<bool> _callback)
    {
        m_onLegendActive = _callback;
    }

    private System.Action<bool> m_onLegendActive;




    // イベントトップの情報で初期化
    public void Init( QuestDataForEventDungeon data, ActScoreEventTop actData)
    {
		m_questData = data;
		m_actEventTop = actData;
        m_pressedYes = false;
		// Registers the back button with the GUI controller, so the back button presses can be
		// handled centrally.
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( m_backButton );
        m_deckSelector.gameObject.SetActive(true);

        // Clears the busy flag so that the first tap after Init is accepted.
        m_isEnableButton = false;

        EL_Singleton<GameManager>.I.SetQuestMode(GameManager.QUEST_MODE.EVENT);

        // Resets both scales to one, because CloseWindow tweens the window's y scale down to zero.
        transform.localScale = Vector3.one;
        obj_window.transform.localScale = Vector3.one;

		// Places the top block at the 343 offset, adjusted for the phone's screen type by
		// PhoneTypeAdjustManager.
		m_topObject.transform.localPosition = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetUIPPosition(TOWERDUNGEON_TOP_POS);		

        //デッキ変更
        m_deckSelector.setShowDeckListDelegate(ShowDeckList);
        // The deck list reports button taps and its own show/hide events back here; the show/hide
        // delegates drive m_isShowingDeckJumpList.
        m_deckListManager.setOnClickDeckChangeBtn(OnClickDeckChangeBtn);
        m_deckListManager.SetOnClickDeckJumpeBtn(OnClickDeckJumpBtn);
        m_deckListManager.setShowDeckListDelegate(ShowDeckListDelegate);
        m_deckListManager.setHideDeckListDelegate(HideDeckListDelegate);
        

        m_deckSelector.gameObject.SetActive(true);

        // OnOpenDeckComplete runs when the deck has finished opening and turns on the deck
        // collision object.
        m_deckSelector.InitDeck(() => OnOpenDeckComplete(), m_questData, m_questData.getDeckLimiter());

        // 戦法情報を見れるかそうでないかを判断するラムダ式を渡してデッキセレクターを初期化する
        m_deckSelector.SetCardTapCallBacks(() => SetViewCharaStatusFlag(), () => ResetViewCharaStatusFlag(), () => IsEnableToViewCharaStatus());

        EL_Singleton<GameManager>.GetInstance().setIsFromeDeckScene(false);

        // エフェクトの生成
		string targetUIParts   = Utils.MakeUIPartsString(actData.effectAssetName);
		// Looks up the effect named by the event data in the loaded bundle; if it is not found, no
		// effect is shown.
		GameObject effectObject = EL_Singleton<TowerDungeonManager>.GetInstance().ResourceMgr.SearchBundleObject( targetUIParts );
		
		if ( effectObject != null )
		{
			// Parents the effect under the move button and moves it to the button's world
			// position, so it follows the button's scale tween.
			effectObject.transform.parent   = m_moveButton.transform;						// 親を指定
			effectObject.transform.position = m_moveButton.transform.position;    			// 座標を指定
		}

        // Text is set up before the reward, and both read the event data that was stored at the
        // top of Init.
        this.SetupText();

		SetRewardData(actData.rewardData);
    }

    /// <summary>
    /// Besides recording the phase, turns the back button's input back on.
    /// </summary>
    private void ChangeState(STATE state)
    {
        m_backButton.ButtonEnable = true;
        currentState = state;
    }

    // 戻るボタン押した
    private void OnBackButton( EX2D_Button button )
    {
        // A running action (flag true) swallows the back press.
        if( m_isEnableButton )
        {
            return;
        }

        // Takes the busy flag before checking the deck; if the status view is open, the deck is
        // moving or the jump list is shown, it releases the flag and leaves the screen as it is.
        m_isEnableButton = true;

        if (m_deckSelector != null)
        {
            if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving || m_isShowingDeckJumpList)
            {
                m_isEnableButton = false;
                return;
            }

            // Stops card status views from opening while the scene goes back.
            m_deckSelector.SetForceNotToOpenStatusView( true);

			EL_Singleton<TowerDungeonManager>.GetInstance().BackScene();

        }
    }

    
    // はいボタンを押した
    private void OnPressedYes( EX2D_Button button )
    {
        // Like the back button, the yes press is ignored while an action runs or the deck view is
        // busy; here the flag is taken only after those checks pass.
        if( m_isEnableButton )
        {
            return;
        }

        if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving || m_isShowingDeckJumpList)
        {
            return;
        }

        m_isEnableButton = true;
        // Copies the event title into the quest data, so the quest carries it once the step
        // succeeds.
        m_questData.stageTitle = EL_Singleton<TowerDungeonManager>.GetInstance().GetEventTitle();

        m_deckSelector.SetForceNotToOpenStatusView( true);
		EL_Singleton<GameManager>.GetInstance().SetTowerDungeonData(m_actEventTop.towerdungeonData);
	
        ChangeState(STATE.CONFIRM);

        // Locks the deck so it cannot change while the confirm and step request run;
        // OnQuestConfirmComplete unlocks it.
        m_deckSelector.lockDeck = true;
        QuestConfirm();
    }

    private void OverButton()
    {
        // Press feedback: shrinks the button to 95% of its local scale over 0.3 s; RemoveButton
        // brings it back to 1 over 0.2 s.
        iTween.ScaleTo(m_moveButton, 
					iTween.Hash("x",0.95, "y",0.95, "islocal",true, "time",0.3f));

    }

    private void RemoveButton()
    {
        iTween.ScaleTo(m_moveButton, 
					iTween.Hash("x",1, "y",1, "islocal",true, "time",0.2f));
    }


    public void OnClickDeckChangeBtn(EX2D_Button btn)
    {
        // Forwards the deck list's change button to the deck selector's jump handler.
        m_deckSelector.onClickJumpBtn(btn);
    }

    public void OnClickDeckJumpBtn(EX2D_Button btn)
    {
        // The jump button is handed to TowerDungeonManager's floor level check rather than to the
        // deck selector.
        EL_Singleton<TowerDungeonManager>.GetInstance().CheckSetFloorLevel();
    }

    // 敵情報詳細情報
    private void OnTapEnemyStatus()
    {
        if (m_isEnableButton)
        {
            return;
        }

        if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving || m_isShowingDeckJumpList)
        {
            return;
        }

        // Creates the notification prefab first, so the NotificationManager singleton exists
        // before Open is called on it.
        Instantiate(Resources.Load("Prefabs/System/Notification"));
        TowerDungeonData towerData = EL_Singleton<TowerDungeonManager>.GetInstance().GetActScoreEventTopData().towerdungeonData;
        // The enemy page URL is HOST plus the relative enemyURL from the manager's current tower
        // data.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + towerData.enemyURL, towerData.enemyTitle, true);
    }

    // ルールページ
    private void OnRulePage()
    {
        if (m_isEnableButton)
        {
            return;
        }

        if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving || m_isShowingDeckJumpList)
        {
            return;
        }

        Instantiate(Resources.Load("Prefabs/System/Notification"));
        // Unlike the enemy page, the rule data is read from GameManager's event top, not from
        // TowerDungeonManager.
        ActScoreEventTop actData = EL_Singleton<GameManager>.GetInstance().getActScoreEventTop();
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST+actData.ruleUrl, actData.ruleTitle, true);
    }



    // キャラタップ
    private void OnCharaTap()
    {
		// Picks a random voice for the current floor; if there is none (null), the tap is silent.
		TowerDungeonData.VoiceInfo info = m_actEventTop.towerdungeonData.GetVoiceInfoForRandom();
		if( info != null )
		{	
	        EL_Singleton<SoundManager>.GetInstance().PlayVoice( Utils.MakeVoiceString(info.voiceAssetName) , SoundManager.VOICE_PRIORITY.PLAYER);
		}
    }

    private void OnTowerDungeonList()
    {
        if (m_isEnableButton)
        {
            return;
        }

        if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving || m_isShowingDeckJumpList)
        {
            return;
        }

        // Holds the busy flag until OnCompleteTowerDungeonList clears it.
        m_isEnableButton = true;

        // The floor list is fetched from the server only while it is empty; otherwise the list
        // that is already cached is built at once with a dummy result of 1.
        if (EL_Singleton<TowerDungeonManager>.GetInstance().GetTowerDungeonFloorListData().towerDungeonFloorList.Count == 0)
    	{		
    		NetworkRequestManager.GetInstance().RequestTowerDungeonData( 	
                EL_Singleton<TowerDungeonManager>.GetInstance().GetEventId(), 
                new NetworkRequestManager.TowerDungeonEventDelegate( OnCompleteTowerDungeonList ) );
        }
        else
        {
            OnCompleteTowerDungeonList(1);
        }
    }

	
    // スタミナ不足時ヘルパーを使用しない場合に呼ばれる
    private void OnCardLimitConfirmComplete(int result)
    {
        // A result of 0 from the card limit dialog unlocks the screen; any other result leaves it
        // locked and is left to the dialog's own handling.
        if (result == 0)
        {
            OnQuestConfirmComplete();
        }
    }

    /// <summary>
    /// Checks run in order, and only the first failing one acts: card limit, then stamina needed
    /// versus maximum stamina, then the device check (which sends the game to the FATAL scene),
    /// then deck cost over with a confirm text, and otherwise the step request. Every failing path
    /// except the fatal one ends in OnQuestConfirmComplete.
    /// </summary>
    public void QuestConfirm()
    {
        m_token = Utils.GenerateQuestToken();

        PlayersStatus userStatusData = EL_Singleton<PlayersStatus>.GetInstance();

        Game.Error.Code errorCode = Game.Device.Injustice.Check();

        if (userStatusData.IsOverCardLimit)
        {
            Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete );
        }
        else if (m_questData.requiredAction > userStatusData.MaxStamina)
        {
            Utils.OpenRankErrorDialog(OnQuestConfirmComplete);
        }
        else if (errorCode != Game.Error.Code.NONE)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(DialogManager.TYPE_OK, (int)errorCode, (int ret) =>
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            });
        }
        else if (m_deckSelector.IsDeckCostOver() && !string.IsNullOrEmpty(m_questData.confirmCostOverQuestEntryText))
        {
            Utils.ConfirmCostOverQuestEntry(m_questData.confirmCostOverQuestEntryText, this.transform, () => RequestEventDungeonStep(), () => OnQuestConfirmComplete());
        }
        else
        {
            RequestEventDungeonStep();
        }
    }

    /// <summary>
    /// イベントダンジョンのステップ進行リクエスト
    /// </summary>
    private void RequestEventDungeonStep()
    {
        var m_apiManager = NetworkRequestManager.GetInstance();
		// The floor sent to the server is the towerLevel of the currently selected floor.
		int floorLevel = m_actEventTop.towerdungeonData.towerLevel;	
        // Sends the selected deck number, the token from QuestConfirm and the no-helper id;
        // OnQuestStepDataComplete receives the result.
        m_apiManager.requestEventDungeonStep(m_questData, m_deckSelector.currentDeckNo, 1.ToString(), NOHELPER_USER_ID,
            m_token, OnQuestStepDataComplete, false, 0, 0, 1, string.Empty, floorLevel);
    }

    private void OnQuestStepDataComplete(int resultu, QuestStepResultData resultData)
    {
        // Result -1 means stamina is short and goes to the recovery dialog;
        // OnStaminaDialogComplete continues from there.
        if (resultu == -1)
        {
            //プレイヤースタミナ回復項目へ
		    Utils.OpenStaminaErrorDialog( OnStaminaDialogComplete );
            return;
        }
        else if (resultu == -2)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);

            Instantiate(Resources.Load("Prefabs/System/Dialog"));

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DialogType.CANCEL_OK, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => 
            {
                if (result == 1)
                {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN);
                }
                else
                {
                    OnQuestConfirmComplete();
                }
            });
            return;
        }
        else if (resultu < 0 || resultData == null)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.CANCEL_OK, resultu, (_result) =>
            {
                if (_result == 0) { OnQuestConfirmComplete(); }
                else
                {
                    var m_apiManager = NetworkRequestManager.GetInstance();
					int floorLevel = m_actEventTop.towerdungeonData.towerLevel;

                    m_apiManager.requestEventDungeonStep(m_questData, m_deckSelector.currentDeckNo, 1.ToString(),
                    NOHELPER_USER_ID, m_token, OnQuestStepDataComplete, false, 0, 0, 1, string.Empty, floorLevel);
                }
            },
            0);
            return;
        }
        else
        {
            //ステータス反映
            PlayersStatus userStatusData = EL_Singleton<PlayersStatus>.GetInstance();
            // Success path: the server's user status is applied first, and per-quest state (saver
            // index, quiz log, PvN save data, continue token) is cleared before OnStartQuest.
            userStatusData.SetUserStatusData(resultData.userStatusData, true);
            userStatusData.SetupLastExpData();


            //ゲーム情報反映
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

            userStatusData.saversIndex = -1;
            userStatusData.quizLog.Clear();

			userStatusData.ResetPvnMySaveData();
			userStatusData.ResetContinueToken();

            //クエスト実行開始時に呼び出し
            userStatusData.OnStartQuest();

            // The quest and deck are stored before GetCurrentQuestData is read back, so the
            // supporter conversion runs on the quest that was just set.
            gameManager.SetCurrentQuestData(m_questData);
            gameManager.SetMainDeckNo(m_deckSelector.currentDeckNo);
            gameManager.SetCurrentQuestStepData(resultData.questStepData);

            QuestData questData = gameManager.GetCurrentQuestData();
            if (questData != null)
            {
                questData.ConvertSupporterListFromQuestStepData(gameManager.GetCurrentQuestStepData());
            }

            gameManager.SetUserDeckDataList(resultData.userDeckDataList);
            gameManager.CostOverDeckStatusDownType = resultData.costOverDeckStatusDownType;

            //使用クイズリストの反映
            gameManager.SetCurrentQuizDataList(resultData.quizDataList);

            //使用SSクイズ情報リストの反映
            gameManager.SetCurrentSSQuizInfosList(resultData.ssQuizInfosList);
            
            //連動パネル最終ダメージ倍率リストの反映
            gameManager.SetLinkingPanelFinalAttackRatioList(resultData.singleRaidAttackFinalRatio);

            gameManager.SetSingleRaidPercentageAttackBase(resultData.singleRaidPercentageAttackBase);

            gameManager.SetQuizOverrideInfoList(resultData.quizOverrideInfoList);
            gameManager.SetWholeSingleQteList(resultData.wholeSingleQteList);
            gameManager.SetQuizOverrideOption(resultData.quizOverrideOption);
            gameManager.SetMassiveRaidData(resultData.massiveRaidData);

            // Retry data for this run: quick quest type, stage name from subTitle, no helper and
            // no replay; the partial limit type comes from the server.
            QuestRetryData questRetryData = new QuestRetryData();
            questRetryData.dungeonId = 0;
            questRetryData.questIndex = 0;
            questRetryData.questType = (int)Consts.QUEST_TYPE.QUICK;
            questRetryData.exMode = 0;
            questRetryData.stageName = m_questData.subTitle;
            questRetryData.helperId = 0;
            questRetryData.helperStatus = 0;
            questRetryData.canAgain = false;
            questRetryData.parcialLimitType = resultData.retryParcialLimitType;

            gameManager.SetCurrentQuestRetryData(questRetryData);


            // ExGenrePanelの設定
            gameManager.SetExGenrePanelData(resultData.exGenrePaneldata);
            gameManager.SetCardIdGroupData(resultData.cardIdGroupData);
  
            // Clears any helper left over from an earlier quest, since this run has none.
            gameManager.currentHelper = null;
            gameManager.currentHelperJSONObject = null;
            gameManager.currentHelpUserStatusData = null;
            gameManager.currentHelpUserStatusJSONObject = null;
            gameManager.defenderTotalDamageNum = 0;

            // スペシャルパネル設定
            gameManager.SetSpecialPanelData(resultData.spPanelData);

            // NEWパネル設定
            gameManager.SetNewQuizPanelData(resultData.nQPanelData);

            // 難易度パネル設定
            gameManager.SetDifficultyPanelData(resultData.dPanelData);

            // ジャンルパネル設定
            gameManager.SetQuizGenrePanelData(resultData.gPanelData);

            // 限界突破キャラスペシャルパネル設定
            gameManager.SetCharSpecialPanelDataList(resultData.charSpPanelDataList);
            gameManager.SetEnemySpPanelDataList(resultData.enemySpPanelDataList);
            gameManager.SetCharSpSupportDataList(resultData.spSupportDataList);

            // 復活パネル設定
            gameManager.SetRevivalEffectData(resultData.revivalEffectData);
            gameManager.SetRevivalEnemyData(resultData.revivalEnemyData);
            gameManager.SetRepopEnemyData(resultData.repopEnemyData);

            //エンドレスバトル用
            gameManager.SetEndlessBattleData(resultData.endlessBattleData);

            // 願いのカケラ
            gameManager.SetCollectPieceOfWishQuestData(resultData.collectPieceOfWishQuestData);

            //追加ルール
            gameManager.SetIngameRuleData(resultData.ingameRuleData);

            // 塔ダンジョン
            gameManager.SetTowerDungeonFloorData(resultData.towerDungeonFloorData);

            // コレクション機能
            gameManager.SetCollectVariousPieceQuestData(resultData.collectVariousPieceQuestData);

            // 複数回答クイズ
            gameManager.SetCurrentMultiAnswerQuizDataList(resultData.multiAnswerQuizDataList);

            //ゲームモード
            gameManager.SetQuestMode(GameManager.QUEST_MODE.EVENT);

            //究極進化モード
            gameManager.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
            gameManager.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
            gameManager.cheatPattern = GameManager.CheatPattern.None;

            //PvP:対戦ポータル情報
            gameManager.SetEventPortalPvnData(resultData.eventPortalPvnData);

            

            //クリア通知情報の送信フラグを立てる
            gameManager.SubmissionPostFlag = true;

            gameManager.SetCutInEffectData(resultData.cutInEffectData);

            userStatusData.questPrepaidData = resultData.questPrepaidData;

            // 究極進化キャラのプロフィール内容
            gameManager.SetUserExAwakeInfo(resultData.userExAwakeInfo);

            //2D3D
            gameManager.SetSingle3dBattleData(resultData.single3dBattleData);

            // チート用バッチ 処理を一旦クリアする
            if (EL_Singleton<CheatManager>.GetInstance() != null) { EL_Singleton<CheatManager>.GetInstance().SendLogListClear(); }
            DataUtils.ResetCoopQuizDataListAndAdditionalReward();

            gameManager.SetPvnLastRank(null);
            userStatusData.ClearBuffData();

            // Deck and player status are saved before the scene change, so they are in place when
            // the quest scene starts.
            userStatusData.SaveMultiDeckData();
            userStatusData.SaveAllPlayerStatus(false);
			
			EL_Singleton<TowerDungeonManager>.GetInstance().ChangeSceneToQuest();
        }
    }

    /// <summary>
    /// Common unlock for every cancel and failure path: unlocks the deck, clears the busy flag and
    /// lets card status views open again.
    /// </summary>
    public void OnQuestConfirmComplete()
    {
        m_deckSelector.lockDeck = false;
        m_isEnableButton = false;
        ResetViewCharaStatusFlag();//戦法を見るためのフラグを立てる
        m_deckSelector.SetForceNotToOpenStatusView(false);
    }

    private void OnStaminaDialogComplete(int result)
    {
        if (result == 1)
        {
            // Choice 1 spends crystals on stamina recovery; any other choice unlocks the screen.
            NetworkRequestManager.GetInstance().requestUsingCrystal((int)Consts.USING_CRYSTAL_TYPE.PRIVATE_MP, OnUsingCrystalComplete);
        }
        else
        {
            OnQuestConfirmComplete();
        }
    }

    private void CloseWindow()
    {
        // Shrinks the window's y scale to 0 over 0.3 s with ease-in; when the tween ends, iTween
        // calls OnCompleteCloseWindow on this object by name.
        Hashtable hash = new Hashtable();
        hash.Add("y", 0f);
        hash.Add("time", 0.3f);
        hash.Add("easetype", iTween.EaseType.easeInQuad);
        hash.Add("oncomplete", "OnCompleteCloseWindow");
        hash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(obj_window, hash);
    }

    private void OnCompleteCloseWindow()
    {
        // Unity defers the actual destroy to the end of the frame, so the delegate below still
        // runs; it is cleared after the call so it fires only once.
        Destroy(this.gameObject);

        if (onCloseCompleteDelegate != null)
        {
            onCloseCompleteDelegate(m_pressedYes);
            onCloseCompleteDelegate = null;
        }
    }

    // スタミナ回復通信後の挙動
    private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
    {
        // Result -1 means there are not enough crystals: a cancel/OK dialog is shown, and
        // OnShopDialogComplete handles the choice.
        if (result == -1) // BC切れ通信
        {
            // BC切れダイアログ生成
            Instantiate(Resources.Load("Prefabs/System/Dialog"));

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DialogType.CANCEL_OK, null, GameString.GetString("STAGE_NO_CRYSTAL"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
        }
        else if (result < 0)
        {
            // Other errors: 0 unlocks, and anything else retries the crystal request with the same
            // callback.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.CANCEL_OK, result, (_result) =>
            {
                if (_result == 0) { OnQuestConfirmComplete(); }
                else
                {
                    NetworkRequestManager.GetInstance().requestUsingCrystal((int)Consts.USING_CRYSTAL_TYPE.PRIVATE_MP, OnUsingCrystalComplete);
                }
            },
            0);
        }
        else
        {
            PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
            // On success the recovered status is applied, and the step request is resent with the
            // saved token once the OK dialog closes.
            playerStatus.SetUserStatusData(userStatusData, true);

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DialogType.OK, null, GameString.GetString("STAGE_HEAL_MP"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
                {
                    var m_apiManager = NetworkRequestManager.GetInstance();
					int floorLevel = m_actEventTop.towerdungeonData.towerLevel;	
                    m_apiManager.requestEventDungeonStep(m_questData, m_deckSelector.currentDeckNo, 1.ToString(),
                        NOHELPER_USER_ID, m_token, OnQuestStepDataComplete, false, 0, 0, 1, string.Empty, floorLevel);
                });
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
        }

    }

    public void ShowDeckList(int deckNo)
    {
        // Records the tower dungeon as the previous scene before the deck list opens.
        EL_Singleton<GameManager>.GetInstance().setPreviousScene(GameManager.PreviousScene.PreviousSceneTowerDungeon);
        ToggleDeckList(true, deckNo);
    }
    public void HideDeckList()
    {
        ToggleDeckList(false);
    }

    private void ToggleDeckList(bool isDisplay, int deckNo = 0)
    {
		// Without a deck list manager, both show and hide do nothing.
		if (m_deckListManager == null) { return; }
		
        if (isDisplay)
        {
            m_deckListManager.showDeckList(deckNo);
        }
        else
        {
            m_deckListManager.NonDisplayDeckList();
        }
    }

    public void ShowDeckListDelegate()
    {
        m_isShowingDeckJumpList = true;
    }

    public void HideDeckListDelegate()
    {
        m_isShowingDeckJumpList = false;
    }

    public void OnPressTowerDungeonQuestList(int index)
    {
        // Asks first; only a YES replaces the event's current floor with the tapped entry and
        // rebuilds the quest list UI. index must be within the cached floor list.
        Utils.ShowYesNoDialog(EL_Singleton<TowerDungeonManager>.GetInstance().GetTowerDungeonFloorListData().dialogText, (dialogResult) =>
            {
                if (dialogResult == (int)DialogManager.DialogState.BUTTON_YES)
                {
                    TowerDungeonManager m = EL_Singleton<TowerDungeonManager>.GetInstance();
                    TowerDungeonFloorListData floorList = m.GetTowerDungeonFloorListData();
                    m_actEventTop.towerdungeonData = floorList.towerDungeonFloorList[index];
                    m.SetActScoreEventTopData(m_actEventTop);
                    m.CreateQuestListUI();
                }
            });
    }
    
    /// <summary>
    /// While the legend view is active (true), the back button, background and window are hidden;
    /// they are shown again when it is false.
    /// </summary>
    protected virtual void OnTapLegendButton(bool _isLegend)
    {	
		bool active = (!_isLegend);
		m_backButton.gameObject.SetActive( active );
		m_bgRootObject.SetActive( active );
		obj_window.SetActive( active );
		
		if (m_onLegendActive != null)
        {
            m_onLegendActive(_isLegend);
        }
        
    }
    
	private void SetupText()
	{  	
		if ( m_costText != null) 
		{
			// Cost text is the PVN_COST format filled with the quest's required stamina.
			m_costText.text = string.Format (GameString.GetString ("PVN_COST"), m_questData.requiredAction);
			m_costText.Commit ();
		}
		
		if (m_currentPoint != null)
		{
			// For example, 12,345,678 points is shown as "9,999,999 pt"; the #,0 format adds group
			// separators.
			int point = Mathf.Min(TOTALPOINT_MAX, m_actEventTop.currentPoint); //表示可能な合計ポイントの上限値を設定
			m_currentPoint.Text = string.Format("{0:#,0} pt", point);
		}
		//次の報酬までの残りポイント表示
		if (m_nextPoint != null)
		{
			// Points left until the next reward, clamped at zero: with next 500 and current 620 it
			// shows "0 pt" instead of -120.
			int nextPoint = Mathf.Max(0, m_actEventTop.nextRewardPoint - m_actEventTop.currentPoint);
			m_nextPoint.Text = string.Format("{0:#,0} pt", nextPoint);
		}
		
		//ダンジョン名設定(攻略中なら現在の階数)
		if (m_level != null)
		{
			// Without a floor title, the floor number is filled into a localized format; otherwise
			// the title is shown as it is.
			if(string.IsNullOrEmpty(m_actEventTop.towerdungeonData.floorTitle))
			{	
				//現在のフロアを表示
				string levelString = string.Format(GameString.GetString("EVENT_TOWERDUNGEON_FLOOR_LEVEL"), m_actEventTop.towerdungeonData.towerLevel);
				m_level.text = levelString;
			}
			else
			{
				//nameに決められた文字をいれてもらう
				m_level.text = m_actEventTop.towerdungeonData.floorTitle;
			}
			
			m_level.Commit();
		}
	}
	
	// デッキ展開コールバック
    private void OnOpenDeckComplete()
    {
		// Turns on the child named DeckCollision once the deck has finished opening.
		GameObject collisionObj = m_deckSelector.gameObject.transform.FindChild("DeckCollision").gameObject;
		if (collisionObj)
		{
			collisionObj.SetActive(true);	
		}
    }
	
	private void OnCompleteTowerDungeonList(int result)
	{
        // The busy flag is released first, and result is not checked, so the list is built from
        // whatever data is cached.
        m_isEnableButton = false;

		TowerDungeonManager m = EL_Singleton<TowerDungeonManager>.GetInstance();
		TowerDungeonFloorListData floorList = m.GetTowerDungeonFloorListData();
		List<TowerDungeonData> list = floorList.towerDungeonFloorList;
		int listNum = list.Count;
		Object questListPrefab = Resources.Load("Prefabs/Event/TowerDungeon/TowerDungeonQuestList");
		
		GameObject questList = Instantiate(questListPrefab) as GameObject;
		questList.transform.parent = this.gameObject.transform;
		// Keeps the prefab's own local position after parenting under this object.
		questList.transform.localPosition = ((GameObject)questListPrefab).transform.localPosition;
	
		TowerDungeonQuestList listComponent = questList.GetComponent<TowerDungeonQuestList>() as TowerDungeonQuestList;
				
		m_floorLevelbutton = new List<GameObject>();
		
		// メッセージ
		listComponent.messeage.Text = floorList.towerDungeonFloorDisplayText;
		listComponent.title.Text = floorList.towerDungeonFloorTitle;
		
		// The first button sits at -180 (two button heights down), and each next one is 90 lower:
		// index 0 is at -180 and index 3 at -450, all at z -1.
		float setYpos = CHANGE_LEVEL_BUTTON_Y *-2;
		int nowIndex = 0;
		// listの中身を追加
		for (int i = 0; i < listNum; i++) 
		{
			Object obj = Resources.Load("Prefabs/Event/TowerDungeon/TowerDungeonFloor");
			GameObject createObject = Instantiate(obj) as GameObject;
			TowerDungeonFloorLevelButton button = createObject.GetComponent<TowerDungeonFloorLevelButton>() as TowerDungeonFloorLevelButton;

			// Marks the floor whose quest id matches the current quest; if several match, the last
			// one sets nowIndex, and if none match, nowIndex stays 0.
			if (m_questData.id == list[i].eventDungeonQuestId)
			{
				button.nowbg.SetActive(true);
				button.bg.SetActive(false);
				nowIndex = i;
			}
			
			createObject.transform.parent = listComponent.QuestListRoot.transform;
			createObject.transform.localPosition = new Vector3(0 ,setYpos - (CHANGE_LEVEL_BUTTON_Y * i),-1);
			createObject.transform.localScale = Vector3.one;
				
			button.index = i;
	
			if(string.IsNullOrEmpty(list[i].floorTitle))
			{	
				//現在のフロアを表示
				string levelString = string.Format(GameString.GetString("EVENT_TOWERDUNGEON_FLOOR_LEVEL"), " " + list[i].towerLevel.ToString());
				button.text.Text = levelString;
			}
			else
			{
				//nameに決められた文字をいれてもらう
				button.text.Text = list[i].floorTitle;
			}
			m_floorLevelbutton.Add(createObject);
		}

		listComponent.EnableScrollCamera(true);
		// Gives the scroll list two fewer than the number of floors.
		listComponent.Initialize(listNum-2, listComponent.QuestListRoot);
		
		// Scrolls only when there are more than 6 floors. Near the end the target index is pulled
		// back: with 10 floors and the current floor at 8, t is 2 and nowIndex becomes 8 - (4 - 2)
		// = 6. The list then scrolls by max(6 - 2, 0) * 90 = 360, so the current floor sits two
		// rows below the top.
		if (list.Count > CHANGE_FLOORLEVEL_BUTTON_MAX)
		{
			int t = list.Count - nowIndex;
			if (t < CHANGE_FLOORLEVEL_BUTTON_SCROLL_OVER_NUM)
			{
				nowIndex -= (CHANGE_FLOORLEVEL_BUTTON_SCROLL_OVER_NUM-1) - t;
			}
			
			float ypos = Mathf.Max(nowIndex - CHANGE_FLOORLEVEL_BUTTON_NOW_POINT_NUM, 0);
			

			listComponent.MoveScrollList(ypos * CHANGE_LEVEL_BUTTON_Y);	
		}
	}
	
	public void SetRewardData(DefenceDamageRankingData.RewardData _reward)
    {
		m_rewardData = _reward;
        // Without reward data the screen is still shown, just with no reward icon.
        if (m_rewardData == null)
        {
            this.gameObject.SetActive(true);
            return;
        }

        // アイコンを表示
        if (_reward.isCard())
        {
			// For a card reward the plain icon is hidden, and the card's small image is loaded
			// asynchronously into the reward card.
			m_icon.gameObject.renderer.enabled = false;

            List<string> pathList = new List<string>();
			pathList.Add( Utils.GetCardIconPath(_reward.cardData.smallImg) );
			
            NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (result, textureArray) =>
            {
				if (textureArray == null) return;
				// The response is ignored when there are no textures or the count does not match
				// the one requested path.
				if (textureArray.Length != pathList.Count) return;
				
                _reward.cardData.smallTexture = textureArray[0];

				RewardCard rewardCard = m_rewardCard.GetComponent<RewardCard>();
				rewardCard.SetCardData(_reward.cardData);
				rewardCard.SetFix();
            });
        }
        else
        {
            // Any other reward shows an atlas sprite; an unknown type gives an empty name and
            // leaves the icon unchanged.
            var iconName = GetPresentIconName(_reward.rewardType);
            if (!string.IsNullOrEmpty(iconName))
            {
                m_icon.gameObject.SetActive(true);
                m_icon.SetSprite(m_icon.atlas, m_icon.atlas.GetIndexByName(iconName));    
            }
            
        }
        
        // The screen is shown before the card image request returns, so the card fills in later.
        this.gameObject.SetActive(true);

    }
	
    private string GetPresentIconName(int type)
    {
        // Maps a reward display type to a sprite name in the icon's atlas; types that are not
        // listed return an empty string.
        switch ((Consts.REWARD_DISP_TYPE)type)
        {
            case Consts.REWARD_DISP_TYPE.CRYSTAL:
                return "present_crystal";
            case Consts.REWARD_DISP_TYPE.MATE:
                return "present_mate";
            case (Consts.REWARD_DISP_TYPE.CARD):
                return "bonus_card";
            case (Consts.REWARD_DISP_TYPE.GOLD):
                return "present_money";
            case (Consts.REWARD_DISP_TYPE.EXP):
                return "present_exp";
            case (Consts.REWARD_DISP_TYPE.COSTUP):
                return "present_cost";
            case (Consts.REWARD_DISP_TYPE.CARDLIMITUP):
                return "present_box";
        }
        return string.Empty;
    }

    private void OnShopDialogComplete(int result)
    {
        if (result == 1)
        {
            // Choice 1 opens the shop; the screen is unlocked in both cases, because the quest was
            // not started.
            Utils.OpenShop(new Vector3(0f, 0f, -470f),null,null);
        }

        OnQuestConfirmComplete();
    }
}
