/*
 * Runs a settings screen of seven ON/OFF button pairs plus a back button, keeping each pair's
 * sprites and enabled state in step with values held by the PlayersStatus singleton.
 * ButtonItemChange reads every setting and repaints all pairs; it runs from Init, every frame from
 * Update, and after handlers change a setting. Handlers write a setting, sometimes send a server
 * request or open an overlay prefab as a child, then repaint. Two flags gate input:
 * IsBackButtonPress stops the toggle handlers once closing starts, and IsRequest stops closing,
 * cache clearing and notification toggles while a server request is pending.
 */
using UnityEngine;

public class ConfigManager : ConfigBase
{
	/// <summary>
	/// Each numbered ON/OFF pair shows one setting, as ButtonItemChange reads them: 1 BGM, 2 SE, 3
	/// ZOKUSEI, 4 STOPPER, 5 UserParentStatus, 6 NOTIFACTIONFULL, 7 NOTIFGRIMORE.
	/// </summary>
	public exSprite ButtonON_1;	public exSprite ButtonOFF_1;
	public exSprite ButtonON_2;	public exSprite ButtonOFF_2;
	public exSprite ButtonON_3;	public exSprite ButtonOFF_3;
	public exSprite ButtonON_4;	public exSprite ButtonOFF_4;
	public exSprite ButtonON_5;	public exSprite ButtonOFF_5;
	public exSprite ButtonON_6;	public exSprite ButtonOFF_6;
	public exSprite ButtonON_7;	public exSprite ButtonOFF_7;
	
	public exSprite BackButton;
	
	/// <summary>
	/// Set only in OnButtonPressed_Close, just before Destroy; every toggle handler returns at once
	/// when it is true, so presses that land during teardown change nothing.
	/// </summary>
	bool IsBackButtonPress = false;
	/// <summary>
	/// True while a stopper or notification server request is pending; the back button stays
	/// disabled and unlinked until SetStopperOptionSettingCompleteDelegate_OK or a non-negative
	/// DelegateUserStatus clears it.
	/// </summary>
	bool IsRequest = false;
	
	protected override void Initialize()
    {
		
	}
	
	
	void Start ()
    {
		
	}

    // Update is called once per frame
    void Update()
    {
		// Repainting every frame means a setting changed elsewhere in PlayersStatus shows within
		// one frame, and ButtonEnable values set on the seven pairs by other methods are re-set
		// from the stored settings on the next frame.
		ButtonItemChange();
    }

    public override void Init()
    {
        // Repaints at once so the pairs are correct before the first Update runs.
        ButtonItemChange();
    }

