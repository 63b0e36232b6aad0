using UnityEngine;

/// <summary>
/// タイトル・説明文・スクロールする中身を持つダイアログ
/// </summary>
public class ScrollViewDialog : MonoBehaviour
{
	public enum BUTTON_TYPE
	{
		CLOSE,		// 戻るボタンのみ
		OK,
		YES_NO,
	}

	protected const float OPEN_TIME = 0.3f;
	protected const float CLOSE_TIME = 0.2f;

	[SerializeField] protected GameObject window;
	[SerializeField] protected GameObject titleRoot;
	[SerializeField] protected SysFontText title;
	[SerializeField] protected GameObject descriptionRoot;
	[SerializeField] protected SysFontText description;
	[SerializeField] protected VerticalScrollList scrollList;
	[SerializeField] protected GameObject swipeRoot;
	[SerializeField] protected EX2D_Button backButton;
	[SerializeField] protected EX2D_Button okButton;
	[SerializeField] protected EX2D_Button yesButton;
	[SerializeField] protected EX2D_Button noButton;

	protected bool m_isTweening;
	protected System.Action m_onCompleteDelegate;		// 破棄時に呼ばれる
	private System.Action m_onClose;					// 閉じ終わった時に呼ばれる
	private System.Action<int> m_onButton;				// ボタンの結果 (DialogManager.RESULT_*)
	private bool m_isDestroyOnClose = true;
	private BUTTON_TYPE m_buttonType = BUTTON_TYPE.CLOSE;

	/// <summary>
	/// 初期化（contents はスクロールする中身）
	/// </summary>
	public void Initialize(string titleText, string descriptionText, GameObject contents, System.Action onClose = null, System.Action onComplete = null, bool isDestroyOnClose = true)
	{
		m_onClose = onClose;
		if (onComplete != null)
		{
			m_onCompleteDelegate = onComplete;
		}
		m_isDestroyOnClose = isDestroyOnClose;

		title.Text = titleText;
		titleRoot.SetActive(!string.IsNullOrEmpty(titleText));
		description.Text = descriptionText;
		descriptionRoot.SetActive(!string.IsNullOrEmpty(descriptionText));

		if (contents != null && contents != swipeRoot)
		{
			contents.transform.parent = scrollList.swipeRoot;
			contents.transform.localPosition = Vector3.zero;
		}
		scrollList.Initialize();
		SetupButton(m_buttonType);
		window.SetActive(false);
	}

	public void SetupButton(BUTTON_TYPE type)
	{
		m_buttonType = type;
		okButton.gameObject.SetActive(type == BUTTON_TYPE.OK);
		yesButton.gameObject.SetActive(type == BUTTON_TYPE.YES_NO);
		noButton.gameObject.SetActive(type == BUTTON_TYPE.YES_NO);
	}

	public void SetButtonCallback(System.Action<int> onButton)
	{
		m_onButton = onButton;
	}

	public void SetWindowLocalScale(Vector3 scale)
	{
		window.transform.localScale = scale;
	}

	public virtual void Open()
	{
		window.SetActive(true);
		m_isTweening = true;
		SetTouchEnable(false);
		window.transform.localScale = Vector3.zero;
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.one, "time", OPEN_TIME, "easetype", iTween.EaseType.easeOutBack,
			"oncomplete", "OnCompleteOpenTween", "oncompletetarget", gameObject));
	}

	protected virtual void OnCompleteOpenTween()
	{
		m_isTweening = false;
		SetTouchEnable(true);
	}

	public virtual void Close()
	{
		m_isTweening = true;
		SetTouchEnable(false);
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "time", CLOSE_TIME, "easetype", iTween.EaseType.easeInBack,
			"oncomplete", "OnCompleteCloseTween", "oncompletetarget", gameObject));
	}

	private void OnCompleteCloseTween()
	{
		m_isTweening = false;
		window.SetActive(false);
		if (m_onClose != null)
		{
			m_onClose();
		}
		if (m_isDestroyOnClose)
		{
			Destroy(gameObject);
		}
	}

	protected virtual void SetTouchEnable(bool isEnable)
	{
		backButton.ButtonEnable = isEnable;
		okButton.ButtonEnable = isEnable;
		yesButton.ButtonEnable = isEnable;
		noButton.ButtonEnable = isEnable;
		scrollList.enabelTouchCollision = isEnable;
	}

	private void OnDestroy()
	{
		if (m_onCompleteDelegate != null)
		{
			m_onCompleteDelegate();
			m_onCompleteDelegate = null;
		}
	}

	private void OnPressButton(int result)
	{
		if (m_isTweening)
		{
			return;
		}
		if (m_onButton != null)
		{
			m_onButton(result);
		}
		Close();
	}

	private void OnPressBackButton(EX2D_Button button)
	{
		OnPressButton(DialogManager.RESULT_NO);
	}

	private void OnPressOkButton(EX2D_Button button)
	{
		OnPressButton(DialogManager.RESULT_YES);
	}

	private void OnPressYesButton(EX2D_Button button)
	{
		OnPressButton(DialogManager.RESULT_YES);
	}

	private void OnPressNoButton(EX2D_Button button)
	{
		OnPressButton(DialogManager.RESULT_NO);
	}
}
