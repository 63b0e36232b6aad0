/*
 * Builds a target mask from the parsed entries and stores it as the owner's forced focus target,
 * with the force flag raised, then advances. By default only the target is recorded. An optional
 * second item of NONE makes Play apply the focus immediately as well.
 */
using UnityEngine;
using System;

public class Cmd_ForceForcus : Command {
	// キーワード
	private const string NONE = "NONE";

	/// ターゲットデータ
	private CommandTargetData[] targetDataArray;
	private bool isWait = true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_ForceForcus(TalkStoryManager _owner) : base(_owner) {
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
		index++;

		// ウエイトをするかしないか
		string strIsWait = TalkStoryUtil.GetParamString(items, index).Trim();
		if(strIsWait.Length > 0) {
			// A blank item keeps the default true; NONE sets false; any other word, such as YES,
			// gives true.
			isWait = (strIsWait != NONE);
		}
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		TalkTarget.TARGET forceFocusTarget = TalkTarget.TARGET.NONE;
		if(targetDataArray != null && targetDataArray.Length > 0) {
			int length = targetDataArray.Length;
			for(int i=0; i<length; i++) {
				TalkTarget.TARGET target = targetDataArray[i].target;
				if((forceFocusTarget & target) == 0) {
					forceFocusTarget |= target;
				}
			}
		}

		// 強制フォーカスターゲットを設定
		this.owner.forceFocusFlag = true;
		// The flag and the mask are stored even when the mask is NONE.
		this.owner.forceFocusTarget = forceFocusTarget;

		// 待たない設定の場合は、即時フォーカス切替
		if(isWait == false) {
			// Only the no-wait setting calls Focus here; otherwise the stored target is left for
			// the owner to use later.
			owner.Focus(owner.forceFocusTarget);
		}

		// 次コマンド移行
		owner.Next();
	}
}
