/*
 * Runs a popup with three views: a list of LCL entries, a grid of event items, and a skill view
 * for one chosen entry. Initialize reads data and cached textures from the area manager, builds
 * both lists, opens the window and turns swiping off. A view change sets m_CurrentType and calls
 * RunBorderAnimation, which squashes the root vertically, swaps lists, text and banner in
 * OnReducingFinish, then expands it again; m_IsInAnimation blocks tab, edit and rule presses until
 * OnExpansionFinish. Closing from the skill view returns to the LCL list; otherwise the window
 * shrinks and OnCloseComplete releases the data, destroys the object, re-enables swiping and calls
 * the exit callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoldLIConfirm : MonoBehaviour{

    enum CurrentType{
        LCL,
        Item,
        LCLSkill,
    }

    private const float ICON_SPACE = 106f;
    /// <summary>
    /// Number of item icons per row in the item grid; kept as a float so the row and column math
    /// below is done in floating point.
    /// </summary>
    private const float ICON_HON_COUNT = 4.0f;

    [SerializeField] GameObject m_Window;
    [SerializeField] GameObject m_LCLList;
    [SerializeField] GameObject m_ItemList;
    [SerializeField] GameObject m_SkillList;
    [SerializeField] EX2D_Button m_btnLCL;
    [SerializeField] EX2D_Button m_btnItem;
    [SerializeField] Renderer m_btnLCLRenderer;
    [SerializeField] Renderer m_bannerRenderer;
    [SerializeField] Renderer m_modelBG;
    [SerializeField] GameObject m_bannerObject;
    [SerializeField] SysFontText m_info;
    [SerializeField] GameObject m_ItemRoot;
    [SerializeField] GameObject m_RootAnimation;
    [SerializeField] exSpriteBorder m_Bg;
    [SerializeField] HorizontalSkillList m_HorizontalSkillList;
    [SerializeField] EVEModelCtrl m_EVEModelCtrl;
    [SerializeField] exSpriteFont m_LvLabel;
    private CurrentType m_CurrentType;
    private bool m_IsInAnimation;
    private int m_CurrentSkillId = 0;
    private EVELCLItemData m_CurrentSelectedItemData;
    private LCLItem m_CurrentLCLItem;
    private List<EVELCLItemData> m_EVELCLItemDataList = new List<EVELCLItemData>();
    private List<EVEEventConditionCardData> m_ConditionArray = new List<EVEEventConditionCardData>();
    private float m_TargetHeight = 600f;
    private EVEEventAreaManager m_eveEventAreaManager;
    private EVEListData m_EVEListData;
    private System.Action m_OnExit;

    public void Initialize(System.Action OnExit)
    {
        m_OnExit = OnExit;

        m_eveEventAreaManager =  EL_Singleton<AreaManager>.GetInstance() as EVEEventAreaManager;
        // When the current area manager is not the event type, the method stops here and the
        // window never opens.
        if (m_eveEventAreaManager == null)
        {
            return;
        }
        //Loading事前想定外の処理
        m_EVELCLItemDataList = m_eveEventAreaManager.GetEveDataList();
        m_EVEListData = m_eveEventAreaManager.GetEVEListData();
        // With no LCL entries nothing is built and the window also stays closed.
        if (m_EVELCLItemDataList.Count<=0)
        {
            return;
        }
        m_ConditionArray = m_EVEListData.eveItem;
        for (int i = 0; i < m_ConditionArray.Count; i++)
        {
            GameObject itemObj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Event/EVE/EVEItemWithHintDialog"));
            Texture2D tex2d = null;
            // Only items whose small image is already cached are initialized and placed; the index
            // i still counts skipped items, so their grid slots stay empty.
            if (m_eveEventAreaManager.GetTextureFromCache(m_ConditionArray[i].smallImg, ref tex2d))
            {
                itemObj.GetComponent<EVEItemWithHintDialog>().Initialize(m_ConditionArray[i], tex2d);
                itemObj.transform.parent = m_ItemRoot.transform;
                itemObj.transform.localScale = Vector3.one;
                // Column from the remainder and row from the floor of the division; for example i
                // = 5 gives x = 1 * 106 = 106 and y = 1 * 106, placed at (106, -106).
                float x = i % ICON_HON_COUNT * ICON_SPACE;
                float y = (int)System.Math.Floor(i / ICON_HON_COUNT) * ICON_SPACE;
                itemObj.transform.localPosition = new Vector3(x, -y, -1);
            }
        }

        Texture2D btnLCLTexture = null;
        if (m_eveEventAreaManager.GetTextureFromCache(m_EVEListData.eveButtonImg, ref btnLCLTexture))
        {
            m_btnLCLRenderer.material.mainTexture = btnLCLTexture;
            m_btnLCLRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }

        Texture2D modelBGTexture = null;
        if (m_eveEventAreaManager.GetTextureFromCache(m_EVEListData.eveBGImg, ref modelBGTexture))
        {
            m_modelBG.material.mainTexture = modelBGTexture;
            m_modelBG.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }
        ChangeBannerSprite(m_EVEListData.comImg);
        OnGetLCLItemInfo();
        SetInfoText(m_EVEListData.comMsg);
        // The LCL view is the starting view; if the border already has the LCL height,
        // RunBorderAnimation returns early and the lists, text and banner keep their prefab state.
        m_CurrentType = CurrentType.LCL;
        ChangeTag();

        Open();
    }

    //--非同期処理ができないので、あくまでキャッシュされているものを開く仕様に
    void ChangeBannerSprite( string imgPath ){
        Texture2D bannerTexture = null;
        if (m_eveEventAreaManager.GetTextureFromCache(imgPath, ref bannerTexture))
        {
            m_bannerRenderer.material.mainTexture = bannerTexture;
            m_bannerRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
            m_bannerObject.SetActive(true);
        }
        else
        {
            m_bannerObject.SetActive(false);
        }
    }

    private void OnGetLCLItemInfo()
    {
        for (int i = 0; i < m_EVELCLItemDataList.Count; i++)
        {
            GameObject itemObj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Event/EVE/LCLItem"));
            itemObj.transform.parent = m_LCLList.gameObject.transform;
            itemObj.transform.localScale = Vector3.one;
            // Rows step 184 units downward from 99; for example i = 0 sits at y = 99 and i = 1 at
            // y = -85.
            itemObj.transform.localPosition = new Vector3(0, 92 + i * -184 +7, -1);
            LCLItem lclItem = itemObj.GetComponent<LCLItem>();
            lclItem.Initialize(m_EVELCLItemDataList[i]);
            lclItem.SetEditButtonDelegate(OnPressedEditButton);
        }
    }

    private void OnPressedEditButton(EVELCLItemData data, LCLItem lclItem)
    {
        // The selection is stored before the guards, so it is updated even when the press itself
        // is ignored; OnReducingFinish reads it to fill the skill view.
        m_CurrentSelectedItemData = data;
        m_CurrentLCLItem = lclItem;
        if (m_IsInAnimation)
        {
            return;
        }
        if (m_CurrentType == CurrentType.LCLSkill)
        {
            return;
        }
        // Goes straight to the border animation instead of ChangeTag, so both tab buttons keep
        // their current highlight in the skill view.
        m_CurrentType = CurrentType.LCLSkill;
        RunBorderAnimation();
    }

    private void OnPressedHoldItemTag(EX2D_Button button)
    {
        if (m_IsInAnimation)
        {
            return;
        }
        if (m_CurrentType == CurrentType.Item)
        {
            return;
        }
        m_CurrentType = CurrentType.Item;
        ChangeTag();
    }

    private void OnPressedHoldLCLTag(EX2D_Button button)
    {
        if (m_IsInAnimation)
        {
            return;
        }
        if (m_CurrentType == CurrentType.LCL)
        {
            return;
        }
        m_CurrentType = CurrentType.LCL;
        ChangeTag();
    }

    private void Open()
    {
        iTween.ScaleTo(m_Window, iTween.Hash(
               "y", 1.0f,
               "islocal", true,
               "easetype", iTween.EaseType.easeInOutQuad,
               "time", 0.3f
           ));
        // Swiping stays off while the popup is open and is turned back on in OnCloseComplete.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
    }

    private void Close()
    {
        // In the skill view closing only goes back to the LCL list, and that step is ignored while
        // an animation runs.
        if (m_CurrentType == CurrentType.LCLSkill)
        {
            OnPressedHoldLCLTag(null);
        }
        else
        {
            // Shrinks the window to zero over 0.5 seconds; iTween then sends OnCloseComplete to
            // this object.
            iTween.ScaleTo(m_Window, iTween.Hash(
                "scale", Vector3.zero,
                "islocal", true,
                "time", 0.5f,
                "oncomplete", "OnCloseComplete",
                "oncompletetarget", gameObject
            ));
        }

    }

    void OnCloseComplete ()
    {
        for (int i = 0; i < m_EVELCLItemDataList.Count; i++)
        {
            m_EVELCLItemDataList[i].Release();
        }
        // Destroy takes effect at the end of the frame, so the swipe re-enable and exit callback
        // below still run.
        Destroy(gameObject);

        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true,gameObject);
        if (m_OnExit != null) m_OnExit();
    }

    private void OnPressedRuleButton(EX2D_Button button) {
        if ( m_IsInAnimation ) return;

        Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The rule page address is the host prefix joined directly with the rule path from the
        // event data.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_EVEListData.ruleUrl, m_EVEListData.webViewTitle, true);
    }

    void ChangeTag()
    {
        // The skill view has no case here, so the tab buttons keep whatever state they had.
        switch (m_CurrentType)
        {
            case CurrentType.LCL:
                ButtonOn(m_btnLCL);
                ButtonOff(m_btnItem);
                break;
            case CurrentType.Item:
                ButtonOn(m_btnItem);
                ButtonOff(m_btnLCL);
                break;
        }

        RunBorderAnimation();
    }

    void ButtonOn(EX2D_Button btn)
    {
        Vector3 pos = btn.transform.localPosition;
        // The active tab goes to z = -2 and is tinted white, while ButtonOff puts the other at z =
        // -1 in gray, so the two always sit at different depths.
        if (pos.z != -2.0f) {
            pos.z = -2.0f;
        }
        btn.transform.localPosition = pos;
        exSprite sprite= btn.GetComponent<exSprite>();
        if (sprite != null) {
            sprite.color = Color.white;
        }
        Renderer renderer = btn.GetComponent<Renderer>();
        if (renderer != null) {
            renderer.material.color = Color.white;
        }
    }

    void ButtonOff(EX2D_Button btn)
    {
        Vector3 pos = btn.transform.localPosition;
        if (pos.z != -1.0f) {
            pos.z = -1.0f;
        }
        btn.transform.localPosition = pos;
        exSprite sprite = btn.GetComponent<exSprite>();
        if (sprite != null) {
            sprite.color = Color.gray;
        }
        Renderer renderer = btn.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.color = Color.gray;
        }
    }

    private void RunBorderAnimation()
    {
        if (m_CurrentType == CurrentType.Item)
        {
            m_TargetHeight = 440;
        }
        else if (m_CurrentType == CurrentType.LCL)
        {
            m_TargetHeight = 600;
        }
        else if (m_CurrentType == CurrentType.LCLSkill)
        {
            m_TargetHeight = 610;
        }

        // When the border already has the target height, no animation starts, m_IsInAnimation
        // stays false and the visible lists are not swapped.
        if (m_Bg.height == m_TargetHeight)
        {
            return;
        }

        m_IsInAnimation = true;
        // First half of the transition: the root shrinks to 0.1 of its height in 0.18 seconds, and
        // OnReducingFinish then changes the content while it is squashed.
        iTween.ScaleTo(m_RootAnimation, iTween.Hash(
            "y", 0.1,
            "time", 0.18,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnReducingUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnReducingFinish",
            "oncompletetarget", gameObject
        ));
    }

    void OnReducingUpdate()
    {
    }

    void OnReducingFinish()
    {
        // The border height is changed while the root is squashed, so the size jump is hidden by
        // the animation.
        m_Bg.height = m_TargetHeight;

        if (m_CurrentType == CurrentType.LCL)
        {
            m_LCLList.SetActive(true);
            m_ItemList.SetActive(false);
            m_SkillList.SetActive(false);

            SetInfoText(m_EVEListData.comMsg);
            //--バナー画像を再設定する
            ChangeBannerSprite(m_EVEListData.comImg);
        }
        else if (m_CurrentType == CurrentType.LCLSkill)
        {
            // In the skill view the skill list is shown only after HorizontalSkillList has been
            // set up with the entry's skills, selected id and color.
            m_LCLList.SetActive(false);
            m_ItemList.SetActive(false);
            SetInfoText(m_CurrentSelectedItemData.pilotMsg);
            m_LvLabel.text = m_CurrentSelectedItemData.eveLV.ToString();
            #region EVEモデル
            m_EVEModelCtrl.SetModel(m_eveEventAreaManager.GetAssetFromCache(m_CurrentSelectedItemData.eveAssets));
            #endregion
            
            //--バナー画像を再設定する
            ChangeBannerSprite(m_CurrentSelectedItemData.pilotImg);

            // Cached so OnSkillChanged can ignore a repeat pick of the same skill.
            m_CurrentSkillId = m_CurrentSelectedItemData.GetCurrentSelectedSkillId();
            m_HorizontalSkillList.Setup( m_CurrentSelectedItemData.eveSkillDatas 
                                            , m_CurrentSelectedItemData.GetCurrentSelectedSkillId() 
                                            , OnSkillChanged 
                                            , m_CurrentSelectedItemData.eveColor );
            m_SkillList.SetActive(true);
        }
        else
        {
            m_LCLList.SetActive(false);
            m_ItemList.SetActive(true);
            m_SkillList.SetActive(false);

            SetInfoText(m_EVEListData.comMsg_2);
            ChangeBannerSprite(m_EVEListData.comImg);
        }

        // Second half: the root grows back to full height over 0.18 seconds and OnExpansionFinish
        // ends the animation lock.
        iTween.ScaleTo(m_RootAnimation, iTween.Hash(
            "y", 1,
            "time", 0.18,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnExpansionUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnExpansionFinish",
            "oncompletetarget", gameObject
        ));

    }

    void OnExpansionUpdate()
    {
    }

    void OnExpansionFinish()
    {
        // Clearing this flag is what lets tab, edit and rule presses through again.
        m_IsInAnimation = false;
    }

    private void OnSkillChanged(int skillID)
    {
        // Picking the skill that is already selected sends no request.
        if (m_CurrentSkillId == skillID)
        {
            return;
        }
        m_CurrentSkillId = skillID;
        m_CurrentLCLItem.RefreshCurrentSkill(m_CurrentSkillId);
        EVELCLItemData data = m_CurrentLCLItem.GetEVELCLItemData();
        // The skill id sent comes from the item's data after RefreshCurrentSkill, with the area
        // manager's OnSetEveSkill as the response callback.
        NetworkRequestManager.GetInstance().RequestSetEVESkill(AbstractNetworkAction.userId, data.eveID, data.GetCurrentSkill().skillId, m_eveEventAreaManager.OnSetEveSkill);
    }

    private void SetInfoText(string str)
    {
        // Each "@@" marks a line break; for example "A@@B" is shown on two lines.
        m_info.Text = str.Replace("@@", "\n");
    }

    void OnDestroy() {
        // When the popup is destroyed the UI camera is moved to a fixed local position, provided
        // the camera exists.
        if ( EL_Singleton<GameManager>.GetInstance().UICamera != null ) {
            EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition = new Vector3( 0 , 2000 , -600 );
        }
    }
}
