/*
 * Converts a ScoreAttackQuestData to LSScoreAttackQuestData and packs it into a string with
 * ObjectPacker; Parse reverses both steps and returns a new ScoreAttackQuestData. Both directions
 * copy the same set of fields. Scalars are copied directly, while the three score dictionaries and
 * the rank list are copied entry by entry into new collections, so the result does not share those
 * collections with its source. A null source gives an empty string, and a null or empty string
 * gives null.
 */
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LocalSaveスコアアタック用のデータ保持クラス.
/// </summary>
public class LSScoreAttackQuestDataManager
{
	/// <summary>
	/// ScoreAttackQuestDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(ScoreAttackQuestData tmp)
	{
		if (tmp == null)
		{
			return string.Empty;
		}

		LSScoreAttackQuestData data = new LSScoreAttackQuestData();

        data.currentScore = tmp.currentScore;
        data.initScore = tmp.initScore;
        data.excellentScore = tmp.excellentScore;
        data.inCorrectScore = tmp.inCorrectScore;
        data.difficultScoreDict = new Dictionary<string, int>();
        // The source's three dictionaries and rankInfoList must be non-null here, since a foreach
        // over null throws. Add into a fresh dictionary cannot hit duplicate keys, because the
        // source's keys are already unique.
        foreach (var kvp in tmp.difficultScoreDict){          
            data.difficultScoreDict.Add(kvp.Key, kvp.Value);
        }
        data.deadCardScore = tmp.deadCardScore;
        data.useSkillPoint = tmp.useSkillPoint;
        data.killEnemyScoreDict = new Dictionary<int, int>();
        foreach (var kvp in tmp.killEnemyScoreDict){          
            data.killEnemyScoreDict.Add(kvp.Key, kvp.Value);
        }
        data.killOrderScoreDict = new Dictionary<int, int>();
        foreach (var kvp in tmp.killOrderScoreDict){          
            data.killOrderScoreDict.Add(kvp.Key, kvp.Value);
        }        
        data.isAlreadyGetBonus = tmp.isAlreadyGetBonus;
        data.rankInfoList = new List<ScoreAttackQuestData.ScoreAttackRankInfo>();
        // The list is new, but each rank entry is added as it is rather than rebuilt.
        foreach (var rankInfo in tmp.rankInfoList){
            data.rankInfoList.Add(rankInfo);
        }
        data.scoreMin = tmp.scoreMin;
        data.scoreMax = tmp.scoreMax;
        data.effectLevelThrsM = tmp.effectLevelThrsM;
        data.effectLevelThrsL = tmp.effectLevelThrsL;
        data.rulePageUrl = tmp.rulePageUrl;
        data.rulePageTitle = tmp.rulePageTitle;
        data.bgImage = tmp.bgImage;

        #region temp save

        var packer = new ObjectPacker();
        return packer.PackAndStringizing(data);
        #endregion
	}	

    /// <summary>
    /// string型データをScoreAttackQuestData型データで返す
    /// </summary>
    public static ScoreAttackQuestData Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		#region temp save

		var packer = new ObjectPacker();
        var buffer = packer.GetBytes(str);
        // Unpack must return a non-null object whose dictionaries and rank list are non-null,
        // since the copy below reads them without checks.
        var data = packer.Unpack<LSScoreAttackQuestData>(buffer);

        #endregion
        // Parse copies field for field in the same order as MakeSaveString, so a field added to
        // one direction must be added to the other to survive a save and load.
        ScoreAttackQuestData save = new ScoreAttackQuestData();
        save.currentScore = data.currentScore;
        save.initScore = data.initScore;
        save.excellentScore = data.excellentScore;
        save.inCorrectScore = data.inCorrectScore;
        save.difficultScoreDict = new Dictionary<string, int>();
        foreach (var kvp in data.difficultScoreDict){          
            save.difficultScoreDict.Add(kvp.Key, kvp.Value);
        }
        save.deadCardScore = data.deadCardScore;
        save.useSkillPoint = data.useSkillPoint;
        save.killEnemyScoreDict = new Dictionary<int, int>();
        foreach (var kvp in data.killEnemyScoreDict){          
            save.killEnemyScoreDict.Add(kvp.Key, kvp.Value);
        }
        save.killOrderScoreDict = new Dictionary<int, int>();
        foreach (var kvp in data.killOrderScoreDict){          
            save.killOrderScoreDict.Add(kvp.Key, kvp.Value);
        }   
        save.isAlreadyGetBonus = data.isAlreadyGetBonus;
        save.rankInfoList = new List<ScoreAttackQuestData.ScoreAttackRankInfo>();
        foreach (var rankInfo in data.rankInfoList){
            save.rankInfoList.Add(rankInfo);
        }
        save.scoreMin = data.scoreMin;
        save.scoreMax = data.scoreMax;
        save.effectLevelThrsM = data.effectLevelThrsM;
        save.effectLevelThrsL = data.effectLevelThrsL;
        save.rulePageUrl = data.rulePageUrl;
        save.rulePageTitle = data.rulePageTitle;
        save.bgImage = data.bgImage;

        return save;
	}


}
