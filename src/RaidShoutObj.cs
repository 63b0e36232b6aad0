/*
 * Shows a single shout balloon. Initialize places it by member number, picks the balloon sprite
 * and text for the given type from RaidShoutData, and starts a close timer. When the timer runs
 * out it calls Close, which plays the close animation once. When that animation ends, the balloon
 * runs the supplied callback, or destroys itself if there is none.
 */
using System.Collections;
using UnityEngine;

public class RaidShoutObj : MonoBehaviour {

	readonly Color BaseColor = new Color( 15.0f/255.0f, 9.0f/255.0f, 3.0f/255.0f );
	readonly float CloseTime = 2.0f;

	[SerializeField]
	private GameObject m_animObj;
	[SerializeField]
	private exSprite m_balloon;
	[SerializeField]
	private exSpriteFont m_shoutText;

	private int m_no;
	private bool m_isClosing = false;
	private System.Action m_onClose = null;

	public void Initialize(int no, int _type, Vector3 _basePos, Vector3 _offset, System.Action _onClose)
	{
		m_no = no;
		m_onClose = _onClose;
		
		float z;
		// Keeps the current z so the draw depth the caller set survives the repositioning. For
		// example, no = 3 puts the balloon at _basePos + 2 * _offset.
		Vector3 basePos = this.gameObject.transform.localPosition;
		z = basePos.z;
		
		//ベース位置からのオフセット加算
		this.gameObject.transform.localPosition = _basePos + _offset * (float)(no - 1);
		//Z位置を元に戻す
		this.gameObject.transform.localPosition = new Vector3( this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, z );
		
		this.gameObject.transform.localScale = Vector3.one;
		
		m_balloon.SetSprite( m_balloon.atlas, m_balloon.atlas.GetIndexByName(RaidShoutData.ShoutBalloon[_type] ), false );
		SetText( RaidShoutData.ShoutText[_type] );

		OnOpen();
	}

	public void Close()
	{
		// Both the timer and the controller can call Close, so the flag makes any second call do
		// nothing.
		if ( m_isClosing ) {
			return;
		}

		m_isClosing = true;
		m_animObj.animation.Play( "RaidCloseShout" );
		StartCoroutine( "CloseBalloon" );
	}

	void Update()
	{
	}

	public void SetText( string _text )
	{
		SetText( _text, BaseColor );
	}

	public void SetText( string _text, Color _col )
	{
		m_shoutText.text = _text;
		m_shoutText.topColor = _col;
		m_shoutText.botColor = _col;
		m_shoutText.Commit();
	}

	public int GetNo()
	{
		return m_no;
	}

	private IEnumerator CloseTimer()
	{
		// The wait is CloseTime (2 s) multiplied by Time.rawTimeScale.
		yield return new WaitForSeconds( CloseTime * Time.rawTimeScale);
		Close();
	}

	private IEnumerator CloseBalloon()
	{
		// Polls every frame until the close animation stops, so the callback or destroy never cuts
		// it short.
		while( m_animObj.animation.IsPlaying( "RaidCloseShout" ) ) { yield return new WaitForEndOfFrame(); }
		OnClose();
	}


	private void OnOpen()
	{
		StartCoroutine( "CloseTimer" );
	}

	private void OnClose()
	{
		if (m_onClose != null) {
			m_onClose();
		} else {
			Destroy(this.gameObject);
		}
	}
}
