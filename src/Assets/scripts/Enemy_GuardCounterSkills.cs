public partial class Enemy : Character
{
private partial class EnemySkill_AbsoluteDefense : Enemy.EnemySKillBase
{
/// <summary>
/// Runs the absolute-defense skill as a coroutine: it clears any absolute defense the caster
/// already holds, applies the new buff, plays the shield effects and sounds, and only then calls
/// SkillFinish. Targets are either the caster alone or every living enemy in the manager's enemys
/// array.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
// Skill type 0x2d selects buff type value 20; every other skill type selects buff type value 8.
bool flag = enemySkillData.type == 0x2d;
Enemy.BuffType type = (Enemy.BuffType)((!flag) ? 8 : 20);
// Both absolute-defense buff kinds are removed from the caster before the new buff is applied, so
// the caster never holds the old buff and the new one together. CancelAbsoluteDefense runs for
// whichever kind was present, and runs twice if both were.
if (this.m_enemy.GetBuff(Enemy.BuffType.AbsoluteDefense) != null)
{
this.m_enemy.DestroyBuff(Enemy.BuffType.AbsoluteDefense);
this.m_enemy.CancelAbsoluteDefense();
}
if (this.m_enemy.GetBuff(Enemy.BuffType.AbsoluteGoldDefense) != null)
{
this.m_enemy.DestroyBuff(Enemy.BuffType.AbsoluteGoldDefense);
this.m_enemy.CancelAbsoluteDefense();
}
// Only the manager's enemys array is read here. The layer-block and barrier skills below switch to
// GetAllEnemy in defender and single-3D battles, but this skill does not.
Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
int param = enemySkillData.param1;
int paramType = enemySkillData.paramType;
int param2 = enemySkillData.param3;
// A targetNum of exactly 1 limits the skill to the caster. Any other value, including 0, spreads
// it to every living enemy in the array.
bool flag2 = enemySkillData.targetNum == 1;
if (flag2)
{
if (this.m_enemy.param != null && this.m_enemy.param.currentHp > 0)
{
// The buff receives param1, paramType, the fixed 65535, param3 and the skill id. A caster with
// null param or with zero or negative HP gets nothing.
this.m_enemy.SetupBuff(type, param, paramType, 65535, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
}
}
else
{
foreach (Enemy enemy in enemys)
{
if (!(enemy == null))
{
if (enemy.param != null)
{
if (enemy.param.currentHp > 0)
{
// Null entries, enemies without param and enemies at zero or negative HP are skipped, so only
// living enemies receive the buff.
enemy.SetupBuff(type, param, paramType, 65535, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
}
}
}
}
}
// The invoke effect is allowed to finish before any shield visuals are spawned.
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
// The prefab is loaded once and then instantiated separately for each target.
UnityEngine.Object prefabEffect = UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_Enemy_PerfectDefence");
if (flag2)
{
if (this.m_enemy.param != null && this.m_enemy.param.currentHp > 0)
{
// Each effect is parented to its target with a local z of -0.1, unit scale and the target's
// rotation, so it follows that enemy.
UnityEngine.GameObject effectObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefabEffect);
effectObj.transform.parent = this.m_enemy.transform;
effectObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
effectObj.transform.localScale = UnityEngine.Vector3.one;
effectObj.transform.rotation = this.m_enemy.transform.rotation;
this.m_enemy.SetAbsoluteDefenseCardEffect(this.m_enemy);
}
}
else
{
foreach (Enemy enemy2 in enemys)
{
if (!(enemy2 == null))
{
if (enemy2.param != null)
{
if (enemy2.param.currentHp > 0)
{
UnityEngine.GameObject effectObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefabEffect);
effectObj.transform.parent = enemy2.transform;
effectObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
effectObj.transform.localScale = UnityEngine.Vector3.one;
effectObj.transform.rotation = enemy2.transform.rotation;
// The card effect is always started from the caster, and the receiving enemy is passed in as the
// argument.
this.m_enemy.SetAbsoluteDefenseCardEffect(enemy2);
continue;
}
}
}
}
}
// Each target is flagged m_isAbsoluteDefense and given an iTween value tween from 0 to 1. The
// tween waits 0.55 s, runs for 1 s and calls UpdateAbsoluteDefense on that enemy's GameObject on
// every update.
if (flag2)
{
if (this.m_enemy.param != null && this.m_enemy.param.currentHp > 0)
{
this.m_enemy.ShowAbsoluteDefenseMode(false);
this.m_enemy.m_isAbsoluteDefense = true;
iTween.ValueTo(this.m_enemy.gameObject, iTween.Hash("from", 0f, "to", 1f, "delay", 0.55f, "time", 1f, "onupdate", "UpdateAbsoluteDefense"));
}
}
else
{
foreach (Enemy enemy3 in enemys)
{
if (!(enemy3 == null))
{
if (enemy3.param != null)
{
if (enemy3.param.currentHp > 0)
{
enemy3.ShowAbsoluteDefenseMode(false);
enemy3.m_isAbsoluteDefense = true;
iTween.ValueTo(enemy3.gameObject, iTween.Hash("from", 0f, "to", 1f, "delay", 0.55f, "time", 1f, "onupdate", "UpdateAbsoluteDefense"));
continue;
}
}
}
}
}
// The attack sound and the shield sound are each followed by a wait of LONG_DIALOG_DESTROY_TIME,
// so the whole sequence lasts twice that constant.
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_T_Sp, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(Enemy.LONG_DIALOG_DESTROY_TIME);
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(Enemy.LONG_DIALOG_DESTROY_TIME);
// The ongoing effect coroutine is started but not awaited. SkillFinish therefore runs at once
// while that effect keeps going on the caster.
this.m_enemy.StartCoroutine(this.m_enemy._ContinueAbsoluteDefenseEffect());
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AbsoluteLayerBlock : Enemy.EnemySKillBase
{
public EnemySkill_AbsoluteLayerBlock(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Applies the absolute-layer-block buff to the caster or to every qualifying living enemy. It then
/// plays the invoke effect and a sound and waits 1.8 s before finishing.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
Enemy[] enemys = EL_Singleton<EnemyManager>.I.enemys;
GameManager i = EL_Singleton<GameManager>.I;
// In defender and single-3D battles the target pool is GetAllEnemy rather than the enemys array.
if (i.IsDefender() || i.IsSingle3dBattle())
{
enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
}
int paramType = enemySkillData.paramType;
int param = enemySkillData.param2;
int param2 = enemySkillData.param3;
bool flag = enemySkillData.targetNum == 1;
// In the single-target case the caster must pass IsCheckAlivingEnemy, and its attribute must be
// one the skill lists.
if (flag)
{
if (this.m_enemy.IsCheckAlivingEnemy(this.m_enemy.param))
{
if (enemySkillData.CheckContainAttrByIndex(this.m_enemy.param.attr))
{
// The buff takes param1 as its value, then paramType, param2 and param3. The same param1 is also
// written to the current block value, the previous block value and the param's estimate, so all
// three start out equal.
this.m_enemy.SetupBuff(Enemy.BuffType.AbsoluteLayerBlock, enemySkillData.param1, paramType, param, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
this.m_enemy.AbsoluteLayerBlockValue = enemySkillData.param1;
this.m_enemy.PreAbsoluteLayerBlockValue = enemySkillData.param1;
this.m_enemy.param.estimateAbsoluteLayerBlockValue = enemySkillData.param1;
}
}
}
else
{
foreach (Enemy enemy in enemys)
{
if (!(enemy == null))
{
if (enemy.param == null)
{
continue;
}
if (enemy.param.currentHp <= 0)
{
continue;
}
// Enemies whose attribute is not among the skill's attributes are skipped, as are null enemies,
// enemies without param and dead enemies.
if (!enemySkillData.CheckContainAttrByIndex(enemy.param.attr))
{
continue;
}
enemy.SetupBuff(Enemy.BuffType.AbsoluteLayerBlock, enemySkillData.param1, paramType, param, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
enemy.AbsoluteLayerBlockValue = enemySkillData.param1;
enemy.PreAbsoluteLayerBlockValue = enemySkillData.param1;
enemy.param.estimateAbsoluteLayerBlockValue = enemySkillData.param1;
}
}
}
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(1.8f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AccumulateDamageBlock : Enemy.EnemySKillBase
{
public EnemySkill_AccumulateDamageBlock(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Applies the accumulate-damage-block buff and records param1 as the barrier value on each enemy
/// that receives it. It then plays the invoke effect and a sound and waits 1 s.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
Enemy[] enemys = EL_Singleton<EnemyManager>.I.enemys;
GameManager i = EL_Singleton<GameManager>.I;
if (i.IsDefender() || i.IsSingle3dBattle())
{
enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
}
// Every enemy in the pool has IsPreAllBarrier reset to false before any buff is applied, including
// enemies that will not receive the buff.
foreach (Enemy enemy in enemys)
{
if (!(enemy == null)) enemy.IsPreAllBarrier = false;
}
bool flag = enemySkillData.targetNum == 1;
int paramType = enemySkillData.paramType;
int param = enemySkillData.param2;
int param2 = enemySkillData.param3;
if (flag)
{
if (this.m_enemy.IsCheckAlivingEnemy(this.m_enemy.param))
{
if (enemySkillData.CheckContainAttrByIndex(this.m_enemy.param.attr))
{
// The last argument is !flag. That is false in this single-target branch and true in the
// multi-target branch below.
this.m_enemy.SetupBuff(Enemy.BuffType.AccumulateDamageBlock, enemySkillData.param1, paramType, param, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, !flag);
this.m_enemy.BarrierValue = enemySkillData.param1;
// The single-target case stores its estimate on the enemy's own param.
this.m_enemy.param.estimateBarrierValue = enemySkillData.param1;
}
}
}
else
{
foreach (Enemy enemy2 in enemys)
{
if (!(enemy2 == null))
{
if (enemy2.param == null)
{
continue;
}
if (enemy2.param.currentHp <= 0)
{
continue;
}
if (!enemySkillData.CheckContainAttrByIndex(enemy2.param.attr))
{
continue;
}
enemy2.SetupBuff(Enemy.BuffType.AccumulateDamageBlock, enemySkillData.param1, paramType, param, param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, !flag);
enemy2.BarrierValue = enemySkillData.param1;
// The multi-target case stores the estimate on the manager instead. Every qualifying enemy writes
// the same param1, so the stored value does not depend on how many enemies qualify.
EL_Singleton<EnemyManager>.I.estimateAllBarrierValue = enemySkillData.param1;
}
}
}
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(1f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AnswerSkillStun : Enemy.EnemySKillBase
{
public EnemySkill_AnswerSkillStun(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Plays the invoke effect first and then selects card targets. It fires one skill ball at each
/// target and waits until every ball has hit before pausing 0.5 s and finishing.
/// </summary>
public override System.Collections.IEnumerator Run()
{
SoundManager soundMan;
int effectCount;
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
System.Collections.Generic.List<Card> targets = new System.Collections.Generic.List<Card>(this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true));
// If the characters yield no cards, the skill finishes without launching anything.
if (targets.Count <= 0)
{
this.m_enemy.SkillFinish();
yield break;
}
// The attribute filter and the targetNum cap are applied only when the option is not AIOnly. With
// AIOnly, every converted card is hit.
if (this.m_skillArgs.option != Enemy.SkillTargetOption.AIOnly)
{
int index = 0;
// The index advances only when a card is kept, so removing a card does not skip the card that
// moves into its slot.
while (index < targets.Count)
{
Card card = targets[index];
if (!enemySkillData.CheckContainAttrByIndex(card.GetAttr()))
{
targets.Remove(card);
}
else
{
index++;
}
}
// Example: if 5 cards survive the filter and targetNum is 3, GetTargets picks 3 of them. With 3 or
// fewer survivors, all of them stay.
if (targets.Count > enemySkillData.targetNum)
{
Card[] targetArray = this.m_enemy.GetTargets(targets.ToArray(), enemySkillData.targetNum);
targets.Clear();
targets.AddRange(targetArray);
}
}
soundMan = EL_Singleton<SoundManager>.GetInstance();
// effectCount counts balls still in flight. It goes up once per launch and down once inside each
// hit callback.
effectCount = 0;
foreach (Card target in targets)
{
effectCount++;
System.Action<Card, object> onHit = delegate(Card _target, object foo)
{
// The WeakenAttribute sound plays only if it is not already playing, so hits that land together
// produce a single sound.
if (!soundMan.IsPlayingSE(SoundManager.SE.WeakenAttribute))
{
soundMan.PlaySE(SoundManager.SE.WeakenAttribute, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
}
// Each hit card receives the AnswerSkillStun buff carrying param1 and then has the
// skill-reflection parameters set from the caster.
_target.SetupBuff(Card.BuffType.AnswerSkillStun, 0, 0, 0, enemySkillData.param1, 0, false, -1, true, false, 0, -1, false, false, false);
_target.SetSkillReflectionParamByDebuff(this.m_enemy);
effectCount--;
};
UnityEngine.GameObject skillBallEffect = this.m_enemy.SkillBallEffect(target, null, onHit);
if (skillBallEffect != null)
{
exSprite component = skillBallEffect.GetComponent<exSprite>();
if (component != null)
{
// When the ball has an exSprite, it is tinted with a fixed color.
component.color = Utils.MakeColorByInt(0xff, 0x5a, 0, 0xff);
}
}
}
soundMan.PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
// The coroutine polls once per frame until every hit callback has run.
while (effectCount > 0)
{
yield return null;
}
yield return new UnityEngine.WaitForSeconds(0.5f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AttackCounter : Enemy.EnemySKillBase
{
public EnemySkill_AttackCounter(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Puts the AttackCounter buff on the caster alone, with param1 as its value, paramType, and param2
/// in the turn slot. The buff is set before any effect plays.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
int counterValue = enemySkillData.param1;
int paramType = enemySkillData.paramType;
int turn = enemySkillData.param2;
this.m_enemy.SetupBuff(Enemy.BuffType.AttackCounter, counterValue, paramType, 0, turn, 0, 0, 0, 0, 0, 0, -1, false);
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
UnityEngine.GameObject ef = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_atk")) as UnityEngine.GameObject;
UnityEngine.Transform effectTrans = ef.transform;
GameManager gameMan = EL_Singleton<GameManager>.I;
// In defender and single-3D battles the effect is parented to the raid controller's skill
// transform. In other battles it is parented to the enemy itself. Either way its rotation is
// copied from the enemy.
if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
{
effectTrans.parent = this.m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
}
else
{
effectTrans.parent = this.m_enemy.transform;
}
effectTrans.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
effectTrans.localScale = UnityEngine.Vector3.one;
effectTrans.rotation = this.m_enemy.transform.rotation;
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
// The two waits add up to 0.85 s between the shield sound and SkillFinish.
yield return new UnityEngine.WaitForSeconds(0.35f);
yield return new UnityEngine.WaitForSeconds(0.5f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AttackCounterMulti : Enemy.EnemySKillBase
{
public EnemySkill_AttackCounterMulti(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Follows the same sequence as the single counter skill but applies the AttackCounterMulti buff.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
int counterValue = enemySkillData.param1;
int paramType = enemySkillData.paramType;
int turn = enemySkillData.param2;
this.m_enemy.SetupBuff(Enemy.BuffType.AttackCounterMulti, counterValue, paramType, 0, turn, 0, 0, 0, 0, 0, 0, -1, false);
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
UnityEngine.GameObject ef = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_atk")) as UnityEngine.GameObject;
UnityEngine.Transform effectTrans = ef.transform;
GameManager gameMan = EL_Singleton<GameManager>.I;
if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
{
effectTrans.parent = this.m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
}
else
{
effectTrans.parent = this.m_enemy.transform;
}
effectTrans.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
effectTrans.localScale = UnityEngine.Vector3.one;
effectTrans.rotation = this.m_enemy.transform.rotation;
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(0.35f);
yield return new UnityEngine.WaitForSeconds(0.5f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AttackCounterToAi : Enemy.EnemySKillBase
{
public EnemySkill_AttackCounterToAi(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Follows the same sequence as the other counter skills but applies AttackCounterToAi, with param1
/// passed as the buff's value slot.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
int effectId = enemySkillData.param1;
int paramType = enemySkillData.paramType;
int turn = enemySkillData.param2;
this.m_enemy.SetupBuff(Enemy.BuffType.AttackCounterToAi, effectId, paramType, 0, turn, 0, 0, 0, 0, 0, 0, -1, false);
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
UnityEngine.GameObject ef = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_atk")) as UnityEngine.GameObject;
UnityEngine.Transform effectTrans = ef.transform;
GameManager gameMan = EL_Singleton<GameManager>.I;
if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
{
effectTrans.parent = this.m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
}
else
{
effectTrans.parent = this.m_enemy.transform;
}
effectTrans.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
effectTrans.localScale = UnityEngine.Vector3.one;
effectTrans.rotation = this.m_enemy.transform.rotation;
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(0.35f);
yield return new UnityEngine.WaitForSeconds(0.5f);
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AttrAbsorption : Enemy.EnemySKillBase
{
public EnemySkill_AttrAbsorption(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// First plays an "Act" absorption effect on the targets, then the invoke effect. For each
/// attribute bit in the skill's flag it plays a "Take" effect and waits 0.8 s, and it applies the
/// buff only after those steps.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
int param = enemySkillData.param1;
int paramType = enemySkillData.paramType;
int param2 = enemySkillData.param3;
bool flag = enemySkillData.targetNum == 1;
if (flag)
{
if (this.m_enemy.param != null)
{
if (this.m_enemy.param.currentHp > 0)
{
this.m_enemy.CreateAttrAbsorptionEffect(this.m_enemy.transform, null, "Act");
}
}
}
else
{
foreach (Enemy enemy in enemys)
{
if (!(enemy == null))
{
if (enemy.param != null)
{
if (enemy.param.currentHp > 0)
{
this.m_enemy.CreateAttrAbsorptionEffect(enemy.transform, null, "Act");
}
}
}
}
}
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
// Maps single attribute bits to the names given to CreateAttrAbsorptionEffect.
System.Collections.Generic.Dictionary<int, string> attStringDic = new System.Collections.Generic.Dictionary<int, string>();
attStringDic.Add(1, "Fire");
attStringDic.Add(2, "Water");
attStringDic.Add(4, "Thunder");
attStringDic.Add(8, "Dark");
attStringDic.Add(0x10, "Light");
int attrMask = enemySkillData.MakeAttributeFlag();
string lastAttr = string.Empty;
foreach (int bit in attStringDic.Keys)
{
if ((attrMask & bit) != 0)
{
lastAttr = attStringDic[bit];
if (flag)
{
if (this.m_enemy.param != null && this.m_enemy.param.currentHp > 0)
{
this.m_enemy.CreateAttrAbsorptionEffect(this.m_enemy.transform, lastAttr, "Take");
}
}
else
{
foreach (Enemy enemy2 in enemys)
{
if (!(enemy2 == null))
{
if (enemy2.param == null)
{
continue;
}
if (enemy2.param.currentHp <= 0)
{
continue;
}
this.m_enemy.CreateAttrAbsorptionEffect(enemy2.transform, lastAttr, "Take");
}
}
}
// The 0.8 s wait sits inside the bit check, so bits that are not set add no delay.
yield return new UnityEngine.WaitForSeconds(0.8f);
}
}
// lastAttr stays empty when the mask contains none of the five listed bits. In that case no buff
// is applied and the skill finishes straight away.
if (lastAttr.Length > 0)
{
if (flag)
{
if (this.m_enemy.param != null && this.m_enemy.param.currentHp > 0)
{
// The attribute flag goes in the third argument, so the buff carries the whole mask and not only
// the last attribute shown.
this.m_enemy.SetupBuff(Enemy.BuffType.AttrAbsorption, param, paramType, enemySkillData.MakeAttributeFlag(), param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
}
}
else
{
foreach (Enemy enemy3 in enemys)
{
if (!(enemy3 == null))
{
if (enemy3.param != null)
{
if (enemy3.param.currentHp > 0)
{
enemy3.SetupBuff(Enemy.BuffType.AttrAbsorption, param, paramType, enemySkillData.MakeAttributeFlag(), param2, enemySkillData.id, 0, 0, 0, 0, 0, -1, false);
}
}
}
}
}
}
this.m_enemy.SkillFinish();
yield break;
}
}
private class EnemySkill_AttrIncreaseGuard : Enemy.EnemySKillBase
{
public EnemySkill_AttrIncreaseGuard(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Before applying anything, removes an existing AttrIncreaseGuard from the caster. It then plays
/// the invoke effect, applies the new buff and waits 1 s.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData skill = this.m_skillArgs.skillData;
this.m_enemy.SetState(Enemy.State.Skill);
Enemy.Buff increaseGuardBuff = this.m_enemy.GetBuff(Enemy.BuffType.AttrIncreaseGuard);
if (increaseGuardBuff != null)
{
// Reset runs before the old buff is destroyed. It runs only when the caster already has this buff.
this.m_enemy.Reset();
this.m_enemy.DestroyBuff(Enemy.BuffType.AttrIncreaseGuard);
}
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
bool isOnlyOwn = skill.targetNum == 1;
// The buff is applied after the invoke effect has finished.
this.SetupAttrIncreaseGuardBuff(skill, isOnlyOwn);
yield return new UnityEngine.WaitForSeconds(1f);
this.m_enemy.SkillFinish();
yield break;
}
/// <summary>
/// Applies AttrIncreaseGuard to the caster alone or to each living enemy in the enemys array. The
/// arguments are param1, paramType, the attribute flag, param3, the skill id and param2, in that
/// order.
/// </summary>
private void SetupAttrIncreaseGuardBuff(EnemySkillData skill, bool isOnlyOwn)
{
int param = skill.param1;
int param2 = skill.param2;
int param3 = skill.param3;
int paramType = skill.paramType;
if (isOnlyOwn)
{
if (this.m_enemy.param == null)
{
return;
}
if (this.m_enemy.param.currentHp <= 0)
{
return;
}
this.m_enemy.SetupBuff(Enemy.BuffType.AttrIncreaseGuard, param, paramType, skill.MakeAttributeFlag(), param3, skill.id, param2, 0, 0, 0, 0, -1, false);
}
else
{
foreach (Enemy enemy2 in EL_Singleton<EnemyManager>.GetInstance().enemys)
{
if (!(enemy2 == null))
{
if (enemy2.param == null)
{
continue;
}
if (enemy2.param.currentHp <= 0)
{
continue;
}
enemy2.SetupBuff(Enemy.BuffType.AttrIncreaseGuard, param, paramType, skill.MakeAttributeFlag(), param3, skill.id, param2, 0, 0, 0, 0, -1, false);
}
}
}
}
}
private class EnemySkill_AttributeCritical : Enemy.EnemySKillBase
{
public EnemySkill_AttributeCritical(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Plays an attribute-themed effect on the caster and then hits each chosen card. A card whose
/// attribute the skill lists is hit with a damage rate of param1/100, and any other card with a
/// rate of 0.
/// </summary>
public override System.Collections.IEnumerator Run()
{
int effectCount;
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
// When target equals 1 the skill finishes at once, without ever entering the Skill state.
if (enemySkillData.target == 1)
{
this.m_enemy.SkillFinish();
yield break;
}
effectCount = 0;
Card[] baseTargets = this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true);
// Targets are chosen through GetTargets before the state change. An empty selection also finishes
// without entering the Skill state.
System.Collections.Generic.List<Card> targets = new System.Collections.Generic.List<Card>(this.m_enemy.GetTargets(baseTargets, enemySkillData.targetNum));
if (targets.Count <= 0)
{
this.m_enemy.SkillFinish();
yield break;
}
this.m_enemy.SetState(Enemy.State.Skill);
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
int index = 0;
// Cards that reached zero or negative HP while the invoke effect played are dropped, and the
// removal advances the index the same way as the filter above.
while (index < targets.Count)
{
Card card = targets[index];
if ((int)card.param.currentHp <= 0)
{
targets.Remove(card);
}
else
{
index++;
}
}
if (targets.Count <= 0)
{
this.m_enemy.SkillFinish();
yield break;
}
string prefabName = "eff_enemy_tokkou_fire";
// The caster's attribute index 0 to 4 picks the matching prefab. Any other index keeps the fire
// prefab.
switch (this.m_enemy.param.attr)
{
case 0:
prefabName = "eff_enemy_tokkou_fire";
break;
case 1:
prefabName = "eff_enemy_tokkou_water";
break;
case 2:
prefabName = "eff_enemy_tokkou_thunder";
break;
case 3:
prefabName = "eff_enemy_tokkou_dark";
break;
case 4:
prefabName = "eff_enemy_tokkou_light";
break;
}
UnityEngine.GameObject ef = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/" + prefabName)) as UnityEngine.GameObject;
GameManager gameMan = EL_Singleton<GameManager>.I;
if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
{
ef.transform.parent = this.m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
}
else
{
ef.transform.parent = this.m_enemy.transform;
}
Utils.InitTransform(ef.transform);
ef.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.5f);
EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
yield return new UnityEngine.WaitForSeconds(1f);
foreach (Card target in targets)
{
effectCount++;
System.Action<Card, object> onHit = delegate(Card hitCard, object foo)
{
bool flag = enemySkillData.CheckContainAttrByIndex(hitCard.GetAttr());
// Example: if param1 is 150 and the card's attribute is listed, the rate is 1.5. The random factor
// comes from between the two panic-attack constants.
float num2 = (!flag) ? 0f : ((float)enemySkillData.param1 / 100f);
float num = UnityEngine.Random.Range(Enemy.PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, Enemy.PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
int damage = Utils.CalculatePlayerDamage(this.m_enemy.param.attack, 1, num2, 0, this.m_enemy.param.attr, hitCard.GetAttr(), num, false);
hitCard.AddDamage(this.m_enemy.param.attr, damage, false, true, this.m_enemy, false, false, true, false, true, false);
effectCount--;
};
this.m_enemy.SkillAttackEffect(target, null, onHit);
}
// The caster's effect is destroyed only after every hit callback has run.
while (effectCount > 0)
{
yield return null;
}
UnityEngine.Object.Destroy(ef);
this.m_enemy.SkillFinish();
yield break;
}
}
private partial class EnemySkill_BuffSkip : Enemy.EnemySKillBase
{
/// <summary>
/// Cached from the BattleSkillManager singleton during Run. The helper methods read this field, so
/// it has to be set before they are called.
/// </summary>
private BattleSkillManager m_battleSkillManager;
public EnemySkill_BuffSkip(Enemy enemy, Enemy.SkillArgs args) : base(enemy, args)
{
}
/// <summary>
/// Captures the target cards, plays the invoke effect and loads the bundle list. It then plays the
/// enemy effect, the card effects and the skip, with fixed waits between the steps.
/// </summary>
public override System.Collections.IEnumerator Run()
{
EnemySkillData enemySkillData = this.m_skillArgs.skillData;
// Missing skill data ends the skill at once, without entering the Skill state.
if (enemySkillData == null)
{
this.m_enemy.SkillFinish();
yield break;
}
this.m_enemy.SetState(Enemy.State.Skill);
// The target list is built before the invoke effect plays and is reused for the card effects and
// for ApplySkip.
System.Collections.Generic.List<Card> targetList = new System.Collections.Generic.List<Card>(this.m_enemy.CharactersToCards(this.m_skillArgs.characters, true));
yield return this.m_enemy.StartCoroutine(this.m_enemy.SkillInvokeEffect(this.m_skillArgs));
this.m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
this.MakeESBundleResourceList();
this.PlayEnemyEffect();
// The pause length is the value of the PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN constant, used here as
// seconds.
yield return new UnityEngine.WaitForSeconds(Enemy.PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN);
this.PlayCardEffect(targetList);
yield return new UnityEngine.WaitForSeconds(1.3f);
this.ApplySkip(targetList);
yield return new UnityEngine.WaitForSeconds(0.5f);
this.m_enemy.SkillFinish();
yield break;
}
/// <summary>
/// Clears the manager's bundle resource list and then registers this skill's single effect bundle.
/// It does nothing if the manager was not cached.
/// </summary>
private void MakeESBundleResourceList()
{
if (this.m_battleSkillManager == null)
{
return;
}
this.m_battleSkillManager.ClearBundleResourceList();
this.m_battleSkillManager.MakeESBundleResourceList("EF_EN_BuffSkip_7yd4xyxa");
}
}
}
