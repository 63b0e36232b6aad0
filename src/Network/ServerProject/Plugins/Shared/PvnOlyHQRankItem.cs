/*
 * A ranking-list row for one team. SetupInfoAsync fills the rank icon, total score and medal
 * counts, then requests three images and calls onEndSetup once the request answers, whether or not
 * it succeeded. Start hides the image renderers and records the character's starting position and
 * scale, which FadeIn and OnPressedBanner later return to. For the player's own team, Update
 * pulses the medal frame colour and the team medal block moves to a locator. OnDestroy releases
 * the downloaded textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvnOlyHQRankItem : MonoBehaviour
{
  /// <summary>
  /// Counts above these caps are shown as the cap plus "+", so 10000 own medals shows "9999+".
  /// </summary>
  const uint TEAM_MEDAL_MAX = 9999999;
  const uint OWN_MEDAL_MAX  = 9999;

  [System.Serializable]
  private class MedalView
  {
    public GameObject root;
    public exSpriteFont textGoldMedal;
    public exSpriteFont textSilverMedal;
    public exSpriteFont textBronzeMedal;
  }

  [System.Serializable]
  private class ArrowAnimationInfo
  {
    public List<exSprite> spriteList;
    public float animSec = 2.0f;
  }

  [SerializeField] Color myTeamUIColor = Color.yellow;//自分のチームのUIのハイライトカラー
  [SerializeField] float brightRatio = 2.0f;

  [SerializeField] GameObject objTeamInfoRoot;
  [SerializeField] PvnOlyConsts.TeamNameBorderSetting teamNameBorderSetting;

  [SerializeField] MedalView medalView;
  [SerializeField] MedalView myMedalView;
  [SerializeField] GameObject locatorMedalInfoMoveTo;

  [SerializeField] exSpriteBorder objFrameName;
  [SerializeField] exSpriteBorder objFrameMedals;

  [SerializeField] exSprite       iconRank;
  [SerializeField] exSpriteFont   textTotalScore;

  [SerializeField] Transform      bannerScaleRoot;

  [SerializeField] Transform      charaScaleRoot;
  [SerializeField] Renderer       bannerCharaRenderer;
  [SerializeField] Renderer       bannerBgRenderer;
  [SerializeField] GameObject     bannerCursor;

  [SerializeField] Renderer       teamLogoRenderer;

  [SerializeField] ArrowAnimationInfo arrowAnimationInfo;

  private Vector3 m_orgCharaScale = Vector3.one;

  private Vector3 m_orgCharaPos = Vector3.zero;

  private bool m_isMine;
  private System.Action<PvnOlyEvData.TeamInfo> m_onPressed;

  private PvnOlyEvData.TeamInfo m_info;

  private Texture2D[] m_dlTexList;

  void Start()
  {
    bannerCharaRenderer.gameObject.SetActive(false);
    bannerBgRenderer.gameObject.SetActive(false);
    teamLogoRenderer.gameObject.SetActive(false);

    m_orgCharaPos   = bannerCharaRenderer.gameObject.transform.localPosition;
    m_orgCharaScale = charaScaleRoot.localScale;

    // Tweens a value from -1 to the sprite count, looping; with 3 sprites the floored value steps
    // -1, 0, 1, 2, 3, so arrows light one by one from none to all.
    if (arrowAnimationInfo.spriteList.Count > 0)
    {
      iTween.ValueTo
      (
        gameObject,
        iTween.Hash
        (
          "from", -1.0f,
          "to", (float)arrowAnimationInfo.spriteList.Count,
          "time", arrowAnimationInfo.animSec,
          "looptype", iTween.LoopType.loop,
          "onupdatetarget", gameObject,
          "onupdate", "UpdateArrowAnimation"
        )
      );
    }
  }

  public void SetupInfoAsync
  (
    PvnOlyEvData.TeamInfo    teamInfo,
    PvnOlyEvData.PersonalInfo personalInfo,
    bool                     isMine,
    System.Action<PvnOlyEvData.TeamInfo> onPressed,
    System.Action onEndSetup
  )
  {
    m_info       = teamInfo;
    m_isMine     = isMine;
    m_onPressed  = onPressed;

    // Only the top three show the icon, but the sprite lookup still runs for every order; if no
    // atlas entry matches, the current sprite is kept.
    if (iconRank != null)
    {
      // show only rank in top3
      iconRank.gameObject.SetActive(teamInfo.order <= 3);
      int spriteIndex = iconRank.atlas.GetIndexByName("icn_ranking_" + teamInfo.order);
      if (spriteIndex >= 0)
      {
        iconRank.SetSprite(iconRank.atlas, spriteIndex, false);
        iconRank.Commit();
      }
    }

    if (textTotalScore != null)
    {
      textTotalScore.text = teamInfo.medalPoint.ToString();
    }

    // Medal arrays are read as gold, silver, bronze at indices 0, 1, 2, so each must hold at least
    // three entries.
    SetupMedalView
    (
      medalView, 
      teamInfo.medals[0], teamInfo.medals[1], teamInfo.medals[2],
      TEAM_MEDAL_MAX
    );

    // Personal medals appear only for the player's own team; the team medal block is then moved to
    // the locator to make room.
    if (m_isMine && personalInfo != null)
    {
      SetupMedalView
      (
        myMedalView, 
        personalInfo.medals[0], personalInfo.medals[1], personalInfo.medals[2],
        OWN_MEDAL_MAX
      );

      if (medalView.root != null && locatorMedalInfoMoveTo != null)
      {
        medalView.root.transform.position = locatorMedalInfoMoveTo.transform.position;
      }
    }
    else
    {
      if (myMedalView != null)
        myMedalView.root.SetActive(false);
    }



    // The order matters: the callback maps texture 0 to the character, 1 to the banner background
    // and 2 to the team logo.
    string[] pathArray = new string[]
    {
      PvnOlyUtils.GetGMPath(teamInfo.gmImg),
      PvnOlyUtils.GetGMBannerPath(teamInfo.gmBannerImg),
      PvnOlyUtils.GetTeamLogoPath(teamInfo.logoImg)
    };

    NetworkRequestManager.GetInstance().requestImagesByPath(
        pathArray, 
        delegate(int result, Texture2D[] texList)
        {
          // On a negative result no texture is applied and nothing is stored, yet onEndSetup still
          // runs.
          if (result >= 0)
          {
            // The character renderer gets its texture but stays inactive until FadeIn shows it;
            // the background and logo are shown at once.
            if (texList.Length > 0 && bannerCharaRenderer != null)
            {
              texList[0].wrapMode = TextureWrapMode.Clamp;
              bannerCharaRenderer.material.mainTexture = texList[0];
            }

            if (texList.Length > 1 && bannerBgRenderer != null)
            {
              bannerBgRenderer.gameObject.SetActive(true);
              bannerBgRenderer.material.mainTexture = texList[1];
            }

            if (texList.Length > 2 && teamLogoRenderer != null)
            {
              teamLogoRenderer.gameObject.SetActive(true);
              teamLogoRenderer.material.mainTexture = texList[2];
            }

            // Kept so OnDestroy can release these textures.
            m_dlTexList = texList;
          }

          if (onEndSetup != null)
          {
            onEndSetup();
          }
        },
        0, false);
  }

  public void AdjustByOrder(int orderIndex, int maxIndex, float moveSec=0.0f)
  {
    // Out-of-range orders leave the row unchanged; otherwise the name border is set using the
    // 1-based rank.
    if (orderIndex > maxIndex)
    {
      return ;
    }

    if (objTeamInfoRoot == null)
    {
      return ;
    }

    if (objFrameName != null)
    {
      exSpriteBorder spriteBorder = objFrameName.GetComponent<exSpriteBorder>();
      PvnOlyUtils.SetupTeamNameBorder(ref spriteBorder, teamNameBorderSetting, orderIndex+1);
    }
  }

  void Update()
  {
    if (!m_isMine)
      return ;

    // 自分のチームのUIを点滅 
    float sinVal = Mathf.Sin(Time.time * brightRatio);
    // Clipping the negative half of the sine keeps the frame white half the time; with brightRatio
    // 2 one cycle lasts about 3.14 s, with about 1.57 s of it white.
    sinVal = sinVal < 0.0f ? 0 : sinVal;

    Color uiColor = Color.Lerp(Color.white, myTeamUIColor, sinVal);

    if (objFrameMedals != null)
      objFrameMedals.color = uiColor;
  }

  void OnDestroy()
  {
    Utils.DestroyTexture(ref m_dlTexList);
  }

  public void FadeIn(float delay)
  {
    // The coroutine is started by name, so it must be stopped by the same name; this keeps two
    // fades from fighting over the position and colour.
    StopCoroutine("StartCharaFadeIn");
    StartCoroutine("StartCharaFadeIn", delay);
  }

  private void SetupMedalView(MedalView view, uint goldNum, uint silverNum, uint bronzeNum, uint maxNum)
  {
    if (view == null)
    {
      return ;
    }

    view.root.SetActive(true);

    if (view.textGoldMedal != null)
    {
      view.textGoldMedal.text = ConvertMedalNumToStr(goldNum, maxNum);
    }

    if (view.textSilverMedal != null)
    {
      view.textSilverMedal.text = ConvertMedalNumToStr(silverNum, maxNum);
    }

    if (view.textBronzeMedal != null)
    {
      view.textBronzeMedal.text = ConvertMedalNumToStr(bronzeNum, maxNum);
    }
  }

  private string ConvertMedalNumToStr(uint num, uint max)
  {
    // For example 12 with max 9999 gives "12", and 12000 gives "9999+".
    return num <= max ? num.ToString() : max.ToString() + "+";
  }

  /// <summary>
  /// Puts the character 32 units left of its start, fully transparent, waits the delay, then eases
  /// it into place and full opacity over 0.25 s.
  /// </summary>
  private IEnumerator StartCharaFadeIn(float delay)
  {
    if (bannerCharaRenderer == null)
    {
      yield break ;
    }

    bannerCharaRenderer.gameObject.SetActive(true);

    Transform trans = bannerCharaRenderer.gameObject.transform;
    Vector3 diff = new Vector3(-32, 0, 0);
    Color initColor = new Color(1, 1, 1, 0);

    Material mat = bannerCharaRenderer.material;
    trans.localPosition = m_orgCharaPos;
    mat.color = initColor;

    yield return new WaitForSeconds(delay);

    const float TARGET_SEC = 0.25f;
    float sec = 0;

    float ratio = 0;

    while (sec < TARGET_SEC)
    {
      // The factor is squared on top of the ease-out curve; ratio is updated after use, so the
      // first frame draws the start pose.
      trans.localPosition = Vector3.Lerp(m_orgCharaPos + diff, m_orgCharaPos, ratio*ratio);
      mat.color = Color.Lerp(initColor, Color.white, ratio*ratio);

      // Ease-out: at sec 0.125 this is 1 - 0.5² = 0.75, and the lerp above then uses 0.75² =
      // 0.5625.
      ratio = Mathf.Clamp01(1.0f - Mathf.Pow((TARGET_SEC-sec) / TARGET_SEC, 2.0f));

      sec += Time.deltaTime;
      yield return 0;
    }

    // The loop stops before ratio reaches 1, so the final pose is set explicitly.
    trans.localPosition = m_orgCharaPos;
    mat.color = Color.white;
  }

  private void UpdateArrowAnimation(float indexVal)
  {
    ArrowAnimationInfo info = arrowAnimationInfo;
    if (info == null)
      return ;

    if (info.spriteList.Count <= 0)
      return ;

    // Flooring -1.0 up to just below 0 gives -1, which hides every sprite.
    int index = Mathf.FloorToInt(indexVal);

    for (int i = 0; i < info.spriteList.Count; ++i)
    {
      exSprite spr = info.spriteList[i];
      if (spr == null)
        continue;

      spr.gameObject.SetActive(i <= index);
    }
  }

  private void OnPressedBanner()
  {
    // Resetting the scale and stopping running tweens first keeps quick repeated presses from
    // compounding the growth.
    charaScaleRoot.localScale = m_orgCharaScale;
    iTween.Stop(charaScaleRoot.gameObject);

    // Grows 5% over 0.1 s; the second tween waits 0.1 s, then shrinks back to the original scale.
    iTween.ScaleTo(
        charaScaleRoot.gameObject,
        iTween.Hash(
            "scale",    m_orgCharaScale + m_orgCharaScale*0.05f,
            "islocal",  true,
            "time",     0.1f,
            "easetype",  iTween.EaseType.easeOutCirc
          ));

    iTween.ScaleTo(
        charaScaleRoot.gameObject,
        iTween.Hash(
            "scale",    m_orgCharaScale,
            "islocal",  true,
            "time",     0.1f,
            "delay",    0.1f,
            "easetype",  iTween.EaseType.easeInCirc
          ));

    // The callback fires immediately, not after the bounce finishes.
    if (m_onPressed != null)
    {
      m_onPressed(m_info);
    }
  }
}
