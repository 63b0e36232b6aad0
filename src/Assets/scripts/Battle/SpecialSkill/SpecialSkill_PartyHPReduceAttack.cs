/*
 * Runs a special skill that strikes enemies with delayed claw effects, scaling each hit by the
 * number of living party members, and then takes HP from the party. Summon setup spawns a start
 * effect, creates one claw helper per target with staggered delays, and later moves the battle
 * camera either along a Hermite curve or toward the target. BeginUpdate ticks a summon sound
 * timer, the camera curve and every claw helper each frame. Action reports completion once no claw
 * is left unfinished, and OnReturn applies the party HP reduction and fades the background tint
 * back to the default.
 */
using System.Collections.Generic;
using UnityEngine;

class SpecialSkill_PartyHPReduceAttack : SpecialSkill_Attack
{
	/// <summary>
	/// Per-target helper: waits its emission delay, spawns a claw effect under the enemy, waits
	/// ATTACK_WAIT_TIME more, then calls the owner's Attack on that enemy and marks itself
	/// finished.
	/// </summary>
	private class AttackEffectClaw
	{
		private SpecialSkill_PartyHPReduceAttack m_Owner;
		private Enemy m_targetEnemy;
		private float m_emissionTimer;
		public const float ATTACK_WAIT_TIME = 1.7f;
		// エフェクトから攻撃音が鳴るタイミングからのオフセット
		private float m_playHitSeTimer;
		public const float HIT_SE_PLAY_TIMER = 1.5f;
		// 攻撃UIが破壊された時に鳴る攻撃音のタイミング
		public const float ATTACK_SE_PLAY_TIMER = 1.4f;

		/// <summary>
		/// 1 waits to spawn the effect, 2 waits to deal the hit, 3 does nothing further.
		/// </summary>
		int m_state;
		float m_sePlayTimer;

		bool m_isFinish;
		public bool IsFinish
		{
			get
			{
				return m_isFinish;
			}
		}

		public AttackEffectClaw(SpecialSkill_PartyHPReduceAttack owner, Enemy target, float emissionTimer)
		{
			m_Owner = owner;
			m_targetEnemy = target;
			m_emissionTimer = emissionTimer;
			// The hit sound runs on its own clock from construction, so with a 0.5 s delay it
			// plays at 2.0 s while the attack lands at 0.5 + 1.7 = 2.2 s.
			m_playHitSeTimer = emissionTimer + HIT_SE_PLAY_TIMER;
			m_state = 1;
		}

