/*
 * Buff icon that pulses its sprite and turn counter and shows the turns left, or nothing when
 * turns are hidden or unknown.
 */
using UnityEngine;

public class RaidBuffIcon : MonoBehaviour
{
    [SerializeField]
    private exSprite m_icon;

    [SerializeField]
    private exSpriteFont m_turnText;

    private bool m_isShowTurn = true;

    void Start()
    {
        // Both tweens loop forever: the icon's alpha ping-pongs toward 0.5 over one second, and
        // the value running from 1.0 to 0.5 feeds UpdateTurnAlpha on this object.
        iTween.ColorTo(m_icon.gameObject, iTween.Hash("a", 0.5f, "time", 1.0f, "looptype", iTween.LoopType.pingPong));
        iTween.ValueTo(m_turnText.gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0.5f, 
            "time", 1.0f,
            "looptype", iTween.LoopType.pingPong,
            "onupdate", "UpdateTurnAlpha",
            "onupdatetarget", this.gameObject));
    }

    public void Initialize(bool _isShowTurn)
    {
        m_isShowTurn = _isShowTurn;
    }

    public void SetIcon(string _name)
    {
        m_icon.SetSprite(m_icon.atlas, m_icon.atlas.GetIndexByName(_name));
    }

    public void SetTurn(int _rest)
    {
        if( !m_isShowTurn )
        {
            m_turnText.text = string.Empty;
            return;
        }

        // A value of -1 means there is no turn count, so the text is cleared, while
        // Initialize(false) clears it for every value.
        if (_rest == -1)
        {
            m_turnText.text = string.Empty;
        }
        else
        {
            m_turnText.text = _rest.ToString();
        }
    }

    private void UpdateTurnAlpha(float value)
    {
        // Only alpha changes, and both gradient colors keep their RGB.
        m_turnText.topColor = new Color(m_turnText.topColor.r, m_turnText.topColor.g, m_turnText.topColor.b, value);
        m_turnText.botColor = new Color(m_turnText.botColor.r, m_turnText.botColor.g, m_turnText.botColor.b, value);
    }
}
