/*
 * Builds the timed script for a multi-hit special attack. Initialize first works out the number of
 * slashes, the effect asset names, the slash angles and which hits raise the combo counter. It
 * then appends SpCommand entries, each a start time plus a delegate, to m_commandList. The
 * delegates run later and share captured locals, so the camera object, the current slash angle,
 * the angle queue and each hit's target list pass state from one command to the next. The script
 * opens the stage and a dedicated camera, plays a first slash and a log-spaced run of middle
 * slashes that alternate with sub-attribute slashes when there is a sub attribute, adds one or two
 * finishing slashes, and then restores the camera, UI and background.
 */
using UnityEngine;
using System.Collections.Generic;
using ex2D;

public partial class Card : Character {
	private partial class SpecialSkill_ChainSlash : SpecialSkill_EffectiveAttack
	{
		/// <summary>
		/// Mostly schedules work for later. Only a few things happen immediately: the bundle
		/// resource list is rebuilt, each target is chosen from the enemies alive right now, and
		/// IsHittingSkill is set on those targets. Everything visual or damaging happens inside the
		/// queued delegates.
		/// </summary>
		protected override void Initialize(Card card)
		{
			EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
			BattleSkillManager battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
			QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();

			// The same skillData feeds every damage command below through CalcContractParam.
			SkillData skillData = card.param.spSkillData;
			m_mainAttr = card.param.attr;
			// A value of -1 means the card has no sub attribute; every branch that adds sub
			// slashes tests for this value.
			m_subAttr = card.param.GetSubAttributeForChainSlash();

			// A target value of 3 makes each slash hit every living enemy. Any other value aims
			// each slash at one enemy taken from GetSlashFinalTarget.
			bool isAttackAll = (skillData.target == 3);

			int comboNumMaxForStatic = 0;
			// comboNumMax is the total number of slashes, never fewer than 3. With a sub attribute
			// it doubles, and comboNumMaxForStatic leaves out the first slash and both finishers.
			// Without one it leaves out the first slash and the single finisher. Either way, first
			// plus middle plus finishers equals comboNumMax. Example: SSParam2 = 5 gives 5 in
			// total and 3 middle slashes without a sub attribute, or 10 in total and 7 middle with
			// one.
			int comboNumMax = ((SSParam2 <= 3) ? 3 : SSParam2);
			if (m_subAttr != -1)
			{
				comboNumMax *= 2;
				comboNumMaxForStatic = comboNumMax - 3;
			}
			else
			{
				comboNumMaxForStatic = comboNumMax - 2;
			}

			// The number of final slashes that each add one to the quest combo count.
			int comboNumFinish = SSParam3;

			// バンドルアセット名作る
			string eftAtkAssetName = string.Empty;
			string xslAtkAssetName = string.Empty;
			string xslDmgAssetName = string.Empty;

			// The list is rebuilt for this skill. It gets the main effect and main slash assets,
			// plus the sub slash asset when there is a sub attribute.
			battleSkillManager.ClearBundleResourceList();
			// Unknown attributes fall back to the fire assets. eftAtkAssetName is only registered
			// in the bundle list; every slash command below builds its asset names from
			// xslAtkAssetName.
			switch (m_mainAttr)
			{
				case (int)Card.Attribute.FIRE:
					eftAtkAssetName = "EF_CH_ChainSlash_Fire_cuwnqw3j9a";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Fire_dfo1wwolap";
					break;
				case (int)Card.Attribute.WATER:
					eftAtkAssetName = "EF_CH_ChainSlash_Water_5stp1r25bm";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Water_zcnlc9pw5n";
					break;
				case (int)Card.Attribute.THUNDER:
					eftAtkAssetName = "EF_CH_ChainSlash_Thunder_dvk1uzr6ci";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Thunder_qhfudrf05y";
					break;
				case (int)Card.Attribute.DARK:
					eftAtkAssetName = "EF_CH_ChainSlash_Dark_ajynls9vdi";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Dark_xd9p2cacdd";
					break;
				case (int)Card.Attribute.LIGHT:
					eftAtkAssetName = "EF_CH_ChainSlash_Light_3wf4sv955x";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Light_im73e85349";
					break;
				default:
					eftAtkAssetName = "EF_CH_ChainSlash_Fire_cuwnqw3j9a";
					xslAtkAssetName = "EF_CH_ChainSlash_Slash_Fire_dfo1wwolap";
					break;
			}

			if (!string.IsNullOrEmpty(eftAtkAssetName))
			{
				battleSkillManager.MakeBundleResourceList(eftAtkAssetName, false);
			}

			if (!string.IsNullOrEmpty(xslAtkAssetName))
			{
				battleSkillManager.MakeBundleResourceList(xslAtkAssetName, true);
			}

			// The sub slash asset follows the sub attribute and also defaults to fire.
			// xslDmgAssetName stays empty when there is no sub attribute, and only the sub
			// branches read it.
			if (m_subAttr != -1)
			{
				switch (m_subAttr)
				{
					case (int)Card.Attribute.FIRE:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Fire_dfo1wwolap";
						break;
					case (int)Card.Attribute.WATER:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Water_zcnlc9pw5n";
						break;
					case (int)Card.Attribute.THUNDER:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Thunder_qhfudrf05y";
						break;
					case (int)Card.Attribute.DARK:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Dark_xd9p2cacdd";
						break;
					case (int)Card.Attribute.LIGHT:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Light_im73e85349";
						break;
					default:
						xslDmgAssetName = "EF_CH_ChainSlash_Slash_Fire_dfo1wwolap";
						break;
				}
				if (!string.IsNullOrEmpty(xslDmgAssetName))
				{
					battleSkillManager.MakeBundleResourceList(xslDmgAssetName, true);
				}
			}

			// 斬撃エフェクトの傾き作る
			List<float> slashRotateList = new List<float>(comboNumMaxForStatic);
			// Produces comboNumMaxForStatic + 1 angles in degrees: one for the first slash and one
			// for each middle slash. Each step moves toward the other sign by a random 30 to 90
			// degrees and is clamped to [-90, 90], so consecutive slashes lean in opposite
			// directions. Example: a start of 40 with a step of 70 gives -30; a following step of
			// 50 gives 20. An angle of exactly 0 counts as non-negative and moves down.
			float curSlashRotate = Random.Range(-90.0f, 90.0f);
			for (int i = 0; i <= comboNumMaxForStatic; i++)
			{
				float rotateFactor = Random.Range(30.0f, 90.0f);

				if (curSlashRotate < 0.0f)
				{
					curSlashRotate += rotateFactor;
				}
				else
				{
					curSlashRotate -= rotateFactor;
				}

				if (curSlashRotate < -90.0f)
				{
					curSlashRotate = -90.0f;
				}
				if (curSlashRotate > 90.0f)
				{
					curSlashRotate = 90.0f;
				}

				slashRotateList.Add(curSlashRotate);
			}

			// 連携(延長)処理作る
			List<int> xslExtendList = new List<int>(comboNumFinish);
			// Collects the combo indices comboNumMax, comboNumMax - 1, and so on down to
			// comboNumMax - comboNumFinish + 1, then sorts them ascending. Example: comboNumMax =
			// 5 and SSParam3 = 2 give [4, 5]. comboIdx rises by one per slash, so each check below
			// compares only the first element and removes it when it matches. An SSParam3 of zero
			// or less leaves the list empty.
			for (int i = comboNumMax - comboNumFinish, j = comboNumMax; i < j; j--)
			{
				xslExtendList.Add(j);
			}
			xslExtendList.Sort();

			// カメラ振動は別にエフェクト上に存在するためここでは行わない
			// 舞台へ行く
			SpCommand bgCmd = new SpCommand();
			bgCmd.invokeTime = 0.0f;
			// Runs at time 0. In defender or single 3D battles it hides the enemy UI and replaces
			// m_ssRareOrtho, which comboCmd later reads when it runs. It then hides the battle UI
			// and fades the background to black over 0.18.
			bgCmd.funcAction =
				delegate() {
					GameManager gameMgr = EL_Singleton<GameManager>.I;

					// 防衛時と隠しダンジョンはターン表示消す
					if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle())
					{
						EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(false);
						m_ssRareOrtho = DEFENDER_CAMERA_OUTHO_SIZE;
					}
					EscapeBattleUI();
					ChangeBgColor(gameMgr.defaultMulBGColor, new Color(0.0f, 0.0f, 0.0f), 0.18f, "RemoveBattleMap");
				};
			m_commandList.Add(bgCmd);

