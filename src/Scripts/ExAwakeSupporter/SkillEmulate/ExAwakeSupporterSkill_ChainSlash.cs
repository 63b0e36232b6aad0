/*
 * Runs a multi-slash chain skill. CreateSkillActionList builds one timed damage action per slash
 * plus a closing action, and CreatePostSkillActionList supplies the step that restores the chain
 * counter display. Predicted damage for every slash is added to each target's contractDamage while
 * the list is built. The hits, sounds, effects and chain increases happen later, when each action
 * runs. On the first slash started from an event key, the chain counter is moved to the external
 * UI camera's layer and shifted by the distance between the cameras. The post action undoes this
 * with the same stored offset, so the two must run in that order.
 */
using UnityEngine;

public class ExAwakeSupporterSkill_ChainSlash : ExAwakeSupporterSkillBase {
  /// <summary>
  /// Layer that the post action returns the chain counter and the chain field buff effects to.
  /// </summary>
  static readonly string LAYER_NAME_FOR_UI_CAM = "QuizUI";
  /// <summary>
  /// Bounds, in degrees, for the random z rotation given to each after-play effect.
  /// </summary>
  const float MAX_ROTATION_Z_AFTER_PLAY_EFFECT = 30.0f;
  const float MIN_ROTATION_Z_AFTER_PLAY_EFFECT = -30.0f;
  /// <summary>
  /// Wait after each slash action. The closing action uses TIME_INTERVAL_AFTER_LAST_ATTACK instead.
  /// </summary>
  const float TIME_INTERVAL_ATTACK = 0.25f;
  const float TIME_INTERVAL_AFTER_LAST_ATTACK = 0.1f;
  /// <summary>
  /// Offset written by AdjustChainObjectSettingForFirstAttack and subtracted by
  /// ResetChainObjectSettingForPostAction. While it is zero, the reset leaves the position
  /// unchanged.
  /// </summary>
  Vector3 m_cameraDistance = Vector3.zero;

  public override void Setup(SkillData skillData, ExAwakeSupporterBundleController _bundleCtrl) {
    base.Setup(skillData, _bundleCtrl);
  }

  /// <summary>
  /// The single post action puts the chain counter and its field buff effects back on the UI layer
  /// and undoes the camera shift.
  /// </summary>
  public override System.Collections.Generic.List<System.Action> CreatePostSkillActionList() {
    System.Collections.Generic.List<System.Action> skillActionList = new System.Collections.Generic.List<System.Action>();
    skillActionList.Add(ResetChainObjectSettingForPostAction);
    return skillActionList;
  }

