public class Cmd_UIClose : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_UIClose(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 会話 UI を隠す ( アニメーション完了で次へ ).
	/// </summary>
	public override void Play() {
		owner.PlayUIClose();
	}

	public override bool Skip() {
		return false;
	}
}
