/*
 * Opens the platform touch keyboard and polls its text once per frame. While typing, it reports
 * trimmed, surrogate-replaced and length-capped text to an optional update callback; at the end it
 * reports to a close callback and destroys its own GameObject. Open stores the callbacks and
 * options and, if outsideClose is set, spawns a fader whose touch calls ForceClose. It then starts
 * the polling coroutine. Close nulls each callback after calling it, so each callback runs at most
 * once.
 */
using UnityEngine;
using System.Collections;

public class Keyboard : MonoBehaviour
{
	private OpenInfo	info;
	private System.Action<RESULT, string>	onCloseCompleteDelegate;
	private System.Action<string> onFormUpdateDelegate;
	private GameObject m_keyboardBackFader;

    //ios が　TouchScreenKeyboard　以外を使って、簡素なキーボード入力便利実装をしているため
    //暫定的な措置ですので、android　のみ、TouchScreenKeyboardクラスを使って入力を処理しています
	private TouchScreenKeyboard m_keybord;

	public enum RESULT
	{
		SUCCESS			= 1,
	}

	public class OpenInfo
	{
		public TouchScreenKeyboardType type;
		public bool multiline;
		public bool secure;
        public bool outsideClose;
		public string default_text = string.Empty;
		/// <summary>
		/// The cap defaults to 1, so callers that leave it unset get at most one character back.
		/// </summary>
		public int text_length_max = 1;
		public string placeholder_text = string.Empty;

	}
	
	void Start()
	{
	}
	
	public void Open( OpenInfo _info , System.Action<RESULT, string> onCloseCompleteHandle, System.Action<string> onFormUpdateHandle = null)
	{
		onFormUpdateDelegate	= onFormUpdateHandle;
		onCloseCompleteDelegate = onCloseCompleteHandle;
		info = _info;
		
		// Null becomes empty here, so TouchScreenKeyboard.Open and the first comparison in the
		// polling loop get a non-null string.
		if( string.IsNullOrEmpty(info.default_text)){
			info.default_text = string.Empty;
		}
		if( string.IsNullOrEmpty(info.placeholder_text)){
			info.placeholder_text = string.Empty;
		}
        if (info.outsideClose)
        {
            m_keyboardBackFader = Instantiate(Resources.Load("Prefabs/EditCard/Common/TouchTrigerFader")) as GameObject;
            m_keyboardBackFader.transform.parent = this.transform;
            m_keyboardBackFader.GetComponent<TouchTrigerFader>().Initialize(delegate()
            {
                ForceClose();
            }, true, true);
        }
		StartCoroutine(InputInviteCode());
	}

    private IEnumerator InputInviteCode()
    {

		// Arguments in order are text, type, autocorrection (false), multiline (false), secure,
		// alert (false) and placeholder.
		m_keybord = TouchScreenKeyboard.Open(info.default_text
		                                     , info.type
		                                     , false
		                                     , false
		                                     , info.secure
		                                     , false
		                                     , info.placeholder_text);
		
		string lastText = info.default_text;
		// The loop ends when the keyboard is dismissed, confirmed or cancelled. In every case the
		// final text goes through OnComplete, so a cancel still reports SUCCESS with whatever was
		// typed.
		while(	m_keybord.active	==	true &&
		      	m_keybord.done		==	false &&
		      	m_keybord.wasCanceled == false	){
			//テキストの更新を1/tickで常時チェックする
			string currentText = m_keybord.text;
			if( lastText != currentText ){
				lastText = currentText; 
				OnUpdateText( currentText );
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		OnComplete( m_keybord.text );
    }

	private void OnComplete( string input )
	{
		// Example: with text_length_max 4, "  abcdef " is trimmed to "abcdef" and then cut to
		// "abcd".
		input = input.Trim();
		input = ReplaceSurrogateChar(input);
		input = input.Substring( 0,Mathf.Min( input.Length, info.text_length_max));
		Close( input );
	}
	
	private void OnUpdateText( string input )
	{

		input = input.Trim();
		input = ReplaceSurrogateChar(input);
		input = input.Substring( 0,Mathf.Min( input.Length, info.text_length_max));
		
		if( onFormUpdateDelegate != null ){
			onFormUpdateDelegate(input);
		}
	}

	/// <summary>
	/// 文字列の中にある、サロゲートペア文字を排除する関数　再起処理！　
	/// </summary>
	/// <returns>The surrogate character.</returns>
	/// <param name="source">Source.</param>
	private string ReplaceSurrogateChar( string source )
	{
		// When position i is a surrogate, Remove(i,2) drops it and the following unit as a pair,
		// and the replacement string is inserted at i. The scan then restarts from the beginning
		// through recursion, once per pair found.
		for(int i = 0; i < source.Length; i++ ){
			if( char.IsSurrogate(source,i) ){
				source = source.Remove(i,2);
				source = source.Insert(i,GameString.GetString("SYS_REPLACE_CHAR"));
				return ReplaceSurrogateChar( source );
			}
		}
		return source;
		
	}
	
	public void Close(string text)
	{
		RESULT result = RESULT.SUCCESS;
		// The final text goes to the update callback first and then to the close callback.
		if( onFormUpdateDelegate != null ){
			onFormUpdateDelegate( text );
			onFormUpdateDelegate = null;
		}
		if( onCloseCompleteDelegate != null ){
			onCloseCompleteDelegate( result,text );
            onCloseCompleteDelegate = null;
		}

        Utils.SafeDestroy(ref m_keyboardBackFader);

		Destroy(this.gameObject);
	}

    public void ForceClose()
    {
        // Acts only while the keyboard is active. Close here receives the raw keyboard text,
        // without the trim, replacement and length cap that OnComplete applies.
        if (m_keybord != null && m_keybord.active == true)
        {
            m_keybord.active = false;
            Close(m_keybord.text);
        }
    }
}
