/*
 * Replays one named sprite animation: Start launches a coroutine that waits m_startTime seconds,
 * then plays m_animName and waits m_perTime seconds between plays, without end.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アニメーションのループ再生を実行するクラス
/// </summary>
public class LoopAnimCtrl : MonoBehaviour
{
	[SerializeField]private exSpriteAnimation m_anim;
	[SerializeField]private string m_animName;

	public float m_startTime = 0.0f; //ループ開始時の遅延時間
	/// <summary>
	/// Read once in Start and passed to the coroutine, so setPerTime after Start does not change
	/// the running loop.
	/// </summary>
	public float m_perTime = 3.0f; //ループの待ち時間

	//--------------------------------------------------------------
	//プロパティ
	//--------------------------------------------------------------
	public void setStartTime( float time )
	{
		m_startTime = time;
	}

	public void setPerTime( float time )
	{
		m_perTime = time;
	}
	
	// --------------------------------------------------------------
	// 初期化
	// --------------------------------------------------------------
	void Start ()
	{
		StartCoroutine( "animationCtrl",m_perTime);
	}
	// --------------------------------------------------------------
	// アニメーション
	// --------------------------------------------------------------
	void Update ()
	{
	}
	
	//--------------------------------------------------------------
	//コルーチンでタイミングを制御
	//--------------------------------------------------------------
	IEnumerator animationCtrl( float time )
	{
		yield return new WaitForSeconds( m_startTime );

		while(true){
			// Play is called again after each wait, whether or not the previous play has finished.
			m_anim.Play( m_animName );
			yield return new WaitForSeconds( time );
		}
	}

}
