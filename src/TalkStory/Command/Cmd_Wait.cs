public class Cmd_Wait : Command {
	// 待ち時間 ( 秒 )
	public float time;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Wait(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 入力を止めて待ち、時間が経ったら次へ.
	/// </summary>
	public override void Play() {
		owner.SetInputEnableWithoutSkip(false);
		owner.Wait(time);
	}

	public override bool Skip() {
		return false;
	}
}
