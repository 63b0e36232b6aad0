/*
 * Binds the named children of a vote window's prefab hierarchy to fields, and wraps character
 * buttons and attribute filter buttons in small helper classes that toggle their sub-objects.
 * Parse is the entry point: it picks the root child, lets ParseUIObject find the section roots
 * under it, calls GenerateBackButton, and then fills each section from its root. The section
 * parsers depend on ParseUIObject having run first, and each returns quietly when its root was not
 * found, leaving its fields null. Matching is by substring of GameObject names, so the order of
 * the else-if branches decides which field a child lands in when several keys fit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterVoteWindowBase : AbstractAwardWindow
{
    //UI上のオブジェクト
    //TOPBannerのボタン：
    //通常時：
    private UnityEngine.GameObject m_topInfoObjRoot;            //TOP情報のRoot
    /// <summary>
    /// Filled from the UI_INFO_TEXT_COUNT child of the top info root through
    /// GenerateExSpriteFontObj; it stays null when that child or the top info root is absent.
    /// </summary>
    private exSpriteFont m_ticketCounter;                       //チケットのやつ

    protected UnityEngine.GameObject m_currentStatusButtonObject;       //現在の状況画面の確認ボタン

    //下部情報
    //通常時：
    protected UnityEngine.GameObject m_botInfoObjRoot;            //下部情報のRoot
    protected UnityEngine.GameObject m_firstButtonObject;         //一番最初のページへ　ボタン
    protected UnityEngine.GameObject m_prevButtonObject;          //前のページへ遷移　ボタン
    protected UnityEngine.GameObject m_pageJumpButtonObject;      //指定ページの表示ボタン：文字囲みの部分
    protected exSpriteFont m_pageJumpText;                        //指定ページの表示：文字のやつ
    protected UnityEngine.GameObject m_nextButtonObject;          //次のページへ遷移　ボタン
    protected UnityEngine.GameObject m_lastButtonObject;          //最終ページへジャンプ　ボタン

    //フィルタリングリストのボタン：
    protected UnityEngine.GameObject m_filterButtonsRoot;     //Rootオブジェクト
    protected AttrFilterButton m_filterButtonFire;             //火属性フィルタリングボタン
    protected AttrFilterButton m_filterButtonWater;            //水属性フィルタリングボタン
    protected AttrFilterButton m_filterButtonThunder;          //雷属性フィルタリングボタン
    protected UnityEngine.GameObject m_filterButtonEvent;     //イベントフィルタリングボタン
    protected UnityEngine.GameObject m_filterButtonString;     //キーワードでフィルタリングボタン
    protected SysFontText m_searchText;                      //キーワード検索　文字列
    protected UnityEngine.GameObject m_searchPlaceHolder;      //キーワード検索　プレースホルダ

    //フィルタリングの際に子ダイアログ用に使われるオブジェクト
    protected UnityEngine.GameObject m_filterDialogItemOrigin;    //イベントやキャラなどのPOcOのオリジナル
    protected UnityEngine.GameObject m_filterDialogItemSelect;    //イベントやキャラなどの選択時に表示される

    //キャラクタボタンのプール
    protected UnityEngine.GameObject m_charaButtonsRoot;      //Rootオブジェクト
    /// <summary>
    /// Filled by ParseCharacterButtons with one CharaButton per direct child of m_charaButtonsRoot,
    /// in transform order.
    /// </summary>
    protected List<CharaButton> m_charaButtonObject = new List<CharaButton>();    //キャラボタンの実態

    //ルートオブジェクトとか
    private readonly string ROOT_NAME = "ROOT";

    //Rootからの展開
    private readonly string UI_TOP_INFO = "UI_TOP_INFO";
    /// <summary>
    /// Unless a branch uses Equals, a child matches a key when its name contains the key anywhere,
    /// so a child named "UI_BUTTON_FIRE_2" still matches UI_BUTTON_FIRE.
    /// </summary>
    private readonly string UI_INFO_TEXT_COUNT = "UI_INFO_TEXT_COUNT";
    private readonly string UI_BUTTON_STATUS = "UI_INFO_CURRENT_STATUS";

    private readonly string UI_BOT_INFO = "UI_BOT_INFO";
    private readonly string UI_BUTTON_FIRST = "UI_BUTTON_FIRST";
    private readonly string UI_BUTTON_PREV = "UI_BUTTON_PREV";
    private readonly string UI_BUTTON_PAGE_JUMP = "UI_BUTTON_PAGE";
    /// <summary>
    /// "TEXT" is searched for only among the direct children of the page jump button, not across
    /// the whole bottom info root.
    /// </summary>
    private readonly string UI_BUTTON_PAGE_JUMP_TEXT = "TEXT";
    private readonly string UI_BUTTON_NEXT = "UI_BUTTON_NEXT";
    private readonly string UI_BUTTON_LAST = "UI_BUTTON_LAST";

    private readonly string UI_FILTER_BUTTON = "UI_FILTER_BUTTONS";
    private readonly string UI_BUTTON_FIRE = "UI_BUTTON_FIRE";
    private readonly string UI_BUTTON_WATER = "UI_BUTTON_WATER";
    private readonly string UI_BUTTON_THUNDER = "UI_BUTTON_THUNDER";
    private readonly string UI_BUTTON_EVENT = "UI_BUTTON_EVENT";
    private readonly string UI_BUTTON_STRING = "UI_BUTTON_STRING";
    private readonly string UI_SEARCH_TEXT = "UI_SEARCH_TEXT";
    private readonly string UI_SEARCH_PLACEHOLDER = "UI_SEARCH_PLACEHOLDER";
    /// <summary>
    /// UI_DIALOG_ITEM_SELECT begins with UI_DIALOG_ITEM, which is why ParseUIObject tests the item
    /// key with Equals and the select key with Contains.
    /// </summary>
    private readonly string UI_DIALOG_ITEM = "UI_DIALOG_ITEM";
    private readonly string UI_DIALOG_ITEM_SELECT = "UI_DIALOG_ITEM_SELECT";

    private readonly string UI_CHARACTER_BUTTONS = "UI_CHARACTER_BUTTONS";
    
    #region GetSet
    /// <summary>
    /// Read-only views of the bound objects; each one is null until Parse has found the matching
    /// child.
    /// </summary>
    public GameObject TopInfoObjRoot { get { return this.m_topInfoObjRoot; } }                 //TOP情報のRoot
    public exSpriteFont TicketCounter { get { return this.m_ticketCounter;} }                                             //チケットのやつ
    public GameObject CurrentStatusButtonObject { get { return this.m_currentStatusButtonObject; } }             //現在の状況画面の確認ボタン

    //下部情報
    //通常時：
    public GameObject BotInfoObjRoot { get { return this.m_botInfoObjRoot; } }                 //下部情報のRoot
    public GameObject FirstButtonObject { get { return this.m_firstButtonObject; } }             //一番最初のページへ　ボタン
    public GameObject PrevButtonObject { get { return this.m_prevButtonObject; } }           //前のページへ遷移　ボタン
    public GameObject PageJumpButtonObject { get { return this.m_pageJumpButtonObject; } }       //指定ページの表示ボタン：文字囲みの部分
    public exSpriteFont PageJumpText { get { return this.m_pageJumpText; } }                       //指定ページの表示：文字のやつ
    public GameObject NextButtonObject { get { return this.m_nextButtonObject; } }           //次のページへ遷移　ボタン
    public GameObject LastButtonObject { get { return this.m_lastButtonObject; } }           //最終ページへジャンプ　ボタン

    //フィルタリングリストのボタン：
    protected GameObject FilterButtonsRoot { get { return this.m_filterButtonsRoot; } }          //Rootオブジェクト
    public AttrFilterButton FilterButtonFire { get { return this.m_filterButtonFire; } }          //火属性フィルタリングボタン
    public AttrFilterButton FilterButtonWater { get { return this.m_filterButtonWater; } }         //水属性フィルタリングボタン
    public AttrFilterButton FilterButtonThunder { get { return this.m_filterButtonThunder; } }       //雷属性フィルタリングボタン
    public GameObject FilterButtonEvent { get { return this.m_filterButtonEvent; } }      //イベントフィルタリングボタン
    public GameObject FilterButtonString { get { return this.m_filterButtonString; } }      //キーワードでフィルタリングボタン
    public SysFontText SearchText { get { return this.m_searchText; } }                           //キーワード検索　文字列
    public GameObject SearchPlaceHolder { get { return this.m_searchPlaceHolder; } }                //キーワード検索　プレースホルダ

    //フィルタリングの際に子ダイアログ用に使われるオブジェクト
    public GameObject FilterDialogItemOrigin { get { return this.m_filterDialogItemOrigin; } }    //イベントやキャラなどのPOcOのオリジナル
    public GameObject FilterDialogItemSelect { get { return this.m_filterDialogItemSelect; } }     //イベントやキャラなどの選択時に表示される

    //キャラクタボタンのプール
    protected GameObject CharaButtonsRoot { get { return this.m_charaButtonsRoot; } }             //Rootオブジェクト
    /// <summary>
    /// Returns the list field itself, so callers that add or remove entries change the same pool
    /// that ParseCharacterButtons clears and refills.
    /// </summary>
    public List<CharaButton> CharaButtonObject { get { return this.m_charaButtonObject; } }

    #endregion

    //初期化処理
    public override bool Parse()
    {
        //子要素が空の場合はそもそも動かさない
        if (this.transform.childCount < 1)
        {
            // With no children there is nothing to bind, so Parse reports failure before touching
            // any field.
            return false;
        }

        // Every direct child whose name contains "ROOT" is assigned in turn with no break, so if
        // several match, the last one in transform order becomes m_rootObject.
        foreach (Transform child in this.transform)
        {
            if (child.name.Contains(this.ROOT_NAME))
            {
                this.m_rootObject = child.gameObject;
            }
        }

        //UIオブジェクトの登録
        if (!ParseUIObject())
        {
            // ParseUIObject fails only when no root was found; that failure ends Parse before the
            // back button is generated.
            return false;
        }

        // A false result from GenerateBackButton also aborts Parse, so none of the section parsers
        // below run.
        if (!GenerateBackButton())
        {
            return false;
        }

        // These four read the section roots that ParseUIObject just set, and each returns early
        // when its root is null. The bool from ParseCharacterButtons is not checked, so Parse
        // still returns true without a character button root.
        this.ParseTopInfo();

        this.ParseBotInfo();

        this.ParseFilterButtons();

        this.ParseCharacterButtons();

        return true;
    } 

    //UIオブジェクトのルート下から展開できるもの
    private bool ParseUIObject()
    {
        if (this.RootObject == null)
        {
            // A null root is the only failure here; unknown children are ignored and missing
            // sections just leave their fields null.
            return false;
        }

        foreach (Transform child in this.RootObject.transform)
        {
            //トップバナーのみ、AbstractAwardWindowから継承
            if (child.name.Contains(this.UI_TOP_BANNER_ROOT))
            {
                // This branch is tested first, so a child whose name fits the banner key and
                // another key is handed to ParseTitleBanner.
                this.ParseTitleBanner(child);
            }
            else if (child.name.Contains(this.UI_TOP_INFO))
            {
                this.m_topInfoObjRoot = child.gameObject;
            }
            else if (child.name.Contains(this.UI_BOT_INFO))
            {
                this.m_botInfoObjRoot = child.gameObject;
            }
            else if (child.name.Contains(this.UI_CHARACTER_BUTTONS))
            {
                this.m_charaButtonsRoot = child.gameObject;
            }

            else if (child.name.Contains(this.UI_FILTER_BUTTON))
            {
                this.m_filterButtonsRoot = child.gameObject;
            }
            else if (child.name.Equals(this.UI_DIALOG_ITEM))
            {
                // Equals is needed here: with Contains, a child named UI_DIALOG_ITEM_SELECT would
                // satisfy this branch first and be stored as the item origin.
                this.m_filterDialogItemOrigin = child.gameObject;
                if (this.m_filterDialogItemOrigin != null)
                {
                    // Both dialog objects are deactivated as soon as they are found, so they stay
                    // hidden until other code activates them.
                    this.m_filterDialogItemOrigin.SetActive(false);
                }
            }
            else if (child.name.Contains(this.UI_DIALOG_ITEM_SELECT))
            {
                this.m_filterDialogItemSelect = child.gameObject;
                if (this.m_filterDialogItemSelect != null)
                {
                    this.m_filterDialogItemSelect.SetActive(false);
                }
            }
        }

        return true;
    }

    //TOP情報の初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseTopInfo()
    {
        if (this.TopInfoObjRoot == null)
        {
            return;
        }

        foreach(Transform topInfo in this.TopInfoObjRoot.transform)
        {
            if (topInfo.name.Contains(this.UI_INFO_TEXT_COUNT))
            {
                // If several children contain UI_INFO_TEXT_COUNT, each creates a font object and
                // the last one in transform order is kept.
                this.m_ticketCounter = GenerateExSpriteFontObj(topInfo.gameObject);
                continue;
            }
            else if (topInfo.name.Contains(this.UI_BUTTON_STATUS))
            {
                this.m_currentStatusButtonObject = topInfo.gameObject;
                continue;
            }
        }
    }

    //下部情報の初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseBotInfo()
    {
        if (this.BotInfoObjRoot == null)
        {
            return;
        }

        foreach(Transform botInfo in this.BotInfoObjRoot.transform)
        {
            // Keys are tested in the order FIRST, PREV, PAGE, NEXT, LAST, and the first key
            // contained in a child's name decides its field; repeated matches overwrite, so the
            // last child wins.
            if (botInfo.name.Contains(this.UI_BUTTON_FIRST))
            {
                this.m_firstButtonObject = botInfo.gameObject;
                continue;
            }
            else if (botInfo.name.Contains(this.UI_BUTTON_PREV))
            {
                this.m_prevButtonObject = botInfo.gameObject;
                continue;
            }
            else if (botInfo.name.Contains(this.UI_BUTTON_PAGE_JUMP))
            {
                this.m_pageJumpButtonObject = botInfo.gameObject;
                // Only direct children of the page jump button are searched for "TEXT"; the last
                // matching child becomes m_pageJumpText.
                foreach (Transform pageJumpButonText in botInfo)
                {
                    if (pageJumpButonText.name.Contains(this.UI_BUTTON_PAGE_JUMP_TEXT))
                    {
                        this.m_pageJumpText = GenerateExSpriteFontObj(pageJumpButonText.gameObject);
                    }
                }
                continue;
            }
            else if (botInfo.name.Contains(this.UI_BUTTON_NEXT))
            {
                this.m_nextButtonObject = botInfo.gameObject;
                continue;
            }
            else if (botInfo.name.Contains(this.UI_BUTTON_LAST))
            {
                this.m_lastButtonObject = botInfo.gameObject;
                continue;
            }
        }
    }

    //フィルタリングボタンの初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseFilterButtons()
    {
        if (this.FilterButtonsRoot == null)
        {
            return;
        }

        foreach(Transform items in this.FilterButtonsRoot.transform)
        {
            if (items.name.Contains(this.UI_BUTTON_FIRE))
            {
                // Fire, water and thunder get an AttrFilterButton wrapper that finds its ON and
                // OFF children; the event and keyword buttons are kept as bare GameObjects.
                this.m_filterButtonFire = new AttrFilterButton(items.gameObject);
                continue;
            }
            else if (items.name.Contains(this.UI_BUTTON_WATER))
            {
                this.m_filterButtonWater = new AttrFilterButton(items.gameObject);
                continue;
            }
            else if (items.name.Contains(this.UI_BUTTON_THUNDER))
            {
                this.m_filterButtonThunder = new AttrFilterButton(items.gameObject);
                continue;
            }
            else if (items.name.Contains(this.UI_BUTTON_EVENT))
            {
                this.m_filterButtonEvent = items.gameObject;
                continue;
            }
            else if (items.name.Contains(this.UI_BUTTON_STRING))
            {
                this.m_filterButtonString = items.gameObject;
                // ParseSearchForm reads m_filterButtonString, so it has to run right after that
                // field is assigned in this branch.
                this.ParseSearchForm();
                continue;
            }
        }
    }

    //文字列フィルタリングの初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseSearchForm()
    {
        if (this.m_filterButtonString == null)
        {
            return;
        }

        // Children are walked by index; a child matching UI_SEARCH_TEXT yields its SysFontText
        // component, which is null when the child has none.
        int childCount = this.m_filterButtonString.transform.childCount;
        for(int index = 0; index < childCount; index++)
        {
            Transform searchChild = this.m_filterButtonString.transform.GetChild(index);
            if (searchChild.name.Contains(this.UI_SEARCH_TEXT))
            {
                this.m_searchText = searchChild.gameObject.GetComponent<SysFontText>();
            }
            else if (searchChild.name.Contains(this.UI_SEARCH_PLACEHOLDER))
            {
                this.m_searchPlaceHolder = searchChild.gameObject;
            }
        }
    }

    //キャラクタボタンの初期化（層身がRootObjのひとつ下にある前提で作っています）
    private bool ParseCharacterButtons()
    {
        if (this.CharaButtonsRoot == null)
        {
            return false;
        }

        // Clearing first keeps the pool equal to the current children: a root with 12 children
        // gives 12 buttons even when Parse runs twice.
        this.CharaButtonObject.Clear();
        foreach(Transform  child in this.CharaButtonsRoot.transform)
        {
            // Every direct child becomes a button whatever its name; the method returns false only
            // for a missing root and true for an empty one.
            this.CharaButtonObject.Add(new CharaButton(child.gameObject));
        }

        return true;
    }

    //キャラクタボタンの実態をもったクラス
    public class CharaButton
    {
        /// <summary>
        /// Keys are matched by Contains in the order TEXT, VOTE, VOICE, CHARA_ANCHOR,
        /// SELECT_ANCHOR, and the first match decides the field, so a child named "VOTE_TEXT" would
        /// be taken as the name text.
        /// </summary>
        private static readonly string UI_NAME_TEXT = "TEXT";
        private static readonly string UI_VOTE_ICON = "VOTE";
        private static readonly string UI_VOICE_ICON = "VOICE";
        private static readonly string UI_CHARA_ANCHOR = "CHARA_ANCHOR";
        private static readonly string UI_SELECT_ANCHOR = "SELECT_ANCHOR";

        private GameObject m_rootObject;
        private GameObject m_charaIconAnchor;
        private SysFontText m_charaNameText;
        private GameObject m_voteIconObject;
        private GameObject m_voiceIconObject;
        private GameObject m_selectedIconObj;

        public CharaButton(GameObject _RootObject)
        {
            // The constructor reads _RootObject.transform at once, so the argument must not be
            // null.
            this.m_rootObject = _RootObject;
            foreach(Transform child in this.RootObject.transform)
            {
                if (child.name.Contains(UI_NAME_TEXT))
                {
                    this.m_charaNameText = child.GetComponent<SysFontText>();
                }
                else if (child.name.Contains(UI_VOTE_ICON))
                {
                    this.m_voteIconObject = child.gameObject;
                }
                else if (child.name.Contains(UI_VOICE_ICON))
                {
                    this.m_voiceIconObject = child.gameObject;
                }
                else if (child.name.Contains(UI_CHARA_ANCHOR))
                {
                    this.m_charaIconAnchor = child.gameObject;
                }
                else if (child.name.Contains(UI_SELECT_ANCHOR))
                {
                    this.m_selectedIconObj = child.gameObject;
                }
            }
            // SetUnSelect changes the icons only when the selected icon is active at this point:
            // then it hides that icon, shows the voice icon and hides the vote icon. If the
            // selected icon already starts inactive, the voice and vote icons keep their prefab
            // state.
            this.SetUnSelect();
            return;
        }

        #region GetSet
        public GameObject RootObject { get { return this.m_rootObject; } }                                    //親ボタン含むルートオブジェクト
        public GameObject CharaIconAnchor { get { return this.m_charaIconAnchor; } }                          //アイコン展開オブジェクト
        public SysFontText CharaNameText { get { return this.m_charaNameText; } }                             //名前のText用オブジェクト
        public GameObject VoteIconObject { get { return this.m_voteIconObject; } }                            //投票アイコン
        public GameObject VoiceIconObject { get { return this.m_voiceIconObject; } }                          //声アイコン
        public GameObject SelectedIconObj { get { return this.m_selectedIconObj; } }                          //選択済み時アイコン

        #endregion

        //非表示したい際に個別に呼んでください。
        public void SetDisableMe()
        {
            // Deactivating the root hides the whole button; the child icons keep their own active
            // flags, so the selection state reappears unchanged on SetEnableMe.
            this.SwitchActivation(false);
            return;
        }

        //表示したいときに個別に呼んでください。
        public void SetEnableMe()
        {
            this.SwitchActivation(true);
            return;
        }

        //アクティベーションのスイッチ
        private void SwitchActivation(bool _enable)
        {
            // activeSelf is compared, not activeInHierarchy, so a root under a hidden parent still
            // counts as enabled and SetEnableMe does nothing for it.
            if (this.RootObject == null || this.RootObject.activeSelf == _enable)
            {
                return;
            }

            this.RootObject.SetActive(_enable);
        }

        public void SetUnSelect()
        {
            this.SwitchSelectObjActivation(false);
            return;
        }

        public void SetSelect()
        {
            this.SwitchSelectObjActivation(true);
            return;
        }

        private void SwitchSelectObjActivation(bool _enable)
        {
            // The selected icon drives the rest: the voice and vote icons are switched only when
            // its state actually flips. Example: SetSelect on an unselected button shows the
            // selected icon, hides the voice icon and shows the vote icon; SetUnSelect reverses
            // all three.
            if (this.SelectedIconObj == null || this.SelectedIconObj.activeSelf == _enable)
            {
                return;
            }

            this.SelectedIconObj.SetActive(_enable);
            // Only the voice icon is checked before both icons are switched, so a button that has
            // a voice icon is expected to have a vote icon as well.
            if (this.VoiceIconObject != null)
            {
                this.VoiceIconObject.SetActive(!_enable);
                this.VoteIconObject.SetActive(_enable);
            }
        }
    }

    //フィルターボタンの中身クラス
    public class AttrFilterButton
    {
        private GameObject m_rootObject;
        private GameObject m_filterOn;
        private GameObject m_filterOff;
        /// <summary>
        /// ON is tested before OFF with Contains, so a child whose name contains both keys is taken
        /// as the ON state.
        /// </summary>
        private static readonly string UI_BUTTON_ATTR_ON = "ON";
        private static readonly string UI_BUTTON_ATTR_OFF = "OFF";

        public AttrFilterButton(GameObject _RootObject)
        {
            this.m_rootObject = _RootObject;

            // The root must not be null; a button lacking an ON or OFF child stays inert because
            // SwitchOnOff checks both.
            foreach (Transform child in this.RootObject.transform)
            {
                if (child.name.Contains(UI_BUTTON_ATTR_ON))
                {
                    this.m_filterOn = child.gameObject;
                }
                else if (child.name.Contains(UI_BUTTON_ATTR_OFF))
                {
                    this.m_filterOff = child.gameObject;
                }
            }
        }

        #region GetSet
        public GameObject RootObject { get { return this.m_rootObject; } }                  //ルートオブジェクト
        public GameObject FilterOn { get { return this.m_filterOn; } }                      //フィルタリングON
        public GameObject FilterOff { get { return this.m_filterOff; } }                    //フィルタリングOFF
        #endregion

        public void SwitchOnOff(bool _isFilterEnable)
        {
            // A hidden root or a missing state child makes the call a no-op and leaves the
            // previous ON/OFF display in place.
            if (this.RootObject == null || !this.RootObject.activeSelf)
            {
                return;
            }
            if (m_filterOn == null || m_filterOff == null)
            {
                return;
            }
            // ON mirrors the flag and OFF its inverse, and each SetActive runs only when the state
            // differs. Example: SwitchOnOff(true) with ON hidden and OFF shown activates ON and
            // deactivates OFF; a second identical call changes nothing.
            if (m_filterOn.activeSelf != _isFilterEnable)
            {
                m_filterOn.SetActive(_isFilterEnable);
            }
            if (m_filterOff.activeSelf == _isFilterEnable)
            {
                m_filterOff.SetActive(!_isFilterEnable);
            }
        }
    }
}
