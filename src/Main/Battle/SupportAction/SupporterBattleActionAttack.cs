/*
 * Plays the supporter's attack animation and waits for its end callback. It then damages every
 * target enemy and waits one second before calling onEnd. Damage defaults to Param.value. When the
 * skill data has type 1, the skill supplies an attribute and either a ratio or a constant, and
 * each enemy's damage is recomputed with CalculateSSDamage using that enemy's attribute, the
 * current combo count and a random factor between 0.9 and 1.1.
 */
using System.Collections;
using UnityEngine;


public class SupporterBattleActionAttack : SupporterActionBase {
	

	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {

		yield return new WaitForSeconds(delay);

		if (BundleCtrl != null) {

			// ズーム/アニメ
			bool isWait = true;
			BundleCtrl.Play(
				()=> { isWait = false; }, 	// 再生終了コールバック
				true
			);
			while (isWait) { yield return 0; }
		}

		// ダメージ処理
		ExcexuteDamageAction ();

		yield return new WaitForSeconds(1.0f);

		if (onEnd != null) { onEnd(); }
	}


	private void ExcexuteDamageAction() {

		// デフォルトのパラメータ
		int damageValue = Param.value;
		float atkRatio	= 0.0f;
		int attackConst	= 0;
		int attackAttr	= -1;
		
		// 追加のパラメータがあれば、スキルデータから取得
		if (Param.skillData != null && Param.skillData.type == 1) {

			// The first nonzero element flag wins, in the order fire, water, thunder, dark, light,
			// giving attribute 0 to 4. If none is set, the attribute stays -1.
			if (Param.skillData.fire != 0)			{ attackAttr = 0; }
			else if (Param.skillData.water != 0)	{ attackAttr = 1; }
			else if (Param.skillData.thunder != 0)	{ attackAttr = 2; }
			else if (Param.skillData.dark != 0)		{ attackAttr = 3; }
			else if (Param.skillData.light != 0)	{ attackAttr = 4; }

			// Only one of ratio or constant is set, depending on paramType. A percent param
			// becomes a bonus relative to 100: param 150 gives 0.5, and param 80 gives -0.2.
			if (Param.skillData.paramType == SkillData.PARAM_PERCENT) { atkRatio	= ((float)Param.skillData.param - 100.0f) / 100.0f; }
			if (Param.skillData.paramType == SkillData.PARAM_VALUE) { attackConst = Param.skillData.param; }
		}

		// ダメージ計算、適用
		foreach (Enemy enemy in Param.targetEnemyList) {

			// 攻撃力加算
			if (Param.skillData != null && Param.skillData.type == 1) {
				
				// The damage starts from Param.value again for each enemy, so the random factor
				// and the attribute matchup are applied per target.
				damageValue = Utils.CalculateSSDamage(
					Param.value, 
					atkRatio,
					attackConst,
					attackAttr,
					enemy.GetAttr(),
					EL_Singleton<QuestManager>.GetInstance().comboNum,
					UnityEngine.Random.Range(
						0.9f,
						1.1f
					),
					SkillData.Type.Attack
				);
			}

			// ダメージ処理
			enemy.AddDamageWithContractDamage (
				null,
				damageValue,
				attackAttr,
				Card.AttackType.All,
				false,
				-1,
				false,
				0,
				0,
				false,
				false
			);
		}
	}

}
