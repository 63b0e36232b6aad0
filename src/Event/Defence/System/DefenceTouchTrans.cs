/*
 * Turns press, move and release events into camera control and taps on the defence field. A press
 * records its screen position, and a move of more than SWIPE_LENGTH turns it into a swipe. The
 * swipe accumulates into m_swipeMoved and either slides the hit camera or yaws it around its
 * starting rotation. A release that never became a swipe raycasts from the hit camera and forwards
 * the hit to a DefenceHitCollider, or closes the enemy window when nothing is hit. While no finger
 * is down, Update keeps sliding the camera by the last swipe delta with decaying strength.
 */
using UnityEngine;

public class DefenceTouchTrans : MonoBehaviour {

	[SerializeField] private DefenceMain m_defenceMain;
	[SerializeField] private Camera m_hitCamera;
	[SerializeField] private exSprite m_rightArrow;
	[SerializeField] private exSprite m_leftArrow;

	/// <summary>
	/// Screen distance in pixels that a press must move before it counts as a swipe, and that later
	/// moves must exceed before they are processed.
	/// </summary>
	private static readonly float SWIPE_LENGTH = 4.0f;
	/// <summary>
	/// The accumulated swipe is clamped to ±220 on each axis, and that range maps to the full
	/// translation or rotation.
	/// </summary>
	private static readonly float SWIPE_CTRL_MAX = 220.0f;
	/// <summary>
	/// Translation limit from the starting camera position: 6 on x and 6 × 1.5 = 9 on z.
	/// </summary>
	private static readonly float SWIPE_TRANS_MAX = 6.0f;
	/// <summary>
	/// Public, so these yaw limits can be set on the component.
	/// </summary>
	public float SWIPE_ROT_MAX_LEFT = 40.0f;
	public float SWIPE_ROT_MAX_RIGHT = 40.0f;
	private static readonly float SWIPE_ROT_MAX_UP = 10.0f;
	private static readonly float SWIPE_ROT_MAX_DOWN = 30.0f;
	
	private TouchType m_type;
	private bool m_isPress;
	private Vector2 m_pressedPos;
	private Vector3 m_oldMovePos;
	private Vector2 m_swipeMoved;
	private float m_cameraPitchFactor;
	private Vector3 m_defaultCameraPos;
	private Quaternion m_defaultQuat;
	/// <summary>
	/// Last swipe displacement and its decaying multiplier, applied as inertia in Update.
	/// </summary>
	private Vector3 m_vel = Vector3.zero;
	private float m_velScale;
	private bool m_isCameraTrans;
	/// <summary>
	/// True makes m_cameraInverse -1, which negates the swipe ratios.
	/// </summary>
	private bool m_isInv = true;
	private bool m_isCameraCtrlX = true;
	private bool m_isCameraCtrlY = true;
	private float m_cameraInverse = 1.0f;

	// Use this for initialization
	void Start () {
		m_type = TouchType.NONE;
		m_isPress = false;
		m_swipeMoved = Vector2.zero;
		// カメラの初期座標を使用
		m_defaultCameraPos = m_hitCamera.transform.localPosition;
		m_defaultQuat = m_hitCamera.transform.localRotation;
	}

	/// <summary>
	/// While no finger is down, adds m_vel scaled by m_velScale and clamps x and z to the
	/// translation box around the start position; the scale drops by 0.04 each frame, so a
	/// full-strength slide fades to 0 within 25 frames.
	/// </summary>
	void Update()
	{
		if ( m_type == TouchType.NONE )
		{
			Vector3 bf = m_hitCamera.transform.localPosition + m_vel * m_velScale;
			float newVel_x = bf.x;
			float newVel_z = bf.z;
			
			if( newVel_x > ( m_defaultCameraPos.x + SWIPE_TRANS_MAX ) ){
				newVel_x = ( m_defaultCameraPos.x + SWIPE_TRANS_MAX );
			}else if( newVel_x < ( m_defaultCameraPos.x - SWIPE_TRANS_MAX ) ){
				newVel_x = ( m_defaultCameraPos.x - SWIPE_TRANS_MAX );
			}
			
			if( newVel_z > ( m_defaultCameraPos.z + SWIPE_TRANS_MAX * 1.5f ) ){
				newVel_z = ( m_defaultCameraPos.z + SWIPE_TRANS_MAX * 1.5f );
			}else if( newVel_z < ( m_defaultCameraPos.z - SWIPE_TRANS_MAX * 1.5f ) ){
				newVel_z = ( m_defaultCameraPos.z - SWIPE_TRANS_MAX * 1.5f );
			}
			
			m_hitCamera.transform.localPosition = new Vector3( newVel_x, bf.y, newVel_z );
		}
		
		m_velScale = Mathf.Max( 0.0f, m_velScale - 0.04f );
	}

