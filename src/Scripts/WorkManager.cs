/*
 * Destroys every child GameObject of this singleton's object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ワーク管理クラス
/// </summary>
public class WorkManager : EL_Singleton<WorkManager>
{
	protected override void Initialize()
	{
	}

	/// <summary>
	/// すべてのワークを破棄
	/// </summary>
	public void ReleaseAllWorks()
	{
		// Children are gathered first and destroyed afterwards, so the loop over childCount reads
		// a stable set of children.
		List<GameObject> list = new List<GameObject>();
		
		for( int i = 0; i < this.gameObject.transform.childCount; i++ )
		{
			list.Add( this.gameObject.transform.GetChild(i).gameObject );
		}
		
		foreach( GameObject obj in list )
		{
			GameObject.Destroy( obj );
		}
	}
}
