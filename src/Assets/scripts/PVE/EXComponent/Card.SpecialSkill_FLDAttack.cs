/*
 * Plays a field-attack special skill on the command queue, UI helpers and camera handling of
 * SpecialSkill_EffectiveAttack. At 0 s it hides the UI and swaps to the effect camera. It spawns
 * world, character and enemy effects and registers a damage effect on the field through
 * FieldBuffManager. From 2.1 s each target takes direct damage, 0.1 s apart. At 5.15 s the
 * background and field return, and at 6 s the UI and cameras are restored. The attribute comes
 * only from the skill's element flags through GetSkillAttribute.
 */
using UnityEngine;

public partial class Card
{
	private class SpecialSkill_FLDAttack : SpecialSkill_EffectiveAttack
	{
		/// <summary>
		/// These constants hold the same times that Initialize writes as literal numbers; changing
		/// a constant alone does not move a command.
		/// </summary>
		public const float INVOKE_TIME_PREACTION = 0f;

		public const float INVOKE_TIME_CAMERA = 0f;

		public const float INVOKE_TIME_CHARA_ALL_EFFECT = 0f;

		public const float INVOKE_TIME_ENEMY_ALL_EFFECT = 0f;

		public const float INVOKE_TIME_SKILL_WORLD = 0f;

		public const float INVOKE_TIME_ENEMY_DAMAGE = 2.1f;

		public const float INVOKE_TIME_ENEMY_LOOP_EFFECT = 5.15f;

		public const float INVOKE_TIME_POSTACTION = 6f;

		public SpecialSkill_FLDAttack(Card card)
			: base(card)
		{
		}

