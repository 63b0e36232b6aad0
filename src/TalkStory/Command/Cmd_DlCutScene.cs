/*
 * Downloads a cut-scene bundle by file name and version, builds the cut-scene object from it and
 * resumes the script afterwards. Input apart from skip stays off for the whole run. The single
 * completion callback destroys the cut-scene object, turns input back on and advances, and it is
 * reached on success and on each failure path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Cmd_DlCutScene : Command {
	// バージョン
	public int bundleVersion = 1;

	// ファイル名
	public string fileName = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlCutScene(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		// 入力停止
		owner.SetInputEnableWithoutSkip(false);

		this.DownloadAndPlay(() => {
			owner.DestroyCutSceneObject();
			owner.SetInputEnableWithoutSkip(true);
			owner.Next();
		});
	}

	/// <summary>
	/// Always returns false, so this command cannot be skipped.
	/// </summary>
	public override bool Skip() {
		return false;
	}

	private void DownloadAndPlay(Action onComplete) {

		// フラグON
		owner.IsDownloadingCutScene = true;

		// The request is a one-entry map from file name to version; the result is looked up under
		// the "eact_" prefixed name.
		Dictionary<string, int> assetBundleInfo = new Dictionary<string, int>() {
			{ this.fileName, this.bundleVersion }
		};
		PvnOlyUtils.StartDownloadEffectActAssetBundle(assetBundleInfo, (holderDict) => {

			// ホルダー名
			string bundleName = "eact_" + this.fileName;
			
			// 検証に失敗した場合
			if (holderDict == null || holderDict.ContainsKey(bundleName) == false) {
				onComplete();
			} else {
				try {
					// 検証
					PvnOlyUtils.ValidateAssetBundleWithException(bundleName, holderDict);
					// On success, onComplete runs from the cut-scene creation callback, not here;
					// the holder is disposed right after creation is requested.
					owner.CreateCutSceneObject(holderDict[bundleName].Resource, () => {
						onComplete();
					});
					// 破棄
					holderDict[bundleName].Dispose();

				} catch(Exception) {
					onComplete();
				}
			}

			// フラグOFF
			owner.IsDownloadingCutScene = false;
		});
	}
}