  public override System.Collections.Generic.List<ExAwakeSupporterSkillActionBase> CreateSkillActionList() {
    System.Collections.Generic.List<ExAwakeSupporterSkillActionBase> behaviorList = new System.Collections.Generic.List<ExAwakeSupporterSkillActionBase>();
    // Without skill data there are no slashes, so the closing action is not added either.
    if (m_skillData == null) {
      return behaviorList;
    }

    // param2 is the slash count. A count of zero builds no actions at all.
    int slashCount = m_skillData.param2;
    int[] slashChainNum = new int[slashCount];
    int skillAttr = Utils.GetAttrIndexByAttrBit(m_skillData.MakeAttributeBit());

    // 下記のように計算すれば各攻撃のチェイン増加値の合計は加算予定値と一致する
    int totalChainNum = m_skillData.param3;
    // Each non-final slash gets the floor of its cumulative share minus what was already handed
    // out, and the last slash takes the remainder. For example, param3 10 over 3 slashes gives a
    // base of 3.33, so the slashes get 3 (floor 3.33), 3 (floor 6.67 minus 3) and 4 (10 minus 6).
    float stepByStepBaseValue = (float)totalChainNum / slashCount;
    int lastStepValue = 0;
    for (int i = 0; i < slashCount; ++i) {
      if (i == slashCount - 1) {
        int lastStepChain = totalChainNum - lastStepValue;
        slashChainNum[i] = lastStepChain;
      } else {
        int currentStepChain = Mathf.FloorToInt(stepByStepBaseValue * (i + 1)) - lastStepValue;
        slashChainNum[i] = currentStepChain;
        lastStepValue += currentStepChain;
      }
    }

    // Target of the previous single-target slash. Once
    // EnemyManager.IsDeadOrDeathContractWithoutRevival reports true, later slashes reuse it
    // instead of the target returned by GetFinalTarget.
    Enemy bufferdTargetForEnemyDead = null;

    for (int i = 0; i < slashCount; ++i) {
      ExAwakeSupporterSkillActionBase attackAction = new ExAwakeSupporterSkillActionBase();
      int currentStepAddChainNum = slashChainNum[i];

      if (m_skillData.target == (int)SkillData.Target.All) {
        System.Collections.Generic.List<Enemy> targetList = new System.Collections.Generic.List<Enemy>();
        var allEnemies = EnemyManager.I.GetAllEnemy();
        for (int j = 0, jMax = allEnemies.Length; j < jMax; ++j) {
          var enemy = allEnemies[j];
          // Predicted damage goes into contractDamage now, at build time. It is added once per
          // slash for each enemy that is neither dead nor death-contracted.
          if (!enemy.IsDead() && !enemy.IsDeathContruct()) {
            int singleSlashDamage = Utils.CalculateSSDamageIgnoreCombo(m_skillData.param, 0, skillAttr, enemy.param.attr, 1.0f, SkillData.Type.Attack);
            int fixedSingleSlashDamage = enemy.FixDamageWithBuff(singleSlashDamage, skillAttr, false, null);
            enemy.contractDamage += fixedSingleSlashDamage;
          }
          // Dead enemies are listed too. At run time they get the hitting flag, sound and effect,
          // but no damage.
          targetList.Add(enemy);
        }
        
        // The loop variable is copied because a for loop's variable is shared by every lambda
        // created in it. indexer is 0 only in the first slash's action.
        int indexer = i;
        attackAction.action = new System.Action<ExAwakeSupporterSkillActionSetupParam>((setupParam) => {
          bool needDamageEffect = !setupParam.isImmediate;
          // The after-play effect is attached only on a normal timed run, not on an immediate run
          // or one started from an event key.
          bool needKindleAnim = (!setupParam.isImmediate && !setupParam.isProcessedFromEventKey);
          if (indexer == 0 && setupParam.isProcessedFromEventKey) {
            AdjustChainObjectSettingForFirstAttack();
          }
          for (int j = 0, jMax2 = targetList.Count; j < jMax2; ++j) {
            int damageValue = m_skillData.param;
            Enemy target = targetList[j];
            AddDamageAndPlayEffect(target, damageValue, skillAttr, needKindleAnim, needDamageEffect);
          }

          if (QuestManager.IsValid() && BattleSkillManager.IsValid()) {
            // Adds this slash's share of the chain total, so once all slashes have run the combo
            // has grown by param3.
            QuestManager.I.AddComboNum(currentStepAddChainNum, true);

            if (QuestManager.I.comboNum > 0) {
              BattleSkillManager.I.ShowChainIcon();
            }
          }
        });
      } else if (m_skillData.target == (int)SkillData.Target.One) {
        Enemy target = GetFinalTarget(skillAttr);
        if (EnemyManager.I.IsDeadOrDeathContractWithoutRevival() && bufferdTargetForEnemyDead != null) {
          target = bufferdTargetForEnemyDead;
        }
        bufferdTargetForEnemyDead = target;
        // A slash without a target gets no action, so its share of the chain total is never added.
        if (target == null) {
          continue;
        }
        
        // Same up-front contractDamage increase as the all-target branch, here for this slash's
        // single target.
        if (!target.IsDead() && !target.IsDeathContruct()) {
          int singleSlashDamage = Utils.CalculateSSDamageIgnoreCombo(m_skillData.param, 0, skillAttr, target.param.attr, 1.0f, SkillData.Type.Attack);
          int fixedSingleSlashDamage = target.FixDamageWithBuff(singleSlashDamage, skillAttr, false, null);
          target.contractDamage += fixedSingleSlashDamage;
        }

        int indexer = i;
        attackAction.action = new System.Action<ExAwakeSupporterSkillActionSetupParam>((setupParam) => {
          bool needDamageEffect = !setupParam.isImmediate;
          bool needKindleAnim = (!setupParam.isImmediate && !setupParam.isProcessedFromEventKey);
          int damageValue = m_skillData.param;
          if (indexer == 0 && setupParam.isProcessedFromEventKey) {
            AdjustChainObjectSettingForFirstAttack();
          }
          AddDamageAndPlayEffect(target, damageValue, skillAttr, needKindleAnim, needDamageEffect);

          if (QuestManager.IsValid() && BattleSkillManager.IsValid()) {
            QuestManager.I.AddComboNum(currentStepAddChainNum, true);

            if (QuestManager.I.comboNum > 0) {
              BattleSkillManager.I.ShowChainIcon();
            }
          }
        });
      }

      attackAction.actionWaitSec = TIME_INTERVAL_ATTACK;
      // Every slash counts as a damage action. The closing action below does not.
      attackAction.isDamageAction = true;
      behaviorList.Add(attackAction);
    }

    // The closing action exists only when at least one slash does. It clears the hitting-skill
    // flags set during the slashes, except on immediate runs.
    if (behaviorList.Count > 0) {
      ExAwakeSupporterSkillActionBase lastAction = new ExAwakeSupporterSkillActionBase();
      lastAction.action = ((setupParam) => {
        if (!setupParam.isImmediate && EnemyManager.IsValid()) {
          EnemyManager.I.ClearFlagHittingSkill();
        }
      });
      lastAction.actionWaitSec = TIME_INTERVAL_AFTER_LAST_ATTACK;
      lastAction.isDamageAction = false;
      behaviorList.Add(lastAction);
    }

    return behaviorList;
  }

