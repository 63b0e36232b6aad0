using UnityEngine;

public class Cmd_AreaBgFixPosition : Command {
	// エリア背景の位置 ( 会話が終わると元に戻る )
	public Vector3 position;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_AreaBgFixPosition(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		AreaManager areaManager = EL_Singleton<AreaManager>.GetInstance();
		if (areaManager != null && areaManager.BG != null) {
			areaManager.BG.transform.localPosition = position;
		}
		owner.Next();
	}
}
