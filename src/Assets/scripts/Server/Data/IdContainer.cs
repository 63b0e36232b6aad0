/*
 * Converts groups of comma-separated ID strings keyed by group number into integer lists, and back
 * into strings for sending to the server. DeserializeId replaces idGroupDict, SerializeIdList
 * reads it, and IsContainTargetGroup searches one group, so lookups see whatever the last
 * deserialize loaded.
 */
using System.Collections.Generic;
using System.Linq;

public class IdContainer : AbstractData
{
	#region Member Variables
	public Dictionary<int, List<int>> idGroupDict = new Dictionary<int, List<int>>();
	#endregion

	#region Methods
	/// <summary>
	/// string型の配列で保存したサーバデータをdictionary<int, List<int>>に変換
	/// IDs-1: ["1000001", "1000002", "1000003", "1000004", "2000001", "2000002", "2000003", "2000004", "3000001", "3000002", "3000003", "3000004"]
	/// を 1: [1000001, 1000002, 1000003, 1000004], 2: [2000001, 2000002, 2000003, 2000004], 3: [3000001, 3000002, 3000003, 3000004] 
	/// </summary>
	public void DeserializeId(Dictionary<int, string> dict)
	{
		// Rebuilding the dictionary means a repeated call drops every group loaded before.
		idGroupDict = new Dictionary<int, List<int>>();
		foreach(KeyValuePair<int, string> data in dict)
		{
			int idGroupNum = data.Key;
			string idGroupData = data.Value;
			// A null or empty string adds no group, so that key is absent afterwards rather than
			// mapped to an empty list.
			if(string.IsNullOrEmpty(idGroupData))
			{
				continue;
			}
			// 配列を分解
			string[] idGroupList = idGroupData.Split(',');

			int idGroupListCnt = idGroupList.Length;
			List<int> iList = new List<int>();

			for(int i = 0; i < idGroupListCnt; i++)
			{
				int convertInt = 0;
				// Unparseable entries become 0 instead of throwing, so "1000001,x,1000003" yields
				// [1000001, 0, 1000003].
				if(!int.TryParse(idGroupList[i], out convertInt))
				{
					convertInt = 0;
				}

				iList.Add(convertInt);
			}

			if(iList != null)
			{
				idGroupDict.Add(idGroupNum, iList);
			}
		}
	}

	/// <summary>
	/// サーバー送信用の配列に変換
	/// </summary>
	/// <returns>The Id list.</returns>
	public Dictionary<int, string> SerializeIdList()
	{
		var retDict = new Dictionary<int, string>();
		if(idGroupDict == null || idGroupDict.Count <= 0)
		{
			return retDict;
		}

		foreach(KeyValuePair<int, List<int>> val in idGroupDict)
		{
			if(val.Value == null || val.Value.Count <= 0)
			{
				continue;
			}

			string[] strIdList = new string[val.Value.Count];
			for(int i = 0; i < val.Value.Count; i++)
			{
				strIdList[i] = val.Value[i].ToString();
			}
			// Joining with commas gives the format DeserializeId splits, so [1, 2] becomes "1,2".
			string strData = string.Join(",", strIdList);
			retDict.Add(val.Key, strData);
		}

		return retDict;
	}

	/// <summary>
	/// 指定のグループに指定のIDが登録されているか確認
	/// </summary>
	/// <param name="targetGroupId">確認するグループID</param>
	/// <param name="targetId">確認するID</param>
	/// <returns>The contain target group.</returns>
	public bool IsContainTargetGroup(int targetGroupId, int targetId)
	{
		List<int> idList = new List<int>();
		// A group number that is not in the dictionary counts as not containing the ID.
		if(!idGroupDict.TryGetValue(targetGroupId, out idList))
		{
			return false;
		}

		foreach(int id in idList)
		{
			if(targetId == id)
			{
				return true;
			}
		}

		return false;
	}
	#endregion

	public override bool validateData()
	{
		return true;
	}
}