  /// <summary>
  /// Marks the target as hit, deals damage if it is still alive, and plays an attack sound chosen
  /// by attribute matchup. When needBundleSkipEffect is true, it also parents the bundle's
  /// after-play effect to the target.
  /// </summary>
  void AddDamageAndPlayEffect(Enemy target, int damageValue, int skillAttr, bool needBundleSkipEffect, bool needDamageFont) {
    // 攻撃前にIsHittingSkillをtrueにする(死亡時のEnemyモデルアニメを変更するため)
    target.IsHittingSkill = true;

    if (!target.IsDead()) {
      target.AddDamageByExAwakeSupporter(damageValue, skillAttr, false, false, needDamageFont, false, false);
    }

    // GetAttackSEIndex indexes its table by skillAttr, so no sound is played when the attribute is
    // -1.
    if (skillAttr != -1) {
      SoundManager.SE seIndex = GetAttackSEIndex(skillAttr, target.GetAttr());
      SoundManager.GetInstance().PlaySE(seIndex, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    if (m_bundleCtrl != null) {
      if (needBundleSkipEffect) {
        GameObject effect = m_bundleCtrl.GetAfterPlayEffect(m_skillData.type);
        if (effect != null) {
          effect.transform.parent = target.transform;
          effect.transform.localPosition = Vector3.zero;
          // Each effect gets its own random tilt between -30 and 30 degrees around z.
          float zRotation = Random.Range(MIN_ROTATION_Z_AFTER_PLAY_EFFECT, MAX_ROTATION_Z_AFTER_PLAY_EFFECT);
          effect.transform.localRotation = Quaternion.Euler(0f, 0f, zRotation);
        }
      }
    }
  }

  /// <summary>
  /// Moves the chain counter to the external UI camera's layer. When both cameras exist, it also
  /// shifts the counter by their x/y distance, moves the chain field buff effects with it, hands it
  /// to BattleSkillManager and hides the chain icon.
  /// </summary>
  void AdjustChainObjectSettingForFirstAttack() {
    GameObject chainNumObj = GameManager.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum;
    // With no combo yet, the chain icon is set up without animation before the counter is moved.
    if (QuestManager.IsValid() && QuestManager.I.comboNum <= 0) {
      GameManager.GetInstance().battleUI.GetComponent<BattleUI>().SetupChainIconWithoutAnim(); // add for no anim
    }

    // The layer changes even when a camera is missing. In that case the position and
    // m_cameraDistance stay as they were.
    Utils.SetLayerChildren(chainNumObj, Consts.LAYNER_NAME_EXTERNAL_UI_CAERA);
    Camera uiCamera = GameManager.I.UICamera;
    Camera externalUICam = DeckManager.I.ExternalUICamera;
    if (uiCamera != null) {
      if (externalUICam != null) {
        Vector3 chainPos = chainNumObj.transform.position;
        m_cameraDistance = externalUICam.transform.position - uiCamera.transform.position;
        chainPos += new Vector3(m_cameraDistance.x, m_cameraDistance.y, 0f);
        chainNumObj.transform.position = chainPos;
        SetLayerAndPositionFieldBuffEffectForChain(Consts.LAYNER_NAME_EXTERNAL_UI_CAERA, chainPos);

        // Ratio of the cameras' orthographic sizes, passed to SetChainObject; for example, sizes
        // 10 and 5 give 2.
        float fieldOfView = externalUICam.orthographicSize / uiCamera.orthographicSize;
        BattleSkillManager bsMgr = BattleSkillManager.GetInstance();
        bsMgr.SetChainObject(chainNumObj, fieldOfView);
        bsMgr.HideChainIcon(); // 連撃エフェクト終了後、ChainNumObjectを破棄までアイコンを非表示にする。
      }
    }
  }

  /// <summary>
  /// Reverses AdjustChainObjectSettingForFirstAttack: it restores the UI layer, releases the chain
  /// object, and subtracts the stored camera offset from the counter and the chain buff effects.
  /// </summary>
  void ResetChainObjectSettingForPostAction() {
    GameObject chainNumObj = GameManager.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum;
    Utils.SetLayerChildren(chainNumObj, LAYER_NAME_FOR_UI_CAM);
    BattleSkillManager.I.ReleaseChainObject(); // release root object
    Vector3 chainPos = chainNumObj.transform.position;
    if (m_cameraDistance != Vector3.zero) {
      chainPos -= new Vector3(m_cameraDistance.x, m_cameraDistance.y, 0f);
    }
    chainNumObj.transform.position = chainPos;
    SetLayerAndPositionFieldBuffEffectForChain(LAYER_NAME_FOR_UI_CAM, chainPos);
  }

  /// <summary>
  /// Does nothing without a FieldBuffManager. Otherwise it applies the layer and position to the
  /// ChainProtection, ChainStun and ChainEnhance buffs.
  /// </summary>
  void SetLayerAndPositionFieldBuffEffectForChain(string layerName, Vector3 chainPos) {
    FieldBuffManager fieldBuffMgr = FieldBuffManager.GetInstance();
    if (fieldBuffMgr == null) {
      return;
    }
    fieldBuffMgr.SetFieldBuffLayerForChain(FieldBuff.BuffType.ChainProtection, layerName);
    fieldBuffMgr.SetFieldBuffLayerForChain(FieldBuff.BuffType.ChainStun, layerName);
    fieldBuffMgr.SetFieldBuffLayerForChain(FieldBuff.BuffType.ChainEnhance, layerName);

    fieldBuffMgr.SetFieldBuffPositionForChain(FieldBuff.BuffType.ChainProtection, chainPos);
    fieldBuffMgr.SetFieldBuffPositionForChain(FieldBuff.BuffType.ChainStun, chainPos);
    fieldBuffMgr.SetFieldBuffPositionForChain(FieldBuff.BuffType.ChainEnhance, chainPos);
  }

  /// <summary>
  /// Table rows follow the skill attribute index, and columns run from the smaller to the bigger
  /// sound.
  /// </summary>
  SoundManager.SE GetAttackSEIndex(int skillAttr, int targetAttr) {
    SoundManager.SE[,] attackSoundList = {
      {SoundManager.SE.Atk_F_Small, SoundManager.SE.Atk_F, SoundManager.SE.Atk_F_Big},
      {SoundManager.SE.Atk_W_Small, SoundManager.SE.Atk_W, SoundManager.SE.Atk_W_Big},
      {SoundManager.SE.Atk_T_Small, SoundManager.SE.Atk_T, SoundManager.SE.Atk_T_Big},
      {SoundManager.SE.Atk_D_Small, SoundManager.SE.Atk_D_Middle, SoundManager.SE.Atk_D_Big},
      {SoundManager.SE.Atk_L_Small, SoundManager.SE.Atk_L_Middle, SoundManager.SE.Atk_L_Big},
    };

    // Column 2 when Consts.AISHOU gives 1.5 for this matchup, column 0 when it gives 0.5,
    // otherwise 1. For example, a 1.5 matchup on row 0 returns Atk_F_Big.
    int seType = 1;
    if (skillAttr != -1 && Consts.AISHOU[skillAttr, targetAttr] == 1.5f) {
      seType = 2;
    } else if (skillAttr != -1 && Consts.AISHOU[skillAttr, targetAttr] == 0.5f) {
      seType = 0;
    }

    return attackSoundList[skillAttr, seType];
  }
}
