using System.Collections;
using UnityEngine;

// スタンプ（画像）の吹き出し
public class ShoutNewObj : MonoBehaviour {

	public enum Anchor
	{
		CENTER,		// 位置をスタンプの中心にする
	}

	public enum ShoutType
	{
		STAMP = ShoutChoice.SHOUT_TYPE.COMMON_SHOUT,	// 共通スタンプ
	}

	readonly float CloseTime = 2.0f;

	[SerializeField]
	private GameObject m_animObj;
	[SerializeField]
	private MeshRenderer m_stamp;

	private int m_memberNo;
	private int m_shoutId = -1;
	private bool m_isClosing = false;
	private System.Action m_onClose = null;

	// メンバー番号ごとにずらした位置に出す
	public void Setup(int memberNo, int shoutId, Texture2D texture, Vector3 _basePos, Vector3 _offset, float scale, Anchor anchor, System.Action _onClose)
	{
		m_shoutId = shoutId;

		float z = this.gameObject.transform.localPosition.z;
		//ベース位置からのオフセット加算
		Vector3 pos = _basePos + _offset * (float)(memberNo - 1);
		//Z位置を元に戻す
		this.gameObject.transform.localPosition = new Vector3( pos.x, pos.y, z );

		Open(memberNo, texture, scale, _onClose);
	}

	// 指定のロケーターの下に出す
	public void Setup(int memberNo, Texture2D texture, Transform locator, Vector3 _offset, float scaleMulti, System.Action _onClose)
	{
		this.gameObject.transform.parent = locator;
		float z = this.gameObject.transform.localPosition.z;
		this.gameObject.transform.localPosition = new Vector3( _offset.x, _offset.y, z );

		Open(memberNo, texture, scaleMulti, _onClose);
	}

	private void Open(int memberNo, Texture2D texture, float scale, System.Action _onClose)
	{
		m_memberNo = memberNo;
		m_onClose = _onClose;
		this.gameObject.transform.localScale = Vector3.one * scale;
		m_stamp.material.mainTexture = texture;

		StartCoroutine( "CloseTimer" );
	}

	public void Close()
	{
		if ( m_isClosing ) {
			return;
		}

		m_isClosing = true;
		m_animObj.animation.Play( "RaidCloseShout" );
		StartCoroutine( "CloseBalloon" );
	}

	public int GetMemberNo()
	{
		return m_memberNo;
	}

	public int GetShoutId()
	{
		return m_shoutId;
	}

	private IEnumerator CloseTimer()
	{
		yield return new WaitForSeconds( CloseTime * Time.rawTimeScale );
		Close();
	}

	private IEnumerator CloseBalloon()
	{
		while( m_animObj.animation.IsPlaying( "RaidCloseShout" ) ) { yield return new WaitForEndOfFrame(); }
		if (m_onClose != null) {
			m_onClose();
		} else {
			Destroy(this.gameObject);
		}
	}
}
