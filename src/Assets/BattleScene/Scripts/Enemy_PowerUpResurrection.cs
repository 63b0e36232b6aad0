/*
 * Extends the enemy with visual and battle-state helpers. Division covers are cloned card overlays
 * kept in m_divCoverList and addressed by list index. Power-up buffs feed extra max HP and loop
 * effects that are created once and destroyed when the buff ends. Predation keeps an action list
 * and a target list that must stay the same length. Resurrection restores HP and plays a timed
 * card animation, or, for raid enemies, resets their state. Nested types carry damage, buff and
 * skill data, and Buff can round-trip through JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SkillArgs = Enemy.SkillArgs;

public partial class Enemy : Character
{
	/// <summary>
	/// Carries the details of one hit, such as value, attribute, effect kind and hit position. A
	/// new instance defaults to a medium effect, no special skill (type -1) and allowed damage
	/// animation and state change.
	/// </summary>
	public class Damage
	{
		public enum EffectType
		{
			S,
			M,
			L,
			Poison,
			Claw,
			ClawH,
			AttrNone,
			Gravide,
			Meteor,
			MultiAttrATK,
			MultiAttrMeteor,
			DelayAttack,
			BreakAttack,

			Reflection,
			Max,
			Invalid,
		}

		/// <summary>
		/// The attacking card; stays null unless the caller sets it.
		/// </summary>
		public Card card;
		public int val = 0;
		public int attr = 0;
		public EffectType effectType = EffectType.M;
		public bool isSpecialSkill = false;
		public int specialSkillType = -1;
		public bool isBuffDamage = false;
		public Vector3 hitPosition = Vector3.zero;
		public int enemyId = 0;
		public bool canMoveDamageState = true;
		public bool canPlayDamageAnimation = true;
		public bool isAvatarAttack = false;
		public bool isSpecificHitPos = false;
		/// <summary>
		/// True when the damage comes from a RaidSS.
		/// </summary>
		public bool isRaidSS = false; // RaidSSかどうか
		public bool isMissAttack = false;
		public Vector3 missAttackPos = Vector3.zero;
		public bool isExAwakeSupporter = false;
	}

	// 分身生成
	public void CreateDivisionCoverObject(Color color)
	{
		// The clone starts from EnemyCverBase, gets the division shader on both materials, and has
		// its second material's color set to fully transparent black.
		GameObject obj = Instantiate(EnemyCverBase) as GameObject;
		obj.renderer.enabled = true;
		obj.renderer.materials[0].shader = EL_Singleton<EnemyPassiveManager>.GetInstance().m_divisionShader;
		obj.renderer.materials[1].shader = EL_Singleton<EnemyPassiveManager>.GetInstance().m_divisionShader;
		obj.renderer.materials[1].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		obj.GetComponent<MeshRenderer>().sharedMaterials[1] = null;

		// Children are first copied into an array and then destroyed, because destroying them
		// while walking GetChild would shift the indices and skip children.
		if (obj.transform.childCount > 0)
		{
			//BSMMCD1本体を削除
			GameObject[] bsm1mcd1 = new GameObject[obj.transform.childCount];
			for (int idx = 0; idx < bsm1mcd1.Length; ++idx)
			{
				bsm1mcd1[idx] = obj.transform.GetChild(idx).gameObject;
			}
			for (int idx = 0; idx < bsm1mcd1.Length; ++idx)
			{
				if (bsm1mcd1[idx] != null)
				{
					DestroyImmediate(bsm1mcd1[idx]);
					bsm1mcd1[idx] = null;
				}
			}
		}

		// The cover is parented next to the card, not under it, and placed 0.1 units toward the
		// camera (local z -0.1) so it draws in front of the card.
		obj.transform.parent = this.EnemyCard.transform.parent;
		obj.transform.eulerAngles = Vector3.zero;
		obj.transform.localPosition = Vector3.forward * -0.1f;
		m_divCoverList.Add(obj);
		// The new cover is always the last list entry, so Count - 1 is its index; e.g. the third
		// cover created gets index 2.
		this.SetCoverColor(m_divCoverList.Count - 1, color);
		obj.SetActive(true);
	}

	/// <summary>
	/// Returns true when any cover still has an iTween component, meaning a color or move tween is
	/// still running on it; an empty list returns false.
	/// </summary>
	public bool IsDivisionCoverTweening()
	{
		bool ret = false;

		foreach (GameObject divCard in this.m_divCoverList)
		{
			if (divCard.GetComponent<iTween>() != null)
			{
				ret = true;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Destroys every cover and empties the list, so index 0 is free for the next
	/// CreateDivisionCoverObject call; a null list is left as is.
	/// </summary>
	public void DestroyDivisionCoverObject()
	{
		if (this.m_divCoverList != null)
		{
			foreach (GameObject obj in this.m_divCoverList)
			{
				Destroy(obj);
			}
			this.m_divCoverList.Clear();
		}
	}

	//分身カバーの色指定
	public void SetCoverColor(int index, Color c)
	{
		// An index past the end is ignored instead of throwing.
		if (m_divCoverList.Count > index)
		{
			m_divCoverList[index].renderer.materials[0].color = c;
		}
	}

	public GameObject GetCoverObject(int index)
	{
		// Out-of-range indices give null instead of an exception.
		if (m_divCoverList.Count <= index)
		{
			return null;
		}
		return m_divCoverList[index];
	}

	//色　変更
	public void DivisionColorTween(int index, Color color, float time)
	{
		// The index must be within m_divCoverList; it is not range-checked here.
		iTween.ColorTo(
			m_divCoverList[index]
			, iTween.Hash("color", color, "time", time, "absoluteapply", true));
		return;
	}

	//移動
	public void DivisionMoveTween(int index, Vector3 offset, float time)
	{
		// The target is the cover's current local position plus offset, so repeated calls add up;
		// e.g. two calls with offset (1,0,0) move the cover 2 units along x.
		iTween.MoveTo(m_divCoverList[index],
			iTween.Hash("position", m_divCoverList[index].transform.localPosition + offset,
			"time", time,
			"delay", 0.0f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"islocal", true,
			"absoluteapply", true));
		return;
	}

	public GameObject CreatePowerUpEffectByAssetName(string assetName)
	{
		BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		// If the asset is not already loaded, the resource list is cleared and rebuilt from the
		// enemy power-up bundle before the search.
		if (!btlSkillMgr.HasBundleObject(assetName))
		{
			btlSkillMgr.ClearBundleResourceList();
			btlSkillMgr.MakeESBundleResourceList("EF_EN_PowerUp_5hkp6z7k");
		}

		// Returns null when the asset cannot be found; otherwise the effect is active and sits at
		// the enemy's origin.
		GameObject effectObj = btlSkillMgr.SearchAndInstantiate(assetName);
		if (effectObj != null)
		{
			effectObj.SetActive(true);
			Transform trans = effectObj.transform;
			trans.parent = this.transform;
			trans.localPosition = Vector3.zero;

			// プレイヤーからのダメージ通知を受けるよう設定
			Utils.AttachNotifyObject(effectObj, this.gameObject);
		}

		return effectObj;
	}

	/// <summary>
	/// Same loading path as CreatePowerUpEffectByAssetName, but it uses the raid power-up bundle
	/// and parents the effect to the raid UI slot at RaidEnemyCtrl.enemyIndex.
	/// </summary>
	public GameObject CreatePowerUpEffectByAssetNameForRaidUI(string assetName)
	{
		BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		if (!btlSkillMgr.HasBundleObject(assetName))
		{
			btlSkillMgr.ClearBundleResourceList();
			btlSkillMgr.MakeESBundleResourceList("EF_RaidEnemy_PowerUp_sbgzqdyo");
		}

		GameObject effectObj = btlSkillMgr.SearchAndInstantiate(assetName);
		if (effectObj != null)
		{
			effectObj.SetActive(true);
			Transform trans = effectObj.transform;
			RaidEnemyUI targetRaidEnemyUI = EL_Singleton<QuizManager>.I.GetRaidBattleUI().GetEnemyUI(RaidEnemyCtrl.enemyIndex);
			trans.parent = targetRaidEnemyUI.transform;
			trans.localPosition = Vector3.zero;

			// プレイヤーからのダメージ通知を受けるよう設定
			Utils.AttachNotifyObject(effectObj, this.gameObject);
		}

		return effectObj;
	}

	/// <summary>
	/// Runs the effect as a coroutine on this enemy, so it stops if the enemy's GameObject is
	/// deactivated.
	/// </summary>
	public void InvokePowerUpEffect(bool isHpUp, bool isAtkUp, bool isResume)
	{
		StartCoroutine(StartPowerUpEffect(isHpUp, isAtkUp, isResume));
	}

	private IEnumerator StartPowerUpEffect(bool isHpUp, bool isAtkUp, bool isResume)
	{
		// With neither buff active there is nothing to show.
		if (!isHpUp && !isAtkUp)
		{
			yield break;
		}

		// On resume the one-shot bursts and their 1-second waits are skipped, and only the loop
		// effects are rebuilt.
		bool isNeedOneshot = !isResume;
		// Defender and single 3D battles show the enemy in the raid UI, where no ATK loop is made
		// and HP effects go to the UI.
		bool isRaidUI = EL_Singleton<GameManager>.GetInstance().IsDefender() ||
						EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle();

		if (isAtkUp)
		{
			if (isNeedOneshot)
			{
				this.CreatePowerUpEffectByAssetName("EF_EN_PowerUp_3D_Enemy_ATK");
				yield return new WaitForSeconds(1f);
			}

			// The loop is created only if none exists yet, so repeated calls never stack duplicate
			// loop effects.
			if (!isRaidUI && m_effectLoopAtkUp == null)
			{
				m_effectLoopAtkUp = this.CreatePowerUpEffectByAssetName("EF_EN_PowerUp_3D_Enemy_ATK_Loop");
			}
		}

		if (isHpUp)
		{
			if (isRaidUI)
			{
				// Waits for the whole raid-UI coroutine, so nothing after it runs until that
				// sequence ends.
				yield return StartCoroutine(StartHpUpEffectForRaidUI(isNeedOneshot));
			}
			else
			{
				if (isNeedOneshot)
				{
					this.CreatePowerUpEffectByAssetName("EF_EN_PowerUp_3D_Enemy_HP");
					yield return new WaitForSeconds(1f);
				}

				// The gauge is refreshed after the one-shot wait, so the HP jump shows as the
				// burst ends.
				this.UpdateHpGauge();

				if (m_effectLoopHpUp == null)
				{
					m_effectLoopHpUp = this.CreatePowerUpEffectByAssetName("EF_EN_PowerUp_3D_Enemy_HP_Loop");
				}
			}
		}
	}

	private IEnumerator StartHpUpEffectForRaidUI(bool isNeedOneshot)
	{
		BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();

		// Chooses the source of the raid effects. If the raid power-up skill assets are
		// registered, the bundle path is used; otherwise the prefab comes from the extra-asset
		// dictionary.
		bool hasSkillAssetInBtlSkillMgr =
			btlSkillMgr.IsContainsKeyInSkillHolderList(Utils.MakeEnemySkillString("EF_RaidEnemy_PowerUp_sbgzqdyo"));

		if (hasSkillAssetInBtlSkillMgr)
		{
			if (isNeedOneshot)
			{
				this.CreatePowerUpEffectByAssetNameForRaidUI("HPText_Up");
				this.CreatePowerUpEffectByAssetNameForRaidUI("In");
				yield return new WaitForSeconds(1f);
			}

			this.UpdateHpGauge();

			if (m_effectLoopHpUp == null)
			{
				m_effectLoopHpUp = this.CreatePowerUpEffectByAssetNameForRaidUI("Loop");
			}
		}
		else
		{
			// Fallback path: the instantiated prefab becomes the HP loop. The 1-second wait here
			// happens whenever the dictionary exists, whatever isNeedOneshot is.
			Dictionary<string, ResourceHolder> extraAssetDict = EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict;
			if (extraAssetDict != null)
			{
				ResourceHolder resource = null;
				extraAssetDict.TryGetValue("EF_RaidEnemy_PowerUp_sbgzqdyo", out resource);
				if (resource != null)
				{
					GameObject loopEff = (GameObject)Instantiate(resource.Resource);
					this.SetPowerUpEffectForRaidUI(loopEff);
				}

				yield return new WaitForSeconds(1f);
			}

			this.UpdateHpGauge();
		}
	}

	/// <summary>
	/// Recomputes max HP from the current PowerUp buffs and removes loop effects whose buff is no
	/// longer in force. recoverHp is passed through to UpdateMaxHp.
	/// </summary>
	public void UpdatePowerUpSkill(int recoverHp = 0)
	{
		EnemyData data = this.param;
		if (data == null)
		{
			return;
		}

		int increasedHpValue = CalcAdditionalMaxHpValueByPowerUpSkill();
		data.UpdateMaxHp(increasedHpValue, recoverHp);

		// Each check runs after UpdateMaxHp, and the loop field is set to null after Destroy so a
		// later StartPowerUpEffect can create it again.
		if (!IsEnableHpUpByPowerUp() && m_effectLoopHpUp != null)
		{
			Destroy(m_effectLoopHpUp);
			m_effectLoopHpUp = null;
		}

		if (!IsEnableAtkUpByPowerUp() && m_effectLoopAtkUp != null)
		{
			Destroy(m_effectLoopAtkUp);
			m_effectLoopAtkUp = null;
		}
	}

	/// <summary>
	/// Adds up value over all PowerUp buffs to get the extra max HP; e.g. buffs of 500 and 300 give
	/// 800. With no buffs it gives 0.
	/// </summary>
	private int CalcAdditionalMaxHpValueByPowerUpSkill()
	{
		List<Buff> buffs = this.GetBuffs(BuffType.PowerUp);
		if (buffs == null || buffs.Count <= 0)
		{
			return 0;
		}

		int result = 0;

		foreach (Buff buff in buffs)
		{
			result += buff.value;
		}

		return result;
	}

	/// <summary>
	/// Raises damage by the summed value2 percentages of all PowerUp buffs. E.g. damage 1000 with
	/// value2 of 20 and 10 gives rate 0.3, increase 300, result 1300. The (int) cast drops
	/// fractions toward zero.
	/// </summary>
	private int CalcDamageValueByPowerUpSkill(int damageValue)
	{
		List<Buff> buffs = this.GetBuffs(BuffType.PowerUp);
		if (buffs == null || buffs.Count <= 0)
		{
			return damageValue;
		}

		float value2Sum = 0f;
		foreach (Buff buff in buffs)
		{
			value2Sum += buff.value2;
		}

		float rate = value2Sum / 100f;
		int increasedDamageValue = (int)(damageValue * rate);

		return damageValue + increasedDamageValue;
	}

	/// <summary>
	/// Destroys any existing HP loop before storing the new one, so only one loop object is
	/// referenced at a time.
	/// </summary>
	private void SetPowerUpEffectForRaidUI(GameObject effectObj)
	{
		if (effectObj == null)
		{
			return;
		}
				
		Utils.SafeDestroy(ref m_effectLoopHpUp);
		m_effectLoopHpUp = effectObj;

		Transform trans = effectObj.transform;
		RaidEnemyUI targetRaidEnemyUI = EL_Singleton<QuizManager>.I.GetRaidBattleUI().GetEnemyUI(RaidEnemyCtrl.enemyIndex);
		trans.parent = targetRaidEnemyUI.transform;
		trans.localPosition = Vector3.zero;
		Utils.AttachNotifyObject(effectObj, this.gameObject);
	}

	/// <summary>
	/// Registers the Predation and PredationRePop passive skills separately, each only if the enemy
	/// has that skill data.
	/// </summary>
	private void InitializePredation(bool isResume)
	{
		int skillIndex;

		EnemySkillData data = GetSkillData(EnemySkillData.Type.Predation, out skillIndex);
		if (data != null)
		{
			this.m_passiveSkillList.Add(new EnemySkill_Predation(this, data, skillIndex));

			// On resume the existing lists are kept so restored predation data survives. Otherwise
			// they are emptied so a new battle starts with no eaten actions.
			if (this.m_predationActionList == null)
			{
				this.m_predationActionList = new List<EnemyAction>();
			}
			else if (!isResume)
			{
				this.m_predationActionList.Clear();
			}

			if (this.m_predationGambitTargetList == null)
			{
				this.m_predationGambitTargetList = new List<GambitData.Target>();
			}
			else if (!isResume)
			{
				this.m_predationGambitTargetList.Clear();
			}
		}

		data = GetSkillData(EnemySkillData.Type.PredationRePop, out skillIndex);
		if (data != null)
		{
			this.m_passiveSkillList.Add(new EnemySkill_PredationRePop(this, data, skillIndex));
		}
	}

	public List<EnemyAction> PredationActionList
	{
		get { return m_predationActionList; }
		set { m_predationActionList = value; }
	}

	public List<GambitData.Target> PredationGambitTargetList
	{
		get { return m_predationGambitTargetList; }
		set { m_predationGambitTargetList = value; }
	}

	/// <summary>
	/// Builds new actions from the stored predation actions, but only while a Predation buff is
	/// present; otherwise it returns an empty list. Entry idx of m_predationGambitTargetList gives
	/// the targeting for action idx, so both lists must stay the same length and order.
	/// </summary>
	public List<EnemyAction> GetPredationActionList(EnemyAI.Gambit gambit, bool isAliveOnly)
	{
		List<EnemyAction> retList = new List<EnemyAction>();
		Buff buff = this.GetBuff(BuffType.Predation);
		if (buff == null)
		{
			return retList;
		}

		for (int idx = 0; idx < m_predationActionList.Count; ++idx)
		{
			var action = m_predationActionList[idx];
			if (action is EnemyAction_Skill)
			{
				EnemyAction_Skill srcSkill = (EnemyAction_Skill)action;

				EnemySkillData skillData = srcSkill.skillData;

				// Targets are chosen fresh from the gambit on each call, not taken from the stored
				// action, so they reflect the current board.
				List<Character> allTargets = gambit.GetAllCharaList(this, null, m_predationGambitTargetList[idx]);
				List<Character> pickedUpTargets = gambit.GetPickUpList(allTargets, this);
				Character[] pickedUpTargetArray = pickedUpTargets.ToArray();

				bool hasValidTarget =
					HasSkillValidTarget(pickedUpTargetArray, srcSkill.option, skillData, isAliveOnly);

				// Skill actions with no valid target are dropped instead of being returned with an
				// empty target list.
				if (hasValidTarget)
				{
					EnemyAction_Skill action_Skill = new EnemyAction_Skill(this);
					action_Skill.targets = pickedUpTargetArray;
					action_Skill.option = srcSkill.option;
					action_Skill.skillData = skillData;

					retList.Add(action_Skill);
				}
			}
			else if (action is EnemyAction_Attack)
			{
				// A stored normal attack becomes a GreatStab skill. It hits as many targets as the
				// attack had, or every card in the deck when the attack had no target array; e.g.
				// a null targets field with a 5-card deck gives targetNum 5.
				EnemyAction_Attack srcAtk = (EnemyAction_Attack)action;

				EnemyAction_Skill action_Skill = new EnemyAction_Skill(this);
				action_Skill.skillData = new EnemySkillData();
				action_Skill.skillData.type = (int)EnemySkillData.Type.GreatStab;
				action_Skill.skillData.targetNum =
					srcAtk.targets != null ? srcAtk.targets.Length : DeckManager.I.GetCardList().Count;

				retList.Add(action_Skill);
			}
		}

		return retList;
	}

	/// <summary>
	/// Shrinks and moves the enemy toward pos together, then hides it once both the tween and the
	/// damage timing have passed.
	/// </summary>
	private void PlayEaten(Vector3 pos, Vector3 scale, float time, float damageTime, float delay, iTween.EaseType easeType)
	{
		// 食べられる時の処理
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"scale", scale, "time", time, "delay", delay,
			"easetype", easeType, "absoluteapply", true));

		iTween.MoveTo(this.gameObject, iTween.Hash(
			"position", pos,
			"time", time, "delay", delay,
			"easetype", easeType, "absoluteapply", true));

		// The callback waits for the later end point; e.g. time 0.5, damageTime 0.8 and delay 0.2
		// give max(1.0, 0.7) = 1.0 second.
		this.StartCoroutine(Utils.WaitForSecondsCallback(Mathf.Max((damageTime + delay), (time + delay)), () =>
		{
			PlayDeathEffect();
			SetActiveEnemyCard(false);
			SetHpBGActive(false);
		}));
	}

	/// <summary>
	/// Resets visible combat state before reviving. Any resurrection coroutine still running is
	/// stopped, so only one animation drives the card and comp.
	/// </summary>
	public void Resurrection(int value, System.Action comp)
	{
		ClearDamageList();
		if (cardAttackEffect != null)
		{
			Destroy(cardAttackEffect);
			cardAttackEffect = null;
		}

		Utils.DeactivateChildren(this.gameObject, true);

		SetHpBGActive(false);
		SetState(State.Idle);
		SetActiveEnemyCard(false);
		SetActiveDeadRecoverBuffIcon(false); // 戦闘開始時にも呼ぶので初めからFalseにしておく

		if (m_resurrectionCorutine != null)
		{
			StopCoroutine(m_resurrectionCorutine);
		}

		// The enumerator is kept in m_resurrectionCorutine so a later call can stop it.
		m_resurrectionCorutine = _Resurrection(value, comp);
		StartCoroutine(m_resurrectionCorutine);
	}

	protected IEnumerator _Resurrection(int value, System.Action comp)
	{
		// HP is capped at max; e.g. hp 1000, currentHp 0 and value 1200 give 1000.
		param.currentHp += value;
		if (param.currentHp > param.hp)
		{
			param.currentHp = param.hp;
		}

		SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
		// The sound is started only if it is not already playing, so several enemies reviving
		// together do not layer it.
		if (soundMan.IsPlayingSE(SoundManager.SE.Composition) == false)
		{
			soundMan.PlaySE(SoundManager.SE.Composition, 3, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}

		// Without a renderer or material there is nothing to animate, so the card and HP are shown
		// at once. comp must be non-null because it is called directly.
		if (EnemyCard.renderer == null || EnemyCard.renderer.material == null)
		{
			EnemyCard.SetActive(true);
			this.UpdateHpGauge();
			SetHpBGActive(true);
			AddRecoverFont(value);

			SetActiveDeadRecoverBuffIcon(false);
			m_resurrectionCorutine = null;
			comp();
			yield break;
		}

		Color cardColor = new Color(0.8f, 0.8f, 0.8f);

		// Normal cards (attr not -1, rarity below 11) switch to the additive card shader in grey.
		// Rarity 11 and above use the legend card. Attr -1 uses the _TintColor path on the current
		// material and the attribute icon.
		if (param.attr != -1)
		{
			if (param.rarity < 11)
			{
				if (EnemyCard.renderer.material.shader.name != "Custom/CardCharaAdd")
				{
					Material cardMaterial = EnemyCard.renderer.material;
					cardMaterial.shader = Shader.Find("Custom/CardCharaAdd");
					cardMaterial.color = EnemyCard.renderer.material.color;
					EnemyCard.renderer.material = cardMaterial;
					EnemyCard.renderer.material.color = cardColor;
					LegendEnemyCard.renderer.enabled = false;
					LegendEnemyCard.SetActive(false);
				}
			}
			else
			{
				EnemyCard.renderer.enabled = true;
				LegendEnemyCard.renderer.material.shader = Shader.Find("Custom/EnemyLegendCard");
				LegendEnemyCard.renderer.material.color = cardColor;
				LegendEnemyCard.SetActive(true);
			}
		}
		else
		{
			EnemyCard.SetActive(true);
			SetupEnemyCardRenderers(true);
			m_currentMaterial.SetColor("_TintColor", cardColor);
			m_changeAttrIconTrans.renderer.material.color = cardColor;
			EnemyCard.SetActive(false);

		}

		GameObject reborn = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_reborn"));
		reborn.transform.parent = GetInvokeSkillEffectTransform();
		reborn.transform.localPosition = Vector3.forward * -0.1f;
		reborn.transform.localRotation = Quaternion.identity;
		Destroy(reborn, 3.0f);

		yield return new WaitForSeconds(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN);

		EnemyCard.SetActive(true);

		float time = 0.5f;

		// The fade goes to the same object that was prepared above, the legend card for rarity 11
		// and above.
		GameObject card = EnemyCard;
		if (param.rarity >= 11)
		{
			card = LegendEnemyCard;
		}

		if (param.attr != -1)
		{
			iTween.ColorTo(card, iTween.Hash(
				"color", Color.black,
				"time", time, "absoluteapply", true));
		}
		else
		{
			iTween.ColorTo(card, iTween.Hash(
				"color", Color.black,
				"namedcolorvalue", "_TintColor",
				"time", time, "absoluteapply", true));

			// iTween's color tween does not reach the attribute icon, so a 0 to 1 value tween
			// blends its color from grey to black by hand over the same 0.5 seconds.
			iTween.ValueTo(m_changeAttrIconTrans.gameObject, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", time,
				"onupdate", (System.Action<float>)((val) =>
				{
					m_changeAttrIconTrans.renderer.material.color = Color.Lerp(cardColor, Color.black, val);
				}),
				"absoluteapply", true));
		}

		SetHpBGActive(true);
		this.UpdateHpGauge();
		AddRecoverFont(value);

		SetActiveDeadRecoverBuffIcon(false); // 戦闘開始時にも呼ぶので初めからFalseにしておく

		// BuffIconRootがアクティブでなければアクティブにしておく
		if (!BuffIconRoot.activeSelf)
		{
			BuffIconRoot.SetActive(true);
		}

		// Gives the fade time to finish before the card renderers are reset and the caller is told
		// the revive is done.
		yield return new WaitForSeconds(0.8f);

		if (param.attr != -1)
		{
			SetupEnemyCardRenderers(false);
		}

		m_resurrectionCorutine = null;
		comp();

		yield return null;
	}

	// EnemyをRaidEnemyに変更したら遷移ターン終了時に敵の蘇生を行う
	public void SetupRaidTurnEndResurrection(SkillArgs args)
	{
		EnemySkillData data = args.skillData;

		SetState(State.Skill);

		int targetNum = data.targetNum;
		args.characters = EnemyManager.GetInstance().GetDeathEnemy().ToArray();

		Enemy[] targets = CharactersToEnemys(args.characters, false);
		// GetTargets picks the candidates from the dead list; only those still raid-dead are kept
		// for revival.
		Enemy[] resurrectionEnemies = GetTargets(targets, targetNum);

		List<Enemy> resurrectedTargets = new List<Enemy>(); // 蘇生する対象

		for (int i = 0; i < resurrectionEnemies.Length; i++)
		{
			Enemy target = resurrectionEnemies[i];
			if (target != null && target.param != null)
			{
				if (target.IsRaidEnemyDead())
				{
					resurrectedTargets.Add(target);
				}
			}
		}

		int resurrectionNum = 0; // 蘇生数
		foreach (var resurrectionTarget in resurrectedTargets)
		{
			if (resurrectionTarget == null)
			{
				continue;
			}

			if (resurrectionTarget.RaidEnemyCtrl == null)
			{
				continue;
			}

			if (!resurrectionTarget.IsRaidEnemyDead())
			{
				continue;
			}

			int recoverHp = 1;

			// Percent mode takes a share of max HP; e.g. hp 5000 with param1 20 gives 1000. Any
			// fraction is dropped by the cast. Other modes use param1 as a flat amount.
			if (data.paramType == (int)EnemySkillData.ParamType.Percent) // 回復値
			{
				float recoverHpf = resurrectionTarget.param.hp * (data.param1 / 100.0f);
				recoverHp = (int)recoverHpf;
			}
			else
			{
				recoverHp = data.param1;
			}

			resurrectionTarget.RaidEnemyResurrection(recoverHp, null);

			resurrectionNum++;
		}

		// The counter goes up once per skill use that revives anyone, not once per revived enemy.
		if (resurrectionNum > 0)
		{
			EnemyManager enemyManager = EL_Singleton<EnemyManager>.I;
			enemyManager.IncrementResurrectionCount(); // 蘇生回数を加算
		}

        // The callback runs when the animation ends; it puts the caster back in Idle and sets
        // every living raid enemy's controller back to its Idle animation.
        RaidEnemyCtrl.PlayTurnEndResurrection(resurrectedTargets.ToArray(), () =>
		{
			SetState(State.Idle);

			Enemy[] raidEnemys = EnemyManager.GetInstance().GetRaidEnemys();
			foreach (var enemy in raidEnemys)
			{
				if (enemy == null)
				{
					continue;
				}

				if (enemy.RaidEnemyCtrl == null)
				{
					continue;
				}

				if (enemy.IsRaidEnemyDead())
				{
					continue;
				}

				enemy.RaidEnemyCtrl.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
			}
		});
	}

	/// <summary>
	/// Resets a raid enemy to a living state: HP is raised and capped, slow is cleared, dead flags
	/// and stun are reset from the quest's enemy data, and buffs are removed. comp is not invoked
	/// here.
	/// </summary>
	public void RaidEnemyResurrection(int value, System.Action comp)
	{
		SetState(State.Idle);

		// The controller object is hidden here; showing it again is left to the turn-end animation
		// that runs afterward.
		if (RaidEnemyCtrl != null)
		{
			RaidEnemyCtrl.gameObject.SetActive(false);
		}

		ClearDamageList();

		DestroyRaidAttackEffect(); // 攻撃エフェクトを削除

		param.currentHp += value;
		if (param.currentHp > param.hp)
		{
			param.currentHp = param.hp;
		}

		// EnemyからRaidEnemyへの変更時にスローはリセットする
		if ((param.status & Status.Slowly) != 0)
		{
			param.currentTurn = 1;
			param.additionalTurn = 0;

			ResetEnemyStatus(Status.Slowly);
		}

		UpdateDidRaidDeadProduct(false);
		m_isRaidEnemyDie = false;

		// Stun data comes from the current raid step's enemy list at this enemy's enemyIndex, so
		// RaidEnemyCtrl must be non-null here.
		EnemyData enemyData = (EnemyData)EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().GetRaidQuestStep().battleEnemyData.enemyDataList[RaidEnemyCtrl.enemyIndex];

		OnFinishStunEndAnimation();
		InitStunParam(enemyData);

		DestroyBuffs();

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Holds overridable stats where -1 means no value is set; Reset puts every field back to -1.
	/// </summary>
	private class StateData
	{
		public int stunValue = -1;
		public int aiNo = -1;
		public int attr = -1;
		public int damageRate = -1;

		public void Reset()
		{
			stunValue = -1;
			aiNo = -1;
			attr = -1;
			damageRate = -1;
		}
	}

	/// <summary>
	/// One active buff on an enemy. Serialize and Deserialize save and restore its numbers with
	/// single-letter keys; the icon and font objects are not saved.
	/// </summary>
	public class Buff
	{
		public BuffType type;
		public int turn;
		public int initTurn;
		public int attr;
		public int value;
		public int valueType = 1;
		public int value2;
		public int skillId;

		public GameObject icon;
		public exSprite iconSprite;
		public exSprite[] iconSprites; // maou(herdLeader)ミラーリングで使用
		public GameObject turnFont;
		public exSpriteFont turnFontText;

		public bool isEndless;


		public int value3;
		public int value4;
		public int value5;
		public int value6;
		public const string KEY_TYPE = "a", KEY_TURN = "b", KEY_ATTR = "c", KEY_VALUE = "d", KEY_VALUETYPE = "e", KEY_VALUE2 = "f", KEY_SKILLID = "g", KEY_ENDLESS_FLAG = "h", KEY_VALUE3 = "i", KEY_VALUE4 = "j", KEY_INIT_TURN = "k", KEY_VALUE5 = "l", KEY_VALUE6 = "m";
		public bool isAllBarrier;         //BarrierBoss:敵全体のBarrierフラグ

		public const string KEY_ISALLBARRIER = "n"; //BarrierBoss:敵全体のBarrierフラグ
		public const string KEY_ACTION_LIST = "o";

		public Buff()
		{
		}

		/// <summary>
		/// Reference fields are copied by reference, so the copy and the source share the same icon
		/// and font GameObjects.
		/// </summary>
		public Buff(Buff buff)
		{
			this.type = buff.type;

			this.turn = buff.turn;
			this.initTurn = buff.initTurn;
			this.attr = buff.attr;
			this.value = buff.value;
			this.value2 = buff.value2;
			this.valueType = buff.valueType;
			this.skillId = buff.skillId;

			this.icon = buff.icon;
			this.iconSprite = buff.iconSprite;
			this.iconSprites = buff.iconSprites;
			this.turnFont = buff.turnFont;
			this.turnFontText = buff.turnFontText;

			this.isEndless = buff.isEndless;

			this.value3 = buff.value3;
			this.value4 = buff.value4;
			this.value5 = buff.value5;
			this.value6 = buff.value6;
			this.isAllBarrier = buff.isAllBarrier;

		}

		public JSONObject Serialize()
		{
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			data.AddField(KEY_TYPE, (int)type);
			data.AddField(KEY_TURN, turn);
			data.AddField(KEY_INIT_TURN, initTurn);
			data.AddField(KEY_ATTR, attr);
			data.AddField(KEY_VALUE, value);
			data.AddField(KEY_VALUETYPE, valueType);
			data.AddField(KEY_VALUE2, value2);
			data.AddField(KEY_SKILLID, skillId);
			data.AddField(KEY_ENDLESS_FLAG, isEndless);
			data.AddField(KEY_VALUE3, value3);
			data.AddField(KEY_VALUE4, value4);
			data.AddField(KEY_VALUE5, value5);
			data.AddField(KEY_VALUE6, value6);
			// The flag is written as 1 or 0 and read back as true only for exactly 1.
			data.AddField(KEY_ISALLBARRIER, isAllBarrier ? 1 : 0);

			return data;
		}


		public void Deserialize(JSONObject json)
		{
			// Missing keys fall back in two ways. type, valueType, skillId and isEndless get fixed
			// defaults (0, 1, 0 and false), while the other fields keep their current values.
			this.type = (Enemy.BuffType)json.GetInt(KEY_TYPE, 0);
			this.turn = json.GetInt(KEY_TURN, this.turn);
			this.initTurn = json.GetInt(KEY_INIT_TURN, this.initTurn);
			this.attr = json.GetInt(KEY_ATTR, this.attr);
			this.value = json.GetInt(KEY_VALUE, this.value);
			this.value2 = json.GetInt(KEY_VALUE2, this.value2);
			this.valueType = json.GetInt(KEY_VALUETYPE, 1);
			this.skillId = json.GetInt(KEY_SKILLID, 0);
			this.isEndless = json.GetBool(KEY_ENDLESS_FLAG, false);
			this.value3 = json.GetInt(KEY_VALUE3, this.value3);
			this.value4 = json.GetInt(KEY_VALUE4, this.value4);
			this.value5 = json.GetInt(KEY_VALUE5, this.value5);
			this.value6 = json.GetInt(KEY_VALUE6, this.value6);
			this.isAllBarrier = json.GetInt(KEY_ISALLBARRIER, 0) == 1;
		}
	}

	/// <summary>
	/// Inputs for adding one damage entry. damageAttr and skillType default to -1 when the caller
	/// leaves them unset.
	/// </summary>
	public class AddDamageParam
	{
		public Card card;
		public int damageVal;
		public int damageAttr = -1;
		public int skillType = -1;
		public Card.AttackType attackType;
		public bool isSkill;
		public bool isIgnoreGuard;
		public bool isBuffDamage;
		public bool isCritical;

		public int damageUpRate;
		public int damageUpValue;
		public bool isExAwakeSupporter;
	}

	[System.Serializable]
	public class CounterAttackParams
	{
		public Card target;
		public int damage;
		public CounterType type;
	}

	protected class OnCompleteEffectParams
	{
		public GameObject effect;
		public Card target;
		public System.Action<Card, object> onFinished;
		public object callbackArg;
	}

	// スキル使用時の引数
	public class SkillArgs
	{
		public SkillTargetOption option;
		public EnemySkillData skillData;
		public Character[] characters;
	}

	/// <summary>
	/// Base for passive enemy skills. The enemy's index is looked up once in the constructor, so
	/// the enemy must already be registered with EnemyManager. Subclasses decide when to fire in
	/// IsUse and do the work in the Run coroutine.
	/// </summary>
	public abstract class EnemyPassiveSkillBase
	{
		public EnemyPassiveSkillBase(Enemy enemy, EnemySkillData skillData, int skillIndex)
		{
			m_enemy = enemy;
			m_enemyIndex = EnemyManager.I.FindEnemyIndex(m_enemy);
			m_skillData = skillData;
			m_skillIndex = skillIndex;
		}

		public Enemy Parent { get { return m_enemy; } }
		public int EnemyIndex { get { return m_enemyIndex; } }
		public int SkillIndex { get { return m_skillIndex; } }

        public abstract EnemyPassiveManager.PassiveType Type { get; }
        public abstract bool IsUse (EnemyPassiveManager.ActionTiming actionTiming, bool isResume);

        public virtual void Update(){}
        public virtual void Resume(){}
        public abstract IEnumerator Run();

        protected Enemy m_enemy;
		protected int m_enemyIndex;
		protected EnemySkillData m_skillData;
		protected int m_skillIndex;
	}

	/// <summary>
	/// Base for active enemy skills: it holds the caster and the skill arguments, and subclasses
	/// run the effect as a coroutine.
	/// </summary>
	private abstract class EnemySKillBase
	{
		public EnemySKillBase(Enemy enemy, SkillArgs args)
		{
			m_enemy = enemy;
			m_skillArgs = args;
		}

		protected Enemy m_enemy;
		protected SkillArgs m_skillArgs;

		public abstract IEnumerator Run();
	}

	private partial class EnemySkill_AbsoluteDefense : EnemySKillBase
	{
		public EnemySkill_AbsoluteDefense(Enemy enemy, SkillArgs args)
			: base(enemy, args)
		{
		}
	}
}
