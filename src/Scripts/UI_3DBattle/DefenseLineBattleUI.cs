/*
 * Builds one HP display per enemy for a defense-line raid battle and keeps each display in step
 * with its enemy. Init hides the clear logo, reads the per-layer HP info from the game manager's
 * battle data and rebuilds the inherited list m_raidEnemyUiList, one entry per enemy. UpdateUI
 * then uses the enemy's index into that list to refresh its HP gauge and move its display to the
 * enemy's status position, so Init must have built the list first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DefenseLineBattleUI : RaidBattleUIBase
	{
		public override void Init (int enemyCount)
		{
			m_logoClear.SetActive (false);
			GameManager gameManager = EL_Singleton<GameManager>.GetInstance ();
			Single3dBattleData single3dBattleData = gameManager.GetSingle3dBattleData ();
			// With no battle data, Init returns after hiding the logo and leaves any earlier HP
			// displays in place.
			if (single3dBattleData == null) {
				return;
			} // if
			List<EnemyLayerHpInfoData> hpInfoList = single3dBattleData.GetEnemyLayerHpInfoList ();
			SetupEnemyLayerHpUI (enemyCount, hpInfoList);
		}// Init ()

		/// <summary>
		/// 防衛線のライン毎のHPバー情報をセットアップする
		/// </summary>
		/// <param name="enemyCount">Enemy count.</param>
		/// <param name="hpInfoList">Hp info list.</param>
		private void SetupEnemyLayerHpUI (int enemyCount, List<EnemyLayerHpInfoData> hpInfoList)
		{
			// 既に生成されたListがあれば削除
			for (int i = 0; i < m_raidEnemyUiList.Count; ++i) {
				// Earlier displays are destroyed before the list is cleared, so repeated Init
				// calls don't stack duplicates under this transform.
				if (m_raidEnemyUiList [i] != null) {
					GameObject.Destroy (m_raidEnemyUiList [i].gameObject);
				}
			}//for
			m_raidEnemyUiList.Clear ();

			// バトル開始前に取得したエネミーリストを初期化に使う
			ArrayList enemyList = QuizManager.I.GetRaidEnemy ();
			// One display is made per enemyCount even when the enemy list is shorter, so every
			// list index matches an enemyIndex.
			for (int i = 0; i < enemyCount; ++i) {
				GameObject obj = GameObject.Instantiate (Resources.Load ("Prefabs/Battle/DefenseLineEnemyLayerHp")) as GameObject;
				EnemyLayerHp layerHp = obj.GetComponent<EnemyLayerHp> ();
				// Parenting first and then resetting local position and scale puts the instance at
				// this object's origin at unit size.
				layerHp.transform.parent = this.transform;
				layerHp.transform.localPosition = Vector3.zero;
				layerHp.transform.localScale = Vector3.one;
				m_raidEnemyUiList.Add (layerHp);

				// Example: with enemyCount 3 and a two-entry enemy list, the third display is
				// created and added but its Init is skipped.
				if (enemyList != null && enemyList.Count > i) {
					layerHp.Init (hpInfoList, (EnemyData)enemyList [i]);
				}
			}// for
			SetStunGaugeSetActive (false);
		}

		/// <summary>
		/// レイドバトルのUIを更新する
		///
		/// </summary>
		/// <param name="raidEnemy">Raid enemy.</param>
		public override void UpdateUI (Enemy raidEnemy)
		{
			SetEnemyHPGauge (raidEnemy);
			UpdateEnemyUIPos (raidEnemy.RaidEnemyCtrl.enemyIndex, raidEnemy.RaidEnemyCtrl.GetEnemyStatusDisplayPosition ());
		}

		/// <summary>
		/// エネミーのHPゲージを制御する
		/// </summary>
		/// <param name="raidEnemy">Raid enemy.</param>
		protected void SetEnemyHPGauge (Enemy raidEnemy)
		{
			if (m_raidEnemyUiList == null) {
				return;
			}

			int enemyIndex = raidEnemy.RaidEnemyCtrl.enemyIndex;
			// enemyIndex must be below the count built in SetupEnemyLayerHpUI, and the cast needs
			// the entry to be an EnemyLayerHp.
			EnemyLayerHp layerHp = (EnemyLayerHp)m_raidEnemyUiList [enemyIndex];
			layerHp.UpdateLayerHpGauge (raidEnemy);
		}// SetEnemyHPGauge ()
	}
