/*
 * Lets the player pick which evolve-material types to filter by, as a child of
 * PresentFilterDialog, and hands the choice back through a callback. Initialize copies the
 * parent's current type list, so the parent's list is untouched until OK. It then hides the Owl
 * button when the player lacks that evolution, lays the visible buttons out in a grid, and
 * repaints them. Each click edits the working list and repaints. OK returns the list and Back
 * returns null; both then destroy this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PresentEvolveMaterialFilterDialog : MonoBehaviour
{
    const int BUTTON_HIGHT = 72;

    const int BUTTON_WIDTH = 140;

    [SerializeField]
    exSprite m_spriteOnOffButton;

    [SerializeField]
    exSprite m_spriteOnOffLabel;

    [SerializeField]
    exSprite[] m_spriteMaterialButtonList;

    [SerializeField]
    GameObject m_btnOK;

    [SerializeField]
    GameObject m_btnBack;

    [SerializeField]
    GameObject m_rootObj;

    [SerializeField]
    GameObject m_headerRootObj;

    [SerializeField]
    GameObject m_footerRootObj;

    [SerializeField]
    GameObject m_filterRootObj;

    [SerializeField]
    GameObject[] m_filterButtonList;

    [SerializeField]
    exSpriteBorder m_frame;

    /// <summary>
    /// Working copy of the selected evolve types. It is handed to the close callback on OK.
    /// </summary>
    List<int> m_nowFilterEvolTypeList;

    System.Action<List<int>> m_onClose;

    /// <summary>
    /// True when the on/off button will select every type, which is whenever fewer than the enabled
    /// count are selected. False when it will clear them all.
    /// </summary>
    bool m_isActivateAll;

    private void Awake()
    {
    }

    /// <summary>
    /// The order matters here. Owl is removed before the emptiness check, so a list that held only
    /// Owl falls back to all types. Layout runs after ApplyPlayerStatusFlag because it counts only
    /// active buttons.
    /// </summary>
    public void Initialize(PresentFilterDialog mainFilterDialog, System.Action<List<int>> onClose)
    {
        m_onClose = onClose;

        // Copied element by element so that edits made while this dialog is open never touch the
        // parent's list unless OK is pressed.
        var tmpBeginEvolTypeList = mainFilterDialog.GetNowFilterEvolTypeList();
        m_nowFilterEvolTypeList = new List<int>();
        foreach (var evoltype in tmpBeginEvolTypeList)
        {
            m_nowFilterEvolTypeList.Add(evoltype);
        }

        ApplyPlayerStatusFlag();

        // An empty starting list is treated as "no filter" and shown as every type selected.
        if (m_nowFilterEvolTypeList.Count <= 0)
        {
            SetupAllEvolveMaterialType();
        }

        RisizeAndRelocateDialog();
        UpdateSpriteEvolveMaterialButton();
    }

    /// <summary>
    /// エボルタイプ選択ボタン表示制御
    /// </summary>
    private void ApplyPlayerStatusFlag()
    {
        // 表示
        for(int i = 0, imax = m_filterButtonList.Length; i < imax; i++)
        {
            var filteredObj = m_filterButtonList[i];
            if (filteredObj == null)
            {
                continue;
            }
            filteredObj.SetActive(true);
        }

        // 非表示
        var pstatus = EL_Singleton<PlayersStatus>.GetInstance();
        var isEnableExAwakeEvol = pstatus.isEnableExAwakeEvol;
        if( isEnableExAwakeEvol == false )
        {
            m_nowFilterEvolTypeList.Remove( (int)PresentBoxDefine.EvolType.Owl );
        }
        // The button at index 6 is the Owl button. It is shown only when the player status allows
        // Owl evolution, and its type is dropped from the list when it is hidden.
        m_filterButtonList[6].SetActive( isEnableExAwakeEvol );
    }

    /// <summary>
    /// Places the active buttons in a three-column grid, then grows the frame by one row height for
    /// each row beyond the first. To keep the layout centred, the header and filter block move up
    /// by half the growth and the footer moves down by half. Hidden and null buttons take no slot.
    /// </summary>
    private void RisizeAndRelocateDialog()
    {
        int buttonCnt = m_filterButtonList.Length;
        int enableCnt = 0;
        for (int i = 0; i < buttonCnt; i++)
        {
            var filteredObj = m_filterButtonList[i];
            if (filteredObj == null || !filteredObj.activeSelf)
            {
                continue;
            }

            // Column (n % 3) gives x of -140, 0 or 140, and row (n / 3) steps y down by 72. For
            // example, the 5th visible button (n = 4) lands at (0, -72). Z is -2.
            Vector3 posXY = new Vector3((enableCnt % 3 - 1) * BUTTON_WIDTH, -(enableCnt / 3) * BUTTON_HIGHT, -2);
            filteredObj.transform.localPosition = posXY;
            enableCnt++;
        }

        if (enableCnt > 0)
        {
            // Only rows after the first add height. For example, 8 visible buttons give (7 / 3) *
            // 72 = 144, so the header rises 72 and the footer drops 72.
            int addHeight = ((enableCnt - 1) / 3) * BUTTON_HIGHT;
            m_frame.height += addHeight;

            // ヘッダー位置調整
            Vector3 headerPos = m_headerRootObj.transform.localPosition;
            headerPos.y = headerPos.y + (addHeight / 2);
            m_headerRootObj.transform.localPosition = headerPos;

            // 絞込位置調整
            Vector3 filterPos = m_filterRootObj.transform.localPosition;
            filterPos.y = filterPos.y + (addHeight / 2);
            m_filterRootObj.transform.localPosition = filterPos;

            // フッタ位置調整
            Vector3 footerPos = m_footerRootObj.transform.localPosition;
            footerPos.y = footerPos.y - (addHeight / 2);
            m_footerRootObj.transform.localPosition = footerPos;
        }
    }

    private void OnBackButtonPressed(EX2D_Button button)
    {
        if (m_onClose != null)
        {
            // Null tells the parent the dialog was cancelled. The parent then restores its
            // previous category.
            m_onClose(null);
        }

        Destroy(gameObject);
    }

    private void OnOkButtonPressed(EX2D_Button button)
    {
        // An empty selection is rejected with a message dialog. This dialog stays open so the
        // player can pick at least one type.
        if (m_nowFilterEvolTypeList.Count <= 0)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog") );
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("PRESENT_EVOL_TITLE"), GameString.GetString("PRESENT_EVOL_BODY"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                delegate (int result) { //閉じた時に呼び出されるコールバック
                });
            return;
        }

        if (m_onClose != null)
        {
            // The parent receives this same list instance and stores it as its own.
            m_onClose(m_nowFilterEvolTypeList);
        }

        Destroy(gameObject);
    }

    private void OnClickOnOffButton(EX2D_Button button)
    {
        if (m_isActivateAll)
        {
            SetupAllEvolveMaterialType();
        }
        else
        {
            m_nowFilterEvolTypeList.Clear();
        }

        UpdateSpriteEvolveMaterialButton();
    }

    private void OnClickFilterButton(EX2D_Button button)
    {
        // The button's ID is used directly as the evolve-type value, which toggles in or out of
        // the list.
        var selectEvolType = button.ButtonID;

        int index = m_nowFilterEvolTypeList.FindIndex(delegate (int x) { return x == selectEvolType; });
        if (index == -1)
        {
            m_nowFilterEvolTypeList.Add(selectEvolType);
        }
        else
        {
            m_nowFilterEvolTypeList.RemoveAt(index);
        }

        UpdateSpriteEvolveMaterialButton();
    }

    /// <summary>
    /// Rebuilds the list with every type the player can use. Owl is added only when Ex-awake
    /// evolution is enabled.
    /// </summary>
    private void SetupAllEvolveMaterialType()
    {
        var pstatus = EL_Singleton<PlayersStatus>.GetInstance();
        var isEnableExAwakeEvol = pstatus.isEnableExAwakeEvol;

        m_nowFilterEvolTypeList.Clear();
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Roche);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Frau);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Mushroom);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Dryad);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Raccoon);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Chameon);
        m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Events);
        if (isEnableExAwakeEvol)
        {
            m_nowFilterEvolTypeList.Add((int)PresentBoxDefine.EvolType.Owl);
        }
    }

    private void UpdateSpriteEvolveMaterialButton()
    {
        // アイコン表示制御
        int imax = m_spriteMaterialButtonList.Length;
        for (int i = 0; i < imax; i++)
        {
            // ボタンのフィルタ状態取得
            var evolType = PresentBoxDefine.GetPresentEvolType((PresentBoxDefine.EvolButtonIndex)i);
            bool isActiveCategory = m_nowFilterEvolTypeList.Contains((int)evolType);

            // ボタン絵柄の差し替え
            Utils.ReplaceSpriteByName(m_spriteMaterialButtonList[i], ( isActiveCategory == false ) ? "2_btn_sort" : "4_btn_card_ok", false, true);
        }

        // 絵柄差し替え
        if(m_nowFilterEvolTypeList.Count == EL_Singleton<PlayersStatus>.GetInstance().GetEnablePresentEvolCount())
        {
            Utils.ReplaceSpriteByName(m_spriteOnOffButton, "4_btn_card_ng", false, true);
            Utils.ReplaceSpriteByName(m_spriteOnOffLabel, "sort_family_off", false, true);
            m_isActivateAll = false;
        }
        else
        {
            Utils.ReplaceSpriteByName(m_spriteOnOffButton, "4_btn_card_ok", false, true);
            Utils.ReplaceSpriteByName(m_spriteOnOffLabel, "sort_family_on", false, true);
            m_isActivateAll = true;
        }
    }
};
