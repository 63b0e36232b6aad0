/*
 * Runs a paged card inventory panel that keeps two page objects, current and previous, and slides
 * them sideways when the page changes. The page index itself lives in the EditCardManager
 * singleton. Sort, filter, search, swipe and page buttons all end in ClampPage or SlideTo followed
 * by Refresh, which reinitializes pages, requests small card images and redraws labels and
 * buttons. While the shown list is smaller than the full card count, Refresh starts a looping
 * chain of iTweens that alternates between the card-count display and a filter warning. A
 * deck/material-box toggle switches m_NowCardBoxType, remembers a page index for each box and has
 * EditCardManager rebuild the shown list. A text search form opens an on-screen keyboard, lifts
 * the panel and refilters on every keyboard update callback.
 */
using UnityEngine;
using System;
using System.Linq;

public class EditCardInventory : MonoBehaviour
{
    /// <summary>
    /// Name given to all four tweens of the warning/count cycle; IsRunningWarningTween detects a
    /// running cycle by comparing an iTween component's _name against it.
    /// </summary>
    private const string WARNING_TWEEN = "WarningTween";
    private const int MAX_INPUT_LENGTH = 7;
    /// <summary>
    /// Local y for the search button root while the deck box is shown; UpdateForm uses
    /// CENTER_LOCAL_POS_Y for the material box instead.
    /// </summary>
    private const float BOTTOM_LOCAL_POS_Y = 1.9f;
    private const float CENTER_LOCAL_POS_Y = 13.6f;

    /// <summary>
    /// Which box the inventory shows. IsOpenMaterialBox always resets it to DECK; MATERIAL hides
    /// the count and warning displays and opens the material-box sort dialog instead of the deck
    /// one.
    /// </summary>
    public enum CardBoxType
    {
        CardBoxTypeDECK = 0,
        CardBoxTypeMATERIAL = 1,
    }

    // 第1パーティカード操作オブジェクト
    // -----------------------------------------
    // ソートボタン
    [SerializeField]
    private EX2D_Button m_sortButton;

    // ソートボタンのラベルスプライト
    [SerializeField]
    private exSprite m_sortButtonLabelSprite;

    /// <summary>
    /// Label used while material sort labels are active; UpdateSortButtonTextSprite and
    /// UpdateSortButtonTextSpriteWithMaterialSort each show one of the two label sprites and hide
    /// the other.
    /// </summary>
    [SerializeField]
    private exSprite m_materialSortButtonLabelSprite;

    // スワイプのメッセージウィンドウ
    private GameObject m_swipeMsgObj;

    //---------------------------------------------------------------------------------

    // ページ移動ボタン
    [SerializeField]
    private EX2D_Button m_btnArrowLeft;
    [SerializeField]
    private EX2D_Button m_btnArrowRight;
    [SerializeField]
    private EX2D_Button m_btnToFirstPage;
    [SerializeField]
    private EX2D_Button m_btnToLastPage;
    [SerializeField]
    private GameObject m_pageController;
    // スライドするページアイテムの親
    private GameObject m_containerParent;

    // 所持カードテキスト
    [SerializeField]
    private exSpriteFont m_pageCountLabel;

    // カード数制限表示
    [SerializeField]
    private GameObject m_cardCountObject;

    // カード数制限ウィンドウ内の見出し
    [SerializeField]
    private exSpriteFont m_cardCountTextLabel;

    // カード数制限ウィンドウ内のカード数
    [SerializeField]
    private exSpriteFont m_cardCountLabel;

    // カード数制限表示(文字検索)
    [SerializeField]
    private GameObject m_cardCountObjectSearchable;

    // カード数制限ウィンドウ内の見出し(文字検索)
    [SerializeField]
    private exSpriteFont m_cardCountTextSearchable;

    // フィルター警告パネル
    [SerializeField]
    private GameObject m_filterWarningObject;

    // フィルター警告パネル内のトップテキスト
    [SerializeField]
    private exSpriteFont m_filterWarningTextTop;

    // フィルター警告パネル内のボトムテキスト
    [SerializeField]
    private exSpriteFont m_filterWarningTextButtom;

    // フィルター警告パネル(文字検索)
    [SerializeField]
    private GameObject m_filterWarningObjectSearchable;

    // フィルター警告パネル内のテキスト(文字検索)
    [SerializeField]
    private exSpriteFont m_filterWarningTextSearchable;

    /// <summary>
    /// Optional text target; the MenuFilterWarningText setter skips it when it is not assigned.
    /// </summary>
    [SerializeField] private SysFontText m_menuFilterWarningText;
    //---------------------------------------------------------------------------------

    private EditCardInventoryPage m_currentPage;    // 現在のページのページ情報
    /// <summary>
    /// After Initialize there are always two page instances; SlideTo recycles this one as the new
    /// current page instead of instantiating another prefab.
    /// </summary>
    private EditCardInventoryPage m_prevPage;       // 1つ前のページのページ情報
    /// <summary>
    /// CreatePage places page n at x = n * 600, and ExecSlide parks the outgoing page at +600 or
    /// -600 so it sits one page width off to the side.
    /// </summary>
    private readonly float CONTAINER_PADDING_X = 600f;  // ページ間の幅

    /// <summary>
    /// Always the page prefab's cell count, passed to GetPageMax so the page count matches how many
    /// cells one page can hold.
    /// </summary>
    private int CardCountPerPage
    {
        get
        {
            return EditCardInventoryPage.CELL_MAX;
        }
    }

    /// <summary>
    /// Zero-based page index stored in EditCardManager rather than on this component, so every
    /// reader of SelectedInventoryPage sees the same value; GetPageCountText and OnSetPageMove add
    /// one for display.
    /// </summary>
    public int Page
    {
        /////////////////////////////
        // プロパティ
        get
        {
            return EL_Singleton<EditCardManager>.GetInstance().SelectedInventoryPage;
        }
        private set
        {
            EL_Singleton<EditCardManager>.GetInstance().SelectedInventoryPage = value;
        }
    }

    //---------------------------------------------------------------------------------

    //ソートボタンを押した後にやるアクションを登録しておくやつ。一度押されたらリセットする。
    private System.Action m_onPushSortButton;
    /// <summary>
    /// Smaller scale used only for the RACE sort label sprite; all other sort labels use
    /// Vector2.one.
    /// </summary>
    private readonly Vector2 SORT_MATERIAL_SCALE = new Vector2(0.8f, 0.8f);
    /// <summary>
    /// Write-only helper; assigning the text is followed by UpdateText, and nothing happens when
    /// the text component is missing.
    /// </summary>
    private string MenuFilterWarningText
    {
        set
        {
            if (m_menuFilterWarningText != null)
            {
                m_menuFilterWarningText.Text = value;
                m_menuFilterWarningText.UpdateText();
            }
        }
    }

    //---------------------------------------------------------------------------------

    // 素材箱モード　・相棒発動武器装備モード用追加開始
    [SerializeField]
    private EX2D_Button m_btnMaterialBox;
    [SerializeField]
    private EX2D_Button m_btnDeck;
    [SerializeField]
    private exSpriteFont m_btnMaterialBoxLabel;
    [SerializeField]
    private exSpriteFont m_btnDeckLabel;
    [SerializeField]
    private exSpriteBorder m_bgBorder;
    /// <summary>
    /// Public so other code can read which box is shown; changed by OnPresseDeck, ChangeMaterialBox
    /// and IsOpenMaterialBox.
    /// </summary>
    public CardBoxType m_NowCardBoxType;
    /// <summary>
    /// Set while a box switch, material sort or search is in progress; sort, search and box taps
    /// return early while it is set. In this class only IsOpenMaterialBox and OnSearchClosed clear
    /// it.
    /// </summary>
    public bool isChanging;
    /// <summary>
    /// One-shot override: when set, the next RefreshCardBox uses m_chachePageIndex instead of the
    /// remembered box page and then clears the flag.
    /// </summary>
    private bool m_isUseChachePageIndex;
    private int m_chachePageIndex;
    /// <summary>
    /// Remembered page index for the deck box and the material box, swapped by RefreshCardBox when
    /// the box type changes.
    /// </summary>
    private int deckPageIndex;
    private int materialPageIndex;
    // 素材箱モード　・相棒発動武器装備モード用追加終了



    //---------------------------------------------------------------------------------

    public void SetChachePageIndex(int index)
    {
        // Arms the one-shot page override consumed by the next RefreshCardBox.
        m_isUseChachePageIndex = true;
        m_chachePageIndex = index;
    }

