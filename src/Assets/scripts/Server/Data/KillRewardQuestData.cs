/*
 * Collects the enemies that trigger kill-reward supporter skills in a quest. json2Data reads
 * nothing, so the array is only built by CreateAndSetKillRewardTargetArray from QuestData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillRewardQuestData : AbstractData {
	#region パブリックメソッド
	public int[] killRewardTargetArray;
	public Queue<int> killEnemyQueue;
    
	public override bool validateData() {
		// 常にTrueを返す。
		return true;
	}
    
	public override void json2Data(JSONObject jsonObj) {
		// no use
	}
    
    /// <summary>
    /// Concatenates the triggerEnemies of each KillRewardSpSkill supporter in list order, keeping
    /// duplicates: lists [3, 5] and [5] give [3, 5, 5]. The array is left null when there are no
    /// matching enemies or no kill-reward supporter.
    /// </summary>
    public void CreateAndSetKillRewardTargetArray(QuestData qData)
    {
        if(!qData.hasSupporterKillReward())
        {
            killRewardTargetArray = null;
            return;
        }

        List<SupporterData> suppoterList = qData.supporterList;
        List<int> targetList = new List<int>();

        for(int i = 0, cnt = suppoterList.Count; i < cnt; i++)
        {
            if(suppoterList[i].supporterType == Supporter.SupporterType.KillRewardSpSkill)
            {
                int[] enemyarray = suppoterList[i].battleAction.condition.triggerEnemies;
                for(int j = 0, cnt2 = enemyarray.Length; j < cnt2; j++)
                {
                    targetList.Add(enemyarray[j]);
                }
            }
        }

        if(targetList.Count > 0) killRewardTargetArray = targetList.ToArray();
        else killRewardTargetArray = null;
    }

	#endregion
}
