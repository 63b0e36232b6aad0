/*
 * Runs a set of enemy battle skills and builds buff icons for cards. Each skill is a class nested
 * in Enemy, and its Run coroutine is started through the enemy's StartCoroutine. A skill reads its
 * numbers from m_skillArgs.skillData and turns m_skillArgs.characters into cards with
 * CharactersToCards. It usually narrows those cards with GetTargets, plays effects, and applies
 * damage or a buff to each Card. Most skills end with m_enemy.SkillFinish; the normal attack
 * instead waits on a queued EnemyAction_Attack. Where hits land inside effect callbacks, a local
 * effectCount goes up per effect and down per callback, and the coroutine waits for it to reach
 * zero before finishing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Enemy

public partial class Enemy : Character {
  #region EnemySKill_***

  #region EnemySkill_Hatred
  partial class EnemySkill_Hatred : EnemySKillBase
  {
    /// <summary>
    /// Returns a new icon object for the buff on the target card, or null when the target's curse
    /// guards against the buff.
    /// </summary>
    private GameObject GetBuffIcon(Card.Buff buff, Card target)
    {
      GameObject obj = null;

      // A curse guard suppresses the icon for every buff type except PowerUp. PowerUp can still
      // get a single-stat icon below when the guard covers only HP or only ATK.
      if (target.IsEnableGuardBuffFromCurse(buff.type) && (buff.type != Card.BuffType.PowerUp))
      {
        return null;
      }

      switch (buff.type)
      {
      // 能力アップ.
      case Card.BuffType.PowerUp:
        // The cap only limits from above. With a cap of 200, Min(250, 200) gives 200, while
        // Min(-50, 200) stays -50, so a negative value keeps its "down" icon type.
        int powerUpHpMaxValue = EL_Singleton<DeckManager>.I.GetPowerUpHpMaxValue();
        int value = Mathf.Min(buff.value, powerUpHpMaxValue);
        int value2 = Mathf.Min(buff.value2, powerUpHpMaxValue);
        // flag is true only when the attack part (value) and the HP part (value2) are both
        // nonzero. That is the case the existing comment below calls a simultaneous grant.
        bool flag = (value != 0) && (value2 != 0);

        // Under a PowerUp curse guard, an icon is made only when the guard covers just one stat.
        // Any other guard state leaves obj null, and null is returned.
        if (target.IsEnableGuardBuffFromCurse(Card.BuffType.PowerUp))
        {
          if (target.HasAwakeGuardPowerUpBuffOnlyHPorATK())
          {
            Card.GuardPowerUpBuffType powerUpBuffGuardTypeFromCurse = target.GetPowerUpBuffGuardTypeFromCurse();
            switch (powerUpBuffGuardTypeFromCurse)
            {
            case Card.GuardPowerUpBuffType.GUARD_ONLY_HP:
              // flag already implies that value2 is nonzero, so this test holds exactly when
              // value2 is nonzero. The icon type is 0 or 1 depending on value2's sign.
              if (flag || (value2 != 0))
              {
                obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
                obj.GetComponent<PowerUpIcon>().SetPowerUpType((value2 >= 0) ? 0 : 1);
              }
              break;
            case Card.GuardPowerUpBuffType.GUARD_ONLY_ATK:
              // Likewise true exactly when value is nonzero. The icon type is 2 or 3 depending on
              // value's sign.
              if (flag || (value != 0))
              {
                obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
                obj.GetComponent<PowerUpIcon>().SetPowerUpType((value >= 0) ? 2 : 3);
              }
              break;
            }
          }
        }// 加護から強化無効化する場合のみ追加.
        else
        {
          // 同時付与がある場合.
          if (flag)
          {
            // The combined icon is an empty parent with two child icons at x = -13.5 and x =
            // +13.5. The left child shows the attack sign (type 2 or 3) and the right child shows
            // the HP sign (type 0 or 1).
            obj = new GameObject("PowerUpIcon");
            GameObject obj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
            obj2.transform.parent = obj.transform;
            obj2.transform.localPosition = new Vector3(-13.5f, 0f, 0f);
            obj2.GetComponent<PowerUpIcon>().SetPowerUpType((value >= 0) ? 2 : 3);

            GameObject obj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
            obj3.transform.parent = obj.transform;
            obj3.transform.localPosition = new Vector3(13.5f, 0f, 0f);
            obj3.GetComponent<PowerUpIcon>().SetPowerUpType((value2 >= 0) ? 0 : 1);
          }
          // 攻撃のみ.
          else if (value != 0)
          {
            obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
            obj.GetComponent<PowerUpIcon>().SetPowerUpType((value >= 0) ? 2 : 3);
          }
          // HPのみ.
          else
          {
            // Reached whenever value is zero, including when both parts are zero. In that case
            // value2 >= 0, so a type-0 icon is still created.
            obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PowerUpIcon"));
            obj.GetComponent<PowerUpIcon>().SetPowerUpType((value2 >= 0) ? 0 : 1);
          }
        }
        break;
      // 絶対呪縛
      case Card.BuffType.Curse:
        // These buff types use fixed prefabs loaded from Resources by path instead of the buff's
        // own icon.
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/CurseIcon"));
        break;

      // ゾンビ.
      case Card.BuffType.Zombi:
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/ZombiIcon"));
        break;

      // 耐性反転
      case Card.BuffType.InverseAttr:
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/BuffIcon/Icon_InverseAttr"));
        break;

      // 限界ダメージガード
      case Card.BuffType.AwakeDamageBlock:
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AwakeDamageBlockIconByDetail"));
        break;

      // 限界上位ダメージガード
      case Card.BuffType.AwakeDamageBlockSuper:
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AwakeDamageBlockSuperIconByDetail"));
        break;

      // スキル枠
      case Card.BuffType.SkillStock:
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SkillStockIcon"));
        break;

      // 攻撃増幅
      case Card.BuffType.AttackBoost:
      // 弱体耐性
      case Card.BuffType.WeakenAttribute:
      // スタン
      case Card.BuffType.Stun:
      // スキルスタン
      case Card.BuffType.SkillStun:
      // 挑発
      case Card.BuffType.Provoking:
      // 再生
      case Card.BuffType.Regeneration:
      // 毒
      case Card.BuffType.Poison:
      // 種族ターン効果
      case Card.BuffType.PartyATFiled:
      // 迅速パッシブ
      case Card.BuffType.Quick:
      // 死亡スキル
      case Card.BuffType.DeathSend:
      // 残機
      case Card.BuffType.Reraise:
      // クイズ被弾スキルスタン
      case Card.BuffType.AnswerSkillStun:
      // 攻撃反射
      case Card.BuffType.AttackReflection:
      // スキル反射
      case Card.BuffType.SkillReflection:
      // ステータスガード
      case Card.BuffType.StatusGuard:
      // チャージ
      case Card.BuffType.Charge:
      // 憤怒
      case Card.BuffType.Berserk:
      // 3D戦闘用SP回復支援
      case Card.BuffType.SpSupport:
      // 完全ガード
      case Card.BuffType.AbsoluteGuard:
      // ギャンブルクリティカル
      case Card.BuffType.GambleCritical:
      // 回避
      case Card.BuffType.Evasion:
      // 複数クイズ.
      case Card.BuffType.MultipleQuiz:
      // 士気向上.
      case Card.BuffType.MoraleEnhance:
      // 恐怖
      case Card.BuffType.Fear:
      // 恐怖スキルスタン
      case Card.BuffType.FearSkillStun:
      // 恐怖クイズ被弾スキルスタン.
      case Card.BuffType.FearAnswerSkillStun:
      // 恐怖HP減少量増加
      case Card.BuffType.ASDamageEnhance:
      case Card.BuffType.SSSteal:
      case Card.BuffType.CountStop:
      // Every remaining type, including any not listed above, clones buff.icon. It then sets every
      // exSprite in the clone to opaque white, inactive children included because of the true
      // argument, and activates the clone, so it shows whatever the template's tint or active
      // state.
      default:
        {
          obj = (GameObject)Instantiate(buff.icon);
          exSprite[] componentsInChildren = obj.GetComponentsInChildren<exSprite>(true);
          foreach (exSprite sprite in componentsInChildren)
          {
            sprite.color = new Color(1f, 1f, 1f, 1f);
          }
          obj.SetActive(true);
          break;
        }
      }
      // obj is null here only when a curse-guarded PowerUp fails the checks above.
      return obj;
    }
  }
  #endregion // EnemySkill_Hatred

  #region EnemySkill_InverseAttr
  /// <summary>
  /// Gives chosen cards the InverseAttr buff. Cards protected by a status guard, an absolute guard
  /// or an awake rejection get a guard effect and no buff.
  /// </summary>
  class EnemySkill_InverseAttr : EnemySKillBase
  {
    #region EnemySkillBase

    public EnemySkill_InverseAttr(Enemy enemy, SkillArgs args) : base(enemy, args)
    {
    }
    #endregion // EnemySkillBase

    public override IEnumerator Run()
    {
      var skill = m_skillArgs.skillData;

      m_enemy.SetState(State.Skill);

      // Waits one frame after entering the Skill state before the targets are gathered.
      yield return null;

      var cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));

      // With no candidate cards the skill ends at once, before any effect is loaded.
      if (cardList.Count <= 0)
      {
        m_enemy.SkillFinish();
        yield break;
      }

      // Cards are narrowed to targetNum through GetTargets unless the option is AIOnly, which
      // keeps every card. For example, 5 cards with targetNum 2 leave 2.
      if ((m_skillArgs.option != SkillTargetOption.AIOnly) && (cardList.Count > skill.targetNum))
      {
        var targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
        cardList.Clear();
        cardList.AddRange(targetArray);
      }

      var valueType = skill.paramType;
      var value = skill.param1;
      var value2 = skill.param2;
      var attr = skill.MakeAttributeFlag();
      // turn reuses param1, the same number stored in value. A value of -1 means endless. A value
      // of -2 is also endless, is stored as -1, and records this enemy's index from EnemyManager,
      // which SetupBuff receives as enemyDeadRecoverIndex.
      var turn = skill.param1;
      bool isEndless = (turn == -1);
      int enemyDeadRecoverIndex = -1;
      if (turn == -2)
      {
        turn = -1;
        isEndless = true;
        enemyDeadRecoverIndex = EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(m_enemy);
      }

      //3Dバトル用演出
      var battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
      // The bundle list is cleared and then filled before any SearchAndInstantiate call, so later
      // lookups see only this skill's resources.
      battleSkillMgr.ClearBundleResourceList();
      battleSkillMgr.MakeESBundleResourceList("EF_EN_AttrInverse_u8dh20ojdd");

      var enemyEff = battleSkillMgr.SearchAndInstantiate("3D_Enemy_Act");
      if (enemyEff != null)
      {
        enemyEff.SetActive(true);
        enemyEff.transform.parent = m_enemy.transform;
        enemyEff.transform.localPosition = Vector3.zero;
        m_enemy.AttachEnemySkillAnimationEventListenr(enemyEff);
      }


      foreach (var target in cardList)
      {
        // スキル反射BuffをセットしておくとSetupBuffの時点で反射されてしまうので、スキル反射されるだけの前に召喚したいが、
        // 耐性反転ICによるスキル反射の色変えで耐性反転デバッファーの情報が必要のため回りくどいやり方を踏む
        target.SetSkillReflectionParamByDebuff(m_enemy);

        // Guarded cards get the guard effect. Its attribute icons show the card's base attribute,
        // plus its sub attribute or -1 when the card has none.
        if (target.HasStatusGuard() || target.IsAbsoluteGuard() || target.RejectDebuffByAwake(Card.BuffType.InverseAttr))
        {
          var ef = battleSkillMgr.SearchAndInstantiate("2D_Card_Guard");
          if (ef != null)
          {
            m_enemy.AttachEnemySkillAnimationEventListenr(ef);
            var ctrl = ef.GetComponentInChildren<AttrIconController>();
            if (ctrl != null)
            {
              ctrl.Parse();
              if (target.HasSubAttr())
              {
                ctrl.SetIconActive(target.param.BasisAttr, target.param.BasisSubAttr);
              }
              else
              {
                ctrl.SetIconActive(target.param.BasisAttr, -1);
              }
            }
            ef.SetActive(true);
            ef.transform.parent = target.CardBody.transform;
            ef.transform.localPosition = Vector3.zero;
          }
        }
        else
        {


          string AssetName = "2D_Card_Inverse";
          if (target.IsInverseAttr())
          {
            AssetName = "2D_Card_Inverse";
          }

          // Both branches above choose the same asset name, so every unguarded card plays the same
          // inverse effect.
          var ef = battleSkillMgr.SearchAndInstantiate(AssetName);
          if (ef != null)
          {
            m_enemy.AttachEnemySkillAnimationEventListenr(ef);
            var ctrl = ef.GetComponentInChildren<AttrIconController>();
            if (ctrl != null)
            {
              ctrl.Parse();
              ctrl.SetIconActive(target.param.BasisAttr, target.param.BasisSubAttr);
            }
            ef.SetActive(true);
            ef.transform.parent = target.CardBody.transform;
            ef.transform.localPosition = Vector3.zero;
          }
          // The buff is set up first, and the effect it creates is destroyed immediately. After
          // the dialog delay, a 2D_Card_Loop effect replaces it in the second loop.
          target.SetupBuff(Card.BuffType.InverseAttr, value, valueType, attr, turn, value2, isEndless, enemyDeadRecoverIndex);
          var buff = target.GetBuff(Card.BuffType.InverseAttr);
          GameObject.Destroy(buff.effect);
        }
      }

      // Effects are attached to all targets before the invoke effect plays. The long dialog delay
      // then runs before the card views change.
      yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

      yield return new WaitForSeconds(Enemy.LONG_DIALOG_DESTROY_TIME);

      //3D用演出.
      foreach (var target in cardList)
      {
        // This runs for every target, guarded ones included. Only cards that now hold an
        // InverseAttr buff get the looping face effect.
        target.SetInverseAttrView();

        var buff = target.GetBuff(Card.BuffType.InverseAttr);

        if (buff != null)
        {
          //フェイス持続演出
          buff.effect = battleSkillMgr.SearchAndInstantiate("2D_Card_Loop");
          if (buff.effect != null)
          {
            target.RegisterFaceEffect(buff.effect);

            buff.effect.SetActive(true);
            buff.effect.transform.parent = target.CardBody.transform;
            // The loop effect is pushed slightly along z from the card body, and its rotation and
            // scale are reset so the parent transform alone places it.
            buff.effect.transform.localPosition = new Vector3(0, 0, -0.05f);
            buff.effect.transform.localRotation = Quaternion.identity;
            buff.effect.transform.localScale = Vector3.one;
            Utils.AttachNotifyObject(buff.effect, m_enemy.gameObject, false);
          }
        }
      }

      // Runs once after every target's view is updated, so all cards are reset together.
      EL_Singleton<DeckManager>.I.ResetCardHealthAll();

      m_enemy.SkillFinish();

    }
  }
  #endregion // EnemySkill_InverseAttr

  #region EnemySkill_LoseAttack
  /// <summary>
  /// Damages player cards with a bonus that can scale with how many enemies have died.
  /// </summary>
  class EnemySkill_LoseAttack : EnemySKillBase
  {
    #region EnemySkillBase
    public EnemySkill_LoseAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
    {
    }
    #endregion // EnemySkillBase

    /// <summary>
    /// スキル処理を実行する.
    /// </summary>
    public override IEnumerator Run()
    {
      var skill = m_skillArgs.skillData;

      m_enemy.SetState(State.Skill);

      // Counts dead enemies. When the count is zero, neither the invoke effect nor the absorb
      // effects play, but the attack still happens.
      int deathNum = EL_Singleton<EnemyManager>.GetInstance().GetDeathNum(false);

      // 死亡した敵がいる場合のみスキル開始演出を再生.
      if (deathNum != 0)
      {
        yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
      }

      int targetNum = skill.targetNum;

      // Targets come from GetTargets limited to targetNum. If none remain, the skill finishes
      // without any effect.
      Card[] targets = m_enemy.GetTargets(m_enemy.CharactersToCards(m_skillArgs.characters, true), targetNum);
      if (targets.Length <= 0)
      {
        m_enemy.SkillFinish();
        yield break;
      }

      // 死亡した敵が居る場合のみ吸収演出開始.
      int effectCount = 0;
      if (deathNum != 0)
      {
        var deathEnemyList = EL_Singleton<EnemyManager>.GetInstance().GetDeathEnemy();
        foreach (var deathEnemy in deathEnemyList)
        {
          {
            // Each dead enemy adds one to effectCount, and its absorb effect's callback subtracts
            // one, so the wait below lasts until every absorb effect has reported.
            ++effectCount;
            Action callback = () => { --effectCount; };
            m_enemy.SkillLoseAttackEffect(deathEnemy, null, callback);
          }
        }

        while (effectCount > 0)
        {
          yield return null;
        }
      }

      // 演出開始.
      effectCount = 0;
      // By default param3 is passed through unscaled. When paramType is 1 it becomes a percent per
      // dead enemy: 3 dead with param3 = 50 gives 3 * 0.5 = 1.5.
      float bonus = skill.param3;
      if (skill.paramType == 1)
      {
        // 死亡した敵の数を乗算.
        bonus = deathNum * (bonus / 100.0f);
      }
      foreach (var target in targets)
      {
        ++effectCount;
        Action<Card, object> callback = (_card, foo) =>
        {
          // A random rate between the panic attack min and max constants is rolled for each hit
          // and passed to the damage formula as early.
          var early = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
          // The second argument is fixed at 1 here, while the multiple attack passes its hit count
          // in this position.
          int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, 1, bonus, 0, m_enemy.param.attr, _card.GetAttr(), early, false);

          _card.AddDamage(m_enemy.param.attr, damage, false, true, m_enemy, true);

          --effectCount;
        };
        // Damage is computed and applied only when the attack effect calls back, using the card it
        // passes in.
        m_enemy.SkillAttackEffect(target, null, callback);
      }
      while (effectCount > 0)
      {
        yield return null;
      }

      m_enemy.SkillFinish();
    }
  }
  #endregion // EnemySkill_LoseAttack

  #region EnemySkill_MultipleAttack
  /// <summary>
  /// Hits the targets param1 times, with param2 as a percent bonus, and chooses between an
  /// effect-driven flow and a timed raid flow.
  /// </summary>
  class EnemySkill_MultipleAttack : EnemySKillBase
  {
    #region EnemySkillBase
    public EnemySkill_MultipleAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
    {
    }
    #endregion // EnemySkillBase

    #region Functions

    /// <summary>
    /// Defenders use the standard flow when the raid AI counter-attack-with-stun check is true, and
    /// the raid flow otherwise. Single 3D battles always use the raid flow; everything else uses
    /// the standard flow.
    /// </summary>
    public override IEnumerator Run()
    {
      GameManager gameMan = EL_Singleton<GameManager>.I;

      if (gameMan.IsDefender())
      {
        if (EL_Singleton<EnemyManager>.I.IsRaidAISkillCounterAttackWithStun())
        {
          yield return m_enemy.StartCoroutine(_SetupMultipleAttackSkill());
        }
        else
        {
          yield return m_enemy.StartCoroutine(_RaidSetupMultipleAttackSkill());
        }
      }
      else if (gameMan.IsSingle3dBattle())
      {
        yield return m_enemy.StartCoroutine(_RaidSetupMultipleAttackSkill());
      }
      else
      {
        yield return m_enemy.StartCoroutine(_SetupMultipleAttackSkill());
      }
    }

    private IEnumerator _SetupMultipleAttackSkill()
    {
      var skill = m_skillArgs.skillData;
      // A skill whose target value is 1 finishes immediately without attacking.
      if (skill.target == 1)
      {
        m_enemy.SkillFinish();
        yield break;
      }

      m_enemy.SetState(State.Skill);

      // On the defender side, one extra second passes before the invoke effect.
      if (EL_Singleton<GameManager>.I.IsDefender())
      {
        yield return new WaitForSeconds(1.0f);
      }

      yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

      // 演出開始.
      int effectCount = 0;

      // パラレルバトルでは1度しかターゲットの取得を行わない.
      Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, true);

      // When param3 is 0, targets are picked again from baseTargets on every hit. Otherwise one
      // target list is kept, and cards with no HP are removed before each hit.
      if (skill.param3 == 0)
      {
        for (int i = 0; i < skill.param1; ++i)
        {
          var targets = m_enemy.GetTargets(baseTargets, skill.targetNum);
          if ((targets == null) || (targets.Length <= 0))
          {
            break;
          }

          foreach (var target in targets)
          {
            ++effectCount;
            Action<Card, object> callback = (card, foo) =>
            {
              // param2 is a percent, so 150 becomes 1.5. param1, the hit count, is passed as the
              // second argument, and the result is then adjusted by the enemy's power-up skill.
              float bonus = skill.param2 / 100.0f;
              float early = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
              int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, bonus, 0, m_enemy.param.attr, card.GetAttr(), early, false);
              damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
              card.AddDamage(this.m_enemy.param.attr, damage, false, true, this.m_enemy);
              --effectCount;
            };
            m_enemy.SkillAttackEffect(target, null, callback);
          }
          // Each hit is spaced by DEFAULT_CAMSHAKE_RANGE seconds. Earlier effects may still be
          // running, and effectCount tracks them.
          yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
        }
      }
      else
      {
        // ターゲット取得.
        List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));
        for (int i = 0; i < skill.param1; ++i)
        {
          // The index moves forward only when a card is kept, so removing a dead card does not
          // skip the card that shifts into its place.
          for (int j = 0; j < targets.Count; )
          {
            var target = targets[j];
            if (target.param.currentHp <= 0)
            {
              targets.Remove(target);
            }
            else
            {
              ++j;
            }
          }

          // Stops the hit loop early once every kept target is at zero HP or below.
          if (targets.Count <= 0)
          {
            break;
          }

          foreach (var target in targets)
          {
            ++effectCount;
            Action<Card, object> callback = (card, foo) =>
            {
              float bonus = skill.param2 / 100.0f;
              float early = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
              int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, bonus, 0, m_enemy.param.attr, card.GetAttr(), early, false);
              damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
              card.AddDamage(this.m_enemy.param.attr, damage, false, true, this.m_enemy);
              --effectCount;
            };
            m_enemy.SkillAttackEffect(target, null, callback);
          }
          yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
        }
      }

      // Waits after all hits are started until every damage callback has run.
      while (effectCount > 0)
      {
        yield return null;
      }

      m_enemy.SkillFinish();
    }

    /// <summary>
    /// Applies each hit's damage directly, with no per-target effect callbacks. Hits are paced by
    /// frame timings from event data or from the raid controller's script.
    /// </summary>
    private IEnumerator _RaidSetupMultipleAttackSkill()
    {


      var skill = m_skillArgs.skillData;
      if (skill.target == 1)
      {
        m_enemy.SkillFinish();
        yield break;
      }

      m_enemy.SetState(State.Skill);

      List<int> atkTimeList = null;

      RaidEnemyEventInfo _evInfo = m_enemy.RaidEnemyCtrl.GetEventData();

      if ((_evInfo != null) && (_evInfo.GetMultiAttackWait() != null))
      {
        atkTimeList = new List<int>();
        atkTimeList.AddRange(_evInfo.GetMultiAttackWait());
      }

      List<int> scriptAtkFrameList = m_enemy.RaidEnemyCtrl.GetMultiAttackStartFrameList();

      // A nonempty script start-frame list replaces any wait list taken from event data.
      if (scriptAtkFrameList != null && scriptAtkFrameList.Count > 0)
      {
        atkTimeList = new List<int>();
        atkTimeList.AddRange(scriptAtkFrameList);
      }

      // パラレルバトルでは1度しかターゲットの取得を行わない.
      Card[] baseTargets = m_enemy.CharactersToCards(m_skillArgs.characters, true);

      if ((atkTimeList != null) && (atkTimeList.Count > 0))
      {
        // Timings are frames at 30 per second, so 45 gives a 1.5-second wait. Each entry is
        // removed once used, and DEFAULT_CAMSHAKE_RANGE is the fallback when the list is empty.
        yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
        atkTimeList.RemoveAt(0);
      }
      else
      {
        yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
      }

      //カードを出して攻撃したかのような演出
      QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
      if (quizMan != null)
      {
        // Shows the party's damage effect with a grace time of zero before the hits start.
        quizMan.ShowMemberDamageEffect(0f); //猶予0
      }

      if (skill.param3 == 0)
      {
        for (int i = 0; i < skill.param1; ++i)
        {
          var targets = m_enemy.GetTargets(baseTargets, skill.targetNum);
          if ((targets == null) || (targets.Length <= 0))
          {
            break;
          }

          foreach (var target in targets)
          {
            float bonus = skill.param2 / 100.0f;
            float early = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
            int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, bonus, 0, m_enemy.param.attr, target.GetAttr(), early, false);
            damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
            target.AddDamage(this.m_enemy.param.attr, damage, false, true, this.m_enemy);
          }

          // No wait follows the last hit. With param1 = 3, waits come after hits 1 and 2, so the
          // whole skill uses at most three timing entries counting the first wait.
          if (i < (skill.param1 - 1))
          {
            if ((atkTimeList != null) && (atkTimeList.Count > 0))
            {
              yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
              atkTimeList.RemoveAt(0);
            }
            else
            {
              yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
            }
          }
        }
      }
      else
      {
        List<Card> targets = new List<Card>(m_enemy.GetTargets(baseTargets, skill.targetNum));
        for (int i = 0; i < skill.param1; ++i)
        {
          // Same in-place removal of dead cards as in the standard flow, so a fixed target list
          // shrinks as cards fall.
          for (int j = 0; j < targets.Count; )
          {
            var target = targets[j];
            if (target.param.currentHp <= 0)
            {
              targets.Remove(target);
            }
            else
            {
              ++j;
            }
          }

          if (targets.Count <= 0)
          {
            break;
          }

          foreach (var target in targets)
          {
            float bonus = skill.param2 / 100.0f;
            float early = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
            int damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, skill.param1, bonus, 0, m_enemy.param.attr, target.GetAttr(), early, false);
            damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
            target.AddDamage(this.m_enemy.param.attr, damage, false, true, this.m_enemy);


          }

          if (i < (skill.param1 - 1))
          {
            if ((atkTimeList != null) && (atkTimeList.Count > 0))
            {
              yield return new WaitForSeconds((float)atkTimeList[0] / 30f);
              atkTimeList.RemoveAt(0);
            }
            else
            {
              yield return new WaitForSeconds(DEFAULT_CAMSHAKE_RANGE);
            }
          }
        }

      }

      //追加タイミング待ち
      while (m_enemy.RaidEnemyCtrl.IsPlayingMultiAttackAnimation())
      {
        // Polls at each frame end until the multi-attack animation stops, so SkillFinish never
        // comes mid-animation.
        yield return new WaitForEndOfFrame();
      }

      m_enemy.SkillFinish();
    }
    #endregion // Functions

  }
  #endregion // EnemySkill_MultipleAttack

  #region EnemySkill_NormalAttack
  /// <summary>
  /// Performs a skill attack by queuing an EnemyAction_Attack instead of dealing damage itself.
  /// </summary>
  class EnemySkill_NormalAttack : EnemySKillBase
  {
    #region EnemySkillBase
    public EnemySkill_NormalAttack(Enemy enemy, SkillArgs args) : base(enemy, args)
    {
    }
    #endregion // EnemySkillBase

    /// <summary>
    /// スキル処理を実行する.
    /// </summary>
    public override IEnumerator Run()
    {
      var skill = m_skillArgs.skillData;

      // ターゲット取得.
      Card[] targets = m_enemy.GetTargets(m_enemy.CharactersToCards(m_skillArgs.characters, true), skill.targetNum);

      // param1 serves as both the enemy's AI attack value and the action's attack value.
      m_enemy.aiAttackValue = skill.param1;

      // 通常攻撃.
      EnemyAction_Attack action = new EnemyAction_Attack(m_enemy);
      action.targets = targets;
      action.attackValue = skill.param1;
      // A targetNum of 5 or more makes the action an all-target attack; smaller values make it a
      // single-target attack.
      if (skill.targetNum >= 5)
      {
        action.attackType = EnemyData.TARGET_ALL;
      }
      else
      {
        action.attackType = EnemyData.TARGET_SINGLE;
      }
      action.isSkillAttack = true;
      // The action is inserted at the front of _actionList, so DoAction runs it ahead of any
      // queued actions.
      m_enemy._actionList.Insert(0, action);
      m_enemy.DoAction();

      // Polls every frame until the action reports that it has ended. This method does not call
      // SkillFinish itself.
      while (!action.IsEnd())
      {
        yield return 0;
      }

      // After a counter attack by the AI, the counter state is cleared, preemptiveAttack is reset
      // and the enemy returns to Idle.
      if (m_enemy.IsAiCountering())
      {
        m_enemy.CleanCounter();
        m_enemy.param.preemptiveAttack = false;
        m_enemy.SetState(State.Idle);
      }

      yield break;
    }

  }
  #endregion // EnemySkill_NormalAttack

  #region EnemySkill_Overheat
  partial class EnemySkill_Overheat : EnemySKillBase
  {
    #region EnemySkillBase
    private GameObject m_effectRoot;

    public EnemySkill_Overheat(Enemy enemy, SkillArgs args) : base(enemy, args)
    {
    }
    #endregion // EnemySkillBase

    /// <summary>
    /// A missing skill record finishes at once. A targetNum below 5 runs the NormalAttack
    /// coroutine, and 5 or more runs MultipleAttack, which matches the all-target threshold used by
    /// the normal attack skill.
    /// </summary>
    public override IEnumerator Run()
    {
      var skill = m_skillArgs.skillData;

      if (skill == null)
      {
        m_enemy.SkillFinish();
        yield break;
      }

      if (skill.targetNum < 5)
      {
        yield return base.m_enemy.StartCoroutine(NormalAttack());
      }
      else
      {
        yield return base.m_enemy.StartCoroutine(MultipleAttack());
      }
    }


  }
  #endregion // EnemySkill_Overheat

  #endregion // EnemySkill_***


}

#endregion // Enemy
