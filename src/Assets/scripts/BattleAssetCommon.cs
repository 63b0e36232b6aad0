/*
 * Groups, as public constants, the string names of battle effect, text, camera and turn-display
 * assets. Each effect group pairs a root constant, commented as the shared effect path, with size
 * or variant names. Most values repeat their constant's name, but the cut-in root, the two text
 * names, the camera and the turn font use different strings.
 */
using UnityEngine;

public class BattleAssetCommon
{
	// 吹き飛び
	public const string EF_BSE_BLOWAWAY_ROOT   = "EF_BSE_BLOWAWAY_ROOT";   // 共通エフェクトパス
	public const string EF_BSE_BLOWAWAY_SMALL  = "EF_BSE_BLOWAWAY_SMALL";
	public const string EF_BSE_BLOWAWAY_MIDDLE = "EF_BSE_BLOWAWAY_MIDDLE";
	public const string EF_BSE_BLOWAWAY_LARGE  = "EF_BSE_BLOWAWAY_LARGE";

	// 攻撃
	public const string EF_BSE_ATTACK_ROOT   = "EF_BSE_ATTACK_ROOT";   // 共通エフェクトパス
	/// <summary>
	/// The attack group has no large variant, unlike the blow-away and special-skill burst groups.
	/// </summary>
	public const string EF_BSE_ATTACK_SMALL  = "EF_BSE_ATTACK_SMALL";
	public const string EF_BSE_ATTACK_MIDDLE = "EF_BSE_ATTACK_MIDDLE";



	// スペシャルスキルバースト
	public const string EF_BSE_SPSKILL_BURST_ROOT   = "EF_BSE_SPSKILL_BURST_ROOT";   // 共通エフェクトパス
	public const string EF_BSE_SPSKILL_BURST_SMALL  = "EF_BSE_SPSKILL_BURST_SMALL";
	public const string EF_BSE_SPSKILL_BURST_MIDDLE = "EF_BSE_SPSKILL_BURST_MIDDLE";
	public const string EF_BSE_SPSKILL_BURST_LARGE  = "EF_BSE_SPSKILL_BURST_LARGE";

	// カットイン
	public const string EF_ENC_CUTIN_ROOT = "EF_ENC_CUTIN_001";   // 共通エフェクトパス
	public const string EF_ENC_CUTIN      = "EF_ENC_CUTIN";

	// ボス出現
	public const string EF_BSE_BOSS_APPEAR_ROOT = "EF_BSE_BOSS_APPEAR_ROOT";   // 共通エフェクトパス
	public const string EF_BSE_BOSS_APPEAR      = "EF_BSE_BOSS_APPEAR";

	// スキルのカウントアイテム
	public const string EF_BSE_SKILL_COUNT_ITEM_ROOT = "EF_BSE_SKILL_COUNT_ITEM_ROOT";   // 共通エフェクトパス
	public const string EF_BSE_SKILL_COUNT_ITEM      = "EF_BSE_SKILL_COUNT_ITEM";

	// 文字
	public const string EF_BSE_TEXT_FINISH      = "EF_FINISH";
	public const string EF_BSE_TEXT_NEW_RECORD  = "NewRecord_Total";

	// カメラ
	public const string BTL_CAM_PVNMUSOU_001 = "PvnMusou_Camera001";

	// ターン表示
	public const string EF_BSE_TURN_FONT = "TurnFont";
}
