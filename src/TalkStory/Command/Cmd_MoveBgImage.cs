using System;
using UnityEngine;

public class Cmd_MoveBgImage : Command {
	// キーワード
	private const string NONE = "NONE";

	// 移動時間
	private float duration;

	// 移動量
	private float deltaX;
	private float deltaY;

	// 移動の種類
	private iTween.EaseType easeType = iTween.EaseType.linear;

	// 移動完了を待つか
	private bool isWait = true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_MoveBgImage(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// MOVEBGIMAGE,[時間],[X移動量],[Y移動量],[LINNER/EASEIN/EASEOUT/EASEINOUT],[NONE:待たない]
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out duration);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out deltaX);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out deltaY);
		index++;

		switch (TalkStoryUtil.GetParamString(items, index).Trim()) {
			case "EASEIN":
				easeType = iTween.EaseType.easeInCubic;
				break;
			case "EASEOUT":
				easeType = iTween.EaseType.easeOutCubic;
				break;
			case "EASEINOUT":
				easeType = iTween.EaseType.easeInOutCubic;
				break;
		}
		index++;

		isWait = (TalkStoryUtil.GetParamString(items, index).Trim() != NONE);
	}

	/// <summary>
	/// 実行 : 会話背景を移動させる.
	/// </summary>
	public override void Play() {
		GameObject back = owner.BackGround;
		Vector3 pos = back.transform.localPosition;

		if (isWait) {
			iTween.MoveTo(back, iTween.Hash(
				"x", pos.x + deltaX, "y", pos.y + deltaY, "islocal", true,
				"time", duration, "easetype", easeType,
				"oncomplete", (Action)delegate() {
					owner.Next();
				}
			));
		} else {
			iTween.MoveTo(back, iTween.Hash(
				"x", pos.x + deltaX, "y", pos.y + deltaY, "islocal", true,
				"time", duration, "easetype", easeType
			));
			owner.Next();
		}
	}
}
