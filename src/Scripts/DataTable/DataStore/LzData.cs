/*
 * Holds the text, image name and link for an event banner and its confirmation dialog, filled from
 * a server JSON object by json2Data. Each string field starts empty and is overwritten only when
 * json2Data finds its key, so a partial object leaves the defaults or earlier values in place.
 * Every string goes through convertJSONUnicode2UTF8WithoutEncoding. The diffusion word and both
 * confirm texts then also have their return codes converted by Utils.ReplaceReturnCodeToLocal.
 */
using UnityEngine;

public class LzData : AbstractData
{
	public string eventBannerLimitTimeText = string.Empty;
	public string eventButtonImg = string.Empty;
	public string eventDiffusionWord = string.Empty;
	public string eventInfoTitle = string.Empty;
	public string eventInfoURL = string.Empty;
	public string confirmTitle = string.Empty;
	public string confirmText = string.Empty;
	public bool lzExist = false;
	
	/// <summary>
	/// Server JSON keys, listed in the same order as the public fields above.
	/// </summary>
	private string KEY_EVENT_BANNER_LIMIT_TIME = "timeTickerStr";
	private string KEY_EVENT_BUTTON_IMG = "dfnsInfoImg";
	private string KEY_EVENT_DIFFUSION_WORD = "twtTxt";
	private string KEY_EVENT_INFO_TITLE = "dfnsInfoTitle";
	private string KEY_EVENT_INFO_URL = "dfnsInfoUrl";
	private string KEY_CONFIRM_TITLE = "twtDlgTitle";
	private string KEY_CONFIRM_TEXT = "twtDlgTxt";
	private string KEY_LZ_EXIST = "lzExist";
	

	public LzData()
	{
	}

	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj.HasField(KEY_EVENT_BANNER_LIMIT_TIME))
		{
			eventBannerLimitTimeText = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_EVENT_BANNER_LIMIT_TIME ) );
		}
		
		if( jsonObj.HasField(KEY_EVENT_BUTTON_IMG) )
		{
			eventButtonImg = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_EVENT_BUTTON_IMG ) );
		}

		if(jsonObj.HasField(KEY_EVENT_DIFFUSION_WORD))
		{
			eventDiffusionWord = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_EVENT_DIFFUSION_WORD ) );

			// An empty result skips the return-code replacement and stays empty.
			if( !string.IsNullOrEmpty(eventDiffusionWord))
			{
				eventDiffusionWord = Utils.ReplaceReturnCodeToLocal(eventDiffusionWord);
			}
		}
		
		if( jsonObj.HasField(KEY_EVENT_INFO_TITLE) )
		{
			eventInfoTitle = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_EVENT_INFO_TITLE ) );
		}
		
		if( jsonObj.HasField(KEY_EVENT_INFO_URL) )
		{
			eventInfoURL = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_EVENT_INFO_URL ) );
		}

		if(jsonObj.HasField(KEY_EVENT_BANNER_LIMIT_TIME))
		{
			confirmTitle = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_CONFIRM_TITLE ) );

			if( !string.IsNullOrEmpty(confirmTitle))
			{
				confirmTitle = Utils.ReplaceReturnCodeToLocal(confirmTitle);
			}
		}

		if(jsonObj.HasField(KEY_EVENT_BANNER_LIMIT_TIME))
		{
			confirmText = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_CONFIRM_TEXT ) );

			if( !string.IsNullOrEmpty(confirmText))
			{
				confirmText = Utils.ReplaceReturnCodeToLocal(confirmText);
			}
		}

		if(jsonObj.HasField( KEY_LZ_EXIST ))
		{
			// Only an integer 1 sets the flag. A value of 0 or 2 gives false, and so does a key
			// with an unreadable value, which falls back to 0. If the key is absent, the previous
			// value stays.
			lzExist = getJsonIntField( jsonObj, KEY_LZ_EXIST,0 ) == 1 ? true : false;
		}
		
	}

	
	/// <summary>
	/// Always reports the data as valid; no field is checked.
	/// </summary>
	public override bool validateData(){ return true; }

}
