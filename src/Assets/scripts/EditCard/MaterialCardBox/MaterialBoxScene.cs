/*
 * Runs the material-box screen as a singleton. Enter waits for card data, then builds the window,
 * removes the top menu and category window, loads small images and fades in. Exit refreshes the
 * card list, destroys the window and runs the exit callback. RequestMaterialBoxPutIn sends the
 * deduplicated card ids to the server. On success it drops those cards locally, re-sorts, reloads
 * images, refreshes the player status and finally runs the completion callback. Network failures
 * offer a retry or switch to the FATAL scene. The buffered cards and callback are kept so that
 * retries and the success handler use the same input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaterialBoxScene : EL_Singleton<MaterialBoxScene> {

	public enum MaterialBox
	{
		DECK,
		MATERIALBOX,
	}

    #region define

    // 編集カード管理マネージャ
    private EditCardManager Manager
    {
        // The singleton is looked up on every access instead of being cached.
        get { return EL_Singleton< EditCardManager >.GetInstance(); }
    }
    #endregion
	
	//-----------------------------------------------
	// 変数
	//-----------------------------------------------
	private MaterialBoxWindow	m_window = null;
	private System.Action		m_onExit = null;

	/// <summary>
	/// Holds the last put-in request so that a retry can resend it and the success handler can tell
	/// which cards to remove.
	/// </summary>
	private EditCardInfo[]		m_materialBoxInfoBuff = null;
	private System.Action		m_onCompleteMaterialBox = null;

	//-----------------------------------------------
    protected override void Initialize()
	{
	}
	//-----------------------------------------------
	public void Refresh()
    {
		m_window.Refresh();
	}
	//-----------------------------------------------
	public void Enter( System.Action onExit )
    {
		m_onExit = onExit;
		// Every step inside the callback waits for the card info request to finish, so the window
		// is built only from fresh data.
		Manager.RequestCardInfo( () =>
		{
			SetupEditWindow();
			EL_Singleton< GameManager >.GetInstance().DestroyTopMenu();
			// カテゴリーウインドウ廃棄
			Manager.DestoryCategoryWindow();
			EL_Singleton< EditCardManager >.GetInstance().RequestImageSmallNearCurrentInventoryPage(
				() => {},
				true
			);

			EL_Singleton< FaderManager >.GetInstance().FadeIn_Master( null );
		}, true );
    }
	//-----------------------------------------------
	public void FinishedRequestMaterialBoxCard()
	{
		EL_Singleton< FaderManager >.GetInstance().FadeIn_Master( null );
	}
	//-----------------------------------------------
	private void SetupEditWindow()
	{
		// The window sits under the edit card manager at z -100 and is given Exit as its close
		// action.
		m_window = ( Instantiate( Resources.Load( "Prefabs/EditCard/MaterialBox/MaterialBoxWindow" ) ) as GameObject ).GetComponent<MaterialBoxWindow>();
		m_window.transform.parent = Manager.transform;
		m_window.transform.localPosition = new Vector3( 0.0f, 0.0f, -100.0f );
		m_window.Initialize( Exit );
    }
	public void Exit()
	{
		// Relies on Enter having set both m_window and m_onExit.
		EL_Singleton< EditCardManager >.GetInstance().RefreshCardListData();

		Destroy( m_window.gameObject );
		m_window = null;
		m_onExit();
	}


	//-----------------------------------------------
	// カードをジェムに送る前の残カードを登録する処理群
	//-----------------------------------------------
	public void RequestMaterialBoxPutIn( EditCardInfo[] infos, System.Action onComplete ){
		m_materialBoxInfoBuff = infos;
		m_onCompleteMaterialBox = onComplete;
		
		// Repeated ids are sent once, so ids [5, 5, 9] are sent as [5, 9].
		ArrayList list = new ArrayList();
		foreach ( EditCardInfo info in m_materialBoxInfoBuff ) {
			if ( list.Contains( info.id ) ) {
				continue;
			}
			list.Add( info.id );
		}
		NetworkRequestManager.GetInstance().requestMaterialBoxPutIn( AbstractNetworkAction.userId, 0, list,
			FinishedRequestMaterialBoxPutIn , ErrorRequestMaterialBoxPutIn );
	}
	
	public void FinishedRequestMaterialBoxPutIn(){

		// カードID取得
		List< int > cardIds = new List<int>();

		// A null or empty buffer does nothing here, so neither the status refresh nor
		// m_onCompleteMaterialBox runs.
		if( m_materialBoxInfoBuff != null && m_materialBoxInfoBuff.Length > 0 ){

			// ユニークID取得(差し引くElemCountを同じIDでまとめる)
			List< long > uniqueUID = new List<long>();
			List< EditCardInfo > uniqueInfo = new List<EditCardInfo>();

			// Two sets are built: cardIds holds the distinct card kinds whose images are reloaded,
			// and uniqueUID holds the distinct instance ids removed below.
			foreach( EditCardInfo info in m_materialBoxInfoBuff ){
				if( !cardIds.Contains( info.cardID ) ){
					cardIds.Add( info.cardID );
				}
				if( uniqueUID.Contains( info.id ) ){
					continue;
				}
				uniqueInfo.Add( info );
				uniqueUID.Add( info.id );
			}

			// 進化やたまごで消える予定であったカードも再取得
			if( m_window.evolveDecompoInfoList != null ){
				List< EditCardInfo > evolveDecompoIndoList = m_window.evolveDecompoInfoList;
				int evolveDecompoInfoListCount = evolveDecompoIndoList.Count;
				for(int i = 0; i < evolveDecompoInfoListCount;i++ ){
					EditCardInfo evolveDecompoInfo = evolveDecompoIndoList[i];
					if( !cardIds.Contains( evolveDecompoInfo.cardID ) ){
						cardIds.Add( evolveDecompoInfo.cardID );
					}
				}
			}

			// The sort type is reset before removal, so the following Sort uses the reset type.
			// After sorting, images for cardIds are requested, and their callback starts the
			// player status refresh, whose handler finishes the flow.
			EL_Singleton< EditCardManager >.GetInstance().ResetMaterialBoxSortType();

			// 再登録するのでここでカード情報は消しておく
			// ソート前でないといけないぽ
			EL_Singleton< EditCardManager >.GetInstance().RemoveCardInfos( uniqueUID );

			// ソートしておく
			EL_Singleton< EditCardManager >.GetInstance().Sort( EL_Singleton< EditCardManager >.GetInstance().GetSortType() );

			// カードTexture
			EL_Singleton< EditCardManager >.GetInstance().RequestImageSmallNearCurrentInventoryPage(
				() => {
				
				//プレイヤー情報を更新
				EL_Singleton< PlayersStatus > .GetInstance().NetworkRequest_UserStatusData( FinishedRequestUserStatusData);
				},true, cardIds.ToArray() );
		}
	}
	
	//-----------------------------------------------
	public void ErrorRequestMaterialBoxPutIn( int state )
	{
		// "Close" switches to the FATAL scene, and any other choice resends the buffered cards
		// with the same completion callback.
		EL_Singleton< DialogManager >.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.NETWORK_ERR_TYPE.RETRY , state , onCompleteHandle :
         (int _result) =>
        {
			//「閉じる」選択した場合はメンテ画面へ
			if( _result == DialogManager.RESULT_NO ){
            	EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
            //「再チャレンジ」選択した場合はもう一度同じ処理を実行
			} else {
				RequestMaterialBoxPutIn( m_materialBoxInfoBuff , m_onCompleteMaterialBox );
			}
        } ,
        subErrorCode : 0 );
	}

	private void FinishedRequestUserStatusData( int result ){
		// A negative result opens the same retry dialog, and a retry repeats only the status
		// request, not the put-in.
		if( result < 0 ){
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.NETWORK_ERR_TYPE.RETRY , result , onCompleteHandle :
         (int _result) =>
         		{
					//「閉じる」選択した場合はメンテ画面へ
					if( _result == DialogManager.RESULT_NO ){
                    	EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
                    //「再チャレンジ」選択した場合はもう一度同じ処理を実行
					} else {
						EL_Singleton< PlayersStatus > .GetInstance().NetworkRequest_UserStatusData( FinishedRequestUserStatusData);
					}
         		} ,
         subErrorCode : 0 );
			return;
		}
		
		// The completion callback runs here alone, after both the put-in and the status refresh
		// have succeeded.
		m_onCompleteMaterialBox();
	}
#region 素材合換
	//-----------------------------------------------
	// カード交換スクリプト
	//-----------------------------------------------
	public void changeCardBox(){
		// This and the two delegating methods below need the window that Enter created, and they
		// fail after Exit has cleared it.
		m_window.changeCardBox();
	}

	public int[] GetNoReleaseCardIds(){
		return m_window.GetNoReleaseCardIds();
	}

	public bool IsMaterialCard( EditCardInfo cardInfo )
	{
		return m_window.IsMaterialCard( cardInfo );
	}

	#endregion

}
