/*
 * Runs a card's answer skills and turns each executed skill into visuals, attack figures, party
 * buffs, heals, guards and absorption. SetupAnswerSkill spawns the invoke effect and one label per
 * skill, sets the AnswerSkill state and arms a 0.5 second timer. StateAnswerSkill counts that
 * timer down, then applies party-side values from CalculateSupportAnswerSkillParam through
 * DeckManager, spawns attack effects and switches to Active. CalculateContructDamage adds the
 * card's own attack values from CalculateAnswerSkillParams, and AnswerSkillAbsorptionProcess heals
 * from dealt damage. Every pass walks m_execAnswerSkillList through the shared
 * m_execAnswerSkillIndex and calls ResetAnswerSkillIndex when its loop ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public partial class Card : Character {
	//-------------------------------------
	#region アンサー時処理

	public void SetupAnswerSkill() {
		// Marks the answer skill valid and enters the AnswerSkill state. It then builds the
		// visuals under CardBody: one invoke effect, plus one label for each executed skill type
		// that has a label prefab. timeSpawn is set last, so StateAnswerSkill waits half a second
		// before it applies support effects.
		_isValidAnswerSkill = true;
		SetState ( State.AnswerSkill );

		string assetPath;

		// task#5126 [#778] アンサースキルの見た目を変える
		if (param.IsAdSSActiveFlag && param.GetAdvancedAnswerSkillList() != null) {
			// The alternate invoke effect is used only when the advanced flag is set and the
			// advanced list is non-null. A one-letter suffix is appended only for the five listed
			// attributes; for any other attribute the prefix is loaded as it stands.
			assetPath = "Prefabs/Battle/Effect/EffAS2_";
			switch (GetAttr()) {
			case (int)Card.Attribute.FIRE:  assetPath += "F"; break;
			case (int)Card.Attribute.WATER: assetPath += "W"; break;
			case (int)Card.Attribute.THUNDER: assetPath += "T"; break;
			case (int)Card.Attribute.DARK:  assetPath += "D"; break;
			case (int)Card.Attribute.LIGHT: assetPath += "L"; break;
			}
			as_invoke = (GameObject)GameObject.Instantiate(Resources.Load ( assetPath ));
		}
		else {
			as_invoke = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Invoke"));
		}

		as_invoke.transform.parent = CardBody.transform;
		as_invoke.transform.localPosition = new Vector3 ( 0, 0, EFFECT_ROOT_POS );

		// ActiveAnswerSkillData takes no argument, so the skill seen on each pass is chosen by
		// m_execAnswerSkillIndex, which the loop header advances together with i.
		// ResetAnswerSkillIndex runs after this loop, as it does after every such loop in this
		// class.
		int count = m_execAnswerSkillList.Count;
		for (int i = 0; i < count; ++i, ++m_execAnswerSkillIndex) {
			string assetName = string.Empty;
			SkillData skillData = ActiveAnswerSkillData;

			switch((SkillData.Type) skillData.type) {
			case SkillData.Type.AttributeCritical:	// 属性特攻
				// The same test on ASParam2 makes CalculateAnswerSkillParams switch to
				// AttributeCriticalRush with ASParam2 hits, so the label matches the attack that
				// is actually made.
				if (ASParam2 > 1) {	// 3回攻撃
					assetName = "Prefabs/Battle/Effect/AS_Label_tokkou_rengeki";
				} else {
					assetName = "Prefabs/Battle/Effect/AS_Label_tokkou";
				}
				break;
			case SkillData.Type.Absorption:		// 吸収
				assetName = "Prefabs/Battle/Effect/AS_Label_kyuushuu";
				break;
			case SkillData.Type.DyingPowerUp:	// 瀕死パワー
				assetName = "Prefabs/Battle/Effect/AS_Label_hinsi";
				break;
			case SkillData.Type.ComboPowerUp:	// コンボパワー
				assetName = "Prefabs/Battle/Effect/AS_Label_combo";
				break;
			// Types that leave assetName empty get no label. The IsNullOrEmpty check below skips
			// instantiation for them, and their m_ASLabelObjList slot is not written.
			case SkillData.Type.AttackBoost:
				break;
			case SkillData.Type.RushAttack:		// ラッシュ攻撃
			case SkillData.Type.RushAttack2:	// task#3612 [VIP昇格] ラッシュ攻撃２
				assetName = "Prefabs/Battle/Effect/AS_Label_rengeki";
				break;
			case SkillData.Type.Kerplunk:
				break;
			case SkillData.Type.Provocation:
				break;
			case SkillData.Type.Anger:			// 怒り
				assetName = "Prefabs/Battle/Effect/AS_Label_ikari";
				break;
			case SkillData.Type.Attack:			// 攻撃
				// An attack on All shows the split label when ASParam3 is 0 and the power label
				// otherwise. CalculateAnswerSkillParams also casts ASParam3 to the damping mode
				// for this case.
				if (skillData.target == (int)SkillData.Target.All) {
					if (ASParam3 == 0) {
						assetName = "Prefabs/Battle/Effect/AS_Label_attack_all_split";
					} else {
						assetName = "Prefabs/Battle/Effect/AS_Label_zentaikougeki_power";
					}
				} else if (skillData.target == (int)SkillData.Target.Party) {
					// 味方属性強化
					assetName = "Prefabs/Battle/Effect/AS_Label_attack_enhance";
				} else {
					assetName = "Prefabs/Battle/Effect/AS_Label_atkUP";
				}
				break;
			case SkillData.Type.Recover:		// 回復
				assetName = "Prefabs/Battle/Effect/AS_Label_kaifuku";
				break;
			case SkillData.Type.DeckAttributePowerUp:	// 属性コンプリート
				assetName = "Prefabs/Battle/Effect/AS_Label_zoku_kago";
				break;
			case SkillData.Type.GanbleAttack:	// ギャンブル攻撃
				assetName = "Prefabs/Battle/Effect/AS_Label_gyamble";
				break;
			case SkillData.Type.Poison:
				break;
			case SkillData.Type.GoodGenre:
				break;
			case SkillData.Type.QuizAttributeCount:	// task#2433 【アンサースキル】○○セット登場
				assetName = "Prefabs/Battle/Effect/AS_Label_PanelAtkUp";
				break;
			case SkillData.Type.HPReduceAttack:
				break;
			case SkillData.Type.ComboRecover:	// 段階回復
				assetName = "Prefabs/Battle/Effect/AS_Label_combo_cure";
				break;
			case SkillData.Type.GoodHealthPowerUp:	// 体力に比例した〜
				assetName = "Prefabs/Battle/Effect/AS_Label_hp_atkup";
				break;

			case SkillData.Type.BreedCriticalExt:	// task#3341 [] 種族特攻（覚醒効果用）
			case SkillData.Type.BreedCritical:		// 種族特攻
				assetName = "Prefabs/Battle/Effect/AS_Label_breed_critical";
				break;
			case SkillData.Type.Regeneration:
				break;
			case SkillData.Type.Meteor:
				break;
			case SkillData.Type.RecoverStatus:
				break;
			case SkillData.Type.AsGuard:		// ガード
				assetName = "Prefabs/Battle/Effect/AS_Label_defense";
				break;
			case SkillData.Type.Haste:
				break;
			case SkillData.Type.Quick:
				break;
			case SkillData.Type.BreedAttackUp:		// 種族攻撃力UP
				assetName = "Prefabs/Battle/Effect/AS_Label_breed_atkup";
				break;
			case SkillData.Type.BreedEnhance:		// 種族強化
				assetName = "Prefabs/Battle/Effect/AS_Label_breed_enhance";
				break;
			case SkillData.Type.AttributeEnhance:	// 属性強化
				assetName = "Prefabs/Battle/Effect/AS_Label_attribute_enhance";
				break;
			case SkillData.Type.ASAttackAll:		// 全体攻撃
				assetName = "Prefabs/Battle/Effect/AS_Label_zentaikougeki_power";
				break;
			case SkillData.Type.BreedRecover:		// 種族別回復
				assetName = "Prefabs/Battle/Effect/AS_Label_kaifuku";
				break;
			case SkillData.Type.SubAttrRecover:		// 副属性回復
				assetName = "Prefabs/Battle/Effect/AS_Label_kaifuku";
				break;
			case SkillData.Type.AttributeAttackUp:	// 属性攻撃力UP（属性強化SS対応用）
				// Same choice as the Attack case, but keyed on ASParam5, which
				// CalculateAnswerSkillParams casts to the damping mode for this type.
				if (skillData.target == (int)SkillData.Target.All) {
					if (ASParam5 == 0) {
						assetName = "Prefabs/Battle/Effect/AS_Label_attack_all_split";
					} else {
						assetName = "Prefabs/Battle/Effect/AS_Label_zentaikougeki_power";
					}
				} else {
					assetName = "Prefabs/Battle/Effect/AS_Label_atkUP";
				}
				break;
			case SkillData.Type.ASAttackAllSplit:	// 全体攻撃分散用
				assetName = "Prefabs/Battle/Effect/AS_Label_attack_all_split";
				break;
			}

			GameObject resultObj = string.IsNullOrEmpty(assetName) ? null : GameObject.Instantiate(Resources.Load(assetName)) as GameObject;
			if (resultObj != null) {
				// Labels are stored by loop position i, so m_ASLabelObjList needs at least as many
				// slots as there are executed skills.
				m_ASLabelObjList[i] = resultObj;
				resultObj.transform.parent = CardBody.transform;
				// Each later label is offset a further 0.1 along negative z. For example, i = 2
				// gives z = -3.2, so stacked labels never share a depth.
				resultObj.transform.localPosition = new Vector3(0f, 0f, -3f + -0.1f*i);

				ASLabelAnimation labelAnimator = resultObj.GetComponent<ASLabelAnimation>();
				if (labelAnimator != null) {
					// The animator receives i so it knows this label's order among the labels
					// spawned in this call.
					labelAnimator.Initialize(i);
				}

				// 属性小アイコン
				switch((SkillData.Type) skillData.type) {
				// A second switch on the same type fills the small attribute icons, and only for
				// labels that carry the icon component. Deck-complete labels show the deck's
				// attribute bits.
				case SkillData.Type.DeckAttributePowerUp:	// 属性コンプリート
				{
					ASLabelAnimationWithAttributeIcon animationWithAttributeIcon = resultObj.GetComponent<ASLabelAnimationWithAttributeIcon>();
					if (animationWithAttributeIcon != null) {
						animationWithAttributeIcon.SetSmallAttrIconFromBit(GetDeckAttrBit());
					}
					break;
				}
				case SkillData.Type.QuizAttributeCount:
				{
					// task#2433 【アンサースキル】○○セット登場
					ASLabelAnimationWithAttributeIcon animationWithAttributeIcon = resultObj.GetComponent<ASLabelAnimationWithAttributeIcon>();
					if (animationWithAttributeIcon != null) {
						// Quiz-count labels show the attribute bits of the current quiz, read from
						// the QuizManager singleton at setup time.
						int attrBit = QuizManager.GetInstance().currentQuiz.attr;
						animationWithAttributeIcon.SetSmallAttrIconFromBit(attrBit);
					}
					break;
				}
				}
			}
		}
		ResetAnswerSkillIndex();
		// This is the delay that StateAnswerSkill subtracts frame time from before it applies
		// support effects.
		timeSpawn = 0.5f;
	}

	public void CalculateContructDamage() {
		// Nothing happens unless the answer skill is valid. The two attack-up amounts are added
		// onto the fields and stack with earlier values. Attack count, type, target count and
		// damping replace the previous values.
		if (IsValidAnswerSkill) {
			float attackUpPercentageAS;
			int attackUpValueAS;
			AttackType attackType;
			int attackNum;
			int targetNum;
			SkillData.TargetDamping attackTargetDamping;
			CalculateAnswerSkillParams(out attackUpPercentageAS, out attackUpValueAS, out attackType, out attackNum, out targetNum, out attackTargetDamping);
			this.attackUpPercentageAS += attackUpPercentageAS;
			this.attackUpValueAS += attackUpValueAS;
			this._attackNum = attackNum;
			this._attackType = attackType;
			this.targetCount = targetNum;
			this._attackTargetDamping = attackTargetDamping;
		}
	}

	/// <summary>
	/// Combines every executed skill into this card's own attack figures. Percent and flat bonuses
	/// add up across skills. attackType, attackNum, targetNum and damping are plain assignments, so
	/// the last skill in the list that sets them wins. The defaults describe one single-target hit.
	/// </summary>
	public void CalculateAnswerSkillParams(out float atkUpPercentageAS,	// 攻撃力上乗せ％
											   out int atkUpValueAS,		// 攻撃力上乗せ値
											   out AttackType attackType,	// 攻撃タイプ
											   out int attackNum,			// 攻撃回数
											   out int targetNum,			// ターゲット数
											   out SkillData.TargetDamping attackTargetDamping	// ターゲット全体攻撃のダメージ分散方法
											   ) {
		atkUpPercentageAS = 0f;
		atkUpValueAS      = 0;
		attackNum         = 1;
		attackType        = AttackType.Single;
		targetNum         = 1;
		// The default damping reads ASParam3 before the loop has advanced the index.
		attackTargetDamping = (SkillData.TargetDamping) this.ASParam3; //デフォルトは全体攻撃力分割

		int count = m_execAnswerSkillList.Count;
		for (int i = 0; i < count; ++i, ++m_execAnswerSkillIndex) {
			//--スキルデータ特定
			SkillData skillData = ActiveAnswerSkillData;

			//--追加効果値
			SkillData additionalSkillData = CalcAnswerSkillParamUp ((SkillData.Type)skillData.type, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);

			// task#4882 [#689昇格] アンサースキル効果UP
			// クライアントでの内部計算用に追加変化値を取得しておく
			int[] addASParamValues;
			// The extra values for each skill are stored by the current index. m_addASParamValues
			// therefore needs a slot for every executed skill; CalculateSupportAnswerSkillParam
			// writes into the same array.
			CalculateAdditionalASParamValues(skillData, out addASParamValues);
			m_addASParamValues[m_execAnswerSkillIndex] = addASParamValues;

			switch ((SkillData.Type)skillData.type) {
			case SkillData.Type.RushAttack:			// ラッシュ攻撃
			case SkillData.Type.RushAttack2:		// task#3612 [VIP昇格] ラッシュ攻撃２
				if (skillData.type == (int)SkillData.Type.RushAttack) {
					// Only the part of ASParam2 above 100 becomes a bonus. For example, 150 gives
					// +0.5 and 80 gives 0. ASParam sets both the hit count and the target count,
					// with no extra value added.
					atkUpPercentageAS += Mathf.Max (0, ASParam2 - 100) / 100.0f;

					//--攻撃数
					targetNum         = ASParam;
					
					//--ダメージ数
					attackNum         = ASParam;
				}
				else {
					// The second rush form uses all of ASParam2 plus the extra param2, so 50 + 10
					// gives +0.6. Its hit count and target count also include the extra param.
					int param2 = ASParam2 + additionalSkillData.param2;
					atkUpPercentageAS += Mathf.Max (0, param2) / 100.0f;

					targetNum         = ASParam + additionalSkillData.param;
					attackNum         = ASParam + additionalSkillData.param;
				}
				attackType        = AttackType.Rush;
				break;
			case SkillData.Type.AttributeCritical:	// 属性特攻
				// A value above 1 becomes both the hit count and the target count for the rush
				// form of the attribute critical.
				if (ASParam2 > 1) {	// 3回攻撃
					targetNum         = ASParam2;
					attackNum         = ASParam2;
					attackType        = AttackType.AttributeCriticalRush;
				} else {
					attackNum         = 1;
					attackType        = AttackType.AttributeCritical;
				}
				break;
			case SkillData.Type.Absorption:			// 吸収
				break;
			case SkillData.Type.DyingPowerUp:		// 瀕死パワー
				break;
			case SkillData.Type.ComboPowerUp:		// コンボパワー
				break;
			case SkillData.Type.AttackBoost:		// 攻撃力バフ
				break;
			case SkillData.Type.Kerplunk:			// ガッカリ攻撃
				break;
			case SkillData.Type.Provocation:		// 挑発
				break;
			case SkillData.Type.GanbleAttack:		// ギャンブル攻撃
				break;
			case SkillData.Type.Anger:	// 怒り
			{
				// The bonus scales with the number of allies downed. For example, param 20 as
				// percent with 2 downed adds 0.4, and no downed allies adds nothing. A paramType
				// that is neither constant adds nothing.
				int sum = EL_Singleton<DeckManager>.GetInstance().GetDeadCount();	// 該当ターンで倒れた味方の数
				int param = ASParam + additionalSkillData.param;
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					float value = param / 100f;
					atkUpPercentageAS += value * sum;
				} else if (skillData.paramType == SkillData.PARAM_VALUE) {
					atkUpValueAS += param * sum;
				}
				break;
			}
			case SkillData.Type.DeckAttributePowerUp:	// 属性コンプリート
			{
				// 編成に存在している属性に応じて変化させる
				bool has_fire = false;
				bool has_wind = false;
				bool has_thunder = false;
				bool has_wood  = false;
				bool has_light = false;
				// Each flag records whether any deck card has that base attribute, so repeated
				// attributes count once.
				List<UserDeckData> userDeckDataList = DeckManager.I.GetDeckData();
				foreach (UserDeckData data in userDeckDataList) {
					switch (data.BasisAttr) {
					case (int)Card.Attribute.FIRE: {
						has_fire = true;
						break;
					}
					case (int)Card.Attribute.DARK: {
						has_wood  = true;
						break;
					}
					case (int)Card.Attribute.THUNDER: {
						has_thunder  = true;
						break;
					}
					case (int)Card.Attribute.WATER: {
						has_wind = true;
						break;
					}
					case (int)Card.Attribute.LIGHT: {
						has_light = true;
						break;
					}
					}
				}

				// bit counts the distinct attributes present; it is not a mask. For example, FIRE,
				// WATER and LIGHT in the deck give 3, and a 10 percent param then adds 0.3.
				int bit = 0;
				bit += (has_fire)?1:0;
				bit += (has_wind)?1:0;
				bit += (has_thunder)?1:0;
				bit += (has_wood)?1:0;
				bit += (has_light)?1:0;

				int param = ASParam + additionalSkillData.param;
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					float value = param / 100f;
					atkUpPercentageAS += value * bit;
				} else if (skillData.paramType == SkillData.PARAM_VALUE) {
					atkUpValueAS += param * bit;
				}
				break;
			}
			case SkillData.Type.QuizAttributeCount:
			{
				int result = 0;
				// A QuizAttrCount of 1, 2 or 3 picks ASParam, ASParam2 or ASParam3 with its
				// matching extra value. Any other count leaves result at 0, so nothing is added.
				int qCount = QuizAttrCount();
				switch(qCount) {
				case 1:
					result = ASParam + additionalSkillData.param;
					break;
				case 2:
					result = ASParam2 + additionalSkillData.param2;
					break;
				case 3:
					result = ASParam3 + additionalSkillData.param3;
					break;
				}
				
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					float value = result / 100f;
					atkUpPercentageAS += value;
				} else if (skillData.paramType == SkillData.PARAM_VALUE) {
					atkUpValueAS += result;
				}
				break;
			}
			case SkillData.Type.GoodHealthPowerUp:
			{
				// Only ASParam2 is used. Any paramType other than percent is applied as a flat
				// value, unlike the Anger case, which ignores other types.
				int resultPower = ASParam2 + additionalSkillData.param2;
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					atkUpPercentageAS += resultPower/100f;
				} else {
					atkUpValueAS += resultPower;
				}
				break;
			}
			case SkillData.Type.BreedCritical:	// 種族特攻
				attackNum         = 1;
				attackType        = AttackType.BreedCritical;
				break;
			case SkillData.Type.BreedCriticalExt:	// task#3341 [] 種族特攻（覚醒効果用）
				attackNum = 1;
				// The extended breed critical keeps one hit but hits all enemies when the skill
				// targets All.
				if (skillData.target == (int)SkillData.Target.All) {
					attackType = AttackType.All;
				} else {
					attackType = AttackType.Single;
				}
				break;
			case SkillData.Type.BreedAttackUp:		// 種族攻撃力UP
				int targetCount = 0;
				// Only a self-targeted skill contributes here. The party form is handled in
				// CalculateSupportAnswerSkillParam.
				if (skillData.target == (int)SkillData.Target.Own) {
					float tmpAtkUpPercentageAS;
					int tmpAtkUpValueAS;
					CalculateBreedAttackUp(out tmpAtkUpPercentageAS, out tmpAtkUpValueAS, out targetCount);
					atkUpPercentageAS += tmpAtkUpPercentageAS;
					atkUpValueAS += tmpAtkUpValueAS;
				}
				break;
			case SkillData.Type.BreedEnhance:		// 種族強化
				// The base bonus from CalculateBreedEnhance is always added. The breed bonus is
				// added only when this card's breedNum is in the skill's breed list, and the loop
				// stops at the first match, so a repeated id counts once.
				if (skillData.target == (int)SkillData.Target.Own) {
					float tmpAtkUpPercentageAS;
					int tmpAtkUpValueAS;
					float breedAtkUpPercentage;			// task#2759 【覚醒スキル】種族強化S,種族特攻A
					int breedAtkUpValue;
					int targetAttrBit;
					int[] breedIds;
					CalculateBreedEnhance(out tmpAtkUpPercentageAS, out tmpAtkUpValueAS, out breedAtkUpPercentage, out breedAtkUpValue, out targetAttrBit, out breedIds);
					atkUpPercentageAS += tmpAtkUpPercentageAS;
					atkUpValueAS += tmpAtkUpValueAS;
					if (breedIds != null && breedIds.Length > 0) {
						foreach (int breedId in breedIds) {
							if (param.breedNum == breedId) {
								atkUpPercentageAS += breedAtkUpPercentage;
								atkUpValueAS += breedAtkUpValue;
								break;
							}
						}
					}
				}
				break;
			case SkillData.Type.AttributeEnhance:	// 属性強化
				// This case adds its results straight onto this.attackUpPercentageAS and
				// this.attackUpValueAS instead of the out accumulators. The sub bonus applies only
				// when both the main attribute bit and the sub attribute bit match this card.
				if (skillData.target == (int)SkillData.Target.Own || skillData.target == (int)SkillData.Target.All) {
					int attr;
					float percentage;
					int value;
					int subAttr;
					float subPercentage;
					int subValue;
					CalculateAttributeEnhance(skillData, out attr, out percentage, out value, out subAttr, out subPercentage, out subValue);

					if ((attr & (1 << GetAttr()))!= 0) {
						this.attackUpPercentageAS += percentage;
						this.attackUpValueAS += value;
						if ((subAttr & (1 << GetSubAttr()))!= 0) {
							this.attackUpPercentageAS += subPercentage;
							this.attackUpValueAS += subValue;
						}
					}
				}
				attackNum = 1;
				break;
			case SkillData.Type.Attack:	// 攻撃
			{
				// Extra values are looked up with the skill's real target and with ASParam3 as the
				// damping. Power is added only for Own or All targets; a Party attack is handled
				// in CalculateSupportAnswerSkillParam. ASParam2 goes to reduceGuardParam with no
				// extra value added.
				SkillData addionalSkillDataAttack = CalcAnswerSkillParamUp(SkillData.Type.Attack, (SkillData.Target)skillData.target, (SkillData.TargetDamping)ASParam3);
				int attack_param                  = ASParam + addionalSkillDataAttack.param;
				
				if (skillData.target == (int)SkillData.Target.Own || skillData.target == (int)SkillData.Target.All) {
					// 味方パーティ力値強化
					if (skillData.paramType == SkillData.PARAM_PERCENT) {
						atkUpPercentageAS += attack_param / 100f;
					} else {
						atkUpValueAS += attack_param;
					}
				}
				attackNum         = 1;
				// Own gives Single and All gives All. Any other target keeps the attackType set by
				// an earlier skill or the default.
				if (skillData.target == (int)SkillData.Target.Own) {
					// 味方
					attackType        = AttackType.Single;
				} else if (skillData.target == (int)SkillData.Target.All) {
					// 敵
					attackType        = AttackType.All;
				}
				this.reduceGuardParam   = ASParam2;
				reduceGuardParamType    = skillData.paramType;
			}
				break;
			case SkillData.Type.ASAttackAll:			// 全体攻撃
			case SkillData.Type.ASAttackAllSplit:		// 全体攻撃（分散）
			{
				// Both forms add ASParam plus the extra param as power and always attack all
				// enemies. They differ only in damping.
				int attack_param                  = ASParam + additionalSkillData.param;

				// 属性強化
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					atkUpPercentageAS += attack_param / 100f;
				} else {
					atkUpValueAS += attack_param;
				}
				attackNum         = 1;
				attackType        = AttackType.All;
				this.reduceGuardParam   = ASParam2;
				reduceGuardParamType    = skillData.paramType;
				// Split uses TargetCount damping and the plain form uses None. Either one replaces
				// the ASParam3 default.
				attackTargetDamping = (SkillData.TargetDamping) ((skillData.type == (int)SkillData.Type.ASAttackAllSplit) ? (int)SkillData.TargetDamping.TargetCount : (int)SkillData.TargetDamping.None);
				break;
			}
			case SkillData.Type.AttributeAttackUp:	// 属性攻撃力UP（属性強化SS対応用）
				// This type adds no power here. It sets a single hit, a damping mode taken from
				// ASParam5, and Single or All by target.
				attackNum       = 1;
				attackTargetDamping = (SkillData.TargetDamping) ASParam5; //デフォルトは全体攻撃力分割
				if (skillData.target == (int)SkillData.Target.Own) {
					attackType        = AttackType.Single;
				} else if (skillData.target == (int)SkillData.Target.All) {
					attackType        = AttackType.All;
				}
				break;
			}
		}
		ResetAnswerSkillIndex();
	}

	public void StateAnswerSkill() {
		// Per-frame handler for the AnswerSkill state. Once timeSpawn drops below zero, it applies
		// support values, spawns effects and switches to Active. Because of that state change, the
		// block runs once per SetupAnswerSkill.
		timeSpawn -= Time.deltaTime;

		// The quest combo count is only a fallback. The deck's combo count for answer skills is
		// used whenever the DeckManager singleton is valid.
		int comboNum = QuestManager.GetInstance().comboNum;
		if (EL_Singleton<DeckManager>.IsValid()) {
			comboNum = EL_Singleton<DeckManager>.GetInstance().ComboNumForAS;
		}
		if(timeSpawn < 0.0f) {
			{
				float		breedAtkUpPercentage;
				int			breedAtkUpValue;
				int			breedRecoverParam;
				int			recoverType;
				int			recoverParam;
				int			recoverSubParam = 0;
				int			recoverAttr;
				int			recoverSubAttr;
				int			targetType;
				int			targetAttrBit;
				int[]		targetBreeds;
				int			guardAttr;
				int			guardParamType;
				int			guardParam;
				int			attrEnhanceAttr;
				float		attrEnhancePercentage;
				int			attrEnhanceValue;
				int			attrEnhanceSubAttr;
				float		attrEnhanceSubPercentage;
				int			attrEnhanceSubValue;

				// その場を計算する
				float atkUpPercentage;
				int atkUpValue;

				// Collects all party-side values in one pass over the skills. The calls below then
				// route each kind to DeckManager.
				CalculateSupportAnswerSkillParam (comboNum,
				                         out atkUpPercentage, out atkUpValue,
				                         out recoverType, out recoverParam, out recoverSubParam,
				                         out targetType, out targetAttrBit, out targetBreeds,
				                         out breedAtkUpValue, out breedAtkUpPercentage, out breedRecoverParam, 
				                         out recoverAttr, out recoverSubAttr, 
				                         out guardAttr, out guardParamType, out guardParam,
				                         out attrEnhanceAttr, out attrEnhancePercentage, out attrEnhanceValue, out attrEnhanceSubAttr, out attrEnhanceSubPercentage, out attrEnhanceSubValue);

				// Party attack-up is applied only when some bonus is positive and the support pass
				// reported a Party target.
				if (atkUpPercentage > 0f || atkUpValue > 0 // task#2987 【覚醒スキル】攻撃強化
				    || breedAtkUpValue > 0 || breedAtkUpPercentage > 0f) { // task#2275 【アンサースキル】種族強化
					if (targetType == (int)SkillData.Target.Party) {
						EL_Singleton<DeckManager>.GetInstance().AttackUpParty(targetAttrBit, atkUpPercentage, atkUpValue, targetBreeds, breedAtkUpValue, breedAtkUpPercentage);
					}
				}
				// task#3602 [VIP昇格] 全属性強化
				if (attrEnhanceAttr != 0) {
					// A nonzero mask from a party attribute-enhance skill triggers the attribute
					// buff whatever targetType is.
					EL_Singleton<DeckManager>.GetInstance().AttackUpPartyAttribute(attrEnhanceAttr, attrEnhancePercentage, attrEnhanceValue, attrEnhanceSubAttr, attrEnhanceSubPercentage, attrEnhanceSubValue);
				}

				// Exactly one recovery route runs, in priority order. Breed recovery needs both
				// amounts positive and a breed list. Sub-attribute recovery needs a sub attribute
				// other than -1. Plain recovery goes to this card for targetType 0 or the party
				// for 1; any other targetType heals nobody.
				if (recoverParam > 0 && breedRecoverParam > 0 && targetBreeds != null) { // task#2893 【アンサースキル】種族回復SS追加
					DeckManager.I.BreedRecover(recoverType,recoverParam,breedRecoverParam,recoverAttr,targetBreeds);
				}
				// task#2566 【覚醒スキル】副属性回復
				else if (recoverParam > 0 && recoverSubParam > 0 && recoverSubAttr != -1) {
					EL_Singleton<DeckManager>.GetInstance().SubAttrPartyRecover(recoverType,recoverParam,recoverSubParam,recoverAttr,recoverSubAttr,false);
				}
				else if (recoverParam > 0) {
					if (targetType == 0) {
						DeckManager.GetInstance().Recover(this,recoverType,recoverParam,recoverAttr,false);
					}
					else if (targetType == 1) {
						DeckManager.GetInstance().RecoverParty(recoverType,recoverParam,recoverAttr,false);
					}
				}

				// Guard uses the same targetType split as recovery: 0 guards this card, 1 guards
				// the party, and other values guard nobody.
				if (guardAttr!=0) {
					if (targetType == 0) {
						DeckManager.GetInstance().Guard(this,guardAttr,guardParamType,guardParam);
					}
					else if (targetType == 1) {
						DeckManager.GetInstance().GuardParty(guardAttr,guardParamType,guardParam);
					}
				}
			}

			// Effects are spawned after the values are applied, and the state then leaves
			// AnswerSkill.
			SupportAnswerSkillEffect();
			SetState ( State.Active );

		}
	}

	// task#4278 [VIP昇格] アンサービジュアル効果UP
	// エフェクトの強化
	// task#7070
	private void SupportAnswerSkillEffect() {
		// Spawns an AS_Attack effect under CardBody for every executed attack-raising skill.
		// as_attack keeps only the last one spawned. Party-targeted skills also start the deck's
		// attack-up effect for the skill's attribute bits.
		int count = m_execAnswerSkillList.Count;
		for (int i = 0; i < count; ++i, ++m_execAnswerSkillIndex) {
			SkillData skillData = ActiveAnswerSkillData;
			SkillData.Type type = (SkillData.Type)skillData.type;
			// 攻撃力上昇系
			if (
				type == SkillData.Type.BreedAttackUp ||
				type == SkillData.Type.BreedEnhance ||
				type == SkillData.Type.Attack ||
				type == SkillData.Type.AttributeEnhance ||
				type == SkillData.Type.ASAttackAll ||
				type == SkillData.Type.ASAttackAllSplit
				) {
				as_attack = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Attack"));
				as_attack.transform.parent = CardBody.transform;
				as_attack.transform.localPosition = new Vector3 ( 0, 0, EFFECT_ROOT_POS );

				if (skillData.target == (int)SkillData.Target.Party) {
					DeckManager.GetInstance().AttackUpPartyEffect(skillData.MakeAttributeBit());
				}
			}
		}
		ResetAnswerSkillIndex();
	}


	/// <summary>
	/// Combines the executed skills into party-side support values. Recover amounts and attack
	/// bonuses add up across skills. Attribute masks, targetType, recoverType, breeds and guard
	/// values are overwritten, so the last skill that sets them wins.
	/// </summary>
	public void CalculateSupportAnswerSkillParam (int comboNum
	                                              ,out float atkUpPercentage,out int atkUpValue
	                                              ,out int recoverType,out int recoverParam
	                                              ,out int recoverSubParam,out int targetType,out int targetAttrBit
	                                              ,out int[] targetBreeds,out int breedAtkUpValue,out float breedAtkUpPercentage,out int breedRecoverParam
	                                              ,out int recoverAttr,out int recoverSubAttr
	                                              ,out int guardAttr,out int guardParamType,out int guardParam
	                                              ,out int attrEnhanceAttr, out float attrEnhancePercentage, out int attrEnhanceValue, out int attrEnhanceSubAttr, out float attrEnhanceSubPercentage, out int attrEnhanceSubValue) {
		// -1 matches neither 0 nor 1 in StateAnswerSkill, so with no support skill nobody is
		// healed or guarded.
		targetType = -1;		// 対象を自身・交代以外にしてデフォで酷い状態にならないように

		targetAttrBit = 0;
		atkUpPercentage = 0f;
		atkUpValue = 0;
		recoverType = -1;
		recoverParam = 0;
		recoverSubParam = 0;
		targetBreeds = null;
		breedAtkUpValue = 0;
		breedAtkUpPercentage = 0f;
		breedRecoverParam = 0;
		recoverAttr = -1;
		recoverSubAttr = -1;

		guardAttr = 0;
		guardParamType = 0;
		guardParam = 0;
		attrEnhanceAttr = 0;
		attrEnhancePercentage = 0f;
		attrEnhanceValue = 0;
		attrEnhanceSubAttr = 0;
		attrEnhanceSubPercentage = 0f;
		attrEnhanceSubValue = 0;

		// 取得されたSSが配列できているはず
		int count = m_execAnswerSkillList.Count;
		for (int i = 0; i < count; ++i, ++m_execAnswerSkillIndex) {
			SkillData skillData = ActiveAnswerSkillData;

			// task#4882 [#689昇格] アンサースキル効果UP
			// クライアントでの内部計算用に追加変化値を取得しておく
			int[] addASParamValues;
			CalculateAdditionalASParamValues(skillData, out addASParamValues);
			m_addASParamValues[m_execAnswerSkillIndex] = addASParamValues;

			switch ((SkillData.Type)skillData.type) {
			case SkillData.Type.Attack:	// 攻撃
			{
				if (skillData.target == (int)SkillData.Target.Party) {
					// 味方

					targetAttrBit = skillData.MakeAttributeBit ();

					// Besides the party power, this case overwrites the card's reduceGuardParam
					// fields, this time with the extra param2 included.
					SkillData additionalSkillDataAttack = CalcAnswerSkillParamUp (SkillData.Type.Attack, SkillData.Target.Party, SkillData.TargetDamping.TargetCount);
					targetType             = 1;										// 0:自分に対して 1:パーティに対して
					int attack_param       = ASParam  + additionalSkillDataAttack.param;
					int reduce_guard_param = ASParam2 + additionalSkillDataAttack.param2;

					// 味方パーティ力値強化
					if (skillData.paramType == SkillData.PARAM_PERCENT) {
						atkUpPercentage += attack_param / 100f;
					} else {
						atkUpValue += attack_param;
					}
					reduceGuardParam        = reduce_guard_param;
					reduceGuardParamType    = skillData.paramType;
				}
			}
				break;
			case SkillData.Type.Recover:	// 回復
			{
				recoverAttr       = skillData.MakeAttributeBit();   
				targetType        = skillData.target;
				recoverType       = skillData.paramType;
				// Recover adds ASParam and its extra param, but takes its attribute mask, target
				// and type from the latest recover skill.
				recoverParam      += ASParam;

				SkillData additionalSkillDataRecover = CalcAnswerSkillParamUp (SkillData.Type.Recover, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
				recoverParam      += additionalSkillDataRecover.param;
			}
				break;
			case SkillData.Type.Guard:
				break;
			case SkillData.Type.BreedAttackUp: // 種族攻撃力UP
			{
				if (skillData.target == (int)SkillData.Target.Party) {
					float tmpAtkUpPercentageAS;
					int tmpAtkUpValueAS;
					CalculateBreedAttackUp(out tmpAtkUpPercentageAS, out tmpAtkUpValueAS, out targetAttrBit);
                    atkUpPercentage += tmpAtkUpPercentageAS;
                    atkUpValue += tmpAtkUpValueAS;
                    targetType = 1;
                }
				break;
			}
			case SkillData.Type.BreedEnhance: // 種族強化
			{
				if (skillData.target == (int)SkillData.Target.Party) {
					float tmpAtkUpPercentageAS;
					int tmpAtkUpValueAS;
					float tmpBreedAtkUpPercentage;
					int tmpBreedAtkUpValue;
					CalculateBreedEnhance(out tmpAtkUpPercentageAS, out tmpAtkUpValueAS, out tmpBreedAtkUpPercentage, out tmpBreedAtkUpValue, out targetAttrBit, out targetBreeds);
					atkUpPercentage += tmpAtkUpPercentageAS;
					atkUpValue += tmpAtkUpValueAS;
					breedAtkUpPercentage += tmpBreedAtkUpPercentage;
					breedAtkUpValue += tmpBreedAtkUpValue;
					targetType = 1;
				}
				break;
			}
			case SkillData.Type.ComboRecover: { // 段階回復
				SkillData additionalSkillDataRecover = CalcAnswerSkillParamUp (SkillData.Type.ComboRecover, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
				int combo         = ASParam2 + additionalSkillDataRecover.param2;
				// Heals only when the combo count reaches ASParam2 plus the extra param2. For
				// example, with a threshold of 5, comboNum 4 heals nothing and 5 heals.
				if (comboNum >= combo) {
					recoverAttr       = skillData.MakeAttributeBit();
					targetType        = skillData.target;
					recoverType       = skillData.paramType;
					recoverParam      += ASParam;

					recoverParam      += additionalSkillDataRecover.param;
				}
				break;
			}
			case SkillData.Type.SubAttrRecover:		// task#1332 【アンサースキル】に副属性回復
			{
				recoverAttr = skillData.MakeAttributeBit();		// 対象属性
				targetType = skillData.target;
				recoverType = skillData.paramType;
				recoverParam += ASParam;

				// For this type, ASParam2 is the sub attribute and ASParam3 is its added heal
				// amount, raised by the extra param3.
				recoverSubAttr = ASParam2;
				recoverSubParam += ASParam3;

				SkillData additionalSkillDataRecover = CalcAnswerSkillParamUp (SkillData.Type.SubAttrRecover, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
				recoverParam      += additionalSkillDataRecover.param;
				recoverSubParam   += additionalSkillDataRecover.param3;
				break;
			}
			case SkillData.Type.BreedRecover:		// 種族別回復
			{
				if (skillData.target == (int)SkillData.Target.Party) {
					int tmpRecoverParam;
					int tmpBreedRecoverParam;
					// Breed recovery overwrites recoverType, recoverAttr and targetBreeds, which
					// pushes StateAnswerSkill to the breed route once both amounts are positive.
					CalculateBreedRecover(out recoverType, out tmpRecoverParam, out tmpBreedRecoverParam, out recoverAttr, out targetBreeds);
					targetType        = 1;
					recoverParam      += tmpRecoverParam;
					breedRecoverParam += tmpBreedRecoverParam;
				}
				break;
			}
			case SkillData.Type.AsGuard:			// ガード
			{
				// Guard values are assigned, not summed, so a later guard skill replaces an
				// earlier one.
				targetType 			= skillData.target;
				guardAttr 			= skillData.MakeAttributeBit();
				guardParamType 		= skillData.paramType;
				guardParam 			= ASParam;
				break;
			}
			case SkillData.Type.AttributeEnhance:	// 属性強化
			{
				if (skillData.target == (int)SkillData.Target.Party) {
					// Only a Party target fills the attribute-enhance outputs; self and All
					// targets are handled in CalculateAnswerSkillParams.
					CalculateAttributeEnhance(
					    skillData,
					    out attrEnhanceAttr, out attrEnhancePercentage, out attrEnhanceValue, out attrEnhanceSubAttr, out attrEnhanceSubPercentage, out attrEnhanceSubValue
					);
				}
				break;
			}
			}
		}

		ResetAnswerSkillIndex();
	}

#endregion
	#region competitor

	/// <summary>
	/// Heals this card once for each executed skill that is an Absorption or has a positive
	/// absorptionRatio. A null list returns at once, before the loop and before the index reset.
	/// </summary>
	public void AnswerSkillAbsorptionProcess(int damageValue, int hpBack) {
		if (m_execAnswerSkillList == null) {
			return;
		}

		int count = m_execAnswerSkillList.Count;
		for (int i = 0; i < count; ++i, ++m_execAnswerSkillIndex) {
			SkillData skillData = ActiveAnswerSkillData;

			// 吸収
			if (skillData.type == (int)SkillData.Type.Absorption || skillData.absorptionRatio > 0) {
				float ratio = 0f;
				// A positive absorptionRatio takes precedence over ASParam as the percent.
				if (skillData.absorptionRatio > 0) {
					ratio = skillData.absorptionRatio / 100f;
				} else {
					ratio = ASParam / 100f;
				}

				// The base is the smaller of damage dealt and hpBack. For example, 1000 damage
				// with hpBack 400 gives 400, and a 25 percent ratio then heals 100.
				float recoverPow = Mathf.Min(damageValue, hpBack);

				GameManager gameManager = GameManager.I;
				if (!gameManager.IsDefender()) {
					recoverPow *= ratio;
				} else {
					// As defender, the heal is truncated to an int and capped at the raid maximum
					// times ASParam. An ASParam of 0 makes the cap 0, so nothing is healed.
					int max = QuizManager.GetInstance().GetRaidAbsorptionMaxValue() * this.ASParam;
					int value = (int)(recoverPow * ratio);
					recoverPow = Mathf.Min(max, value);

				}

				if (recoverPow > 0) {
					int targetAttr = 0xFFFF;
					RecoverHp((int)recoverPow, targetAttr, false, true);
				}
			}
		}
		ResetAnswerSkillIndex();
	}

	#endregion

	/// <summary>
	/// Counts deck cards whose attribute bit is in the skill's mask and whose breed is listed, then
	/// multiplies the boosted param by that count. The attribute mask is returned as the third
	/// value.
	/// </summary>
	private void CalculateBreedAttackUp(out float atkUpPercentage, out int atkUpValue, out int atkUpAttrBit) {
		atkUpPercentage = 0f;
		atkUpValue = 0;
		atkUpAttrBit = 0;
		int targetCount = 0;

		SkillData skillData = ActiveAnswerSkillData;
		atkUpAttrBit            = skillData.MakeAttributeBit();

		//--スキルの効果対象ID
		//--パーティの中から対象IDをしているカードを特定
		List<UserDeckData> deckData = DeckManager.GetInstance().GetDeckData();
		foreach (UserDeckData data in deckData) {
			// 対象属性かどうか検索
			if(Utils.IsContainAttrBit(atkUpAttrBit, (1 << data.attr))){
				int[] breedIds = skillData.breeds;
				if (breedIds != null && breedIds.Length > 0) {
					foreach (int breedId in breedIds) {
						if (data.breedNum == breedId) {
							targetCount++;
							break;
						}
					}
				}
			}
		}
		//--上乗せされるスキルを探す
		SkillData additionalSkillData = CalcAnswerSkillParamUp(SkillData.Type.BreedAttackUp, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);

		//--攻撃力
		int param = ASParam + additionalSkillData.param;
		// For example, two matching cards with a 15 percent param give 0.3. No matches give zero.
		// A paramType that is neither constant gives nothing.
		if (skillData.paramType == SkillData.PARAM_PERCENT) {
			float value = param / 100f;
			atkUpPercentage += value * targetCount;
		} else if (skillData.paramType == SkillData.PARAM_VALUE) {
			atkUpValue += param * targetCount;
		}
	}

	//--  161215 task#2275 【アンサースキル】種族強化を実装
	private void CalculateBreedEnhance(out float atkUpPercentage, out int atkUpValue, out float breedAtkUpPercentage, out int breedAtkUpValue, out int _targetAttrBit, out int[] targetBreeds) {
		// Returns the base and breed-only bonuses for the current skill without counting cards.
		// Callers pick the cards that get the breed bonus from targetBreeds, which is the skill's
		// own breeds array.
		atkUpPercentage = 0f;
		atkUpValue = 0;
		breedAtkUpPercentage = 0f;
		breedAtkUpValue = 0;
		_targetAttrBit = 0;
		targetBreeds = null;

		SkillData skillData = ActiveAnswerSkillData;
		_targetAttrBit = skillData.MakeAttributeBit();

		SkillData additionalSkillData = CalcAnswerSkillParamUp(SkillData.Type.BreedEnhance, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
		int param = ASParam + additionalSkillData.param;
		int param2 = ASParam2 + additionalSkillData.param2;
		if (skillData.paramType == SkillData.PARAM_PERCENT) {
			atkUpPercentage += param / 100f;
			breedAtkUpPercentage += param2 / 100f;
		} else {
			atkUpValue += param;
			breedAtkUpValue += param2;
		}

		targetBreeds = skillData.breeds;
	}

	// task#4278 [VIP昇格] アンサービジュアル効果UP
	// SS属性強化
	// task#7070
	private void CalculateAttributeEnhance(SkillData asData, out int attr, out float percentage, out int value, out int subAttr, out float subPercentage, out int subValue) {
		// subAttr is ASParam taken as a mask, and callers test it against 1 shifted by the sub
		// attribute. The sub bonus is ASParam3 minus ASParam2, so main plus sub adds up to
		// ASParam3. For example, 20 and 50 give 0.2 and 0.3.
		attr = asData.MakeAttributeBit();
		percentage = 0f;
		value = 0;
		subAttr = ASParam;
		subPercentage = 0f;
		subValue = 0;

		SkillData additionalSkillDataAttrEnhance = CalcAnswerSkillParamUp (SkillData.Type.AttributeEnhance, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
		int tmpVal = ASParam2 + additionalSkillDataAttrEnhance.param2;
		int tmpVal2 = ASParam3 + additionalSkillDataAttrEnhance.param3;
		if (asData.paramType == SkillData.PARAM_PERCENT) {
			percentage += tmpVal / 100f;
			subPercentage += (tmpVal2 - tmpVal) / 100f;
		} else {
			value += tmpVal;
			subValue += (tmpVal2 - tmpVal);
		}
	}

	/// <summary>
	/// Reads the current skill. It returns ASParam and ASParam2, each raised by its extra value, as
	/// the general and breed heal amounts, along with the skill's attribute mask, paramType and
	/// breed list.
	/// </summary>
	private void CalculateBreedRecover(out int recoverType	// 種族回復協力  -1:協力なし / 0:パーセント / 1:数値 
	                                   , out int recoverParam			// 回復協力／回復力 -1:なし 
	                                   , out int breedRecoverParam		// 回復力
	                                   , out int targetAttr				// 対象属性
	                                   , out int[] targetBreeds			// 対象種族のID
	                                   ) {
		recoverType = 0;
		recoverParam = 0;
		breedRecoverParam = 0;
		targetAttr = -1;
		targetBreeds = null;

		SkillData skillData = ActiveAnswerSkillData;

		SkillData additionalSkillData = CalcAnswerSkillParamUp (SkillData.Type.BreedRecover, SkillData.Target.Own, SkillData.TargetDamping.TargetCount);
		targetAttr = skillData.MakeAttributeBit();
		recoverType = skillData.paramType;
		recoverParam = ASParam + additionalSkillData.param;
		breedRecoverParam = ASParam2 + additionalSkillData.param2;
		targetBreeds = skillData.breeds;
	}
}
