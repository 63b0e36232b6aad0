using UnityEngine;

/// <summary>
/// 敵の復活演出に付ける. 演出のアニメーションイベント(EventNotify 経由)で復活した敵を出す.
/// </summary>
public class RebornEffectController : MonoBehaviour
{
	//!< アニメーションイベント: 復活した敵を出す.
	public void OnRepopEnemy()
	{
		EL_Singleton<QuizManager>.GetInstance().repopRebornEnemy();
	}
}
