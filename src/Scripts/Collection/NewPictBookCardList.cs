/*
 * Drives a paged card-collection screen: each page shows up to 25 cards in a 5 by 5 grid, page
 * data is fetched from the server in batches and cached, and icon textures are fetched only for
 * collected cards. preLoad requests the first batch, CompleteLoadList stores it and computes the
 * page count, then page 0 is filled. Arrow buttons, the page dialog and swipes go through
 * MovePage, which ensures the target page is cached, slides two icon containers and finishes in
 * OnListMoveComplete. Tapping a collected card caches neighbour pages, loads its large images and
 * opens a status view with next and previous links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// initialize, preLoad, onFadeInComplete and onBackButtonPressed override the base screen, and
/// m_loadState, LoadState and the Unity object members used here are inherited rather than declared
/// in this class.
/// </summary>
public class NewPictBookCardList : IPictBookScene
{
    /// <summary>
    /// Cache ceiling counted in cards, not pages: once m_totalCacheCardCount reaches this, the next
    /// response that allows clearing empties m_pageList before adding its own pages.
    /// </summary>
    private const int CACHE_CARD_MAX = 10000;

    /// <summary>
    /// Five columns by five rows gives ICON_PAGE_MAX of 25, which is both the icon count per
    /// container and the page size used to compute m_maxPage.
    /// </summary>
    private const int ICON_WIDTH = 5;
    private const int ICON_HEIGHT = 5;
    private const int ICON_PAGE_MAX = ICON_WIDTH * ICON_HEIGHT;

    /// <summary>
    /// Local origin of the top-left icon in each container; each further column adds ICON_OFFSET_X
    /// and each row adds ICON_OFFSET_Y.
    /// </summary>
    private const float ICON_START_X = 0.0f;
    private const float ICON_START_Y = 0.0f;

    /// <summary>
    /// Local Z of the card status view when it is parented under this screen.
    /// </summary>
    private const float CARD_STATUS_VIEW_Z = -400.0f;

    /// <summary>
    /// Icon spacing; the negative Y puts each row below the previous one, so the icon at column 2,
    /// row 1 sits at (180, -104).
    /// </summary>
    private const float ICON_OFFSET_X = 90.0f;
    private const float ICON_OFFSET_Y = -104.0f;

    /// <summary>
    /// Duration in seconds of both slide tweens started in MoveCardIconList.
    /// </summary>
    private const float ICON_MOVE_TIME = 0.2f;

    /// <summary>
    /// Minimum horizontal drag for a page swipe, and also the distance below which a release on the
    /// pressed icon counts as a tap.
    /// </summary>
    private const float SWIPE_LENGTH = 40.0f;

    /// <summary>
    /// Local Z of the page-number dialog created in BootChangePage.
    /// </summary>
    private const float BOOT_CHANGE_PAGE_Z = -430.0f;

    /// <summary>
    /// Local Z of the reward menu created in BootRewardDialog.
    /// </summary>
    private const float REWARD_MENU_POS_Z = -360.0f;

    // ページ切替えのアイコンのGameObject
    [SerializeField]
    private GameObject m_iconCtrlLeft;
    /// <summary>
    /// Second container; it is parked at m_leaveRightPos (its initial local position) and only
    /// carries a page while a slide is running.
    /// </summary>
    [SerializeField]
    private GameObject m_iconCtrlRight;

    // ページめくりのアイコンのGameObject
    [SerializeField]
    private GameObject m_arrowRight;
    [SerializeField]
    private GameObject m_arrowLeft;
    [SerializeField]
    private GameObject m_moveTop;
    [SerializeField]
    private GameObject m_moveLast;
    [SerializeField]
    private EX2D_Button m_swipeCtrl;

    /// <summary>
    /// Shows the page as current over maximum, one-based for the current page; written in
    /// SetPageData.
    /// </summary>
    [SerializeField]
    private exSpriteFont m_pageText;

    /// <summary>
    /// Total and collected counts from the latest successful list response.
    /// </summary>
    [SerializeField]
    private exSpriteFont m_maxCardText;

    [SerializeField]
    private exSpriteFont m_getCardText;

    /// <summary>
    /// Hidden together with the background and both icon containers while the status view reports
    /// legend display.
    /// </summary>
    [SerializeField]
    private GameObject m_achieve;

    [SerializeField]
    private GameObject m_background;

    // ページキャッシュ保持用
    private List<PictBookPageData> m_pageList = new List<PictBookPageData>();
    /// <summary>
    /// References to the next page's and the viewed card's page data taken just before a possible
    /// cache clear, so GetPictBookCardList can still resolve those pages after m_pageList is
    /// emptied.
    /// </summary>
    private PictBookPageData m_tempPageData = null;
    private PictBookPageData m_tempCardDetailPageData = null;

    // カードアイコン格納
    private List<GameObject> m_leftIconObj = new List<GameObject>();
    /// <summary>
    /// Icons in row-major order: index i is column i % 5 of row i / 5 and shows card i of whichever
    /// page the container was filled with.
    /// </summary>
    private List<GameObject> m_rightIconObj = new List<GameObject>();

    // 報酬情報
    private List<PictBookRewardData> m_rewardList = null;
    // 具体的な報酬カード情報たち
    private List<AbstractRewardWindow.RewardData> m_rewardDataList = new List<AbstractRewardWindow.RewardData>();
    /// <summary>
    /// Rewards split by m_isAchieve in DecompRewardList; the incomplete list also feeds the reward
    /// texture request.
    /// </summary>
    private List<AbstractRewardWindow.RewardData> m_rewardCompList = new List<AbstractRewardWindow.RewardData>();
    private List<AbstractRewardWindow.RewardData> m_rewardIncompList = new List<AbstractRewardWindow.RewardData>();

    // 情報保持
    private List<int> m_requestPageList = null;
    /// <summary>
    /// Card total seen before the latest response; compared with m_totalCardCount in IsClearCache
    /// to detect a changed card set.
    /// </summary>
    private int m_preTotalCardCount = 0;
    private int m_totalCardCount = 0;
    private int m_collectCardCount = 0;
    /// <summary>
    /// Index of the next m_rewardList entry for OpenRewardDialog; it only increases here.
    /// </summary>
    private int m_rewardNo = 0;
    /// <summary>
    /// m_prevPage and m_curPage shift together in SetPageData; m_nextPage is the page a move and
    /// its background fetch aim at.
    /// </summary>
    private int m_prevPage = 0;
    private int m_curPage = 0;
    /// <summary>
    /// Stays 0 until the first list response, so until then ExistPageData and IsUseCache treat
    /// every page as out of range.
    /// </summary>
    private int m_maxPage = 0;
    private int m_nextPage = 0;
    /// <summary>
    /// Page whose icon textures are being fetched; CompleteSingleTexture reads it to know which
    /// card list an index refers to.
    /// </summary>
    private int m_loadPageNo = 0;
    /// <summary>
    /// Sum of cardList counts of all cached pages, reset by ClearCache.
    /// </summary>
    private int m_totalCacheCardCount = 0;
    /// <summary>
    /// Page and card id of the card open in the status view, used for next and previous searches.
    /// </summary>
    private int m_viewCardPage = 0;
    private int m_viewCardID = 0;
    /// <summary>
    /// Large images of the card being shown; dropped before the next card's images are requested.
    /// </summary>
    private Texture2D[] m_viewTexture = null;
    private GameObject m_statusObj = null;
    private cardStatusView m_cardStatusView = null;

    // Callback保持
    private Action m_loadTextureAction = null;
    /// <summary>
    /// Continuations are kept in fields so the retry lambdas passed to NetworkFatalError can rerun
    /// a failed request with the same follow-up.
    /// </summary>
    private Action m_loadRewardAction = null;
    private Action m_reqCardDataAction = null;

    // フラグ
    private bool m_buttonLock = false;
    /// <summary>
    /// Set from when RequestLoadCardList sends a list request until that response succeeds; further
    /// list requests are refused meanwhile, and retries keep it set.
    /// </summary>
    private bool m_isConnecting = false;
    /// <summary>
    /// Clear flag of the pending request, kept for the retry and read by IsClearCache.
    /// </summary>
    private bool m_isClearCache = false;

    // Position保持
    private Vector3 m_arrivePos;
    private Vector3 m_leaveLeftPos;
    private Vector3 m_leaveRightPos;

    // スワイプ関連
    private bool m_isSwipe = false;
    /// <summary>
    /// Set when a release lands on the pressed icon within SWIPE_LENGTH of the press point; icons
    /// poll it through IsIconPressed.
    /// </summary>
    private bool m_iconTouch = false;
    private Vector3 m_swipePressPos = Vector3.zero;
    /// <summary>
    /// Card id of the icon that received the last press; -1 before any press.
    /// </summary>
    private int m_pressID = -1;

    // 報酬カードの表示用テクスチャ
    private Texture2D[] m_topRewardTexList = null;


    /// <summary>
    /// Hooks for derived screens: IsPlayVoice goes into SetupInfo and IsForceDetailActive into
    /// cardStatusView.Setup.
    /// </summary>
    protected virtual bool IsPlayVoice { get { return true; } }
    protected virtual bool IsForceDetailActive { get { return false; } }

    /// <summary>
    /// 初期化.
    /// </summary>
    public override void initialize()
    {
        // アイコン初期位置取得
        m_arrivePos = m_iconCtrlLeft.transform.localPosition;
        // The left container's start is the centred arrive spot and the right container's start is
        // one exit spot; the other exit is derived by subtraction, so with arrive x 0 and right x
        // 640 the left exit is x -640, at the right container's depth.
        m_leaveRightPos = m_iconCtrlRight.transform.localPosition;
        m_leaveLeftPos = new Vector3(m_arrivePos.x - m_leaveRightPos.x, m_arrivePos.y, m_leaveRightPos.z);

        // アイコン生成
        for (int y = 0; y < ICON_HEIGHT; ++y)
        {
            // Both containers get an identical 25-icon layout so either can show any page.
            for (int x = 0; x < ICON_WIDTH; ++x)
            {
                // アイコン生成(左右分)
                GameObject leftObjIcon = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/NewPictBookCardIcon"));
                GameObject rightObjIcon = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/NewPictBookCardIcon"));
                // 親情報を保存
                leftObjIcon.transform.parent = m_iconCtrlLeft.transform;
                // Positions are local to the container, so moving the container moves the whole
                // grid.
                leftObjIcon.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * x, ICON_START_Y + ICON_OFFSET_Y * y, -1.0f);
                leftObjIcon.transform.localScale = Vector3.one;

                rightObjIcon.transform.parent = m_iconCtrlRight.transform;
                rightObjIcon.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * x, ICON_START_Y + ICON_OFFSET_Y * y, -1.0f);
                rightObjIcon.transform.localScale = Vector3.one;

                // 情報を格納
                m_leftIconObj.Add(leftObjIcon);
                // Both lists grow in the same order, so index i names the same grid cell in either
                // container.
                m_rightIconObj.Add(rightObjIcon);
            }
        }
    }

    /// <summary>
    /// 事前読み込み.
    /// </summary>
    public override void preLoad()
    {
        // Stays LOADING until firstLoadFinish sets IDLE after page 0's textures have arrived.
        m_loadState = LoadState.LOADING;

        List<int> requestPageList = new List<int>();
        // For a collect page number N this asks for pages -N through N-1: with N = 3 the loop adds
        // 0,-3,1,-2,2,-1, sorted to -3,-2,-1,0,1,2, and the numbers are sent unchanged.
        int cardPageNum = GetCollectPageNum();
        for (int i = 0; i < cardPageNum; ++i)
        {
            requestPageList.Add(i);
            int minusPage = (-cardPageNum) + i;
            requestPageList.Add(minusPage);
        }
        requestPageList.Sort();

        // Uses the default clear flag, but the first response cannot clear because
        // m_preTotalCardCount is set equal to the new total.
        RequestLoadCardList(requestPageList, OnCompletePreload);
    }

    /// <summary>
    /// 初期設定.
    /// </summary>
    private void OnCompletePreload()
    {
        // Page label and arrows are set before textures load; the grid itself is filled in
        // firstLoadFinish once page 0's textures are done.
        SetPageData(0);
        LoadCardTexture(0, firstLoadFinish);

        // アチーブメントチェック
        EL_Singleton<AchievementManager>.GetInstance().UnlockPictBookAchievement(m_collectCardCount);
    }

    /// <summary>
    /// UIFader終了時.
    /// </summary>
    public override void onFadeInComplete()
    {
        // カードリワードがあるか(ある時は報酬数分だけ報酬ダイアログを出す)
        if (m_rewardList != null && m_rewardList.Count > 0)
        {
            // 報酬ID []を算出して表示する
            OpenRewardDialog();
        }

        // Input unlocks after the fade whether or not reward dialogs were opened above.
        m_buttonLock = false;
    }

    /// <summary>
    /// アイコンの表示設定.
    /// </summary>
    /// <param name="isDisp">表示フラグ</param>
    private void SetDispIcon(bool isDisp)
    {
        // Handed to the reward menu so it can hide or show both icon grids.
        m_iconCtrlLeft.SetActive(isDisp);
        m_iconCtrlRight.SetActive(isDisp);
    }

    /// <summary>
    /// ページ移動する.
    /// 左右それぞれのicon情報を移動
    /// </summary>
    /// <param name="nextPage"></param>
    private void MovePage(int curPage, int nextPage)
    {
        // Moving to the page already shown does nothing and leaves the lock untouched.
        if (curPage == nextPage)
        {
            return;
        }

        // UI操作ロック
        m_buttonLock = true;

        // 現在のページを更新
        m_nextPage = nextPage;

        // 古いデータを削除する
        if (m_curPage != m_prevPage)
        {
            // Frees icon textures of the page shown before the current one, then unreferenced
            // atlas textures and unused assets; skipped while m_curPage equals m_prevPage, as
            // after the first load where both are 0.
            ReleaseOldTexture(m_prevPage);
            AtlasBundleManager atlasManager = EL_Singleton<AtlasBundleManager>.GetInstance();
            if (atlasManager != null)
            {
                atlasManager.DestroyAtlasTextureHavingNoReferenceCount();
            }
            Resources.UnloadUnusedAssets();
        }

        // Without a range only the target page must be cached; if it is missing, a batch around it
        // is fetched before MoveCardIconList runs.
        RequestCardList(m_nextPage, MoveCardIconList, isSearchRange: false);
    }

    /// <summary>
    /// カード情報一覧の取得要求をする.
    /// 条件に適合しない場合は新規で情報を取得する.
    /// </summary>
    /// <param name="page">rcv_no</param>
    /// <returns>true:情報要求成功 false:情報要求失敗</returns>
    private bool RequestCardList(int page, Action action, bool isSearchRange)
    {
        bool success = true;

        // A cache hit runs the action at once; otherwise it runs after the list response. False is
        // returned only when a list request is already pending, and then the action never runs.
        if (IsUseCache(page, isSearchRange))
        {
            if (action != null)
            {
                action();
            }
        }
        else
        {
            // The wrapper allows a null action to be passed through.
            success = RequestLoadCardList(GetRequestPageList(page), () =>
            {
                if (action != null)
                {
                    action();
                }
            });
        }

        return success;
    }

    /// <summary>
    /// カードデータ準備.
    /// </summary>
    /// <param name="pageNo">読み込みページ番号</param>
    private void SetPageData(int pageNo)
    {
        // Shifting the current page into m_prevPage lets the next MovePage release it.
        m_prevPage = m_curPage;
        m_curPage = pageNo;

        // One-based label: page index 2 of 7 reads 3/7.
        m_pageText.text = (m_curPage + 1).ToString() + "/" + m_maxPage;
        // Left and top arrows hide on the first page, right and last arrows on the last; with
        // m_maxPage 1 all four are hidden.
        m_arrowLeft.SetActive(m_curPage > 0);
        m_arrowRight.SetActive(m_curPage < m_maxPage - 1);
        m_moveTop.SetActive(m_curPage > 0);
        m_moveLast.SetActive(m_curPage < m_maxPage - 1);
    }

    /// <summary>
    /// アイコンリストを移動.
    /// </summary>
    private void MoveCardIconList()
    {
        // 左右のTransform保持
        GameObject leftObj = m_iconCtrlLeft;
        // A forward move (to a higher page) brings the new page in from the right and pushes the
        // visible grid out left; a backward move does the reverse. The right container is snapped
        // to its entry side first.
        GameObject rightObj = m_iconCtrlRight;

        // 左右位置決め
        Vector3 prePos;
        if (m_curPage < m_nextPage)
        {
            // 右から左へ移動;
            rightObj.transform.localPosition = m_leaveRightPos;
            prePos = m_leaveLeftPos;
        }
        else
        {
            // 左から右へ移動;
            rightObj.transform.localPosition = m_leaveLeftPos;
            // Next the right container is filled with the target page, the left one recentred, a
            // ranged prefetch around the target started, and both tweened; iTween calls
            // OnListMoveComplete by name on this GameObject when the right tween ends, so that
            // method name must stay.
            prePos = m_leaveRightPos;
        }

        // 右側はあらかじめ次のページの情報を入れてくおく
        UpdateIconObject(m_rightIconObj, m_nextPage);

        // 左側はセンターに移動
        leftObj.transform.localPosition = m_arrivePos;

        // 左側にあるデータを読み込んでおく
        RequestCardList(m_nextPage, null, isSearchRange: true);

        // 左側は逆側に移動
        iTween.MoveTo(leftObj, iTween.Hash(
                    "x", prePos.x,
                    "islocal", true,
                    "time", ICON_MOVE_TIME,
                    "easeType", iTween.EaseType.linear));

        // 右側はセンターに移動
        iTween.MoveTo(rightObj, iTween.Hash(
                    "x", m_arrivePos.x,
                    "islocal", true,
                    "time", ICON_MOVE_TIME,
                    "oncomplete", "OnListMoveComplete",
                    "oncompletetarget", gameObject,
                    "easeType", iTween.EaseType.linear));
    }

    /// <summary>
    /// リスト移動完了通知.
    /// </summary>
    private void OnListMoveComplete()
    {
        // 左右位置決め
        UpdateIconObject(m_leftIconObj, m_nextPage);

        // 位置復帰
        m_iconCtrlLeft.transform.localPosition = m_arrivePos;
        // The left container takes the new page and returns to centre while the right one is
        // parked again, so between moves the left container always holds the visible page.
        m_iconCtrlRight.transform.localPosition = m_leaveRightPos;

        // ページ情報更新
        SetPageData(m_nextPage);

        // Textures are requested after the icons already show; each arriving one is applied to the
        // left icons by CompleteSingleTexture.
        LoadCardTexture(m_nextPage, null);

        // UI操作解除
        m_buttonLock = false;
        
        // Set to IDLE while the texture download may still be running.
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    ///  カード情報一覧の取得要求.
    /// </summary>
    /// <param name="requestPageList">リクエストページ一覧</param>
    /// <param name="action">完了通知アクション</param>
    /// <param name="isClearCache">キャッシュをクリアするか 現在ページ前後取得の時のみ実行すること</param>
    /// <returns>リクエスト送信成功可否</returns>
    private bool RequestLoadCardList(List<int> requestPageList, Action action = null, bool isClearCache = true)
    {
        // Refuses, returning false, while another list request is pending; the caller's action is
        // then dropped.
        bool success = false;
        if (m_isConnecting == false)
        {
            m_isConnecting = true;
            LoadCardList(requestPageList, action, isClearCache);
            success = true;
        }
        return success;
    }

    /// <summary>
    /// カード情報一覧の取得要求.
    /// </summary>
    /// <param name="action">完了通知アクション</param>
    /// <param name="isClearCache">キャッシュをクリアするか 現在ページ前後取得の時のみ実行すること</param>
    private void LoadCardList(List<int> requestPageList, Action action, bool isClearCache)
    {
        // Stored so CompleteLoadList and the retry path see the same pages, callback and clear
        // flag; a new request overwrites them, which is why only one may be in flight.
        m_requestPageList = requestPageList;
        m_reqCardDataAction = action;
        m_isClearCache = isClearCache;
        NetworkRequestManager.GetInstance().requestNewPictBookCardList(m_requestPageList, CompleteLoadList);
    }

    /// <summary>
    /// カード情報一覧の取得コールバック.
    /// </summary>
    /// <param name="result">通信成功失敗フラグ</param>
    /// <param name="info">図鑑情報</param>
    /// <param name="pageList">取得したページ情報リスト</param>
    /// <param name="rewardList">報酬情報リスト</param>
    private void CompleteLoadList(int result, PictBookInfo info, List<PictBookPageData> pageList, List<PictBookRewardData> rewardList)
    {
        // A negative result or missing info offers a retry that resends through LoadCardList
        // directly, bypassing the m_isConnecting guard that is still set.
        if (result < 0 || info == null)
        {
            NetworkFatalError(result, () =>
            {
                LoadCardList(m_requestPageList, m_reqCardDataAction, m_isClearCache);
            });
        }
        else
        {
            // On the very first response m_totalCardCount is still 0, so the previous total is set
            // to the new one and no change is seen.
            m_preTotalCardCount = m_totalCardCount;

            if ((m_preTotalCardCount == 0))
            {
                m_preTotalCardCount = info.totalCardNum;
            }
            m_totalCardCount = info.totalCardNum;
            m_collectCardCount = info.collectCount;

            // 一時保存を作っていない場合や次のページ以外の場合は情報が削除されないのでここで一時保存
            SaveTempPageData(m_nextPage);
            // Both pages are captured before a possible clear; GetPictBookCardList consults these
            // only when m_pageList lacks the page.
            SaveTempCardDetailPageData(m_viewCardPage);

            // キャッシュクリアできるか
            if (IsClearCache())
            {
                // Clearing happens before the new pages are added, so after a clear the cache
                // holds just this response's pages.
                ClearCache();
            }

            // カード一覧記憶
            AddPictBookPageList(pageList);

            // カード報酬データ記憶
            if (rewardList != null && rewardList.Count != 0)
            {
                // An empty or missing reward list keeps the previous one.
                m_rewardList = rewardList;
            }

            // データが入っていると参照するので要更新
            m_maxCardText.text = m_totalCardCount.ToString();
            m_getCardText.text = m_collectCardCount.ToString();

            // 最大ページ数を算出
            m_maxPage = (m_totalCardCount - 1) / ICON_PAGE_MAX + 1;

            // m_maxPage above is (total - 1) / 25 + 1: 60 cards give 3 pages, 50 give 2, and 0
            // gives 1 because -1 / 25 truncates to 0. The flag is cleared before the callback so
            // the callback may start another request.
            m_isConnecting = false;

            if (m_reqCardDataAction != null)
            {
                m_reqCardDataAction();
                m_reqCardDataAction = null;
            }
        }
    }

    /// <summary>
    /// カード情報一覧の画像の取得要求.
    /// </summary>
    /// <param name="action">完了通知アクション</param>
    private void LoadCardTexture(int pageNo, Action _action)
    {
        // Only collected cards have icon images, so paths are gathered for those alone, in page
        // order.
        List<string> pathList = new List<string>();

        // Recorded for CompleteSingleTexture and for the retry.
        m_loadPageNo = pageNo;
        m_loadTextureAction = _action;

        List<PictBookCardData> cardList = GetPictBookCardList(m_loadPageNo);
        if (cardList != null)
        {
            for (int i = 0; i < cardList.Count; ++i)
            {
                if (cardList[i].collectStatus)
                {
                    pathList.Add(Utils.GetCardIconPath(cardList[i].smallImg));
                }
            }
        }
        if (pathList.Count > 0)
        {
            // Images arrive one by one through CompleteSingleTexture, then CompleteLoadTexture
            // runs once at the end; every page change cancels this chain first.
            NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(pathList.ToArray(), CompleteLoadTexture, CompleteSingleTexture, 0);
        }
        else
        {
            // No collected card, or an uncached page, completes at once as a success so the
            // callback still runs.
            CompleteLoadTexture(0, null);
        }
    }

    /// <summary>
    /// カード情報一覧の画像の取得（個別）のコールバック.
    /// </summary>
    /// <param name="index">インデックス</param>
    /// <param name="tex">テクスチャ</param>
    private void CompleteSingleTexture(int index, Texture2D tex)
    {
        // 指定ページのカードリストを取得
        List<PictBookCardData> cardList = GetPictBookCardList(m_loadPageNo);
        // A page missing from the cache at this point means the arriving texture is dropped.
        if (cardList == null)
        {
            return;
        }

        // 未取得カードの場合、取得済みカードのindexに達するまで処理しない
        int connectingIndex = 0;
        // index counts collected cards only and is mapped back by counting: for cards [not
        // collected, collected, collected], index 1 lands on position 2.
        for (int i = 0; i < cardList.Count; ++i)
        {
            if (cardList[i].collectStatus)
            {
                if (connectingIndex == index)
                {
                    cardList[i].smallTexture = tex;

                    // Position i also addresses the left icon, because UpdateIconObject fills icon
                    // i with card i.
                    NewPictBookCardIcon obj = (NewPictBookCardIcon)(m_leftIconObj[i].GetComponent(typeof(NewPictBookCardIcon)));
                    PictBookCardData cardData = cardList[i];
                    obj.SetCard(cardData.collectID, cardData.page, cardData.cardId, cardData.smallTexture,
                            cardData.attr, cardData.GetSubAttribute(), cardData.race != 0, (Consts.RARITY)cardData.rarity);
                    break;
                }
                connectingIndex++;
            }
        }
    }

    /// <summary>
    /// カード情報一覧の画像の取得(全体）完了コールバック.
    /// </summary>
    /// <param name="texList">画像情報リスト</param>
    private void CompleteLoadTexture(int result, Texture2D[] texList)
    {
        // On failure the whole page's texture request restarts with the stored page and callback.
        if (result < 0)
        {
            NetworkFatalError(result, () =>
            {
                LoadCardTexture(m_loadPageNo, m_loadTextureAction);
            });
        }
        else
        {
            if (m_loadTextureAction != null)
            {
                m_loadTextureAction();
                m_loadTextureAction = null;
            }
        }
    }

    /// <summary>
    /// 古いテクスチャ解放.
    /// </summary>
    private void ReleaseOldTexture(int releasePageNo)
    {
        // Only the data's references are cleared; the memory is released by the unload calls
        // MovePage makes right after.
        List<PictBookCardData> cardList = GetPictBookCardList(releasePageNo);
        if (cardList == null)
        {
            return;
        }

        for (int i = 0; i < cardList.Count; ++i)
        {
            PictBookCardData cardData = cardList[i];
            if (cardData.collectStatus)
            {
                cardData.smallTexture = null;
            }
        }
    }

    /// <summary>
    /// 報酬カード情報一覧の取得.
    /// </summary>
    /// <param name="action">完了通知アクション</param>
    private void LoadRewardData(Action _act)
    {
        m_loadRewardAction = _act;
        NetworkRequestManager.GetInstance().requestPictBookReward(LoadRewardDataComplete);
    }

    /// <summary>
    /// 報酬カード情報一覧の取得コールバック.
    /// </summary>
    /// <param name="rewardList">報酬データ一覧</param>
    private void LoadRewardDataComplete(int result, List<PictBookRewardData> rewardList)
    {
        // Failure retries the reward request with the stored continuation.
        if (result < 0)
        {
            NetworkFatalError(result, () =>
            {
                LoadRewardData(m_loadRewardAction);
            });
        }
        else
        {
            // Rebuilt from scratch on each load; the sub text is always empty here.
            m_rewardDataList.Clear();
            for (int i = 0; i < rewardList.Count; ++i)
            {
                AbstractRewardWindow.RewardData data = new AbstractRewardWindow.RewardData();
                data.m_cardData = rewardList[i].cardData;
                data.m_isAchieve = rewardList[i].isGetReward;
                data.m_rewardNum = rewardList[i].cardCount;
                data.m_rewardMainText = rewardList[i].mainText;
                data.m_rewardSubText = string.Empty;
                data.m_type = rewardList[i].getRewardType();
                m_rewardDataList.Add(data);
            }

            // Order matters: the split lists must exist before texture paths are taken from the
            // incomplete one, and the stored continuation runs only once textures arrive.
            DecompRewardList();
            LoadTopRewardTexture();
        }
    }

    /// <summary>
    /// 報酬カード取得状況を分ける.
    /// </summary>
    private void DecompRewardList()
    {
        // データを分解する
        m_rewardCompList.Clear();
        // Each list keeps the received order, so the texture step takes the first incomplete
        // entries as received.
        m_rewardIncompList.Clear();
        foreach (AbstractRewardWindow.RewardData data in m_rewardDataList)
        {
            if (data.m_isAchieve)
            {
                m_rewardCompList.Add(data);
            }
            else
            {
                m_rewardIncompList.Add(data);
            }
        }
    }

    /// <summary>
    /// 報酬カード画像(直近TOP20)の取得開始.
    /// </summary>
    private void LoadTopRewardTexture()
    {
        // 報酬の中から未取得のテクスチャを上から20枚取る
        List<string> pathList = new List<string>();
        // At most the first 20 incomplete rewards are looked at; entries without card data add no
        // path, so fewer than 20 textures may come back.
        for (int i = 0; i < 20 && i < m_rewardIncompList.Count; ++i)
        {
            if (m_rewardIncompList[i].m_cardData != null)
            {
                pathList.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
            }
        }

        if (pathList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(pathList, LoadTopRewardTextureComplete, 0, false);
        }
        else
        {
            // With nothing to load, completion runs directly with a null texture list, which is
            // stored as is.
            LoadTopRewardTextureComplete(0, null);
        }
    }

    /// <summary>
    /// 報酬カード画像(直近TOP20)の取得完了コールバック.
    /// </summary>
    /// <param name="texList">取得テクスチャリスト</param>
    private void LoadTopRewardTextureComplete(int result, Texture2D[] texList)
    {
        // A retry reruns only the texture step, reusing the reward lists already built.
        if (result < 0)
        {
            NetworkFatalError(result, () =>
            {
                LoadTopRewardTexture();
            });
        }
        else
        {
            m_topRewardTexList = texList;

            if (m_loadRewardAction != null)
            {
                m_loadRewardAction();
                m_loadRewardAction = null;
            }
        }
    }

    /// <summary>
    /// 初回読み込み処理が完了するときのコールバック.
    /// </summary>
    protected virtual void firstLoadFinish()
    {
        // Fills the visible left grid with page 0 once all its textures are in; virtual so derived
        // screens can extend the end of the first load.
        UpdateIconObject(m_leftIconObj, 0);

        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// 報酬の説明文の取得.
    /// </summary>
    private void OpenRewardDialog()
    {
        // Stops once m_rewardNo has passed the end of the list.
        if (m_rewardList == null || m_rewardNo >= m_rewardList.Count)
        {
            return;
        }

        // The title is formatted with the reward's card count and the message with its main text.
        string titleText = string.Format(GameString.GetString("COLLECT_REWARD_TITLE"), m_rewardList[m_rewardNo].cardCount);
        string message = string.Format(GameString.GetString("COLLECT_REWARD_MESSAGE"), m_rewardList[m_rewardNo].mainText);

        // The dialog prefab is instantiated first, then configured through the DialogManager
        // singleton and set to destroy itself on close.
        GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog")));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, titleText, message);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // Each close advances m_rewardNo and opens the next entry, so rewards show one at a time
        // in list order.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
        {
            // dialogがcloseされたら次のdialogを呼ぶ
            m_rewardNo++;
            if (m_rewardNo < m_rewardList.Count)
            {
                OpenRewardDialog();
            }
        });

        // GreetingAll.mp3を再生
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        // パーティクルを再生
        obj = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle")));
    }

    /// <summary>
    /// 報酬情報を開く.
    /// </summary>
    private void BootRewardDialog()
    {
        // Runs as the continuation of LoadRewardData once reward textures are ready.
        GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardMenu")));
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = new Vector3(0.0f, 0.0f, REWARD_MENU_POS_Z);
        obj.transform.localScale = Vector3.one;

        PictBookReward rewardObj = (PictBookReward)(obj.GetComponent(typeof(PictBookReward)));
        // Receives the collected count, the reward textures and both split lists.
        rewardObj.initialize(m_collectCardCount, m_topRewardTexList, m_rewardCompList, m_rewardIncompList, true);
        rewardObj.setIconDispDelegate(SetDispIcon);

        // The menu destroys itself on close; the lock is released below as soon as the menu opens,
        // not when it closes.
        rewardObj.SetOnClose(() =>
        {
            // オブジェクト削除
            GameObject.Destroy(rewardObj.gameObject);
        });

        m_buttonLock = false;
        m_loadState = LoadState.IDLE;
    }

    /// <summary>
    /// 致命的なネットワークエラー.
    /// </summary>
    private void NetworkFatalError(int result, Action _retry)
    {
        // Choosing No moves the game to the FATAL scene; any other answer reruns the given retry
        // action.
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (btnResult) =>
        {
            // 通信失敗(結果が失敗)
            if (btnResult == DialogManager.RESULT_NO)
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            }
            // リトライ
            else
            {
                _retry();
            }
        }, 0);
    }

    /// <summary>
    /// カード情報格納.
    /// </summary>
    /// <param name="objList">アイコンリスト</param>
    /// <param name="page">ページ番号</param>
    private void UpdateIconObject(List<GameObject> objList, int page)
    {
        // An uncached page leaves the icons showing whatever they had.
        if (objList == null)
        {
            return;
        }

        List<PictBookCardData> cardList = GetPictBookCardList(page);
        if (cardList == null)
        {
            return;
        }

        // A page shorter than 25 hides the rest: with 60 cards the last page has 10, so icons 10
        // to 24 are turned off.
        for (int i = 0; i < objList.Count; ++i)
        {
            NewPictBookCardIcon obj = (NewPictBookCardIcon)(objList[i].GetComponent(typeof(NewPictBookCardIcon)));

            // 表示を表示する
            if (cardList.Count > i)
            {
                obj.gameObject.SetActive(true);

                // アイコンアクション設定
                obj.SetViewStatus(OnPressedCardIcon);

                // アイコン共通タッチアクション設定
                obj.SetTouchAction(IconOnPressed, IconOnReleased, IsIconPressed);

                // カード情報設定
                PictBookCardData cardInfo = cardList[i];
                // Collected cards show their data and current smallTexture, which may still be
                // null until CompleteSingleTexture delivers it; others show only the collect id.
                if (cardInfo.collectStatus)
                {
                    obj.SetCard(cardInfo.collectID, cardInfo.page, cardInfo.cardId, cardInfo.smallTexture,
                            cardInfo.attr, cardInfo.GetSubAttribute(), cardInfo.race != 0, (Consts.RARITY)cardInfo.rarity);
                }
                else
                {
                    obj.SetUnknownCard(cardInfo.collectID);
                }
            }
            // 表示をOFF
            else
            {
                obj.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 次のページへ.
    /// </summary>
    private void OnNextButton(EX2D_Button button)
    {
        // Also reached from a leftward swipe with a null button.
        if (m_buttonLock)
        {
            return;
        }

        int nextPage = m_curPage + 1;

        // 現在最大ページかどうか
        if (ExistPageData(nextPage) == false && m_isConnecting)
        {
            // An uncached target would need a second list request, which would be refused while
            // one is pending, so the move is skipped.
            return;
        }

        // ExistPageData already reports false past the last page, so this bound is checked after
        // the pending-request test.
        if (nextPage >= m_maxPage)
        {
            return;
        }

        // Stops the current page's successive icon-image download before moving.
        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        MovePage(m_curPage, nextPage);
    }

    /// <summary>
    /// 前のページへ.
    /// </summary>
    private void OnPrevButton(EX2D_Button button)
    {
        // Mirror of OnNextButton for the lower page; also reached from a rightward swipe.
        if (m_buttonLock)
        {
            return;
        }

        int nextPage = m_curPage - 1;

        // 現在最大ページかどうか
        if (ExistPageData(nextPage) == false && m_isConnecting)
        {
            return;
        }

        // Page -1 is rejected here.
        if (nextPage < 0)
        {
            return;
        }

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        MovePage(m_curPage, nextPage);
    }

    /// <summary>
    /// 先頭ページへ.
    /// </summary>
    private void OnTopButton(EX2D_Button button)
    {
        // No bound check is needed for page 0; MovePage ignores the call if page 0 is already
        // shown.
        if (m_buttonLock)
        {
            return;
        }

        // 現在最大ページかどうか
        if (ExistPageData(0) == false && m_isConnecting)
        {
            return;
        }

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        MovePage(m_curPage, 0);
    }

    /// <summary>
    /// 最終ページへ.
    /// </summary>
    private void OnLastButton(EX2D_Button button)
    {
        // Target is the last page; when already there MovePage returns without locking.
        if (m_buttonLock)
        {
            return;
        }

        int nextPage = m_maxPage - 1;

        // 現在最大ページかどうか
        if (ExistPageData(nextPage) == false && m_isConnecting)
        {
            return;
        }

        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        MovePage(m_curPage, nextPage);
    }

    /// <summary>
    /// ページ変更ボタン押下.
    /// </summary>
    private void OnPressedChange()
    {
        // Unlike the arrow buttons, this refuses outright while any list request is pending.
        if (m_buttonLock || m_isConnecting)
        {
            return;
        }

        // The dialog works in one-based numbers from 1 to m_maxPage, so the chosen number is
        // shifted back by one.
        BootChangePage(m_curPage + 1, 1, m_maxPage, (_no) =>
        {
            NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
            MovePage(m_curPage, _no - 1);
        });
    }

    /// <summary>
    /// ページ変更ダイアログを表示
    /// </summary>
    /// <param name="now"></param>
    /// <param name="_onOK"></param>
    private void BootChangePage(int now, int min, int max, Action<int> _onOK)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog")) as GameObject;
        PageChangeDialog pageChangeDialog = obj.GetComponent<PageChangeDialog>();
        pageChangeDialog.transform.parent = transform;
        pageChangeDialog.transform.localPosition = new Vector3(0.0f, 0.0f, BOOT_CHANGE_PAGE_Z);
        pageChangeDialog.transform.localScale = Vector3.one;

        PageChangeDialog.InitData initData = new PageChangeDialog.InitData();
        initData.curPage = now;
        // Digit count of the maximum: 123 pages give 3.
        initData.figureMax = max.ToString().Length;
        initData.pageMax = max;
        initData.pageMin = min;
        initData.isAutoClose = true;

        // Swiping is disabled for this object while the dialog is up and re-enabled in the close
        // callback whatever the result.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);

        pageChangeDialog.Initialize(initData, (PageChangeDialog.Result _result, int _num) =>
        {
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);

            // Only an OK with a different page triggers the action, and clearing it makes it fire
            // at most once.
            if (_result == PageChangeDialog.Result.OK && _num != now)
            {
                if (_onOK != null)
                {
                    _onOK(_num);
                    _onOK = null;
                }
            }
        });
    }

    /// <summary>
    /// カード情報アイコン押下.
    /// </summary>
    /// <param name="cardID">図鑑に表示するカードID</param>
    private void OnPressedCardIcon(int page, int cardID)
    {
        // The lock stays set from here until the status view closes; the touch block is lifted
        // earlier, once the view is set up.
        if (m_buttonLock)
        {
            return;
        }

        m_buttonLock = true;
        BlockTouch(true);

        // 詳細用キャッシュを取得
        if (RequestCacheCardDetail(page, () =>
        {
            OnCompleteCheckCardDetail(page, cardID);
        }) == false)
        {
            // RequestCacheCardDetail returns false when a list request is pending; the tap is
            // abandoned and input restored.
            m_buttonLock = false;
            BlockTouch(false);
        }
    }

    /// <summary>
    /// 詳細用キャッシュ取得完了後の処理.
    /// </summary>
    /// <param name="page">ページ</param>
    /// <param name="cardID">カードID</param>
    private void OnCompleteCheckCardDetail(int page, int cardID)
    {
        // Only collected cards match, so an uncollected id or an uncached page ends the tap here.
        PictBookCardData cardData = GetCardData(page, cardID);
        if (cardData == null)
        {
            m_buttonLock = false;
            BlockTouch(false);
            return;
        }

        m_viewCardPage = page;
        m_viewCardID = cardID;

        // Earlier detail textures are dropped and unused assets unloaded before the new ones load.
        if (m_viewTexture != null)
        {
            m_viewTexture = null;
            AtlasBundleManager atlasManager = EL_Singleton<AtlasBundleManager>.GetInstance();
            if (atlasManager != null)
            {
                atlasManager.DestroyAtlasTextureHavingNoReferenceCount();
            }
            Resources.UnloadUnusedAssets();
        }

        // カードステータス画像ロード
        List<string> pathList = new List<string>();
        string path;
        // Cards of rarity 9 or above take their first image from Cards.GetExtraImagePath, others
        // from Utils.GetBigCardImagePath; an empty path is left out, so one or two paths result.
        if (cardData.rarity >= 9)
        {
            path = Cards.GetExtraImagePath(cardData.middleImg);
            if (string.IsNullOrEmpty(path) == false)
            {
                pathList.Add(path);
            }
        }
        else
        {
            path = Utils.GetBigCardImagePath(cardData.middleImg);
            if (string.IsNullOrEmpty(path) == false)
            {
                pathList.Add(path);
            }
        }
        // The big image path always comes last.
        pathList.Add(Cards.GetBigImagePath((Consts.RARITY)cardData.rarity, cardData.bigImg));
        // Both images go in one request; LoadStatusTextureComplete gets them in this order.
        NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), LoadStatusTextureComplete, 0, false);
    }

    /// <summary>
    /// カードステータス画像を取得完了コールバック.
    /// </summary>
    /// <param name="texList">取得テクスチャリスト</param>
    private void LoadStatusTextureComplete(int result, Texture2D[] texList)
    {
        // Shows the textures for the card recorded in m_viewCardPage and m_viewCardID.
        m_viewTexture = texList;
        ViewCardStatus(m_viewCardPage, m_viewCardID, texList);
    }

    /// <summary>
    /// カードステータス表示.
    /// </summary>
    /// <param name="page">表示ページ</param>
    /// <param name="cardID">カードID</param>
    /// <param name="texList">表示使用テクスチャ</param>
    private void ViewCardStatus(int page, int cardID, Texture2D[] texList)
    {
        // If this screen's object was destroyed while images loaded, the Unity null comparison or
        // the access itself catches it; both paths release the lock and touch block and stop.
        try
        {
            if (gameObject == null)
            {
                m_buttonLock = false;
                BlockTouch(false);
                return;
            }
        }
        catch (MissingReferenceException)
        {
            m_buttonLock = false;
            BlockTouch(false);
            return;
        }

        PictBookCardData cardData = GetCardData(page, cardID);

        // Only one status view exists at a time; moving to another card replaces the old one.
        if (m_statusObj != null)
        {
            Destroy(m_statusObj);
        }

        // カードステータスにセットする情報を作成
        SetupInfo info = new SetupInfo(cardData, IsPlayVoice);
        info.SetMaxParam(cardData);
        info.SetImages(texList, cardData.rarity);

        // ＜＞ボタンにイベントをセット
        info.onNext = OnNextCardStatus;
        info.onPrev = OnPrevCardStatus;
        // Next and previous are enabled only when a collected neighbour is found in cached pages.
        if (SearchCardData(page, cardID, true) != null)
        {
            info.isNext = true;
        }
        if (SearchCardData(page, cardID, false) != null)
        {
            info.isPrev = true;
        }

        // カードステータスを生成
        m_statusObj = (GameObject)(GameObject.Instantiate(Resources.Load("Prefabs/Card/cardstatusview")));
        m_statusObj.transform.parent = gameObject.transform;
        m_statusObj.transform.localPosition = new Vector3(0.0f, 0.0f, CARD_STATUS_VIEW_Z);
        m_statusObj.transform.localScale = Vector3.one;

        // Setup receives the close callback that releases the lock; OnViewCardStatusComplete then
        // hooks legend changes and lifts the touch block.
        m_cardStatusView = m_statusObj.GetComponent<cardStatusView>();
        if (m_cardStatusView != null)
        {
            // 詳細を表示し、操作不可にする
            m_cardStatusView.Setup(info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK, null, false, IsForceDetailActive);
            OnViewCardStatusComplete();
        }
    }

    /// <summary>
    /// カードステータスを表示ことのできる完了ポイント.
    /// </summary>
    protected virtual void OnViewCardStatusComplete()
    {
        if (m_statusObj == null)
        {
            m_buttonLock = false;
            BlockTouch(false);
            return;
        }

        if (m_cardStatusView == null)
        {
            m_buttonLock = false;
            BlockTouch(false);
            return;
        }

        // Lets the view hide the grid and background during legend display; the lock itself stays
        // until OnCardStatusViewCloseComplete.
        m_cardStatusView.OnLegendActive += OnLegendActive;
        BlockTouch(false);
    }

    /// <summary>
    /// アイコンの押下.
    /// </summary>
    /// <param name="obj"></param>
    private void IconOnPressed(NewPictBookCardIcon obj)
    {
        m_pressID = obj.GetCardID();
        OnPressedSwipe(obj.GetTouchPos());
    }

    /// <summary>
    /// アイコンの離す.
    /// </summary>
    /// <param name="obj"></param>
    private void IconOnReleased(NewPictBookCardIcon obj)
    {
        // Swipe handling runs first; a tap is then recorded only on the pressed icon, unlocked,
        // under 40 straight-line distance: press (100,0) and release (120,30) give about 36, a
        // tap.
        Vector3 pos = obj.GetTouchPos();

        OnReleasedSwipe(pos);

        // 押したIDと同じID
        if (m_pressID == obj.GetCardID() && m_buttonLock == false)
        {
            // スワイプしていない
            float swipeLength = Mathf.Sqrt(Mathf.Pow(pos.x - m_swipePressPos.x, 2.0f) + Mathf.Pow(pos.y - m_swipePressPos.y, 2.0f));
            if (swipeLength < SWIPE_LENGTH)
            {
                m_iconTouch = true;
            }
        }
    }

    /// <summary>
    /// アイコンが押されているか.
    /// </summary>
    /// <returns>アイコンが押された true:押されている false:押されていない</returns>
    private bool IsIconPressed()
    {
        return m_iconTouch;
    }

    /// <summary>
    /// スワイプを押している.
    /// </summary>
    /// <param name="pos">押下位置</param>
    private void OnPressedSwipe(Vector3 pos)
    {
        // Each press starts a new gesture and clears any earlier tap.
        m_isSwipe = true;
        m_iconTouch = false;

        m_swipePressPos = pos;
    }

    /// <summary>
    /// スワイプを離したら.
    /// </summary>
    /// <param name="pos">リリース位置</param>
    private void OnReleasedSwipe(Vector3 pos)
    {
        // Only horizontal movement counts: press x 100, release x 150 gives 100 < 110, so the
        // previous page; a drag of exactly 40 does nothing.
        if (m_isSwipe)
        {
            if (m_swipePressPos.x < pos.x - SWIPE_LENGTH)
            {
                OnPrevButton(null);
            }
            else if (m_swipePressPos.x > pos.x + SWIPE_LENGTH)
            {
                OnNextButton(null);
            }

            m_isSwipe = false;
        }
    }

    /// <summary>
    /// 報酬ページボタン押下.
    /// </summary>
    /// <param name="button"></param>
    private void OnRewardPage(EX2D_Button button)
    {
        // The lock is taken before the network calls and released in BootRewardDialog once the
        // menu is open.
        if (m_buttonLock)
        {
            return;
        }

        m_buttonLock = true;

        LoadRewardData(BootRewardDialog);
    }

    /// <summary>
    /// カードリストからカードデータを取る.
    /// </summary>
    /// <returns>カードデータ</returns>
    private PictBookCardData GetCardData(int page, int cardID)
    {
        // Matches card id among collected cards only; the first match wins.
        List<PictBookCardData> cardList = GetPictBookCardList(page);
        if (cardList == null)
        {
            return null;
        }

        for (int i = 0; i < cardList.Count; ++i)
        {
            if (cardList[i].collectStatus && cardList[i].cardId == cardID)
            {
                return cardList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 次のカードデータを検索.
    /// </summary>
    /// <param name="cardID">カードID</param>
    /// <param name="isNext">true:次のカード false:前のカード</param>
    /// <returns>カードデータ</returns>
    private PictBookCardData SearchCardData(int page, int cardID, bool isNext)
    {
        // The found card's afterPageIndex or beforePageIndex says where the search continues: the
        // same page starts next to the card, another page starts at its beginning (next) or end
        // (previous).
        List<PictBookCardData> cardList = GetPictBookCardList(page);
        if (cardList == null)
        {
            return null;
        }

        PictBookCardData returnData = null;
        int searchOffset = 0;
        for (int i = 0; i < cardList.Count; ++i)
        {
            if (cardList[i].collectStatus && cardList[i].cardId == cardID)
            {
                if (isNext)
                {
                    // 次のページへ行くと初期化
                    searchOffset = 0;
                    // Example: a card at position 24 with afterPageIndex equal to its own page
                    // gives offset 25, which GetNearCollectCardData rejects, so no next card.
                    if (page == cardList[i].afterPageIndex)
                    {
                        searchOffset = i + 1;
                    }
                    returnData = GetNearCollectCardData(cardList[i].afterPageIndex, searchOffset, true);
                }
                else
                {
                    // A previous page not in the cache yields no result.
                    List<PictBookCardData> prePageList = GetPictBookCardList(cardList[i].beforePageIndex);
                    if (prePageList != null)
                    {
                        // 前のページへ行くと初期化
                        searchOffset = prePageList.Count - 1;
                        if (page == cardList[i].beforePageIndex)
                        {
                            searchOffset = i - 1;
                        }
                        returnData = GetNearCollectCardData(cardList[i].beforePageIndex, searchOffset, false);
                    }
                }
                break;
            }
        }

        return returnData;
    }

    /// <summary>
    /// 取得済みカードの一番近いカードデータを取得.
    /// </summary>
    /// <param name="page">ページ</param>
    /// <param name="offset">オフセット</param>
    /// <param name="isNext">true:offsetから下にカード検索 false:offsetから上にカード検索</param>
    /// <returns>カードデータ</returns>
    private PictBookCardData GetNearCollectCardData(int page, int offset, bool isNext)
    {
        // Offsets outside 0 to Count - 1 return null rather than being clamped.
        List<PictBookCardData> cardList = GetPictBookCardList(page);
        if (cardList == null)
        {
            return null;
        }

        if (offset < 0 || offset >= cardList.Count)
        {
            return null;
        }

        PictBookCardData returnData = null;
        if (isNext)
        {
            // Scans forward from offset, or backward, for the first collected card; null if none.
            for (int i = offset; i < cardList.Count; ++i)
            {
                if (cardList[i].collectStatus)
                {
                    returnData = cardList[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = offset; i >= 0; --i)
            {
                if (cardList[i].collectStatus)
                {
                    returnData = cardList[i];
                    break;
                }
            }
        }
        return returnData;
    }

    /// <summary>
    /// カードステータスが閉じ終わったら.
    /// </summary>
    private void OnCardStatusViewCloseComplete(int result)
    {
        // The close result is ignored; closing only releases the lock held since the icon tap.
        m_buttonLock = false;
    }

    /// <summary>
    /// 戻るボタンを押したとき.
    /// </summary>
    /// <returns>処理を封じ込める場合はfalse、戻るボタン押下イベントを処理する場合はtrue</returns>
    public override bool onBackButtonPressed()
    {
        // Back is swallowed while a move, detail load or list request is pending.
        if (m_buttonLock || m_isConnecting)
        {
            return false;
        }

        // Allowing back first cancels the successive icon-image download.
        NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

        return true;
    }

    /// <summary>
    /// ＞が押されたら.
    /// </summary>
    private void OnNextCardStatus()
    {
        // Searches from the card shown; the lock is dropped because OnPressedCardIcon refuses
        // while it is set, which it is whenever the status view is open.
        PictBookCardData info = SearchCardData(m_viewCardPage, m_viewCardID, true);
        if (info == null)
        {
            return;
        }

        m_buttonLock = false;
        OnPressedCardIcon(info.page, info.cardId);
    }

    /// <summary>
    /// ＜が押されたら.
    /// </summary>
    private void OnPrevCardStatus()
    {
        // Same as OnNextCardStatus, searching toward the previous collected card.
        PictBookCardData info = SearchCardData(m_viewCardPage, m_viewCardID, false);
        if (info == null)
        {
            return;
        }

        m_buttonLock = false;
        OnPressedCardIcon(info.page, info.cardId);
    }

    /// <summary>
    /// 図鑑情報を保管.
    /// </summary>
    /// <param name="data">図鑑ページデータ</param>
    private void AddPictBookPageList(List<PictBookPageData> data)
    {
        // Duplicates are skipped through ExistPageData, which also needs the page below m_maxPage;
        // that is still 0 on the first response, so every page of the first batch is added.
        if (m_pageList == null || data == null)
        {
            return;
        }

        for (int i = 0; i < data.Count; ++i)
        {
            if (ExistPageData(data[i].no))
            {
                continue;
            }

            m_pageList.Add(data[i]);
            // The count feeds the CACHE_CARD_MAX test on the next response.
            m_totalCacheCardCount += data[i].cardList.Count;
        }
    }

    /// <summary>
    /// 図鑑情報取得.
    /// </summary>
    /// <param name="page">ページ</param>
    /// <returns></returns>
    private PictBookPageData GetPictBookPageData(int page)
    {
        // Linear search by page number; the first match wins.
        PictBookPageData data = null;
        if (m_pageList != null)
        {
            for (int i = 0; i < m_pageList.Count; ++i)
            {
                if (m_pageList[i].no == page)
                {
                    data = m_pageList[i];
                    break;
                }
            }
        }
        return data;
    }

    /// <summary>
    /// ページデータのカードデータリスト取得.
    /// </summary>
    /// <param name="page">ページ番号</param>
    /// <returns>カードデータリスト</returns>
    private List<PictBookCardData> GetPictBookCardList(int page)
    {
        // Lookup order is the cache, then the saved next-page data, then the saved card-detail
        // page; null if none has that number.
        List<PictBookCardData> cardDataList = null;
        PictBookPageData data = GetPictBookPageData(page);
        // 正常ページ
        if (data != null)
        {
            cardDataList = data.cardList;
        }
        // ページが異常
        if (cardDataList == null && m_tempPageData != null && m_tempPageData.no == page)
        {
            cardDataList = m_tempPageData.cardList;
        }
        // 情報詳細用
        if (cardDataList == null && m_tempCardDetailPageData != null && m_tempCardDetailPageData.no == page)
        {
            cardDataList = m_tempCardDetailPageData.cardList;
        }

        return cardDataList;
    }

    /// <summary>
    /// キャッシュクリア.
    /// </summary>
    private void ClearCache()
    {
        // Only the list is cleared; pages held by the two temp fields stay reachable.
        if (m_pageList == null)
        {
            return;
        }

        m_pageList.Clear();
        m_totalCacheCardCount = 0;
    }

    /// <summary>
    /// キャッシュが使用できるか.
    /// </summary>
    /// <param name="page">ページ</param>
    /// <param name="isSearchRange">前後のデータがあるかどうか調べるか</param>
    /// <returns>true:キャッシュ使用可能(キャッシュデータを信用) false:キャッシュ使用不可</returns>
    private bool IsUseCache(int page, bool isSearchRange)
    {
        // ページ異常
        if (page < 0 || page >= m_maxPage)
        {
            // Out-of-range pages report the cache usable, so RequestCardList runs its action at
            // once instead of requesting.
            return true;
        }

        // キャッシュが使用できるか
        bool isUseCache = true;

        // 調べる範囲を算出する
        int pageRange = 0;
        // With a range the check covers half the collect page number on each side, at least 1;
        // without it only the page itself is checked.
        if (isSearchRange)
        {
            pageRange = GetPageRange();
            if (pageRange <= 0)
            {
                pageRange = 1;
            }
        }

        // 自ページは確実に確認
        if (ExistPageData(page) == false)
        {
            isUseCache = false;
        }
        else
        {
            // 自ページを挟んで比較を行う
            int greaterPage = page - 1;
            int lessPage = page + 1;
            // Example: page 5 with range 2 checks 5, then 4 and 6, then 3 and 7; neighbours
            // outside the page range are not required.
            for (int i = 0; i < pageRange; ++i)
            {
                if (greaterPage >= 0 && ExistPageData(greaterPage) == false)
                {
                    isUseCache = false;
                    break;
                }

                if (lessPage < m_maxPage && ExistPageData(lessPage) == false)
                {
                    isUseCache = false;
                    break;
                }

                --greaterPage;
                ++lessPage;
            }
        }

        return isUseCache;
    }

    /// <summary>
    /// キャッシュクリアできるかどうか.
    /// </summary>
    /// <returns>true:キャッシュクリア可能 false:キャッシュクリア不可能</returns>
    private bool IsClearCache()
    {
        // キャッシュクリアできないなら飛ばす
        if (m_isClearCache == false)
        {
            // Requests sent without the clear flag, such as card-detail fetches, never clear.
            return false;
        }

        bool isClear = false;

        // カード取得数が変更されていたら削除
        if (m_preTotalCardCount != m_totalCardCount ||
            m_totalCacheCardCount >= CACHE_CARD_MAX)
        {
            // A changed total card count, or a cache at or above 10000 cards, triggers the clear.
            isClear = true;
        }

        return isClear;
    }

    /// <summary>
    /// ページデータが存在しているか.
    /// </summary>
    /// <param name="page">ページ</param>
    /// <returns>true:ページ存在 false:ページ非存在</returns>
    private bool ExistPageData(int page)
    {
        // Pages outside 0 to m_maxPage - 1 count as missing even if a page with that number is
        // stored.
        if (m_pageList == null)
        {
            return false;
        }

        if (page < 0 || page >= m_maxPage)
        {
            return false;
        }

        bool isExist = false;
        PictBookPageData data = GetPictBookPageData(page);
        if (data != null)
        {
            isExist = true;
        }

        return isExist;
    }

    /// <summary>
    /// 取得する前後のページリストを取る.
    /// </summary>
    /// <param name="page">起点ページ</param>
    /// <returns>ページリスト</returns>
    private List<int> GetRequestPageList(int page)
    {
        // Gathers uncached pages around page, stepping one page outward on both sides per loop and
        // skipping cached ones.
        List<int> pageList = new List<int>();

        // ページ異常
        if (page < 0 || page >= m_maxPage)
        {
            return pageList;
        }

        int collectPageNum = GetCollectPageNum();
        int existPage = 0;
        int greaterPage = page;
        int lessPage = page;
        if (ExistPageData(page) == false)
        {
            pageList.Add(page);
            existPage++;
        }

        if (existPage < collectPageNum)
        {
            // Example: page 3, collect page number 4, m_maxPage 10, nothing cached: 3, then 2 and
            // 4, then 1 and 5, reaching 5 before the break since both sides are added per step;
            // sorted result 1,2,3,4,5.
            for (int i = 0; i < m_maxPage; ++i)
            {
                --greaterPage;
                ++lessPage;

                if (greaterPage >= 0 && ExistPageData(greaterPage) == false)
                {
                    pageList.Add(greaterPage);
                    existPage++;
                }

                if (lessPage < m_maxPage && ExistPageData(lessPage) == false)
                {
                    pageList.Add(lessPage);
                    existPage++;
                }

                if (existPage >= collectPageNum)
                {
                    break;
                }
            }
        }

        // ソートを行いページ0からの取得を優先する
        pageList.Sort();

        return pageList;
    }

    /// <summary>
    /// 図鑑の収集カードページ数を取得
    /// </summary>
    /// <returns>収集カードページ数</returns>
    private int GetCollectPageNum()
    {
        // Batch size comes from the player status singleton.
        return EL_Singleton<PlayersStatus>.GetInstance().crdCllctnPgNm;
    }

    /// <summary>
    /// ページ範囲取得.
    /// </summary>
    /// <returns>ページ範囲 単位:ページ</returns>
    private int GetPageRange()
    {
        // Half the batch size, integer division: 5 gives 2.
        return GetCollectPageNum() / 2;
    }

    /// <summary>
    /// 詳細用キャッシュリクエスト.
    /// </summary>
    /// <param name="page">現在の表示中ページ</param>
    /// <returns>true:リクエスト送信成功 or 不要 false:リクエスト送信失敗</returns>
    private bool RequestCacheCardDetail(int page, Action onEnd)
    {
        // Detail fetches pass a false clear flag so neighbours for the status view never wipe the
        // cache; with nothing to fetch the callback runs at once and true is returned.
        bool success = false;

        // リクエストが必要なページ取得
        List<int> requestPageList = GetRequestCardDetailPageList(page);
        if (requestPageList.Count > 0)
        {
            success = RequestLoadCardList(requestPageList, onEnd, false);
        }
        else if (onEnd != null)
        {
            onEnd();
            success = true;
        }

        return success;
    }

    /// <summary>
    /// 詳細用ページリクエスト情報取得.
    /// </summary>
    /// <param name="page">現在の表示中ページ</param>
    /// <returns>リクエストするページリスト</returns>
    private List<int> GetRequestCardDetailPageList(int page)
    {
        // ページ異常
        List<int> pageList = new List<int>();
        if (page < 0 || page >= m_maxPage)
        {
            return pageList;
        }

        int prePage = -1;
        int nextPage = -1;
        // The first collected card's beforePageIndex and the last one's afterPageIndex name the
        // pages next and previous may reach; they stay -1 when the page has no collected card or
        // is not cached.
        PictBookCardData cardMin = GetCollectMinCardDataInPage(page);
        PictBookCardData cardMax = GetCollectMaxCardDataInPage(page);
        if (cardMin != null)
        {
            prePage = cardMin.beforePageIndex;
        }
        if (cardMax != null)
        {
            nextPage = cardMax.afterPageIndex;
        }

        // The page and those neighbours are requested only if missing, in ascending order.
        if (page != -1 && ExistPageData(page) == false)
        {
            pageList.Add(page);
        }
        if (prePage != -1 && ExistPageData(prePage) == false)
        {
            pageList.Add(prePage);
        }
        if (nextPage != -1 && ExistPageData(nextPage) == false)
        {
            pageList.Add(nextPage);
        }

        // ページを整列
        pageList.Sort();

        return pageList;
    }

    /// <summary>
    /// ページ内にある集めたカードのうち最小のカードを取得.
    /// </summary>
    /// <param name="page">対象ページ</param>
    /// <returns>1つでも取得済みカードがあれば取得済みカードの最小値、1つもなければnull</returns>
    private PictBookCardData GetCollectMinCardDataInPage(int page)
    {
        // Forward scan from index 0.
        return GetNearCollectCardData(page, 0, true);
    }

    /// <summary>
    /// ページ内にある集めたカードのうち最大のカードを取得.
    /// </summary>
    /// <param name="page">対象ページ</param>
    /// <returns>1つでも取得済みカードがあれば取得済みカードの最大値、1つもなければnull</returns>
    private PictBookCardData GetCollectMaxCardDataInPage(int page)
    {
        PictBookCardData searchData = null;

        List<PictBookCardData> cardList = GetPictBookCardList(page);
        if (cardList != null)
        {
            // Backward scan from the last index; an empty page gives offset -1, which returns
            // null.
            searchData = GetNearCollectCardData(page, cardList.Count - 1, false);
        }

        return searchData;
    }

    /// <summary>
    /// レジェンド表示アクティブ.
    /// </summary>
    /// <param name="isLegend">true:レジェンド表示 false:レジェンド非表示</param>
    public void OnLegendActive(bool isLegend)
    {
        // While legend display is on, the achievement object, background and both grids are
        // hidden; turning it off shows them again. Null checks let it run after some objects are
        // gone.
        bool isActive = !isLegend;
        if (m_achieve != null)
        {
            m_achieve.SetActive(isActive);
        }
        if (m_background != null)
        {
            m_background.SetActive(isActive);
        }
        if (m_iconCtrlLeft != null)
        {
            m_iconCtrlLeft.SetActive(isActive);
        }
        if (m_iconCtrlRight != null)
        {
            m_iconCtrlRight.SetActive(isActive);
        }
    }

    /// <summary>
    /// ページデータを保存.
    /// </summary>
    /// <param name="page">ページ</param>
    private void SaveTempPageData(int page)
    {
        // A page not in the cache leaves the previous temp reference in place.
        PictBookPageData data = GetPictBookPageData(page);
        if (data != null)
        {
            m_tempPageData = data;
        }
    }

    /// <summary>
    /// カード詳細情報用ページデータを保存.
    /// </summary>
    /// <param name="page">ページ</param>
    private void SaveTempCardDetailPageData(int page)
    {
        PictBookPageData data = GetPictBookPageData(page);
        if (data != null)
        {
            m_tempCardDetailPageData = data;
        }
    }

    /// <summary>
    /// 画面を触れないようにする.
    /// </summary>
    /// <param name="enable">true:タッチ不可 false:タッチ可</param>
    private void BlockTouch(bool enable)
    {
        // Fades the master fader to a fully transparent colour in 0.1 seconds, so the screen looks
        // unchanged; true and false calls are paired, as in the tap flow.
        if (enable)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 0.1f, new Color(0f, 0f, 0f, 0f), (FaderManager.OnFaderCompleteDelegate)null);
        }
        else
        {
            EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASTER, 0.1f, new Color(0f, 0f, 0f, 0f), (FaderManager.OnFaderCompleteDelegate)null);
        }
    }

    /// <summary>
    /// Cached unit of the list: a page number and that page's cards in the order they fill the icon
    /// grid.
    /// </summary>
    public class PictBookPageData
    {
        public int no = 0;
        public List<PictBookCardData> cardList = new List<PictBookCardData>();
    }
}
