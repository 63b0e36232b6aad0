/*
 * Parses the point data shown in an event raid header: the event id, current and pre-award points,
 * display texts, a point image name, and a dialog flag with its text. json2Data never touches
 * texturePointImage. Release destroys that texture through Utils.DestroyTexture and clears the
 * reference.
 */
using UnityEngine;

// イベントレイドのヘッダ部分のポイント詳細を表示するためのデータ
public class EvDungeonPointData : AbstractData
{
	public const string EVDUNGEON_ID = "id";					// イベントの識別ID
	public const string EVDUNGEON_ACHIEVED_POINT = "pt";		// 現在獲得しているポイント数
	public const string EVDUNGEON_BEFORE_POINT = "bfPt";		// 加算前のポイント数
	public const string EVDUNGEON_OWN_POINT_TITLE = "ownPtTitle";// 表示名＿ポイント
	public const string EVDUNGEON_POINT_UNIT = "ptUnit";		// ポイントの単位
	public const string EVDUNGEON_ADD_POINT_TEXT = "addPtTxt";	// ポイント加算文言（新仕様）
	public const string EVDUNGEON_ADD_POINT_TEXT2 = "addPtTxt2";// バトル報酬ポイント表記（新仕様）
	public const string EVDUNGEON_POINT_IMAGE_NAME = "ownPtImg";// ポイント画像
	public const string EVDUNGEON_USE_POINT_DLG = "presentGetFlg";	// 所持イベントポイントのダイアログ表示フラグ
	public const string EVDUNGEON_POINT_DLG_TXT = "presentStr";		// 所持イベントポイントのダイアログ表示テキスト

	public int id;
	public int achievedPoint;
	public int beforePoint;
	public string ownPointTitle;
	public string pointUnitName;
	public string addPointText;
	public string addPointText2;
	public string pointImageName;
	public bool usePointDialog;
	public string pointDialogText;
	// 画像ファイル
	public Texture2D texturePointImage = null;

	public void Release()
	{
		// The texture is passed by ref and then set to null again here, so the field is null after
		// Release whatever DestroyTexture does with the reference.
		Utils.DestroyTexture( ref texturePointImage );
		texturePointImage = null;
	}

	// 送られてきたJSONデータをパースする
	public override void json2Data( JSONObject jsonObj )
	{
		// Unlike the other fields, these three values are read through GetField(...).n directly,
		// so the "id", "pt" and "bfPt" keys must be present. The numeric value is cast to int,
		// which drops any fraction.
		id = (int)jsonObj.GetField( EVDUNGEON_ID ).n;
		achievedPoint = (int)jsonObj.GetField( EVDUNGEON_ACHIEVED_POINT ).n;
		beforePoint = (int)jsonObj.GetField( EVDUNGEON_BEFORE_POINT ).n;
		ownPointTitle = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_OWN_POINT_TITLE ) );
		pointUnitName = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_POINT_UNIT ) );
		addPointText = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_ADD_POINT_TEXT ) );
		addPointText2 = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_ADD_POINT_TEXT2 ) );
		pointImageName = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_POINT_IMAGE_NAME ) );
		// Any nonzero integer turns the dialog on; for example, both 1 and 2 give true.
		usePointDialog = getJsonIntField( jsonObj, EVDUNGEON_USE_POINT_DLG, 0 ) != 0 ? true : false;
		pointDialogText = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, EVDUNGEON_POINT_DLG_TXT ) );
		// Line-break conversion runs only for non-empty text.
		if ( !string.IsNullOrEmpty( pointDialogText ) )
		{
			pointDialogText = Utils.ReplaceReturnCodeToLocal( pointDialogText );
		}
	}

	public void DebugDump()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
