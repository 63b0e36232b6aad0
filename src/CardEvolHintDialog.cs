/*
 * Popup that shows a copy of a card icon with a header and a hint text. It opens with a vertical
 * scale-in tween and closes with a scale-to-zero tween that destroys it. Open clones the icon
 * once, hides its overlay parts, starts the text layout coroutine and disables swiping.
 * OnCloseComplete runs the registered handler once, re-enables swiping and destroys the object.
 * ForceClose destroys the object without running the handler or re-enabling swiping.
 */
using System;
using System.Collections;
using UnityEngine;

public class CardEvolHintDialog : MonoBehaviour
{
	/// <summary>
	/// Upper limit in pixels on how much the frame may grow for long text.
	/// </summary>
	const float BASIC_EVOL_TEXT_HEIGHT_OFFSET_MAX = 200.0f;

	[SerializeField]
	GameObject	Window = null;
	[SerializeField]
	GameObject ButtonOK = null;
	[SerializeField]
	GameObject IconSpace = null;
	[SerializeField]
	GameObject Header_BG = null;
	[SerializeField]
	SysFontText	Header = null;
	[SerializeField]
	SysFontText	Text = null;
	[SerializeField]
	exSpriteBorder	Frame = null;
	[SerializeField]
	GameObject CharaIcon = null;

	Action	m_OnCloseCompleteHandle;
	bool m_isStart;

	void Awake()
	{
		// The popup reparents itself under the GUI manager and sits at local z -565.
		this.gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		this.gameObject.transform.localPosition = new Vector3(0,0,-565.0f);
	}

	private void Start()
	{
		m_isStart = true;
	}

	private IEnumerator ResizeFrameWithSettingText(string headerText, string mainText)
	{
		while (!m_isStart) yield return null;

		Header.Text = string.IsNullOrEmpty(headerText) ? string.Empty : headerText;

		int defaultMaxHeightPixels = Text.MaxHeightPixels;
		// The limit is raised to 1024 only so the full height of the text can be measured.
		Text.MaxHeightPixels = 1024;
		Text.Text = string.IsNullOrEmpty(mainText) ? string.Empty : mainText;
		Text.UpdateText();

		if (Text.TextHeightPixels > defaultMaxHeightPixels)
		{
			// Growth is capped. With a default of 300 pixels, text of 420 gives an offset of 120
			// and a limit of 420, while text of 600 gives an offset of 200 and a limit of 500.
			float offset = Mathf.Min(Text.TextHeightPixels - defaultMaxHeightPixels, BASIC_EVOL_TEXT_HEIGHT_OFFSET_MAX);
			Text.MaxHeightPixels = defaultMaxHeightPixels + Mathf.RoundToInt(offset);

			if (Frame == null) yield break;
			// The frame grows by the whole offset. The OK button moves down half of it, and the
			// header and icon move up half, so the parts spread evenly.
			Frame.height += Mathf.RoundToInt(offset);
			float halfOffset = offset * 0.5f;
			Vector3 pos;
			pos = ButtonOK.transform.localPosition; pos.y -= halfOffset; ButtonOK.transform.localPosition = pos;
			pos = Header_BG.transform.localPosition; pos.y += halfOffset; Header_BG.transform.localPosition = pos;
			pos = IconSpace.transform.localPosition; pos.y += halfOffset; IconSpace.transform.localPosition = pos;
		}
	}

