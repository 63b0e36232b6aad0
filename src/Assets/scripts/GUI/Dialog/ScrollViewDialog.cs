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

		title.Text = titleText;
		titleRoot.SetActive(!string.IsNullOrEmpty(titleText));
		description.Text = descriptionText;
		descriptionRoot.SetActive(!string.IsNullOrEmpty(descriptionText));

		if (contents != null && contents != swipeRoot)
		{
			contents.transform.parent = swipeRoot.transform;
			contents.transform.localPosition = Vector3.zero;
		}
		SetupButton(m_buttonType);
		scrollList.Initialize();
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
	protected virtual void OnCompleteOpenTween()
	{
		m_isTweening = false;
		SetTouchEnable(true);
	}

	/// <summary>
	/// 閉じます.
	/// </summary>
	public virtual void Close()
	{
		m_isTweening = true;
		SetTouchEnable(false);
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "time", TWEEN_TIME, "easetype", iTween.EaseType.easeInBack,
			"oncomplete", "OnCompleteCloseTween", "oncompletetarget", gameObject));
	}

	private void OnCompleteCloseTween()
	{
		m_isTweening = false;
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
		if (m_onCompleteDelegate != null)
		{
			m_onCompleteDelegate();
			m_onCompleteDelegate = null;
		}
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
	{
		if (m_isTweening)
		{
			return;
		}
		if (m_onButton != null)
		{
			m_onButton(result);
			m_onButton = null;
		}
		Close();
	}
}
