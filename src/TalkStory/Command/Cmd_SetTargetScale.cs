/*
 * Scales the characters on the selected sides and layers to a target size over a set time, and can
 * hold the story until every scale finishes. ParseParameter reads the target data, duration, size
 * and wait flag from script items. Play gathers every TalkCharacter into a queue while counting
 * them, then starts each scale. When waiting, each finish calls OnCompleted, which counts down and
 * calls Next once the count reaches zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Cmd_SetTargetScale : Command {
	// キーワード
	private const string NONE = "NONE";

	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// スケール時間
	private float scaleTime;

	// 変えるサイズ
	private Vector3 targetSize;

	// 実行回数管理カウンタ
	private int duringCount = 0;

	/// <summary>
	/// Waiting is on unless the wait item is exactly "NONE".
	/// </summary>
	private bool isWait = true;
	/// <summary>
	/// Filled and fully drained within one Play call.
	/// </summary>
	private Queue<TalkCharacter> targetQueue = new Queue<TalkCharacter>();

	// コンストラクタ
	public Cmd_SetTargetScale(TalkStoryManager _owner) : base(_owner) { }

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

		// 時間
		if(!float.TryParse(items[index], out scaleTime)) {
			scaleTime = 0f;
		}
		index++;
		
		// スケール
		float x = 0f;
		float y = 0f;
		float z = 0f;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out x);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out y);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out z);
		targetSize = new Vector3(x,y,z);
		index++;

		// ウエイトをするかしないか
		string strIsWait = TalkStoryUtil.GetParamString(items, index).Trim();
		// An empty wait item leaves isWait unchanged.
		if(strIsWait.Length > 0) {
			isWait = (strIsWait != NONE);
		}
	}

	public override void Play() {
		duringCount = 0;
		Action onCompleted = null;
		if (this.targetDataArray != null && this.targetDataArray.Length > 0) {
			if(isWait) {
				onCompleted = this.OnCompleted;
			}
			int length = this.targetDataArray.Length;
			for (int i = 0; i < length; i++) {
				TalkTarget.TARGET target = this.targetDataArray[i].target;
				TalkTarget.Layer layer = this.targetDataArray[i].layer;

				// L
				if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
					if(owner.TargetLeft != null) {
						GameObject[] charaObjects = owner.TargetLeft.GetCharaObjects(layer);
						foreach(GameObject obj in charaObjects) {
							// Only objects with a TalkCharacter are queued and counted.
							TalkCharacter chara = obj.GetComponent<TalkCharacter>();
							if(chara != null) {
								targetQueue.Enqueue(chara);
								duringCount++;
							}
						}
					}
				}

				// C
				if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
					if(owner.TargetCenter != null) {
						GameObject[] charaObjects = owner.TargetCenter.GetCharaObjects(layer);
						foreach(GameObject obj in charaObjects) {
							TalkCharacter chara = obj.GetComponent<TalkCharacter>();
							if(chara != null) {
								targetQueue.Enqueue(chara);
								duringCount++;
							}
						}
					}
				}

				// R
				if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
					if(owner.TargetRight != null) {
						GameObject[] charaObjects = owner.TargetRight.GetCharaObjects(layer);
						foreach(GameObject obj in charaObjects) {
							TalkCharacter chara = obj.GetComponent<TalkCharacter>();
							if(chara != null) {
								targetQueue.Enqueue(chara);
								duringCount++;
							}
						}
					}
				}
			}
		}


		// hasTarget is taken before dispatch because OnCompleted lowers duringCount. The callback
		// stays set even with no targets, so this flag decides the direct advance.
		bool hasTarget = duringCount > 0;
		while(targetQueue.Count > 0) {
			TalkCharacter chara = targetQueue.Dequeue();
			chara.Scale(scaleTime, targetSize, onCompleted);
		}
		// Advances at once when not waiting or when nothing was found; with waiting on and three
		// characters, Next comes from the third OnCompleted call.
		if(onCompleted == null || !hasTarget) {
			owner.Next();
		}
	}
	private void OnCompleted() {
		duringCount--;
		if(duringCount <= 0) {
			owner.Next();
		}
	}
}
