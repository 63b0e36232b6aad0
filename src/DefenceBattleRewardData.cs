/*
 * Holds the reward result of a defence battle as read from server JSON. It covers the award title
 * and banner, points gained and current points, status, rank and rank-up, the finisher flag and
 * points, and whether the event is open, the target is already destroyed or time ran out.
 * Json2Data fills every field from the keys declared at the top. It is a separate method rather
 * than an override of the base json2Data, so callers must invoke it by that name.
 */
using UnityEngine;

//--------------------------------------------------
/// <summary>
/// 防衛戦結果報酬データ
/// </summary>
//--------------------------------------------------
public class DefenceBattleRewardData : AbstractData
{
	//------------------------
	// JSONキー
	//------------------------
	public const string TITLE							= "title";
	/// <summary>
	/// Each key string must match the server's field name exactly, because changing one changes
	/// which JSON field fills the member.
	/// </summary>
	public const string GET_PT							= "getPt";
	public const string BANNER							= "banner";
	public const string CUR_PT							= "evPt";
	public const string COM_ST							= "orderSt";
	public const string ORDER							= "order";
	public const string ORDER_UP						= "upOrder";
	public const string IS_FINISHER						= "finisher";
	public const string FINISH_PT						= "finishPt";
	public const string IS_OPEN							= "evOpen";
	public const string IS_DESTROYED					= "alrdyDd";
	public const string IS_TIMEOVER						= "timeOver";

	//------------------------
	// プロパティ
	//------------------------
	// 獲得表彰報酬名
	public string	title;
	// 表彰バナー変数
	public string	banner;
	// 現在ランキング報酬で獲得したポイント
	public int		getPt;
	// 現在獲得したポイント
	public int		curPt;
	// ステータス
	public int		comStatus;
	// 順位
	public int		order;
	// 順位上昇演出用順位
	public int		orderUp;
	// フィニッシャーかどうか
	public bool		isFinisher;
	// フィニッシャー報酬ポイント
	public int		finishPt;
	// イベント開催状態
	public bool		isEventOpen;
	// 破壊済み状態
	public bool		isDestroyed;
	// 期限切れ状態
	public bool		isTimeOver;

	//--------------------------------------------------
	/// <summary>
	/// Jsonデータをパーズしてメンバーにセット
	/// @param in jsonObject サーバーから受け取ったJsonデータ
	/// </summary>
	//--------------------------------------------------
	public void Json2Data(JSONObject jsonObject)
	{
		// タイトル
		title = AbstractData.convertJSONUnicode2UTF8( getJsonStrField( jsonObject, TITLE ) );
		// Title and banner go through convertJSONUnicode2UTF8, not the WithoutEncoding variant
		// that the collection classes use for their strings.
		banner = AbstractData.convertJSONUnicode2UTF8( getJsonStrField( jsonObject, BANNER ) );
		// Each numeric field passes 0, and each flag passes false, as its fallback when the key is
		// missing.
		getPt = getJsonIntField( jsonObject, GET_PT, 0 );
		curPt = getJsonIntField( jsonObject, CUR_PT, 0 );
		comStatus = getJsonIntField( jsonObject, COM_ST, 0 );
		order = getJsonIntField( jsonObject, ORDER, 0 );
		// The rank-up rank is kept apart from order so the rank-up effect can use it.
		orderUp = getJsonIntField( jsonObject, ORDER_UP, 0 );
		isFinisher = getJsonBoolField( jsonObject, IS_FINISHER, false );
		finishPt = getJsonIntField( jsonObject, FINISH_PT, 0 );
		isEventOpen = getJsonBoolField( jsonObject, IS_OPEN, false );
		isDestroyed = getJsonBoolField( jsonObject, IS_DESTROYED, false );
		isTimeOver = getJsonBoolField( jsonObject, IS_TIMEOVER, false );
	}

	public void PrintData()
	{
	}

	//--------------------------------------------------
	/// <summary>
	/// データをチェックして不正データがないかチェック
	/// @return データ正常の場合true,異常の場合falseが返る
	/// </summary>
	//--------------------------------------------------
	public override bool validateData() {
		// Any parsed result passes this check, whatever its field values.
		return true;
	}
}
