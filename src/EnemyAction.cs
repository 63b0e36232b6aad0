/*
 * Defines enemy actions that are run through Start, Update and IsEnd. Start sets up the enemy's
 * attack or skill, Update does nothing, and IsEnd polls until the effect child created by that
 * setup is gone.
 */
using UnityEngine;

public abstract class EnemyAction
{
	protected Enemy	_parent;
	
	public abstract void Start();
	public abstract void Update();
	public abstract bool IsEnd();

	/// <summary>
	/// The explicit cast throws InvalidCastException when the Character is not an Enemy.
	/// </summary>
	protected EnemyAction(Character parent)
	{
		_parent = (Enemy)parent;
	}

	public Enemy Parent
	{
		get { return _parent; }
	}
}

public class EnemyAction_Attack : EnemyAction
{
	/// <summary>
	/// Values above zero select the SetupAttack overload that takes a type and value; the default
	/// -1 uses the plain attack.
	/// </summary>
	public int attackType = -1;
	public Character[] targets;
	public bool isResume;
	public int attackValue;
	public bool isSkillAttack;

	public EnemyAction_Attack(Character parent) : base(parent){}

	public override void Start()
	{
		// Skill-driven attacks skip the action-reflection check.
		if(!isSkillAttack) {
			DeckManager.I.CheckActionReflection(_parent);
		}
		if(attackType > 0) {
			_parent.SetupAttack(isResume, targets, attackType, attackValue);
		}else {
			_parent.SetupAttack(isResume, targets);
		}
	}
	public override void Update(){}
	public override bool IsEnd()
	{
		// The action ends once no child named AttackEffect remains under the enemy.
		return _parent.transform.FindChild("AttackEffect") == null;
	}
}




public class EnemyAction_Skill : EnemyAction
{
	public Character[]				targets;
	public int						skillNo;
	public EnemySkillData			skillData = null;
	public Enemy.SkillTargetOption	option = Enemy.SkillTargetOption.SkillOnly;

	public EnemyAction_Skill(Character parent) : base(parent){}

	public override void Start()
	{
		// 敵の復活回数が無い場合、復活スキルを発動させない

		bool skillCancal;

		// With resurrection counting off, a resurrection skill is cancelled and ExitSKill ends the
		// turn. skillData is checked when set; otherwise the skill list entry at skillNo is
		// checked, but only if skillNo is in range.
		if (EnemyManager.I.IsEnabledResurrectionCount == false) {
			skillCancal = false;

			if (skillData == null) {
				if (0 <= skillNo && skillNo < _parent.param.skill.Count) {
					if (_parent.param.skill [skillNo].type == (int)EnemySkillData.Type.Resurrection) {
						skillCancal = true;
					}
				}
			} else {
				if (skillData.type == (int)EnemySkillData.Type.Resurrection) {
					skillCancal = true;
				}
			}

			if (skillCancal == true) {
				// 本来スキル発動するタイミングでスキル無しに変更したのでターン回収へ

				_parent.ExitSKill();

				return;
			}
		}

		// 予測行動

		DeckManager.I.CheckActionReflection(_parent);

		// 実行
		// プロジェクトＬのビジュアル（updr時点）に合わせてスキルを変更
		var gm = GameManager.I;

		if ( gm.IsDefender() || gm.IsSingle3dBattle() ) {

			// In defender or single 3D battles the raid skill runs first, and the normal setup
			// follows by index in its callback, so skillData is not used on this path.
			_parent.SetupRaidSkill (skillNo, () => {
					_parent.SetupSkill (targets, option, skillNo);
				}, true);

		} else {

			if (skillData == null) {
			
				_parent.SetupSkill (targets, option, skillNo);

			} else {

				_parent.SetupSkill (targets, option, skillData);
			}
		}
	}

	public override void Update(){}
	public override bool IsEnd() {
		// The skill ends once the ES_Recover child is gone.
		return _parent.transform.FindChild("ES_Recover") == null;
	}

	public void SetEnemySkillData() {
		// An out-of-range skillNo leaves skillData unchanged.
		if ( 0 <= skillNo && skillNo < _parent.param.skill.Count ) {
			skillData = _parent.param.skill[ skillNo ];
		}
	}

	public EnemySkillData GetEnemySkillData()
	{
		if( Parent == null )
			return null;

		var p = Parent.param;

		if( p == null || p.skill == null )
			return null;
		
		if( skillNo >= p.skill.Count || skillNo < 0 )
			return null;

		return p.skill[ skillNo ];
	}
}
