/*
 * Loads an event portal map asset through the ResourceManager singleton, instantiates it, and
 * keeps handles to its camera and to up to three extra effect objects for later control.
 * RequestInitialize checks its arguments and queues a load under the asset name with an "epm_"
 * prefix. OnCompleteDownloadAsset looks up that same key, keeps the holder, instantiates the
 * prefab and reports RESULT_SUCCEEDED or RESULT_FAILED through the stored callback.
 * PrepareHierarchy then moves every node to the 3DUI layer and caches nodes by their exact names.
 * DeleteThis releases the holder, the spawned model and this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventPortalMapController : CustomBehaviour {
	#region const members
	/// <summary>
	/// Codes passed to the init callback; the manager checks for the failure value as a literal -1.
	/// </summary>
	public const int RESULT_FAILED = -1;
	public const int RESULT_SUCCEEDED = 0;
	#endregion const members

	#region private members
	/// <summary>
	/// Kept so the completion handler can rebuild the same lookup key that was used when the load
	/// was queued.
	/// </summary>
	string m_modelAssetName = string.Empty;
	Animation m_cameraAnim;
	GameObject m_cameraObject;

	System.Action< int > m_onCompleteInitialize;

	ResourceHolder m_resourceHolderMap;

	GameObject m_modelObject;

	/// <summary>
	/// Slots 0 to 2 are filled from nodes named EX_EFFECT_01 to EX_EFFECT_03; a slot stays null
	/// when the model has no node with that name.
	/// </summary>
	GameObject[] m_extendEffect = new GameObject[3];
	#endregion private members

	#region functions
	/// <summary>
	/// Deletes the this.
	/// </summary>
	public void DeleteThis()
	{
		// Disposes the loaded holder, then destroys the spawned model instance, then destroys this
		// controller's own object.
		if( m_resourceHolderMap != null )
		{
			m_resourceHolderMap.Dispose();
			m_resourceHolderMap = null;
		}

		if( m_modelObject != null )
		{
			Destroy( m_modelObject );
			m_modelObject = null;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Requests the initialize.
	/// </summary>
	/// <param name="modelAssetName">Model asset name.</param>
	/// <param name="onCompleteInitialize">On complete initialize.</param>
	public void RequestInitialize( string modelAssetName, int modelAssetVersionID, System.Action< int > onCompleteInitialize )
	{
		m_modelAssetName = modelAssetName;
		m_onCompleteInitialize = onCompleteInitialize;

		// If any argument is invalid, the method reports RESULT_FAILED at once when a callback
		// exists. With a null callback it just returns and nothing is loaded.
		if( string.IsNullOrEmpty( modelAssetName ) ||
		    modelAssetVersionID <= 0 ||
		   	onCompleteInitialize == null )
		{
			if( onCompleteInitialize != null )
			{
				onCompleteInitialize( EventPortalMapController.RESULT_FAILED );
			}

			return;
		}

		try
		{
			// Must match the key read back in OnCompleteDownloadAsset; for example, "abc" becomes
			// "epm_abc".
			string unityName = "epm_" + modelAssetName;
			List< LoadCommand > commands = new List< LoadCommand >();
			commands.Add( new LoadCommand( unityName, modelAssetVersionID, string.Empty ) );

			ResourceManager rm = EL_Singleton< ResourceManager >.GetInstance();
			// The loader calls OnCompleteDownloadAsset later. An exception thrown while queuing
			// the load is turned into a RESULT_FAILED callback.
			rm.Load( commands, OnCompleteDownloadAsset, null, null );
		}
		catch(Exception)
		{
			if( onCompleteInitialize != null )
			{
				onCompleteInitialize( EventPortalMapController.RESULT_FAILED );
			}
		}
	}

	/// <summary>
	/// Raises the complete download asset event.
	/// </summary>
	/// <param name="loadedResourceList">Loaded resource list.</param>
	private void OnCompleteDownloadAsset( Dictionary< string, ResourceHolder > loadedResourceList )
	{
		string unityName = "epm_" + m_modelAssetName;
		// An empty result or a missing key throws into the catch, which reports RESULT_FAILED. Any
		// exception raised during instantiation ends up there as well.
		try {
			//! 取得するリソースが空の場合は例外
			if (loadedResourceList == null || loadedResourceList.Count <= 0) {
				throw new Exception ("Failed to download EventPortalMap data!!");
			}
			//data check
			//! 名前が不正な場合は例外
			if (loadedResourceList.ContainsKey (unityName)==false) {
				throw (new Exception ("invalid data " + unityName));
			}

			//! 取得したデータからモデル生成開始
			m_resourceHolderMap = loadedResourceList [unityName];
			InstantiateModel (m_resourceHolderMap.Resource);

			//! 完了処理
			if (m_onCompleteInitialize != null) {
				m_onCompleteInitialize (EventPortalMapController.RESULT_SUCCEEDED);
			}
		} catch (Exception) {
			//失敗
			if (m_onCompleteInitialize != null) {
				m_onCompleteInitialize (EventPortalMapController.RESULT_FAILED);
			}
		}
	}

	private void InstantiateModel(UnityEngine.Object prefabObject )
	{
		//!　イベントマップを生成
		m_modelObject = (GameObject
		)Instantiate( prefabObject );
		GameObject model = m_modelObject;

		//! 諸々の初期化
		PrepareHierarchy(model);
	}

	private void PrepareHierarchy( GameObject rootObject ) {
		// Passing true also returns inactive children, so effect nodes that are switched off in
		// the prefab are still found. The root itself is included.
		Transform[] transforms = rootObject.GetComponentsInChildren<Transform>(true);
		if( transforms == null ) {
			return;
		}

		int layer = LayerMask.NameToLayer( "3DUI" );

		foreach( Transform t in transforms ) {
			// Every node, the root included, is moved to the 3DUI layer before its name is
			// checked.
			t.gameObject.layer = layer;
			switch( t.name ) {
			case "CAMERA":
				{
					GameObject camObj = t.gameObject;
					m_cameraAnim = camObj.GetComponent<Animation>();
					// The camera animation starts as soon as the CAMERA node is found. A later
					// node with the same name would overwrite these references.
					PlayCameraAnimation();
					m_cameraObject = t.gameObject;
				}
				break;
			case "EX_EFFECT_01":
				{
					// Each effect is hidden until PlayExtendEffect is called with its index.
					m_extendEffect[0] = t.gameObject;
					if (m_extendEffect[0] != null) {
						m_extendEffect[0].SetActive(false);
					}
				}
				break;
			case "EX_EFFECT_02":
				{
					m_extendEffect[1] = t.gameObject;
					if (m_extendEffect[1] != null) {
						m_extendEffect[1].SetActive(false);
					}
				}
				break;
			case "EX_EFFECT_03":
				{
					m_extendEffect[2] = t.gameObject;
					if (m_extendEffect[2] != null) {
						m_extendEffect[2].SetActive(false);
					}
				}
				break;
			}
		}
	}

	private void PlayCameraAnimation() {
		if( m_cameraAnim != null ) {
			m_cameraAnim.Play ();
		}
	}

	/// <summary>
	/// カメラを指定回転度（quat）で回転する
	/// </summary>
	public void RotateCamera( Quaternion quat ) {
		// Depends on PrepareHierarchy having found a CAMERA node. The given rotation replaces the
		// current local rotation rather than adding to it.
		m_cameraObject.transform.localRotation = quat;
	}

	/// <summary>
	/// エクステンドの効果で生成されたオブジェクトを再生
	/// </summary>
	/// <param name="index">エクステンド生成オブジェクトの番号</param>
	public void PlayExtendEffect( int index ) {
		//! 防衛コード
		if( m_extendEffect == null || index < 0 || m_extendEffect.Length <= index ) {
			return;
		}

		//! 防衛コード
		if( m_extendEffect[index] == null ) {
			return;
		}

		//! エフェクト表示し、画像を再生する
		m_extendEffect[index].SetActive( true );
		// Indexes outside 0 to 2, and slots whose node was missing from the model, return early;
		// for example, index 3 does nothing. Otherwise the slot is activated and then all of its
		// animations are played.
		Utils.AnimationPlayAll( m_extendEffect[index], true, null );
	}
	#endregion functions
}