	public void Open(EditCardIconSet iconSet, string headerTxt, string mainText)
	{
		if (CharaIcon == null)
		{
			// The source's param label is hidden while the clone is made and then restored, so
			// only the copy starts without it.
			Transform card_icon_append_t = iconSet.transform.Find("CardIconAppend(Clone)");
			Transform land_short_label_t = card_icon_append_t.transform.Find("04_paramLabel");
	        bool isParamStampEnabled = false;
			if (land_short_label_t != null)
			{
				isParamStampEnabled = land_short_label_t.gameObject.activeSelf;
				land_short_label_t.gameObject.SetActive(false);
			}
			CharaIcon = (GameObject)UnityEngine.Object.Instantiate(iconSet.gameObject);
			if (land_short_label_t != null)
			{
				land_short_label_t.gameObject.SetActive(isParamStampEnabled);
			}
			CharaIcon.transform.parent = IconSpace.transform;
			CharaIcon.transform.localPosition = new Vector3(0,0,-2);

			// Gives the clone, and every child under the popup, the popup's own layer.
			CharaIcon.layer = gameObject.layer;
			Transform[] ts = gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform t in ts) t.gameObject.layer = gameObject.layer;

			// The cover overlays are hidden only on the copy, leaving the source icon unchanged.
			Transform card_cover_none_icon_t = CharaIcon.transform.Find("CardList_Cover_EvolNone(Clone)");
			if (card_cover_none_icon_t != null)
			{
				card_cover_none_icon_t.gameObject.SetActive(false);
			}
			Transform card_cover_deck_disable_t = CharaIcon.transform.Find("CardList_CoverDeck(Clone)");
			if (card_cover_deck_disable_t != null)
			{
				card_cover_deck_disable_t.gameObject.SetActive(false);
			}
			Transform card_cover_disable_icon_t = CharaIcon.transform.Find("CardList_CoverDisable(Clone)");
			if (card_cover_disable_icon_t != null)
			{
				card_cover_disable_icon_t.gameObject.SetActive(false);
			}

			Transform card_icon_append_t2 = CharaIcon.transform.Find("CardIconAppend(Clone)");
			if (card_icon_append_t2 != null)
			{
				Transform card_favorite_icon_t = card_icon_append_t2.transform.Find("03_IconFavorite");
				if (card_favorite_icon_t != null)
				{
					card_favorite_icon_t.gameObject.SetActive(false);
				}
				Transform card_lank_icon_t = card_icon_append_t2.transform.Find("04_paramLabel");
				if (card_lank_icon_t != null)
				{
					card_lank_icon_t.gameObject.SetActive(false);
				}
				Transform card_new_icon_t = card_icon_append_t2.transform.Find("05_Newicon");
				if (card_new_icon_t != null)
				{
					card_new_icon_t.gameObject.SetActive(false);
				}
				Transform card_training_icon_t = card_icon_append_t2.transform.Find("06_PlusStatusLabel");
				if (card_training_icon_t != null)
				{
					card_training_icon_t.gameObject.SetActive(false);
				}
			}
		}

		StartCoroutine(ResizeFrameWithSettingText(headerTxt, mainText));

		// The window starts flattened on y and grows to full height over 0.3 seconds.
		Window.transform.localScale = new Vector3(1, 0, 1);
		Window.SetActive(true);
		iTween.ScaleTo(Window, iTween.Hash("y",1.0f,
		                                   "islocal", true,
		                                   "easetype", iTween.EaseType.easeInOutQuad,
		                                   "time",0.3f,
		                                   "oncomplete","OnOpenComplete",
		                                   "oncompletetarget",gameObject));

		// Swiping stays off while the popup is open, and only OnCloseComplete turns it back on.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
	}

	public void Close()
	{
		iTween.ScaleTo(Window, iTween.Hash("scale",Vector3.zero,
		                                   "islocal", true,
		                                   "time",0.2f,
		                                   "oncomplete","OnCloseComplete",
		                                   "oncompletetarget",gameObject));
	}

	void OnOpenComplete()
	{
	}

	void OnCloseComplete()
	{
		// The handler is cleared after it runs, so it fires at most once.
		if (m_OnCloseCompleteHandle != null)
		{
			m_OnCloseCompleteHandle ();
			m_OnCloseCompleteHandle = null;
		}

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
		UnityEngine.Object.Destroy(gameObject);
	}

	public void ForceClose()
	{
		// Destroys the popup immediately, without the close handler or re-enabling swipe.
		UnityEngine.Object.Destroy(gameObject);
	}

	public void SetOnCloseCompleteDelegate(Action handle)
	{
		m_OnCloseCompleteHandle = handle;
	}


	void OnOKButtonPressed(EX2D_Button button)
	{
		Close();
	}
}
