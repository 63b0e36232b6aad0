/*
 * Holds the fixed values for the voting screens: asset names, contest type and status enums,
 * ranking IDs, request field keys, a status code, layout counts, stamp placement and voice keys.
 * Everything is constant or static readonly, so there is no state or call order.
 */
using UnityEngine;

public static class VoteConsts
{
    // 投票画面の固定名
    public const string ASSET_VOTE_MAIN = "VoteAsset";
    public const string ASSET_VOTE_RESULT = "VoteResult";

    // 分類ID
    public enum CONTEST_TYPE
    {
        /// <summary>
        /// None is the first member, so it is the enum's default value.
        /// </summary>
        None,
        POINT,  // ポイントのみ
        ONCE,   // 1回のみ
    }

    // ステータスID
    public enum CONTEST_STATUS
    {
        /// <summary>
        /// None is the first member, so it is the enum's default value.
        /// </summary>
        None,
        OPEN,
        RESULT,
        VOTED,
    }

    // ランキングID///////////////////////
    public const int ID_RANKING_MS_CHROMAG = 1;     // ミス・クロマグ
    public const int ID_RANKING_MR_CHROMAG = 2;     // ミスター・クロマグ
    //////////////////////////////////////

	// API／共通
	public const string POSTDATA_VOTE_CONTEST_ID = "contestId"; 	// コンテスト分類ID
	public const string POSTDATA_VOTE_STATUS = "vsts";					// 投票ステータス

    // エリアイベント範囲外
	public const int NETWORKREQUESTSTATUS_AREAEVENT_OUTOFTERM = -3;
		
	//登場人物のボタンの数
	public const int VOTE_MC_TEXT_NUM = 5;
	/// <summary>
	/// Ends with a slash so that file names can be appended directly.
	/// </summary>
	public const string VOTE_IMG_PATH_ROOT = "contest/";
	public const int ITEM_COUNT_APPEAR_BG_BADGE = 6;

	// 投票ボタンのスタンプ出現ポジション
	public static readonly Vector3 TARGET_STAMP_POS = new Vector3(50f, 85f, -5f);
	/// <summary>
	/// The same factor on all three axes keeps the stamp's proportions.
	/// </summary>
	public static readonly Vector3 TARGET_STAMP_SCALE = new Vector3(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// String keys for voice clips, grouped apart from the other constants.
	/// </summary>
	public static class VOICE_KEYS {
		public static readonly string TAP_01 = "tap";
		public static readonly string TAP_02 = "tap_02";
		public static readonly string TAP_03 = "tap_03";
		public static readonly string ANGRY = "angry";
		public static readonly string ON_STAGE = "onStage";
		public static readonly string VOTED = "vote";
	}
}
