/*
 * Plays a break-attack bundle while a parallel coroutine, after (150+10)/30 ≈ 5.33 seconds, deals
 * fixed damage to each targeted enemy, dispels their statuses and spawns a dispel effect on each.
 * The two routines share m_isFinishAttackProccess. ActionRoutine waits for both the bundle
 * callback and this flag before its final one-second wait and onEnd.
 */
using System.Collections;
using UnityEngine;



public class SupporterBattleActionEffectBreakAttack : SupporterActionBase {


	// めくり演出時間
	private const float INVOKE_HIT_EFFECT_DElAY_TIME	= 0.3f;
	// 攻撃エフェクト終了への時間
	private const float BREAK_ATTACK_EFFECT_TIME		= 2.3f;
	// 攻撃エフェクトが再生される時間
	private const float BREAK_ATTACK_EFFECT_START_TIME = 150f;

	// 攻撃に関するプロセスを終了したかどうかのフラグ
	private bool m_isFinishAttackProccess						= false;


	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		
		yield return new WaitForSeconds(delay);

		// 攻撃用のアクション開始
		StartCoroutine (_AttackActionRoutine ((SupporterBattleActionEffectBreakAttack.BREAK_ATTACK_EFFECT_START_TIME + 10.0f) / 30.0f));
		
		if (BundleCtrl != null) {
			
			bool isWait = true;
			BundleCtrl.PlayZeroPosition(
				()=> { isWait = false; },
				false,
				true		// 攻撃ウインドウ外へのオーバーフロー防止
			);
			while (isWait) { yield return  null; }
		}
		
		// 吹出し演出などの攻撃が終わるまで待つ
		while (m_isFinishAttackProccess == false) {

			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
		if (onEnd != null) { onEnd(); }
	}

	
	/// <summary>
	/// A skill param of 0 makes the dispel mask fall back to 65535, with all sixteen low bits set.
	/// Damage is param2 and is applied to every target before any dispel starts.
	/// </summary>
	private IEnumerator _AttackActionRoutine(float delay) {
		
		// 敵情報取得
		EnemyManager enmeyMng = EL_Singleton<EnemyManager>.GetInstance();

		// Reset before the wait so that ActionRoutine, which polls this flag, keeps waiting until
		// damage and dispel are done.
		m_isFinishAttackProccess = false;

		// めくりダメージ演出の時間と吹き出し演出にかぶらないように少し余裕をもってダメージウインドウを表示する
		yield return new WaitForSeconds (delay);

		//-------------------------------------------
		// パラメータ取得
		//-------------------------------------------
		SkillData skillData = Param.skillData;
		
		// 状態解除ビットフラグ
		int dispelStatusBitFlag		= skillData.param != 0 ? skillData.param : 65535;
		// ダメージ量
		int attackConstDamage		= skillData.param2;
		// 攻撃属性
		int attr					= Utils.GetAttrIndexByAttrBit(skillData.MakeAttributeBit());
		
		//-------------------------------------------
		// ダメージ
		//-------------------------------------------
		
		// 適用
		for (int i = 0; i < Param.targetEnemyList.Length; ++i) {
			Enemy e = Param.targetEnemyList[i];
			e.AddDamageWithContractDamage (null, attackConstDamage, attr, Card.AttackType.All, false, -1, false, 0, 0, false, false);
		}

		//-------------------------------------------
		// デバフ解除処理
		//-------------------------------------------
		
		for (int i = 0; i < Param.targetEnemyList.Length; ++i) {
			// Each enemy is marked IsHittingSkill while its effect plays; all the flags are
			// cleared together through EnemyManager after the 2.3-second wait.
			Enemy e = Param.targetEnemyList[i];
			
			// 状態解除
			e.SetDispel(dispelStatusBitFlag);
			
			// 状態解除の演出
			InvokeDispelEffect(e);

			// スキル用の演出中フラグを有効に
			e.IsHittingSkill = true;
		}

		// 状態解除エフェクトが終わるまで待つ
		yield return new WaitForSeconds(BREAK_ATTACK_EFFECT_TIME);

		// 演出中フラグを削除
		enmeyMng.ClearFlagHittingSkill();
		
		// 攻撃終了
		m_isFinishAttackProccess = true;
	}


	private void InvokeDispelEffect(Enemy enemy) {
		
		// Loads the prefab from Resources on each call and places the instance at the enemy's
		// position; nothing here destroys it.
		GameObject		_effectObj		= (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_enemy_BreakAttack"));
		_effectObj.transform.position	= enemy.transform.position;
	}
}
