/*
 * Downloads one effect asset bundle, chosen at random from up to three configured file names,
 * shows it as an effect object, and moves the story on when that finishes. Play turns off input
 * and the backlog buttons first. The completion callback turns them back on, destroys the effect
 * object and calls Next. A missing holder, a failed validation or an exception all take that same
 * completion path.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Cmd_DlEffect : Command {
	// バージョン
	public int bundleVersion = 1;

	// ファイル名
	public string fileName1 = string.Empty;
	public string fileName2 = string.Empty;
	public string fileName3 = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_DlEffect(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		owner.SetInputEnableWithoutSkip(false);
		EL_Singleton<TalkStoryManager>.GetInstance().SetBackLogButtonsEnable(false);
		this.DownloadAndPlay(() => {
			// The callback can run after the manager singleton is gone; then nothing is restored
			// and the story does not advance.
			if (EL_Singleton<TalkStoryManager>.GetInstance() == null) {
				return;
			}
			EL_Singleton<TalkStoryManager>.GetInstance().CheckBackLogVoiceButtons();
			owner.DestroyEffectObject();
			owner.SetInputEnableWithoutSkip(true);
			owner.Next();
		});
	}

	/// <summary>
	/// Always answers false to a skip request; input comes back only through the completion
	/// callback in Play.
	/// </summary>
	public override bool Skip() {
		return false;
	}

	private void DownloadAndPlay(Action onComplete) {

		// フラグON
		owner.IsDownloadingEffect = true;

		// fileName1 is always a candidate, even when empty; names 2 and 3 are added only when
		// non-empty. For example, "a", "", "c" gives a list of two, and Random.Range(0, 2) picks
		// index 0 or 1 because its int upper bound is exclusive.
		List<string> fileNameList = new List<string>();
		fileNameList.Add( fileName1 );
		if( string.IsNullOrEmpty(fileName2) == false)
			fileNameList.Add( fileName2 );
		if( string.IsNullOrEmpty(fileName3) == false)
			fileNameList.Add( fileName3 );

		string targetFileName = fileNameList[ UnityEngine.Random.Range(0, fileNameList.Count) ];
		Dictionary<string, int> assetBundleInfo = new Dictionary<string, int>() {
			{ targetFileName, this.bundleVersion }
		};
		// The version dictionary holds only the chosen bundle; the returned holders are keyed by
		// "eact_" plus that name.
		PvnOlyUtils.StartDownloadEffectActAssetBundle(assetBundleInfo, (holderDict) => {

			// ホルダー名
			string bundleName = "eact_" + targetFileName;

			// 検証に失敗した場合
			if (holderDict == null || holderDict.ContainsKey(bundleName) == false) {
				onComplete();
			} else {
				try {
				// 検証
				PvnOlyUtils.ValidateAssetBundleWithException(bundleName, holderDict);
				// On success, onComplete runs only when CreateEffectObject calls back, not
				// straight after this call.
				owner.CreateEffectObject(false, holderDict[bundleName].Resource, () => 
					{
						onComplete();
					});
				// 破棄
				holderDict[bundleName].Dispose();

				}catch (Exception) {
					onComplete();
				}

			}
			// フラグOFF
			owner.IsDownloadingEffect = false;
		});
	}
}
