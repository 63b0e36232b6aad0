/// <summary>
/// Opens the area window and, only if that succeeds, plays or stops the windmill animation (play
/// wins when both flags are set), then advances.
/// </summary>
public class Cmd_AreaWind : Command {
	public bool play;
	public bool stop;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_AreaWind(TalkStoryManager _owner) : base(_owner) {
		
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		bool ret = owner.CreateAreaWindow();
		if (ret == false) {
			owner.Next();
			return;
		}

		// アニメーション制御
		if (play) {
			owner.WindmillAnimation.Play();
		} else if(stop) {
			owner.WindmillAnimation.Stop();
		}

		owner.Next();
	}
}
