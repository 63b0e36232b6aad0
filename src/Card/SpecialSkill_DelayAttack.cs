/*
 * Runs the Delay Attack special skill: orbs fly from the card to each target, then non-part
 * targets are slowed and damaged. The constructor stores the slow amount and the attack parameter.
 * SetupAction chooses the targets, zooms the battle camera and starts a 5-second countdown. Action
 * is called every frame and fires the orb launch, then the slow-plus-damage stage, then cleanup as
 * the countdown passes fixed marks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Card : Character {
	/// <summary>
	/// スキル:ディレイアタック.
	/// </summary>
	private class SpecialSkill_DelayAttack : SpecialSkill_Slowly {
		private SkillData m_spSkillData;
		/// <summary>
		/// These two flags make the launch stage and the hit stage each run on a single frame.
		/// </summary>
		private bool m_isBallValid;
		private List<Enemy> m_targetList= new List<Enemy>();
		/// <summary>
		/// Orbs spawned in the launch stage. They are cleaned up and destroyed when the countdown
		/// ends.
		/// </summary>
		private List<Ball> m_ballList	= new List<Ball>();
		private float m_atkParamPercentage;
		private int m_atkParamValue;
		private int m_delayParam;
		private bool m_isInvokeHitEffect;
		private readonly Color CAMERA_MOVE_FADE	= new Color(0.3f, 0.3f, 0.3f);

		/// <summary>
		/// The timeline is measured from SetupAction. Orbs launch 0.5 s in and take 0.4 s to
		/// travel. Slow and damage land 3.4 s in, and the skill ends at 5.0 s.
		/// </summary>
		private const float WHOLE_ACTION_TIME	= 5.0f;
		private const float BALL_START_TIME		= 0.5f;
		private const float BALL_MOVE_TIME		= 0.4f;
		private const float INVOKE_HIT_EFFECT_TIME = 3.4f;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_DelayAttack(Card card) : base(card) {
			m_spSkillData = card.param.spSkillData;
			// The skill's main param is the slow amount, given to SetSlowly. The attack amount
			// comes from SSParam2 plus the upgrade bonus, as in the branch below.
			m_delayParam = m_spSkillData.param;

			SkillData up = _card.CalcSpecialSkillParamUp(SkillData.Type.DelayAttack);
			if (m_spSkillData.paramType == SkillData.PARAM_PERCENT) {
				m_atkParamPercentage = (SSParam2 + up.param2);
			} else if (m_spSkillData.paramType == SkillData.PARAM_VALUE) {
				m_atkParamValue = (SSParam2 + up.param2);
			}
		}

		protected override void MoveCameraStart() {
			base.MoveCameraStart();

			// 背景暗転
			iTween.ValueTo(_card.gameObject, iTween.Hash(
				"from", GameManager.GetInstance().defaultMulBGColor,
				"to", CAMERA_MOVE_FADE,
				"time", 1f,
				"onupdate", "OnUpdateSendMulBGColor"
				));
		}

		protected override void SetupAction() {
			var allEnemy = EnemyManager.GetInstance().GetAllEnemy();
			// Target 2 keeps only the card's final target. Otherwise every enemy alive at setup is
			// saved.
			if (m_spSkillData.target == 2) {
				// 単体
				Enemy enemy = _card.GetFinalTarget();
				m_targetList.Add(enemy);
			} else {
				// 全体生きてる奴を保存
				foreach (var enemy in allEnemy) {
					if (enemy.param.currentHp > 0) {
						m_targetList.Add(enemy);
					}
				}
			}

			// カメラをズームアップ
			float cameraTime = 1.25f;
			iTween.EaseType easeType = iTween.EaseType.easeInOutExpo;
			Vector3 cameraPos = new Vector3(5.30f, 2f, -7.46f);
			// Extension enemy layouts use a farther camera position. The 1.25 s move and rotate
			// both use the same easing.
			if (EnemyManager.I.IsExtensionEnemy() == true) {
				cameraPos = new Vector3(8.41f, 1.95f, -12.41f);
			}
			iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash(
				"position", cameraPos,
				"time", cameraTime,
				"easetype", easeType
			));
			iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash(
				"rotation", new Vector3(359.5f, 327.9f, 0),
				"time", cameraTime,
				"easetype", easeType
			));

			// 行動終了のカウントをセットしておく
			_counter = WHOLE_ACTION_TIME;

			return;
		}

		/// <summary>
		/// Called every frame until it returns true. With a 5.0 s start, the launch runs when
		/// _counter reaches 4.5, the hit stage at 1.6, and cleanup at zero.
		/// </summary>
		protected override bool Action() {
			_counter -= Time.deltaTime;

			// 玉の発射タイミングであれば発射
			if (m_isBallValid == false && _counter <= (WHOLE_ACTION_TIME - BALL_START_TIME)) {
				foreach (var enemy in m_targetList) {
					// 玉アニメ
					var ball = (Ball)Instantiate(_card.ball);

					// キャラ側の位置
					var charaBallPos = _card.CardCharaBig.transform.position + new Vector3(0f, 0f, 0.1f);
					// 敵側の位置
					var enemyBallPos = enemy.gameObject.transform.position + new Vector3(0f, 0f, -0.05f);
					// 中間二位子
					var mediumPos = (charaBallPos + enemyBallPos) * 0.5f;

					// Each orb follows three points: just in front of the card, the midpoint
					// raised by one unit, and just in front of the enemy. The orb is drawn at half
					// scale with a 0.5-wide line.
					var ballPointList = new Vector3[] {
						charaBallPos,
						mediumPos + Vector3.up,
						enemyBallPos
					};

					// 軌道ボールセットアップ
					ball.Setup(4, ballPointList, BALL_MOVE_TIME, "InvokeDelayAttackEffect", enemy, _card.gameObject);
					ball.ball.transform.localScale = Vector3.one * 0.5f;
					ball.line.SetWidth(0.5f, 0.5f);
					m_ballList.Add(ball);
				}

				m_isBallValid = true;
			}

			// 行動時間を過ぎてしまったら演出スタート
			if (m_isInvokeHitEffect == false && _counter <= (WHOLE_ACTION_TIME - INVOKE_HIT_EFFECT_TIME)) {
				// ダークスフィア処理
				foreach(var enemy in m_targetList) {
					// Enemies flagged as parts are not slowed, but they stay in the target list.
					if(enemy.IsPartsObject == false) {
						DelayTurnCount(enemy);
					}
				}

				// ダメージ計算
				CalcAndShowDamage();

				m_isInvokeHitEffect = true;
			}

			// Each orb's Cleanup runs before its object is destroyed. The target list is emptied
			// so that a later run starts from an empty list.
			if (_counter <= 0f) {
				// 終了
				foreach (var ball in m_ballList) {
					ball.Cleanup();
					Destroy(ball.gameObject);
				}
				m_targetList.Clear();
				return true;
			}

			return false;
		}

		/// <summary>
		/// ディレイ設定
		/// </summary>
		private void DelayTurnCount(Enemy enemy) {
			// ディレイになってない奴だけをカウント
			if (enemy.IsAbnormalStatus(Enemy.Status.Slowly) == false) {
				// ディレイに状態異常にセット
				enemy.SetSlowly(m_delayParam);
				// SetSlowly is only reached for enemies that are not already slowed, so a repeat
				// hit leaves an existing slow as it is. RefreshAttackTurnSpr follows each new
				// slow.
				enemy.RefreshAttackTurnSpr();
			}
		}

		/// <summary>
		/// ダメージ計算
		/// </summary>
		private void CalcAndShowDamage() {
			// Percent mode takes the card's final attack and adds (percent − 100)/100 to the buff
			// value; 130 adds 0.3. Value mode uses the fixed number as attack.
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
				atk = m_atkParamValue;
			}

			int protectCardParam = SSParam2;
			// 効果量アップ
			SkillData up = _card.CalcSpecialSkillParamUp(SkillData.Type.DelayAttack);
			protectCardParam += up.param2;

			// The all-target call passes the raw param and param2 with the DelayAttack type. The
			// single call passes the skill data's own type and targets entry 0.
			if (m_spSkillData.target == 3) {
				EnemyManager.GetInstance().SetupSpecialSkillAttackAllSameTime(_card, _card.GetSkillAttr(), atk, atkValue, atkMagnification, m_spSkillData.param, m_spSkillData.param2, SkillData.Type.DelayAttack, Enemy.Damage.EffectType.DelayAttack);
			}
			// 単体（ただしパーツにはダメージは飛ばない）
			else if (m_spSkillData.target == 2) {
				_card.targetCount = 1;
				Enemy FinalTarget = m_targetList [0];

				EnemyManager.GetInstance().SetupSpecialSkillAttackSingle(_card, FinalTarget, _card.GetSkillAttr(), atk, atkValue, atkMagnification, m_spSkillData.param, m_spSkillData.param2, (SkillData.Type)m_spSkillData.type, Enemy.Damage.EffectType.DelayAttack);
			}
		}
	}
}