    /// <summary>
    /// For each pair the enabled button gets the "2"-suffixed sprite and the other gets the plain
    /// sprite and is disabled, so only the button that switches away from the stored value can be
    /// pressed. Example: BGM is 0 after OnButton_BGMON, so OFF shows btn_off2 and is enabled while
    /// ON shows btn_on and is disabled. BGM, SE and ZOKUSEI take that branch on 0, STOPPER and both
    /// notification settings on 1, and pair 5 on UserParentStatus being true.
    /// </summary>
    public override void ButtonItemChange()
    {
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BGM() == 0)
        {
            ButtonOFF_1.SetSprite(ButtonOFF_1.atlas, ButtonOFF_1.atlas.GetIndexByName("btn_off2"));
            ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on"));
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_1.SetSprite(ButtonOFF_1.atlas, ButtonOFF_1.atlas.GetIndexByName("btn_off"));
            ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        // Commit runs after either branch so both sprites pick up the sprite just set.
        ButtonON_1.Commit();
        ButtonOFF_1.Commit();

        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 0)
        {
            ButtonOFF_2.SetSprite(ButtonOFF_2.atlas, ButtonOFF_2.atlas.GetIndexByName("btn_off2"));
            ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on"));
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_2.SetSprite(ButtonOFF_2.atlas, ButtonOFF_2.atlas.GetIndexByName("btn_off"));
            ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_2.Commit();
        ButtonOFF_2.Commit();

        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_ZOKUSEI() == 0)
        {
            ButtonOFF_3.SetSprite(ButtonOFF_3.atlas, ButtonOFF_3.atlas.GetIndexByName("btn_off2"));
            ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on"));
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_3.SetSprite(ButtonOFF_3.atlas, ButtonOFF_3.atlas.GetIndexByName("btn_off"));
            ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_3.Commit();
        ButtonOFF_3.Commit();
        
        // From here the test flips to 1, matching the handlers: OnButton_STOPPEROFF's successful
        // request stores 0, which lands in the else branch and enables ON.
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == 1)
        {
            ButtonOFF_4.SetSprite(ButtonOFF_4.atlas, ButtonOFF_4.atlas.GetIndexByName("btn_off2"));
            ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on"));
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_4.SetSprite(ButtonOFF_4.atlas, ButtonOFF_4.atlas.GetIndexByName("btn_off"));
            ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_4.Commit();
        ButtonOFF_4.Commit();

        // Pair 5 reads a bool rather than a config value, and no handler here writes it; it only
        // changes outside this class.
        if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus == true)
        {
            ButtonOFF_5.SetSprite(ButtonOFF_5.atlas, ButtonOFF_5.atlas.GetIndexByName("btn_off2"));
            ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on"));
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_5.SetSprite(ButtonOFF_5.atlas, ButtonOFF_5.atlas.GetIndexByName("btn_off"));
            ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_5.Commit();
        ButtonOFF_5.Commit();

        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL() == 1)
        {
            ButtonOFF_6.SetSprite(ButtonOFF_6.atlas, ButtonOFF_6.atlas.GetIndexByName("btn_off2"));
            ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on"));
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_6.SetSprite(ButtonOFF_6.atlas, ButtonOFF_6.atlas.GetIndexByName("btn_off"));
            ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_6.Commit();
        ButtonOFF_6.Commit();

        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE() == 1)
        {
            ButtonOFF_7.SetSprite(ButtonOFF_7.atlas, ButtonOFF_7.atlas.GetIndexByName("btn_off2"));
            ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on"));
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
        else
        {
            ButtonOFF_7.SetSprite(ButtonOFF_7.atlas, ButtonOFF_7.atlas.GetIndexByName("btn_off"));
            ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on2"));
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        ButtonON_7.Commit();
        ButtonOFF_7.Commit();
    }
	
    /// <summary>
    /// Stores 1 for BGM, then has SoundManager reapply the configuration to the current track so
    /// the change is heard immediately, then repaints.
    /// </summary>
    void OnButton_BGMOFF( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_BGM(1);
        EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM());
		ButtonItemChange();
	}
    void OnButton_BGMON( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_BGM(0);
        EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM());
		ButtonItemChange();
	}
    void OnButton_SEOFF( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SE(1);
		ButtonItemChange();
	}
    /// <summary>
    /// The Decide sound plays only after SE is stored as 0 and the pair repainted.
    /// </summary>
    void OnButton_SEON( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SE(0);
		ButtonItemChange();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
	}
    void OnButton_ZOKUSEIOFF( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(1);
		ButtonItemChange();
	}
    void OnButton_ZOKUSEION( EX2D_Button button ){
		if (IsBackButtonPress == true) { return; }
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(0);
		ButtonItemChange();
	}

	/// <summary>
	/// Holds the most recently instantiated overlay; each opener overwrites it, so earlier overlays
	/// are no longer referenced here.
	/// </summary>
	GameObject option_obj;
	
    /// <summary>
    /// Unlike the other stopper and notification handlers, this does not check IsRequest first. It
    /// sets IsRequest, disables and unlinks the back button and disables pair 4, then asks the
    /// server to set the stopper flag to 0, with SetStopperOptionSettingsComplete as the callback.
    /// </summary>
    void OnButton_STOPPEROFF( EX2D_Button button ){

        if (IsBackButtonPress == true) { return; }

        IsRequest = true;

        BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;		

        ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;

        NetworkRequestManager.GetInstance().requestSetStopperFlag(0, SetStopperOptionSettingsComplete);

    }

    /// <summary>
    /// Sets pair 4's enabled flags directly: the first argument goes to the OFF button, the second
    /// to ON.
    /// </summary>
    public void SetStopperButton(bool _param_1, bool _param_2)
    {
        ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
        ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = _param_2;
    }

    /// <summary>
    /// Same as SetStopperButton but for pair 5.
    /// </summary>
    public void SetAnshinButton(bool _param_1, bool _param_2)
    {
        ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
        ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = _param_2;
    }

    /// <summary>
    /// Status 1 counts as success: an OK dialog is shown, STOPPER is stored as 0 locally and the
    /// pair repainted; any other status shows a network error dialog and leaves the stored value
    /// unchanged. Both dialogs call SetStopperOptionSettingCompleteDelegate_OK on close, so the
    /// screen stays locked until the dialog is dismissed.
    /// </summary>
    void SetStopperOptionSettingsComplete(int status)
    {
        if (status == 1)
        {
            string _title = GameString.GetString("STOPPER_TITLE");
            string _message = GameString.GetString("STOPPER_OFF");
            // The dialog prefab is instantiated before the DialogManager setup calls, the same
            // order every dialog in this class uses.
            Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, _title, _message);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				SetStopperOptionSettingCompleteDelegate_OK(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

            EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_STOPPER(0);

            ButtonItemChange();
        }
        else
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (int result) => {
				SetStopperOptionSettingCompleteDelegate_OK(result);
			});

            ButtonItemChange();
        }
    }
    /// <summary>
    /// Ignores the dialog result; both success and failure end here to clear IsRequest and restore
    /// the back button.
    /// </summary>
    void SetStopperOptionSettingCompleteDelegate_OK(int result)
    {
        IsRequest = false;

        BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
        BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
    }

    /// <summary>
    /// Disables pair 4 and opens the StopperManager overlay as a child; no request flag is set
    /// here.
    /// </summary>
    void OnButton_STOPPERON(EX2D_Button button)
    {
        if (IsBackButtonPress == true) { return; }

        ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;

        option_obj = Instantiate(Resources.Load("Prefabs/Advanced/StopperManager")) as GameObject;
        option_obj.transform.parent = this.gameObject.transform;
        // Every overlay in this class is placed at the parent's origin offset to -30 on z.
        option_obj.transform.localPosition = new Vector3(0, 0, -30.0F);
    }

    /// <summary>
    /// Pair 5 is disabled either way, but the SafetyCheckManager overlay opens only when
    /// UserParentStatus is true; otherwise nothing else happens.
    /// </summary>
    void OnButton_ANSHINOFF(EX2D_Button button)
    {
        if (IsBackButtonPress == true) { return; }

        ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;

        if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus == true)
        {
            option_obj = Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckManager")) as GameObject;
            option_obj.transform.parent = this.gameObject.transform;
            option_obj.transform.localPosition = new Vector3(0, 0, -30.0F);
        }
    }

	/// <summary>
	/// Turning this notification off is local only: store 0, repaint and reschedule local
	/// notifications, with no server call, unlike the ON handler.
	/// </summary>
	void OnButton_NOTIFACTIONFULLOFF( EX2D_Button button ){
		
		if (IsRequest == true) { return; }
		if (IsBackButtonPress == true) { return; }
		
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFACTIONFULL(0);
        ButtonItemChange();
        EL_Singleton<PlayersStatus>.GetInstance().setUserLocalNotifications();
     }

    /// <summary>
    /// The new value is stored and shown first; the screen is then locked while user status data is
    /// fetched, and DelegateUserStatus unlocks it.
    /// </summary>
    void OnButton_NOTIFACTIONFULLON(EX2D_Button button)
    {
		
		if (IsRequest == true) { return; }
		if (IsBackButtonPress == true) { return; }
		
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFACTIONFULL(1);
        ButtonItemChange();

        IsRequest = true;

        BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;

        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
    }
	
	void OnButton_NOTIFGRIMOREOFF( EX2D_Button button ){
		
		if (IsRequest == true) { return; }
		if (IsBackButtonPress == true) { return; }
		
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFGRIMORE(0);
        ButtonItemChange();
        EL_Singleton<PlayersStatus>.GetInstance().setUserLocalNotifications();
    }

    void OnButton_NOTIFGRIMOREON(EX2D_Button button)
    {
		
		if (IsRequest == true) { return; }
		if (IsBackButtonPress == true) { return; }
		
        EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFGRIMORE(1);
        ButtonItemChange();

        IsRequest = true;

        BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;

        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
    }

    /// <summary>
    /// A negative status shows a network error dialog whose close re-sends the same request with
    /// this callback, so IsRequest and the back-button lock last until a call returns zero or more.
    /// Example: status -1 shows the dialog and retries; status 0 unlocks.
    /// </summary>
    void DelegateUserStatus(int status)
    {
        if (status < 0)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (int result) => {
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
			});
            return;
        }

        IsRequest = false;

        BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
        BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
    }

    /// <summary>
    /// Disables pair 5; when UserParentStatus is not true, an information dialog is shown and
    /// closing it opens SafetyManager through onSafetyDelegate_OK. When it is true, nothing more
    /// happens.
    /// </summary>
    void OnButton_ANSHINON(EX2D_Button button)
    {
        if (IsBackButtonPress == true) { return; }

        ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;

        if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus != true)
        {
            string _title = GameString.GetString("SAFETY_TITLE");
            string _message = GameString.GetString("STOPPER_DIALOG_INFOMATION");
            Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, _title, _message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onSafetyDelegate_OK);
        }
    }

    /// <summary>
    /// Ignores the dialog result and always opens the SafetyManager overlay.
    /// </summary>
    void onSafetyDelegate_OK( int result )
    {
        option_obj = Instantiate(Resources.Load("Prefabs/Advanced/SafetyManager")) as GameObject;
        option_obj.transform.parent = this.gameObject.transform;
        option_obj.transform.localPosition = new Vector3(0, 0, -30.0F);
    }

    /// <summary>
    /// Neither IsRequest nor IsBackButtonPress is checked here. Advanced users branch on their
    /// type: 3 opens the quiz confirmation, 4 the Google confirmation, and any other type does
    /// nothing. Other users see AdvancedInfo and then AdvancedManager.
    /// </summary>
    public void OnButtonAccount( EX2D_Button button ){

        PlayersStatus PlayersStatusInstance = EL_Singleton<PlayersStatus>.GetInstance();

        if (PlayersStatusInstance.IsAdvancedUser()){

            int type = PlayersStatusInstance.GetAdvancedUserType();

            switch (type){
                case 3:
                {
                    GameObject _obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmQuiz")) as GameObject;
                    _obj.transform.parent = transform;
                    _obj.transform.localPosition = new Vector3(0, 0, -30.0F);
                    _obj.transform.localScale = Vector3.one;
                    // A PASSWORD result opens the password change overlay and SECRET opens the
                    // secret change overlay; any other result opens nothing. Both follow-up
                    // callbacks are empty.
                    _obj.GetComponent<AdvancedConfirmQuiz>().Open( PlayersStatusInstance.GetAdvancedUserAccount(), PlayersStatusInstance.IsViewNewGamePlus(), (result)=>{
                        if (result == AdvancedConfirmQuiz.RESULT.PASSWORD){
                            GameObject _obj02 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeQuiz")) as GameObject;
                            _obj02.transform.parent = transform;
                            _obj02.transform.localPosition = new Vector3(0, 0, -30.0F);
                            _obj02.transform.localScale = Vector3.one;
                            _obj02.GetComponent<AdvancedPasswordChangeQuiz>().Open( (_result) => {

                                } );
                        }
                        else if (result == AdvancedConfirmQuiz.RESULT.SECRET){
                            GameObject _obj02 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedSecretChange")) as GameObject;
                            _obj02.transform.parent = transform;
                            _obj02.transform.localPosition = new Vector3(0, 0, -30.0F);
                            _obj02.transform.localScale = Vector3.one;
                            _obj02.GetComponent<AdvancedSecretChange>().Open( (_result) => {

                                } );                        
                        }
                    });
                }
                break;

                case 4:
                {
                    // Read once before opening, so the title key and the follow-up choice in the
                    // callback both use the value from open time.
                    bool isGoogleAccountPasswordSet = PlayersStatusInstance.IsGoogleAccountPasswordSet();

                    GameObject _obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmGoogle")) as GameObject;
                    _obj.transform.parent = transform;
                    _obj.transform.localPosition = new Vector3(0, 0, -30.0F);
                    _obj.transform.localScale = Vector3.one;
                    // The title key is "ADVANCED_PASSWORD_GOOGLE" when no password is set and
                    // "ADVANCED_PASSWORD_CHANGE" when one is.
                    _obj.GetComponent<AdvancedConfirmGoogle>().Open( GameString.GetString(isGoogleAccountPasswordSet == false ? "ADVANCED_PASSWORD_GOOGLE" : "ADVANCED_PASSWORD_CHANGE"), PlayersStatusInstance.GetAdvancedUserAccount(true), PlayersStatusInstance.IsViewNewGamePlus(), (result)=>{
                        if (result == AdvancedConfirmGoogle.RESULT.PASSWORD){
                            // With a password already set, PASSWORD leads to the change overlay;
                            // without one, to the input overlay.
                            if (isGoogleAccountPasswordSet == true){
                                GameObject _obj02 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeGoogle")) as GameObject;
                                _obj02.transform.parent = transform;
                                _obj02.transform.localPosition = new Vector3(0, 0, -30.0F);
                                _obj02.transform.localScale = Vector3.one;
                                _obj02.GetComponent<AdvancedPasswordChangeGoogle>().Open( (_result) => {

                                    } );

                            } else {

                                GameObject _obj02 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInputGooglePassword")) as GameObject;
                                _obj02.transform.parent = transform;
                                _obj02.transform.localPosition = new Vector3(0, 0, -30.0F);
                                _obj02.transform.localScale = Vector3.one;
                                _obj02.GetComponent<AdvancedInputGooglePassword>().Open( (_result) => {
                                } );
                            }
                        }
                    });
                }
                break;
            }

        } else {

            option_obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInfo0001")) as GameObject;
            option_obj.transform.parent = this.gameObject.transform;
            option_obj.transform.localPosition = new Vector3(0, 0, -30.0F);

            // The result is ignored: closing AdvancedInfo in any way opens AdvancedManager, which
            // replaces the overlay held in option_obj.
            option_obj.GetComponent<AdvancedInfo>().Open( (AdvancedInfo.RESULT result) => {

                option_obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedManager")) as GameObject;
                option_obj.transform.parent = transform;
                option_obj.transform.localPosition = new Vector3(0, 0, -30.0F);
                option_obj.GetComponent<AdvancedManager>().Open( (_result) => {

                } );

            } );
        } 
    }

    /// <summary>
    /// Refuses to close while a request is pending. IsBackButtonPress is set before Destroy because
    /// Unity destroys the object only at the end of the frame, and presses handled before then must
    /// be ignored.
    /// </summary>
    public override void OnButtonPressed_Close( EX2D_Button button ){

        if (IsRequest == true) { return; }

		IsBackButtonPress = true;
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Refuses while a request is pending. A yes/no warning opens first; only RESULT_YES deletes
    /// the image cache and the asset bundle cache and then shows a completion dialog, and any other
    /// result leaves both caches untouched.
    /// </summary>
    public void OnButtonPressed_CacheClear(EX2D_Button button)
    {

		if (IsRequest == true) { return; }

		Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("SYS_CACHE_CLEAR_WARNING"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
			if (result == DialogManager.RESULT_YES)
			{
				ImageCache.DeleteImageCacheAll();
				AssetCommon.DeleteAssetBundleCacheAll();

				Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SYS_CACHE_CLEAR_COMPLETED"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			}
		} );
    }


}