    /// <summary>
    /// Cancels a pending override so RefreshCardBox falls back to the remembered per-box page.
    /// </summary>
    public void ResetChachePageIndex()
    {
        m_isUseChachePageIndex = false;
        m_chachePageIndex = 0;
    }
    /// <summary>
    /// 汎用カードインベントリのルートオブジェクトの初期化
    /// </summary>
    public void Initialize()
    {
        // ページルート
        m_containerParent = new GameObject("page_container");
        // Parenting the container under this panel keeps page positions and slide tweens local to
        // the inventory.
        m_containerParent.transform.parent = this.transform;
        m_containerParent.transform.localPosition = new Vector3(0f, 8f, -1f);   // カードの解説パネルに隠れないような位置に調整（調整に数値は0なのかもしれないが3本線ぶんずらしている）

        //ソートボタンのラベルスプライトを有効な方を表示
        UpdateSortButtonTextSprite();

        // ページの構築
        m_prevPage = CreatePage(Page);
        // Both pages start at the same index. The SlideTo below sees pageNo equal to Page, so it
        // treats the move as backward: the first page is reinitialized as current at x 0 and the
        // second is parked at x +600.
        m_currentPage = CreatePage(Page);

        // 最初見えてるページに飛ぶ
        this.SlideTo(Page, true, true);

        // While the tutorial is at or before the HAND step the sort button is hidden; a
        // NewGamePlus player also gets the list sorted by level first.
        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        if (playerStatus.TutorialId <= TutorialDefine.TribeAttackStep.HAND)
        {
            if (playerStatus.hasNewGamePlusCount())
            {
                EL_Singleton<EditCardManager>.GetInstance().Sort(EditCardManager.SortType.LV); //※NewGamePlus用　レベル順にチュトリアル中は並び変える
            }
            SetSortButtonActive(false);
        }
        else
        {
            SetSortButtonActive(true);
        }

        //素材箱　・相棒発動武器装備モード用追加開始
        IsOpenMaterialBox(false);
        //素材箱　・相棒発動武器装備モード用追加修了

        //警告文は　空で初期化
        MenuFilterWarningText = string.Empty;

        // Clears any keyboard reference so the sort and search handlers do not treat it as an open
        // keyboard and force-close it.
        m_keybord = null;
    }

    /// <summary>
    /// ラベルなどのリフレッシュ
    /// </summary>
    public void Refresh(bool isCurrentOnly = false)
    {
        // ページ単体リフレッシュ
        if (m_currentPage != null)
        {
            // The current page always refreshes; the previous page is skipped when isCurrentOnly
            // is true, as the search update path asks.
            m_currentPage.Refresh();
        }

        // Search updates pass true so each keyboard update redraws only the visible page.
        if (!isCurrentOnly)
        {
            // 2ページともリフレッシュ
            if (m_prevPage != null)
            {
                m_prevPage.Refresh();
            }
        }

        // ラベル
        this.RefreshLabel();

        // ページボタンのリフレッシュ
        EditCardManager editCardManager = EL_Singleton<EditCardManager>.GetInstance();
        // During the early tutorial every paging control is hidden, the page controller object
        // included; otherwise the arrows follow the 0..GetPageMax range.
        if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId <= TutorialDefine.TribeAttackStep.HAND)
        {
            m_btnArrowLeft.gameObject.SetActive(false);
            m_btnArrowRight.gameObject.SetActive(false);
            m_btnToFirstPage.gameObject.SetActive(false);
            m_btnToLastPage.gameObject.SetActive(false);
            m_pageController.SetActive(false);
        }
        else
        {
            // Example: GetPageMax returns 2 (three pages). On Page 2 the left and first buttons
            // show and the right and last buttons hide; on Page 0 it is the reverse.
            m_btnArrowLeft.gameObject.SetActive(Page > 0);
            m_btnArrowRight.gameObject.SetActive(Page < editCardManager.GetPageMax(CardCountPerPage));
            m_btnToFirstPage.gameObject.SetActive(Page > 0);
            m_btnToLastPage.gameObject.SetActive(Page < editCardManager.GetPageMax(CardCountPerPage));
        }

