/*
 * Scrolls one line of notice text across the screen. SetInfo sets the text and works out start and
 * end points from the dialog camera's width and the text's pixel width. StartMove then tweens
 * linearly between them at m_speed and calls the given delegate once on arrival.
 */
using UnityEngine;

public class AreaNoticeText : MonoBehaviour {
	// <プロパティ宣言>
	public bool IsMoving { get; private set; }
	// </プロパティ宣言>

	// <変数宣言>
	[SerializeField] private SysFontText m_sysFont;

	string m_text = string.Empty;
	float m_speed = 100.0f;
	System.Action m_endDelegate = null;

	Vector3 m_startLocalPos = new Vector3( 1000.0f, 0.0f, 0.0f );
	Vector3 m_endLocalPos = new Vector3( -1000.0f, 0.0f, 0.0f );
	// </変数宣言>

	// <メソッド定義>
	public void SetInfo( string text ) {
		IsMoving = false;
		m_text = text;
		m_sysFont.Text = text;
		// The text is refreshed before TextWidthPixels is read below, so the width matches the new
		// text.
		m_sysFont.UpdateText();

		ResizeCamera resizeCamera = EL_Singleton< GameManager >.GetInstance().UICameraDialog.GetComponent< ResizeCamera >();
		if( resizeCamera != null ) {
			m_startLocalPos = new Vector3( resizeCamera.GetWidth() / 2.0f, 0.0f, 0.0f );
			// Starting at half the camera width and ending past the left edge by the text width
			// lets the whole line cross the screen; with width 800 and text 300 it runs from 400
			// to -700.
			m_endLocalPos = new Vector3( -(resizeCamera.GetWidth() / 2.0f + m_sysFont.TextWidthPixels), 0.0f, 0.0f );
		}
	}

	public void StartMove( System.Action endDelegate ) {
		gameObject.transform.localPosition = m_startLocalPos;
		IsMoving = true;
		m_endDelegate = endDelegate;
		
		iTween.MoveTo( gameObject,
					   iTween.Hash(
					   	   "position", m_endLocalPos,
					   	   "speed", m_speed,
					   	   "islocal", true,
					   	   "easetype", iTween.EaseType.linear,
					   	   "oncomplete", "EndMove",
					   	   "oncompletetarget", gameObject ) );
	}

	void EndMove() {
		if( m_endDelegate != null ) {
			m_endDelegate();
			// Clearing the delegate after calling it keeps a later EndMove from calling it again.
			m_endDelegate = null;
		}
		IsMoving = false;
	}
	// </メソッド定義>
}
