/*
 * Collects supporter data, downloads the battle-action asset bundles they need through
 * ResourceManager, and keeps the returned holders for lookup by asset name. The expected order is
 * PrepareDownloadBundle, which disposes the old holders and clears the data list, then
 * AddUnSupporter for each supporter, then DownloadBundle. GetBattleActionResHolder returns null
 * until a download has succeeded. Callers receive results as the int value of DOWNLOAD_RESULT.
 * m_isDownloadingBundle and m_onCompleteDownload carry the one download in flight from the request
 * to ResourceManager's completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// サポーターキャラの演出のリソースを管理するクラス
/// </summary>
public class UnSupporterResourceManager : EL_Singleton< UnSupporterResourceManager >
{
	/*---------------------------------------------------------*/
	#region enum

	/// <summary>
	/// AC演出のダウンロード状況
	/// </summary>
	public enum DOWNLOAD_RESULT
	{
		/// <summary>
		/// Callbacks receive these values as ints: -1 failed, 0 nothing needed loading, 1
		/// succeeded.
		/// </summary>
		FAILED  = -1,
		SKIP    = 0,
		SUCCEEDED  = 1,
	}

	/// <summary>
	/// バンドルのピクチャレイヤー識別ID.
	/// </summary>
	private const int BUNDLE_NONE = 0;
	
	#endregion

	/*---------------------------------------------------------*/
	#region private変数

	// データリスト
	private List< UnSupporterData > m_unSupporterDataList = new List< UnSupporterData >();
	
	// ダウンロード状態
	private bool m_isDownloadingBundle = false;
	
	// バンドルのホルダー
	private Dictionary< string, ResourceHolder > m_bundleHolderDict = new Dictionary< string, ResourceHolder >();
	
	// ダウンロード完了時のコールバック
	private System.Action< int > m_onCompleteDownload = null;
	#endregion

	#region public変数
	
	/// <summary>
	/// ダウンロード中か.
	/// </summary>
	public bool IsDownloadingBundle
	{
		get{ return m_isDownloadingBundle; }
	}

	/// <summary>
	/// バンドルのホルダー.
	/// </summary>
	public Dictionary< string, ResourceHolder > BundleHolderDict
	{
		// This is null after ReleaseBundleHolderAll until the next successful download replaces
		// it.
		get{ return m_bundleHolderDict; }
	}

	#endregion

	#region EL_Singleton
	
	/// <summary>
	///  サポーター演出用リソースマネージャの初期化処理.
	/// </summary>
	protected override void Initialize()
	{
	}

	#endregion
	#region Public
		
	/// <summary>
	/// 演出データを追加する.
	/// </summary>
	/// <param name="uspt">演出データ</param>
	public void AddUnSupporter( UnSupporterData uspt )
	{
		// Null data is ignored; duplicates are kept in the list and merged by file in
		// DownloadBundle.
		if ( uspt == null ) 
		{
			return;
		}
		m_unSupporterDataList.Add( uspt );
	}

	/// <summary>
	/// バンドルダウンロード準備
	/// </summary>
	public void PrepareDownloadBundle()
	{
		// This also clears the supporter list, so it must run before AddUnSupporter, not after.
		ReleaseBundleHolderAll();
	}

	/// <summary>
	/// バンドルのデータをダウンロードする
	/// </summary>
	public void DownloadBundle( System.Action< int > onEnd )
	{
		if ( m_unSupporterDataList == null )
		{
			_CallbackWithNullCheck( onEnd, (int)UnSupporterResourceManager.DOWNLOAD_RESULT.FAILED );
			return;
		}
		//----------------------
		// AC演出が無い場合
		List< AssetFileData > fileData = new List< AssetFileData >();
		
		foreach ( UnSupporterData uspt in m_unSupporterDataList )
		{
			// Only supporters with a battle action add a file, built from that action's asset name
			// and version.
			if ( uspt.hasBattleAction() ) 
			{
				fileData.Add( new AssetFileData( uspt.battleAction.assetName, uspt.battleAction.assetVersion ) );
			}
			if ( uspt.hasQuestAction() )
			{
			}
		}
		
		// ロードするものが無い
		if ( fileData.Count <= 0 )
		{
			// SKIP is reported when no supporter has a battle action; the holder dictionary is
			// left as it was.
			_CallbackWithNullCheck( onEnd, (int)UnSupporterResourceManager.DOWNLOAD_RESULT.SKIP );
			return;
		}
		
		// 同じファイルも結構出回っているので被っている要素は削除する.
		HashSet< AssetFileData > hash = new HashSet< AssetFileData >( fileData );
		
		// 使われているバンドルのダウンロード処理に流す.
		_RequestDownloadBundle( hash.ToList(), ( state ) =>
			{
				// The request list was de-duplicated through a HashSet, so entries that
				// AssetFileData treats as equal are requested once; the result state is forwarded
				// as it is.
				_CallbackWithNullCheck( onEnd, state );
			});
	}

	/// <summary>
	/// パーツの開放．
	/// </summary>
	public void ReleaseAll()
	{
		ReleaseBundleHolderAll();
	}
	
	/// <summary>
	/// バンドルのリソースの参照を監視から開放する
	/// </summary>
	public void ReleaseBundleHolderAll()
	{
		if ( m_bundleHolderDict == null )
		{
			// With no holders to release, only the supporter list is cleared.
			m_unSupporterDataList.Clear();
			return;
		}

		//----------------------
		// モデルホルダーの開放
		foreach ( ResourceHolder holder in m_bundleHolderDict.Values )
		{
			// Each holder is disposed before the dictionary is dropped; the field is then null
			// rather than empty, which GetBattleActionResHolder checks for.
			if ( holder != null ) holder.Dispose();	
		}
		
		m_bundleHolderDict.Clear();
		m_bundleHolderDict = null;
		
		m_unSupporterDataList.Clear();
	}
	
	//--------------------------------------------------

	/// <summary>
	/// アセット名のAC演出のリソースを返す
	/// </summary>
	/// <param name="assetName">アセット名</param>
	/// <returns>AC演出のリソース</returns>
	public ResourceHolder GetBattleActionResHolder( string assetName )
	{
		if ( m_bundleHolderDict == null ) return null;
		
		// Keys carry the same spt_ prefix that _RequestDownloadBundle adds to each load command,
		// so a lookup for abc uses the key spt_abc.
		string baseName = "spt_" + assetName;
		if ( m_bundleHolderDict.ContainsKey( baseName ) )
		{
			return m_bundleHolderDict[ baseName ];
		}
		
		return null;
	}
	
	#endregion

	#region private

	/// <summary>
	/// バンドルダウンロード処理
	/// </summary>
	/// <param name="downloadList">ダウンロードするバンドルのリスト</param>
	private void _RequestDownloadBundle( List< AssetFileData > downloadList, System.Action< int > onComplete )
	{
		// 現在ダウンロード中なら処理をしない
		if ( m_isDownloadingBundle )
		{
			// A second request made while one is in flight fails at once, without replacing the
			// stored callback.
			_CallbackWithNullCheck( onComplete , UnSupporterResourceManager.DOWNLOAD_RESULT.FAILED );
			return;
		}
		
		// 渡ってきた時点で空っぽだったら成功完了.
		if ( downloadList == null || downloadList.Count <= 0 )
		{
			_CallbackWithNullCheck( onComplete, UnSupporterResourceManager.DOWNLOAD_RESULT.SUCCEEDED );
			return;
		}

		// リソースマネージャの取得
		ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
		
		//----------------------
		// 他のリソースがダウンロード中で、ロード命令を実行できなかったら
		if ( resourceManager.IsDownloadingAll )
		{
			// The request also fails when ResourceManager reports that it is busy downloading
			// everything; nothing here retries it.
			_CallbackWithNullCheck( onComplete , UnSupporterResourceManager.DOWNLOAD_RESULT.FAILED );
			return;
		}
		
		// The callback is stored before the command list is built; the empty-list path below calls
		// onComplete directly instead.
		m_onCompleteDownload = onComplete;
		
		//--------------------------------------------------
		// ダウンロードのリクエスト処理
		// ロード命令リストを作る
		List< LoadCommand > loadCommands = new List< LoadCommand >();
		foreach ( AssetFileData data in downloadList )
		{
			// Entries with no file name are skipped; if all of them are skipped, the request
			// counts as succeeded.
			if ( string.IsNullOrEmpty( data.FileName ) ) continue;
			
			// 命令の内容
			loadCommands.Add ( new LoadCommand( 
				"spt_" + data.FileName,
				data.VersionId, 
				string.Empty
			) );
			
		}
		
		if ( loadCommands.Count <= 0 )
		{ 
			_CallbackWithNullCheck( onComplete, UnSupporterResourceManager.DOWNLOAD_RESULT.SUCCEEDED );
			return;
		}
		
		//----------------------
		// モデルのダウンロード処理
		m_isDownloadingBundle = true;
		// The flag set just before Load stays true until _OnCompleteDownloadBundle runs.
		resourceManager.Load( loadCommands, _OnCompleteDownloadBundle, null, null );
		
	}
	
	
	/// <summary>
	/// リソースDLの完了時に呼ばれる処理
	/// </summary>
	/// <param name="resourceHolderDict">ダウンロードしたリソースのハンドル</param>
	private void _OnCompleteDownloadBundle( Dictionary< string, ResourceHolder > resourceHolderDict )
	{
		// The busy flag is cleared first, so a callback may start a new download. On success the
		// returned dictionary replaces the stored one rather than being merged into it.
		m_isDownloadingBundle = false;
		
		// 正常な値のものが帰ってきていなかったら失敗
		if ( resourceHolderDict == null || resourceHolderDict.Count <= 0 )
		{
			// A null or empty result is a failure; the stored callback is cleared after each
			// outcome, so it fires once.
			_CallbackWithNullCheck( m_onCompleteDownload, UnSupporterResourceManager.DOWNLOAD_RESULT.FAILED );
			m_onCompleteDownload = null;
			return;
		}
		
		// ダウンロードしたリソースのハンドルを保存する
		m_bundleHolderDict = resourceHolderDict;
		
		// 成功コールバック
		_CallbackWithNullCheck( m_onCompleteDownload, UnSupporterResourceManager.DOWNLOAD_RESULT.SUCCEEDED );
		m_onCompleteDownload = null;
	}
		
	/// <summary>
	/// 数値でのnullチェック付きのコールバック呼び出し
	/// </summary>
	/// <param name="func">コールバック関数</param>
	/// <param name="result">関数の引数</param>
	private void _CallbackWithNullCheck( System.Action< int > func, UnSupporterResourceManager.DOWNLOAD_RESULT result )
	{
		// This overload converts the enum to its int value for the int callback.
		_CallbackWithNullCheck( func, (int)result );
	}

	private void _CallbackWithNullCheck( System.Action< int > func, int result )
	{
		if ( func != null )
		{
			func( result );
		}
	}

	#endregion
}
