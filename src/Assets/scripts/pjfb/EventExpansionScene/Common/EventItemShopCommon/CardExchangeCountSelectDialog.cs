using System;
using UnityEngine;

/// <summary>
/// カード交換所で交換するカードの枚数を選ぶダイアログ
/// </summary>
public class CardExchangeCountSelectDialog : CountSelectDialogWithSlideBarBase
{
    const int DEFAULT_SELECTED_COUNT = 1;

    [SerializeField]
    protected GameObject m_IconRoot;

    [SerializeField]
    protected SysFontText m_UserPoint;

    [SerializeField]
    protected SysFontText m_CardName;

    [SerializeField]
    protected SysFontText m_MaxMana;

    [SerializeField]
    protected Renderer m_UserInfoPriceIcon;

    ItemCommonIcon m_CardIcon;

    public void Initialize(ItemCommon requestItem, string cardName, Texture2D cardTexture, Texture2D priceTexture, int userPoint, int max, int maxMana, Action<Result, int> onClose)
    {
        m_CardIcon = ((GameObject)GameObject.Instantiate(Resources.Load(EventItemShopCardExchangeContainer.ICON_PATH))).GetComponent<ItemCommonIcon>();
        m_CardIcon.transform.parent = m_IconRoot.transform;
        m_CardIcon.transform.localPosition = Vector3.zero;
        m_CardIcon.Initialize(requestItem, cardTexture);

        m_UserPoint.Text = userPoint.ToString();
        m_CardName.Text = cardName;
        m_MaxMana.Text = maxMana.ToString();
        Utils.SetRendererMainTexture(m_UserInfoPriceIcon, priceTexture);

        Initialize(DEFAULT_SELECTED_COUNT, 1, max, onClose);
    }
}
