using System;
using UnityEngine;

public class Cmd_DlEffectScale : Command {
	// エフェクトのファイル名
	private string fileName = string.Empty;

	// エフェクトの大きさ
	private Vector3 value;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlEffectScale(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// DLEFFECTSCALE,[ファイル名],[X],[Y],[Z]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		this.fileName = TalkStoryUtil.GetParamString(items, index).Trim();
		index++;

		float x = 1f;
		float y = 1f;
		float z = 1f;
		// TryParse writes 0 on failure, so the 1f initialiser alone would be lost. Resetting it
		// keeps an unreadable axis at normal size instead of 0.
		if (!float.TryParse(TalkStoryUtil.GetParamString(items, index), out x)) x = 1f;
		index++;
		if (!float.TryParse(TalkStoryUtil.GetParamString(items, index), out y)) y = 1f;
		index++;
		if (!float.TryParse(TalkStoryUtil.GetParamString(items, index), out z)) z = 1f;
		this.value = new Vector3(x, y, z);
	}

	/// <summary>
	/// 実行 : 以降に生成するエフェクトの大きさを記憶する.
	/// </summary>
	public override void Play() {
		// Stored for effects created later. The command advances immediately.
		owner.SetEffectScale(this.fileName, this.value);
		owner.Next();
	}
}
