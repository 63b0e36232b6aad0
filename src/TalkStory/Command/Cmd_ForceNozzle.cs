/*
 * Builds a target mask from the parsed entries, stores it on the owner as the forced nozzle target
 * with its flag raised, and advances without applying anything itself.
 */
using System;
using UnityEngine;

public class Cmd_ForceNozzle : Command {
	// ターゲットデータ
	private CommandTargetData[] targetDataArray;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ForceNozzle(TalkStoryManager _owner) : base(_owner) {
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
		// Only the first parameter is read; any further items are ignored.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetData);
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		TalkTarget.TARGET forceNozzleTarget = TalkTarget.TARGET.NONE;
		if(targetDataArray != null && targetDataArray.Length > 0) {
			int length = targetDataArray.Length;
			for(int i=0; i<length; i++) {
				TalkTarget.TARGET target = targetDataArray[i].target;
				if((forceNozzleTarget & target) == 0) {
					forceNozzleTarget |= target;
				}
			}
		}
		
		// 強制ノズルターゲットを設定
		this.owner.forceNozzleFlag = true;
		this.owner.forceNozzleTarget = forceNozzleTarget;

		// 次コマンド移行
		owner.Next();
	}
}
