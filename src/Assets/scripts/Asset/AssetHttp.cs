using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// アセットバンドルの HTTP 取得.
public class AssetHttp : EL_Singleton<AssetHttp>
{
	//
	// Public Delegate.
	//
	public delegate void DelegateStartIndex ( int index );
	public delegate void DelegateProgress ( float progress );
	public delegate void DelegateComplete ( List<WWW> wwwResultList, AssetResultCode resultCode );

	// アセットバンドルの置き場所.
	private const string ASSETBUNDLE_DIR = "/assetbundle/";

	protected override void Initialize()
	{
	}

	// アセットバンドルの URL を作る.
	public static string CreateAssetBundleURL( string path, int version )
	{
		return AbstractNetworkAction.IMGHOST + ASSETBUNDLE_DIR + path + "?v=" + version;
	}

	// 読み込み要求.
	public void RequestLoad( string url
	                       , DelegateStartIndex onStartIndex
	                       , DelegateProgress onProgress
	                       , DelegateComplete onComplete
	                       , float timeOutSec )
	{
		StartCoroutine( Load( url, onStartIndex, onProgress, onComplete, timeOutSec ) );
	}

	private IEnumerator Load( string url
	                        , DelegateStartIndex onStartIndex
	                        , DelegateProgress onProgress
	                        , DelegateComplete onComplete
	                        , float timeOutSec )
	{
		if( onStartIndex != null )
			onStartIndex( 0 );

		WWW www = new WWW( url );
		float timer = 0.0f;
		while( !www.isDone )
		{
			if( onProgress != null )
				onProgress( www.progress );

			// タイムアウト.
			timer += Time.unscaledDeltaTime;
			if( timer > timeOutSec )
			{
				www.Dispose();
				if( onComplete != null )
					onComplete( null, AssetResultCode.TimeOut );
				yield break;
			}
			yield return null;
		}

		if( !string.IsNullOrEmpty( www.error ) )
		{
			www.Dispose();
			if( onComplete != null )
				onComplete( null, AssetResultCode.Error );
			yield break;
		}

		if( onProgress != null )
			onProgress( 1.0f );

		List<WWW> wwwResultList = new List<WWW>();
		wwwResultList.Add( www );
		if( onComplete != null )
			onComplete( wwwResultList, AssetResultCode.Succeeded );
	}
}
