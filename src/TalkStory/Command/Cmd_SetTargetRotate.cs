/*
 * Rotates the characters on the selected sides and layers to an Euler angle over a set time, and
 * can wait for all of them to finish before advancing. ParseParameter fills the target data, time,
 * angles and wait flag, and Play uses them. Play collects every TalkCharacter into a queue and
 * counts them in duringCount, then starts each rotation. When waiting, each finish calls
 * OnCompleted, which lowers the count and calls Next at zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Cmd_SetTargetRotate : Command {
	// キーワード
	private const string NONE = "NONE";

	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// 回転時間
	private float rotateTime;

	// 変える回転
	private Vector3 targetRotationEuler;

	// 実行回数管理カウンタ
	private int duringCount = 0;

	/// <summary>
	/// Waiting is the default; only the script keyword NONE turns it off.
	/// </summary>
	private bool isWait = true;
	/// <summary>
	/// Holds the collected characters between counting and dispatch; Play empties it every time.
	/// </summary>
	private Queue<TalkCharacter> targetQueue = new Queue<TalkCharacter>();

	// コンストラクタ
	public Cmd_SetTargetRotate(TalkStoryManager _owner) : base(_owner) { }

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
		if(!float.TryParse(items[index], out rotateTime)) {
			rotateTime = 0f;
		}
		index++;
		
		// 回転
		float x = 0f;
		float y = 0f;
		float z = 0f;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out x);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out y);
		index++;
		float.TryParse(TalkStoryUtil.GetParamString(items, index), out z);
		index++;
		targetRotationEuler = new Vector3(x,y,z);

		// ウエイトをするかしないか
		string strIsWait = TalkStoryUtil.GetParamString(items, index).Trim();
		// A blank wait item keeps the current value; "NONE" sets false, and any other text, such
		// as "WAIT", sets true.
		if(strIsWait.Length > 0) {
			isWait = (strIsWait != NONE);
		}
	}

	public override void Play() {
		// Reset so that each Play counts only its own characters.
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
							// Objects without a TalkCharacter are skipped and not counted, so the
							// count matches the rotations that are started.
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


		// With nothing to rotate, no callback would ever lower the counter, so the callback is
		// dropped and the command advances directly.
		if(duringCount == 0) {
			onCompleted = null;
		}
		// Rotations start only after every character is counted, so duringCount holds the full
		// total before any rotation can report back.
		while(targetQueue.Count > 0) {
			TalkCharacter chara = targetQueue.Dequeue();
			chara.Rotate(rotateTime, targetRotationEuler, onCompleted);
		}
		// A null callback means either not waiting or no targets; both advance straight away.
		if(onCompleted == null) {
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
