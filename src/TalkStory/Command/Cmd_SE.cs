using System;

public class Cmd_SE : Command {
	// SE 番号
	private int seIndex = -1;

	// サブ番号
	private int subIndex = -1;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_SE(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// SE,[SE番号],[サブ番号]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		if (!int.TryParse(TalkStoryUtil.GetParamString(items, index), out seIndex)) {
			seIndex = -1;
		}
		index++;
		if (!int.TryParse(TalkStoryUtil.GetParamString(items, index), out subIndex)) {
			subIndex = -1;
		}
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		if (seIndex >= 0) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)seIndex, subIndex, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}
		owner.Next();
	}
}