		public void Update()
		{
			m_playHitSeTimer -= Time.deltaTime;
			// float.MaxValue marks the sound as already played; subtracting a frame's delta leaves
			// it unchanged in float precision, so the sound fires only once.
			if (m_playHitSeTimer <= 0.0f && m_playHitSeTimer != float.MaxValue)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.HPReduceAttackDamage, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				m_playHitSeTimer = float.MaxValue;
			}
			switch (m_state)
			{
				case 1:
					m_emissionTimer -= Time.deltaTime;

					if (m_emissionTimer <= 0.0f)
					{
						GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_Claw_Heavy_Attack"));
						gameObject.transform.parent = m_targetEnemy.transform;
						gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
						gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
						// The emission timer is reused as the wait before the hit is applied.
						m_emissionTimer = ATTACK_WAIT_TIME;
						m_sePlayTimer = ATTACK_SE_PLAY_TIMER;
						m_state++;
					}
					break;
				case 2:
					m_sePlayTimer -= Time.deltaTime;
					if (m_sePlayTimer <= 0.0f && m_sePlayTimer != float.MaxValue)
					{
						var soundMgr = EL_Singleton<SoundManager>.GetInstance();
						soundMgr.PlaySE(SoundManager.SE.Atk_F_Big);
						m_sePlayTimer = float.MaxValue;
					}
					m_emissionTimer -= Time.deltaTime;

					if (m_emissionTimer <= 0.0f)
					{
						// Without an owner no damage is dealt, but the claw still finishes so
						// Action can complete.
						if (m_Owner != null)
						{
							m_Owner.Attack(m_targetEnemy);
						}
						m_isFinish = true;
						m_state++;
					}
					break;
			}
		}
	}
	public const float SUMMON_CHARACTER_DISPLAY_TIME = 0.8f;
	public const float EFFECT_EMISSION_OFFSET_TIME = 0.5f;
	public const float RETURN_WAIT_TIME = 0.3f;


	/// <summary>
	/// Dark red tint faded in when the big character is set up and faded out after the party
	/// attack.
	/// </summary>
	public Color BG_COLOR = new Color32(100, 0, 0, 255);
	private Hermite m_hermite;
	private float m_complementCounter;
	private int m_summonState;
	private bool m_isCalculatedDamage;
	private List<AttackEffectClaw> m_effectClawList = new List<AttackEffectClaw>();
	private bool m_hasAttackedToParty;
	/// <summary>
	/// Counted down in BeginUpdate; set to float.MaxValue once the summon sound has played.
	/// </summary>
	private float m_summonSeTimer = 1.3f;

	public SpecialSkill_PartyHPReduceAttack(Card card)
		: base(card)
	{
		ForceSetupCameraType(CameraType.SSRare);
		DeactiveAutoMoveCameraToTarget();
		DisableFlash();
	}

	protected override void SetupCharaBigPos()
	{
		base.SetupCharaBigPos();
		StartEffectBg();
	}

	protected override void SetupSummon()
	{
		base.SetupSummon();

		GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_Claw_Heavy_Start"));
		gameObject.transform.parent = _card.CardCharaBig.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		gameObject.transform.localPosition = new Vector3(0f, 0.6f, -0.1f);

		PrepareAttackEffectClaw();

		_counter = SUMMON_CHARACTER_DISPLAY_TIME;
		m_summonState = 1;
	}

	protected override void UpdateSummon()
	{
		switch (m_summonState)
		{
			case 1:
				_counter -= Time.deltaTime;

				if (_counter <= 0.0f)
				{
					_counter = 1.0f;
					// Extension enemies use the base camera move; otherwise the camera follows a
					// Hermite curve from its current position to a fixed point, driven over one
					// second by BeginUpdate.
					if (EL_Singleton<EnemyManager>.I.IsExtensionEnemy())
					{
						SetupMoveCameraToTarget();
					}
					else
					{
						Vector3 from = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.position;
						Vector3 to = new Vector3(2.8f, 3.32f, -7.02f);
						Vector3 velocityFrom = new Vector3(-20, 6, -20);
						Vector3 velocityTo = new Vector3(4, -2, 0);
						m_hermite = new Hermite(from, velocityFrom, to, velocityTo);

						CameraLookAtTarget(to);
					}
					m_summonState++;
				}

				break;
			case 2:
				base.UpdateSummon();
				break;
		}
	}

	/// <summary>
	/// Picks the first living enemy for all-target skills, otherwise the card's final target, and
	/// rotates the camera toward it as seen from origin with a fixed 10 degree roll; nothing
	/// rotates when no target is found.
	/// </summary>
	private void CameraLookAtTarget(Vector3 origin)
	{
		_card.CardCharaBig.GetComponent<BattleCameraRotateXY>().enabled = true;
		Enemy target = null;
		if (_card.param.spSkillData.target == (int)SkillData.Target.All)
		{
			foreach (Enemy e in EL_Singleton<EnemyManager>.GetInstance().enemys)
			{
				if (e.IsDead() == false)
				{
					target = e;
					break;
				}
			}
		}
		else
		{
			target = _card.GetFinalTarget();
		}

		if (target != null)
		{
			var toVector = Quaternion.LookRotation(target.transform.position - origin).eulerAngles;
			toVector.z = 10.0f;

			iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject
				, iTween.Hash(
					  "rotation", toVector
					, "time", 1.0f
					, "easetype", iTween.EaseType.easeInOutQuad
				)
			);
		}
	}
	protected override void SetupAction()
	{
		float cameraInterval = 1.5f;
		var gm = EL_Singleton<GameManager>.I;
		// Defender and single 3D battles use a shorter camera interval.
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			cameraInterval = 1.0f;
		}
		SetupSSRareActionCamera(cameraInterval);
	}

	/// <summary>
	/// For all-target skills each living enemy gets a delay. The 0.5 s step is added after every
	/// enemy once any living one was seen, so dead enemies still leave a gap: for [dead, alive,
	/// dead, alive] the delays are 0 and 1.0 s.
	/// </summary>
	private void PrepareAttackEffectClaw()
	{
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if (_card.param.spSkillData.target == (int)SkillData.Target.All)
		{
			float emissionTimer = 0.0f;
			bool _isAlive = false;
			Enemy[] enemys = em.enemys;

			var gm = EL_Singleton<GameManager>.I;
			if (gm.IsDefender() || gm.IsSingle3dBattle())
			{
				// These modes take the enemy list from GetAllEnemy instead of the enemys field.
				enemys = em.GetAllEnemy();
			}

			foreach (Enemy e in enemys)
			{
				if (e.IsDead() == false)
				{
					AttackEffectClaw eff = new AttackEffectClaw(this, e, emissionTimer);
					m_effectClawList.Add(eff);
					_isAlive = true;
				}
				if (_isAlive)
				{
					emissionTimer += EFFECT_EMISSION_OFFSET_TIME;
				}
			}
		}
		else
		{
			// Single-target skills hit the final target with no delay.
			AttackEffectClaw attackEffectClaw = new AttackEffectClaw(this, _card.GetFinalTarget(), 0.0f);
			m_effectClawList.Add(attackEffectClaw);
		}
	}

	protected override void BeginUpdate()
	{
		base.BeginUpdate();
		m_summonSeTimer -= Time.deltaTime;
		if (m_summonSeTimer <= 0.0f && m_summonSeTimer != float.MaxValue)
		{
			var soundMgr = EL_Singleton<SoundManager>.GetInstance();
			soundMgr.PlaySE(SoundManager.SE.Gacha, 1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			m_summonSeTimer = float.MaxValue;
		}

		if (m_hermite != null)
		{
			float time = 1.0f;
			m_complementCounter += Time.deltaTime;
			if (m_complementCounter > time)
			{
				m_complementCounter = time;
			}
			// Progress runs 0 to 1 over one second; the curve is cleared at the end so the camera
			// is no longer overwritten.
			float t = Mathf.Clamp(m_complementCounter / time, 0.0f, 1.0f);
			Vector3 pos = m_hermite.Proc(t);
			EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.position = pos;

			if (t >= 1.0f)
			{
				m_hermite = null;
			}
		}

		foreach (AttackEffectClaw e in m_effectClawList)
		{
			e.Update();
		}
	}

	protected override bool Action()
	{
		// An empty claw list counts as finished immediately.
		bool isFinish = true;
		foreach (AttackEffectClaw e in m_effectClawList)
		{
			if (e.IsFinish == false)
			{
				isFinish = false;
			}
		}

		if (isFinish)
		{
			_counter = 0.0f;
		}
		return isFinish;
	}

	/// <summary>
	/// Percent skills add ssParam% per living member to the buff rate: ssParam 20 with 3 alive adds
	/// 0.6 on top of the card's final attack. Value skills use ssParam times living members as the
	/// attack: 100 with 3 alive gives 300, with the rate raised by 1.
	/// </summary>
	private void Attack(Enemy targetEnemy)
	{
		int attackUpValue = 0;
		int attack = 0;
		float attackUpRate = 0f;
		_card.GetAttackUpBuff(out attackUpRate, out attackUpValue);
		int aliveCount = EL_Singleton<DeckManager>.GetInstance().CalcNumAliveCharacter();
		int ssParam = SSParam;
		SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.PartyHPReduceAttack);
		ssParam += skillData.param;
		SkillData param = _card.param.spSkillData;
		if (param.paramType == SkillData.PARAM_PERCENT)
		{
			attack = _card.CalcFinalAdvAttack();
			float paramValue = (float)ssParam;
			float rate = paramValue / 100f;
			rate *= (float)aliveCount;
			attackUpRate += rate;
		}
		else if (param.paramType == SkillData.PARAM_VALUE)
		{
			attack = ssParam;
			attack *= aliveCount;
			attackUpRate += 1f;
		}
		// Fire maps to 0, water to 1, thunder to 2; when none is set the attribute stays 0.
		int attr = 0;
		if (param.fire != 0)
		{
			attr = 0;
		}
		else if (param.water != 0)
		{
			attr = 1;
		}
		else if (param.thunder != 0)
		{
			attr = 2;
		}
		_card.targetCount = 1;
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		em.SetupSpecialSkillAttackSingle(_card, targetEnemy, attr, attack, attackUpRate, attackUpValue, ssParam, SSParam2, (SkillData.Type)param.type, Enemy.Damage.EffectType.ClawH, false);
		// Each living card's preDamageValue is computed once, at the first claw hit, with the same
		// parameters that AttackToParty later passes to PartyHpReduce.
		if (!m_isCalculatedDamage)
		{
			List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
			foreach (Card current in cardList)
			{
				if (!current.IsDead())
				{
					int hpReduceParam3 = SSParam3 + skillData.param3;
					current.param.preDamageValue = current.CalcHpReduceDamage(SSParam2, hpReduceParam3);
				}
			}
			m_isCalculatedDamage = true;
		}
	}

	protected override void OnReturn()
	{
		base.OnReturn();
		AttackToParty();

		_counter = 1f;
	}

	private void AttackToParty()
	{
		// The flag keeps the party HP reduction to a single application even if OnReturn runs
		// again.
		if (m_hasAttackedToParty)
		{
			return;
		}

		m_hasAttackedToParty = true;
		SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.PartyHPReduceAttack);
		EL_Singleton<DeckManager>.GetInstance().PartyHpReduce(SSParam2, SSParam3 + skillData.param3, false);
		// Defender and two-player coop modes sync the changed party state.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			EL_Singleton<QuizManager>.GetInstance().SyncMyInfo();
		}
		else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			EL_Singleton<QuizManager>.GetInstance().SyncMyInfo_Coop2P();
		}
		FinishEffectBg();
	}

	private void StartEffectBg()
	{
		var from = new Color(1f, 1f, 1f);
		var to = BG_COLOR;

		// The named method receives each interpolated color as an update message on the card
		// object.
		var hash = iTween.Hash("from", from, "to", to, "time", 0.3f, "onupdate", "OnUpdateSendMulBGColor");
		iTween.ValueTo(_card.gameObject, hash);
	}

	private void FinishEffectBg()
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		var from = BG_COLOR;
		var to = gm.defaultMulBGColor;

		var hash = iTween.Hash("from", from, "to", to, "time", 1f, "onupdate", "OnUpdateSendMulBGColor");
		// Completing any running tween first keeps the fade-in from competing with this fade-out.
		iTween.Complete(_card.gameObject);
		iTween.ValueTo(_card.gameObject, hash);
	}
}
