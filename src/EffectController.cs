/*
 * Registers itself with EffectManager on Awake and caches its Transform, and unregisters on
 * destroy only while the manager is still valid; Priority defaults to FIX.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
	private EffectPriority m_priority = EffectPriority.FIX ;

	public EffectPriority Priority
	{
		get { return m_priority ; }
		set { m_priority = value ; }
	}
	public Transform CashTransform
	{
		get ; private set ;
	}

	//
	//	Unity event function
	//
	void Awake()
	{
		EffectManager.GetInstance().AddController( this ) ;
		CashTransform = this.transform ;
	}
	void OnDestroy()
	{
		if( EffectManager.IsValid() )
		{
			EffectManager.GetInstance().RemoveController( this ) ;
		}
	}
}
