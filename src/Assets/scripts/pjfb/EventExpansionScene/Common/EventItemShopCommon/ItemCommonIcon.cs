using UnityEngine;

/// <summary>
/// 報酬などのアイテム(ItemCommon)のアイコン。カードならカードアイコン、それ以外は画像を出す
/// </summary>
public class ItemCommonIcon : MonoBehaviour
{
    [SerializeField]
    Renderer m_ItemIconRenderer;

    [SerializeField]
    GameObject m_CardIconRoot;

    CardIconBase m_CharaIcon;
    CardIconAppend m_CharaIconAppend;

    public void Initialize(ItemCommon item, Texture2D texture)
    {
        bool isCard = (item != null && item.type == (int)Consts.PRESENT_TYPE.CARD && item.cardData != null);
        m_CardIconRoot.SetActive(isCard);
        m_ItemIconRenderer.gameObject.SetActive(!isCard && texture != null);
        if (!isCard)
        {
            if (texture != null)
            {
                Utils.SetRendererMainTexture(m_ItemIconRenderer, texture);
            }
            return;
        }

        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = m_CardIconRoot.transform;
            m_CharaIcon.transform.localPosition = Vector3.zero;
            m_CharaIconAppend = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            m_CharaIconAppend.transform.parent = m_CharaIcon.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 0, -1);
        }

        var setupInfo = new SetupInfo(item.cardData);
        m_CharaIcon.SetupCardIconParam(setupInfo, texture);

        var param = new CardIconAppend.OptionParam();
        param.isRarityIconEnabled = true;
        param.isManaPlusEnabled = true;
        param.manaPlus = item.plus;
        param.manaPlusLimit = item.limitPlus;
        m_CharaIconAppend.SetupOption(param, setupInfo.rarity, setupInfo.elem);
    }
}
