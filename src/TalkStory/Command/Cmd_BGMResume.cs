public class Cmd_BGMResume : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_BGMResume(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : 最後に再生していた BGM を再生し直す.
	/// </summary>
	public override void Play() {
		EL_Singleton<SoundManager>.GetInstance().ResumeBGM();
		owner.Next();
	}
}
