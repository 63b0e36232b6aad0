using System;
using UnityEngine;

public class Cmd_DlEffectOffset : Command {
	// エフェクトのファイル名
	private string fileName = string.Empty;

	// エフェクトの位置のずれ
	private Vector3 value;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlEffectOffset(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// DLEFFECTOFFSET,[ファイル名],[X],[Y],[Z]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		this.fileName = TalkStoryUtil.GetParamString(items, index).Trim();
		index++;

		float x = 0f;
		float y = 0f;
		float z = 0f;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out x);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out y);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out z);
		this.value = new Vector3(x, y, z);
	}

	/// <summary>
	/// 実行 : 以降に生成するエフェクトの位置のずれを記憶する.
	/// </summary>
	public override void Play() {
		owner.SetEffectOffset(this.fileName, this.value);
		owner.Next();
	}
}
