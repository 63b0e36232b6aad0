using System;

public class Cmd_IntroBGM : Command {
	// 再生する BGM ( イントロ付き )
	private SoundManager.BgmParam bgmParam = new SoundManager.BgmParam();

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_IntroBGM(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// INTROBGM,[イントロBGM番号],[ループBGM番号],[イントロの長さ],[フェード時間],[バンドルバージョン]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.introBgmId);
		index++;
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.bgmId);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.introSecLength);
		index++;
		if (!float.TryParse(TalkStoryUtil.GetParamString(items, index), out bgmParam.fadeDuration)) {
			bgmParam.fadeDuration = 1.0f;
		}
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
