using System;

public class Cmd_Voice : Command {
	// ダウンロードしたボイスの名前
	private string fileName = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Voice(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// DLVOICE,[ボイス名]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		this.fileName = TalkStoryUtil.GetParamString(items, 1).Trim();
	}

	/// <summary>
	/// 実行 : ボイスを再生し、次の台詞の吹き出しに持たせる.
	/// </summary>
	public override void Play() {
		if (fileName.Length > 0) {
			string path = SoundManager.MakeVoiceString(fileName);
			owner.CurrentTalkVoice = path;

			SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
			soundManager.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
			soundManager.PlayVoice(path, SoundManager.VOICE_GROUP.Talk, SoundManager.VOICE_PRIORITY.PLAYER);
		}
		owner.Next();
	}
}