			// These are assigned only when camCmd runs. Later delegates read the captured
			// variables, so the shakes, the reset and the teardown see null if the camera root was
			// not found.
			GameObject camRootObj = null;
			GameObject camObj = null;
			SpCommand camCmd = new SpCommand();
			camCmd.invokeTime = 0.0f;
			// Swaps in the camera from the effect prefab. The battle camera is switched off, and
			// the prefab camera is handed to DeckManager, registered with PostEffectController and
			// passed to Utils.DisableCullingMaskForSpecialSkillLayer. camCmd2 at time 7 reverses
			// the camera swap.
			camCmd.funcAction =
				delegate()
				{
					camRootObj = battleSkillManager.SearchAndInstantiate("EF_CH_ChainSlash_Cam_Root");
					if (camRootObj != null)
					{
						camObj = camRootObj.transform.Find("EF_CH_ChainSlash_Cam").gameObject;
						camRootObj.SetActive(true);
						AttachNotifyObject(camRootObj);

						// ChainSlashは専用カメラで撮るのでEXカメラは非表示
						EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(false);

						// GameManagerのexCameraではないためPostEffect/DeckManagerを使って汚くやるよ
						Camera exCamera = camRootObj.GetComponentInChildren<Camera>();
						if (exCamera != null)
						{
							EL_Singleton<DeckManager>.I.SetExternalCamera(exCamera);
						}
						if (exCamera != null)
						{
							EL_Singleton<PostEffectController>.I.Register(exCamera);
							Utils.DisableCullingMaskForSpecialSkillLayer(exCamera);
						}
					}
				};
			m_commandList.Add(camCmd);

