using UnityEngine;
using System.Collections;

//-------------------------------------------------------------------
// 敵側の援軍(アンサポーター)の戦闘時アクションの基底.
//-------------------------------------------------------------------
public class UnSupporterActionBase : MonoBehaviour
{
	private UnSupporterBundleController m_bundleCtrl = null;


	//!< 演出バンドルのコントローラ(演出なしのときは null).
	protected UnSupporterBundleController BundleCtrl {
		get { return m_bundleCtrl; }
	}


	public void Setup( UnSupporterBundleController bundleCtrl )
	{
		m_bundleCtrl = bundleCtrl;
	}


	/// <summary>
	/// アクションを開始する.
	/// </summary>
	/// <param name="delay">開始までの待ち時間</param>
	/// <param name="onEnd">終了時のコールバック</param>
	/// <param name="unSupporter">アクションを起こすアンサポーター</param>
	public void Action( float delay, System.Action onEnd, UnSupporter unSupporter )
	{
		StartCoroutine( ActionRoutine( delay, onEnd, unSupporter ) );
	}


	protected virtual IEnumerator ActionRoutine( float delay, System.Action onEnd, UnSupporter unSupporter )
	{
		yield return new WaitForSeconds( delay );
		if ( onEnd != null ) { onEnd(); }
	}
}
