/*
 * Holds a group id and its list of buffs, built as SpBuffData entries either from the JSON buff
 * array in json2Data or from an LS record in LSToData. Each load replaces the buff list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
public class SpSupportData : AbstractData
{
	public const string KEY_GROUPID = "groupId";
	public const string KEY_BUFF_LIST = "buff";
	
	private int m_groupId;
	private List<SpBuffData> m_spBuffDataList;
	
	public SpSupportData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		
		// groupId defaults to 0 when absent.
		m_groupId = jsonObj.GetInt(KEY_GROUPID, 0);
		
		m_spBuffDataList = new List<SpBuffData>();
		// A missing buff key or a null array leaves the list empty, not null.
		if(jsonObj.HasField(KEY_BUFF_LIST) == true)
		{
			ArrayList jsonArray = jsonObj.GetField (KEY_BUFF_LIST).list;
			if(jsonArray != null)
			{
				foreach (JSONObject info in jsonArray) 
				{
					SpBuffData spBuff = new SpBuffData ();
					spBuff.json2Data(info);
					this.m_spBuffDataList.Add(spBuff);
				}
			}
		}
	}
	public void LSToData(LSSpSupportData lsData)
	{
		if(lsData == null)
		{
			return;
		}
		
		m_groupId = lsData.groupId;
		
		m_spBuffDataList = new List<SpBuffData>();
		// Reads the first numSpBuff entries of spBuffDataList and copies each field into a new
		// SpBuffData.
		int numSpBuff = lsData.numSpBuff;
		for (int i = 0; i < numSpBuff; i++)
		{
			SpBuffData spBuff = new SpBuffData();
			LSSpBuffData info = lsData.spBuffDataList[i];
			spBuff.Type = info.type;
			spBuff.RatioValue = info.ratioValue;
			spBuff.RatioValue2 = info.ratioValue2;
			spBuff.RatioType = info.ratioType;
			spBuff.Turn = info.turn;
			this.m_spBuffDataList.Add(spBuff);
		}
	}
	public int GroupID
	{
		get
		{
			return m_groupId;
		}
	}
	public List<SpBuffData> SpBuffDataList
	{
		get
		{
			return m_spBuffDataList;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
	
}
