/*
 * Shows a scrollable dialog of clear-deck entries, built either from a quest's clear data
 * (Initialize) or from a favorites list for deck editing (InitializeOnDeckEdit). Each entry is a
 * ClearDeckItem created from a Resources prefab and parented under the swipe root. The arrangement
 * component lays the entries out, and the vertical scroll list then takes them over. Favorite
 * presses from items come back through OnPressFavorite, which records pending additions and
 * removals in two ID lists instead of changing the loaded data. IsContainsfavorite overlays those
 * lists on the server's favorites. On close or card edit, pending changes are posted first, and
 * the dialog closes or changes scene only after the post succeeds, while m_isAllowTap blocks taps
 * during refreshes, posts and the opening scroll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// クリアデッキダイアログ
/// </summary>
public class ClearDeckDialog : MonoBehaviour
{
    /// <summary>
    /// お気に入りの入力結果
    /// </summary>
    public enum FAVORITE_RESULT_TYPE
    {
        /// <summary>成功</summary>
        SUCCESS = 0,
        /// <summary>除外</summary>
        REMOVE,
        /// <summary>上限失敗</summary>
        FAIL_OF_FULL,
    };

    /// <summary>
    /// タイトル表示
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_dialogTitle;

    /// <summary>
    /// ヘッダー表示
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_dialogHeader;

    /// <summary>
    /// ヘッダーテキスト
    /// </summary>
    [SerializeField]
    private SysFontText m_headerText;

    /// <summary>
    /// 枠
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_frame;

    /// <summary>
    /// 枠文字
    /// </summary>
    [SerializeField]
    private SysFontText m_frameText;

    /// <summary>
    /// スワイプルートオブジェクト
    /// </summary>
    [SerializeField]
    private Transform m_swipeRoot;

    /// <summary>
    /// スクロールリスト
    /// </summary>
    [SerializeField]
    private VerticalScrollList m_scrollList;

    /// <summary>
    /// スクロールカメラ
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_scrollCamera;

    /// <summary>
    /// 並び替え
    /// </summary>
    [SerializeField]
    private UIArrangementScrollListItem m_uiArrangement;

    /// <summary>
    /// 更新ボタン
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_refreshButton;

    /// <summary>
    /// お知らせボタン
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_notificationButton;

    /// <summary>
    /// ボトムメニュールートオブジェクト
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject m_buttomMenuRoot;

    /// <summary>
    /// スクロールアイテム調整用の左上のピボット
    /// </summary>
    [SerializeField]
    private Transform m_pivotTopLeft;

    /// <summary>
    /// 通常時ののスクロールアイテムを並び替えない場合のピボットデフォルト位置
    /// </summary>
    private Vector3 DEFAULT_PIVOT_TOP_LEFT = new Vector3(-201, 266, 0);
    /// <summary>
    /// デッキ編集時ののスクロールアイテムを並び替えない場合のピボットデフォルト位置
    /// </summary>
    private Vector3 EDIT_DECK_SCENE_PIVOT_TOP_LEFT = new Vector3(-201, 288, 0);

    /// <summary>
    /// 通常時のスクロールアイテム同士の間隔
    /// </summary>
    private float DEFAULT_HEIGHT_INTERVAL = 10.0f;
    /// <summary>
    /// デッキ編集時のスクロールアイテム同士の間隔
    /// </summary>
    private float HEIGHT_INTERVAL_ON_EDITDECK = 30.0f;
    /// <summary>
    /// お気に入りの表示に合わせてスクロールする際のオフセット
    /// </summary>
    private float SLIDE_OFFSET = 50.0f;

    /// <summary>
    /// 最後の項目のサイズに掛ける係数
    /// </summary>
    private float LAST_ITEM_SIZE_OFFSET_COEFFICIENT = 1.1f;
    
    /// <summary>
    /// クリデデータ
    /// </summary>
    private ClearDeckData m_clearDeckData;

    /// <summary>
    /// クエストデータ
    /// </summary>
    private QuestData m_questData;

    /// <summary>
    /// エリアかどうか
    /// </summary>
    private bool m_isArea;
    
    /// <summary>
    /// 初期化済かどうか
    /// </summary>
    private bool m_isInitialized;
    
    /// <summary>
    /// 作成したクリアデッキリスト
    /// </summary>
    private List<UnityEngine.GameObject> m_itemObjList = new List<UnityEngine.GameObject>();

    /// <summary>
    /// 追加項目IDリスト
    /// </summary>
    private List<long> m_addIdList = new List<long>();

    /// <summary>
    /// 削除項目IDリスト
    /// </summary>
    private List<long> m_rmIdList = new List<long>();

    /// <summary>
    /// 閉じた際の動作
    /// </summary>
    private Action m_onClose;

    /// <summary>
    /// カード選択時のデリゲート
    /// </summary>
    private DeckSelector.OnUserCardPressedDelegate m_pressCardDel;

    /// <summary>
    /// タップ許可フラグ
    /// </summary>
    private bool m_isAllowTap;

    /// <summary>
    /// お気に入りをリクエスト完了時に実行する処理
    /// </summary>
    private Action m_onCpmpletePostFavoriteIdAction;

    /// <summary>
    /// スクロールカメラのgetterプロパティ
    /// </summary>
    public GameObject scrollCamera
    {
        get
        {
            return m_scrollCamera;
        }
    }

    /// <summary>
    /// 初期化を行います
    /// </summary>
    public void Initialize(QuestData questData, bool isArea, ClearDeckData data, DeckSelector.OnUserCardPressedDelegate pressCardDel)
    {
        // Without a deck list the method returns before any state is stored, so m_isInitialized
        // stays false and the dialog keeps its prefab defaults.
        if (data == null || data.clearDeckUserDataList == null)
        {
            return;
        }
        // 見た目の切り分け
        m_refreshButton.SetActive(true);
        // Quest mode shows the refresh button, bottom menu and header and hides the title;
        // InitializeOnDeckEdit sets each of these to the opposite state.
        m_buttomMenuRoot.SetActive(true);
        m_dialogHeader.SetActive(true);
        m_dialogTitle.SetActive(false);
        // The notification button appears only when the data has a non-empty notification URL,
        // which OnPressNotification appends to the network host.
        m_notificationButton.SetActive(!String.IsNullOrEmpty(data.notificationUrl));

        // The top-left pivot positions the scroll items; quest mode uses y 266 while deck-edit
        // mode uses 288, 22 units higher.
        m_pivotTopLeft.localPosition = DEFAULT_PIVOT_TOP_LEFT;

        m_headerText.Text = questData.title;
        
        // These values are used later: m_isArea and m_questData by RequestClearDeck when
        // refreshing, and m_pressCardDel by each item's card-tap callback.
        m_isArea            = isArea;
        m_questData         = questData;
        m_clearDeckData     = data;
        m_pressCardDel      = pressCardDel;

        // Refresh runs while m_isInitialized is still false, so this first build initializes the
        // scroll list instead of resetting it.
        Refresh();
        m_isInitialized     = true;
    }

    /// <summary>
    /// デッキ編集画面用の初期化を行います
    /// </summary>
    public void InitializeOnDeckEdit(long selectedID, FavoriteClearDeckData data, DeckSelector.OnUserCardPressedDelegate pressCardDel, ClearDeckItem.OnPressDelegate pressDel)
    {
        // With no favorites list the method returns without building items, and m_isAllowTap stays
        // false because the closing scroll never runs.
        if (data == null || data.clearDeckUserDataList == null)
        {
            return;
        }

        // 見た目の切り分け
        m_refreshButton.SetActive(false);
        m_buttomMenuRoot.SetActive(false);
        m_dialogHeader.SetActive(false);
        m_dialogTitle.SetActive(true);
        m_notificationButton.SetActive(!String.IsNullOrEmpty(data.notificationUrl));

        // Deck-edit mode places the pivot 22 units higher than quest mode (288 vs 266).
        m_pivotTopLeft.localPosition = EDIT_DECK_SCENE_PIVOT_TOP_LEFT;

        // データをもとにアイテムを作る
        m_clearDeckData = data;
        // Deck-edit entries use the favorite-item prefab; Refresh loads the plain item prefab
        // instead, and these objects are not added to m_itemObjList.
        var resObj = Resources.Load("Prefabs/ClearDeck/ClearDeckFavoriteItem");
        // isSelected and movePosY together work out how far to scroll so that the entry whose id
        // equals selectedID comes into view.
        bool isSelected = false;
        float movePosY = 0.0f;
        List<UIScrollListItem> itemList = new List<UIScrollListItem>();
        // Null entries are skipped but still use up an index, so item names and the index passed
        // to Setup keep their positions in the data list.
        for (int i = 0, iCnt = data.clearDeckUserDataList.Count; i < iCnt; i++)
        {
            if (data.clearDeckUserDataList[i] == null)
            {
                continue;
            }

            GameObject item = Instantiate(resObj) as GameObject;
            item.name   = "ClearDeckFavoriteItem_" + i.ToString();
            Transform trans     = item.transform;
            trans.parent    = m_swipeRoot;
            Utils.InitTransform(trans);

            bool isSelfSelected             = selectedID == data.clearDeckUserDataList[i].id;
            ClearDeckItem clearDeckItem     = item.GetComponent<ClearDeckItem>();
            // The overload that takes an int index marks the entry as a favorite item, which gives
            // it a taller size when it has no comment.
            clearDeckItem.Setup(i, data.clearDeckUserDataList[i], pressCardDel, ClearDeckItem.VIEW_TYPE.DECK_EDIT, isSelfSelected);
            // No favorite delegate is set here, so the item's button press calls pressDel with the
            // entry's id.
            clearDeckItem.SetOnPressDelgate(pressDel);
            Utils.SetLayerChildren(item, "CustomUI");

            UIScrollListItem i_item     = item.GetComponent<UIScrollListItem>();
            itemList.Add(i_item);

            // Heights are summed from the second entry until the selected one is found, and the
            // first entry adds nothing. Example: three entries of height 200 with the third
            // selected give 200 + 200 - 50 = 350.
            if (!isSelected && i != 0) // 選択しページを決定します
            {
                movePosY += i_item.Size.y;

                if (isSelfSelected)
                {
                    isSelected = true;
                    movePosY -= SLIDE_OFFSET;
                }
            }
        }

        // If no entry matched, or the first entry is the selected one, the summed heights are
        // discarded and the list stays at the top.
        if (!isSelected)
        {
            movePosY = 0.0f;
        }

        // リスト並び替え
        m_uiArrangement.IntervalHeight = HEIGHT_INTERVAL_ON_EDITDECK;
        // Deck-edit mode lays the entries out with 30 units of spacing before the scroll list is
        // initialized over them.
        m_uiArrangement.Reposition(itemList);

        // ダイアログのスクロール
        m_scrollList.Initialize();
        // Only the y of the swipe root's current position is replaced, and it is capped at the
        // scroll list's maximum swipe length so the target never goes past the end of the list.
        Vector3 velocity    = m_scrollList.swipeRoot.localPosition;
        velocity.y          = Mathf.Min(movePosY, m_scrollList.maxSwipeLength);

        // In this mode taps become allowed only when the one-second scroll animation finishes.
        PlayScrollAnimation(m_scrollList.swipeRoot, velocity, 1.0f, () => 
        {
            m_isAllowTap = true;
        });
    }

    /// <summary>
    /// データを更新します
    /// </summary>
    private void Refresh()
    {
        // テキスト切り替え
        if (m_clearDeckData.clearDeckUserDataList.Count <= 0)
        {
            // An empty list shows a localized placeholder text in the frame, and the loop below
            // then creates no items.
            if (m_frameText != null)
            {
                m_frameText.gameObject.SetActive(true);
                m_frameText.Text = GameString.GetString("CLEAR_DECK_CANNOT_SHOW_DECK");
            }
        }
        else
        {
            m_frameText.gameObject.SetActive(false);
        }

        // アイテム表示
        UnityEngine.Object clearDeckFavoriteItemObj     = Resources.Load("Prefabs/ClearDeck/ClearDeckItem");
        int listCount                                   = m_clearDeckData.clearDeckUserDataList.Count;
        List<UIScrollListItem> itemList                 = new List<UIScrollListItem>();
        for (int i = 0; i < listCount; i++)
        {
            if (m_clearDeckData.clearDeckUserDataList[i] == null)
            {
                continue;
            }

            GameObject item     = Instantiate(clearDeckFavoriteItemObj) as GameObject;
            item.name = "ClearDeckItem_" + i.ToString();
            Transform trans     = item.transform;
            trans.parent    = m_swipeRoot;
            Utils.InitTransform(trans);

            ClearDeckItem clearDeckItem     = item.GetComponent<ClearDeckItem>();
            // The card-tap callback checks m_isAllowTap when the tap happens, so taps are ignored
            // while a refresh or favorite post is running.
            clearDeckItem.Setup(m_clearDeckData.clearDeckUserDataList[i], (UserDeckData _deckData) =>
            {
                if (m_isAllowTap)
                {
                    m_pressCardDel(_deckData);
                }
            }, ClearDeckItem.VIEW_TYPE.QUEST_LIST, IsContainsfavorite(m_clearDeckData.clearDeckUserDataList[i].id));
            // Favorite presses go to OnPressFavorite, whose result tells the item which icon to
            // show.
            clearDeckItem.SetOnPressFavoriteDelgate(OnPressFavorite);
            Utils.SetLayerChildren(item, "CustomUI");
            // Quest-mode items are tracked here so that CleanCurrentInfo can destroy them before
            // the next build.
            m_itemObjList.Add(item);

            UIScrollListItem i_item     = item.GetComponent<UIScrollListItem>();

            // 最後の項目だけ大きくして目立たせる
            if (i == listCount - 1)
            {
                // The last index is compared with listCount, which counts null entries, so no
                // entry is enlarged when the last entry is null. Example: a size of (380, 200)
                // becomes (418, 220).
                i_item.Size *= LAST_ITEM_SIZE_OFFSET_COEFFICIENT;
            }

            itemList.Add(i_item);
        }

        // リスト並び替え
        m_uiArrangement.IntervalHeight = DEFAULT_HEIGHT_INTERVAL;
        m_uiArrangement.Reposition(itemList);

        // The first build initializes the scroll list; later builds after a server refresh reset
        // its scroll position and pass it the new items.
        if (!m_isInitialized)
        {
            m_scrollList.Initialize();
        }
        else
        {
            m_scrollList.ResetScroll();
            m_scrollList.Reflesh(itemList);
        }

        // Taps and touch collision are turned back on here after OnPressRefresh turned them off
        // before requesting new data.
        m_isAllowTap = true;
        m_scrollList.enabelTouchCollision   = true;
    }

    /// <summary>
    /// IDがお気に入りに含まれるかを返します
    /// </summary>
    private bool IsContainsfavorite(long clearDeckId)
    {
        // The server's favorite ids are the starting point and pending edits are applied on top;
        // because the add list is checked last, an id in both lists counts as a favorite.
        bool isFavorite = m_clearDeckData.favoriteIds.Contains(clearDeckId);

        // 編集中のデータも反映
        if (m_rmIdList.Contains(clearDeckId))
        {
            isFavorite = false;
        }
        if (m_addIdList.Contains(clearDeckId))
        {
            isFavorite = true;
        }

        return isFavorite;
    }

    /// <summary>
    /// 現在の情報を破棄します。
    /// </summary>
    private void CleanCurrentInfo()
    {
        // The item objects from the last Refresh are destroyed, the card textures of the current
        // data are released and the data reference is cleared. m_addIdList and m_rmIdList are not
        // touched, so pending favorite edits carry over into the rebuilt list.
        int listCount = m_itemObjList.Count;
        for (int i = 0; i < listCount; i++)
        {
            GameObject item = m_itemObjList[i];
            Destroy(item);
        }

        m_itemObjList = new List<GameObject>();
        // This must run before m_clearDeckData is cleared, because ReleaseCardSmallTexture
        // releases textures only when the data is still set.
        ReleaseCardSmallTexture();
        m_clearDeckData = null;
    }

    /// <summary>
    ///初期位置よりスクロール
    /// </summary>
    private void PlayScrollAnimation(Transform targetTrans, Vector3 targetPos, float animationTime, Action onComp)
    {
        StartCoroutine(_ScrollAnimation(targetTrans, targetPos, animationTime, onComp));
    }

    /// <summary>
    /// アニメーションします。
    /// </summary>
    private IEnumerator _ScrollAnimation(Transform targetTrans, Vector3 targetPos, float animationTime, Action onComp)
    {
        float time    = 0f;

        while (true)
        {
            // Each frame lerps from the current position, not the first one, by the elapsed
            // fraction of animationTime, so the motion slows toward the end. Because Lerp clamps
            // its fraction to 1, the root lands exactly on the target.
            time += Time.deltaTime;
            Vector3 satrtPos    = targetTrans.localPosition;
            Vector3 pos         = Vector3.Lerp(satrtPos, targetPos, (time / animationTime));
            targetTrans.localPosition = pos;

            // The check comes after the move, so the last frame past animationTime still sets the
            // final position before the loop ends and onComp is invoked.
            if (animationTime < time)
            {
                break;
            }

            yield return null;
        }
        onComp.Invoke();
    }

    /// <summary>
    /// クリアデッキ画面を閉じた際の動作
    /// </summary>
    public void SetOnCloseDelegate(Action _onClose)
    {
        m_onClose = _onClose;
    }

    /// <summary>
    /// 読み込んだ小テクスチャデータを解放します
    /// </summary>
    public void ReleaseCardSmallTexture()
    {
        if (m_clearDeckData != null)
        {
            m_clearDeckData.ReleaseCardTexture();
        }
    }

    /// <summary>
    /// 閉じるボタン押下処理
    /// </summary>
    private void OnPressClose(EX2D_Button button)
    {
        if (!m_isAllowTap)
        {
            return;
        }

        // お気に入り情報変更がある場合サーバにリクエストして閉じる
        if (IsNeedFavoriteIdRequest())
        {
            // With pending favorite changes the dialog is not closed here;
            // OnCompletePostFavoriteId closes it after a successful post when no other action is
            // queued.
            RequestPostFavoriteId();
            return;
        }

        Close();
    }

    /// <summary>
    /// 更新ボタン押下処理
    /// </summary>
    private void OnPressRefresh(EX2D_Button button)
    {
        if (!m_isAllowTap)
        {
            return;
        }

        // Taps and scroll touches stay blocked until the new data is shown; Refresh turns them
        // back on.
        m_isAllowTap                    = false;
        m_scrollList.enabelTouchCollision   = false;
        // ページ更新
        RequestClearDeck();
    }

    /// <summary>
    /// カード編集ボタン押下処理
    /// </summary>
    private void OnPressCardEdit(EX2D_Button button)
    {
        // お気に入り情報変更がある場合サーバにリクエストしてシーン移行
        if (IsNeedFavoriteIdRequest())
        {
            // The scene change is queued to run after a successful post instead of the close that
            // OnCompletePostFavoriteId would otherwise do.
            m_onCpmpletePostFavoriteIdAction = ChangeSceneCardMain;
            RequestPostFavoriteId();
            return;
        }

        ChangeSceneCardMain();
    }

    /// <summary>
    /// お知らせボタン押下処理
    /// </summary>
    private void OnPressNotification(EX2D_Button button)
    {
        // The stored notification URL is used as a path appended to the network host.
        string url = AbstractNetworkAction.HOST + m_clearDeckData.notificationUrl;
        Utils.ShowWebView(url, m_clearDeckData.notificationTitle);
    }

    /// <summary>
    /// カードメインシーンへ移行します
    /// </summary>
    private void ChangeSceneCardMain()
    {
        GameManager gameManager         = GameManager.GetInstance();
        PlayersStatus playerStatus      = PlayersStatus.GetInstance();
        StageManager stageManager       = StageManager.GetInstance();
        // With a StageManager present the current stage id is saved. Otherwise the area's dungeon
        // index is stored on the game manager and a fixed stage id is saved before switching to
        // the card deck scene.
        if (stageManager != null)
        {
            playerStatus.SetStageId(gameManager.GetCurrentStageData().id);
        }
        else
        {
            gameManager.reOpenEventDungeonIndex = AreaManager.GetInstance().Dungeon_index;
            playerStatus.SetStageId(998);
        }
        gameManager.ChangeScene(GameManager.SceneState.CARD_DECK);
    }

    /// <summary>
    /// クエストに対応するクリアデータをリクエストします
    /// </summary>
    private void RequestClearDeck()
    {
        // The first argument depends on m_isArea (0 for an area, 2 otherwise), and the response is
        // handled by OnCompleteRequestClearDeck.
        NetworkRequestManager.GetInstance().requestClearDeckDataByQuest(!m_isArea ? 2 : 0, m_questData.id4StepGen, OnCompleteRequestClearDeck);
    }

    /// <summary>
    /// クエストに対応するクリアデータを取得した際の処理
    /// </summary>
    private void OnCompleteRequestClearDeck(int result, ClearDeckData data)
    {
        // A negative result opens a retry/cancel dialog: cancel closes this dialog and retry sends
        // the same request again while taps stay blocked.
        if (result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.ERROR_TYPE.RETRY_CANCEL, result, (int _result) =>
            {
                if (_result == DialogManager.RESULT_CANCEL)
                {
                    Close();
                    return;
                }

                RequestClearDeck();
            });
            return;
        }

        // スリープ時間を設定します。
        PlayersStatus playersStatus = PlayersStatus.GetInstance();
        // A RequestIntervalController is attached to the refresh button using the player's
        // clearDeckSleepTime.
        m_refreshButton.AddComponent<RequestIntervalController>().RequestIntervalAutoDestroy(playersStatus.clearDeckSleepTime);
        
        // Old items and textures are released before the new data is stored, and Refresh runs only
        // after any missing small card textures have been fetched.
        CleanCurrentInfo();
        m_clearDeckData = data;
        GetAllSmallTexture(Refresh);
    }
    
    /// <summary>
    /// リストにあるすべての小テクスチャを取得します
    /// </summary>
    private void GetAllSmallTexture(Action onComp)
    {
        // All cards whose small texture is missing are collected from every non-null entry; the
        // list holds the card data objects themselves, not URLs.
        var requestUrls = new ArrayList();
        if (m_clearDeckData != null && m_clearDeckData.clearDeckUserDataList != null)
        {
            foreach (var j in m_clearDeckData.clearDeckUserDataList)
            {
                if (j == null)
                {
                    continue;
                }

                // テクスチャを持ってないものを検出
                foreach (var i in j.deckCardDataList)
                {
                    if (i.smallTexture == null)
                    {
                        requestUrls.Add(i);
                    }
                }
            }
        }

        // onComp runs when the image request completes, whatever its result, or at once when no
        // texture is missing.
        if (requestUrls.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestUrls, delegate(int _result_s)
            {
                if (onComp != null)
                {
                    onComp();
                }
            });
        }
        else if (onComp != null)
        {
            onComp();
        }
    }

    /// <summary>
    /// お気に入りボタン押下で実行する処理
    /// </summary>
    private FAVORITE_RESULT_TYPE OnPressFavorite(long id)
    {
        // 入力済みIDの場合は除外
        if (m_addIdList.Contains(id))
        {
            // Pressing an id added earlier in this dialog undoes the addition and reports REMOVE,
            // so the item shows the off icon.
            m_addIdList.Remove(id);
            return FAVORITE_RESULT_TYPE.REMOVE;
        }

        // 削除リストに含まれている場合は削除を取り消す
        if (m_rmIdList.Contains(id))
        {
            // Pressing an id that is pending removal cancels the removal and reports SUCCESS,
            // which brings back the on icon.
            m_rmIdList.Remove(id);
            return FAVORITE_RESULT_TYPE.SUCCESS;
        }

        // お気に入りの最大値を超える場合は入力失敗
        if (m_addIdList.Count >= m_clearDeckData.limitFavoriteNum)
        {
            // The limit is compared only with the count of new additions. Example: with
            // limitFavoriteNum 5 and five ids already in m_addIdList, pressing a sixth id returns
            // FAIL_OF_FULL.
            return FAVORITE_RESULT_TYPE.FAIL_OF_FULL;
        }

        // 現在のリストに含まれていて、かつ削除項目リストに含まれていない場合は削除リストに追加する
        if (m_clearDeckData.favoriteIds.Contains(id) && !m_rmIdList.Contains(id))
        {
            // A server favorite that is not yet pending removal is queued for removal.
            m_rmIdList.Add(id);
            return FAVORITE_RESULT_TYPE.REMOVE;
        }

        // Any remaining id is recorded as a new addition.
        m_addIdList.Add(id);

        // 初めて上限を超える場合はインフォメーションを表示する
        PlayersStatus ps = PlayersStatus.GetInstance();
        // The warning shows only while the player has never dismissed it, and only when the
        // resulting total exceeds the limit. Example: 5 server favorites, 1 added and 0 removed
        // with a limit of 5 gives 6 > 5, so it is shown.
        if (!ps.GetSavedClearDeckShowedFavoriteOverflowFirstWarning()
            && m_clearDeckData.favoriteIds.Count + m_addIdList.Count - m_rmIdList.Count > m_clearDeckData.limitFavoriteNum)
        {
            Utils.ShowSimpleOkDialog(String.Format(GameString.GetString("CLEAR_DECK_WARNING_AUTO_DELETE_ITEM"), m_clearDeckData.limitFavoriteNum),
                () =>
                {
                    ps.SaveClearDeckShowedFavoriteOverflowFirstWarning();
                });
        }

        // The press still succeeds when the warning is shown.
        return FAVORITE_RESULT_TYPE.SUCCESS;
    }

    /// <summary>
    /// お気に入り情報に変更があり、サーバーリクエストする必要あるかどうか
    /// </summary>
    private bool IsNeedFavoriteIdRequest()
    {
        // No post is needed when the data is missing or both pending lists are empty.
        return m_clearDeckData != null && (m_addIdList.Count > 0 || m_rmIdList.Count > 0);
    }

    /// <summary>
    /// お気に入りの編集履歴リクエストを送ります
    /// </summary>
    private void RequestPostFavoriteId()
    {
        // Taps stay blocked until the post succeeds, because a successful post always ends in a
        // close or a scene change.
        m_isAllowTap = false;
        NetworkRequestManager.GetInstance().requestClearDeckPostFavorite(m_addIdList, m_rmIdList, OnCompletePostFavoriteId);
    }

    /// <summary>
    /// お気に入りをリクエストした際の動作
    /// </summary>
    private void OnCompletePostFavoriteId(int result)
    {
        if (result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.ERROR_TYPE.RETRY_CANCEL, result, (int _result) =>
            {
                if (_result == DialogManager.RESULT_CANCEL)
                {
                    Close();
                }
                else
                {
                    // A retry sends the same add and remove lists again and comes back to this
                    // handler.
                    NetworkRequestManager.GetInstance().requestClearDeckPostFavorite(m_addIdList, m_rmIdList, OnCompletePostFavoriteId);
                }
            });
            return;
        }

        // After a successful post the saved selected favorite id is set to 0.
        PlayersStatus.GetInstance().SaveClearDeckFavoriteSelectID(0);

        // A queued action, such as the card-edit scene change, runs once and is cleared, and the
        // dialog is not closed in that case.
        if (m_onCpmpletePostFavoriteIdAction != null)
        {
            m_onCpmpletePostFavoriteIdAction();
            m_onCpmpletePostFavoriteIdAction    = null;
            return;
        }
        // 切り替えするアクションがない場合は閉じる
        Close();
    }
    
    /// <summary>
    /// 閉じる処理
    /// </summary>
    public void Close()
    {
        // Close only shrinks the frame's y scale to 0 over 0.2 s; when the tween completes, iTween
        // calls OnCompleteClose on this object.
        iTween.ScaleTo(m_frame, iTween.Hash("y", 0.0f,
                                            "time", 0.2f,
                                            "oncomplete", "OnCompleteClose",
                                            "oncompletetarget", this.gameObject,
                                            "easetype", iTween.EaseType.easeInQuad));
    }

    /// <summary>
    /// 閉じた際の処理
    /// </summary>
    private void OnCompleteClose()
    {
        if (m_onClose != null)
        {
            // The close callback runs before the dialog object is destroyed.
            m_onClose();
        }
        Destroy(this.gameObject);
    }
}
