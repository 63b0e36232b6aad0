/**
  * @brief  Die event ranking item script
  * @file   DieEventRankingItem.cs
  */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/** @class  DieEventRankingItem
  * @brief  This class is for controlling ranking list-item's script on die event battle condition window
  */
public class DieEventRankingItem : MonoBehaviour
{
    #region serialize variables
    /// <summary>
    /// Display caps for medal counts. Above a cap, ConvertMedalNumToStr shows the cap followed by
    /// "+"; for example, 10000 own medals with a cap of 9999 shows "9999+".
    /// </summary>
    private const uint TEAM_MEDAL_MAX = 9999999;
    private const uint OWN_MEDAL_MAX = 9999;

    /// <summary>
    /// Target color that the medal frame pulses toward in Update when this item is the player's
    /// team.
    /// </summary>
    [SerializeField]
    private Color myTeamUIColor = Color.yellow;
    /// <summary>
    /// Multiplies Time.time inside the sine, so it sets the pulse speed. At 2 the period is about
    /// 3.14 s, and the negative half is clamped to white, so the frame is tinted about half the
    /// time.
    /// </summary>
    [SerializeField]
    private float brightRatio = 2f;

    [SerializeField]
    private GameObject objTeamInfoRoot;
    [SerializeField]
    private PvnOlyConsts.TeamNameBorderSetting teamNameBorderSetting;

    [SerializeField]
    private MedalView medalView;
    [SerializeField]
    private MedalView myMedalView;
    [SerializeField]
    private GameObject locatorMedalInfoMoveTo;
    [SerializeField]
    private exSpriteBorder objFrameName;
    [SerializeField]
    private exSpriteBorder objFrameMedals;

    //! ランキング番号
    [SerializeField]
    private exSprite iconRank;
    // 合計スコア
    [SerializeField]
    private exSpriteFont textTotalScore;

    // バナー
    [SerializeField]
    private Transform bannerScaleRoot;	// 大きさ用
    [SerializeField]
    private Transform charaScaleRoot;		// 大きさ用
    [SerializeField]
    private Renderer bannerCharaRenderer;	// キャラ
    [SerializeField]
    private Renderer bannerBgRenderer;	// 背景
    [SerializeField]
    private GameObject bannerCursor;		// カーソル
    [SerializeField]
    private Renderer teamLogoRenderer;	// エンブレム

    [SerializeField]
    private MedalEffectColor medalEffectColor;

    //! メダル+アイコン部分のアニメーション関連
    [SerializeField]
    private ArrowAnimationInfo arrowAnimationInfo;
    #endregion //serialize variables

    /// <summary>
    /// Set by SetupInfoAsync; it drives the pulse in Update and decides which medal layout is used.
    /// </summary>
    private bool m_isMine = false;
    private Action<PvnOlyEvData.TeamInfo> m_onPressed = null;
    private PvnOlyEvData.TeamInfo m_info = null;
    /// <summary>
    /// Textures from a successful request, kept so that OnDestroy can destroy them.
    /// </summary>
    private Texture2D[] m_dlTexList;

    [Serializable]
    private class MedalView
    {
        public GameObject root;
        public exSpriteFont textGoldMedal;
        public exSpriteFont textSilverMedal;
        public exSpriteFont textBronzeMedal;
    }

    [Serializable]
    private class MedalEffectColor
    {
        public Color gold = Color.white;
        public Color silver = Color.white;
        public Color bronze = Color.white;
    }

    [Serializable]
    private class ArrowAnimationInfo
    {
        public List<exSprite> spriteList;
        public float animSec;
    }

    /// <summary>
    /// Rest values captured in Start. The fade-in and the press animation both return to them.
    /// </summary>
    Vector3 m_orgCharaScale = Vector3.one;
    Vector3 m_orgCharaPos = Vector3.zero;

    void Start()
    {
        // Character, background and logo start hidden. Background and logo appear when their
        // textures arrive; the character appears only through StartCharaFadeIn.
        bannerCharaRenderer.gameObject.SetActive(false);
        bannerBgRenderer.gameObject.SetActive(false);
        teamLogoRenderer.gameObject.SetActive(false);

        m_orgCharaPos = bannerCharaRenderer.gameObject.transform.localPosition;
        m_orgCharaScale = charaScaleRoot.localScale;

        // Tweens a value from -1 to the sprite count over animSec in a loop. UpdateArrowAnimation
        // shows the sprites whose index is at or below the floored value. With 3 sprites, -1 shows
        // none, 1.4 shows the first two, and 3 shows all before the loop restarts.
        if (arrowAnimationInfo.spriteList.Count > 0)
        {
            iTween.ValueTo(
                gameObject,
                iTween.Hash(
                    "from", (float)-1,
                    "to", (float)arrowAnimationInfo.spriteList.Count,
                    "time", arrowAnimationInfo.animSec,
                    "looptype", iTween.LoopType.loop,
                    "onupdatetarget", gameObject,
                    "onupdate", "UpdateArrowAnimation"
                )                
            );
        }
    }

