using System;

public class Cmd_Option : Command {
	// 選択肢の文言
	private string text = string.Empty;

	// 選んだ時の飛び先ラベル
	private string label = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Option(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// OPTION,[文言],[ラベル]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		this.text = TalkStoryUtil.GetParamString(items, 1).Replace("\\n", "\n");
		this.label = TalkStoryUtil.GetParamString(items, 2).Trim();
	}

	/// <summary>
	/// 実行 : 選択肢を登録する ( SHOWOPTION で表示 ).
	/// </summary>
	public override void Play() {
		owner.AddOption(this.text, this.label);
		owner.Next();
	}
}
