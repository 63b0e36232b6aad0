using System;

public class Cmd_BGM : Command {
	// 再生する BGM
	private SoundManager.BgmParam bgmParam = new SoundManager.BgmParam();

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_BGM(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// BGM,[BGM番号],[開始時間],[バンドルバージョン]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.bgmId);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.startTime);
		index++;
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.bundleVersionID);
	}

	public SoundManager.BgmParam GetBgmParam() {
		return bgmParam;
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(bgmParam);
		owner.Next();
	}
}
