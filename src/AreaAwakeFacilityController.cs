/*
 * Drives a popup that shows one area's facilities, lets the player select a facility, raise its
 * level and view its unlocked skills, then closes with a scale animation. Init asks the sibling
 * AreaAwakeFacilityManager for data, and its callback instantiates the asset, attaches the info
 * panel and facility button components, and opens the window. Facility buttons, the panel's
 * improve and awake buttons, and the result dialog all call back into this class, which reads the
 * event data from GameManager at each step. Buttons are disabled around animations and requests
 * and re-enabled in the completion callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AreaAwakeFacilityController : MonoBehaviour
{
	// ==== コンスト・定数 ====

	// リソース内のgameobjectパス
	private const string FACILITY_DETAIL				= "FacilityDetail";
	/// <summary>
	/// FACILITY_DETAIL, this name and RULE_BUTTON are found directly under the instantiated asset
	/// root; the next two names are found under the FACILITY_MAP child.
	/// </summary>
	private const string FACILITY_MAP					= "FacilityMap";
	private const string FACILITY_INFO_BUTTON_ROOT		= "FacilityInfoButtonRoot";
	private const string RULE_BUTTON					= "RuleButton";
	private const string CONGRATULATION					= "CongratulationAll";

	// 細かな定数
	private readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG				= new Vector3( 0.0f, 0.0f, -60.0f );
	/// <summary>
	/// Each pair below is a local position for the state with no facility selected and the state
	/// with one selected. Opening places the map, back button and rule button at one of them
	/// directly; the first facility press tweens them from NOT_SELECTED to SELECTED.
	/// </summary>
	private readonly Vector3 MAP_POSITION_FACILITY_NOT_SELECTED			= new Vector3( 0.0f, 2000.0f, -450.0f );
	private readonly Vector3 MAP_POSITION_FACILITY_SELECTED				= new Vector3( 0.0f, 1887.0f, -450.0f );
	private readonly Vector3 BACK_BUTTON_POSITION_FACILITY_NOT_SELECTED	= new Vector3( -175.0f, 225.0f, -150.0f );
	private readonly Vector3 BACK_BUTTON_POSITION_FACILITY_SELECTED		= new Vector3( -175.0f, 375.0f, -150.0f );
	private readonly Vector3 RULE_BUTTON_POSITION_FACILITY_NOT_SELECTED	= new Vector3( 180.0f, 1770.0f, -460.0f );
	private readonly Vector3 RULE_BUTTON_POSITION_FACILITY_SELECTED		= new Vector3( 180.0f, 1660.0f, -460.0f );


	// ==== ローカル変数

	[SerializeField] private GameObject m_shadow;
	/// <summary>
	/// Root whose local Y scale moves between 0 (collapsed) and 1 (open); the instantiated asset is
	/// parented to it, so it follows both animations.
	/// </summary>
	[SerializeField] private GameObject m_root;

	// 所持施設相互間での選択変更用に複数属性持つ
	private int m_currentSelectedFacilityID	= -1;
	/// <summary>
	/// Facility whose improvement is in flight: set on confirming, reused by a network retry, read
	/// by the reload to pick what the panel shows, then reset to -1.
	/// </summary>
	private int m_improveFacilityID			= -1;
	/// <summary>
	/// Stage ID passed to Init; a facility whose stageID matches it is preselected.
	/// </summary>
	private int m_currentStageID			= -1;

	/// <summary>
	/// Sibling component that fetches facility data and assets, loads logos and voices and sends
	/// the improve request; released in OnDestroy.
	/// </summary>
	private AreaAwakeFacilityManager	m_facilityManager;
	private GameObject					m_assetObj;
	private AreaAwakeFacilityInfo		m_facilityInfo;
	private GameObject					m_facilityMapObj;
	[SerializeField] private EX2D_Button m_backButton;
	/// <summary>
	/// One entry per facility whose ID names a child of the button root; facilities without such a
	/// child get no button.
	/// </summary>
	private List<AreaAwakeFacilityInfoButton>	m_facilityInfoButtonList;

	/// <summary>
	/// Invoked once from OnCompleteClose with m_isNeedRefreshAreaData.
	/// </summary>
	private Action<bool>	m_onCloseDelegate;

	/// <summary>
	/// Set by any successful improve request and never cleared while the popup lives.
	/// </summary>
	private bool	m_isNeedRefreshAreaData;

	/// <summary>
	/// Set while the awake dialog is open and cleared by its close callback.
	/// </summary>
	private FacilityAreaAwakeDialog	m_awakeDialog;

	private EX2D_Button		m_ruleButton;

	/// <summary>
	/// Active only while the event data's isComp flag is true; updated again after each reload.
	/// </summary>
	private GameObject		m_completeCongratulationObj;


	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int areaID, Action<bool> _closeDelegate, int currentStageID = -1)
	{
		// Collapse the root to zero height so nothing shows until the data has arrived and
		// RootAnimation opens it.
		m_root.transform.localScale	= new Vector3( 1.0f, 0.0f, 1.0f );
		m_onCloseDelegate			= _closeDelegate;
		m_currentStageID			= currentStageID;

		// Only the serialized back button is affected here, because every other button group is
		// still null at this point.
		SetEnableButton( false );

		// 施設アセット情報が入っているマネージャコンポーネント取得
		// NOTE.リソースのロードとアセット情報をゲット
		m_facilityManager = gameObject.GetComponent<AreaAwakeFacilityManager>();
		// Without the manager no data can be requested, so the close animation runs and the close
		// delegate fires.
		if( m_facilityManager == null )
		{
			Close();
			return;
		}
		// Setup continues in OnCompleteResourceDownload once the request finishes; a negative
		// result there counts as failure.
		m_facilityManager.RequestFacilityInfo( areaID, OnCompleteResourceDownload );
	}


	/// <summary>
	/// リソース取得後の処理
	/// </summary>
	private void OnCompleteResourceDownload( int result )
	{
		// リソースの取得に失敗した場合
		if( result < 0 )
		{
			Close();
			return;
		}

		// The root is at full scale while the asset is built and positioned, and is collapsed
		// again before the open animation.
		m_root.transform.localScale = Vector3.one;

		// ローカルリソースから取得し、アクティブ
		CreateFacilityAsset();

		// ステージIDから選択する施設IDを取得
		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		// Finds the first facility whose stageID equals the stage from Init. With the default -1
		// nothing is searched and the selection stays -1.
		if( m_currentStageID != -1 && eventData.facilityList != null )
		{
			for( int i = 0; i < eventData.facilityList.Count; i++ )
			{
				if( eventData.facilityList[i].stageID == m_currentStageID )
				{
					m_currentSelectedFacilityID = eventData.facilityList[i].facilityID;
					break;
				}
			}
		}
		// 休憩室からのアクセスか
		bool isAccessByRestRoom = m_currentSelectedFacilityID != -1;

		// 施設の座標を移動
		if( m_facilityMapObj != null )
		{
			// Layout is set directly here without tweening: SELECTED when a facility was
			// preselected, NOT_SELECTED otherwise.
			m_facilityMapObj.transform.localPosition = isAccessByRestRoom ? MAP_POSITION_FACILITY_SELECTED : MAP_POSITION_FACILITY_NOT_SELECTED;
		}

		// 戻るボタンの座標を移動
		if( m_backButton != null )
		{
			m_backButton.transform.localPosition = isAccessByRestRoom ? BACK_BUTTON_POSITION_FACILITY_SELECTED : BACK_BUTTON_POSITION_FACILITY_NOT_SELECTED;
		}
		// ルールボタンの座標を移動
		if( m_ruleButton != null )
		{
			m_ruleButton.transform.localPosition = isAccessByRestRoom ? RULE_BUTTON_POSITION_FACILITY_SELECTED : RULE_BUTTON_POSITION_FACILITY_NOT_SELECTED;
		}

		// 休憩室からのアクセス
		if( isAccessByRestRoom )
		{
			// Passes true for showImmediate, unlike the button-press path, which uses the default
			// false.
			ShowCurrentSelectedFacilityMapInfo( true );
		}

		// Collapse again so the open animation grows from zero height; OnCompleteOpen runs when it
		// ends.
		m_root.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		// ウィンドウ表示
		RootAnimation( true, "OnCompleteOpen" );
	}


	/// <summary>
	/// 難易度に合わせたリソースファイルをローカルから取得しアクティブ
	/// </summary>
	private void CreateFacilityAsset()
	{
		// リソースを保持しているマネージャコンポーネントがnullか
		// NOTE. リソースの取得をしているマネージャーはOnCompleteResourceDownload()の処理前より存在している
		if( m_facilityManager == null )
		{
			Close();
			return;
		}

		// 難易度ごとのリソースのアクティブ化
		// 1. ローカルからリソース情報を取得
		// NOTE. リソースの取得処理は施設データのgetterでやっている
		ResourceHolder assetHolder = m_facilityManager.GetFacilityAssetResourceHolder();
		// The holder comes from the manager after the download; without it there is nothing to
		// instantiate.
		if( assetHolder == null )
		{
			Close();
			return;
		}

		// 2.リソースをアクティブ化
		// 生成済みオブジェクトがある場合は削除
		if( m_assetObj != null )
		{
			// An asset built by an earlier call is destroyed first so only one copy sits under the
			// root.
			Utils.SafeDestroy( ref m_assetObj );
		}
		m_assetObj				= Instantiate( assetHolder.Resource ) as GameObject;
		m_assetObj.transform.parent	= m_root.transform;

		// アセットの簡易化処理
		AnalyzeAssetObjectAndAddComponent();
	}


	/// <summary>
	/// アセットの簡易化処理
	/// NOTE.生成したリソースからスクリプトで参照やイベントを実装するパーツ（GameObject）
	///		を取得し、スクリプトをAddComponentしていく
	/// </summary>
	private void AnalyzeAssetObjectAndAddComponent()
	{
		// 施設情報
		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		// Both the instance and the event data are needed to wire the facility buttons.
		if( m_assetObj == null || eventData == null )
		{
			Close();
			return;
		}

		// 高位の簡易化
		// 施設情報
		Transform detailTrans = m_assetObj.transform.Find( FACILITY_DETAIL );
		if( detailTrans != null )
		{
			// Panel buttons start disabled; SetEnableButton turns them on after the open
			// animation.
			m_facilityInfo = detailTrans.gameObject.AddComponent<AreaAwakeFacilityInfo>();
			m_facilityInfo.SetAllButtonsEnable( false );
		}

		// 施設マップ情報（各施設ボタンを抱えた暖炉の部分）
		Transform mapTrans = m_assetObj.transform.Find( FACILITY_MAP );
		if( mapTrans != null )
		{
			m_facilityMapObj = mapTrans.gameObject;

			// 施設ボタン収めた暖炉
			Transform buttonRootTrans = mapTrans.Find( FACILITY_INFO_BUTTON_ROOT );
			if( buttonRootTrans != null )
			{
				// Created only when the button root exists; otherwise it stays null and later
				// loops skip it.
				m_facilityInfoButtonList = new List<AreaAwakeFacilityInfoButton>();

				// 施設可休憩室アセットにセットされている各施設のボタンを施設数分取得し設定
				List<AreaAwakeFacilityData> facilityDataList = eventData.facilityList;
				if( facilityDataList != null && facilityDataList.Count > 0 )
				{
					for( int i = 0; i < facilityDataList.Count; i++ )
					{
						// NOTE.リソース情報に名前をつけているはず。そこから取得して、スクリプト実装
						Transform facilityInfoButtonTrans = buttonRootTrans.Find( facilityDataList[i].facilityID.ToString() );
						if( facilityInfoButtonTrans != null )
						{
							AreaAwakeFacilityInfoButton infoButton = facilityInfoButtonTrans.gameObject.AddComponent<AreaAwakeFacilityInfoButton>();
							AreaAwakeFacilityInfoButtonSettingParam setting = new AreaAwakeFacilityInfoButtonSettingParam();
							setting.facilityID	= facilityDataList[i].facilityID;
							setting.currentLevel= facilityDataList[i].currentLevel;
							setting.awakeList	= facilityDataList[i].awakeList;
							// Pressing the button calls OnPressedFacilityButton with this
							// facility's ID.
							setting.onPressed	= OnPressedFacilityButton;
							infoButton.Setup( setting );
							// 施設ボタンの選択アイコンを消しておく
							infoButton.SetIconOn( false );

							m_facilityInfoButtonList.Add( infoButton );
						}
					}
				}
			}

			// 全施設コンプ演出
			Transform congratulationTrans = mapTrans.Find( CONGRATULATION );
			if( congratulationTrans != null )
			{
				m_completeCongratulationObj = congratulationTrans.gameObject;
				m_completeCongratulationObj.SetActive( eventData.isComp );
			}
		}

		// ヘルプボタン
		Transform ruleButtonTrans = m_assetObj.transform.Find( RULE_BUTTON );
		if( ruleButtonTrans != null )
		{
			// With no rule URL the button is hidden and m_ruleButton stays null, so it is neither
			// moved nor enabled later.
			if( string.IsNullOrEmpty( eventData.ruleUrl ) )
			{
				ruleButtonTrans.gameObject.SetActive( false );
			}
			else
			{
				m_ruleButton = ruleButtonTrans.GetComponent<EX2D_Button>();

				if( m_ruleButton != null )
				{
					ruleButtonTrans.gameObject.SetActive( true );

					// EX2D_Button invokes the named method on this GameObject, so
					// OnPressedRuleButton must keep that exact name.
					m_ruleButton.CallBackClass		= gameObject;
					m_ruleButton.MethodToInvoke		= "OnPressedRuleButton";
					m_ruleButton.UseClickSound		= true;
					m_ruleButton.ClickSoundIndex	= SoundManager.SE.Decide;
					m_ruleButton.ButtonScaleAction	= true;
					m_ruleButton.ButtonFlashAction	= false;
				}
			}
		}
	}

	#region IDisposable
	/// <summary>
	/// 破棄
	/// </summary>
	private void OnDestroy() 
	{
		if( m_facilityManager != null )
		{
			// Destroy in OnCompleteClose leads here, letting the manager release what it loaded.
			m_facilityManager.Release();
		}
	}
	#endregion

	#region Close
	/// <summary>
	/// 画面を閉じる
	/// </summary>
	private void Close()
	{
		// Buttons are disabled first so nothing can be pressed during the 0.2 s close animation;
		// OnCompleteClose then fires the delegate and destroys the object.
		SetEnableButton( false );
		// ウィンドウ閉じる
		RootAnimation( false, "OnCompleteClose" );
	}
	#endregion


	#region Detail
	/// <summary>
	/// 施設IDから被せらているリストから該当施設のデータを取得
	/// </summary>
	/// <returns>The facility data by facility I.</returns>
	/// <param name="facilityID">Facility I.</param>
	private AreaAwakeFacilityData GetFacilityDataByFacilityID( int facilityID )
	{
		// Linear search of the event data list from GameManager, read on every call; returns the
		// first entry with the ID, or null when the ID, the event data or its list is missing.
		AreaAwakeFacilityData pressedFacilityData = null;

		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		if( eventData == null || eventData.facilityList == null )
		{
			return null;
		}
		List<AreaAwakeFacilityData> facilityDataList = eventData.facilityList;
		for( int i = 0; i < facilityDataList.Count; i++ )
		{
			if( facilityDataList[i].facilityID == facilityID )
			{
				pressedFacilityData = facilityDataList[i];
				break;
			}
		}

		return pressedFacilityData;
	}
	#endregion


	#region Pressed Facility Button
	/// <summary>
	/// 施設ボタンが押された場合の処理
	/// NOTE.施設ボタンのデリゲートから呼ばれる
	/// </summary>
	/// <param name="facilityID">Facility ID.</param>
	private void OnPressedFacilityButton( int facilityID )
	{
		// The map must exist because the first selection tweens it.
		if( m_facilityMapObj == null )
		{
			return;
		}

		// 現在と同じボタンを押した場合は何もしない
		if( m_currentSelectedFacilityID == facilityID )
		{
			return;
		}

		// 施設情報ダイアログ非表示
		if( m_currentSelectedFacilityID == -1 )
		{
			// First selection: buttons stay disabled during the 0.1 s slide of the map, back and
			// rule buttons. Only the map tween has a completion callback, which re-enables them
			// and shows the info.
			SetEnableButton( false );

			m_currentSelectedFacilityID = facilityID;
			// The ID is stored before the tween starts so OnCompleteFacilityMapTween shows this
			// facility.
			iTween.MoveTo( m_facilityMapObj, iTween.Hash(	"position",	MAP_POSITION_FACILITY_SELECTED,
															"time",		0.1f,
															"islocal",	true,
															"oncomplete",		"OnCompleteFacilityMapTween",
															"oncompletetarget",	gameObject ) );
			if( m_backButton != null )
			{
				iTween.MoveTo( m_backButton.gameObject, iTween.Hash(	"position",	BACK_BUTTON_POSITION_FACILITY_SELECTED,
																		"time",		0.1f,
																		"islocal",	true ) );
			}

			if( m_ruleButton != null )
			{
				iTween.MoveTo( m_ruleButton.gameObject, iTween.Hash(	"position",	RULE_BUTTON_POSITION_FACILITY_SELECTED,
																		"time",		0.1f,
																		"islocal",	true ) );
			}
		}
		// 施設情報ダイアログ表示中
		else
		{
			// While the panel is still animating the press is dropped and the selection does not
			// change.
			if( m_facilityInfo == null || m_facilityInfo.IsPlayingAnimation() )
			{
				return;
			}

			m_currentSelectedFacilityID = facilityID;
			ShowCurrentSelectedFacilityMapInfo();
		}
	}


	/// <summary>
	/// 押された施設ボタンに対応した施設情報をダイアログで表示
	/// </summary>
	private void OnCompleteFacilityMapTween()
	{
		// iTween calls this by name when the map slide ends.
		SetEnableButton( true );

		ShowCurrentSelectedFacilityMapInfo();
	}


	/// <summary>
	/// 現在選択されている施設の情報を表示
	/// </summary>
	/// <param name="showImmediate">Show immediate.</param>
	private void ShowCurrentSelectedFacilityMapInfo( bool showImmediate = false )
	{
		// 施設データ関係がnullだったら実行しない
		if( m_facilityManager == null )
		{
			return;
		}
		if( m_facilityInfo == null )
		{
			return;
		}

		// 現在選択中の施設IDから該当施設データ取得
		AreaAwakeFacilityData facilityData = GetFacilityDataByFacilityID( m_currentSelectedFacilityID );
		// Nothing is shown when the selected ID has no entry in the current list.
		if( facilityData == null )
		{
			return;
		}

		// ON VOICEを終了（最初は休憩室入店時ののエネミーボイスが終わっていない場合がある）
		if( SoundManager.GetInstance().IsPlayingVoice )
		{
			// Stops a voice still playing at enemy priority so the facility's entry voice does not
			// overlap it.
			SoundManager.GetInstance().StopVoice( SoundManager.VOICE_PRIORITY.ENEMY );
		}

		// ダイアログで施設情報表示
		AreaAwakeFacilityInfoSettingParam setting = new AreaAwakeFacilityInfoSettingParam();
		setting.facilityID				= facilityData.facilityID;
		setting.requiredFacilityPoint	= facilityData.requiredFacilityPoint;
		// The point count comes from the event data, not from the facility entry.
		setting.currentFacilityPoint	= GameManager.GetInstance().GetAreaAwakeFacilityEventData().currentFacilityPoint;
		setting.currentLevel			= facilityData.currentLevel;
		setting.facilityLogoTexture		= m_facilityManager.GetFacilityLogoImage( facilityData.logoImgPath );
		setting.awakeList				= facilityData.awakeList;
		setting.voiceNameList			= facilityData.voiceAssetNameList;
		setting.onPressedImprove		= OnPressedFacilityImprove;
		setting.onPressedAwake			= OnPressedFacilityAwake;
		// The panel's improve and awake buttons call back into OnPressedFacilityImprove and
		// OnPressedFacilityAwake.
		m_facilityInfo.Setup( setting, showImmediate );

		// ON VOICEがnullもしくは0個ならスルー
		if( facilityData.openVoiceAssetNameList != null && facilityData.openVoiceAssetNameList.Count > 0 )
		{
			// 入る施設によるエネミーボイスのランダム抽選
			int randomSelector = UnityEngine.Random.Range( 0, facilityData.openVoiceAssetNameList.Count );
			// Random.Range with int bounds excludes the upper bound, so with three names the index
			// is 0, 1 or 2 and each entry can be drawn; the clip is played as "voice_" plus the
			// name.
			string selectedVoice = facilityData.openVoiceAssetNameList[ randomSelector ];
			// ファイル名がnull、empty出なかったら
			if( !string.IsNullOrEmpty( selectedVoice ) )
			{
				// エネミーボイス再生
				SoundManager.GetInstance().PlayVoice( "voice_" + selectedVoice, SoundManager.VOICE_GROUP.Talk, SoundManager.VOICE_PRIORITY.ENEMY, null );
			}
		}

		// 他の施設アイコンを制御
		if( m_facilityInfoButtonList != null )
		{
			// Only the selected facility's button keeps its highlight; buttons whose ID is no
			// longer listed are left as they were.
			for( int i = 0; i < m_facilityInfoButtonList.Count; i++ )
			{
				AreaAwakeFacilityInfoButton button = m_facilityInfoButtonList[i];

				// 選択中の施設ボタンのみ選択アイコンをつける
				AreaAwakeFacilityData otherFacilityData = GetFacilityDataByFacilityID( button.GetFacilityID() );
				if( otherFacilityData != null )
				{
					button.SetIconOn( otherFacilityData.facilityID == m_currentSelectedFacilityID );
				}
			}
		}
	}
	#endregion


	#region Improve
	/// <summary>
	/// 限界突破ボタンが押された場合の処理
	/// </summary>
	/// <param name="facilityID">Facility ID.</param>
	private void OnPressedFacilityImprove( int facilityID )
	{
		AreaAwakeFacilityData pressedFacilityData = GetFacilityDataByFacilityID( facilityID );
		if( pressedFacilityData == null )
		{
			return;
		}

		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		if( eventData == null )
		{
			return;
		}

		// ケレスポイント不足
		if( eventData.currentFacilityPoint < pressedFacilityData.requiredFacilityPoint )
		{
			// Too few points, e.g. 40 held and 50 required, shows the entry's shortage dialog and
			// sends nothing. A required value of -1, the default for a missing key, passes for any
			// count of zero or more.
			Utils.ShowSimpleOkDialog( pressedFacilityData.lackPointDialogTitle, pressedFacilityData.lackPointDialogMsg, null );
			return;
		}
		// 現在のエリアデータ取得
		AreaData areaData = GameManager.GetInstance().GetCurrentAreaData();
		if( areaData == null )
		{
			return;
		}
		// Yes (result 1) records the facility in m_improveFacilityID, requests currentLevel + 1
		// and disables buttons until OnCompleteImproveFacility. The lambda uses the event data and
		// entry captured at this press.
		Utils.ShowYesNoDialog( pressedFacilityData.confirmImproveFacilityDialogTitle, pressedFacilityData.confirmImproveFacilityDialogMsg,
			( int result ) =>
			{
				// はいの場合は限界突破リクエスト
				if( result == 1 && m_facilityManager != null )
				{
					m_improveFacilityID = facilityID;
					int currentFacilityPoint = eventData.currentFacilityPoint;
					m_facilityManager.RequestFacilityImprove( areaData.id, currentFacilityPoint, pressedFacilityData.facilityID, pressedFacilityData.currentLevel + 1, OnCompleteImproveFacility );
					SetEnableButton( false );
				}
			}
		);
	}


	/// <summary>
	/// 施設限界突破リクエスト
	/// </summary>
	private void OnCompleteImproveFacility( int result, ImproveAreaAwakeFacilityResultData resultData  )
	{
		// リクエストに失敗した場合
		if( result < 0 )
		{
			// On failure the player picks retry or title. Retry (1) rebuilds the request from
			// m_improveFacilityID and fresh event data; any other answer, or a missing area,
			// switches to the FATAL scene.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NETWORK_ERROR_TYPE.RETRY_OR_TITLE, 
				result,
				( int ret ) => 
				{
					if( ret == 1 )
					{
						AreaAwakeFacilityData improveFacilityData = GetFacilityDataByFacilityID( m_improveFacilityID );
						AreaData areaData = GameManager.GetInstance().GetCurrentAreaData();
						int currentFacilityPoint = GameManager.GetInstance().GetAreaAwakeFacilityEventData().currentFacilityPoint;
						if( areaData != null )
						{
							m_facilityManager.RequestFacilityImprove( areaData.id, currentFacilityPoint, improveFacilityData.facilityID, improveFacilityData.currentLevel + 1, OnCompleteImproveFacility );
							SetEnableButton( false );
						}
						else
						{
							GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
						}

					}
					else
					{
						GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}
				}
				,0
			);
			return;
		}

		// Any success marks the area data for refresh; the flag reaches the caller through the
		// close delegate.
		m_isNeedRefreshAreaData = true;

		AreaData currentAreaData = GameManager.GetInstance().GetCurrentAreaData();

		if( currentAreaData == null )
		{
			// Without area data no reload can be requested, so buttons are simply re-enabled.
			SetEnableButton( true );
			return;
		}

		// Without result details no dialog is shown and the data is reloaded at once.
		if( resultData == null )
		{
			// 施設データを再取得し再構築
			m_facilityManager.RequestFacilityInfo( currentAreaData.id, OnCompleteReloadFacilityData );
			// 再度ボタンイベントを受け取らないように
			SetEnableButton( false );
			return;
		}

		// NOTE.ここから演出をはさむ
		if( !string.IsNullOrEmpty( resultData.voiceAssetName ) )
		{
			if( m_facilityManager != null )
			{
				// When a voice is named, its asset is fetched first and the result dialog opens in
				// the callback; otherwise the dialog opens immediately.
				m_facilityManager.RequestFacilityImproveResultVoice( resultData.voiceAssetName, ()=>{
					CreateAreaAwakeFacilityImproveResultDialog( resultData );
				});
			}
		}
		else
		{
			CreateAreaAwakeFacilityImproveResultDialog( resultData );
		}
	}


	/// <summary>
	/// 施設解放結果表示ダイアログ
	/// </summary>
	private void CreateAreaAwakeFacilityImproveResultDialog( ImproveAreaAwakeFacilityResultData resultData )
	{
		// ダイアログ生成
		GameObject dialogPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Event/UHG/AreaAwakeFacilityImproveResultDialog"));
		if( dialogPrefab != null )
		{
			AreaAwakeFacilityImproveResultDialog dialog = dialogPrefab.GetComponent<AreaAwakeFacilityImproveResultDialog>();
			if( dialog != null )
			{
				// ダイアログのセッティングとオープン
				dialog.SetupAreaAwakeFacilityImproveDialog( resultData.improvedAwakeSkillList, resultData.dialogMessage, resultData.dialogTitle, false, 1 );
				dialog.Open();

				// Closing the dialog reloads the facility data; OnCompleteReloadFacilityData then
				// re-enables the buttons.
				dialog.SetOnCloseCompleteDelegate(
					( int dialogResult ) =>
					{
						// 現在のエリアデータを取得
						AreaData currentAreaData = GameManager.GetInstance().GetCurrentAreaData();
						if( currentAreaData != null )
						{
							// 施設データを再取得し再構築
							m_facilityManager.RequestFacilityInfo( currentAreaData.id, OnCompleteReloadFacilityData );
							// 再度ボタンイベントを受け取らないように
							SetEnableButton( false );
						}
					}
				);

				// SE再生
				SoundManager.GetInstance().PlaySE( SoundManager.SE.GreetingAll, -1, false);
		
				// The particle prefab is instantiated without a parent, alongside the SE and the
				// improve voice.
				Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));

				// エネミーボイス再生
				if( !string.IsNullOrEmpty( resultData.voiceAssetName ) )
				{
					SoundManager.GetInstance().PlayVoice( "voice_" + resultData.voiceAssetName, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.ENEMY, null );
				}
			}
		}
	}


	/// <summary>
	/// 解放結果ダイアログの解放後に現在のフロアデータを再取得
	/// </summary>
	/// <param name="result"></param>
	private void OnCompleteReloadFacilityData( int result )
	{
		// リクエストに失敗した場合
		if( result < 0 )
		{
			// A failed reload closes the window.
			Close();
			return;
		}

		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		SetEnableButton( true );

		// 施設情報リセット
		if( m_facilityManager != null && m_facilityInfo != null )
		{
			List<AreaAwakeFacilityData> facilityDataList = eventData.facilityList;
			if( facilityDataList != null && facilityDataList.Count > 0 )
			{
				// Shows the just-improved facility immediately; when m_improveFacilityID is -1 or
				// no longer listed, the first facility in the list is used.
				AreaAwakeFacilityData facilityData = GetFacilityDataByFacilityID( m_improveFacilityID );
				if( facilityData == null )
				{
					facilityData = facilityDataList[0];
				}

				AreaAwakeFacilityInfoSettingParam setting = new AreaAwakeFacilityInfoSettingParam();
				setting.facilityID				= facilityData.facilityID;
				setting.requiredFacilityPoint	= facilityData.requiredFacilityPoint;
				setting.currentFacilityPoint	= eventData.currentFacilityPoint;
				setting.currentLevel			= facilityData.currentLevel;
				setting.facilityLogoTexture		= m_facilityManager.GetFacilityLogoImage( facilityData.logoImgPath );
				setting.awakeList				= facilityData.awakeList;
				setting.voiceNameList			= facilityData.voiceAssetNameList;
				setting.onPressedImprove		= OnPressedFacilityImprove;
				setting.onPressedAwake			= OnPressedFacilityAwake;
				m_facilityInfo.Setup( setting, true );
			}
		}

		// ボタンのレベルをリセット
		if( m_facilityInfoButtonList != null )
		{
			// Each button gets the reloaded level and skills; only the improved facility's button
			// is highlighted, so with m_improveFacilityID at -1 none is.
			for( int i = 0; i < m_facilityInfoButtonList.Count; i++ )
			{
				AreaAwakeFacilityInfoButton button = m_facilityInfoButtonList[i];

				AreaAwakeFacilityData facilityData = GetFacilityDataByFacilityID( button.GetFacilityID() );
				if( button != null && facilityData != null )
				{
					AreaAwakeFacilityInfoButtonSettingParam setting = new AreaAwakeFacilityInfoButtonSettingParam();
					setting.facilityID		= facilityData.facilityID;
					setting.currentLevel	= facilityData.currentLevel;
					setting.awakeList		= facilityData.awakeList;
					setting.onPressed		= OnPressedFacilityButton;
					button.Setup( setting );
					// 限界突破した施設ボタンのみ選択アイコンをつける
					button.SetIconOn( facilityData.facilityID == m_improveFacilityID );
				}
			}
		}

		// 全施設コンプ演出がある場合は表示に追加
		if( m_completeCongratulationObj != null )
		{
			m_completeCongratulationObj.SetActive( eventData.isComp );
		}

		// Cleared last because the steps above still read it.
		m_improveFacilityID = -1;
	}
	#endregion

	#region Awake
	/// <summary>
	/// 解放ボタンが押された場合の処理
	/// </summary>
	/// <param name="facilityID">Facility ID.</param>
	private void OnPressedFacilityAwake( int facilityID )
	{
		if( m_facilityManager == null )
		{
			return;
		}
		if( m_facilityInfo == null )
		{
			return;
		}

		// 現在選択中の施設IDから該当施設データ取得
		AreaAwakeFacilityData facilityData = GetFacilityDataByFacilityID( facilityID );
		if( facilityData == null )
		{
			return;
		}

		// ロゴテクスチャ
		Texture2D logoTexture = m_facilityManager.GetFacilityLogoImage( facilityData.logoImgPath );
		
		// The dialog prefab is loaded, placed under this transform at
		// DEFAULT_POSITION_DETAIL_DIALOG and opened with the logo, or with the facility name when
		// no logo texture is returned.
		m_awakeDialog = ( Instantiate( Resources.Load( "Prefabs/Area/Event/UHG/FacilityAwakeInfoDialog" ) ) as GameObject ).GetComponent<FacilityAreaAwakeDialog>();
		m_awakeDialog.Initalize( transform, DEFAULT_POSITION_DETAIL_DIALOG );
		if( logoTexture != null )
		{
			m_awakeDialog.Open( logoTexture, facilityData.awakeList.ToArray(), facilityData.currentLevel, 
				() =>
				{
					m_awakeDialog = null;
				}
			);
		}
		else
		{
			m_awakeDialog.Open( facilityData.name, facilityData.awakeList.ToArray(), facilityData.currentLevel, 
				() =>
				{
					m_awakeDialog = null;
				}
			);
		}
	}
	#endregion


	#region Pressed Button
	private void OnPressedBackButton( EX2D_Button button )
	{
		// Presses are ignored while any network request is in flight.
		if( NetworkRequestManager.GetInstance().isConnecting() ) return;
	
		Close();
	}


	private void OnPressedRuleButton( EX2D_Button button )
	{
		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		if( eventData == null )
		{
			return;
		}
		if( string.IsNullOrEmpty( eventData.ruleUrl ) )
		{
			return;
		}

		// The URL is the network host followed by the event's relative ruleUrl.
		Utils.ShowWebView( AbstractNetworkAction.HOST + eventData.ruleUrl, eventData.ruleTitle, null );
	}
	#endregion


	#region Button Enable
	/// <summary>
	/// NOTE. 多くのシーンが統括して持っているボタン有効無効を制御
	/// </summary>
	/// <param name="isEnable"></param>
	private void SetEnableButton( bool isEnable )
	{
		// 閉じるボタン
		if( m_backButton != null )
		{
			// Covers the back button, the panel's buttons, each facility button and the rule
			// button; groups that are still null are skipped.
			m_backButton.ButtonEnable = isEnable;
		}

		// 施設情報ダイアログのボタン
		if( m_facilityInfo != null )
		{
			m_facilityInfo.SetAllButtonsEnable( isEnable );
		}

		// 施設ボタン
		if( m_facilityInfoButtonList != null )
		{
			for( int i = 0; i < m_facilityInfoButtonList.Count; i++ )
			{
				m_facilityInfoButtonList[i].SetEnableButton( isEnable );
			}
		}

		if( m_ruleButton != null )
		{
			m_ruleButton.ButtonEnable = isEnable;
		}
	}
	#endregion


	#region Animation
	private void RootAnimation( bool isOpen, string OnAnimationFinished )
	{
		// Open scales Y to 1 and close to 0 over 0.2 s. iTween calls the completion method by its
		// string name on this GameObject, so the names passed in must match OnCompleteOpen and
		// OnCompleteClose.
		float scale = 0.0f;
		if( isOpen )	scale = 1.0f;
		Hashtable hashParam = new Hashtable();
		hashParam.Add( "y",			scale );
		hashParam.Add( "islocal",	true );
		hashParam.Add( "time",		0.2f );
		hashParam.Add( "easetype",	iTween.EaseType.easeInOutQuad );
		hashParam.Add( "oncomplete",		OnAnimationFinished );
		hashParam.Add( "oncompletetarget",	gameObject );
		iTween.ScaleTo( m_root, hashParam );
	}


	private void OnCompleteOpen()
	{
		SetEnableButton( true );

		// 初回はルール表示する
		AreaAwakeFacilityEventData eventData = GameManager.GetInstance().GetAreaAwakeFacilityEventData();
		// When the event data asks for it, the rule page opens once the window is fully shown and
		// its buttons are enabled.
		if( eventData != null && eventData.isNeedShowRulePageFirst )
		{
			if( !string.IsNullOrEmpty( eventData.ruleUrl ) )
			{
				Utils.ShowWebView( AbstractNetworkAction.HOST + eventData.ruleUrl, eventData.ruleTitle, null );
			}
		}
	}


	private void OnCompleteClose()
	{
		if( m_onCloseDelegate != null )
		{
			// Reports whether any improvement succeeded; destroying the object afterwards triggers
			// OnDestroy.
			m_onCloseDelegate( m_isNeedRefreshAreaData );
		}
		Destroy( gameObject );
	}
	#endregion
}
