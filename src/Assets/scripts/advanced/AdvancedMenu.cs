/*
 * Menu screen that reports one choice to its caller and then destroys itself. Each button handler
 * goes through Close, which first disables the buttons and then invokes the stored callback.
 */
using UnityEngine;

public class AdvancedMenu : MonoBehaviour {
	public enum RESULT {
		BACK,
		QUIZ,
		GOOGLE,
	};

	public enum STATE {
		MAIN,
		EXIT,
	};

	[SerializeField]
	private EX2D_Button m_ButtonGoogle = null;

	private System.Action<RESULT> m_OnCompleteHandle = null;

	public void Open (System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;
		
		ChangeState(STATE.MAIN);
	}
	
	public void Close (RESULT result) {
		ChangeState(STATE.EXIT);
		
		if (m_OnCompleteHandle != null) {
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}
		
		Destroy(this.gameObject);
	}

	private void OnPressedQuiz (EX2D_Button button) {
		Close(RESULT.QUIZ);
	}

	private void OnPressedGoogle (EX2D_Button button) {
		Close(RESULT.GOOGLE);
	}

	private void OnPressedBack (EX2D_Button button) {
		Close(RESULT.BACK);
	}
	
	private void ChangeState (STATE state) {
		// Every child button is enabled only in MAIN, so after EXIT no further press is accepted.
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		if (buttons != null) {
			foreach (EX2D_Button item in buttons) {
				item.ButtonEnable = (state == STATE.MAIN);
			} 
		}
	}
}
