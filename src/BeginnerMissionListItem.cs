/*
 * Renders one cell of the beginner mission grid from a BeginnerMissionRewardData and passes its
 * button presses to callbacks registered by the owning window. SetData casts the generic reward
 * data. It then uses the achieved and received flags to decide which of the get button, clear
 * icon, detail icon, got-reward stamp and cover are shown. It also fills the reward name text and
 * shrinks both texts to fit fixed boxes. The two press-action setters each store a callback plus
 * the list index handed back on press. PlayStampAnimation hides the static stamp, plays an
 * instantiated effect, and shows the stamp again when it ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class BeginnerMissionListItem : MissionListItem
{
    /// <summary>
    /// Pixel boxes that AdjustSysFontTextFontSize fits the texts into: 112 by 40 for the main text
    /// and 68 by 50 for the reward name.
    /// </summary>
    private static readonly int MAIN_TEXT_MAX_WIDTH = 112;
    private static readonly int MAIN_TEXT_MAX_HEIGHT = 40;
    private static readonly int REWARD_NAME_TEXT_MAX_WIDTH = 68;
    private static readonly int REWARD_NAME_TEXT_MAX_HEIGHT = 50;
    /// <summary>
    /// Local z position given to the detail icon when a received reward uses the evolution dialog.
    /// </summary>
    private static readonly int EVOL_DIALOG_DETAIL_Z = -9;

    [SerializeField]
    private Renderer m_missionPanelBgImage;
    [SerializeField]
    private Renderer m_panelBgCover;
    [SerializeField]
    private Renderer m_gotRewardStampIcon;
    [SerializeField]
    private Transform m_stampIconRoot;
    [SerializeField]
    private GameObject m_clearIcon;

    private System.Action<int> m_onPressedDetailButtonction;
    private System.Action<BeginnerMissionRewardData, int> m_onPressedGetButtonAction;

    private BeginnerMissionRewardData m_rewardData;
    /// <summary>
    /// List indexes handed back to the detail and get callbacks; they stay -1 until the matching
    /// setter supplies one.
    /// </summary>
    private int m_selectListIndex = -1;
    private int m_getRewardListIndex = -1;
    /// <summary>
    /// When false, OnPressedDetailButton ignores presses; the window sets it through
    /// SetCanPushButton. Get presses do not check it.
    /// </summary>
    private bool m_canPushButton = true;

    public void SetCanPushButton(bool flg)
    {
        this.m_canPushButton = flg;
    }

    public override void SetData(AbstractRewardWindow.RewardData data, Texture2D cardIcon)
    {
        this.SetDataBase(data, cardIcon);

        string cardName = string.Empty;
        int rewardCount = 0;
        string rewardValUnit = string.Empty;
        bool isAchieve = false;
        bool isGotReward = false;
        Consts.PRESENT_TYPE type = Consts.PRESENT_TYPE.NONE;

        // The cast throws InvalidCastException unless data is a BeginnerMissionRewardData, so this
        // item accepts only beginner mission rewards.
        this.m_rewardData = (BeginnerMissionRewardData)data;
        rewardValUnit = this.m_rewardData.rewardValUnit;
        rewardCount = this.m_rewardData.rewardCount;
        isAchieve = this.m_rewardData.m_isAchieve;
        isGotReward = this.m_rewardData.isGotReward;
        type = this.m_rewardData.m_type;

        if (this.m_rewardData.m_cardData != null)
        {
            cardName = this.m_rewardData.m_cardData.name;

            if (this.m_CharaIcon != null)
            {
                this.m_CharaIcon.transform.localScale = Vector3.one;
            }
        }

        // True only for an achieved reward that has not been received yet; the get button and the
        // clear icon both follow this value.
        bool isEnableGetReward = this.IsEnableGetReward();

        if (this.m_getButton != null)
        {
            this.m_getButton.SetActive(isEnableGetReward);
        }

        if (this.m_clearIcon != null)
        {
            this.m_clearIcon.SetActive(isEnableGetReward);
        }

        if (this.m_detailIcon != null)
        {
            // By default detail shows only while the mission is neither achieved nor received, so
            // an achieved but unreceived cell shows the get button instead.
            bool isEnableDetailButton = !isGotReward && !isAchieve;

            if (isGotReward                         // 受領済みである
                && this.m_rewardData.dialogType == (int)BeginnerMissionManager.DialogType.EvoDialog)    // かつ進化演出案件であれば表示変更
            {
                // A received reward with the evolution dialog type keeps its detail icon active
                // and has the icon's z set to EVOL_DIALOG_DETAIL_Z.
                isEnableDetailButton = true;

                var pos = this.m_detailIcon.transform.localPosition;
                pos.z = EVOL_DIALOG_DETAIL_Z;
                this.m_detailIcon.transform.localPosition = pos;
            }

            this.m_detailIcon.SetActive(isEnableDetailButton);
        }

        if (this.m_rewardNameText != null)
        {
            // Name priority: an explicit rewardName; otherwise count followed by unit, e.g. 5 and
            // a unit string give "5" then the unit; otherwise the base class text built from type,
            // count and card name.
            if (string.IsNullOrEmpty(data.rewardName) == false)
            {
                this.m_rewardNameText.Text = data.rewardName;
            }
            else if (string.IsNullOrEmpty(rewardValUnit) == false)
            {
                this.m_rewardNameText.Text = string.Format("{0}{1}", rewardCount, rewardValUnit);
            }
            else
            {
                this.m_rewardNameText.Text = this.GetRewardNameText(type, rewardCount, cardName, string.Empty);
            }
        }

        if (this.m_gotRewardStampIcon != null)
        {
            this.m_gotRewardStampIcon.gameObject.SetActive(isGotReward);
        }

        if (this.m_panelBgCover != null)
        {
            this.m_panelBgCover.gameObject.SetActive(isGotReward);
        }

        // Fitting runs last because it measures the text that was just assigned.
        this.AdjustSysFontTextFontSize(this.m_rewardMainText, MAIN_TEXT_MAX_WIDTH, MAIN_TEXT_MAX_HEIGHT);
        this.AdjustSysFontTextFontSize(this.m_rewardNameText, REWARD_NAME_TEXT_MAX_WIDTH, REWARD_NAME_TEXT_MAX_HEIGHT);
    }

    private void AdjustSysFontTextFontSize(SysFontText targetText, int maxWidth, int maxHeight)
    {
        if (targetText == null)
        {
            return;
        }

        // The width limit is fixed first, Utils then changes the font size so the wrapped height
        // fits maxHeight, and UpdateText applies the result.
        targetText.MaxWidthPixels = maxWidth;
        Utils.AdjustHeightSysFontTextByChangeFontSize(targetText, targetText.Text, maxHeight);
        targetText.UpdateText();
    }

    private bool IsEnableGetReward()
    {
        // Received is checked before achieved, so a received reward is never claimable again.
        if (this.m_rewardData.isGotReward)
        {
            return false;
        }

        if (!this.m_rewardData.m_isAchieve)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ミッション詳細ボタンが押されたときに呼ばれるアクションを登録する
    /// </summary>
    /// <param name="onPressed"></param>
    public void SetPressedMissionDetailAction(Action<int> onPressed, int listIndex)
    {
        this.m_selectListIndex = listIndex;
        this.m_onPressedDetailButtonction = onPressed;
    }

    /// <summary>
    /// （任意項目）ミッションパネルの背景画像を差し替える
    /// </summary>
    /// <param name="texture"></param>
    public void SetMissionPanelBgImage(Texture2D texture)
    {
        // A null texture hides the background renderer instead of keeping the prefab image.
        // Renderer.material gives this renderer its own material instance, so other cells keep
        // their texture.
        if (texture == null)
        {
            this.m_missionPanelBgImage.gameObject.SetActive(false);
            return;
        }

        this.m_missionPanelBgImage.gameObject.SetActive(true);
        this.m_missionPanelBgImage.material.mainTexture = texture;
    }

    /// <summary>
    /// （任意項目）リワードを受け取ったときのスタンプ画像を差し替える
    /// </summary>
    /// <param name="texture"></param>
    public void SetMissionGotRewardStampImage(Texture2D texture)
    {
        // Same pattern for the stamp. SetData later sets the stamp's active state again from
        // isGotReward, so this mainly supplies the texture.
        if (texture == null)
        {
            this.m_gotRewardStampIcon.gameObject.SetActive(false);
            return;
        }

        this.m_gotRewardStampIcon.gameObject.SetActive(true);
        this.m_gotRewardStampIcon.material.mainTexture = texture;
    }

    //リワード受け取りボタンが押されたとき
    public void SetPressedGetButtonAction(Action<BeginnerMissionRewardData, int> onPressed, int listIndex)
    {
        this.m_getRewardListIndex = listIndex;
        this.m_onPressedGetButtonAction = onPressed;
    }

    private void OnPressedGetButton()
    {
        // Presses are dropped while a network request is in flight, so no get callback fires
        // mid-request.
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        // Unlike the detail press, m_canPushButton is not checked here.
        if (this.m_onPressedGetButtonAction != null)
        {
            this.m_onPressedGetButtonAction(this.m_rewardData, this.m_getRewardListIndex);
        }
    }

    // Detailボタンが押されたときの処理
    private void OnPressedDetailButton()
    {
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        if (!this.m_canPushButton)
        {
            return;
        }

        if (this.m_onPressedDetailButtonction != null)
        {
            this.m_onPressedDetailButtonction(this.m_selectListIndex);
        }
    }

    /// <summary>
    /// The static stamp is hidden first so only the effect shows while it plays; the coroutine
    /// shows it again afterward.
    /// </summary>
    public void PlayStampAnimation(ResourceHolder holder, System.Action OnEnd)
    {
        if (this.m_gotRewardStampIcon != null)
        {
            this.m_gotRewardStampIcon.gameObject.SetActive(false);
        }

        this.StartCoroutine(this._PlayStampAnimation(holder, OnEnd));
    }

    private IEnumerator _PlayStampAnimation(ResourceHolder holder, System.Action OnEnd)
    {
        // holder.Resource must be a GameObject prefab; otherwise the cast throws.
        GameObject effectObj =
            (GameObject)UnityEngine.Object.Instantiate(
                (GameObject)holder.Resource);

        // OnEnd still runs here so the window's completion check goes on, but the stamp stays
        // hidden on this path.
        if (effectObj == null)
        {
            if (OnEnd != null)
            {
                OnEnd();
            }
            yield break;
        }

        // The effect is parented to m_stampIconRoot with zero position and rotation and a 0.8
        // scale on x and y, so it overlays the stamp slot.
        effectObj.transform.parent = this.m_stampIconRoot;
        effectObj.transform.localPosition = Vector3.zero;
        effectObj.transform.localRotation = Quaternion.identity;
        effectObj.transform.localScale = new Vector3(0.8F, 0.8F, 1.0F);

        bool isWait = false;
        // The search includes inactive children, and only the first Animator found is driven.
        Animator[] animatorList = effectObj.GetComponentsInChildren<Animator>(true);

        if (animatorList != null && animatorList.Length > 0)
        {      
            Animator animator = animatorList[0];
            AnimationBundleController animBundleCtrl = null;
            animBundleCtrl = animator.gameObject.AddComponent<AnimationBundleController>();
            animBundleCtrl.gameObject.SetActive(true);
            isWait = true;
            // The completion lambda clears isWait, and the loop yields one frame at a time until
            // then. With no Animator the coroutine goes straight to OnEnd.
            animBundleCtrl.Play(() => { isWait = false; });
            while (isWait)
            {
                yield return null;
            }
        }

        // OnEnd runs before the stamp is shown again.
        if(OnEnd != null)
        {
            OnEnd();
        }

        if (this.m_gotRewardStampIcon != null)
        {
            this.m_gotRewardStampIcon.gameObject.SetActive(true);
        }
    }
}
