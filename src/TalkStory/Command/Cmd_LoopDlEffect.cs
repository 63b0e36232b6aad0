using UnityEngine;
using System;
using System.Collections.Generic;

public class Cmd_LoopDlEffect : Command {
	// 構文
	// LOOPDLEFFECT,[Target],[BundleVersion],[Filename],[LoopTime]

	// ターゲットデータ
	private CommandTargetData[] targetDataArray;

	// バンドルバージョン
	private int bundleVersion;

	// ファイル名
	private string fileName = string.Empty;

	// 繰り返し間隔
	private float loopTime;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_LoopDlEffect(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;

		// ターゲットデータ
		this.targetDataArray = TalkStoryUtil.ParseTargetDatas(TalkStoryUtil.GetParamString(items, index));
		index++;

		// バンドルバージョン
		int.TryParse(TalkStoryUtil.GetParamString(items, index), out this.bundleVersion);
		index++;

		// ファイル名
		this.fileName = TalkStoryUtil.GetParamString(items, index).Trim();
		index++;

		// 繰り返し間隔
		float.TryParse(TalkStoryUtil.GetParamString(items, index).Trim(), out this.loopTime);
	}

	/// <summary>
	/// 実行 : エフェクトを生成し、以降 loopTime 毎に生成し直す.
	/// </summary>
	public override void Play() {
		if (fileName.Length <= 0) {
			owner.Next();
			return;
		}

		string bundleName = "eftalk_" + this.fileName;
		List<LoadCommand> loadCommandList = new List<LoadCommand>();
		loadCommandList.Add(new LoadCommand(bundleName, this.bundleVersion, string.Empty));
		EL_Singleton<ResourceManager>.GetInstance().Load(loadCommandList, OnLoadCompleted, null, null);
	}

	/// <summary>
	/// アセットバンドルの読み込み完了時.
	/// </summary>
	/// <param name="loadedResourceList">Loaded resource list.</param>
	private void OnLoadCompleted(Dictionary<string, ResourceHolder> loadedResourceList) {
		string bundleName = "eftalk_" + this.fileName;
		if (!ResourceManager.IsValidAssetBundle(loadedResourceList, bundleName)) {
			owner.Next();
			return;
		}

		GameObject prefab = loadedResourceList[bundleName].Resource as GameObject;
		loadedResourceList[bundleName].Dispose();
		if (prefab == null) {
			owner.Next();
			return;
		}

		// エフェクトを付けるキャラクター
		List<GameObject> parents = new List<GameObject>();
		for (int i = 0; i < this.targetDataArray.Length; i++) {
			TalkTarget.TARGET target = this.targetDataArray[i].target;
			TalkTarget.Layer layer = this.targetDataArray[i].layer;

			if ((target & TalkTarget.TARGET.L) != TalkTarget.TARGET.NONE) {
				parents.AddRange(owner.TargetLeft.GetCharaObjects(layer));
			}
			if ((target & TalkTarget.TARGET.R) != TalkTarget.TARGET.NONE) {
				parents.AddRange(owner.TargetRight.GetCharaObjects(layer));
			}
			if ((target & TalkTarget.TARGET.C) != TalkTarget.TARGET.NONE) {
				parents.AddRange(owner.TargetCenter.GetCharaObjects(layer));
			}
		}

		GameObject[] parentArray = parents.ToArray();
		owner.LoopEffectMethod(parentArray, prefab, this.fileName);
		owner.addLoopEffectList(this.fileName, parentArray, prefab, this.loopTime);

		owner.Next();
	}

	/// <summary>
	/// エフェクトを1つ生成する.
	/// isFollowParent なら parent の子にし、そうでなければ effectParent の下の parent の位置に置く.
	/// ( 名前はファイル名にして、停止時に探せるようにする )
	/// </summary>
	public static GameObject AddEffect(GameObject parent, GameObject prefab, string fileName, bool isFollowParent,
									   Vector3 offset, Vector3 rotation, Vector3 scale, Transform effectParent) {
		GameObject objClone = (GameObject)UnityEngine.Object.Instantiate(prefab);
		objClone.name = fileName;

		Transform tra = objClone.transform;
		tra.SetParent(isFollowParent ? parent.transform : effectParent);
		tra.position = parent.transform.position + offset;
		Vector3 baseEuler = tra.rotation.eulerAngles;
		tra.rotation = Quaternion.Euler(baseEuler.x + rotation.x, baseEuler.y + rotation.y, baseEuler.z + rotation.z);
		tra.localScale = scale;

		// SE、ボイスの再生速度と音量を調整する
		GameObject talkStoryListener = new GameObject("AEVListener");
		talkStoryListener.transform.parent = tra;
		TalkStoryEffectAEVListener aev = talkStoryListener.AddComponent<TalkStoryEffectAEVListener>();
		aev.Attach(objClone);
		Utils.AttachNotifyObject(objClone, talkStoryListener, false);
		VoteResultEffAudioCtrl ctrl = objClone.AddComponent<VoteResultEffAudioCtrl>();
		if (ctrl != null) {
			ctrl.AdjustVolume();
		}

		return objClone;
	}
}
