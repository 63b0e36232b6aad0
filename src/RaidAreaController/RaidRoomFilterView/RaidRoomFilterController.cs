/*
 * Drives the raid room filter panel: Open restores the last saved filter from PlayersStatus,
 * builds a boss banner for each valid boss group that has a banner texture, and scales the panel
 * in. Tag buttons and boss banners report presses back to this object, which keeps the chosen tag
 * bits, boss ID and AND flag in its fields and redraws sprites, banners and the difficulty list
 * from them. The back button scales the panel out. Only when that animation completes is the state
 * written back to PlayersStatus and RaidAreaDataHolder, the banners destroyed, the callback run
 * and the object hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
public class RaidRoomFilter : MonoBehaviour, RaidAreaUIInterface
{
    [SerializeField]
    private exSprite[] m_TagButtonSpritList = null;
    [SerializeField]
    private GameObject m_BtnBack = null;
    [SerializeField]
    private GameObject m_Root;

    [SerializeField]
    private Camera m_ScrollViewCamera;

    [SerializeField]
    private RaidBossScrollView m_RaidBossScrollView = null;
    [SerializeField]
    private GameObject m_RaidBossList = null;
    [SerializeField]
    private RaidRoomFilterDifficultSwitchButton m_RaidRoomFilterDifficultSwitchButton = null;
    [SerializeField]
    private GameObject m_CheckObj = null;

    /// <summary>
    /// Banners created by Open; emptied in OnCompleteCloseAnimation, so each open starts with none.
    /// </summary>
    private List<RaidRoomFilterBossItem> m_RaidRoomFilterBossItemList = new List<RaidRoomFilterBossItem>();
    private List<RaidAreaData.BossGroup> m_BossGroup = new List<RaidAreaData.BossGroup>();
    /// <summary>
    /// OR of TagBit values for the selected tags; m_CurrentTagCount holds how many of them are set
    /// and is recomputed only by UpdateButtonSprite.
    /// </summary>
    private int m_CurrentTagBit = 0;
    /// <summary>
    /// Restored in Open and saved back on close unchanged; no handler here modifies it.
    /// </summary>
    private int m_CurrentLevelIdx = 0;
    /// <summary>
    /// 0 means no boss is selected.
    /// </summary>
    private int m_CurrentBossId = 0;
    private int m_CurrentDifficultIdx = 0;
    private int m_CurrentTagCount = 0;
    /// <summary>
    /// Index to preselect in the difficulty list; -1 means none, and it is set to -1 whenever the
    /// boss selection changes.
    /// </summary>
    private int m_PreDifficultIdx = 0;
    private bool m_IsANDSerch = false;
    private System.Action m_OnClickBackButton = null;

    public void Open(Action onClickBackButton = null)
    {
        m_IsANDSerch = EL_Singleton<RaidAreaDataHolder>.I.IsAndSearch;
        SetCheckSprite();
        //スケールがそのままだとトランスフォームがパネル表示時に崩れてしまうので
        m_Root.transform.localScale = Vector3.one;
        m_OnClickBackButton = onClickBackButton;
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.GetInstance();
        //前回の検索を取得
        RaidAreaDataHolder.FilterInfo filterInfo = EL_Singleton<PlayersStatus>.I.GetRaidRoomFilterInfo();
        m_CurrentTagBit = filterInfo.tagBit;
        m_CurrentLevelIdx = filterInfo.levelIdx;
        m_CurrentBossId = filterInfo.bossId;
        m_CurrentDifficultIdx = filterInfo.difficultyIdx;
        m_PreDifficultIdx = filterInfo.preDifficultIdx;
        // Also recomputes m_CurrentTagCount from the restored bits, which the min and max checks
        // in OnPressTagButton depend on.
        UpdateButtonSprite(m_TagButtonSpritList, m_CurrentTagBit);
        //レイドボス一覧のセットアップ
        m_BossGroup = holder.GetValidBossGroup();
        // With no boss groups the game goes to the fatal scene and the panel is never activated.
        if (m_BossGroup == null)
        {
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            return; 
        }
        int itemCount = m_BossGroup.Count;
        for (int i = 0; i < itemCount; ++i)
        {
            // A boss without a banner texture gets no item, but its index still counts toward the
            // grid position and itemCount.
            Texture2D tex = holder.GetAreaFilterBossBannerImg(m_BossGroup[i].bossBannerImg);
            if (tex == null)
            {
                continue;
            }

            UnityEngine.Object     obj = UnityEngine.Resources.Load("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilterBossItem");
            GameObject resource = (GameObject)UnityEngine.Object.Instantiate(obj);

            resource.transform.parent = m_RaidBossList.transform;
            // Two-column grid: even indices sit at x -105 and odd ones at 105, each pair one
            // ITEM_HEIGHT lower; index 3 lands at (105, -1 × ITEM_HEIGHT).
            float x = (i % 2 == 1) ? 105.0f : -105.0f;
            float y = (float)Mathf.FloorToInt((float)i / 2.0f) * (-1) * RaidBossScrollView.ITEM_HEIGHT;
            resource.transform.localPosition = new Vector3(x, y, 0.0f);
            resource.transform.localScale = Vector3.one;

            RaidRoomFilterBossItem bossItemContents = resource.GetComponent<RaidRoomFilterBossItem>();
            bossItemContents.Initialize(this, m_BossGroup[i].id, tex, m_BossGroup[i].endStr);
            m_RaidRoomFilterBossItemList.Add(bossItemContents);
        }

        m_RaidBossScrollView.Initialize(itemCount, m_ScrollViewCamera);
        //ぼす選択初期化
        UpdateRaidRoomFilterBossItem();
        // Runs after UpdateRaidRoomFilterBossItem has set up the difficulty list for the restored
        // boss, so the saved index is applied to that list.
        if (m_PreDifficultIdx != -1)
        {
            m_RaidRoomFilterDifficultSwitchButton.SetPreSelectedData(m_PreDifficultIdx);
        }
        
        // Collapse y to 0 before activating so the panel grows open over 0.2 seconds.
        Vector3 localScale = m_Root.transform.localScale;
        localScale.y = 0;
        m_Root.transform.localScale = localScale;
        this.gameObject.SetActive(true);
        iTween.ScaleTo(m_Root.gameObject, iTween.Hash("y", 1, "islocal", true, "time", 0.2f));
    }

    /// <summary>
    /// Flips the AND search flag, which reaches RaidAreaDataHolder only when the panel closes;
    /// Decide plays when turning it on, Cancel when turning it off.
    /// </summary>
    private void OnPressedCheck()
    {
        m_IsANDSerch = !m_IsANDSerch;
        SetCheckSprite();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(m_IsANDSerch == true ? SoundManager.SE.Decide : SoundManager.SE.Cancel);
    }
    private void SetCheckSprite()
    {
        if (m_CheckObj == null)
        {
            return;
        }
        m_CheckObj.SetActive(m_IsANDSerch);
    }
    /// <summary>
    /// Rebuilds the difficulty list for m_CurrentBossId and falls back to SetupEmpty when no boss
    /// is chosen or the ID has no group.
    /// </summary>
    private void UpdateRaidRoomFilterDifficultSwitchButton()
    {
        m_RaidRoomFilterDifficultSwitchButton.ClearAllLabels();
        if (m_CurrentBossId == 0)
        {
            m_RaidRoomFilterDifficultSwitchButton.SetupEmpty();
        }
        else
        {
            RaidAreaData.BossGroup group = EL_Singleton<RaidAreaDataHolder>.I.GetBossGroupByID(m_CurrentBossId);
            if (group == null)
            {
                m_RaidRoomFilterDifficultSwitchButton.SetupEmpty();
            }
            else
            {
                m_RaidRoomFilterDifficultSwitchButton.Setup(group);

            }
        }
    }
    /// <summary>
    /// Restyles each tag sprite by matching its array index through TagIdx to a TagBit: selected
    /// tags get "4_btn_card_ok" at height 56, others "2_btn_sort" at 48. Indices past SpeedMode
    /// count as unselected.
    /// </summary>
    private void UpdateButtonSprite(exSprite[] targetSpriteArray, int targetBit)
    {
        int count = targetSpriteArray.Length;

        //カウントリセットする
        m_CurrentTagCount = 0;
        for (int i = 0; i < count; i++)
        {
            bool isSelected = false;

            switch ((TagIdx)i)
            {
                case TagIdx.EveryBody:
                    isSelected = ((int)TagBit.EveryBody & targetBit) != 0;
                    break;
                case TagIdx.NewComer:
                    isSelected = ((int)TagBit.NewComer & targetBit) != 0;
                    break;
                case TagIdx.Helper:
                    isSelected = ((int)TagBit.Helper & targetBit) != 0;
                    break;
                case TagIdx.Loop:
                    isSelected = ((int)TagBit.Loop & targetBit) != 0;
                    break;
                case TagIdx.ShortTurn:
                    isSelected = ((int)TagBit.ShortTurn & targetBit) != 0;
                    break;
                case TagIdx.Veteran:
                    isSelected = ((int)TagBit.Veteran & targetBit) != 0;
                    break;
                case TagIdx.SpeedMode:
                    isSelected = ((int)TagBit.SpeedMode & targetBit) != 0;
                    break;
            }

            Utils.ReplaceSpriteByName(targetSpriteArray[i], isSelected == false ? "2_btn_sort" : "4_btn_card_ok");

            if (isSelected == true)
            {
                m_CurrentTagCount++;
                targetSpriteArray[i].height = 56;
            }
            else
            {
                targetSpriteArray[i].height = 48;
            }

        }
    }

    /// <summary>
    /// Does nothing while no banners exist, so the difficulty list is then left as it is.
    /// </summary>
    private void UpdateRaidRoomFilterBossItem()
    {
        if (m_RaidRoomFilterBossItemList == null || m_RaidRoomFilterBossItemList.Count <= 0)
        {
            return;
        }

        // With no boss chosen every banner is cleared to white; otherwise only the chosen one
        // stays white and the rest turn gray.
        foreach (RaidRoomFilterBossItem item in m_RaidRoomFilterBossItemList)
        {
            if (m_CurrentBossId == 0)
            {
                item.clear();
            }
            else
            {
                item.SelfCheck(m_CurrentBossId);
            }

        }
        //難易度一覧更新
        UpdateRaidRoomFilterDifficultSwitchButton();
    }

    /// <summary>
    /// The button's ButtonID is its tag bit, and one to three tags must stay selected. With bits 1
    /// and 8 set (count 2), pressing 4 gives 13. Adding a fourth tag or removing the last one opens
    /// a dialog and changes nothing.
    /// </summary>
    private void OnPressTagButton(EX2D_Button button)
    {
        int targetButtonBit = button.ButtonID;

        bool isTargetAlreadySelected = ((targetButtonBit & m_CurrentTagBit) != 0);
        if (isTargetAlreadySelected == true)
        {
            //すでに押されているのなら消す
            if (m_CurrentTagCount <= 1)
            {
                string message = GameString.GetString("RAID_AREA_TAG_SELECT_MIN");
                EL_Singleton<RaidAreaUIController>.I.OpenDialog(1, message, null, null);
                return;
            }
            m_CurrentTagBit &= ~targetButtonBit;
        }
        else
        { 
            //押されていないのなら足す
            if (m_CurrentTagCount >= 3)
            {
                string message = GameString.GetString("RAID_AREA_TAG_SELECT_MAX");
                EL_Singleton<RaidAreaUIController>.I.OpenDialog(1, message, null, null);
                return;
            }
            m_CurrentTagBit |= targetButtonBit;
        }

        
        UpdateButtonSprite(m_TagButtonSpritList, m_CurrentTagBit);
    }

    private void OnPressBossItemButton(EX2D_Button button)
    {
        // Boss banners carry the boss ID as ButtonID; pressing the selected boss again deselects
        // it by going back to 0.
        int targetButtonBit = button.ButtonID;
        if (m_CurrentBossId == targetButtonBit)
        {
            m_CurrentBossId = 0;
        }
        else
        {
            m_CurrentBossId = button.ButtonID;
        }
        // Any boss change drops the saved difficulty choice, since the list is rebuilt for the new
        // boss.
        m_PreDifficultIdx = -1;
        m_RaidRoomFilterDifficultSwitchButton.ResetSelectedData();
        UpdateRaidRoomFilterBossItem();
    }
    /// <summary>
    /// Only starts the close animation; saving and cleanup wait for OnCompleteCloseAnimation, which
    /// iTween calls on this object by name.
    /// </summary>
    private void OnPressBackButton(EX2D_Button button)
    {
        iTween.ScaleTo(
            m_Root.gameObject,
            iTween.Hash(
            "y", 0,
            "islocal", true,
            "time", 0.2f,
            "oncompletetarget", gameObject,
            "oncomplete", "OnCompleteCloseAnimation"));

    }

    private void OnCompleteCloseAnimation()
    {
        // Difficulty is read from the switch button here, since this panel does not track it while
        // open.
        m_CurrentDifficultIdx = m_RaidRoomFilterDifficultSwitchButton.GetCurrentDifficulty();
        m_PreDifficultIdx = m_RaidRoomFilterDifficultSwitchButton.GetCurrentDifficultyIdx();
        //検索終了
        EL_Singleton<PlayersStatus>.I.UpdateRaidRoomFilterInfo(m_CurrentTagBit, m_CurrentLevelIdx, m_CurrentBossId, m_CurrentDifficultIdx, m_PreDifficultIdx);
        EL_Singleton<RaidAreaDataHolder>.I.IsAndSearch = m_IsANDSerch;
        // Banners are destroyed on every close and rebuilt by the next Open.
        for (int i = 0; i < m_RaidRoomFilterBossItemList.Count; ++i)
        {
            UnityEngine.Object.Destroy(m_RaidRoomFilterBossItemList[i].gameObject);
            m_RaidRoomFilterBossItemList[i] = null;
        }
        m_RaidRoomFilterBossItemList.Clear();
        m_RaidRoomFilterDifficultSwitchButton.ClearAllLabels();
        //コールバックが登録されていたら実行
        if(m_OnClickBackButton != null)
        {
            m_OnClickBackButton();
        }
        this.gameObject.SetActive(false);
    }
    //--- Interface RaidAreaUIInterface ---.
    public void OnChangeAreaState(Type currentType, Type prevType)
    {
    }
    /// <summary>
    /// The RaidAreaUIInterface hooks do nothing for this panel.
    /// </summary>
    public void OnEnableTouch()
    {
    }
    public void OnDisableTouch()
    {
    }

    /// <summary>
    /// Powers of two so tags combine into one int; SpeedMode uses bit 15 (32768) rather than the
    /// next free bit.
    /// </summary>
    public enum TagBit
    {
        EveryBody = 1,
        NewComer = 2,
        Helper = 4,
        Loop = 8,
        ShortTurn = 16,
        Veteran = 32,
        SpeedMode = 32768,
    }
    /// <summary>
    /// Position of each tag's sprite in m_TagButtonSpritList, mapped to TagBit in
    /// UpdateButtonSprite.
    /// </summary>
    public enum TagIdx
    {
        EveryBody = 0,
        NewComer,
        Helper,
        Loop,
        ShortTurn,
        Veteran,
        SpeedMode,
    }
}
