/*
 * Downloads a world map model bundle, instantiates it and starts its camera animation.
 * RequestInitialize validates input and asks ResourceManager to load the bundle named "pvnom_"
 * plus the model name. OnCompleteDownloadAsset picks that bundle from the results, instantiates it
 * and reports RESULT_SUCCEEDED or RESULT_FAILED through the stored callback. PrepareHierarchy puts
 * every node on the 3DUI layer and plays the Animation on any node named CAMERA.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PvnOlyWorldMapManager : CustomBehaviour
{
	// public constant 
	public const int RESULT_FAILED = -1;
	public const int RESULT_SUCCEEDED = 0;
	
	// members
	private Animation m_cameraAnim;
	
	private System.Action<int> m_onCompleteInitialize;
	
	private string m_modelAssetName = string.Empty;
	
	private ResourceHolder m_resourceHolderMap;
	
	private GameObject m_modelObject;
	
	// callback methods
	private void Start()
	{
		
	}
	
	public void DeleteThis()
	{
		// Fields are nulled after release so a second call skips them.
		if( m_resourceHolderMap != null )
		{
			m_resourceHolderMap.Dispose();
			m_resourceHolderMap = null;
		}
		
		if( m_modelObject != null )
		{
			GameObject.Destroy( m_modelObject );
			m_modelObject = null;
		}
		
		GameObject.Destroy( gameObject );
	}
	
	public void RequestInitialize( string modelAssetName, int modelAssetVersionID, System.Action<int> onCompleteInitialize )
	{
		// An empty name, a version of zero or below, or a missing callback fails at once, and the
		// callback is only invoked if present.
		if( string.IsNullOrEmpty( modelAssetName ) == true
			|| modelAssetVersionID <= 0
			|| onCompleteInitialize == null )
		{
			if( onCompleteInitialize != null ) onCompleteInitialize( RESULT_FAILED );
			return;
		}
		
		// Kept so the completion handler can rebuild the same key, e.g. "forest" gives
		// "pvnom_forest".
		m_modelAssetName = modelAssetName;
		
		m_onCompleteInitialize = onCompleteInitialize;
		
		try
		{
			string worldMapBundleID = "pvnom_" + modelAssetName;
			
			List<LoadCommand> loadCommandList = new List<LoadCommand>();
			// load world map
			loadCommandList.Add( new LoadCommand( worldMapBundleID, modelAssetVersionID, string.Empty ) );
			
			// execute download
			ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
			resourceManager.Load( loadCommandList, OnCompleteDownloadAsset, null, null );
		}
		catch (Exception)
		{
			// Errors while queuing the load are reported immediately, before any download runs.
			if( onCompleteInitialize != null ) onCompleteInitialize( RESULT_FAILED );
		}
	}
	
	// download resource complete
	private void OnCompleteDownloadAsset( Dictionary<string, ResourceHolder> loadedResourceList )
	{
		string worldMapBundleID = "pvnom_" + m_modelAssetName;
		
		try
		{
			// Each failure is thrown into the catch below, so the callback receives RESULT_FAILED
			// exactly once.
			if( loadedResourceList == null
				|| loadedResourceList.Count <= 0 )
			{
				throw new Exception( "Failed to download PvnWorldMap data!!" );
			}
			
			if( !loadedResourceList.ContainsKey( worldMapBundleID ) )
			{
				throw new Exception( "invalid data " + worldMapBundleID );
			}
			
			m_resourceHolderMap = loadedResourceList[ worldMapBundleID ];
			InstantiateModel( m_resourceHolderMap.Resource );
			
			if( m_onCompleteInitialize != null )
			{
				m_onCompleteInitialize( RESULT_SUCCEEDED );
			}
		}
		catch (Exception)
		{
			if( m_onCompleteInitialize != null ) m_onCompleteInitialize( RESULT_FAILED );
		}
	}
	
	// instantiate model
	private void InstantiateModel( UnityEngine.Object prefabObject )
	{
		m_modelObject = GameObject.Instantiate( prefabObject ) as GameObject;
		// Removes Unity's "(Clone)" suffix so the instance keeps the prefab's name.
		m_modelObject.name = m_modelObject.name.Replace( "(Clone)", string.Empty );
		
		PrepareHierarchy(m_modelObject);
	}
	
	public void PrepareHierarchy(GameObject rootObject)
	{
		Transform[] transforms = rootObject.GetComponentsInChildren<Transform>();
		if (transforms == null)
		{
			return;
		}
		
		int camLayer = LayerMask.NameToLayer("3DUI");
		foreach (Transform item in transforms)
		{
			item.gameObject.layer = camLayer;
			
			GameObject targetGameObject;
			switch (item.name)
			{
				
				// Each CAMERA node overwrites m_cameraAnim and is played, so only the last one
				// found stays referenced.
				case "CAMERA":
				{
					targetGameObject = item.gameObject;
					m_cameraAnim = targetGameObject.GetComponent<Animation>();
					PlayCameraAnimation();
				}
				continue;
				
			}
		}
	}
	
	private void PlayCameraAnimation()
	{
		if( m_cameraAnim != null )
		{
			m_cameraAnim.Play();
		}
	}
	
}
