/*
 * Holds one stage's map data and per-difficulty progress, filled from JSON by json2Data: position,
 * crystal rewards, clear and sub-mission states, talk-script presentation, icon settings and
 * optional event sub-data. Many optional keys are applied only when present, so initializers such
 * as talkUiType = 1 and the empty strings survive a missing key, while other keys are read
 * unconditionally with a default. Which event sub-data object gets built depends on the current
 * area held by GameManager, so that area must be set before parsing. The difficulty accessors map
 * a DifficultyMode onto its field and fold difficulties together for stageType 5.
 */
using System;

public class StageData : AbstractData {

	public int id;			// ID
	public int worldId;		// ワールドID
	public int areaId;		// エリアID
	public string name;		// 名前
	public string text;		// 説明文
	public int prevStageId;	// 表示解放条件となるステージID
	public int iconType;	// 自分のアイコン種類.
	public float x;			// ステージ表示時のx座標
	public float y;			// ステージ表示時のy座標
	public int crystal;		// クリア時入手クリスタル
	public int crystalEasy;	// クリア時入手クリスタル
	public int crystalHard;	// クリア時入手クリスタル
	public int crystalExtra;	// クリア時入手クリスタル
	public int state;    	// クリア状態 0:未クリアNEW , 1:未クリア, 2:クリアNEW, 3:クリア, 4:公開NEW, 5:公開
	public int stateEasy;    	// クリア状態 0:未クリアNEW , 1:未クリア, 2:クリアNEW, 3:クリア, 4:公開NEW, 5:公開
	public int stateHard;    	// クリア状態 0:未クリアNEW , 1:未クリア, 2:クリアNEW, 3:クリア, 4:公開NEW, 5:公開
	public int stateExtra;    	// クリア状態 0:未クリアNEW , 1:未クリア, 2:クリアNEW, 3:クリア, 4:公開NEW, 5:公開
	public string talkText = string.Empty; 	// ステージクリア時のセリフ
	public string talkImg = string.Empty; 	// セリフ表示時のキャラクターアイコンファイル名
	public string talkSound = string.Empty;     // ステージクリア時ボイスファイル名.
	public string talkSE = string.Empty;     // ステージクリア時SEファイル名.
	public int talkUiType = 1;	// 表示UIタイプ(1=MAP, 2=クエスト選択)
	public string npcImg;  // NPC画像パス　
	public bool questNew;  // クエストをNEW表示するかどうか
	public int questClearTotal;    // クエストボードすべてのクエストのクリア数

	public bool boss;     // ボスステージかどうか
	public int smState;    	// サブミッションクリア状態 0:未クリア 1:クリア, ２：クリアNEW
	public int smStateEasy;    	// サブミッションクリア状態 0:未クリア 1:クリア, ２：クリアNEW
	public int smStateHard;    	// サブミッションクリア状態 0:未クリア 1:クリア, ２：クリアNEW
	public int smStateExtra;    	// サブミッションクリア状態 0:未クリア 1:クリア, ２：クリアNEW
	public int firstViewTalkScriptId;	// セリフ表示時のTalkScript ID
	public bool playTalkScriptFlg;	// セリフ表示時はTalkScriptでセリフを表示するかどうかのフラグ

	public int stageType;			// ステージ種別
	public string assetName = string.Empty;			// アセット名.
	public string iconImg = string.Empty;			// アイコン画像.
	public int iconAnimType;		// アイコンアニメタイプ.
	public int iconSize;			// アイコン表示サイズ.

	public DieEventAreaData dieEventData = null;		// DIE用のイベントエリア内データ.
	public KonyEventStageData konyEventStageData = null;	// コニー・チャレンジ用のイベントステージ内データ.
	public EVEEventStageData eveEventStageData = null;      // EVE・サイドミッション用のイベントステージ内データ.

