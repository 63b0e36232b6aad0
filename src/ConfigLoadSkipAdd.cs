/*
 * Drives an options screen whose rows pair ON/OFF sprites, each reflecting a player setting held
 * on the PlayersStatus singleton. Some settings (zokusei, load skip, quest button transition, easy
 * quiz) are written to PlayersStatus as soon as a button is pressed. Others (material box
 * allocation, selected genres, follow block, release-all-area, same-evol allocation) are kept in
 * private fields and sent to the server in one request when the screen is closed. Initialize
 * caches the server-side values and hides rows whose feature is disabled, then ButtonItemChange
 * redraws every row; Update repeats that redraw each frame unless a request or a child dialog is
 * pending.
 */
using System;
using System.Text;
using UnityEngine;

public class ConfigLoadSkipAdd : ConfigBase
{
	/// <summary>
	/// Sprite names for a selected ON option, a selected OFF option and an unselected option;
	/// SetOnOffButton uses the same three literal names.
	/// </summary>
	private const string SPRITE_BUTTON_ACTIVE_RED = "btn_enable_red";

	private const string SPRITE_BUTTON_ACTIVE_BLUE = "btn_enable_blue";

	private const string SPRITE_BUTTON_INACTIVE = "btn_desable";

	public exSprite SoundON;

	public exSprite SoundOFF;

	public exSprite NotifyON;

	public exSprite NotifyOFF;

	public exSprite ZokuseiON;

	public exSprite ZokuseiOFF;

	public exSprite StopperON;

	public exSprite StopperOFF;

	public exSprite AnshinON;

	public exSprite AnshinOFF;

	public exSprite LoadSkipON;

	public exSprite LoadSkipOFF;

	public exSprite BackButton;

	public exSprite AllocationON;

	public exSprite AllocationOFF;

	public exSprite FollowBlockON;

	public exSprite FollowBlockOFF;

	public GameObject Allocation;

	public GameObject FollowBlock;

	public GameObject AccountButton;

	public GameObject CacheButton;

	[SerializeField]
	private GameObject WindowRoot;

	/// <summary>
	/// Set once closing starts (either close path); every button handler checks it so no further
	/// input is handled while the screen is being destroyed.
	/// </summary>
	private bool IsBackButtonPress;

	/// <summary>
	/// True while the stopper-off request is pending; it pauses the per-frame redraw in Update,
	/// blocks cache clearing and makes the plain close path return without closing.
	/// </summary>
	private bool IsRequest;

	/// <summary>
	/// Checked alongside IsBackButtonPress at the top of the button handlers; while true, those
	/// handlers do nothing.
	/// </summary>
	private bool InputDisable;

	/// <summary>
	/// Local copy of the material box status; the Allocation buttons change only this field, and
	/// OnButtonPressed_Close compares it with PlayersStatus to decide whether it must be sent.
	/// </summary>
	private UserStatusData.MATERIALBOX_STATUS m_materialBoxStatus;

	/// <summary>
	/// Local copy of the genre bit mask, replaced by the SelectGenre dialog's close callback and
	/// sent on close when it differs from PlayersStatus.
	/// </summary>
	private UserStatusData.SELECT_GENRE_BIT m_selectGenre;

	/// <summary>
	/// Local copy of the follow-block status, edited by the FollowBlock buttons and sent on close
	/// when changed.
	/// </summary>
	private UserStatusData.FOLLOW_BLOCK_STATUS m_FollowBlockStatus;

	/// <summary>
	/// Local copy of the release-all-area status; if it is DISABLE the row stays hidden and the
	/// ON/OFF handlers leave it unchanged.
	/// </summary>
	private UserStatusData.RELEASE_ALLAREA_STATUS m_ReleaseAllAreaStatus;

	/// <summary>
	/// Local copy of the same-evol material allocation status, changed only after a Yes answer in
	/// the confirmation dialogs.
	/// </summary>
	private UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS m_sameEvolMaterialAllocationStatus;

	[SerializeField]
	private exSprite m_questButton_World;

	[SerializeField]
	private exSprite m_questButton_Area;

	[SerializeField]
	private exSprite m_questButtonNewIcon;

	[SerializeField]
	private GameObject m_qualityRoot;

	[SerializeField]
	private exSprite m_qualityOnButton;

	[SerializeField]
	private exSprite m_qualityOffButton;

	[SerializeField]
	private exSprite m_qualityButtonNewIcon;

	[SerializeField]
	private GameObject m_selectGenreRoot;

	[SerializeField]
	private exSprite m_selectGenreDefaultButton;

	[SerializeField]
	private exSprite m_selectGenreChangedButton;

	[SerializeField]
	private exSprite m_selectGenreNewIcon;

	[SerializeField]
	private GameObject m_easyQuizRoot;

	[SerializeField]
	private exSprite m_easyQuizOnButton;

	[SerializeField]
	private exSprite m_easyQuizOffButton;

	[SerializeField]
	private exSprite m_easyQuizNewIcon;

	[SerializeField]
	private GameObject m_releaseAllAreaRoot;

	[SerializeField]
	private exSprite m_releaseAllAreaON;

	[SerializeField]
	private exSprite m_releaseAllAreaOFF;

	[SerializeField]
	private exSprite m_releaseAllAreaNewIcon;

	[SerializeField]
	private GameObject m_sameEvolMaterialAllocationRoot;

