/*
 * Turns a DifficultyPanelData into the plain LSDifficultyPanelData shape and packs it into a
 * string with ObjectPacker. Parse unpacks such a string into that same LS shape, not back into
 * DifficultyPanelData, so rebuilding live data is left to the caller. A null source yields an
 * empty string, and Parse maps a null or empty string to null, so the empty case round-trips.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

public class LSDifficultyPanelData
{
    public int Prob;
    /// <summary>
    /// Set to the source list's Count before null entries are skipped, so a source of [a, null, b]
    /// gives probLength 3 but only two items in nDPanelProbDataList; stays 0 when the source list
    /// is null.
    /// </summary>
    public int probLength;
    public List<LSDifficultyProbData> nDPanelProbDataList;
    public List<int> difficultyList;
}
public class LSDifficultyProbData
{
    public int Prob;
    public int Type;
    public int RatioType;
    public int RatioValue;	
    public List<int> Types;	
    public Dictionary<int, int> RatioTypeDic;
    public Dictionary<int, int> RatioValueDic;
}
public class LSDifficultyPanelDataManager
{
	/// <summary>
	/// DifficultyPanelDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(DifficultyPanelData dPanelData)
	{
		if (dPanelData == null)
		{
			return string.Empty;
		}

        LSDifficultyPanelData tmp = new LSDifficultyPanelData();
		
        tmp.Prob = dPanelData.Prob;
        tmp.nDPanelProbDataList = new List<LSDifficultyProbData>();
        tmp.difficultyList = new List<int>();
		
        var difficultyList = dPanelData.difficultyList;
		if(difficultyList != null)
		{
			foreach(var difficulty in difficultyList)
			{					
                tmp.difficultyList.Add(difficulty);
			}			
		}

        var panelProbDataList = dPanelData.PanelProbDataList;
		if(panelProbDataList != null)
		{
			var numPd = panelProbDataList.Count;			
			tmp.probLength = numPd;
			for(int index=0; index < numPd; index++)
			{
                var panelProbData = panelProbDataList[index];
				if(panelProbData == null)
					continue;
                var tmpP = new LSDifficultyProbData();
				tmpP.Prob = panelProbData.Prob;
				// Types and both dictionaries are assigned by reference, so they are the source
				// entry's own collections; Type, RatioType and RatioValue are not filled and pack
				// as 0.
				tmpP.Types = panelProbData.Types;
				tmpP.RatioTypeDic = panelProbData.RatioTypeDic;
				tmpP.RatioValueDic = panelProbData.RatioValueDic;
                tmp.nDPanelProbDataList.Add(tmpP);
			}
		}
		
		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}
	
	/// <summary>
	/// string型データをDifficultyPanelData型データで返す
	/// </summary>
	public static LSDifficultyPanelData Parse(string str)
	{
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }

        #region temp save

        var packer = new ObjectPacker();
        var buffer = packer.GetBytes(str);
        var data = packer.Unpack<LSDifficultyPanelData>(buffer);
		  
		#endregion
		return data;
	}
}