	public string iconEffectAsset = string.Empty;	// アイコンに付与するエフェクトのアセット名
	public int iconEffectAssetVer;					// アイコンに付与するエフェクトのバージョン番号
	public const string JSON_KEY_STAGE_TYPE = "stageType";	// ステージ種類.
	public const string JSON_KEY_ASSET_NAME = "assetName";	// ステージアセット名.
	public const string JSON_KEY_ICON_IMG = "iconImg";		// ステージアイコン画像.
	public const string JSON_KEY_ICON_ANIM_TYPE = "iconAnimType";	// ステージアイコンアニメタイプ.
	public const string JSON_KEY_ICON_SIZE = "iconSize";	// ステージアイコンサイズ.
	public const string JSON_KEY_DIE_INFO = "dieInfo";		// DIE用のエリア内データ.
	public const string JSON_KEY_ICON_EFF_ASSET = "iconEffectAsset"; // ステージアイコンエフェクトアセット.
	public const string JSON_KEY_ICON_EFF_ASSET_VER = "iconEffectAssetVersion"; // ステージアイコンエフェクトアセットのバージョン番号.
	public const string JSON_KEY_EVENT_INFO = "evInfo";				// イベント用のエリア内データ.
	public const string JSON_KEY_POINT_STORE_ID = "pStoreId";			// 戦績報酬ランキング交換所ID.
	/// <summary>
	/// Starts at -1, but json2Data always overwrites it with 0 when pStoreId is absent, so -1 only
	/// holds for an instance that was never parsed.
	/// </summary>
	public int pointStoreId = -1;		// 戦績報酬ランキング交換所ID.
	
	
	/**
	 * JSONオブジェクトからデータを作る.
	 */
	public override void json2Data( JSONObject jsonObject ) {

		id = getJsonIntField( jsonObject, "id", 0 );
		worldId = getJsonIntField( jsonObject, "worldId", 0 );
		areaId = getJsonIntField( jsonObject, "areaId", 0 );
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject, "name" ));
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( jsonObject, "text" ));
		prevStageId = getJsonIntField( jsonObject, "prevStageId", 0 );
		iconType = getJsonIntField( jsonObject, "iconType", 0 );
		// Coordinates arrive as strings and pass through Convert.ToInt32 before widening to float,
		// so only whole numbers parse: "12" gives 12f, a null string gives 0, and text such as
		// "12.5" throws FormatException.
		x = System.Convert.ToInt32(getJsonStrField( jsonObject, "x" ));
		y = System.Convert.ToInt32(getJsonStrField( jsonObject, "y" ));
		crystal = getJsonIntField( jsonObject, "crystal", 0 );
		crystalEasy = getJsonIntField( jsonObject, "crystalEasy", 0 );
		crystalHard = getJsonIntField( jsonObject, "crystalHard", 0 );
		crystalExtra = getJsonIntField( jsonObject, "crystalExtra", 0 );
		state = getJsonIntField( jsonObject, "state", 0 );
		stateEasy = getJsonIntField( jsonObject, "stateEasy", 0 );
		stateHard = getJsonIntField( jsonObject, "stateHard", 0 );
		stateExtra = getJsonIntField( jsonObject, "stateExtra", 0 );
		questClearTotal = getJsonIntField( jsonObject, "questClearTotal", 0 );

		// Only the exact value 1 marks a boss stage; 0, 2 or a missing key all give false.
		int boss_int = getJsonIntField( jsonObject, "boss", 0 );
		if(boss_int == 1){
			boss = true;
		}else{
			boss = false;
		}
		npcImg = getJsonStrField( jsonObject, "npcImg" );
		questNew = getJsonBoolField( jsonObject, "questNew", false);

		// A completion value of 1 sets the sub-mission state to 2, and any other value leaves the
		// field untouched instead of resetting it, so parsing into a reused instance keeps earlier
		// states. smComp is checked with HasField first, while the other three rely on the 0
		// default, which has the same effect.
		if(jsonObject.HasField("smComp")){
			int smComp = getJsonIntField( jsonObject, "smComp", 0 );
			if(smComp == 1){
				smState = 2;
			}
		}
		if(getJsonIntField( jsonObject, "smCompEasy", 0 ) == 1){
			smStateEasy = 2;
		}
		if(getJsonIntField( jsonObject, "smCompHard", 0 ) == 1){
			smStateHard = 2;
		}
		if(getJsonIntField( jsonObject, "smCompExtra", 0 ) == 1){
			smStateExtra = 2;
		}

		// These two fields, and each talk field below, are assigned only when their key exists, so
		// an absent key keeps the current value or the initializer.
		if(jsonObject.HasField("firstViewTalkScriptId")){
			firstViewTalkScriptId = getJsonIntField( jsonObject, "firstViewTalkScriptId", 0 );
		}
		if(jsonObject.HasField("playTalkScriptFlg")){
			playTalkScriptFlg = getJsonBoolField( jsonObject, "playTalkScriptFlg", false);
		}
		if( jsonObject.HasField("talkScriptData") ) {
			JSONObject talkScript = jsonObject.GetField("talkScriptData");
			if( talkScript.HasField("talkText") ) {
				talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( talkScript, "talkText" ));
			}
			if( talkScript.HasField("talkImg") ) {
				talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( talkScript, "talkImg" ));
			}
			if( talkScript.HasField("talkSound") ) {
				talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( talkScript, "talkSound" ));
			}
			if( talkScript.HasField("talkSE") ) {
				talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField( talkScript, "talkSE" ));
			}
			if( talkScript.HasField("uiType") ) {
				talkUiType = getJsonIntField( talkScript, "uiType", 0 );
			}
		}

		// ステージ種別.
		if( jsonObject.HasField( JSON_KEY_STAGE_TYPE ) ) {
			stageType = getJsonIntField( jsonObject, JSON_KEY_STAGE_TYPE, 0 );
		}
		// ステージアセット名.
		if( jsonObject.HasField( JSON_KEY_ASSET_NAME ) ) {
			assetName = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, JSON_KEY_ASSET_NAME ) );
		}
		// ステージアイコン画像名.
		if( jsonObject.HasField( JSON_KEY_ICON_IMG ) ) {
			iconImg = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, JSON_KEY_ICON_IMG ) );
		}
		// ステージアイコンアニメタイプ.
		iconAnimType = getJsonIntField( jsonObject, JSON_KEY_ICON_ANIM_TYPE, 0 );
		// ステージアイコンサイズ.
		iconSize = getJsonIntField( jsonObject, JSON_KEY_ICON_SIZE, 0 );
		// ステージアイコンエフェクトアセット名.
		iconEffectAsset = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, JSON_KEY_ICON_EFF_ASSET ) );
		// Unlike the optional keys above, this and the icon animation, size and effect-name reads
		// just before it are unconditional, so a missing key resets the field to its default
		// instead of keeping an earlier value.
		iconEffectAssetVer = getJsonIntField( jsonObject, JSON_KEY_ICON_EFF_ASSET_VER, 0 );

		// DIEエリア内データ.
		dieEventData = null;
		// dieEventData is cleared just above so a reparse without dieInfo drops stale DIE data;
		// the event stage objects below are not cleared this way and keep their last value when
		// evInfo is absent or unmatched.
		if( jsonObject.HasField( JSON_KEY_DIE_INFO ) ) {
			var json = jsonObject.GetField( JSON_KEY_DIE_INFO );
			if( json != null ) {
				dieEventData = new DieEventAreaData();
				dieEventData.json2Data( json );
			}
		}

		// イベント用ステージ内データ.
		if( jsonObject.HasField( JSON_KEY_EVENT_INFO ) ) {
			var json = jsonObject.GetField( JSON_KEY_EVENT_INFO );
			// The JSON does not say which event class applies; that comes from the current area's
			// eventAreaType. With no current area, or with an area type other than EVE or KONY,
			// evInfo is ignored.
			var area = GameManager.GetInstance().GetCurrentAreaData();
			if( json != null && area != null ) {
				switch( (Consts.EVENT_AREA_TYPE)area.eventAreaType ) {
				// EVE・サイドミッション：現在稼働しているイベント。
				case Consts.EVENT_AREA_TYPE.EVE:
					eveEventStageData = null;
					eveEventStageData = new EVEEventStageData();
					eveEventStageData.json2Data( json );
					break;
				// コニー・チャレンジ（終了したイベント）.
				case Consts.EVENT_AREA_TYPE.KONY:
					konyEventStageData = null;
					konyEventStageData = new KonyEventStageData();
					konyEventStageData.json2Data( json );
					break;
				}
			}
		}

		// 戦績報酬ランキング交換所ID.
		pointStoreId = getJsonIntField( jsonObject, JSON_KEY_POINT_STORE_ID, 0 );
	}

	public void printStageData() {
	}
	
	/**
	 *  検査.
	 */
	public override bool validateData() {
		// id defaults to 0 when missing, so a stage without an id, or with a zero or negative id,
		// fails validation.
		if( id > 0 ) {
			return true;
		} else {
			return false;
		}
		
	}

	/// <summary>
	/// For stageType 5, every mode except Easy reads the normal field: Hard on such a stage returns
	/// crystal, not crystalHard. The default branch covers Normal and any mode without its own
	/// case.
	/// </summary>
	public int GetCrystal( DifficultyMode mode ) {
		if( stageType == 5 && mode != DifficultyMode.Easy ) {
			mode = DifficultyMode.Normal;
		}
		switch( mode ) {
		case DifficultyMode.Easy:	return crystalEasy;
		case DifficultyMode.Hard:	return crystalHard;
		case DifficultyMode.Extra:	return crystalExtra;
		default:					return crystal;
		}
	}
	/// <summary>
	/// Unlike the crystal and sub-mission accessors, Easy on a stageType 5 stage does not read
	/// stateEasy and always returns 0; the other modes fold onto state.
	/// </summary>
	public int GetState( DifficultyMode mode ) {
		if( stageType == 5 ) {
			if( mode == DifficultyMode.Easy )	{ return 0; }
			mode = DifficultyMode.Normal;
		}
		switch( mode ) {
		case DifficultyMode.Easy:	return stateEasy;
		case DifficultyMode.Hard:	return stateHard;
		case DifficultyMode.Extra:	return stateExtra;
		default:					return state;
		}
	}
	public int GetSmState( DifficultyMode mode ) {
		if( stageType == 5 && mode != DifficultyMode.Easy ) {
			mode = DifficultyMode.Normal;
		}
		switch( mode ) {
		case DifficultyMode.Easy:	return smStateEasy;
		case DifficultyMode.Hard:	return smStateHard;
		case DifficultyMode.Extra:	return smStateExtra;
		default:					return smState;
		}
	}
	/// <summary>
	/// Uses the same folding as GetSmState, so a value set for a mode is read back by that mode: on
	/// a stageType 5 stage, setting Hard writes smState, which GetSmState(Normal) then returns.
	/// </summary>
	public void SetSmState( DifficultyMode mode, int state ) {
		if( stageType == 5 && mode != DifficultyMode.Easy ) {
			mode = DifficultyMode.Normal;
		}
		switch( mode ) {
		case DifficultyMode.Easy:	smStateEasy = state;	break;
		case DifficultyMode.Hard:	smStateHard = state;	break;
		case DifficultyMode.Extra:	smStateExtra = state;	break;
		default:					smState = state;		break;
		}
	}
}
