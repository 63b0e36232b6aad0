/*
 * Fetches a list of atlas version records from the network and downloads each named atlas bundle
 * through ResourceManager. It then invokes the stored completion callback, and shows a retry
 * dialog on any negative result. Later, AtlasReplace swaps a material's main texture for the
 * texture of the same name read from the cached bundle file, caching it per material name with a
 * reference count. OnReplacedObjectDestory lowers those counts, and
 * DestroyAtlasTextureHavingNoReferenceCount drops every entry whose count is zero or below. Until
 * the version data has arrived, m_atlasBundleDataList is null and AtlasReplace matches nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// exSprite等で用いるResouces内のAtlasを、AssetFileに上げて管理するためのクラス
// 使いかたは、Resourcesフォルダ以下にあるAtlasを使うexSprite等のコンポーネントをが着いているGameObjectに、AtlasBundleReplacerをアタッチする

public class AtlasBundleManager : EL_Singleton<AtlasBundleManager>
{
	/// <summary>
	/// Result codes for OnCompleteProcess: a negative value opens the retry dialog, and zero or a
	/// positive value fires the completion callback.
	/// </summary>
	public const int FAILD_DOWNLOAD_ATLAS = -1;
	public const int NOT_NEED_DOWNLOAD_ATLAS = 0;
	public const int ATLAS_DOWNLOAD_SUCCESS = 1;
	
	public delegate void OnAtlasVersionDataCompleteDelegate();
	/// <summary>
	/// Only one callback is held, so a later RequestAtlasVersionData call replaces an earlier one.
	/// </summary>
	private OnAtlasVersionDataCompleteDelegate m_onAtlasVersionDataCompleteDelegate = null;

	/// <summary>
	/// This many trailing characters are cut from atlasName before it is compared with a material
	/// name, so every non-empty atlasName must be at least this long or Substring throws.
	/// </summary>
	private const int ATLAS_BUNDLENAME_HASH_LENGTH = 33;

	private List<AtlasVersionData> m_atlasBundleDataList = null;
	private Dictionary<string,AtlasInfo> m_atlasInfoDict = null;

	protected override void Initialize(){
		m_atlasInfoDict = new Dictionary<string, AtlasInfo>();
	}

	public void RequestAtlasVersionData(OnAtlasVersionDataCompleteDelegate handle = null)
	{
		m_onAtlasVersionDataCompleteDelegate = handle;
		NetworkRequestManager.GetInstance ().requestAtlasVersionData (RecieveAtlasVersionData);
	}

	void RecieveAtlasVersionData(int result, List<AtlasVersionData> _dataList)
	{
		if (result < 0) {
			// The retry sends the same request again and keeps the callback already stored.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, delegate(int _result){
				NetworkRequestManager.GetInstance ().requestAtlasVersionData (RecieveAtlasVersionData);
			});
			return;
		}

		// A null or empty list is stored as is, so IsAtlasReplaceMaterial then returns false for
		// every material.
		m_atlasBundleDataList = _dataList;

		if (m_atlasBundleDataList != null && m_atlasBundleDataList.Count > 0) {
			AtlasBundleDownloadProcess ();
		} else {
			OnCompleteProcess (NOT_NEED_DOWNLOAD_ATLAS);	// NOT_NEED_DOWNLOAD_ATLAS
		}
	}

	void AtlasBundleDownloadProcess()
	{
		if (m_atlasBundleDataList == null || m_atlasBundleDataList.Count <= 0) {
			OnCompleteProcess (NOT_NEED_DOWNLOAD_ATLAS);
			return;
		}

		// ダウンロード
		List<LoadCommand> list = new List<LoadCommand>();
		for (int i = 0; i < m_atlasBundleDataList.Count; ++i) {
            if (string.IsNullOrEmpty(m_atlasBundleDataList[i].atlasName))
            {
                continue;
            }

			// The "atls_" prefix is the same one GetAtlasBundleTextureName adds, so this download
			// and the later cache lookup use the same key.
			LoadCommand lc = new LoadCommand(
				"atls_" + m_atlasBundleDataList[i].atlasName
				, m_atlasBundleDataList[i].atlasBundleVersion,
			    string.Empty
			);

			list.Add(lc);
		}
		if (list != null && list.Count > 0) {
			ResourceManager resourceMgr = ResourceManager.GetInstance();
			resourceMgr.Load(list, new ResourceManager.DelegateComplete (OnCompleteDownloadPrecess), null, null);
		} else {
			OnCompleteProcess (NOT_NEED_DOWNLOAD_ATLAS);
		}
	}

	void OnCompleteDownloadPrecess(Dictionary<string, ResourceHolder> loadedResourceList)
	{
		if (loadedResourceList == null || loadedResourceList.Count <= 0) {
			OnCompleteProcess (FAILD_DOWNLOAD_ATLAS);
			return;
		}
		// ロードできたらすぐにDispose
		foreach (var key in loadedResourceList)
		{
			// The holders are not kept, because AtlasReplace later opens the bundle from the file
			// at CreateCachePath.
			key.Value.Dispose();
		}
		OnCompleteProcess (ATLAS_DOWNLOAD_SUCCESS);
	}

	void OnCompleteProcess(int result)
	{
		if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, delegate(int _result){
				// On failure the retry runs the download for the whole list again.
				AtlasBundleDownloadProcess();
			});
		} else {
			if(m_onAtlasVersionDataCompleteDelegate != null)
			{
				m_onAtlasVersionDataCompleteDelegate.Invoke();
			}
		}
	}

	/// <summary>
	/// Returns true when an entry for mat.name already exists, or when any record's atlasName,
	/// minus its trailing part, equals mat.name.
	/// </summary>
	private bool IsAtlasReplaceMaterial(Material mat)
	{
		if (m_atlasBundleDataList == null) {
			return false;
		}

		// すでにアトラスを読み込み済みの場合はtrue
		if(m_atlasInfoDict.ContainsKey(mat.name) == true)
		{
			return true;
		}
		
		for (int i = 0; i < m_atlasBundleDataList.Count; ++i) {
			if (m_atlasBundleDataList [i] == null) {
				continue;
			}
			
			string atlasName = m_atlasBundleDataList [i].atlasName;
			if (string.IsNullOrEmpty(atlasName)) {
				continue;
			}
			
			if (atlasName.Substring (0, atlasName.Length - ATLAS_BUNDLENAME_HASH_LENGTH) == mat.name) {
				return true;
			}
		}

		return false;
	}
	
	public bool AtlasReplace(Material mat)
	{
		if(IsAtlasReplaceMaterial(mat) == false)
		{
			return false;
		}
		
		if(m_atlasInfoDict.ContainsKey(mat.name) == true)
		{
			// A texture that is already cached is reused, and SetTexture adds one more reference.
			SetTexture (mat);
			
			return true;
		}

		ResourceManager resourceMgr = ResourceManager.GetInstance ();
		if (resourceMgr == null) {
			return false;
		}

		string key = GetAtlasBundleTextureName(mat.name);
		string path = resourceMgr.CreateCachePath (key);
		
		AssetBundle bundle = AssetBundle.CreateFromFile (path);
		if (bundle == null) {
			return false;
		}
		
		// The texture asset inside the bundle is looked up by the material's name.
		Texture2D tex = bundle.Load (mat.name, typeof(Texture2D)) as Texture2D;
		
		AtlasInfo ai = new AtlasInfo();
		ai.atlasTexture = tex;
		ai.referedMaterial = mat;
		// The entry must exist before SetTexture, which indexes the dictionary by mat.name; the
		// new entry's count starts at 0 and becomes 1 there.
		m_atlasInfoDict.Add(mat.name, ai);
		//unload(true)だと、Atlasの利用場所を移動した途端に他のAtlasと同じものを参照してしまい、バグることがある。
		bundle.Unload (false);
		
		SetTexture (mat);
		
		return true;
	}

	public void OnReplacedObjectDestory(List<string> destoryMaterialNameList)
	{
		// Names without an entry are skipped, and nothing is freed here; freeing waits for
		// DestroyAtlasTextureHavingNoReferenceCount.
		for (int i = 0; i < destoryMaterialNameList.Count; ++i) {
			string key = destoryMaterialNameList[i];
			if (string.IsNullOrEmpty(key)) {
				continue;
			}

			if(m_atlasInfoDict.ContainsKey(key))
			{
				m_atlasInfoDict[key].referenceCount--;
			}
		}
	}

	public void DestroyAtlasTextureHavingNoReferenceCount()
	{
		// Keys are collected first and removed in a second loop, because removing from a
		// Dictionary during foreach throws InvalidOperationException.
		List<string> destroyAtlasBundleNameList = new List<string>();

		foreach (var pair in m_atlasInfoDict) {
			AtlasInfo ai = pair.Value;
			if(ai == null)
			{
				continue;
			}

			if(ai.referenceCount <= 0)
			{
				destroyAtlasBundleNameList.Add(pair.Key);
			}
		}

		for (int i = 0; i < destroyAtlasBundleNameList.Count; ++i) {
			if(string.IsNullOrEmpty(destroyAtlasBundleNameList[i]))
			{
				continue;
			}

			if(m_atlasInfoDict[destroyAtlasBundleNameList[i]] == null)
			{
				continue;
			}

			// Only the references are cleared: the material loses its main texture, and the entry
			// forgets the texture.
			m_atlasInfoDict[destroyAtlasBundleNameList[i]].referedMaterial.mainTexture = null;
			m_atlasInfoDict[destroyAtlasBundleNameList[i]].atlasTexture = null;
			m_atlasInfoDict.Remove(destroyAtlasBundleNameList[i]);
		}
	}

	/// <summary>
	/// Returns "atls_" plus the full atlasName of the first matching record, or null when none
	/// matches.
	/// </summary>
	private string GetAtlasBundleTextureName(string atlasName)
	{
		if (m_atlasBundleDataList == null || m_atlasBundleDataList.Count <= 0) {
			return null;
		}

		for (int i = 0; i < m_atlasBundleDataList.Count; ++i) {
			var dat = m_atlasBundleDataList [i];
			if(dat == null || string.IsNullOrEmpty(dat.atlasName))
			{
				continue;
			}

			if(dat.atlasName.Substring (0, dat.atlasName.Length - ATLAS_BUNDLENAME_HASH_LENGTH) == atlasName)
			{
				return "atls_" + dat.atlasName;
			}
		}
		return null;
	}
	
	// テクスチャをセット
	void SetTexture(Material mat)
	{
		// Throws KeyNotFoundException if there is no entry for mat.name; both callers ensure the
		// entry exists first.
		mat.mainTexture = m_atlasInfoDict[mat.name].atlasTexture;
		m_atlasInfoDict[mat.name].referenceCount++;
	}

	private class AtlasInfo{
		public int referenceCount;
		public Texture2D atlasTexture;
		public Material referedMaterial;
		public int version;
	}
}
