/*
 * Slides a text from off-screen right to the centre, holds it, then slides it off to the left and
 * fires a one-time callback. Init sets the start position and callback and must run before Start.
 * Start and OnMovedToCenter chain two iTween moves by naming the next method as oncomplete; the
 * full run lasts about 1.5 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

// 文言を画面外から中央へ動かし、待機後に反対側の画面外へ抜けさせる部品
public class BorderClearText : MonoBehaviour {
	[SerializeField]
	private exSpriteFont m_text = null;

	private Action m_oncompleteAct = null;

	//==============================
	// パブリック
	//==============================
	public void SetText( string text ) {
		m_text.text = text;
		m_text.Commit();
	}

	public void Init( Action _onComplete ) {
		Transform trans = this.transform;
		// Starts 1000 units right of centre; the tweens change only x, so y and z keep these
		// values.
		trans.localPosition = new Vector3( 1000f, -16f, -1f ); // 横位置
		trans.localScale = Vector3.one;
		m_oncompleteAct = _onComplete;
	}
	
	//==============================
	// UnityEvent
	//==============================
	void Start() {
		Hashtable ht = new Hashtable();
		ht.Add( "x", 0 );
		ht.Add( "islocal", true );
		ht.Add( "time", 0.5f ); // 中央まで移動する時間
		ht.Add( "easetype", iTween.EaseType.easeInOutQuad );
		// iTween calls this method by name on oncompletetarget, so renaming it breaks the chain.
		ht.Add( "oncomplete", "OnMovedToCenter" );
		ht.Add( "oncompletetarget", gameObject );
		iTween.MoveTo( gameObject, ht );
	}

	//==============================
	// プライベート
	//==============================
	private void OnMovedToCenter() {
		Hashtable ht = new Hashtable();
		ht.Add( "x", -1000 );
		ht.Add( "islocal", true );
		ht.Add( "time", 0.5f ); // 動く時間
		ht.Add( "delay", 0.5f ); // 待機時間
		ht.Add( "easetype", iTween.EaseType.easeInOutQuad );
		ht.Add( "oncomplete", "OnCompleteMoving" );
		ht.Add( "oncompletetarget", gameObject );
		iTween.MoveTo( gameObject, ht );
	}

	private void OnCompleteMoving() {
		if( m_oncompleteAct == null ) { return; }
		m_oncompleteAct();
		// Cleared after the call, so the callback runs at most once.
		m_oncompleteAct = null;
	}
}
