/// <summary>
/// Removes the stored position for one downloaded image index from the center, right and left
/// targets, then advances to the next command.
/// </summary>
public class Cmd_ResetDlImgPosition : Command {
	// 対象画像インデックス
	public int targetImgIndex;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ResetDlImgPosition(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.TargetCenter.RemoveImageAndLayerPosition(this.targetImgIndex);
		owner.TargetRight.RemoveImageAndLayerPosition(this.targetImgIndex);
		owner.TargetLeft.RemoveImageAndLayerPosition(this.targetImgIndex);
		owner.Next();
	}
}
