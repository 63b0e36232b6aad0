/*
 * A consent panel: the agreement toggle flips a check mark and plays one of two sound effects. OK
 * closes with result 1 only while consent is on, and otherwise shows an error dialog. Back closes
 * with -1. Open stores the callback that Close fires once.
 */
using UnityEngine;

public class Agreement : MonoBehaviour
{

	private System.Action<int, bool> m_OnComplete = null;

	[SerializeField] private GameObject obj_ageement_check = null;
	/// <summary>
	/// Start shows the check mark to match this serialized default, so the mark and the flag agree
	/// before any press.
	/// </summary>
	[SerializeField] private bool isAgreement = true;

	void Start ()
	{
		obj_ageement_check.SetActive( isAgreement );
	}

	void Update ()
	{		
	}

	public void Open( System.Action<int, bool> onComplete = null )
	{
		m_OnComplete = onComplete;
	}
	
	public void Close(int result)
	{
		// Destroy takes effect at the end of the frame, so the callback below still runs; clearing
		// it afterwards keeps a second Close from reporting again.
		Destroy( gameObject);
		if( m_OnComplete != null )
		{
			// The caller receives the close result (1 or -1) together with the current consent
			// flag.
			m_OnComplete(result, isAgreement);
			m_OnComplete = null;
		}
	}

	/// <summary>
	/// OKボタンが押された.
	/// </summary>
	private void OnPressedOK( EX2D_Button button )
	{
		if( !isAgreement )
		{
			var obj = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "TUTORIAL_AGREEMENT_ERROR" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		}
		else
		{
			Close(1);
		}
	}

	/// <summary>
	/// 同意ボタンが押された.
	/// </summary>
	private void OnPressedAgreement( EX2D_Button button )
	{
		isAgreement = !isAgreement;
		obj_ageement_check.SetActive( isAgreement );

		// 効果音を鳴らす.
		SoundManager.SE se = isAgreement == true ? SoundManager.SE.SYS_523 : SoundManager.SE.SYS_550;
		EL_Singleton<SoundManager>.GetInstance().PlaySE( se );
	}

	/// <summary>
	/// 同意の文章がおされた.
	/// </summary>
	private void OnPressedAgreementText( EX2D_Button button )
	{
		var obj = Instantiate( Resources.Load( "Prefabs/System/Notification" ) ) as GameObject;
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/help/termsnew", GameString.GetString( "SYS_TERM_USE" ), true );
	}

	/// <summary>
	/// 戻る.
	/// </summary>
	private void OnBackButton( EX2D_Button button )
	{
		Close(-1);
	}
}
