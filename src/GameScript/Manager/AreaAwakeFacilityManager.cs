/*
 * Loads everything an area's facility-unlock event needs, as a chain of asynchronous steps.
 * Facility info is fetched and stored in GameManager, then the scene asset bundle is loaded if not
 * already held, then voices are downloaded, then uncached logo images are downloaded. Each step
 * calls the next from its completion callback, and the chain ends by calling the callback saved in
 * m_onCompleteDownloadResources with SUCCESS or FAILED. A network error opens a retry-or-quit
 * dialog: retry reruns only the failed step, and quit switches to the FATAL scene. Separate public
 * methods send an improve request, fetch its result voice, read the cached assets and release
 * them.
 */
using UnityEngine;
using System.Collections.Generic;


public class AreaAwakeFacilityManager : MonoBehaviour
{
	/// <summary>
	/// Values passed as int to the completion callback; only these two values are sent, so a caller
	/// can test the sign.
	/// </summary>
	public enum DOWNLOAD_RESULT
	{
		FAILED		= -1,
		SUCCESS		= 1,
	}

	/// <summary>
	/// Held across every step of the load chain and the retry dialogs, because only the final step
	/// knows the overall result.
	/// </summary>
	private System.Action<int>							m_onCompleteDownloadResources		= null;
	private System.Action<int>							m_onCompleteReloadFacilityInfo		= null;

	/// <summary>
	/// Holds the result of one bundle load; its keys carry the "uip_" prefix, e.g. asset name "abc"
	/// is stored under "uip_abc".
	/// </summary>
	private Dictionary<string, ResourceHolder>			m_facilityAssetDictinary			= null;					/// シーン用 アセットバンドル.
	/// <summary>
	/// Cache keyed by the raw logoImgPath rather than the full URL path, so logos stay cached
	/// across repeated RequestFacilityInfo calls.
	/// </summary>
	private Dictionary<string, Texture2D>				m_facilityLogoDictionary			= null;					/// 設備テクスチャ.

	/// <summary>
	/// Logo paths from the latest request, in the order sent; OnCompleteDownloadLogoImage pairs
	/// them with returned textures by index.
	/// </summary>
	private List<string>								m_requestFacilityLogoImageList		= null;

	/////////////////////////////////////////////////////////////////////
	/// Event Request
	/////////////////////////////////////////////////////////////////////
	public void RequestFacilityInfo( int areaID, System.Action<int> onComplete )
	{
		// A second call made before the chain finishes replaces this callback, so only the latest
		// caller is notified.
		m_onCompleteDownloadResources = onComplete;

		// 次の進む地点の解放条件情報を取得し、
		NetworkRequestManager.GetInstance().requestAreaAwakeFacilityInfo( areaID, OnCompleteRequestFacilityInfo );
	}


	/////////////////////////////////////////////////////////////////////
	/// Callback
	/////////////////////////////////////////////////////////////////////

