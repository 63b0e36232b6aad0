/*
 * Cycles a string array through a set of AreaNoticeText slots. Setup gives the first string to
 * slot 0 and starts it. After that, each Update waits until the current slot stops reporting
 * IsMoving, then advances both indices with wraparound and starts the next slot with the next
 * string. Nothing runs until Setup receives a non-empty array.
 */
using UnityEngine;

public class AreaNoticeBoard : MonoBehaviour {
	// <変数宣言>
	[SerializeField] private AreaNoticeText[] m_noticeInfo;

	string[] m_textArray = null;
	int m_textIndex = 0;
	int m_noticeIndex = 0;
	// </変数宣言>

	// <メソッド定義>
	public void Setup( string[] array ) {
		// nullや空なら機能しない
		if( array == null || array.Length <= 0 ) {
			return;
		}

		m_textArray = array;
		m_textIndex = 0;
		m_noticeIndex = 0;
		m_noticeInfo[m_noticeIndex].SetInfo( m_textArray[0] );
		m_noticeInfo[m_noticeIndex].StartMove( () => {} );
	}

	void Start() {
	}
	
	void Update() {
		if( m_noticeInfo == null || m_noticeInfo.Length <= 0 || m_textArray == null ) {
			return;
		}

		if( m_noticeInfo[m_noticeIndex].IsMoving ) {
			return;
		}

		m_noticeIndex = _GetNextNoticeIndex();
		m_textIndex = _GetNextTextIndex();
		AreaNoticeText info = m_noticeInfo[m_noticeIndex];
		if( info != null ) {
			info.SetInfo( m_textArray[m_textIndex] );
			info.StartMove( () => {} );
		}
	}

	int _GetNextTextIndex() {
		// Wraps to the start, e.g. with 3 strings index 2 becomes 0.
		return (m_textIndex + 1) % m_textArray.Length;
	}

	int _GetNextNoticeIndex() {
		return (m_noticeIndex + 1) % m_noticeInfo.Length;
	}
	// </メソッド定義>
}
