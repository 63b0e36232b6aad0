/*
 * Lays out a 3 by 3 grid of BeginnerMissionListItem cells for the current page, fills them with
 * reward data and textures from a BeginnerMissionController, and drives the stamp and
 * page-completion effects. Init creates the cells once, then sets whether their buttons respond
 * and fills data, the page label, effects and backgrounds. After a pending stamp finishes, or when
 * none is pending, a completed page blocks input and plays the completion effect. Its end unblocks
 * input and asks the controller to request the completion reward. Get presses go through a
 * one-shot m_onGetReward that Init registers again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerMissionWindow : AbstractRewardWindow
{
    public static readonly int INVALID_INDEX = -1;
    public static readonly float FINISH_DELAY_TIME = 1f;
    public static readonly float COMP_ANIM_START_DELAY_TIME = 0.7f;
    private static readonly string ROOT = "root";
    private static readonly string MISSION_COMP_ANIM_NAME = "UIP_GalleryCompleteEff";
    /// <summary>
    /// Nine cells per page, equal to MISSION_COLUMN_NUM times MISSION_ROW_NUM, spaced 144 across
    /// and 154 down in local units.
    /// </summary>
    private static readonly int LIST_NUM = 9;
    private static readonly int LIST_SPACE_WIDTH = 144;
    private static readonly int LIST_SPACE_HEIGHT = 154;
    private static readonly int MISSION_COLUMN_NUM = 3;// 1ページあたり3列
    private static readonly int MISSION_ROW_NUM = 3;// 1ページあたり3行

    [SerializeField]
    private GameObject m_windowRoot;

    [SerializeField]
    private exSpriteFont m_missionPageText;

    private List<BeginnerMissionListItem> m_missionList = new List<BeginnerMissionListItem>();
    private BeginnerMissionController m_beginnerMissionCtrl;

    /// <summary>
    /// One-shot get handler: OnPressedGetButton clears it after its first use, so only one get
    /// request goes out until Init sets it again.
    /// </summary>
    private System.Action<BeginnerMissionRewardData, int> m_onGetReward;

    public void Init(BeginnerMissionData missionData, GameObject rootObj)
    {
        // Nothing happens when either argument is null. rootObj must carry a
        // BeginnerMissionController, because every later step uses it.
        if (missionData == null || rootObj == null)
        {
            return;
        }

        this.m_beginnerMissionCtrl = rootObj.GetComponent<BeginnerMissionController>();

        this.SetOnGetReward((System.Action<BeginnerMissionRewardData, int>)this.OnGetReward);

        // Cells are created only on the first Init; later calls reuse them and just refresh their
        // contents.
        if (this.m_missionList == null || this.m_missionList.Count <= 0)
        {
            this.CreateMissionListItem(missionData);
        }

        // On a completed page, detail presses stay enabled only if every mission is complete. On a
        // page still in progress, every cell enables them.
        if (this.m_beginnerMissionCtrl.IsCompleteCurrentPageMission())
        {
            bool isCompAllMission = missionData.GetIsCompAllMission() ? true : false;
            for (int i = 0; i < this.m_missionList.Count; i++)
            {
                this.m_missionList[i].SetCanPushButton(isCompAllMission);
            }
        }
        else
        {
            for (int i = 0; i < this.m_missionList.Count; i++)
            {
                this.m_missionList[i].SetCanPushButton(true);
            }
        }

        this.SetupMissionInfoData();

        // Page label in current/max form, e.g. 2/5.
        this.m_missionPageText.text = string.Format("{0}/{1}", missionData.GetCurrentPage(), missionData.GetMaxPage());

        this.SetupEffectAnimation(missionData);

        this.SetupMissionPanelBgImage(missionData);

        this.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// ミッションリストアイテムを作成する
    /// </summary>
    private void CreateMissionListItem(BeginnerMissionData missionData)
    {
        m_missionList.Clear();
        for (int i = 0; i < LIST_NUM; i++)
        {
            // ビギナーズミッションリストを生成する
            GameObject missionObj = InstantiateRewardListItem();

            missionObj.transform.parent = m_listCtrl.transform;
            int posX = this.GetCreateIconPosX(i);
            int posY = this.GetCreateIconPosY(i);
            // Cell i goes to column i % 3 and the row from GetCreateIconPosY. Its y is negated so
            // rows run downward.
            missionObj.transform.localPosition = new Vector3(posX, -posY, -1f);
            missionObj.transform.localScale = Vector3.one;

            BeginnerMissionListItem missionListItem = missionObj.GetComponent<BeginnerMissionListItem>();
            // Both callbacks receive index i. SetMissionInfoData also uses that index into the
            // reward list, so a press reports the matching reward position.
            missionListItem.setPressedAction(OnPressedRewardCard);
            missionListItem.SetPressedMissionDetailAction(this.m_beginnerMissionCtrl.OnPressedMissionDetailButton, i);
            missionListItem.SetPressedGetButtonAction(this.OnPressedGetButton, i);

            this.m_missionList.Add(missionListItem);

            // The stamp texture is applied only when cells are created, not on later Init calls.
            this.SetMissionGotRewardStampImage(missionData, missionListItem);
        }
    }
    /// <summary>
    /// ミッションパネルの背景画像を取得して、ミッションアイテムにセットする
    /// </summary>
    private void SetupMissionPanelBgImage(BeginnerMissionData missionData)
    {
        if (this.m_missionList == null || this.m_missionList.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < this.m_missionList.Count; i++)
        {
            SetMissionPanelBgImage(missionData, this.m_missionList[i]);
        }
    }

    /// <summary>
    /// ミッション内容をセットする
    /// </summary>
    private void SetupMissionInfoData()
    {
        if (this.m_missionList == null || this.m_missionList.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < this.m_missionList.Count; i++)
        {
            BeginnerMissionListItem item = m_missionList[i];
            this.SetMissionInfoData(item, i);
        }
    }

    /// <summary>
    /// アイコンの生成位置（横軸）
    /// </summary>
    /// <param name="listIndex"></param>
    /// <returns></returns>
    private int GetCreateIconPosX(int listIndex)
    {
        // Column from index: index 4 gives 4 % 3 = 1, so x = 144.
        int rowNo = listIndex % MISSION_COLUMN_NUM;
        return LIST_SPACE_WIDTH * rowNo;
    }
    /// <summary>
    /// アイコンの生成位置（縦軸）
    /// </summary>
    /// <param name="listNum"></param>
    /// <returns></returns>
    private int GetCreateIconPosY(int listNum)
    {
        // Converts to a 1-based number and finds the row i where 3i < no <= 3(i+1). Index 4 gives
        // no = 5, row 1, y = 154. Index 8 gives no = 9, row 2, y = 308. Indexes 0 to 2 match no
        // row and get 0.
        int no = listNum + 1;

        for (int i = 1; i < MISSION_ROW_NUM; i++)
        {
            if ((no > MISSION_COLUMN_NUM * i) && (no <= MISSION_COLUMN_NUM * (i + 1)))
            {
                return LIST_SPACE_HEIGHT * i;
            }
        }

        return 0;
    }

    /// <summary>
    /// ミッション詳細を登録する
    /// </summary>
    /// <param name="missionListItem"></param>
    /// <param name="missionIndex"></param>
    private void SetMissionInfoData(BeginnerMissionListItem missionListItem, int missionIndex)
    {
        List<BeginnerMissionRewardData> rewardList = this.m_beginnerMissionCtrl.GetMissionRewardDataList();

        // Cells past the end of the reward list get no new data and keep what they showed before.
        if (missionIndex >= rewardList.Count)
        {
            return;
        }

        var rewardData = rewardList[missionIndex];

        string imageName = GetRewardIconImageName(rewardData);

        // With no image name the item gets a null icon. Otherwise it gets the cached texture,
        // which is also null if the download did not store it.
        if (string.IsNullOrEmpty(imageName))
        {
            missionListItem.SetData(rewardData, null);
            return;
        }

        Texture2D tex = this.m_beginnerMissionCtrl.GetTextureByImageName(imageName);
        missionListItem.SetData(rewardData, tex);
    }

    private string GetRewardIconImageName(BeginnerMissionRewardData missionData)
    {
        string imageName = string.Empty;
        // Same card, reward image, shout image priority the manager uses when queuing icon
        // downloads, so the lookup name matches the stored key.
        if (missionData.m_cardData != null)
        {
            imageName = missionData.m_cardData.smallImg;
        }
        else if (missionData.HasImage())
        {
            imageName = missionData.m_rewardImage;
        }
        else if (missionData.HasShoutImage())
        {
            imageName = missionData.shoutImage;
        }

        return imageName;
    }

    /// <summary>
    /// アニメーションを実行する
    /// </summary>
    /// <param name="missionData"></param>
    private void SetupEffectAnimation(BeginnerMissionData missionData)
    {
        // When every mission is complete, neither the stamp nor the completion effect plays.
        if (missionData.GetIsCompAllMission())
        {
            return;
        }

        int stampEffectPlayIndex = this.m_beginnerMissionCtrl.GetStampEffectPlayIndex();

        // A valid pending index plays the stamp on that cell, then resets the index to
        // INVALID_INDEX so the next Init does not replay it. A missing asset or no pending index
        // goes straight to the completion check.
        if (stampEffectPlayIndex >= 0 && this.m_missionList.Count > stampEffectPlayIndex)
        {
            ResourceHolder stampAsset = this.m_beginnerMissionCtrl.GetStampAsset();

            if (stampAsset == null)
            {
                this.OnFinishStampAnimation();
                return;
            }

            BeginnerMissionListItem missionListItem = this.m_missionList[stampEffectPlayIndex];

            missionListItem.PlayStampAnimation(
                stampAsset,
                (System.Action)this.OnFinishStampAnimation);

            this.m_beginnerMissionCtrl.SetStampEffectPlayIndex(INVALID_INDEX);
        }
        else
        {
            this.OnFinishStampAnimation();
        }
    }

    private void OnFinishStampAnimation()
    {
        if (this.m_beginnerMissionCtrl.IsCompleteCurrentPageMission())
        {
            // Input is blocked before the 0.7 second delay, so nothing can be pressed while
            // waiting.
            this.m_beginnerMissionCtrl.SetInputBlock(true);

            PlayMissionCompAnimation();
        }
    }

    private void PlayMissionCompAnimation()
    {
        this.StartCoroutine(this._PlayMissionCompAnimation());
    }

    private IEnumerator _PlayMissionCompAnimation()
    {
        yield return new WaitForSeconds(COMP_ANIM_START_DELAY_TIME);

        this.m_beginnerMissionCtrl.SetInputBlock(true);

        ResourceHolder holder = this.m_beginnerMissionCtrl.GetCompEffectAsset();

        if (holder == null)
        {
            this.OnFinishMissionCompAnimation();
            yield break;
        }

        GameObject effectObj =
            (GameObject)UnityEngine.Object.Instantiate(
                (GameObject)holder.Resource);

        if (effectObj == null)
        {
            this.OnFinishMissionCompAnimation();
            yield break;
        }

        effectObj.transform.parent = this.gameObject.transform;
        // The effect is placed under the window at local z -50.
        effectObj.transform.localPosition = new Vector3(0, 0, -50F);
        effectObj.transform.localRotation = Quaternion.identity;
        effectObj.transform.localScale = Vector3.one;
        effectObj.AddComponent<VoteResultEffAudioCtrl>();

        // FindChild(ROOT) looks for a direct child named root and resets its position to zero when
        // found.
        Transform effectRootTrans = effectObj.transform.FindChild(ROOT);
        GameObject effectRootObj = effectRootTrans != null ? effectRootTrans.gameObject : null;

        if (effectRootObj != null)
        {
            effectRootObj.transform.localPosition = Vector3.zero;
        }

        Animation compAnim = effectObj.GetComponent<Animation>();

        // Without an Animation component the effect goes straight to the finish step, which
        // destroys it after a second.
        if (compAnim == null)
        {
            this.OnFinishMissionCompAnimation(effectObj);
            yield break;
        }

        // The wait is clip length plus 1 s, or 2 s when the named clip is absent; e.g. a 1.5 s
        // clip waits 2.5 s.
        float waitSec = FINISH_DELAY_TIME;

        AnimationClip clip = compAnim.GetClip(MISSION_COMP_ANIM_NAME);

        if (clip != null)
        {
            compAnim.Play(clip.name);
            waitSec = clip.length;
        }

        yield return new WaitForSeconds(waitSec + FINISH_DELAY_TIME);

        this.OnFinishMissionCompAnimation(effectObj);
    }

    private void OnFinishMissionCompAnimation(GameObject effectObj = null)
    {
        // Each exit of the completion coroutine ends here, so input is unblocked and the
        // completion reward is requested on every path.
        this.m_beginnerMissionCtrl.SetInputBlock(false);

        // 完了時リワード受け取りを実行する
        this.m_beginnerMissionCtrl.StartRequestGetCompleteReward();

        if (effectObj != null)
        {
            // Destroyed one second later, not immediately.
            UnityEngine.Object.Destroy(effectObj, 1f);
        }
    }

    /// <summary>
    /// 対象のリワードパネルの背景画像を変更する
    /// </summary>
    /// <param name="missionData"></param>
    /// <param name="missionListItem"></param>
    private void SetMissionPanelBgImage(BeginnerMissionData missionData, BeginnerMissionListItem missionListItem)
    {
        string imageName = missionData.GetPanelBgImageName();

        // With no background name, the prefab background stays. A name whose texture is not cached
        // hides the background through SetMissionPanelBgImage(null).
        if (string.IsNullOrEmpty(imageName))
        {
            return;
        }

        Texture2D tex = this.m_beginnerMissionCtrl.GetTextureByImageName(imageName);
        missionListItem.SetMissionPanelBgImage(tex);
    }
    /// <summary>
    /// 対象のリワードパネルの報酬済み時の背景画像を変更する
    /// </summary>
    /// <param name="missionData"></param>
    /// <param name="missionListItem"></param>
    private void SetMissionGotRewardStampImage(BeginnerMissionData missionData, BeginnerMissionListItem missionListItem)
    {
        string imageName = missionData.GetStampImageName();
        if (string.IsNullOrEmpty(imageName))
        {
            return;
        }

        Texture2D tex = this.m_beginnerMissionCtrl.GetTextureByImageName(imageName);
        missionListItem.SetMissionGotRewardStampImage(tex);
    }

    /// <summary>
    /// リワードボタンが存在するウィンドウを登録するアクション
    /// </summary>
    /// <param name="rewardAction"></param>
    public void SetOnGetReward(Action<BeginnerMissionRewardData, int> rewardAction)
    {
        this.m_onGetReward = rewardAction;
    }

    /// <summary>
    /// リワードボタンが押されたときにデータを渡すアクション
    /// </summary>
    /// <param name="reward"></param>
    /// <param name="listINdex"></param>
    public void OnGetReward(BeginnerMissionRewardData reward, int listINdex)
    {
        this.m_beginnerMissionCtrl.StartRequestGetReward(reward, listINdex);
    }

    private void OnPressedGetButton(BeginnerMissionRewardData reward, int listIndex)
    {
        // The handler is cleared after one call, so repeated get presses do nothing until Init
        // registers it again.
        if (this.m_onGetReward != null)
        {
            this.m_onGetReward(reward, listIndex);
            this.m_onGetReward = null;
        }
    }

    protected override void OnTapLegendButton(bool isLegend)
    {
        // Entering the legend view hides the window root and leaving it shows it again, before the
        // base handling runs.
        if (this.m_windowRoot != null)
        {
            this.m_windowRoot.SetActive(!isLegend);
        }
        base.OnTapLegendButton(isLegend);
    }

    /// <summary>
    /// リワード一覧のアイテムをInstantiate化する
    /// </summary>
    /// <returns></returns>
    protected override GameObject InstantiateRewardListItem()
    {
        // Overrides the base so cells come from the beginner mission prefab. CreateMissionListItem
        // expects that prefab to carry a BeginnerMissionListItem component.
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Mission/BeginnerMissionListItem"));
    }
}
