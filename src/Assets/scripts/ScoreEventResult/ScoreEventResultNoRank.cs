/*
 * Drives the score-event result screen for a quest without a ranking. Initialize reads the quest
 * data, builds the reward list and requests the needed icon textures, then loads the event's
 * opening asset bundle; after that either the caller's completion callback or Show runs. Show
 * plays the optional opening effect and scales the panel open. From then on Update and
 * PlayAnimation step through six animations, looping between the total-point and item-get
 * animations once per reward reached. m_isPlayStart is the handshake between each animation's
 * completion callback and Update, while m_allowSkip and m_isAllowExit gate the skip, all-skip, OK
 * and retry inputs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreEventResultNoRank : MonoBehaviour
{
    /// <summary>
    /// 演出アニメーション種別
    /// </summary>
    private enum AnimationID : int
    {
        /// <summary>
        /// Values are the indices into m_animationList, in the order InitializeAnimationList adds
        /// them; PlayAnimation and the skip handlers cast m_currentAnimation to this type.
        /// </summary>
        Sorce,                  // スコア
        AllCorretBonus,         // 全问正解ボーナス
        UnUsedSSAnswerBonus,    // SS问题不使用ボーナス
        GetPoint,               // 获得ポイント
        TotalPoint,             // 累计ポイント
        ItemGet,                // アイテム取得

        /// <summary>
        /// Max (6) equals the number of animations, so an index of Max means every animation has
        /// finished.
        /// </summary>
        Max
    }

    /// <summary>
    /// ステート
    /// </summary>
    private enum STATE : int
    {
        /// <summary>
        /// Only START and MOVE_SCORE are assigned here; PlayStartAnimation compares against START.
        /// </summary>
        INIT = 0,
        START,
        MOVE_SCORE,
        MOVE_SCORE_WAIT,
        FINISH,
        FINISH_WAIT,
    }

    /// <summary>
    /// Background shown when no opening effect brings its own "BG" node.
    /// </summary>
    [SerializeField]
    private GameObject m_bg;
    /* ベース */
    [SerializeField]
    private Transform m_root;
    /* スコア */
    [SerializeField]
    private ScoreEventResultNoRankScoreAnimation m_score;
    /* 全问正解ボーナス */
    [SerializeField]
    private ScoreEventResultNoRankScoreAnimation m_allCorrectBonus;
    /* SS问题不使用ボーナス */
    [SerializeField]
    private ScoreEventResultNoRankScoreAnimation m_unUsedSSAnswerBonus;
    /* 获得ポイント用スコア */
    [SerializeField]
    private ScoreEventResultNoRankGetPointAnimation m_getPoint;
    /* 累计ポイント用スコア */
    [SerializeField]
    private ScoreEventResultNoRankTotalPointAnimation m_totalPoint;
    /* アイテム */
    [SerializeField]
    private ScoreEventResultNoRankItemGetAnimation m_itemGet;
    /* 再生中のアニメーション */
    private int m_currentAnimation;

    //イベント
    [SerializeField]
    private Renderer m_eventIconRenderer;
    //次の报酬リストのオブジェクト
    private int m_rewardIndex;
    [SerializeField]
    private exSprite m_nextRewardItemBG;
    [SerializeField]
    private exSprite m_nextRewardItemIcon;
    [SerializeField]
    private exSpriteFont m_nextRewardItemCount;

    [SerializeField]
    private GameObject m_buttomRetry;
    [SerializeField]
    private GameObject m_allSkipButton;

    /// <summary>
    /// 演出シーケンスステート
    /// </summary>
    private STATE m_currentState = STATE.INIT;
    /// <summary>
    /// 终了可能か
    /// </summary>
    private bool m_isAllowExit = false;
    /// <summary>
    /// 用する演出リソースのバンドル名
    /// </summary>
    private Dictionary<string, ResourceHolder> m_openingEffectDict = null;

    /// <summary>
    /// イベントアニメーションリスト
    /// </summary>
    private List<IEventResultAnimation> m_animationList = new List<IEventResultAnimation>((int)AnimationID.Max);

    /// <summary>
    /// Set at the start of Initialize; every later method reads it, so none of them may run before
    /// Initialize.
    /// </summary>
    private ActScoreQuestData m_actScoreQuestData = null;

    //アイテムリスト
    private List<ScoreEventResultItemData> m_rewardList = new List<ScoreEventResultItemData>();
    /// <summary>
    /// Turned on when the panel finishes opening; until then onSkipPressed ignores input.
    /// </summary>
    private bool m_allowSkip = false;
    private System.Action m_onCompleteInitialize = null;    //初期化完了コールバック
    /// <summary>
    /// Raised by OnStartComplete and OnCompleteAnimation, consumed by Update, which calls
    /// PlayAnimation once and lowers it.
    /// </summary>
    private bool m_isPlayStart = false;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(System.Action onComplete = null)
    {
        // Kept until the asset bundle step finishes; then it is invoked once and cleared, and Show
        // is not called in that case.
        m_onCompleteInitialize = onComplete;    //从外部指定コールバック格納

        // イベントデータ取得
        m_actScoreQuestData = GameManager.I.GetActScoreQuestData();

        // メニュー初期化
        m_root.localScale = new Vector3(1f, 0f, 1f);

        //再挑戦 可能であれば表示
        bool isRetryNow = true;
        // Retry stays allowed when GameManager is absent. Otherwise it is turned off if the retry
        // data forbids another try, or for co-op 2P, PVN mode, a non-default retry status, or a
        // pending stage-clear talk text.
        if (GameManager.IsValid()) {
            QuestRetryData m_cureentQuestRetryData = GameManager.I.GetCurrentQuestRetryData();

            if (m_cureentQuestRetryData != null)
            {
                isRetryNow = (m_cureentQuestRetryData.canAgain && m_cureentQuestRetryData.CanAgainLimitType());
            }
            if (GameManager.I.IsCoop2P() ||
                GameManager.I.GetQuestMode() == GameManager.QUEST_MODE.PVN ||
                PlayersStatus.I.retryStatus != PlayersStatus.RetryStatus.RETRY_STATUS_DEFAULT ||
                !string.IsNullOrEmpty(GameManager.I.GetStageClearTalkText()))
            {
                isRetryNow = false;
            }
        }
        // The retry button is only greyed here; OnRetryButtonPressed itself checks only
        // m_isAllowExit.
        if (!isRetryNow)
        {
            EX2D_Button button = m_buttomRetry.GetComponent<EX2D_Button>();

            if (button != null)
            {
                Utils.SetButtonEnableWithGrayScale(button);
            }
        }

        // Path order matters: the download callback consumes textures by position, as top icon,
        // then one icon per card reward in list order, then the banner.
        List<string> imagePathList = new List<string>();
        if (!string.IsNullOrEmpty(m_actScoreQuestData.topIconImg))
        {
            imagePathList.Add(m_actScoreQuestData.topIconImg);
        }

        // With no rank list, nextRankData is not read either, and no reward list or item panel is
        // built.
        if (m_actScoreQuestData.rankDataList != null)
        {
            for (int rewardIndex = 0; rewardIndex < m_actScoreQuestData.rankDataList.Count; rewardIndex++)
            {
                ActScroreQuestRankData rankData = m_actScoreQuestData.rankDataList[rewardIndex];

                ScoreEventResultItemData newRewardData = new ScoreEventResultItemData();
                newRewardData.type = rankData.type;
                newRewardData.prevPoint = rankData.beforePoint;
                newRewardData.nextPoint = rankData.nextRankPoint;
                newRewardData.cardData = rankData.cardData;

                // Card rewards always count as one and need their small icon downloaded; other
                // present types take the count from the rank data and need no download.
                if (newRewardData.type == (int)Consts.PRESENT_TYPE.CARD && newRewardData.cardData != null)
                {
                    //角色は数量とする
                    newRewardData.itemCnt = 1;
                    imagePathList.Add(Utils.GetCardIconPath(newRewardData.cardData.smallImg));
                }
                else
                {
                    newRewardData.itemCnt = rankData.itemCount;
                }
                m_rewardList.Add(newRewardData);
            }

            // The upcoming, not yet reached rank is appended as the last entry, after all entries
            // of the rank list.
            if (m_actScoreQuestData.nextRankData != null)
            {
                ActScroreQuestRankData rankData = m_actScoreQuestData.nextRankData;

                ScoreEventResultItemData newRewardData = new ScoreEventResultItemData();
                newRewardData.type = rankData.type;
                newRewardData.prevPoint = rankData.beforePoint;
                newRewardData.nextPoint = rankData.nextRankPoint;
                newRewardData.cardData = rankData.cardData;

                if (newRewardData.type == (int)Consts.PRESENT_TYPE.CARD && newRewardData.cardData != null)
                {
                    //角色は数量とする
                    newRewardData.itemCnt = 1;
                    imagePathList.Add(Utils.GetCardIconPath(newRewardData.cardData.smallImg));
                }
                else
                {
                    newRewardData.itemCnt = rankData.itemCount;
                }
                m_rewardList.Add(newRewardData);
            }


            if (m_rewardList.Count > 0)
            {
                if (!string.IsNullOrEmpty(m_actScoreQuestData.itemBgBanner))
                {
                    imagePathList.Add(m_actScoreQuestData.itemBgBanner);
                }
                //获得アイテム表示部分制作
                GameObject eventResultItemGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultNoRankItem"));
                if (eventResultItemGameObject != null)
                {
                    m_itemGet.Item = eventResultItemGameObject.GetComponent<ScoreEventResultNoRankItem>();
                    m_itemGet.Item.Setup(m_actScoreQuestData);
                    eventResultItemGameObject.transform.parent = this.transform;
                    eventResultItemGameObject.transform.localPosition = new Vector3(0f, 0f, -400f);
                }
            }
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList.ToArray(),
            (result, texList) =>
            {
                // Both branches end the same way with InitializeAnimationList,
                // UpdateNextRewordItem and DownOpeningAssetBundle; a failed or short download only
                // leaves the textures unset.
                if (result >= 0 && imagePathList.Count == texList.Length)
                {
                    if (imagePathList.Count == texList.Length)
                    {
                        int count = 0;

                        if (!string.IsNullOrEmpty(m_actScoreQuestData.topIconImg))
                        {
                            // The icon quad is scaled one unit per 100 pixels, so a 256x128
                            // texture gives a local scale of 2.56 x 1.28.
                            m_eventIconRenderer.material.mainTexture = m_actScoreQuestData.topIconTexture = texList[count];
                            count++;
                            m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
                            float width = m_actScoreQuestData.topIconTexture.width / 100f;
                            float height = m_actScoreQuestData.topIconTexture.height / 100f;
                            m_eventIconRenderer.transform.localScale = new Vector3(width, height, 1f);
                            m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
                        }

                        // count advances only for card rewards with card data, matching the
                        // entries added to imagePathList.
                        for (int rewardIndex = 0; rewardIndex < m_rewardList.Count; rewardIndex++)
                        {
                            ScoreEventResultItemData rewardData = m_rewardList[rewardIndex];

                            if (rewardData.type == (int)Consts.PRESENT_TYPE.CARD && rewardData.cardData != null)
                            {
                                rewardData.cardTexture = texList[count];
                                count++;
                            }
                        }

                        //アイテム表示部分のテクスチャ更新
                        if (!string.IsNullOrEmpty(m_actScoreQuestData.itemBgBanner))
                        {
                            if (m_itemGet.Item != null)
                            {
                                m_itemGet.Item.BGBannerTexture = texList[count];
                            }
                            // count still advances when the item panel is missing, keeping the
                            // index aligned with the path list.
                            count++;
                        }
                        // Order matters: InitializeAnimationList sets m_totalPoint.IsComplete and
                        // m_rewardIndex, which UpdateNextRewordItem reads.
                        InitializeAnimationList();

                        //次の报酬物の表示を初期化
                        UpdateNextRewordItem();

                        //アニメーション演出に1个然りAssetBundleが存在ていば先にダウンロード
                        DownOpeningAssetBundle();
                    }
                }
                else
                {
                    InitializeAnimationList();

                    //次の报酬物の表示を初期化
                    UpdateNextRewordItem();

                    //アニメーション演出に1个然りAssetBundleが存在ていば先にダウンロード
                    DownOpeningAssetBundle();
                }
            },
            0);
    }

    /// <summary>
    /// シーケンスリスト初期化
    /// </summary>
    private void InitializeAnimationList()
    {
        // Bonuses stay 0 unless the list holds at least two entries; entry 0 is the all-correct
        // bonus, entry 1 the unused-SS bonus.
        int bonusAllCorrect = 0;
        int bonusUnusedInterSSSOlution = 0;

        if (m_actScoreQuestData.bonusPointList != null && m_actScoreQuestData.bonusPointList.Count >= 2)
        {
            bonusAllCorrect = m_actScoreQuestData.bonusPointList[0];
            bonusUnusedInterSSSOlution = m_actScoreQuestData.bonusPointList[1];
        }

        // The add order must match AnimationID, since PlayAnimation jumps to indices 4, 5 and 6
        // directly.
        m_score.Point = m_actScoreQuestData.scoreAttackScore;
        m_animationList.Add(m_score);
        m_allCorrectBonus.Point = bonusAllCorrect;
        m_animationList.Add(m_allCorrectBonus);
        m_unUsedSSAnswerBonus.Point = bonusUnusedInterSSSOlution;
        m_animationList.Add(m_unUsedSSAnswerBonus);
        m_getPoint.Point = m_actScoreQuestData.getPoint;
        m_animationList.Add(m_getPoint);

        m_rewardIndex = 0;
        // Counting starts from the total before this quest: totalPoint 1200 with getPoint 300
        // starts at 900.
        m_totalPoint.CurrentPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
        // With rewards, the first segment runs toward the first reward's threshold but never past
        // the real total: prevPoint 500, nextPoint 1000 and total 1200 give NextPoint 1000.
        if(m_rewardList.Count > 0)
        {
            ScoreEventResultItemData currentRew = m_rewardList[m_rewardIndex];
            m_totalPoint.PointMin = currentRew.prevPoint;
            m_totalPoint.PointMax = currentRew.nextPoint;
            m_totalPoint.NextPoint = Mathf.Min(m_actScoreQuestData.totalPoint, m_totalPoint.PointMax);
            m_totalPoint.IsComplete = false;
        }
        else
        {
            // Without rewards there is a single segment from the previous total to the new total,
            // marked complete so no next reward is shown.
            m_totalPoint.PointMin = m_totalPoint.CurrentPoint;
            m_totalPoint.NextPoint = m_totalPoint.PointMax = m_actScoreQuestData.totalPoint;
            m_totalPoint.IsComplete = true;
        }
        m_animationList.Add(m_totalPoint);
        m_animationList.Add(m_itemGet);
        m_currentAnimation = 0;
        // Each animation's Initialize runs after all Point values are set; the get-point animation
        // sizes its digits from Point.
        for(int i = 0; i < m_animationList.Count; i++)
        {
            m_animationList[i].Initialize();
        }
    }

    /// <summary>
    /// 次の报酬物の更新処理
    /// </summary>
    private void UpdateNextRewordItem()
    {
        //表示領域异常 全てのポイント获得の報酬が表示済みの場合
        if (m_itemGet.Item == null || m_totalPoint.IsComplete || m_rewardIndex >= m_rewardList.Count)
        {
            // Hidden when there is no item panel, the final segment is running, or every reward
            // has been shown.
            m_nextRewardItemBG.gameObject.SetActive(false);
            return;
        }
      
        m_nextRewardItemBG.gameObject.SetActive(true);

        // Shows the reward at m_rewardIndex, the one the current total-point segment counts
        // toward.
        ScoreEventResultItemData nextRewardItemData = m_rewardList[m_rewardIndex];
        exAtlas atlas = m_nextRewardItemIcon.atlas;
        // The sprite is looked up by name, from the present type, in the icon's existing atlas.
        string iconName = Utils.GetRewardIconSpriteNameByPresentType((Consts.PRESENT_TYPE)nextRewardItemData.type);
        m_nextRewardItemIcon.SetSprite(atlas, atlas.GetIndexByName(iconName));
        m_nextRewardItemIcon.Commit();

        //角色だけは数量を表示しない
        if (nextRewardItemData.type == (int)Consts.PRESENT_TYPE.CARD)
        {
            // Cards show only the icon.
            m_nextRewardItemCount.gameObject.SetActive(false);
        }
        else
        {
            m_nextRewardItemCount.gameObject.SetActive(true);
            m_nextRewardItemCount.text = nextRewardItemData.itemCnt.ToString();
            m_nextRewardItemCount.Commit();
        }
    }

    /// <summary>
    /// 演出に使用付箋、AssetBundleの取得
    /// </summary>
    private void DownOpeningAssetBundle()
    {
        // 専用演出バンドルの取得
        if (ResourceManager.IsValid())
        {
            List<LoadCommand> loadRequestList = new List<LoadCommand>();
            // The bundle name is the quest's assetBundleName with an "eact_" prefix; Show rebuilds
            // the same key to look it up.
            string openingAssetBundleName = "eact_" + m_actScoreQuestData.assetBundleName;
            loadRequestList.Add(new LoadCommand(openingAssetBundleName, m_actScoreQuestData.assetBundleVer));

            ResourceManager.I.Load(loadRequestList,
                (Dictionary<string, ResourceHolder> loadedResourceList) =>
                {
                    // A null or empty result leaves m_openingEffectDict null, so Show opens the
                    // panel without an opening effect.
                    if (loadedResourceList != null && loadedResourceList.Count > 0)
                    {
                        m_openingEffectDict = loadedResourceList;
                    }
                    else
                    {
                        m_openingEffectDict = null;
                    }
                    //初期化完了のコールバックが登録済なら該当外部その他処理で実行 notifyはしない
                    if (m_onCompleteInitialize != null)
                    {
                        // With a caller callback, Show is not run here; Show is public for the
                        // caller to invoke after its own work.
                        m_onCompleteInitialize();   //例：推移画面のLoadingPanelの終了処理
                        m_onCompleteInitialize = null;  //コールバードは初期化後はやせばいが
                    }
                    //初期化完了のコールバックが登録されていない場合 素直に発火
                    else
                    {
                        Show();
                    }
                });
        }
        //ResourceManager自体が存在ていないので演出AssetBundleのダウンなしで初期化完了コールバック
        else if (m_onCompleteInitialize != null)
        {
            m_onCompleteInitialize();   //例：推移画面のLoadingPanelの終了処理
            m_onCompleteInitialize = null;  //コールバードは初期化後はやせばいが
        }
        //ResourceManager自体が存在ていないので演出AssetBundleのダウンなしで初期化完了コールバック未設定の場合 素直に発火
        else
        {
            // Without a ResourceManager no bundle is loaded, and the flow matches a load that
            // returned nothing.
            Show();
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show()
    {
        // 開始演出再生準備
        if (m_openingEffectDict != null)
        {
            string openingAssetBundleName = "eact_" + m_actScoreQuestData.assetBundleName;
            ResourceHolder holder;
            if (m_openingEffectDict.TryGetValue(openingAssetBundleName, out holder))
            {
                // A null holder opens the plain panel; returning here skips the fade-in at the
                // end, which this branch has already started.
                if (holder == null)
                {
                    m_bg.SetActive(true);   //背景表示許可
                    FaderManager.I.FadeIn_Master(null);  //フェードイン
                    OpenScorePanel();   //スコアパネルオープン開始
                    return;
                }
                else
                {
                    // Scans all descendants, inactive ones included, for three node names: "First"
                    // is the clip to play first, "Second" is held hidden until "First" ends, and
                    // "BG" means the effect brings its own background.
                    GameObject effectObject = Instantiate(holder.Resource) as GameObject;
                    Transform[] children = effectObject.GetComponentsInChildren<Transform>(true);
                    GameObject mainChild = null;
                    AnimationBundleController firstBundleCtrl = null;

                    foreach (Transform child in children)
                    {
                        string name = child.name;

                        //再生ノード1
                        if (name == "First")
                        {
                            firstBundleCtrl = child.gameObject.AddComponent<AnimationBundleController>();
                        }
                        //再生ノード2
                        else if (name == "Second")
                        {
                            mainChild = child.gameObject;
                            child.gameObject.SetActive(false);
                        }
                        //背景
                        else if (name == "BG")
                        {
                            m_bg.SetActive(false);
                        }
                    }

                    // Parented to this object at its origin with unit scale.
                    effectObject.transform.parent = transform;
                    effectObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                    effectObject.transform.localScale = Vector3.one;

                    if (firstBundleCtrl != null)
                    {
                        // The panel then opens from PlayStartAnimation once the effect has played.
                        StartCoroutine(PlayStartAnimation(firstBundleCtrl, mainChild));
                    }
                }
            }
        }
        else
        {
            m_bg.SetActive(true);   //背景表示許可
            OpenScorePanel();   //スコアパネルオープン開始
        }

        FaderManager.I.FadeIn_Master(null);  //フェードイン
    }

    private IEnumerator PlayStartAnimation(AnimationBundleController bundleCtrl, GameObject secondAnimationGameObject)
    {
        // Waits one second before starting the first clip, then polls each frame until its
        // completion callback sets the flag.
        yield return new WaitForSeconds(1f);
        bool isFirstEnd = false;

        bundleCtrl.Play(() => {
            isFirstEnd = true;
        });

        while (!isFirstEnd)
        {
            yield return 0;
        }

        // Without a "Second" node the panel opens straight after "First".
        if (secondAnimationGameObject == null)
        {
            OpenScorePanel();
            yield break;
        }
        secondAnimationGameObject.SetActive(true);
        Animation secondAnimation = secondAnimationGameObject.GetComponent<Animation>();
        // Reads the state of the object's default clip and opens the panel once it passes 90% of
        // its normalized time, e.g. 0.9 s into a 1 s clip, before the clip fully ends.
        AnimationState secondAnimationState = secondAnimation[(secondAnimation.clip as Object).name];
        while (secondAnimationState.normalizedTime < 0.9)
        {
            yield return 0;
        }

        OpenScorePanel();
        if (m_currentState != STATE.START)
        {
            OpenScorePanel();
        }

    }

    /// <summary>
    /// パネルオープン
    /// </summary>
    private void OpenScorePanel()
    {
        // m_root was scaled to zero height in Initialize; iTween grows it to full height in 0.4 s
        // and then sends OnStartComplete to this object.
        m_currentState = STATE.START;
        iTween.ScaleTo(m_root.gameObject,
            iTween.Hash("y", 1f, "time", 0.4f, "oncomplete", "OnStartComplete", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// スコアパネルオープン終了
    /// </summary>
    private void OnStartComplete()
    {
        // Raising m_isPlayStart makes the next Update call PlayAnimation, which starts the score
        // animation at index 0.
        m_currentState = STATE.MOVE_SCORE;
        m_allowSkip = true;
        m_isPlayStart = true;
    }
    /// <summary>
    /// アニメーション
    /// </summary>
    private void PlayAnimation()
    {
        //全演出終了していない場合
        if (m_currentAnimation < m_animationList.Count)
        {
            // Called once per completion: the first call for an unfinished animation starts it,
            // and the next call, after its callback, finds IsEnd set and moves on.
            IEventResultAnimation ani = m_animationList[m_currentAnimation];

            //アニメーションが終了していなければ再生
            if (!ani.IsEnd)
            {
                ani.Play(OnCompleteAnimation);
            }
            //アニメーションが終了していたら次のアニメーションへ移行
            else
            {
                switch ((AnimationID)m_currentAnimation)
                {
                    //累计ポイント後
                    case AnimationID.TotalPoint:
                        // The total-point and item-get animations form a loop. If the count
                        // reached the current reward's nextPoint, that reward is loaded into the
                        // item panel and index 5 plays; otherwise index 6 ends the sequence.
                        if (m_actScoreQuestData.totalPoint >= m_totalPoint.CurrentPoint)
                        {
                            // Worked case: rewards 0→1000 and 1000→2000, total 1500, getPoint 700.
                            // Counting starts at 800 toward 1000; if CurrentPoint then reads 1000,
                            // reward 0 is shown. The next segment runs from 1000 toward 1500, and
                            // since 1500 is below 2000 the sequence ends.
                            if (m_rewardIndex < m_rewardList.Count && m_totalPoint.CurrentPoint >= m_rewardList[m_rewardIndex].nextPoint)
                            {
                                m_itemGet.Initialize();
                                m_itemGet.Item.Reset();
                                // The item panel shows a single reward, the one just reached.
                                m_itemGet.Item.ItemDataList.Clear();
                                m_itemGet.Item.ItemDataList.Add(this.m_rewardList[this.m_rewardIndex]);
                                this.m_currentAnimation = 5;
                            }
                            else
                            {
                                this.m_currentAnimation = 6;
                            }
                        }
                        else
                        {
                            this.m_currentAnimation = 6;
                        }
                        break;

                    //獲得アイテム後
                    case AnimationID.ItemGet:
                        {
                            // After a reward, the next segment starts at the next reward's
                            // prevPoint; past the last reward, the final segment runs from the
                            // current count up to the total and is marked complete.
                            m_rewardIndex++;
                            if (m_rewardIndex < m_rewardList.Count)
                            {
                                ScoreEventResultItemData currentRew = m_rewardList[m_rewardIndex];
                                m_totalPoint.CurrentPoint = m_totalPoint.PointMin = currentRew.prevPoint;
                                m_totalPoint.PointMax = currentRew.nextPoint;
                                m_totalPoint.NextPoint = Mathf.Min(m_actScoreQuestData.totalPoint, m_totalPoint.PointMax);
                            }
                            else
                            {
                                m_totalPoint.PointMin = m_totalPoint.CurrentPoint;
                                m_totalPoint.NextPoint = m_totalPoint.PointMax = m_actScoreQuestData.totalPoint;
                                m_totalPoint.IsComplete = true;
                            }
                            // The total-point animation is re-initialised with the new range
                            // before index 4 replays it.
                            m_totalPoint.Initialize();

                            //次の报酬物の更新
                            UpdateNextRewordItem();
                            this.m_currentAnimation = 4;
                        }
                        break;

                    //上記演出以外はインデックスを加算
                    default:
                        // Score, bonuses and get-point advance in order, so index 4 follows 3.
                        m_currentAnimation++;
                        break;
                }

                //全演出終了していない場合
                if (m_currentAnimation < m_animationList.Count)
                {
                    // Starts the next animation directly; its completion callback brings control
                    // back here through Update.
                    m_animationList[m_currentAnimation].Play(OnCompleteAnimation);
                }
                //全演出終了
                else
                {
                    //一斉スキップボタン非表示
                    m_allSkipButton.SetActive(false);

                    //ダイアログは破棄
                    DialogManager.I.DestroyAll();

                    // Once all animations have ended, OK and retry are accepted.
                    m_isAllowExit = true;
                }
            }
        }
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    private void OnCompleteAnimation()
    {
        // Only sets a flag, so PlayAnimation runs from the next Update rather than inside the
        // animation's own callback.
        m_isPlayStart = true;
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        //演出再生可能フラグがオンだったら再生
        if (m_isPlayStart)
        {
            PlayAnimation();

            m_isPlayStart = false;
        }
    }

    /// <summary>
    /// 一斉スキップボタンのポップアップを開く
    /// </summary>
    private void OpenAllSkipDialog()
    {
        /***** ダイアログ生成 *****/
        /* ダイアログプレハブ作成 */
        UnityEngine.Object dialog_prefab = Resources.Load("Prefabs/System/Dialog");
        Instantiate(dialog_prefab);

        /* ダイアログセットアップ */
        DialogManager.I.SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("SKIP_MENU_HEAD"), GameString.GetString("SKIP_MENU_STR2"));
        // A result of 1 is the yes button; any other result leaves the sequence running.
        DialogManager.I.SetOnCloseCompleteDelegate(
            (int result) =>
            {
                //はい
                if (result == 1)
                {
                    //一斉スキップボタン非表示
                    m_allSkipButton.SetActive(false);

                    switch ((AnimationID)m_currentAnimation)
                    {
                        //累计ポイントスキップ
                        case AnimationID.TotalPoint:
                        //アイテム取得スキップ
                        case AnimationID.ItemGet:
                            // Jumps to the end (index 6), allows exit and puts both point
                            // animations in their final state. onSkipPressed opens this dialog
                            // only when at least one reward exists, so the last-index lookup is in
                            // range.
                            m_currentAnimation = 6;
                            m_isAllowExit = true;
                            m_rewardIndex = m_rewardList.Count - 1;
                            ScoreEventResultItemData rew = m_rewardList[m_rewardIndex];
                            // The last reward's bar stays in use only when the total has not
                            // passed its nextPoint; it then shows that reward's range filled to
                            // the total.
                            if (m_actScoreQuestData.totalPoint > rew.nextPoint)
                            {
                                m_totalPoint.IsComplete = true;
                            }
                            else
                            {
                                m_totalPoint.IsComplete = false;
                                m_totalPoint.PointMin = rew.prevPoint;
                                m_totalPoint.PointMax = rew.nextPoint;
                            }
                            m_totalPoint.CurrentPoint = m_totalPoint.NextPoint = m_actScoreQuestData.totalPoint;
                            m_totalPoint.Initialize();
                            m_itemGet.Initialize();
                            m_totalPoint.Skip();
                            m_itemGet.Skip();
                            // When IsComplete is set, this hides the next-reward display.
                            UpdateNextRewordItem();
                            break;
                    }
                }
            }
        );
    }

    /// <summary>
    /// OKボタンを押した
    /// </summary>
    private void OnOKPressed(EX2D_Button button)
    {
        //入力制限 演出スキップ受付
        if (!m_isAllowExit)
        {
            // OK is ignored until every animation has finished or the all-skip was confirmed.
            return;
        }

        // リザルト終了処理
        if (ResultManager.IsValid()) ResultManager.I.shownScoreDialog();
    }
    /// <summary>
    /// 破棄
    /// </summary>
    private void OnDestroy()
    {
        // 演出用データの破棄
        if (m_openingEffectDict != null)
        {
            // Disposes every loaded holder when this object is destroyed, including the one the
            // opening effect was built from.
            foreach(ResourceHolder holder in m_openingEffectDict.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
            m_openingEffectDict.Clear();
            m_openingEffectDict = null;
        }
    }

    private void onSkipPressed(EX2D_Button button)
    {
        //スキップ不許可 演出再生中
        if (!m_allowSkip || m_isPlayStart) {
            return;
        }
        //終了しているか
        bool isEnd = false;
        bool isPlaySkip = false;
        //表示スキップ演出か 合適なアニメーション中 加えて報酬がある場合 累計ポイントから報酬リスト個数分シフトしている場合 終了
        switch ((AnimationID)m_currentAnimation)
        {                        
            // On the total-point animation, only this animation is skipped when there are no
            // rewards or the current reward is out of reach of the total; when a reward would be
            // earned, the all-skip dialog is offered instead.
            case AnimationID.TotalPoint:
                if (m_rewardList.Count == 0)
                {
                    isPlaySkip = true;
                    break;
                }
                if (m_rewardIndex < m_rewardList.Count)
                {
                    if (m_actScoreQuestData.totalPoint < m_rewardList[m_rewardIndex].nextPoint)
                    {
                        isPlaySkip = true;
                        break;
                    }
                }
                isEnd = true;
                break;
            //アイテム取得
            case AnimationID.ItemGet:
                // During item-get, the all-skip dialog is offered.
                isEnd = true;
                break;
            //最大値
            case AnimationID.Max:
                // Max means the sequence has ended, so there is nothing to skip.
                break;
            //それ以外ならスキップ演出再生
            default:
                // Score, bonus and get-point animations are skipped one at a time.
                isPlaySkip = true;
                break;
        }

        if (isEnd)
        {
            //一斉スキップ許可
            if (DialogManager.GetInstance())
            {
                // Offered only when a DialogManager instance exists.
                OpenAllSkipDialog();
            }            
        }
        else if(isPlaySkip && m_currentAnimation < m_animationList.Count)
        {
            // Skips only the current animation.
            m_animationList[m_currentAnimation].Skip();
        }
    }

    private void OnRetryButtonPressed(EX2D_Button button)
    {
        //入力制限 演出スキップ受付
        if (!m_isAllowExit)
        {
            return;
        }

        // The retry dialog is placed as a child of this screen at z -200 and asked to start its
        // request.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));

        RetryDialog dialog = obj.GetComponent<RetryDialog>();
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
        dialog.Request();
    }
}
