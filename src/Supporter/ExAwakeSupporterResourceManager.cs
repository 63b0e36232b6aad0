using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// EX覚醒の援護キャラ(ExAwakeSupporter)の演出リソースを管理するクラス.
/// カットイン・スキル演出・パネル・パネルチェンジ演出・問題演出・アイコン画像.
/// </summary>
public class ExAwakeSupporterResourceManager : EL_Singleton< ExAwakeSupporterResourceManager >
{
	public enum DOWNLOAD_RESULT
	{
		FAILED  = -1,
		SKIP    = 0,
		SUCCEEDED  = 1,
	}

	// データリスト
	private List< ExAwakeSupporterData > m_dataList = new List< ExAwakeSupporterData >();

	// ダウンロード状態
	private bool m_isDownloadingBundle = false;

	// アセット名 → リソース
	private Dictionary< string, ResourceHolder > m_bundleHolderDict = new Dictionary< string, ResourceHolder >();

	// ダウンロード完了時のコールバック
	private System.Action< int > m_onCompleteDownload = null;

	public bool IsDownloadingBundle
	{
		get { return m_isDownloadingBundle; }
	}

	protected override void Initialize()
	{
	}

	/// <summary>
	/// 援護キャラの使うアセット名.
	/// </summary>
	public static List< string > GetAssetNames( ExAwakeSupporterData data )
	{
		var names = new List< string >();
		if ( data == null )
		{
			return names;
		}
		if ( data.exSkillData != null )
		{
			names.Add( data.exSkillData.cutInAssetName );
			names.Add( data.exSkillData.actionSkillAssetName );
		}
		names.Add( data.panelAssetName );
		names.Add( data.panelChangeEffectAssetName );
		names.Add( data.quizEffectAssetName );
		names.Add( data.imageAssetName );
		return names.Where( n => !string.IsNullOrEmpty( n ) ).Distinct().ToList();
	}

	/// <summary>
	/// バンドルのデータをダウンロードする.
	/// </summary>
	public void DownloadBundle( System.Action< int > onEnd )
	{
		var names = new List< string >();
		foreach ( var data in m_dataList )
		{
			names.AddRange( GetAssetNames( data ) );
		}
		names = names.Distinct().Where( n => !m_bundleHolderDict.ContainsKey( n ) ).ToList();

		if ( names.Count <= 0 )
		{
			_Callback( onEnd, DOWNLOAD_RESULT.SKIP );
			return;
		}
		if ( m_isDownloadingBundle )
		{
			_Callback( onEnd, DOWNLOAD_RESULT.FAILED );
			return;
		}

		ResourceManager resourceManager = EL_Singleton< ResourceManager >.GetInstance();
		if ( resourceManager == null || resourceManager.IsDownloadingAll )
		{
			_Callback( onEnd, DOWNLOAD_RESULT.FAILED );
			return;
		}

		var loadCommands = new List< LoadCommand >();
		foreach ( var name in names )
		{
			loadCommands.Add( new LoadCommand( name, 0, string.Empty ) );
		}

		m_onCompleteDownload = onEnd;
		m_isDownloadingBundle = true;
		resourceManager.Load( loadCommands, _OnCompleteDownloadBundle, null, null );
	}

	/// <summary>
	/// アセット名のリソース(なければ null).
	/// </summary>
	public ResourceHolder GetResourceHolder( string assetName )
	{
		if ( string.IsNullOrEmpty( assetName ) || m_bundleHolderDict == null )
		{
			return null;
		}
		ResourceHolder holder;
		if ( m_bundleHolderDict.TryGetValue( assetName, out holder ) )
		{
			return holder;
		}
		return null;
	}

	/// <summary>
	/// 援護キャラのアイコン画像(パネルに出す).
	/// </summary>
	public Texture2D GetImageResource( int exAwakeSupporterId )
	{
		foreach ( var data in m_dataList )
		{
			if ( data == null || data.Id != exAwakeSupporterId )
			{
				continue;
			}
			ResourceHolder holder = GetResourceHolder( data.imageAssetName );
			if ( holder != null )
			{
				return holder.Resource as Texture2D;
			}
		}
		return null;
	}

	/// <summary>
	/// リソースの開放.
	/// </summary>
	public void ReleaseAll()
	{
		if ( m_bundleHolderDict != null )
		{
			foreach ( ResourceHolder holder in m_bundleHolderDict.Values )
			{
				if ( holder != null ) holder.Dispose();
			}
			m_bundleHolderDict.Clear();
		}
		m_dataList.Clear();
	}

	private void _OnCompleteDownloadBundle( Dictionary< string, ResourceHolder > resourceHolderDict )
	{
		m_isDownloadingBundle = false;
		var onEnd = m_onCompleteDownload;
		m_onCompleteDownload = null;

		if ( resourceHolderDict == null || resourceHolderDict.Count <= 0 )
		{
			_Callback( onEnd, DOWNLOAD_RESULT.FAILED );
			return;
		}
		foreach ( var pair in resourceHolderDict )
		{
			m_bundleHolderDict[ pair.Key ] = pair.Value;
		}
		_Callback( onEnd, DOWNLOAD_RESULT.SUCCEEDED );
	}

	private void _Callback( System.Action< int > func, DOWNLOAD_RESULT result )
	{
		if ( func != null )
		{
			func( (int)result );
		}
	}
}