	private void OnPressedCollision( Vector3 pos )
	{
		m_type = TouchType.TOUCH;
		m_isPress = true;
		m_velScale = 0.0f;
		// Press position in UI-camera screen space; the swipe start is measured against it.
		// Zeroing m_velScale stops any leftover slide.
		m_pressedPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint( pos );
	}
	
	private void OnMoveCollision( Vector3 pos )
	{
		Vector3 nowPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint( pos );

		// スワイプ始まり
		if( m_type == TouchType.TOUCH && Vector3.Distance( m_pressedPos, nowPos ) > SWIPE_LENGTH ){
			// Crossing 4 pixels turns the touch into a swipe and makes the swipe start at this
			// point, so the first frame adds no jump.
			m_oldMovePos = nowPos;
			m_type = TouchType.SWIPE;
		}

		if( m_type == TouchType.SWIPE ){
			// 移動無しなら以下の処理は行わないように
			if( Vector3.Distance( m_oldMovePos, nowPos ) < SWIPE_LENGTH ){
				// Small moves return before m_oldMovePos is updated, so they accumulate until they
				// exceed 4 pixels.
				m_velScale = 0.0f;
				return;
			}
			
			// カメラの回転処理をするタイミング(スワイプで動かせるように)
			Vector3 diffPos = m_oldMovePos - nowPos;
			// カメラが下を向いてくる程、上下は操作しにくい
			float downFactor = 1.0f;
			// Beyond 30 units of downward swipe, vertical input is damped linearly down to 0.3; at
			// -125 the code gives pt = 95/190 = 0.5 and a factor of 0.65.
			const float DOWN_FACTOR_NUM = 0.7f;
			const float DOWN_FACTOR_START = 30.0f;
			if( m_swipeMoved.y < -DOWN_FACTOR_START ){
				float pt = ( ( -m_swipeMoved.y -  DOWN_FACTOR_START )/(SWIPE_CTRL_MAX - DOWN_FACTOR_START ) );
				downFactor = Mathf.Lerp( 1.0f, 1.0f - DOWN_FACTOR_NUM, pt );
			}
			
			// 移動計算
			m_swipeMoved.x += diffPos.x;
			// Clamped to ±220, so pushing past the limit does not build up extra travel.
			m_swipeMoved.x = Mathf.Min( SWIPE_CTRL_MAX, Mathf.Max( -SWIPE_CTRL_MAX, m_swipeMoved.x ) );
			
			m_swipeMoved.y += diffPos.y * downFactor;
			m_swipeMoved.y = Mathf.Min( SWIPE_CTRL_MAX, Mathf.Max( -SWIPE_CTRL_MAX, m_swipeMoved.y ) );
			
			// カメラ移動
			float ratioX = 0;
			float ratioY = 0;
			
			m_cameraInverse = (!m_isInv)?1:-1;
			
			// Ratios run from -1 to 1 of the clamped swipe; an axis whose control flag is off
			// stays 0.
			ratioX = m_isCameraCtrlX ? ( m_swipeMoved.x / SWIPE_CTRL_MAX * m_cameraInverse ) : 0.0f;
			ratioY = m_isCameraCtrlY ? ( m_swipeMoved.y / SWIPE_CTRL_MAX * m_cameraInverse ) : 0.0f;
			
			// 移動カメラ
			if(m_isCameraTrans)
			{
				float newPoss_X = (m_isCameraCtrlX)? (ratioX * SWIPE_TRANS_MAX) : 0.0f;
				float newPoss_Z = (m_isCameraCtrlY)? (ratioY * SWIPE_TRANS_MAX*1.5f) : 0.0f;
				
				var defaultPos = m_defaultCameraPos;
				var trupos = new Vector3(newPoss_X,0,newPoss_Z) + defaultPos;
				
				// m_vel is this move's delta mapped to world units, not an absolute target;
				// setting m_velScale to 1 lets Update continue the slide after release.
				m_vel = new Vector3(SWIPE_TRANS_MAX * ( diffPos.x / SWIPE_CTRL_MAX ) * m_cameraInverse,0,SWIPE_TRANS_MAX * 1.5f * ( diffPos.y * downFactor / SWIPE_CTRL_MAX ) * m_cameraInverse );
				m_velScale = 1.0f;
				
				m_hitCamera.transform.localPosition += m_vel;
			}
			
			// 回転カメラ
			else{
				float newRot_X = (m_isCameraCtrlX)? (ratioY) : 0.0f;
				float newRot_Y = (m_isCameraCtrlY)? (ratioX * -1) : 0.0f;

				// One swipe direction uses the right limit and the other the left; each arrow
				// hides once yaw reaches its limit, so ratioX -1 gives 40, which disables the
				// right arrow.
				if(ratioX < 0)
				{
					newRot_Y *= SWIPE_ROT_MAX_RIGHT;

					m_rightArrow.enabled = newRot_Y < SWIPE_ROT_MAX_RIGHT;
					m_leftArrow.enabled = true;
				}
				else{
					newRot_Y *= SWIPE_ROT_MAX_LEFT;

					m_leftArrow.enabled = newRot_Y > -SWIPE_ROT_MAX_LEFT;
					m_rightArrow.enabled = true;
				}
				
				if(ratioY < 0)
				{
					newRot_X *= SWIPE_ROT_MAX_UP;
				}
				else{
					newRot_X *= SWIPE_ROT_MAX_DOWN;
				}
				
				// 横スクロールでカメラの上下移転を行わないように
				newRot_X = 0.0f;
				
				// クオータニオンで現状の回転率を取得
				Vector3 qua = m_defaultQuat.eulerAngles;
				
				var trupos = new Vector3( newRot_X, newRot_Y, 0.0f );
				
				// The rotation is rebuilt each time from the default orientation plus the offset,
				// so it does not accumulate across frames.
				m_hitCamera.transform.localRotation = Quaternion.Euler(trupos + qua);
			}
			
			// 次フレームに向けて座標を保存
			m_oldMovePos = nowPos;
		}
	}
	
