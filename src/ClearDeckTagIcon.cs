/*
 * Sets the assigned sprite to the name ClearDeckData.ICON_SPRITE_NAME holds for a tag type. It
 * hides the whole object instead when no sprite is wired or the tag is past the table.
 */
using UnityEngine;

public class ClearDeckTagIcon : MonoBehaviour
{
    [SerializeField] private exSprite m_iconSprite;

    public void SetupIcon(ClearDeckData.TAG_TYPE tagType)
    {
        if (m_iconSprite == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if ((int)tagType >= ClearDeckData.ICON_SPRITE_NAME.Length)
        {
            gameObject.SetActive(false);
            return;
        }
        
        Utils.ReplaceSpriteByName(m_iconSprite, ClearDeckData.ICON_SPRITE_NAME[(int)tagType], false, true);
    }
}
