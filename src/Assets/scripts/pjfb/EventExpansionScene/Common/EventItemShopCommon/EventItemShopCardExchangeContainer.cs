/*
 * Extends the shop row for exchange items by also showing an icon of the requested item under
 * m_requestIconRoot. RefreshData destroys the previous requested icon before calling the base
 * method, because the base RefreshData calls the overridden UpdateItemInfo, which builds a new
 * one. SetButtonEnable also toggles the button found on the request icon root, together with the
 * base buttons.
 */
using UnityEngine;

public class EventItemShopCardExchangeContainer : EventItemShopContainer
{
    public static readonly string ICON_PATH = "Prefabs/Event/Common/ItemCommonIcon";

    [SerializeField]
    GameObject m_requestIconRoot;

    ItemCommonIcon m_requestItemIcon;

    EX2D_Button m_cardIconButton;

    /// <summary>
    /// itemDataの更新
    /// </summary>
    /// <param name="data"></param>
    public override void RefreshData(EventItemShopData data, Texture2D priceTexture)
    {
        if (m_requestItemIcon != null)
        {
            Destroy(m_requestItemIcon.gameObject);
            m_requestItemIcon = null;
        }
        base.RefreshData(data, priceTexture);
    }

    public override void UpdateItemInfo()
    {
        base.UpdateItemInfo();

        // Created after the base display update, from ICON_PATH, using the item's requested
        // product and its texture.
        m_requestItemIcon = ((GameObject)(GameObject.Instantiate(Resources.Load(ICON_PATH)))).GetComponent<ItemCommonIcon>();
        m_requestItemIcon.transform.parent = m_requestIconRoot.transform;
        m_requestItemIcon.transform.localPosition = Vector3.zero;
        m_requestItemIcon.transform.localScale = Vector3.one;
        m_requestItemIcon.Initialize(m_CurrentItemData.requestProduct, m_CurrentItemData.requestProductTexture);
        Utils.SetLayerChildren(m_requestItemIcon.gameObject, "CustomUI");
        m_cardIconButton = m_requestIconRoot.GetComponent<EX2D_Button>();
    }

    public override void SetButtonEnable(bool isEnable)
    {
        // Looked up here as well because base.UpdateItemInfo ends in SetSoldOut, which calls this
        // method before UpdateItemInfo caches the button. The button may also be absent, in which
        // case only the base buttons change.
        if(m_cardIconButton == null)
            m_cardIconButton = m_requestIconRoot.GetComponent<EX2D_Button>();
        if (m_cardIconButton != null)
        {
            m_cardIconButton.ButtonEnable = isEnable;
        }
        base.SetButtonEnable(isEnable);
    }

    void OnPressedPointIcon()
    {
        if (m_OnPressedCardIcon != null)
        {
            // The handler receives a new data object that carries only the current item's
            // description and default values for everything else.
            var dummyData = new EventItemShopData();
            dummyData.description = m_CurrentItemData.description;
            m_OnPressedCardIcon(dummyData);
        }
    }
}
