/*
 * Represents one tip message with its display scene, layout type and optional image, and converts
 * it between JSON and fields. json2Data reads an entry and makes the image name end in .png.
 * ToJson writes the same keys back, and ListToJson gathers several entries into one JSON object.
 * GetNormalizedMsg and ContainsImg serve the display side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TipsData : AbstractData
{
	private const string KEY_ID = "id";
	private const string KEY_UI_TYPE = "uiType";
	private const string KEY_VIEW_POINT = "viewPoint";
	private const string KEY_TIPS_TEXT = "TipsText";
	private const string KEY_IMAGE_NAME = "ImgName";
	private const string KEY_EMBEDDED = "embedded";
	
	public enum SCENE
	{
		ALL = -1,
		BASIC = 0,
		QUEST = 1,
	}
	
	public enum UI_TYPE
	{
		NONE = 0,
		TEXT_ONLY = 1,
		TEXT_AND_IMAGE = 2,
		IMAGE_AND_NO_TITLE = 3,
	}

	public int MsgId;
	public SCENE Scene;
	public int UIType;
	public string Msg;
	public string ImgName;
	public bool IsEmbedded;
	
	public const string IMG_EXTENSION = ".png";
	
	public TipsData()
	{}
	
	public static JSONObject ListToJson(List<TipsData> listData)
	{
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		foreach(TipsData data in listData)
		{
			jsonObj.Add(data.ToJson());
		}
		
		return jsonObj;
	}
	
	public JSONObject ToJson()
	{
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		
		jsonObj.AddField(KEY_ID, this.MsgId);
		// Scene is stored under the viewPoint key as its integer value, matching how json2Data
		// reads it back.
		jsonObj.AddField(KEY_VIEW_POINT, (int)this.Scene);
		jsonObj.AddField(KEY_UI_TYPE, this.UIType);
		jsonObj.AddField(KEY_TIPS_TEXT, this.Msg);
		// The image key is left out entirely when there is no image, so reading the result back
		// yields a null ImgName.
		if(!string.IsNullOrEmpty(this.ImgName))
		{
			jsonObj.AddField(KEY_IMAGE_NAME, this.ImgName);
		}
		jsonObj.AddField(KEY_EMBEDDED, this.IsEmbedded);
		
		return jsonObj;
	}
	
	public string GetNormalizedMsg()
	{
		if(this.Msg == null)
		{
			return string.Empty;
		}
		// The text marks line breaks with "@@"; e.g. "A@@B" becomes two lines.
		return Msg.Replace("@@", "\n");
	}
	
	public override void json2Data(JSONObject jsonObject)
	{
		this.MsgId = this.getJsonIntField(jsonObject, KEY_ID, 0);
		// A missing viewPoint gives 0, which is BASIC, not ALL.
		this.Scene = (SCENE)this.getJsonIntField(jsonObject, KEY_VIEW_POINT, 0);
		this.UIType = this.getJsonIntField(jsonObject, KEY_UI_TYPE, 0);
		this.Msg = convertJSONUnicode2UTF8(this.getJsonStrField(jsonObject, KEY_TIPS_TEXT));
		this.ImgName = null;
		if(jsonObject.HasField(KEY_IMAGE_NAME))
		{
			this.ImgName = this.getJsonStrField(jsonObject, KEY_IMAGE_NAME);
			// Appends the extension only when ".png" appears nowhere in the name, e.g. "tip01"
			// becomes "tip01.png" and "tip01.png" stays as is.
			if(!string.IsNullOrEmpty(this.ImgName) && !this.ImgName.Contains(IMG_EXTENSION))
			{
				this.ImgName += IMG_EXTENSION;
			}
		}
		this.IsEmbedded = false;
		if(jsonObject.HasField(KEY_EMBEDDED))
		{
			this.IsEmbedded = this.getJsonBoolField(jsonObject, KEY_EMBEDDED, false);
		}
	}
	
	public override bool validateData()
	{
		// A missing id reads as 0 and so makes the entry invalid.
		if(this.MsgId > 0)
		{
			return true;
		}else{
			return false;
		}
	}
	
	public bool ContainsImg()
	{
		return !string.IsNullOrEmpty(this.ImgName);
	}
}
