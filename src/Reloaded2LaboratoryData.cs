/*
 * Holds the Reloaded2 laboratory settings parsed from a JSON object: the avatar list, BGM, point
 * total, dialog and rule texts, enter voices, and the names and versions of the laboratory prefab
 * and two effect assets. json2Data fills every field from the keys declared at the top. The prefix
 * methods turn the stored asset names into the names used both to download and to load the assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reloaded2LaboratoryData : AbstractData
{
	// キー
	public static readonly string										KEY_ASSET_NAME							= "mainAstName";
	public static readonly string										KEY_ASSET_VERSION						= "mainAstVer";
	public static readonly string										KEY_AVATAR								= "avatar";
	public static readonly string										KEY_BGM									= "bgmId";
	public static readonly string										KEY_BGM_INTRO							= "bgmIntr";

	/// <summary>
	/// These two keys are read inside the nested object found under KEY_BGM_INTRO, not at the top
	/// level.
	/// </summary>
	public static readonly string										KEY_BGM_INTRO_ID						= "id";
	public static readonly string										KEY_BGM_INTRO_LENGTH					= "lngth";
	public static readonly string										KEY_CONFIRM_DIALOG_TITLE				= "cfmDlgTitle";
	public static readonly string										KEY_COMPLETE							= "comp";
	public static readonly string										KEY_CURRENT_POINT						= "crrntPt";
	public static readonly string										KEY_ENTER_VOICE_LIST					= "labVoiceList";
	public static readonly string										KEY_LACK_POINT_DIALOG_MESSAGE			= "lackPtDlgMsg";
	public static readonly string										KEY_RULE_TITLE							= "ruleTitle";
	public static readonly string										KEY_RULE_URL							= "ruleUrl";
	public static readonly string										KEY_VIRSION								= "Version";
	public static readonly string										KEY_COMPLETE_EFFECT_ASSET_NAME			= "compEffAstName";
	public static readonly string										KEY_COMPLETE_EFFECT_ASSET_VERSION		= "compEffAstVer";
	public static readonly string										KEY_COMPLETE_JINGLE_ID					= "compJingleId";
	public static readonly string										KEY_COMPLETE_SE_ID						= "compSeId";
	public static readonly string										KEY_COMPLETE_SE_SUB_ID					= "compSeSubId";
	public static readonly string										KEY_GROWTH_EFFECT_ASSET_NAME			= "grwthEffAstName";
	public static readonly string										KEY_GROWTH_EFFECT_ASSET_VERSION			= "grwthEffAstVer";

	// データ
	public List<AvatarData>												avatarDataList;
	/// <summary>
	/// Null when the JSON has no KEY_BGM field.
	/// </summary>
	public SoundManager.BgmParam										bgmParam;
	public string														confirmDialogTitle;
	public bool															complete;
	public int															currentPoint;
	public string[]														enterVoiceList;
	public string														lackPointMessage;
	public string														ruleTitle;
	public string														ruleUrl;
	public string														virsion;
	public string														laboratoryPrefabPath;
	/// <summary>
	/// Initializer values here only last until json2Data runs, because it assigns every field
	/// unconditionally; laboratoryPrefabAssetVersion is read with 0 passed as the fallback.
	/// </summary>
	public int															laboratoryPrefabAssetVersion			= 1;
	public string														completeEffectAssetPath;
	public int															completeEffectAssetVersion				= 0;
	public int															completeJingleId						= 0;
	public int															completeSeId							= 0;
	public int															completeSeSub							= 0;
	public string														growUpEffectAssetPath;
	public int															growUpEffectAssetVersion				= 0;

	/*-----------------------------------------------------------------------------------*/
	//
	public Reloaded2LaboratoryData()
	{	
	}	
