/*
 * Shows a yes/no confirmation dialog that lists precious cards as copies of their cells.
 * SetDialogInfo fills in the header and text. When cells are given, it picks a one-row or
 * multi-row layout and enlarges the frame through AdjustScaleAndPosition, which also lowers the
 * shared m_posY; CreatePreciousIcon then places the clones left to right from m_posX/m_posY. The
 * Yes and No buttons are enabled only in the Opened state, and a press closes the dialog only in
 * Opened or Waiting.
 */
using System;
using UnityEngine;

public class PreciousCardAlertDialog : DialogBase
{
	/// <summary>
	/// Icons per row, kept as a float so the row count in SetDialogInfo is a float division that
	/// Math.Ceiling can round up.
	/// </summary>
	private const float MAX_ICON_ONE_ROW_COUNT = 5f;
	private const int ICON_HEIGHT = 90;
	private const int ICON_WIDTH = 90;
	private const int ICON_SECOND_ROW_BASE_POS_X = -180;
	private const float FRAME_HEIGHT_SCALE_ONE_ICON_LINE = 1.45f;
	private const float FRAME_HEIGHT_SCALE_TWO_ICON_LINE = 1.75f;

	[SerializeField]
	private SysFontText m_header;
	[SerializeField]
	private SysFontText m_text;
	[SerializeField]
	private Transform m_footerButtonRoot;
	[SerializeField]
	private GameObject m_buttonYes;
	[SerializeField]
	private GameObject m_buttonNo;

	[SerializeField]
	private Transform m_charaIcon;

	/// <summary>
	/// Next icon position, shared by the layout setup, AdjustScaleAndPosition and
	/// CreatePreciousIcon, which advances it per icon.
	/// </summary>
	private float m_posX;
	private float m_posY;

	#region Mono
	void Awake()
	{
		Initialize();
	}
	#endregion

	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		base.SetDialogInfo(dialogInfo);

		switch (dialogInfo.Pattern) {
		case DialogInfo.DialogPattern.PRECIOUS_CARD:
			SetDialogInfo(
				dialogInfo.Header,
				dialogInfo.Text,
				dialogInfo.preciousCells);
			break;

		default:
			// Any other pattern is not handled by this dialog, so the object is destroyed.
			Destroy(gameObject);
			break;
		}
	}

	// 貴重カードをアイコン付きで表示する販売確認ダイアログ
	public void SetDialogInfo(string _header, string _text, CardCellBase[] _preciousCells = null)
	{
		m_header.Text = _header ?? String.Empty;
		m_text.Text = _text ?? String.Empty;

		m_text.FontSize = 22;
		m_text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		m_text.FontColor = Color.white;

		int get_precious_icon_num = GetPreciousCardIconNum(_preciousCells);

		if(get_precious_icon_num > 0) {
			int icon_line_num = (int)Math.Ceiling(get_precious_icon_num / MAX_ICON_ONE_ROW_COUNT);

			// アイコン行数が一行なら表示位置を中央に寄せる
			if(icon_line_num == 1) {
				// Centres one row on x = 0: for 3 icons, m_posX = -45 * 2 = -90, giving icons at
				// -90, 0 and 90.
				int precious_icon_div_half_width = ICON_WIDTH / 2;
				m_posX = -precious_icon_div_half_width * (get_precious_icon_num - 1);
				AdjustScaleAndPosition(FRAME_HEIGHT_SCALE_ONE_ICON_LINE);
			} else {
				// Several rows start at -180, so five 90-wide icons sit at -180, -90, 0, 90 and
				// 180.
				m_posX = ICON_SECOND_ROW_BASE_POS_X;
				m_posY = ICON_HEIGHT + m_charaIcon.transform.localPosition.y;
				AdjustScaleAndPosition(FRAME_HEIGHT_SCALE_TWO_ICON_LINE);
			}
			CreatePreciousIcon(_preciousCells);
			Utils.MoveToLayer(m_charaIcon, LayerMask.NameToLayer("Dialog"));
		}
	}

	public void SetYesButtonSE(SoundManager.SE se_no) {
		if(!m_buttonYes)
			return;

		EX2D_Button buttonYes = m_buttonYes.GetComponent<EX2D_Button>();
		if(buttonYes) {
			buttonYes.ClickSoundIndex = se_no;
		}
	}

	#region PressedCallbacks
	void OnYesButtonPressed(EX2D_Button button)
	{
		if(state == (int)DialogState.Opened || state == (int)DialogState.Waiting) {
			Close((int)DialogSelect.Yes);
		}
	}

	void OnNoButtonPressed(EX2D_Button button)
	{
		if(state == (int)DialogState.Opened || state == (int)DialogState.Waiting) {
			Close((int)DialogSelect.No);
		}
	}
	#endregion

	protected override void ChangeState(int _state)
	{
		base.ChangeState(_state);

		switch (state) {
		case (int)DialogState.Opened:
			m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
			break;

		default:
			m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
			m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;	
			break;
		}
	}

	// ダイアログを開いたときに、アイコンを表示するメソッド.
	private void CreatePreciousIcon(CardCellBase[] _preciousCells)
	{
		int count = 0;
		
		for (int i = 0; i < _preciousCells.Length; i++) {
			CardCellBase preciousCell = _preciousCells[i];
			
			GameObject cloneCell = Instantiate(preciousCell.gameObject) as GameObject;
			cloneCell.transform.parent = m_charaIcon;
			cloneCell.transform.localPosition = new Vector3(this.m_posX, this.m_posY, 0);
			
			count++;
			// After every fifth icon, the position wraps to the left edge of a new row 90 lower.
			if (count % MAX_ICON_ONE_ROW_COUNT == 0) {
				m_posX = ICON_SECOND_ROW_BASE_POS_X;
				m_posY -= ICON_HEIGHT;
			}
			else {
				m_posX += ICON_WIDTH;
			}
		}
	}

	// ダイアログサイズを調整するメソッド
	private void AdjustScaleAndPosition(float scaleValue) {
		float beforeDialogFrameHeight = Frame.height;
		// Extra height added by the scale: for a frame 200 high and a scale of 1.45, moveValue =
		// 90, so the buttons drop 90, the window rises 45 and the icons move down 90.
		float moveValue = Frame.height * scaleValue - Frame.height ;
		float afterDialogFrameHeight = beforeDialogFrameHeight * scaleValue;
		// フレームの縦幅を調整
		Frame.height = afterDialogFrameHeight;
		
		// フレーム下部のボタン位置を調整
		Vector3 buttonRootPos = this.m_footerButtonRoot.localPosition;
		buttonRootPos.y -= moveValue;
		this.m_footerButtonRoot.localPosition = buttonRootPos;
		
		// ダイアログ本体の座標を調整
		Vector3 dialogPos = this.window.transform.localPosition;
		dialogPos.y += (moveValue / 2);
		this.window.transform.localPosition = dialogPos;
		
		// icon表示位置を調整
		this.m_posY -= moveValue;
	}

	// 貴重カードのアイコンの数を取得する.
	private int GetPreciousCardIconNum(CardCellBase[] _sellPreciousCells = null) {
		int result = 0;
		if(_sellPreciousCells != null && _sellPreciousCells.Length > 0)
			result = _sellPreciousCells.Length;
		
		return result;
	}
}
