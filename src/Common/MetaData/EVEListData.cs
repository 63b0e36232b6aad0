/*
 * Reads an event list entry from JSON. Text fields are stored as given, and image names are turned
 * into asset paths by AutoCompleteFilePrefix. Each element of the item array becomes its own
 * EVEEventConditionCardData, which parses itself. GetListOtherImg then gathers the three resulting
 * image paths for the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class EVEListData : AbstractData {

	public const string EVE_BUTTON_IMG			= "tabImg";
	public const string RULE_URL 				= "ruleUrl";
	public const string WEB_VIEW_TITLE			= "ruleTtl";
	public const string ITEM 					= "item";
	public const string COM_IMG					= "comdrImg";
	public const string COM_MSG					= "comdrMsg";
	public const string COM_MSG_2				= "comdrMsg2";
	public const string EVE_BG_IMG				= "dtlAstBgImg";
	
	public string eveButtonImg					= string.Empty;
	public string comImg 						= string.Empty;
	public string comMsg 						= string.Empty;
	public string comMsg_2 						= string.Empty;
	public string ruleUrl						= string.Empty;
	public string webViewTitle 					= string.Empty;
	public string eveBGImg                      = string.Empty;
	public List<EVEEventConditionCardData> eveItem		= new List<EVEEventConditionCardData>();
	
	public EVEListData()
	{
		
	}

	public override void json2Data(JSONObject jsonObj)
	{
		eveButtonImg 		    = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVE_BUTTON_IMG)));
		ruleUrl                 = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RULE_URL));
		webViewTitle            = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, WEB_VIEW_TITLE));
		comImg                  = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, COM_IMG)));
		comMsg                  = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, COM_MSG));
		comMsg_2                = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, COM_MSG_2));
		eveBGImg				= AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVE_BG_IMG)));
		
		JSONObject itemJson		= jsonObj.GetField(ITEM);
		
		// Without an item field the list stays as it is. Otherwise every array element is cast to
		// JSONObject and appended, so entries from an earlier call are kept.
		if (itemJson != null)
		{
			for (int i = 0; i < itemJson.list.Count; ++i)
			{
				EVEEventConditionCardData data = new EVEEventConditionCardData();
				data.json2Data((JSONObject)itemJson.list[i]);
				eveItem.Add(data);
			}
		}
		
	}
	
	/// <summary>
	/// Example: tab01 becomes event/areaEvent/tab01.png. A null or empty name yields an empty
	/// string rather than a bare prefix.
	/// </summary>
	public string AutoCompleteFilePrefix(string fileName)
	{
		string fullFileName = string.Empty;
		if (!string.IsNullOrEmpty(fileName))
		{
			fullFileName = "event/areaEvent/" + fileName + ".png";
		}
		return fullFileName;
	}

	/// <summary>
	/// The order is fixed as comImg, eveButtonImg, eveBGImg. Images absent from the JSON appear as
	/// empty strings, so the list always has three items.
	/// </summary>
	public List<string> GetListOtherImg()
	{
		List<string> retList = new List<string>();

		retList.Add(comImg);
		retList.Add(eveButtonImg);
		retList.Add(eveBGImg);

		return retList;
	}
	
	public override bool validateData()
	{
		return true;
	}
	
}
