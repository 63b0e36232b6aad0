/*
 * A modal yes/no confirmation that animates open and closed by scaling its window vertically.
 * Setup registers the dialog with DialogManager, parents it under the GUI manager, fills the
 * texts, stores both callbacks and opens it. Either button disables both buttons before its
 * callback runs. No also closes the dialog, while Yes leaves it open, so the caller must close it
 * with Close or CloseWithCallback. Closing tweens the window flat and then runs the closed
 * callback, unregisters the dialog and destroys its GameObject.
 */
using UnityEngine;
using System.Collections; 

public class EventShopConfirmDialog : MonoBehaviour
{
	public const float DEFAULT_ANIMATION_TIME = 0.2f;
	public const float WARNING_TEXT_Y_OFFSET = 35f;
	
	[SerializeField]
	private GameObject m_Window = null;
	[SerializeField]
	private SysFontText m_ConfirmText = null;
	[SerializeField]
	private SysFontText m_WarningText = null;
	[SerializeField]
	private EX2D_Button m_YesButton = null;
	[SerializeField]
	private EX2D_Button m_NoButton = null;

	private System.Action m_ClosedCallback = null;
	private System.Action m_OnYesButtonPressedCallback = null;
	private System.Action m_OnNoButtonPressedCallback = null;	
	
	public void Setup(string text, string warningText, System.Action onYesButtonPressedCallback, System.Action onNoButtonPressedCallback)
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(this.gameObject);
		}
		
		this.gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		this.gameObject.transform.localPosition = new Vector3(0f,0f,-560);

		m_ConfirmText.Text = text;
		
		// A null or empty warning leaves the warning text unset and the confirm text where it was.
		if (!string.IsNullOrEmpty(warningText))
		{
			SetupWarningText(warningText);
		}
		
		m_OnYesButtonPressedCallback = onYesButtonPressedCallback;
		m_OnNoButtonPressedCallback = onNoButtonPressedCallback;	
		
		Open();			
	}
	
	public void CloseWithCallback(System.Action closedCallback)
	{
		m_ClosedCallback = closedCallback;
		Close();
	}	
	
	/// <summary>
	/// Yes does not close the dialog by itself.
	/// </summary>
	private void OnYesButtonPressed()
	{
		// Both buttons are disabled first, so the dialog acts on only one choice.
		SetButtonDisable();
		
		if (m_OnYesButtonPressedCallback != null)
		{
			m_OnYesButtonPressedCallback();
		}
	}
	
	private void OnNoButtonPressed()
	{
		SetButtonDisable();
		
		if (m_OnNoButtonPressedCallback != null)
		{
			m_OnNoButtonPressedCallback();
		}
		
		Close();
	}

	public void Open()
	{
		if (m_Window != null)
		{
			// The window is flattened to zero height first, so the tween grows it from flat to a y
			// scale of 1.
			Vector3 startLocalScale = m_Window.transform.localScale;
			startLocalScale.y = 0f;
			m_Window.transform.localScale = startLocalScale;
		}
		
		Hashtable tween = new Hashtable();
		tween.Add("y", 1);
		tween.Add("islocal", true);
		tween.Add("time", DEFAULT_ANIMATION_TIME);
		tween.Add("easetype", iTween.EaseType.easeInOutQuad);		
		iTween.ScaleTo(m_Window, tween);
	}
	
	public void Close()
	{	
		Hashtable tween = new Hashtable();
		tween.Add("y", 0);
		tween.Add("islocal", true);
		tween.Add("time", DEFAULT_ANIMATION_TIME);
		tween.Add("easetype", iTween.EaseType.easeInOutQuad);
		// iTween calls OnClosedFinished by name on this GameObject once the window has shrunk.
		tween.Add("oncomplete", "OnClosedFinished");
		tween.Add("oncompletetarget", this.gameObject);				
		iTween.ScaleTo(m_Window, tween);
	}
	
	private void OnClosedFinished()
	{
		if (m_ClosedCallback != null)
		{
			// The closed callback runs before the dialog is unregistered and destroyed, so it
			// still finds the dialog alive.
			m_ClosedCallback();
		}
		
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(this.gameObject);
		}
		
		GameObject.Destroy(this.gameObject);
	}
	
	private void SetButtonDisable()
	{
		if (m_YesButton != null)
		{
			m_YesButton.ButtonEnable = false;
		}
		
		if (m_NoButton != null)
		{
			m_NoButton.ButtonEnable = false;
		}
	}
	
	private void SetupWarningText(string warningText)
	{
		m_WarningText.Text = warningText;
		m_WarningText.FontColor = Color.red;
		
		// The confirm text moves up 35 world units from wherever it is, which leaves room for the
		// warning.
		Vector3 upPos = m_ConfirmText.gameObject.transform.position;
		upPos.y += WARNING_TEXT_Y_OFFSET;
		m_ConfirmText.gameObject.transform.position = upPos;
	}
}
