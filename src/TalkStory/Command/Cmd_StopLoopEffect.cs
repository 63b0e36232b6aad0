using System;

public class Cmd_StopLoopEffect : Command {
	// キーワード
	private const string ALL = "ALL";
	private const string NOW = "NOW";

	// 止めるエフェクトのファイル名 ( ALL なら全て )
	private string fileName = string.Empty;

	// 出ているエフェクトもすぐ消すか
	private bool soonDestroy = false;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_StopLoopEffect(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// STOPLOOPEFFECT,[ファイル名 or ALL],[NOW:すぐ消す]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		this.fileName = TalkStoryUtil.GetParamString(items, 1).Trim();
		this.soonDestroy = (TalkStoryUtil.GetParamString(items, 2).Trim() == NOW);
	}

	/// <summary>
	/// 実行 : エフェクトの繰り返しを止める.
	/// </summary>
	public override void Play() {
		if (this.fileName == ALL) {
			owner.AllStopEffectList(this.soonDestroy);
		} else {
			owner.SelectStopList(this.fileName, this.soonDestroy);
		}
		owner.Next();
	}
}
