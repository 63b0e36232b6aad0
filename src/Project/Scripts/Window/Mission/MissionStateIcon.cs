/*
 * Swaps a mission status icon between new and complete sprites by looking up each sprite name in
 * the sprite's atlas, and stores the current mode.
 */
using UnityEngine;

/// <summary>
/// ミッションのステータスのアイコン
/// </summary>
public class MissionStateIcon : MonoBehaviour {

	public enum Mode : int {
		New = 0,    // 新規
		Complete,   // 達成
		Max = 2,
	}

	private static readonly string[] SPRITE_NAMES = {
		"icon_new",
		"icon_clear",
	};

	/// <summary>
	/// 現在のモード取得
	/// </summary>
	public MissionStateIcon.Mode CurrentMode {
		get {
			return m_mode;
		}
	}

	/// <summary>
	/// モード変更
	/// </summary>
	/// <param name="mode"></param>
	public void SetMode(MissionStateIcon.Mode mode) {
		if (m_sprite != null) {
			// Each mode's int value indexes SPRITE_NAMES; only New (0) and Complete (1) have
			// names.
			int index = m_sprite.atlas.GetIndexByName(SPRITE_NAMES[(int)mode]);
			m_sprite.SetSprite(m_sprite.atlas, index, false);
			m_sprite.Commit();
		}
		// The mode is stored even when no sprite is assigned.
		m_mode = mode;
	}

	[SerializeField]
	private exSprite	m_sprite;
	private MissionStateIcon.Mode	m_mode;
}
