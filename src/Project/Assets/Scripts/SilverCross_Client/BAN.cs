/*
 * Shows a window that grows and shrinks on its Y axis, and a mail button that opens the mail
 * client with a filled-in message. Open stores an optional callback and tweens the window to full
 * height. Close tweens it back to zero, and OnCloseComplete then runs the callback once and
 * destroys the object. The mail subject and body come from localized format strings filled with
 * the user id, player name, level, time, account info and user agent.
 */
using UnityEngine;
using System;

public class BAN : MonoBehaviour {

	[SerializeField]
	private GameObject obj_window;
	
	[SerializeField]
	private SysFontText text_mailto;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Open( OnCloseCompleteDelegate _handle = null ) {

		onCloseCompleteDelegate = _handle;

		// The window starts at zero height so the tween grows it open.
		obj_window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		iTween.ScaleTo ( obj_window, iTween.Hash("y", 1, "islocal", true, "time", 0.25f ) );
	}
	
	public void Close(  ) {

		obj_window.transform.localScale = Vector3.one;
		// The oncompletetarget setting makes iTween call OnCloseComplete on this object rather
		// than on the tweened window.
		iTween.ScaleTo ( obj_window, iTween.Hash("y", 0, "islocal", true, "time", 0.25f, "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject  ) );

	}

	public delegate void OnCloseCompleteDelegate();
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;
	void OnCloseComplete() {

		if( onCloseCompleteDelegate != null ){
			onCloseCompleteDelegate();
			// The callback is cleared so it fires only once.
			onCloseCompleteDelegate = null;
		}
		
		Destroy (gameObject);
	}

	private void OnPressedClose( EX2D_Button button ) {
		
		// Disabling the button keeps a second press from starting another close.
		button.ButtonEnable = false;
		
		Close ();
	}

	private void OnPressedMail( EX2D_Button button ) {
		
		string userAgent = NetworkNative.getDefaultUserAgent();

		PlayersStatus playerStatus = EL_Singleton< PlayersStatus >.GetInstance();

		DateTime now = DateTime.Now;

		string nativeVersionName = NetworkNative.getNativeVersionName();

		string addressTo = text_mailto.Text;
		string addressSubject = string.Format( GameString.GetString( "SYS_BAN_MAIL_SUBJECT" ), AbstractNetworkAction.userId );
		string addressBody = string.Empty;
		string addressNote = string.Empty;

		// The user agent is percent-escaped before it goes into the body.
		userAgent = Uri.EscapeDataString( userAgent );

		object[] args = new object[ 5 ];
		args[ 0 ] = playerStatus.UserName;
		args[ 1 ] = playerStatus.Level;
		args[ 2 ] = now;
		args[ 3 ] = playerStatus.GetAdvancedUserAccount( true );
		args[ 4 ] = userAgent;
		
		addressBody = string.Format( GameString.GetString( "SYS_BAN_MAIL_BODY" ), args );

		addressNote = GameString.GetString( "SYS_APP_VERSION" ) + nativeVersionName;

		// The body follows two line breaks, and one more line break comes before the version note.
		Application.OpenURL("mailto:" + addressTo + "?subject=" + addressSubject + "&body=" + GameString.GetStringNoTrim( "SYS_RETURN" ) + GameString.GetStringNoTrim( "SYS_RETURN" ) + addressBody + GameString.GetStringNoTrim( "SYS_RETURN" ) + addressNote );

	}
}
