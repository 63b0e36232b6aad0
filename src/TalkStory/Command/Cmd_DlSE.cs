using System;

public class Cmd_DlSE : Command {
	// ダウンロードした SE の名前
	private string fileName = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlSE(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// DLSE,[SE名]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		this.fileName = TalkStoryUtil.GetParamString(items, 1).Trim();
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		if (fileName.Length > 0) {
			EL_Singleton<SoundManager>.GetInstance().PlayDlSE(SoundManager.MakeSEString(fileName), SoundManager.SE_GROUP.Talk);
		}
		owner.Next();
	}
}
