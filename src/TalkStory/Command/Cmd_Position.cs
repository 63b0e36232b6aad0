using System;
using UnityEngine;

public class Cmd_Position : Command {
	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// ポジション
	private Vector3 position;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Position(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// POS,[ターゲット],[X],[Y],[Z]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;

		// ターゲットデータ
		this.targetDataArray = TalkStoryUtil.ParseTargetDatas(TalkStoryUtil.GetParamString(items, index));
		index++;

		// ポジション設定
		float x = 0f;
		float y = 0f;
		float z = 0f;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out x);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out y);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out z);
		this.position = new Vector3(x, y, z);
	}

	/// <summary>
	/// 実行 : キャラクター画像の位置を変える.
	/// </summary>
	public override void Play() {
		for (int i = 0; i < this.targetDataArray.Length; i++) {
			TalkTarget.TARGET target = this.targetDataArray[i].target;
			TalkTarget.Layer layer = this.targetDataArray[i].layer;

			// L
			if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
				SetPosition(owner.TargetLeft, layer);
			}

			// C
			if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
				SetPosition(owner.TargetCenter, layer);
			}

			// R
			if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
				SetPosition(owner.TargetRight, layer);
			}
		}

		owner.Next();
	}

	private void SetPosition(TalkTarget talkTarget, TalkTarget.Layer layer) {
		foreach (GameObject obj in talkTarget.GetCharaObjects(layer)) {
			obj.transform.localPosition = this.position;
		}
	}
}
