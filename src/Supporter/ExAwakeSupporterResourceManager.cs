using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EX覚醒の援護キャラ(ExAwakeSupporter)の演出リソースを管理するクラス.
/// カットイン・スキル演出・パネル・パネルチェンジ演出・問題演出・アイコン画像.
/// </summary>
public class ExAwakeSupporterResourceManager : EL_Singleton< ExAwakeSupporterResourceManager >
{
	// データリスト
	private List< ExAwakeSupporterData > m_dataList = new List< ExAwakeSupporterData >();

	// アセット名 → リソース
	private Dictionary< string, ResourceHolder > m_bundleHolderDict = new Dictionary< string, ResourceHolder >();

	protected override void Initialize()
	{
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
}
