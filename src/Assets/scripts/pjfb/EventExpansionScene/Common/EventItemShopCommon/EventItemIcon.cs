/*
 * Draws a shop item's icon in one of three ways, chosen by the item's icon type: a named sprite
 * from an atlas, a plain renderer texture, or a card icon with an overlay. Initialize stores the
 * data and calls SetItemIcon, which shows the chosen display and hides the other two.
 * SetCharaIconEnable creates the card icon and its overlay from Resources when they are needed. It
 * destroys them when a non-card type or a card without a texture is shown, so they exist only
 * while a card is on screen.
 */
using UnityEngine;

public class EventItemIcon : MonoBehaviour
{
    [SerializeField]
    exSprite m_Icon;

    [SerializeField]
    Renderer m_ItemIconRenderer;

    [SerializeField]
    GameObject m_CardIconRoot;

    EventItemShopData m_CurrentItemData;

    CardIconBase m_CharaIcon;
    CardIconAppend m_CharaIconAppend;

    public void Initialize(EventItemShopData data)
    {
        m_CurrentItemData = data;
        SetItemIcon();
    }

    void SetItemIcon()
    {
        // Null data leaves every child in whatever state it was already in.
        if (m_CurrentItemData == null)
            return;

        // Icon type values not listed here match no case and change nothing.
        switch (m_CurrentItemData.GetIconType())
        {
            case EventItemShopData.ITEM_ICON_TYPE.NORMAL:
                m_Icon.gameObject.SetActive(true);
                // The sprite name comes from the item type through Utils, and the atlas turns that
                // name into the index that SetSprite needs.
                int index = m_Icon.atlas.GetIndexByName(Utils.GetSubMissionRewardIconName(m_CurrentItemData.GetItemType()));
                m_Icon.SetSprite(m_Icon.atlas, index, false);
                m_ItemIconRenderer.gameObject.SetActive(false);
                SetCharaIconEnable(false);
                break;

            case EventItemShopData.ITEM_ICON_TYPE.OTHER:
                // An OTHER item with no texture ends up showing no icon at all.
                if (m_CurrentItemData.iconTexture == null)
                {
                    m_ItemIconRenderer.gameObject.SetActive(false);
                }
                else
                {
                    m_ItemIconRenderer.gameObject.SetActive(true);
                    Utils.SetRendererMainTexture(m_ItemIconRenderer, m_CurrentItemData.iconTexture);
                }

                m_Icon.gameObject.SetActive(false);
                SetCharaIconEnable(false);
                break;

            case EventItemShopData.ITEM_ICON_TYPE.CARD:
                m_Icon.gameObject.SetActive(false);
                m_ItemIconRenderer.gameObject.SetActive(false);
                // A CARD item with no texture also shows nothing: the card icon is destroyed and
                // its root is hidden.
                if (m_CurrentItemData.iconTexture == null)
                {
                    SetCharaIconEnable(false);
                }
                else
                {
                    // This call must come before the setup below, because it is what creates
                    // m_CharaIcon and m_CharaIconAppend.
                    SetCharaIconEnable(true);

                    var setupStep = new SetupInfo(m_CurrentItemData.product.cardData);
                    m_CharaIcon.SetupCardIconParam(setupStep, m_CurrentItemData.iconTexture);

                    var param = new CardIconAppend.OptionParam();
                    param.isRarityIconEnabled = true;
                    param.isManaPlusEnabled = true;
                    param.manaPlus = m_CurrentItemData.product.plus;
                    param.manaPlusLimit = m_CurrentItemData.product.limitPlus;
                    // Rarity and element are read from the SetupInfo built from the card data, so
                    // the overlay matches the card icon.
                    m_CharaIconAppend.SetupOption(param, setupStep.rarity, setupStep.elem);
                }
                break;
        }
    }

    void SetCharaIconEnable(bool isEnable)
    {
        if (isEnable)
        {
            if (m_CharaIcon == null)
            {
                // Both objects are created only if missing, so later card items reuse the same
                // instances.
                m_CharaIcon = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
                m_CharaIcon.transform.parent = m_CardIconRoot.transform;
                m_CharaIcon.transform.localPosition = Vector3.zero;
            }
            if (m_CharaIconAppend == null)
            {
                m_CharaIconAppend = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
                // The overlay is a child of the card icon, offset by -1 on z from it.
                m_CharaIconAppend.transform.parent = m_CharaIcon.transform;
                m_CharaIconAppend.transform.localPosition = new Vector3(0, 0, -1);
            }
            // The layer is set on every enable so that newly created children also go on the
            // "Dialog" layer.
            Utils.SetLayerChildren(m_CardIconRoot, "Dialog");
        }
        else
        {
            // Both references are cleared, so the next enable creates fresh objects.
            if (m_CharaIcon != null)
            {
                Destroy(m_CharaIcon.gameObject);
                m_CharaIcon = null;
            }
            if (m_CharaIconAppend != null)
            {
                Destroy(m_CharaIconAppend.gameObject);
                m_CharaIconAppend = null;
            }
        }

        m_CardIconRoot.SetActive(isEnable);
    }
}
