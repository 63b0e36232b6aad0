/*
 * Binds the named children of a vote status window's prefab to fields: a banner with image and
 * title, a point counter, error and message texts, and lists of character and event vote targets.
 * Parse finds the root child, ParseUIObject locates the section roots under it, and the banner,
 * top info and target parsers then fill each section, each returning early when its root is
 * missing. The nested CharaButton and EventButton classes each parse one target's subtree and let
 * callers write its vote count, plus the name for characters and the banner texture for events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CurrentInfoWindow : AbstractAwardWindow {


    protected GameObject m_bannerRootObject;                 //TOP情報の配置位置
    protected ImageObject m_bannerImageObject;               //TOP情報の画像部分
    protected SysFontText m_targetName;                    //TOP情報のタイトル
    protected SysFontText m_targetEntryNum;                //TOP情報の得票数
    protected GameObject m_topInfoObjRoot;                 //TOP情報のRoot
    protected exSpriteFont m_currentEventPointText;          //得票数の部分のオブジェクト

    protected GameObject m_voteTargetRoot;    //投票先のルートオブジェクト
    protected GameObject m_voteTargetCharaRoot;    //投票先のルートオブジェクト
    /// <summary>
    /// Filled by ParseTargetObject with one entry per child of the CHARA section, in transform
    /// order; the list is not cleared there, so each Parse call appends another set.
    /// </summary>
    protected List<CharaButton> m_targetCharaList = new List<CharaButton>();     //投票先のキャラクタのリスト
    protected GameObject m_voteTargetEventRoot;    //投票先のルートオブジェクト
    /// <summary>
    /// Filled the same way from the children of the EVENT section, and likewise appended to on
    /// every Parse.
    /// </summary>
    protected List<EventButton> m_targetEventList = new List<EventButton>();    //投票先のイベントのリスト
    private SysFontText m_errorText;                       //エラーテキスト
    private SysFontText m_messageText;                     //通常文字

    //リソースからの展開
    private readonly string UI_ROOT = "ROOT";
    private readonly string UI_TOP_BANNER = "UI_TOP_BANNER";
    private readonly string UI_TOP_BANNER_IMAGE = "BANNER";
    private readonly string UI_TOP_BANNER_NAME = "NAME";
    private readonly string UI_TOP_INFO = "UI_TOP_INFO";
    private readonly string UI_INFO_TEXT_COUNT = "UI_INFO_TEXT_COUNT";

    private readonly string UI_VOTE_TARGET = "UI_VOTE_TARGET";
    private readonly string UI_VOTE_TARGET_CHARA = "CHARA";
    private readonly string UI_VOTE_TARGET_EVENT = "EVENT";
    private readonly string UI_VOTE_ERROR_TEXT = "UI_ERROR_TEXT";
    private readonly string UI_VOTE_DEFAULT_TEXT = "UI_DEFAULT_TEXT";

    #region GetSet
    public GameObject BannerRootObject { get { return this.m_bannerRootObject; } }                 //TOP情報の配置位置
    public ImageObject BannerImageObject { get { return this.m_bannerImageObject; } }              //TOP情報の画像部分
    public SysFontText TargetName { get { return this.m_targetName; } }                           //TOP情報のタイトル
    public SysFontText TargetEntryNum { get { return this.m_targetEntryNum; } }                   //TOP情報の得票数
    public GameObject TopInfoObjRoot { get { return this.m_topInfoObjRoot; } }                    //TOP情報のRoot
    public exSpriteFont CurrentEventPointText { get { return this.m_currentEventPointText; } }      //得票数の部分のオブジェクト

    public GameObject VoteTargetRoot { get { return this.m_voteTargetRoot; } }                    //投票先のルートオブジェクト
    public GameObject VoteTargetCharaRoot { get { return this.m_voteTargetCharaRoot; } }          //投票先のルートオブジェクト
    public List<CharaButton> TargetCharaList { get { return this.m_targetCharaList; } }       //投票先のキャラクタのリスト
    public GameObject VoteTargetEventRoot { get { return this.m_voteTargetEventRoot; } }                    //投票先のルートオブジェクト
    public List<EventButton> TargetEventList { get { return this.m_targetEventList; } }       //投票先のイベントのリスト
    public SysFontText ErrorText { get { return this.m_errorText; } }                             //エラーテキスト
    public SysFontText MessageText { get { return this.m_messageText; } }                         //通常文字
    #endregion

    //初期化処理
    public override bool Parse()
    {
        //子要素が空の場合はそもそも動かさない
        if (this.transform.childCount < 1)
        {
            return false;
        }

        foreach (Transform child in this.transform)
        {
            // Every child containing "ROOT" is assigned without a break, so the last match in
            // transform order wins.
            if (child.name.Contains(UI_ROOT))
            {
                this.m_rootObject = child.gameObject;
            }
        }

        //UIオブジェクトの登録
        if (!ParseUIObject())
        {
            // ParseUIObject fails only when no root was found, which ends Parse before any section
            // is parsed.
            return false;
        }

        // These read the roots set by ParseUIObject and do nothing when theirs is null, so Parse
        // still returns true with any section absent.
        this.ParseBannerInfo();
        this.ParseTopInfo();
        this.ParseTargetObject();

        return true;
    }

    //UIオブジェクトのルート下から展開できるもの
    private bool ParseUIObject()
    {
        if (this.RootObject == null)
        {
            return false;
        }

        foreach (Transform child in this.RootObject.transform)
        {
            //子ダイアログのセッティング前に、とりまバナー用オブジェクトを入れかえ
            if (child.name.Contains(UI_TOP_BANNER))
            {
                // UI_TOP_BANNER is tested before the top info, vote target and text keys, so the
                // first key a child's name contains decides where it is stored.
                this.m_bannerRootObject = child.gameObject;
            }
            //その次に、トップの情報（メッセージや得票数）の入れ替え
            else if (child.name.Contains(UI_TOP_INFO))
            {
                this.m_topInfoObjRoot = child.gameObject;
            }
            else if (child.name.Contains(UI_VOTE_TARGET))
            {
                this.m_voteTargetRoot = child.gameObject;
            }
            else if (child.name.Contains(UI_VOTE_ERROR_TEXT))
            {
                // The error and message texts take the SysFontText component straight from the
                // child, null if it has none.
                this.m_errorText = child.GetComponent<SysFontText>();
            }
            else if (child.name.Contains(UI_VOTE_DEFAULT_TEXT))
            {
                this.m_messageText = child.GetComponent<SysFontText>();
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

        foreach (Transform topInfo in this.TopInfoObjRoot.transform)
        {
            if (topInfo.name.Contains(UI_INFO_TEXT_COUNT))
            {
                this.m_currentEventPointText = GenerateExSpriteFontObj(topInfo.gameObject);
                // Utils.SetLayerChildren is called with "Dialog" on the new font object, as it is
                // for every vote count text in this file.
                Utils.SetLayerChildren(CurrentEventPointText.gameObject, "Dialog");
            }
        }
    }

    //バナー情報の初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseBannerInfo()
    {
        if (this.BannerRootObject == null)
        {
            return;
        }

        foreach (Transform image in this.BannerRootObject.transform)
        {
            // BANNER is checked before NAME; the image is wrapped together with the child's
            // Renderer, which is null when the child has none.
            if (image.name.Contains(UI_TOP_BANNER_IMAGE))
            {
                this.m_bannerImageObject = new ImageObject(image.gameObject, image.GetComponent<Renderer>());
            }
            else if (image.name.Contains(UI_TOP_BANNER_NAME))
            {
                this.m_targetName = image.gameObject.GetComponent<SysFontText>();
            }
        }
    }

    //投票先の情報の初期化（一回の呼び出しにて基本のオブジェクト取得処理は終わるの方針）
    private void ParseTargetObject()
    {
        if (this.VoteTargetRoot == null)
        {
            return;
        }

        foreach (Transform targetButton in this.VoteTargetRoot.transform)
        {
            // CHARA is checked before EVENT, so a section whose name contains both goes to the
            // character list; every child of the matched section becomes one target, whatever its
            // name.
            if (targetButton.name.Contains(UI_VOTE_TARGET_CHARA))
            {
                this.m_voteTargetCharaRoot = targetButton.gameObject;
                foreach (Transform charaButton in targetButton)
                {
                    TargetCharaList.Add(new CharaButton(charaButton.gameObject));
                }
            }
            else if (targetButton.name.Contains(UI_VOTE_TARGET_EVENT))
            {
                this.m_voteTargetEventRoot = targetButton.gameObject;
                foreach (Transform eventButton in targetButton)
                {
                    TargetEventList.Add(new EventButton(eventButton.gameObject));
                }
            }
        }
    }

    /// <summary>
    /// Wraps one character vote target: a CHARA_BUTTON child holding the name text and icon anchor,
    /// and a sibling COUNT_ANCHOR that carries the vote count.
    /// </summary>
    public class CharaButton
    {
        //投票先のキャラクタのリスト
        private static readonly string UI_VOTE_TARGET_CHARA_BUTTON = "CHARA_BUTTON";
        private static readonly string UI_VOTE_TARGET_CHARA_NAME = "TEXT";
        private static readonly string UI_VOTE_TARGET_CHARA_ANCHOR = "CHARA_ANCHOR";
        private static readonly string UI_VOTE_CHARA_COUNT_ANCHOR = "COUNT_ANCHOR";
        private GameObject m_rootObject;                        //投票先のルートオブジェクト
        private GameObject m_charaButtonObject;
        private SysFontText m_charaButtonName;
        private GameObject m_charaAnchorObject;                 //キャラアンカーオブジェクト
        private exSpriteFont m_voteCountText;                    //得票数テキスト

        public CharaButton(GameObject root)
        {
            this.Parse(root);
            return;
        }

        #region GetSet
        public GameObject RootObject { get { return this.m_rootObject; } }
        public GameObject CharaButtonObject { get { return this.m_charaButtonObject; } }
        public SysFontText CharaButtonName { get { return this.m_charaButtonName; } }
        public GameObject CharaAnchorObject { get { return this.m_charaAnchorObject; } }
        public exSpriteFont VoteCountText { get { return this.m_voteCountText; } }
        #endregion GetSet

        private void Parse(GameObject _root)
        {
            // A null root leaves every field null; SetCharaName then does nothing, while SetCount
            // throws a NullReferenceException.
            if (_root == null)
            {
                return;
            }

            //親オブジェクトの設定
            this.m_rootObject = _root;

            foreach (Transform targetButton in this.RootObject.transform)
            {
                // The name text and icon anchor are not direct children of the root; they are
                // found in the second pass over CHARA_BUTTON's children below, which needs this
                // loop to have set m_charaButtonObject first.
                if (targetButton.name.Contains(UI_VOTE_TARGET_CHARA_BUTTON))
                {
                    this.m_charaButtonObject = targetButton.gameObject;
                }
                else if (targetButton.name.Contains(UI_VOTE_CHARA_COUNT_ANCHOR))
                {
                    this.m_voteCountText = GenerateExSpriteFontObj(targetButton.gameObject);
                    Utils.SetLayerChildren(VoteCountText.gameObject, "Dialog");
                }
            }

            if (this.CharaButtonObject != null)
            {
                foreach (Transform charaButtonChild in this.CharaButtonObject.transform)
                {
                    if (charaButtonChild.name.Contains(UI_VOTE_TARGET_CHARA_NAME))
                    {
                        this.m_charaButtonName = charaButtonChild.GetComponent<SysFontText>();
                        continue;
                    }
                    else if (charaButtonChild.name.Contains(UI_VOTE_TARGET_CHARA_ANCHOR))
                    {
                        this.m_charaAnchorObject = charaButtonChild.gameObject;
                        continue;
                    }
                }
            }
        }

        public void SetCharaName(string _name)
        {
            if (CharaButtonName != null)
            {
                // A missing name text makes the call a no-op; otherwise the name goes through
                // Utils.ReplaceReturnCodeToLocal before it is shown.
                CharaButtonName.Text = Utils.ReplaceReturnCodeToLocal(_name);
            }

            return;
        }

        /// <summary>
        /// Requires that Parse found a COUNT_ANCHOR child; the "D" format prints the plain integer,
        /// so 1234 becomes "1234票" and -5 becomes "-5票", and Commit follows the text change.
        /// </summary>
        public void SetCount(int count)
        {
            //各ボタンに得票数加算
            VoteCountText.text = string.Format("{0:D}票", count);
            VoteCountText.Commit();
            return;
        }
    }

    /// <summary>
    /// Wraps one event vote target: a BANNER_BUTTON child holding the banner image, and a sibling
    /// COUNT_ANCHOR for the vote count.
    /// </summary>
    public class EventButton
    {
        private GameObject m_rootObject;        //投票先のルートオブジェクト
        private GameObject m_buttonObject;
        private ImageObject m_bannerImage;
        private exSpriteFont m_voteCountText;

        private static readonly string UI_VOTE_TARGET_COUNT_ANCHOR = "COUNT_ANCHOR";
        private static readonly string UI_VOTE_TARGET_BANNER_BUTTON = "BANNER_BUTTON";
        private static readonly string UI_VOTE_TARGET_BANNER_IMAGE = "BANNER_IMAGE";

        public EventButton(GameObject _root)
        {
            // m_rootObject is set before Parse, so a null root leaves RootObject null and Parse
            // returns at once with no other field set.
            m_rootObject = _root;
            Parse(_root);
            return;
        }

        #region GetSet
        public GameObject RootObject { get { return this.m_rootObject; } }
        public GameObject ButtonObject { get { return this.m_buttonObject; } }
        public ImageObject BannerImage { get { return this.m_bannerImage; } }
        public exSpriteFont VoteCountText { get { return this.m_voteCountText; } }
        #endregion GetSet

        private void Parse(GameObject _root)
        {
            if (_root == null)
            {
                return;
            }

            //親オブジェクトの設定
            this.m_rootObject = _root;

            foreach (Transform voteButton in this.RootObject.transform)
            {
                // Only direct children of BANNER_BUTTON are searched for BANNER_IMAGE; if several
                // match, the last one becomes the banner image.
                if (voteButton.name.Contains(UI_VOTE_TARGET_BANNER_BUTTON))
                {
                    this.m_buttonObject = voteButton.gameObject;
                    foreach (Transform voteButtonChild in voteButton)
                    {
                        if (voteButtonChild.name.Contains(UI_VOTE_TARGET_BANNER_IMAGE))
                        {
                            this.m_bannerImage = new ImageObject(voteButtonChild.gameObject,
                                                                 voteButtonChild.GetComponent<Renderer>());
                        }
                    }
                }
                else if (voteButton.name.Contains(UI_VOTE_TARGET_COUNT_ANCHOR))
                {
                    this.m_voteCountText = GenerateExSpriteFontObj(voteButton.gameObject);
                    Utils.SetLayerChildren(VoteCountText.gameObject, "Dialog");
                }
            }
        }

        /// <summary>
        /// Uses the same count format as CharaButton.SetCount, so 0 gives "0票"; it needs a
        /// COUNT_ANCHOR child found by Parse.
        /// </summary>
        public void SetCount(int count)
        {
            //各ボタンに得票数加算
            VoteCountText.text = string.Format("{0:D}票", count);
            VoteCountText.Commit();
            return;
        }

        public bool SetTexture(Texture2D _tex)
        {
            // Returns false when no banner image was found, otherwise whatever
            // ImageObject.SetTexture reports for the given texture.
            if (this.BannerImage == null)
            {
                return false;
            }

            return this.BannerImage.SetTexture(_tex);
        }
    }

}
