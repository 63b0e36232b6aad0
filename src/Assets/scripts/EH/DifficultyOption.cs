using UnityEngine;

/// <summary>
/// ドリームランドの挑戦選択肢で使う共通処理のまとめ
/// </summary>
public static class DifficultyOption {

	/// <summary>
	/// リスト用のバックグラウンド画像の色
	/// 0：時間切れ・未クリア
	/// 1：かんたん
	/// 2：ふつう
	/// 3：むずかしい
	/// </summary>
	public static Color[] QUEST_LIST_BG_TEX_COLOR =
	{
				 new Color( 1.0000f ,  1.0000f ,  1.0000f) ,
				 new Color( 0.6392f ,  1.0000f ,  0.6314f) ,
				 new Color( 1.0000f ,  0.5647f ,  0.9686f) ,
				 new Color( 0.6588f ,  0.3688f ,  1.0000f) ,
	};
}
