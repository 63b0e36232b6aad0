/*
 * A subclass that redeclares SetUp with the same logic as ButtonUIManager. The base method is not
 * virtual, so this one hides it, and the static type of the reference decides which version runs.
 */
using UnityEngine;

public class MaskButtonUIManager : ButtonUIManager
{
    void Start ()
    {
    }

    public void SetUp (cardStatusView.TYPE _type = cardStatusView.TYPE.NORMAL)
    {
        if (_type == cardStatusView.TYPE.TUTORIAL)
        {
            m_Button_close.GetComponent<EX2D_Button>().enabled = false;
            m_Button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
            m_Button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
        }
        else
        {
            m_Button_cancel.GetComponent<EX2D_Button>().enabled = false;
            m_Button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
            m_Button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
        }
    }
}
