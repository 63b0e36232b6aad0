/*
 * Shows a modal reward dialog with a dimming mask, a title and text, either an OK button or Yes
 * and No buttons, an optional time gauge and a grid of reward icons. Setup fills all of these and
 * locks input. Open fades the mask in and unfolds the window over 0.3 seconds, then enables input,
 * so a press raises OnPressed with a Result. Close locks input, reverses both effects and destroys
 * the dialog's GameObject, so each instance is shown once only.
 */
using System;
using System.Collections;
using UnityEngine;

public class WizQuizRewardDialog : MonoBehaviour {
	/// <summary>
	/// The order matters because OnButtonPressed casts the button ID straight to this enum: ID 0
	/// means OK, 1 means YES and 2 means NO.
	/// </summary>
	public enum Result {
		OK,
		YES,
		NO,
	}
	public enum Type {
		OK,
		YESNO,
	}
	public class Description {
		public Type type;
		public string text;
		public string title;
		public WizQuizData.CorrectRewards[] rewards;
		public int correctCount;
		public WizQuizTimeGauge timeGauge;
		public string layer;
	}

	private const float START_X = -130.0f;
	private const float START_Y = 0.0f;
	private const float OFFSET_X = 90.0f;
	private const float OFFSET_Y = -90.0f;
	private const int COLUMN_MAX = 4;
	private const int DISPLAY_MAX = 12;
	private const float MASK_ALPHA = 0.5019608f;		// 128/255

	public event Action<Result> OnPressed = (Result a) => {};

	[SerializeField] private exSprite m_mask;
	[SerializeField] private GameObject m_window;
	[SerializeField] private SysFontText m_text;
	[SerializeField] private EX2D_Button m_okButton;
	[SerializeField] private EX2D_Button m_yesButton;
	[SerializeField] private EX2D_Button m_noButton;
	[SerializeField] private GameObject m_iconRoot;
	[SerializeField] private WizQuizTimeGauge m_timeGauge;
	[SerializeField] private exSpriteBorder m_timeGaugeBG;
	[SerializeField] private SysFontText m_title;

	private bool inputEnable = false;
	
	public void Awake() {
	}
	public void Setup(Description description) {

		// レイヤ書換
		if(string.IsNullOrEmpty(description.layer) == false) {
			Utils.SetLayerChildren(gameObject, description.layer);
		}

		// ゲージ
		if(description.timeGauge != null) {
			// When a gauge is given, this dialog's gauge captures it and copies its remaining time
			// every frame; with no gauge, the gauge background is hidden.
			m_timeGaugeBG.gameObject.SetActive(true);
			m_timeGauge.Setup(description.timeGauge);
		} else {
			m_timeGaugeBG.gameObject.SetActive(false);
		}

		// ボタン
		m_okButton.gameObject.SetActive(description.type == Type.OK);
		// Type.OK shows only the OK button, and Type.YESNO shows only Yes and No.
		m_yesButton.gameObject.SetActive(description.type == Type.YESNO);
		m_noButton.gameObject.SetActive(description.type == Type.YESNO);

		m_title.Text = description.title ?? string.Empty;
		m_text.Text = description.text ?? string.Empty;

		SetupRewards(description.rewards, description.correctCount);

		inputEnable = false;
	}
	public IEnumerator Open() {
		m_mask.color = Color.clear;
		m_mask.Commit();
		// iTween calls UpdateFadeMask by name with each interpolated alpha, fading the mask from
		// clear to about half opacity.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", MASK_ALPHA, "time", 0.3f, "onupdate", "UpdateFadeMask", "easetype", iTween.EaseType.linear));

		// The window starts with zero height and grows to full height while the mask fades in.
		m_window.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		iTween.ScaleTo(m_window, iTween.Hash("y", 1.0f, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(0.3f);

		inputEnable = true;
	}
	public IEnumerator Close() {
		// Input is locked first, so a press during the closing animation raises nothing.
		inputEnable = false;

		iTween.ValueTo(gameObject, iTween.Hash("from", MASK_ALPHA, "to", 0, "time", 0.3f, "onupdate", "UpdateFadeMask", "easetype", iTween.EaseType.linear));

		m_window.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(0.3f);
		Destroy(gameObject);
	}

	private void SetupRewards(WizQuizData.CorrectRewards[] correctRewards, int correctCount) {
		if(correctRewards == null) {
			return;
		}
		UnityEngine.Object prefab = Resources.Load("Prefabs/LoginQuiz/WizQuizRewardIcon");
		int i = 0;
		foreach(WizQuizData.CorrectRewards correct in correctRewards) {
			bool isGet = (correct.correctCount <= correctCount);
			foreach(WizQuizData.Reward reward in correct.rewards) {
				if(DISPLAY_MAX <= i) {
					break;
				}
				GameObject obj = GameObject.Instantiate(prefab)as GameObject;
				obj.transform.parent = m_iconRoot.transform;
				obj.transform.localPosition = new Vector3(START_X + OFFSET_X * (i % COLUMN_MAX), START_Y + OFFSET_Y * (i / COLUMN_MAX), -1.0f);
				obj.transform.localScale = Vector3.one;

				WizQuizRewardIcon icon = obj.GetComponent<WizQuizRewardIcon>();
				icon.Setup(reward, correct.correctCount, isGet);

				++i;
			}
		}
	}

	private void OnButtonPressed(EX2D_Button button) {
		if(inputEnable == false) {
			return;
		}
		OnPressed((Result)button.ButtonID);
	}

	/// <summary>
	/// Keeps the mask's colour, changes only its alpha, and then Commit applies the change to the
	/// sprite.
	/// </summary>
	private void UpdateFadeMask(float alpha) {
		Color color = m_mask.color;
		color.a = alpha;
		m_mask.color = color;
		m_mask.Commit();
	}
}
