/*
 * Writes a number into a sprite-font label through a format string looked up by key.
 */
using UnityEngine;

public class SingleRaidTotalQuizNumText : MonoBehaviour {

    [SerializeField]
    private exSpriteFont m_text;

    public void SetupTotalQuizNum(int num)
    {
        // With no text component assigned, the call does nothing.
        if( m_text != null)
        {
            m_text.text = string.Format(GameString.GetString("SINGLE_RAID_TOTALQUIZ_NUM"), num );
        }
    }
}
