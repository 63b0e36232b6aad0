public class Cmd_ShowOption : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ShowOption(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 登録した選択肢を表示する ( 選んだらラベルへ飛び、ウインドウが閉じたら次へ ).
	/// </summary>
	public override void Play() {
		owner.OpenOptionWindow();
	}

	public override bool Skip() {
		return false;
	}
}