	[SerializeField]
	private exSprite m_sameEvolMaterialAllocationON;

	[SerializeField]
	private exSprite m_sameEvolMaterialAllocationOFF;

	[SerializeField]
	private exSprite m_sameEvolMaterialAllocationNewIcon;

	/// <summary>
	/// Supplies ScrollCamera, which each visible "new" icon is given as its render camera so it
	/// draws with the scrolling list.
	/// </summary>
	[SerializeField]
	private ConfigScrollList m_scrollList;

	/// <summary>
	/// Invoked only on the close path where no server-side setting changed, just before this object
	/// is destroyed.
	/// </summary>
	public Action onComplete;

	/// <summary>
	/// Child dialog opened by the stopper, safety or account buttons; while it exists Update skips
	/// the redraw, and once Unity destroys it the field compares equal to null and redrawing
	/// resumes.
	/// </summary>
	private GameObject option_obj;

	/// <summary>
	/// Reads the server-backed statuses into the local fields and hides rows whose feature is
	/// unavailable; it must run before ButtonItemChange, because that method reads these fields and
	/// the root objects' active state.
	/// </summary>
	protected override void Initialize()
	{
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		m_materialBoxStatus = (UserStatusData.MATERIALBOX_STATUS)instance.getMaterialBoxStatus();
		m_ReleaseAllAreaStatus = instance.releaseAllAreaStatus;
		m_selectGenre = instance.getSelectGenre();
		m_FollowBlockStatus = instance.followBlockStatus;
		m_sameEvolMaterialAllocationStatus = instance.sameEvolMaterialAllocationStatus;
		// A material box status of 0 means the allocation row is not offered;
		// OnButtonPressed_Close also never sends this setting while the server value is 0.
		if ((int)m_materialBoxStatus == 0)
		{
			Allocation.SetActive(false);
		}
		if (m_FollowBlockStatus == UserStatusData.FOLLOW_BLOCK_STATUS.DISABLE)
		{
			FollowBlock.SetActive(false);
		}
		if (m_ReleaseAllAreaStatus == UserStatusData.RELEASE_ALLAREA_STATUS.DISABLE)
		{
			m_releaseAllAreaRoot.SetActive(false);
		}
		if (m_sameEvolMaterialAllocationStatus == UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS.DISABLE)
		{
			m_sameEvolMaterialAllocationRoot.SetActive(false);
		}
		// These three roots are shown or hidden here, and ButtonItemChange and
		// OnButtonPressed_Close only update their contents when the root is active.
		m_qualityRoot.gameObject.SetActive(instance.IsEnabledQualitySettings);
		m_easyQuizRoot.SetActive(EL_Singleton<PlayersStatus>.I.GetConfigStatus_EasyQuiz() != 0);
		m_selectGenreRoot.gameObject.SetActive(instance.IsEnableSelectGenre());
	}

	/// <summary>
	/// Redraws every frame so changes made by child dialogs (stopper, safety, sound, notifications)
	/// show up without a callback; the redraw is held off while a stopper request is in flight or a
	/// child dialog in option_obj is still alive.
	/// </summary>
	private void Update()
	{
		if (!IsRequest && option_obj == null)
		{
			ButtonItemChange();
		}
	}

	public override void Init()
	{
		ButtonItemChange();
	}

