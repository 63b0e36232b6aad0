using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大規模レイドの一覧データ(サーバーからの一覧とページごとのアイコン画像)を持つ基底
/// </summary>
public abstract class MassiveRaidDataManagerBase : MonoBehaviour
{
	public enum GETLIST_RESULT
	{
		SUCCESS,
		FAILED,
	}

	public enum DOWNLOAD_RESULT
	{
		SUCCESS,
		FAILED,
	}

	/// <summary>一覧の start 番目から count 件のアイコン画像を読み込む</summary>
	public abstract void DownloadTexture(Action<DOWNLOAD_RESULT> onFinished, int start, int count);

	/// <summary>ページを変える前に、読み込んだ画像を外す</summary>
	public abstract void ReleaseResourceFromChangePage();

	/// <summary>画像の読み込み(パスの並びで受け取る)</summary>
	protected void RequestTextures(List<string> pathList, Action<DOWNLOAD_RESULT, Texture2D[]> onFinished)
	{
		if (pathList.Count <= 0)
		{
			onFinished(DOWNLOAD_RESULT.SUCCESS, new Texture2D[0]);
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textures) =>
		{
			onFinished((result < 0) ? DOWNLOAD_RESULT.FAILED : DOWNLOAD_RESULT.SUCCESS, textures);
		});
	}
}
