using UnityEngine;

//-------------------------------------------------------------------
// カードの毎フレームの更新(状態の進行)と、カードの設定
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< 待機位置(カードの高さ).
	private const float CARD_DEFAULT_POS_Y = 10f;

	void Awake()
	{
		m_actionAwakeSkillController = new ActionAwakeSkillController(this);
	}

	void Update()
	{
		switch (state)
		{
			// ジャンルの線がカードへ届いたら攻撃待ち
			case State.GenreLine:
				timeSpawn -= Time.deltaTime;
				if (timeSpawn < 0f)
				{
					SetState(State.Active);
				}
				break;

			// 解答スキル
			case State.AnswerSkill:
				StateAnswerSkill();
				break;

			// 魔法陣からキャラを出す
			case State.Mahoujin:
				timeSpawn -= Time.deltaTime;
				if (timeSpawn < 0f)
				{
					if (mahoujinEffect != null)
					{
						Destroy(mahoujinEffect);
						mahoujinEffect = null;
					}
					AppearChara("in");
					SetState(State.Summon);
				}
				break;

			// 召喚が済んだら攻撃
			case State.Summon:
				timeSpawn -= Time.deltaTime;
				if (timeSpawn < 0f)
				{
					StartAttack();
				}
				break;

			// 攻撃の球が全て届いたら次の攻撃
			case State.Line:
			case State.Lines:
				if (!IsExistsAttackBallInList())
				{
					_currentAttackNum--;
					NextAttack();
				}
				break;

			// キャラを戻して攻撃終了
			case State.Return:
				timeSpawn -= Time.deltaTime;
				if (timeSpawn < 0f)
				{
					Utils.DeactivateChildren(CardCharaBig, false);
					if (m_CharaIcon != null)
					{
						m_CharaIcon.ActivateCharaImg(true);
					}
					SetDefaultPos(RETURN_TIME, iTween.EaseType.easeInOutBack);
					SetState(State.Idle);
				}
				break;

			// スペシャルスキル
			case State.SpecialSkill:
				UpdateSpecialSkill();
				break;
		}
	}

	//!< カードのデータを設定する.
	public void SetUserDeckData(UserDeckData data)
	{
		param = data;
		buffs.Clear();
		state = State.None;
		m_isDied = false;
		if (data == null)
		{
			return;
		}
		data.BackupCurrentHp();
		CardVoiceManager voiceManager = EL_Singleton<CardVoiceManager>.GetInstance();
		if (voiceManager != null)
		{
			m_voiceCtrl = voiceManager.GetController(data);
		}
		SetupHPGauge();
		InitAnswerSkill();
		InitAttack();
	}

	//!< 戦闘のパラメータを消す.
	public void ClearParameter()
	{
		InitAttack();
		InitializeTargeting();
		InitPreCalcDamage();
		simulatedTargetList.Clear();
		m_attackBallTargets.Clear();
		m_attackBallList.Clear();
		m_attackBall = null;
		m_reflectionTargets.Clear();
		guardDataList.Clear();
		resumeGuardDataList.Clear();
		_specialSkill = null;
		SetState(State.Idle);
	}

	//!< レイドで攻撃をやり直すときの初期化.
	public void RaidResetCard()
	{
		iTween.Stop(gameObject);
		DeleteAppearCharaEffect();
		ClearParameter();
		SetDefaultPos(0f, iTween.EaseType.linear);
	}

	//!< 待機位置へ戻す.
	public void SetDefaultPos(float time, iTween.EaseType easeType)
	{
		if (cardObject == null)
		{
			return;
		}
		iTween.MoveTo(cardObject, iTween.Hash("position", new Vector3(0f, CARD_DEFAULT_POS_Y, 0f), "time", time, "islocal", true, "easetype", easeType, "absoluteapply", true));
	}

	//!< 跳ね返しの位置へ出る.
	public void MoveToReflectionPostion(Vector3 position)
	{
		Summon(position);
	}

	//!< カードがデッキへ戻った.
	public void OnCardReturn()
	{
		DeleteAppearCharaEffect();
		SetDefaultPos(RETURN_TIME, iTween.EaseType.easeInOutBack);
		if (state != State.SpecialSkill && state != State.DEAD)
		{
			SetState(State.Idle);
		}
	}

	//!< スペシャルスキルのゲージを設定する.
	public void SetCurrentSPTurn(int turn)
	{
		if (param == null)
		{
			return;
		}
		param.currentSPTurn = (XorInt)turn;
		param.isSkillCharged = IsSpSkillCharged() || IsAdvSpSkillCharged();
	}

	//!< 戦闘UIのカメラの大きさ(iTween から).
	private void OnUpdateUICameraRemove(float cameraSize)
	{
		EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize = cameraSize;
	}

	//!< 背景色(iTween から).
	private void OnUpdateSendMulBGColor(Color col)
	{
		EL_Singleton<GameManager>.GetInstance().mulBGColor = col;
	}
}
