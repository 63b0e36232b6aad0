/*
 * Shows a quest list window with a banner, an optional bonus tag and a back button, and reports
 * through a callback either the picked quest or a back press. SetupAsync has to run before Open.
 * It creates the touch collider with a PvnOlyQuestListManager under it, fills the list, and
 * downloads the images, calling onEndSetup when they arrive. Picking a quest or pressing back
 * records m_endType and m_selectedIndex. Close then animates out, invokes m_onEnd and destroys the
 * window. OnDestroy frees the downloaded textures and unhooks the top-menu handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvnOlyQuestListWindow : MonoBehaviour
{
  public enum EndType
  {
    Decide,
    Back
  }

  protected const string PREFAB_PATH_PVNOLY_QUEST_LIST_COLLISION   = "Prefabs/Guild/PvnOly/PvnOlyQuestListCollision";
  protected const string PREFAB_PATH_PVNOLY_QUEST_LIST             = "Prefabs/Guild/PvnOly/PvnOlyQuestList";

  [SerializeField] protected GameObject  m_bg;
  [SerializeField] protected Renderer    m_bannerRenderer;
  [SerializeField] protected Renderer    m_bonusTagRenderer;
  [SerializeField] protected EX2D_Button m_bannerButton;
  [SerializeField] protected EX2D_Button m_backButton;

  /// <summary>
  /// Stays Back unless OnSelectQuest sets Decide, and m_selectedIndex carries the quest index only
  /// in that case.
  /// </summary>
  protected EndType m_endType = EndType.Back;

  protected int m_selectedIndex;
  
  protected TouchCollision          m_questCol;
  protected PvnOlyQuestListManager  m_questList;

  protected System.Action<EndType, int> m_onEnd;

  protected string m_ruleText;

  protected exSprite     m_backButtonSprite;
  protected exSpriteFont m_backButtonFont;

  protected Texture2D[] m_dlTexList;

	protected void Awake()
	{
    m_backButtonSprite = m_backButton.GetComponent<exSprite>();
    m_backButtonFont   = m_backButton.GetComponentInChildren<exSpriteFont>();

    TopMenu topMenu = TopMenu.GetInstance();
    if (topMenu != null)
    {
      // These handlers are removed again in OnDestroy, so the top menu keeps no reference to a
      // destroyed window.
      topMenu.AddOpenMenuHandler(OnOpenTopMenu);
      topMenu.AddCloseMenuHandler(OnCloseTopMenu);
    }
	}

  public virtual void SetupAsync
  (
    List<QuestDataForPvn>     questDataList,
    string                    iconTex,
    string                    bonusTagTex,
    string                    ruleText,
    System.Action             onEndSetup,
    System.Action<EndType, int>  onEnd
  )
  {
    // The collider and list are created only on the first call. Later calls reactivate and
    // reinitialize the same objects.
    if (m_questCol == null)
    {
      // クエスト一覧用のタッチブロック生成
      m_questCol = ((GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH_PVNOLY_QUEST_LIST_COLLISION))).GetComponent<TouchCollision>();
      m_questCol.transform.parent = this.gameObject.transform; 
      m_questCol.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
    }

    m_questCol.gameObject.SetActive(true);
    
    if (m_questList == null)
    { 
      // クエスト生成
      GameObject temp = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_PATH_PVNOLY_QUEST_LIST)); 
      Transform preHome = temp.transform; 
      preHome.parent = m_questCol.transform;
      m_questList = temp.GetComponent<PvnOlyQuestListManager>();
    }

    m_questList.gameObject.SetActive(true);
    m_questList.Initialize();
    m_questList.Setup();
    m_questList.SetQuestData(questDataList, OnSelectQuest);

    m_ruleText = ruleText;
    SetButtonEnable(true);

    // Touches and swipes on the collider go to the handlers named OnTouch and OnSwipe on the list
    // object.
    m_questCol.Initialize(m_questList.gameObject, "OnTouch", "OnSwipe", 16);

    m_onEnd = onEnd;

    // The background starts collapsed to zero height so that Open can grow it.
    m_bg.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);

    List<string> pathList = new List<string>();
    // The callback reads the textures in this path order. Index 0 is the banner, and index 1 is
    // the bonus tag, which is requested only when bonusTagTex is non-empty.
    pathList.Add(PvnOlyUtils.GetQuestListBannerImgPath(iconTex));

    if (!string.IsNullOrEmpty(bonusTagTex))
    {
      pathList.Add(PvnOlyUtils.GetQuestBonusTagImgPath(bonusTagTex));
    }

    // Both images stay hidden until their textures arrive.
    m_bannerRenderer.gameObject.SetActive(false);
    m_bonusTagRenderer.gameObject.SetActive(false);

    NetworkRequestManager.GetInstance().requestImagesByPath(
        pathList.ToArray(),
        delegate(int result, Texture2D[] texList)
        {
          // On a failed request the images stay hidden and onEndSetup is never called.
          if (result < 0)
            return;

          if (texList.Length > 0)
          {
            m_bannerRenderer.material.mainTexture = texList[0];
            // A renderer becomes visible only if its texture is non-null.
            m_bannerRenderer.gameObject.SetActive(texList[0] != null);
          }

          if (texList.Length > 1)
          {
            m_bonusTagRenderer.material.mainTexture = texList[1];
            m_bonusTagRenderer.gameObject.SetActive(texList[1] != null);
          }

          // Kept so that OnDestroy can destroy the downloaded textures.
          m_dlTexList = texList;

          if (onEndSetup != null)
          {
            onEndSetup();
          }
        },
        0, false);
  }

	public void Open(float sec)
	{
		m_questList.OpenList(sec);

		m_bg.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// The background grows from zero to full height while a tween sends values from 0 to 1 to
		// SetBannerAlpha on this object over the same time.
		iTween.ScaleTo(m_bg, iTween.Hash("y", 1.0f, "time", sec, "easetype", iTween.EaseType.easeInOutQuad));

    iTween.ValueTo
    (
        this.gameObject,
        iTween.Hash
        (
          "from", 0.0f,
          "to", 1.0f,
          "time", sec,
          "onupdate", "SetBannerAlpha",
          "onupdatetarget", this.gameObject,
          "easetype", iTween.EaseType.easeOutCubic
        )
    );

	}

	public void Close(float sec)
	{
    StartCoroutine(StartClose(sec));
	}

  protected IEnumerator StartClose(float sec)
  {
    // Buttons and touches are disabled first, so another selection or back press cannot start a
    // second close while this one animates.
    SetButtonEnable(false);
    m_questCol.IsEnable = false;

    m_questList.CloseList(sec);

    iTween.ScaleTo(m_bg, iTween.Hash("y", 0.0f, "time", sec, "easetype", iTween.EaseType.easeInOutQuad));

    iTween.ValueTo
    (
        this.gameObject,
        iTween.Hash
        (
          "from", 1.0f,
          "to", 0.0f,
          "time", sec,
          "onupdate", "SetButtonAlpha",
          "onupdatetarget", this.gameObject,
          "easetype", iTween.EaseType.easeOutCubic
        )
    );

    // The callback and the destroy wait until the sec-long animations have had time to finish.
    yield return new WaitForSeconds(sec);

    if (m_onEnd != null)
    {
      m_onEnd(m_endType, m_selectedIndex);
    }

    // Destroying the window runs OnDestroy, which frees m_dlTexList and removes the top-menu
    // handlers.
    Destroy(this.gameObject);
  }

  protected void OnDestroy()
  {
    Utils.DestroyTexture(ref m_dlTexList);

    TopMenu topMenu = TopMenu.GetInstance();
    if (topMenu != null)
    {
      topMenu.RemoveOpenMenuHandler(OnOpenTopMenu);
      topMenu.RemoveCloseMenuHandler(OnCloseTopMenu);
    }
  }

  protected void OnSelectQuest(int index)
  {
    m_endType       = EndType.Decide;
    m_selectedIndex = index;
    Close(0.3f);
  }

  protected void OnBackButton()
  {
    m_endType       = EndType.Back;
    m_selectedIndex = 0;
    Close(0.3f);
  }

  protected void OnBannerButton()
  {
    // Buttons stay disabled while the rule dialog is open and come back only from its OK callback.
    SetButtonEnable(false);

    Utils.ShowSimpleOkDialog(
        m_ruleText,
        delegate
        {
          SetButtonEnable(true);
        });
  }

  protected void SetButtonEnable(bool isEnable)
  {
    if (m_bannerButton != null)
      m_bannerButton.ButtonEnable = isEnable && !string.IsNullOrEmpty(m_ruleText);

    if (m_backButton != null)
      m_backButton.ButtonEnable = isEnable;
  }

  /// <summary>
  /// Sets the alpha of the banner, the bonus tag, and the back button's sprite and font colors to
  /// value, keeping their RGB. StartClose drives value from 1 to 0.
  /// </summary>
  protected void SetButtonAlpha(float value)
  {
    if (m_bannerRenderer != null)
    {
      Material mat = m_bannerRenderer.material;

      if (mat != null)
      {
        mat.color = new Color
        (
            mat.color.r,
            mat.color.g,
            mat.color.b,
            value
        );
      }
    }

    if (m_bonusTagRenderer != null)
    {
      Material mat = m_bonusTagRenderer.material;

      if (mat != null)
      {
        mat.color = new Color
        (
            mat.color.r,
            mat.color.g,
            mat.color.b,
            value
        );
      }
    }

    if (m_backButtonSprite != null)
    {
      m_backButtonSprite.color = new Color
      (
          m_backButtonSprite.color.r,
          m_backButtonSprite.color.g,
          m_backButtonSprite.color.b,
          value
      );
    }

    if (m_backButtonFont != null)
    {
      m_backButtonFont.topColor = new Color
      (
          m_backButtonFont.topColor.r,
          m_backButtonFont.topColor.g,
          m_backButtonFont.topColor.b,
          value
      );

      m_backButtonFont.botColor = new Color
      (
          m_backButtonFont.botColor.r,
          m_backButtonFont.botColor.g,
          m_backButtonFont.botColor.b,
          value
      );

      m_backButtonFont.outlineColor = new Color
      (
          m_backButtonFont.outlineColor.r,
          m_backButtonFont.outlineColor.g,
          m_backButtonFont.outlineColor.b,
          value
      );
    }
  }

  protected void OnOpenTopMenu()
  {
    // クエストリストを非表示
    if (m_questList != null)
    {
      // Hides the list while the top menu is open.
      m_questList.gameObject.SetActive(false);
    }
  }

  protected void OnCloseTopMenu()
  {
    // クエストリストを表示
    if (m_questList != null)
    {
      // Shows the list again whatever its state was before the top menu opened.
      m_questList.gameObject.SetActive(true);
    }
  }
}