	/// CC: エリア突破設備情報の取得完了
	private void OnCompleteRequestFacilityInfo( int result, AreaAwakeFacilityEventData data )
	{
		if( result < 0 ) 
		{
			// ネットワークエラーダイアログ
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_OR_QUIT, result, (int ret) => {
				if( ret == DialogManager.RESULT_YES ) {
					// On retry the area is read again from GameManager rather than reusing the
					// failed areaID; with no current area, the game goes to FATAL.
					AreaData areaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
					if( areaData != null ) {
						RequestFacilityInfo( areaData.id, m_onCompleteDownloadResources );
					}
					else {
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}
				}
				else {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				}
			});
		}
		else {
			if( data != null )
			{
				EL_Singleton<GameManager>.GetInstance().SetAreaAwakeFacilityEventData( data );

				// The bundle load is skipped when the asset name is empty or the "uip_"-prefixed
				// key is already held, and the chain goes straight to voices.
				if( !string.IsNullOrEmpty( data.facilityAssetName ) && ( m_facilityAssetDictinary == null || m_facilityAssetDictinary.ContainsKey( "uip_" + data.facilityAssetName ) == false ) )
				{
					LoadCommand command		= new LoadCommand( "uip_" + data.facilityAssetName, data.facilityAssetVer );

					List<LoadCommand> commandList = new List<LoadCommand>();
					commandList.Add( command );

					// Load takes a list, but only this one command is queued, so a non-empty
					// result dictionary is enough to count as success.
					EL_Singleton<ResourceManager>.GetInstance().Load( commandList, OnCompleteDownloadFacilityAsset );
				}
				else
				{
					RequestFacilityVoice();
				}
			}
			else
			{
				// Null data with a non-negative result is reported as FAILED without a dialog, so
				// no retry is offered.
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources( (int)DOWNLOAD_RESULT.FAILED );
				}
			}
		}
	}

	/// CC: 設備アセットのダウンロード完了
	private void OnCompleteDownloadFacilityAsset( Dictionary<string, ResourceHolder> loadedResourceDictionary )
	{
		// A null or empty result is reported as FAILED, and the previously held bundle dictionary
		// is kept.
		if( loadedResourceDictionary == null || loadedResourceDictionary.Count <= 0 )
		{
			if( m_onCompleteDownloadResources != null )
			{
				m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.FAILED );
			}
		}
		else {
			// The old dictionary is disposed before the new one replaces it, so only one bundle's
			// resources are held at a time.
			if( m_facilityAssetDictinary != null ) 
			{
				ResourceManager.DisposeResourceHolder( ref m_facilityAssetDictinary );
			}
			m_facilityAssetDictinary = loadedResourceDictionary;

			RequestFacilityVoice();
		}
	}

	/// CC: ボイス要請
	private void RequestFacilityVoice()
	{
		// Facility data is read back from GameManager instead of being passed in, so a retry from
		// the voice dialog sees the same data.
		AreaAwakeFacilityEventData data = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();

		if( data != null && data.facilityList != null ) {
			List<string>	pathList		= new List<string>();

			for( int i = 0; i < data.facilityList.Count; i++ ) 
			{
				// Facilities with a negative currentLevel contribute no voices.
				if( data.facilityList[i].currentLevel < 0 ) {
					continue;
				}

				if( data.facilityList[i].voiceAssetNameList != null && data.facilityList[i].voiceAssetNameList.Count > 0 )
				{
					pathList.AddRange( data.facilityList[i].voiceAssetNameList );
				}

				if( data.facilityList[i].openVoiceAssetNameList != null && data.facilityList[i].openVoiceAssetNameList.Count > 0 )
				{
					pathList.AddRange( data.facilityList[i].openVoiceAssetNameList );
				}
			}
			
			// When no voice names are collected, SUCCESS is reported here and the logo step is not
			// run.
			if( pathList.Count > 0 )
			{
				EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE( pathList, SoundManager.VOICE_GROUP.Talk, OnCompleteDownloadVoices, false );
			}
			else
			{
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.SUCCESS );
				}
			}
		}
		else {
			// A null facilityList is not a failure; the chain moves on to the logo step, which
			// then reports SUCCESS.
			if( data == null )
			{
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.FAILED );
				}
			}
			else if( data.facilityList == null ) {
				// 解放設備が無い時は、つぎに進む.
				RequestFacilityLogoImage();
			}
		}
	}

	/// CC: ボイス要請完了（プレイヤーボイス）
	private void OnCompleteDownloadVoices( int result )
	{
		// Retry restarts only the voice step and rebuilds the path list from the stored data.
		if( result < 0 )
		{
			// ネットワークエラーダイアログ
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_OR_QUIT, result, (int ret) => {
				if( ret == DialogManager.RESULT_YES ) {
					RequestFacilityVoice();
				}
				else {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				}
			});
		}
		else {
			RequestFacilityLogoImage();
		}
	}

	/// CC: 設備ロゴ画像の要請
	private void RequestFacilityLogoImage()
	{
		AreaAwakeFacilityEventData data = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();

		if( data != null && data.facilityList != null ) {
			// Rebuilt on each call so a retry asks only for logos still missing; e.g. facilities
			// with logos "a" and "b" and "a" already cached gives a list of just "b".
			m_requestFacilityLogoImageList = new List<string>();

			// 未取得の設備ロゴ画像のパスを取得.
			for( int i = 0; i < data.facilityList.Count; i++ ) 
			{
				if( string.IsNullOrEmpty( data.facilityList[i].logoImgPath ) == false )
				{
					if( m_facilityLogoDictionary == null || m_facilityLogoDictionary.ContainsKey( data.facilityList[i].logoImgPath ) == false )
					{
						m_requestFacilityLogoImageList.Add( data.facilityList[i].logoImgPath );
					}
				}
			}

			// When every logo is already cached, no request is sent and SUCCESS is reported.
			if( m_requestFacilityLogoImageList.Count > 0 )
			{
				List<string>	fullLogoImagePathList	= new List<string>();
				for( int i = 0; i < m_requestFacilityLogoImageList.Count; i++ )
				{
					// Paths are sent in full form but cached under the short name kept in
					// m_requestFacilityLogoImageList.
					fullLogoImagePathList.Add( CreateFullLogoImagePath( m_requestFacilityLogoImageList[i] ) );
				}

				// REQUEST
				NetworkRequestManager.GetInstance().requestImagesByPath( fullLogoImagePathList, OnCompleteDownloadLogoImage, 0, false );
			}
			else
			{
				// complete.
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.SUCCESS );
				}
			}
		}
		else {
			if( data == null )
			{
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.FAILED );
				}
			}
			else if( data.facilityList == null ) {
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.SUCCESS );
				}
			}
		}
	}

	/// CC: 設備ロゴ画像の取得完了
	private void OnCompleteDownloadLogoImage( int result, Texture2D[] textureArray )
	{
		if( result < 0 ) {
			// ネットワークエラーダイアログ
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_OR_QUIT, result, (int ret) => {
				if( ret == DialogManager.RESULT_YES ) {
					RequestFacilityLogoImage();
				}
				else {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				}
			});
		}
		else {
			// Textures are matched to names only by position, so a count mismatch is treated as
			// FAILED and nothing is cached.
			if( m_requestFacilityLogoImageList == null || textureArray == null || m_requestFacilityLogoImageList.Count != textureArray.Length )
			{
				if( m_onCompleteDownloadResources != null )
				{
					m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.FAILED );
				}
				return;
			}

			if( m_facilityLogoDictionary == null )
			{
				m_facilityLogoDictionary = new Dictionary<string, Texture2D>();
			}

			for( int i = 0; i < m_requestFacilityLogoImageList.Count; i++ )
			{
				// A path already present is not replaced, and the texture returned for it is not
				// stored.
				if( !m_facilityLogoDictionary.ContainsKey( m_requestFacilityLogoImageList[i] ) )
				{
					m_facilityLogoDictionary.Add( m_requestFacilityLogoImageList[i], textureArray[i] );
				}
			}

			// complete.
			if( m_onCompleteDownloadResources != null )
			{
				m_onCompleteDownloadResources.Invoke( (int)DOWNLOAD_RESULT.SUCCESS );
			}
		}
	}


	/// CC: 設備ロゴ画像パスを作成する.
	private string CreateFullLogoImagePath( string imageName )
	{
		// e.g. imageName "logo01" becomes "/event/areaEvent/logo01.png".
		return "/event/areaEvent/" + imageName + ".png";
	}


	/// Custom.
	/// <summary>
	/// 設備アセットのリソースホルダーを取得する.
	/// </summary>
	public ResourceHolder GetFacilityAssetResourceHolder()
	{
		AreaAwakeFacilityEventData data = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();

		// Returns null when there is no event data, no asset name, no loaded bundle or no "uip_"
		// key matching the current data.
		if( data == null || string.IsNullOrEmpty( data.facilityAssetName ) )
		{
			return null;
		}

		if( m_facilityAssetDictinary == null || m_facilityAssetDictinary.Count <= 0 )
		{
			return null;
		}

		if( !m_facilityAssetDictinary.ContainsKey( "uip_" + data.facilityAssetName ) ) 
		{
			return null;
		}

		return m_facilityAssetDictinary[ "uip_" + data.facilityAssetName ];
	}

	/// <summary>
	/// 設備を解放する
	/// </summary>
	/// <param name="areaID">エリアID</param>
	/// <param name="currentFacilityPoint">現在の解放ポイント</param>
	/// <param name="targetFacilityID">解放設備のID</param>
	/// <param name="targetLevel">解放設備のレベル</param>
	public void RequestFacilityImprove( int areaID, int currentFacilityPoint, int targetFacilityID, int targetLevel, System.Action<int, ImproveAreaAwakeFacilityResultData> onComplete )
	{
		// The server result and data are passed through unchanged, with no error dialog here, so
		// the caller must handle a negative result.
		NetworkRequestManager.GetInstance().requestAreaAwakeFacilityImprove( areaID, currentFacilityPoint, targetFacilityID, targetLevel,
																	( int result, ImproveAreaAwakeFacilityResultData resultData ) => {
			if( onComplete != null )
			{
				onComplete.Invoke( result, resultData );
			}
		});
	}

	/// <summary>
	/// 設備を解放した時の結果ボイスを要請する
	/// </summary>
	/// <param name="voiceAssetName">Voice asset name.</param>
	/// <param name="onComplete">On complete.</param>
	public void RequestFacilityImproveResultVoice( string voiceAssetName, System.Action onComplete )
	{
		List<string> voiceAssetNameList = new List<string>();

		// A null or empty name leaves the list empty, and onComplete then runs at once with no
		// download.
		if( !string.IsNullOrEmpty( voiceAssetName ) )
		{
			voiceAssetNameList.Add( voiceAssetName );
		}
		
		if( voiceAssetNameList.Count > 0 )
		{
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE( voiceAssetNameList, SoundManager.VOICE_GROUP.UI,
																		(int result) => {
				// Voices go in the UI group, apart from the Talk group used by the load chain;
				// Release frees both groups.
				if( result < 0 )
				{
					// ネットワークエラーダイアログ
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_OR_QUIT, result, (int ret) => {
						if( ret == DialogManager.RESULT_YES ) {
							// Retry calls this method again with the same arguments, so onComplete
							// still runs once after a later success.
							RequestFacilityImproveResultVoice( voiceAssetName, onComplete );
						}
						else {
							EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
						}
					});
				}
				else {
					if( onComplete != null ) 
					{
						onComplete.Invoke();
					}
				}
			}, false );
		}
		else {
			if( onComplete != null ) 
			{
				onComplete.Invoke();
			}
		}
	}

	/// <summary>
	/// 設備ロゴ画像を Pathを指定して取得する
	/// </summary>
	/// <returns>The facility logo image.</returns>
	/// <param name="logoImgPath">Logo image path.</param>
	public Texture2D GetFacilityLogoImage( string logoImgPath )
	{
		Texture2D texture = null;
		if( m_facilityLogoDictionary != null )
		{
			// Returns null when nothing has been cached yet or the path was never loaded;
			// TryGetValue leaves texture at its default on a miss.
			m_facilityLogoDictionary.TryGetValue( logoImgPath, out texture );
		}
		return texture;
	}

	/// <summary>
	/// 開放終了
	/// </summary>
	public void Release()
	{
		// Frees the bundle, both voice groups and the logo textures; anything got earlier from
		// GetFacilityAssetResourceHolder or GetFacilityLogoImage should not be used after this.
		ResourceManager.DisposeResourceHolder( ref m_facilityAssetDictinary );

		// voice
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.Talk );
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.UI );

		// facility logo images.
		Utils.DestroyTexture( ref m_facilityLogoDictionary );
	}
}
