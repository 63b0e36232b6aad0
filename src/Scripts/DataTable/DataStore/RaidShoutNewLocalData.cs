/*
 * Holds a shout type and its shout elements, read from JSON. It also answers lookups on those
 * elements: whether an id is present, the id at an index, whether every element has both images,
 * and the lists of thumbnail and shout paths. shoutElementList is created only when the JSON holds
 * a non-empty array. Every method except GetshoutIDByIdx checks for a null or empty list first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidShoutNewLocalData : AbstractData
{
	private const string SHOUTTYPE = "shoutType";
	private const string SHOUTELEMENTS = "shoutElements";
	//=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public int shoutType;
	/// <summary>
	/// Null until json2Data finds a non-empty shoutElements array. Each json2Data call that finds
	/// such an array replaces the whole list.
	/// </summary>
	public List<RaidShoutNewElementData> shoutElementList;
	
	public RaidShoutNewLocalData()
	{
		
	}
	
	//json2Data
	public override void json2Data(JSONObject jsonObj)
	{
		this.shoutType = this.getJsonIntField( jsonObj, SHOUTTYPE, 0 );
		if (jsonObj.HasField(SHOUTELEMENTS))
		{
			ArrayList shoutArray = jsonObj.GetField(SHOUTELEMENTS).list;
			if (shoutArray != null && shoutArray.Count > 0)
			{
				shoutElementList = new List<RaidShoutNewElementData>();
				for (int i = 0; i < shoutArray.Count; i++ )
				{
					RaidShoutNewElementData elementData = new RaidShoutNewElementData();
					elementData.json2Data( (JSONObject)shoutArray[i] );
					shoutElementList.Add( elementData );
				}
			}
		}
	}
	
	//要素で持たれてるShoutIDを所持しているかを取得
	public bool HasShout( int id )
	{
		// A null or empty list means no shout is held.
		if (shoutElementList == null || shoutElementList.Count <= 0) return false;
		for (int i = 0; i < shoutElementList.Count; i++)
		{
			if (shoutElementList[i].shoutID == id)
				return true;
		}
		return false;
	}
	//Indexを渡してIDを取得
	public int GetshoutIDByIdx( int idx )
	{
		// idx must be a valid index into a list built by json2Data; there is no range or null
		// check.
		return shoutElementList[idx].shoutID;
	}
	//画像データを全て持っているか
	public bool HaveImgData()
	{
		// Returns false for a null or empty list, and also as soon as any element lacks a
		// thumbnail or a shout image.
		if (shoutElementList == null || shoutElementList.Count <= 0) return false;
		for (int i = 0; i < shoutElementList.Count; i++)
		{
			if (string.IsNullOrEmpty(shoutElementList[i].thumbnailImg)
			    || string.IsNullOrEmpty(shoutElementList[i].shoutImg)) 
				return false;
		}
		return true;
	}
	//threumbnailImgのリストを取得
	public List<string> GetShoutThumbnailImgList()
	{
		// Returns null when there are no elements. When elements exist, it returns a list that
		// leaves out empty names and so may itself be empty.
		if (shoutElementList == null || shoutElementList.Count <= 0) return null;
		List<string> list = new List<string>();
		for (int i = 0; i < shoutElementList.Count; i++)
		{
			if(!string.IsNullOrEmpty(shoutElementList[i].thumbnailImg))
				list.Add( shoutElementList[i].thumbnailImg );
		}
		return list;
	}	
	//shoutImgのリストを取得
	public List<string> GetShoutImgList()
	{
		// Same rules as GetShoutThumbnailImgList, applied to the shout image paths.
		if (shoutElementList == null || shoutElementList.Count <= 0) return null;
		List<string> list = new List<string>();
		for (int i = 0; i < shoutElementList.Count; i++)
		{
			if(!string.IsNullOrEmpty(shoutElementList[i].shoutImg))
				list.Add( shoutElementList[i].shoutImg );
		}
		return list;
	}	
	
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }
	
}
