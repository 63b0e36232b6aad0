using System;

public class Cmd_Goto : Command {
	// 飛び先ラベル
	private string label = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Goto(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// GOTO,[ラベル]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		this.label = TalkStoryUtil.GetParamString(items, 1).Trim();
	}

	/// <summary>
	/// 実行 : ラベルの次のコマンドへ.
	/// </summary>
	public override void Play() {
		owner.GotoLabel(this.label);
		owner.Next();
	}
}
