/*
 * Turns the stopper setting on as a self-destroying component. Start sets SET_DIALOG, and the
 * first Update sends requestSetStopperFlag and moves to DIALOG_CONFIRM, so the request goes out
 * once. On success it shows a confirmation, then an information dialog whose close resets and
 * destroys this object, and it updates the player config and buttons. On failure it shows a
 * network-error dialog with a retry choice, and this object then resets and closes immediately.
 */
using UnityEngine;

public class StopperManager : EL_Singleton<StopperManager> {
	enum StopperStatus{
		NONE = 0,
		SET_DIALOG,
		DIALOG_CONFIRM,
	}
	private int StopperState;
	
	protected override void Initialize()
	{
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	void Start()
	{
		Open();
	}
	
	//-----------------------------------------------------------------
	void Open()
	{
		StopperState = (int)StopperStatus.SET_DIALOG;
	}

	/*************************Update*****************************/
	void Update() {
		StopperStateCheck();
	}
	void StopperStateCheck(){
		// DIALOG_CONFIRM waits for the reply, and NONE does nothing.
		if (StopperState == (int)StopperStatus.DIALOG_CONFIRM){
		}else if (StopperState == (int)StopperStatus.SET_DIALOG){
			setStopperState();
		}
	}
	//OFF->ON
	void setStopperState(){
		NetworkRequestManager.GetInstance().requestSetStopperFlag(Consts.StopperState_ON, SetOptionSettingsComplete);
		// The state moves on right after sending, so later frames do not resend.
		StopperState = (int)StopperStatus.DIALOG_CONFIRM;
	}
	//-----------------------------------------------------------------
	void onOpenInfomationDialog()
	{
		string title = GameString.GetString("STOPPER_TITLE");
		string text = GameString.GetString("SAFETY_DIALOG_INFOMATION");
		
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_OK);		
	}
	
	void onConfirmCompleteDelegate_OK(int result){
		StopperState = (int)StopperStatus.NONE;
		Close();
	}
	
	void SetOptionSettingsComplete(int status)
	{
		if(status == AbstractNetworkAction.RESULT_OK)
		{
			string title = GameString.GetString("STOPPER_TITLE");
			string text = GameString.GetString("STOPPER_ON");
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result =>{
				// The information dialog opens only after the confirmation closes, and closing it
				// destroys this object.
				onOpenInfomationDialog();
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_STOPPER(Consts.StopperState_ON);
			EL_Singleton<GameManager>.GetInstance().configInstance.ButtonItemChange();
		}
		else
		{
			// Yes sends the request again; No only resets the state.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.DIALOG_TYPE.YES_NO, status, result => {
				if (result == DialogManager.RESULT_YES)
					setStopperState();
				else
					SetOptionSettingCompleteDelegate_OK(result);
			});

			StopperState = (int)StopperStatus.NONE;
			Close();
		}
	}
	
	void SetOptionSettingCompleteDelegate_OK(int result){
		StopperState = (int)StopperStatus.NONE;
	}
}
