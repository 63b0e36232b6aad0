/*
 * Spins its object each frame about its local axes by m_speed degrees per second, scaled by frame
 * time. Initialize only sets the state that IsMoving reports and does not gate the rotation.
 */
using UnityEngine;

/// <summary>
/// 歯車
/// </summary>
public class DieEventGear : MonoBehaviour {
	#region 定数宣言
	public enum State {
		None = 0,
		Moving,
	}
	#endregion // 定数宣言

	#region プロパティ宣言
	public bool	IsMoving { get { return (m_state == State.Moving); } }
	#endregion // プロパティ               

	#region 変数宣言
	[SerializeField]
	Vector3			m_speed = new Vector3( 0.0f, 0.0f, 10.0f );

	// 状態
	State			m_state = State.None;
	#endregion // 変数宣言

	#region メソッド定義
	public void Initialize() {
		m_state = State.Moving;
	}

	void Update() {
		Transform t = this.gameObject.transform;
		t.Rotate( m_speed * Time.deltaTime, Space.Self );
	}

	void OnDestroy() {
	}
	#endregion // メソッド定義
}
