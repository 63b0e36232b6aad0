public class Cmd_Jingle : Command {
	// ジングル番号 ( -1 は再生しない )
	public int index = -1;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Jingle(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		if (index >= 0) {
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(index);
		}
		owner.Next();
	}
}
