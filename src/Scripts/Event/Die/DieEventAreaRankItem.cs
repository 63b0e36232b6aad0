/*
 * Shows one ranked team entry. SetInfo fills in the team name and emblem and can put the item
 * straight into the out state. StartIn and StartOut track an in or out transition through a small
 * state machine. IsMoving is true while a non-immediate start has set Moving; an immediate start
 * skips Moving and lands directly in In or Out.
 */
using UnityEngine;

public class DieEventAreaRankItem : MonoBehaviour {
	// <定数宣言>
	public enum State {
		None = 0,
		In,
		Moving,
		Out,
	}
	// </定数宣言>

	// <プロパティ宣言>
	public bool IsMoving { get { return (m_state == State.Moving); } }
	// </プロパティ宣言>

	// <変数宣言>
	[SerializeField] private GameObject m_moveRoot;
	[SerializeField] private exSprite m_rankIcon;
	[SerializeField] private Renderer m_emblemRenderer;
	[SerializeField] private SysFontText m_teamNameText;
	[SerializeField] private float m_inSec = 0.5f;
	[SerializeField] private float m_outSec = 0.5f;

	State m_state = State.None;
	ResizeCamera m_resizeCamera;
	// </変数宣言>

	// <メソッド定義>
	public void Initialize() {
	}

	public void SetInfo( int rank, string teamName, Texture2D emblemTex, bool isDefaultOut ) {
		// Rank is limited to 1 through 3, so for example 0 becomes 1 and 5 becomes 3.
		rank = Mathf.Clamp( rank, 1, 3 );

		if( m_rankIcon != null ) {
		}

		// A null name leaves the text that was shown before unchanged.
		if( m_teamNameText != null && teamName != null ) {
			m_teamNameText.Text = teamName;
		}
		if( m_emblemRenderer != null ) {
			m_emblemRenderer.material.mainTexture = emblemTex;
			// With a null texture the emblem object is hidden rather than shown with an empty
			// material texture.
			m_emblemRenderer.gameObject.SetActive( (emblemTex != null) );
		}

		if( isDefaultOut ) {
			StartOut( isImmediate: true );
		}
	}

	void OnDestroy() {
	}

	/// <summary>
	/// インアニメ開始
	/// </summary>
	/// <param name="isImmediate">遷移アニメを中断して、即座にアニメ終了させるか。</param>
	public void StartIn( bool isImmediate = false ) {
		if( isImmediate ) {
			OnEndIn();
		}
		else {
			// A non-immediate start is ignored when the item is already In; from any other state
			// it switches to Moving.
			if( m_state == State.In ) {
				return;
			}
			m_state = State.Moving;
		}
	}
	void OnEndIn() {
		m_state = State.In;
	}

	/// <summary>
	/// アウトアニメ開始
	/// </summary>
	/// <param name="isImmediate">遷移アニメを中断して、即座にアニメ終了させるか。</param>
	public void StartOut( bool isImmediate = false ) {
		if( isImmediate ) {
			OnEndOut();
		}
		else {
			// As with StartIn, a repeated non-immediate call is ignored once the item is Out.
			if( m_state == State.Out ) {
				return;
			}
			m_state = State.Moving;
		}
	}
	void OnEndOut() {
		m_state = State.Out;
	}
	// </メソッド定義>
}
