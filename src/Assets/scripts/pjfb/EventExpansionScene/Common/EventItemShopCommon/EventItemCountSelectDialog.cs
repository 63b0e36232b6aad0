/*
 * Shows a quantity picker for buying an event shop item. Initialize builds the item icon under
 * m_IconRoot, fills the point and name labels, gives both price icons the same texture, then
 * passes a default count of 1, a minimum of 1 and the given max to the base slide-bar dialog. Each
 * slider change goes through UpdateCurrentValue, which lets the base update first and then
 * rewrites the total as count times unit price.
 */
using System;
using UnityEngine;

public class EventItemCountSelectDialog : CountSelectDialogWithSlideBarBase
{
    const int DEFAULT_SELECTED_COUNT = 1;

    [SerializeField]
    protected GameObject m_IconRoot;

    [SerializeField]
    protected SysFontText m_UserPoint;

    [SerializeField]
    protected SysFontText m_ItemName;

    [SerializeField]
    protected SysFontText m_CurrentTotal;

    [SerializeField]
    protected Renderer m_UserInfoPriceIcon;

    [SerializeField]
    protected Renderer m_TotalPriceIcon;

    EventItemShopData m_Data;
    EventItemIcon m_ItemIcon;

    public virtual void Initialize(EventItemShopData data, Texture2D iconTexture, int userPoint, int max, Action<Result, int> onClose)
    {
        m_Data = data;

        m_ItemIcon = ((GameObject)GameObject.Instantiate(Resources.Load(EventItemShopController.EVENT_ICON_PATH))).GetComponent<EventItemIcon>();
        m_ItemIcon.transform.parent = m_IconRoot.transform;
        m_ItemIcon.transform.localPosition = Vector3.zero;
        m_ItemIcon.Initialize(m_Data);

        m_UserPoint.Text = userPoint.ToString();
        m_ItemName.Text = m_Data.name;

        Utils.SetRendererMainTexture(m_UserInfoPriceIcon, iconTexture);
        Utils.SetRendererMainTexture(m_TotalPriceIcon, iconTexture);

        // Sets the total for the default count directly, so a price of 30 shows 30 from the start.
        RefreshCurrentTotal(DEFAULT_SELECTED_COUNT);
        Initialize(DEFAULT_SELECTED_COUNT, 1, max, onClose);
    }

    protected override void UpdateCurrentValue(float currentValue)
    {
        base.UpdateCurrentValue(currentValue);
        // The float slider value is cast to int, which drops the fraction, so 2.9 shows the total
        // for 2. m_Data must already be set by Initialize.
        RefreshCurrentTotal((int)currentValue);
    }

    void RefreshCurrentTotal(int currentValue)
    {
        // For example, a count of 3 at a price of 150 shows 450.
        m_CurrentTotal.Text = (currentValue * m_Data.price).ToString();
    }
}
