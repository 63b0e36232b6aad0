/*
 * Reads a target list, an image index and x, y, z scale values. On play, it saves that scale for
 * the image and layer on each targeted left, center or right speaker, then advances.
 */
using System;
using UnityEngine;

public class Cmd_DlImgScale : Command {
	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// 対象画像インデックス
	private int targetImgIndex;

	// スケール
	private Vector3 scale;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlImgScale(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		// 引数最終位置を初期化
		int index = 1;

		// ターゲットデータ
		string targetData = TalkStoryUtil.GetParamString(items, index);
		this.targetDataArray = TalkStoryUtil.ParseTargetDatas(targetData);
		index++;

		// 対象画像インデックスを取得
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out this.targetImgIndex);
		// If that item was not a number, targetImgIndex is now 0, since TryParse writes 0 on
		// failure.
		index++;

		// スケール設定
		float x = 0f;
		float y = 0f;
		float z = 0f;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out x);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out y);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out z);
		index++;
		// Any component that fails to parse stays 0; for example, items "1.5", "1.5", "abc" give
		// (1.5, 1.5, 0), which flattens the image on the z axis.
		this.scale = new Vector3(x, y, z);
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		if (this.targetDataArray != null && this.targetDataArray.Length > 0) {
			int length = this.targetDataArray.Length;
			for (int i = 0; i < length; i++) {
				// Each entry's target bit mask may name several positions, and L, C and R are each
				// tested independently, so one entry can scale the same image on more than one
				// speaker.
				TalkTarget.TARGET target = this.targetDataArray[i].target;
				TalkTarget.Layer layer = this.targetDataArray[i].layer;

				// L
				if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
					owner.TargetLeft.SaveImageAndLayerScale(layer, this.targetImgIndex, this.scale);
				}

				// C
				if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
					owner.TargetCenter.SaveImageAndLayerScale(layer, this.targetImgIndex, this.scale);
				}

				// R
				if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
					owner.TargetRight.SaveImageAndLayerScale(layer, this.targetImgIndex, this.scale);
				}
			}
		}

		owner.Next();
	}
}
