using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 図鑑アイテムの台座 (3列で並べたアイテムと、そのタッチ).
/// </summary>
public class CollectionItemRack : MonoBehaviour
{
    #region Const
    private const int
        ITEM_COLUMN = 3;

    private const float
        TIME_GET_ANIMATION = 0.7f;
    #endregion
    #region 変数
    readonly Vector2
        POS_ITEM_LEFTTOP = new Vector2(-120, 200),
        POS_ITEM_MARGIN = new Vector2(120, 120);

    List<CollectionItemData> m_itemDataList;

    List<EX2D_Button> m_itemButtons = new List<EX2D_Button>();
    #endregion

    #region 通常メソッド
    /// <summary>
    /// 図鑑アイテムを並べる (テクスチャは取得済みのもの)
    /// </summary>
    public void SetItemList(List<CollectionItemData> items)
    {
        m_itemDataList = items;

        for (int i = 0; i < items.Count; ++i)
        {
            GameObject itemObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Collection/CollectionItem"));
            itemObj.name = "CollectionItem";
            itemObj.transform.parent = transform;
            itemObj.transform.localPosition = new Vector3(
                POS_ITEM_LEFTTOP.x + POS_ITEM_MARGIN.x * (i % ITEM_COLUMN),
                POS_ITEM_LEFTTOP.y - POS_ITEM_MARGIN.y * (i / ITEM_COLUMN),
                0);
            itemObj.transform.localScale = Vector3.one;

            if (items[i].imageTexture != null)
            {
                itemObj.GetComponent<MeshRenderer>().material.mainTexture = items[i].imageTexture;
            }

            EX2D_Button button = itemObj.GetComponent<EX2D_Button>();
            button.ButtonID = i;
            button.CallBackClass = gameObject;
            button.MethodToInvoke = "OnPressedItem";
            m_itemButtons.Add(button);
        }
    }

    /// <summary>
    /// 図鑑アイテムのタッチの有効/無効
    /// </summary>
    public void ChangeEnableItemButtons(bool isEnable)
    {
        for (int i = 0; i < m_itemButtons.Count; ++i)
        {
            m_itemButtons[i].ButtonEnable = isEnable;
        }
    }

    /// <summary>
    /// 新しく獲得したアイテムの演出
    /// </summary>
    public void PlayGetAnimation(int index)
    {
        if (index < 0 || index >= m_itemButtons.Count)
        {
            return;
        }

        GameObject itemObj = m_itemButtons[index].gameObject;
        itemObj.transform.localScale = Vector3.zero;
        iTween.ScaleTo(itemObj, iTween.Hash("scale", Vector3.one, "time", TIME_GET_ANIMATION, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
    }

    /// <summary>
    /// 図鑑アイテムをタッチしたら、名前と説明 (未獲得ならヒント) を出す
    /// </summary>
    void OnPressedItem(EX2D_Button button)
    {
        CollectionItemData item = m_itemDataList[button.ButtonID];
        bool isOpened = item.state != (int)CollectionItemData.STATE.NONE;

        ChangeEnableItemButtons(false);
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager dialogManager = DialogManager.GetInstance();
        dialogManager.SetDialogInfo(DialogManager.DIALOG_TYPE.OK, isOpened ? item.name : string.Empty, isOpened ? item.text : item.hint);
        dialogManager.SetAutoDestroy(true);
        dialogManager.SetOnCloseCompleteDelegate((int result) =>
        {
            ChangeEnableItemButtons(true);
        });
    }
    #endregion
}
