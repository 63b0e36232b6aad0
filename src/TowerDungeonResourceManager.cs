/*
 * Loads a tower dungeon event's asset bundles, BGM and character voices in a fixed chain
 * (Download, OnCompleteDownloadBundle, RequestBGM, RequestVoice) and reports one result code to
 * the caller's callback. StartDownloadProcess must supply the event data first, since every step
 * reads it. Downloaded holders are kept by asset name, SearchBundleObject turns them into cached
 * instances, and ReleaseHolder and ClearBundleObjectList dispose of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TowerDungeonResourceManager : MonoBehaviour
{
	/// <summary>
	/// These result codes go to the completion callback. TowerDungeonManager treats only negative
	/// values as failure, so SKIP still proceeds.
	/// </summary>
	public const int DOWNLOAD_FAILED	= -1;
	public const int DOWNLOAD_SKIP		= 0;
	public const int DOWNLOAD_SUCCEEDED	= 1;

	private Dictionary<string, GameObject> m_bundleObjectList = new Dictionary<string, GameObject>();
	private Dictionary<string, ResourceHolder> m_bundleHolderList;
	private System.Action<int> m_onCompleteDownload;
	private ActScoreEventTop m_actEventTopData;
	/// <summary>
	/// True only between starting a bundle load and CallbackDownloadComplete. The path with no
	/// bundles never sets it.
	/// </summary>
	private bool m_isDownloading;

	//--------------------------
	// プロパティ.
	//--------------------------

	public bool IsDownloading
	{
		get
		{
			return m_isDownloading;
		}
	}

	//--------------------------
	// ダウンロード開始.
	//--------------------------
	/// <summary>
	/// Starts the download process.
	/// </summary>
	public void StartDownloadProcess(ActScoreEventTop data, System.Action<int> onEnd)
	{
		// Data and callback are stored because the later steps run from asynchronous callbacks.
		m_actEventTopData = data;

		m_onCompleteDownload = onEnd;

		Download();
	}

	private void Download()
	{
		List<LoadCommand> list = new List<LoadCommand>();
		
		string assetName;

		// Each asset is queued only if its name is non-empty. Its key is the same
		// MakeUIPartsString name that SearchBundleObject is later asked for.
		if (!string.IsNullOrEmpty(m_actEventTopData.towerdungeonData.charaEffect)) {
			assetName = Utils.MakeUIPartsString (m_actEventTopData.towerdungeonData.charaEffect);
			list.Add (new LoadCommand (assetName, m_actEventTopData.towerdungeonData.charaEffectVer, string.Empty));
		}
		
		if (!string.IsNullOrEmpty (m_actEventTopData.towerdungeonData.bgAst)) {
			assetName = Utils.MakeUIPartsString (m_actEventTopData.towerdungeonData.bgAst);
			list.Add (new LoadCommand (assetName, m_actEventTopData.towerdungeonData.bgAstVer, string.Empty));
		}
		
		if (!string.IsNullOrEmpty(m_actEventTopData.effectAssetName))
		{
			assetName = Utils.MakeUIPartsString(m_actEventTopData.effectAssetName);
			
			list.Add(new LoadCommand(assetName , m_actEventTopData.effectAssetVer, string.Empty));
		}
		
		// With nothing to download, the chain goes straight to BGM and voices and still ends in
		// DOWNLOAD_SUCCEEDED.
		if (list.Count == 0) 
		{
			RequestBGM();
			return;
		}
		
		ResourceManager resourceManager = EL_Singleton< ResourceManager >.GetInstance();
		
		// すでにDL中な場合は中断。
		if (resourceManager.IsDownloadingAll) 
		{
			// BGM and voices are not requested in the skip case.
			CallbackDownloadComplete(DOWNLOAD_SKIP);
			return;
		}
		
		m_isDownloading = true;
		resourceManager.Load(list, OnCompleteDownloadBundle, null, null);
	}

	private void OnCompleteDownloadBundle( Dictionary<string,ResourceHolder> resourceHolderList )
	{
		// A null or empty holder map counts as failure, and BGM and voices are skipped.
		if( resourceHolderList == null || resourceHolderList.Count <= 0 )
		{
			CallbackDownloadComplete(DOWNLOAD_FAILED);
			return;
		}

		m_bundleHolderList = resourceHolderList;

		RequestBGM();
	}

	// BGM
	private void RequestBGM()
	{
		// When the BGM params are valid, voices are requested only after PlayBgmWithParam calls
		// back.
		if( m_actEventTopData.towerdungeonData.BGMParam.IsValid() )
		{
			EL_Singleton<SoundManager>.I.PlayBgmWithParam( m_actEventTopData.towerdungeonData.BGMParam, () =>
			                                               {
				RequestVoice();
			} );
		}
		else
		{
			RequestVoice();
		}
		return;
	}

	// Voice
	private void RequestVoice()
	{
		List<AssetFileData> dataList = new List<AssetFileData>();
		// Only entries with a voice asset name are requested. The download result is ignored, and
		// DOWNLOAD_SUCCEEDED is reported either way.
		for( int i = 0, Max = m_actEventTopData.towerdungeonData.charaVoiceList.Count; i < Max; i++ )
		{
			if( !string.IsNullOrEmpty( m_actEventTopData.towerdungeonData.charaVoiceList[ i ].voiceAssetName ) )
			{
				dataList.Add( new AssetFileData( m_actEventTopData.towerdungeonData.charaVoiceList[ i ].voiceAssetName, 1 ) );
			}
		}
		
		if( dataList != null && dataList.Count > 0 )
		{
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(dataList,
			                                                              SoundManager.VOICE_GROUP.CharaTapVoice, 
			                                                              (result) =>
			                                                              {
				// コールバック
				CallbackDownloadComplete(DOWNLOAD_SUCCEEDED);
			}, false);
		}
		else
		{
			// コールバック
			CallbackDownloadComplete(DOWNLOAD_SUCCEEDED);
		}
	}
	
	/// <summary>
	/// Callbacks the download complete.
	/// </summary>
	/// <param name="state">State.</param>
	private void CallbackDownloadComplete(int state)
	{
		if( m_onCompleteDownload != null )
		{
			m_onCompleteDownload(state);
			// The callback is cleared after one call, so a later completion does not report again.
			m_onCompleteDownload = null;
		}
		m_isDownloading = false;
	}

	//--------------------------
	// ダウンロードしたアセットバンドルのオブジェクトを取得.
	//--------------------------
	public GameObject SearchBundleObject(string assetName)
	{
		// キャッシュ上にあるか
		if (m_bundleObjectList != null && m_bundleObjectList.ContainsKey(assetName))
		{
			// Repeated lookups for a name return this same instance instead of a new one.
			return m_bundleObjectList[assetName];
		}
		
		// 格納したHolderリストに対象があるか検索
		if (m_bundleHolderList == null || !m_bundleHolderList.ContainsKey (assetName)) 
		{
			// 格納していないassetNameの場合は検索を抜ける
			return null;
		}
		
		// Holderからリソース抽出しインスタンス化
		Object holderResource = m_bundleHolderList [assetName].Resource;
		if (holderResource == null) 
		{
			// リソースが存在しない場合抜ける
			return null;
		}
		
		GameObject instanceObj = (GameObject)Instantiate (holderResource);
		if (instanceObj == null) 
		{
			// 生成に失敗した場合は抜ける
			return null;
		}
		
		// Cached so that the next search returns this object; ClearBundleObjectList destroys it.
		m_bundleObjectList[assetName] = instanceObj;
		return instanceObj;
	}
	//--------------------------

	public void ClearBundleObjectList()
	{
		// 生成したオブジェクトをすべて削除
		if( m_bundleObjectList != null )
		{
			// Each non-null instance is destroyed before the map is emptied.
			foreach( string key in m_bundleObjectList.Keys )
			{
				if( m_bundleObjectList[ key ] != null )
				{
					Destroy( m_bundleObjectList[ key ] );
				}
			}
			m_bundleObjectList.Clear();
		}
	}

	//--------------------------
	// ResourceHolderークリア.
	//--------------------------
	public void ReleaseHolder()
	{
		if( m_bundleHolderList != null )
		{
			foreach( KeyValuePair<string, ResourceHolder> item in m_bundleHolderList )
			{
				if( item.Value != null )
				{
					item.Value.Dispose();
				}
			}
			// Once this is null, SearchBundleObject returns null for uncached names until a new
			// download stores holders.
			m_bundleHolderList = null;
		}
	}
}
