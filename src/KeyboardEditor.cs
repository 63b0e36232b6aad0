/*
 * Emulates the keyboard in the editor with an IMGUI text field. OnGUI draws and focuses the field.
 * Update compares the text with the last seen value and fires the update callback when it changes.
 * Pressing Enter, or setting IsActive to false, calls the close callback with the current text and
 * destroys the GameObject. Open must be called first to set the callbacks, the initial text and
 * the maximum length.
 */
using UnityEngine;

/// <summary>
/// EX2Dとosk　を使用したエディタ上でのエミュレート用クラス
/// </summary>
public class KeyboardEditor : MonoBehaviour
{
    public delegate void OnCloseCompleteDelegate(string _text);
	public delegate void OnUpdateTextDelegate(string _text);

	private const string	TEXT_FIELD_FOCUS_NAME = "text_field";
	private string	m_text;
	private int		m_textLength;
	private string	m_lastText;
	private bool is_focused = false;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	private OnUpdateTextDelegate onUpdateTextDelegate;

    private bool m_isActive = true;


    public string Text
    {
        get { return m_text; }
    }

    public bool IsActive
    {
        get { return m_isActive; }
        set { m_isActive = value; }
    }

	void OnGUI()
    {
        // Setting IsActive to false closes on the next GUI event, reporting the current text.
        if (!m_isActive)
        {
            OnPressedClose(null);
        }

        // Enter is checked on the KeyDown event itself; on that event the field is not drawn.
        if ( Event.current.type == EventType.KeyDown && Event.current.character == '\n'){
			OnPressedClose(null);
		}else{
			GUI.SetNextControlName(TEXT_FIELD_FOCUS_NAME);
			m_text = GUI.TextField(new Rect(Screen.width * 0.1f, Screen.height * 0.7f , 150f, 24f), m_text, m_textLength);

			// Focus is requested only on the first draw, so later focus changes are not overridden
			// on every event.
			if (!is_focused) {
				GUI.FocusControl(TEXT_FIELD_FOCUS_NAME);
				is_focused = true;
			} 
		}
	}

	public void Open( string _text, int _text_length, OnCloseCompleteDelegate onCloseCompleteHandle,OnUpdateTextDelegate onUpdateTextHandle)
	{
		onCloseCompleteDelegate = onCloseCompleteHandle;
		onUpdateTextDelegate = onUpdateTextHandle;
		m_text = _text;
		m_textLength = _text_length;
		m_lastText = _text;
	}

	private void Update()
	{
		// Changes typed in OnGUI are picked up here on the next frame, so the update callback lags
		// the field by up to one frame.
		if( m_lastText != m_text ){
			m_lastText = m_text;

			if( onUpdateTextDelegate != null ){
				onUpdateTextDelegate( m_text );
			}
		}
	}

	private void OnPressedClose(EX2D_Button button)
	{
		if( onCloseCompleteDelegate != null ){
			onCloseCompleteDelegate( m_text );
		}
		Destroy(this.gameObject);
	}
}
