/*
 * A modal yes/no dialog with a toggleable checkbox. Awake parents it under the GUI manager with
 * its window squashed to zero height. Open stores the callback, tweens the window open and
 * disables swiping, and the YES or NO handler starts the closing tween with 1 or 0. When that
 * tween ends, the object is destroyed, the callback gets the result plus DONE or NEVERAGAIN from
 * the checkbox, and swiping is re-enabled.
 */
using UnityEngine;

public class CheckBoxDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject	window;

	[SerializeField]
	private GameObject	checkedIcon;

	[SerializeField]
	private GameObject	buttonYes;

	[SerializeField]
	private GameObject	buttonNo;

	[SerializeField]
	private SysFontText	header;

	[SerializeField]
	private SysFontText	content;

	protected	int		result;

	private	bool	m_IsNeverShowSelected = false;
	private	System.Action<int, int>	m_OnComplete = null;

	public enum CheckBoxDisplayType {
		YET = 0,
		DONE,
		NEVERAGAIN,
	};

	private void Awake()
	{
		this.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		this.transform.localPosition = new Vector3(0, 0, -560);
		window.SetActive(true);
		// A zero Y scale keeps the active window invisible until Open tweens it back to 1.
		window.transform.localScale = new Vector3(1, 0, 1);
	}

	public void Open(System.Action<int, int> onComplete = null)
	{
		m_OnComplete = onComplete;
		iTween.ScaleTo(window, iTween.Hash(
			"y", 1.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.3f,
			"oncomplete", "OnOpenComplete",
			"oncompletetarget", gameObject
		));

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
	}

	private void OnOpenComplete()
	{
	}

	private void Close(int _result)
	{
		result = _result;

		iTween.ScaleTo(window, iTween.Hash(
			"scale", Vector3.zero,
			"islocal", true,
			"time", 0.2f,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject
		));
	}

	private void OnCloseComplete()
	{
		// Destroy only takes effect after the current frame, so the callback and the swipe
		// re-enable below still run.
		Destroy(gameObject);
		// コールバックが設定されていなければ呼ばないように
		if( m_OnComplete!=null )
		{
			if( !m_IsNeverShowSelected )
			{
				m_OnComplete(result, (int)CheckBoxDisplayType.DONE );
			}
			else
			{
				m_OnComplete(result, (int)CheckBoxDisplayType.NEVERAGAIN );
			}
			// Cleared so the callback fires at most once.
			m_OnComplete = null;
		}

		// Swiping stays off from Open until the closing tween finishes, because it is only
		// restored here.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
	}

	private void OnPressedYES(EX2D_Button button)
	{
		Close(1);
	}

	private void OnPressedNO(EX2D_Button button)
	{
		Close(0);
	}

	private void OnPressedCheckBox(EX2D_Button button)
	{
		// Each press flips the flag, and the icon and the click or cancel sound follow the new
		// state.
		m_IsNeverShowSelected = !m_IsNeverShowSelected;
		checkedIcon.SetActive(m_IsNeverShowSelected);

		EL_Singleton<SoundManager>.GetInstance().PlaySE(
				m_IsNeverShowSelected ? SoundManager.SE.CLICK_SYSTEM: SoundManager.SE.CANCEL_SYSTEM
			, -1
			, false
			, false
			, false
			, OneShotSE.SE_TYPE.NORMAL
		);
	}
	public void SetText( string headerStr = null , string textStr = null)
	{
		// A null or empty string, or an unassigned text component, leaves the current text as it
		// is.
		if (( !string.IsNullOrEmpty(headerStr)) && ( header != null ) )
		{
			header.Text = headerStr;
			header.UpdateText();
		}
		if (( !string.IsNullOrEmpty(textStr)) && ( content != null ) )
		{
			content.Text = textStr;
			content.UpdateText();
		}
	}
}
