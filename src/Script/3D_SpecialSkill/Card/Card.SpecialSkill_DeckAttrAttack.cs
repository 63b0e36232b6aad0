/*
 * Runs a deck-wide attribute special skill: the deck's cards fly to effect locators, cards
 * matching the main attribute spawn attribute effects, a charge grows in proportion to the damage,
 * and an attack animation ends with damage to every target. CreateCommandList schedules timed
 * commands: pre-action (animated camera and UI), card move, attribute effects, charge finish,
 * attack, camera teardown, cleanup and damage. The commands pass objects to each other through
 * m_camRootObj, m_bgRoot, m_chargeObj, m_effectRoot, m_cachedCardLocator, m_originCardPosition and
 * m_attrEffectList, which CommandEnd or OnSoftwareReset tear down. Damage can arrive from an
 * animation event or from the last timed command, and m_isDamaged lets only the first one apply.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Card
{
	private partial class SpecialSkill_DeckAttrAttack : Card.SpecialSKill_CmdBase
	{
		/// <summary>
		/// ChangeCameraAnimation uses these values as indexes into CAMERA_ANIM_NAMELIST, so their
		/// order must match that list's order.
		/// </summary>
		private enum CAMERA_ANIM_TYPE : int
		{
			START = 0,
			ATK1,
			ATK2,
			MAX
		}

		/**
		 * 一連のコマンドを設定.
		 */
		protected override void CreateCommandList()
		{
			Card.SpecialSKill_CmdBase.SpCommand cmd = null;

			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = 0.0f;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandPreAction);
			this.m_commandList.Add(cmd);

			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = INVOKE_TIME_MOVECARD;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandMoveCardToLocator);
			this.m_commandList.Add(cmd);
			
			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = INVOKE_TIME_ATTR_EFF;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandAttrEffect);
			this.m_commandList.Add(cmd);
			
			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = INVOLE_TIME_FINISH_CHARGE;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandFinishCharge);
			this.m_commandList.Add(cmd);

			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = INVOKE_TIME_ATTACK_EFF;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandAttackEffect);
			this.m_commandList.Add(cmd);
			
			// アタック分の時間を計算して終了コマンドに足しておく.
			float atkTime = 0.0f;
			// The attack length is read from the clip on child clipName of the same bundle that
			// CommandAttackEffect picks, so the teardown waits for the attack that actually plays;
			// if any lookup fails, atkTime stays 0 and teardown fires at INVOKE_TIME_ATTACK_EFF.
			BattleSkillManager skillMgr = BattleSkillManager.I;
			string asbundleName = string.Empty;
			string clipName     = EF_SS_DECKATTRATTACK_ATK_ANIM;
			if(m_isFullMatch)
			{
				asbundleName = EF_SS_DECKATTRATTACK_ATK_BONUS;
			}
			else
			{
				asbundleName = EF_SS_DECKATTRATTACK_ATK;
			}
			GameObject resObject = skillMgr.SearchBundleResource(asbundleName);
			if(resObject != null)
			{
				Transform anmTransform = resObject.transform.FindChild(clipName);
				if(anmTransform != null)
				{
					Animation anm = anmTransform.GetComponent<Animation>();
					if(anm != null && anm.clip != null)
					{
						atkTime = anm.clip.length;
					}
				}
			}
			
			// With a 2.5 s clip, the camera teardown runs at INVOKE_TIME_ATTACK_EFF + 2.5,
			// CommandEnd 0.1 s later, and the damage command 0.5 s after that.
			float finishTime = INVOKE_TIME_ATTACK_EFF + atkTime;
			
			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = finishTime;
			cmd.funcAction = new SpSkillDelegateAction(()=>
			{
				// CommandEnd repeats this destroy and camera reactivation behind the same null
				// check, so running both is harmless.
				if(m_camRootObj != null)
				{
					GameObject.Destroy(m_camRootObj);
					m_camRootObj = null;
				}

				GameManager gm = GameManager.GetInstance();
				gm.BattleCamera.gameObject.SetActive(true);
			});
			this.m_commandList.Add(cmd);
			
			// 微妙に時間を開ける.
			finishTime += 0.1f;
			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = finishTime;
			cmd.funcAction = new SpSkillDelegateAction(this.CommandEnd);
			this.m_commandList.Add(cmd);
			
			finishTime += 0.5f;
			cmd = new Card.SpecialSKill_CmdBase.SpCommand();
			cmd.invokeTime = finishTime;
			// This fallback deals damage only if the animation event has not already done so,
			// because AddSSDamageEvent returns early once m_isDamaged is set.
			cmd.funcAction = new SpSkillDelegateAction(()=>
			{
				this.AddSSDamageEvent();
			});
			this.m_commandList.Add(cmd);
		}
		
		/**
		 * カウントから開始コマンド.
		 */
		void CommandPreAction()
		{
			// The whole setup depends on m_rootEffectObject; without it no camera, UI change or
			// locator cache is made.
			if(this.m_rootEffectObject != null)
			{
				BattleSkillManager skillMangaer = BattleSkillManager.GetInstance();
				
				// アニメーションカメラ準備.
				m_camRootObj = skillMangaer.SearchAndInstantiate(EF_SS_DECKATTRATTACK_CAMERA_ROOT);
				if(m_camRootObj != null)
				{
					this.SetupAEVListener(m_camRootObj);
					m_camRootObj.SetActive(true);
					this.ChangeCameraAnimation(CAMERA_ANIM_TYPE.START);
					
					// デッキアニメーションに使う様にしておく.
					Camera cam = m_camRootObj.GetComponentInChildren<Camera>();
					if(cam != null)
					{
						DeckManager.I.SetExternalCamera(cam);
						PostEffectController.I.Register(cam);
						Utils.DisableCullingMaskForSpecialSkillLayer(cam);
					}
					cam.depth = -1.0f;
				}
				
				this.StartEffectUI();

				// This call fills m_cachedCardLocator, so later commands reuse the same locator
				// list.
				this.GetLocatorTransformList(m_cardList.Count);
			}
		}

		/** 
		 * 演出に映る時のUI表示処理.
		 */
		void StartEffectUI()
		{
			GameManager gm = GameManager.GetInstance();
			
			// 背景画像は消しておく.
			gm.BattleCamera.gameObject.SetActive(false);

            this.EscapeBattleUI(0.5f);

			// デッキはスケールで調整.
			iTween.ScaleTo(DeckManager.I.gameObject, iTween.Hash ( "scale", (Vector3.one * 0.48f), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "absoluteapply", true));

			this.SetActiveFaceEffect(false);

			// 背景を少し暗めに.
			this.ChangeBgColor((gm.defaultMulBGColor), new Color(0.0f, 0.0f, 0.0f), 0.18f, "RemoveBattleMap" );
		}

		/**
		 * 配置された場所へカードを移動させる.
		 */
		void CommandMoveCardToLocator()
		{
			// BG表示.
			BattleSkillManager skillMgr = BattleSkillManager.I;
			// The background is kept in m_bgRoot so that CommandAttackEffect can drive its
			// Animator and CommandEnd can destroy it.
			m_bgRoot = skillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_BG);
			if(m_bgRoot != null)
			{
				this.SetupAEVListener(m_bgRoot);
				m_bgRoot.SetActive(true);
			}
			
			// 移動するカードの順番を決めておく.
			List<Transform> locs = this.GetLocatorTransformList(m_cardList.Count);
			// If the locators don't match the card count, no card moves and m_originCardPosition
			// stays empty, which makes CommandAttackEffect skip restoring the cards.
			if(locs == null || locs.Count != m_cardList.Count)
			{
				return;
			}
			for(int i = 0; i < m_cardList.Count; i++)
			{
				// Local positions are saved in card order so CommandAttackEffect can restore card
				// i from entry i.
				m_originCardPosition.Add(m_cardList[i].transform.localPosition);
				// Each card starts 0.1 s after the previous one, so the third card (i = 2) starts
				// 0.2 s late.
				iTween.MoveTo(m_cardList[i].gameObject, iTween.Hash("position", locs[i].position, "time", CARD_MOVE_TIME, "delay", (i * 0.1f), "islocal", false, "easetype", iTween.EaseType.easeInOutQuad, "absoluteapply", true));
			}
		}

		/**
		 * ATTRエフェクトの生成.
		 */
		void CommandAttrEffect()
		{
			// チャージエフェクトを表示.
			BattleSkillManager skillMgr = BattleSkillManager.I;
			this.m_chargeObj = skillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_CHARGE);
			if(this.m_chargeObj != null)
			{
				this.SetupAEVListener(this.m_chargeObj);
				// The charge starts at zero scale and grows to CalcChargeScale over 3 s after a 1
				// s delay.
				this.m_chargeObj.transform.localScale = Vector3.zero;
				float scaleParam = this.CalcChargeScale();
				iTween.ScaleTo(m_chargeObj, iTween.Hash("scale", (Vector3.one * scaleParam), "time", 3.0f, "delay", 1.0f, "absoluteapply", true));
			}
			
			// カードの位置にどの様に配置して行くのかを決める.
			List<Transform> locs = this.GetLocatorTransformList(m_cardList.Count);
			
			// チャージ完了のエフェクト.
			if(locs != null)
			{
				Transform attrEffRoot = this.m_rootEffectObject.transform.FindChild(EF_SS_DECKATTRATTACK_ATTR_PREFIX);
				Transform targetAttrEff = attrEffRoot.FindChild(this.GetAttrEffectName(this.m_mainAttr));
				// One copy of the attribute effect is made per live card matching the main
				// attribute and is placed at that card's locator; effects go under m_effectRoot so
				// CommandEnd destroys them together.
				for(int i = 0; i < m_cardList.Count; i++)
				{
					if(m_cardList[i].IsDead() || (!this.IsMatchAttr(m_cardList[i])))
					{
						continue;
					}

					GameObject instEf = (GameObject)UnityEngine.Object.Instantiate(targetAttrEff.gameObject);
					Transform ta = instEf.transform;
					ta.parent = this.m_effectRoot.transform;
					ta.position = locs[i].position;
					ta.rotation = locs[i].rotation;

					ParticleSystem ps = instEf.GetComponent<ParticleSystem>();
					if(ps != null)
					{
						// The particle systems are kept so the attack can stop them.
						this.m_attrEffectList.Add(ps);
					}
				}
			}
		}
		
		/**
		 * チャージ完了処理.
		 */
		void CommandFinishCharge()
		{
			// コンプリート判定.
			if(m_isFullMatch && this.m_chargeObj != null)
			{
				//続きを表示.
				BattleSkillManager skillMgr = BattleSkillManager.I;
				GameObject fullAttachObj = skillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_CHARGE_FULL);
				// Parenting under the charge with local scale one makes the extra object follow
				// the charge's grown scale.
				fullAttachObj.transform.parent = m_chargeObj.transform;
				fullAttachObj.transform.localScale = Vector3.one;
			}
		}

		/**
		 * 敵の攻撃エフェクト.
		 */
		void CommandAttackEffect()
		{
			BattleSkillManager skillMgr = BattleSkillManager.I;
			string asName = string.Empty;
			// This is the same bundle choice CreateCommandList used to time the finish.
			if(m_isFullMatch)
			{
				asName = EF_SS_DECKATTRATTACK_ATK_BONUS;
			}
			else
			{
				asName = EF_SS_DECKATTRATTACK_ATK;
			}
			GameObject attackObj = skillMgr.SearchAndInstantiate(asName);
			if(attackObj != null)
			{
				this.SetupAEVListener(attackObj);
				attackObj.SetActive(true);
				// 現状マテリアルが1枚だけなのでそれを利用.
				Transform matPathRoot = attackObj.transform.FindChild(EF_SS_DECKATTRATTACK_CHARA_PATH);
				if(matPathRoot != null)
				{
					MeshRenderer matRenderer = matPathRoot.gameObject.GetComponent<MeshRenderer>();
					if(null != matRenderer)
					{
						// The character mesh shows the card's big texture on its single material.
						matRenderer.material.SetTexture("_MainTex", _card.param.bigTexture);
					}
				}
			}

			if(m_bgRoot != null)
			{
				Animator bgAnimator = m_bgRoot.GetComponent<Animator>();
				if(bgAnimator != null)
				{
					// The background Animator takes State 1 for a normal attack and 2 for a full
					// match.
					bgAnimator.SetInteger("State", (m_isFullMatch == false ? 1 : 2));
				}
			}
			
			// カメラアニメーション.
			if(m_camRootObj != null)
			{
				// フルマッチ時と通常時でアニメーション変更.
				if(m_isFullMatch)
				{
					this.ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATK2);
				}
				else
				{
					this.ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATK1);
				}
			}
			
			// Restoring only runs if the cards were moved: finishing their tweens lands them at
			// the locators, the out effect spawns there, and then each card snaps back to its
			// saved local position.
			if(m_originCardPosition != null && m_originCardPosition.Count > 0)
			{
				for(int i = 0; i < m_cardList.Count; i++)
				{
					iTween.Complete(m_cardList[i].gameObject);
					GameObject outEff = skillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_ATTR_OUT);
					if(null != outEff)
					{
						outEff.transform.position = m_cardList[i].transform.position;
					}
					m_cardList[i].transform.localPosition = m_originCardPosition[i];
					DeckManager.GetInstance().Move(DeckManager.DeckHideType.OffQuizUI, 0.0f);
				}
				
				for(int e = 0; e < m_attrEffectList.Count; e++)
				{
					m_attrEffectList[e].Stop();
				}
			}
		}

		void CommandEnd()
		{
			GameManager gm = GameManager.I;
			// The enemy UI is re-enabled only when playing as defender or in a single 3D battle.
			if(gm.IsDefender() || gm.IsSingle3dBattle())
			{
				QuizManager.I.SetEnemyUIActivateFlag(true);
			}

			if (m_camRootObj != null)
			{
				GameObject.Destroy(m_camRootObj);
				m_camRootObj = null;
			}

			if (m_bgRoot != null)
			{
				GameObject.Destroy(m_bgRoot);
				m_bgRoot = null;
			}
			
			if(m_chargeObj != null)
			{
				GameObject.Destroy(m_chargeObj);
				m_chargeObj = null;
			}

			if(m_effectRoot != null)
			{
				GameObject.Destroy(m_effectRoot);
				m_effectRoot = null;
			}
			
			if(m_cachedCardLocator != null)
			{
				// Clearing the cache makes the next activation rebuild locators from its own root
				// effect.
				m_cachedCardLocator = null;
			}

			this.SetActiveFaceEffect(true);

			GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);

			if (m_rootEffectObject != null)
			{
				// The root is only dropped here, not destroyed, and the background, UI and
				// deck-scale restore sit in this block, so a second call skips them.
				m_rootEffectObject = null;

				// 背景を元に戻す.
				this.ReturnBgColor(new Color(0.0f, 0.0f, 0.0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);

				//元に戻す.
				this.ReturnBattleUI(0.5f);

				// デッキはスケールで調整.
				iTween.Stop(DeckManager.I.gameObject);
				DeckManager.I.transform.localScale = Vector3.one;
			}

			// バトルマップ表示.
			BattleField.I.ShowBattleField();

			// 立ち位置調整
			DeckManager.I.ResetExternalCamera();
		}
		
		/**
		 * Attributeに対する武器の対象カウントに対応するチャージのScaleを計算.
		 */
		float CalcChargeScale()
		{
			// Equal min and max return the base 0.48 and avoid dividing by zero.
			if(m_maxDamageParam - m_minDamageParam == 0)
			{
				return 0.48f;
			}
			// The damage is mapped linearly onto 0.48–4.8; with min 100, max 300 and damage 200,
			// the result is 0.48 + 4.32 × 0.5 = 2.64.
			return 0.48f + (4.32f * ((float)(m_damageParam - m_minDamageParam) / (float)(m_maxDamageParam - m_minDamageParam)));
		}
		
		/**
		 * フル一致してるかどうかの判定.
		 */
		bool IsFullMatchAttr()
		{
			int matNum = this.CountMatchedAttribute(this.m_mainAttr);
			// A full match needs exactly five live matching cards.
			if(matNum == 5)
			{
				return true;
			}
			return false;
		}
		
		/**
		 * メインとAttrが一致しているかどうかの判定.
		 */
		bool IsMatchAttr(Card card)
		{
			// A card with a sub attribute never matches, even if its basis attribute equals the
			// main one.
			return (this.m_mainAttr == card.param.BasisAttr && !card.param.HasSubAttribute);
		}

		/**
		 * 属性一致数をカウントして返す.
		 */
		int CountMatchedAttribute(int attr)
		{
			int numAttrCard = 0;
			
			DeckManager deckMgr = DeckManager.GetInstance();
			// The count runs over the DeckManager's whole card list, not m_cardList, and skips
			// dead cards.
			List<Card> cards = deckMgr.GetCardList();
			for(int i = 0; i < cards.Count; i++)
			{
				if(!cards[i].IsDead())
				{
					if(this.IsMatchAttr(cards[i]))
					{
						numAttrCard++;
					}
				}
			}
			
			return numAttrCard;
		}
		
		void ChangeCameraAnimation(CAMERA_ANIM_TYPE type)
		{
			if(m_camRootObj != null)
			{
				Animation anm = m_camRootObj.GetComponent<Animation>();
				if(anm != null)
				{
					// The enum value selects the clip name to play.
					anm.Play(CAMERA_ANIM_NAMELIST[(int)type]);
				}
			}
		}
		 
		/**
		 * バンドル名を返す.
		 */
		string GetAssetBundleName(int attr)
		{
			string bundleName = string.Empty;
			// Attributes other than the three listed give an empty name.
			switch(attr)
			{
			case (int)Card.Attribute.FIRE:
				bundleName = "EF_DeckAttrAttack_Fire_6vnhz1zn";
				break;
			case (int)Card.Attribute.WATER:
				bundleName = "EF_DeckAttrAttack_Water_dns0pvpw";
				break;
			case (int)Card.Attribute.THUNDER:
				bundleName = "EF_DeckAttrAttack_Thunder_d8jup1sf";
				break;
			}
			return bundleName;
		}
		
		string GetAttrEffectName(int attr)
		{
			string effName = string.Empty;
			
			// The name is the prefix plus an attribute suffix, and CommandAttrEffect looks it up
			// under the attribute root; other attributes give an empty name.
			switch(attr)
			{
			case (int)Card.Attribute.FIRE:
				effName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_FIRE;
				break;
			case (int)Card.Attribute.WATER:
				effName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_WATER;
				break;
			case (int)Card.Attribute.THUNDER:
				effName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_THUNDER;
				break;
			}
			
			return effName;
		}

		/**
		 * locatorのキャッシュをとっておく.
		 */
		List<Transform> GetLocatorTransformList(int numCard)
		{
			// A missing root returns null without caching, so a later call can still build the
			// list.
			if(m_rootEffectObject == null)
			{
				return null;
			}

			// Once cached, the list is returned whatever numCard is passed.
			if(m_cachedCardLocator != null)
			{
				return this.m_cachedCardLocator;
			}
			
			int[] nums = null;
			switch(numCard)
			{
			case 1:
				nums = LOCATOR_NUM_LIST_01;
				break;
			case 2:
				nums = LOCATOR_NUM_LIST_02;
				break;
			case 3:
				nums = LOCATOR_NUM_LIST_03;
				break;
			case 4:
				nums = LOCATOR_NUM_LIST_04;
				break;
			case 5:
				nums = LOCATOR_NUM_LIST_05;
				break;
			}
			
			// Only counts 1 to 5 have a locator table; any other count returns null.
			if(nums == null)
			{
				return null;
			}
			
			List<Transform> retList = new List<Transform>(numCard);
			Transform locRootTa = this.m_rootEffectObject.transform.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX);
			if(locRootTa == null)
			{
				return null;
			}
			for(int i = 0; i < numCard; i++)
			{
				// Child names are the prefix plus a two-digit number, so table entry 3 looks up
				// prefix + "03"; a missing child adds a null entry.
				Transform ta = locRootTa.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX + nums[i].ToString("D2"));
				retList.Add(ta);
			}
			
			this.m_cachedCardLocator = retList;
			
			return retList;
		}
		
		/**
		 * ダメージ量を計算しておく.
		 */
		void SetupDamageParam()
		{
			int numAttributeCard = this.CountMatchedAttribute(m_mainAttr);
			SkillData SpUpData = _card.CalcSpecialSkillParamUp(SkillData.Type.DeckAttrAttack);
			// The damage value is picked by the live matching count, from the first value set for
			// one card up to the SSParam7 set for five; a count of 0 or over 5 leaves
			// m_damageParam unchanged.
			switch(numAttributeCard)
			{
			case 1:
				m_damageParam = SSParam + SpUpData.param;
				break;
			case 2:
				m_damageParam = SSParam2 + SpUpData.param2;
				break;
			case 3:
				m_damageParam = SSParam3 + SpUpData.param3;
				break;
			case 4:
				m_damageParam = SSParam4 + SpUpData.param4;
				break;
			case 5:
				m_damageParam = SSParam7 + SpUpData.param7;
				break;
			}

			// The one-card and five-card values are the range CalcChargeScale maps onto the charge
			// size.
			this.m_minDamageParam = SSParam + SpUpData.param;
			this.m_maxDamageParam = SSParam7 + SpUpData.param7;
		}
		
		/**
		 * ダメージを与える処理のイベント.
		 */
		void AddSSDamageEvent()
		{
			// The animation event and the last timed command both call this, and the flag lets
			// damage land only once.
			if(m_isDamaged)
			{
				return;
			}
			
			int numTarget = m_targetList.Count;
			for(int i = 0; i < numTarget; i++)
			{
				this.AddSSDamage(m_targetList[i], m_mainAttr, false);
			}
			
			m_isDamaged = true;
		}
		
		/**
		 * ダメージを与える処理.
		 */
		void AddSSDamage(Enemy target, int attr, bool isLast)
		{
			int atkCount = 0;
			float atkUp = 0;
			_card.GetAttackUpBuff(out atkUp, out atkCount);
			SkillData skillData = _card.param.spSkillData;
			
			// The damage value is recomputed for each target from the current deck state.
			this.SetupDamageParam();
			int dmgParam = this.m_damageParam;

			// ダメージパラメータの取得 苦肉.
			int iDmgRate	= 0;
			int iDmgFixed	= 0;
			// For damage-type skills the rate also raises atkUp as a fraction, so 150 adds 1.5,
			// and the fixed part is the card's final adv attack; otherwise rate and fixed part
			// both equal the damage value.
			if(skillData.paramType == (int)SkillData.PARAM_TYPE.Damage)
			{
				iDmgRate	= dmgParam;
				iDmgFixed	= _card.CalcFinalAdvAttack();
				atkUp		+= ((float)iDmgRate / 100.0f);
			}
			else
			{
				iDmgRate	= dmgParam;
				iDmgFixed	= dmgParam;
			}
			SkillData.ContructParam param = EnemyManager.I.MakeSpSkillDamageParam(
				_card,
				target,
				attr,
				iDmgFixed,
				atkUp,
				atkCount,
				iDmgRate,
				0,// シエスタカウント.
				(SkillData.Type)skillData.type);
			param.isLast = isLast;

			target.AddSSDamage(param, true);
		}

		/**
		 * クイズウィンドウを移動.
		 */
		protected override void MoveWindowStart()
		{
			QuizManager qm = QuizManager.GetInstance();
			// The quiz window is moved out of the way for the special skill.
			qm.MoveQuizWindowForSpecialSkill(true);
		}

		/**
		 * Animation Eventから呼ばれる処理.
		 */
		public override void EventFuncSpAction(string value)
		{
			// 何も送られてきていない場合は底で処理は終了.
			if(string.IsNullOrEmpty(value))
			{
				return;
			}
			
			// Events are ignored once the animated camera is gone, so late events after teardown
			// do nothing.
			if(this.m_camRootObj == null)
			{
				return;
			}
			
			// '-'で分割されているので分解する.
			string[] labels = value.Split('-');
			
			// Values starting with "SPACTION" take the form "SPACTION-n": action 1 removes the
			// charge and action 2 deals damage.
			if(labels[0].IndexOf("SPACTION") == 0)
			{
				// 値を取る.
				int action = int.Parse(labels[1]);
				
				// アクション毎に分ける.
				switch(action)
				{
				case 1:
					// チャージエフェクトを消す.
					if(m_chargeObj != null)
					{
						GameObject.Destroy(m_chargeObj);
					}
					break;
				case 2:
					// ダメージを与えるように指示をだす.
					this.AddSSDamageEvent();
					break;
				}
			}
			else
			{
				// Other values need the form "label-amplitude-frames"; "X-50-15" shakes the camera
				// by 0.5 for 15 frames at 30 fps, which is 0.5 s.
				if(labels.Length < 3)
				{
					return;
				}
				
				float sx = float.Parse(labels[1]) / 100.0f;
				float duration = float.Parse(labels[2]) * (1.0f / 30.0f);
				
				// 振動させる.
				iTween.ShakePosition(this.m_camRootObj, iTween.Hash("x", sx, "y", sx, "islocal", true, "time", duration));
			}
		}

		/**
		 * ソフトのリセットが掛かった場合.
		 */
		public override void OnSoftwareReset()
		{
			if(m_rootEffectObject != null)
			{
				// Unlike CommandEnd, a reset destroys the root effect and the attribute root
				// instead of only dropping the references.
				GameObject.Destroy(m_rootEffectObject);
				m_rootEffectObject = null;
			}

			if(m_rootAttrEffectObject != null)
			{
				GameObject.Destroy(m_rootAttrEffectObject);
				m_rootAttrEffectObject = null;
			}

			if(m_camRootObj != null)
			{
				GameObject.Destroy(m_camRootObj);
				m_camRootObj = null;
			}

			if(m_chargeObj != null)
			{
				GameObject.Destroy(m_chargeObj);
				m_chargeObj = null;
			}

			if(m_bgRoot != null)
			{
				GameObject.Destroy(m_bgRoot);
				m_bgRoot = null;
			}

			if(m_effectRoot != null)
			{
				GameObject.Destroy(m_effectRoot);
				m_effectRoot = null;
			}

			// 表情のエフェクトを非表示にしておく.
			this.SetActiveFaceEffect(false);
			
			// The base reset runs after this class has removed its own objects.
			base.OnSoftwareReset();
		}

		/**
		 * カードの表情明滅の管理をしてる処理(内部向け).
		 */
		void SetActiveFaceEffect(bool enable)
		{
			// A null card list is allowed; otherwise the face effect is switched on every card in
			// m_cardList.
			if(this.m_cardList == null)
			{
				return;
			}

			int numCard = this.m_cardList.Count;
			for(int i = 0; i < numCard; i++)
			{
				this.m_cardList[i].SetActiveFaceEffect(enable);
			}
		}
	}
}
