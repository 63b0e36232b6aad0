/*
 * Displays one shop row: its icon, name, price, remaining stock, deadline and sold-out state. It
 * forwards icon and purchase presses to callbacks. SetupInfo only stores the data, price texture
 * and callbacks; UpdateItemInfo builds the display. RefreshData swaps in new data, destroys the
 * old icon and rebuilds. UpdateItemInfo ends with SetSoldOut, which turns both buttons off for
 * sold-out items. Subclasses hook in through the virtual RefreshData, UpdateItemInfo and
 * SetButtonEnable.
 */
using System;
using UnityEngine;

public class EventItemShopContainer : MonoBehaviour
{
    [SerializeField]
    EX2D_Button m_PurchaseButton;

    [SerializeField]
    SysFontText m_ItemName;

    [SerializeField]
    SysFontText m_Stock;

    [SerializeField]
    SysFontText m_Price;

    [SerializeField]
    SysFontText m_LimitText;

    [SerializeField]
    Renderer m_PriceLabelRenderer;

    [SerializeField]
    EX2D_Button m_IconRoot;

    [SerializeField]
    GameObject m_Soldout;

    [SerializeField]
    GameObject m_LimitRoot;

    [SerializeField]
    GameObject m_StockRoot;

    protected EventItemShopData m_CurrentItemData;

    EventItemIcon m_ItemIcon;

    protected Action<EventItemShopData> m_OnPressedCardIcon;
    Action<EventItemShopData> m_OnPressedPurchase;
    Texture2D m_PriceTexture;

    /// <summary>
    /// Nothing is shown until UpdateItemInfo or RefreshData runs after this.
    /// </summary>
    public void SetupInfo(EventItemShopData data, Texture2D priceTexture, Action<EventItemShopData> onPressedPurchase, Action<EventItemShopData> onPressedCardIcon)
    {
        m_CurrentItemData = data;
        m_OnPressedPurchase = onPressedPurchase;
        m_OnPressedCardIcon = onPressedCardIcon;
        m_PriceTexture = priceTexture;
    }

    /// <summary>
    /// itemDataの更新
    /// </summary>
    /// <param name="data"></param>
    public virtual void RefreshData(EventItemShopData data, Texture2D priceTexture)
    {
        m_CurrentItemData = data;
        m_PriceTexture = priceTexture;
        // RefreshData is the path that removes the previous icon, so a reused row holds a single
        // item icon.
        if (m_ItemIcon != null)
        {
            Destroy(m_ItemIcon.gameObject);
            m_ItemIcon = null;
        }
        UpdateItemInfo();
    }

    /// <summary>
    /// itemDataから表示を更新する
    /// </summary>
    public virtual void UpdateItemInfo()
    {
        // Creates the icon prefab as a child of the icon button and puts it on the "CustomUI"
        // layer.
        m_ItemIcon = ((GameObject)(GameObject.Instantiate(Resources.Load(EventItemShopController.EVENT_ICON_PATH)))).GetComponent<EventItemIcon>();
        m_ItemIcon.transform.parent = m_IconRoot.transform;
        m_ItemIcon.transform.localPosition = Vector3.zero;
        m_ItemIcon.Initialize(m_CurrentItemData);
        Utils.SetLayerChildren(m_ItemIcon.gameObject, "CustomUI");

        // The price label is optional. A null price texture hides it instead of showing a stale
        // image.
        if (m_PriceLabelRenderer != null)
        {
            if (m_PriceTexture != null)
            {
                m_PriceLabelRenderer.gameObject.SetActive(true);
                Utils.SetRendererMainTexture(m_PriceLabelRenderer, m_PriceTexture);
            }
            else
            {
                m_PriceLabelRenderer.gameObject.SetActive(false);
            }
        }

        // A limit of 0 hides the stock counter, and so does a sold-out item. Otherwise the counter
        // shows what is left: a limit of 5 with 2 bought shows 3.
        if (m_CurrentItemData.IsSoldOut() || m_CurrentItemData.limit == 0)
        {
            m_StockRoot.SetActive(false);
        }
        else
        {
            m_StockRoot.SetActive(true);
            m_Stock.Text = (m_CurrentItemData.limit - m_CurrentItemData.purchasedCount).ToString();
        }

        if (m_Price != null)
        {
            m_Price.Text = m_CurrentItemData.price.ToString();
        }
        m_ItemName.Text = m_CurrentItemData.name;

        // The deadline row is handled only when both of its fields are assigned, and it appears
        // only when limitDate is non-empty. The text is shown as given.
        if (m_LimitRoot != null && m_LimitText != null)
        {
            if (!string.IsNullOrEmpty(m_CurrentItemData.limitDate))
            {
                m_LimitRoot.SetActive(true);
                m_LimitText.Text = m_CurrentItemData.limitDate;
            }
            else
            {
                m_LimitRoot.SetActive(false);
            }
        }
        // Sold-out state is applied last and disables both buttons through the virtual
        // SetButtonEnable.
        SetSoldOut(m_CurrentItemData.IsSoldOut());
    }

    /// <summary>
    /// Both press handlers pass the current data, and they do nothing when no callback was
    /// supplied.
    /// </summary>
    void OnPressedIcon()
    {
        if (m_OnPressedCardIcon != null)
        {
            m_OnPressedCardIcon(m_CurrentItemData);
        }
    }

    void OnPressedPurchase()
    {
        if (m_OnPressedPurchase != null)
        {
            m_OnPressedPurchase(m_CurrentItemData);
        }
    }

    void SetSoldOut(bool isSoldOut)
    {
        SetButtonEnable(!isSoldOut);
        m_Soldout.SetActive(isSoldOut);
    }

    public virtual void SetButtonEnable(bool isEnable)
    {
        m_PurchaseButton.ButtonEnable = isEnable;
        m_IconRoot.ButtonEnable = isEnable;
    }

    /// <summary>
    /// Returns 0 when no data has been set.
    /// </summary>
    public int GetId()
    {
        if (m_CurrentItemData == null)
            return 0;

        return m_CurrentItemData.id;
    }

    /// <summary>
    /// Returns null when the icon button is unassigned.
    /// </summary>
    public Transform GetIconRootTransform()
    {
        if (m_IconRoot == null)
            return null;

        return m_IconRoot.transform;
    }
}
