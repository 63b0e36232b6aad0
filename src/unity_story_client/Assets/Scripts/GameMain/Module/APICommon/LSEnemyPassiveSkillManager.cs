using System.Collections.Generic;
using System.Text;

/// <summary>
/// 敵が持つパッシブスキルの状態のLSデータ管理クラス(CSV).
/// 1行に1スキル: 種類,スキル番号,行動回数,終了フラグ
/// </summary>
public class LSEnemyPassiveSkillManager
{
    /// <summary>
    /// パッシブスキルの状態をCSVにする
    /// </summary>
    public static string Serialze(List<Enemy.EnemyPassiveSkillBase> list)
    {
        StringBuilder sb = new StringBuilder();
        foreach(var skill in list)
        {
            int actionCount = 0;
            bool isEnd = false;
            var predation = skill as Enemy.EnemySkill_PredationBase;
            if(predation != null)
            {
                actionCount = predation.ActionCount;
                isEnd = predation.IsEnd;
            }
            sb.AppendFormat("{0},{1},{2},{3}\n", (int)skill.Type, skill.SkillIndex, actionCount, isEnd ? 1 : 0);
        }
        return sb.ToString();
    }

    /// <summary>
    /// CSVからパッシブスキルの状態を戻す
    /// </summary>
    public static void Deserialze(List<Enemy.EnemyPassiveSkillBase> list, string data)
    {
        foreach(string line in data.Split('\n'))
        {
            string[] values = line.Split(',');
            if(values.Length < 4)
            {
                continue;
            }

            int type = int.Parse(values[0]);
            int skillIndex = int.Parse(values[1]);
            foreach(var skill in list)
            {
                if((int)skill.Type != type || skill.SkillIndex != skillIndex)
                {
                    continue;
                }
                var predation = skill as Enemy.EnemySkill_PredationBase;
                if(predation != null)
                {
                    predation.ActionCount = int.Parse(values[2]);
                    predation.IsEnd = values[3] == "1";
                }
            }
        }
    }
}
