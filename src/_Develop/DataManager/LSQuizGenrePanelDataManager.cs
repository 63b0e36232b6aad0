/*
 * Packs a QuizGenrePanelData into a string by way of LSQuizGenrePanelData and ObjectPacker, and
 * unpacks such a string back into LSQuizGenrePanelData. The source's Prob lands in the lowercase
 * prob field, its QuizGenreList is copied into a fresh list, and each non-null probability entry
 * becomes an LSQuizGenreProbData. Null input packs to an empty string, and Parse returns null for
 * a null or empty string.
 */
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

public class LSQuizGenrePanelData
{
    public int prob;
    public int probLength;
    public List<LSQuizGenreProbData> quizGenreProbDataList;
    public List<int> quizGenreList;
}
public class LSQuizGenreProbData
{
    public int Prob;
    public List<int> Types;	
    public Dictionary<int, int> RatioTypeDic;
    public Dictionary<int, int> RatioValueDic;
}
public class LSQuizGenrePanelDataManager
{
	/// <summary>
	/// QuizGenrePanelDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(QuizGenrePanelData gTypePanelData)
	{
		if (gTypePanelData == null)
		{
			return string.Empty;
		}

		LSQuizGenrePanelData tmp = new LSQuizGenrePanelData();
		
		tmp.prob = gTypePanelData.Prob;
		tmp.quizGenreProbDataList = new List<LSQuizGenreProbData>();
		tmp.quizGenreList = new List<int>();
		
		var quizGenreList = gTypePanelData.QuizGenreList;
		if(quizGenreList != null)
		{
			foreach(var quizGenre in quizGenreList)
			{					
                tmp.quizGenreList.Add(quizGenre);
			}			
		}

		var panelProbDataList = gTypePanelData.PanelProbDataList;
		if(panelProbDataList != null)
		{
			var numPd = panelProbDataList.Count;			
			// probLength is the source Count with nulls included: 4 entries with one null give
			// probLength 4 and three list items. It stays 0 if the source list is null.
			tmp.probLength = numPd;
			for(int index=0; index < numPd; index++)
			{
                var panelProbData = panelProbDataList[index];
				if(panelProbData == null)
					continue;
				var tmpP = new LSQuizGenreProbData();
				tmpP.Prob = panelProbData.Prob;
				// Types and the dictionaries are the source entry's own instances, not copies.
				tmpP.Types = panelProbData.Types;
				tmpP.RatioTypeDic = panelProbData.RatioTypeDic;
				tmpP.RatioValueDic = panelProbData.RatioValueDic;
				tmp.quizGenreProbDataList.Add(tmpP);
			}
		}
		
		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}
	
	/// <summary>
	/// string型データをQuizGenrePanelData型データで返す
	/// </summary>
	public static LSQuizGenrePanelData Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}
		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
		var data = packer.Unpack<LSQuizGenrePanelData>(buffer);

		#endregion
		return data;
	}
}
