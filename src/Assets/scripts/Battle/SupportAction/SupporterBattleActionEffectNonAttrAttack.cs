/*
 * Plays a support attack animation and, on a separate coroutine, deals the skill's flat param
 * damage to every targeted enemy after a frame-based delay. ActionRoutine starts the damage timer
 * before playing the bundle, so the two run in parallel. It then waits for the bundle's callback
 * and a further 0.3 seconds before calling onEnd. The damage delay depends on the event dungeon
 * play type.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 属性指定のないサポートアクション用攻撃サポートアクション.
/// </summary>
public class SupporterBattleActionEffectNonAttrAttack : SupporterActionBase {

	private const float DAMAGE_START_FRAME_RELOADED2 = 215.0f;
	

	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		
		yield return new WaitForSeconds(delay);

		// Frames become seconds at 30 per second, with 10 frames of margin: normally (0+10)/30 ≈
		// 0.33 s, in the quiz play type (215+10)/30 = 7.5 s.
		StartCoroutine(_AttackActionRoutine((GetStartDamageFrame() + 10.0f) / 30.0f));

		if (BundleCtrl != null) {
			
			bool isWait = true;
			BundleCtrl.PlayZeroPosition(
				()=> { isWait = false; },
				false,
				true		// 攻撃ウインドウ外へのオーバーフロー防止
				);
			while (isWait) { yield return  null; }
		}
		
		yield return new WaitForSeconds(0.3f);
		if (onEnd != null) { onEnd();}
	}


	private void ExcexuteDamageAction() {
		
		int attr					= Utils.GetAttrIndexByAttrBit(Param.skillData.MakeAttributeBit());
		
		for (int i = 0; i < Param.targetEnemyList.Length; ++i) {
			Enemy e = Param.targetEnemyList[i];
			int damage	= Param.skillData.param;
			e.AddDamageWithContractDamage (null, damage, attr, Card.AttackType.All, false, -1, false, 0, 0, false, false);
		}
	}


	private IEnumerator _AttackActionRoutine(float delay) {
		
		yield return new WaitForSeconds(delay);

		// 攻撃
		ExcexuteDamageAction ();
	}

	/// <summary>
	/// イベントダンジョンのプレイタイプによってダメージ開始が遅れるので計算する
	/// </summary>
	/// <returns>The start damage frame.</returns>
	private float GetStartDamageFrame() {
		
		GameManager manager = EL_Singleton<GameManager>.GetInstance();
		
		if(manager == null) {
			return 0.0f;
		}
		
		Consts.EVENT_DUNGEON_PLAY_TYPE playType =  manager.GetEventDungeonPlayType ();
		
		if (playType == Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL) {
			return SupporterBattleActionEffectNonAttrAttack.DAMAGE_START_FRAME_RELOADED2;
		} else {
			return 0.0f;
		}
	}
	
}
