/*
 * Holds one facility entry of the area event as decoded by json2Data: its ID, level, next-level
 * point requirement, unlocked skills, voice asset names, logo path, linked stage and the texts of
 * the improve confirmation and point shortage dialogs. The controller reads these fields to build
 * facility buttons, the info panel and the improve flow.
 */
using System.Collections.Generic;


/// <summary>
/// Area awake facility data.
/// </summary>
public class AreaAwakeFacilityData : AbstractData
{
	/// <summary>
	/// JSON keys read by json2Data; each pairs with the public field described on its line.
	/// </summary>
	private const string	KEY_FACILITY_ID										= "id";											// 施設ID
	private const string	KEY_FACILITY_LEVEL									= "level";										// 施設レベル
	private const string	KEY_FACILITY_SKILLS									= "awakeSkills";								// 解放済みスキル一覧
	private const string	KEY_FACILITY_VOICE_LIST								= "voiceList";									// ボイスアセット名リスト
	private const string	KEY_FACILITY_VOICE_VER								= "voiceVer";									// ボイスアセットのバージョン
	private const string	KEY_FACILITY_OPEN_VOICE_LIST						= "enterVoiceList";								// その施設に入った時のボイスリスト
	private const string	KEY_FACILITY_LOGO_PATH								= "logoImg";									// ロゴ画像へのパス
	private const string	KEY_FACILITY_NEXT_POINT								= "nextPoint";									// 次レベルへの必要ケレスポイント
	private const string	KEY_FACILITY_IMPROVE_CONFIRM_DIALOG_TITLE			= "cfmDlgTitle";								// 量を突破リクエスト時の確認ダイアログタイトル
	private const string	KEY_FACILITY_IMPROVE_CONFIRM_DIALOG					= "cfmDlgMsg";									// 量を突破リクエスト時の確認ダイアログメッセージ
	private const string	KEY_FACILITY_IMPROVE_LACK_POINT_DIALOG_TITLE		= "lackPtDlgTitle";								// 量を突破リクエスト時のケレスポイント不足ダイアログタイトル
	private const string	KEY_FACILITY_IMPROVE_LACK_POINT_DIALOG				= "lackPtDlgMsg";								// 量を突破リクエスト時のケレスポイント不足ダイアログメッセージ
	private const string	KEY_FACILITY_STAGE_ID								= "stageId";									// 限界突破で得られるステージID


	/// <summary>
	/// json2Data does not set name; the awake dialog shows it when no logo texture is available.
	/// </summary>
	public string	name							= string.Empty;		// 施設名
	public int		facilityID;											// 施設ID
	public int		currentLevel;										// 施設レベル
	/// <summary>
	/// -1 when the key is missing; the controller compares the held points against it before an
	/// improve request.
	/// </summary>
	public int		requiredFacilityPoint			= -1;				// 次のレベルに必要なケレスポイント
	/// <summary>
	/// -1 when the key is missing, so it never matches in the controller, which searches only when
	/// its own stage ID is not -1.
	/// </summary>
	public int		stageID							= -1;				// 限界突破で得られるステージID
	/// <summary>
	/// The three lists stay null unless their key is present; the controller checks the entry voice
	/// list for null and empty before drawing from it.
	/// </summary>
	public List<SkillData> awakeList = null;						// 解放スキルリスト
	public List<string> voiceAssetNameList			= null;			// アセット名リスト
	/// <summary>
	/// json2Data overwrites this initial 0 with 1 when the voiceVer key is absent.
	/// </summary>
	public int		voiceAssetVer					= 0;				// ボイスアセットのバージョン
	public List<string> openVoiceAssetNameList		= null;			// その施設に入った時のエネミーボイスアセット
	public string	logoImgPath;										// ロゴ画像へのパス
	public string	confirmImproveFacilityDialogTitle = null;			// 量を突破リクエスト時の確認ダイアログタイトル
	public string	confirmImproveFacilityDialogMsg	=  null;			// 量を突破リクエスト時の確認ダイアログメッセージ
	public string	lackPointDialogTitle			=  null;			// 量を突破リクエスト時のケレスポイント不足ダイアログタイトル
	public string	lackPointDialogMsg				=  null;			// 量を突破リクエスト時のケレスポイント不足ダイアログメッセージ


