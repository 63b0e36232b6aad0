/*
 * Shows a result panel with a text and a grid of reward icons, then slides it in and passes a
 * button press on as OnPressed. Setup must run first, since it builds the icons and locks input.
 * Open then slides the panel from y -1000 up to 0 over 0.6 seconds, and a press reaches OnPressed
 * only once that wait has ended.
 */
using System;
using System.Collections;
using UnityEngine;

public class WizQuizResultDialog : MonoBehaviour {
	//===========================================================
	// < x > members

	private const float START_X = -130.0f;
	private const float START_Y = 0.0f;
	private const float OFFSET_X = 90.0f;
	private const float OFFSET_Y = -90.0f;
	private const int COLUMN_MAX = 4;
	private const int DISPLAY_MAX = 12;

	public class Description {
		public string text;
		public WizQuizData.CorrectRewards[] rewards;
		public int correctCount;
		public WizQuizTimeGauge timeGauge;
	}
	/// <summary>
	/// Starts with an empty handler so OnPressed() can be raised with no null check when nobody has
	/// subscribed.
	/// </summary>
	public event Action OnPressed = () =>  {};

	[SerializeField] private SysFontText m_text;
	[SerializeField] private GameObject m_window;
	[SerializeField] private GameObject m_iconRoot;

	private bool inputEnable = false;
	
	//===========================================================
	// < x > methods

	public void Setup(Description description) {
		m_text.Text = description.text ?? string.Empty;

		SetupRewards(description.rewards, description.correctCount);

		inputEnable = false;
	}
	private void SetupRewards(WizQuizData.CorrectRewards[] correctRewards, int correctCount) {
		if(correctRewards == null) {
			return;
		}
		UnityEngine.Object prefab = Resources.Load("Prefabs/LoginQuiz/WizQuizRewardIcon");
		int i = 0;
		foreach(WizQuizData.CorrectRewards correct in correctRewards) {
			// A tier counts as obtained once its required count is reached: a tier needing 3 is
			// obtained with 5 correct answers, and a tier needing 6 is not.
			bool isGet = (correct.correctCount <= correctCount);
			foreach(WizQuizData.Reward reward in correct.rewards) {
				// Caps the grid at 12 icons across all tiers; the break leaves only the inner
				// loop, but every later tier then breaks at once.
				if(DISPLAY_MAX <= i) {
					break;
				}
				GameObject obj = GameObject.Instantiate(prefab)as GameObject;
				obj.transform.parent = m_iconRoot.transform;
				// Columns are 90 units apart from x -130 and rows 90 units down from y 0, so for i
				// = 5 the column is 1 and the row is 1, giving (-40, -90).
				obj.transform.localPosition = new Vector3(START_X + OFFSET_X * (i % COLUMN_MAX), START_Y + OFFSET_Y * (i / COLUMN_MAX), -1.0f);
				obj.transform.localScale = Vector3.one;

				WizQuizRewardIcon icon = obj.GetComponent<WizQuizRewardIcon>();
				icon.Setup(reward, correct.correctCount, isGet);

				++i;
			}
		}
	}

	public IEnumerator Open() {
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);

		transform.localPosition = new Vector3(0.0f, -1000.0f, 0.0f);
		iTween.MoveTo(gameObject, iTween.Hash("y", 0.0f, "time", 0.6f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(0.6f);

		inputEnable = true;
	}

	private void OnButtonPressed(EX2D_Button button) {
		if(inputEnable == false) {
			return;
		}
		OnPressed();
	}
}
