/*
 * Builds a single focus mask from the parsed entries' targets, passes it to the owner's Focus and
 * advances.
 */
using UnityEngine;
using System;

public class Cmd_Focus : Command {
	/// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Focus(TalkStoryManager _owner) : base(_owner) {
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
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetData);
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		// Starting from NONE means a missing or empty target list focuses nothing.
		TalkTarget.TARGET focus = TalkTarget.TARGET.NONE;
		if (this.targetDataArray != null && this.targetDataArray.Length > 0) {
			int length = this.targetDataArray.Length;
			for (int i = 0; i < length; i++) {
				TalkTarget.TARGET target = this.targetDataArray[i].target;
				if ((focus & target) == 0) {
					focus |= target;
				}
			}
		}
		
		// The focus is applied before advancing, so the next command already sees the new focus.
		this.owner.Focus (focus);
		owner.Next ();
	}
}