	/// <summary>
	/// Recomputes every row's sprites and clickability from PlayersStatus and the local fields;
	/// each handler calls it after changing a value, so it must stay idempotent.
	/// </summary>
	public override void ButtonItemChange()
	{
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		// Sound shows ON only when all three volumes are above zero and battle voice is 0; for
		// example BGM 0.5, SE 0.3, voice 0.8, battle voice 0 gives ON, while any volume at 0 gives
		// OFF.
		if (0f < instance.GetConfigStatus_BGMVoluem() && 0f < instance.GetConfigStatus_SEVoluem() && 0f < instance.GetConfigStatus_VOICEVoluem() && instance.GetConfigStatus_BATTLEVOICE() == 0)
		{
			SoundON.gameObject.SetActive(true);
			SoundOFF.gameObject.SetActive(false);
		}
		else
		{
			SoundON.gameObject.SetActive(false);
			SoundOFF.gameObject.SetActive(true);
		}
		// Notifications show ON only when both notification flags equal 1; any other combination
		// shows OFF.
		if (instance.GetConfigStatus_NOTIFACTIONFULL() == 1 && instance.GetConfigStatus_NOTIFGRIMORE() == 1)
		{
			NotifyON.gameObject.SetActive(true);
			NotifyOFF.gameObject.SetActive(false);
		}
		else
		{
			NotifyON.gameObject.SetActive(false);
			NotifyOFF.gameObject.SetActive(true);
		}
		// Zokusei counts as ON when its config value is 0, the inverse of the stopper and
		// load-skip rows, which are ON at 1.
		bool flag = instance.GetConfigStatus_ZOKUSEI() == 0;
		SetOnOffButton(ZokuseiON, true, flag);
		SetOnOffButton(ZokuseiOFF, false, !flag);
		flag = instance.GetConfigStatus_STOPPER() == 1;
		SetOnOffButton(StopperON, true, flag);
		SetOnOffButton(StopperOFF, false, !flag);
		flag = instance.UserParentStatus;
		SetOnOffButton(AnshinON, true, flag);
		SetOnOffButton(AnshinOFF, false, !flag);
		flag = instance.GetConfigStatus_LOADSKIP() == 1;
		SetOnOffButton(LoadSkipON, true, flag);
		SetOnOffButton(LoadSkipOFF, false, !flag);
		flag = m_materialBoxStatus == UserStatusData.MATERIALBOX_STATUS.MATERIALBOXHAVEPRIORITY;
		SetOnOffButton(AllocationON, true, flag);
		SetOnOffButton(AllocationOFF, false, !flag);
		flag = m_FollowBlockStatus == UserStatusData.FOLLOW_BLOCK_STATUS.BLOCK;
		SetOnOffButton(FollowBlockON, true, flag);
		SetOnOffButton(FollowBlockOFF, false, !flag);
		// Value 1 selects Area and 0 selects World; both buttons pass isOn true, so whichever is
		// selected gets the red sprite.
		flag = instance.GetConfigStatus_QUEST_BUTTON_TRANSITION() == 1;
		SetOnOffButton(m_questButton_Area, true, flag);
		SetOnOffButton(m_questButton_World, true, !flag);
		// A "new" icon is shown while its tutorial flag is still 0; when shown it is bound to the
		// scroll camera and committed so it renders inside the scrolling list.
		m_questButtonNewIcon.gameObject.SetActive(instance.GetOptionTutorial_QuestButton() == 0);
		if (m_questButtonNewIcon.gameObject.activeSelf)
		{
			m_questButtonNewIcon.renderCamera = m_scrollList.ScrollCamera;
			m_questButtonNewIcon.Commit();
		}
		flag = m_ReleaseAllAreaStatus == UserStatusData.RELEASE_ALLAREA_STATUS.ON;
		SetOnOffButton(m_releaseAllAreaON, true, flag);
		SetOnOffButton(m_releaseAllAreaOFF, false, !flag);
		m_releaseAllAreaNewIcon.gameObject.SetActive(instance.GetOptionTutorial_ReleaseAllArea() == 0);
		if (m_releaseAllAreaNewIcon.gameObject.activeSelf)
		{
			m_releaseAllAreaNewIcon.renderCamera = m_scrollList.ScrollCamera;
			m_releaseAllAreaNewIcon.Commit();
		}
		flag = m_sameEvolMaterialAllocationStatus == UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS.ON;
		SetOnOffButton(m_sameEvolMaterialAllocationON, true, flag);
		SetOnOffButton(m_sameEvolMaterialAllocationOFF, false, !flag);
		m_sameEvolMaterialAllocationNewIcon.gameObject.SetActive(instance.GetOption_SameEvolMaterialAllocationButton() == 0);
		if (m_sameEvolMaterialAllocationNewIcon.gameObject.activeSelf)
		{
			m_sameEvolMaterialAllocationNewIcon.renderCamera = m_scrollList.ScrollCamera;
			m_sameEvolMaterialAllocationNewIcon.Commit();
		}
		if (m_qualityRoot.activeSelf)
		{
			// Quality shows ON if any one of the three performance modes is active, and OFF only
			// when all three are off.
			if (instance.IsHighQualityTextureMode || instance.IsLowEffectMode || instance.IsChangeFPSMode)
			{
				m_qualityOnButton.gameObject.SetActive(true);
				m_qualityOffButton.gameObject.SetActive(false);
			}
			else
			{
				m_qualityOnButton.gameObject.SetActive(false);
				m_qualityOffButton.gameObject.SetActive(true);
			}
			// Unlike the other icons, these two test the tutorial flag with < 1, so any negative
			// value also counts as unseen.
			bool flag2 = instance.GetOptionTutorial_QualityButton() < 1;
			m_qualityButtonNewIcon.gameObject.SetActive(flag2);
			if (m_qualityButtonNewIcon.gameObject.activeSelf)
			{
				m_qualityButtonNewIcon.renderCamera = m_scrollList.ScrollCamera;
				m_qualityButtonNewIcon.Commit();
			}
		}
		if (m_selectGenreRoot.activeSelf)
		{
			// The genre row shows the changed button whenever the local mask differs from the
			// default mask, including changes not yet sent to the server.
			bool flag3 = m_selectGenre != UserStatusData.DEFAULT_SELECT_GENRE;
			m_selectGenreDefaultButton.gameObject.SetActive(!flag3);
			m_selectGenreChangedButton.gameObject.SetActive(flag3);
			bool flag4 = instance.GetOptionTutorial_SelectGenre() < 1;
			m_selectGenreNewIcon.gameObject.SetActive(flag4);
			if (m_selectGenreNewIcon.gameObject.activeSelf)
			{
				m_selectGenreNewIcon.renderCamera = m_scrollList.ScrollCamera;
				m_selectGenreNewIcon.Commit();
			}
		}
		if (m_easyQuizRoot.activeSelf)
		{
			// Easy quiz counts as ON only when the stored value is exactly 2; Initialize already
			// hides the row when the value is 0.
			flag = instance.GetConfigStatus_EasyQuiz() == 2;
			SetOnOffButton(m_easyQuizOnButton, true, flag);
			SetOnOffButton(m_easyQuizOffButton, false, !flag);
			m_easyQuizNewIcon.gameObject.SetActive(instance.GetOptionTutorial_EasyQuizButton() == 0);
			if (m_easyQuizNewIcon.gameObject.activeSelf)
			{
				m_easyQuizNewIcon.renderCamera = m_scrollList.ScrollCamera;
				m_easyQuizNewIcon.Commit();
			}
		}
	}

