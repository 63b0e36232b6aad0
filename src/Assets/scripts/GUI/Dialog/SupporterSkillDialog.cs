/*
 * Dialog that shows a header and text from DialogInfo. Its OK and close handlers close it with a
 * yes or no result, but only while the state equals STATE_WAIT, so presses in any other state are
 * ignored.
 */
using UnityEngine;

/// <summary>
/// サポーターのスキル名と説明を表示して、発動するか確認するダイアログ.
/// </summary>
public class SupporterSkillDialog : DialogBase {
	/// <summary>ダイアログの状態(DialogBase.stateの値)</summary>
	protected static class STATE {
		/// <summary>
		/// These names alias the DialogBase constants, so comparisons with state use the base
		/// values.
		/// </summary>
		public const int CLOSE	= STATE_CLOSE;
		public const int READ	= STATE_WAIT;
	}

	/// <summary>ダイアログを閉じた時の結果</summary>
	protected enum ResultType {
		CANCEL	= DialogManager.RESULT_NO,
		OK		= DialogManager.RESULT_YES,
	}

	[SerializeField] protected EX2D_Button m_buttonOK = null;
	[SerializeField] private SysFontText m_headerText = null;
	[SerializeField] private SysFontText m_text = null;

	public override void SetDialogInfo(DialogInfo dialogInfo) {
		m_headerText.Text = dialogInfo.Header;
		m_text.Text = dialogInfo.Text;
	}

	// ダイアログが開ききるまでボタン無効
	protected virtual void OnOKButtonPressed(EX2D_Button button) {
		if (state == STATE.READ) {
			Close((int)ResultType.OK);
		}
	}

	protected virtual void OnCloseButtonPressed(EX2D_Button button) {
		if (state == STATE.READ) {
			Close((int)ResultType.CANCEL);
		}
	}
}
