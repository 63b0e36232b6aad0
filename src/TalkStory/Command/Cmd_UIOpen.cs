public class Cmd_UIOpen : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_UIOpen(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 隠した会話 UI を戻す ( アニメーション完了で次へ ).
	/// </summary>
	public override void Play() {
		owner.PlayUIOpen();
	}

	public override bool Skip() {
		return false;
	}
}
