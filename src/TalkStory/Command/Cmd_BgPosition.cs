using UnityEngine;

public class Cmd_BgPosition : Command {
	// 会話背景の位置
	public Vector3 position;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_BgPosition(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.BackGround.transform.localPosition = position;
		owner.Next();
	}
}