			// 連撃数WSに連撃がある場合はアイコンだけ差し替える
			// ※必ずマスターのコンボ情報から更新を行うこと
			SpCommand comboCmd = new SpCommand();
			comboCmd.invokeTime = INVOKE_TIME_CHAIN_PREPARE;
			// If no combo is running, the chain icon is first set up without animation. The chain
			// container is then bound using m_ssRareOrtho as it stands when this command runs, and
			// its icon is hidden until an extend command shows it.
			comboCmd.funcAction =
				delegate()
				{
					GameObject containerObj = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum;
					if (questMgr.comboNum <= 0)
					{
						EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().SetupChainIconWithoutAnim();
					}
					battleSkillManager.SetChainObject(containerObj, m_ssRareOrtho);
					battleSkillManager.HideChainIcon();
				};
			m_commandList.Add(comboCmd);

			// テクスチャ変更
			SpCommand texCmd = new SpCommand();
			texCmd.invokeTime = 0.0f;
			// Puts the card's big texture, or the replacement from GetChangeCardTexture when
			// IsChangeDefaultCardTexture holds and it returns one, on the first material of the
			// chara_card renderer. When no texture is available, the renderer is disabled instead.
			texCmd.funcAction =
				delegate()
				{
					GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate("EF_CH_ChainSlash_3D_CharaALL");
					if (eft_drawingObj != null)
					{
						eft_drawingObj.SetActive(true);
						AttachNotifyObject(eft_drawingObj);

						GameObject subObj = eft_drawingObj.transform.Find("EF_CH_ChainSlash_3D_Chara/Chara/chara_card").gameObject;
						if (subObj != null)
						{
							Renderer renderer = subObj.GetComponent<Renderer>();
							if (renderer != null)
							{
								if (renderer.materials != null && renderer.materials.Length > 0)
								{
									Texture2D tex = card.param.bigTexture;

									if (IsChangeDefaultCardTexture())
									{
										Texture2D changeTexture = GetChangeCardTexture();
										if (changeTexture != null)
										{
						                    tex = changeTexture;
											subObj.AddComponent<ExChangeCardTextureCtrl>();
										}
									}

									if( tex == null ) {
										renderer.enabled = false;
										return;
									}

									renderer.materials[0].SetTexture("_MainTex", tex);
								}
							}
						}
					}
				};
			m_commandList.Add(texCmd);

			// comboIdx counts the slashes already scheduled and is compared with xslExtendList.
			// slashRotate carries the angle picked by an attack command over to the damage-effect
			// command that follows it.
			int comboIdx = 0;
			float slashRotate = 0.0f;

