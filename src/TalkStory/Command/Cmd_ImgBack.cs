using UnityEngine;

public class Cmd_ImgBack : Command {
	// ダウンロード画像の番号
	public int remote_image_index;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ImgBack(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行 : ダウンロード画像を会話背景に表示する.
	/// </summary>
	public override void Play() {
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		if (gameManager.HasCurrentPrologueTexture(remote_image_index)) {
			Renderer backRenderer = owner.BackGround.GetComponent<Renderer>();
			if (backRenderer != null) {
				backRenderer.material.mainTexture = gameManager.GetCurrentPrologueTexture(remote_image_index);
			}
			owner.SetActiveBackGroundObject(true);
		}
		owner.Next();
	}
}
