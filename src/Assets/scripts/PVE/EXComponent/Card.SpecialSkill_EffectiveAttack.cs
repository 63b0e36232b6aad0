/*
 * Plays a special skill as a timed script. Initialize picks an effect bundle from the attack
 * attribute and collects the targets. It then queues SpCommand entries in m_commandList, each a
 * delegate paired with an invokeTime in seconds. Each Update calls UpdateCommand, which advances
 * m_actionTime, runs every command whose time has come and drops it, and Action reports completion
 * once the list is empty. The queued steps hide the battle UI and swap to an effect camera, spawn
 * character, beam and hit effects, and damage each enemy. They end by restoring the UI, background
 * colour and battle camera.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Card
{
	private partial class SpecialSkill_EffectiveAttack : SpecialSkill_Base
	{
		/// <summary>
		/// One scheduled step: funcAction runs once, on the first UpdateCommand where m_actionTime
		/// has reached invokeTime.
		/// </summary>
		public class SpCommand
		{
			public Card.SpecialSkill_EffectiveAttack.SpSkillDelegateAction funcAction;

			public float invokeTime;
		}

		public delegate void SpSkillDelegateAction();

		public delegate bool SpSkillDelegateCheckTrigger();

		protected virtual void Initialize(Card card)
		{
			EnemyManager enemyMan = EL_Singleton<EnemyManager>.GetInstance();
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			SkillData skillData = card.param.spSkillData;
			// Mask tested below against 1 << enemy attribute; a set bit marks that enemy as a
			// match for the higher parameter and full-size effects.
			int attributeBit = skillData.MakeAttributeBit();
			int attackAttr = card.param.attr;
			string bundleName = string.Empty;
			// With no fire, water or thunder flag, the effect attribute becomes dark (3) or light
			// (4) if one is set; otherwise the card's own attr stays. Example: only dark=1 gives
			// attackAttr 3, so the Dark bundle and the "_Dark" suffix are used.
			if (skillData.fire == 0 && skillData.water == 0 && skillData.thunder == 0)
			{
				if (skillData.dark != 0)
				{
					attackAttr = 3;
				}
				else if (skillData.light != 0)
				{
					attackAttr = 4;
				}
			}
			// An attackAttr outside 0 to 4 matches no case and leaves bundleName as string.Empty.
			switch (attackAttr)
			{
			case 0:
				bundleName = "EF_EffectiveAttack_Fire_5snsd649b6";
				break;
			case 1:
				bundleName = "EF_EffectiveAttack_Water_cek22ftsx8";
				break;
			case 2:
				bundleName = "EF_EffectiveAttack_Thunder_cbue35gjkf";
				break;
			case 3:
				bundleName = "EF_EffectiveAttack_Dark_iq2or47873";
				break;
			case 4:
				bundleName = "EF_EffectiveAttack_Light_dyfn7vtafd";
				break;
			}
			// The resource list is cleared and rebuilt from this bundle; every
			// SearchAndInstantiate call in the commands below runs later against it.
			battleSkillMgr.ClearBundleResourceList();
			battleSkillMgr.MakeBundleResourceList(bundleName, false);
			List<Enemy> list = new List<Enemy>();
			// Target 3 takes every living enemy and skips null and dead slots; any other target
			// value takes the single enemy GetFinalTarget returns.
			if (skillData.target == 3)
			{
				Enemy[] allEnemy = enemyMan.GetAllEnemy();
				Enemy[] array = allEnemy;
				foreach (Enemy enemy in array)
				{
					if (enemy != null && !enemy.IsDead())
					{
						list.Add(enemy);
					}
				}
			}
			else
			{
				list.Add(card.GetFinalTarget(-1, null, null));
			}
			// True if any target's attribute bit is in attributeBit; it only chooses between the
			// full and Small camera effect.
			bool isMatch = false;
			foreach (Enemy item in list)
			{
				if ((attributeBit & 1 << item.param.attr) != 0)
				{
					isMatch = true;
					break;
				}
			}
			string bundleSuffix = GetBundleAttributeSuffix(attackAttr);
			SpCommand command = new SpCommand();
			command.invokeTime = 0f;
			// At 0 s this step hides the enemy UI in defender or single 3D battles and zooms the
			// GUI camera out. It fades the background to black in 0.18 s, with RemoveBattleMap
			// sent to the card when the fade completes.
			command.funcAction = delegate
			{
				GameManager instance = EL_Singleton<GameManager>.I;
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(false);
				}
				EscapeBattleUI();
				ChangeBgColor(EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, new Color(0f, 0f, 0f), 0.18f, "RemoveBattleMap");
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 0f;
			// Replaces the battle camera with the camera inside the effect prefab and points
			// DeckManager and PostEffectController at it; the 7 s command switches the battle
			// camera back on.
			command.funcAction = delegate
			{
				GameObject cameraEffect = battleSkillMgr.SearchAndInstantiate((!isMatch) ? "EF_EffectiveAttack_3D_Cam_Small" : "EF_EffectiveAttack_3D_Cam");
				if (cameraEffect != null)
				{
					cameraEffect.SetActive(true);
					AttachNotifyObject(cameraEffect);
					EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(false);
					Camera effectCamera = cameraEffect.GetComponentInChildren<Camera>();
					if (effectCamera != null)
					{
						EL_Singleton<DeckManager>.I.SetExternalCamera(effectCamera);
					}
					if (effectCamera != null)
					{
						EL_Singleton<PostEffectController>.I.Register(effectCamera);
						Utils.DisableCullingMaskForSpecialSkillLayer(effectCamera);
					}
				}
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 0f;
			command.funcAction = delegate
			{
				GameObject worldEffect = battleSkillMgr.SearchAndInstantiate("EF_SkillWorld_3D" + bundleSuffix);
				if (worldEffect != null)
				{
					worldEffect.SetActive(true);
					AttachNotifyObject(worldEffect);
				}
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = INVOKE_TIME_APPEAR_CHARA;
			command.funcAction = delegate
			{
				GameObject charaEffect = battleSkillMgr.SearchAndInstantiate("EF_EffectiveAttack_3D_CharaALL" + bundleSuffix);
				if (charaEffect != null)
				{
					charaEffect.SetActive(true);
					AttachNotifyObject(charaEffect);
					GameObject cardObject = charaEffect.transform.FindChild("EF_EffectiveAttack_3D_Chara/Chara/chara_card").gameObject;
					if (cardObject != null)
					{
						Renderer cardRenderer = cardObject.GetComponent<Renderer>();
						if (cardRenderer != null && cardRenderer.materials != null && cardRenderer.materials.Length > 0)
						{
							// The card's big texture goes on the character model unless a
							// replacement is configured and exists; with no texture at all the
							// renderer is switched off instead.
							Texture2D bigTexture = card.param.bigTexture;
							if (IsChangeDefaultCardTexture())
							{
								Texture2D changeCardTexture = GetChangeCardTexture();
								if (changeCardTexture != null)
								{
									bigTexture = changeCardTexture;
									cardObject.AddComponent<ExChangeCardTextureCtrl>();
								}
							}
							if (bigTexture == null)
							{
								cardRenderer.enabled = false;
							}
							else
							{
								cardRenderer.materials[0].SetTexture("_MainTex", bigTexture);
							}
						}
					}
				}
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 5f;
			command.funcAction = delegate
			{
				GameObject enemyAllEffect = battleSkillMgr.SearchAndInstantiate("EF_EffectiveAttack_3D_EnemyALL" + bundleSuffix);
				if (enemyAllEffect != null)
				{
					enemyAllEffect.SetActive(true);
					AttachNotifyObject(enemyAllEffect);
				}
			};
			m_commandList.Add(command);
			// index staggers each enemy's beam and damage by DEFAULT_RETURN_WAIT_TIME. With a wait
			// of w, the third enemy (index 2) gets its beam at 2 + 2w s and its damage at 5 + 2w
			// s.
			float index = 0f;
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				Enemy enemy = list[i];
				bool isMatchTarget = false;
				// An attr of -1 counts as no match and is never used as a shift amount.
				if (enemy.param.attr != -1)
				{
					isMatchTarget = ((attributeBit & 1 << enemy.param.attr) != 0);
				}
				float shift = DEFAULT_RETURN_WAIT_TIME * index;
				// Vector3 is a value type, so effects spawn where the enemy stood when Initialize
				// ran, not where it is when the command fires.
				Vector3 position = enemy.transform.position;
				if (isMatchTarget)
				{
					// Only matching enemies get this extra effect, at 0 s.
					command = new SpCommand();
					command.invokeTime = 0f;
					command.funcAction = delegate
					{
						GameObject fastEffect = battleSkillMgr.SearchAndInstantiate("EF_EffectiveAttack_3D_Enemy_Fast" + bundleSuffix);
						if (fastEffect != null)
						{
							fastEffect.transform.position = position;
							fastEffect.SetActive(true);
							AttachNotifyObject(fastEffect);
						}
					};
					m_commandList.Add(command);
				}
				command = new SpCommand();
				command.invokeTime = 2f + shift;
				command.funcAction = delegate
				{
					string text = (!isMatchTarget) ? "EF_EffectiveAttack_3D_Beam_Small" : "EF_EffectiveAttack_3D_Beam";
					text += bundleSuffix;
					GameObject beamEffect = battleSkillMgr.SearchAndInstantiate(text);
					if (beamEffect != null)
					{
						beamEffect.transform.position = position;
						beamEffect.SetActive(true);
						AttachNotifyObject(beamEffect);
					}
				};
				m_commandList.Add(command);
				command = new SpCommand();
				// The hit effect fires at 3 s for every enemy; only the beam and damage commands
				// carry the per-enemy shift.
				command.invokeTime = 3f;
				command.funcAction = delegate
				{
					string text = (!isMatchTarget) ? "EF_EffectiveAttack_3D_Enemy_Small" : "EF_EffectiveAttack_3D_Enemy";
					text += bundleSuffix;
					GameObject hitEffect = battleSkillMgr.SearchAndInstantiate(text);
					if (hitEffect != null)
					{
						hitEffect.transform.position = position;
						hitEffect.SetActive(true);
						AttachNotifyObject(hitEffect);
					}
				};
				m_commandList.Add(command);
				command = new SpCommand();
				command.invokeTime = 5f + shift;
				command.funcAction = delegate
				{
					// Damage is built when the command fires, so buffs active at that moment
					// count. Match enemies use SSParam + param and others SSParam2 + param2. For
					// percent skills the base is the card's attack, and skillParam is added to the
					// attack-up rate: a skillParam of 150 adds 1.5. Flat skills use skillParam
					// itself as the base.
					int attackUpPassiveSkillID = 0;
					float attackUpProb = 0f;
					_card.GetAttackUpBuff(out attackUpProb, out attackUpPassiveSkillID);
					SkillData paramUp = _card.CalcSpecialSkillParamUp(SkillData.Type.EffectiveAttack);
					int matchParam = SSParam + paramUp.param;
					int unmatchParam = SSParam2 + paramUp.param2;
					int skillParam = (!isMatchTarget) ? unmatchParam : matchParam;
					int baseValue = 0;
					if (skillData.paramType == SkillData.PARAM_PERCENT)
					{
						baseValue = _card.CalcFinalAdvAttack();
						attackUpProb += (float)skillParam / 100f;
					}
					else
					{
						baseValue = skillParam;
					}
					_card.targetCount = 1;
					SkillData.ContructParam param = enemyMan.MakeSpSkillDamageParam(_card, enemy, attackAttr, baseValue, attackUpProb, attackUpPassiveSkillID, matchParam, unmatchParam, SkillData.Type.Attack, Enemy.Damage.EffectType.Invalid, false);
					enemy.AddSSDamage(param, false);
				};
				m_commandList.Add(command);
				index += 1f;
			}
			command = new SpCommand();
			// Undoes the 0 s setup. It re-enables the enemy UI and zooms the GUI camera back. It
			// fades the background from black to the default colour, using
			// DEFAULT_RETURN_WAIT_TIME for both the delay and the duration. It then shows the
			// field, re-enables the battle camera and clears the external camera.
			command.invokeTime = 7f;
			command.funcAction = delegate
			{
				GameManager instance = EL_Singleton<GameManager>.I;
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(true);
				}
				ReturnBattleUI();
				ReturnBgColor(new Color(0f, 0f, 0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
				EL_Singleton<BattleField>.I.ShowBattleField();
				EL_Singleton<GameManager>.I.BattleCamera.gameObject.SetActive(true);
				EL_Singleton<DeckManager>.I.ResetExternalCamera();
			};
			m_commandList.Add(command);
		}

		public override void Update()
		{
			base.Update();
			UpdateCommand();
		}

		/// <summary>
		/// Finished only once every queued command has run and been removed from the list.
		/// </summary>
		protected override bool Action()
		{
			return this.m_commandList.Count <= 0;
		}

		protected override void MoveWindowStart()
		{
			MoveWindowStart(true);
		}

		/// <summary>
		/// These hooks skip card movement by jumping straight to the next state: Mahoujin, then
		/// Summon, then Attack.
		/// </summary>
		protected override void UpdateMoveCard()
		{
			SetState(State.Mahoujin);
		}

		protected override void SetupSummon()
		{
			SetState(State.Summon);
		}

		protected override void UpdateSummon()
		{
			SetState(State.Attack);
		}

		/// <summary>
		/// These overrides do not call base, so nothing runs at these steps.
		/// </summary>
		protected override void MoveCardStart()
		{
		}

		protected override void MoveCameraStart()
		{
		}

		protected override void SetupAction()
		{
		}

		/// <summary>
		/// Points each EventNotify in the spawned effect at the card's GameObject. Callers activate
		/// the object first, because GetComponentsInChildren without arguments skips inactive
		/// children.
		/// </summary>
		protected void AttachNotifyObject(GameObject obj)
		{
			if (!(obj == null))
			{
				EventNotify[] componentsInChildren = obj.GetComponentsInChildren<EventNotify>();
				if (componentsInChildren != null)
				{
					int num = componentsInChildren.Length;
					for (int i = 0; i < num; i++)
					{
						EventNotify eventNotify = componentsInChildren[i];
						if (eventNotify != null)
						{
							eventNotify.AttachNotifyObject(_card.gameObject, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Any value outside 0 to 4 falls back to "_Fire".
		/// </summary>
		protected string GetBundleAttributeSuffix(int targetAttr)
		{
			switch (targetAttr)
			{
			case 0:
				return "_Fire";
			case 1:
				return "_Water";
			case 2:
				return "_Thunder";
			case 3:
				return "_Dark";
			case 4:
				return "_Light";
			default:
				return "_Fire";
			}
		}

		/// <summary>
		/// Time stands still while IsWaitEffectState holds. Due commands are collected first and
		/// removed after the loop, because removing from m_commandList while enumerating it throws.
		/// Several commands due in the same frame run in list order.
		/// </summary>
		protected void UpdateCommand()
		{
			if (IsWaitEffectState())
			{
				return;
			}
			m_actionTime += Time.deltaTime;
			List<Card.SpecialSkill_EffectiveAttack.SpCommand> list = new List<SpCommand>();
			foreach (Card.SpecialSkill_EffectiveAttack.SpCommand spCommand in m_commandList)
			{
				// Runs when m_actionTime >= invokeTime; an invokeTime of 0 fires on the first
				// counted frame.
				if (!(m_actionTime < spCommand.invokeTime))
				{
					if (spCommand.funcAction != null)
					{
						spCommand.funcAction();
					}
					list.Add(spCommand);
				}
			}
			foreach (Card.SpecialSkill_EffectiveAttack.SpCommand item in list)
			{
				m_commandList.Remove(item);
			}
		}

		protected void EscapeBattleUI()
		{
			// Stores the current orthographic size for ReturnBattleUI to tween back to, so this
			// must run before ReturnBattleUI. The zoom scales the size by m_ssRareOrtho over 0.5 s
			// through OnUpdateUICameraRemove on the card.
			guiCameraDefaultSize = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize;
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", guiCameraDefaultSize, "to", guiCameraDefaultSize * m_ssRareOrtho, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateUICameraRemove", "absoluteapply", true));
		}

		protected void ReturnBattleUI()
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", guiCameraDefaultSize * m_ssRareOrtho, "to", guiCameraDefaultSize, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateUICameraRemove", "absoluteapply", true));
		}

		/// <summary>
		/// Tweens the multiply background colour through OnUpdateSendMulBGColor on the card, then
		/// sends onCompleteName to the card.
		/// </summary>
		protected void ChangeBgColor(Color fromColor, Color toColor, float finishTime, string onCompleteName = "dummy")
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", fromColor, "to", toColor, "time", finishTime, "onupdate", "OnUpdateSendMulBGColor", "oncomplete", onCompleteName, "oncompletetarget", _card.gameObject, "absoluteapply", true, "absolutecomplete", true));
		}

		/// <summary>
		/// finishTime is passed as the iTween delay and delayTime as the duration, ending at
		/// defaultMulBGColor.
		/// </summary>
		protected void ReturnBgColor(Color fromColor, float finishTime, float delayTime)
		{
			iTween.ValueTo(_card.gameObject, iTween.Hash("from", fromColor, "to", EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, "delay", finishTime, "time", delayTime, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true));
		}

		/// <summary>
		/// Moves every pending command to float.MaxValue so none of them fires after the reset; the
		/// commands stay in the list.
		/// </summary>
		public override void OnSoftwareReset()
		{
			for (int i = 0; i < m_commandList.Count; i++)
			{
				m_commandList[i].invokeTime = float.MaxValue;
			}
			base.OnSoftwareReset();
		}
	}
}
