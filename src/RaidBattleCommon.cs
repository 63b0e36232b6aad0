using UnityEngine;

public class RaidBattleCommon
{
	/// <summary>
	/// 固有SEの最大数
	/// </summary>
	public const int UNIQUE_SE_MAX = 50;

	/// <summary>
	/// デフォルトのフレームレート
	/// </summary>
	public const float DEFAULT_FRAME_RATE = 30f;

	/// <summary>
	/// デフォルトのdeltaTime
	/// </summary>
	public const float DEFAULT_DELTA_TIME = 0.033333335f;

	/// <summary>
	/// カメラのイージングに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_CAMERA_EASING_ANIMATION = 185;

	/// <summary>
	/// モンスター被弾時のエフェクトに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_SHOW_AVATAR_HIT_EFFECT = 185;

	/// <summary>
	/// 怒り状態のエフェクトに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_SHOW_ENEMY_ANGRY_AURA_EFFECT = 185;

	/// <summary>
	/// 属性変化時のエフェクトに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_SHOW_ENEMY_CHANGE_ATTR_EFFECT = 185;

	/// <summary>
	/// スタン時のエフェクトに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_SHOW_ENEMY_STUN_EFFECT = 171;

	/// <summary>
	/// 固有スキル(RAIDBOSS_LOCAL_DEATH)によるイベントリアクションに対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_SHOW_ENEMY_LOCAL_DEATH_EFFECT = 195;

	/// <summary>
	/// マップのルート高さの再計算処理に対応しているバージョン
	/// </summary>
	public const int SUPPORT_VERSION_ADJUST_MAP_ROOT_HEIGHT = 201;
}
