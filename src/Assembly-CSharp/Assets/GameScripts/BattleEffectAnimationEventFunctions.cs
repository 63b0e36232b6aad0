/*
 * Parameterless public hooks that forward to singleton managers: one switches the enemy's card to
 * its sub attribute, and two play fixed sound effects. Each hook returns without doing anything
 * when its manager instance is null.
 */
using UnityEngine;


public class BattleEffectAnimationEventFunctions : MonoBehaviour
{
	public void OnEnemyCardTurnToSubAttr()
	{
		EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
		if (instance != null)
		{
			instance.ForceChangeToSubAttrCard();
		}
	}

	public void PlayChangeAttrSE()
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		instance.PlaySE(SoundManager.SE.Evolution, 6, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	public void PlayFocusSE()
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		instance.PlaySE(SoundManager.SE.Composition, 2, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	/// <summary>
	/// Works like the public sound hooks, except that the caller picks the effect and the second
	/// argument is fixed at -1.
	/// </summary>
	private void PlaySE(SoundManager.SE se)
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		instance.PlaySE(se, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}
}
