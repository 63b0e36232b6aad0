using UnityEngine;

public class Cmd_BgScale : Command {
	// 会話背景の大きさ
	public Vector3 scale;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_BgScale(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.BackGround.transform.localScale = scale;
		owner.Next();
	}
}
