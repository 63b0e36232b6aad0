/*
 * Copies a NewQuizPanelData's Prob, quizTypeList and probability entries into LSNewQuizPanelData
 * and packs it into a string with ObjectPacker. Parse unpacks such a string into
 * LSNewQuizPanelData and leaves any conversion back to the caller. A null source gives an empty
 * string, and a null or empty string gives null.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

public class LSNewQuizPanelData
{
	public int Prob;
	public int probLength;
	public List<LSNewQuizProbData> nQPanelProbDataList;
	public List<int> quizTypeList;
}
public class LSNewQuizProbData
{
	public int Prob;
	public int Type;
	public int RatioType;
	public int RatioValue;	
	public List<int> Types;	
	public Dictionary<int, int> RatioTypeDic;
	public Dictionary<int, int> RatioValueDic;
}
public class LSNewQuizPanelDataManager
{
	/// <summary>
	/// NewQuizPanelDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(NewQuizPanelData nQPanelData)
	{
		if (nQPanelData == null)
		{
			return string.Empty;
		}

		LSNewQuizPanelData tmp = new LSNewQuizPanelData();
		
		tmp.Prob = nQPanelData.Prob;
		tmp.nQPanelProbDataList = new List<LSNewQuizProbData>();
		tmp.quizTypeList = new List<int>();
		
		// quizTypeList is copied item by item into a new list, so later changes to the source list
		// do not reach the packed object.
		var quizTypeList = nQPanelData.quizTypeList;
		if(quizTypeList != null)
		{
			foreach(var quizType in quizTypeList)
			{					
                tmp.quizTypeList.Add(quizType);
			}			
		}

		var panelProbDataList = nQPanelData.PanelProbDataList;
		if(panelProbDataList != null)
		{
			var numPd = panelProbDataList.Count;			
			// Counts null entries too, while the loop skips them, so probLength may exceed
			// nQPanelProbDataList.Count.
			tmp.probLength = numPd;
			for(int index=0; index < numPd; index++)
			{
                var panelProbData = panelProbDataList[index];
				if(panelProbData == null)
					continue;
				var tmpP = new LSNewQuizProbData();
				tmpP.Prob = panelProbData.Prob;
				// These collections are shared by reference with the source entry; only Prob and
				// these three fields are set.
				tmpP.Types = panelProbData.Types;
				tmpP.RatioTypeDic = panelProbData.RatioTypeDic;
				tmpP.RatioValueDic = panelProbData.RatioValueDic;
				tmp.nQPanelProbDataList.Add(tmpP);
			}
		}
		
		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}
	
	/// <summary>
	/// string型データをNewQuizPanelData型データで返す
	/// </summary>
	public static LSNewQuizPanelData Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
		var data = packer.Unpack<LSNewQuizPanelData>(buffer);

		#endregion
		return data;
	}
}
