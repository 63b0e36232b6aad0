public class Cmd_ImgBackOff : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ImgBackOff(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 会話背景を消す.
	/// </summary>
	public override void Play() {
		owner.SetActiveBackGroundObject(false);
		owner.Next();
	}
}
