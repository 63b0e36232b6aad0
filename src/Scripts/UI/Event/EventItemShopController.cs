/*
 * Runs an event shop window from first load through purchase to close. Setup asks the
 * EventItemShopManager on the same GameObject for the item list, and each completion callback
 * starts the next stage: list, assets, voice and shop textures, then icon textures for the visible
 * slice, then item rows are built or reused. A purchase goes through a count dialog, a confirm
 * dialog, a server request and a result dialog, then the list is fetched again from page 1, which
 * replays the same callback chain. Two store types, a point shop and a card exchange, pick
 * different prefabs, price sources and dialogs throughout. Buttons stay disabled while a request
 * or sub-view is pending, and closing plays a shrink animation whose completion hands the shop
 * data to the caller and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EventItemShopController : MonoBehaviour {
    // 呼び出しパラメータ用
    private EventShopData m_EventShopData = null;

    /// <summary>
    /// Called once, from OnCloseComplete, with m_EventShopData, which is still null if the list
    /// never loaded.
    /// </summary>
    private Action<EventShopData> m_closeCallBack = null;
    /// <summary>
    /// Fetched in Setup; most later methods use it without a null check, so Setup must run before
    /// anything else.
    /// </summary>
    private EventItemShopManager m_EventItemShopManager = null;
    /// <summary>
    /// Item whose card detail is open; set when an icon is tapped and cleared when the status view
    /// closes.
    /// </summary>
    private EventItemShopData m_TargetDetailItemData = null;
    /// <summary>
    /// Item being bought while the count and confirm dialogs are open; Reset clears it back to
    /// null.
    /// </summary>
    private EventItemShopData m_TargetPurchaseItemData = null;
    /// <summary>
    /// Reset does not clear this id, and it survives the list reload after a purchase, so the
    /// card-exchange trail can find that item's row afterwards.
    /// </summary>
    private int m_TargetPurchaseItemId = 0;

    /// <summary>
    /// Kept so Close and a failed purchase can dismiss it; on success its close callback opens the
    /// result window.
    /// </summary>
    private EventShopConfirmDialog m_EventShopConfirmDialog = null;
    /// <summary>
    /// Card status view created after a detail download; destroyed and nulled when that view
    /// reports closing.
    /// </summary>
    private GameObject m_StatusObj = null;


    // ページング
    //--------------------------------------------------

    /// <summary>
    /// ページングコントローラ
    /// </summary>
    private PagingController m_PagingController = null;
    public static readonly string EVENT_ICON_PATH = "Prefabs/Event/Common/EventItemIcon";
    /// <summary>
    /// ページ遷移時に最初に表示されるインデックス番号
    /// ※ページング指定の場合は１からの表示のため省くために登録してある
    /// </summary>
    private int m_StartIdx = 0;
    /// <summary>
    /// ページング時の最大表示数
    /// </summary>
    public static readonly int PAGE_ITEM_LIMIT = 15;
    /// <summary>
    /// ページの最少値
    /// </summary>
    public static readonly int PAGE_MIN = 1;
    /// <summary>
    /// 表示対象データ総数
    /// </summary>
    private int m_TargetCount = 0;
    /// <summary>
    /// 現在表示中のページ番号、１からスタート
    /// </summary>
    private int m_CurrentPage = -1;

    /// <summary>
    /// ページ変更を行ったか
    /// </summary>
    private bool m_IsPageChange = false;

    /// <summary>
    /// Local position under m_Root; the negative z draws the paging bar in front of the list.
    /// </summary>
    public static readonly Vector3 PAGING_CONTROLLER_POS = new Vector3(0, -333, -1);


    // ショップID
    private int m_ShopID = 0;

    /// <summary>
    /// アイテム一覧
    /// </summary>
    private List<EventItemShopData> m_itemList = new List<EventItemShopData>();
    /// <summary>
    /// 生成したアイテムコンポネントグループ
    /// </summary>
    private List<EventItemShopContainer> m_itemContainerList = new List<EventItemShopContainer>();

    /// <summary>
    /// gotoType from the last successful purchase; picks the result message and decides whether the
    /// ticket total grows.
    /// </summary>
    private int m_GotoType = 0;

    /// <summary>
    /// Count confirmed in the last count dialog; added to the ticket total when that purchase
    /// succeeds as a ticket.
    /// </summary>
    private int m_buyCount = 0;
    /// <summary>
    /// Sums over every purchase in this session and is written into the shop data just before the
    /// close callback runs.
    /// </summary>
    private int m_buyGalleryTicketCount = 0;

    /// <summary>
    /// True until the first icon download completes; that first pass builds rows and plays the open
    /// animation, and later passes reuse rows.
    /// </summary>
    private bool m_IsFirst = true;

    // 購入結果メッセージ
    private string m_Message = string.Empty;

    // 表示が切り替るタイミングの情報
    private List<IEventItemShopIdObserver> m_shopIdObserverList = null;

    /// <summary>
    /// Created lazily on first registration; each list load sends the user's points to every entry.
    /// </summary>
    private List<IEventItemShopPointObserver> m_pointObserverList = null;

    #region 画像類
    //--------------------------------------------------
    [SerializeField]
    private GameObject m_Shadow = null;

    /// <summary>
    /// Scaled by the open and close animations, and hidden while a card status view is shown.
    /// </summary>
    [SerializeField]
    private GameObject m_Root = null;

    /// <summary>
    /// スクロールコンポーネント
    /// </summary>
    [SerializeField]
    private EventItemShopScrollView m_EventItemShopScrollview = null;
    /// <summary>
    /// リストアイテムの大本オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject m_EventItemList = null;
    /// <summary>
    /// スクロールビュー操作用カメラ
    /// </summary>
    [SerializeField]
    private Camera m_ScrollViewCamera = null;

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField]
    private EX2D_Button m_ClosedButton = null;

    /// <summary>
    /// イベントロゴ
    /// </summary>
    [SerializeField]
    private Renderer m_TitleLogo = null;
    /// <summary>
    /// イベントアイコン
    /// </summary>
    [SerializeField]
    private Renderer m_TitleIcon = null;
    /// <summary>
    /// イベントキャラクター
    /// </summary>
    [SerializeField]
    private Renderer m_TitleChara = null;
    /// <summary>
    /// ポイントアイコン
    /// </summary>
    [SerializeField]
    private Renderer m_PriceIcon = null;

    /// <summary>
    /// ユーザーのポイントを表示するテキスト
    /// </summary>
    [SerializeField]
    private SysFontText m_UserPoint = null;

    /// <summary>
    /// キャラクターの発言
    /// </summary>
    [SerializeField]
    private SysFontText m_CharaText = null;

    /// <summary>
    /// ヘルプボタン
    /// </summary>
    [SerializeField]
    private EX2D_Button m_helpButton = null;
    /// <summary>
    /// Downloaded alternative to m_helpButton; SetUpHelpButton shows exactly one of the two.
    /// </summary>
    [SerializeField]
    private Renderer m_downloadHelpButton = null;

    /// <summary>
    /// Built-in title shown when the shop data names no downloaded title image.
    /// </summary>
    [SerializeField]
    private GameObject m_titleImgae = null;
    /// <summary>
    /// Shown instead of m_titleImgae when the shop data names a downloaded title image.
    /// </summary>
    [SerializeField]
    private Renderer m_downloadTitleImage = null;

    /// <summary>
    /// End point of the card-exchange trail effect and the place where the score-up effect spawns.
    /// </summary>
    [SerializeField]
    private GameObject m_trailTarget = null;

    #endregion

    #region 呼び出し関連
    //--------------------------------------------------
    public void Setup(int shopID, Action<EventShopData> closeCallback) {
        // 外部タップを有効にするダイアログの追加
        if (EL_Singleton<DialogManager>.GetInstance() != null) {
            // Registered here and removed in OnCloseComplete, so every opened shop needs to reach
            // OnCloseComplete to unregister.
            EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(this.gameObject);
        }

        // Both counters restart for each Setup call, so totals cover only this opening.
        m_buyCount = 0;
        m_buyGalleryTicketCount = 0;

        m_closeCallBack = closeCallback;
        m_ShopID = shopID;

        // The shadow appears at once, before any data arrives.
        ShowShadow();

        // The manager must sit on this same GameObject; without one nothing can load.
        m_EventItemShopManager = this.gameObject.GetComponent<EventItemShopManager>();
        if (m_EventItemShopManager != null) {
            // Disabled until OnOpenComplete or AfterListRefreshed turns input back on.
            SetButtonEnable(false);
            // OnGetListFinished is the first link of the load chain.
            m_EventItemShopManager.RequestItemDataList(m_ShopID, OnGetListFinished);
        } else {
            // With no manager the shop tries to close straight away.
            Close(true);
        }
    }

    /// <summary>
    /// データ取得完了のコールバック
    /// </summary>
    /// <param name="getListResult"></param>
    private void OnGetListFinished(EventItemShopManager.GETLIST_RESULT getListResult) {
        if (getListResult == EventItemShopManager.GETLIST_RESULT.FAILED) {
            // The error dialog's result 0 closes the shop; any other result repeats the same
            // request with the same callback, so the user can retry until it succeeds or they
            // close.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, -50002,
                (_result) => {
                    if (_result == 0) {
                        Close();
                    } else {
                        m_EventItemShopManager.RequestItemDataList(m_ShopID, OnGetListFinished);

                    }
                });
            // Returning here leaves buttons disabled while the error dialog decides.
            return;
        }

        // A success result with no shop data is treated as unusable and closes the shop.
        m_EventShopData = m_EventItemShopManager.GetEventShopData();
        if (m_EventShopData == null) {
            Close(true);
            return;
        }

        // この時点でポイントを反映、その後の処理でこの値は使わない
        NotifyPointObserver();

        // ページング表示なら
        if (m_EventShopData.isPaging) {
            // The paging bar is made only once, on the first paged load; later loads reuse it, and
            // page 1 is set here only for that first load.
            if (m_PagingController == null) {
                m_CurrentPage = 1;

                // コントローラを作成
                GameObject instace = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/PagingController"));
                // Parented to m_Root so it scales with the open animation and hides with the list.
                instace.transform.parent = m_Root.transform;
                instace.transform.localPosition = PAGING_CONTROLLER_POS;
                instace.transform.localScale = Vector3.one;
                m_PagingController = instace.GetComponent<PagingController>();
                if (m_PagingController != null) {
                    // Page presses go to OnPressedPageButton, which reloads only icon textures for
                    // the new slice.
                    m_PagingController.SetButtonCallbackInOne(OnPressedPageButton);
                }
            }
        }
        // The next stage runs in OnAssetDownloadFinished.
        m_EventItemShopManager.DownloadAsset(OnAssetDownloadFinished);
    }

    /// <summary>
    /// asset取得終了
    /// </summary>
    /// <param name="result"></param>
    public void OnAssetDownloadFinished(EventItemShopManager.DOWNLOAD_RESULT result) {
        // A failed asset download ends the chain by closing.
        if (result == EventItemShopManager.DOWNLOAD_RESULT.FAILED) {
            Close(true);
            return;
        }

        // The next stage runs in OnShopIconDownloadFinished.
        m_EventItemShopManager.DownloadVoiceAndShopTexture(OnShopIconDownloadFinished);
    }

    /// <summary>
    /// 骨格アイコンテクスチャダウンロード完了コールバック
    /// </summary>
    /// <param name="result"></param>
    public void OnShopIconDownloadFinished(EventItemShopManager.DOWNLOAD_RESULT result) {
        // A failed texture download ends the chain by closing.
        if (result == EventItemShopManager.DOWNLOAD_RESULT.FAILED) {
            Close(true);
            return;
        }

        // The character art is drawn without scaling; the other three renderers pass the default
        // scaling flag.
        EnableRenderer(m_TitleChara, m_EventShopData.eventShopCharaData.iconImg, false);
        EnableRenderer(m_TitleIcon, m_EventShopData.iconImg);
        EnableRenderer(m_TitleLogo, m_EventShopData.logoImg);
        EnableRenderer(m_PriceIcon, m_EventShopData.eventShopPointData.iconImg);

        SetUpHelpButton();
        SetUpTitleImage();

        m_CharaText.Text = Utils.ReplaceReturnCodeToLocal(m_EventShopData.eventShopCharaData.words);

        // 金貨系の場合のみ、変動ポイントだけは反映する
        if (m_EventShopData.isUsingGold) {
            // For gold shops the server's point value overwrites the player's money, and the top
            // menu redraws to show it.
            EL_Singleton<PlayersStatus>.GetInstance().Money = m_EventShopData.eventShopPointData.userPt;
            EL_Singleton<TopMenuManager>.GetInstance().RefreshTopMenu();
        }

        // storeType is a raw int compared with the enum; a value matching neither case skips
        // RefreshPage, so no rows load and buttons stay disabled.
        switch (m_EventShopData.storeType) {
            case (int)STORE_TYPE.DEFAULT:
                // The point text is set before the page reloads.
                m_UserPoint.Text = m_EventShopData.eventShopPointData.userPt.ToString();
                RefreshPage();
                break;
            case (int)STORE_TYPE.CARD_EXCHANGE:
                #region ツルンと吸い上がる演出
                // On the first open the row list is empty, so no row matches and the page
                // refreshes at once; if several rows share the id, the last one wins.
                int lengh = m_itemContainerList.Count;
                Transform cardIconTransform = null;
                for (int i = 0; i < lengh; i++) {
                    if (m_itemContainerList[i].GetId() == m_TargetPurchaseItemId) {
                        cardIconTransform = m_itemContainerList[i].GetIconRootTransform();
                    }
                }

                // The effect starts only when the bought item's row still exists.
                if (cardIconTransform != null) {
                    // The point text and reload wait for the trail to finish, so the new count
                    // appears after the animation lands.
                    StartCoroutine(StartTrailEffect(cardIconTransform, m_trailTarget.transform, () => {
                        m_UserPoint.Text = m_EventShopData.eventShopPointData.userPt.ToString();
                        RefreshPage();
                    }));
                } else {
                    // Without a matching row the points and page update immediately.
                    m_UserPoint.Text = m_EventShopData.eventShopPointData.userPt.ToString();
                    RefreshPage();
                }
                #endregion
                break;
        }
    }

    private void SetUpHelpButton() {
        // If either object is unassigned, neither visibility is changed.
        if (m_helpButton == null || m_downloadHelpButton == null) {
            return;
        }

        // A non-empty downloaded image name shows the downloaded button and hides the built-in
        // one; otherwise the reverse.
        if (!string.IsNullOrEmpty(m_EventShopData.helpButtonImg)) {
            EnableRenderer(m_downloadHelpButton, m_EventShopData.helpButtonImg);
            m_helpButton.gameObject.SetActive(false);
            m_downloadHelpButton.gameObject.SetActive(true);
        } else {
            m_helpButton.gameObject.SetActive(true);
            m_downloadHelpButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If either object is unassigned, neither visibility is changed.
    /// </summary>
    private void SetUpTitleImage() {
        if (m_titleImgae == null || m_downloadTitleImage == null) {
            return;
        }

        // A non-empty title image name shows the downloaded title and hides the built-in one;
        // otherwise the reverse.
        if (!string.IsNullOrEmpty(m_EventShopData.titleImg)) {
            EnableRenderer(m_downloadTitleImage, m_EventShopData.titleImg);
            m_titleImgae.SetActive(false);
            m_downloadTitleImage.gameObject.SetActive(true);
        } else {
            m_titleImgae.SetActive(true);
            m_downloadTitleImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ページを更新する
    /// </summary>
    private void RefreshPage() {
        // The list is read from the manager again each time, so it reflects the latest fetch.
        m_itemList = m_EventItemShopManager.GetDataList();

        // Without paging the slice is the whole list, starting at 0.
        m_StartIdx = 0;
        m_TargetCount = m_itemList.Count;
        if (m_EventShopData.isPaging) {
            // Pages are 1-based; the first branch covers lists shorter than one page. Example: 40
            // items on page 3 gives start 30, and 40 < 45, so the count is 10.
            int pageIndex = m_CurrentPage - 1;

            if (pageIndex >= 0) {
                m_StartIdx = pageIndex * PAGE_ITEM_LIMIT;
                if (m_itemList.Count < PAGE_ITEM_LIMIT) {
                    m_TargetCount = m_itemList.Count;
                } else if (m_itemList.Count < m_StartIdx + PAGE_ITEM_LIMIT) {
                    m_TargetCount = m_itemList.Count - m_StartIdx;
                } else {
                    m_TargetCount = PAGE_ITEM_LIMIT;
                }
            }
        }
        // Only icons for the visible slice are downloaded before OnIconTextureDownloadFinished
        // builds the rows.
        m_EventItemShopManager.DownloadIconTexture(OnIconTextureDownloadFinished, m_StartIdx, m_TargetCount);
    }

    /// <summary>
    /// An empty name only deactivates the renderer; a non-empty name sets its texture but does not
    /// reactivate it.
    /// </summary>
    private void EnableRenderer(Renderer targetRenderer, string imgName, bool isSacle = true) {
        if (targetRenderer == null) {
            return;
        }

        if (string.IsNullOrEmpty(imgName)) {
            targetRenderer.gameObject.SetActive(false);
            return;
        }

        // The texture must already be downloaded by the manager under this image name.
        Texture2D tex = m_EventItemShopManager.GetTextureByImageName(imgName);
        Utils.SetRendererMainTexture(targetRenderer, tex, isSacle);
    }

    /// <summary>
    /// アイコンテクスチャダウンロード終了
    /// </summary>
    public void OnIconTextureDownloadFinished(EventItemShopManager.DOWNLOAD_RESULT result) {
        // Failure closes the shop, whether this is the first load or a page change.
        if (result == EventItemShopManager.DOWNLOAD_RESULT.FAILED) {
            Close(true);
            return;
        }

        // Full scale is restored first; the first-open path then flattens y so the open animation
        // can grow it.
        m_Root.transform.localScale = Vector3.one;

        // An empty list closes the shop instead of showing an empty window.
        if (m_itemList == null || m_itemList.Count <= 0) {
            Close(true);
            return;
        }

        // One price label texture is shared by every row.
        Texture2D texture = m_EventItemShopManager.GetPriceLabelTexture();

        int targetCount = m_TargetCount;
        // The end index is exclusive. Example: start 15 and count 10 cover items 15 to 24.
        int targetLastIndex = m_StartIdx + targetCount;

        if (m_IsFirst) {
            m_IsFirst = false;

            // アイテム作成
            for (int loop = m_StartIdx; loop < targetLastIndex; loop++) {
                // A null entry makes no row, so the row list can be shorter than targetCount.
                if (m_itemList[loop] == null) {
                    continue;
                }
                // On the first pass the index is absolute, and the paged start index is 0 because
                // the page is 1.
                CreateContainer(loop, texture);
            }

            // スクロールビュー割当
            m_EventItemShopScrollview.Initialize(targetCount, m_ScrollViewCamera);

            // 初回オープンアニメーション
            Vector3 scale = m_Root.transform.localScale;
            // Height 0 lets RootAnimation grow the window from a flat line.
            scale.y = 0f;
            m_Root.transform.localScale = scale;

            if (m_EventShopData.isPaging) {
                // ページ総数
                int totalPage = Mathf.CeilToInt((float)m_itemList.Count / (float)PAGE_ITEM_LIMIT);
                if (m_PagingController != null) {
                    m_PagingController.Setup(PAGE_MIN, totalPage);
                }
            }

            // The callback is named by string, so the method name OnOpenComplete must stay in step
            // with it.
            RootAnimation(true, "OnOpenComplete");
        } else {
            // アイテム再割当
            if (m_EventShopData.isPaging) {
                // A page press only refreshes the bar's current page and releases the previous
                // page's resources; a reload after purchase sets the bar up again because the item
                // count may have changed.
                if (m_IsPageChange) {
                    if (m_PagingController != null) {
                        m_PagingController.RefreshInfo(m_CurrentPage);
                    }
                    m_EventItemShopManager.ReleaseResourceFromChangePage();
                    // Cleared so the next reload after a purchase takes the setup branch.
                    m_IsPageChange = false;
                } else {
                    // ページ総数
                    int totalPage = Mathf.CeilToInt((float)m_itemList.Count / (float)PAGE_ITEM_LIMIT);
                    if (m_PagingController != null) {
                        m_PagingController.Setup(PAGE_MIN, totalPage);
                    }
                }
            }

            // Rows are reused by slot. Example: 15 rows and a 10-item page refresh slots 0 to 9
            // and destroy slots 10 to 14.
            int currentLength = m_itemContainerList.Count;
            for (int loop = 0; loop < targetCount; loop++) {
                if (loop < currentLength) {
                    // 既にあるので、再割当処理
                    m_itemContainerList[loop].RefreshData(m_itemList[loop + m_StartIdx], texture);
                } else {
                    // New rows are appended when the slice is longer than the current row list.
                    CreateContainer(loop, texture);
                }
            }

            // 次の対象が以上なら、それを削除する
            if (currentLength > targetCount) {
                // Extra GameObjects are destroyed first, then the list entries are removed in one
                // range.
                for (int loop = targetCount; loop < currentLength; loop++) {
                    var instance = m_itemContainerList[loop];
                    Destroy(instance.gameObject);
                    instance = null;
                }
                m_itemContainerList.RemoveRange(targetCount, currentLength - targetCount);
            }

            // The scroll view is sized again to the new slice length.
            m_EventItemShopScrollview.Initialize(targetCount, m_ScrollViewCamera);

            // Re-enables input through Reset once the rows are in place.
            AfterListRefreshed();
        }
    }

    /// <summary>
    /// イベントのアイテムを作成
    /// </summary>
    /// <param name="idx"></param>
    private void CreateContainer(int idx, Texture2D priceIconTexture) {
        UnityEngine.Object resource = null;
        // A storeType matching neither case leaves resource null.
        switch (m_EventShopData.storeType) {
            case (int)STORE_TYPE.DEFAULT:
                resource = Resources.Load("Prefabs/Event/Common/EventItemShopContainer");
                break;
            case (int)STORE_TYPE.CARD_EXCHANGE:
                resource = Resources.Load("Prefabs/Event/Common/EventItemShopCardExchangeContainer");
                break;
        }

        // The row is parented to the list root and given its slot position.
        GameObject instance = (GameObject)Instantiate(resource);

        instance.transform.parent = m_EventItemList.transform;
        // Each slot sits 105 units below the previous one: slot 3 lands at y -315.
        instance.transform.localPosition = new Vector3(0, idx * -105f, -1);
        instance.transform.localScale = Vector3.one;

        EventItemShopContainer itemContainer = instance.GetComponent<EventItemShopContainer>();
        // The data index adds the page offset to the slot; purchase and icon taps come back to
        // this controller.
        itemContainer.SetupInfo(m_itemList[idx + m_StartIdx], priceIconTexture, OnPressedPurchase, OnPressedCardIcon);

        // Added before UpdateItemInfo, so the row is already tracked when its display fills in.
        m_itemContainerList.Add(itemContainer);
        itemContainer.UpdateItemInfo();
    }
    #endregion

    #region コールバック関数
    //--------------------------------------------------
    /// <summary>
    /// オープンアニメーション完了コールバック
    /// </summary>
    private void OnOpenComplete() {
        // Reached by name from the open animation's oncomplete, so this name must match the
        // string.
        SetButtonEnable(true);

        // A random entry voice plays once input is enabled.
        PlayVoice(m_EventShopData.eventShopCharaData.enterVoice);
    }

    #region 背景関係関数
    //--------------------------------------------------
    /// <summary>
    /// 初回オープン時のシャドォーの折り割当
    /// </summary>
    private void ShowShadow() {
        // Only activates the shadow; any fade is done by ShadowAnimation.
        if (m_Shadow != null) {
            m_Shadow.SetActive(true);
        }
    }

    /// <summary>
    /// シャドォーのアニメーション
    /// </summary>
    public void ShadowAnimation(bool isOpen) {
        // Open fades to alpha 0.5 and close fades to 0, both over 0.3 seconds.
        float value = 0f;
        if (isOpen) {
            value = 0.5f;
        }

        Hashtable args = new Hashtable();
        args.Add("a", value);
        args.Add("time", 0.3f);
        args.Add("easetype", iTween.EaseType.easeInOutQuad);
        iTween.ColorTo(m_Shadow, args);
    }

    /// <summary>
    /// Rootアニメーション
    /// </summary>
    private void RootAnimation(bool isOpen, string OnAnimationFinished) {
        // Closing shrinks y to 0 in 0.2 seconds; opening grows it to 1 in 0.3 seconds.
        float scale = 0;
        float animTime = 0.2f;
        if (isOpen) {
            scale = 1f;
            animTime = 0.3f;
        }

        // 拡縮アニメーション
        Hashtable args = new Hashtable();
        args.Add("y", scale);
        args.Add("islocal", true);
        args.Add("time", animTime);
        args.Add("easetype", iTween.EaseType.easeInOutQuad);
        args.Add("oncomplete", OnAnimationFinished);    // アニメ終了時に呼ばれるコールバックを指定
        args.Add("oncompletetarget", this.gameObject);  // アニメ終了時に呼ばれるコールバックの対象gameObjectを指定
        // Only the y scale is animated, in local space.
        iTween.ScaleTo(m_Root, args);
    }
    #endregion

    /// <summary>
    /// 閉じる
    /// </summary>
    private void Close(bool isPlayVoice = true) {
        // プロトコル通信しているなら処理しない
        if (NetworkRequestManager.GetInstance().isConnecting()) {
            // While a request is in flight a close request is dropped, not queued.
            return;
        }
        // リソースダウンロード中なら処理しない
        if (m_EventItemShopManager.IsDownloading()) {
            // Likewise dropped while the manager is still downloading.
            return;
        }

        // An open confirm dialog is dismissed with the shop.
        if (m_EventShopConfirmDialog != null) {
            m_EventShopConfirmDialog.Close();
        }

        // Input is shut off so nothing is pressed during the shrink.
        SetButtonEnable(false);

        // OnCloseComplete, which runs the callback and destroys the object, is reached only
        // through this animation, so it needs m_Shadow to be assigned.
        if (m_Shadow != null) {
            RootAnimation(false, "OnCloseComplete");
        }


        // Voice再生
        if (isPlayVoice == true && m_EventShopData != null) {
            // The exit voice needs loaded shop data, so an early close plays nothing.
            PlayVoice(m_EventShopData.eventShopCharaData.outVoice);
        }
    }

    /// <summary>
    /// Reached by name from the close animation.
    /// </summary>
    private void OnCloseComplete() {
        if (m_closeCallBack != null) {
            if (m_EventShopData != null) {
                // The ticket total goes into the shop data, so the caller sees it in the callback.
                m_EventShopData.buyGalleyTicketCount = m_buyGalleryTicketCount;
            }
            m_closeCallBack.Invoke(m_EventShopData);
        }

        // 外部タップを有効にするダイアログを削除
        if (EL_Singleton<DialogManager>.GetInstance() != null) {
            // Matches the registration made in Setup.
            EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(this.gameObject);
        }

        // Destroying the object ends this instance; every child dialog and row goes with it.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// [ボタン] 閉じる
    /// </summary>
    /// <param name="button"></param>
    private void OnPressedCloseButton(EX2D_Button button) {
        // The close button always asks for the exit voice.
        Close(true);
    }

    /// <summary>
    /// Single switch for all input: close, help, scrolling, the paging bar and every row.
    /// </summary>
    private void SetButtonEnable(bool isEnable) {
        m_ClosedButton.ButtonEnable = isEnable;
        m_helpButton.ButtonEnable = isEnable;

        m_EventItemShopScrollview.SetTouchEnable(isEnable);

        if (m_PagingController != null) {
            m_PagingController.SetButtonEnable(isEnable);
        }

        // Unity objects that were destroyed compare equal to null, so such rows are skipped.
        if (m_itemContainerList != null) {
            int length = m_itemContainerList.Count;
            for (int loop = 0; loop < length; loop++) {
                if (m_itemContainerList[loop] == null) {
                    continue;
                }

                m_itemContainerList[loop].SetButtonEnable(isEnable);
            }
        }
    }

    /// <summary>
    /// ショップアイテム詳細を割り当てる
    /// </summary>
    /// <param name="targetItemData">選択されたアイテム</param>
    private void OnPressedCardIcon(EventItemShopData targetItemData) {
        if (m_EventItemShopManager == null) {
            return;
        }
        m_TargetDetailItemData = targetItemData;

        CardData cardData = null;
        ItemCommon itemData = null;
        // Point shops show the product; card exchange shows requestProduct, the card the user
        // trades in.
        switch (m_EventShopData.storeType) {
            case (int)STORE_TYPE.DEFAULT:
                itemData = m_TargetDetailItemData.product;
                if (m_TargetDetailItemData.product != null && m_TargetDetailItemData.product.cardData != null) {
                    cardData = m_TargetDetailItemData.product.cardData;
                }
                break;
            case (int)STORE_TYPE.CARD_EXCHANGE:
                itemData = m_TargetDetailItemData.requestProduct;
                if (m_TargetDetailItemData.requestProduct != null && m_TargetDetailItemData.requestProduct.cardData != null) {
                    cardData = m_TargetDetailItemData.requestProduct.cardData;
                }
                break;
        }

        // Without card data the description is shown if there is one; an empty description leaves
        // the tap with no effect.
        if (cardData == null) {
            string description = m_TargetDetailItemData.description;
            if (string.IsNullOrEmpty(m_TargetDetailItemData.description)) {
                return;
            }

            Utils.ShowSimpleOkDialog(Utils.ReplaceReturnCodeToLocal(description), null);
        } else {
            // Input stays off until the textures arrive or the download reports null.
            SetButtonEnable(false);
            m_EventItemShopManager.DownloadCardDetailTexture(cardData, (Texture2D[] textureList) => {
                OnCompleteDownload(itemData, textureList);
            });
        }
    }

    private void OnCompleteDownload(ItemCommon itemData, Texture2D[] textureList) {
        // Null textures restore input and show nothing.
        if (textureList == null) {
            SetButtonEnable(true);
            return;
        }

        // データを設定
        itemData.cardData.plusStatus = itemData.plus;
        itemData.cardData.manaPlusLimit = itemData.limitPlus;
        var info = new SetupInfo(itemData.cardData);
        // The detail view shows the card at level 1.
        info.SetLvAsOne();
        info.SetImages(textureList, itemData.cardData.rarity);

        // 画面表示
        m_StatusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        m_StatusObj.transform.parent = this.gameObject.transform;
        m_StatusObj.transform.localPosition = new Vector3(0, 0, -1.0f);
        m_StatusObj.transform.localScale = Vector3.one;
        cardStatusView cardView = m_StatusObj.GetComponent<cardStatusView>();
        cardView.Setup(info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.EVENTREWARD);
        // The legend event is removed again when the view closes, so the handler is not left
        // attached.
        cardView.OnLegendActive += OnTapLegendButton;

        // こっち側の表示を消す
        if (m_Root != null) {
            // The shop list is hidden while the card view covers it.
            m_Root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// カード育成画面クローズ時のコールバック
    /// </summary>
    /// <param name="result">結果</param>
    private void OnCardStatusViewCloseComplete(int result) {
        // Unsubscribes before destroying, matching the subscription in OnCompleteDownload.
        if (m_StatusObj != null) {
            cardStatusView cardView = m_StatusObj.GetComponent<cardStatusView>();
            if (cardView != null) {
                cardView.OnLegendActive -= OnTapLegendButton;
            }
            Destroy(m_StatusObj);
            m_StatusObj = null;
        }

        // Input and the list come back only after the view is gone.
        SetButtonEnable(true);
        m_TargetDetailItemData = null;

        // こっち側の表示を戻す
        if (m_Root != null) {
            m_Root.gameObject.SetActive(true);
        }
    }

    #region 購入処理系
    //--------------------------------------------------
    /// <summary>
    /// 購入ボタンを押した
    /// </summary>
    /// <param name="targetItemData">購入するアイテム</param>
    private void OnPressedPurchase(EventItemShopData targetItemData) {
        // Taps before the manager exists, or with no item, are ignored.
        if (m_EventItemShopManager == null || targetItemData == null) {
            return;
        }

        // A sold-out item ignores the tap without a message.
        if (targetItemData.IsSoldOut()) {
            return;
        }

        int userHasPoint = 0;
        int possibleCount = 0;

        switch (m_EventShopData.storeType) {
            case (int)STORE_TYPE.DEFAULT:
                userHasPoint = m_EventShopData.eventShopPointData.userPt;
                // The point shop checks price against points and names the currency in the error.
                if (!targetItemData.IsPointEnough(userHasPoint)) {
                    Utils.ShowSimpleOkDialog(string.Format(GameString.GetString("EVENT_SHOP_ERR_NOT_ENOUGH_CURRENCY"), m_EventShopData.eventShopPointData.title), null);
                    return;
                }

                // The dialog's maximum count comes from the item's own purchase-limit rule.
                possibleCount = targetItemData.GetAblePurchaseLimit(userHasPoint);

                break;
            case (int)STORE_TYPE.CARD_EXCHANGE:
                // In card exchange the number of requested cards the user owns acts as the
                // currency.
                userHasPoint = targetItemData.userHasCount;
                if (userHasPoint <= 0) {
                    Utils.ShowSimpleOkDialog(string.Format(GameString.GetString("EVENT_SHOP_ERR_NOT_ENOUGH_CURRENCY"), targetItemData.requestProduct.cardData.name), null);
                    return;
                }

                // A limit of 0 means no cap, so the maximum is the owned count; otherwise it is
                // the smaller of owned and remaining. Example: own 5, limit 3, bought 1 gives 2.
                if (targetItemData.limit == 0) {
                    possibleCount = targetItemData.userHasCount;
                } else {
                    possibleCount = Mathf.Min(userHasPoint, targetItemData.limit - targetItemData.purchasedCount);
                }
                break;
        }

        // A maximum of 0 returns quietly with input still enabled.
        if (possibleCount <= 0) {
            return;
        }

        // Input stays off until Reset runs after a cancel, a failure or a finished reload.
        SetButtonEnable(false);

        m_TargetPurchaseItemData = targetItemData;
        // The id is kept apart from the item data because Reset nulls the data.
        m_TargetPurchaseItemId = targetItemData.id;

        switch (m_EventShopData.storeType) {
            case (int)STORE_TYPE.DEFAULT:
                // The count dialog is parented here at z -50, in front of the list.
                var dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/EventItemCountSelectDialog"))).GetComponent<EventItemCountSelectDialog>();
                dialog.transform.parent = this.gameObject.transform;
                dialog.transform.localPosition = new Vector3(0f, 0f, -50f);
                dialog.transform.localScale = Vector3.one;

                Texture2D textture = m_EventItemShopManager.GetPriceLabelTexture();
                dialog.Initialize(m_TargetPurchaseItemData, textture, userHasPoint, possibleCount, OnCountSelectDialogClosed);
                break;
            case (int)STORE_TYPE.CARD_EXCHANGE:
                var cardExchangeDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/CardExchangeCountSelectDialog"))).GetComponent<CardExchangeCountSelectDialog>();
                cardExchangeDialog.transform.parent = this.gameObject.transform;
                cardExchangeDialog.transform.localPosition = new Vector3(0f, 0f, -50f);
                cardExchangeDialog.transform.localScale = Vector3.one;

                Texture2D textture2 = m_EventItemShopManager.GetPriceLabelTexture();
                ItemCommon requestItem = m_TargetPurchaseItemData.requestProduct;
                string cardName = requestItem.cardData.name;
                Texture2D targetTexture = m_TargetPurchaseItemData.requestProductTexture;

                // The product's typeValue is passed as the dialog's maximum mana.
                int maxMana = m_TargetPurchaseItemData.product.typeValue;
                cardExchangeDialog.Initialize(requestItem, cardName, targetTexture, textture2, userHasPoint, possibleCount,maxMana, OnCountSelectDialogClosed);
                break;
        }
    }

    /// <summary>
    /// カウント選択ダイアログで確定ボタンを押したら
    /// </summary>
    /// <param name="result">OK押下</param>
    /// <param name="count">購入個数</param>
    private void OnCountSelectDialogClosed(CountSelectDialogWithSlideBarBase.Result result, int count) {
        // Any result other than DECIDED, or an invalid count, falls through to Reset.
        if (result == CountSelectDialogWithSlideBarBase.Result.DECIDED) {
            EventItemShopData itemData = m_TargetPurchaseItemData;

            // 購入個数が０以上か、可能数より少ないかチェック
            if (count > 0 && itemData.GetIsAllowPurchase(count)) {
                // Saved for the ticket total, which is updated only when the purchase succeeds.
                m_buyCount = count;
                string resultName = string.Empty;
                switch (m_EventShopData.storeType) {
                    case (int)STORE_TYPE.DEFAULT:
                        resultName = itemData.name;
                        break;
                    case (int)STORE_TYPE.CARD_EXCHANGE:
                        resultName = itemData.requestProduct.cardData.name;
                        break;
                }

                // The message template takes the display name and the count.
                string confirmMsg = string.Format(
                    GameString.GetString("EVENT_SHOP_PURCHASE_CONFIRM"),
                    resultName,
                    count
                    );

                string warningText = string.Empty;
                if (!string.IsNullOrEmpty(itemData.warningText)) {
                    warningText = Utils.ReplaceReturnCodeToLocal(itemData.warningText);
                }

                // Not parented to this object, so it is not destroyed along with the shop.
                GameObject confirm = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/EventShopConfirmDialog"));
                m_EventShopConfirmDialog = confirm.GetComponent<EventShopConfirmDialog>();
                m_EventShopConfirmDialog.Setup(
                    confirmMsg,
                    warningText,
                    () => {
                        // The request uses the item captured in this closure, not the field, so a
                        // later Reset cannot null it.
                        m_EventItemShopManager.RequestPurchaseItem(m_ShopID, itemData.id, count, itemData.userHasCount, OnPurchasedItemCallback);
                    },
                    () => {
                        // Cancelling the confirm dialog returns the shop to idle.
                        Reset();
                    });
                // Returning skips Reset, so input stays off while the confirm dialog is up.
                return;
            }
        }
        Reset();
    }

    /// <summary>
    /// 状態を元に戻す
    /// </summary>
    private void Reset() {
        // Clears the pending purchase and turns input back on.
        m_TargetPurchaseItemData = null;
        SetButtonEnable(true);
    }

    /// <summary>
    /// 購入処理のコールバック
    /// </summary>
    private void OnPurchasedItemCallback(EventItemShopManager.PURCHASE_RESULT result, EventItemShopManager.PURCHASE_ERROR_TYPE errorType, PurchaseEventItemData data) {
        string message = string.Empty;

        if (result == EventItemShopManager.PURCHASE_RESULT.FAILED) {
            // Each error type maps to a localized message; unlisted types use the point-data
            // message.
            switch (errorType) {
                case EventItemShopManager.PURCHASE_ERROR_TYPE.LIMIT_DATE:
                    message = GameString.GetString("EVENT_SHOP_ERR_TIME_LIMIT");
                    break;
                case EventItemShopManager.PURCHASE_ERROR_TYPE.NOT_ENOUGH_POINT:
                    message = GameString.GetString("EVENT_SHOP_ERR_ENOUGHT_POINT");
                    break;
                case EventItemShopManager.PURCHASE_ERROR_TYPE.POINT_DATA:
                    message = GameString.GetString("EVENT_SHOP_ERR_POINT_DATA");
                    break;
                case EventItemShopManager.PURCHASE_ERROR_TYPE.LIMIT_PURCHASE_COUNT:
                    message = GameString.GetString("EVENT_SHOP_ERR_POINT_DATA");
                    break;
                case EventItemShopManager.PURCHASE_ERROR_TYPE.VER_ERROR:
                    message = GameString.GetString("RECOMMEND_UPDATE_VERSION");
                    break;
                case EventItemShopManager.PURCHASE_ERROR_TYPE.PRODUCT_TIME_LIMIT:
                    message = GameString.GetString("EVENT_SHOP_ERR_PRODUCT_TIME_LIMIT");
                    break;
                default:
                    message = GameString.GetString("EVENT_SHOP_ERR_POINT_DATA");
                    break;
            }

            // The confirm dialog is closed before the error shows.
            if (m_EventShopConfirmDialog != null) {
                m_EventShopConfirmDialog.Close();
            }

            // After the error is acknowledged, the shop closes without the exit voice.
            Action closeCallback = () => {
                Close(false);
            };

            // A version error shows the version dialog with a no-op callback, so the shop stays
            // open.
            if (errorType == EventItemShopManager.PURCHASE_ERROR_TYPE.VER_ERROR) {
                Utils.ShowInvalidVersionDialog(message, () => { });
            } else {
                Utils.ShowSimpleOkDialog(message, closeCallback);
            }

            // Input comes back at once, even while the error dialog is still shown.
            SetButtonEnable(true);
            return;
        } else {
            // A random purchase voice and a sound effect play on success.
            PlayVoice(m_EventShopData.eventShopCharaData.purchaseVoice);

            // 購入時SE再生
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);

            // #3533 ボタン側から購入終了エフェクト
            Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));


            // A positive nextStoreId switches this shop's id; observers are told, and the reload
            // after the result dialog uses the new id.
            if (data.nextStoreId > 0) {
                m_ShopID = data.nextStoreId;
                NotifyShopIdObserver();
            }

            // Saved for OpenPurchasedWindow, which runs after the confirm dialog finishes closing.
            m_Message = data.message;
            m_GotoType = data.gotoType;

            // #10745 ガチャチケット獲得数を設定
            if (m_GotoType == (int)DIALOG_TYPE.DIALOG_TYPE_TICKET) {
                // Ticket purchases add to the ticket total only when the event top's designType
                // equals 4.
                ActScoreEventTop eventTop = EL_Singleton<GameManager>.I.getActScoreEventTop();
                if (eventTop.designType == 4) {
                    m_buyGalleryTicketCount += m_buyCount;
                }
            }

            // The result window is reached only through the confirm dialog's close callback.
            if (m_EventShopConfirmDialog != null) {
                m_EventShopConfirmDialog.CloseWithCallback(OpenPurchasedWindow);
            }
        }
    }




    /// <summary>
    /// リフレッシュ終了時コールバック
    /// </summary>
    private void AfterListRefreshed() {
        // Only step after a list reload: the pending purchase is cleared and input comes back.
        Reset();
    }

    /// <summary>
    /// 購入結果表示ダイアログを開く
    /// </summary>
    private void OpenPurchasedWindow() {
        // A server message takes precedence over the gotoType message.
        if (!string.IsNullOrEmpty(m_Message)) {
            Utils.ShowSimpleOkDialog(m_Message, () => {
                OnClosePurchaseConfirmDialog();
            });
            // Reset runs before the dialog is dismissed; dismissing it then disables input again
            // for the reload.
            Reset();
            return;
        }

        string messgage = string.Empty;
        // Both present types share one message; material box has its own, and every other type,
        // tickets included, uses the normal message.
        switch (m_GotoType) {
            case (int)EventItemShopController.DIALOG_TYPE.DIALOG_TYPE_PRESENT:  // プレゼントボックス
            case (int)EventItemShopController.DIALOG_TYPE.DIALOG_TYPE_PRESENT_SUM:
                messgage = GameString.GetString("EVENT_SHOP_PURCHASED_CONFIRM_PRESENT");
                break;
            case (int)EventItemShopController.DIALOG_TYPE.DIALOG_TYPE_MATERIALBOX:  // 素材BOX
                messgage = GameString.GetString("EVENT_SHOP_PURCHASED_CONFIRM_MATERIALBOX");
                break;
            default:
                messgage = GameString.GetString("EVENT_SHOP_PURCHASED_CONFIRM_NORMAL");
                break;
        }

        Utils.ShowSimpleOkDialog(messgage, () => {
            OnClosePurchaseConfirmDialog();
        });
        Reset();
    }

    /// <summary>
    /// 購入後表示に出したダイアログを閉じる
    /// </summary>
    private void OnClosePurchaseConfirmDialog() {
        // Input stays off while the list reloads from page 1; the chain ends in
        // AfterListRefreshed, which turns input back on.
        SetButtonEnable(false);
        // The reload always returns to page 1, whichever page the purchase was made on.
        m_CurrentPage = 1;
        // The reload goes through OnGetListFinished again; with m_IsFirst false the rows are
        // reused, and because m_IsPageChange is false the paging bar is set up again.
        m_EventItemShopManager.RequestItemDataList(m_ShopID, OnGetListFinished);
    }

    /// <summary>
    /// トレイル演出の開始
    /// </summary>
    /// <param name="startTransform">手札箇所</param>
    /// <param name="targetTransform">上部コイン箇所</param>
    /// <param name="oncomplete">完了時関数</param>
    /// <returns></returns>
    private IEnumerator StartTrailEffect(Transform startTransform, Transform targetTransform, Action oncomplete) {
        // Each of the three effect stages is skipped if its asset is missing; with all three
        // present the sequence takes 0.4 + 0.6 + 0.03 = 1.03 seconds.
        ResourceHolder purchasedItemEffectAsset = m_EventItemShopManager.GetAssetByAssetName(m_EventShopData.GetPurchasedIconAssetNameWithPrefix());
        ResourceHolder trailEffectAsset = m_EventItemShopManager.GetAssetByAssetName(m_EventShopData.GetTrailAssetNameWithPrefix());
        ResourceHolder scoreUpEffectAsset = m_EventItemShopManager.GetAssetByAssetName(m_EventShopData.GetScoreUpAssetNameWithPrefix());

        if (purchasedItemEffectAsset != null) {
            // The first effect is attached to the bought card's icon and moved onto the Dialog
            // layer so it shows above the window.
            GameObject instance = (GameObject)Instantiate(purchasedItemEffectAsset.Resource);
            instance.transform.parent = startTransform;
            instance.transform.localPosition = Vector3.zero;

            // ダイアログ最前面表示
            Utils.SetLayerChildren(instance, "Dialog");

            // Each effect gets the volume adjuster added after it is created.
            VoteResultEffAudioCtrl audioCtrl = instance.AddComponent<VoteResultEffAudioCtrl>();
            if (audioCtrl != null) { audioCtrl.AdjustVolume(); }

            yield return new WaitForSeconds(0.4f);
        }

        if (trailEffectAsset != null) {
            // The same time drives both the tween and the wait, so the trail is destroyed as its
            // move ends.
            float trailTime = 0.6f;
            GameObject instance = (GameObject)Instantiate(trailEffectAsset.Resource);
            instance.transform.parent = startTransform;
            instance.transform.localPosition = Vector3.zero;

            // ダイアログ最前面表示
            Utils.SetLayerChildren(instance, "Dialog");

            VoteResultEffAudioCtrl audioCtrl = instance.AddComponent<VoteResultEffAudioCtrl>();
            if (audioCtrl != null) { audioCtrl.AdjustVolume(); }

            Vector3 targetPosition = targetTransform.position;
            // The target is a world position, taken when the move starts.
            iTween.MoveTo(instance, iTween.Hash(
                "position", targetPosition,
                "time", trailTime,
                "easeType", iTween.EaseType.easeOutQuad,
                "oncomplete", "OnCompleteMoveTrail",
                "oncompletetarget", this.gameObject
            ));


            yield return new WaitForSeconds(trailTime);

            Utils.SafeDestroy(ref instance);
        }

        if (scoreUpEffectAsset != null) {
            GameObject instance = (GameObject)Instantiate(scoreUpEffectAsset.Resource);
            // The score-up effect is not parented; it is placed at the target's world position.
            instance.transform.position = targetTransform.position;
            Utils.SetLayerChildren(instance, "Dialog");

            VoteResultEffAudioCtrl audioCtrl = instance.AddComponent<VoteResultEffAudioCtrl>();
            if (audioCtrl != null) { audioCtrl.AdjustVolume(); }

            yield return new WaitForSeconds(0.03f);
        }

        if (oncomplete != null) {
            // The completion action runs even if every asset was missing.
            oncomplete.Invoke();
        }
    }

    /// <summary>
    /// ヘルプメッセージを開く
    /// </summary>
    private void OnPressedHelp() {
        // The notification prefab is instantiated before the NotificationManager singleton is
        // fetched to open the page.
        Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The page address is AbstractNetworkAction.HOST with the shop's aboutUrl appended.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_EventShopData.aboutUrl, string.Empty);
    }

    /// <summary>
    /// ボイスデータがあればランダムで再生する
    /// </summary>
    /// <param name="voiceList"></param>
    private void PlayVoice(List<string> voiceList) {
        // A null or empty list plays nothing.
        if (voiceList != null && voiceList.Count > 0) {
            // The int overload excludes the upper bound, so a list of 3 picks index 0, 1 or 2.
            int random = UnityEngine.Random.Range(0, voiceList.Count);
            // Voice names in the list are stored without the "voice_" prefix.
            EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceList[random], SoundManager.VOICE_GROUP.EventShop, SoundManager.VOICE_PRIORITY.PLAYER);
        }
    }
    #endregion

    /// <summary>
    /// The legend toggle goes to whichever of the three managers currently exists.
    /// </summary>
    public void OnTapLegendButton(bool _isLegend) {
        if (EL_Singleton<AreaManager>.GetInstance() != null) { EL_Singleton<AreaManager>.I.OnTapLegendButton(_isLegend); }
        if (EL_Singleton<WorldManager>.GetInstance() != null) { EL_Singleton<WorldManager>.I.OnTapLegendButton(_isLegend); }
        if (EL_Singleton<EventPortalManager>.GetInstance() != null) { EL_Singleton<EventPortalManager>.I.OnTapLegendButton(_isLegend); }
    }

    #region [ボタン] -通常系-

    /// <summary>
    /// [ボタン] ページ遷移
    /// </summary>
    /// <param name="currentPage"></param>
    private void OnPressedPageButton(int currentPage) {
        // Input stays off until the new slice is loaded and AfterListRefreshed runs.
        SetButtonEnable(false);
        // The flag routes OnIconTextureDownloadFinished to the page-change branch.
        m_IsPageChange = true;
        m_CurrentPage = currentPage;
        RefreshPage();
    }
    #endregion
    #endregion

    #region 通知インターフェースまわり
    //--------------------------------------------------

    public void RegisterShopIdObserver(IEventItemShopIdObserver observer) {
        // Null observers are ignored; the same observer can be added twice and is then notified
        // twice.
        if (observer == null) {
            return;
        }
        if (m_shopIdObserverList == null) {
            m_shopIdObserverList = new List<IEventItemShopIdObserver>();
        }

        m_shopIdObserverList.Add(observer);
    }

    /// <summary>
    /// Runs only after a purchase changes the shop id.
    /// </summary>
    private void NotifyShopIdObserver() {
        if (m_shopIdObserverList == null || m_shopIdObserverList.Count == 0) {
            return;
        }

        int length = m_shopIdObserverList.Count;
        for (int loop = 0; loop < length; loop++) {
            IEventItemShopIdObserver activeObserver = m_shopIdObserverList[loop];
            if (activeObserver == null) {
                continue;
            }

            // Observers get the new id before the list reload uses it.
            activeObserver.OnChangeEventItemShopId(m_ShopID);
        }
    }

    /// <summary>
    /// Null observers are ignored; the list is created on first use.
    /// </summary>
    public void RegisterPointObserver(IEventItemShopPointObserver observer) {
        if (observer == null) {
            return;
        }
        if (m_pointObserverList == null) {
            m_pointObserverList = new List<IEventItemShopPointObserver>();
        }

        m_pointObserverList.Add(observer);
    }

    /// <summary>
    /// Called on every list load, before any rendering.
    /// </summary>
    private void NotifyPointObserver() {
        if (m_pointObserverList == null || m_pointObserverList.Count == 0) {
            return;
        }

        int length = m_pointObserverList.Count;
        for (int loop = 0; loop < length; loop++) {
            IEventItemShopPointObserver activeObserver = m_pointObserverList[loop];
            if (activeObserver == null) {
                continue;
            }

            // Sends the user points from the most recently loaded shop data.
            activeObserver.OnChangeEventItemShopPoint(m_EventShopData.eventShopPointData.userPt);
        }
    }
    #endregion

    /// <summary>
    /// Compared with the int gotoType from the purchase response.
    /// </summary>
    private enum DIALOG_TYPE {
        DIALOG_TYPE_NORMAL = -1,				// 何もなし
        DIALOG_TYPE_PRESENT = 0,				// プレゼントボックスに転送
        DIALOG_TYPE_PRESENT_SUM = 1,			// プレゼントBOXに転送(マイページがある場合、総大会)
        DIALOG_TYPE_MATERIALBOX = 2,			// 素材BOXに転送
        DIALOG_TYPE_TICKET = 3,                 // ガチャチケット
        /// <summary>
        /// No case of its own in OpenPurchasedWindow, so it gets the normal message.
        /// </summary>
        DIALOG_TYPE_OTHER = 4
    }

    /// <summary>
    /// Compared with the int storeType in the shop data.
    /// </summary>
    private enum STORE_TYPE {
        DEFAULT = 0,
        CARD_EXCHANGE = 1,
    }
}
