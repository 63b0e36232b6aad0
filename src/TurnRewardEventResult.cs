/*
 * Runs the turn-reward event result screen as a chain of downloads followed by a chain of iTween
 * steps. SetupInfo sets the retry button's state, downloads reward card images and builds
 * RewardCard objects. OnCompleteRequestItemImage then fetches the event icon and rank images, and
 * DownOpeningAssetBundle may load a background bundle before fading in. prepareShowPanel starts
 * the animation chain, in which each oncomplete handler updates currentState and starts the next
 * step: panel swap, clear-turn slide and zoom, rank spin, reward cards, result dialog. Skip uses
 * currentState to end the running step early, and OnDestroy frees what was loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnRewardEventResult : MonoBehaviour {

    private const string REWARD_CARD = "Prefabs/Result/RewardCard";


    private const string PREFIX_LOC = "LOC_";
    /// <summary>
    /// Upper bound for the displayed clear turn; prepareShowPanel shows 999 for anything larger,
    /// for example 1234.
    /// </summary>
    private const int MAX_TURN = 999;

    // 背景
    private const string BACKGROUND = "Background";


    /// <summary>
    /// Current step of the result sequence; OnSkipPressed acts only on MOVE_CLEAR_TURN,
    /// DISPLAY_CLEAR_TURN, DISPLAY_RANK and SHOW_REWARD_CARD.
    /// </summary>
    enum STATE
    {
		INIT,
		PREPARE,
		START,
		ANIMATIION,
		MOVE_CLEAR_TURN,
		DISPLAY_CLEAR_TURN,
		DISPLAY_RANK,
		SHOW_REWARD_CARD,
        SHOW_RESULT_DIALOG
    }
    STATE currentState;

    #region Definitions
    //Elements necessary for the animation
    [SerializeField] GameObject m_bg;
    [SerializeField] GameObject m_root;
    [SerializeField] Renderer m_battleRank;
    [SerializeField] Renderer m_mahoujin;
    [SerializeField] Renderer m_eventIconRenderer;
    [SerializeField] GameObject m_rewardCardRoot;

    [SerializeField] GameObject m_clearTurnParent;
    [SerializeField] GameObject m_clearTurn;
    [SerializeField] exSpriteFont m_clearTurnFont;
    [SerializeField] exSprite m_windowBottom;

    //Buttons
    [SerializeField] GameObject m_buttomOK;
    [SerializeField] GameObject m_buttomRetry;

    //Rooting GameObjects
    [SerializeField] GameObject m_animationRoot;
    #endregion

    /// <summary>
    /// 各種画像のテクスチャー
    /// </summary>
    Texture2D[] m_rewardTexList;
    /// <summary>
    /// Downloaded textures are kept so OnDestroy can free them, and m_OpeningEffectDict holds
    /// loaded bundle resources until OnDestroy disposes them.
    /// </summary>
    Texture2D[] m_uiTexList;
    Dictionary<string, ResourceHolder> m_OpeningEffectDict = null;
    ResultManager m_manager;
    ActScoreQuestData m_actScoreQuestData;

    private RewardCard[] m_rewardCardArray;
    /// <summary>
    /// Set by CheckDialog once the result message is closed or absent; OK and Retry do nothing
    /// before that.
    /// </summary>
    bool isAllowExit = false;
    /// <summary>
    /// Turned on only when the result panel has finished opening, so skip presses during downloads,
    /// fade-in and the panel swap are ignored.
    /// </summary>
    bool m_allowSkip = false;

    // シーン演出取得用
    Animation m_animation;
    AnimationState m_currentAnimationState = null;

    /// <summary>
    /// Plays m_currentAnimationState from the start at normal speed, waits frame by frame while its
    /// normalizedTime is non-zero, then one more second before prepareShowPanel.
    /// </summary>
    private System.Collections.IEnumerator PlayStartAnimation()
    {
        if( ( m_animation != null ) && ( m_currentAnimationState != null ) ) {
            // キャラクターのアニメーションジャンプ + 終了まで待ち
            m_currentAnimationState.speed = 1.0f;
            m_animation.Play( m_currentAnimationState.name );
            while ( m_currentAnimationState.normalizedTime != 0 ) {
                yield return 0; // 次のフレームまで待つ
            }
        }
        yield return new WaitForSeconds( 1f );
        prepareShowPanel();
    }

    private GameObject m_codeInstantiatedPrefab = null;

    /// <summary>
    /// Reparents targetObj under parentObj at the local origin with the given z and unit scale.
    /// </summary>
    private void AddChild( GameObject targetObj, float zOrder, GameObject parentObj )
    {
        Transform targetTransform = targetObj.transform;
        targetTransform.parent = parentObj.transform;
        targetTransform.localPosition = new Vector3( 0.0f, 0.0f, zOrder );
        targetTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="manager"></param>
    public void SetupInfo( ResultManager manager )
    {
        m_manager = manager;
        m_actScoreQuestData = EL_Singleton<GameManager>.GetInstance().GetActScoreQuestData();

        m_rewardCardRoot.SetActive( true );
        //リトライ可能かどうか？
        QuestRetryData questRetryData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestRetryData();
        // Retry is possible only when retry data exists, allows another try and passes
        // CanAgainLimitType(8, -1), and the player is not 2P in co-op.
        bool isCanRetry = false;
        if (questRetryData != null) {
            isCanRetry = questRetryData.canAgain && questRetryData.CanAgainLimitType(8, -1);
        }
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P()) {
            isCanRetry = false;
        }
        // Any one of these conditions grays out the retry button through
        // Utils.SetButtonEnableWithGrayScale: PVN mode, retryStatus other than 1, a stage-clear
        // talk text, or retry not possible as computed above.
        if( EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ||
            EL_Singleton<PlayersStatus>.GetInstance().retryStatus != 1 ||
            !string.IsNullOrEmpty( EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText() )
            || !isCanRetry
        ) {
            EX2D_Button retryButton = this.m_buttomRetry.GetComponent< EX2D_Button >();
            if( retryButton != null ) {
                Utils.SetButtonEnableWithGrayScale( retryButton );
            }
        }

        //	ダウンロードする画像指定
        //報酬
        List<ActScoreQuestItemData> itemDataList = m_actScoreQuestData.itemDataList;
        List<string> paths = new List<string>();
        // Only cards with a smallImg add a path, so the downloaded textures line up with those
        // cards in list order.
        if(itemDataList.Count > 0)
        {
            foreach(ActScoreQuestItemData itemData in itemDataList)
            {
                if (!string.IsNullOrEmpty(itemData.cardData.smallImg))
                {
                    paths.Add(Cards.GetImagePath(itemData.cardData.smallImg));
                }
            }
        }
        if (paths != null && paths.Count > 0)
        {
            // Without any reward image this download is skipped; a failed download ends in an
            // OK-only error dialog and the FATAL scene.
            NetworkRequestManager.GetInstance().requestImagesByPath(paths, delegate(int result1, Texture2D[] rewardTex)
            {
                if (result1 < 0)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogData.STYLE.OK_ONLY, result1, delegate(int _result)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }, 0);

                    return;
                }

                Object prefabReward = Resources.Load(REWARD_CARD);
                Vector3 baseOffset = new Vector3(-50.0f, 0.0f, -10.0f);
                m_rewardCardArray = new RewardCard[itemDataList.Count];
                int texIndex = 0;
                // Layout: x starts at -50 and gains 85 per card, giving 35, 120, 205, 290 and 375
                // on the first row; card index 5 restarts at x 35 and 65 lower, and later cards
                // continue along that second row.
                for (int i = 0; i < itemDataList.Count; ++i )
                {
                    CardData cardData = itemDataList[i].cardData;
                    if(cardData == null) { break; }

                    baseOffset.x += 85.0f;
                    if (i == 5)
                    {
                        baseOffset.x = 35.0f;
                        baseOffset.y -= 65.0f;
                    }

                    m_rewardCardArray[i] = ((GameObject)Instantiate(prefabReward)).GetComponent<RewardCard> ();;
                    m_rewardCardArray[i].IsTreasure = false;
                    // texIndex advances only for cards with a smallImg, matching how paths was
                    // built; cards without one get a null texture.
                    cardData.smallTexture = string.IsNullOrEmpty(cardData.smallImg) ? null : rewardTex[texIndex++];
                    m_rewardCardArray[i].SetCardData(cardData);
                    m_rewardCardArray[i].transform.parent = m_rewardCardRoot.transform;
                    m_rewardCardArray[i].transform.localPosition = baseOffset;
                    m_rewardCardArray[i].transform.localScale = Vector3.one;

                    m_rewardTexList = rewardTex;
                }

                OnCompleteRequestItemImage();
            }, 0, false);
        }
        else
        {
            OnCompleteRequestItemImage();
        }
    }

    void OnCompleteRequestItemImage()
    {
        //各種リクエスト
        List<string> paths;
        // Order matters: texList[0] is used as the event icon and texList[1] as the rank image.
        paths = new List<string>(){m_actScoreQuestData.topIconImg,
                                   m_actScoreQuestData.clearTurnGrade};
        NetworkRequestManager.GetInstance().requestImagesByPath(paths, delegate(int result, Texture2D[] texList)
        {
            if(result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogData.STYLE.OK_ONLY, result, delegate(int _result)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }, 0);

                return;
            }

            //取得したテクスチャの再セット
            if(texList.Length > 0)
            {
                //イベント報酬アイコン
                this.m_eventIconRenderer.material.mainTexture = m_actScoreQuestData.topIconTexture = texList[ 0 ];
                this.m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
                //大きさを指定
                float scaleW = m_actScoreQuestData.topIconTexture.width / 100.0f;
                float scaleH = m_actScoreQuestData.topIconTexture.height / 100.0f;
                this.m_eventIconRenderer.transform.localScale = new Vector3(scaleW, scaleH, 1.0f);

                //ランキング
                this.m_battleRank.material.mainTexture = m_actScoreQuestData.clearGradeTexture  = texList[ 1 ];
                this.m_battleRank.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

                m_uiTexList = texList;
            }

            DownOpeningAssetBundle();
        }, 0, false);
    }

    private void DownOpeningAssetBundle()
    {
        
        // Without valid bundle data the built-in background m_bg is shown and the fade-in leads
        // straight to prepareShowPanel.
        if (!m_actScoreQuestData.isHighQuizBundleValidateData())//演出用テクスチャーがない
        {
            //既存のものを使用
            m_bg.SetActive(true);
            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
            return;
        }

        List<LoadCommand> resourceLoadList = new List<LoadCommand>();
        if (!string.IsNullOrEmpty(m_actScoreQuestData.iconAssetBundleName))
        {
            // The bundle name gets the uip_ prefix; SetBackGround looks the loaded resource up
            // under the same key.
            string loadAssetName = "uip_" + m_actScoreQuestData.iconAssetBundleName;

            resourceLoadList.Add(new LoadCommand(loadAssetName, m_actScoreQuestData.iconAssetBundleVer, string.Empty));
        }

        // Every branch of this callback ends in FadeIn_Master(prepareShowPanel); only a non-empty
        // result uses the bundle background, otherwise m_bg is shown.
        EL_Singleton<ResourceManager>.GetInstance().Load(resourceLoadList,
        (Dictionary<string, ResourceHolder> loadedResourceList) => {
            // The loaded dictionary is stored even when empty so OnDestroy can dispose its
            // entries.
            if (loadedResourceList != null)
            {
                // オープニング演出データ格納先登録
                this.m_OpeningEffectDict = loadedResourceList;

                m_bg.SetActive(false);

                // オープニング演出取得全て完了
                if( loadedResourceList.Count > 0 )
                {
                    SetBackGround();                      

                    EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
                    return;
                }
                else
                {
                    m_bg.SetActive(true);
                    EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
                    return;

                }
            }
            else
            {
                m_bg.SetActive(true);
                EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
                return;
            }            
        }, null, null);
    }


    /// <summary>
    /// Instantiates the bundle's prefab and moves its Background child under this object at z 0,
    /// scaled 1.2 with z scale 0; if no prefab was created, m_bg is shown instead.
    /// </summary>
    private void SetBackGround() {

        //  背景が入っているアセットバンドル名
        string loadAssetName = "uip_" + m_actScoreQuestData.iconAssetBundleName;
        ResourceHolder resourceHolder;
        if (m_OpeningEffectDict.TryGetValue(loadAssetName, out resourceHolder)) {
        
            if (resourceHolder == null){
                
                m_bg.SetActive(true);
                
                EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
                return;
            }
			m_codeInstantiatedPrefab = (GameObject) Object.Instantiate(resourceHolder.Resource);
        }
		
        //インスタンス化したデータから背景を検索して配置
        if (m_codeInstantiatedPrefab != null)
        {
            // The prefab needs a direct child named Background; FindChild returns null otherwise
            // and reading gameObject would throw.
            GameObject rootObj = m_codeInstantiatedPrefab.transform.FindChild(BACKGROUND).gameObject;
            AddChild( rootObj, 0.0f, gameObject );
            rootObj.transform.localScale = new Vector3(1.2f, 1.2f, 0.0f);
        }
        else
        {
            m_bg.SetActive(true);
        }
    }

    void RunAnimation()
    {
        StartCoroutine( PlayStartAnimation() );
    }

    void prepareShowPanel()
    {
        currentState = STATE.PREPARE;

        //数値反映
        int clearTurn = m_actScoreQuestData.clearTurn <= MAX_TURN ? m_actScoreQuestData.clearTurn : MAX_TURN;
        m_clearTurnFont.text = clearTurn.ToString();
        m_clearTurnFont.Commit();

        //初期位置
        m_clearTurnParent.transform.localPosition = new Vector3(500.0f, 0.0f, 0.0f);

        //相変わらず3倍するというハックです　泣きそう

        m_battleRank.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
        // Rank and clear turn start at triple size; later tweens shrink the clear turn to 1.1 and
        // the rank to 1 while spinning it.
        m_clearTurn.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);

        // Collapses m_animationRoot vertically over 0.4 s; iTween calls the oncomplete handler on
        // this object by name, so renaming any handler in this chain also means changing its
        // string.
        iTween.ScaleTo(m_animationRoot,
            iTween.Hash(
                        "y", 0.0f,
                        "time", 0.4f,
                        "oncomplete", "onFinishedAnimationRootScaleTo",
                        "oncompletetarget", gameObject
                    )
                );

    }

    /// <summary>
    /// Hides the collapsed animation root before the result panel opens again.
    /// </summary>
    void onFinishedAnimationRootScaleTo()
    {
        m_animationRoot.SetActive(false);

        showResultPanel();
    }

    void showResultPanel()
    {
        // Opens m_root back to full height over 0.4 s, then onShownResultPanel continues the
        // chain.
        currentState = STATE.START;

        iTween.ScaleTo(m_root,
            iTween.Hash(
            "y", 1.0f,
            "time", 0.4f,
            "oncomplete", "onShownResultPanel",
            "oncompletetarget", gameObject
            )
        );
    }

    void onShownResultPanel()
    {
        m_allowSkip = true;
        currentState = STATE.MOVE_CLEAR_TURN;
        // Slides the clear-turn group from x 500 to 0, starting after 0.2 s and taking 0.5 s.
        iTween.MoveTo( m_clearTurnParent,
            iTween.Hash(
                "x", 0.0f,
                "time", 0.5f,
                "delay", 0.2,
                "oncomplete", "onMovedTurnRoot",
                "oncompletetarget", gameObject
            )
		);
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    /// <summary>
    /// Skip path for the slide: stops the tween, snaps to the end position and calls the same
    /// handler the tween would.
    /// </summary>
    void FinishMoveTurnRoot()
    {
        iTween.Stop(m_clearTurnParent);
        m_clearTurnParent.transform.localPosition = Vector3.zero;

        onMovedTurnRoot();
    }

    void onMovedTurnRoot()
    {
        currentState = STATE.DISPLAY_CLEAR_TURN;
        m_clearTurn.SetActive( true );

        // The clear-turn label shrinks from 3 to 1.1 over 0.3 s.
        iTween.ScaleTo( m_clearTurn.gameObject,
            iTween.Hash(
                "scale", new Vector3(1.1f, 1.1f, 1.1f),
                "easetype", iTween.EaseType.easeInQuint,
                "time", 0.3f,
                "oncomplete", "onFinishedTurnScaleTo",
                "oncompletetarget", gameObject
            )
        );
    }

    /// <summary>
    /// Skip path for the clear turn: ends at scale 1 with no rotation rather than the tween's 1.1.
    /// </summary>
    void FinishClearTurnScale()
    {
        iTween.Stop(m_clearTurn);

        m_clearTurn.transform.localScale = Vector3.one;
        m_clearTurn.transform.localRotation = Quaternion.Euler(Vector3.zero);

        onFinishedTurnScaleTo();
    }

    /// <summary>
    /// Plays the zoom sound, shows the rank and starts its spin-in.
    /// </summary>
    void onFinishedTurnScaleTo()
    {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        currentState = STATE.DISPLAY_RANK;

        m_battleRank.gameObject.SetActive(true);
        RunScaleAnimation(m_battleRank.gameObject, "onFinishedRankScaleTo");
    }

    /// <summary>
    /// Skip path for the rank: stops its tweens and snaps it to unit scale and no rotation before
    /// continuing.
    /// </summary>
    void FinishRankScale()
    {
        iTween.Stop(m_battleRank.gameObject);

        m_battleRank.gameObject.transform.localScale = Vector3.one;
        m_battleRank.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
        onFinishedRankScaleTo();
    }

    void RunScaleAnimation(GameObject target, string callback)
    {
        // Scale and rotation run together for 0.7 s; only the rotation tween, which adds 720
        // degrees (two full turns) around z, carries the callback.
        iTween.ScaleTo( target,
            iTween.Hash(
                "scale", new Vector3(1.0f, 1.0f, 1.0f),
                "easetype", iTween.EaseType.easeInQuint,
                "time", 0.7f
            )
        );

        iTween.RotateAdd( target,
            iTween.Hash(
                "z", 720.0f,
                "time", 0.7f,
                "easetype", iTween.EaseType.easeOutQuint,
                "oncomplete", callback,
                "oncompletetarget", gameObject
            )
        );
    }

    void onFinishedRankScaleTo()
    {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        currentState = STATE.SHOW_REWARD_CARD;

        StartShowRewordCard();
    }

    void StartShowRewordCard()
    {
        // Card i starts after i × 0.2 s, so the third card starts at 0.4 s; the result dialog
        // check runs right away rather than after the cards finish.
        if(m_rewardCardArray != null)
        {   
            for(int i = 0; i < m_rewardCardArray.Length; ++i)
            {
                m_rewardCardArray[i].SetAnim((float)(i * 0.2));
            }
        }

        CheckDialog();
    }

    /// <summary>
    /// Skip path for the cards: SetFix on each card, then the same dialog check.
    /// </summary>
    void FinishShowRewordCard()
    {
        if(m_rewardCardArray != null)
        {
            for(int i = 0; i < m_rewardCardArray.Length; ++i)
            {
                m_rewardCardArray[i].SetFix();
            }
        }

        CheckDialog();
    }

    void CheckDialog()
    {
        // Final step: a non-empty resultMessage shows an OK dialog and exit waits for it to close;
        // otherwise exit is allowed at once.
        currentState = STATE.SHOW_RESULT_DIALOG;

        //ダイアログ　⇒　シーン遷移
        if( !string.IsNullOrEmpty(m_actScoreQuestData.resultMessage) )
        {
            Instantiate( Resources.Load("Prefabs/System/Dialog") );
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogData.STYLE.OK_ONLY, null, m_actScoreQuestData.resultMessage );
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate( int result )
            {
                isAllowExit = true;
            } );
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
        else
        {
            isAllowExit = true;
        }
    }

    /// <summary>
    /// Hands control back to ResultManager through shownScoreDialog once exit is allowed.
    /// </summary>
    private void OnOKPressed( EX2D_Button button )
    {
        if( !isAllowExit ) { return; }

        if( m_manager != null )
        {
            m_manager.shownScoreDialog();
        }
    }

    private void OnRetryButtonPressed( EX2D_Button button )
    {
        if( !isAllowExit ) { return; }

        // Creates the retry dialog under this screen at z -200 and calls Request on it.
        GameObject retryDialogObj = ( GameObject ) Instantiate( Resources.Load( "Prefabs/System/RetryDialog" ) );
        RetryDialog retryDialogComponent = retryDialogObj.GetComponent< RetryDialog >();

        retryDialogObj.transform.parent = gameObject.transform;
        retryDialogObj.transform.localPosition = new Vector3( 0.0f, 0.0f, -200.0f );

        retryDialogComponent.Request();
    }

    void OnSkipPressed(EX2D_Button button)
    {
        // Each case ends the current step at once, either by stopping its tween and snapping final
        // values or by fixing the cards, then continues the chain as the step's own completion
        // would; other states ignore the press.
        if( m_allowSkip == false ) { return; }

        switch( currentState )
        {
        case STATE.MOVE_CLEAR_TURN:
            FinishMoveTurnRoot();
            break;

        case STATE.DISPLAY_CLEAR_TURN:
            FinishClearTurnScale();
            break;

        case STATE.DISPLAY_RANK:
            FinishRankScale();
            break;

        case STATE.SHOW_REWARD_CARD:
            FinishShowRewordCard();
            break;
        }
    }

    /// <summary>
    /// Frees both downloaded texture arrays, disposes every non-null loaded resource, then clears
    /// and drops the dictionary.
    /// </summary>
    void OnDestroy()
    {
        // 取得した報酬テクスチャの解放
        Utils.DestroyTexture( ref m_rewardTexList );
        Utils.DestroyTexture( ref m_uiTexList );
        
        // オープニング演出データの解放
        if( m_OpeningEffectDict != null ) {
            foreach( ResourceHolder resourceHolder in m_OpeningEffectDict.Values ) 
            {
                if( resourceHolder != null )
                {
                    resourceHolder.Dispose();
                }
            }
            m_OpeningEffectDict.Clear();
            m_OpeningEffectDict = null;
        }
    }

}