			// 一撃目ぶった斬り
			{
				// Targets are fixed now, while the commands are being built. In all-target mode
				// they are all non-null living enemies; otherwise they are one enemy from
				// GetSlashFinalTarget. The delegates capture this list, so replacing its contents
				// later also redirects the matching damage command.
				List<Enemy> targetList = new List<Enemy>();
				if (isAttackAll)
				{
					Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
					for (int i = 0; i < enemies.Length; i++)
					{
						if (enemies[i] != null)
						{
							if (!enemies[i].IsDead()) targetList.Add(enemies[i]);
						}
					}
				}
				else
				{
					targetList.Add(GetSlashFinalTarget());
				}

				for (int i = 0; i < targetList.Count; i++)
				{
					targetList[i].IsHittingSkill = true;
				}

				// エフェクトとSEの差し替え
				SpCommand slashAtkCmd = new SpCommand();
				slashAtkCmd.invokeTime = INVOKE_TIME_EFFECT_FIRST_SLASH;
				// By the time this effect plays, a single target may already have died from
				// earlier hits. Unless enemyMgr.IsDeadWithoutRevival returns true, a new target is
				// picked and written into the shared list, so the damage command hits it as well.
				slashAtkCmd.funcAction =
					delegate()
					{
						// ダメージの時点だとすでに死んでる場合がある。
						// 先に一階層目のエネミーからダメージを通して
						// あたっていくので、一番場に近いエネミー対象の場合はすでに死んでることがある
						// その場合はターゲットに選ばれなかったエネミーに抱きつく
						Enemy eft_target = null;
						if (!isAttackAll)
						{
							eft_target = targetList[0];
							if (eft_target.IsDead() && !enemyMgr.IsDeadWithoutRevival())
							{
								eft_target = GetSlashFinalTarget();
								eft_target.IsHittingSkill = true;
								targetList.Clear();
								targetList.Add(eft_target);
							}
						}
						string atkAssetName = MakeATKAssetNameS(xslAtkAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(atkAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());

							// Reads the front angle without removing it. The damage-effect command
							// reuses it through slashRotate and then removes it, so an
							// attack/damage pair uses up one angle whenever both effects are
							// found.
							if (slashRotateList != null && slashRotateList.Count > 0)
							{
								slashRotate = slashRotateList[0];
								eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
							}
							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				// Incremented while building, not when the command runs. comboIdx is therefore 1
				// for the first slash, and the extend check below matches index 1.
				comboIdx++;
				m_commandList.Add(slashAtkCmd);

				SpCommand slashDmgCmd = new SpCommand();
				slashDmgCmd.invokeTime = INVOKE_TIME_EFFECT_FIRST_DMG;
				slashDmgCmd.funcAction =
					delegate()
					{
						string dmgAssetName = MakeDMGAssetNameS(xslAtkAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(dmgAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
							if (slashRotateList != null && slashRotateList.Count > 0)
							{
								eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
								// Shakes the dedicated camera along the slash angle, then drops
								// the front angle so the next attack command reads the following
								// one.
								ProcCameraShake(camObj, slashRotate);
								slashRotateList.Remove(slashRotateList[0]);
							}
							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				m_commandList.Add(slashDmgCmd);

				// 最後のスラッシュだった場合はさらに特別な物を出す
				if (xslExtendList.Count > 0)
				{
					int extend = xslExtendList[0];
					if (extend == comboIdx)
					{
						// 最後を表示
						SpCommand extendCmd = new SpCommand();
						extendCmd.invokeTime = INVOKE_TIME_EFFECT_FIRST_DMG;
						extendCmd.funcAction =
							delegate()
							{
								// Shows the chain icon only if a combo was already counted, then
								// adds one to the combo. It runs at the same time as the hit it
								// belongs to.
								if (questMgr.comboNum > 0)
								{
									battleSkillManager.ShowChainIcon();
								}
								questMgr.AddComboNum(1, true);
							};
						m_commandList.Add(extendCmd);
						xslExtendList.Remove(extend);
					}
				}

				// ダメージ
				SpCommand dmgCmd = new SpCommand();
				dmgCmd.invokeTime = INVOKE_TIME_EFFECT_FIRST_DMG;
				dmgCmd.funcAction =
					delegate ()
					{
						//ダメージ計算
						for (int i = 0; i < targetList.Count; i++)
						{
							// Damage is computed per target at the moment the command runs. The
							// first slash calls CalcContractParam without the sub flag that later
							// hits pass.
							SkillData.ContructParam param = CalcContractParam(skillData, targetList[i]);
							targetList[i].AddSSDamage(param, true);
						}
					};
				m_commandList.Add(dmgCmd);
			}

			// 二撃目以降もろもろ
			float xslSlashInterval = TIME_SLASH;
			float curTime = 0.0f;
			for (int i = 0; i < comboNumMaxForStatic; i++)
			{
				// Spaces the middle slashes on a log curve from INVOKE_TIME_EFFECT_FIRST_SLASH up
				// to that time plus TIME_SLASH, so the gaps shrink as the chain goes on. comboIdx
				// enters this loop at 1 and reaches comboNumMaxForStatic on the last pass, giving
				// log(n + 1, n + 1) = 1. With 3 middle slashes the factors are 0.5, about 0.79 and
				// 1. The effect, extend and damage commands for the same slash run 0.1 later.
				curTime = (INVOKE_TIME_EFFECT_FIRST_SLASH + xslSlashInterval * Mathf.Log(comboIdx + 1, comboNumMaxForStatic + 1));
				float curTime2 = curTime + 0.1f;

				// インクリを入れると、偶数倍のコンボ数分サブの斬撃が入る
				bool isSub = ((comboIdx % 2) == 1 && m_subAttr != -1);

				List<Enemy> targetList = new List<Enemy>();
				if (isAttackAll)
				{
					Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
					for (int j = 0; j < enemies.Length; j++)
					{
						if (enemies[j] != null)
						{
							if (!enemies[j].IsDead()) targetList.Add(enemies[j]);
						}
					}
				}
				else
				{
					// Passing isSub lets GetSlashFinalTarget choose differently for sub and main
					// hits.
					targetList.Add(GetSlashFinalTarget(isSub));
				}

				for (int j = 0; j < targetList.Count; j++)
				{
					targetList[j].IsHittingSkill = true;
				}

				// サブ
				if (m_subAttr != -1 && isSub)
				{
					// エフェクトとSEの差し替え
					SpCommand slashAtkCmd = new SpCommand();
					slashAtkCmd.invokeTime = curTime;
					slashAtkCmd.funcAction =
						delegate()
						{
							// ダメージの時点だとすでに死んでる場合がある。
							// 先に一階層目のエネミーからダメージを通して
							// あたっていくので、一番場に近いエネミー対象の場合はすでに死んでることがある
							// その場合はターゲットに選ばれなかったエネミーに抱きつく
							Enemy eft_target = null;
							if (!isAttackAll)
							{
								eft_target = targetList[0];
								if (eft_target.IsDead() && !enemyMgr.IsDeadWithoutRevival())
								{
									eft_target = GetSlashFinalTarget(isSub);
									eft_target.IsHittingSkill = true;
									targetList.Clear();
									targetList.Add(eft_target);
								}
							}
							string atkAssetName = MakeATKAssetNameS(xslDmgAssetName);
							GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(atkAssetName);
							if (eft_drawingObj != null)
							{
								// エネミー対象で決まるので自分で指定する必要ナシ
								eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());

								if (slashRotateList != null && slashRotateList.Count > 0)
								{
									slashRotate = slashRotateList[0];
									eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
								}
								eft_drawingObj.SetActive(true);
								AttachNotifyObject(eft_drawingObj);
							}
						};
					// As with every slash, comboIdx advances during the build, so the extend check
					// right after it sees this slash's index.
					comboIdx++;
					m_commandList.Add(slashAtkCmd);

					// エフェクトの差し替え
					SpCommand slashDmgCmd = new SpCommand();
					slashDmgCmd.invokeTime = curTime2;
					slashDmgCmd.funcAction =
						delegate()
						{
							string dmgAssetName = MakeDMGAssetNameS(xslDmgAssetName);
							GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(dmgAssetName);
							if (eft_drawingObj != null)
							{
								// エネミー対象で決まるので自分で指定する必要ナシ
								eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
								if (slashRotateList != null && slashRotateList.Count > 0)
								{
									eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
									ProcCameraShake(camObj, slashRotate);
									slashRotateList.Remove(slashRotateList[0]);
								}
								eft_drawingObj.SetActive(true);
								AttachNotifyObject(eft_drawingObj);
							}
						};
					m_commandList.Add(slashDmgCmd);

					// 最後のスラッシュだった場合はさらに特別な物を出す
					if (xslExtendList.Count > 0)
					{
						int extend = xslExtendList[0];
						if (extend == comboIdx)
						{
							// 最後を表示
							SpCommand extendCmd = new SpCommand();
							extendCmd.invokeTime = curTime2;
							extendCmd.funcAction =
								delegate()
								{
									if (questMgr.comboNum > 0)
									{
										battleSkillManager.ShowChainIcon();
									}
									questMgr.AddComboNum(1, true);
								};

							m_commandList.Add(extendCmd);
							xslExtendList.Remove(extend);
						}
					}

					// ダメージ
					SpCommand dmgCmd = new SpCommand();
					dmgCmd.invokeTime = curTime2;
					dmgCmd.funcAction =
						delegate ()
						{
							//ダメージ計算
							for (int j = 0; j < targetList.Count; j++)
							{
								SkillData.ContructParam param = CalcContractParam(skillData, targetList[j], isSub);
								targetList[j].AddSSDamage(param, true);
							}
						};
					m_commandList.Add(dmgCmd);
					// サブではない
				}
				else
				{
					// エフェクトとSEの差し替え
					SpCommand slashAtkCmd = new SpCommand();
					slashAtkCmd.invokeTime = curTime;
					slashAtkCmd.funcAction =
						delegate()
						{
							// ダメージの時点だとすでに死んでる場合がある。
							// 先に一階層目のエネミーからダメージを通して
							// あたっていくので、一番場に近いエネミー対象の場合はすでに死んでることがある
							// その場合はターゲットに選ばれなかったエネミーに抱きつく
							Enemy eft_target = null;
							if (!isAttackAll)
							{
								eft_target = targetList[0];
								if (eft_target.IsDead() && !enemyMgr.IsDeadWithoutRevival())
								{
									eft_target = GetSlashFinalTarget(isSub);
									eft_target.IsHittingSkill = true;
									targetList.Clear();
									targetList.Add(eft_target);
								}
							}
							string atkAssetName = MakeATKAssetNameS(xslAtkAssetName);
							GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(atkAssetName);
							if (eft_drawingObj != null)
							{
								// エネミー対象で決まるので自分で指定する必要ナシ
								eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());

								if (slashRotateList != null && slashRotateList.Count > 0)
								{
									slashRotate = slashRotateList[0];
									eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
								}
								eft_drawingObj.SetActive(true);
								AttachNotifyObject(eft_drawingObj);
							}
						};
					comboIdx++;
					m_commandList.Add(slashAtkCmd);

					// エフェクトの差し替え
					SpCommand slashDmgCmd = new SpCommand();
					slashDmgCmd.invokeTime = curTime2;
					slashDmgCmd.funcAction =
						delegate()
						{
							string dmgAssetName = MakeDMGAssetNameS(xslAtkAssetName);
							GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(dmgAssetName);
							if (eft_drawingObj != null)
							{
								// エネミー対象で決まるので自分で指定する必要ナシ
								eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
								if (slashRotateList != null && slashRotateList.Count > 0)
								{
									eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, slashRotate));
									ProcCameraShake(camObj, slashRotate);
									slashRotateList.Remove(slashRotateList[0]);
								}
								eft_drawingObj.SetActive(true);
								AttachNotifyObject(eft_drawingObj);
							}
						};
					m_commandList.Add(slashDmgCmd);

					// 最後のスラッシュだった場合はさらに特別な物を出す
					if (xslExtendList.Count > 0)
					{
						int extend = xslExtendList[0];
						if (extend == comboIdx)
						{
							// 最後を表示
							SpCommand extendCmd = new SpCommand();
							extendCmd.invokeTime = curTime2;
							extendCmd.funcAction =
								delegate()
								{
									if (questMgr.comboNum > 0)
									{
										battleSkillManager.ShowChainIcon();
									}
									questMgr.AddComboNum(1, true);
								};

							m_commandList.Add(extendCmd);
							xslExtendList.Remove(extend);
						}
					}

					// ダメージ
					SpCommand dmgCmd = new SpCommand();
					dmgCmd.invokeTime = curTime2;
					dmgCmd.funcAction =
						delegate ()
						{
							//ダメージ計算
							for (int j = 0; j < targetList.Count; j++)
							{
								SkillData.ContructParam param = CalcContractParam(skillData, targetList[j], isSub);
								targetList[j].AddSSDamage(param, true);
							}
						};
					m_commandList.Add(dmgCmd);
				}
			}

			// Returns the dedicated camera to its local origin before the finishing slashes,
			// clearing any offset left over from the middle slashes.
			SpCommand prepFnishCmd = new SpCommand();
			prepFnishCmd.invokeTime = INVOKE_TIME_EFFECT_PREPARE_FINISH;
			prepFnishCmd.funcAction =
				delegate()
				{
					if (camObj != null)
					{
						camObj.transform.localPosition = Vector3.zero;
						camObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
					}
				};
			m_commandList.Add(prepFnishCmd);

			// メインの1つ
			{
				// Main finisher: uses the L asset names with the attack at a fixed 5.0, and its
				// damage is flagged isLast. Its angle is fixed rather than taken from
				// slashRotateList: -45 when a sub finisher follows, 93 in all-target mode, and
				// otherwise whatever rotation the instantiated object already has.
				List<Enemy> targetList = new List<Enemy>();
				if (isAttackAll)
				{
					Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
					for (int i = 0; i < enemies.Length; i++)
					{
						if (enemies[i] != null)
						{
							if (!enemies[i].IsDead()) targetList.Add(enemies[i]);
						}
					}
				}
				else
				{
					targetList.Add(GetSlashFinalTarget());
				}

				for (int i = 0; i < targetList.Count; i++)
				{
					targetList[i].IsHittingSkill = true;
				}

				// エフェクトとSEの差し替え
				SpCommand slashAtkCmd = new SpCommand();
				slashAtkCmd.invokeTime = 5.0f;
				slashAtkCmd.funcAction =
					delegate()
					{
						// ダメージの時点だとすでに死んでる場合がある。
						// 先に一階層目のエネミーからダメージを通して
						// あたっていくので、一番場に近いエネミー対象の場合はすでに死んでることがある
						// その場合はターゲットに選ばれなかったエネミーに抱きつく
						Enemy eft_target = null;
						if (!isAttackAll)
						{
							eft_target = targetList[0];
							if (eft_target.IsDead() && !enemyMgr.IsDeadWithoutRevival())
							{
								eft_target = GetSlashFinalTarget();
								eft_target.IsHittingSkill = true;
								targetList.Clear();
								targetList.Add(eft_target);
							}
						}
						string atkAssetName = MakeATKAssetNameL(xslAtkAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(atkAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
							
                            // サブがある場合
                            if (m_subAttr != -1)
							{
								eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -45.0f));
							}
							else if (isAttackAll)
							{
								eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 93.0f));
							}

							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				m_commandList.Add(slashAtkCmd);

				// Incremented after the attack command is added, unlike the earlier slashes, but
				// still before the extend check, so the matched index is the same.
				comboIdx++;
				SpCommand slashDmgCmd = new SpCommand();
				slashDmgCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
				slashDmgCmd.funcAction =
					delegate()
					{
						string dmgAssetName = MakeDMGAssetNameL(xslAtkAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(dmgAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				m_commandList.Add(slashDmgCmd);

				if (xslExtendList.Count > 0)
				{
					int extend = xslExtendList[0];
					if (extend == comboIdx)
					{
						// 最後を表示
						SpCommand extendCmd = new SpCommand();
						extendCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
						extendCmd.funcAction =
							delegate()
							{
								if (questMgr.comboNum > 0)
								{
									battleSkillManager.ShowChainIcon();
								}
								questMgr.AddComboNum(1, true);
							};
						m_commandList.Add(extendCmd);
						xslExtendList.Remove(extend);
					}
				}

				// ダメージ
				SpCommand dmgCmd = new SpCommand();
				dmgCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
				dmgCmd.funcAction =
					delegate ()
					{
						//ダメージ計算
						for (int i = 0; i < targetList.Count; i++)
						{
							SkillData.ContructParam param = CalcContractParam(skillData, targetList[i], false);
							// isLast is set only on the finishing hits, the main one here and the
							// sub one below.
							param.isLast = true;
							targetList[i].AddSSDamage(param, true);
						}
					};
				m_commandList.Add(dmgCmd);
			}

			// 最後のサブの1つ
			if (m_subAttr != -1)
			{
				// Sub finisher, built only when there is a sub attribute. It mirrors the main
				// finisher at the same times, using the sub assets, a fixed 45 degree angle
				// against the main finisher's -45, and isLast damage with the sub flag. It is
				// slash number comboNumMax, the last index the extend list can reach.
				List<Enemy> targetList = new List<Enemy>();
				if (isAttackAll)
				{
					Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
					for (int i = 0; i < enemies.Length; i++)
					{
						if (enemies[i] != null)
						{
							if (!enemies[i].IsDead()) targetList.Add(enemies[i]);
						}
					}
				}
				else
				{
					targetList.Add(GetSlashFinalTarget(true));
				}

				for (int i = 0; i < targetList.Count; i++)
				{
					targetList[i].IsHittingSkill = true;
				}

				// エフェクトとSEの差し替え
				SpCommand slashAtkCmd = new SpCommand();
				slashAtkCmd.invokeTime = 5.0f;
				slashAtkCmd.funcAction =
					delegate()
					{
						// ダメージの時点だとすでに死んでる場合がある。
						// 先に一階層目のエネミーからダメージを通して
						// あたっていくので、一番場に近いエネミー対象の場合はすでに死んでることがある
						// その場合はターゲットに選ばれなかったエネミーに抱きつく
						Enemy eft_target = null;
						if (!isAttackAll)
						{
							eft_target = targetList[0];
							if (eft_target.IsDead() && !enemyMgr.IsDeadWithoutRevival())
							{
								eft_target = GetSlashFinalTarget(true);
								eft_target.IsHittingSkill = true;
								targetList.Clear();
								targetList.Add(eft_target);
							}
						}
						string atkAssetName = MakeATKAssetNameL(xslDmgAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(atkAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
							eft_drawingObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 45.0f));

							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				m_commandList.Add(slashAtkCmd);

				comboIdx++;
				SpCommand slashDmgCmd = new SpCommand();
				slashDmgCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
				slashDmgCmd.funcAction =
					delegate()
					{
						string dmgAssetName = MakeDMGAssetNameL(xslDmgAssetName);
						GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate(dmgAssetName);
						if (eft_drawingObj != null)
						{
							// エネミー対象で決まるので自分で指定する必要ナシ
							eft_drawingObj.transform.position = GetTargetPosition(targetList.ToArray());
							eft_drawingObj.SetActive(true);
							AttachNotifyObject(eft_drawingObj);
						}
					};
				m_commandList.Add(slashDmgCmd);

				if (xslExtendList.Count > 0)
				{
					int extend = xslExtendList[0];
					if (extend == comboIdx)
					{
						// 最後を表示
						SpCommand extendCmd = new SpCommand();
						extendCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
						extendCmd.funcAction =
							delegate()
							{
								if (questMgr.comboNum > 0)
								{
									battleSkillManager.ShowChainIcon();
								}
								questMgr.AddComboNum(1, true);
							};
						m_commandList.Add(extendCmd);
						xslExtendList.Remove(extend);
					}
				}

				// ダメージ
				SpCommand dmgCmd = new SpCommand();
				dmgCmd.invokeTime = INVOKE_TIME_EFFECT_FINISH_DMG;
				dmgCmd.funcAction =
					delegate ()
					{
						//ダメージ計算
						for (int i = 0; i < targetList.Count; i++)
						{
							SkillData.ContructParam param = CalcContractParam(skillData, targetList[i], true);
							param.isLast = true;
							targetList[i].AddSSDamage(param, true);
						}
					};
				m_commandList.Add(dmgCmd);
			}


			// ENEMY ALLのエフェクト
			SpCommand enemyAllCmd = new SpCommand();
			// Plays the EnemyAll effect and calls EnemyManager.ClearFlagHittingSkill, which pairs
			// with the IsHittingSkill flags set on every target during the build.
			enemyAllCmd.invokeTime = INVOKE_TIME_EFFECT_ENEMYALL;
			enemyAllCmd.funcAction =
				delegate() {
					GameObject eft_drawingObj = battleSkillManager.SearchAndInstantiate("EF_CH_ChainSlash_3D_EnemyAll_ATK_L");
					if (eft_drawingObj != null)
					{
						eft_drawingObj.SetActive(true);
						AttachNotifyObject(eft_drawingObj);
					}
					EL_Singleton<EnemyManager>.GetInstance().ClearFlagHittingSkill();
				};
			m_commandList.Add(enemyAllCmd);

			SpCommand comboCmd2 = new SpCommand();
			// Releases the chain container that comboCmd bound.
			comboCmd2.invokeTime = INVOKE_TIME_CHAIN_RETURN;
			comboCmd2.funcAction =
				delegate()
				{
					battleSkillManager.ReleaseChainObject();
				};
			m_commandList.Add(comboCmd2);

			// カメラ氏ね
			SpCommand camCmd2 = new SpCommand();
			// Teardown at time 7. It hides the dedicated camera root, re-enables the battle
			// camera, clears the external camera and restores the enemy UI in the same modes that
			// hid it. It then brings back the battle UI, the background and the battle field.
			camCmd2.invokeTime = 7.0f;
			camCmd2.funcAction =
				delegate()
				{
					if (camRootObj != null)
					{
						camRootObj.SetActive(false);
					}
					GameManager gameMgr = EL_Singleton<GameManager>.I;
					gameMgr.BattleCamera.gameObject.SetActive(true);
					EL_Singleton<DeckManager>.I.ResetExternalCamera();

					if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle())
					{
						EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(true);
					}
					ReturnBattleUI();
					ReturnBgColor(new Color(0.0f, 0.0f, 0.0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
					EL_Singleton<BattleField>.I.ShowBattleField();
				};
			m_commandList.Add(camCmd2);
		}
	}
}
