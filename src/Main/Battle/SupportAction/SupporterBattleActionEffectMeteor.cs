/*
 * Plays a meteor support attack whose bundle renders through its own camera. The enemy group is
 * shifted to x = 2000 so the distant effect stays visible, and the bundle's first child camera is
 * handed to DeckManager as an external camera. The attack coroutine starts before the bundle,
 * fires after (185+10)/30 = 6.5 seconds and signals completion through m_isFinishAttackProccess.
 * The enemies return to their saved position only after both the bundle and that flag finish.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 予め別配置のカメラ用のためのサポートアクション.
/// </summary>
public class SupporterBattleActionEffectMeteor : SupporterActionBase {
	
	private bool m_isFinishAttackProccess		= false;


	// 敵のオブジェクトを動かして遠景のエフェクトを見やすくする
	private const float ENEMY_EFFECT_POS_X = 2000f;

	private const float DAMAGE_START_FRAME = 185f;

	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		
		yield return new WaitForSeconds(delay);
		
		EnemyManager enemyMng		= EL_Singleton<EnemyManager>.GetInstance();
		// Saved before the shift so the original local position can be restored after the attack.
		Vector3		 enemyMngOriginPos	= enemyMng.transform.localPosition;
		Vector3		 enemyMngPos	= enemyMng.transform.localPosition;
		enemyMngPos.x				= SupporterBattleActionEffectMeteor.ENEMY_EFFECT_POS_X;
		enemyMng.transform.localPosition = enemyMngPos;
		
		// 攻撃
		StartCoroutine(_AttackActionRoutine((SupporterBattleActionEffectMeteor.DAMAGE_START_FRAME + 10f) / 30f));

		// バンドルのカメラを一時的にシーンのメイン外カメラに差し替え
		if (BundleCtrl != null) {

			// Passing true also finds cameras on inactive child objects.
			Camera[] cameraList = BundleCtrl.gameObject.GetComponentsInChildren<Camera>(true);

			if (cameraList != null && cameraList.Length > 0) {
				
				// 配列の最初のカメラを使用
				Camera exCamera = cameraList [0];

				if (exCamera != null) {

					EL_Singleton<DeckManager>.I.SetExternalCamera(exCamera);
				}
			}
		}

		if (BundleCtrl != null) {
		
			bool isWait = true;
			BundleCtrl.Play(
				()=> { isWait = false; },
				false
			);
			while (isWait) { yield return null; }
		}
		// 吹出し演出などの攻撃が終わるまで待つ
		while (m_isFinishAttackProccess == false) {
			yield return null;
		}

		// 引いた分元に戻す
		EL_Singleton<EnemyManager>.GetInstance().transform.localPosition = enemyMngOriginPos;
		
		yield return new WaitForSeconds(0.3f);
		if (onEnd != null) { onEnd(); }
	}

	
	
	
	private IEnumerator _AttackActionRoutine(float delay) {
		
		EnemyManager enmeyMng = EL_Singleton<EnemyManager>.GetInstance();
		
		m_isFinishAttackProccess = false;
		
		// 吹出し演出にかぶらないように少し余裕をもってダメージウインドウを表示する
		yield return new WaitForSeconds (delay);

		int damageVal				= Param.skillData.param;
		int AttackNum				= Param.skillData.param2;
		int attr					= Utils.GetAttrIndexByAttrBit (Param.skillData.MakeAttributeBit());
		Card.AttackType attackType	= Card.AttackType.All;
		Enemy[] enemyList  = Param.targetEnemyList;

		// Target 2 selects single-target mode; any other value hits every listed enemy.
		if (Param.skillData.target == 2) {
			// 単体
			attackType = Card.AttackType.Single;
		}
		
		// 演出中フラグを有効に
		foreach (Enemy e in enemyList) {
			
			e.IsHittingSkill = true;
		}

		Card leaderCard = EL_Singleton<DeckManager>.I.GetLeaderCard();
		
		// 攻撃処理
		for (int count = 0; count < AttackNum; ++count) {

			if (attackType == Card.AttackType.Single) {	// 単体攻撃
				
				// The leader card's final target is queried again on each hit, so repeated single
				// hits go to whichever enemy it returns at that moment.
				Enemy targetEnemy = leaderCard.GetFinalTarget(-1, null, null);
				targetEnemy.AddDamageWithContractDamage (null, damageVal, attr, attackType, false, -1, false, 0, 0, false, false);

			} else { // 全体攻撃

				for (int i = 0; i < enemyList.Length; ++i) {
					Enemy e = enemyList [i];
					e.AddDamageWithContractDamage (null, damageVal, attr, attackType, false, -1, false, 0, 0, false, false);
				}
			}

			// A 0.1-second gap follows each hit: param2 = 5 gives five hits over 0.5 seconds, then
			// the 2-second wait before the flag is set.
			yield return new WaitForSeconds(0.1f);
		}
		
		// 攻撃演出が終わるまで少し待つ
		yield return new WaitForSeconds (2.0f);
		
		// 演出中フラグを削除
		enmeyMng.ClearFlagHittingSkill();

		// 攻撃終了
		m_isFinishAttackProccess = true;
	}
}