		protected override void Initialize(Card card)
		{
			EnemyManager enemyMan = EL_Singleton<EnemyManager>.GetInstance();
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			SkillData skillData = card.param.spSkillData;
			int attr = GetSkillAttribute(skillData);
			string bundleName = string.Empty;
			// GetSkillAttribute returns only 0 to 4, so one of these branches always sets
			// bundleName.
			if (attr == 0)
			{
				bundleName = "EF_CH_FLDAttack_Fire_g8kmhj7i9l";
			}
			else if (attr == 1)
			{
				bundleName = "EF_CH_FLDAttack_Water_7kzvrp04ug";
			}
			else if (attr == 2)
			{
				bundleName = "EF_CH_FLDAttack_Thunder_1tbtuudacm";
			}
			else if (attr == 3)
			{
				bundleName = "EF_CH_FLDAttack_Dark_7ylk6rxomw";
			}
			else if (attr == 4)
			{
				bundleName = "EF_CH_FLDAttack_Light_lmpccriz7p";
			}
			battleSkillMgr.ClearBundleResourceList();
			battleSkillMgr.MakeBundleResourceList(bundleName, false);
			string bundleSuffix = GetBundleAttributeSuffix(attr);
			System.Collections.Generic.List<Enemy> list = new System.Collections.Generic.List<Enemy>();
			// Same target rule as the base: target 3 takes all living enemies, otherwise the
			// single final target.
			if (skillData.target == 3)
			{
				Enemy[] array = enemyMan.GetAllEnemy();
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
			SpCommand command = new SpCommand();
			command.invokeTime = 0f;
			command.funcAction = delegate
			{
				GameManager instance = EL_Singleton<GameManager>.I;
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(false);
				}
				EscapeBattleUI();
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 0f;
			command.funcAction = delegate
			{
				// Unlike the base, the battle map is removed here at once. The "_PS" camera clip
				// plays when QuizManager's backup state is Quiz.
				GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_CH_FLDAttack_3D_Cam" + bundleSuffix);
				if (gameObject != null)
				{
					gameObject.SetActive(true);
					AttachNotifyObject(gameObject);
					EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(false);
					_card.RemoveBattleMap();
					string clip = "EF_CH_FLDAttack_3D_Cam";
					if (EL_Singleton<QuizManager>.GetInstance().GetBackupState() == QuizManager.State.Quiz)
					{
						clip = "EF_CH_FLDAttack_3D_Cam_PS";
					}
					gameObject.GetComponent<UnityEngine.Animation>().Play(clip);
					UnityEngine.Camera effectCamera = gameObject.GetComponentInChildren<UnityEngine.Camera>();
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
				GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_CH_FLDAttack_3D_SkillWorld" + bundleSuffix);
				if (gameObject != null)
				{
					gameObject.SetActive(true);
					AttachNotifyObject(gameObject);
				}
				// The field effect's damage is fixed at 0 s. With attack 1000, rateParam 50 and a
				// 0.1 buff, the rate is 0.6, giving 1000 + 600 = 1600. A combo of 10 then adds 16,
				// so 1600 + 256 = 1856. Each int cast truncates.
				FieldBuffManager instance = EL_Singleton<FieldBuffManager>.GetInstance();
				if (!(instance == null))
				{
					int passiveSkillID = 0;
					float attackUpProb = 0f;
					_card.GetAttackUpBuff(out attackUpProb, out passiveSkillID);
					int attack = _card.CalcFinalAdvAttack();
					SkillData paramUp = _card.CalcSpecialSkillParamUp(SkillData.Type.FLDAttack);
					int rateParam = SSParam2 + paramUp.param2;
					int fieldParam = SSParam3 + paramUp.param3;
					int damage = attack;
					attackUpProb = (float)rateParam / 100f + attackUpProb;
					damage = attack + (int)((float)attack * attackUpProb);
					damage += (int)((float)damage * ((float)EL_Singleton<QuestManager>.GetInstance().comboNum * 0.01f));
					int cardActionDefenseHold = 0;
					int targetDefenseHold = 0;
					card.CalcDamageUpParam(ref cardActionDefenseHold, ref targetDefenseHold);
					// Condition 21 also passes SSParam5, SSParam6 and the card id; any other
					// condition passes 0, 0 and -1.
					if (skillData.condition == 21)
					{
						instance.SetFLDAttackEffectOnField(damage, passiveSkillID, attr, fieldParam, cardActionDefenseHold, targetDefenseHold, SSParam5, SSParam6, card.param.id);
					}
					else
					{
						instance.SetFLDAttackEffectOnField(damage, passiveSkillID, attr, fieldParam, cardActionDefenseHold, targetDefenseHold, 0, 0, -1L);
					}
				}
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 0f;
			command.funcAction = delegate
			{
				GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_CH_FLDAttack_3D_CharaAll" + bundleSuffix);
				if (gameObject != null)
				{
					gameObject.SetActive(true);
					AttachNotifyObject(gameObject);
					// The child path includes the attribute suffix. The card's big texture is
					// applied with no replacement or null check.
					UnityEngine.Transform transform = gameObject.transform.FindChild("EF_CH_FLDAttack_3D_CharaAll" + bundleSuffix + "_Offset/Chara/chara_card");
					if (transform != null)
					{
						Renderer component = transform.GetComponent<Renderer>();
						if (component != null && component.materials != null && component.materials.Length > 0)
						{
							component.materials[0].SetTexture("_MainTex", card.param.bigTexture);
						}
					}
				}
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 0f;
			command.funcAction = delegate
			{
				GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_CH_FLDAttack_3D_EnemyAll" + bundleSuffix);
				if (gameObject != null)
				{
					gameObject.SetActive(true);
					AttachNotifyObject(gameObject);
				}
			};
			m_commandList.Add(command);
			float index = 0f;
			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				Enemy enemy = list[i];
				// Hits are 0.1 s apart: the third target (index 2) is damaged at 2.3 s.
				float shift = 0.1f * index;
				command = new SpCommand();
				command.invokeTime = 2.1f + shift;
				command.funcAction = delegate
				{
					// The damage parameter is computed when the command fires, not in Initialize.
					SkillData.ContructParam parame = CalcContractParam(skillData, enemy);
					enemy.AddSSDamage(parame, false);
				};
				m_commandList.Add(command);
				index += 1f;
			}
			command = new SpCommand();
			command.invokeTime = 5.15f;
			command.funcAction = delegate
			{
				ReturnBgColor(new Color(0f, 0f, 0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
				EL_Singleton<BattleField>.I.ShowBattleField();
			};
			m_commandList.Add(command);
			command = new SpCommand();
			command.invokeTime = 6f;
			command.funcAction = delegate
			{
				GameManager instance = EL_Singleton<GameManager>.I;
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(true);
				}
				ReturnBattleUI();
				EL_Singleton<GameManager>.I.BattleCamera.gameObject.SetActive(true);
				// The effect camera is deactivated before DeckManager drops its reference to it.
				UnityEngine.Camera externalCamera = EL_Singleton<DeckManager>.I.ExternalCamera;
				if (externalCamera != null)
				{
					externalCamera.gameObject.SetActive(false);
				}
				EL_Singleton<DeckManager>.I.ResetExternalCamera();
			};
			m_commandList.Add(command);
		}

		/// <summary>
		/// Builds one target's direct damage. Percent skills use the card's attack as the base and
		/// add skillParam / 100 to the rate: SSParam 200 plus param 20 adds 2.2. Flat skills use
		/// skillParam as the base. The skill's own type is passed on as the damage type.
		/// </summary>
		private SkillData.ContructParam CalcContractParam(SkillData skillData, Enemy target)
		{
			int passiveSkillID = 0;
			float attackUpProb = 0f;
			_card.GetAttackUpBuff(out attackUpProb, out passiveSkillID);
			int skillParam = SSParam;
			SkillData paramUp = _card.CalcSpecialSkillParamUp(SkillData.Type.FLDAttack);
			skillParam += paramUp.param;
			int baseValue = 0;
			if (skillData.paramType == SkillData.PARAM_PERCENT)
			{
				baseValue = _card.CalcFinalAdvAttack();
				attackUpProb = (float)skillParam / 100f + attackUpProb;
			}
			else
			{
				baseValue = skillParam;
			}
			int attr = GetSkillAttribute(skillData);
			return EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(_card, target, attr, baseValue, attackUpProb, passiveSkillID, skillParam, 0, (SkillData.Type)skillData.type, Enemy.Damage.EffectType.Invalid, false);
		}

		/// <summary>
		/// The first flag equal to exactly 1 wins, in the order fire, water, thunder, dark, light;
		/// with none set, 0 is returned.
		/// </summary>
		private int GetSkillAttribute(SkillData skillData)
		{
			if (skillData.fire == 1)
			{
				return 0;
			}
			if (skillData.water == 1)
			{
				return 1;
			}
			if (skillData.thunder == 1)
			{
				return 2;
			}
			if (skillData.dark == 1)
			{
				return 3;
			}
			if (skillData.light == 1)
			{
				return 4;
			}
			return 0;
		}
	}
}
