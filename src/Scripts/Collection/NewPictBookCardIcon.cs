using UnityEngine;

/// <summary>
/// ページ付きの図鑑(NewPictBookCardList)のアイコン
/// </summary>
public class NewPictBookCardIcon : PictBookCardIcon
{
    private int m_page;

    public void SetCard(int collectID, int page, int cardId, Texture2D tex, int attr, int subAttr, bool isMaterial, Consts.RARITY rarity)
    {
        m_page = page;
        setCard(collectID, cardId, tex, attr, subAttr, isMaterial, rarity);
    }

    public void SetUnknownCard(int collectID)
    {
        setUnknownCard(collectID);
    }

    public void SetViewStatus(System.Action<int, int> onView)
    {
        setViewStatus(cardID => onView(m_page, cardID));
    }

    public void SetTouchAction(System.Action<NewPictBookCardIcon> onPressed, System.Action<NewPictBookCardIcon> onReleased, System.Func<bool> isPressed)
    {
        setTouchAction(icon => onPressed(this), icon => onReleased(this), isPressed);
    }
}
