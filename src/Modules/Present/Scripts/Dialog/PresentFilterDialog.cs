/*
 * Shows the present-box filter screen for category, attribute and evolve-type filters. It starts
 * from the saved settings in PlayersStatus, which hold comma-joined ID strings. Picking the Evolve
 * category opens PresentEvolveMaterialFilterDialog as a child, which reads and replaces this
 * dialog's evolve list through its callback. OK serialises the lists, saves to PlayersStatus only
 * if something differs from the starting values, and reports that flag to the caller. Both OK and
 * Back close through a scale animation that destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PresentFilterDialog : MonoBehaviour
{
    /// <summary>
    /// Local z of the child evolve dialog, which places it in front of this dialog's buttons.
    /// </summary>
    public const float EVOLVE_MATERIAL_FILTER_DIALOG_POSZ = -150f;

    [SerializeField]
    exSprite[] m_spriteCategoryButtonList;

    [SerializeField]
    exSprite[] m_spriteAttrButtonList;

    [SerializeField]
    exSprite m_spriteOnOffButton;

    [SerializeField]
    exSprite m_spriteOnOffLabel;

    [SerializeField]
    GameObject m_btnOK;

    [SerializeField]
    GameObject m_btnBack;

    [SerializeField]
    GameObject m_rootObj;

    [SerializeField]
    int m_beginCategoryID;

    [SerializeField]
    string m_beginFilterAttr;

    [SerializeField]
    string m_beginFilterEvolType;

    /// <summary>
    /// The category ID is 1-based. UpdateSpriteCategoryButton subtracts one to find the button.
    /// </summary>
    int m_nowCategoryID;

    List<int> m_nowFilterAttrList = new List<int>();
    List<int> m_nowFilterEvolTypeList = new List<int>();

    System.Action<bool> m_onCloseDialog;

    bool m_isActivateAll;

    private void Awake()
    {
    }

    /// <summary>
    /// A saved attribute string of "-1" selects all attributes. For the evolve types, "-1" leaves
    /// the list empty. Any other value is split on commas and parsed, so a non-numeric entry makes
    /// int.Parse throw.
    /// </summary>
    public void Initialize(System.Action<bool> onCloseDialog)
    {
        m_onCloseDialog = onCloseDialog;
        var pstatus = EL_Singleton<PlayersStatus>.GetInstance();
        // フィルタ開始前の設定値保存
        m_nowCategoryID = m_beginCategoryID = pstatus.presentFilterCategoryID;
        m_beginFilterAttr = pstatus.presentFilterAttr;
        m_beginFilterEvolType = pstatus.presentFilterEvolType;

        // フィルタリング設定の表示反映
        m_nowFilterAttrList = new List<int>();
        if (m_beginFilterAttr == "-1")
        {
            SetupAllAttrIndex();
        }
        else
        {
            string[] beginFilterAttrs = m_beginFilterAttr.Split(',');
            foreach (var attr in beginFilterAttrs)
            {
                m_nowFilterAttrList.Add(int.Parse(attr));
            }
        }

        m_nowFilterEvolTypeList = new List<int>();
        if (m_beginFilterEvolType != "-1")
        {
            string[] filterEvolTypes = m_beginFilterEvolType.Split(',');
            foreach (var evoltype in filterEvolTypes)
            {
                m_nowFilterEvolTypeList.Add(int.Parse(evoltype));
            }
        }


        UpdateSpriteAttrButton();
        UpdateSpriteCategoryButton();
    }

    private void RequestCloseAnimation()
    {
        // Collapses the root vertically over 0.3 seconds. iTween then calls
        // OnCompleteCloseAnimation by name on this object, so renaming that method stops the
        // destroy.
        iTween.ScaleTo(m_rootObj, iTween.Hash("y", 0, "islocal", true, "time", 0.3f,
            "oncompletetarget", gameObject, "oncomplete", "OnCompleteCloseAnimation"));
    }

    private void OnCompleteCloseAnimation()
    {
        Destroy(gameObject);
    }

    private void OnBackButtonPressed(EX2D_Button button)
    {
        RequestCloseAnimation();
    }

    /// <summary>
    /// The evolve string is kept only when the list holds 1 up to the enabled count of types.
    /// Otherwise it is saved as EvolType.All, meaning no filter.
    /// </summary>
    private void OnOkButtonPressed(EX2D_Button button)
    {
        // With no attribute selected, a warning dialog appears and this dialog stays open.
        if (m_nowFilterAttrList.Count <= 0)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog") );
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_FILTER_BREED_DIALOG_WARNING_TITLE"), GameString.GetString("CARD_FILTER_BREED_DIALOG_WARNING_DESCRIPTION"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                delegate (int result) { //閉じた時に呼び出されるコールバック
                });
            return;
        }
        // 指定したEvolTypeリストは保存、リストがなければ絞込み解除扱い
        var selectEvolString = ((int)PresentBoxDefine.EvolType.All).ToString();
        int evolCount = m_nowFilterEvolTypeList.Count;
        if (evolCount > 0 && evolCount <= EL_Singleton<PlayersStatus>.GetInstance().GetEnablePresentEvolCount())
        {
            var evolString = new List<string>();
            foreach (var index in m_nowFilterEvolTypeList)
            {
                evolString.Add(index.ToString());
            }
            // For example, a list of [1, 3] becomes "1,3".
            selectEvolString = string.Join(",", evolString.ToArray());
        }

        // 指定した属性リストは保存、リストがなければ絞込み解除扱い
        string selectAttrString = ((int)PresentBoxDefine.EvolType.All).ToString();
        if (m_nowFilterAttrList.Count > 0)
        {
            var attrString = new List<string>();
            foreach (var index in m_nowFilterAttrList)
            {
                attrString.Add(index.ToString());
            }
            selectAttrString = string.Join(",", attrString.ToArray());
        }

        bool isChange = false;
        // These are plain string comparisons, so the same IDs in a different order, such as "3,1"
        // against "1,3", count as a change and are saved.
        if(m_nowCategoryID != m_beginCategoryID ||
            selectAttrString != m_beginFilterAttr ||
            selectEvolString != m_beginFilterEvolType)
        {
            isChange = true;
        }

        if(isChange)
        {
            var pstatus = EL_Singleton<PlayersStatus>.GetInstance();
            pstatus.presentFilterCategoryID = m_nowCategoryID;
            pstatus.presentFilterEvolType = selectEvolString;
            pstatus.presentFilterAttr = selectAttrString;
            pstatus.SavePresentFilterSettings();
        }

        // フィルタ完了通知
        if(m_onCloseDialog != null)
        {
            // The caller learns whether settings changed before the close animation starts.
            m_onCloseDialog(isChange);
        }

        RequestCloseAnimation();
    }

    /// <summary>
    /// Leaving the Evolve category clears its type list. Re-selecting Evolve keeps the list,
    /// because the previous and new IDs are equal.
    /// </summary>
    private void OnPressCategory(EX2D_Button button)
    {
        PresentBoxDefine.Category selectCategory = (PresentBoxDefine.Category)button.ButtonID;

        // 進化素材から別カテゴリに変わった場合、進化素材をリセット
        var prevCategory = m_nowCategoryID;
        m_nowCategoryID = (int)selectCategory;
        if (prevCategory == (int)PresentBoxDefine.Category.Evolve && prevCategory != m_nowCategoryID)
        {
            m_nowFilterEvolTypeList.Clear();
        }

        UpdateSpriteCategoryButton();

        if( selectCategory == PresentBoxDefine.Category.Evolve )
        {
            // 進化素材を選択した場合、進化素材リスト表示
            GameObject activeDialog = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentEvolveMaterialFilterResizableDialog"));
            activeDialog.transform.parent = transform;
            activeDialog.transform.localPosition = new Vector3(0, 0, EVOLVE_MATERIAL_FILTER_DIALOG_POSZ);
            activeDialog.transform.localScale = Vector3.one;
            var filterDialog = activeDialog.GetComponent<PresentEvolveMaterialFilterDialog>();

            filterDialog.Initialize(this, delegate(List<int> updateList){
                
                if (updateList != null)
                {
                    // The child's working list replaces this one, so later edits go to that same
                    // instance.
                    m_nowFilterEvolTypeList = updateList;
                }
                else
                {
                    // キャンセルの時は戻す
                    m_nowCategoryID = prevCategory;
                }

                UpdateSpriteCategoryButton();
            });
        }
    }

    private void UpdateSpriteCategoryButton()
    {
        // For example, category ID 3 highlights button index 2. An ID of 0 gives -1, which matches
        // no button.
        int selectCategory = m_nowCategoryID - 1;

        // アイコン表示制御
        int imax = m_spriteCategoryButtonList.Length;
        for (int i = 0; i < imax; i++)
        {
            // ボタンのフィルタ状態取得
            bool isActiveCategory = (i == selectCategory);

            // ボタン絵柄の差し替え
            Utils.ReplaceSpriteByName(m_spriteCategoryButtonList[i], ( isActiveCategory == false) ? "2_btn_sort" : "4_btn_card_ok", false, true);
        }

        // 進化素材カテゴリ選択時、素材種別が選択されていればフィルタ済み絵柄に差し替え
        if( m_nowCategoryID == (int)PresentBoxDefine.Category.Evolve )
        {
            int evolveCount = m_nowFilterEvolTypeList.Count;
            // The Evolve button gets the "4_btn_card_ng" sprite only when a non-empty list within
            // the enabled count is active, marking that a type filter is set.
            if(evolveCount > 0 && evolveCount <= EL_Singleton<PlayersStatus>.GetInstance().GetEnablePresentEvolCount())
            {
                Utils.ReplaceSpriteByName(m_spriteCategoryButtonList[selectCategory], "4_btn_card_ng", false, true);
            }
        }
    }

    private void OnClickOnOffButton(EX2D_Button button)
    {
        if (m_isActivateAll)
        {
            SetupAllAttrIndex();
        }
        else
        {
            m_nowFilterAttrList.Clear();
        }

        UpdateSpriteAttrButton();
    }

    /// <summary>
    /// Toggles the attribute equal to the button's ID. Attribute values match sprite indexes, which
    /// UpdateSpriteAttrButton relies on.
    /// </summary>
    private void OnPressAttr(EX2D_Button button)
    {
        int selectAttr = button.ButtonID;

        int index = m_nowFilterAttrList.FindIndex(delegate (int x) { return x == button.ButtonID; });
        if (index == -1)
        {
            m_nowFilterAttrList.Add(button.ButtonID);
        }
        else
        {
            m_nowFilterAttrList.RemoveAt(index);
        }

        UpdateSpriteAttrButton();
    }

    /// <summary>
    /// Assigns a new list holding attributes 0, 1 and 2, rather than clearing the existing one.
    /// </summary>
    private void SetupAllAttrIndex()
    {
        m_nowFilterAttrList = new List<int>();
        m_nowFilterAttrList.Add(0);
        m_nowFilterAttrList.Add(1);
        m_nowFilterAttrList.Add(2);
    }

    private void UpdateSpriteAttrButton()
    {
        // アイコン表示制御
        int imax = m_spriteAttrButtonList.Length;
        for (int i = 0; i < imax; i++)
        {
            // ボタンのフィルタ状態取得
            bool isActiveCategory = m_nowFilterAttrList.Contains(i);

            // ボタン絵柄の差し替え
            Utils.ReplaceSpriteByName(m_spriteAttrButtonList[i], (isActiveCategory == false) ? "2_btn_sort" : "4_btn_card_ok", false, true);
        }

        // 絵柄差し替え
        if(m_nowFilterAttrList.Count == m_spriteAttrButtonList.Length)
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

    public void SetNowFilterEvolTypeList(List<int> list)
    {
        m_nowFilterEvolTypeList = list;
    }

    /// <summary>
    /// Returns the live list, not a copy. The child dialog copies it before editing.
    /// </summary>
    public List<int> GetNowFilterEvolTypeList()
    {
        return m_nowFilterEvolTypeList;
    }
};
