/// <summary>
/// Emulates a skill that damages every living enemy and every living deck card at once.
/// CreateSkillActionList returns a single damage action with a one-second wait. Its callback,
/// AttackAction, copies the living enemies and cards into the two list fields and then calls
/// AddDamage, which reads those lists. Damage effects are shown only when the action does not run
/// immediately.
/// </summary>
public class ExAwakeSupporterSkill_AttackAllOfEnemyAndPlayer : ExAwakeSupporterSkillBase {
  private System.Collections.Generic.List<Enemy> targetEnemyList;
  private System.Collections.Generic.List<Card> targetCardList;

  public override void Setup(SkillData skillData, ExAwakeSupporterBundleController _bundleCtrl) {
    base.Setup(skillData, _bundleCtrl);
  }

  public override System.Collections.Generic.List<ExAwakeSupporterSkillActionBase> CreateSkillActionList() {
    System.Collections.Generic.List<ExAwakeSupporterSkillActionBase> behaviorList = new System.Collections.Generic.List<ExAwakeSupporterSkillActionBase>();
    ExAwakeSupporterSkillActionBase attackAction = new ExAwakeSupporterSkillActionBase();
    attackAction.action = new System.Action<ExAwakeSupporterSkillActionSetupParam>(AttackAction);
    attackAction.actionWaitSec = 1.0f;
    attackAction.isDamageAction = true;
    behaviorList.Add(attackAction);
    return behaviorList;
  }

  private void AttackAction(ExAwakeSupporterSkillActionSetupParam setupParam) {
    if (m_skillData == null) {
      return;
    }

    // Both lists are rebuilt on every run, so targets from an earlier run are not damaged again.
    targetEnemyList = new System.Collections.Generic.List<Enemy>();
    targetCardList = new System.Collections.Generic.List<Card>();
    
    Enemy[] allEnemies = EnemyManager.GetInstance().GetAllEnemy();
    int iMax = allEnemies.Length;
    for (int i = 0; i < iMax; ++i) {
      Enemy enemy = allEnemies[i];
      if (enemy.IsDead()) {
        continue;
      }
      targetEnemyList.Add(enemy);
    }

    System.Collections.Generic.List<Card> cardList = DeckManager.GetInstance().GetCardList();
    iMax = cardList.Count;
    for (int i = 0; i < iMax; ++i) {
      Card card = cardList[i];
      if (card.IsDead()) {
        continue;
      }
      targetCardList.Add(card);
    }

    // An immediate run (isImmediate true) applies the damage with no damage effect.
    bool needDamageEffect = !setupParam.isImmediate;
    AddDamage(needDamageEffect);
  }

  private void AddDamage(bool needDamageEffect) {
    // Enemies take param. Each card is given both param2 and param3, the amounts named for alive
    // and dead players.
    int enemyAttackDamage = m_skillData.param;
    int alivePlayerDamage = m_skillData.param2;
    int deadPlayerDamage = m_skillData.param3;

    // 消費HPタイプの全体攻撃の共通仕様では、プレイヤー側に最低１ダメージを与える仕様となるように設定していたが、
    // 最低ダメージを与えないように下記の仕様に変更する。
    bool isConsumptionType = true;

    // An empty list, as when every enemy is dead, skips the loop.
    if (targetEnemyList != null && targetEnemyList.Count > 0) {
      for (int i = 0, iMax = targetEnemyList.Count; i < iMax; ++i) {
        Enemy enemy = targetEnemyList[i];
        bool isFlashEffect = needDamageEffect;
        // needDamageEffect is passed twice: once as the damage-effect flag and once, through
        // isFlashEffect, as the flash flag. The fourth argument is a fixed false.
        enemy.AddDamageByExAwakeSupporter(enemyAttackDamage, Utils.GetAttrIndexByAttrBit(m_skillData.MakeAttributeBit()), needDamageEffect, false, isFlashEffect);
      }
    }

    if (targetCardList != null && targetCardList.Count > 0) {
      for (int i = 0, iMax = targetCardList.Count; i < iMax; ++i) {
        // Cards use AddDamageByAttackAll with the same attribute index as the enemies, and
        // isConsumptionType is always true here.
        targetCardList[i].AddDamageByAttackAll(Utils.GetAttrIndexByAttrBit(m_skillData.MakeAttributeBit()), alivePlayerDamage, deadPlayerDamage, needDamageEffect, needDamageEffect, isConsumptionType);
      }
    }
  }
}
