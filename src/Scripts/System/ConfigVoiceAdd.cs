/*
 * Drives a settings sub-page of five ON/OFF button pairs, each mirroring a value held by the
 * PlayersStatus singleton. A handler either writes its value directly, sends a server request, or
 * opens a child panel. ButtonItemChange then redraws every pair from the stored values. Update
 * redraws each frame except while IsRequest is set or a child panel held in option_obj exists, so
 * buttons disabled for a request or panel stay disabled until it ends. While a request is pending,
 * IsRequest also blocks closing and the notification handlers, the back button is turned off, and
 * the request callbacks clear it again.
 */
using UnityEngine;

/// <summary>
/// オプション設定音声サブページ
/// </summary>
public class ConfigVoiceAdd : ConfigBase
{
	/// <summary>
	/// Each numbered pair shows one setting: 3 is ZOKUSEI, 4 is STOPPER, 5 is UserParentStatus, 6
	/// is NOTIFACTIONFULL and 7 is NOTIFGRIMORE.
	/// </summary>
	public exSprite ButtonON_3;
	public exSprite ButtonOFF_3;
	
	public exSprite ButtonON_4;
	public exSprite ButtonOFF_4;
	
	public exSprite ButtonON_5;
	public exSprite ButtonOFF_5;
	
	public exSprite ButtonON_6;
	public exSprite ButtonOFF_6;
	
	public exSprite ButtonON_7;
	public exSprite ButtonOFF_7;
	
	/// <summary>
	/// Disabled and unlinked from the back action while a server request is pending, then restored
	/// by the request callbacks.
	/// </summary>
	public exSprite BackButton;
	
	//戻るボタンを押されたかどうか
	private bool IsBackButtonPress = false;
	/// <summary>
	/// True from sending a server request until its callback unlocks the page; while true, Update
	/// stops redrawing and closing is refused.
	/// </summary>
	private bool IsRequest         = false;
	
	/// <summary>
	/// Child panel currently opened over this page; while it exists, Update leaves the buttons as
	/// they are, and once it is destroyed, the Unity null check lets Update resync them.
	/// </summary>
	private GameObject option_obj;
	
	protected override void Initialize ()
	{
	}
	
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{	
		//通信中や設定画面を開いている間はボタンを戻さない
		if(!IsRequest && option_obj == null)
			ButtonItemChange();
	}

	/// <summary>
	/// Brings all pairs in line with the stored settings when the page is opened.
	/// </summary>
	public override void Init()
	{
		
		ButtonItemChange();
	}
	
	/// <summary>
	/// For each pair, the button matching the stored state gets the plain sprite and is disabled,
	/// while the other gets its "2" sprite and stays clickable. For example, STOPPER == 1 gives
	/// ON_4 "btn_on" disabled and OFF_4 "btn_off2" enabled.
	/// </summary>
	public override void ButtonItemChange()
	{
		// ZOKUSEI is inverted: 0 selects ON, matching OnButton_ZOKUSEION storing 0, and any other
		// value selects OFF.
		if(PlayersStatus.GetInstance().GetConfigStatus_ZOKUSEI() == 0){
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas,ButtonOFF_3.atlas.GetIndexByName("btn_off2"),false);
			ButtonON_3.SetSprite(ButtonON_3.atlas,ButtonON_3.atlas.GetIndexByName("btn_on"),false);
			
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = false;
		}else{
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas,ButtonOFF_3.atlas.GetIndexByName("btn_off"),false);
			ButtonON_3.SetSprite(ButtonON_3.atlas,ButtonON_3.atlas.GetIndexByName("btn_on2"),false);
			
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		ButtonON_3.Commit();
		ButtonOFF_3.Commit();
		