	/// <summary>
	/// A release that was still a plain touch is treated as a tap; after a swipe only the touch
	/// type is reset.
	/// </summary>
	private void OnReleasedCollision( Vector3 pos )
	{
		Vector3 nowPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint( pos );
		if( m_isPress && m_type == TouchType.TOUCH ){
			// タッチしたカメラからのスクリーン座標から、ヒットチェックするワールド座標を作る
			Ray worldPos = m_hitCamera.ScreenPointToRay( nowPos );
			
			RaycastHit hitInfo;
			// 画面から(タッチ座標に存在する)オブジェクトにヒットしているかチェック
			if( Physics.Raycast( worldPos, out hitInfo, 1000.0f ) ){
				// ヒットしたオブジェクトからゲットコンポーネントでDefenceHitColliderかどうか？
				DefenceHitCollider defCol = hitInfo.collider.gameObject.GetComponent< DefenceHitCollider >();
				// Hits on objects without a DefenceHitCollider are ignored; the enemy window
				// closes only when nothing is hit within 1000 units.
				if ( defCol != null )
				{
					defCol.OnHit( hitInfo.point );
				}
			}else{
				m_defenceMain.DestroyEnemyWindow();
			}
		}
		
		// Returning to NONE lets Update resume the inertia slide.
		m_type = TouchType.NONE;
	}
	
	private Vector3 getHitCameraDir()
	{
		// The hit camera's local forward direction, scaled to its far clip distance.
		Vector3 dir = new Vector3( 0.0f, 0.0f, m_hitCamera.camera.farClipPlane );
		return m_hitCamera.transform.localRotation * dir;
	}

	private enum TouchType
	{
		NONE = 0,
		TOUCH,
		SWIPE,
		MAX
	}
}
