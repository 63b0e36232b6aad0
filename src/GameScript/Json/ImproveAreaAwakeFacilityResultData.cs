/*
 * Fills its fields from a JSON object: title and message go through the Unicode conversion, the
 * message also gets its return codes localized, each entry under the awake-skill key becomes a
 * SkillData, and the voice name is read as is.
 */
using UnityEngine;
using System.Collections.Generic;


public class ImproveAreaAwakeFacilityResultData : AbstractData
{
	private const string KEY_DIALOG_TITLE					= "title";
	private const string KEY_DIALOG_MESSAGE					= "msg";
	private const string KEY_IMPROVED_AWAKE					= "openAwakeSkills";
	private const string KEY_IMPROVED_VOICE					= "levelUpVoice";

	public string				dialogTitle;											// 設備名称
	public string				dialogMessage;											// 開放済みアナウンス
	public List<SkillData>		improvedAwakeSkillList;									// 開放された覚醒スキルのリスト
	public string				voiceAssetName;											// 開放イベントで再生する音声ファイル名

	public override void json2Data( JSONObject jsonObj )
	{
		dialogTitle = AbstractData.convertJSONUnicode2UTF8( jsonObj.GetString( KEY_DIALOG_TITLE, string.Empty ) );
		dialogMessage = AbstractData.convertJSONUnicode2UTF8( jsonObj.GetString( KEY_DIALOG_MESSAGE, string.Empty ) );
		dialogMessage = Utils.ReplaceReturnCodeToLocal( dialogMessage );

		// 覚醒スキル取得.
		if( jsonObj.HasField( KEY_IMPROVED_AWAKE ) ) 
		{
			// The list is only created when the key is present, so it stays null rather than empty
			// when the key is missing, and callers must check for null.
			improvedAwakeSkillList = new List<SkillData>();

			JSONObject jsonSkills = jsonObj.GetField( KEY_IMPROVED_AWAKE );
			
			foreach( JSONObject skill in jsonSkills.list )
			{
				SkillData data = new SkillData();
				data.json2Skill( skill );
				improvedAwakeSkillList.Add( data );
			}
		}

		// Unlike title and message, the voice name skips the Unicode conversion; a missing key
		// gives an empty string.
		voiceAssetName = jsonObj.GetString( KEY_IMPROVED_VOICE, string.Empty );
	}

	public override bool validateData()
	{
		// Accepts any parsed content, including empty strings and a null skill list.
		return true;
	}
}
