/*
 * Wraps either a loose Unity object or an asset bundle, together with a reference count and a
 * version number. Callers Retain and Release it, check IsZero, and call Unload to destroy the
 * loose object and unload the bundle. Lookups by path go through the bundle, while GetMainAsset
 * falls back to the loose object.
 */
using UnityEngine;

public class ResourceElement
{
	public ResourceElement ()
	{
		m_assetBundle = null;
		m_resource = null;
        m_refCounter = 0;
        m_version = 0;
	}

	//
	// Public Function.
	//
	public void SetResource ( Object resource )
	{
		m_resource = resource;
	}

	public void SetResource ( AssetBundle assetBundle )
	{
		m_assetBundle = assetBundle;
		AdjustAssetBundleShader ();
	}

	public int Version {
		get { return m_version; }
		set { m_version = value; }
	}

	/// <summary>
	/// The count never goes below zero, so extra Release calls are ignored.
	/// </summary>
	public void Release ()
	{
		if ( m_refCounter > 0 )
			--m_refCounter;
	}

	public void Retain ()
	{
        ++m_refCounter; 
	}

    public int GetRefCounter()
    {
        return m_refCounter;
    }

    public bool IsZero
    {
        get { return m_refCounter <= 0; }
    }

	public void Unload ()
	{
        if (m_resource != null) {
			Object.Destroy(m_resource);
			m_resource = null;
		}

		if (m_assetBundle != null)
		{
			// Release AssetBundle.
			m_assetBundle.Unload(  false );
			m_assetBundle = null;
		}
	}

	public Object GetLocalAsset ()
	{
		return m_resource;
	}

	/// <summary>
	/// When both a bundle and a loose object are set, the bundle's main asset wins.
	/// </summary>
	public Object GetMainAsset ()
	{
		if ( m_assetBundle != null )
		{
			return m_assetBundle.mainAsset;
		}
		return m_resource;
	}

	public Object GetAssetByName ( string targetPath )
	{
		if ( IsContainAsset ( targetPath ) == false )
			return null;

		return m_assetBundle.Load ( targetPath );
	}

	/// <summary>
	/// Unlike GetAssetByName, this skips the Contains check and hands the path straight to the
	/// bundle.
	/// </summary>
	public Object Load ( string targetPath )
	{
		if ( m_assetBundle == null )
			return null;

		return m_assetBundle.Load ( targetPath );
	}

	public bool IsContainAsset ( string targetPath )
	{
		if ( string.IsNullOrEmpty ( targetPath ) )
			return false;

		if ( m_assetBundle == null )
			return false;

		if ( m_assetBundle.Contains ( targetPath ) )
			return true;

		return false;
	}

	//
	// Private Function.
	//
	void AdjustAssetBundleShader ()
	{
		if ( m_assetBundle == null )
			return;
		
		// Each material in the bundle gets its shader replaced by the one Shader.Find returns for
		// the same name; when Find returns null the bundle's shader stays.
		Object[] objs  = m_assetBundle.LoadAll (typeof(Material));
		
		foreach (var obj in objs) {
			Material targetMat = (Material)obj;
			string shaderName = targetMat.shader.name;
			Shader targetShader = Shader.Find (shaderName);
			
			if (targetShader != null)
				targetMat.shader = targetShader;

		}
	}

	//
	// Private Member.
	//
	Object		m_resource;
	int 		m_refCounter;
	int 		m_version;
	AssetBundle m_assetBundle;
}
