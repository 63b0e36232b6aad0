using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : EL_Singleton<ResourceManager> 
{
    public class ErrorData
    {
        public string fileName = string.Empty;
        public int versionID;
        public ERROR_CODE errorCode;
    }

	//
	// Public Delegate.
	//
	public delegate void DelegateLoadProgress ( int numLoaded, int numTotalRequest );
	public delegate void DelegateFileProgress ( float currentProgress );

	public delegate void DelegateComplete ( Dictionary<string,ResourceHolder> loadedResourceList );

    public enum ERROR_CODE {
        None,               // エラーなし.
        TimeOut,            // タイムアウト.
        InvalidData,        // データ不正.
        FailedSaveAsCache,  //　キャッシュ書き出し失敗.
        Unknown,            // 不明.
    };

    //
    // Protected Function
    //
    protected override void Initialize()
    {

    }

    //
    // Public Function
    //
    public YieldInstruction Load( List<LoadCommand> loadCommandList
                                , DelegateComplete onComplete
                                , DelegateLoadProgress onLoadProgress = null
                                , DelegateFileProgress onFileProgress = null )
    {
        if( this.IsDownloadingAll == true )
        {
            onComplete( null );
            return null;
        }

        if ( loadCommandList == null ) {
            onComplete( null );
            return null;
        }

        m_loadCommandQueue.Clear();
        foreach( var command in loadCommandList )
        {
            m_loadCommandQueue.Enqueue( command );
        }
		m_numTotalRequest = m_loadCommandQueue.Count;
		m_numNowFinishRequest = 0;

        return StartCoroutine( CheckStatus( loadCommandList, onComplete, onLoadProgress, onFileProgress ) );
    }

    // Load 完了を待ち処理する.
    private IEnumerator CheckStatus( List<LoadCommand> loadCommandList
                                   , DelegateComplete onComplete
                                   , DelegateLoadProgress onLoadProgress = null
                                   , DelegateFileProgress onFileProgress = null )
    {
        float timer = 0.0f;

        // タイムアウトは 60 秒 * 処理ファイル数.
        float timeOutSec = 60.0f * loadCommandList.Count;
        while( timer <= timeOutSec )
        {
            int numComplete = CalcCompleteCommandCount( loadCommandList );
            m_numNowFinishRequest = numComplete;
			if ( onLoadProgress != null )
                onLoadProgress( numComplete, m_numTotalRequest );

            int downloadingIndex = loadCommandList.IndexOf( m_downloadingCommand );
            if( 0 <= downloadingIndex && onFileProgress != null )
            {
                onFileProgress( m_downloadingCommand.Progress );
            }

            // Load が完了したなら.
            if ( numComplete == loadCommandList.Count )
            {
                bool isErrorLeastOnce = false;
                Dictionary<string, ResourceHolder> holderList = new Dictionary<string, ResourceHolder>();
                foreach ( LoadCommand command in loadCommandList )
                {
                    if ( command.ReceivedHolder == null )
                    {
                        isErrorLeastOnce = true;
                        break;
                    }

                    if ( holderList.ContainsKey( command.Path ) == false )
                    {
                        holderList.Add( command.Path, command.ReceivedHolder );
                    }
                }

                if ( isErrorLeastOnce == true )
                {
                    holderList.Clear();
                }

                if ( onComplete != null )
                    onComplete( holderList );
                yield break;
            }

            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        // タイムアウトしたら、とにかく何かしら返す.
        onComplete( null );
    }


    private int CalcCompleteCommandCount( List<LoadCommand> loadCommandList )
    {
        return loadCommandList.Where( cmd =>  cmd.Status == LoadCommand.LoadStatus.COMPLETE ).Count();
    }

	// @brief キャッシュされているAssetBundleのリリースリスト更新.
	private void Update ()
    {
        // ダウンロード処理.
        DownloadProcess();

		List<string> releaseTargetList = new List<string>();

		foreach ( var elem in m_cachedResourceList ) 
		{
            ResourceElement element = elem.Value;
			if ( element.IsZero == true )
			{
				releaseTargetList.Add( elem.Key );
			}
		}

		foreach ( var cacheName in releaseTargetList ) 
		{
			// キャッシュ解放.
			m_cachedResourceList[ cacheName ].Unload();
			m_cachedResourceList.Remove( cacheName );
		}

        // エラーログ送信処理.
        SendErrorLogProcess();
    }

    // ダウンロード処理.
    private void DownloadProcess()
    {
        if( this.IsDownloading == true )
        {
            return;
        }
        
        if( m_loadCommandQueue.Count <= 0 )
        {
            return;
        }
        
        m_downloadingCommand = m_loadCommandQueue.Dequeue();
        
        if( m_downloadingCommand == null )
        {
            return;
        }

        if( string.IsNullOrEmpty( m_downloadingCommand.Path ) == true )
        {
            m_downloadingCommand.Complete();
            m_downloadingCommand = null;
            return;
        }

        // キャッシュ済みなら終了.
        ResourceElement cachedResource = GetResourceElementByName( m_downloadingCommand.Path );
        if ( cachedResource != null )
        {
            if( cachedResource.Version < m_downloadingCommand.Version )
            {
                string cachePath = CreateCachePath( m_downloadingCommand.Path );
                if( System.IO.File.Exists( cachePath ) == true )
                {
                    System.IO.File.Delete( cachePath );
                }
            }
            
            m_downloadingCommand.ReceivedHolder = new ResourceHolder( cachedResource );
            m_downloadingCommand.Complete();
            m_downloadingCommand = null;
            return;
        }

        // ローカルリソースなら終了.
        UnityEngine.Object localObj = Resources.Load( m_downloadingCommand.Path );
        if( localObj != null )
        {
            ResourceElement createdElment = new ResourceElement();
            createdElment.SetResource( localObj );
            m_downloadingCommand.ReceivedHolder = new ResourceHolder( createdElment );
            m_downloadingCommand.Complete();
            m_downloadingCommand = null;
            return;
        }

        // バージョンに応じて、アセットバンドルの読み込み先を変える.
        string loadPath = m_downloadingCommand.Path;
        string cachePath_ = CreateCachePath( loadPath );

        // キャッシュが元々あり、かつ、最新バージョンなら削除.
        if( IsLatestVersion( loadPath, m_downloadingCommand.Version ) == true
            && System.IO.File.Exists( cachePath_ ) == true )
        {
            System.IO.File.Delete( cachePath_ );
        }

        // 最新バージョンではなく、かつ、ファイルがあるならキャッシュ先から読み込む.
        if( System.IO.File.Exists( cachePath_ ) == true )
        {
            loadPath = "file://" + this.CreateCachePath( loadPath );
            m_downloadingCommand.EnableLoadFromCache();
        }
        else
        {
            loadPath = AssetHttp.CreateAssetBundleURL( loadPath, m_downloadingCommand.Version );
        }

        // 読み込み開始.
        m_downloadingCommand.StartDownload();

        AssetHttp.GetInstance().RequestLoad
        ( 
            loadPath,
            ( int index )           => { },

            ( float progress )      => 
            {
                m_downloadingCommand.Progress = progress;
            },

            delegate( List<WWW> wwwResultList, AssetResultCode resultCode )
            {
                // 結果が取得できていないならエラー終了.
                if ( resultCode != AssetResultCode.Succeeded
                     || wwwResultList == null
                     || wwwResultList.Count <= 0 )
                {
                    // WWWのエラー状態を保存する.
                    ERROR_CODE errorCode = ERROR_CODE.Unknown;
                    
                    if( resultCode == AssetResultCode.TimeOut )
                    {
                        errorCode = ERROR_CODE.TimeOut;
                    }

                    AddErrorData( m_downloadingCommand.Path, m_downloadingCommand.Version, errorCode );

                    m_downloadingCommand.Complete();
                    m_downloadingCommand = null;
                    return;
                }

                // assetBundle読み込み完了確認.
                try
                {
                    WWW resultWWW = wwwResultList[ 0 ];
                    if( resultWWW.assetBundle == null )
                    {
                        throw new System.SystemException( "Failed to load bundle. " + m_downloadingCommand.Path );
                    }
                }
                catch( System.Exception )
                {
                    // AssetBundle取得失敗時.

                    // WWWのエラー状態を保存する.
                    AddErrorData( m_downloadingCommand.Path, m_downloadingCommand.Version, ERROR_CODE.InvalidData );

                    // キャッシュ読みこみ時なら、キャッシュファイルを削除する.
                    if ( m_downloadingCommand.IsLoadedFromCache == true
                        && System.IO.File.Exists( cachePath_ ) == true )
                    {
                        System.IO.File.Delete( cachePath_ );
                    }

                    m_downloadingCommand.Complete();
                    m_downloadingCommand = null;
                    return;
                }

                // ダウンロード成功時.
                StartCoroutine( "LoadAssetBundle", wwwResultList[ 0 ] );
            },
            
            60.0f );
    }

    private IEnumerator LoadAssetBundle( WWW www )
    {
        ResourceElement createdElment = new ResourceElement();
        createdElment.Version = m_downloadingCommand.Version;


        if( string.IsNullOrEmpty( m_downloadingCommand.CipheKey ) )
        {
            createdElment.SetResource( www.assetBundle );
        }
        else
        {
            yield return null;
        }

        // キャッシュ済みアセットに登録.
        LoadCommand command = m_downloadingCommand;
        m_cachedResourceList.Add( command.Path, createdElment );

        try
        {
            // ファイルをキャッシュディレクトリに保存する.
            if ( command.IsLoadedFromCache == false )
            {
                string cacheDir = GetCacheDirectory();
                if (!System.IO.Directory.Exists(cacheDir))
                {
                    System.IO.Directory.CreateDirectory(cacheDir);
                }

                // キャッシュ前の親フォルダがなければ作成.
                string tmpName = System.Convert.ToString( Time.time * 1000 )
                               + "_"
                               + Random.Range( 0, 1000 )
                               + "_"
                               + Random.Range( 0, 1000 );
                string tmpPath = CreateCachePath( tmpName );
                if( command.Path.IndexOf( "/" ) >= 0 )
                {
                    System.IO.Directory.CreateDirectory(
                                        tmpPath.Substring( ( 0 )
                                                         , tmpPath.LastIndexOf( "/" ) + 1 )
                                      + command.Path.Substring( ( 0 )
                                                              , command.Path.IndexOf( "/" ) ) );
                }

                // キャッシュ保存フォルダに保存.
                System.IO.File.WriteAllBytes( tmpPath, www.bytes );

                // 保存完了したら差し替え.
                string cachePath = CreateCachePath( command.Path );
                System.IO.File.Move( tmpPath, cachePath );

                // バージョン登録.
                PlayerPrefs.SetInt( command.Path, command.Version );
                PlayerPrefs.Save();
            }
        }
        catch( System.Exception )
        {
            // キャッシュファイルの保存が失敗していても、データをゲームに引き渡してしまう.
            // ゲーム的には引き続き利用可能なデータであるため.

            AddErrorData( command.Path, command.Version, ERROR_CODE.FailedSaveAsCache );
        }
        finally
        {
            www.Dispose();
            m_downloadingCommand.ReceivedHolder = new ResourceHolder( createdElment );
            m_downloadingCommand.Complete();
            m_downloadingCommand = null;
        }
    }

    // エラーログ送信.
    private void SendErrorLogProcess()
    {
        PlayersStatus playerStatus = PlayersStatus.GetInstance();

        // エラーログ送信を許可されていないなら終了.
        if( !playerStatus.IsEnableSendAssetBundleErrorLog ) { return; }

        m_errorLogSendTimer += Time.unscaledDeltaTime;
        if( m_errorLogSendTimer < playerStatus.assetBundleErrorSendInterval )
        {
            return;
        }
        
        m_errorLogSendTimer = 0.0f;

        int sendCount = m_errorDataList.Count;
        if( sendCount <= 0 )
        {
            return;
        }

        if( sendCount > playerStatus.assetBundleErrorSendDataMax )
        {
            sendCount = playerStatus.assetBundleErrorSendDataMax;
        }
        
        string os = "editor";
#if UNITY_IOS
		os = "ios";
#elif UNITY_ANDROID
        os = "android";
#endif
        string message = string.Format( "AsstDLErr:appVer:{0},os:{1}", NetworkNative.getNativeVersionName(), os );

        for( int i = 0; i < sendCount; ++i )
        {
            ErrorData errorData = m_errorDataList.Dequeue();

            message += string.Format( "[{0},ver:{1},code:{2}]",
                                      errorData.fileName, 
                                      errorData.versionID, 
                                      errorData.errorCode );
        }

        AsyncManager.GetInstance().PostSubData( AsyncManager.PostType.ASSETBUNDLE_DOWNLOAD_ERROR, message );
    }
    

    // エラー情報を記録する.
    private void AddErrorData( string fileName, int versionID, ERROR_CODE errorCode )
    {
        // エラーログ送信を許可されていないなら終了.
        if( !PlayersStatus.GetInstance().IsEnableSendAssetBundleErrorLog ) { return; }

        // テキストデータを登録.
        ErrorData data = new ErrorData();
        data.fileName  = fileName;
        data.versionID = versionID;
        data.errorCode = errorCode;
        m_errorDataList.Enqueue( data );
    }

	//
	// Private Function
	//
	private ResourceElement GetResourceElementByName ( string targetPath ) 
	{
		if ( m_cachedResourceList.ContainsKey( targetPath ) == false )
			return null;

		return m_cachedResourceList [ targetPath ];
	}

	public string CreateCachePath( string targetPath )
	{
		return System.IO.Path.Combine( GetCacheDirectory(), targetPath );
	}

	private string GetCacheDirectory()
	{
		return System.IO.Path.Combine( AssetCommon.CACHE_PATH, "assets47" );
	}

    private bool IsLatestVersion( string path, int version )
    {
        bool isLatest = true;
        bool hasKey = PlayerPrefs.HasKey( path );

        if( hasKey == true )
        {
            isLatest = PlayerPrefs.GetInt( path ) < version;
        }

        return isLatest;
    }

    //
	// Private Member
	//
    private LoadCommand m_downloadingCommand;
    private int m_numTotalRequest;
    private int m_numNowFinishRequest;
    private float m_errorLogSendTimer;
    private Dictionary<string, ResourceElement> m_cachedResourceList = new Dictionary<string, ResourceElement>();
    private Queue<LoadCommand> m_loadCommandQueue = new Queue<LoadCommand>();
    private Queue<ErrorData> m_errorDataList = new Queue<ErrorData>();

    private bool IsDownloading
    {
        get
        {
            return !( m_downloadingCommand == null );
        }
    }

    //
    // Member
    //

    public ResourceHolder GetMemoryCachedResource ( string targetPath )
    {
        if (!m_cachedResourceList.ContainsKey(targetPath))
        {
            UnityEngine.Object localObj = Resources.Load(targetPath);
            if (localObj != null)
            {
                ResourceElement createdElment = new ResourceElement();
                createdElment.SetResource(localObj);
                return new ResourceHolder(createdElment);
            }
            return null;
        }

        return new ResourceHolder( m_cachedResourceList[ targetPath ] );
    }

    public bool CheckExistCacheFileAll( List<LoadCommand> loadCommandList )
    {
        if ( loadCommandList == null )
            return false;

        bool isAllExistCache = true;
        foreach ( LoadCommand command in loadCommandList )
        {
            string path = CreateCachePath( command.Path );
            if ( System.IO.File.Exists( path ) == false )
            {
                isAllExistCache = false;
                break;
            }
        }
        return isAllExistCache;
    }

    // loadedResourceList が有効.
    public static bool IsValidLoadedList( Dictionary<string, ResourceHolder> loadedResourceList )
    {
        if( loadedResourceList == null
                || loadedResourceList.Count <= 0 )
        {
            return false;
        }

        return true;
    }

    // 指定バンドルが有効か.
    public static bool IsValidAssetBundle( Dictionary<string, ResourceHolder> loadedResourceList, string bundleName )
    {
        if( ResourceManager.IsValidLoadedList( loadedResourceList ) == false )
        {
            return false;
        }

        if( loadedResourceList.ContainsKey( bundleName ) == false )
        {
            return false;
        }

        return true;
    }

    // リソースを解放する.
    public static void DisposeResourceHolder( ref Dictionary<string, ResourceHolder> loadedResourceList )
    {
        if( loadedResourceList == null )
        {
            return;
        }

        foreach( var key in loadedResourceList.Keys )
        {
            ResourceHolder holder = loadedResourceList[ key ];
            if( holder.IsDisposed == false )
            {
                holder.Dispose();
            }
        }
        loadedResourceList.Clear();
        loadedResourceList = null;
    }

	//
	// Public Member
	//
	public int NumTotalRequest
	{
		get { return m_numTotalRequest; }
	}
	public int NumNowFinishRequest
	{
		get { return m_numNowFinishRequest; }
	}

	public bool IsDownloadingAll
	{
		get { return ( m_loadCommandQueue.Count > 0 ) || ( m_downloadingCommand != null ); }
	}

    public static void LoadTextures(List<string> pathList, NetworkRequestManager.RecievedAllTextures onComplete )
    {
        NetworkRequestManager.GetInstance().requestImagesByPath( pathList,
            delegate( int result, Texture2D[] textureArray )
            {
                if( result < 0 )
                {
                    EL_Singleton<DialogManager>.I.InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, delegate(int _result)
                    {
                        if ( _result == DialogManager.RESULT_NO ) 
                        {
                            if ( onComplete != null )
                                onComplete( result, textureArray );
                            EL_Singleton<GameManager>.I.ChangeScene( GameManager.SceneState.FATAL ); 
                        }
                        else
                        {
                            ResourceManager.LoadTextures( pathList, onComplete );
                        }
                    } );

                }else{
                    if ( onComplete != null )
                        onComplete( result, textureArray );
                }
            } );
    }
}
