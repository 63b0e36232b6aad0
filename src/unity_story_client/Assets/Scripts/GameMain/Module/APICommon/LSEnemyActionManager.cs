using System.Collections.Generic;

/// <summary>
/// 敵が捕食した行動のLSデータ.
/// </summary>
public class LSEnemyActionItem
{
    public int target;
    public bool isSkill;
    public int skillNo;
    public int option;
    public LSEnemySkillData skill;
    public int attackType;
    public int attackValue;
    public bool isSkillAttack;
}

/// <summary>
/// 敵が捕食した行動のLSデータ管理クラス.
/// </summary>
public class LSEnemyActionManager
{
    /// <summary>
    /// 捕食した行動とその対象(ガンビットのターゲット)のLSデータの作成
    /// </summary>
    public static string Serialize(List<EnemyAction> actionList, List<GambitData.Target> targetList)
    {
        if(actionList == null || targetList == null || actionList.Count == 0)
        {
            return string.Empty;
        }

        List<LSEnemyActionItem> lsDataList = new List<LSEnemyActionItem>();

        for(int i = 0; i < actionList.Count && i < targetList.Count; ++i)
        {
            var item = new LSEnemyActionItem();
            item.target = (int)targetList[i];

            if(actionList[i] is EnemyAction_Skill)
            {
                var action = (EnemyAction_Skill)actionList[i];
                item.isSkill = true;
                item.skillNo = action.skillNo;
                item.option = (int)action.option;
                if(action.skillData != null)
                {
                    EnemySkillData skill = action.skillData;
                    item.skill = new LSEnemySkillData();
                    item.skill.id = skill.id;
                    item.skill.name = skill.name;
                    item.skill.type = skill.type;
                    item.skill.target = skill.target;
                    item.skill.targetNum = skill.targetNum;
                    item.skill.fire = skill.fire;
                    item.skill.water = skill.water;
                    item.skill.thunder = skill.thunder;
                    item.skill.dark = skill.dark;
                    item.skill.light = skill.light;
                    item.skill.paramType = skill.paramType;
                    item.skill.param1 = skill.param1;
                    item.skill.param2 = skill.param2;
                    item.skill.param3 = skill.param3;
                    item.skill.param4 = skill.param4;
                    item.skill.description = skill.description;
                    item.skill.astVerId = skill.astVerId;
                    item.skill.voiceType = skill.voiceType;
                    item.skill.isFinishedSkillApply = skill.isFinishedSkillApply;
                }
            }
            else if(actionList[i] is EnemyAction_Attack)
            {
                var action = (EnemyAction_Attack)actionList[i];
                item.attackType = action.attackType;
                item.attackValue = action.attackValue;
                item.isSkillAttack = action.isSkillAttack;
            }

            lsDataList.Add(item);
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        string ret;
        ret = packer.PackAndStringizing(lsDataList);

        return ret;
    }
}
