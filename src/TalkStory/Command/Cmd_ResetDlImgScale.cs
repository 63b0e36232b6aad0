public class Cmd_ResetDlImgScale : Command {
	// 対象画像インデックス
	public int targetImgIndex;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ResetDlImgScale(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.TargetCenter.RemoveImageAndLayerScale(this.targetImgIndex);
		owner.TargetRight.RemoveImageAndLayerScale(this.targetImgIndex);
		owner.TargetLeft.RemoveImageAndLayerScale(this.targetImgIndex);
		owner.Next();
	}
}
