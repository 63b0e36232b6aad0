using System.IO;
using UnityEngine;

public class AssetCommon
{
	// アセットバンドルのキャッシュ置き場 ( この下にバージョン毎のフォルダを作る ).
	public static string CACHE_PATH = Application.temporaryCachePath;

	// アセットバンドルのキャッシュを全て削除する.
	public static void DeleteAssetBundleCacheAll()
	{
		if( !Directory.Exists( CACHE_PATH ) )
		{
			return;
		}

		// 画像キャッシュはフォルダ直下のファイル、アセットバンドルはフォルダの中.
		foreach( string dir in Directory.GetDirectories( CACHE_PATH ) )
		{
			// Only subfolders are removed; files directly under CACHE_PATH, the image cache, stay.
			ImageCache.DeleteFileRecursive( dir );
		}
	}
}
