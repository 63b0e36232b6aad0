/*
 * Runs a drop-down for choosing a raid difficulty in the room filter. Setup loads one item prefab
 * per quest, stacks the items upward and sizes the background to fit them. An item press returns
 * through OnPressedItemButton, which records the choice and toggles the list. iTween opens and
 * closes the list by scaling the root's y, and m_isListOpen changes only when a tween completes.
 * Callers read the choice with GetCurrentDifficulty and GetCurrentDifficultyIdx, restore one with
 * SetPreSelectedData, or clear it with ResetSelectedData.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidRoomFilterDifficultSwitchButton : MonoBehaviour {

    [SerializeField]
    private GameObject m_fader;
    [SerializeField]
    private GameObject m_RaidDifficutListRoot = null;

    [SerializeField]
    private exSprite m_listBackGroundSprite = null;

    [SerializeField]
    private GameObject m_DefaultLabel = null;
    [SerializeField]
    private GameObject m_DifficultyLabel = null;

    [SerializeField]
    private GameObject m_RaidDifficutList = null;
    [SerializeField]
    private SysFontText m_CurrentText = null;

    private List<RaidRoomFilterDifficultSwitchItem> m_RaidRoomFilterDifficultSwitchItemList = new List<RaidRoomFilterDifficultSwitchItem>();
    private bool m_isListOpen = false;
    /// <summary>
    /// This starts true, so a press before Setup shows the "none" dialog instead of opening the
    /// list.
    /// </summary>
    private bool m_isEmpty = true;
    private int m_CurrentDifficulty;
    /// <summary>
    /// -1 means nothing is selected, which ResetSelectedData restores.
    /// </summary>
    private int m_CurrentDifficultyIdx = -1;

    public void SetupEmpty()
    {
        m_isEmpty = true;
        ClearData();
    }
    public void Setup(RaidAreaData.BossGroup bossGroup)
    {
        // A null group and an empty quest list are both treated as having no difficulties.
        if (bossGroup == null || bossGroup.simpleQuestList.Count == 0)
        {
            SetupEmpty();
            return;
        }
        m_isEmpty = false;
        float listItemPos = 0.0f;
        float listWidth = 180.0f;
        for (int i = 0; i < bossGroup.simpleQuestList.Count; ++i)
        {
            RaidAreaData.BossGroup.SimpleQuestData data = bossGroup.simpleQuestList[i];
            // Processing stops at the first quest whose lblDif is zero or below. Later quests get
            // no item, and the background is not resized.
            if (data.lblDif <= 0)
            {
                return;
            }
            Object     obj = Resources.Load("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilterDifficultSwitchItem");
            RaidRoomFilterDifficultSwitchItem item = ((GameObject)Instantiate(obj)).GetComponent<RaidRoomFilterDifficultSwitchItem>();
            // Passing i lets a pressed item report its list position back as idx.
            item.Setup(i, data.title, data.lblDif, data.lblDif, OnPressedItemButton);

            item.transform.parent = m_RaidDifficutList.transform;
            item.transform.localScale = Vector3.one;
            // The position moves before the item is placed, so items stack upward. With 40-unit
            // items they sit at 50, 100, 150.
            listItemPos += item.GetItemSize().y +10.0f;
            item.transform.localPosition = new Vector3(0f, listItemPos, -1f);
            m_RaidRoomFilterDifficultSwitchItemList.Add(item);
            // The background is at least 180 wide, and wider if any item is wider.
            listWidth = Mathf.Max(listWidth, item.GetItemSize().x);
        }
        
        m_listBackGroundSprite.width = listWidth + 10.0f;
        m_listBackGroundSprite.height = listItemPos + 40.0f;
    }
    private void OnPressedItemButton(string labelText, int difficulty, int idx)
    {
        m_CurrentText.Text = labelText;
        m_CurrentDifficulty = difficulty;
        m_CurrentDifficultyIdx = idx;
        // Choosing an item also runs the toggle, which closes an open list.
        OnPressedButton();
    }

    private void OnPressedButton()
    {
        // With no data, any open list is collapsed at once and a notice dialog is shown instead.
        if (m_isEmpty)
        {
            if (m_isListOpen == true)
            {
                ClearData();
            }
            string message = GameString.GetString("RAID_AREA_QUEST_SELECT_NONE");
            EL_Singleton<RaidAreaUIController>.I.OpenDialog(1, message, null, null);
            return;
        }

        if (m_isListOpen == false)
        {
            m_fader.SetActive(true);
            m_RaidDifficutList.SetActive(true);
            // The oncomplete names must match OnOpenedList and OnClosedList. The open flag stays
            // false until the tween finishes.
            iTween.ScaleTo(m_RaidDifficutListRoot, iTween.Hash("time", 0.5f, "y", 1.0f, "islocal", true, "oncomplete", "OnOpenedList", "oncompletetarget", this.gameObject));
        }
        else
        {
            iTween.ScaleTo(m_RaidDifficutListRoot, iTween.Hash("time", 0.5f, "y", 0.0f, "islocal", true, "oncomplete", "OnClosedList", "oncompletetarget", this.gameObject));
        }
    }
    private void OnOpenedList()
    {
        m_isListOpen = true;
    }
    private void OnClosedList()
    {
        m_fader.SetActive(false);
        m_RaidDifficutList.SetActive(false);
        m_isListOpen = false;
    }

    public void ClearAllLabels()
    {
        m_CurrentText.Text = GameString.GetString("RAID_AREA_ROOM_LIST_FILTER_SELECT_DIF");
        // Every child of the list is destroyed, and the tracked item list is emptied so stale
        // items can't be indexed.
        foreach (Transform child in m_RaidDifficutList.transform)
        {
            Destroy(child.gameObject);
        }
        m_RaidRoomFilterDifficultSwitchItemList.Clear();
    }
    private void ClearData()
    {
        // An open list collapses instantly, with no tween, and then runs the normal close handler
        // so the fader and list are hidden.
        if (m_isListOpen)
        {
            Vector3 localScale = m_RaidDifficutListRoot.transform.localScale;
            localScale.y = 0;
            m_RaidDifficutListRoot.transform.localScale = localScale;
            OnClosedList();
        }
        ClearAllLabels();
    }

    public void SetPreSelectedData(int preIdx)
    {
        // An index beyond the item count leaves the current selection unchanged.
        if (preIdx >= m_RaidRoomFilterDifficultSwitchItemList.Count)
        {
            return;
        }
        RaidRoomFilterDifficultSwitchItem ditem = m_RaidRoomFilterDifficultSwitchItemList[preIdx];
        if (ditem == null)
        {
            return;
        }
        m_CurrentDifficultyIdx = preIdx;
        m_CurrentText.Text = ditem.GetLabelText();
        m_CurrentDifficulty = ditem.GetDifficult();
    }
    public int GetCurrentDifficulty()
    {
        return m_CurrentDifficulty;
    }
    public int GetCurrentDifficultyIdx()
    {
        return m_CurrentDifficultyIdx;
    }
    public void ResetSelectedData()
    {
        // Only the stored values are reset. The label text stays as it was.
        m_CurrentDifficultyIdx = -1;
        m_CurrentDifficulty = 0;
    }
}
