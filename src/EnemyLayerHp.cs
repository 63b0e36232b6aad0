/*
 * Shows an enemy's HP as stacked colored gauge layers and picks the layer and its fill from the
 * enemy's current HP. Init finds the layer entry for the enemy's id and copies its lock ratios.
 * UpdateLayerHpGauge needs that list to be non-empty; it then runs GetGaugeIndex,
 * GetCurrentGaugeMaxHpRatio and GetHpGaugeRatio, and SetLayerHpGauge draws the result. An entry
 * with isLockHp false splits HP into quarters; otherwise the lock ratios set the layer bounds.
 * SetupLayerHpAnim separately fills each layer in turn, from red to blue, through iTween
 * callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 4層式の敵HP管理クラス.
/// </summary>
public class EnemyLayerHp : RaidEnemyUI
{
	/// <summary>
	/// HPゲージ.
	/// </summary>
	private enum HP_GAUGE
	{
		/// <summary>
		/// Values double as indices into HP_GAUGE_SPRITE_NAMES; BLUE is the layer shown at full HP
		/// and RED is the last layer.
		/// </summary>
		BLUE = 0,
		GREEN = 1,
		YELLOW = 2,
		RED = 3,
		MAX
	}

	[SerializeField]
	private exSprite m_subHpGauge;

	private EnemyLayerHpInfoData m_layerHpInfo;
	private List<int> m_hpLockRatioList;

	private bool m_isPlayingLayerHpAnim;
	/// <summary>
	/// Layer the fill animation is drawing; it starts at RED and counts down once per finished
	/// tween.
	/// </summary>
	private int m_layerHpAnimIndex = (int)HP_GAUGE.RED;

	private static readonly string[] HP_GAUGE_SPRITE_NAMES = new string[] {
		"enemy_hpgauge_blue",
		"enemy_hpgauge",
		"enemy_hpgauge_y",
		"enemy_hpgauge_r",
	};

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(List<EnemyLayerHpInfoData> hpInfoList, EnemyData enemyData)
	{
		this.SetEnemyLayerHpInfo(hpInfoList, enemyData.id);
		this.SetEnemyHpLockRatioList();
	}

	private void SetEnemyLayerHpInfo(List<EnemyLayerHpInfoData> hpInfoList, int enemyId)
	{
		// リストがnullか確認
		this.m_layerHpInfo = null;
		if (hpInfoList == null || hpInfoList.Count <= 0) return;

		// 該当する敵を探す
		for (int i = 0; i < hpInfoList.Count; i++)
		{
			EnemyLayerHpInfoData infoData = hpInfoList[i];
			if (enemyId == infoData.enemyId)
			{
				// The first entry with a matching id wins; with no match, m_layerHpInfo stays
				// null, the lock list stays empty and UpdateLayerHpGauge does nothing.
				this.m_layerHpInfo = infoData;
				break;
			}
		}
	}

	private void SetEnemyHpLockRatioList()
	{
		this.m_hpLockRatioList = new List<int>();

		if (this.m_layerHpInfo == null) return;
		List<EnemyLayerHpInfoData.EnemyHpLockInfo> enemyHpLockInfoList = this.m_layerHpInfo.enemyHpLockInfoList;
		if (enemyHpLockInfoList == null) return;
		for (int i = 0; i < enemyHpLockInfoList.Count; i++)
		{
			int hpLockRatio = enemyHpLockInfoList[i].hpLockRatio;
			this.m_hpLockRatioList.Add(hpLockRatio);
		}
	}

	/// <summary>
	/// 4層式HPゲージの更新処理.
	/// </summary>
	public void UpdateLayerHpGauge(Enemy enemy)
	{
		// Without lock ratios there are no layers to draw, so the gauge is left unchanged.
		if (this.m_hpLockRatioList == null || this.m_hpLockRatioList.Count <= 0) return;

		int gaugeIndex = this.GetGaugeIndex(enemy);
		float currentGaugeMaxHpRatio = this.GetCurrentGaugeMaxHpRatio(gaugeIndex);
		float hpGaugeRatio = this.GetHpGaugeRatio(enemy, currentGaugeMaxHpRatio);
		this.SetLayerHpGauge(gaugeIndex, hpGaugeRatio);
	}

	/// <summary>
	/// ゲージ数インデックスの取得.
	/// (0.4倍5層も取得可)
	/// </summary>
	private int GetGaugeIndex(Enemy enemy)
	{
		int gaugeIndex = (int)HP_GAUGE.RED;

		// 0.4倍5層HPゲージの場合
		if (this.m_layerHpInfo != null && !this.m_layerHpInfo.isLockHp)
		{
			// Quarter mode: with max 1000 and HP 600 the count is 2.4 and its floor is 2, so the
			// index becomes 3 - 2 = 1 (GREEN), while HP 100 gives RED. Only HP equal to max makes
			// the floor reach 4, and that case is shown as BLUE.
			float spanHp = enemy.GetMaxHP() / 4.0f;
			float gaugeCount = enemy.GetHP() / spanHp;
			gaugeIndex = Mathf.FloorToInt(gaugeCount);

			// インデックスの補正処理
			if (gaugeIndex >= (int)HP_GAUGE.MAX)
			{
				// ゲージが１つ追加されているので補正
				return (int)HP_GAUGE.BLUE;
			}
			gaugeIndex = (int)HP_GAUGE.RED - gaugeIndex;
			return gaugeIndex;
		}

		// 4層HPゲージの場合
		for (int i = 0; i < this.m_hpLockRatioList.Count; i++)
		{
			// Only the ratio equal to the enemy's current lock percent is checked. If HP is still
			// at or above that share of max, its list position becomes the layer; otherwise RED is
			// kept.
			if (this.m_hpLockRatioList[i] == enemy.LockHpPersent)
			{
				// This divides on integers before multiplying, so max 1050 at 50 percent gives 10
				// * 50 = 500.
				int hpLockValue = enemy.GetMaxHP() / 100 * enemy.LockHpPersent;
				if (enemy.GetHP() >= hpLockValue)
				{
					gaugeIndex = i;
					break;
				}
			}
		}

		return gaugeIndex;
	}

	/// <summary>
	/// 現在の層の最大HP値を取得.
	/// </summary>
	private float GetCurrentGaugeMaxHpRatio(int gaugeIndex)
	{
		if (gaugeIndex <= 0)
		{
			return 1.0f;
		}
		// Layer i is capped by the lock ratio of the layer above it: with ratios 75, 50, 25, index
		// 1 gives 0.75, and index 0 is capped at full HP.
		return this.m_hpLockRatioList[gaugeIndex - 1] / 100.0f;
	}

	/// <summary>
	/// HPゲージの割合を取得.
	/// </summary>
	private float GetHpGaugeRatio(Enemy enemy, float currentGaugeMaxRatio)
	{
		float ratio = 1.0f;

		// 0.4倍5層HPゲージの場合
		if (this.m_layerHpInfo != null && !this.m_layerHpInfo.isLockHp)
		{
			float spanHp = enemy.GetMaxHP() / 4.0f;
			float gaugeCount = enemy.GetHP() / spanHp;
			// The fill is the fractional part of the quarter count, so a count of 2.4 fills 40
			// percent.
			ratio = gaugeCount - Mathf.Floor(gaugeCount);

			// ゲージが1つ追加されているので100%固定
			if (Mathf.FloorToInt(gaugeCount) >= (int)HP_GAUGE.MAX)
			{
				return 1.0f;
			}
			return ratio;
		}

		// 4層HPゲージの場合
		float hpRatio = (float)enemy.GetHP() / (float)enemy.GetMaxHP();
		float lockRatio = enemy.LockHpPersent / 100.0f;
		// Maps HP between the lock ratio and the layer cap onto 0 to 1: HP at 60 percent, lock 50
		// and cap 0.75 give 0.1 / 0.25 = 0.4. Clamping stops HP outside that band from over- or
		// under-filling the gauge.
		ratio = (hpRatio - lockRatio) / (currentGaugeMaxRatio - lockRatio);
		ratio = Mathf.Clamp(ratio, 0.0f, 1.0f);

		return ratio;
	}

	/// <summary>
	/// 4層HPゲージをセット.
	/// </summary>
	private void SetLayerHpGauge(int gaugeIndex, float hpGaugeRatio)
	{
		// HPゲージのセット
		this.SetGaugeSprite(this.hpGauge, gaugeIndex);
		// The fill is drawn by stretching the sprite horizontally by the ratio.
		this.hpGauge.gameObject.transform.localScale = new Vector3(hpGaugeRatio, 1.0f, 1.0f);
		this.hpGauge.gameObject.transform.localRotation = Quaternion.identity;
		this.hpGauge.gameObject.SetActive(true);

		if (this.m_subHpGauge != null)
		{
			// The sub gauge shows the next layer's color beneath the main one, so the drained part
			// reveals it; RED is the last layer, so nothing is shown under it.
			if ((int)HP_GAUGE.RED > gaugeIndex)
			{
				int subGaugeIndex = gaugeIndex + 1;
				this.SetGaugeSprite(this.m_subHpGauge, subGaugeIndex);
				this.m_subHpGauge.gameObject.SetActive(true);
			}
			else
			{
				this.m_subHpGauge.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// HPゲージのスプライトをセット.
	/// </summary>
	private void SetGaugeSprite(exSprite sprite, int gaugeIndex)
	{
		// Indices outside the enum fall back to BLUE instead of reading past the name array.
		if (gaugeIndex < (int)HP_GAUGE.BLUE || gaugeIndex >= (int)HP_GAUGE.MAX)
		{
			gaugeIndex = (int)HP_GAUGE.BLUE;
		}

		int hpGaugeSpriteIndex = sprite.atlas.GetIndexByName(EnemyLayerHp.HP_GAUGE_SPRITE_NAMES[gaugeIndex]);
		sprite.SetSprite(sprite.atlas, hpGaugeSpriteIndex, false);
		sprite.Commit();
	}

	/// <summary>
	/// HPゲージ減算アニメ初期化.
	/// </summary>
	public void SetupLayerHpAnim()
	{
		// アニメ実行中なら処理をしない
		if (this.m_isPlayingLayerHpAnim)
		{
			return;
		}
		// The flag stops a second chain from starting while one is running. PlayLayerHpAnimation
		// tweens from 0 to 1 over 0.5 seconds, calls OnUpdateHpGauge on each step and calls
		// OnCompletedHpGauge with 1.0 at the end.
		this.m_isPlayingLayerHpAnim = true;

		// アニメ開始
		this.PlayLayerHpAnimation();
	}

	/// <summary>
	/// HPゲージ減算アニメ再生処理.
	/// </summary>
	private void PlayLayerHpAnimation()
	{
		// HPゲージ減算アニメ
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.5f,
			"onupdate", "OnUpdateHpGauge",
			"oncomplete", "OnCompletedHpGauge",
			"oncompletetarget", this.gameObject,
			"oncompleteparams", 1.0f,
			"easeType", iTween.EaseType.linear,
			"absoluteapply", true
		));
	}

	/// <summary>
	/// HPダメージ演出中のコールバック.
	/// </summary>
	private void OnUpdateHpGauge(float value)
	{
		// Redraws the layer being animated, using the tween value as its fill.
		this.SetLayerHpGauge(this.m_layerHpAnimIndex, value);
	}

	/// <summary>
	/// HPダメージ演出終了時のコールバック.
	/// </summary>
	private void OnCompletedHpGauge(float value)
	{
		this.SetLayerHpGauge(this.m_layerHpAnimIndex, value);

		// Moves to the layer above and plays the tween again, so the layers fill RED, YELLOW,
		// GREEN, BLUE, about two seconds in all; the flag clears after BLUE.
		this.m_layerHpAnimIndex--;
		if (this.m_layerHpAnimIndex >= (int)HP_GAUGE.BLUE)
		{
			this.PlayLayerHpAnimation();
		}
		else
		{
			// アニメフラグをオフにする
			this.m_isPlayingLayerHpAnim = false;
		}
	}
}
