/*
 * Shows a beginner mission's detail window over the GUI. Start parents it under the GUI manager,
 * pulls it forward, shrinks the window to zero and registers it as an extension dialog. Initialize
 * fills texts and textures, sets up the destination button and scales the window in while swipes
 * are turned off. A destination press either shows the mission's error message or passes the three
 * jump values to the stored action and closes. Closing scales the window out, and the tween's
 * completion callback unregisters the dialog, frees the tips texture, destroys the object and
 * turns swipes back on.
 */
using System;
using UnityEngine;

public class BeginnerMissionDetailDialog : MonoBehaviour
{
	private static readonly int DETAIL_TEXT_MAX_WIDTH = 360;
	[SerializeField]
	private GameObject m_window;
	[SerializeField]
	private SysFontText m_titleText;
	[SerializeField]
	private SysFontText m_detailText;
	[SerializeField]
	private Renderer m_titleBgImage;
	[SerializeField]
	private Renderer m_tipsImage;
	[SerializeField]
	private GameObject m_destinationButton;
	[SerializeField]
	private exSprite m_destinationTextImage;
	[SerializeField]
	private SysFontText m_cardDetailText;
	[SerializeField]
	private GameObject m_evoDescriptionButton;
	private BeginnerMissionItemData m_missionInfo;
	private Texture2D m_tipsTexture;
	private Action<int, int, int> m_onDestinationButtonAction;
	/// <summary>
	/// A non-empty value blocks the destination action and is shown in its place.
	/// </summary>
	private string m_errorMessage = string.Empty;

	private void Start()
	{
		base.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		base.transform.localPosition = new Vector3(0f, 0f, -500f);
		m_window.transform.localScale = Vector3.zero;
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(base.gameObject);
		}
	}

	public void Initialize(BeginnerMissionItemData missionInfo, Texture2D titleTexture, Texture2D tipsTexture)
	{
		m_errorMessage = missionInfo.errorMessage;
		m_titleText.Text = missionInfo.mainText;
		m_detailText.Text = missionInfo.detailText;
		// The width cap is applied before the adjustment call below, which reads the text just
		// assigned.
		m_detailText.MaxWidthPixels = DETAIL_TEXT_MAX_WIDTH;
		Utils.AdjustHeightSysFontTextByChangeFontSize(m_detailText, m_detailText.Text, 116);
		Utils.SetRendererMainTexture(m_titleBgImage, titleTexture, false);
		Utils.SetRendererMainTexture(m_tipsImage, tipsTexture, false);
		m_missionInfo = missionInfo;
		// Only the tips texture is kept, because OnCloseComplete destroys it; the title texture is
		// not freed by this dialog.
		m_tipsTexture = tipsTexture;
		if (m_missionInfo.dialogType == 1 && m_cardDetailText != null)
		{
			m_cardDetailText.Text = missionInfo.subText;
		}
		SetDestinationButton(missionInfo);
		Open();
	}

	private void SetDestinationButton(BeginnerMissionItemData missionInfo)
	{
		// The button is optional; without it nothing happens. It stays hidden for jump type 0, for
		// type 2 whose two sub types are both 0, and for type 3 with sub type 0; e.g. type 2 with
		// sub types 1 and 0 shows it.
		if (!(m_destinationButton == null))
		{
			if (missionInfo.jumpSceneType == 0)
			{
				m_destinationButton.SetActive(false);
			}
			else if (missionInfo.jumpSceneType == 2 && missionInfo.jumpSubSceneType == 0 && missionInfo.jumpSubSceneType2 == 0)
			{
				m_destinationButton.SetActive(false);
			}
			else if (missionInfo.jumpSceneType == 3 && missionInfo.jumpSubSceneType == 0)
			{
				m_destinationButton.SetActive(false);
			}
			else
			{
				MissionManager instance = EL_Singleton<MissionManager>.GetInstance();
				if (instance != null)
				{
					int jumpSceneType = missionInfo.jumpSceneType;
					int jumpSubSceneType = missionInfo.jumpSubSceneType;
					// Only the scene type and first sub type set the label and width; the second
					// sub type matters only to the hiding rule and the press.
					instance.SetDestinationButtonTextAndWidth(jumpSceneType, jumpSubSceneType, ref m_destinationButton, ref m_destinationTextImage);
				}
				m_destinationButton.SetActive(true);
			}
		}
	}

	public void SetPressedDestinationButtonAction(Action<int, int, int> onPressed)
	{
		m_onDestinationButtonAction = onPressed;
	}

	private void OnPressedDestinationButton()
	{
		// With no action set, the press does nothing and the dialog stays open.
		if (m_onDestinationButtonAction != null)
		{
			if (!string.IsNullOrEmpty(m_errorMessage))
			{
				Utils.ShowSimpleOkDialog(m_errorMessage);
			}
			else
			{
				m_onDestinationButtonAction(m_missionInfo.jumpSceneType, m_missionInfo.jumpSubSceneType, m_missionInfo.jumpSubSceneType2);
				Close();
			}
		}
	}

	private void OnPressedEvoDetailButton()
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_missionInfo.evolutionPageURL, string.Format(GameString.GetString("CARD_POWER_UP_TEXT")), true);
	}

	private void Open()
	{
		iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.one, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.2f));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
	}

	private void Close()
	{
		iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.2f, "oncomplete", "OnCloseComplete", "oncompletetarget", base.gameObject));
	}

	private void OnCloseComplete()
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(base.gameObject);
		}
		if (m_tipsTexture != null)
		{
			Utils.DestroyTexture(ref m_tipsTexture);
		}
		UnityEngine.Object.Destroy(base.gameObject);
		// Object.Destroy takes effect at the end of the frame, so this line still runs after the
		// destroy call.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
	}

	private void OnCloseButton(EX2D_Button button)
	{
		Close();
	}
}
