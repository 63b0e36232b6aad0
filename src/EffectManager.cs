/*
 * Provides a single scene-wide creator of effect objects. Effects are loaded from Resources, or
 * replaced by an empty "Blank" object when their priority is below the player's configured effect
 * level. Controllers are not added to the tracking list here; each one registers through
 * AddController and unregisters through RemoveController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Set only by CreateInstance and cleared in OnDestroy, so GetInstance returns null before
	/// creation and after the object is destroyed.
	/// </summary>
	private static EffectManager m_instance = null;

	//表示中のエフェクト	優先順位管理用
	//						コントローラが生成時に処理
	//						コントローラの破棄の時に削除を行う
	private List<EffectController> m_controllers = new List<EffectController>() ;
	
	public static bool IsValid()
	{
		return (m_instance != null) ;
	}

	public static void CreateInstance()
	{
		if( m_instance == null )
		{
			GameObject go = new GameObject( "EffectManager" ) ;
			m_instance = go.AddComponent<EffectManager>() ;
		}
	}
	public static EffectManager GetInstance() 
	{
		return m_instance ;
	}
	private void OnDestroy()
	{
		m_instance = null ;
	}
	
	//エフェクトレベルの取得
	private EffectPriority DisplayPriority
	{
		get
		{
			// The setting is read again on every effect creation, so changing it affects only
			// effects created afterwards.
			return (EffectPriority)EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_PEREFFECT() ;
		}
	}
	
	/// <summary>
	/// 新規登録用関数
	/// 派生先エフェクター側からインスタンシエートされた時の処理
	/// </summary>
	public void AddController( EffectController controller )
	{
		m_controllers.Add( controller );
	}
	
	/// <summary>
	/// 削除通知関数
	/// </summary>
	public void RemoveController( EffectController controller )
	{
		m_controllers.Remove( controller );
	}

	/// <summary>
	/// エフェクト生成
	/// </summary>
	/// <param name="path">リソースパス</param>
	/// <returns>生成したエフェクトオブジェクト</returns>
	private GameObject CreateEffectObject( string path = null )
	{
		GameObject effectObj = null ;

		// エフェクトが見つからなかったらblankオブジェクトを生成
		if( string.IsNullOrEmpty( path ) ) {
			// A blank object still gets a OneShotEffect and, later, a controller, so callers
			// handle blank and real effects the same way.
			effectObj = new GameObject( "Blank" );
			effectObj.AddComponent< OneShotEffect >();
		} else {
			UnityEngine.Object prefab = Resources.Load( path );
			effectObj = (GameObject)Instantiate( prefab );
			// Resets the instantiated prefab's local transform to the origin with unit scale and
			// no rotation.
			effectObj.transform.localPosition	= Vector3.zero;
			effectObj.transform.localScale		= Vector3.one;
			effectObj.transform.localRotation	= Quaternion.identity;
		}

		return effectObj ;
	}
	//優先順位に応じてエフェクトを生成する
	private EffectController CreateEffectByPriority( string path, EffectPriority priority ) 
	{
		// FIX skips the threshold. For example, if the setting ranks above LOW, CreateLowEffect
		// yields a Blank object while CreateEffect still loads the prefab.
		if( priority != EffectPriority.FIX )
		{
			// 設定閾値未満であれば強制的に空生成へ変更
			if( priority < DisplayPriority )
			{
				path = string.Empty ;
			}
		}

		// 作成
		GameObject	effectObj = CreateEffectObject( path ) ;
		EffectController controller = effectObj.AddComponent<EffectController>() ;
		// Stores the requested priority even when the effect was blanked.
		controller.Priority = priority ;

		return controller ;
	}

	/// <summary>
	/// 高優先(子供用)エフェクトを生成する
	/// </summary>
	/// <param name="path">リソースパス</param>
	public EffectController CreateEffect( string path )
	{
		return CreateEffectByPriority( path, EffectPriority.FIX ) ;
	}

	/// <summary>
	/// 低優先エフェクトを生成する
	/// </summary>
	/// <param name="path">リソースパス</param>
	public EffectController CreateLowEffect( string path )
	{
		return CreateEffectByPriority( path, EffectPriority.LOW ) ;
	}
}
