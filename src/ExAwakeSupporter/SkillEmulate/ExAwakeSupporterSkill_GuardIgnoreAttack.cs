/// <summary>
/// Emulates a one-step damage skill against enemies, choosing targets from the skill's target
/// setting. With Target.All, every living enemy is hit. With Target.One, the only target is the one
/// picked by the first alive card. Any other target value leaves the list empty, so no damage is
/// dealt. Each target takes param damage with the skill's attribute, and the fourth argument is a
/// fixed true.
/// </summary>
public class ExAwakeSupporterSkill_GuardIgnoreAttack : ExAwakeSupporterSkillBase {
  private System.Collections.Generic.List<Enemy> targetList;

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

    bool needDamageEffect = !setupParam.isImmediate;
    // The list is rebuilt on each run, so targets from an earlier run do not carry over.
    targetList = new System.Collections.Generic.List<Enemy>();

    if (m_skillData.target == (int)SkillData.Target.All) {
      var allEnemies = EnemyManager.GetInstance().GetAllEnemy();
      for (int i = 0, iMax = allEnemies.Length; i < iMax; ++i) {
        var enemy = allEnemies[i];
        if (enemy.IsDead()) {
          continue;
        }
        targetList.Add(enemy);
      }
    } else if (m_skillData.target == (int)SkillData.Target.One) {
      Enemy tempTarget = null;
      // Only the first alive card picks the target. With no alive cards, tempTarget stays null and
      // nothing is hit.
      var aliveCard = DeckManager.I.GetAliveCards();
      if (aliveCard != null && aliveCard.Count > 0) {
        Card card = aliveCard[0];
        if (card != null) {
          // GetFinalTarget is called with -1 and two nulls. A null result is dropped below rather
          // than added.
          tempTarget = card.GetFinalTarget(-1, null, null);
        }
      }
      if (tempTarget != null) {
        targetList.Add(tempTarget);
      }
    }

    if (targetList != null && targetList.Count > 0) {
      int damage = m_skillData.param;
      for (int i = 0, iMax = targetList.Count; i < iMax; ++i) {
        targetList[i].AddDamageByExAwakeSupporter(damage, Utils.GetAttrIndexByAttrBit(m_skillData.MakeAttributeBit()), needDamageEffect, true);
      }
    }
  }
}
