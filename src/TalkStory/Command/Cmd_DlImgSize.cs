using UnityEngine;

public class Cmd_DlImgSize : Command {

	public int dlImgIndex;
	public Vector3 scale;


	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlImgSize(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.dl_image_index_scale_dic[dlImgIndex] = scale;
		owner.Next();
	}
}
