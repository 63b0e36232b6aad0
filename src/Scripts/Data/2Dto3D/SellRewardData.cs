/*
 * Holds material-card sell rewards grouped by rarity. json2Data turns each numeric JSON key into a
 * list stored under the rarity's decimal string, and the getters look up that same string form, so
 * json2Data must run before any lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SellRewardData : AbstractData 
{
	private Dictionary<string, List<MaterialCardData>> m_materialDataListDict;

	public SellRewardData() { }

	public List<MaterialCardData> GetSellRewardList(int rarity) 
	{
		// Negative and unknown rarities both return null, so callers must null-check; the returned
		// list is the stored instance, not a copy.
		if(rarity < 0) return null;
		string key = rarity.ToString();
		if(m_materialDataListDict.ContainsKey(key)) 
		{
			return m_materialDataListDict[key];
		}
		return null;
	}

	public int GetSellRewardCardCount(int rarity)
	{
		int num = 0;
		List<MaterialCardData> list = GetSellRewardList(rarity);
		if(list == null 
		|| list.Count <= 0)
		{
			return num;
		}

		// Adds up the count field of each entry, e.g. counts 2 and 3 give 5; a missing or empty
		// list gives 0.
		for(int i = 0, count = list.Count; i < count; ++i)
		{
			MaterialCardData mcd = list[i];
			num += mcd.count;
		}
		return num;
	}

	public override void json2Data(JSONObject jsonObject) 
	{
		if(jsonObject == null) 
		{
			return;
		}

		// Clearing a reused dictionary makes a repeated call replace earlier rarities rather than
		// add to them.
		if(m_materialDataListDict == null) 
		{
			m_materialDataListDict = new Dictionary<string, List<MaterialCardData>>();
		}
		else 
		{
			m_materialDataListDict.Clear();
		}

		ArrayList dataArray = jsonObject.keys;
		if(dataArray == null 
		|| dataArray.Count <= 0)
		{
			return;
		}

		bool ret = false;
		for(int i = 0; i < dataArray.Count; ++i) 
		{
			int rarity = -1;
			// Keys that are not integers are skipped silently.
			ret = int.TryParse(dataArray[i].ToString(), out rarity);
			if(!ret)
			{
				continue;
			}
			string key = rarity.ToString();

			List<MaterialCardData> cardDataList = jsonObject.GetDataList<MaterialCardData>(key);
			m_materialDataListDict.Add(key, cardDataList);
		}
	}

	public override bool validateData()
	{
		if(m_materialDataListDict.Count < 0)
		{
			return false;
		}
		return true;
	}
}
