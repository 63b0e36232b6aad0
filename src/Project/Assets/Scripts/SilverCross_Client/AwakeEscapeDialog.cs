/*
 * Shows a dialog with a header, body text and a card icon built from the card in the dialog info.
 * SetDialogInfo fills the texts, places a new card icon under the icon root and sets it up. The OK
 * button closes with a yes result and the close button with a no result, each only in the waiting
 * state, and ChangeState enables OK only in that state.
 */
using UnityEngine;

public class AwakeEscapeDialog : DialogBase {

    [SerializeField] private EX2D_Button m_buttonOK;
    [SerializeField] private SysFontText m_headerText;
	[SerializeField] private SysFontText m_text;

	[SerializeField] private EX2D_Button m_closeButton;
    [SerializeField] private GameObject m_iconRoot;

    public override void SetDialogInfo(DialogInfo dialogInfo) {
		base.SetDialogInfo( dialogInfo );

        m_headerText.FontSize = 22;
        m_headerText.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
        m_headerText.FontColor = Color.white;

        window.SetActive (false);

		// An empty header or text leaves whatever the label already shows.
		if (!string.IsNullOrEmpty (dialogInfo.Header)) {
			m_headerText.Text = dialogInfo.Header;
		}
		
		if (!string.IsNullOrEmpty (dialogInfo.Text)) {
			m_text.Text = dialogInfo.Text;
        }

        GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon")) as GameObject;
        // The icon is parented first, then given the root's layer, then reset to the root's origin
        // at unit scale.
        obj.transform.parent = m_iconRoot.transform;
        Utils.SetLayerChildren(obj, m_iconRoot.layer);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        SetupInfo info = new SetupInfo(dialogInfo.card.param);
        // For a card that reports inverse attributes, the icon shows the card's current attribute
        // and sub-attribute instead of those in its param.
        if(dialogInfo.card.IsInverseAttr()) {
            info.elem = dialogInfo.card.GetAttr();
            info.subElem = dialogInfo.card.GetSubAttr();
        }
        CardIconBase icon = obj.GetComponent<CardIconBase>();
        icon.SetupCardIconParam(info, dialogInfo.card.param.smallTexture);
    }

    private void OnOKButtonPressed(EX2D_Button button) {
		// Presses outside the waiting state are ignored.
		if (state == STATE_WAIT) {
			Close( DialogManager.RESULT_YES );
		}
	}

	private void OnCloseButtonPressed(EX2D_Button button) {
		if (state == STATE_WAIT) {
			Close( DialogManager.RESULT_NO );
		}
	}

    /// <summary>
    /// オーバーライド用ステートチェンジ動作
    /// </summary>
    protected override void ChangeState(int _state){
        base.ChangeState(_state);

        switch (state)
        {
            case STATE_WAIT:
                m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
                break;
            default:
                m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
                break;
        }
    }
}
