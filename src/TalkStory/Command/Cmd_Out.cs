using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// キャラクターの退場アニメーションを再生するコマンド.
/// アニメーションの完了 ( TalkStoryManager.OnActionComplete ) で次へ進む.
/// </summary>
public class Cmd_Out : Command {
	// パラメタ : 対象となるキャラクター
	private CommandTargetData[] targetDataArray;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Out(TalkStoryManager _owner) : base(_owner) {
	}

	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(String[] items) {
		int idx = 1;

		// 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
	}

	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play() {
		if (targetDataArray == null || targetDataArray.Length <= 0) {
			owner.Next();
			return;
		}
		for (int i = 0; i < targetDataArray.Length; i++) {
			TalkTarget.TARGET target = targetDataArray[i].target;
			TalkTarget.Layer layer = targetDataArray[i].layer;

			// 左
			if ((target & TalkTarget.TARGET.L) != 0) {
				DoOut(owner.TargetLeft, layer);
			}

			// 中央
			if ((target & TalkTarget.TARGET.C) != 0) {
				DoOut(owner.TargetCenter, layer);
			}

			// 右
			if ((target & TalkTarget.TARGET.R) != 0) {
				DoOut(owner.TargetRight, layer);
			}
		}
	}

	private void DoOut(TalkTarget talkTarget, TalkTarget.Layer layer) {
		GameObject[] objs = talkTarget.GetObjects(layer);
		var aniClips = new List<SimpleITween>();
		for (int j = 0; j < objs.Length; j++) {
			aniClips.AddRange(objs[j].GetComponents<SimpleITween>());
		}
		int bkup = owner.ActionCount;
		foreach (var ani in aniClips) {
			if (ani.id == "out") {
				ani.Play();
				owner.ActionCount++;
			}
		}
		if (bkup != owner.ActionCount) {
			talkTarget.SetCharaStatus(TalkCharaStatus.DISPLAYSTATUS.DISPLAYOUT);
		}
	}
}
