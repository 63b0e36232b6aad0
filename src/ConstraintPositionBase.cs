/*
 * Shared follower logic: each LateUpdate it moves this object by the change in a target's position
 * since the last frame, with per-axis masking, a weight and optional inversion. Subclasses pick
 * the coordinate space through GetPosition and SetPosition. These calls read the target and also
 * read and write this object. Start takes the first reading, and assigning Target takes a fresh
 * one so that switching targets is not applied as movement.
 */
using UnityEngine;

public abstract class ConstraintPositionBase : MonoBehaviour
{
	[SerializeField, Tooltip( "追従対象オブジェクト" )]
	private GameObject	m_targetObject		= null ;

	[SerializeField, EnumFlags, Tooltip( "追従する軸" )]
	private GraphicsConsts.Axis	m_axis		= GraphicsConsts.Axis.X | GraphicsConsts.Axis.Y | GraphicsConsts.Axis.Z ;

	[SerializeField, Range( 0.0f, 10.0f ), Tooltip( "追従重み。1.0で同じだけ動く" )]
	private float		m_weight			= 1.0f ;

	[SerializeField, Tooltip( "逆に動かすならチェック" )]
	bool				m_isInverse			= false ;
	
	/// <summary>
	/// The target's position at the last reading through GetPosition, or zero when there was no
	/// target.
	/// </summary>
	private Vector3		m_prevTargetPos		= Vector3.zero ;
	
	//============================================================
	//
	//   abstract function
	//
	//============================================================
	
	protected abstract Vector3 GetPosition( Transform targetTransform ) ;
	/// <summary>
	/// SetPosition must write the same space GetPosition reads, because the delta is added to
	/// GetPosition of this transform and written back.
	/// </summary>
	protected abstract void SetPosition( Transform targetTransform, Vector3 pos ) ;
	
	//============================================================
	//
	//    プロパティ
	//
	//============================================================
	public GameObject Target
	{
		get { return m_targetObject ; }
		// Re-reading here keeps the jump between the old and new target from being applied as
		// movement.
		set { m_targetObject = value ; UpdatePrev() ; }
	}
	public GraphicsConsts.Axis AxisFlag
	{
		get { return m_axis ; }
		set { m_axis = value ; }
	}
	public float Weight
	{
		get { return m_weight ; }
		set { m_weight = value ; }
	}
	public bool IsInverse
	{
		get { return m_isInverse ; }
		set { m_isInverse = value ; }
	}

	
	//============================================================
	//
	//    Unity event functions
	//
	//============================================================
	
	void Start()
	{
		UpdatePrev() ;	// 過去データを取得
	}
	void LateUpdate()
	{
		// Without a target neither this object nor the reading changes.
		if( m_targetObject == null ) return ;
		
		// 現在と過去の差分を自分に適用していく
		Transform	t = m_targetObject.transform ;
		// The delta uses the previous frame's reading; UpdatePrev must follow so the next frame
		// measures from this frame's target position.
		UpdateCurrent( GetPosition(t), m_prevTargetPos ) ;
		UpdatePrev() ;
	}
	
	//============================================================
	//
	//    private functions
	//
	//============================================================
	
	/// <summary>
	/// 現在と過去の差分を自分に適用していく
	/// </summary>
	/// <param name="current">今</param>
	/// <param name="prev">過去</param>
	private void UpdateCurrent( Vector3 current, Vector3 prev )
	{
		// An empty mask skips the update entirely, so no position is written.
		if( m_axis == GraphicsConsts.AXIS_NONE )
		{
			return ;
		}
		// Example: the target's x goes from 1 to 3 with weight 1.5, so the delta 2 becomes 3 and
		// is added to this object's own x in the subclass's space.
		Vector3 addVec = current - prev ;
		
		// 変化させない軸をここで抜いておく
		addVec.x = ! HasAxisFlag( GraphicsConsts.Axis.X ) ? 0.0f : addVec.x ;
		addVec.y = ! HasAxisFlag( GraphicsConsts.Axis.Y ) ? 0.0f : addVec.y ;
		addVec.z = ! HasAxisFlag( GraphicsConsts.Axis.Z ) ? 0.0f : addVec.z ;
		
		// 追従重みをかける
		addVec *= m_weight ;
		
		// 逆に動かすならここで (-1)
		if( m_isInverse ) { addVec *= -1.0f ; }
		
		// Transform へ反映
		SetPosition( transform, GetPosition(transform) + addVec ) ;
		
	}
	/// <summary>
	/// 過去へ値を保存する
	/// </summary>
	private void UpdatePrev()
	{
		if( m_targetObject != null )
		{
			m_prevTargetPos = GetPosition( m_targetObject.transform ) ;
		}
		else
		{
			m_prevTargetPos = Vector3.zero ;
		}
	}
	
	// ▽各軸にフラグがあるかどうか
	/// <summary>
	/// 各軸のフラグがあるかチェック
	/// </summary>
	/// <returns>フラグがあるならtrue</returns>
	private bool HasAxisFlag( GraphicsConsts.Axis axis ) { return (m_axis & axis) == axis ; }
	
}
