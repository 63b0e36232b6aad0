/*
 * Holds one counted reference to a ResourceElement: the element constructor calls Retain, and
 * Dispose, or the finalizer if Dispose was never called, calls Release at most once. The
 * parameterless constructor holds nothing, so Dispose only marks it disposed.
 */
using UnityEngine;

public class ResourceHolder : System.IDisposable
{
    public ResourceHolder() { }

	public ResourceHolder( ResourceElement resource )
	{
		m_managedResource = resource;
		m_managedResource.Retain ();
        m_isDisposed = false;
	}

    private ResourceElement m_managedResource;

    private bool m_isDisposed = false;
    public bool IsDisposed { get { return m_isDisposed; } }

    ~ResourceHolder()
    {
        Dispose();
    }

    public void Dispose()
    {
        if (!IsDisposed && m_managedResource != null)
        {
            m_managedResource.Release();
            m_managedResource = null;
        }
        m_isDisposed = true;
    }

    /// <summary>
    /// Forwards to the held element without a null check, so the holder must hold an element and
    /// not yet be disposed.
    /// </summary>
    public Object Load( string targetPath )
    {
        return m_managedResource.Load( targetPath );
    }


    /// <summary>
    /// Unloads the shared element for every holder, whatever its reference count.
    /// </summary>
    public void Unload()
    {
        m_managedResource.Unload();
    }

    //
    // Public Member.
    //
	public UnityEngine.Object Resource
	{
		get 
		{
			if( m_managedResource == null )
				return null;
			return m_managedResource.GetMainAsset(); 
		}
	}

	public UnityEngine.Object LocalResource
	{
		get 
		{
			return m_managedResource.GetLocalAsset(); 
		}
	}

	public UnityEngine.Object GetAssetByName( string targetPath )
	{
		return m_managedResource.GetAssetByName( targetPath );
	}

	public bool IsContains( string targetPath )
	{
		return m_managedResource.IsContainAsset ( targetPath );
	}
}
