using System;
using UnityEngine;

public class Cmd_Scale : Command {
	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// スケール
	private Vector3 scale;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Scale(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// SCALE,[ターゲット],[X],[Y],[Z]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;

		// ターゲットデータ
		this.targetDataArray = TalkStoryUtil.ParseTargetDatas(TalkStoryUtil.GetParamString(items, index));
		index++;

		// スケール設定
		float x = 1f;
		float y = 1f;
		float z = 1f;
		// Parsing into a temporary keeps the default 1 when parsing fails, instead of the 0 that
		// TryParse writes.
		float parsed;
		if (float.TryParse(TalkStoryUtil.GetParamString(items, index), out parsed)) { x = parsed; }
		index++;
		if (float.TryParse(TalkStoryUtil.GetParamString(items, index), out parsed)) { y = parsed; }
		index++;
		if (float.TryParse(TalkStoryUtil.GetParamString(items, index), out parsed)) { z = parsed; }
		this.scale = new Vector3(x, y, z);
	}

	/// <summary>
	/// 実行 : キャラクター画像の大きさを変える.
	/// </summary>
	public override void Play() {
		for (int i = 0; i < this.targetDataArray.Length; i++) {
			TalkTarget.TARGET target = this.targetDataArray[i].target;
			TalkTarget.Layer layer = this.targetDataArray[i].layer;

			// L
			if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
				owner.TargetLeft.SetScaleDirect(layer, this.scale);
			}

			// C
			if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
				owner.TargetCenter.SetScaleDirect(layer, this.scale);
			}

			// R
			if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
				owner.TargetRight.SetScaleDirect(layer, this.scale);
			}
		}

		// Advances once, after every entry has been applied. Nothing waits for an animation.
		owner.Next();
	}
}
