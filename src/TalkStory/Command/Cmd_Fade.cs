/*
 * Runs a fade chosen by a type keyword and moves to the next command when it ends. IN, OUT and
 * their _FRONT forms use the master fader. IN_BACK and OUT_BACK tween the alpha of the owner's
 * back fade image. Unknown types advance at once.
 */
using System;
using UnityEngine;

public class Cmd_Fade : Command {
	// フェードタイプ
	public string mType;

	// 時間
	public float mTime;

	// フェードカラー
	public Color mColor;

	public Cmd_Fade(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		switch (mType)
		{
			case "IN":
			case "IN_FRONT":
				EL_Singleton<FaderManager>.GetInstance().FadeIn( FaderManager.TYPE.MASTER, mTime, mColor, delegate(){ owner.Next();} );
				break;
			case "OUT":
			case "OUT_FRONT":
				EL_Singleton<FaderManager>.GetInstance().FadeOut( FaderManager.TYPE.MASTER, mTime, mColor, delegate() {owner.Next();} );
				break;
			case "IN_BACK":
			{
				Color now = owner.FadeBack.color;
				// An image that is already transparent needs no fade-in, so the tween is skipped;
				// OUT_BACK likewise skips when alpha is already 1.
				if (now.a == 0){
					owner.Next();
					return;
				}
				iTween.ValueTo(owner.FadeBack.gameObject, iTween.Hash(
					"from", 1,
					"to", 0,
					"time", this.mTime,
					"onupdate", (Action<float>)delegate(float param) {
						// Alpha is the chosen color's own alpha times the tween value; for
						// example, mColor.a 0.8 at value 0.5 gives 0.4.
						owner.FadeBack.color = new Color (this.mColor.r, this.mColor.g, this.mColor.b, this.mColor.a * param);
					},
					"oncomplete", (Action)delegate() {
						owner.Next();
					}
				)
				);
			}
			break;
			case "OUT_BACK":
			{
				if (owner.FadeBack.color.a == 1f){
					owner.Next();
					return;
				}
				iTween.ValueTo(owner.FadeBack.gameObject, iTween.Hash(
					"from", 0,
					"to", 1,
					"time", mTime,
					"onupdate", (Action<float>)delegate(float param) {
						owner.FadeBack.color = new Color (this.mColor.r, this.mColor.g, this.mColor.b, this.mColor.a * param);
					},
					"oncomplete", (Action)delegate() {
						owner.Next();
					}
				)
				);
			}
			break;
			default:
				owner.Next();
				break;
		}
	}
}