	/// <summary>
	/// Initializes a new instance of the <see cref="AreaAwakeFacilityData"/> class.
	/// </summary>
	public AreaAwakeFacilityData()
	{
	}


	/// <summary>
	/// JSONのデコード処理.
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public override void json2Data( JSONObject jsonObj )
	{
		// 施設ID
		facilityID = jsonObj.GetInt( KEY_FACILITY_ID, -1);

		// 施設レベル			
		currentLevel = jsonObj.GetInt( KEY_FACILITY_LEVEL, -1);

		// スキルデータ
		if( jsonObj.HasField( KEY_FACILITY_SKILLS ) )
		{
			// Each array element is decoded by SkillData.json2Skill and kept in array order.
			awakeList = new List<SkillData>();
			JSONObject skillListObj = jsonObj.GetField( KEY_FACILITY_SKILLS );
			foreach( JSONObject skillObj in skillListObj.list )
			{
				SkillData skillData = new SkillData();
				skillData.json2Skill( skillObj );
				awakeList.Add( skillData );
			}
		}

		// アセットファイル名
		if( jsonObj.HasField( KEY_FACILITY_VOICE_LIST ) )
		{
			voiceAssetNameList = new List<string>();
			JSONObject voiceListObj =  jsonObj.GetField( KEY_FACILITY_VOICE_LIST );
			foreach( JSONObject voiceObj in voiceListObj.list )
			{
				voiceAssetNameList.Add( voiceObj.str );
			}
		}

		// アセットのバージョン
		voiceAssetVer = (int)jsonObj.GetInt( KEY_FACILITY_VOICE_VER, 1 );

		// ON VOICE ファイル名
		if( jsonObj.HasField( KEY_FACILITY_OPEN_VOICE_LIST ) )
		{
			openVoiceAssetNameList = new List<string>();
			JSONObject voiceListObj =  jsonObj.GetField( KEY_FACILITY_OPEN_VOICE_LIST );
			foreach( JSONObject voiceObj in voiceListObj.list )
			{
				openVoiceAssetNameList.Add( voiceObj.str );
			}
		}

		// ロゴ画像へのパス
		logoImgPath = jsonObj.GetString( KEY_FACILITY_LOGO_PATH, string.Empty );

		// 次に必要でケレスポイント取得		
		requiredFacilityPoint = jsonObj.GetInt( KEY_FACILITY_NEXT_POINT, -1 );

		// All four dialog texts go through convertJSONUnicode2UTF8; only the two messages also
		// have their return codes replaced by Utils.ReplaceReturnCodeToLocal, the titles do not.
		confirmImproveFacilityDialogTitle	= convertJSONUnicode2UTF8( (string)jsonObj.GetString( KEY_FACILITY_IMPROVE_CONFIRM_DIALOG_TITLE, string.Empty ) );
		confirmImproveFacilityDialogMsg		= convertJSONUnicode2UTF8( (string)jsonObj.GetString( KEY_FACILITY_IMPROVE_CONFIRM_DIALOG, string.Empty ) );
		confirmImproveFacilityDialogMsg		= Utils.ReplaceReturnCodeToLocal( confirmImproveFacilityDialogMsg );
		lackPointDialogTitle				= convertJSONUnicode2UTF8( (string)jsonObj.GetString( KEY_FACILITY_IMPROVE_LACK_POINT_DIALOG_TITLE, string.Empty ) );
		lackPointDialogMsg					= convertJSONUnicode2UTF8( (string)jsonObj.GetString( KEY_FACILITY_IMPROVE_LACK_POINT_DIALOG, string.Empty ) );
		lackPointDialogMsg					= Utils.ReplaceReturnCodeToLocal( lackPointDialogMsg );

		stageID = jsonObj.GetInt(KEY_FACILITY_STAGE_ID, -1);
	}


	/// <summary>
	/// バリデート処理.
	/// </summary>
	/// <returns><c>true</c>, if data was valided, <c>false</c> otherwise.</returns>
	public override bool validateData()
	{
		// Accepts every decoded entry without checks.
		return true;
	}
}
