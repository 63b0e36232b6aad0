/*
 * Builds and runs the contest list screen. Initialize looks up the contest by index and, on the
 * first call only, instantiates the downloaded window prefab, parses it and runs InitializeView.
 * InitializeView turns the template cell into one cell per entry, fills banners and titles, and
 * collects the clickable buttons into m_listButtons. On every call, the update passes then write
 * each cell's index into its buttons and refresh texts for selection or group layout. List buttons
 * stay disabled until the open animation finishes. A button press goes through JumpToDetail, which
 * stores the index and pushes the detail state once the close animation ends.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class EvolFestivalListWindowController : EvolFestivalWindowControllerBase
{
    /// <summary>
    /// Used both as the grid interval and as the frame border height, so in selection mode the
    /// frame and the cell spacing stay equal.
    /// </summary>
    private const float HEIGHT_SELECTION_CELL         = 150f; // 選抜投票セルの高さ
    /// <summary>
    /// Collider height used only on the smallest Android screen type, together with
    /// CENTER_SHORT_SCROLL_COLLIDER.
    /// </summary>
    private const float HEIGHT_SHORT_SCROLL_COLLIDER  = 480f;

    /// <summary>
    /// Stays null when the window has no scroll root; the refresh step in InitializeView then skips
    /// it.
    /// </summary>
    private VerticalScrollList     m_scroll      = null;

    private UIGrid                 m_scrollGrid  = null;                    // スクロールリストのUIGRID
    /// <summary>
    /// Holds every banner button and every group vote button gathered during setup, so
    /// SetAllListButtonEnabled can switch them all at once.
    /// </summary>
    private List<EX2D_Button>      m_listButtons = null;                    // リストのボタン
    /// <summary>
    /// Cells in the same order as EvolFestivalDataList, so entry i is cell i; element 0 is the
    /// template cell itself, not a clone.
    /// </summary>
    private List<GameObject>       m_cellList    = null;                    // 開催中リスト

    // セルのGYMオブジェクト名
    private static readonly string NAME_CELL_BANNER = "banner";
    
    // カスタムレイヤー
    private static readonly string LAYER_CUSTOMUI   = "CustomUI";

    // 各型のオブジェクト名
    private static readonly string NAME_CELL_GROUP               = "GroupParts";
    /// <summary>
    /// Child names are matched with Contains, except in UpdateGroupListViewData, which uses an
    /// exact Find.
    /// </summary>
    private static readonly string NAME_CELL_VOTEBUTTON          = "VoteButton";
    private static readonly string NAME_CELL_COUNT_ROOT          = "CountRoot";
    private static readonly string NAME_CELL_SELECTION           = "SelectionParts";
    private static readonly string NAME_CELL_EVENT_NAME          = "eventName";
    // 投票数フォントのpath
    private static readonly string PATH_FONT_OBJECT              = "Prefabs/System/Text/SimpleSysFont";

    // 小画面のスクロール当たり判定を変更する時の差分
    private static readonly Vector3 CENTER_SHORT_SCROLL_COLLIDER = new Vector3(0,15,0);

    /// <summary>
    /// Returns false if any step fails. Only the missing-manager path re-enables the bottom menu
    /// before returning.
    /// </summary>
    public bool Initialize(int index)
    {
        // 目的のデータコンテナを抽出
        AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.GetInstance();
        if (dataMng == null)
        {
            EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
            return false;
        }

        // The info's isSelection flag picks the layout for every later step: cell height, setup
        // method, update pass and which header is shown.
        ContestBaseInfo info = dataMng.GetEvolFestivalData(index);
        if (info == null || info.data == null)
        {
            return false;
        }

        // ウィンドウのオープン
        if (Window == null)
        {
            // ウィンドウのインスタンス生成
            GameObject go = (GameObject)Instantiate(dataMng.GetDownloadAsset(info.data.FileName));
            if (go == null)
            {
                // ダウンロードAssetがない…
                return false;
            }

            // InitTransform resets the local transform after reparenting, so the window sits at
            // the controller's origin.
            Transform trans = go.transform;
            // ウィンドウの親子付け
            trans.parent = this.transform;
            // ローカルトランスフォーム初期化
            Utils.InitTransform(trans);

            // ウィンドウのスクリプトをアタッチして、初期化処理へ
            m_window = go.AddComponent<EvolFestivalListWindow>();
            // The base class reads the window through the Window property, so the new component is
            // stored in m_window before any check.
            if (Window == null)
            {
                return false;
            }

            // Parse runs before InitializeView, because view setup reads the window's object
            // references such as ScrollListRootObj and CellObj.
            if (!Window.Parse())
            {
                return false;
            }

            if (!InitializeView(info))
            {
                return false;
            }
        }

        // Cleared on every call, so RegisterBasicButtons adds the back button once even when the
        // window already exists and setup is skipped.
        AllUIButtons.Clear();

        // 各種共通ボタンの割り当て
        RegisterBasicButtons();
        // 所持トークンカウント更新
        UpdateTicketCount();
        // リストの更新
        if (info.isSelection)
        {
            // Runs on every Initialize, after the cells exist, and writes ButtonIDs and the
            // numbering text from the current list.
            UpdateSelectionListViewData();
        }
        else
        {
            UpdateGroupListViewData();
        }

        // BGM再生
        AwardDataContainer dataContainer = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        // BGM parameters come from the shared award container, not from the contest info.
        EL_Singleton<SoundManager>.I.PlayBgmWithParam(dataContainer.BGMParam, null);

        // UIのオープンアニメーション
        OnOpen(() => {
            // Runs from OnOpenComplete after the scale-up animation. List buttons disabled during
            // InitializeView become clickable only at this point.
            EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
            SetAllListButtonEnabled(true);
        });

        return true;
    }

    #region InitializeView

    /// <summary>初期化処理</summary>
    private bool InitializeView(ContestBaseInfo _info)
    {
        // Guards the cast below; a window of another type stops setup and makes Initialize fail.
        if (!(Window is EvolFestivalListWindow))
        {
            return false;
        }

        EvolFestivalListWindow listWindow = Window as EvolFestivalListWindow;
        if (listWindow.ScrollListRootObj != null)
        {
            m_scroll = listWindow.ScrollListRootObj.GetComponent<VerticalScrollList>();
            m_scroll.Initialize();
        }

        // リストを取得
        List<EvolFestivalData> list = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
        if (list == null)
        {
            return false;
        }

        // タイトル画像を更新
        if (listWindow.TitleImageObj != null)
        {
            EvolFestivalCategoryData category = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalCategoryData;
            // A missing category or empty path hides the title image instead of leaving the
            // prefab's default picture.
            if (category == null || string.IsNullOrEmpty(category.titleImagePath))
            {
                listWindow.TitleImageObj.SetActive(false);
            }
            else
            {
                Texture2D tex = EL_Singleton<AwardResourceDataManager>.I.GetTexture(category.GetTitleImagePath());
                if (tex != null)
                {
                    // The texture goes onto the renderer's material; a failed load hides the
                    // object instead.
                    listWindow.TitleImageObj.renderer.material.mainTexture = (Texture)tex;
                }
                else
                {
                    listWindow.TitleImageObj.SetActive(false);
                }
            }
        }

        // スクロールのセルを設定していく
        if (listWindow.ScrollListRootObj != null && listWindow.SwipeRoot != null && listWindow.CellObj != null)
        {
            m_scrollGrid = listWindow.SwipeRoot.GetComponent<UIGrid>();

            // Lists are reused and cleared, so buttons and cells from an earlier build do not
            // remain.
            if (m_listButtons == null)
            {
                m_listButtons = new List<EX2D_Button>();
            }
            else
            {
                m_listButtons.Clear();
            }

            if (m_cellList != null)
            {
                m_cellList.Clear();
            }
            else
            {
                m_cellList = new List<GameObject>();
            }

            // 選抜投票の場合は、高さを設定
            if (_info.isSelection)
            {
                // The grid interval drives Reposition below, so selection cells are laid out 150
                // units apart.
                if (m_scrollGrid != null)
                {
                    m_scrollGrid.IntervalHeight = HEIGHT_SELECTION_CELL;
                }
                // 枠も差し替え
                if (listWindow.CellBgFrameObj != null)
                {
                    exSpriteBorder border = listWindow.CellBgFrameObj.GetComponent<exSpriteBorder>();
                    if (border != null)
                    {
                        border.height = HEIGHT_SELECTION_CELL;
                    }
                }
            }

            // Only the smallest Android screen type shortens the scroll hit area; other screens
            // keep the prefab collider.
            bool isShortScrollRect = false;
            if(Utils.getAndroidScreenType () == Utils.AndroidScreenType.SMALLEST){
                //４対３画面ならスクロールの高さを変更
                isShortScrollRect = true;
            }
            if(isShortScrollRect && listWindow.ScrollCollisionObj != null){
                BoxCollider col = listWindow.ScrollCollisionObj.GetComponent<BoxCollider>();
                if(col != null){
                    col.center = CENTER_SHORT_SCROLL_COLLIDER;
                    // col.size returns a copy of a struct, so y is changed on the copy and the
                    // whole vector is assigned back.
                    Vector3 size = col.size;
                    size.y = HEIGHT_SHORT_SCROLL_COLLIDER;
                    col.size = size;
                }
            }

            for (int i = 0; i < list.Count; ++i)
            {
                EvolFestivalData data = list[i];

                // The first entry reuses the template and later entries clone it under the same
                // parent. For example, three entries give the template plus two clones.
                GameObject cell = listWindow.CellObj;
                // ２個目以降の場合は内部的に複製する
                if (i > 0)
                {
                    cell = Instantiate(cell) as GameObject;
                    cell.transform.parent = listWindow.CellObj.transform.parent;
                    // Setting transform.parent keeps the world transform, so the clone's local
                    // transform is reset to line up with the grid.
                    Utils.InitTransform(cell.transform);
                }
                m_cellList.Add(cell);

                // セルタイプが選抜投票の場合
                bool result = false;
                if (_info.isSelection)
                {
                    // A false result from either setup method stops the loop and makes Initialize
                    // return false.
                    result = SetupSelectionView(listWindow, cell, data, i);
                }
                else // グループ投票の場合
                {
                    result = SetupGroupView(listWindow, cell, data, i);
                }

                if (!result)
                {
                    return false;
                }

                // セルの子オブジェクトを走査していく
                foreach (Transform child in cell.transform)
                {
                    // バナー画像
                    if (child.name.Contains(NAME_CELL_BANNER))
                    {
                        // サムネイル差し替え
                        Texture2D tex = EL_Singleton<AwardResourceDataManager>.I.GetTexture(data.imgPath);
                        // A failed texture load hides the banner, but its button is still
                        // collected below.
                        if (tex != null)
                        {
                            child.renderer.material.mainTexture = (Texture)tex;
                        }
                        else
                        {
                            // 画像ロード失敗したものを非表示に
                            child.gameObject.SetActive(false);
                        }

                        // ボタンの取得
                        EX2D_Button button = child.GetComponent<EX2D_Button>();
                        if (button != null)
                        {
                            // Points the button's callback at this controller's GameObject, so its
                            // press handler on this object receives the click.
                            button.CallBackClass = gameObject;
                            m_listButtons.Add(button);
                        }
                    }
                    // タイトル
                    else if (child.name.Contains(NAME_CELL_EVENT_NAME))
                    {
                        // The server marks spaces in titles with "@@"; each one is turned into a
                        // single space.
                        SysFontText text = child.gameObject.GetComponent<SysFontText>();
                        if (text != null)
                        {
                            // サーバが@@をつけるのでクライアント側で置換
                            text.Text = data.title.Replace("@@", " "); // タイトルの半角スペース
                        }
                    }
                }
            }

            // リストボタンを無効化
            SetAllListButtonEnabled(false);

            // スクロールグリッドの更新
            if (m_scrollGrid != null)
            {
                // Reposition runs once after all cells are added, spacing them by the grid
                // interval.
                m_scrollGrid.Reposition();
            }

            // スクロールバーの更新
            if (m_scroll != null)
            {
                // Refreshes the scroll bar after the grid has its final size.
                m_scroll.Reflesh();
            }
        }

        // カテゴリーごとの表示切替
        if (listWindow.CommentRootObj != null && listWindow.TopInfoObjRoot != null)
        {
            // Exactly one header is shown: top info for group voting, comment area for selection
            // voting.
            listWindow.TopInfoObjRoot.SetActive(!_info.isSelection);

            listWindow.CommentRootObj.SetActive(_info.isSelection);
            if (_info.isSelection)
            {
                // 選抜投票の場合はコメント表示追加
                SysFontText text = listWindow.CommentRootObj.GetComponentInChildren<SysFontText>();
                if (text != null)
                {
                    EvolFestivalCategoryData category = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalCategoryData;
                    // An empty or missing comment hides the whole comment area, so no blank box
                    // shows.
                    if (category == null || string.IsNullOrEmpty(category.comment))
                    {
                        listWindow.CommentRootObj.SetActive(false);
                    }
                    else
                    {
                        // サーバの改行文字列からローカル改行文字列へ置換して、テキスト反映
                        text.Text = Utils.ReplaceReturnCodeToLocal(category.comment);
                    }
                }
            }

        }

        return true;
    }

    /// <summary>選抜投票のセルビュー</summary>
    private bool SetupSelectionView(EvolFestivalListWindow window, GameObject cell, EvolFestivalData data, int index)
    {
        // グループ投票パーツのルートのアクティブを下げる
        if (window.GroupPartsRootObj != null)
        {
            // Acts on the window-level parts root, not on the passed cell.
            window.GroupPartsRootObj.SetActive(false);
        }

        // 選抜投票パーツがない場合
        if (window.SelectionPartsRootObj == null)
        {
            // A prefab without selection parts fails the whole view setup.
            return false;
        }

        return true;
    }

    /// <summary>グループ投票のセルビュー</summary>
    private bool SetupGroupView(EvolFestivalListWindow window, GameObject cell, EvolFestivalData data, int index)
    {
        // 選抜投票パーツのルートのアクティブを下げる
        if (window.SelectionPartsRootObj != null)
        {
            // Hides the selection parts on the window, the reverse of SetupSelectionView.
            window.SelectionPartsRootObj.SetActive(false);
        }

        // グループ投票パーツがない場合
        if (window.GroupPartsRootObj == null)
        {
            // A prefab without group parts fails the whole view setup.
            return false;
        }

        // グループ投票パーツの子オブジェクトを走査して投票ボタンを抽出
        foreach (Transform child in window.GroupPartsRootObj.transform)
        {
            // 投票ボタンの場合
            if (child.name.Contains(NAME_CELL_VOTEBUTTON))
            {
                EX2D_Button button = child.gameObject.GetComponent<EX2D_Button>();
                if (button != null)
                {
                    button.CallBackClass = gameObject;
                    // The ID is the cell index; UpdateGroupListViewData later writes the same
                    // index again.
                    button.ButtonID      = index;
                    m_listButtons.Add(button);
                }
            }
            // 投票数
            else if (child.name.Contains(NAME_CELL_COUNT_ROOT))
            {
                // If the count root has no text, a system font prefab is loaded, named, parented,
                // moved to the CustomUI layer and placed one unit toward the camera.
                SysFontText text = child.gameObject.GetComponentInChildren<SysFontText>();
                if (text == null)
                {
                    // テキストオブジェクトがなければ生成
                    GameObject fontObj = (GameObject)Instantiate(Resources.Load(PATH_FONT_OBJECT));
                    fontObj.name                 = "VoteCountText";
                    fontObj.transform.parent     = child;
                    Utils.SetLayerChildren(fontObj, LAYER_CUSTOMUI);
                    fontObj.transform.localPosition = Vector3.back;
                    // The pivot is set to right alignment on both found and newly created texts,
                    // so vote counts line up on the right edge.
                    text = fontObj.GetComponent<SysFontText>();
                }
                // 表示原点の設定
                text.Pivot = SysFontText.PivotAlignment.RIGHT_ALIGNMENT;
            }
        }

        return true;
    }

    #endregion // InitializeView
    #region View Update

    /// <summary>選抜投票のセルビュー更新</summary>
    private void UpdateSelectionListViewData()
    {
        List<EvolFestivalData> list = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
        if (list == null || list.Count == 0)
        {
            return;
        }

        // セルビューを更新
        for (int i = 0; i < list.Count; ++i)
        {
            // Relies on m_cellList holding one cell per list entry, as InitializeView builds it.
            GameObject cell = m_cellList[i];

            // CELLの子オブジェクトを走査していく
            foreach (Transform child in cell.transform)
            {
                // 選抜ボタンの場合
                if (child.name.Contains(NAME_CELL_SELECTION))
                {
                    // テキストを更新
                    SysFontText text = child.gameObject.GetComponentInChildren<SysFontText>();
                    if (text != null)
                    {
                        // Numbering is one-based: cell 0 shows number 1.
                        text.Text = string.Format(GameString.GetString("EVOLFES_LIST_NO"), i + 1); // No.{0}
                    }
                }

                // バナー画像
                if (child.name.Contains(NAME_CELL_BANNER))
                {
                    // ボタンの取得
                    EX2D_Button button = child.gameObject.GetComponentInChildren<EX2D_Button>();
                    if (button != null)
                    {
                        // This ID is what OnClickListButton passes to JumpToDetail as the list
                        // index.
                        button.ButtonID = i;
                    }
                }


            }
        }
    }

    /// <summary>グループ投票のセルビュー更新</summary>
    private void UpdateGroupListViewData()
    {
        List<EvolFestivalData> list = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
        if (list == null || list.Count == 0)
        {
            return;
        }

        // セルビューを更新
        for (int i = 0; i < list.Count; ++i)
        {
            EvolFestivalData data   = list[i];
            GameObject       cell   = m_cellList[i];

            // CELLの子オブジェクトを走査していく
            foreach (Transform child in cell.transform)
            {
                // バナー画像
                if (child.name.Contains(NAME_CELL_BANNER))
                {
                    // ボタンの取得
                    EX2D_Button button = child.gameObject.GetComponent<EX2D_Button>();
                    if (button != null)
                    {
                        button.ButtonID = i;
                    }
                }
                // グループ情報まとめ
                else if (child.name.Contains(NAME_CELL_GROUP))
                {
                    // 投票数テキスト
                    Transform root = child.Find(NAME_CELL_COUNT_ROOT);
                    // Find matches only a direct child with exactly this name, unlike the Contains
                    // checks above.
                    if (root != null)
                    {
                        // テキストを更新
                        SysFontText text = root.gameObject.GetComponentInChildren<SysFontText>();
                        if (text != null)
                        {
                            text.Text = string.Format(GameString.GetString("EVOLFES_COMMON_VOTE_COUNT"), data.voteCount); // {0}票
                        }
                    }
                    // 投票ボタン
                    Transform btnRoot = child.Find(NAME_CELL_VOTEBUTTON);
                    if (btnRoot != null)
                    {
                        // ボタンにインデックス情報を登録
                        EX2D_Button col = btnRoot.gameObject.GetComponent<EX2D_Button>();
                        if (col != null)
                        {
                            // The vote button gets the same index as the banner, so both open the
                            // same detail entry.
                            col.ButtonID = i;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// リストのボタンの有効状態を設定
    /// </summary>
    /// <param name="isEnable"></param>
    private void SetAllListButtonEnabled(bool isEnable)
    {
        // The list is null until InitializeView builds it; calls before that do nothing.
        if (m_listButtons == null)
        {
            return;
        }

        for (int i = 0; i < m_listButtons.Count; ++i)
        {
            EX2D_Button button = m_listButtons[i];
            button.ButtonEnable = isEnable;
        }
    }

    #endregion // View Update
    #region OtherEvent

    // ボタンが押された時のイベント
    private void OnClickListButton(EX2D_Button _sender)
    {
        // ButtonID holds the cell index set by the update passes.
        JumpToDetail(_sender.ButtonID);
    }

    // 詳細画面へ遷移
    private void JumpToDetail(int index)
    {
        // All window and list buttons are disabled first, so a second press cannot start another
        // transition.
        SetAllButtonDisable();
        SetAllListButtonEnabled(false);

        List<EvolFestivalData> list = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
        // An index at or past the list end restores both button sets and stays on this screen.
        if (list == null || list.Count <= index)
        {
            // 例外処理
            SetAllButtonEnable();
            SetAllListButtonEnabled(true);
            return;
        }

        // Runs only after the close animation, pushing the detail state and recording which entry
        // it should show.
        Action action = () =>
        {
            EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(EvolFestivalState_Detail));
            // 選択しているindexを設定
            EL_Singleton<AwardManager>.I.EvolFestivalCurrentDetailIndex = index;
        };

        // The bottom menu is locked too while the window closes.
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();
        OnClose(action);
    }

    // 投票ボタンが押されたら
    private void OnPressedVoteButton(int _id)
    {
        // Vote buttons share the same path to the detail screen as banners.
        JumpToDetail(_id);
    }

    // 戻るボタンが押されたら
    public override void OnPressedBackButton(int _id)
    {
        // 100 is the ID given to the back button in RegisterBasicButtons; other IDs are ignored.
        if (_id != 100)
        {
            return;
        }

        SetAllButtonDisable();
        SetAllListButtonEnabled(false);
        // Called before the close animation starts, while the window is still shown.
        UpdateSaveData();

        OnClose(() =>
        {
            // After the close animation the controller unregisters, pops back to the previous
            // state and destroys its own GameObject, window included.
            EL_Singleton<AwardUIManager>.I.UnRegisterController<EvolFestivalListWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            UnityEngine.Object.Destroy(gameObject); // ウィンドウごと削除
        });
    }
    #endregion OtherEvent
}
