/*
 * Finds, by name, the pieces of a voting dialog's object hierarchy and keeps references to them
 * for other code to drive. These are the top banner with the target name and entry number, the
 * vote button, the character or event target with its banner and logo images, and the ticket
 * counter and slider controls. Parse must run first: it finds the root child, then walks each
 * section level by level, with every lookup matching a name substring. Parts whose section is
 * absent stay null or zero. After parsing, SetLogoPosition lays out the logo slots from a fixed
 * table according to how many logos are shown.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ランキング投票集計用イベント報酬受け取り　UIWindow
/// </summary>
public class VoteDialogWindow : AbstractAwardWindow {
    #region PartName
    /// <summary>
    /// Each string is matched with Contains against child object names, so a child matches if its
    /// name merely includes the key. Where one loop tests several keys, the first matching branch
    /// wins for that child, and a later matching child overwrites the field set by an earlier one.
    /// </summary>
    readonly string UI_ROOT = "ROOT";

    readonly string UI_TOP_BANNER = "UI_TOP_BANNER";
    readonly string UI_TOP_BANNER_IMAGE = "BANNER";
    readonly string UI_TOP_BANNER_NAME = "NAME";
    readonly string UI_TOP_BANNER_ENTRY = "ENTRY_NUMBER";

    readonly string UI_BOT_INFO = "UI_BOT_INFO";
    readonly string UI_VOTE_BUTTON = "UI_VOTE_BUTTON";

    readonly string UI_VOTE_TARGET = "UI_VOTE_TARGET";
    readonly string UI_VOTE_TARGET_CHARA = "CHARA";
    readonly string UI_VOTE_TARGET_CHARA_IMAGE = "CHARA_IMAGE";
    readonly string UI_VOTE_TARGET_EVENT = "EVENT";
    readonly string UI_VOTE_TARGET_BANNER = "BANNER";
    readonly string UI_VOTE_TARGET_BANNER_IMAGE = "UI_DISPLAY_ART_01";
    readonly string UI_VOTE_TARGET_LOGO = "LOGO";
    readonly string UI_VOTE_TARGET_LOGO_IMAGE = "LOGO_IMAGE";

    readonly string UI_VOTE_CONTROLLER = "UI_VOTE_CONTROLLER";
    readonly string UI_VOTE_COUNTER = "COUNTER";
    readonly string UI_VOTE_COUNTER_ANCHOR = "ANCHOR";
    readonly string UI_VOTE_SLIDER = "SLIDER";
    readonly string UI_VOTE_SLIDER_ANCHOR = "SLIDE_ANCHOR";
    readonly string UI_VOTE_SLIDER_ANCHOR_L = "LEFT";
    readonly string UI_VOTE_SLIDER_ANCHOR_R = "RIGHT";
    readonly string UI_VOTE_SLIDER_BUTTON_MINUS = "UI_BUTTON_MINUS";
    readonly string UI_VOTE_SLIDER_BUTTON_PLUS = "UI_BUTTON_PLUS";
    readonly string UI_VOTE_SLIDER_BUTTON_ICON = "UI_BUTTON_SLIDER";
    readonly string UI_VOTE_SLIDER_BUTTON_GAUGE = "UI_BUTTON_GAUGE";
    readonly string UI_VOTE_SLIDER_BUTTON_BG_SLIDER = "UI_BUTTON_BG_SLIDER";
    #endregion

    #region Position
    //ロゴ配置
    readonly Vector3[][] POSITION_JAG_ARRAY = new Vector3[][]
    {
        new Vector3[]{new Vector3(0, -60.0f, 0)},
        new Vector3[]{new Vector3(-75.0f, -60.0f, 0), new Vector3(75.0f, -60.0f, 0)},
        new Vector3[]{new Vector3(-75.0f, -30.0f, 0), new Vector3(75.0f, -30.0f, 0), new Vector3(-75.0f, -90.0f, 0)},
        new Vector3[]{new Vector3(-75.0f, -30.0f, 0), new Vector3(75.0f, -30.0f, 0), new Vector3(-75.0f, -90.0f, 0), new Vector3(75.0f, -90.0f, 0)},
        new Vector3[]{new Vector3(-75.0f, 0, 0), new Vector3(75.0f, 0, 0), new Vector3(-75.0f, -60.0f, 0), new Vector3(75.0f, -60.0f, 0), new Vector3(-75.0f, -120.0f, 0)},
        new Vector3[]{new Vector3(-75.0f, 0, 0), new Vector3(75.0f, 0, 0), new Vector3(-75.0f, -60.0f, 0), new Vector3(75.0f, -60.0f, 0), new Vector3(-75.0f, -120.0f, 0), new Vector3(75.0f, -120.0f, 0)},
    };
    #endregion

    #region MemberObject
    GameObject m_topInfoObjRoot;
    protected ImageObject m_bannerImageObject;
    protected SysFontText m_targetName;
    protected SysFontText m_targetEntryNum;

    protected GameObject m_botInfoObjRoot;
    protected GameObject m_voteButtonObject;

    protected GameObject m_voteTargetRoot;
    protected GameObject m_voteTargetCharaRoot;
    protected ImageObject m_voteTargetCharaImage;
    protected GameObject m_voteTargetEventRoot;
    protected GameObject m_voteEventBannerRoot;
    protected ImageObject m_voteEventBannerImage;
    protected GameObject m_voteEventLogoRoot;
    /// <summary>
    /// ParseLogo fills this list in hierarchy order, one entry per logo image found.
    /// SetLogoPosition uses the index in this list to pick a position, so the order decides
    /// placement.
    /// </summary>
    protected List<ImageObject> m_logoObjList = new List<ImageObject>();

    protected GameObject m_voteControllerRoot;
    protected GameObject m_voteCounterRoot;
    protected GameObject m_voteCounterAnchor;
    exSpriteFont m_ticketDisplayText;

    protected GameObject m_voteSliderRoot;
    /// <summary>
    /// These are local positions copied from the LEFT and RIGHT markers under the slider anchor;
    /// they remain Vector3.zero when no marker is found.
    /// </summary>
    protected Vector3 m_anchorPositionLeft = Vector3.zero;
    protected Vector3 m_anchorPositionRight = Vector3.zero;
    protected GameObject m_sliderMinusButtonObject;
    protected GameObject m_sliderPlusButtonObject;
    protected GameObject m_sliderIconButtonObject;
    protected GameObject m_sliderBackButtonObject;
    protected GameObject m_sliderGaugeObject;
    #endregion

    #region Accessor
    public GameObject TopInfoObjRoot {
        get { return m_topInfoObjRoot; }
    }
    public ImageObject BannerImageObject {
        get { return m_bannerImageObject; }
    }
    public SysFontText TargetName {
        get { return m_targetName; }
    }
    public SysFontText TargetEntryNum {
        get { return m_targetEntryNum; }
    }
    public GameObject BotInfoObjRoot {
        get { return m_botInfoObjRoot; }
    }
    public GameObject VoteButtonObject {
        get { return m_voteButtonObject; }
    }
    public GameObject VoteTargetRoot {
        get { return m_voteTargetRoot; }
    }
    public GameObject VoteTargetCharaRoot {
        get { return m_voteTargetCharaRoot; }
    }
    public ImageObject VoteTargetCharaImage {
        get { return m_voteTargetCharaImage; }
    }
    public GameObject VoteTargetEventRoot {
        get { return m_voteTargetEventRoot; }
    }
    public GameObject VoteEventBannerRoot {
        get { return m_voteEventBannerRoot; }
    }
    public ImageObject VoteEventBannerImage {
        get { return m_voteEventBannerImage; }
    }
    public GameObject VoteEventLogoRoot
    {
        get { return m_voteEventLogoRoot; }
    }
    public List<ImageObject> LogoObjList {
        get { return m_logoObjList; }
    }
    public GameObject VoteControllerRoot {
        get { return m_voteControllerRoot; }
    }
    public GameObject VoteCounterRoot {
        get { return m_voteCounterRoot; }
    }
    public GameObject VoteCounterAnchor {
        get { return m_voteCounterAnchor; }
    }
    public exSpriteFont TicketDisplayText {
        get { return m_ticketDisplayText; }
    }
    public GameObject VoteSliderRoot {
        get { return m_voteSliderRoot; }
    }
    public Vector3 AnchorPositionLeft {
        get { return m_anchorPositionLeft; }
    }
    public Vector3 AnchorPositionRight {
        get { return m_anchorPositionRight; }
    }
    public GameObject SliderMinusButtonObject {
        get { return m_sliderMinusButtonObject; }
    }
    public GameObject SliderPlusButtonObject {
        get { return m_sliderPlusButtonObject; }
    }
    public GameObject SliderIconButtonObject {
        get { return m_sliderIconButtonObject; }
    }
    public GameObject SliderBackButtonObject {
        get { return m_sliderBackButtonObject; }
    }
    public GameObject SliderGaugeObject {
        get { return m_sliderGaugeObject; }
    }
    #endregion

    #region MechanismMethod
    /// <summary>
    /// 必要な情報を取得するメソッド
    /// </summary>
    /// <returns></returns>
    public override bool Parse() {
        // A window with no children cannot hold the root, so parsing stops at once and reports
        // failure.
        if (transform.childCount < 1) {
            return false;
        }
        // Every child whose name contains ROOT is assigned, so if several match, the last one in
        // hierarchy order is kept.
        foreach (Transform childTransform in transform) {
            if (childTransform.name.Contains(UI_ROOT)) {
                m_rootObject = childTransform.gameObject;
            }
        }

        //UI部品を捜査
        if (!ParseUIObject()) {
            // Failing here skips all the later section parsers.
            return false;
        }

        //情報格納用UIオブジェクト
        ParseTopInfo();
        //媒体用UIオブジェクト
        ParseBotInfo();
        //投票対象のUIオブジェクト
        ParseTargetObject();
        //投票コントローラ
        ParseVoteController();

        // The parsers after ParseUIObject do not affect this result. A missing section only leaves
        // its fields null, and the bool results of ParseLogo and ParseVoteController are
        // discarded.
        return true;
    }

    /// <summary>
    /// UIオブジェクト精査
    /// </summary>
    /// <returns></returns>
    bool ParseUIObject() {
        // This is the only way ParseUIObject returns false; finding none of the four sections
        // still returns true.
        if (RootObject == null) {
            return false;
        }
        foreach (Transform childTransform in RootObject.transform) {
            if (childTransform.name.Contains(UI_TOP_BANNER)) {
                m_topInfoObjRoot = childTransform.gameObject;
            }
            else if (childTransform.name.Contains(UI_BOT_INFO)) {
                m_botInfoObjRoot = childTransform.gameObject;
            }
            else if (childTransform.name.Contains(UI_VOTE_CONTROLLER)) {
                m_voteControllerRoot = childTransform.gameObject;
            }
            else if (childTransform.name.Contains(UI_VOTE_TARGET)) {
                m_voteTargetRoot = childTransform.gameObject;
            }
        }
        return true;
    }

    /// <summary>
    /// 情報格納用UIオブジェクト精査
    /// </summary>
    void ParseTopInfo() {
        // The top section root comes from ParseUIObject; without it, the banner, name and entry
        // fields stay null.
        if (TopInfoObjRoot == null) {
            return;
        }
        foreach (Transform childTransform in TopInfoObjRoot.transform) {
            if (childTransform.name.Contains(UI_TOP_BANNER_IMAGE)) {
                // The child is wrapped together with its Renderer. GetComponent yields null when
                // there is none, and that null is passed on to ImageObject.
                m_bannerImageObject = new ImageObject(childTransform.gameObject, childTransform.gameObject.GetComponent<Renderer>());
            }
            else if (childTransform.name.Contains(UI_TOP_BANNER_NAME)) {
                m_targetName = childTransform.gameObject.GetComponent<SysFontText>();
            }
            else if (childTransform.name.Contains(UI_TOP_BANNER_ENTRY)) {
                m_targetEntryNum = childTransform.gameObject.GetComponent<SysFontText>();
            }
        }
    }

    /// <summary>
    /// 媒体情報格納用UIオブジェクト精査
    /// </summary>
    void ParseBotInfo() {
        if (BotInfoObjRoot == null) {
            return;
        }
        foreach (Transform childTransform in BotInfoObjRoot.transform) {
            if (childTransform.name.Contains(UI_VOTE_BUTTON)) {
                m_voteButtonObject = childTransform.gameObject;
            }
        }
    }

    /// <summary>
    /// 投票対象のUIオブジェクト精査
    /// </summary>
    void ParseTargetObject() {
        if (VoteTargetRoot == null) {
            return;
        }
        //キャラorイベントの精査
        foreach (Transform childTransform in VoteTargetRoot.transform) {
            // The character and event roots are found in one pass first, because their contents
            // are parsed separately below; both may be present.
            if (childTransform.name.Contains(UI_VOTE_TARGET_CHARA)) {
                m_voteTargetCharaRoot = childTransform.gameObject;
            }
            else if (childTransform.name.Contains(UI_VOTE_TARGET_EVENT)) {
                m_voteTargetEventRoot = childTransform.gameObject;
            }
        }

        //キャラオブジェクトの解析
        if (VoteTargetCharaRoot != null) {
            foreach (Transform childTransform in VoteTargetCharaRoot.transform) {
                if (childTransform.name.Contains(UI_VOTE_TARGET_CHARA_IMAGE)) {
                    m_voteTargetCharaImage = new ImageObject(childTransform.gameObject, childTransform.gameObject.GetComponent<Renderer>());
                }
            }
        }

        //イベントオブジェクトのバナー画像精査
        if(VoteTargetEventRoot != null)
        {
            // The banner child is searched one level deeper for its display art, while the logo
            // child is only recorded here; ParseLogo walks its slots.
            foreach (Transform childTransform in VoteTargetEventRoot.transform) {
                if (childTransform.name.Contains(UI_VOTE_TARGET_BANNER)) {
                    m_voteEventBannerRoot = childTransform.gameObject;
                    foreach (Transform grandchildTransform in VoteEventBannerRoot.transform) {
                        if (grandchildTransform.name.Contains(UI_VOTE_TARGET_BANNER_IMAGE)) {
                            m_voteEventBannerImage = new ImageObject(grandchildTransform.gameObject, grandchildTransform.gameObject.GetComponent<Renderer>());
                        }
                    }
                }
                else if (childTransform.name.Contains(UI_VOTE_TARGET_LOGO)) {
                    m_voteEventLogoRoot = childTransform.gameObject;
                }
            }
        }

        // This call runs whatever happened above, since ParseLogo checks for a missing logo root
        // itself.
        ParseLogo();
    }

    /// <summary>
    /// ロゴテクスチャ精査
    /// </summary>
    /// <returns></returns>
    bool ParseLogo()
    {
        // False means no logo root was found; ParseTargetObject ignores this result.
        if (VoteEventLogoRoot == null) {
            return false;
        }
        // Each child of the logo root is a slot whose own children are searched for the image.
        // SetLogoPosition later moves the slot, which is the image's parent, not the image itself.
        foreach (Transform childTransform in VoteEventLogoRoot.transform) {
            foreach (Transform grandchildTransform in childTransform) {
                if (grandchildTransform.name.Contains(UI_VOTE_TARGET_LOGO_IMAGE)) {
                    // The list is appended to and not cleared here, so each call adds the images
                    // it finds after any entries already held.
                    LogoObjList.Add(new ImageObject(grandchildTransform.gameObject, grandchildTransform.gameObject.GetComponent<Renderer>()));
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 投票用コントローラ精査
    /// </summary>
    /// <returns></returns>
    bool ParseVoteController() {
        if (VoteControllerRoot == null) {
            return false;
        }
        // The counter and slider roots are found first so their contents can be searched in the
        // two blocks below.
        foreach (Transform childTransform in VoteControllerRoot.transform) {
            if (childTransform.name.Contains(UI_VOTE_COUNTER)) {
                m_voteCounterRoot = childTransform.gameObject;
            }
            else if (childTransform.name.Contains(UI_VOTE_SLIDER)) {
                m_voteSliderRoot = childTransform.gameObject;
            }
        }

        if (VoteCounterRoot != null) {
            foreach (Transform childTransform in VoteCounterRoot.transform) {
                if (childTransform.name.Contains(UI_VOTE_COUNTER_ANCHOR)) {
                    m_voteCounterAnchor = childTransform.gameObject;
                    // The ticket text is generated under the anchor rather than found in the
                    // hierarchy. Its object is then passed to Utils.SetLayerChildren with the
                    // layer name Dialog.
                    m_ticketDisplayText = GenerateExSpriteFontObj(VoteCounterAnchor);
                    Utils.SetLayerChildren(TicketDisplayText.gameObject, "Dialog");
                }
            }
        }

        if (VoteSliderRoot != null) {
            foreach (Transform childTransform in VoteSliderRoot.transform) {
                //スライダーのパーツ探索
                if (childTransform.name.Contains(UI_VOTE_SLIDER_ANCHOR)) {
                    //左右のトランスフォーム格納
                    foreach (Transform grandchildTransform in childTransform.transform) {
                        // Only the anchor's direct children are checked. Their localPosition
                        // values are copied as Vector3 structs, so later moves of the markers do
                        // not change the stored vectors.
                        if (grandchildTransform.name.Contains(UI_VOTE_SLIDER_ANCHOR_L)) {
                            m_anchorPositionLeft = grandchildTransform.localPosition;
                        }
                        else if (grandchildTransform.name.Contains(UI_VOTE_SLIDER_ANCHOR_R)) {
                            m_anchorPositionRight = grandchildTransform.localPosition;
                        }
                    }
                }

                // This chain is separate from the anchor check above, so a child is tested for a
                // button key even if it was the anchor. UI_BUTTON_SLIDER is tested before
                // UI_BUTTON_BG_SLIDER, and since the latter does not contain the former, the two
                // never collide.
                if (childTransform.name.Contains(UI_VOTE_SLIDER_BUTTON_MINUS)) {
                    m_sliderMinusButtonObject = childTransform.gameObject;
                }
                else if (childTransform.name.Contains(UI_VOTE_SLIDER_BUTTON_PLUS)) {
                    m_sliderPlusButtonObject = childTransform.gameObject;
                }
                else if (childTransform.name.Contains(UI_VOTE_SLIDER_BUTTON_ICON)) {
                    m_sliderIconButtonObject = childTransform.gameObject;
                }
                else if (childTransform.name.Contains(UI_VOTE_SLIDER_BUTTON_BG_SLIDER)) {
                    m_sliderBackButtonObject = childTransform.gameObject;
                }
                else if (childTransform.name.Contains(UI_VOTE_SLIDER_BUTTON_GAUGE)) {
                    m_sliderGaugeObject = childTransform.gameObject;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// ロゴの数に合わせて配置を決める
    /// </summary>
    public void SetLogoPosition(int activeCount)
    {
        int childLength = Mathf.Clamp(activeCount - 1, 0, (LogoObjList.Count - 1));   //0～5
        //ロゴ数で配列の検索を行う
        for (int i = 0; i < LogoObjList.Count; i++) {
            // Slots past the chosen row keep their previous positions; they are not hidden or
            // moved here. Because row childLength has childLength + 1 entries, every index that
            // passes this check exists in that row.
            if (childLength < i) {
                continue;
            }

            // The position is applied to the image's parent slot transform, matching how ParseLogo
            // found each image one level below its slot.
            LogoObjList[i].GetTransform.parent.localPosition = POSITION_JAG_ARRAY[childLength][i];
        }
    }
    #endregion
}
