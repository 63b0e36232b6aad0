/*
 * Reads a target list, an image index and a REVERSE or RESET keyword. On play, it saves the
 * resulting rotation for that image and layer on each targeted left, center or right speaker, then
 * advances.
 */
using System;
using UnityEngine;

public class Cmd_DlImgReverse : Command {
	private const string RESET = "RESET";
	private const string REVERSE = "REVERSE";

	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// 対象画像インデックス
	private int targetImgIndex;

	// 回転
	private Quaternion rotation = Quaternion.identity;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlImgReverse(TalkStoryManager _owner) : base(_owner) {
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
		int.TryParse(items[index], out this.targetImgIndex);
		// If that item was not a number, targetImgIndex is now 0, since TryParse writes 0 on
		// failure.
		index++;

		// 回転指定取得
		if (items[index] == REVERSE) {
			// REVERSE turns the image 180 degrees about Y, mirroring it horizontally; RESET
			// restores identity; any other word leaves the current rotation, which starts as
			// identity.
			this.rotation = Quaternion.Euler(0f, 180f, 0f);
		} else if (items[index] == RESET) {
			this.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		if (this.targetDataArray != null && this.targetDataArray.Length > 0) {
			int length = this.targetDataArray.Length;
			for (int i = 0; i < length; i++) {
				// Target is a bit mask, so one entry can name several positions; L, C and R are
				// each tested on their own, and an entry with L and R saves the same rotation on
				// both sides.
				TalkTarget.TARGET target = this.targetDataArray[i].target;
				TalkTarget.Layer layer = this.targetDataArray[i].layer;

				// Left
				if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
					owner.TargetLeft.SaveImageAndLayerRotation(layer, this.targetImgIndex, this.rotation);
				}

				// Center
				if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
					owner.TargetCenter.SaveImageAndLayerRotation(layer, this.targetImgIndex, this.rotation);
				}

				// Right
				if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
					owner.TargetRight.SaveImageAndLayerRotation(layer, this.targetImgIndex, this.rotation);
				}
			}
		}

		owner.Next();
	}
}
