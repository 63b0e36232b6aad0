using System;

public class Cmd_Label : Command {
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Label(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析 : 読み込んだ位置にラベルを登録する ( コマンドとしては並ばない ).
	/// LABEL,[ラベル]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		owner.RegisterLabel(TalkStoryUtil.GetParamString(items, 1).Trim());
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.Next();
	}
}