    /** @brief  Setup list item
      * @param [in]     teamInfo   TeamInfo
      * @param [in]     personalInfo   PersonalInfo
      * @param [in]     isMine   My clan of not
      * @param [in]     onPressed   Clicked callback function
      * @param [in]     onEndSetup   Callback function, called after completion of all loading
      * @return none
      */
    public void SetupInfoAsync(
        PvnOlyEvData.TeamInfo teamInfo,
        PvnOlyEvData.PersonalInfo personalInfo,
        bool isMine,
        Action<PvnOlyEvData.TeamInfo> onPressed,
        Action onEndSetup)
    {
        m_info = teamInfo;
        m_isMine = isMine;
        m_onPressed = onPressed;

        if (iconRank != null)
        {
            // The rank icon is visible only for orders up to 3. If the atlas has no sprite named
            // for the order, the current sprite is kept.
            iconRank.gameObject.SetActive(teamInfo.order <= 3);
            int idx = iconRank.atlas.GetIndexByName("icn_ranking_" + teamInfo.order);
            if (idx >= 0)
            {
                iconRank.SetSprite(iconRank.atlas, idx);
                iconRank.Commit();
            }
        }
        if (textTotalScore != null)
        {
            textTotalScore.text = teamInfo.medalPoint.ToString();
        }

        // 所持しているメダル個数表示（金・銀・銅）
        SetupMedalView(medalView, teamInfo.medals[0], teamInfo.medals[1], teamInfo.medals[2], TEAM_MEDAL_MAX);
		
        // 自身のクラン情報表示
        if (m_isMine && personalInfo != null)
        {
            // For the player's team, personal medals use the smaller cap, and the team medal view
            // moves to the locator's position.
            SetupMedalView(myMedalView, personalInfo.medals[0], personalInfo.medals[1], personalInfo.medals[2], OWN_MEDAL_MAX);

            // メダル所持数表示場所変更
            if (medalView.root != null && locatorMedalInfoMoveTo != null)
            {
                medalView.root.transform.position = locatorMedalInfoMoveTo.transform.position;
            }
        }
        else if (myMedalView != null)
        {
            myMedalView.root.SetActive(false);
        }

        // The order of these paths fixes the texture indices in the callback: 0 is the character,
        // 1 the background and 2 the logo.
        string[] pathArray = new string[3]
        {
            PvnOlyUtils.GetGMPath(teamInfo.gmImg),
            PvnOlyUtils.GetGMBannerPath(teamInfo.gmBannerImg),
            PvnOlyUtils.GetTeamLogoPath(teamInfo.logoImg)
        };
        NetworkRequestManager.GetInstance().requestImagesByPath(
            pathArray,
            (result, texList) =>
            {
                // 取得できなかったら初期化しない
                if (result >= 0)
                {
                    // Each texture is applied only if the list reaches its index, so a shorter
                    // list leaves the later renderers hidden.
                    if (texList.Length > 0 && bannerCharaRenderer != null)
                    {
                        // Clamp mode stops the texture from tiling at its edges.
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

                    m_dlTexList = texList;
                }

                // onEndSetup runs whether or not the request succeeded.
                if (onEndSetup != null)
                {
                    onEndSetup();
                }
            });
    }

    /** @brief  Setup list item
      * @param [in]     orderIndex   順位index
      * @param [in]     maxIndex   最大順位index
      * @param [in]     moveSec   移動時間
      * @return none
      */
    public void AdjustByOrder(int orderIndex, int maxIndex, float moveSec = 0)
    {
        // Orders beyond maxIndex are ignored. The border below uses the 1-based rank orderIndex +
        // 1.
        if (orderIndex > maxIndex)
        {
            return;
        }

        if (objTeamInfoRoot == null)
        {
            return;
        }

        if (objFrameName != null)
        {
            exSpriteBorder frame = objFrameName.GetComponent<exSpriteBorder>();
            PvnOlyUtils.SetupTeamNameBorder(ref frame, teamNameBorderSetting, orderIndex + 1);
        }
    }

    void Update()
    {
        if (m_isMine == true)
        {
            float sin = Mathf.Sin(Time.time * brightRatio);
            // Clamping the negative half of the sine holds the color at white for that half.
            sin = sin < 0 ? 0 : sin;
            Color col = Color.Lerp(Color.white, myTeamUIColor, sin);
            if (objFrameMedals != null)
            {
                objFrameMedals.color = col;
            }
        }
    }

    void OnDestroy()
    {
        Utils.DestroyTexture(ref m_dlTexList);
    }

    //! バナーのフェードイン開始
    public void FadeIn(float delay)
    {
        // Stopping any running fade first makes a repeated call restart from the start position.
        StopCoroutine("StartCharaFadeIn");
        StartCoroutine("StartCharaFadeIn", delay);
    }

    /** @brief  メダル数設定
      * @param [in]     view   Medal view
      * @param [in]     goldNum      金メダル
      * @param [in]     silverNum    銀メダル
      * @param [in]     bronzeNum    銅メダル
      * @param [in]     maxNum       最大数（以上は+を表示）
      * @return none
      */
	private void SetupMedalView(MedalView view, uint goldNum, uint silverNum, uint bronzeNum, uint maxNum)
	{
        if (view == null)
        {
            return;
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
        return num <= max ? num.ToString() : max.ToString() + "+";
    }

    private IEnumerator StartCharaFadeIn(float delay)
    {
        if (bannerCharaRenderer == null)
        {
            yield break;
        }

        bannerCharaRenderer.gameObject.SetActive(true);

        Transform trans = bannerCharaRenderer.gameObject.transform;
        // The character starts 32 units to the left and fully transparent.
        Vector3 diff = new Vector3(-32, 0, 0);
        Color initColor = new Color(1, 1, 1, 0);
        Material mat = bannerCharaRenderer.material;

        trans.localPosition = m_orgCharaPos;
        mat.color = initColor;

        yield return new WaitForSeconds(delay);

        const float TARGET_SEC = 0.25f;
        float sec = 0;
        float ratio = 0;
        // ratio = 1 - ((T - sec) / T)^2 is an ease-out curve, and the Lerp squares it again. At
        // sec = 0.125, ratio is 0.75, so the character is 0.5625 of the way there. Each frame
        // applies the ratio computed on the previous frame, so the first frame applies 0.
        while (sec < TARGET_SEC)
        {
            trans.localPosition = Vector3.Lerp(m_orgCharaPos + diff, m_orgCharaPos, ratio * ratio);
            mat.color = Color.Lerp(initColor, Color.white, ratio * ratio);
            ratio = Mathf.Clamp01(1.0f - Mathf.Pow((TARGET_SEC - sec) / TARGET_SEC, 2));
            sec += Time.deltaTime;
            yield return 0;
        }
        // Snaps to the final pose, since the last ratio applied may be below 1.
        trans.localPosition = m_orgCharaPos;
        mat.color = Color.white;
    }

    //! 番地演出更新
    void UpdateArrowAnimation(float indexVal)
    {
        ArrowAnimationInfo data = arrowAnimationInfo;
        if (data == null)
        {
            return;
        }
        if (data.spriteList.Count <= 0)
        {
            return;
        }

        // Floors the value; -1 gives index -1, which hides every sprite.
        int index = Mathf.FloorToInt(indexVal);

        for (int i = 0; i < data.spriteList.Count; i++)
        {
            exSprite sprite = data.spriteList[i];
            if (sprite == null)
            {
                continue;
            }
            sprite.gameObject.SetActive(i <= index);
        }
    }

    //! バナーが押された
    void OnPressedBanner()
    {
        // Resetting the scale and stopping the tweens keeps rapid presses from compounding. The
        // character grows by 5% over 0.1 s, and a second tween delayed 0.1 s returns it to its
        // original size.
        charaScaleRoot.localScale = m_orgCharaScale;
        iTween.Stop(charaScaleRoot.gameObject);
        iTween.ScaleTo(charaScaleRoot.gameObject,
                   iTween.Hash("scale", m_orgCharaScale + (m_orgCharaScale * 0.05f),
                                "islocal", true,
                                "time", 0.1f,
                                "easetype", iTween.EaseType.easeOutCirc
                                ));

        iTween.ScaleTo(charaScaleRoot.gameObject,
                   iTween.Hash("scale", m_orgCharaScale,
                                "islocal", true,
                                "time", 0.1f,
                                "delay", 0.1f,
                                "easetype", iTween.EaseType.easeInCirc
                                ));

        if (m_onPressed != null)
        {
            // Passes the team info stored by SetupInfoAsync.
            m_onPressed(m_info);
        }
    }
}
