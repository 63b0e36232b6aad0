/*
 * Runs the Break Attack special skill: it strips status effects from its targets and then deals
 * direct damage, all on a timed sequence. The constructor fixes the dispel mask and the attack
 * parameter. SetupAction picks the targets and starts a 4-second countdown. Action is then called
 * every frame and fires three stages as the countdown passes fixed marks: dispel and effects, then
 * damage with a background colour flash, then the background restore. CalcAndShowDamage turns the
 * stored parameter into a manager call for either all enemies or the single chosen target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Card : Character {
	// ディスペル & 直接攻撃スキル：ブレイクアタック
	private class SpecialSkill_BreakAttack : SpecialSkill_Dispel {
		private SkillData m_spSkillData = null;
		/// <summary>
		/// Bit mask passed to each target's SetDispel. It is computed once in the constructor by
		/// the Dispel base helper, from the skill data and the card.
		/// </summary>
		private int m_dispelStatusBitFlag;
		/// <summary>
		/// Filled once in SetupAction and read later by Action and CalcAndShowDamage. The
		/// single-target path relies on entry 0 being the chosen enemy.
		/// </summary>
		private List<Enemy> m_targetList= new List<Enemy>();
		private float m_atkParamPercentage;
		private int m_atkValueParam;
		/// <summary>
		/// These two latches make each stage of Action run on exactly one frame, even though its
		/// time condition stays true on every later frame.
		/// </summary>
		private bool m_isInvokeDispelEffect;
		private bool m_isInvokeHitEffect;
		private readonly Color CAMERA_MOVE_FADE	= new Color(0.3f, 0.3f, 0.3f);

		/// <summary>
		/// The timeline is measured in seconds from SetupAction: dispel at 0.0 elapsed, hit at 1.8,
		/// finish at 4.0. Action compares the falling _counter against WHOLE_ACTION_TIME minus each
		/// offset.
		/// </summary>
		private const float WHOLE_ACTION_TIME			= 4.0f;
		private const float INVOKE_DISPEL_EFFECT_TIME	= 0.0f;
		private const float INVOKE_HIT_EFFECT_TIME		= 1.8f;
		private const float FADE_TIME					= 1.0f;
		private const float ATTR_BG_TIME				= 0.2f;
		private const float ATTR_BG_KEEP_TIME			= 0.8f;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_BreakAttack(Card card) : base(card) {
			m_spSkillData = _card.param.spSkillData;
			m_dispelStatusBitFlag = SpecialSkill_Dispel.GetDispelBitFlagAddConditionAndAwakeParam(m_spSkillData, _card);

			// 効果量アップ
			SkillData up = _card.CalcSpecialSkillParamUp(SkillData.Type.BreakAttack);
			// Only one attack field is set, chosen by paramType. Both take SSParam2 plus the
			// upgrade bonus; for example, 120 + 30 stores 150.
			if (m_spSkillData.paramType == SkillData.PARAM_PERCENT) {
				// HPの割合
				m_atkParamPercentage = (SSParam2 + up.param2);
			} else if (m_spSkillData.paramType == SkillData.PARAM_VALUE) {
				// 固定値
				m_atkValueParam = (SSParam2 + up.param2);
			}
		}

		/// <summary>
		/// Adds a 1-second tween from the default background multiplier down to the dim grey. The
		/// card's OnUpdateSendMulBGColor receives each step.
		/// </summary>
		protected override void MoveCameraStart() {
			base.MoveCameraStart();

			// 背景暗転
			iTween.ValueTo(_card.gameObject, iTween.Hash(
				"from", GameManager.GetInstance().defaultMulBGColor,
				"to", CAMERA_MOVE_FADE,
				"time", FADE_TIME,
				"onupdate", "OnUpdateSendMulBGColor"
				));
		}

		protected override void SetupAction() {
			var allEnemy = EnemyManager.GetInstance().GetAllEnemy();
			// Target 2 means one enemy, the card's final target. Any other value takes every enemy
			// with HP above zero at setup, so an enemy that dies later stays in the list.
			if (m_spSkillData.target == 2) {
				// 単体
				Enemy enemy = _card.GetFinalTarget ();
				m_targetList.Add(enemy);
			} else {
				// 全体
				foreach (var enemy in allEnemy) {
					if (enemy.param.currentHp > 0) {
						m_targetList.Add(enemy);
					}
				}
			}

			// 行動終了のカウントをセットしておく
			_counter = WHOLE_ACTION_TIME;

			return;
		}

		/// <summary>
		/// Returns true once the sequence is over. Because INVOKE_DISPEL_EFFECT_TIME is zero, the
		/// dispel stage runs on the first call. The hit stage runs once _counter drops to 2.2, and
		/// the finish stage at zero.
		/// </summary>
		protected override bool Action() {
			_counter -= Time.deltaTime;

			// まだエフェクトが発動前であれば
			if(m_isInvokeDispelEffect == false && _counter <= (WHOLE_ACTION_TIME - INVOKE_DISPEL_EFFECT_TIME)) {
				// 全ての敵に対して
				foreach(var enemy in m_targetList) {
					// ディスペル処理
					enemy.SetDispel(m_dispelStatusBitFlag);

					// Both effect prefabs spawn together at dispel time. The damage numbers follow
					// later, at the 1.8-second mark.
					InvokeDispelEffect(enemy);
					InvokeHitEffect(enemy);
				}

				m_isInvokeDispelEffect = true;
			}

			// 行動時間を過ぎてしまったら演出スタート
			if (m_isInvokeHitEffect == false && _counter <= (WHOLE_ACTION_TIME - INVOKE_HIT_EFFECT_TIME)) {
				// ダメージ計算
				CalcAndShowDamage();

				// 氷魔法であれば画面全体に霜を描く 
				if (_card.GetSkillAttr() == (int)Card.Attribute.Water) {
					// Water skills parent a frost overlay to the battle camera, 1 unit in front
					// and stretched 1.4 times vertically. Nothing in this class destroys it.
					GameObject screenFrost = (GameObject)(Instantiate(Resources.Load("Prefabs/Battle/Effect/" + "ScreenFrost")));
					screenFrost.transform.parent = GameManager.GetInstance().BattleCamera.transform;
					screenFrost.transform.localPosition = new Vector3(0f, 0f, 1f);
					screenFrost.transform.localRotation = Quaternion.identity;
					screenFrost.transform.localScale = new Vector3(1f, 1.4f, 1f);
				}

				// 攻撃ムービーステータス参照
				var table = iTween.Hash(
					"from", GameManager.GetInstance().mulBGColor,
					"to", GetAttrBGColor(_card.GetSkillAttr()),
					"time", ATTR_BG_TIME,
					"onupdate", "OnUpdateSendMulBGColor"
					);

				// 背景色変更
				iTween.ValueTo(_card.gameObject, table);

				// This tween waits 0.8 s and then fades to the dim grey over 1.0 s, so the flash
				// ends 3.6 s after setup, 0.4 s before the finish tween. Its from colour is read
				// now, before the 0.2 s attribute tween has run.
				table = iTween.Hash(
					"from", GameManager.GetInstance().mulBGColor,
					"to", CAMERA_MOVE_FADE,
					"delay", ATTR_BG_KEEP_TIME,
					"time", FADE_TIME,
					"onupdate", "OnUpdateSendMulBGColor"
					);

				// 背景色を元に戻す
				iTween.ValueTo(_card.gameObject, table);

				m_isInvokeHitEffect = true;
			}

			// The final tween to the default background starts on the last frame, and true is
			// returned at once without waiting for it.
			if(_counter <= 0f) {
				// 終了
				// 背景を戻す
				var table = iTween.Hash(
					"from", GameManager.GetInstance().mulBGColor,
					"to", GameManager.GetInstance().defaultMulBGColor,
					"time", FADE_TIME,
					"onupdate", "OnUpdateSendMulBGColor"
				);
				iTween.ValueTo(_card.gameObject, table);

				return true;
			}
			return false;
		}

		/// <summary>
		/// ディスペルエフェクトを出力
		/// </summary>
		private void InvokeDispelEffect(Enemy enemy) {
			// The effect is placed at the enemy's world position. Its EventNotify, if present,
			// reports to the card's object.
			GameObject effectObject = (GameObject)(Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_enemy_BreakAttack")));
			effectObject.transform.position = enemy.transform.position;

			// ディスペルは敵側からのイベント
			EventNotify eventNotify = effectObject.GetComponentInChildren<EventNotify>();
			if (eventNotify != null) {
				eventNotify.AttachNotifyObject(_card.gameObject, false);
			}
		}

		/// <summary>
		/// ヒットエフェクト出力
		/// </summary>
		private void InvokeHitEffect(Enemy enemy) {
			// The attribute picks the prefab name appended to the shared effect folder path.
			string strEffectPath = "Prefabs/Battle/Effect/";

			switch(_card.GetSkillAttr()) {
				case (int)Card.Attribute.Fire:
					strEffectPath += "eff_enemy_BreakAttack_Fire";
					break;

				case (int)Card.Attribute.Water:
					strEffectPath += "eff_enemy_BreakAttack_Water";
					break;

				case (int)Card.Attribute.Thunder:
					strEffectPath += "eff_enemy_BreakAttack_Thunder";
					break;
			}
			GameObject effectObject = (GameObject)(Instantiate(Resources.Load(strEffectPath)));
			effectObject.transform.position = enemy.transform.position;

			// 属性エフェクトはカードからのイベント
			EventNotify eventNotify = effectObject.GetComponentInChildren<EventNotify>();
			if (eventNotify != null) {
				eventNotify.AttachNotifyObject(_card.gameObject, false);
			}
		}

		/// <summary>
		/// ダメージ計算
		/// </summary>
		private void CalcAndShowDamage() {
			// In percent mode the card's final attack is used, and (percent − 100)/100 is added to
			// the buff value from GetAttackUpBuff; 150 adds 0.5. Value mode uses the fixed number
			// as attack and keeps the buff value as it is.
			int atk = 0;
			float atkValue = 0f;
			int atkMagnification = 0;

			_card.GetAttackUpBuff(out atkValue, out atkMagnification);
			// HPの割合で攻撃
			if (m_spSkillData.paramType == SkillData.PARAM_PERCENT) {
				atk = _card.CalcFinalAdvAttack();
				atkValue += (m_atkParamPercentage - 100f)/100f;
			}
			// 固定値が入ってくる
			else if (m_spSkillData.paramType == SkillData.PARAM_VALUE) {
				atk = m_atkValueParam;
			}

			// dff repeats the constructor's sum of SSParam2 and the bonus, and is sent to the
			// manager next to SSParam.
			int dff = SSParam2;
			// 効果量アップ
			SkillData up = _card.CalcSpecialSkillParamUp(SkillData.Type.BreakAttack);
			dff += up.param2;

			// 全体にかける（パーツも含めて両方飛んでいく物と仮定）
			if (m_spSkillData.target == 3) {
				EnemyManager.GetInstance().SetupSpecialSkillAttackAllSameTime(
										_card,
										_card.GetSkillAttr(),
										atk,
										atkValue,
										atkMagnification,
										SSParam,
										dff,
										(SkillData.Type)m_spSkillData.type,
										Enemy.Damage.EffectType.BreakAttack);
			}
			// 単体（ただしパーツにダメージは飛ばない）
			else if (m_spSkillData.target == 2) {
				_card.targetCount = 1;
				Enemy FinalTarget = m_targetList [0];

				EnemyManager.GetInstance().SetupSpecialSkillAttackSingle(
										_card,
										FinalTarget,
										_card.GetSkillAttr(),
										atk,
										atkValue,
										atkMagnification,
										SSParam,
										dff,
										(SkillData.Type)m_spSkillData.type,
										Enemy.Damage.EffectType.BreakAttack);
			}
		}

		/// <summary>
		/// Fire, Water and Thunder get a dark tint with their own channel raised to 0.5. Any other
		/// attribute gets black.
		/// </summary>
		private Color GetAttrBGColor(int attr) {
			Color BGColor = new Color(0f, 0f, 0f);
			switch(attr) {
				case (int)Card.Attribute.Fire:
					BGColor = new Color(0.5f, 0.25f, 0.25f);
					break;

				case (int)Card.Attribute.Water:
					BGColor = new Color(0.25f, 0.25f, 0.5f);
					break;

				case (int)Card.Attribute.Thunder:
					BGColor = new Color(0.5f, 0.5f, 0.25f);
					break;
			}
			return BGColor;
		}
	}
}
