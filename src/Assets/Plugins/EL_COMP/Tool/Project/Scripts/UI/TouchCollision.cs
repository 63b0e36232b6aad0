using UnityEngine;

public class TouchCollision : MonoBehaviour {

	public class TouchParam {
		public Vector3 pos;
		public Rect hitColl;
		public Vector3 hitCollPos;
	}

	public class MoveParam {
		public Vector3 totalMove;
		public Vector3 curMove;
	}
	
	[SerializeField]
	private GameObject m_callback;			// タッチ操作・スワイプ操作のコールバックオブジェクト

	[SerializeField]
	private string m_onTouch;				// タッチ操作時に呼ばれるメッセージ名

	[SerializeField]
	private string m_onSwipe;				// スワイプ操作時に呼ばれるメッセージ名

	[SerializeField]
	private string m_onRelease;				// リリース操作時に呼ばれるメッセージ名

	[SerializeField]
	private BoxCollider m_collision;		// コライダー（ロジックと紐づける）

	[SerializeField]
	private float m_slideThreshold = 16f;	// スライド判定の閾値

	private bool m_OnReleasedLock = false;	// OnReleased処理をブロックするか

	private bool m_isPress;					// 押下されたどうか

	private Vector3 m_pressPos;				// 押下された座標

	private Vector3 m_prevMovePos;			// 前の座標

	private TouchParam m_touchParam = new TouchParam();	// タッチ操作時のパラメータ

	private MoveParam m_moveParam = new MoveParam();	// スワイプ操作時のパラメータ

	public BoxCollider Collider{ get { return m_collision; } }

	public bool IsEnable{
		get { return m_collision.enabled; }
		set { m_collision.enabled = value; }
	}

	/// <summary>
	/// Initialize the specified obj, onTouch, onSwipe and threshold.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="onTouch">On touch.</param>
	/// <param name="onSwipe">On swipe.</param>
	/// <param name="threshold">Threshold.</param>
	public void Initialize( GameObject obj, string onTouch, string onSwipe, float threshold = 16f )
	{
		m_callback = obj;
		m_onTouch = onTouch;
		m_onSwipe = onSwipe;
		m_slideThreshold = threshold;
	}

	/// <summary>
	/// Initialize the specified obj, onTouch, onSwipe, onRelease and threshold.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="onTouch">On touch.</param>
	/// <param name="onSwipe">On swipe.</param>
	/// <param name="onRelease">On release.</param>
	/// <param name="threshold">Threshold.</param>
	public void Initialize( GameObject obj, string onTouch, string onSwipe, string onRelease, float threshold = 16f )
	{
		m_callback = obj;
		m_onTouch = onTouch;
		m_onSwipe = onSwipe;
		m_onRelease = onRelease;
		m_slideThreshold = threshold;
	}

	/// <summary>
	/// Raises the pressed event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void OnPressed( Vector3 pos )
	{
		m_isPress = true;
		m_pressPos = pos;
		m_prevMovePos = pos;
	}

	/// <summary>
	/// Raises the moved event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void OnMoved( Vector3 pos )
	{
		if( m_isPress )
		{
			Vector2 toPos = new Vector2 ( pos.x - m_pressPos.x, pos.y - m_pressPos.y );
			float length = toPos.magnitude;

			if( length < m_slideThreshold )
			{
				return;
			}
			
			m_isPress = false;
		}

		m_moveParam.totalMove = pos - m_pressPos;
		m_moveParam.curMove = pos - m_prevMovePos;

		m_prevMovePos = pos;

		m_callback.SendMessage( m_onSwipe, m_moveParam, SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Sets the released lock.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetReleasedLock( bool active )
	{
		m_OnReleasedLock = active;
	}

	/// <summary>
	/// Raises the released event.
	/// </summary>
	/// <param name="pos">Position.</param>
	private void OnReleased( Vector3 pos )
	{
		if( m_OnReleasedLock == true )
		{
			return;
		}

		if( m_isPress == true )
		{
			Rect hitColl = new Rect ( m_collision.center.x, m_collision.center.y, m_collision.size.x, m_collision.size.y );
			m_touchParam.hitColl = hitColl;
			m_touchParam.hitCollPos = gameObject.transform.position;
			m_touchParam.pos = m_pressPos;

			if( m_callback != null )
			{
				m_callback.SendMessage( m_onTouch, m_touchParam, SendMessageOptions.DontRequireReceiver );
			}

			m_isPress = false;
		}
		else if( !string.IsNullOrEmpty( m_onRelease ) )
		{
			Rect hitColl = new Rect ( m_collision.center.x, m_collision.center.y, m_collision.size.x, m_collision.size.y );
			m_touchParam.hitColl = hitColl;
			m_touchParam.hitCollPos = gameObject.transform.position;
			m_touchParam.pos = m_pressPos;
			
			if( m_callback != null )
			{
				m_callback.SendMessage( m_onRelease, m_touchParam, SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	/// <summary>
	/// Sets the collider position and size.
	/// </summary>
	/// <param name="pos">The position.</param>
	/// <param name="size">The size.</param>
	public void SetColliderPosAndSize(Vector3 pos, Vector3 size) {
		m_collision.center = pos;
		m_collision.size = size;
	}
}
