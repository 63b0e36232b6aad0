/*
 * Loads and shows the list for the currently selected festival entry in the award area. On entry
 * it reads the selected index, requests the ranking list from the server and, on success, starts
 * an image download and a selection-asset download. Each download sets its own flag and calls one
 * shared check, so the list window is built only once both have finished. A network error offers a
 * retry or a return to the previous state, and leaving the state saves page-view data.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolFestivalState_List : AwardAreaState
{
	EvolFestivalListWindowController m_ctrl;

	int  m_currentIndex;

	/// <summary>
	/// Set when the thumbnail and title images are ready; paired with the asset flag below.
	/// </summary>
	bool m_isCompleteDownloadTexture;

	bool m_isCompleteDownloadAssets;

	// ステート準備
	public override void Enter( AwardManager _manager )
	{
		base.Enter( _manager );
		Initialize();
	}


	// 初期化
	void Initialize()
	{
		// The index is read once per entry and is reused for every request and for the window
		// setup.
		m_currentIndex = EL_Singleton<AwardManager>.I.EvolFestivalCurrentListIndex;

		RequestSelectionAction();
	}



	// 作品リスト取得リクエストアクション
	void RequestSelectionAction()
	{
		// 通信前にパケット必須情報をセッターで更新しておく
		ContestBaseInfo info = EL_Singleton<AwardResourceDataManager>.I.GetEvolFestivalData( m_currentIndex );
		EvolFestivalListAction act = new EvolFestivalListAction();
		act.OnComplete += OnCompleteRequestAction;
		act.PrepareData( info.rankingId );
		act.Connect();
	}
	void OnCompleteRequestAction( int result )
	{
		// リクエスト失敗のハンドリング
		if ( result < 0 )
		{
			// In the dialog callback, 0 returns to the previous state; any other answer repeats
			// the whole list request.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result, ( int _result ) =>
			{
				// リトライしない場合は戻る
				if ( _result == 0 )
				{
					EL_Singleton<AwardManager>.I.PushNextAreaState( EL_Singleton<AwardManager>.I.GetPrevStateType() );
				}
				// リトライする場合は再度同期
				else
				{
					RequestSelectionAction();
				}
			}, 0 );
			return;
		}


		// リクエスト成功の場合

		m_isCompleteDownloadTexture = false;
		m_isCompleteDownloadAssets  = false;

		// テクスチャのダウンロードリクエスト
		RequestTextureDownload( delegate
			{
				m_isCompleteDownloadTexture = true;
				OnCompleteResourceDownload();
			});

		ContestBaseInfo info = EL_Singleton<AwardResourceDataManager>.I.GetEvolFestivalData( m_currentIndex );

		// リソースのダウンロードリクエスト
		if ( info == null || info.data == null || string.IsNullOrEmpty( info.data.FileName ) )
		{
			// 失敗してしまったら終了
			return;
		}
		// An asset that is already cached sets its flag at once instead of downloading again.
		if ( EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( info.data.FileName ) == null )
		{
			// ダウンロードしていないのでダウンロード
			EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_EvolFestivalSelectionAsset( m_currentIndex, delegate
				{
					m_isCompleteDownloadAssets = true;
					OnCompleteResourceDownload();
				});
		}
		else
		{
			// すでにダウンロード済みなのでフラグを立てておく
			m_isCompleteDownloadAssets = true;
			OnCompleteResourceDownload();
		}
	}

	void RequestTextureDownload( System.Action _onComplete )
	{
		List<EvolFestivalData> list = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
		// With no entries, the callback runs at once so the image flag cannot block the window.
		if ( list == null || list.Count == 0 )
		{
			if ( _onComplete != null )
			{
				_onComplete();
			}
			return;
		}

		// 一枚絵のサムネイルパス
		List<string> pathList = new List<string>();
		for ( int i = 0; i < list.Count; i++ )
		{
			if ( !string.IsNullOrEmpty( list[ i ].imgPath ) )
			{
				pathList.Add( list[ i ].imgPath );
			}
		}

		// 賞タイトルの画像パスを追加
		EvolFestivalCategoryData catData = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalCategoryData;
		if ( catData != null && !string.IsNullOrEmpty( catData.GetTitleImagePath() ) )
		{
			pathList.Add( catData.GetTitleImagePath() );
		}

		// Thumbnails with empty paths are skipped, so a list with no image paths and no title
		// image also completes at once.
		if ( pathList.Count == 0 )
		{
			if ( _onComplete != null )
			{
				_onComplete();
			}
			return;
		}

		EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces( pathList, _onComplete, 0 );
	}

	// リソースのダウンロード完了
	void OnCompleteResourceDownload()
	{
		// The two downloads can finish in either order; the window is built only on the call that
		// sees both flags set.
		if ( m_isCompleteDownloadAssets && m_isCompleteDownloadTexture )
		{
			InitializeUI();
		}
	}

	// UIの初期化
	void InitializeUI()
	{
		AwardUIManager uim = EL_Singleton<AwardUIManager>.GetInstance();
		bool initResult = false;

		// ウィンドウはUIManagerで管理してやりくりしていく
		if ( uim.HasController( typeof( EvolFestivalListWindowController ) ) )
		{
			m_ctrl = uim.GetController<EvolFestivalListWindowController>();
			initResult  = m_ctrl.Initialize( m_currentIndex );
			if ( !initResult )
			{
				OpenErrorDialog();
			}
		}
		else
		{
			GameObject obj = new GameObject();
			obj.name = "EvolFestivalListWindowController";
			Transform tra = obj.transform;
			tra.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
			Utils.InitTransform( tra );

			m_ctrl = obj.AddComponent<EvolFestivalListWindowController>();
			uim.RegisterWindowController( m_ctrl );
			initResult = m_ctrl.Initialize( m_currentIndex );
			if ( !initResult )
			{
				OpenErrorDialog();
			}
		}
	}

	// 次のステートを返す
	public override System.Type GetNextState()
	{
		return EL_Singleton<AwardManager>.I.GetTopState();
	}

	// ステート終了
	public override void Exit()
	{
		// Page-view data is saved only while the manager singleton is still valid.
		if ( EL_Singleton<AwardManager>.IsValid() )
		{
			EL_Singleton<AwardManager>.I.SavePageViewData();
		}
	}
}
