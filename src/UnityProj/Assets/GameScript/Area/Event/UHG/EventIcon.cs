/*
 * On Awake, registers the assigned target transform as a move icon with the WorldManager singleton
 * and provides the matching unregister; both return without doing anything while that singleton is
 * not valid.
 */
using UnityEngine;

public class EventIcon : WorldUIIconMoveTargetBase
{
	[SerializeField] private Transform m_targetTransform = null;
	
	void Awake( )
	{
		RegisterObject();
	}

	/// <summary>
	/// Register
	/// </summary>
	protected override void RegisterObject()
	{
		if ( !EL_Singleton<WorldManager>.IsValid() ) 
		{
			return;
		}

		EL_Singleton<WorldManager>.I.RegisterMoveIcon( m_targetTransform );
	}

	/// <summary>
	/// Unregister
	/// </summary>
	protected override void UnregisterObject()
	{
		if ( !EL_Singleton<WorldManager>.IsValid() ) 
		{
			return;
		}
		
		EL_Singleton<WorldManager>.I.UnregisterMoveIcon( m_targetTransform );
	}
}
