/*
 * Shows a paged grid of picture-book cards fetched from the server, with paging by arrow,
 * first/last buttons, a page-number dialog and horizontal swipes. preLoad requests the card list;
 * completeLoadList computes the page count, starts page 0 icon downloads and fills the left grid,
 * and onFadeInComplete then shows any earned reward dialogs one after another. Two icon containers
 * share the paging: the left one shows the current page while the right one is filled with the
 * target page and slid in, after which the left is refilled and both snap back. m_buttonLock
 * blocks input while loads, slides, the reward menu or the card detail view are in progress.
 * Tapping a collected card loads its large images and opens a detail view that can step to
 * neighbouring collected cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PictBookCardList : IPictBookScene
{
    //-----------------------------------------
    // メンバ変数
    //-----------------------------------------
    private static readonly float ICON_OFFSET_X = 90;
    /// <summary>
    /// Vertical spacing is negative, so each later row is placed lower in local space than the one
    /// before it.
    /// </summary>
    private static readonly float ICON_OFFSET_Y = -104;
    /// <summary>
    /// Duration in seconds of the linear slide in moveCardIconList; both containers use it, so they
    /// start and end together.
    /// </summary>
    private static readonly float ICON_MOVE_TIME = 0.2f;

    /// <summary>
    /// Used twice: as the horizontal distance a release must exceed to count as a swipe, and as the
    /// maximum press-to-release distance for a tap on an icon.
    /// </summary>
    private static readonly float SWIPE_LENGTH = 40;
    /// <summary>
    /// ICON_WIDTH * ICON_HEIGHT sets how many icons each container holds and the card offset per
    /// page; it must stay equal to ICON_PAGE_MAX, which texture loading and release use for the
    /// same page slicing (25 in both by default).
    /// </summary>
    protected int ICON_WIDTH = 5;
    protected int ICON_HEIGHT = 5;
    /// <summary>
    /// Cards per page when slicing m_cardList for texture download, per-texture mapping and texture
    /// release.
    /// </summary>
    protected int ICON_PAGE_MAX = 25;

    /// <summary>
    /// Local z given to the card detail view so it is placed in depth relative to the rest of this
    /// scene.
    /// </summary>
    protected float CARD_STATUS_VIEW_Z = -400;

    /// <summary>
    /// Holds the icons of the page on screen; after each slide it is refilled with the new page and
    /// put back at m_arrivePos.
    /// </summary>
    [SerializeField] protected UnityEngine.GameObject m_iconCtrlLeft;           //アイコンの表示オブジェクト
    /// <summary>
    /// Holds the incoming page during a slide and waits at m_leaveRightPos otherwise.
    /// </summary>
    [SerializeField] protected UnityEngine.GameObject m_iconCtrlRight;          //アイコンの表示オブジェクト
    [SerializeField] protected UnityEngine.GameObject m_arrowRight;             //右矢印
    [SerializeField] protected UnityEngine.GameObject m_arrowLeft;              //左矢印
    [SerializeField] protected UnityEngine.GameObject m_moveTop;                //先頭ページへ
    [SerializeField] protected UnityEngine.GameObject m_moveLast;               //最後ページへ
    [SerializeField] protected EX2D_Button m_swipeCtrl;

    [SerializeField] protected exSpriteFont m_pageText;                 //現在のページ数
    [SerializeField] protected exSpriteFont m_maxCardText;              //カード最大数
    [SerializeField] protected exSpriteFont m_getCardText;              //現在の所持カード


    /// <summary>
    /// Local origin of the top-left icon inside each container; columns step by ICON_OFFSET_X and
    /// rows by ICON_OFFSET_Y from here.
    /// </summary>
    protected float ICON_START_X;
    protected float ICON_START_Y;
    /// <summary>
    /// Local z for the page-number dialog created in BootChangePage.
    /// </summary>
    protected float m_bootChangePageZ = -430;

    /// <summary>
    /// Whole picture book in display order, collected and uncollected; a page is the slice starting
    /// at page * 25, and smallTexture of each entry is filled and cleared per page.
    /// </summary>
    private List<PictBookCardData> m_cardList;                              //カードリスト
    /// <summary>
    /// Rewards newly earned at list load; each one gets its own dialog in openRewardDialog.
    /// </summary>
    private List<PictBookRewardData> m_rewardList;                           //コンプリート報酬リスト
    private int m_cardCount;
    /// <summary>
    /// Index into m_rewardList of the reward dialog currently shown; starts at 0 and advances on
    /// each close.
    /// </summary>
    private int m_rewardNo;

    /// <summary>
    /// Icons in m_iconCtrlLeft, in row-major order, so index i is the i-th card of the page shown.
    /// </summary>
    private List<UnityEngine.GameObject> m_leftIconObj = new List<UnityEngine.GameObject>();       //左位置に配置するオブジェクトリスト
    private List<UnityEngine.GameObject> m_rightIconObj = new List<UnityEngine.GameObject>();      //右位置に配置するオブジェクトリスト

    /// <summary>
    /// Set by setPageData to the page shown before the current one; movePage frees that page's
    /// textures.
    /// </summary>
    private int m_prevPage;                     //1つ前のページ

    private int m_curPage;                      //現在のページ

    private int m_maxPage;                      //ページの最大値

    private int m_nextPage;                     //遷移先のページ

    /// <summary>
    /// Page whose textures are downloading; completeSingleTexture uses it to map arrivals to slots
    /// and completeLoadTexture uses it on retry.
    /// </summary>
    private int m_loadPageNo;                   //ロードしたページ番号

    /// <summary>
    /// Card id shown in the detail view; the next/prev handlers start from it.
    /// </summary>
    private int m_viewCardID;                   //カード詳細で表示中のID
    /// <summary>
    /// Large textures of the detail view; kept until the next detail open so they can then be
    /// dropped before unloading unused assets.
    /// </summary>
    private UnityEngine.Texture2D[] m_viewTexture;    //表示中テクスチャ

    /// <summary>
    /// While true, page buttons, swipes, icon detail and reward menu are ignored.
    /// </summary>
    private bool m_buttonLock;                  //ボタン入力を受け付けないフラグ

    protected UnityEngine.GameObject m_statusObj;                  //カードステータス

    private PictBookCardList.SortType m_sortType;           //ソート方法

    /// <summary>
    /// Callback run once when every texture of m_loadPageNo has arrived; kept for retry after a
    /// failure.
    /// </summary>
    private System.Action m_loadTextureAction;              //テクスチャ読み込みの後アクション

    /// <summary>
    /// Rest position of the visible container, taken from the left container at initialize.
    /// </summary>
    private UnityEngine.Vector3 m_arrivePos;                              //ずらした時の到着座標
    /// <summary>
    /// Off-screen spot on the left, mirrored from the right one about m_arrivePos.
    /// </summary>
    private UnityEngine.Vector3 m_leaveLeftPos;                           //左位置が移動する時の遠い方
    private UnityEngine.Vector3 m_leaveRightPos;                          //右位置が移動する時の遠い方

    /// <summary>
    /// True between an icon press and its release; OnReleasedSwipe only checks direction when set.
    /// </summary>
    private bool m_isSwipe;                                 //スワイプ中かどうか
    /// <summary>
    /// Set on a short release over the same card; the icons read it through isIconPressed.
    /// </summary>
    private bool m_iconTouch;                               //アイコンにタッチしているかどうか

    /// <summary>
    /// Touch position of the last press, compared with the release position for both swipe
    /// direction and tap distance.
    /// </summary>
    private UnityEngine.Vector3 m_swipePressPos;                          //スワイプしたポジション

    /// <summary>
    /// Card id under the last press; a tap counts only if the release is on the same card.
    /// </summary>
    private int m_pressID;                                  //アイコンを押下したカードID
    //------------------------------------
    // 報酬画面で必要なメンバ変数
    //------------------------------------
    private List<AbstractRewardWindow.RewardData> m_rewardDataList = new List<AbstractRewardWindow.RewardData>();   //報酬リスト
    /// <summary>
    /// Achieved rewards, split from m_rewardDataList in its order by decompRewardList.
    /// </summary>
    private List<AbstractRewardWindow.RewardData> m_rewardCompList = new List<AbstractRewardWindow.RewardData>();   //達成報酬リスト
    /// <summary>
    /// Unachieved rewards; the first 20 with card data have their icons loaded by
    /// loadTopRewardTexture.
    /// </summary>
    private List<AbstractRewardWindow.RewardData> m_rewardIncompList = new List<AbstractRewardWindow.RewardData>(); //未達成報酬リスト
    /// <summary>
    /// Callback run once after the reward list and its textures have loaded, kept so a retry can
    /// reuse it.
    /// </summary>
    private Action m_loadRewardAction;
    /// <summary>
    /// Icons for unachieved rewards that carry card data, in the order of m_rewardIncompList with
    /// entries lacking card data skipped, or null when none were requested.
    /// </summary>
    private Texture2D[] m_topRewardTexList;

    /// <summary>
    /// Returns the live list, not a copy, so changes made by a caller show up in this scene.
    /// </summary>
    public List<PictBookCardData> Debug_getCardList(){ return m_cardList;}
    //---------------------------------------------------
    // virtual
    //---------------------------------------------------
    protected virtual bool IsPlayVoice
    {
        // Passed to SetupInfo when opening the card detail view; subclasses can override it.
        get { return true; }
    }

    /// <summary>
    /// カード詳細のALLボタンを強制的に表示するか
    /// </summary>
    /// <value><c>true</c> if is force detail active; otherwise, <c>false</c>.</value>
    protected virtual bool IsForceDetailActive
    {
        // Passed as the last argument to cardStatusView.Setup in viewCardStatus.
        get { return false; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void initialize()
    {
        //移動する時の位置関連を計算
        m_arrivePos = m_iconCtrlLeft.transform.localPosition;
        // The left container's start point is the on-screen spot and the right one's start point
        // is the off-screen spot to the right; the left off-screen spot is their mirror, e.g.
        // arrive x 0 and right x 600 give left x -600.
        m_leaveRightPos = m_iconCtrlRight.transform.localPosition;
        // Uses the right container's z so both off-screen positions share one depth.
        m_leaveLeftPos = new Vector3(m_arrivePos.x - m_leaveRightPos.x, m_arrivePos.y, m_leaveRightPos.z);

        //アイコン生成
        for (int y = 0; y < ICON_HEIGHT; y++)
        {
            // Builds one icon per cell in each container, row by row, so list index = y *
            // ICON_WIDTH + x in both lists.
            for (int x = 0; x < ICON_WIDTH; x++)
            {
                // Each pass makes two icons so the incoming page can be drawn fully while the
                // current page is still visible.
                var obj1 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));
                var obj2 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));

                // Parent is set before the position so the position is read as local to the
                // container.
                obj1.transform.parent = m_iconCtrlLeft.transform;
                obj1.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * x, ICON_START_Y + ICON_OFFSET_Y * y, -1);
                obj1.transform.localScale = UnityEngine.Vector3.one;

                obj2.transform.parent = m_iconCtrlRight.transform;
                obj2.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * x, ICON_START_Y + ICON_OFFSET_Y * y, -1);
                obj2.transform.localScale = UnityEngine.Vector3.one;

                m_leftIconObj.Add(obj1);
                m_rightIconObj.Add(obj2);
            }
        }
        // m_maxPage and m_cardList are still unset here, so this only sets the page fields;
        // completeLoadList calls it again with real data.
        setPageData(0);
    }

    /// <summary>
    /// ロード
    /// </summary>
    public override void preLoad()
    {
        // Marks the scene as loading until firstLoadFinish or onListMoveComplete sets it back to
        // idle.
        m_loadState = LoadState.LOADING;
        reqLoadCardList();
    }

    /// <summary>
    /// 表示が始まった時のコールバック
    /// </summary>
    public override void onFadeInComplete()
    {
        // Relies on completeLoadList having set m_rewardList before the fade-in ends; with any
        // rewards the first dialog opens and the rest follow on close.
        if (m_rewardList.Count > 0)
        {
            openRewardDialog();
        }
        // Releases the lock set by reqLoadCardList.
        m_buttonLock = false;
    }

    /// <summary>
    /// アイコン表示変更
    /// </summary>
    /// <param name="isDisp"></param>
    private void setDispIcon(bool isDisp)
    {
        // Given to the reward menu so it can hide and show both icon grids.
        m_iconCtrlLeft.SetActive(isDisp);
        m_iconCtrlRight.SetActive(isDisp);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// ページ移動
    /// </summary>
    /// <param name="nextPage"></param>
    private void movePage(int curPage, int nextPage)
    {
        // Selecting the page already shown does nothing and leaves the lock untouched.
        if (curPage == nextPage)
        {
            return;
        }

        // Stays locked until onListMoveComplete, so a second page move cannot start during the
        // slide.
        m_buttonLock = true;
        m_nextPage = nextPage;

        // After list load both fields are 0, so the first move frees nothing; later moves drop the
        // textures of the page shown before the current one, and the current page's textures stay
        // while its icons are on screen during the slide.
        if (m_curPage != m_prevPage)            //初回以外は解放
        {
            releaseOldTexture(m_prevPage);
            //----------------------------------------
            //HoldBox対応
            var atlasManager = EL_Singleton<AtlasBundleManager>.GetInstance();
            if(atlasManager != null) atlasManager.DestroyAtlasTextureHavingNoReferenceCount();
            //----------------------------------------
            Resources.UnloadUnusedAssets();
        }
        // New page textures are loaded only after the slide, in onListMoveComplete.
        moveCardIconList();
    }

    /// <summary>
    /// ページデータを設定
    /// </summary>
    /// <param name="pageNo"></param>
    private void setPageData(int pageNo)
    {
        // Shifting the current page into m_prevPage is what lets movePage know which page to free.
        m_prevPage = m_curPage;
        m_curPage = pageNo;

        // Shown 1-based, e.g. index 0 of 3 pages reads "1/3".
        m_pageText.text = (m_curPage + 1).ToString() + "/" + m_maxPage.ToString();

        // The back arrow and jump-to-first show only past page 0; next and jump-to-last only
        // before the last page, so on a single page all four are hidden.
        m_arrowLeft.SetActive(m_curPage > 0);
        m_arrowRight.SetActive(m_curPage < m_maxPage - 1);
        m_moveTop.SetActive(m_curPage > 0);
        m_moveLast.SetActive(m_curPage < m_maxPage - 1);
    }

    /// <summary>
    /// リストのアイコンを移動
    /// </summary>
    private void moveCardIconList()
    {
        // The left container always slides out and the right one always slides in; only the sides
        // change with direction.
        UnityEngine.GameObject move = m_iconCtrlLeft;
        UnityEngine.GameObject wait = m_iconCtrlRight;
        UnityEngine.Vector3 leaveVec;

        // Moving forward, the new page comes in from the right and the old one leaves left; moving
        // back, the new page waits on the left and the old one leaves right.
        if (m_curPage < m_nextPage)
        {
            wait.transform.localPosition = m_leaveRightPos;
            leaveVec = m_leaveLeftPos;
        }
        else
        {
            wait.transform.localPosition = m_leaveLeftPos;
            leaveVec = m_leaveRightPos;
        }

        // Fills the incoming icons with the target page's card data; textures not yet downloaded
        // are passed as they stand in smallTexture.
        updateIconObject(m_rightIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT));
        move.transform.localPosition = m_arrivePos;
        // Only x is tweened, so y and z stay as set above.
        iTween.MoveTo(move, iTween.Hash("x", leaveVec.x, "islocal", true, "time", ICON_MOVE_TIME, "easeType", iTween.EaseType.linear));
        // Only this tween has a completion callback; both share the same time, so the swap happens
        // when both have stopped.
        iTween.MoveTo(wait, iTween.Hash("x", m_arrivePos.x, "islocal", true, "time", ICON_MOVE_TIME, "oncomplete", "onListMoveComplete", "oncompletetarget", this.gameObject, "easeType", iTween.EaseType.linear));
    }

    /// <summary>
    /// リストが動いた時のコールバック
    /// </summary>
    private void onListMoveComplete()
    {
        // Copies the new page into the left icons and puts it back on screen, so the left
        // container shows the page again and the right one is reset off to the right for the next
        // move.
        updateIconObject(m_leftIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT));
        m_iconCtrlLeft.transform.localPosition = m_arrivePos;
        m_iconCtrlRight.transform.localPosition = m_leaveRightPos;
        setPageData(m_nextPage);
        // Downloads the new page's icons; each arrival is placed into the left icons by
        // completeSingleTexture.
        loadCardTexture(m_nextPage, null);
        m_buttonLock = false;
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// カードリストロードをリクエスト
    /// </summary>
    private void reqLoadCardList()
    {
        // Kept locked until onFadeInComplete.
        m_buttonLock = true;
        loadCardList();
    }

    /// <summary>
    /// カードリストロード実行
    /// </summary>
    private void loadCardList()
    {
        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        // completeLoadList receives the result; a negative result is treated as an error.
        networkRequestManager.requestPictBookCardList(completeLoadList);
    }

    /// <summary>
    /// リストロードコールバック
    /// </summary>
    /// <param name="cardData"></param>
    protected void completeLoadList(int result, int cardCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
    {
        // On failure the error dialog either leaves to the fatal scene or repeats the request with
        // the same callback.
        if (result < 0)
        {
            networkFatalError(result, delegate()
            {
                loadCardList();
            });
        }
        else
        {
            //所持数
            m_cardCount = cardCount;
            //カードIDリストを設定
            m_cardList = cardList;
            //報酬リストを設定
            m_rewardList = rewardList;
            //カードの最大数
            m_maxCardText.text = m_cardList.Count.ToString();
            //所持数を更新
            m_getCardText.text = m_cardCount.ToString();
            //ページ数を計算
            m_maxPage = ((m_cardList.Count - 1) / (ICON_WIDTH * ICON_HEIGHT)) + 1;
            //最初のページ
            setPageData(0);
            //0ページのテクスチャロード
            loadCardTexture(0, firstLoadFinish);
            //--------------------------------
            //アチーブチェック（カード収集数）
            //--------------------------------
            AchievementManager achievementManager = EL_Singleton<AchievementManager>.GetInstance();
            // Reports the owned count from the server, not the number of collected entries in the
            // list.
            achievementManager.UnlockPictBookAchievement(cardCount);
        }
    }

    /// <summary>
    /// カード画像をロード
    /// </summary>
    /// <param name="cardList"></param>
    private void loadCardTexture(int pageNo, System.Action _action)
    {
        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();

        List<string> cardUrlList = new List<string>(ICON_PAGE_MAX);
        // Page 0 starts at card 0, page 1 at card 25.
        int startIndex = pageNo * ICON_PAGE_MAX;

        // Stored before the request so both callbacks and any retry know which page and action
        // apply.
        m_loadPageNo = pageNo;
        m_loadTextureAction = _action;

        for(int i = 0;i < ICON_PAGE_MAX;++i){
            if (startIndex + i >= m_cardList.Count) break;
            PictBookCardData _data = m_cardList[startIndex + i];
            // Uncollected cards get no download, so the request array holds only collected cards
            // in page order.
            if ( !_data.collectStatus ) continue;
            cardUrlList.Add(Utils.GetCardIconPath(_data.smallImg));
        }

        // With nothing to download, the finish path is called directly so the action, such as
        // firstLoadFinish, still runs.
        if (cardUrlList.Count > 0)
        {
            networkRequestManager.requestImagesByPathSuccessively(cardUrlList.ToArray(), completeLoadTexture, completeSingleTexture);
        }
        else
        {
            completeLoadTexture(0, null);
        }
    }

    /// <summary>
    /// 1枚ロードが完了したタイミングで呼び出されるコールバック
    /// </summary>
    /// <param name="index"></param>
    /// <param name="tex"></param>
    private void completeSingleTexture(int index, Texture2D tex)
    {

        // Arrival index counts collected cards only, so it is mapped back to a slot by recounting
        // them, e.g. on page 1 with card 25 uncollected and card 26 collected, index 0 lands in
        // slot 1.
        int startIndex = m_loadPageNo * ICON_PAGE_MAX;
        int indexCount = 0;
        for (int i = 0; i < ICON_PAGE_MAX; i++)
        {
            if (startIndex + i < m_cardList.Count && m_cardList[startIndex + i].collectStatus)
            {
                if (indexCount == index)
                {
                    // The texture is stored on the card data as well, so a later updateIconObject
                    // redraws it and releaseOldTexture can clear it.
                    m_cardList[startIndex + i].smallTexture = tex;
                    // Writes into the left icons, which show m_loadPageNo once any slide has
                    // completed.
                    PictBookCardIcon icon = (PictBookCardIcon)m_leftIconObj[i].GetComponent(typeof(PictBookCardIcon));
                    PictBookCardData d = m_cardList[startIndex + i];
                    icon.setCard(d.collectID, d.cardId, d.smallTexture, d.attr, d.GetSubAttribute(), d.race != 0, (Consts.RARITY)d.rarity);
                    break;
                }
                indexCount++;
            }
        }

    }

    /// <summary>
    /// 全ての画像をロード完了
    /// </summary>
    /// <param name="result"></param>
    /// <param name="texList"></param>
    private void completeLoadTexture(int result, Texture2D[] texList)
    {
        // Retry reloads the same page with the same pending action.
        if (result < 0)
        {
            networkFatalError(result, delegate()
            {
                loadCardTexture(m_loadPageNo, m_loadTextureAction);
            });
        }
        else
        {
            // The action is cleared after running so it fires once per load.
            if (m_loadTextureAction != null)
            {
                m_loadTextureAction();
                m_loadTextureAction = null;
            }
        }
    }

    /// <summary>
    /// 1つ前のテクスチャを解放
    /// </summary>
    /// <param name="releasePageNo"></param>
    private void releaseOldTexture(int releasePageNo)
    {
        // Only collected entries ever receive a texture, so only those are cleared; the loop stops
        // at the end of the list on a short last page.
        int startIndex = releasePageNo * ICON_PAGE_MAX;
        for (int i = 0; i < ICON_PAGE_MAX; i++)
        {
            if (startIndex + i < m_cardList.Count)
            {
                PictBookCardData list = m_cardList[startIndex + i];

                if (list.collectStatus)
                {
                    list.smallTexture = null;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// 報酬データのリストをロード
    /// </summary>
    private void loadRewardData(System.Action _act)
    {
        // Saved so a retry from the error dialog reruns with the same follow-up.
        m_loadRewardAction = _act;
        //通信で最新のデータを取ってくる
        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        networkRequestManager.requestPictBookReward(loadRewardDataComplete);
    }

    /// <summary>
    /// 報酬データのリストをロード完了
    /// </summary>
    /// <param name="rewardList"></param>
    private void loadRewardDataComplete(int result, List<PictBookRewardData> rewardList)
    {
        if (result < 0)
        {
            // Here choice 1 retries; any other choice unlocks the buttons and shows no menu.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetErrDialogType.RETRY_CLOSE, result, delegate(int _result)
            {
                if (_result == 1)
                {
                    loadRewardData(m_loadRewardAction);
                }
                else
                {
                    m_buttonLock = false;
                }
            });
        }
        else
        {
            //達成/未達成でリストを分ける
            m_rewardDataList.Clear();
            // Copies each server entry into the reward window's data shape, keeping server order.
            for (int i = 0; i < rewardList.Count; i++)
            {
                AbstractRewardWindow.RewardData rewardData = new AbstractRewardWindow.RewardData();
                rewardData.m_cardData = rewardList[i].cardData;
                rewardData.m_isAchieve = rewardList[i].isGetReward;
                rewardData.m_rewardNum = rewardList[i].cardCount;
                rewardData.m_rewardMainText = rewardList[i].mainText;
                // Sub text is always empty in this screen.
                rewardData.m_rewardSubText = string.Empty;
                rewardData.m_type = rewardList[i].getRewardType();
                m_rewardDataList.Add(rewardData);
            }
            decompRewardList();
            //表示に必要な分のテクスチャを読み込み
            loadTopRewardTexture();
        }
    }

    /// <summary>
    /// 報酬リストを達成/未達成に分ける
    /// </summary>
    private void decompRewardList()
    {
        // Both lists are cleared first, so reopening the menu does not duplicate entries.
        m_rewardCompList.Clear();
        m_rewardIncompList.Clear();
        foreach (AbstractRewardWindow.RewardData rewardData in m_rewardDataList)
        {
            if (rewardData.m_isAchieve)
            {
                m_rewardCompList.Add(rewardData);
                continue;
            }
            else
            {
                m_rewardIncompList.Add(rewardData);
                continue;
            }
        }
    }

    /// <summary>
    /// 未達成報酬のカードテクスチャをロード
    /// </summary>
    /// <param name="list"></param>
    private void loadTopRewardTexture()
    {
        List<string> cardUrlList = new List<string>();
        // At most the first 20 unachieved rewards are checked, and only those with card data add a
        // URL.
        for (int i = 0; i < 20 && i < m_rewardIncompList.Count; i++)
        {
            //○○枚報酬は描画不要
            if (m_rewardIncompList[i].m_cardData != null)
            {
                cardUrlList.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
            }
        }

        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        if (cardUrlList.Count > 0)
        {
            networkRequestManager.requestImagesByPath(cardUrlList, loadTopRewardTextureComplete);
        }
        else
        {
            // With no card rewards the finish path runs directly with a null list, so the menu
            // still opens.
            loadTopRewardTextureComplete(0, null);
        }
    }

    /// <summary>
    /// 未達成報酬のカードテクスチャをロード完了
    /// </summary>
    /// <param name="result"></param>
    /// <param name="texList"></param>
    private void loadTopRewardTextureComplete(int result, Texture2D[] texList)
    {
        if (result < 0)
        {
            // Choice 1 retries the texture load alone; otherwise the buttons unlock.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetErrDialogType.RETRY_CLOSE, result, delegate(int _result)
            {
                if (_result == 1)
                {
                    loadTopRewardTexture();
                }
                else
                {
                    m_buttonLock = false;
                }
            });
        }
        else
        {
            m_topRewardTexList = texList;
            if (m_loadRewardAction != null)
            {
                // For the reward button this is bootRewardDialog, run once and then cleared.
                m_loadRewardAction();
                m_loadRewardAction = null;
            }
        }
    }

    /// <summary>
    /// 初回ロード完了
    /// </summary>
    protected virtual void firstLoadFinish()
    {
        // By now page 0 textures are stored on the card data, so the grid draws complete icons
        // from card 0.
        updateIconObject(m_leftIconObj, 0);
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// 報酬ダイアログを表示
    /// </summary>
    /// <param name="object"></param>
    private void openRewardDialog()
    {
        // Title and message fill the localized templates with the reward's card count and main
        // text.
        string titleString = string.Format(GameString.GetString("COLLECT_REWARD_TITLE"), m_rewardList[m_rewardNo].cardCount);
        string messageString = string.Format(GameString.GetString("COLLECT_REWARD_MESSAGE"), m_rewardList[m_rewardNo].mainText);
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, titleString, messageString);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // On each close the index advances and the next reward dialog opens, until all of
        // m_rewardList have been shown.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
        {
            m_rewardNo++;
            if (m_rewardNo < m_rewardList.Count)
            {
                openRewardDialog();
            }
        });
		// A sound effect and a particle effect play with each reward dialog.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
    }

    /// <summary>
    /// 報酬ダイアログを起動
    /// </summary>
    private void bootRewardDialog()
    {
        // Created as a child of this scene at z -360 and destroyed by its own close callback.
        var obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardMenu"));
        obj.transform.parent = base.gameObject.transform;
        obj.transform.localPosition = new Vector3(0, 0, -360);
        obj.transform.localScale = UnityEngine.Vector3.one;
        PictBookReward rewardObj = (PictBookReward)obj.GetComponent(typeof(PictBookReward));
        // Receives the owned count, unachieved-reward icons and both reward lists prepared by the
        // earlier loads.
        rewardObj.initialize(m_cardCount, m_topRewardTexList, m_rewardCompList, m_rewardIncompList, true);
        rewardObj.setIconDispDelegate(setDispIcon);
        rewardObj.SetOnClose(delegate()
        {
            UnityEngine.Object.Destroy(rewardObj.gameObject);
        });
        // Input unlocks as soon as the menu is created.
        m_buttonLock = false;
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// 通信エラー
    /// </summary>
    /// <param name="result"></param>
    private void networkFatalError(int result, Action _retry)
    {
        // Here result 0 leaves for the fatal scene and any other result runs the retry delegate.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetErrDialogType.RETRY_CLOSE, result, delegate(int _result)
        {
            if (_result == 0)
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            }
            else
            {
                _retry();
            }
        });
    }

    /// <summary>
    /// アイコンのオブジェクト更新
    /// </summary>
    /// <param name="objList"></param>
    private void updateIconObject(List<UnityEngine.GameObject> objList, int offset = 0)
    {
        // count is the m_cardList index for each icon, starting from the page's first card.
        int count = offset;
        foreach (var obj in objList)
        {
            var icon = (PictBookCardIcon)obj.GetComponent(typeof(PictBookCardIcon));
            // Icons past the end of the list are hidden, e.g. 60 cards on page 2 (offset 50) shows
            // icons 0-9 and hides 10-24.
            if (m_cardList.Count > count)
            {
                //カードが存在していたら
                icon.gameObject.SetActive(true);
                // Each icon is given the detail opener and the press/release/tap handlers.
                icon.setViewStatus(OnPressedCardIcon);
                icon.setTouchAction(iconOnPressed, iconOnReleased, isIconPressed);

                PictBookCardData d = m_cardList[count];
                // Collected cards show their data and current texture; uncollected ones show only
                // their collect id.
                if (d.collectStatus)
                {
                    icon.setCard(d.collectID, d.cardId, d.smallTexture, d.attr, d.GetSubAttribute(), d.race != 0, (Consts.RARITY)d.rarity);
                }
                else
                {
                    icon.setUnknownCard(d.collectID);
                }
            }
            else
            {
                //カードがなかったら
                icon.gameObject.SetActive(false);
            }
            count++;
        }

        int checkAmari = count % (ICON_WIDTH * ICON_HEIGHT);
        if (checkAmari > 0)
        {
            for (int i = checkAmari; i < (ICON_WIDTH * ICON_HEIGHT); i++)
                objList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 次ボタンを押した時の挙動
    /// </summary>
    /// <param name="button"></param>
    private void OnNextButton(EX2D_Button button)
    {
        if (m_buttonLock)
            return;

        // Already on the last page: nothing happens.
        if (m_curPage + 1 >= m_maxPage)
        {
            return;
        }
        else
        {
            NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
            // Cancels the sequential icon downloads so no arrival for the page being left reaches
            // the icons.
            networkRequestManager.cancelImageByPathSuccessively();
            movePage(m_curPage, m_curPage + 1);
        }
    }

    /// <summary>
    /// 前ボタンを押した時の挙動
    /// </summary>
    private void OnPrevButton(EX2D_Button button)
    {
        if (m_buttonLock)
            return;

        // Already on page 0: nothing happens.
        if (m_curPage - 1 < 0)
        {
            return;
        }
        else
        {
            NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
            networkRequestManager.cancelImageByPathSuccessively();
            movePage(m_curPage, m_curPage - 1);
        }
    }

    /// <summary>
    /// TOPボタンを押した時の挙動
    /// </summary>
    /// <param name="button"></param>
    private void OnTopButton(EX2D_Button button)
    {
        if (m_buttonLock)
            return;

        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        networkRequestManager.cancelImageByPathSuccessively();
        // movePage returns early when already on page 0.
        movePage(m_curPage, 0);
    }

    /// <summary>
    /// LASTボタンを押した時の挙動
    /// </summary>
    /// <param name="button"></param>
    private void OnLastButton(EX2D_Button button)
    {
        if (m_buttonLock)
            return;

        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        networkRequestManager.cancelImageByPathSuccessively();
        // Jumps to the last page index; movePage returns early when already there.
        movePage(m_curPage, m_maxPage - 1);
    }

    /// <summary>
    /// 数字部分を押した時の挙動
    /// </summary>
    private void OnPressedChange()
    {
		if(m_buttonLock){ return; }
		
		// The dialog works in 1-based numbers from 1 to m_maxPage, so the chosen number is turned
		// back to an index.
		BootChangePage(m_curPage + 1, 1, m_maxPage, delegate(int _no)
		{
			NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
			networkRequestManager.cancelImageByPathSuccessively();
			movePage(m_curPage, _no - 1);
		});
    }
	
    private void BootChangePage(int now, int min, int max, System.Action<int> _onOK)
    {
		// Created under this scene at m_bootChangePageZ.
		PageChangeDialog dialog = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
				dialog.transform.parent = this.transform;
        dialog.transform.localPosition = new Vector3(0, 0, m_bootChangePageZ);
        dialog.transform.localScale = UnityEngine.Vector3.one;

        PageChangeDialog.InitData _init = new PageChangeDialog.InitData();
        _init.curPage = now;
        // Digit count of the highest page, e.g. 123 pages gives 3.
        _init.figureMax = max.ToString().Length;
        _init.pageMax = max;
        _init.pageMin = min;
        _init.isAutoClose = true;

        // Swipes are switched off while the dialog is open and back on whichever way it closes.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
        dialog.Initialize(_init, delegate(PageChangeDialog.Result _result, int _num) {
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
            if (_result == PageChangeDialog.Result.OK)
            {
                // The callback runs only for OK with a page different from the current one, and at
                // most once.
                if (_num != now && _onOK != null)
                {
                    _onOK(_num);
                    _onOK = null;
                }
            }
        });
    }

    /// <summary>
    /// カード詳細を表示
    /// </summary>
    private void OnPressedCardIcon(int cardID)
    {
        if (m_buttonLock)
        {
            return;
        }
        // Only collected cards are found, so an unknown card or a locked state opens nothing.
        PictBookCardData viewCard = getCardData(cardID);

        if (viewCard == null)
        {
            return;
        }
        // Stays locked until the detail view reports closing through
        // OnCardStatusViewCloseComplete.
        m_buttonLock = true;
        m_viewCardID = cardID;
        //テクスチャ解放タイミングの調整
        if(m_viewTexture != null){
            // Dropping the old detail textures before unloading unused assets lets them be freed
            // before the new ones load.
            m_viewTexture = null;            //静的に参照が残っているので

            //----------------------------------------
            //HoldBox対応
            var atlasManager = EL_Singleton<AtlasBundleManager>.GetInstance();
            if(atlasManager != null) atlasManager.DestroyAtlasTextureHavingNoReferenceCount();
            //----------------------------------------
            Resources.UnloadUnusedAssets();
        }
        //詳細に必要な画像をロード
        List<string> cardUrlList = new List<string>();
        //外枠
        string path;
        // Rarity 9 and above take the frame image path from Cards.GetExtraImagePath; lower
        // rarities use Utils.GetBigCardImagePath.
        if (viewCard.rarity >= 9)
        {
            path = Cards.GetExtraImagePath(viewCard.middleImg);
            if (!string.IsNullOrEmpty(path))
            {
                cardUrlList.Add(path);
            }
        }
        else
        {
            path = Utils.GetBigCardImagePath(viewCard.middleImg);
            if (!string.IsNullOrEmpty(path))
            {
                cardUrlList.Add(path);
            }
        }
        //外枠の上のレアリティタグ
        cardUrlList.Add(Cards.GetBigImagePath((Consts.RARITY)viewCard.rarity, viewCard.bigImg));
        //データを送る
        NetworkRequestManager.GetInstance().requestImagesByPath(cardUrlList.ToArray(), loadStatusTextureComplete);
    }

    /// <summary>
    /// カードの表示ステータスのロード完了
    /// </summary>
    /// <param name="result"></param>
    /// <param name="texList"></param>
    private void loadStatusTextureComplete(int result, Texture2D[] texList)
    {
        // Kept so the next detail open can drop these textures before unloading assets.
        m_viewTexture = texList;
        viewCardStatus(m_viewCardID, texList);
    }

    /// <summary>
    /// カード表示
    /// </summary>
    private void viewCardStatus(int cardID, Texture2D[] texList)
    {
        try
        {
            //引き戻し対策
            if(gameObject == null)
            {
                return;
            }
        }
        catch(MissingReferenceException)
        {
            return;
        }
        //cardID から対応したカードデータを取る
        PictBookCardData viewCard = getCardData(cardID);
        //カードステータスのオブジェクトを反映
        if (m_statusObj != null)
        {
            UnityEngine.Object.Destroy(m_statusObj);
        }

        SetupInfo si = new SetupInfo(viewCard, IsPlayVoice);
        si.SetMaxParam(viewCard);
        si.SetImages(texList, viewCard.rarity);
        si.onNext = OnNextCardStatus;
        si.onPrev = OnPrevCardStatus;
        // Next and prev controls are enabled only when another collected card exists in that
        // direction.
        if (getCardData(cardID, 1) != null)
        {
            si.isNext = true;
        }
        if (getCardData(cardID, -1) != null)
        {
            si.isPrev = true;
        }

        m_statusObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = this.gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3(0, 0, CARD_STATUS_VIEW_Z);
        m_statusObj.transform.localScale = UnityEngine.Vector3.one;

        cardStatusView csv = m_statusObj.GetComponent<cardStatusView>();

        bool isAllDetailActive = IsForceDetailActive;

        csv.Setup(si, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK, null, false, isAllDetailActive);

        // Hook for subclasses, called once the view is set up.
        OnViewCardStatusComplete();
    }

    /// <summary>
    /// カードステータス表示が完了した際に呼ばれる
    /// </summary>
    protected virtual void OnViewCardStatusComplete()
    {
    }

    /// <summary>
    /// アイコンが押された時
    /// </summary>
    /// <param name="obj"></param>
    private void iconOnPressed(PictBookCardIcon obj)
    {
        // Relays the icon press into the swipe logic with the icon's touch position.
        m_pressID = obj.GetCardID();
        OnPressedSwipe(obj.GetTouchPos());      //中継させる
    }

    /// <summary>
    /// アイコンが離された時
    /// </summary>
    /// <param name="obj"></param>
    private void iconOnReleased(PictBookCardIcon obj)
    {
        UnityEngine.Vector3 releasePos = obj.GetTouchPos(); 

        // A release that moved far enough sideways triggers a page change first.
        OnReleasedSwipe(releasePos);            //中継させる
        if (m_pressID == obj.GetCardID() && !m_buttonLock)
        {
            //スワイプで移動しているか調べるためにスワイプの移動量も確かめる
            float length = Mathf.Sqrt(Mathf.Pow(releasePos.x - m_swipePressPos.x, 2) + Mathf.Pow(releasePos.y - m_swipePressPos.y, 2));
            if (length < SWIPE_LENGTH)         //移動が一定以下だった場合アイコン枠を描画する
            {
                m_iconTouch = true;
            }
        }
    }


    /// <summary>
    /// アイコンが押されているかチェック
    /// </summary>
    private bool isIconPressed()
    {
        // Read by the icons through the delegate given in updateIconObject.
        return m_iconTouch;
    }

    /// <summary>
    /// スワイプ操作実行
    /// </summary>
    /// <param name="pos"></param>
    private void OnPressedSwipe(UnityEngine.Vector3 pos)
    {
        // Every press clears the tap flag, so a tap only shows after its own release.
        m_isSwipe = true;
        m_iconTouch = false;
        m_swipePressPos = pos;
    }

    /// <summary>
    /// スワイプ操作解除
    /// </summary>
    private void OnReleasedSwipe(UnityEngine.Vector3 pos)
    {
        if (m_isSwipe)
        {
            // Finger moved right by more than SWIPE_LENGTH goes to the previous page, left by more
            // goes to the next, e.g. press x 100 and release x 150 gives previous.
            if (m_swipePressPos.x < (pos.x - SWIPE_LENGTH))
            {
                OnPrevButton(null);
            }
            else if (m_swipePressPos.x > (pos.x + SWIPE_LENGTH))
            {
                OnNextButton(null);
            }
            // Cleared after any release so each press yields at most one page change.
            m_isSwipe = false;
        }
    }

    /// <summary>
    /// 報酬ボタンを押した時の反応
    /// </summary>
    /// <param name="button"></param>
    private void OnRewardPage(EX2D_Button button)
    {
        if (m_buttonLock)
            return;

        m_buttonLock = true;
        // Reward list and textures are reloaded on every open; bootRewardDialog runs only when
        // both succeed.
        loadRewardData(bootRewardDialog);
    }

    //------------------------------------
    // お助け関数
    //------------------------------------

    /// <summary>
    /// カードIDからカードデータを返す
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    private PictBookCardData getCardData(int cardID)
    {
        // Only collected cards match, so an id for an uncollected card returns null.
        foreach (PictBookCardData d in m_cardList)
        {
            if (d.collectStatus && d.cardId == cardID)
            {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// カードIDからカードデータを現在の表示ソートにしたがって返す
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    private PictBookCardData getCardData(int cardID, int offset)
    {
        // Finds the collected card with this id, then counts only collected cards in the offset's
        // direction, e.g. in [A collected, B not, C collected] offset 1 from A returns C; offset 0
        // returns the card itself.
        for (int i = 0; i < m_cardList.Count; i++)
        {
            if (m_cardList[i].collectStatus && m_cardList[i].cardId == cardID)
            {
                int offsetCount = 0;
                if (offset > 0)
                {
                    for (int j = i + 1; j < m_cardList.Count; j++)
                    {
                        if (m_cardList[j].collectStatus)
                        {
                            offsetCount++;
                            if (offsetCount == offset)
                            {
                                return m_cardList[j];
                            }
                        }
                    }
                    // No collected card far enough ahead gives null, which hides the next control.
                    return null;
                }
                else if (offset < 0)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (m_cardList[j].collectStatus)
                        {
                            offsetCount--;
                            if (offsetCount == offset)
                            {
                                return m_cardList[j];
                            }
                        }
                    }
                    return null;
                }
                else
                {
                    return m_cardList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// カードステータス閉じるのが完了した場合反応
    /// </summary>
    private void OnCardStatusViewCloseComplete(int result)
    {
        // Unlocks input once the detail view has closed.
        m_buttonLock = false;
    }

    /// <summary>
    /// バックボタンが押されたら
    /// </summary>
    /// <returns></returns>
    public override bool onBackButtonPressed()
    {
        NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
        // Stops pending icon downloads before leaving; returning true lets the back press go
        // ahead.
        networkRequestManager.cancelImageByPathSuccessively();
        return true;
    }

    /// <summary>
    /// カード詳細を表示し次のカードを呼ぶ
    /// </summary>
    private void OnNextCardStatus()
    {
        PictBookCardData card = getCardData(m_viewCardID, 1);
        if (card == null)
        {
            return;
        }
        // The lock is cleared first because OnPressedCardIcon ignores calls while locked; it sets
        // the lock again at once.
        m_buttonLock = false;
        OnPressedCardIcon(card.cardId);
    }

    /// <summary>
    /// カード詳細を表示し前のカードを呼ぶ
    /// </summary>
    private void OnPrevCardStatus()
    {
        PictBookCardData card = getCardData(m_viewCardID, -1);
        if (card == null)
        {
            return;
        }
        // Same as OnNextCardStatus, stepping back one collected card.
        m_buttonLock = false;
        OnPressedCardIcon(card.cardId);
    }

    public enum SortType
    {
        ID,
    }
}
