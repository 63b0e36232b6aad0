/*
 * Turns incoming hits on an enemy into Damage records, applies the enemy's defensive buffs,
 * updates HP and death, spawns floating damage numbers and queues counterattacks. AddDamage is the
 * central path, and the wrapper methods around it set m_isSSNonAttrAttack before the call, clear
 * it after, and add the returned value to contractDamage. FixDamageWithBuff computes a comparable
 * buff-adjusted value and returns it without recording a Damage. Recorded hits go to _damageList
 * and counters go to counterTargets, with counteredCard shared across calls so that one card is
 * not countered twice by the later counter kinds.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public partial class Enemy : Character {

	// 被ダメ演出設定
	protected void SetupDamageFont(Damage _damage, bool toLeftPosition) {
		// gc can be null and is checked before each use below; gm is used without a check.
		GameManager gm = EL_Singleton<GameManager>.I;
		EX2D_GUIController gc = EL_Singleton<EX2D_GUIController>.I;

		int damageVal = _damage.val;
		int damageAttr = _damage.attr;
		float scale = 1f;
		// An attr of -1 on either side skips the matchup table, so the scale stays 1. Otherwise an
		// AISHOU entry of exactly 1.5 enlarges the font and exactly 0.5 shrinks it to 0.75; any
		// other entry leaves 1.
		if (damageAttr != -1 && param.attr != -1 ) {
			if (Consts.AISHOU[damageAttr, param.attr] == 1.5f) {
				// ダメージ倍
				scale = LONG_DIALOG_DESTROY_TIME;
			}
			else if (Consts.AISHOU[damageAttr, param.attr] == 0.5f) {
				// ダメージ半減
				scale = 0.75f;
			}
		}
			
		// Each call makes a new font object and parents it to EnemyCard, which lets OnDie find it
		// later among EnemyCard's children.
		GameObject obj = (GameObject)Instantiate(
			Resources.Load("Prefabs/Battle/Effect/DamageFont")
		);
		DamageFont font = obj.GetComponent<DamageFont>();
		obj.transform.parent = EnemyCard.transform;
		if (_damage.isSpecificHitPos) {
			// ヒットエフェクト上に座標指定がある時に利用
			obj.transform.localPosition = _damage.hitPosition;
		}
		else if (toLeftPosition ) {
			// y is random within ±0.2 so that several hits in a row do not draw exactly on top of
			// each other.
			obj.transform.localPosition = new Vector3(-0.8f, UnityEngine.Random.Range(-0.2f, 0.2f), -0.2f);
		} else {
			// The x side comes from isDamageFontRight, which is flipped after placement, so
			// default-placed hits alternate between -0.2 and 0.2. The miss-attack case below then
			// overrides the position in world space rather than local space.
			obj.transform.localPosition = new Vector3(isDamageFontRight ? -0.2f : 0.2f, UnityEngine.Random.Range(-0.2f, 0.2f), -0.2f);
			if (_damage.card != null && _damage.card.HasGambleCritical() && _damage.isMissAttack) {
				// 爆運バーストの場合に表示される「目つむりイラスト 攻撃しない時」　を表示する
				obj.transform.position = _damage.missAttackPos;
			}
		}


		// In these battle modes the font is detached from EnemyCard while keeping its world
		// position, so OnDie's child scan will not find it. The scale is then multiplied by 0.7
		// for a fixed hit position and by 1.3 otherwise.
		if (gm.IsDefender() || gm.IsSingle3dBattle()) {
			Vector3 pos = obj.transform.position;
			obj.transform.parent = null;
			obj.transform.position = pos;
			if (_damage.isSpecificHitPos) {
				scale *= 0.7f;
			} else {
				scale *= 1.3f;
			}
		}

		// This toggles on every call, even when the left or fixed-hit branch placed the font.
		isDamageFontRight = !isDamageFontRight;
		
		// Scales by the ratio of the current to the default orthographic size. For example, 6.4 /
		// 3.2 doubles the font, and 3.2 / 6.4 halves it.
		if(gc!= null)
		{
			// 解像度によるスケーリング調整
			scale *= gc.GUICamera.orthographicSize / gc.GetDefaultOrthographicSize();
		}

		// The target size is kept on the DamageFont component and not on the transform.
		font.scale = new Vector3( scale, scale, scale);
		//アニメーションする為変更
		obj.transform.localScale = Vector3.zero;
		
		obj.transform.rotation = Quaternion.identity;

		// The world position is projected to the screen through a 3D camera and then, below, back
		// into world space through a UI camera, so the font drawn by the UI camera sits over the
		// enemy. Of the legend and external cameras, the last non-null one checked wins.
		Vector3 screenPoint = gm.BattleCamera.WorldToScreenPoint(obj.transform.position);
		
		// 伝説のSSダメージ調整
		if (_damage.card != null && _damage.card.param.rarity == 11 && _damage.card.param.IsAdSSActiveFlag 
			&& EL_Singleton<DeckManager>.I.GetLegendCamera() != null) {
			screenPoint = EL_Singleton<DeckManager>.I.GetLegendCamera().GetComponent<Camera>().WorldToScreenPoint(obj.transform.position);
		}
		Camera externalCamera = EL_Singleton<DeckManager>.I.ExternalCamera;
		if (externalCamera != null)
		{
			screenPoint = externalCamera.WorldToScreenPoint(obj.transform.position);
		}

		obj.transform.position = gm.UICamera.ScreenToWorldPoint( screenPoint );
		
		// 伝説2体SSでダメージポジションズレる問題対応
		Camera externalUiCamera = EL_Singleton<DeckManager>.I.ExternalUICamera;
		// When an external UI camera exists, its result replaces the UICamera result. The layer is
		// changed so that this camera is the one that renders the font.
		if( externalUiCamera != null )
		{
			obj.transform.position =  externalUiCamera.ScreenToWorldPoint( screenPoint );
			
			// 表示 Layer も変更する
			Utils.SetLayerChildren( obj, Consts.LAYNER_NAME_EXTERNAL_UI_CAERA );
		}
		
		// ボスウェーブはGUI-Cameraで表示
		if ( gm.IsDefender() || gm.IsSingle3dBattle() ) {
			// The z shift of 40 applies after every camera conversion, in the same modes that
			// detached the font above.
			obj.transform.position = obj.transform.position + new Vector3(0f,0f,40f);
		}

		// ギャンブルクリティカル時はイラストを表示する
		if (_damage.card != null && _damage.card.HasGambleCritical() && _damage.isMissAttack)
		{
			// A miss attack shows text and its own colour instead of a number.
			font.SetupMissAttackColor();
			font.SetMissAttackText();

			if (gc != null) {
				font.FitScreen(gc.GUICamera);
			}
		}
		else
		{
			// A negative value comes from absorption in AddDamage and is passed as a flag to the
			// colour setup. Only the absolute value is shown, so -120 displays as 120.
			font.SetupColor(damageAttr, (damageVal < 0));
			font.SetNumber(System.Math.Abs(damageVal));

			if (gc != null) {
				font.FitScreen(gc.GUICamera);
			}
		}
	}

	/// <summary>
	/// Applies an already computed Damage to HP; damage.val can be negative, which heals.
	/// </summary>
	protected virtual void UpdateHP(Damage damage) {
        GameManager gm = EL_Singleton<GameManager>.I;
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            // The total is clamped to the HP left before the hit, so overkill and heals do not
            // inflate it. With 50 HP and an 80 damage hit, 50 is added; with a -30 heal, 0 is
            // added.
            gm.defenderTotalDamageNum += Mathf.Clamp(damage.val, 0, param.currentHp);
        }
		int prevHp = param.currentHp;
		param.currentHp -= damage.val;
		// The cap at param.hp matters for negative (absorbed) values that heal past the maximum.
		param.currentHp = System.Math.Min(param.currentHp, param.hp);
        contractDamage -= damage.val;

		// Fires only when HP goes from positive to below zero. Landing on exactly 0, or hitting an
		// enemy already at 0 or below, sends no event.
		if (param.currentHp < 0 && prevHp > 0) {
			// ぴったり倒した時やバリアで死んだときは ov_kill しない
			EventData eventData = new EventData(EventData.Pattern.OverKill, this);
			EL_Singleton<QuestManager>.GetInstance().NotifyObserver(eventData);
		}
		
		if (param.currentHp <= 0) {
			// 特殊スキルで倒した回数取得用
			if (prevHp > 0 && damage.card != null && damage.isSpecialSkill) {
				// The prevHp > 0 guard means a hit on an already dead enemy never adds to the
				// special-skill kill count.
				damage.card.AddKillCountBySS();
			}
			// Negative HP is normalised to 0 here. When the QuestManager state equals 17 it is
			// held at 1 instead, so the enemy stays alive.
			param.currentHp = 0;
			if (EL_Singleton<QuestManager>.GetInstance().state == 17) {
				// 特定クエスト専用処理
				param.currentHp = 1;	
			}
		}

		// The gauge is redrawn only after HP has been clamped.
		UpdateHpGauge();
	}

	//敵撃破時のエフェクト
	private void CreateResidualEffect(int attr)
	{
		//無属性死亡エフェクト再生
		if(attr == -99999 || attr == -1)return;
		
		// attr is used directly as an index into these names; the early return above filters out
		// -1 and -99999.
		string[] attrName = {"Fire","Water","Thunder"};
		GameObject effectObj = (GameObject)Instantiate(
			Resources.Load("Prefabs/Battle/Effect/SkillOk" + attrName[attr])
		);
		
		// With no parent, localPosition equals world position, so the effect spawns at the enemy.
		effectObj.transform.localPosition = transform.position;
		effectObj.transform.localScale = new Vector3(0.05f,0.05f,0.05f);
		effectObj.GetComponent<MeshRenderer>().materials[0].shader = Shader.Find("ex2D/Alpha Blended Font Add");
		effectObj.GetComponent<MeshRenderer>().materials[0].color = Color.black;
		// Over 0.3 seconds the effect fades to transparent black and grows from 0.05 to 0.08.
		iTween.ColorTo( effectObj, iTween.Hash("color",new Color(0f,0f,0f,0f), "time",0.3f));
		iTween.ScaleTo( effectObj, iTween.Hash("scale",new Vector3(0.08f,0.08f,0.08f), "time",0.3f));
	}

	public void SetIdle() {
		SetState(State.Idle);
	}

	/// <summary>
	/// Kills the enemy at once. Clearing IsHittingSkill first keeps OnDie from bailing out early,
	/// and isPlayEffect false marks the death as a death-warrant or predation kill.
	/// </summary>
	public void ForceDie(bool isPlayEffect) {
		param.currentHp = 0;
		IsHittingSkill = false;
		m_isDeadByDeathWarrant = !isPlayEffect;
		m_isDeadByPredation    = !isPlayEffect;
		OnDie();
		// This runs after OnDie, so it overrides the 0.5 that OnDie sets at its end.
		_counter = 0;
	}

	public void OnDie() {
		// When an after-death AI exists, the enemy never enters Dead here. It either switches to
		// death-after mode and idles, or it returns unchanged when that AI cannot run.
		if (IsExistDeathAfterAI()) {
			// アナザー技
			if (ai.IsEnableInvokeDeathAfterAI(true)) {
				ai.IsDeathAfterActionMode = true;
				SetState(State.Idle);
			}
			return;
		} else if (IsHittingSkill) {
			// A skill still hitting defers death, and this method must be called again later for
			// the kill to happen.
			return;
		}

		// Everything after this runs once the enemy is confirmed dead: buffs are removed, the
		// angry gauge is reset and queued actions are cleared.
		SetState(State.Dead);
		// the quest's events and the cards' kill-triggered awake skills hear of the kill
		EL_Singleton<QuestManager>.GetInstance().NotifyObserver(new EventData(EventData.Pattern.KillEnemy, this));

		DestroyBuffs();
		if (ai != null) {
			ai.SetAngryMode(false);
            SetGaugeSprite(GetHpGaugeObject().GetComponent<exSprite>(), HP_GAUGE_NO.GREEN);
        }
		_actionList.Clear();
		if (EnemyCard != null) {
			// EnemyCardの子オブジェクトの被ダメージフォントを削除する
			foreach(Transform t in EnemyCard.transform)
			{
				// Only fonts still parented to EnemyCard are removed, with a 5 second delay.
				// Detached fonts from the defender modes are not touched.
				if(t.GetComponent<DamageFont>()!=null)
					Destroy(t.gameObject, 5f);
			}

			iTween.Stop(EnemyCard, "color");
		}
		// _counter is set to 0.5 once the treasure contract has been registered.
		EL_Singleton<EnemyManager>.GetInstance().SetTreasureContract(this);
		_counter = 0.5f;
	}

	/// <summary>
	/// 無属性の特攻攻撃として、バフを考慮したダメージを計算する
	/// </summary>
	public int FixDamageWithBuffForNonAttrAttack(int damageBase, int damageAttr, bool isCritical, Card.DamageUpParam damageUpParam, bool isSimulate = false) {
		int ret = 0;
		// 特攻呼びだしのattr -1かどうかを判定するフラグ
		m_isSSNonAttrAttack = true;
		// The flag is read by the buff attribute checks inside FixDamageWithBuff, so it must be
		// set before the call and cleared after.
		ret = FixDamageWithBuff( damageBase, damageAttr, isCritical, damageUpParam, isSimulate );
		
		// 特攻攻撃 フラグをOFF 操作
		m_isSSNonAttrAttack = false;
		
		return ret;
	}

	/// <summary>
	/// 敵にかかっているバフ(ガード、弱体、吸収、バリアなど)を考慮したダメージを計算する
	/// </summary>
	public int FixDamageWithBuff(int damageBase, int damageAttr, bool isCritical, Card.DamageUpParam damageUpParam, bool isSimulate = false) {
		int result = damageBase;

		// ガード率の合計を0から100の範囲に収める
        int rate = 0;
		// The order of steps is: flat guard, then percentage guards, then the attacker's
		// damage-up, then weaken, then absorb, then barriers. For example, with 1000 base, a 30%
		// guard and 20% from the increase guard, the rate is 50 and the result 500. A 20% up plus
		// 10 gives 610, and a 10% weaken plus 5 gives 676.
		Buff guard = GetBuff(BuffType.Guard);
		if (guard != null && Utils.IsValidAttrForBuff(damageAttr, guard, m_isSSNonAttrAttack)) {
			// A valueType of 2 subtracts a flat amount before any rate applies; any other
			// valueType adds to the rate.
			if (guard.valueType == 2) {
				result -= guard.value;
			} else {
				rate += guard.value;
			}
		} 
		
		Buff attrIGuard = GetBuff(BuffType.AttrIncreaseGuard);
		if (attrIGuard != null && Utils.IsValidAttrForBuff(damageAttr, attrIGuard, m_isSSNonAttrAttack)) {
			// This uses the simulated attack count, while AddDamage uses
			// param.increaseGuardAttackCount.
			rate += GetIncreaseGuardValue(attrIGuard, param.simulateIncreaseGuardAttackCount);
		}

        // The rate is clamped to between 0 and kSpecialSkillEffect_M_to_L_BorderValue before it is
        // applied.
        rate = Mathf.Clamp(rate, 0, kSpecialSkillEffect_M_to_L_BorderValue);
        result -= (int)(result * rate / 100f);

		// A null damageUpParam skips the attacker's increase entirely.
		if (damageUpParam != null) {
			// 攻撃側の属性攻撃力増加計算
			result = (int)(result * (1f + damageUpParam.damageUpRate / 100f)) + damageUpParam.damageUpValue;
		}

		// 弱体効果の計算
		// 割合弱体
		int attrWeakenRatio = 0;
		// 数値弱体
		int attrWeakenInt = 0;
		CalcAttrWeakenRatio(damageAttr, out attrWeakenRatio, out attrWeakenInt);
		result += (int)(result * (attrWeakenRatio / 100f));
		result += attrWeakenInt;

		// スキルの属性吸収は吸われた様にする
		Buff buffAttrAbsorb = GetBuff(BuffType.AttrAbsorption);
		// Absorb returns a negative value at once and skips absolute defense and every barrier. A
		// flat absorb of 300 gives -300, and a 50% absorb on 400 gives -200.
		if (buffAttrAbsorb != null && (buffAttrAbsorb.attr & Utils.ConvertAttrIndexToBit(damageAttr)) != 0) {
			if (buffAttrAbsorb.valueType == 2) {
				result = -buffAttrAbsorb.value;
			} else {
				result = -(int)((float)result * buffAttrAbsorb.value / 100f);
			}
			return result;
		}
		
		// The value before absolute defense is kept so that the layer and accumulate barriers can
		// start again from the real damage.
		int resultInit = result;
		
		bool isOverridedByAbsoluteDefense = false;
		// 絶対死守状態であった場合、ダメージは強制的に1になる
		// クリティカル時、絶対死守バースト解禁時は絶対死守状態を解除する
		if (!isCritical && IsAbsoluteDefense()) {
			// A non-critical hit on an absolute-defense enemy drops to 1, which the barriers below
			// then receive as their input.
			result = 1;
			isOverridedByAbsoluteDefense = true;
		}
		
		Buff barrier = GetBuff(BuffType.DamageBlock);
		bool isBlockedByNormalBarrier = false;
		// The normal barrier blocks only hits at or below its value. A barrier of 500 stops a 500
		// hit but lets 501 through.
		if (barrier != null && Utils.IsValidAttrForBuff(damageAttr, barrier, m_isSSNonAttrAttack) && result <= barrier.value) {
			result = 0;
			isBlockedByNormalBarrier = true;
		}
		
        Buff buffAbsoluteLayerBarrier = GetBuff(BuffType.AbsoluteLayerBlock);
        bool isBlockedByAbsoluteLayerBarrier = false;
		if (buffAbsoluteLayerBarrier != null && Utils.IsValidAttrForBuff(damageAttr, buffAbsoluteLayerBarrier, m_isSSNonAttrAttack)) {
			// 通常バリアと絶対層バリアは無効化される優先度が異なる
			// そのため、通常バリアでダメージが無ければ絶対層バリアもダメージが無い様にする
			result = resultInit;
			// The layer barrier starts from resultInit, which discards the absolute-defense 1, but
			// the flag is passed on so the estimate can still take it into account.
			if (isBlockedByNormalBarrier) {
				result = 0;
			} else {
				isBlockedByAbsoluteLayerBarrier = true;
			}
			result = EstimateAbsoluteLayerBlockDamage(result, isOverridedByAbsoluteDefense, isSimulate);
        }
        
		Buff buffAccumulateBarrier = GetBuff(BuffType.AccumulateDamageBlock);
		if (buffAccumulateBarrier != null && Utils.IsValidAttrForBuff(damageAttr, buffAccumulateBarrier, m_isSSNonAttrAttack)) {
			// 通常バリアと総ダメージバリアは無効化される優先度が異なる
			// そのため、通常バリアでダメージが無ければ総ダメージバリアもダメージが無い様にする
			result = resultInit;
			// A hit already blocked by either earlier barrier reaches the accumulate estimate as
			// 0.
			if (isBlockedByNormalBarrier || isBlockedByAbsoluteLayerBarrier) {
				result = 0;
			}
			// The all-enemies variant is used only when the buff asks for it and the EnemyManager
			// singleton is valid.
			if (buffAccumulateBarrier.isAllBarrier && EL_Singleton<EnemyManager>.IsValid()) {
				result = EstimateBarrierDamage(result, true,  isOverridedByAbsoluteDefense, isSimulate);
			} else {
				result = EstimateBarrierDamage(result, false, isOverridedByAbsoluteDefense, isSimulate);
			}
		}

		return result;
	}

	/// <summary>
	/// 追加ダメージ計算（各エネミー固有）
	/// </summary>
	public Damage AddDamage(AddDamageParam _param) {
		// Arguments are positional here: _param.isIgnoreGuard fills the isIgnoreCalcBuff slot, and
		// miss-attack, guard-ignore and absolute-defense-ignore are all off.
		bool isExAwakeSupporter = _param.isExAwakeSupporter;
        return AddDamage(_param.card, _param.damageVal, _param.damageAttr, _param.attackType, _param.isSkill,
			_param.skillType, _param.isCritical, _param.damageUpRate, _param.damageUpValue, _param.isIgnoreGuard, _param.isBuffDamage, false, new Vector3(), false, false, isExAwakeSupporter);
	}
	public Damage AddDamageWithContractDamage(Card card, int damageVal, int damageAttr, Card.AttackType attackType, bool isSkill, int skillType = -1, bool isCritical = false, int buffDamageUpRate = 0, int buffDamageUpParam = 0, bool isIgnoreGuard = false, bool isBuffDamage = false) {
		Damage damage = null;
		// The non-attribute route drops isSkill, skillType, critical and the damage-up arguments.
		if (skillType == (int) SkillData.Type.NonAttrAttack) {
			damage = AddSSNonAttrAttackDamage(card, damageVal, damageAttr, attackType);
		} else{
			damage = AddDamage(card, damageVal, damageAttr, attackType, isSkill, skillType, isCritical, buffDamageUpRate, buffDamageUpParam, isIgnoreGuard, isBuffDamage);
		}
        if (damage != null) {
            // The net recorded value is added, so an absorbed hit lowers contractDamage.
            contractDamage += damage.val;
        }
		return damage;
	}

	
	
	/// <summary>
	/// 属性無し特攻ダメージ計算（特攻敵のシールド判定なし）
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="damageVal">Damage value.</param>
	/// <param name="damageAttr">Damage attr.</param>
	/// <param name="attackType">Attack type.</param>
	/// <param name="isAddContractDamage">契約ダメージを足すフラグ 完凸条件用.</param>
	public Damage AddSSNonAttrAttackDamage(Card card, int damageVal, int damageAttr, Card.AttackType attackType, bool isAddContractDamage = false) {
		//特攻属性無し攻撃呼びだしのattr -1かどうかを判定するフラグ
		m_isSSNonAttrAttack = true;
		// isSkill true ensures the buff calculation runs, and skillType -1 keeps this hit out of
		// the turn skill lists.
		Damage damage = AddDamage(card, damageVal, damageAttr, attackType, true, -1);
		m_isSSNonAttrAttack = false;
		if (damage != null) {
			if (isAddContractDamage) {
				this.contractDamage += damage.val;
			}
		}
		return damage;
	}

	/// <summary>
	/// 絆技合体スキルにかかわる、ダメージ追加処理。
	/// 通常の攻撃では発動しない、敵シールド無効化のフラグや、絶対防御無効化フラグなどは、
	/// 引数により発動できる。
	/// 絆技合体スキルのみに適用を行うため、各フラグはAddDamageに渡らないよう変更。
	/// </summary>
	/// <param name="damageVal">Damage value.</param>
	/// <param name="damageAttr">Damage attr.</param>
	public Damage AddDamageByExAwakeSupporter(int damageVal, int damageAttr, bool needDamageEffect = true,  bool isGuardIgnore = false, bool needDamageFont = true, bool isAbsoluteDefenseIgnore = false, bool needAddContractDamage = true) {
		
		// ダメージ計算が、一致バリアを考慮しないようにする。
		if (damageAttr == -1) {
			// The flag is set only for attr -1, and it is cleared again under the same condition
			// after the call.
			m_isSSNonAttrAttack = true;
		}

		// The base value is recalculated from the enemy's own attribute with a 1.0 multiplier
		// before any buffs are applied.
		int calcedDamageVal = Utils.CalculateSSDamageIgnoreCombo(damageVal, 0, damageAttr, this.param.attr,  1.0f, SkillData.Type.Attack);

		Damage damage;
		// A null card means damage-up comes from the zero arguments, and the counter section of
		// AddDamage is skipped.
		damage = AddDamage(null, calcedDamageVal, damageAttr, Card.AttackType.Single, 
			false, -1, false, 0, 0, false, false, false, new Vector3(), isGuardIgnore, isAbsoluteDefenseIgnore, true
		);

		// ダメージ計算後、一致バリア考慮を元に戻す
		if (damageAttr == -1) {
			m_isSSNonAttrAttack = false;
		}

		if (damage != null) {
			if (needAddContractDamage) {
				this.contractDamage += damage.val;
			}

			// The hit is committed only when a Damage came back, using the effect and font flags
			// given by the caller.
			CommitDamage(needDamageEffect, needDamageFont);
		}
		return damage;
	}

	/// <summary>
	/// Builds a Damage, reduces it with the enemy's buffs, records it in _damageList and queues
	/// counters. The counters use the raw damageVal, not the reduced value.
	/// </summary>
	public Damage AddDamage( Card card, int damageVal, int damageAttr, Card.AttackType attackType, bool isSkill, int skillType = -1, bool isCritical = false, int buffDamageUpRate = 0, int buffDamageUpParam = 0, bool isIgnoreCalcBuff = false, bool isBuffDamage = false, bool isMissAttack = false, Vector3 missAttackPos = new Vector3(), bool isGuardIgnore = false, bool isAbsoluteDefenseIgnore = false, bool isExAwakeSupporter = false) {
		Damage damage = new Damage();
		damage.card              = card;
		damage.attr              = damageAttr;
		damage.val               = damageVal;
		damage.specialSkillType  = skillType;
		damage.isBuffDamage      = isBuffDamage;
		damage.isMissAttack      = isMissAttack;
		damage.missAttackPos     = missAttackPos;
		damage.isExAwakeSupporter   = isExAwakeSupporter;
		
		// Skills with a negative skillType are not added to either turn list.
		if (isSkill && skillType >= 0) {
			m_turnUsedSkillList.Add(skillType);
			// スキル使用時 対応の 1発のみの判定用
			m_turnUsedSkillListOneShot.Add(skillType);
		}
			

		// デバフ関係の呼び出しはSkillBase内で行う
		if ( isSkill || !isIgnoreCalcBuff ) {
			// When the enemy is already dead, no buff applies, and damage.val stays the raw value.
			if( !IsDead() )
			{
				int rate = 0;
				Buff guard = GetBuff(BuffType.Guard);
				// Unlike FixDamageWithBuff, only valueType 1 (rate) and 2 (flat) take effect here,
				// and isGuardIgnore skips guard and every barrier.
				if (guard != null && !isGuardIgnore && Utils.IsValidAttrForBuff(damage.attr, guard, m_isSSNonAttrAttack)) {
					if (guard.valueType == 1) {
						rate += guard.value;
					} else if (guard.valueType == 2) {
						damage.val -= guard.value;
					}
				} 
				
				Buff attrIGuard = GetBuff(BuffType.AttrIncreaseGuard);
				if (attrIGuard != null && !isGuardIgnore && Utils.IsValidAttrForBuff(damage.attr, attrIGuard, m_isSSNonAttrAttack)) {
					int value = GetIncreaseGuardValue(attrIGuard, param.increaseGuardAttackCount);
					rate += value;
				}
				
                // The rate is clamped and then cut from the value. For example, 1000 at a rate of
                // 25 becomes 750.
                rate = Mathf.Clamp(rate, 0, kSpecialSkillEffect_M_to_L_BorderValue);
                int rateValue = (int)(damage.val * rate / 100f);
                damage.val -= rateValue;

                // -1 means no barrier or absolute defense has decided the result. Any value of 0
                // or more replaces damage.val at the end unless absorb applies.
                int barrierDamage = -1;
                
				// バーストスキルは特殊スキル傘下なので、
				// SkillData.cs の Init() の SetBuffToChara 起動時
				// バフオーバライドチェックで弾かれ、状態異常の効果が上書きされてしまうため、
				// 起動条件からバーストスキルを除外
				if (skillType != (int) SkillData.Type.BurstAttack) {
					// 攻撃側の属性攻撃力増加計算
					int cardDamageUpRate  = 0;
					int cardDamageUpValue = 0;
					// A card supplies its own damage-up, and the passed buff values are used only
					// without one. For example, 750 with 20% and +30 gives 930.
					if (card != null) {
						card.CalcDamageUpParam(ref cardDamageUpRate, ref cardDamageUpValue);
					} else {
						cardDamageUpRate  = buffDamageUpRate;
						cardDamageUpValue = buffDamageUpParam;
					}
					int cardDamageUpAddRate = (int) (damage.val * (cardDamageUpRate / 100f));
					damage.val = damage.val + cardDamageUpAddRate + cardDamageUpValue;

					// 特定bad_status,地雷等何かのせいで無効化されないように強制
					if(!isAbsoluteDefenseIgnore)
					{
						// 弱体効果の計算
						// 割合弱体
						int attrWeakenRatio = 0;
						// 数値弱体
						int attrWeakenInt = 0;
						// isAbsoluteDefenseIgnore also skips weaken, so a support hit keeps its
						// value unchanged by weaken.
						CalcAttrWeakenRatio(damage.attr, out attrWeakenRatio, out attrWeakenInt);
						int attrWeakenRatioDamage = (int)(damage.val * (attrWeakenRatio / 100f));
						damage.val += attrWeakenRatioDamage;
						damage.val += attrWeakenInt;
					}

					// クリティカル時、絶対死守バースト解禁時は絶対死守状態を解除する
					// 強制的に無効化しているものはスルー
					if (!isCritical && !isAbsoluteDefenseIgnore && IsAbsoluteDefense()) {
						// The 1 holds only if no barrier below overwrites barrierDamage.
						barrierDamage = 1;
					}
					
                    Buff buffBarrier = GetBuff(BuffType.DamageBlock);
                    bool isBlockedByNormalBarrier = false;
                    // The normal barrier blocks only when the hit is at or below its value, and
                    // then forces barrierDamage to 0.
                    if (buffBarrier != null && !isGuardIgnore && Utils.IsValidAttrForBuff(damage.attr, buffBarrier, m_isSSNonAttrAttack) && damage.val <= buffBarrier.value) {
                        barrierDamage = 0;
						isBlockedByNormalBarrier = true;
                    }		
					
                    Buff buffAbsoluteLayerBarrier = GetBuff(BuffType.AbsoluteLayerBlock);
                    bool isBlockedByAbsoluteLayerBarrier = false;
					// The layer barrier resets barrierDamage to the full value, which drops the
					// absolute-defense 1. While layers remain, it consumes one layer per blocked
					// hit and records the previous count. With no layers left, the full value
					// passes through.
					if (buffAbsoluteLayerBarrier != null && !isGuardIgnore && Utils.IsValidAttrForBuff(damage.attr, buffAbsoluteLayerBarrier, m_isSSNonAttrAttack)) {
						// 通常バリアと絶対層バリアは無効化される優先度が異なる
						// そのため、通常バリアでダメージが無ければ絶対層バリアもダメージが無い様にする
						barrierDamage = damage.val;
						if (isBlockedByNormalBarrier) {
							barrierDamage = 0;
						}
						if (HasAttrAbsorbBuff(damageAttr)) {
							// 吸収状態であるなら、層バリアをダメージ計算上に計上できない。
							// 通常バリア範囲内に、ブロック範囲があるとき、こちらの層バリアでダメージが変更されると、
							// お互いのバリアで瞬間ダメージを受け続けるめに、ブロックしない。
						} else {
							if (barrierDamage > 0) {
								if( AbsoluteLayerBlockValue > 0 )
								{	
									// The count before this hit is stored in
									// PreAbsoluteLayerBlockValue.
									PreAbsoluteLayerBlockValue = AbsoluteLayerBlockValue;
	                                // 絶対層バリアが存在するなら、ブロック数を減らし計算後のブロック値を無効化する。
	                                AbsoluteLayerBlockValue--;
									isBlockedByAbsoluteLayerBarrier = true;
									barrierDamage = 0;
								}
							}
						}
					}
					
					Buff buffAccumulateBarrier = GetBuff(BuffType.AccumulateDamageBlock);
					if (buffAccumulateBarrier != null && !isGuardIgnore && Utils.IsValidAttrForBuff(damage.attr, buffAccumulateBarrier, m_isSSNonAttrAttack)) {
						// 通常バリアと総ダメージバリアは無効化される優先度が異なる
						// そのため、通常バリアでダメージが無ければ総ダメージバリアもダメージが無い様にする
						barrierDamage = damage.val;
						// The accumulate barrier again starts from the full value. While
						// BarrierValue is positive, the hit is subtracted from it and this hit
						// deals 0. For example, a pool of 500 and a hit of 200 leaves 300.
						if (isBlockedByNormalBarrier || isBlockedByAbsoluteLayerBarrier) {
							barrierDamage = 0;
						}
						if (HasAttrAbsorbBuff(damageAttr)) {
							// 吸収状態であるなら、層バリアをダメージ計算上に計上できない。
							// 通常バリア範囲内に、ブロック範囲があるとき、こちらの層バリアでダメージが変更されると、
							// お互いのバリアで瞬間ダメージを受け続けるめに、ブロックしない。
						} else {
							if (BarrierValue > 0) {
		                        BarrierValue -= barrierDamage;
		                        barrierDamage = 0;
							}
						}
					}
					

					// 攻撃受けた時に属性増加を減らす処理
					if (attrIGuard != null && barrierDamage != 0) {
						// The increase-guard attack count advances unless a barrier fully blocked
						// the hit (barrierDamage exactly 0).
						UpdateAttrIncreaseAttackCount(damage.val, damage.attr, attrIGuard, false);
					}
				}

	            // The value is floored at 0 first, so a large flat guard cannot turn into healing.
	            damage.val = Mathf.Max(0, damage.val);

				// 吸収は他のダメージ処理を無視
				Buff buffAttrAbsorb = GetBuff(BuffType.AttrAbsorption);
				// Absorb replaces every result, barriers included, unless isGuardIgnore is set.
				// The negative value later heals in UpdateHP.
				if (buffAttrAbsorb != null && (buffAttrAbsorb.attr & Utils.ConvertAttrIndexToBit(damageAttr)) != 0 && !isGuardIgnore) {
					if (buffAttrAbsorb.valueType == 2) {
						damage.val = -buffAttrAbsorb.value;
					} else {
						damage.val = -(int)((float)damage.val * (float)buffAttrAbsorb.value / 100f);
					}
				}
				else if(barrierDamage >= 0) {
					// Otherwise a decided barrier or absolute-defense value replaces the reduced
					// damage.
					damage.val = Mathf.Max(0, barrierDamage);
				}
			}
		}

		// Every hit is recorded, including hits on dead enemies and hits that were fully blocked.
		_damageList.Add(damage);
		// The damage voice plays once while m_isNeedDamageVoice is set, and a miss attack neither
		// plays it nor clears it.
		if (m_isNeedDamageVoice && !damage.isMissAttack) {
			m_isNeedDamageVoice = false;
			Speak(CardVoiceConsts.Kind.E_DAMAGE, false);
		}
		
        // Counters are queued only for non-reflected hits from a card.
        if (attackType != Card.AttackType.Reflection && card != null) {
			int swType = card.GetSpSkillThroughType();
			// 攻撃カウンター
			Buff buffAttackCounter = GetBuff(BuffType.AttackCounterMulti);
			// AttackCounterMulti does not check counteredCard, but it adds the card, so the later
			// counter kinds skip that card. For example, a raw 1000 with a 50% value counters for
			// 1500, and a valueType of 2 replaces the damage with the buff value.
			if (!isSkill && buffAttackCounter != null && IsAlive(damage.val) && !damage.isMissAttack) {
				int counterDamage = damageVal;
				if (buffAttackCounter.valueType == 1) {
					counterDamage += (int)(counterDamage * (buffAttackCounter.value / 100f));
				}
				else if (buffAttackCounter.valueType == 2) {
					counterDamage  = buffAttackCounter.value;
				}
				var counterParam  = new CounterAttackParams();
				counterParam.target = card;
				counterParam.damage = counterDamage;
				counterParam.type   = CounterType.AttackMulti;
				counterTargets.Add( counterParam );
				counteredCard.Add(card);
			}
			Buff buffHalfAttackCounter = GetBuff(BuffType.AttackCounter);
			if (!isSkill && buffHalfAttackCounter != null && IsAlive(damage.val) && !counteredCard.Contains(card)) {
				int counterDamage = damageVal;
				if (buffHalfAttackCounter.valueType == 1) {
					counterDamage += (int)(counterDamage * (buffHalfAttackCounter.value / 100f));
				}
				else if (buffHalfAttackCounter.valueType == 2) {
					counterDamage  = buffHalfAttackCounter.value;
				}
				var counterParam  = new CounterAttackParams();
				counterParam.target = card;
				counterParam.damage = counterDamage;
				counterParam.type   = CounterType.Attack;
				counterTargets.Add( counterParam );
				counteredCard.Add(card);
			}
			
			// スキルカウンター
			Buff buffSkillCounter = GetBuff(BuffType.SkillCounter);
			// Skill counters are blocked when the card's through type is 1.
			if (isSkill && buffSkillCounter != null && IsAlive(damage.val) && !counteredCard.Contains(card)) 
            {
				if (swType != 1) {	// SpSkillObj.ThroughType.NORECEIVE_DAMAGE_IMPACT
					int counterDamage = damageVal;
					if (buffSkillCounter.valueType == 1) {
						counterDamage += (int)(counterDamage * (buffSkillCounter.value / 100f));
					}
					else if (buffSkillCounter.valueType == 2) {
						counterDamage  = buffSkillCounter.value;
					}
					int no = 0;
					foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
						if (enemy == this) { break; }
						no++;
					}
					var counterParam  = new CounterAttackParams();
					counterParam.target = card;
					counterParam.damage = counterDamage;
					counterParam.type   = CounterType.Skill;
					counterTargets.Add( counterParam );
					// 新防衛も key==card で格納
					counteredCard.Add(card);

					// 新防衛の包囲時の処理は保持させる
					GameManager gm = EL_Singleton<GameManager>.I;
					if (gm.IsDefender() || gm.IsSingle3dBattle()) {
						// In these modes value2 - 1 extra random cards are also hit for the same
						// damage, and nothing extra is added when that count is 0 or less.
						int targetNum  = buffSkillCounter.value2 - 1;
						// 無限ループを避けるためにつっこんどく
						if (targetNum > 0) {
							Card[] targetCards = EL_Singleton<DeckManager>.I.RandomPickupTargetList(targetNum, card);
							if (targetCards != null && targetCards.Length > 0) {
								foreach (var targetCard in targetCards) {
									counterParam  = new CounterAttackParams();
									counterParam.target = targetCard;
									counterParam.damage = counterDamage;
									counterParam.type   = CounterType.Skill;
									counterTargets.Add( counterParam );
								}
							}
						}
					}
				}
			}
			
            // 攻撃カウンター
            Buff buffAttackCounterToAi = GetBuff(BuffType.AttackCounterToAi);
            if (!isSkill && buffAttackCounterToAi != null && IsAlive(damage.val) && !counteredCard.Contains(card)) {
                int counterDamage = damageVal;
                if (buffAttackCounterToAi.valueType == 1) {
                    counterDamage += (int)(counterDamage * (buffAttackCounterToAi.value / 100f));
                } else if (buffAttackCounterToAi.valueType == 2) {
                    counterDamage = buffAttackCounterToAi.value;
                }
                var counterParam = new CounterAttackParams();
                counterParam.target = card;
                counterParam.damage = counterDamage;
                counterParam.type = CounterType.AttackToAi;
                counterTargets.Add(counterParam);
                counteredCard.Add(card);
            }

            // スキルカウンター
            Buff buffSkillCounterToAi = GetBuff(BuffType.SkillCounterToAi);
            // This path also calls OnHitSpSkillForSkillCounter, which the SkillCounter path above
            // does not.
            if (isSkill && buffSkillCounterToAi != null && IsAlive(damage.val) && !counteredCard.Contains(card)) {
                if (swType != 1) {  // SpSkillObj.ThroughType.NORECEIVE_DAMAGE_IMPACT
                    int counterDamage = damageVal;
                    if (buffSkillCounterToAi.valueType == 1) {
                        counterDamage += (int)(counterDamage * (buffSkillCounterToAi.value / 100f));
                    } else if (buffSkillCounterToAi.valueType == 2) {
                        counterDamage = buffSkillCounterToAi.value;
                    }
                    var counterParam = new CounterAttackParams();
                    counterParam.target = card;
                    counterParam.damage = counterDamage;
                    counterParam.type = CounterType.SkillToAi;
                    counterTargets.Add(counterParam);
                    OnHitSpSkillForSkillCounter();
                    counteredCard.Add(card);
                }
            }

			// isSS is cleared only when the counter section ran.
			isSS = false;

		}
		return damage;
	}

	/// <summary>
	/// 弱体効果の属性バフを(割合、固定値)で返す
	/// </summary>
	private void CalcAttrWeakenRatio(int damageAttr, out int ratio, out int value) {
		// Sums AttrWeaken and Overheat: valueType 1 goes to the ratio and 2 to the flat value. For
		// example, 10% weaken plus 15% overheat gives a ratio of 25.
		ratio = 0;
		value = 0;
		// 弱体効果 計算
		Buff attrWeakenBuff = GetBuff(BuffType.AttrWeaken);
		if (attrWeakenBuff != null && Utils.IsValidAttrForBuff(damageAttr, attrWeakenBuff, m_isSSNonAttrAttack)) {
			if (attrWeakenBuff.valueType == 1) {
				ratio += attrWeakenBuff.value;
			}
			else if (attrWeakenBuff.valueType == 2) {
				value += attrWeakenBuff.value;
			}
		} 
		Buff attrOverheatBuff = GetBuff(BuffType.Overheat);
		if (attrOverheatBuff != null && Utils.IsValidAttrForBuff(damageAttr, attrOverheatBuff, m_isSSNonAttrAttack)) {
			if (attrOverheatBuff.valueType == 1) {
				ratio += attrOverheatBuff.value;
			}
			else if (attrOverheatBuff.valueType == 2) {
				value += attrOverheatBuff.value;
			}
		}
	}

	public void SetActiveBuffIcon(bool isActive) {
		GetBuffIconRoot().gameObject.SetActive(isActive);
	}

	public Buff GetEnemyCouterBuff() {
		Buff buff = GetBuff(BuffType.SkillCounter);
		Buff buffSkillCounterToAi = GetBuff(BuffType.SkillCounterToAi);
		// SkillCounter takes precedence over SkillCounterToAi, and null is returned when neither
		// is set.
		if (buff != null) {
			return buff;
		}
		if (buffSkillCounterToAi != null) {
			return buffSkillCounterToAi;
		}
		return null;
	}
	
	// バースト などの特殊スキルヒット時のスキルカウンター処理追加
	public void CheckSkillCounter(Card card, SkillData.Type skillType) {
		// Records the skill type even when the through-type check returns early below.
		if ((int) skillType >= 0) {
			m_turnUsedSkillList.Add((int) skillType);
			m_turnUsedSkillListOneShot.Add((int) skillType);
		}
		Buff buffSkillCounter = GetBuff(BuffType.SkillCounterToAi);
		// SkillCounter takes precedence over SkillCounterToAi when both exist.
		Buff buffSkillCounter_ = GetBuff(BuffType.SkillCounter);
		if (buffSkillCounter_ != null) {
			buffSkillCounter = buffSkillCounter_;
		}
		// card is dereferenced without a null check.
		int swType = card.GetSpSkillThroughType();
		if ( swType == 1) {
			// SpSkillObj.ThroughType.NORECEIVE_DAMAGE_IMPACT
			return;
		}
		if ( buffSkillCounter != null ) {
			bool isCounter = false;
			// Slowly, Dispel and DeathWarrant always counter, and BurstAttack does too. Poison
			// counters only under SkillCounterToAi.
			switch (skillType) {
			case SkillData.Type.Slowly:
			case SkillData.Type.Dispel:
			case SkillData.Type.DeathWarrant:
				isCounter = true;
				break;
				
			default:
				isCounter = (buffSkillCounter.type == BuffType.SkillCounterToAi && skillType == SkillData.Type.Poison)
					|| skillType == SkillData.Type.BurstAttack;
				break;
			}
			if (isCounter) {
				// The counter is based on the enemy's own attack, not on the hit. Any valueType
				// other than 1 adds flat, so an attack of 200 with a value of 50 gives 300 as a
				// percentage or 250 as flat.
				int counterDamage = param.attack;
				if (buffSkillCounter.valueType == 1) {
					counterDamage += (int)(counterDamage * (buffSkillCounter.value / 100f));
				}
				else {
					counterDamage += buffSkillCounter.value;
				}
				int no = 0;
				foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys) {
					if (enemy == this) { break; }
					no++;
				}
				var counterParam  = new CounterAttackParams();
				counterParam.target = card;
				counterParam.damage = counterDamage;
                if (buffSkillCounter.type == BuffType.SkillCounter) {
                    counterParam.type = CounterType.Skill;
                } else {
                    counterParam.type = CounterType.SkillToAi;
                }
				counterTargets.Add( counterParam );
				OnHitSpSkillForSkillCounter();
			} else if (skillType	== SkillData.Type.Poison ) {//毒の時実行
				//反射無し
				var counterParam	= new CounterAttackParams();
				// This is reached only for Poison under SkillCounter and queues a zero-damage
				// Poison entry.
				counterParam.target	= card;
				counterParam.damage	= 0;
				counterParam.type	= CounterType.Poison;
				counterTargets.Add( counterParam );
				OnHitSpSkillForSkillCounter ();
			}
		}
	}
}