		// STOPPER and both notification settings select ON only when exactly 1; any other value
		// shows OFF.
		if(PlayersStatus.GetInstance().GetConfigStatus_STOPPER() == 1){
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas,ButtonOFF_4.atlas.GetIndexByName("btn_off2"),false);
			ButtonON_4.SetSprite(ButtonON_4.atlas,ButtonON_4.atlas.GetIndexByName("btn_on"),false);
			
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		}else{
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas,ButtonOFF_4.atlas.GetIndexByName("btn_off"),false);
			ButtonON_4.SetSprite(ButtonON_4.atlas,ButtonON_4.atlas.GetIndexByName("btn_on2"),false);
			
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		ButtonON_4.Commit();
		ButtonOFF_4.Commit();
		
		// Pair 5 reads the bool UserParentStatus directly: true selects ON.
		if(PlayersStatus.GetInstance().UserParentStatus == true){
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas,ButtonOFF_5.atlas.GetIndexByName("btn_off2"),false);
			ButtonON_5.SetSprite(ButtonON_5.atlas,ButtonON_5.atlas.GetIndexByName("btn_on"),false);
			
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		}else{
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas,ButtonOFF_5.atlas.GetIndexByName("btn_off"),false);
			ButtonON_5.SetSprite(ButtonON_5.atlas,ButtonON_5.atlas.GetIndexByName("btn_on2"),false);
			
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		ButtonON_5.Commit();
		ButtonOFF_5.Commit();

		if(PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL() == 1){
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas,ButtonOFF_6.atlas.GetIndexByName("btn_off2"),false);
			ButtonON_6.SetSprite(ButtonON_6.atlas,ButtonON_6.atlas.GetIndexByName("btn_on"),false);
			
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = false;
		}else{
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas,ButtonOFF_6.atlas.GetIndexByName("btn_off"),false);
			ButtonON_6.SetSprite(ButtonON_6.atlas,ButtonON_6.atlas.GetIndexByName("btn_on2"),false);
			
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		ButtonON_6.Commit();
		ButtonOFF_6.Commit();
		
		if(PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE() == 1){
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas,ButtonOFF_7.atlas.GetIndexByName("btn_off2"),false);
			ButtonON_7.SetSprite(ButtonON_7.atlas,ButtonON_7.atlas.GetIndexByName("btn_on"),false);
			
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = false;
		}else{
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas,ButtonOFF_7.atlas.GetIndexByName("btn_off"),false);
			ButtonON_7.SetSprite(ButtonON_7.atlas,ButtonON_7.atlas.GetIndexByName("btn_on2"),false);
			
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		
		ButtonON_7.Commit();
		ButtonOFF_7.Commit();
		
		
		
	}
	
	/// <summary>
	/// SoundControl is not stored in option_obj, so Update keeps redrawing the pairs while it is
	/// open.
	/// </summary>
	void OnButtonSoundControl(EX2D_Button button)
	{
		// See OnButtonPressed_Close: this drops presses arriving after the page has started
		// closing.
		if(IsBackButtonPress)
			return;
		
		GameObject obj = Instantiate(Resources.Load("Prefabs/TopMenu/SoundControl")) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
		obj.transform.localScale = Vector3.one;
	}
	
	void OnButton_ZOKUSEIOFF(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;
		// OFF stores 1 and ON stores 0, matching the inverted check in ButtonItemChange. There is
		// no server call, so the redraw is immediate.
		PlayersStatus.GetInstance().SetConfigStatus_ZOKUSEI(1);
		ButtonItemChange();
		
	}
	
	void OnButton_ZOKUSEION(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;
		PlayersStatus.GetInstance().SetConfigStatus_ZOKUSEI(0);
		ButtonItemChange();
		
	}
	
	/// <summary>
	/// Turning STOPPER off goes through the server: IsRequest is set and the back button and pair 4
	/// are locked, so Update leaves them alone until SetStopperOptionSettingsComplete and its
	/// dialog finish.
	/// </summary>
	void OnButton_STOPPEROFF(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;
		
		IsRequest = true;
		
		BackButton.GetComponent<EX2D_Button>().ButtonEnable         = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		
		//通信してでサーバー側の勇者の心得「OFF」にする
		//勇者の心得・OFF
		NetworkRequestManager.GetInstance().requestSetStopperFlag(0,SetStopperOptionSettingsComplete);
	}
	
	/// <summary>
	/// Sets pair 4's enabled flags, first OFF and then ON. The next Update overwrites them unless
	/// IsRequest is set or option_obj exists.
	/// </summary>
	public void SetStopperButton(bool _param_1,bool _param_2)
	{
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = _param_2;
	}

	/// <summary>
	/// Same as SetStopperButton, for pair 5.
	/// </summary>
	public void SetAnshinButton(bool _param_1,bool _param_2)
	{
		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = _param_2;		
	}
	
	/// <summary>
	/// Status 1 is success: only then is the local STOPPER set to 0 and an OK dialog shown. Any
	/// other status shows the network error dialog and leaves STOPPER unchanged. Both paths redraw
	/// at once, which re-enables pair 4, and both unlock the page through
	/// SetStopperOptionSettingCompleteDelegate_OK when their dialog closes.
	/// </summary>
	void SetStopperOptionSettingsComplete(int status)
	{
		if(status == 1){
			
			//ダイアログの設定
			string stopper_title = GameString.GetString("STOPPER_TITLE");
			string message = GameString.GetString("STOPPER_OFF");
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,stopper_title,message);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result){
				SetStopperOptionSettingCompleteDelegate_OK(result);
			});
			DialogManager.GetInstance().SetAutoDestroy(true);
			
			PlayersStatus.GetInstance().SetConfigStatus_STOPPER(0);
			
			ButtonItemChange();
		}else{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK,status,delegate(int result){
			SetStopperOptionSettingCompleteDelegate_OK(result);
			},0);
			ButtonItemChange();
		}
	}
	
	/// <summary>
	/// Ends the lock taken in OnButton_STOPPEROFF: clearing IsRequest lets Update and closing
	/// resume.
	/// </summary>
	void SetStopperOptionSettingCompleteDelegate_OK(int result)
	{
		IsRequest = false;
		
		BackButton.GetComponent<EX2D_Button>().ButtonEnable         = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
	}
	
	/// <summary>
	/// Turning STOPPER on does not change the value here; StopperManager is opened as option_obj,
	/// and Update keeps pair 4 disabled until that panel is destroyed.
	/// </summary>
	void OnButton_STOPPERON(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;

		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/StopperManager"));
		option_obj.transform.parent = this.gameObject.transform;
		option_obj.transform.localPosition	= new Vector3(0.0f,0.0f,-30.0f);
	}
	
	/// <summary>
	/// Both buttons are disabled first.
	/// </summary>
	void OnButton_ANSHINOFF(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;

		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		// SafetyCheckManager opens only when UserParentStatus is true; otherwise option_obj stays
		// null and the next Update re-enables pair 5.
		if(PlayersStatus.GetInstance().UserParentStatus == true){
			option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckManager"));
			option_obj.transform.parent = this.gameObject.transform;
			option_obj.transform.localPosition	= new Vector3(0.0f,0.0f,-30.0f);
		}
	}
	
	/// <summary>
	/// Turning a notification off only changes the local value and then calls
	/// setUserLocalNotifications; no server request or lock is involved.
	/// </summary>
	void OnButton_NOTIFACTIONFULLOFF(EX2D_Button button)
	{
		if(IsRequest)
			return;
		
		if(IsBackButtonPress)
			return;
		
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFACTIONFULL(0);
		ButtonItemChange();			
		PlayersStatus.GetInstance().setUserLocalNotifications();
	}
	
	/// <summary>
	/// The value 1 is stored first, so the redraw shows ON at once. The page then stays locked
	/// until DelegateUserStatus receives the user-status reply.
	/// </summary>
	void OnButton_NOTIFACTIONFULLON(EX2D_Button button)
	{
		if(IsRequest)
			return;
		
		if(IsBackButtonPress)
			return;
				
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFACTIONFULL(1);
		ButtonItemChange();
		
		IsRequest = true;
		
		BackButton.GetComponent<EX2D_Button>().ButtonEnable         = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		
		PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
		
	}
	
	/// <summary>
	/// Same flow as OnButton_NOTIFACTIONFULLOFF, for NOTIFGRIMORE.
	/// </summary>
	void OnButton_NOTIFGRIMOREOFF(EX2D_Button button)
	{
		if(IsRequest)
			return;
		
		if(IsBackButtonPress)
			return;
		
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFGRIMORE(0);
		ButtonItemChange();				
		PlayersStatus.GetInstance().setUserLocalNotifications();
	}
	
	/// <summary>
	/// Same flow as OnButton_NOTIFACTIONFULLON, for NOTIFGRIMORE.
	/// </summary>
	void OnButton_NOTIFGRIMOREON(EX2D_Button button)
	{
		if(IsRequest)
			return;
		
		if(IsBackButtonPress)
			return;
		
		PlayersStatus.GetInstance().SetConfigStatus_NOTIFGRIMORE(1);
		ButtonItemChange();
		
		IsRequest = true;
		
		BackButton.GetComponent<EX2D_Button>().ButtonEnable         = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		
		PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
	}
	
	/// <summary>
	/// A negative status is a communication error. Closing the error dialog re-sends the same
	/// request with this method as its callback, so the page stays locked and retries until a zero
	/// or positive status arrives, which unlocks it.
	/// </summary>
	private void DelegateUserStatus(int status)
	{
		//通信エラー
		if(status < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK,status,
				delegate(int result){
								PlayersStatus.GetInstance().NetworkRequest_UserStatusData(DelegateUserStatus);
				},
				0
			);
			return;
		}
		
		IsRequest = false;
		
		BackButton.GetComponent<EX2D_Button>().ButtonEnable         = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
		
	}
	
	
	/// <summary>
	/// If UserParentStatus is already true, nothing opens and the next Update re-enables pair 5.
	/// Otherwise an info dialog is shown, and SafetyManager opens only after it closes; until then
	/// option_obj is null, so Update keeps redrawing pair 5.
	/// </summary>
	void OnButton_ANSHINON(EX2D_Button button)
	{
		if(IsBackButtonPress)
			return;

		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		if(PlayersStatus.GetInstance().UserParentStatus == false){
			
			
			string safety_title   = GameString.GetString("SAFETY_TITLE");
			string safety_message = GameString.GetString("STOPPER_DIALOG_INFOMATION");
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,safety_title,safety_message);
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(onSafetyDelegate_OK));
		}
		

	}
		
	/// <summary>
	/// Storing the panel in option_obj stops Update from redrawing while it is open.
	/// </summary>
	void onSafetyDelegate_OK(int result)
	{
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyManager"));
		option_obj.transform.parent = this.gameObject.transform;
		option_obj.transform.localPosition	= new Vector3(0.0f,0.0f,-30.0f);
	}
	
	/// <summary>
	/// Advanced users of type 3 get AdvancedConfirmQuiz and those of type 4 get
	/// AdvancedConfirmGoogle; other advanced types open nothing. These panels are not stored in
	/// option_obj, so Update keeps running. Users who are not advanced see AdvancedInfo first.
	/// </summary>
	public void OnButtonAccount(EX2D_Button button)
	{
		PlayersStatus playersStatus = PlayersStatus.GetInstance();
		
		if(playersStatus.IsAdvancedUser())
		{
			int advancedUserType = playersStatus.GetAdvancedUserType();
			
			if(advancedUserType == 3){
				GameObject obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmQuiz")) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
				obj.transform.localScale = Vector3.one;
				
				// PASSWORD opens AdvancedPasswordChangeQuiz and SECRET opens AdvancedSecretChange;
				// any other result does nothing, and the results of these child panels are
				// ignored.
				obj.GetComponent<AdvancedConfirmQuiz>().Open(playersStatus.GetAdvancedUserAccount(false),playersStatus.IsViewNewGamePlus(),delegate(AdvancedConfirmQuiz.RESULT result) {
					if(result == AdvancedConfirmQuiz.RESULT.PASSWORD){
						GameObject obj2 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeQuiz")) as GameObject;
						obj2.transform.parent = transform;
						obj2.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
						obj2.transform.localScale = Vector3.one;
						
						obj2.GetComponent<AdvancedPasswordChangeQuiz>().Open(delegate(AdvancedPasswordChangeQuiz.RESULT _result) {
						});
						
					}
					else if(result == AdvancedConfirmQuiz.RESULT.SECRET)
					{
						GameObject obj3 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedSecretChange")) as GameObject;
						obj3.transform.parent = transform;
						obj3.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
						obj3.transform.localScale = Vector3.one;
						
						obj3.GetComponent<AdvancedSecretChange>().Open(delegate(AdvancedSecretChange.RESULT _result) {
						});
						
					}
				});
				
			}
			else if(advancedUserType == 4)
			{
				// Read once and used for both the label and the PASSWORD branch: with a password
				// already set, AdvancedPasswordChangeGoogle opens, otherwise
				// AdvancedInputGooglePassword.
				bool isGoogleAccountPasswordSet = EL_Singleton<PlayersStatus>.GetInstance().IsGoogleAccountPasswordSet();
				
				GameObject obj = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmGoogle")) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
				obj.transform.localScale = Vector3.one;
				
				obj.GetComponent<AdvancedConfirmGoogle>().Open(GameString.GetString((!isGoogleAccountPasswordSet)?"ADVANCED_PASSWORD_GOOGLE":"ADVANCED_PASSWORD_CHANGE"), playersStatus.GetAdvancedUserAccount(true), playersStatus.IsViewNewGamePlus(), delegate(AdvancedConfirmGoogle.RESULT result) {
					if(result == AdvancedConfirmGoogle.RESULT.PASSWORD){
						if(isGoogleAccountPasswordSet == true)
						{
							GameObject obj2 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeGoogle")) as GameObject;
							obj2.transform.parent = transform;
							obj2.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
							obj2.transform.localScale = Vector3.one;
							obj2.GetComponent<AdvancedPasswordChangeGoogle>().Open(delegate(AdvancedPasswordChangeGoogle.RESULT _result) {});
						}
						else
						{
							GameObject obj3 = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInputGooglePassword")) as GameObject;
							obj3.transform.parent = transform;
							obj3.transform.localPosition = new Vector3(0.0f,0.0f,-30.0f);
							obj3.transform.localScale = Vector3.one;
							obj3.GetComponent<AdvancedInputGooglePassword>().Open(delegate(AdvancedInputGooglePassword.RESULT _result) {});
						}
					}
				});	
			}
		}
		else
		{
			option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInfo0001"));
			option_obj.transform.parent = this.gameObject.transform;
			option_obj.transform.localPosition	= new Vector3(0.0f,0.0f,-30.0f);
			// Whatever result AdvancedInfo reports, AdvancedManager is opened and replaces it in
			// option_obj.
			option_obj.GetComponent<AdvancedInfo>().Open(delegate(AdvancedInfo.RESULT result) {
				option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedManager"));
				option_obj.transform.parent = this.gameObject.transform;
				option_obj.transform.localPosition	= new Vector3(0.0f,0.0f,-30.0f);
				option_obj.GetComponent<AdvancedManager>().Open(delegate(AdvancedManager.RESULT _result) {
					
				});
			});
		}
	}
	
	
	// Callback on a button pressed
	public override void OnButtonPressed_Close (EX2D_Button button){
		
		//既に要求を送っていたらイベントを抑制
		if(IsRequest)
			return;
		
		// Unity defers Destroy to the end of the frame, so this flag makes handlers that still
		// fire in that frame return early.
		IsBackButtonPress = true;
		GameObject.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Refused while a request is pending. Only RESULT_YES from the YES/NO dialog deletes both the
	/// image cache and the asset bundle cache; an OK dialog then confirms it.
	/// </summary>
	public void OnButtonPressed_CacheClear (EX2D_Button button){
		
		if(IsRequest)
			return;

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO,null,GameString.GetString("SYS_CACHE_CLEAR_WARNING"));
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result){
			if(result == DialogManager.RESULT_YES)
			{
				ImageCache.DeleteImageCacheAll();
				AssetCommon.DeleteAssetBundleCacheAll();
				
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,GameString.GetString("SYS_CACHE_CLEAR_COMPLETED"));
				DialogManager.GetInstance().SetAutoDestroy(true);
			}
		});
	}
}