	/// <summary>
	/// Styles one button of an ON/OFF pair; a null sprite is ignored, so rows without that sprite
	/// assigned are skipped.
	/// </summary>
	public static void SetOnOffButton(exSprite buttonSprite, bool isOn, bool isEnable)
	{
		if (!(buttonSprite == null))
		{
			string text = string.Empty;
			// isEnable false gives "btn_desable"; isEnable true gives "btn_enable_red" when isOn
			// is true and "btn_enable_blue" when isOn is false.
			text = ((!isEnable) ? "btn_desable" : ((!isOn) ? "btn_enable_blue" : "btn_enable_red"));
			Utils.ReplaceSpriteByName(buttonSprite, text, true);
			// Clickability is the inverse of isEnable: the button showing the current selection
			// cannot be pressed again, and only the other option in the pair accepts input.
			buttonSprite.GetComponent<EX2D_Button>().ButtonEnable = !isEnable;
		}
	}

	/// <summary>
	/// Opens the sound dialog as a child placed at z -30 in front of this screen; it is not stored
	/// in option_obj, so the per-frame redraw keeps running while it is open.
	/// </summary>
	private void OnButtonSoundControl(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TopMenu/SoundControlDialog")) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -30f);
			gameObject.transform.localScale = Vector3.one;
		}
	}

	private void OnButtonNotificationControl(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TopMenu/NotificationControlDialog")) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -30f);
			gameObject.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Opening the performance dialog also marks the quality "new" icon as seen and hides it at
	/// once, before the dialog closes.
	/// </summary>
	private void OnButtonPerformanceSettings()
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TopMenu/PerformanceSettings")) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -30f);
			gameObject.transform.localScale = Vector3.one;
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			if (m_qualityButtonNewIcon.gameObject.activeSelf)
			{
				instance.SetOptionTutorial_QualityButton(1);
				m_qualityButtonNewIcon.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Passes the current local genre mask to the dialog, and its close callback writes the result
	/// back here; nothing reaches the server until this screen is closed.
	/// </summary>
	private void OnButtonSelectGenre(EX2D_Button btn)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TopMenu/SelectGenre")) as GameObject;
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -30f);
			gameObject.transform.localScale = Vector3.one;
			SelectGenre component = gameObject.GetComponent<SelectGenre>();
			if (component != null)
			{
				component.Initialize(m_selectGenre, OnCloseSelectGenre);
			}
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			if (m_selectGenreNewIcon.gameObject.activeSelf)
			{
				instance.SetOptionTutorial_SelectGenre(1);
				m_selectGenreNewIcon.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only updates the local mask and redraws; OnButtonPressed_Close detects the difference and
	/// sends it.
	/// </summary>
	private void OnCloseSelectGenre(UserStatusData.SELECT_GENRE_BIT selectGenre)
	{
		m_selectGenre = selectGenre;
		ButtonItemChange();
	}

	/// <summary>
	/// Both zokusei handlers write the new value straight to PlayersStatus, so the change is not
	/// part of the batched request sent on close.
	/// </summary>
	private void OnButton_ZOKUSEIOFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(1);
			ButtonItemChange();
		}
	}

	private void OnButton_ZOKUSEION(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(0);
			ButtonItemChange();
		}
	}

	private void OnButton_LOADSKIPON(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			instance.SetConfigStatus_LOADSKIP(1);
			ButtonItemChange();
		}
	}

	private void OnButton_LOADSKIPOFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_LOADSKIP(0);
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Turning the stopper off goes to the server at once; IsRequest pauses the redraw, and the
	/// back button and both stopper buttons are disabled so the request cannot be repeated or the
	/// screen closed while it is pending.
	/// </summary>
	private void OnButton_STOPPEROFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			IsRequest = true;
			BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
			BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
			StopperOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			StopperON.GetComponent<EX2D_Button>().ButtonEnable = false;
			NetworkRequestManager.GetInstance().requestSetStopperFlag(0, SetStopperOptionSettingsComplete);
		}
	}

	/// <summary>
	/// Status 1 is success: the local stopper value is set to 0 only then. Any other status shows a
	/// network error dialog and leaves the value unchanged.
	/// </summary>
	private void SetStopperOptionSettingsComplete(int status)
	{
		string title;
		if (status == 1)
		{
			title = GameString.GetString("STOPPER_TITLE");
			string message = GameString.GetString("STOPPER_OFF");
			// The back button and IsRequest are restored only when the user presses OK, so until
			// then the screen cannot be closed and the redraw stays paused.
			Utils.ShowSimpleOkDialog(title, message, delegate
			{
				SetStopperOptionSettingCompleteDelegate_OK();
			});
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_STOPPER(0);
			ButtonItemChange();
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, delegate
			{
				SetStopperOptionSettingCompleteDelegate_OK();
			});
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Shared dialog-OK handler for both the success and the error path of the stopper request.
	/// </summary>
	private void SetStopperOptionSettingCompleteDelegate_OK()
	{
		IsRequest = false;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
	}

	/// <summary>
	/// Turning the stopper on happens inside the StopperManager child; storing it in option_obj
	/// pauses the redraw until that child is destroyed.
	/// </summary>
	private void OnButton_STOPPERON(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			StopperOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			StopperON.GetComponent<EX2D_Button>().ButtonEnable = false;
			option_obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/StopperManager"));
			option_obj.transform.parent = base.gameObject.transform;
			option_obj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -30f);
		}
	}

	/// <summary>
	/// The safety-check child opens only when UserParentStatus is currently true; otherwise nothing
	/// opens, and the next frame's redraw restores the buttons disabled here.
	/// </summary>
	private void OnButton_ANSHINOFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			AnshinOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			AnshinON.GetComponent<EX2D_Button>().ButtonEnable = false;
			if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
			{
				option_obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/SafetyCheckManager"));
				option_obj.transform.parent = base.gameObject.transform;
				option_obj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -30f);
			}
		}
	}

	/// <summary>
	/// When the setting is off, a notice dialog is shown first and the SafetyManager child opens
	/// only after OK is pressed.
	/// </summary>
	private void OnButton_ANSHINON(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			AnshinOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			AnshinON.GetComponent<EX2D_Button>().ButtonEnable = false;
			if (!EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
			{
				string title = GameString.GetString("SAFETY_TITLE");
				string message = GameString.GetString("STOPPER_DIALOG_INFOMATION");
				Utils.ShowSimpleOkDialog(title, message, onSafetyDelegate_OK);
			}
		}
	}

	private void onSafetyDelegate_OK()
	{
		option_obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/SafetyManager"));
		option_obj.transform.parent = base.gameObject.transform;
		option_obj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -30f);
	}

	/// <summary>
	/// Advanced users of type 3 or 4 get a confirm dialog whose result can open a password or
	/// secret change dialog; any other advanced type does nothing. Users who are not advanced see
	/// an info dialog, then the setup manager.
	/// </summary>
	public void OnButtonAccount(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			if (instance.IsAdvancedUser())
			{
				// Types other than 3 and 4 fall out of the switch to the return, so no dialog
				// opens for them.
				switch (instance.GetAdvancedUserType())
				{
				case 3:
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedConfirmQuiz")) as GameObject;
					gameObject.transform.parent = base.transform;
					gameObject.transform.localPosition = new Vector3(0f, 0f, -30f);
					gameObject.transform.localScale = Vector3.one;
					gameObject.GetComponent<AdvancedConfirmQuiz>().Open(instance.GetAdvancedUserAccount(), instance.IsViewNewGamePlus(), delegate(AdvancedConfirmQuiz.RESULT result)
					{
						if (result == AdvancedConfirmQuiz.RESULT.PASSWORD)
						{
							GameObject gameObject2 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeQuiz")) as GameObject;
							gameObject2.transform.parent = base.transform;
							gameObject2.transform.localPosition = new Vector3(0f, 0f, -30f);
							gameObject2.transform.localScale = Vector3.one;
							gameObject2.GetComponent<AdvancedPasswordChangeQuiz>().Open(delegate(AdvancedPasswordChangeQuiz.RESULT _result)
							{
							});
						}
						else if (result == AdvancedConfirmQuiz.RESULT.SECRET)
						{
							GameObject gameObject3 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedSecretChange")) as GameObject;
							gameObject3.transform.parent = base.transform;
							gameObject3.transform.localPosition = new Vector3(0f, 0f, -30f);
							gameObject3.transform.localScale = Vector3.one;
							gameObject3.GetComponent<AdvancedSecretChange>().Open(delegate(AdvancedSecretChange.RESULT _result)
							{
							});
						}
					});
					break;
				}
				case 4:
				{
					// Captured once here: it picks the confirm dialog's label and, after a
					// PASSWORD result, decides whether the change dialog or the first-time input
					// dialog opens.
					bool isGoogleAccountPasswordSet = instance.IsGoogleAccountPasswordSet();
					GameObject gameObject4 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedConfirmGoogle")) as GameObject;
					gameObject4.transform.parent = base.transform;
					gameObject4.transform.localPosition = new Vector3(0f, 0f, -30f);
					gameObject4.transform.localScale = Vector3.one;
					gameObject4.GetComponent<AdvancedConfirmGoogle>().Open(GameString.GetString(isGoogleAccountPasswordSet ? "ADVANCED_PASSWORD_CHANGE" : "ADVANCED_PASSWORD_GOOGLE"), instance.GetAdvancedUserAccount(), instance.IsViewNewGamePlus(), delegate(AdvancedConfirmGoogle.RESULT result)
					{
						if (result == AdvancedConfirmGoogle.RESULT.PASSWORD)
						{
							if (isGoogleAccountPasswordSet)
							{
								GameObject gameObject3 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeGoogle")) as GameObject;
								gameObject3.transform.parent = base.transform;
								gameObject3.transform.localPosition = new Vector3(0f, 0f, -30f);
								gameObject3.transform.localScale = Vector3.one;
								gameObject3.GetComponent<AdvancedPasswordChangeGoogle>().Open(delegate
								{
								});
							}
							else
							{
								GameObject gameObject2 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedInputGooglePassword")) as GameObject;
								gameObject2.transform.parent = base.transform;
								gameObject2.transform.localPosition = new Vector3(0f, 0f, -30f);
								gameObject2.transform.localScale = Vector3.one;
								gameObject2.GetComponent<AdvancedInputGooglePassword>().Open(delegate(AdvancedInputGooglePassword.RESULT _result)
								{
								});
							}
						}
					});
					break;
				}
				}
				return;
			}
			// The info dialog is stored in option_obj to pause the redraw; its close callback
			// replaces option_obj with the manager, so the redraw stays paused through both steps.
			option_obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedInfo0001"));
			option_obj.transform.parent = base.gameObject.transform;
			option_obj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -30f);
			option_obj.GetComponent<AdvancedInfo>().Open(delegate
			{
				option_obj = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Advanced/AdvancedManager"));
				option_obj.transform.parent = base.gameObject.transform;
				option_obj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -30f);
				option_obj.GetComponent<AdvancedManager>().Open(delegate
				{
				});
			});
		}
	}

	/// <summary>
	/// Closing first marks any visible "new" icons as seen, then either sends changed server-side
	/// settings or closes straight away.
	/// </summary>
	public override void OnButtonPressed_Close(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			if (m_questButtonNewIcon.gameObject.activeSelf)
			{
				instance.SetOptionTutorial_QuestButton(1);
				m_questButtonNewIcon.gameObject.SetActive(false);
			}
			// The quality icon is cleared here only after the quality setting tutorial flag is 1;
			// otherwise it stays visible for the next visit.
			if (m_qualityButtonNewIcon.gameObject.activeSelf && instance.GetOptionTutorial_QualitySetting() == 1)
			{
				instance.SetOptionTutorial_QualityButton(1);
				m_qualityButtonNewIcon.gameObject.SetActive(false);
			}
			// These two use activeInHierarchy, so when their row's root is hidden the icon is not
			// treated as seen and its tutorial flag is not written.
			if (m_easyQuizNewIcon.gameObject.activeInHierarchy)
			{
				instance.SetOptionTutorial_EasyQuizButton(1);
				m_easyQuizNewIcon.gameObject.SetActive(false);
			}
			if (m_releaseAllAreaNewIcon.gameObject.activeInHierarchy)
			{
				instance.SetOptionTutorial_ReleaseAllArea(1);
				m_releaseAllAreaNewIcon.gameObject.SetActive(false);
			}
			if (m_sameEvolMaterialAllocationNewIcon.gameObject.activeSelf)
			{
				instance.SetOption_SameEvolMaterialAllocationButton(1);
				m_sameEvolMaterialAllocationNewIcon.gameObject.SetActive(false);
			}
			// Sent only if the local value differs and the server value is not 0; for example
			// stored 1, local 2 sends 2, but a stored 0 never sends anything.
			bool flag = m_materialBoxStatus != (UserStatusData.MATERIALBOX_STATUS)instance.getMaterialBoxStatus() && instance.getMaterialBoxStatus() != 0;
			bool flag2 = m_selectGenre != instance.getSelectGenre();
			bool flag3 = m_FollowBlockStatus != instance.followBlockStatus;
			// A release-all-area change is sent only while IsEnableReleaseAllArea returns true.
			bool flag4 = m_ReleaseAllAreaStatus != instance.releaseAllAreaStatus && instance.IsEnableReleaseAllArea();
			bool flag5 = m_sameEvolMaterialAllocationStatus != instance.sameEvolMaterialAllocationStatus;
			if (flag || flag2 || flag3 || flag4 || flag5)
			{
				// The back button is disabled until SetAutoAllocationSettingsComplete succeeds and
				// destroys the screen, or the user dismisses the error dialog.
				IsRequest = false;
				BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
				BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
				// Only the fields whose flag is set are filled in; the others keep whatever
				// defaults ServerOptionParam gives them.
				NetworkRequestManager.ServerOptionParam paramSet = new NetworkRequestManager.ServerOptionParam();
				if (flag2)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// Builds a comma-separated list of quiz genre ids from the set bits; for
					// example, two set bits mapping to 2 and 5 give "2,5," and the final comma is
					// then trimmed to give "2,5".
					UserStatusData.SELECT_GENRE_BIT[] values = (UserStatusData.SELECT_GENRE_BIT[])Enum.GetValues(typeof(UserStatusData.SELECT_GENRE_BIT));
					foreach (UserStatusData.SELECT_GENRE_BIT item in values)
					{
						// An enum member is included when all of its bits are present in the mask;
						// members whose mapped genre is negative are skipped.
						if ((m_selectGenre & item) == item)
						{
							int num = (int)Utils.GenreBit2QuizGenre(item);
							if (num >= 0)
							{
								stringBuilder.Append(num);
								stringBuilder.Append(",");
							}
						}
					}
					// An empty builder is left alone, so a mask with no mapped genres sends an
					// empty string.
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Length--;
					}
					paramSet.selectedGenreStr = stringBuilder.ToString();
				}
				if (flag)
				{
					paramSet.materialBoxFlag = (int)m_materialBoxStatus;
				}
				if (flag3)
				{
					paramSet.followBlockFlag = (int)m_FollowBlockStatus;
				}
				if (flag4)
				{
					paramSet.releaseAllAreaFlag = (int)m_ReleaseAllAreaStatus;
				}
				if (flag5)
				{
					paramSet.sameEvolMaterialBoxFlag = (int)m_sameEvolMaterialAllocationStatus;
				}
				NetworkRequestManager.GetInstance().requestSetServerOptionParam(paramSet, SetAutoAllocationSettingsComplete);
			}
			else
			{
				// The plain close is refused while the stopper request is still pending.
				if (IsRequest)
				{
					return;
				}
				IsBackButtonPress = true;
				if (onComplete != null)
				{
					onComplete();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	/// <summary>
	/// Cache clearing is refused during a pending request or after closing has started.
	/// </summary>
	public void OnButtonPressed_CacheClear(EX2D_Button button)
	{
		if (IsBackButtonPress || InputDisable || IsRequest)
		{
			return;
		}
		Utils.ShowYesNoDialog(GameString.GetString("SYS_CACHE_CLEAR_WARNING"), delegate(int result)
		{
			// Result 1 is Yes: both caches are deleted, and after the OK dialog the game switches
			// to the SOFTWARE_RESET scene.
			if (result == 1)
			{
				ImageCache.DeleteImageCacheAll();
				AssetCommon.DeleteAssetBundleCacheAll();
				Utils.ShowSimpleOkDialog(GameString.GetString("SYS_CACHE_CLEAR_COMPLETED"), delegate
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.SOFTWARE_RESET);
				});
			}
		});
	}

	/// <summary>
	/// The allocation buttons only change the local status; ButtonItemChange then restyles the
	/// pair, and the value is sent when the screen closes.
	/// </summary>
	private void OnButton_AllocationOFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			m_materialBoxStatus = UserStatusData.MATERIALBOX_STATUS.CARDBOXHAVEPRIORITY;
			AllocationOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			AllocationON.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Choosing material box priority also shows a warning dialog; the choice is kept even if the
	/// user just dismisses it.
	/// </summary>
	private void OnButton_AllocationON(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			m_materialBoxStatus = UserStatusData.MATERIALBOX_STATUS.MATERIALBOXHAVEPRIORITY;
			AllocationOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			AllocationON.GetComponent<EX2D_Button>().ButtonEnable = false;
			string title = GameString.GetString("MATERIALBOX_CARD_INIT_WARNING_TITLE");
			string message = GameString.GetString("MATERIALBOX_ALLOCATION_OPTION_WARNING_MESSAGE");
			Utils.ShowSimpleOkDialog(title, message);
			ButtonItemChange();
		}
	}

	private void OnButton_FollowBlockOFF(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			m_FollowBlockStatus = UserStatusData.FOLLOW_BLOCK_STATUS.NOTBLOCK;
			FollowBlockOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			FollowBlockON.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Blocking follows is local until close, and a warning dialog is shown; unblocking shows none.
	/// </summary>
	private void OnButton_FollowBlockON(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			m_FollowBlockStatus = UserStatusData.FOLLOW_BLOCK_STATUS.BLOCK;
			FollowBlockOFF.GetComponent<EX2D_Button>().ButtonEnable = false;
			FollowBlockON.GetComponent<EX2D_Button>().ButtonEnable = false;
			string title = GameString.GetString("FOLLOW_BLOCK_OPTION_WARNING_TITLE");
			string message = GameString.GetString("FOLLOW_BLOCK_OPTION_WARNING_MESSAGE");
			Utils.ShowSimpleOkDialog(title, message);
			ButtonItemChange();
		}
	}

	/// <summary>
	/// On status 1 the local fields are copied into PlayersStatus, the back button is restored and
	/// the screen is destroyed; any other status shows an error and leaves the screen open with its
	/// local edits kept.
	/// </summary>
	private void SetAutoAllocationSettingsComplete(int status)
	{
		if (status == 1)
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			// Computed before the copy below, because after the assignment the two values would
			// always match.
			bool flag = m_ReleaseAllAreaStatus != instance.releaseAllAreaStatus;
			instance.setMaterialBoxStatus((int)m_materialBoxStatus);
			instance.setSelectGenre(m_selectGenre);
			instance.followBlockStatus = m_FollowBlockStatus;
			instance.releaseAllAreaStatus = m_ReleaseAllAreaStatus;
			instance.sameEvolMaterialAllocationStatus = m_sameEvolMaterialAllocationStatus;
			SetAutoAllocationSettingCompleteDelegate_OK();
			IsBackButtonPress = true;
			UnityEngine.Object.Destroy(base.gameObject);
			// A release-all-area change needs fresh user data and a reload of the WORLD scene; the
			// reload happens whether or not that refresh succeeds.
			if (flag)
			{
				UpdateUserStatus();
			}
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, delegate
			{
				SetAutoAllocationSettingCompleteDelegate_OK();
			});
		}
	}

	/// <summary>
	/// Shared by the success path and the error dialog's OK; on error the user can edit again and
	/// retry by closing.
	/// </summary>
	private void SetAutoAllocationSettingCompleteDelegate_OK()
	{
		IsRequest = false;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
	}

	private void OnButton_QUEST_BUTTON_TRANSITION_World(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_QUEST_BUTTON_TRANSITION(0);
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Choosing Area clears the quest-button "new" icon, stores 1 immediately, redraws and then
	/// explains the change in a dialog.
	/// </summary>
	private void OnButton_QUEST_BUTTON_TRANSITION_Area(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			if (m_questButtonNewIcon.gameObject.activeSelf)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetOptionTutorial_QuestButton(1);
				m_questButtonNewIcon.gameObject.SetActive(false);
			}
			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_QUEST_BUTTON_TRANSITION(1);
			ButtonItemChange();
			string title = GameString.GetString("CONFIG_QUESTBUTTON_AREA_DLG_TITLE");
			string message = GameString.GetString("CONFIG_QUESTBUTTON_AREA_DLG_MSG");
			Utils.ShowSimpleOkDialog(title, message);
		}
	}

	/// <summary>
	/// The local status becomes ON only if the feature is not DISABLE; the explanation dialog is
	/// shown either way.
	/// </summary>
	private void OnButton_ENABLE_RELEASE_ALL_AREA(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			if (m_releaseAllAreaNewIcon.gameObject.activeSelf)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetOptionTutorial_ReleaseAllArea(1);
				m_releaseAllAreaNewIcon.gameObject.SetActive(false);
			}
			string title = GameString.GetString("CONFIG_RELEASE_ALL_AREA");
			string message = GameString.GetString("CONFIG_RELEASE_ALL_AREA_ON");
			if (m_ReleaseAllAreaStatus != UserStatusData.RELEASE_ALLAREA_STATUS.DISABLE)
			{
				m_ReleaseAllAreaStatus = UserStatusData.RELEASE_ALLAREA_STATUS.ON;
			}
			ButtonItemChange();
			Utils.ShowSimpleOkDialog(title, message);
		}
	}

	/// <summary>
	/// The local status becomes OFF only if the feature is not DISABLE; the change is sent when the
	/// screen closes.
	/// </summary>
	private void OnButton_DISABLE_RELEASE_ALL_AREA(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			if (m_releaseAllAreaNewIcon.gameObject.activeSelf)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetOptionTutorial_ReleaseAllArea(1);
				m_releaseAllAreaNewIcon.gameObject.SetActive(false);
			}
			if (m_ReleaseAllAreaStatus != UserStatusData.RELEASE_ALLAREA_STATUS.DISABLE)
			{
				m_ReleaseAllAreaStatus = UserStatusData.RELEASE_ALLAREA_STATUS.OFF;
			}
			ButtonItemChange();
		}
	}

	/// <summary>
	/// A positive status counts as success; on failure the error dialog's OK still leads to the
	/// WORLD reload.
	/// </summary>
	private void UpdateUserStatus()
	{
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(delegate(int status)
		{
			if (status > 0)
			{
				ReloadWorld();
			}
			else
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, delegate
				{
					ReloadWorld();
				});
			}
		});
	}

	private void ReloadWorld()
	{
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}

	private void OnButton_EASY_MODE_Normal(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			ChangeEasyMode(PlayersStatus.EASY_QUIZ.DISABLE);
		}
	}

	private void OnButton_EASY_MODE_Easy(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			ChangeEasyMode(PlayersStatus.EASY_QUIZ.ENABLE);
		}
	}

	/// <summary>
	/// Global GUI input is turned off for the round trip and turned back on when the response
	/// arrives, before the result is checked.
	/// </summary>
	private void ChangeEasyMode(PlayersStatus.EASY_QUIZ mode)
	{
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		QuizEasyModeAction action = new QuizEasyModeAction();
		action.Connect((int)mode, delegate(QuizEasyModeAction.ReceiveData reciveData)
		{
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			// A negative result shows an error dialog and leaves the stored easy-quiz value and
			// buttons unchanged.
			if (reciveData.result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, reciveData.result, delegate(int dialogResult)
				{
				});
			}
			else
			{
				if (m_easyQuizNewIcon.gameObject.activeInHierarchy)
				{
					EL_Singleton<PlayersStatus>.GetInstance().SetOptionTutorial_EasyQuizButton(1);
					m_easyQuizNewIcon.gameObject.SetActive(false);
				}
				// The local value is stored only after the server accepts it, and the server's
				// message, when non-empty, is shown under a fixed title.
				EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_EasyQuiz((int)mode);
				ButtonItemChange();
				if (!string.IsNullOrEmpty(reciveData.message))
				{
					string title = GameString.GetString("QUIZ_EASY_MODE_TITLE");
					Utils.ShowSimpleOkDialogBasic(title, reciveData.message);
				}
			}
		});
	}

	/// <summary>
	/// The local status changes only when the confirmation returns 1; any other answer leaves it as
	/// it was.
	/// </summary>
	private void OnButton_DISABLE_SameEvolMaterialAllocation(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			string title = GameString.GetString("CONFIG_MATERIALBOX_SAME_EVOL_CARD_TITLE");
			string message = GameString.GetString("CONFIG_MATERIALBOX_SAME_EVOL_CARD_BODY_DISABLE");
			Utils.ShowSimpleYesNoDialogBasic(title, message, delegate(int result)
			{
				if (result == 1)
				{
					m_sameEvolMaterialAllocationStatus = UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS.OFF;
					ButtonItemChange();
				}
			});
		}
	}

	/// <summary>
	/// The "new" icon is cleared as soon as the button is pressed, even if the user then declines
	/// the confirmation.
	/// </summary>
	private void OnButton_ENABLE_SameEvolMaterialAllocation(EX2D_Button button)
	{
		if (!IsBackButtonPress && !InputDisable)
		{
			if (m_sameEvolMaterialAllocationNewIcon.gameObject.activeSelf)
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetOption_SameEvolMaterialAllocationButton(1);
				m_sameEvolMaterialAllocationNewIcon.gameObject.SetActive(false);
			}
			string title = GameString.GetString("CONFIG_MATERIALBOX_SAME_EVOL_CARD_TITLE");
			string message = GameString.GetString("CONFIG_MATERIALBOX_SAME_EVOL_CARD_BODY_ENABLE");
			Utils.ShowSimpleYesNoDialogBasic(title, message, delegate(int result)
			{
				if (result == 1)
				{
					m_sameEvolMaterialAllocationStatus = UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS.ON;
					ButtonItemChange();
				}
			});
		}
	}
}
