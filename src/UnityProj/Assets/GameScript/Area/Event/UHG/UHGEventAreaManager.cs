/*
 * Adds a map button to the asset-bundle area manager. After stage data is set, the button is
 * hidden; if the area has UHG event data, the button image is downloaded by path, and the button
 * is shown once a texture arrives. OnPressedMapButton creates the facility controller prefab as a
 * child on first use, initializes it with the area id, and hides the area mode buttons until its
 * close callback restores them. Downloaded textures are released in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// エリアマネージャ、UHGコラボ用.
/// </summary>
public class UHGEventAreaManager : AssetBundleAreaManager
{
	/////////////////////////////////////////////////////////////////////
	/// params
	/////////////////////////////////////////////////////////////////////
	[SerializeField] private GameObject		m_facilityMapButtonObj							= null;		/// めあてボタンオブジェクト.
	[SerializeField] private MeshRenderer	m_facilityMapButtonRenderer						= null;		/// めあてボタンMR.
	[SerializeField] private EX2D_Button	m_ruleButton									= null;		/// ルールボタン

	private AreaAwakeFacilityController		m_facilityController							= null;		/// めあて画面.
	private List<Texture2D>					m_facilityMapButtonTextureList					= null;		/// めあてボタンテクスチャ.

	/////////////////////////////////////////////////////////////////////
	/// Set stage
	/////////////////////////////////////////////////////////////////////
	/// <summary>
	/// ステージ情報をセットする.
	/// </summary>
	/// <param name="area_data">Area_data.</param>
	/// <param name="stageData">Stage_data.</param>
	/// <param name="_catsTalk">Cats talk.</param>
	/// <param name="onEnd">On end.</param>
	public override void SetStageData( AreaData area_data, StageData[] stageData, string _catsTalk, Action onEnd )
	{
		base.SetStageData( area_data, stageData, _catsTalk, onEnd );

		if( m_facilityMapButtonObj != null )
		{
			// Hidden first so that areas without UHG event data, an empty download, or a download
			// still pending leave no button visible.
			m_facilityMapButtonObj.SetActive( false );
		}

		if( m_AreaData == null || m_AreaData.uhgEventData == null )
		{ 
			return;
		}

		RequestFacilityButtonImage();
	}

	/// <summary>
	/// めあてボタン画像を要請する.
	/// </summary>
	private void RequestFacilityButtonImage()
	{
		// １つしか無いので動的に生成しない.
		List<string> listRequestPath = CreateRequestPathList();

		// A negative result is an error: choosing retry issues the whole request again, and any
		// other answer switches to the FATAL scene.
		NetworkRequestManager.GetInstance().requestImagesByPath( listRequestPath, (int result, Texture2D[] texList) => {

			if( result < 0 )
			{
				// ネットワークエラーダイアログ
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorType.RETRY_OR_QUIT, result, (int ret) => {
					if( ret == DialogManager.RESULT_YES ) {
						RequestFacilityButtonImage();
					}
					else {
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}
				});
				
				return;
			}

			// An empty array leaves the button hidden; only the first texture is shown, but the
			// whole array is kept so OnDestroy can release every texture.
			if( texList.Length > 0 )
			{
				m_facilityMapButtonTextureList = new List<Texture2D>();
				m_facilityMapButtonTextureList.AddRange( texList );

				if( m_facilityMapButtonRenderer != null )
				{
					Utils.SetRendererMainTexture( m_facilityMapButtonRenderer, m_facilityMapButtonTextureList[0], true );
				}

				if( m_facilityMapButtonObj != null ) 
				{
					m_facilityMapButtonObj.SetActive( true );
				}
			}

		}, 0, false );
	}

	/// <summary>
	/// リクエストするパスリストを作成する
	/// </summary>
	/// <returns></returns>
	private List<string> CreateRequestPathList()
	{
		List<string> listRequestPath = new List<string>();
		// Builds a single path; for example, an image name of btn gives event/areaEvent/btn.png.
		// This relies on uhgEventData being non-null, which SetStageData checks before the
		// request.
		listRequestPath.Add( "event/areaEvent/" + m_AreaData.uhgEventData.facilityMapButtonImage + ".png" );

		return listRequestPath;
	}


	/////////////////////////////////////////////////////////////////////
	/// Delegate.
	/////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 破棄処理.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The list exists only after a successful, non-empty download.
		if( m_facilityMapButtonTextureList != null )
		{
			Utils.DestroyTexture( ref m_facilityMapButtonTextureList );
		}
	}

	// めあてボタン.
	private void OnPressedMapButton( EX2D_Button button )
	{
		if( m_facilityController == null )
		{
			// The controller is created only on the first press and reused afterwards.
			GameObject controlObj = (GameObject)Instantiate( Resources.Load( "Prefabs/Area/Event/UHG/AreaAwakeFacility" ) );
			controlObj.transform.parent = this.transform;
			m_facilityController = controlObj.GetComponent<AreaAwakeFacilityController>();
		}

		// Guards the case where the loaded prefab has no AreaAwakeFacilityController component;
		// the press then does nothing.
		if( m_facilityController == null )
		{
			return;
		}

		// Init runs on every press, not only on creation, so the screen is set up again each time
		// with the current area id.
		m_facilityController.Init( m_AreaData.id, OnFacilityMapCloseDelegate, -1 );
		SetAreaModeButtonActive( false );
	}

	/// <summary>
	/// めあて画面が閉じられた時の処理
	/// </summary>
	/// <param name="isNeedRefreshAreaData"></param>
	private void OnFacilityMapCloseDelegate( bool isNeedRefreshAreaData )
	{
		// The refresh flag is not used here; closing only restores the area mode buttons hidden
		// when the screen opened.
		SetAreaModeButtonActive( true );
	}
}