//
	/*-----------------------------------------------------------------------------------*/

	/*-----------------------------------------------------------------------------------*/
	//
	public string LaboratoryPrefabPathWithPrefix()
	{
		// e.g. laboratoryPrefabPath "lab" gives "uip_lab"; both the download command and
		// SafeCreateAsset in the expansion scene use this result.
		return "uip_" + laboratoryPrefabPath;
	}
	//
	public string CompleteEffectAssetPathWithPrefix()
	{
		// Both effect assets share the eact_ prefix.
		return "eact_" + completeEffectAssetPath;
	}
	//
	public string GrowUpEffectAssetPathWithPrefix()
	{
		return "eact_" + growUpEffectAssetPath;
	}

	/*-----------------------------------------------------------------------------------*/
	//
	public override void json2Data(JSONObject jsonObj)
	{
		laboratoryPrefabPath    = getJsonStrField(jsonObj, KEY_ASSET_NAME);
		laboratoryPrefabAssetVersion = getJsonIntField(jsonObj, KEY_ASSET_VERSION, 0);
		avatarDataList			= AvatarData.jsonList2AvatarList(jsonObj, KEY_AVATAR);
		bgmParam				= json2BgmParam(jsonObj, KEY_BGM, KEY_BGM_INTRO, KEY_BGM_INTRO_ID, KEY_BGM_INTRO_LENGTH);
		// All three display texts go through the unicode conversion, and the lack-point message
		// alone also has its return codes replaced by Utils.ReplaceReturnCodeToLocal.
		confirmDialogTitle		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_CONFIRM_DIALOG_TITLE), false);
		complete				= getJsonBoolField(jsonObj, KEY_COMPLETE, false);
		currentPoint			= getJsonIntField(jsonObj, KEY_CURRENT_POINT, 0);
		// Stored as GetStringArray returns it; GetVoiceList checks it for null before use.
		enterVoiceList			= jsonObj.GetStringArray(KEY_ENTER_VOICE_LIST, false, false);
		lackPointMessage		= Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_LACK_POINT_DIALOG_MESSAGE), false));
		ruleTitle				= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_RULE_TITLE), false);
		ruleUrl					= getJsonStrField(jsonObj, KEY_RULE_URL);
		virsion					= getJsonStrField(jsonObj, KEY_VIRSION);

		completeEffectAssetPath		= getJsonStrField(jsonObj, KEY_COMPLETE_EFFECT_ASSET_NAME);
		completeEffectAssetVersion	= jsonObj.GetInt(KEY_COMPLETE_EFFECT_ASSET_VERSION, 0);
		completeJingleId			= jsonObj.GetInt(KEY_COMPLETE_JINGLE_ID, 0);
		completeSeId				= jsonObj.GetInt(KEY_COMPLETE_SE_ID, 0);
		completeSeSub				= jsonObj.GetInt(KEY_COMPLETE_SE_SUB_ID, 0);

		growUpEffectAssetPath		= getJsonStrField(jsonObj, KEY_GROWTH_EFFECT_ASSET_NAME);
		growUpEffectAssetVersion	= jsonObj.GetInt(KEY_GROWTH_EFFECT_ASSET_VERSION, 0);
	}
		//
	private static SoundManager.BgmParam json2BgmParam(JSONObject jsonObj, string keyBgm, string keyBgmIntro, string keyBgmIntroId, string keyBgmIntroLength)
	{
		// Without the BGM id key no param is built at all, even when an intro block exists.
		if (jsonObj.HasField(keyBgm) == false)
		{
			return null;
		}

		var param = new SoundManager.BgmParam();
		// The id is read with -1 passed as the fallback; the intro id and length are set only when
		// the intro object exists, and otherwise keep BgmParam's own defaults.
		param.bgmId = jsonObj.GetInt(keyBgm, -1);
		if (jsonObj.HasField(keyBgmIntro) == true)
		{
			JSONObject field = jsonObj.GetField(keyBgmIntro);
			param.introBgmId = field.GetInt(keyBgmIntroId, -1);
			param.introSecLength = field.GetFloat(keyBgmIntroLength, 0f);
		}

		return param;
	}
	//
	/*-----------------------------------------------------------------------------------*/	
	//
	public override bool validateData()
	{
		// Always accepts the data; no field is checked.
		return true;
	}
	//
	/*-----------------------------------------------------------------------------------*/
}
