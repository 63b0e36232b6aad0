<<<<<<< HEAD
using System;
using UnityEngine;

/// <summary>
/// スクロールする一覧を持つダイアログ.
/// タイトル・説明・一覧の中身(スワイプするオブジェクト)・ボタン(閉じる / OK / はい・いいえ)を持ち、
/// 開閉はウィンドウの拡大縮小のアニメーションで行います.
/// </summary>
public class ScrollViewDialog : MonoBehaviour
{
	/// <summary>
	/// ボタンの種類
	/// </summary>
	public enum BUTTON_TYPE
	{
		CLOSE,		// 閉じる(戻る)ボタン
		OK,			// OKボタン
		YES_NO,		// はい・いいえボタン
	}

	private const float TWEEN_TIME = 0.2f;
=======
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
>>>>>>> cards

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

<<<<<<< HEAD
	protected bool m_isTweening = false;
	// 閉じ終わった時のデリゲート(派生クラスの後始末)
	protected Action m_onCompleteDelegate = null;

	private Action m_onClose = null;
	private Action m_onCloseComplete = null;
	private Action<int> m_onButton = null;
	private bool m_isAutoDestroy = true;
	private BUTTON_TYPE m_buttonType = BUTTON_TYPE.CLOSE;
	private Vector3 m_windowScale = Vector3.one;

	/// <summary>
	/// ボタンの種類を設定します.
	/// </summary>
	public void SetupButton(BUTTON_TYPE type)
	{
		m_buttonType = type;
		SetButtonActive(backButton, type == BUTTON_TYPE.CLOSE);
		SetButtonActive(okButton, type == BUTTON_TYPE.OK);
		SetButtonActive(yesButton, type == BUTTON_TYPE.YES_NO);
		SetButtonActive(noButton, type == BUTTON_TYPE.YES_NO);
	}

	/// <summary>
	/// OK・はい(1)、いいえ(0)が押された時のデリゲートを設定します.
	/// </summary>
	public void SetButtonCallback(Action<int> onClick)
	{
		m_onButton = onClick;
	}

	/// <summary>
	/// 開いた時のウィンドウの大きさを設定します.
	/// </summary>
	public void SetWindowLocalScale(Vector3 scale)
	{
		m_windowScale = scale;
		window.transform.localScale = scale;
	}

	/// <summary>
	/// 初期化します.
	/// </summary>
	/// <param name="titleText">タイトル</param>
	/// <param name="descriptionText">説明</param>
	/// <param name="contents">一覧の中身(スワイプするオブジェクト)</param>
	/// <param name="onClose">閉じた時のデリゲート</param>
	/// <param name="onCloseComplete">閉じた後の後始末のデリゲート</param>
	/// <param name="isAutoDestroy">閉じたら破棄するか</param>
	public void Initialize(string titleText, string descriptionText, GameObject contents, Action onClose = null, Action onCloseComplete = null, bool isAutoDestroy = true)
	{
		m_onClose = onClose;
		m_onCloseComplete = onCloseComplete;
		m_isAutoDestroy = isAutoDestroy;
=======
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
>>>>>>> cards

		title.Text = titleText;
		titleRoot.SetActive(!string.IsNullOrEmpty(titleText));
		description.Text = descriptionText;
		descriptionRoot.SetActive(!string.IsNullOrEmpty(descriptionText));

		if (contents != null && contents != swipeRoot)
		{
<<<<<<< HEAD
			contents.transform.parent = swipeRoot.transform;
			contents.transform.localPosition = Vector3.zero;
		}
		SetupButton(m_buttonType);
		scrollList.Initialize();
		SetTouchEnable(false);
	}

	/// <summary>
	/// 開きます.
	/// </summary>
	public virtual void Open()
	{
		gameObject.SetActive(true);
		m_isTweening = true;
		SetTouchEnable(false);
		window.transform.localScale = Vector3.zero;
		iTween.ScaleTo(window, iTween.Hash("scale", m_windowScale, "time", TWEEN_TIME, "easetype", iTween.EaseType.easeOutBack,
			"oncomplete", "OnCompleteOpenTween", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// 開くアニメーションが終わった時.
	/// </summary>
=======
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

>>>>>>> cards
	protected virtual void OnCompleteOpenTween()
	{
		m_isTweening = false;
		SetTouchEnable(true);
	}

<<<<<<< HEAD
	/// <summary>
	/// 閉じます.
	/// </summary>
=======
>>>>>>> cards
	public virtual void Close()
	{
		m_isTweening = true;
		SetTouchEnable(false);
<<<<<<< HEAD
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "time", TWEEN_TIME, "easetype", iTween.EaseType.easeInBack,
=======
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "time", CLOSE_TIME, "easetype", iTween.EaseType.easeInBack,
>>>>>>> cards
			"oncomplete", "OnCompleteCloseTween", "oncompletetarget", gameObject));
	}

	private void OnCompleteCloseTween()
	{
		m_isTweening = false;
<<<<<<< HEAD
		if (m_onClose != null)
		{
			m_onClose();
			m_onClose = null;
		}
		if (m_onCloseComplete != null)
		{
			m_onCloseComplete();
			m_onCloseComplete = null;
		}
=======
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
>>>>>>> cards
		if (m_onCompleteDelegate != null)
		{
			m_onCompleteDelegate();
			m_onCompleteDelegate = null;
		}
<<<<<<< HEAD
		if (m_isAutoDestroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ボタンと一覧のタッチの有効・無効を設定します.
	/// </summary>
	protected virtual void SetTouchEnable(bool isEnable)
	{
		SetButtonEnable(backButton, isEnable);
		SetButtonEnable(okButton, isEnable);
		SetButtonEnable(yesButton, isEnable);
		SetButtonEnable(noButton, isEnable);
		scrollList.enabelTouchCollision = isEnable;
	}

	private void SetButtonActive(EX2D_Button button, bool isActive)
	{
		if (button != null)
		{
			button.gameObject.SetActive(isActive);
		}
	}

	private void SetButtonEnable(EX2D_Button button, bool isEnable)
	{
		if (button != null)
		{
			button.ButtonEnable = isEnable;
		}
	}

	//------------------------------
	// ボタン
	//------------------------------
	private void OnPressedBack(EX2D_Button button)
	{
		if (m_isTweening)
		{
			return;
		}
		Close();
	}

	private void OnPressedOK(EX2D_Button button)
	{
		OnPressedButton(1);
	}

	private void OnPressedYes(EX2D_Button button)
	{
		OnPressedButton(1);
	}

	private void OnPressedNo(EX2D_Button button)
	{
		OnPressedButton(0);
	}

	private void OnPressedButton(int result)
=======
	}

	private void OnPressButton(int result)
>>>>>>> cards
	{
		if (m_isTweening)
		{
			return;
		}
		if (m_onButton != null)
		{
			m_onButton(result);
<<<<<<< HEAD
			m_onButton = null;
		}
		Close();
	}
=======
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
>>>>>>> cards
}