        // 警告文表示（素材箱ではソート不可能なため表示しない）
        MenuFilterWarningText = string.Empty;
        // The search form is laid out before the warnings, since its position depends on the
        // current box type.
        UpdateForm();
        // In the material box the cycle is stopped and SetActiveCardCountAndWargindText hides all
        // four count and warning objects, so no warning shows.
        if (m_NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
        {
            this.ResetWarningAnimation();
        }
        else
        {
            // Starts or keeps the alternating count/warning cycle when filtered, or settles on the
            // plain count display when not.
            bool isFilter = CheckCardFiltered();
            PlayFilterWarningAnim(isFilter);

            //表示するカードが無い場合は警告文を表示する。
            if (EL_Singleton<EditCardManager>.GetInstance().GetCurrentShowCardListCount() <= 0)
            {
                // Empty-list message per category; categories other than these three leave the
                // text empty as set above.
                switch (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory)
                {
                    case EditCardManager.Category.DECOMPO:
                        {
                            MenuFilterWarningText = GameString.GetString("CARD_FILTER_WARNING_DECOMPO");
                            break;
                        }
                    case EditCardManager.Category.EXCHANGE:
                        {
                            MenuFilterWarningText = GameString.GetString("CARD_FILTER_WARNING_EXCHANGE");
                            break;
                        }
                    case EditCardManager.Category.EVOL:
                        {
                            MenuFilterWarningText = GameString.GetString("CARD_FILTER_WARNING_EVOL");
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the shown list is smaller than the full set for the current context. In the
    /// warehouse the full set is the manager's list count when the warehouse scene is in its
    /// WAREHOUSE state, else the player's card count. Exchange never counts as filtered, and
    /// outside those states only the deck box compares against the player's card count, so the
    /// material box returns false. Example: 120 owned cards with 45 shown gives true.
    /// </summary>
    private bool CheckCardFiltered()
    {
        EditCardManager editCardCategory = EL_Singleton<EditCardManager>.GetInstance();
        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

        bool isFilter = false;
        int current = editCardCategory.GetCurrentShowCardListCount();
        if (editCardCategory.State == EditCardManager.STATE.WAREHOUSE)
        {
            WarehouseScene ws = EL_Singleton<WarehouseScene>.GetInstance();
            if (ws != null)
            {
                if (ws.GetState() == WarehouseScene.Warehouse.WAREHOUSE)
                {
                    isFilter = (current != editCardCategory.GetCurrentCardListCount());
                }
                else
                {
                    isFilter = (current != playerStatus.UserNowCard);
                }
            }
            else
            {
                isFilter = (current != playerStatus.UserNowCard);
            }
        }
        else if (editCardCategory.State == EditCardManager.STATE.EXCHANGE)
        {
            isFilter = false;
        }
        else
        {
            if ((m_NowCardBoxType == CardBoxType.CardBoxTypeDECK))
            {
                isFilter = (current != playerStatus.UserNowCard);
            }
        }

        return isFilter;
    }

    /// <summary>
    /// Shows the count display at full alpha and stops every tween on all four count and warning
    /// objects, which also ends the alternating cycle.
    /// </summary>
    private void ResetWarningAnimation()
    {
        this.SetActiveCardCountAndWargindText(true);
        this.OnUpdateCardCountFontValue(1);

        // カード数表示
        iTween.Stop(m_cardCountObject);
        iTween.Stop(m_cardCountObjectSearchable);

        // 警告表示
        iTween.Stop(m_filterWarningObject);
        iTween.Stop(m_filterWarningObjectSearchable);
    }

    // filter warningを置換えながら表示する
    private void PlayFilterWarningAnim(bool isFilter)
    {
        // Refresh runs on every slide and filter; returning here keeps a running cycle going
        // instead of restarting it from the fade-in each time.
        if (isFilter && IsRunningWarningTween())
        {
            // すでに置換え中ならなにもしない
            return;
        }

        // iTween をすべて停止して初期化
        this.ResetWarningAnimation();

        // 文章の設定
        m_filterWarningTextTop.text = GameString.GetString("DECK_FILTER_WARNING_TOP");
        // Texts are reassigned on each call after the reset above.
        m_filterWarningTextButtom.text = GameString.GetString("DECK_FILTER_WARNING_BUTTOM");

        if (isFilter)
        {
            // 表示しているラベルを一旦停止
            this.RefreshLabelForWarningText();

            // 警告文テキストを表示
            this.StartFilterWarningValue();
        }
        else
        {
            // When not filtered the count stays fully opaque and the warning text transparent;
            // ResetWarningAnimation has already made the count object active.
            this.OnUpdateCardCountFontValue(1);
            this.OnUpdateFilterFontValue(0);
            return;
        }
    }

    /// <summary>
    /// Checks the pair of objects matching the current search mode, since the cycle tweens run on
    /// those objects and not on this component.
    /// </summary>
    private bool IsRunningWarningTween()
    {
        iTween cardCountObjITween;
        iTween filterWarningObjITween;

        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            cardCountObjITween = m_cardCountObjectSearchable.GetComponent<iTween>();
            filterWarningObjITween = m_filterWarningObjectSearchable.GetComponent<iTween>();
        }
        else
        {
            cardCountObjITween = m_cardCountObject.GetComponent<iTween>();
            filterWarningObjITween = m_filterWarningObject.GetComponent<iTween>();
        }

        // A tween named WARNING_TWEEN on either object means the count/warning cycle is mid-run.
        if (cardCountObjITween != null && cardCountObjITween._name == WARNING_TWEEN)
        {
            return true;
        }

        if (filterWarningObjITween != null && filterWarningObjITween._name == WARNING_TWEEN)
        {
            return true;
        }

        return false;
    }

    // テキスト表示をカード数に置換え
    private void RefreshLabelForWarningText()
    {
        // Both displays go fully transparent before the active object is switched, so the newly
        // shown one fades in from zero.
        this.OnUpdateCardCountFontValue(0);
        this.OnUpdateFilterFontValue(0);
    }

    /// <summary>
    /// Material box or exchange category hides all four objects. Otherwise the searchable pair is
    /// used while a string filter is on and the plain pair when it is off; isCardCountActive picks
    /// count or warning within that pair and the other pair stays hidden.
    /// </summary>
    private void SetActiveCardCountAndWargindText(bool isCardCountActive)
    {
        bool isExchange = (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.EXCHANGE);
        bool isMaterial = (m_NowCardBoxType == CardBoxType.CardBoxTypeMATERIAL);
        if ((isMaterial) || (isExchange))
        {
            this.m_cardCountObject.SetActive(false);
            this.m_filterWarningObject.SetActive(false);
            this.m_cardCountObjectSearchable.SetActive(false);
            this.m_filterWarningObjectSearchable.SetActive(false);
        }
        else if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            this.m_cardCountObject.SetActive(false);
            this.m_filterWarningObject.SetActive(false);
            this.m_cardCountObjectSearchable.SetActive(isCardCountActive);
            this.m_filterWarningObjectSearchable.SetActive(!isCardCountActive);
        }
        else
        {
            this.m_cardCountObject.SetActive(isCardCountActive);
            this.m_filterWarningObject.SetActive(!isCardCountActive);
            this.m_cardCountObjectSearchable.SetActive(false);
            this.m_filterWarningObjectSearchable.SetActive(false);
        }
    }

    // 警告文テキストをフェードインで表示させる
    private void StartFilterWarningValue()
    {
        // First step of a loop: fade the warning 0→1 over 1s, OnCompleteFilterWarningValue fades
        // it 1→0, StartCardCountValue swaps to the count and fades it in, and
        // OnCompleteCardCountValue fades it out and calls this method again. The loop runs until
        // ResetWarningAnimation stops the tweens.
        this.RefreshLabelForWarningText();
        this.SetActiveCardCountAndWargindText(false);

        GameObject warningObject = (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
            ? m_filterWarningObjectSearchable
            : m_filterWarningObject;

        // The tween is attached to the warning object so iTween.Stop on that object cancels it,
        // while onupdate and oncomplete are sent by name to this component; the tweened value is
        // used as text alpha.
        iTween.ValueTo(warningObject,
            iTween.Hash(
                "name", WARNING_TWEEN,
                "from", 0f,
                "to", 1f,
                "time", 1f,
                "onupdate", "OnUpdateFilterFontValue",
                "onupdatetarget", gameObject,
                "oncomplete", "OnCompleteFilterWarningValue",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeOutExpo
            )
        );
    }

    private void OnCompleteFilterWarningValue()
    {
        // The object is chosen again here, so a search-mode change between steps moves the cycle
        // onto the other pair.
        GameObject warningObject = (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
            ? m_filterWarningObjectSearchable
            : m_filterWarningObject;

        // Fades the warning out with easeInExpo and then hands over to StartCardCountValue.
        iTween.ValueTo(warningObject,
            iTween.Hash(
                "name", WARNING_TWEEN,
                "from", 1f,
                "to", 0f,
                "time", 1f,
                "onupdate", "OnUpdateFilterFontValue",
                "onupdatetarget", gameObject,
                "oncomplete", "StartCardCountValue",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeInExpo
            )
        );
    }

    private void StartCardCountValue()
    {
        // Invoked by name from the previous tween's oncomplete; swaps the active object from
        // warning to count before fading in.
        this.RefreshLabelForWarningText();
        this.SetActiveCardCountAndWargindText(true);

        GameObject warningObject = (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
            ? m_cardCountObjectSearchable
            : m_cardCountObject;

        iTween.ValueTo(warningObject,
            iTween.Hash(
                "name", WARNING_TWEEN,
                "from", 0f,
                "to", 1f,
                "time", 1f,
                "onupdate", "OnUpdateCardCountFontValue",
                "onupdatetarget", gameObject,
                "oncomplete", "OnCompleteCardCountValue",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeOutExpo
            )
        );
    }

    /// <summary>
    /// Fades the count out and then calls StartFilterWarningValue, which closes the loop.
    /// </summary>
    private void OnCompleteCardCountValue()
    {
        GameObject warningObject = (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
            ? m_cardCountObjectSearchable
            : m_cardCountObject;

        iTween.ValueTo(warningObject,
            iTween.Hash(
                "name", WARNING_TWEEN,
                "from", 1f,
                "to", 0f,
                "time", 1f,
                "onupdate", "OnUpdateCardCountFontValue",
                "onupdatetarget", gameObject,
                "oncomplete", "StartFilterWarningValue",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeInExpo
            )
        );
    }

    /// <summary>
    /// Changes only alpha: each text keeps the RGB of its topColor and both gradient ends get the
    /// same color. Example: val 0.5 on a white label gives white at half alpha top and bottom.
    /// </summary>
    private void OnUpdateFilterFontValue(float val)
    {
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            Color newTopColor = this.m_filterWarningTextSearchable.topColor;
            newTopColor.a = val;
            this.m_filterWarningTextSearchable.topColor = newTopColor;
            this.m_filterWarningTextSearchable.botColor = newTopColor;
            this.m_filterWarningTextSearchable.Commit();
        }
        else
        {
            Color newTopColor = this.m_filterWarningTextTop.topColor;
            newTopColor.a = val;
            this.m_filterWarningTextTop.topColor = newTopColor;
            this.m_filterWarningTextTop.botColor = newTopColor;
            this.m_filterWarningTextTop.Commit();

            // The bottom warning text keeps its own topColor as the base, so its color can differ
            // from the top text.
            Color newBotColor = this.m_filterWarningTextButtom.topColor;
            newBotColor.a = val;
            this.m_filterWarningTextButtom.topColor = newBotColor;
            this.m_filterWarningTextButtom.botColor = newBotColor;
            this.m_filterWarningTextButtom.Commit();
        }
    }

    /// <summary>
    /// Same alpha handling for the count texts: one combined label in search mode, the value and
    /// its heading otherwise.
    /// </summary>
    private void OnUpdateCardCountFontValue(float val)
    {
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            Color newTopColor = this.m_cardCountTextSearchable.topColor;
            newTopColor.a = val;
            this.m_cardCountTextSearchable.topColor = newTopColor;
            this.m_cardCountTextSearchable.botColor = newTopColor;
            this.m_cardCountTextSearchable.Commit();
        }
        else
        {
            Color newTopColor = this.m_cardCountLabel.topColor;
            newTopColor.a = val;
            this.m_cardCountLabel.topColor = newTopColor;
            this.m_cardCountLabel.botColor = newTopColor;
            this.m_cardCountLabel.Commit();

            Color newBotColor = this.m_cardCountTextLabel.topColor;
            newBotColor.a = val;
            this.m_cardCountTextLabel.topColor = newBotColor;
            this.m_cardCountTextLabel.botColor = newBotColor;
            this.m_cardCountTextLabel.Commit();
        }
    }

    /// <summary>
    /// 全カードのドラッグ移動を禁止する
    /// </summary>
    public void LockDragCards(bool enable)
    {
        // Only the current page is locked; the off-screen previous page is left as it is.
        m_currentPage.LockDragCards(enable);
    }

    /// <summary>
    /// ページ情報を構成する
    /// </summary>
    private EditCardInventoryPage CreatePage(int pageNum)
    {
        // The prefab is instantiated from Resources on each call. The swipe callback is registered
        // so a swipe on the page turns pages like the arrow buttons. Example: pageNum 3 places the
        // page at local x 1800 until ExecSlide moves it.
        GameObject item = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardInventoryPage")));
        EditCardInventoryPage page = item.GetComponent<EditCardInventoryPage>();
        page.Initialize(pageNum);
        page.SetOnSlide(OnSlideForPage);

        page.transform.parent = m_containerParent.transform;
        page.transform.localPosition = new Vector3(pageNum * CONTAINER_PADDING_X, 0f, 0f);
        return page;
    }

    /// <summary>
    /// ページを作り直す
    /// </summary>
    private EditCardInventoryPage RefreshPage(EditCardInventoryPage page, int pageNum)
    {
        // Reuses the existing page object, keeping its position and swipe callback; only its
        // contents are rebuilt for pageNum.
        page.Initialize(pageNum);
        return page;
    }

    /// <summary>
    /// カードのスワイプに対応するために使用
    /// </summary>
    private void OnSlideForPage(bool forward)
    {
        // A forward swipe goes through the same tutorial and bounds checks as the right arrow
        // button.
        if (forward)
        {
            this.OnButtonRightPage();
        }
        else
        {
            this.OnButtonLeftPage();
        }
    }

    public void SetOnPushSortButton(System.Action onPush)
    {
        // Only one action is held; a later call replaces the earlier one.
        m_onPushSortButton = onPush;
    }


    //---------------------------------------------------------------------------------
    // 　ボタンイベント

    private void OnSortButton(EX2D_Button btn)
    {
        // Taps are ignored during a box switch or search, or when the manager blocks taps.
        if (isChanging || !EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return;
        }

        // With the keyboard open, a sort tap only closes the keyboard and opens no dialog.
        if (m_keybord != null)
        {
            m_keybord.ForceClose();
            return;
        }

        // The registered action runs before either sort dialog opens, for both box types.
        if (m_onPushSortButton != null)
        {
            m_onPushSortButton();
        }

        //通常カードの時にソートダイアログを開く
        if (m_NowCardBoxType == CardBoxType.CardBoxTypeDECK)
        {
            // Placed far forward on z (-361) so the dialog draws in front of the inventory;
            // OnExecuteSort runs when a sort is applied.
            GameObject dialog = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardSortDialog")));
            dialog.transform.parent = this.transform;
            dialog.transform.localPosition = new Vector3(0f, -30f, -361f);
            dialog.transform.localScale = Vector3.one;

            EditCardSortDialog component = dialog.GetComponent<EditCardSortDialog>();
            component.Initialize(OnExecuteSort);
        }
        else 
        {
            // The lock type follows the deck scene's awake-supporter or awake-equip mode and stays
            // None outside both.
            MaterialBoxSortDialog.LockType lockType = MaterialBoxSortDialog.LockType.None;
            // 素材箱モードの時は素材箱ソートダイアログを開く。
            if (EditDeckScene.IsExAwakeSupporterScene())
            {
                lockType = MaterialBoxSortDialog.LockType.DeckAwakeSupporter;
            }
            else if (EditDeckScene.IsExAwakeEquipScene())
            {
                lockType = MaterialBoxSortDialog.LockType.DeckAwakeEquip;
            }

            // 素材箱ソートを開く前に、相棒発動武器装備中だったら、解説は閉じる
            CloseExAwakeEquipModeDialog();

            createMaterialBoxSortDialog(lockType);
        }
        
    }

    /// <summary>
    /// ソート実行
    /// </summary>
    private void OnExecuteSort()
    {
        // Sorting can change the page count, so the page is clamped first; images near the current
        // page are requested with the manager's no-release IDs passed along, and both pages
        // redraw.
        ClampPage();
        UpdateSortButtonTextSprite();
        int[] no_release = EL_Singleton<EditCardManager>.GetInstance().GetNoReleaseCardIds();
        EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() => { }, true, no_release);
        Refresh();
    }

    /// <summary>
    /// フィルタ実行
    /// </summary>
    private void OnExecuteFilter(bool refreshCurrentOnly = false)
    {
        // With refreshCurrentOnly, used by live search updates, both the image request and the
        // redraw cover only the visible page; otherwise nearby pages are requested and both pages
        // redraw.
        ClampPage();
        int[] no_release = EL_Singleton<EditCardManager>.GetInstance().GetNoReleaseCardIds();
        if (refreshCurrentOnly)
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallCurrentInventoryPage(() => { }, true, no_release);
        }
        else
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() => { }, true, no_release);
        }
        Refresh(refreshCurrentOnly);
    }

    /// <summary>
    /// 現在ページが範囲外の場合、範囲内に押し込める
    /// </summary>
    public void ClampPage()
    {
        // Example: on Page 5 a filter leaves two pages (pageMax 1), so Page becomes 1 and the
        // current page is rebuilt for it. When GetPageMax returns -1, which OnSetPageMove and
        // GetPageCountText treat as no pages, the first branch sets Page to -1. The previous page
        // is not touched here.
        int pageMax = EL_Singleton<EditCardManager>.GetInstance().GetPageMax(this.CardCountPerPage);

        if (Page > pageMax)
        {
            Page = pageMax;
            m_currentPage = this.RefreshPage(m_currentPage, Page);
        }
        else if (Page < 0)
        {
            Page = 0;
            m_currentPage = this.RefreshPage(m_currentPage, Page);
        }
    }

    private void UpdateSortButtonTextSprite()
    {
        // Switches the label to the deck sort sprite and picks the sprite by sort type; types not
        // listed fall back to the acquisition-order sprite.
        EditCardManager.SortType sortType = EL_Singleton<EditCardManager>.GetInstance().GetSortType();
        m_sortButtonLabelSprite.gameObject.SetActive(true);
        m_materialSortButtonLabelSprite.gameObject.SetActive(false);
        string spriteName = string.Empty;
        if (sortType == EditCardManager.SortType.NONE)// 入手順
        {
            spriteName = "sort_get_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.ATK) // 攻撃力順
        {
            spriteName = "sort_atack_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.HP) // 防御力順
        {
            spriteName = "sort_hp_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.COST) // コスト
        {
            spriteName = "sort_cost_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.LV) // Lv
        {
            spriteName = "sort_level_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.ATTR) // 属性順
        {
            spriteName = "sort_attribute_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.FAVORITE) // お気に入り
        {
            spriteName = "sort_fav_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else if (sortType == EditCardManager.SortType.RACE) // 合成素材
        {
            spriteName = "sort_material_title";
            m_sortButtonLabelSprite.scale = SORT_MATERIAL_SCALE;
        }
        else if (sortType == EditCardManager.SortType.RARITY) // レアリティ
        {
            spriteName = "sort_rare_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        else
        {
            spriteName = "sort_get_title";
            m_sortButtonLabelSprite.scale = Vector2.one;
        }
        // The sprite is looked up by name in the atlas the sprite already uses.
        m_sortButtonLabelSprite.SetSprite(m_sortButtonLabelSprite.atlas, m_sortButtonLabelSprite.atlas.GetIndexByName(spriteName), false);
    }

    /// <summary>
    /// Material-box cards are matched by cardID, others by instance id. The current page is
    /// searched first, then the previous one; cards on any other page return null, since only these
    /// two page objects hold cells.
    /// </summary>
    public InventoryCardCell SearchCell(EditCardInfo info)
    {
        InventoryCardCell cell = null;

        // バトル中の素材箱の更新時、素材箱IDで検索
        if (info.isMaterialBoxCard)
        {
            cell = m_currentPage.FindCellByCardID(info.cardID);
        }
        else
        {
            cell = m_currentPage.FindCell(info.id);
        }
        if (cell != null)
        {
            // 見つかった。
            return cell;
        }

        // 現在のページから見つからない.

        // 1つ前のページにいるかもしれない
        if (m_prevPage != null)
        {
            if (info.isMaterialBoxCard)
            {
                cell = m_prevPage.FindCellByCardID(info.cardID);
            }
            else
            {
                cell = m_prevPage.FindCell(info.id);
            }
            if (cell != null)
            {
                // もう1ページから見つかった
                return cell;
            }
        }

        // もうどこにもいない
        return null;
    }

    /// <summary>
    /// Id-only overload that always uses FindCell, so it does not find material-box cells by
    /// cardID.
    /// </summary>
    public InventoryCardCell SearchCell(long id)
    {
        InventoryCardCell cell = null;

        cell = m_currentPage.FindCell(id);
        if (cell != null)
        {
            // 見つかった。
            return cell;
        }

        // 現在のページから見つからない.

        // 1つ前のページにいるかもしれない
        if (m_prevPage != null)
        {
            cell = m_prevPage.FindCell(id);
            if (cell != null)
            {
                // もう1ページから見つかった
                return cell;
            }
        }

        // もうどこにもいない
        return null;
    }

    /// <summary>
    /// ページング処理（最初のページに移動）
    /// </summary>
    private void OnFirstButton()
    {
        // The awake-equip description is closed before sliding; SlideTo closes it again
        // afterwards.
        CloseExAwakeEquipModeDialog();
        this.SlideTo(0);
    }

    /// <summary>
    /// ページング処理（最後のページに移動）
    /// </summary>
    private void OnLastButton()
    {
        CloseExAwakeEquipModeDialog();
        // Jumps to the last page index from GetPageMax.
        this.SlideTo(EL_Singleton<EditCardManager>.GetInstance().GetPageMax(this.CardCountPerPage));
    }

    /// <summary>
    /// ページ移動（最初のページ）
    /// </summary>
    public void SetFirstPage(bool immediate = false, bool needRequest = false)
    {
        // Unlike the default of SlideTo, no image request is made unless needRequest is set.
        this.SlideTo(0, immediate, needRequest);
    }

    public void JumpToPage(int page, bool immediate = false, bool needRequest = false)
    {
        // Same defaults as SetFirstPage: no image request unless asked for.
        this.SlideTo(page, immediate, needRequest);
    }

    private void OnSetPageMove()
    {
        // The dialog works in one-based numbers. Example: pageMax 4 opens a range of 1 to 5 with
        // Page 2 shown as 3; picking 5 slides to index 4. A pageMax of -1 opens nothing.
        int pageMax = EL_Singleton<EditCardManager>.GetInstance().GetPageMax(this.CardCountPerPage);

        //ページ移動ダイアログを起動
        if (pageMax == -1)
        {
            return;
        }
        EL_Singleton<EditCardManager>.GetInstance().BootPageChangeDialog(Page + 1, 1, pageMax + 1,
            (m_num) =>
            {
                SlideTo(m_num - 1, false, true);
            }
        );
        CloseExAwakeEquipModeDialog();
    }


    private void OnButtonRightPage()
    {
        // Paging is blocked during the early tutorial.
        if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId <= TutorialDefine.TribeAttackStep.HAND)
        {
            return;
        }
        // Example: GetPageMax 3 and Page 3 gives pageNo 4, which is past the last page, so nothing
        // happens.
        int pageNo = Page + 1;
        if (pageNo > EL_Singleton<EditCardManager>.GetInstance().GetPageMax(this.CardCountPerPage))
        {
            // 端っこにいるよ
            return;
        }

        this.SlideTo(pageNo);
        CloseExAwakeEquipModeDialog();
    }

    private void OnButtonLeftPage()
    {
        if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId <= TutorialDefine.TribeAttackStep.HAND)
        {
            return;
        }
        // Page 0 is the left edge; pageNo -1 returns without sliding.
        int pageNo = Page - 1;
        if (pageNo < 0)
        {
            // 端っこにいるよ
            return;
        }

        this.SlideTo(pageNo);
    }

    /// <summary>
    /// 新規ページへ移動
    /// </summary>
    /// <param name="pageNo">移動先のページ番号</param>
    private void SlideTo(int pageNo, bool immediate = false, bool needRequest = true)
    {
        // 右方向に移動するかどうか
        bool isForward = (pageNo > Page);
        // isForward is taken from the old Page before it is overwritten; moving to the same page
        // counts as backward.
        Page = pageNo;
        // The leaving page's IDs go in first, then the no-release IDs are appended when the
        // manager returns any.
        int[] refreshCardIDs = m_currentPage.GetAllCardID();    // 最新の情報リクエストを最優先

        int[] no_release_card_ids = EL_Singleton<EditCardManager>.GetInstance().GetNoReleaseCardIds();
        if (no_release_card_ids != null)
        {
            refreshCardIDs = refreshCardIDs.Concat(no_release_card_ids).ToArray();
        }

        // The old previous page is rebuilt as the new current page and the old current page
        // becomes the previous one. Example: A is previous and B shows page 2; SlideTo(3) rebuilds
        // A as page 3 and keeps B as the page sliding out.
        EditCardInventoryPage removePage = m_prevPage;
        m_prevPage = m_currentPage;
        m_currentPage = this.RefreshPage(removePage, pageNo);
        
        // Callers such as SetFirstPage pass false to skip the image request.
        if (needRequest)
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearTargetInventoryPage(Page, refreshCardIDs, () => {
            }, false, false);
        }

        this.ExecSlide(isForward, immediate);

        CloseExAwakeEquipModeDialog();
    }

    private void ExecSlide(bool isForward, bool immediate)
    {
        // Forward: the outgoing page ends at -600 and the incoming page starts at +600 and moves
        // to 0; backward mirrors both signs.
        float prevX = CONTAINER_PADDING_X * ((!isForward) ? 1 : -1);
        float currentX = CONTAINER_PADDING_X * ((!isForward) ? -1 : 1);

        // The immediate path snaps both pages into place with no tween and then redraws.
        if (immediate)
        {
            if (m_prevPage != null)
            {
                Vector3 oldPos = m_prevPage.transform.localPosition;
                m_prevPage.transform.localPosition = new Vector3(prevX, oldPos.y, oldPos.z);
            }
            m_currentPage.transform.localPosition = Vector3.zero;
            this.Refresh();
        }
        else
        {
            // Any slide still running on either page is stopped before the new 0.3s MoveTo, so
            // fast repeated taps do not stack tweens.
            iTween.Stop(m_prevPage.gameObject);
            iTween.MoveTo(m_prevPage.gameObject,
                iTween.Hash(
                    "time", 0.3f,
                    "x", prevX,
                    "islocal", true,
                    "oncompletetarget", this.gameObject,
                    "oncomplete", "OnCompleteSlideOut",
                    "oncompleteparams", Page
                )
            );

            iTween.Stop(m_currentPage.gameObject);
            // The incoming page is placed on the far side first, so it slides in from there
            // whatever position it had before.
            m_currentPage.transform.localPosition = new Vector3(currentX, 0f, 0f);
            iTween.MoveTo(m_currentPage.gameObject,
                iTween.Hash(
                    "time", 0.3f,
                    "x", 0,
                    "islocal", true,
                    "oncompletetarget", this.gameObject,
                    "oncomplete", "OnCompleteSlideIn",
                    "oncompleteparams", Page
                )
            );

            // The redraw happens as the slide starts, not when it completes.
            this.Refresh();
        }
    }

    /// <summary>
    /// Receives the oncomplete message named in ExecSlide, with Page as its parameter.
    /// </summary>
    private void OnCompleteSlideOut(int pageNo)
    {
    }

    /// <summary>
    /// Receives the slide-in oncomplete message, with Page as its parameter.
    /// </summary>
    private void OnCompleteSlideIn(int pageNo)
    {
    }



    /// <summary>
    /// ラベル群を更新する
    /// </summary>
    private void RefreshLabel()
    {
        // ページ数表記
        m_pageCountLabel.text = this.GetPageCountText();
        // Commit pushes the new text to the sprite font, as the other label updates in this class
        // do.
        m_pageCountLabel.Commit();

        //所持カード数を更新
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            // In search mode a single label holds the heading and the count, separated by a space.
            this.m_cardCountTextSearchable.text = this.GetCardCountHeadText() + " " + this.GetCardCountText();
            this.m_cardCountTextSearchable.Commit();
        }
        else
        {
            this.m_cardCountTextLabel.text = this.GetCardCountHeadText();
            this.m_cardCountLabel.text = this.GetCardCountText();
            this.m_cardCountTextLabel.Commit();
            this.m_cardCountLabel.Commit();
        }

        // 溢れ表示
        if (this.IsCardCountLimitOver())
        {
            // Over the limit, green and blue are ping-ponged between 0.9 and 0 every 0.5s, so the
            // count pulses red. A running loop is stopped by name first, so repeated RefreshLabel
            // calls do not stack loops.
            string tweenName = "LabelColorTween";
            iTween.StopByName(gameObject, tweenName);
            iTween.ValueTo(
                gameObject,
                iTween.Hash(
                    "name", tweenName,
                    "from", 0.9f,
                    "to", 0f,
                    "time", 0.5f,
                    "onupdate", "UpdateLabelColor",
                    "looptype", iTween.LoopType.pingPong
                )
            );
        }
        else
        {
            // Stops every iTween on this object, not only the label loop, and then restores white
            // text; the warning cycle tweens run on other objects and are not affected.
            iTween.Stop(gameObject);
            ResetLabelColor();
        }
    }
    /// <summary>
    /// param drives green and blue with red fixed at 1: 1 gives white and 0 gives pure red.
    /// </summary>
    private void UpdateLabelColor(float param)
    {
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            m_cardCountTextSearchable.topColor = new Color(1f, param, param, 1f);
            m_cardCountTextSearchable.botColor = new Color(1f, param, param, 1f);
            m_cardCountTextSearchable.Commit();
        }
        else
        {
            m_cardCountLabel.topColor = new Color(1f, param, param, 1f);
            m_cardCountLabel.botColor = new Color(1f, param, param, 1f);
            m_cardCountLabel.Commit();

            m_cardCountTextLabel.topColor = new Color(1f, param, param, 1f);
            m_cardCountTextLabel.botColor = new Color(1f, param, param, 1f);
            m_cardCountTextLabel.Commit();
        }
    }
    private void ResetLabelColor()
    {
        // Full green and blue gives white text.
        UpdateLabelColor(1f);
    }

    private string GetPageCountText()
    {
        // Example: GetPageMax 3 and Page 1 gives "2 / 4". GetPageMax -1 makes pageMax 0, and the
        // current page is forced to 0, giving "0 / 0".
        int pageMax = EL_Singleton<EditCardManager>.GetInstance().GetPageMax(CardCountPerPage) + 1;
        int pageCurrent = Page + 1;
        if(pageMax == 0)
        {
            pageCurrent = 0;
        }
        return string.Format("{0} / {1}", pageCurrent, pageMax);
    }

    private string GetCardCountText()
    {
        string text = string.Empty;

        // Outside the warehouse category the player's own card count and capacity are shown.
        if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory != EditCardManager.Category.WAREHOUSE)
        {
            text = string.Format("{0} / {1}", EL_Singleton<PlayersStatus>.GetInstance().UserNowCard, EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard);
        }
        else
        {
            text = GetWarehouseCardCountText();
        }
        return text;
    }

    private string GetCardCountHeadText()
    {
        // In search mode a short heading is used, since it shares one label with the count.
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter())
        {
            return GameString.GetString("CARD_DECK_SHORT_HEAD");
        }

        string text = GameString.GetString("CARD_WAREHOUSE_DECK_HEAD");

        // In the warehouse category, when the warehouse scene is not in its WAREHOUSE state, the
        // heading is formatted with the selected warehouse number.
        if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.WAREHOUSE
            && EL_Singleton<WarehouseScene>.GetInstance().GetState() != WarehouseScene.Warehouse.WAREHOUSE)
        {
            int warehouseNo = EL_Singleton<EditCardManager>.GetInstance().SelectedWarehouseNo;
            text = string.Format(GameString.GetString("CARD_WAREHOUSE_WAREHOUSE_NEWHEAD"), warehouseNo);
        }

        return text;
    }

    private string GetWarehouseCardCountText()
    {
        string text = string.Empty;

        // In the WAREHOUSE state the deck counts are shown; in any other state the counts of the
        // selected warehouse are shown.
        if (EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.WAREHOUSE)
        {
            // デッキカードのカード数
            text = string.Format("{0} / {1}", EL_Singleton<PlayersStatus>.GetInstance().UserNowCard, EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard);
        }
        else
        {
            // 倉庫カードのカード数
            int warehouseNo = EL_Singleton<EditCardManager>.GetInstance().SelectedWarehouseNo;
            text = string.Format("{0} / {1}", EL_Singleton<PlayersStatus>.GetInstance().GetWarehouseNowCard(warehouseNo), EL_Singleton<PlayersStatus>.GetInstance().GetWarehouseMaxCard(warehouseNo));
        }

        return text;
    }

    /// <summary>
    /// Only a count strictly above capacity counts as over, so 100 / 100 does not pulse and 101 /
    /// 100 does. Warehouse capacity is checked in the warehouse category when the warehouse scene
    /// is in its WAREHOUSE state; every other case checks the player's card capacity.
    /// </summary>
    private bool IsCardCountLimitOver()
    {
        bool res = false;

        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        EditCardManager editCardCategory = EL_Singleton<EditCardManager>.GetInstance();
        if (editCardCategory.CurrentCategory == EditCardManager.Category.WAREHOUSE && EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.WAREHOUSE)
        {
            int warehouseNo = editCardCategory.SelectedWarehouseNo;
            res = (playerStatus.GetWarehouseNowCard(warehouseNo) > playerStatus.GetWarehouseMaxCard(warehouseNo));
        }
        else
        {
            res = (playerStatus.UserNowCard > playerStatus.UserMaxCard);
        }
        return res;
    }


    /// <summary>
    /// The message object is instantiated once; later calls only reactivate it.
    /// </summary>
    public void CreateSwipeMessage()
    {
        if (null == m_swipeMsgObj)
        {
            m_swipeMsgObj = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardSwipeMessage")));
            m_swipeMsgObj.transform.parent = this.transform;
            m_swipeMsgObj.transform.localPosition = new Vector3(0f, -293.75f, -1f);

        }
        else
        {
            m_swipeMsgObj.SetActive(true);
        }

    }

    /// <summary>
    /// The field is not cleared; Unity's overloaded null check on a destroyed object lets a later
    /// CreateSwipeMessage instantiate a new one once the destruction has taken effect.
    /// </summary>
    public void DestroySwipeMessage()
    {
        if (null != m_swipeMsgObj)
        {
            UnityEngine.Object.Destroy(m_swipeMsgObj);
        }
    }


    //---------------------------------------------------------------------------
    /* 素材箱　に関する処理*/


    // 素材箱が開放されているかどうかを見て、Activeな素材箱の切り替えボタンになるようにする。
    public void IsOpenMaterialBox(bool flag)
    {
        //素材箱　・相棒発動武器装備モード用追加開始 初期化の時は、カードボックスの種類は、デッキにする。（互換性のため）
        this.UpdateSortButtonTextSprite();
        // Always starts in the deck box, and isChanging is cleared at the end of this method
        // whichever branch runs.
        m_NowCardBoxType = CardBoxType.CardBoxTypeDECK;
        // The toggle buttons appear only when asked for and the player's material box status is
        // above zero; the panel then moves down 32 units to make room for them.
        if (flag == true && EL_Singleton<PlayersStatus>.GetInstance().getMaterialBoxStatus() > 0)
        {

            this.gameObject.transform.localPosition = new Vector3(0f, -32f, 0f);
            this.m_btnMaterialBox.gameObject.SetActive(true);
            this.m_btnDeck.gameObject.SetActive(true);
            // The tab visuals are set only while the deck button is still enabled, that is, not
            // already in its selected state.
            if (this.m_btnDeck.ButtonEnable == true)
            {
                ButtonOff(this.m_btnMaterialBox, this.m_btnMaterialBoxLabel);
                ButtonOn(this.m_btnDeck, this.m_btnDeckLabel);
            }
        }
        else
        {
            this.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.m_btnMaterialBox.gameObject.SetActive(false);
            this.m_btnDeck.gameObject.SetActive(false);
        }
        isChanging = false;
        //素材箱　・相棒発動武器装備モード用追加終了

    }

    /// <summary>
    /// The selected tab is disabled, moved to z 2 and tinted white; ButtonOff re-enables the other
    /// tab at z 4 in gray. The z difference sets which tab draws over the other.
    /// </summary>
    private void ButtonOn(EX2D_Button btn, exSpriteFont font)
    {
        btn.ButtonEnable = false;

        Vector3 pos = btn.transform.localPosition;
        btn.transform.localPosition = new Vector3(pos.x, pos.y, 2f);
        btn.GetComponent<exSprite>().color = Color.white;
        font.botColor = Color.white;
        font.Commit();
    }

    private void ButtonOff(EX2D_Button btn, exSpriteFont font)
    {
        btn.ButtonEnable = true;

        Vector3 pos = btn.transform.localPosition;
        btn.transform.localPosition = new Vector3(pos.x, pos.y, 4f);
        btn.GetComponent<exSprite>().color = Color.gray;
        font.botColor = Color.gray;
        font.Commit();
    }


    /// <summary>
    /// デッキのカードのみ表示する。
    /// </summary>
    /// <param name="button"></param>
    public void OnPresseDeck(EX2D_Button button)
    {
        // Returns when a switch is running, when the deck box is already shown or when taps are
        // blocked. isChanging is set before the list refresh and stays set until it is cleared
        // elsewhere.
        if (isChanging || m_NowCardBoxType == CardBoxType.CardBoxTypeDECK || !EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return;
        }

        isChanging = true;
        m_NowCardBoxType = CardBoxType.CardBoxTypeDECK;
        ButtonOff(this.m_btnMaterialBox, this.m_btnMaterialBoxLabel);
        ButtonOn(this.m_btnDeck, this.m_btnDeckLabel);
        UpdateSortButtonTextSprite();
        RefreshCardBox();
    }

    /// <summary>
    /// 素材箱のカードのみ表示する。
    /// </summary>
    /// <param name="button"></param>
    public void OnPresseMaterialBox(EX2D_Button button)
    {
        // Same guard as OnPresseDeck, checked against the material box.
        if (isChanging || m_NowCardBoxType == CardBoxType.CardBoxTypeMATERIAL || !EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return;
        }

        ChangeMaterialBox();
    }
    /// <summary>
    /// Public entry without the tap guards of OnPresseMaterialBox; a network refresh is forced only
    /// while the manager's state is MATERIALBOX.
    /// </summary>
    public void ChangeMaterialBox(bool isExchangeList = true)
    {
        isChanging = true;
        bool isForceNetworkRequest = false;
        m_NowCardBoxType = CardBoxType.CardBoxTypeMATERIAL;
        ButtonOn(this.m_btnMaterialBox, this.m_btnMaterialBoxLabel);
        ButtonOff(this.m_btnDeck, this.m_btnDeckLabel);

        // Sortで持ってるのを変える必要がある。
        UpdateSortButtonTextSpriteWithMaterialSort();
        if (EL_Singleton<EditCardManager>.GetInstance().State == EditCardManager.STATE.MATERIALBOX)
        {
            isForceNetworkRequest = true;
        }

        RefreshCardBox(isExchangeList, isForceNetworkRequest);
    }

    /// <summary>
    /// m_NowCardBoxType is already the new box here. With DECK, the current Page is saved into
    /// deckPageIndex and materialPageIndex is passed on; the material case mirrors this. Example:
    /// type DECK, Page 3, materialPageIndex 0 stores 3 and passes 0. An armed cache index takes
    /// precedence and is consumed.
    /// </summary>
    public void RefreshCardBox(bool isExchangeList = true, bool isForceNetworkRequest = false)
    {
        EditCardManager edit = EL_Singleton<EditCardManager>.GetInstance();
        if (edit != null)
        {
            int pageIndex = 0;//matarialBoxでは0が初期値
            if (m_isUseChachePageIndex)
            {
                pageIndex = m_chachePageIndex;
                m_isUseChachePageIndex = false;
            }
            else
            {
                pageIndex = 0; //matarialBoxでは0が初期値

                //同じ箱から切り替えだったら;
                if (m_NowCardBoxType == CardBoxType.CardBoxTypeDECK)
                {
                    deckPageIndex = Page;
                    pageIndex = materialPageIndex;
                }
                else
                {
                    materialPageIndex = Page;
                    pageIndex = deckPageIndex;
                }
            }
            // The manager's box type is set before it rebuilds the list, and it receives this
            // inventory to call back into.
            edit.NowCardBoxType = m_NowCardBoxType;
            edit.RefreshNowDisplayedCardList(this, isExchangeList, pageIndex, isForceNetworkRequest);
        }
    }

    public void createMaterialBoxSortDialog(MaterialBoxSortDialog.LockType lockType)
    {
        GameObject dialog = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/MaterialBox/MaterialBoxSortResizableDialog")));
        dialog.transform.parent = this.transform;
        // The dialog's y cancels this panel's own offset. Example: with the panel at y -32 the
        // dialog is placed at local y 32, the same spot as with no offset.
        float posY = -dialog.transform.parent.localPosition.y;
        dialog.transform.localPosition = new Vector3(0f, posY, -361f);
        dialog.transform.localScale = Vector3.one;

        MaterialBoxSortDialog component = dialog.GetComponent<MaterialBoxSortDialog>();
        component.Initialize(OnCloseMaterialBoxSortDialog,lockType);
    }

    //素材箱ソートを終える。
    public void  OnCloseMaterialBoxSortDialog(bool isUpdatePage)
    {
        // Nothing changes when the dialog closes without an update; otherwise the label is redrawn
        // and the list rebuilt from page 0 with the tap lock set.
        if (isUpdatePage)
        {
            UpdateSortButtonTextSpriteWithMaterialSort();
            isChanging = true;
            EditCardManager edit = EL_Singleton<EditCardManager>.GetInstance();
            if (edit != null)
            {
                edit.RefreshNowDisplayedCardList(this, false, 0, false);
            }
        }
    }

    //素材一覧表示ならソート名を変える。
    public void UpdateSortButtonTextSpriteWithMaterialSort()
    {
        m_sortButtonLabelSprite.gameObject.SetActive(false);
        m_materialSortButtonLabelSprite.gameObject.SetActive(true);
        
        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        // Filter settings are loaded before MaterialBoxFilterCategoryID is read below.
        playerStatus.GetMaterialFilterSettings();
        // Default sprite and scale, kept for categories not listed in the switch.
        string spriteName = "purebo_button18";
        m_materialSortButtonLabelSprite.scale = Vector2.one;
        switch ((MaterialBoxDefine.Category)playerStatus.MaterialBoxFilterCategoryID)
        {
            case MaterialBoxDefine.Category.Awake:
                spriteName = "purebo_button4";
                // Only the Awake label is scaled down, to 0.9.
                m_materialSortButtonLabelSprite.scale = new Vector2(0.9f, 0.9f);
                break;
            case MaterialBoxDefine.Category.Evolve:
                spriteName = "purebo_button19";
                break;
            case MaterialBoxDefine.Category.Exp:
                spriteName = "purebo_button7";
                break;
            case MaterialBoxDefine.Category.Exawake:
                spriteName = "purebo_button20";
                break;
            case MaterialBoxDefine.Category.Mana:
                spriteName = "purebo_button8";
                break;
            case MaterialBoxDefine.Category.Standard:
                spriteName = "purebo_button21";
                break;
            case MaterialBoxDefine.Category.ExAwakeSupporter:
                spriteName = "purebo_button24";
                break;
            default:
                break;
        }

        // The new sprite is looked up by name through Utils.
        Utils.ReplaceSpriteByName(m_materialSortButtonLabelSprite, spriteName, false, true);

    }

    // 素材箱や、デッキの切り替えを行った時にもとのページに戻らないようにするやつ。
    public void ResetCurrentPage()
    {
        EditCardManager edit = EL_Singleton<EditCardManager>.GetInstance();
        // Acts only when the material box is shown: the manager's page and the current page are
        // both reset to the remembered material page.
        if (edit && m_NowCardBoxType != CardBoxType.CardBoxTypeDECK)
        {
            edit.SelectedInventoryPage = materialPageIndex;
            m_currentPage.Initialize(materialPageIndex);
        }
    }



    // 　相棒発動装備　追加分

    /// <summary>
    /// 相棒発動武器装備中だったら強制示所解説画面を閉じる
    /// </summary>

    private void CloseExAwakeEquipModeDialog()
    {
        // IsValid is checked first, so this is a no-op when no deck scene exists.
        if (EL_Singleton<EditDeckScene>.IsValid() && EL_Singleton<EditDeckScene>.GetInstance().IsExAwakeEquipMode())
        {
            EL_Singleton<EditDeckScene>.GetInstance().CloseDirectExAwakeDescriptionDialog();
        }
    }

    /// <summary>
    /// ソートボタンの有効/無効を切替える
    /// </summary>
    public void SetSortButtonActive(bool active)
    {
        // Missing references are skipped, so this can be called before the button is wired.
        if (this.m_sortButton != null && this.m_sortButton.gameObject != null)
        {
            this.m_sortButton.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Reports activeSelf, and false when the button is missing.
    /// </summary>
    public bool GetSortButtonActive()
    {
        bool ret = false;
        if (this.m_sortButton != null && this.m_sortButton.gameObject != null)
        {
            ret = this.m_sortButton.gameObject.activeSelf;
        }
        return ret;
    }

    // テキスト検索用フォーム
    [SerializeField]
    private GameObject m_searchButtonObj;

    [SerializeField]
    private GameObject m_searchButtonRoot;

    [SerializeField]
    private EX2D_Button m_searchButton;

    [SerializeField]
    private exSprite m_searchIcon;

    [SerializeField]
    private SysFontText m_searchText;

    [SerializeField]
    private exSpriteFont m_searchPlaceHolder;

    /// <summary>
    /// Local position the panel moves to while the keyboard is open; the fader sits just in front
    /// of it at z -215.
    /// </summary>
    private readonly Vector3 INVENTORY_UPPER_LOCATION = new Vector3(0.0f, 300.0f, -200.0f);
    private readonly Vector3 FADER_LOCATION = new Vector3(0.0f, 0.0f, -215.0f);
    private readonly string SEARCH_TWEEN_NAME = "SearchFormTween";

    /// <summary>
    /// Non-null only while the search keyboard is open: set in OnSearchOpen and cleared in
    /// OnSearchClose. Sort and search taps force-close it instead of doing their normal action.
    /// </summary>
    private Keyboard m_keybord;
    private GameObject m_fade;
    /// <summary>
    /// Panel position saved when the search opens, so OnSearchClose can move the panel back there.
    /// </summary>
    private Vector3 m_backLocation = Vector3.zero;

    private void ResetSearchForm()
    {
        // An empty filter string turns the text search off; filtering and the full refresh then
        // run as usual.
        string searchValue = string.Empty;

        PlayersStatus pd = EL_Singleton<PlayersStatus>.GetInstance();
        pd.SetCardStringFilterMode(searchValue);

        EL_Singleton<EditCardManager>.GetInstance().Filter();
        OnExecuteFilter();
    }

    // 検索開始時
    private void OnSearchOpen()
    {
        // Taps are ignored during a box switch or an open search, or when the manager blocks taps.
        if (isChanging || !EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return;
        }

        // A second tap with the keyboard open just closes it.
        if (m_keybord != null)
        {
            m_keybord.ForceClose();
            return;
        }

        // Stops a return tween that is still running so it does not fight the move up.
        iTween.StopByName(this.gameObject, SEARCH_TWEEN_NAME);

        //検索を開く前に、デッキ編集中だったら解説は閉じる
        if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.DECK) EL_Singleton<EditDeckScene>.GetInstance().CloseDirectExAwakeDescriptionDialog();

        PlayersStatus pd = EL_Singleton<PlayersStatus>.GetInstance();
        // If a search string is saved, the tap clears the search instead of opening the keyboard,
        // so the keyboard below always opens with an empty default text.
        string savedSearchValue = pd.GetCardStringFilter();
        if (!string.IsNullOrEmpty(savedSearchValue))
        {
            ResetSearchForm();
            return;
        }
        
        // Stays set until the closing tween finishes in OnSearchClosed.
        isChanging = true;

        GameObject item = (UnityEngine.GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Keyboard")));
        item.transform.parent = this.transform;
        item.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = savedSearchValue;
        // Typed input is limited to 30 characters.
        info.text_length_max = 30;
        info.placeholder_text = GameString.GetString("CARD_SEARCH_PLACE_HOLDER");
        m_keybord = item.GetComponent<Keyboard>();
        // OnSearchUpdate refilters on each keyboard update; OnSearchClose applies the final text.
        m_keybord.Open(info, OnSearchClose, OnSearchUpdate);

        // Saved before the move so the panel can return to where it was, including the -32 offset
        // used with the box toggle.
        m_backLocation = this.transform.localPosition;

        // The fader is parented next to this panel rather than under it, so it stays in place
        // while the panel moves; touching it force-closes the keyboard.
        m_fade = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Common/TouchTrigerFader")) as GameObject;
        m_fade.transform.parent = this.transform.parent;
        m_fade.transform.localPosition = FADER_LOCATION;
        m_fade.GetComponent<TouchTrigerFader>().Initialize(() => {
            if (m_keybord != null)
            {
                m_keybord.ForceClose();
            }
        }, true, false);

        // The 0.3s move is named so later opens and closes can stop it by name.
        iTween.MoveTo(
            this.gameObject,
            iTween.Hash(
                "name", SEARCH_TWEEN_NAME,
                "position", INVENTORY_UPPER_LOCATION,
                "islocal", true,
                "time", 0.3f,
                "absoluteapply", true,
                "absolutecomplete", true
            )
        );
    }

    /// <summary>
    /// Each update stores the text, refilters and redraws only the current page, which keeps
    /// per-keystroke work small.
    /// </summary>
    private void OnSearchUpdate(string inputText)
    {
        PlayersStatus pd = EL_Singleton<PlayersStatus>.GetInstance();
        pd.SetCardStringFilterMode(inputText);

        EditCardManager edit = EL_Singleton<EditCardManager>.GetInstance();
        edit.Filter();

        OnExecuteFilter(true);
    }

    private void OnSearchClose(Keyboard.RESULT result, string text)
    {
        // Cleared first so the refresh below lays out the form as closed: placeholder when text is
        // empty, saved text otherwise.
        m_keybord = null;
        iTween.StopByName(this.gameObject, SEARCH_TWEEN_NAME);

        PlayersStatus pd = EL_Singleton<PlayersStatus>.GetInstance();
        // The closing text becomes the saved search, and a full filter and refresh of both pages
        // follows.
        pd.SetCardStringFilterMode(text);

        EL_Singleton<EditCardManager>.GetInstance().Filter();
        OnExecuteFilter();

        // Taps stay blocked until this return move completes and OnSearchClosed clears isChanging.
        iTween.MoveTo(
            this.gameObject,
            iTween.Hash(
                "name", SEARCH_TWEEN_NAME,
                "position", m_backLocation,
                "islocal", true,
                "time", 0.3f,
                "oncomplete", "OnSearchClosed",
                "absoluteapply", true,
                "absolutecomplete", true
            )
        );

        // Removes the fader and clears the field through the ref parameter.
        Utils.SafeDestroy(ref m_fade);
    }

    private void OnSearchClosed()
    {
        // Completion target of the return tween; releases the tap lock taken in OnSearchOpen.
        isChanging = false;
    }


    /// <summary>
    /// Does nothing when the text component is missing.
    /// </summary>
    private void SetTextToForm(string text)
    {
        if (m_searchText == null)
        {
            return;
        }

        string inputText = (!string.IsNullOrEmpty(text)) ? text : string.Empty;

        // 制限を無視して設定して文字列を削って見る
        int limit = m_searchText.MaxWidthPixels;
        // The width limit is lifted so the full text width can be measured, then restored after
        // trimming.
        m_searchText.MaxWidthPixels = int.MaxValue;
        m_searchText.Text = inputText;
        m_searchText.UpdateText();
        // Example: limit 200 px with text measuring 260 px; one character is dropped and ".."
        // appended, and this repeats until the text fits.
        while (m_searchText.TextWidthPixels > limit)
        {
            // 制限幅を超えてるのでけずってみる
            inputText = inputText.Substring(0, inputText.Length - 1);
            m_searchText.Text = inputText + "..";
            m_searchText.UpdateText();
        }

        m_searchText.MaxWidthPixels = limit;
    }
    /// <summary>
    /// The form shows only while a string filter is enabled, and its y follows the box type.
    /// </summary>
    private void UpdateForm()
    {
        if (EL_Singleton<EditCardManager>.GetInstance().IsEnableStringFilter() == false)
        {
            m_searchButtonObj.SetActive(false);
            return;
        }
        m_searchButtonObj.SetActive(true);

        Vector3 new_localPos = m_searchButtonRoot.transform.localPosition;
        if (m_NowCardBoxType == CardBoxType.CardBoxTypeDECK)
        {
            new_localPos.y = BOTTOM_LOCAL_POS_Y;
        }
        else
        {
            new_localPos.y = CENTER_LOCAL_POS_Y;
        }
        m_searchButtonRoot.transform.localPosition = new_localPos;

        PlayersStatus pd = EL_Singleton<PlayersStatus>.GetInstance();
        string savedSearchValue = pd.GetCardStringFilter();

        // The typed or saved text replaces the placeholder while the keyboard is open or a search
        // is saved.
        if (m_keybord != null || !string.IsNullOrEmpty(savedSearchValue))
        {
            m_searchText.gameObject.SetActive(true);
            m_searchPlaceHolder.gameObject.SetActive(false);

            SetTextToForm(savedSearchValue);
        }
        else
        {
            m_searchText.gameObject.SetActive(false);
            m_searchPlaceHolder.gameObject.SetActive(true);
        }
    }
}
