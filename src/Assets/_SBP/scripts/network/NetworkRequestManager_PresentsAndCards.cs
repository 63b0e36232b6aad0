/*
 * Sends the game's present, Pack box, card, warehouse, material box, card-selling and clear-deck
 * requests to the server and routes each answer back to the caller's callback. Every request
 * method follows the same steps: reset its status int to 0, store the caller's callback in a
 * field, build a list of PostData, hand it to a fresh action object and call request2Server, then
 * wrap the action's WaitForNetworkConnection in an IteratorTasks Task, mark the status 1 and start
 * that task as a coroutine. If the task ends with an error, its OnComplete handler reports the
 * code from ExceptionHandler through the same callback. Matching receive methods pass the server's
 * results to the stored callback and set the status to 2. Each kind keeps one callback field, so a
 * new request replaces any callback still waiting from an earlier one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using IteratorTasks;

/// <summary>
/// ネットワークリクエスト管理クラス
/// </summary>
public partial class NetworkRequestManager
{
	#region プレゼント一覧情報取得状態
	/// <summary>
	/// プレゼント一覧情報取得状態
	/// 0：未取得状態
	/// 1：情報取得中
	/// 2：情報取得済み
	/// </summary>
	private int requestPresentDataListStatus;
	
	///<summary>
	/// プレゼント一覧情報を受け取る際のコールバック
	/// この変数は、プレゼント一覧情報を取得したメソッドの処理内で上書きされる
	///</summary>
	private PresentDataListDelegate presentDataListDelegate;
	
	///<summary>
	/// ■プレゼント一覧情報を受け取る
	/// 引数：result			リザルトコード
	///		  presentDataList	プレゼント一覧情報
	/// 返り値：なし
	///</summary>
	public void recievePresentDataList(int result, int total, int pageMax, ArrayList presentDataList)
	{
		// Success path for the present list: the callback stored by the list request gets the
		// server's result code, totals and list unchanged.
		if(presentDataListDelegate != null){
			presentDataListDelegate( result, total, pageMax, presentDataList );
			// Clearing the field makes the callback fire at most once, so a second call with no
			// new request only sets the status to 2 again.
			presentDataListDelegate = null;
		}

		//プレゼント一覧情報取得状態を変更
		requestPresentDataListStatus = 2;
	}
	#endregion

	#region プレゼント受け取り(ボックスへの移動)
	///<summary>
	/// 受け取りプレゼント受け取り状態
	/// 0：要求前
	/// 1：要求中
	/// 2：受信済み
	///</summary>
	private int requestPresentAcceptDataListStatus;

	///<summary>
	/// プレゼント受け取りを受け取る際のコールバック
	/// この変数は、プレゼント受け取りを要求したメソッドの処理内で上書きされる
	///</summary>
	private PresentAcceptDelegate presentAcceptDelegate;

	///<summary>
	/// プレゼント受け取りを要求する
	/// 引数：_userId		ユーザー管理ID
	///		  presentIdArray プレゼント管理ID配列
	/// 返り値：なし
	///</summary>
	public void requestPresentAccept( int userId, long[] presentIdArray, NetworkRequestManager.PresentAcceptDelegate _presentAcceptDelegate )
	{
		//プレゼント一覧情報取得状態を変更
		requestPresentAcceptDataListStatus = 0;
		
		//プレゼント一覧情報を受け取る際のコールバックを設定
		presentAcceptDelegate = _presentAcceptDelegate;

		//プレゼント受け取りクラスを設定
		PresentAcceptAction presentAcceptAction = new PresentAcceptAction();

		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// Key "i" carries the user id here and in every other request in this file that sends one.
		postDataList.Add( new PostData("i", userId) );
		// The ids go to the server as one comma-separated string: for example {1001, 1002, 1005}
		// becomes "1001,1002,1005". An empty array gives an empty string, and the request is still
		// sent with an empty presentid value.
		string[] presentIdStrArray = new string[presentIdArray.Length];
		for( int i=0;i<presentIdArray.Length;++i )
		{
			presentIdStrArray[i] = Convert.ToString( presentIdArray[i] );
		}
		// string.Join only puts commas between items, so no trailing comma has to be trimmed,
		// unlike the card id string built by hand in requestCardExchangeExec.
		string presentIdString = string.Join( ",", presentIdStrArray );
		postDataList.Add( new PostData("presentid", presentIdString) );
		// The action gets its post data before request2Server is called, and every request in this
		// file keeps that order.
		presentAcceptAction.preparePostData( postDataList );
		
		
		//プレゼント一覧情報要求処理を通知
		presentAcceptAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(presentAcceptAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Only a failed task is handled here. On success this handler does
							// nothing and leaves the stored callback for recievePresentAccept to
							// invoke.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestPresentAcceptDataListStatus = ExceptionHandler(task.Error);
								
								// The guard covers the case where the callback has already been
								// used and cleared, or was passed in as null.
								if (presentAcceptDelegate != null) {
									// A failure goes through the same callback as a success, with
									// the ExceptionHandler code as result, two empty lists and a
									// null message. Callers must check the result code, not the
									// lists, to tell an empty success from a network error.
									presentAcceptDelegate.Invoke( requestPresentAcceptDataListStatus, new ArrayList(),new ArrayList() , null );
									// With the field cleared, a late recievePresentAccept for this
									// request finds no callback and only sets the status.
									presentAcceptDelegate = null;
								}
							}
					   });
		
		//プレゼント一覧情報取得状態を変更
		requestPresentAcceptDataListStatus = 1;
		
		// IteratorTasks tasks are iterators, so Unity's StartCoroutine drives
		// WaitForNetworkConnection over frames. The status was set to 1 just before this call, so
		// it reads as in progress for the whole wait.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// プレゼント受け取りを受け取る
	/// 引数：result				リザルトコード
	///		  presentAcceptList	プレゼント一覧情報
	///		  lvUpList			キャラクターのレベルアップ情報
	/// 返り値：なし
	///</summary>
	public void recievePresentAccept(int result, ArrayList presentAcceptList, ArrayList lvUpList, string resultMessage)
	{
		// Success path for present acceptance: the accepted presents, the level-up list and the
		// server message are passed on exactly as received.
		if ( presentAcceptDelegate != null )
		{
			presentAcceptDelegate( result, presentAcceptList, lvUpList, resultMessage );
			// Cleared after the call, so the callback runs at most once per request.
			presentAcceptDelegate = null;
		}

		//プレゼント一覧情報取得状態を変更
		requestPresentAcceptDataListStatus = 2;
	}
	#endregion

	#region Pack受け取り(ボックスへの移動)
	///<summary>
	/// ■Pack受け取りを行うアクション実行中か
	/// 引数：なし
	/// 返り値：Pack受け取り画面の行動が行われていれば、true
	///         行われていなければ、false
	///</summary>
	private bool IsRequestingNewPresentBoxAction()
	{
		// True while any of the four Pack box requests (confirm, moving start, list, accept) has
		// status 1, that is, sent and not yet answered. After a reply the status is 2. After a
		// failure it holds the ExceptionHandler code, so that request stops counting as in
		// progress unless the code happens to be 1.
		return ( m_requestNewPresentBoxConfirmStatus == 1 || m_requestNewPresentBoxMovingStartStatus == 1 ||
				 m_requestNewPresentBoxListStatus == 1 ||
				 m_requestNewPresentBoxAcceptStatus == 1 );
	}

	/// <summary>
	/// Pack受け取り状態
	/// 0：要求前
	/// 1：要求中
	/// 2：情報取得済み
	/// </summary>
	private int m_requestNewPresentBoxConfirmStatus;

	///<summary>
	/// Pack受け取り情報を受け取る際のコールバック
	/// この変数は、Pack受け取り情報を取得したメソッドの処理内で上書きされる
	///</summary>
	private Action<int, int, string> m_newPresentBoxConfirmDelegate;

	#region Pack受取り引き継ぎ
	///<summary>
	/// ■Pack受取り前確認
	/// 引数：  userId        ユーザーID
	///         delegateFunc  受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void RequestNewPresentBoxConfirm( int userId, Action<int, int, string> delegateFunc )
	{
		//Pack受け取り状態を変更
		m_requestNewPresentBoxConfirmStatus = 0;

		//受け取る際のコールバックを設定
		m_newPresentBoxConfirmDelegate = delegateFunc;

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
		};

		//アクションクラスを設定
		var action = new NewPresentMovingConfirmAction();
		// The pre-transfer confirmation posts only the user id.
		action.preparePostData( postDataList );

		//処理を通知
		action.request2Server();

		//エラー取得用コールバック
		Task t = new Task<WWW>(action.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Only network failures are handled here. The server's own answer
							// arrives through ReceiveNewPresentBoxConfirm.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								m_requestNewPresentBoxConfirmStatus = ExceptionHandler(task.Error);
								if ( m_newPresentBoxConfirmDelegate != null )
								{
									// A failure reports the ExceptionHandler code, moveStatus 0
									// and a null message. Because 0 is also the server's value for
									// a transfer that is not complete, only the result code tells
									// a failure from a real "not yet transferred" answer.
									m_newPresentBoxConfirmDelegate( m_requestNewPresentBoxConfirmStatus, 0, null );
									// Clearing the field stops a late ReceiveNewPresentBoxConfirm
									// from calling the same callback a second time.
									m_newPresentBoxConfirmDelegate = null;
								}
							}
					   });

		//プレゼント一覧情報取得状態を変更
		m_requestNewPresentBoxConfirmStatus = 1;

		// Started after the status is set to 1, so IsRequestingNewPresentBoxAction already sees
		// this request as in progress.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■Pack受取り前確認を受け取る
	/// 引数：result	  リザルトコード
	///		  moveStatus  0:引き継ぎ完了していない
	///                   1:引き継ぎ完了している
	///       resultMsg   結果メッセージ。moveStatusの状態によって変化する。
	/// 返り値：なし
	///</summary>
	public void ReceiveNewPresentBoxConfirm( int result, int moveStatus, string resultMsg )
	{
		// Passes the server's result, the transfer flag (0 not finished, 1 finished) and a message
		// whose text depends on that flag.
		if ( m_newPresentBoxConfirmDelegate != null )
		{
			m_newPresentBoxConfirmDelegate( result, moveStatus, resultMsg );
			// The callback runs at most once, and the status then moves to 2, which ends this
			// request's part in IsRequestingNewPresentBoxAction.
			m_newPresentBoxConfirmDelegate = null;
		}

		//Pack受け取り情報取得状態を変更
		m_requestNewPresentBoxConfirmStatus = 2;
	}
	#endregion // Pack受取り引き継ぎ

	#region Pack受取り引き継ぎ開始
	/// <summary>
	/// Pack受け取り状態
	/// 0：要求前
	/// 1：要求中
	/// 2：情報取得済み
	/// </summary>
	private int m_requestNewPresentBoxMovingStartStatus;

	/// <summary>
	/// Pack受け取り情報を受け取る際のコールバック
	/// </summary>
	private Action<int, int, string> m_newPresentBoxMovingStartDelegate;

	///<summary>
	/// ■Pack受取り引き継ぎ開始
	/// 引数：  userId        ユーザーID
	///         delegateFunc  受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void RequestNewPresentBoxMovingStart( int userId, Action<int, int, string> delegateFunc )
	{
		//Pack受け取り状態を変更
		m_requestNewPresentBoxMovingStartStatus = 0;

		//受け取る際のコールバックを設定
		m_newPresentBoxMovingStartDelegate = delegateFunc;

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
		};

		//アクションクラスを設定
		var action = new NewPresentMovingStartAction();
		// Starting the transfer also posts only the user id.
		action.preparePostData( postDataList );

		//処理を通知
		action.request2Server();

		//エラー取得用コールバック
		Task t = new Task<WWW>(action.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; a successful reply is delivered by
							// ReceiveNewPresentBoxMovingStart.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								m_requestNewPresentBoxMovingStartStatus = ExceptionHandler(task.Error);
								if ( m_newPresentBoxMovingStartDelegate != null )
								{
									// A failed start is reported with moveStatus -1 and an empty
									// text. -1 lies outside the server's documented values 0, 1
									// and 2, so callers can spot this case from moveStatus as well
									// as from the result code.
									m_newPresentBoxMovingStartDelegate( m_requestNewPresentBoxMovingStartStatus, -1, string.Empty );
									// Cleared so the callback cannot be invoked again by a later
									// receive.
									m_newPresentBoxMovingStartDelegate = null;
								}
							}
					   });

		//プレゼント一覧情報取得状態を変更
		m_requestNewPresentBoxMovingStartStatus = 1;

		// The coroutine runs the wait. Until it ends, the status stays 1.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■Pack受取り引き継ぎ開始を受け取る
	/// 引数：result	    リザルトコード
	///		  moveStatus    0:引き継ぎ中 1:移行不要状態(もともと引き継ぎ済み) 2:引き継ぎ済み
	///       moveStartText 移行開始結果テキスト
	/// 返り値：なし
	///</summary>
	public void ReceiveNewPresentBoxMovingStart( int result, int moveStatus, string moveStartText )
	{
		// moveStatus from the server is 0 while the transfer is running, 1 when no transfer was
		// needed, and 2 when it has finished.
		if ( m_newPresentBoxMovingStartDelegate != null )
		{
			m_newPresentBoxMovingStartDelegate( result, moveStatus, moveStartText );
			// The callback fires at most once. Afterwards the status is 2.
			m_newPresentBoxMovingStartDelegate = null;
		}

		//Pack受け取り情報取得状態を変更
		m_requestNewPresentBoxMovingStartStatus = 2;
	}
	#endregion // Pack受取り引き継ぎ開始

	/// <summary>
	/// Pack受け取り状態
	/// 0：要求前
	/// 1：要求中
	/// 2：情報取得済み
	/// </summary>
	private int m_requestNewPresentBoxListStatus;

	///<summary>
	/// Pack受け取り情報を受け取る際のコールバック
	/// この変数は、Pack受け取り情報を取得したメソッドの処理内で上書きされる
	///</summary>
	private NewPresentListDelegate m_newPresentBoxListDelegate;

	///<summary>
	/// ■Pack受け取り情報を要求する
	/// 引数：_userId       ユーザー管理ID
	///		  _delegateFunc	受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void RequestNewPresentBoxList( int userId, int pageId, int categoryId, string filterAttr, string filterEvolType, NetworkRequestManager.NewPresentListDelegate delegateFunc )
	{
		//Pack受け取り状態を変更
		m_requestNewPresentBoxListStatus = 0;

		//プレゼント一覧情報を受け取る際のコールバックを設定
		m_newPresentBoxListDelegate = delegateFunc;

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
			new PostData( "pg", pageId ),
			new PostData( "category1", categoryId ),
			new PostData( "attr", filterAttr ),
			new PostData( "cardType", filterEvolType ),
		};

		//アクションクラスを設定
		var action = new NewPresentListAction();
		// Page, category, attribute and card-type filters are posted as given under pg, category1,
		// attr and cardType. Nothing here checks or defaults them.
		action.preparePostData( postDataList );

		//処理を通知
		action.request2Server();

		//エラー取得用コールバック
		Task t = new Task<WWW>(action.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// On failure the list callback receives the ExceptionHandler code,
							// total 0, pageMax 0, an empty list and filterTotal 0.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								m_requestNewPresentBoxListStatus = ExceptionHandler(task.Error);
								m_newPresentBoxListDelegate( m_requestNewPresentBoxListStatus, 0, 0, new ArrayList(), 0 );
								// Clearing the field keeps a later ReceiveNewPresentBoxList from
								// calling the same callback again.
								m_newPresentBoxListDelegate = null;
							}
					   });
		
		//プレゼント一覧情報取得状態を変更
		m_requestNewPresentBoxListStatus = 1;
		
		// Status 1 is set before the coroutine starts, so IsRequestingNewPresentBoxAction reports
		// this request as pending during the wait.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■Pack受け取り情報を受け取る
	/// 引数：result			リザルトコード
	///		  presentDataList	プレゼント一覧情報
	/// 返り値：なし
	///</summary>
	public void ReceiveNewPresentBoxList(int result, int total, int pageMax, ArrayList presentDataList, int filterTotal)
	{
		// Hands over both the overall total and filterTotal, so the callback gets the unfiltered
		// and the filtered counts together with the page data.
		if ( m_newPresentBoxListDelegate != null ){
			m_newPresentBoxListDelegate( result, total, pageMax, presentDataList, filterTotal );
			// Cleared after the call, so each request's callback runs at most once.
			m_newPresentBoxListDelegate = null;
		}

		//Pack受け取り情報取得状態を変更
		m_requestNewPresentBoxListStatus = 2;
	}

	///<summary>
	/// Pack受け取り受け取り状態
	/// 0：要求前
	/// 1：要求中
	/// 2：受信済み
	///</summary>
	private int m_requestNewPresentBoxAcceptStatus;

	///<summary>
	/// Pack受け取りを受け取る際のコールバック
	/// この変数は、Pack受け取りを要求したメソッドの処理内で上書きされる
	///</summary>
	private PresentAcceptDelegate m_newPresentBoxAcceptDelegate;

	///<summary>
	/// Pack受け取りを要求する
	/// 引数：_userId		ユーザー管理ID
	///		  presentIdArray プレゼント管理ID配列
	/// 返り値：なし
	///</summary>
	public void RequestNewPresentBoxAccept( int userId, long[] presentIdArray, NetworkRequestManager.PresentAcceptDelegate delegateFunc )
	{
		//Pack受け取り状態を変更
		m_requestNewPresentBoxAcceptStatus = 0;
		
		//受け取る際のコールバックを設定
		m_newPresentBoxAcceptDelegate = delegateFunc;

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId )
		};
		// The selected ids are joined with commas, as in requestPresentAccept: {7, 8} becomes
		// "7,8", and an empty array becomes an empty string.
		string[] presentIdStrArray = new string[presentIdArray.Length];
		for( int i=0;i<presentIdArray.Length;++i ) {
			presentIdStrArray[i] = Convert.ToString( presentIdArray[i] );
		}
		string presentIdString = string.Join( ",", presentIdStrArray );
		// The joined string goes under presentid, after the user id entry.
		postDataList.Add( new PostData("presentid", presentIdString) );

		//アクションクラスを設定
		var action = new NewPresentAcceptAction();
		// As in every request here, post data is handed over before request2Server.
		action.preparePostData( postDataList );

		//処理を通知
		action.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(action.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only. A successful reply reaches the callback through
							// ReceiveNewPresentBoxAccept.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								m_requestNewPresentBoxAcceptStatus = ExceptionHandler(task.Error);
								// The failure uses the same shape as present acceptance: the
								// ExceptionHandler code, two empty lists and a null message. Both
								// flows use PresentAcceptDelegate, so one handler can serve
								// either.
								m_newPresentBoxAcceptDelegate( m_requestNewPresentBoxAcceptStatus, new ArrayList(), new ArrayList(), null );
								// Cleared so a later receive does not reach the same callback.
								m_newPresentBoxAcceptDelegate = null;
							}
					   });
		
		//プレゼント一覧情報取得状態を変更
		m_requestNewPresentBoxAcceptStatus = 1;
		
		// The status is already 1 here, which IsRequestingNewPresentBoxAction relies on.
		gameObject.StartCoroutine(t);
}
	
	///<summary>
	/// ■Pack受け取りを受け取る
	/// 引数：result				リザルトコード
	///		  presentAcceptList	プレゼント一覧情報
	///		  lvUpList			キャラクターのレベルアップ情報
	/// 返り値：なし
	///</summary>
	public void ReceiveNewPresentBoxAccept(int result, ArrayList presentAcceptList, ArrayList lvUpList, string resultMessage)
	{
		// Passes the server's accepted list, level-up list and message on unchanged.
		if ( m_newPresentBoxAcceptDelegate != null )
		{
			m_newPresentBoxAcceptDelegate( result, presentAcceptList, lvUpList, resultMessage );
			// The callback runs at most once, then the status moves to 2.
			m_newPresentBoxAcceptDelegate = null;
		}

		//Pack受け取り情報取得状態を変更
		m_requestNewPresentBoxAcceptStatus = 2;
	}
	#endregion

	#region カード情報取得

	///<summary>
	/// カード情報状態
	/// 0：未取得状態
	/// 1：カード情報取得中
	/// 2：カード情報取得済み
	///</summary>
	private int requestUserCardDataListStatus;
	
	///<summary>
	/// カード情報を受け取る際のコールバック
	/// この変数は、カード情報取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private UserCardListDelegate userCardListDelegate;
	
	///<summary>
	/// ■カード情報取得指示を行う
	/// 引数：_delegateFunc カード情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestUserCardList( int userId, int hash, NetworkRequestManager.UserCardListDelegate _userCardListDelegate )
	{
		//カード情報取得状態を変更
		requestUserCardDataListStatus = 0;

		//カード情報を受け取る際のコールバックを設定
		userCardListDelegate = _userCardListDelegate;
		
		//カード情報取得クラスを設定
		UserCardListAction userCardAction = new UserCardListAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// The hash argument is posted under unikey.
		postDataList.Add( new PostData("unikey", hash) );

		//POSTデータをセット
		userCardAction.preparePostData( postDataList );
		
		//カード情報要求処理を通知
		userCardAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(userCardAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Only failures are handled here. The card list itself reaches the
							// callback through recieveUserCardList.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestUserCardDataListStatus = ExceptionHandler(task.Error);
								
								if (userCardListDelegate != null) {
									// On failure the callback gets the ExceptionHandler code with
									// an empty card list and two empty nested string lists, never
									// null, so callers can iterate the results without null
									// checks.
									userCardListDelegate.Invoke( requestUserCardDataListStatus,
																 new List<UserCardData>(),
																 new List<List<string>>(),
																 new List<List<string>> () );
									// Cleared so the callback runs only once even if a receive
									// arrives later.
									userCardListDelegate = null;
								}
							}
					   });
		// Gives the task its own CancellationTokenSource, which is set before the task is handed
		// on or started.
		t.Cancellation= new CancellationTokenSource();
		//カード情報状態を変更
		requestUserCardDataListStatus = 1;
		// The task is passed to BattleDataManager's startCoutTime before it starts. The user card
		// list, warehouse card list and exchange card list requests are the only ones in this file
		// that do this.
		EL_Singleton<BattleDataManager>.GetInstance().startCoutTime(t);
		// Starting the coroutine is the last step, after the cancellation source, the status and
		// startCoutTime are all in place.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■カード情報取得指示を受け取る
	/// 引数：result			リザルトコード
	///		  userCardList	カード情報
	/// 返り値：なし
	///</summary>
	public void recieveUserCardList(int result, List<UserCardData> userCardList, List<List<string>> asList, List<List<string>> ssList)
	{
		// Passes the card list and the two nested string lists from the server unchanged.
		if(userCardListDelegate != null){
			userCardListDelegate( result, userCardList, asList, ssList );
			// Clearing the callback makes it fire at most once per request.
			userCardListDelegate = null;
		}
		
		//カード情報取得状態を変更
		requestUserCardDataListStatus = 2;
	}

	#endregion


	#region 倉庫場所情報取得

	///<summary>
	/// 倉庫場所情報状態
	/// 0：未取得状態
	/// 1：倉庫場所情報取得中
	/// 2：倉庫場所情報取得済み
	///</summary>
	private int requestUserWarehouseStatusStatus;
	
	///<summary>
	/// 倉庫場所情報を受け取る際のコールバック
	/// この変数は、倉庫場所情報取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private UserWarehouseStatusDelegate userWarehouseStatusDelegate;
	
	///<summary>
	/// ■倉庫場所情報取得指示を行う
	/// 引数：_userWarehouseStatusDelegate 倉庫場所情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestUserWarehouseStatus(int userId, int hash, NetworkRequestManager.UserWarehouseStatusDelegate _userWarehouseStatusDelegate)
	{
		//倉庫場所情報取得状態を変更
		requestUserWarehouseStatusStatus = 0;
		
		//倉庫場所情報情報を受け取る際のコールバックを設定
		userWarehouseStatusDelegate = _userWarehouseStatusDelegate;
		
		//倉庫場所情報取得クラスを設定
		UserWarehouseStatusAction userWarehouseAction = new UserWarehouseStatusAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// The user id goes under i and the hash under unikey.
		postDataList.Add( new PostData("i", userId) );
		postDataList.Add( new PostData("unikey", hash) );

		//POSTデータをセット
		userWarehouseAction.preparePostData( postDataList );
		
		//倉庫場所情報要求処理を通知
		userWarehouseAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(userWarehouseAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; recieveUserWarehouseStatus handles the server's
							// answer.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestUserWarehouseStatusStatus = ExceptionHandler(task.Error);
								
								if (userWarehouseStatusDelegate != null) {
									// This callback takes only a result code, so on failure it
									// gets the ExceptionHandler code and nothing else.
									userWarehouseStatusDelegate.Invoke(requestUserWarehouseStatusStatus);
									// Cleared so a late recieveUserWarehouseStatus cannot call it
									// again.
									userWarehouseStatusDelegate = null;
								}
							}
					   });
		// Each request gets its own CancellationTokenSource before the task starts.
		t.Cancellation= new CancellationTokenSource();
		//倉庫場所情報取得状態を変更
		requestUserWarehouseStatusStatus = 1;
		
		// The status is 1 while the coroutine waits.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■倉庫場所情報取得指示を受け取る
	/// 引数：result	 リザルトコード
	/// 返り値：なし
	///</summary>
	public void recieveUserWarehouseStatus(int result)
	{
		// The server's result code is the only value passed on.
		if(userWarehouseStatusDelegate != null){
			userWarehouseStatusDelegate( result );
			// Cleared after the call, so the callback fires at most once.
			userWarehouseStatusDelegate = null;
		}
		//倉庫場所情報取得状態を変更
		requestUserWarehouseStatusStatus = 2;
	}
	#endregion

	#region 倉庫場所カード一覧情報取得

	///<summary>
	/// 倉庫場所カード一覧情報状態
	/// 0：未取得状態
	/// 1：倉庫場所カード一覧情報取得中
	/// 2：倉庫場所カード一覧情報取得済み
	///</summary>
	private int requestUserWarehouseCardDataListStatus;
	
	///<summary>
	/// カード一覧情報を受け取る際のコールバック
	/// この変数は、倉庫場所カード一覧情報取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private UserWarehouseCardListDelegate userWarehouseCardListDelegate;
	
	///<summary>
	/// ■倉庫場所カード一覧情報取得指示を行う
	/// 引数：_delegateFunc カード情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestUserWarehouseCardList(int userId, int hash, int targetWarehouseNo, NetworkRequestManager.UserWarehouseCardListDelegate _userWarehouseCardListDelegate)
	{
		//倉庫場所カード一覧情報取得状態を変更
		requestUserWarehouseCardDataListStatus = 0;
		
		//倉庫場所カード一覧情報情報を受け取る際のコールバックを設定
		userWarehouseCardListDelegate = _userWarehouseCardListDelegate;
		
		//倉庫場所カード一覧情報情報取得クラスを設定
		UserWarehouseCardListAction userWarehouseCardListAction = new UserWarehouseCardListAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// The hash goes under unikey, and the warehouse number chooses which warehouse's cards the
		// server lists.
		postDataList.Add( new PostData("unikey", hash) );
		postDataList.Add( new PostData("warehouseNo", targetWarehouseNo) );
		
		//POSTデータをセット
		userWarehouseCardListAction.preparePostData( postDataList );
		
		//倉庫場所カード一覧情報要求処理を通知
		userWarehouseCardListAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(userWarehouseCardListAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; recieveUserWarehouseCardList handles the server's
							// list.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestUserWarehouseCardDataListStatus = ExceptionHandler(task.Error);
								
								if (userWarehouseCardListDelegate != null) {
									// A failure sends the ExceptionHandler code with an empty
									// ArrayList, not null.
									userWarehouseCardListDelegate.Invoke( requestUserWarehouseCardDataListStatus,
																		  new ArrayList() );
									// Cleared so the callback cannot run a second time.
									userWarehouseCardListDelegate = null;
								}
							}
					   });
		t.Cancellation= new CancellationTokenSource();
		//倉庫場所カード一覧情報取得状態を変更
		requestUserWarehouseCardDataListStatus = 1;
		// Like the user card list request, the task is handed to BattleDataManager's startCoutTime
		// before it starts.
		EL_Singleton<BattleDataManager>.GetInstance().startCoutTime(t);
		// The coroutine starts last, after the status is set to 1.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■倉庫場所一覧情報受け取る
	/// 引数：result			        リザルトコード
	/// 返り値：なし
	///</summary>
	public void recieveUserWarehouseCardList(int result, ArrayList userWarehouseCardList)
	{
		// Passes the server's warehouse card list unchanged.
		if(userWarehouseCardListDelegate != null){
			userWarehouseCardListDelegate( result, userWarehouseCardList );
			// The callback runs at most once, then the status is set to 2.
			userWarehouseCardListDelegate = null;
		}
		
		//カード情報一覧情報取得状態を変更
		requestUserWarehouseCardDataListStatus = 2;
	}

	#endregion


	#region 倉庫の解放時処理
	///<summary>
	/// 倉庫の解放、場所の解放ステータス
	/// 0：未取得状態
	/// 1：取得中
	/// 2：取得済み
	///</summary>
	private int requestAddWarehouseStatus;
	
	///<summary>
	/// 倉庫の解放結果を受け取る際のコールバック
	/// この変数は、倉庫の解放指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private AddWarehouseDelegate addWarehouseDelegate;
	
	///<summary>
	/// ■倉庫の解放指示を行う
	/// 引数：_addWarehouseDelegate 倉庫の解放結果を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestAddWarehouse(int userId, int hash, int addWarehouseNo, NetworkRequestManager.AddWarehouseDelegate _addWarehouseDelegate)
	{
		//初期化
		requestAddWarehouseStatus = 0;
		// The callback must be stored before the task starts, because the error handler below
		// reads this field.
		addWarehouseDelegate = _addWarehouseDelegate;
		
		//倉庫解放クラスを設定
		CardWarehouseAddAction cardWarehouseAction = new CardWarehouseAddAction();
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// Only the warehouse number to unlock is posted.
		postDataList.Add( new PostData("warehouseNo", addWarehouseNo) );
		
		//POSTデータをセット
		cardWarehouseAction.preparePostData( postDataList );
		
		//倉庫解放要求処理を通知
		cardWarehouseAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(cardWarehouseAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; receiveAddWarehouse handles the server's answer.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestAddWarehouseStatus = ExceptionHandler(task.Error);
								
								if (addWarehouseDelegate != null) {
									// The callback receives only the ExceptionHandler code.
									addWarehouseDelegate.Invoke(requestAddWarehouseStatus);
									// Cleared so a later receiveAddWarehouse does not call it
									// again.
									addWarehouseDelegate = null;
								}
							}
					   });
		// A fresh cancellation source is attached before the task starts.
		t.Cancellation= new CancellationTokenSource();
		//倉庫解放状態を変更
		requestAddWarehouseStatus = 1;
		
		// The status is 1 for the whole coroutine wait.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■倉庫の解放結果を受け取る
	/// 引数：result	 リザルトコード
	/// 返り値：なし
	///</summary>
	public void receiveAddWarehouse(int result)
	{
		// The unlock result code is passed on unchanged.
		if(addWarehouseDelegate != null){
			addWarehouseDelegate( result );
			// Cleared after the call, so the callback fires once per request.
			addWarehouseDelegate = null;
		}
		//倉庫解放状態を変更
		requestAddWarehouseStatus = 2;
	}
	#endregion

	#region 強化用マテリアルボックス情報取得
	
	///<summary>
	/// マテリアルボックス情報状態
	/// 0：未使用状態
	/// 1：情報取得中
	/// 2：情報取得済み
	///</summary>
	private int requestMaterialBoxListStatus;

	///<summary>
	/// マテリアルボックス情報を受け取る際のコールバック
	/// この変数は、情報取得情報を取得したメソッドの処理内で上書きされる
	///</summary>
	private MaterialBoListDelegate materialBoListDelegate;

	///<summary>
	/// 最後にリクエストしたときのカテゴリID
	///</summary>
	private int nowRequestCategoryId;

	///<summary>
	/// 最後にリクエストしたときの進化タイプ
	///</summary>
	private string nowFilterEvolType;

	///<summary>
	/// 最後にリクエストしたときの属性
	///</summary>
	private string nowFilterAttr;

	///<summary>
	/// ■情報取得情報を要求する
	/// 引数：_userId       ユーザー管理ID
	///		  categoryId	カテゴリID
	///		  filterEvolType	進化タイプ
	///		  zeroFlag	0フラグ
	///		  _materialBoListDelegate	情報取得情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestMaterialBoxList(
		int userId,
		int categoryId,
		string filterEvolType,
		int zeroFlag,
		NetworkRequestManager.MaterialBoListDelegate _materialBoListDelegate,
		string filterAttr = "-1",
		int pageId = 0
	)
	{
		//情報取得情報取得状態を変更
		requestMaterialBoxListStatus = 0;

		//情報取得情報を受け取る際のコールバックを設定
		materialBoListDelegate = _materialBoListDelegate;

		//現在設定しているリクエストの情報をメンバに格納しておく
		nowRequestCategoryId = categoryId;
		// Category, card type and attribute are stored so both the success and the failure path
		// can hand them back with the result. For example, requesting category 3 with card type
		// "1" and attribute "-1" returns 3, "1" and "-1" to the callback. A newer request
		// overwrites these fields.
		nowFilterEvolType    = filterEvolType;
		nowFilterAttr        = filterAttr;

		//情報取得クラスを設定
		MaterialBoxListAction materialBoListAction = new MaterialBoxListAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// Keys sent: i (user id), category1, attr (defaults to "-1"), cardType and zero (the zero
		// flag as given).
		postDataList.Add( new PostData("i", userId) );
		postDataList.Add( new PostData("category1", categoryId) );
		postDataList.Add( new PostData("attr", filterAttr) );
		postDataList.Add( new PostData("cardType", filterEvolType) );
		postDataList.Add( new PostData("zero", zeroFlag) );
		// pg is added only when pageId is nonzero. The default 0 leaves the key out, while pageId
		// 3 posts pg=3.
		if ( pageId != 0 ) {
			postDataList.Add( new PostData("pg", pageId) );
		}

		//POSTデータをセット
		materialBoListAction.preparePostData( postDataList );

		//情報取得要求処理を通知
		materialBoListAction.request2Server();

		//エラー取得用コールバック
		Task t = new Task<WWW>(materialBoListAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Only failures are handled here. A successful reply arrives through
							// recieveMaterialBoxList.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestMaterialBoxListStatus = ExceptionHandler(task.Error);

								if (materialBoListDelegate != null) {
									// The callback is copied to a local and the field cleared
									// before the call. If the callback starts another material box
									// request, the callback it registers is kept and not wiped
									// afterwards.
									var delegateWk = materialBoListDelegate;
									materialBoListDelegate = null;
									// On failure the caller gets the ExceptionHandler code, an
									// empty list, a null SellRewardData and the filters stored for
									// this request.
									delegateWk.Invoke( requestMaterialBoxListStatus,
										new ArrayList(),
										null,
										nowRequestCategoryId,
										nowFilterEvolType,
										nowFilterAttr
									);
								}
							}
					   });

		//情報取得情報取得状態を変更
		requestMaterialBoxListStatus = 1;
		// Here the cancellation source is attached after the status change. Both are plain
		// assignments, so their order makes no difference.
		t.Cancellation = new CancellationTokenSource();

		// Runs the wait as a coroutine, as in the other requests.
		gameObject.StartCoroutine(t);
	}

	///<summary>
	/// 情報取得情報を受け取る
	/// 引数：result			リザルトコード
	///		  materialBoxList	情報取得一覧情報
	/// 返り値：なし
	///</summary>
	public void recieveMaterialBoxList( int result, ArrayList materialBoxList, SellRewardData sellRewardDataSet )
	{
		// Uses the same copy-then-clear order as the error path, so a new request made inside the
		// callback keeps its own callback.
		if ( materialBoListDelegate != null ) {
			var delegateWk = materialBoListDelegate;
			materialBoListDelegate = null;
			// The category and filters passed back are those stored by the latest
			// requestMaterialBoxList call, not values sent by the server.
			delegateWk.Invoke( result, materialBoxList, sellRewardDataSet, nowRequestCategoryId, nowFilterEvolType, nowFilterAttr );
		}
		
		//情報取得情報取得状態を変更
		requestMaterialBoxListStatus = 2;
	}
	#endregion
	
	#region 快箱契約数取得
	///<summary>
	/// 箱数情報状態
	/// 0：未取得状態
	/// 1：箱数情報取得中
	/// 2：箱数情報取得済み
	///</summary>
	private int requestMaterialListStatus;
	
	///<summary>
	/// 箱数情報を受け取る際のコールバック
	/// この変数は、箱数情報を取得したメソッドの処理内で上書きされる
	///</summary>
	private MaterialListDataDelegate materialListDelegate;
	
	///<summary>
	/// ■箱数情報を要求する
	/// 引数：userId ユーザーID
	///		  _materialListDataDelegate	箱数情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestMaterialListData( int userId, NetworkRequestManager.MaterialListDataDelegate _materialListDataDelegate )
	{
		//箱数情報取得状態を変更
		requestMaterialListStatus = 0;
		
		//箱数情報を受け取る際のコールバックを設定
		materialListDelegate = _materialListDataDelegate;
		
		//箱数情報取得クラスを設定
		MaterialListDataAction materialListData = new MaterialListDataAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList();
		// Only the user id is posted.
		postDataList.Add(new PostData("i", userId));
		
		
		//POSTデータをセット
		materialListData.preparePostData(postDataList);
		
		//箱数情報要求処理を通知
		materialListData.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(materialListData.WaitForNetworkConnection)
			.OnComplete((Task<WWW> task) => {
			// Failure path only; recieveMaterialListData handles the server's dictionary.
			if (task.Error != null) {
				//通信失敗によりリクエストとコールバックを削除
				requestMaterialListStatus = ExceptionHandler(task.Error);
				
				if (materialListDelegate != null) {
					// A failure sends the ExceptionHandler code with a new empty Dictionary<int,
					// MaterialListData>, so callers can look up keys without a null check.
					materialListDelegate.Invoke(requestMaterialListStatus, new Dictionary<int,MaterialListData>() );
					// Cleared so a later receive does not call the same callback.
					materialListDelegate = null;
				}
			}
		});
		// Each request gets its own cancellation source.
		t.Cancellation = new CancellationTokenSource();
		//箱数情報取得状態を変更
		requestMaterialListStatus = 1;
		
		// The status is already 1 when the coroutine starts.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■箱数情報を受け取る
	///</summary>
	public void recieveMaterialListData(int result, Dictionary<int, MaterialListData> dict)
	{
		// The server's dictionary is passed on as received.
		if(materialListDelegate != null){
			materialListDelegate( result, dict );
			// Cleared after the call, so the callback runs once per request.
			materialListDelegate = null;
		}
		
		//箱数情報取得状態を変更
		requestMaterialListStatus = 2;
	}
	#endregion

	#region カード売却

	///<summary>
	/// カード売却状態
	/// 0：未取得状態
	/// 1：カード売却中
	/// 2：カード売却済み
	///</summary>
	private int requestCardExchangeStateStatus;
	
	///<summary>
	/// カード売却情報を受け取る際のコールバック
	/// この変数は、カード売却取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private CardExchangeStatusDelegate m_cardExchangeStatusDelegate;
	
	///<summary>
	/// ■カード売却取得指示を行う
	/// 引数：_cardExchangeStatusDelegate カード売却を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestCardExchangeState( int userId, NetworkRequestManager.CardExchangeStatusDelegate _cardExchangeStatusDelegate )
	{
		//カード売却状態を変更
		requestCardExchangeStateStatus = 0;

		//取得目的：開放状態
		const int openStateIndex = 2;
		
		//カード売却情報を受け取る際のコールバックを設定
		m_cardExchangeStatusDelegate = _cardExchangeStatusDelegate;
		
		//カード売却取得クラスを設定
		CardExchangeStatusAction cardExchangeAction = new CardExchangeStatusAction();

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
			new PostData( "unikey", 0 ),
			new PostData( CardExchangeStatusAction.POST_CARDEXCHANGE_OPEN_STATUS, openStateIndex )
		};

		//POSTデータをセット
		cardExchangeAction.preparePostData( postDataList );
		
		//カード売却要求処理を通知
		cardExchangeAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(cardExchangeAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; receiveCardExchangeStatus handles the server's
							// answer. The posted unikey is always 0, and the open-state key is
							// sent with the constant 2.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestCardExchangeStateStatus = ExceptionHandler(task.Error);
								
								if ( m_cardExchangeStatusDelegate != null ) {
									// The callback receives only the ExceptionHandler code.
									m_cardExchangeStatusDelegate.Invoke( requestCardExchangeStateStatus);
								}
							}
					   });
		// A fresh cancellation source is attached before the task starts.
		t.Cancellation= new CancellationTokenSource();
		//カード売却状態を変更
		requestCardExchangeStateStatus = 1;
		
		// The status is 1 for as long as the coroutine waits.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■カード売却取得指示を受け取る
	/// 引数：result	 リザルトコード
	/// 返り値：なし
	///</summary>
	public void receiveCardExchangeStatus( int result )
	{
		if ( m_cardExchangeStatusDelegate != null ) {
			// The server's result code is the only value passed on.
			m_cardExchangeStatusDelegate( result );
		}

		//カード売却状態を変更
		requestCardExchangeStateStatus = 2;
	}
	#endregion



	#region カードリスト(売却用)

	///<summary>
	/// カードリスト状態
	/// 0：未取得状態
	/// 1：カードリスト中
	/// 2：カードリスト済み
	///</summary>
	private int requestCardExchangeListStatus;
	
	///<summary>
	/// カードリスト情報を受け取る際のコールバック
	/// この変数は、カードリスト取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private CardExchangeListDelegate m_cardExchangeListDelegate;
	
	///<summary>
	/// ■カードリスト取得指示を行う
	/// 引数：_cardExchangeListDelegate カードリストを受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestCardExchangeList( NetworkRequestManager.CardExchangeListDelegate _cardExchangeListDelegate )
	{
		//カードリスト状態を変更
		requestCardExchangeListStatus = 0;

		//カードリスト情報を受け取る際のコールバックを設定
		m_cardExchangeListDelegate = _cardExchangeListDelegate;
		
		//カードリストクラスを設定
		CardExchangeListAction cardExchangeAction = new CardExchangeListAction();

		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "unikey", 0 )
		};

		//POSTデータをセット
		cardExchangeAction.preparePostData( postDataList );
		
		//カードリスト要求処理を通知
		cardExchangeAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(cardExchangeAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only. The card list for selling arrives through
							// receiveCardExchangeList.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestCardExchangeListStatus = ExceptionHandler(task.Error);
								
								if ( m_cardExchangeListDelegate != null ) {
									// On failure the data argument is null, not an empty object,
									// unlike the list requests above. CardExchangeListDelegate
									// callers must check the result code or null before reading
									// it.
									m_cardExchangeListDelegate.Invoke( requestCardExchangeListStatus, null );
								}
							}
					   });
		// The cancellation source is attached before startCoutTime receives the task.
		t.Cancellation= new CancellationTokenSource();
		//カードリスト状態を変更
		requestCardExchangeListStatus = 1;
		// One of the three requests in this file that hand the task to BattleDataManager's
		// startCoutTime.
		EL_Singleton<BattleDataManager>.GetInstance().startCoutTime(t);
		// The coroutine is started last.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■カードリスト取得指示を受け取る
	/// 引数：result	 リザルトコード
	/// 返り値：なし
	///</summary>
	public void receiveCardExchangeList( int result, CardExchangeListData data )
	{
		if ( m_cardExchangeListDelegate != null ) {
			// Passes the CardExchangeListData from the server unchanged.
			m_cardExchangeListDelegate.Invoke( result, data );
		}

		//カードリスト状態を変更
		requestCardExchangeListStatus = 2;
	}
	#endregion



	#region 売却実行情報取得

	///<summary>
	/// 売却実行状態
	/// 0：未取得状態
	/// 1：売却実行中
	/// 2：売却実行済み
	///</summary>
	private int requestCardExchangeExecStatus;
	
	///<summary>
	/// 売却実行情報を受け取る際のコールバック
	/// この変数は、売却実行取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private CardExchangeExecDelegate m_cardExchangeExecDelegate;
	
	///<summary>
	/// ■売却実行取得指示を行う
	/// 引数：_cardExchangeExecDelegate 売却実行を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestCardExchangeExec( int userId, List<long> userCardIdList, NetworkRequestManager.CardExchangeExecDelegate _cardExchangeExecDelegate )
	{
		//売却実行状態を変更
		requestCardExchangeExecStatus = 0;
		
		//売却実行情報を受け取る際のコールバックを設定
		m_cardExchangeExecDelegate = _cardExchangeExecDelegate;
		
		//売却実行クラスを設定
		CardExchangeExecAction cardExchangeAction = new CardExchangeExecAction();

		// Builds a comma-separated id list by adding a comma after every id and then dropping the
		// last character. For example {101, 202, 303} becomes "101,202,303," and then
		// "101,202,303".
		string userCardIds = string.Empty;
		// The guard matters: with an empty list, Substring(0, -1) would throw. An empty list skips
		// both the loop and the trim and sends an empty userCardIds.
		if( userCardIdList.Count > 0 )
		{
			for( int index = 0; index < userCardIdList.Count; ++index )
			{
				userCardIds += userCardIdList[ index ] + ",";
			}
			// Removes exactly one trailing comma, which the loop always adds after the last id.
			userCardIds = userCardIds.Substring( 0, userCardIds.Length - 1 );
		}
		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
			new PostData( "unikey", 0 ),
			new PostData( "userCardIds", userCardIds ),
		};

		//POSTデータをセット
		cardExchangeAction.preparePostData( postDataList );
		
		//売却実行要求処理を通知
		cardExchangeAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(cardExchangeAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only; receiveCardExchangeExec handles the server's
							// answer.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestCardExchangeExecStatus = ExceptionHandler(task.Error);
								
								if ( m_cardExchangeExecDelegate != null ) {
									// On failure the card list argument is null, so callers must
									// check the result code before using it.
									m_cardExchangeExecDelegate.Invoke( requestCardExchangeExecStatus, null );
								}
							}
					   });
		// A fresh cancellation source is attached before the task starts.
		t.Cancellation= new CancellationTokenSource();
		//売却実行状態を変更
		requestCardExchangeExecStatus = 1;
		
		// The status is 1 while the sale request waits.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■売却実行取得指示を受け取る
	/// 引数：result	 リザルトコード
	/// 返り値：なし
	///</summary>
	public void receiveCardExchangeExec( int result, List<UserCardData> userCardDataList )
	{
		if ( m_cardExchangeExecDelegate != null ) {
			// Passes the card list returned by the server unchanged.
			m_cardExchangeExecDelegate.Invoke( result, userCardDataList );
		}

		//売却実行状態を変更
		requestCardExchangeExecStatus = 2;
	}
	#endregion 

	#region カード検索(売却用)
	///<summary>
	/// カード検索状態
	/// 0：未取得状態
	/// 1：カード検索中
	/// 2：カード検索済み
	///</summary>
	private int requestCardExchangeTargetStatus;
	
	///<summary>
	/// カード検索情報を受け取る際のコールバック
	/// この変数は、カード検索取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private CardExchangeTargetDelegate m_cardExchangeTargetDelegate;
	
	///<summary>
	/// ■カード検索取得指示を行う
	/// 引数：_cardExchangeTargetDelegate カードリストを受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestCardExchangeTarget( int userId, long targetId, NetworkRequestManager.CardExchangeTargetDelegate _cardExchangeTargetDelegate )
	{
		//カード検索状態を変更
		requestCardExchangeTargetStatus = 0;

		//カード検索情報を受け取る際のコールバックを設定
		m_cardExchangeTargetDelegate = _cardExchangeTargetDelegate;
		
		//カード検索クラスを設定
		CardExchangeTargetAction cardExchangeAction = new CardExchangeTargetAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "i", userId ),
			new PostData( "unikey", 0 ),
			new PostData( "userCardId", targetId )
		};

		//POSTデータをセット
		cardExchangeAction.preparePostData( postDataList );
		
		//カード検索要求処理を通知
		cardExchangeAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(cardExchangeAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Failure path only. The search result arrives through
							// receiveCardExchangeTarget.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestCardExchangeTargetStatus = ExceptionHandler(task.Error);
								
								if ( m_cardExchangeTargetDelegate != null ) {
									// On failure the callback gets the ExceptionHandler code, an
									// empty group name and a null card list.
									m_cardExchangeTargetDelegate.Invoke( requestCardExchangeTargetStatus, string.Empty, null );
								}
							}
					   });
		// Each search gets its own cancellation source.
		t.Cancellation= new CancellationTokenSource();
		//カード検索状態を変更
		requestCardExchangeTargetStatus = 1;
		
		// The status is 1 while the coroutine waits. The posted id is the single card id passed in
		// as targetId.
		gameObject.StartCoroutine(t);
	}
	
	///<summary>
	/// ■カード検索取得指示を受け取る
	/// 引数：result	 リザルトコード
	///       groupName 筺体別名
	///       userCardDataList カードリスト
	/// 返り値：なし
	///</summary>
	public void receiveCardExchangeTarget( int result, string groupName, List<UserCardData> userCardDataList )
	{
		if ( m_cardExchangeTargetDelegate != null ) {
			// Passes the group name and card list from the server unchanged.
			m_cardExchangeTargetDelegate.Invoke( result, groupName, userCardDataList );
		}

		//カード検索状態を変更
		requestCardExchangeTargetStatus = 2;
	}
	#endregion

	#region クリア時デッキ情報取得

	///<summary>
	/// クリア時デッキ情報状態
	/// 0：未取得状態
	/// 1：クリア時デッキ情報取得中
	/// 2：クリア時デッキ情報取得済み
	///</summary>
	private int requestClearDeckByQuestStatus;
	
	///<summary>
	/// クリア時デッキ情報を受け取る際のコールバック
	/// この変数は、クリア時デッキ情報取得指示を行ったメソッドの処理内で上書きされる
	///</summary>
	private ClearDeckDataByQuestDelegate m_clearDeckDataByQuestDelegate;
	
	///<summary>
	/// ■クリア時デッキ情報取得指示を行う
	/// 引数：_clearDeckDataDelegate クリア時デッキ情報を受け取る際のコールバック
	/// 返り値：なし
	///</summary>
	public void requestClearDeckDataByQuest( int questMode, int questId, NetworkRequestManager.ClearDeckDataByQuestDelegate _clearDeckDataDelegate )
	{
		//クリア時デッキ情報情報状態を変更
		requestClearDeckByQuestStatus = 0;
		
		//クリア時デッキ情報を受け取る際のコールバックを設定
		m_clearDeckDataByQuestDelegate = _clearDeckDataDelegate;
		
		//クリア時デッキ情報クラスを設定
		ClearDeckDataByQuestAction clearDeckDataByQuestAction = new ClearDeckDataByQuestAction();
		
		//POST送信データを作成
		ArrayList postDataList = new ArrayList() {
			new PostData( "qt", questMode ),
			new PostData( "qi", questId )
		};
		
		//POSTデータをセット
		clearDeckDataByQuestAction.preparePostData( postDataList );
		
		//クリア時デッキ情報要求処理を通知
		clearDeckDataByQuestAction.request2Server();
		
		//エラー取得用コールバック
		Task t = new Task<WWW>(clearDeckDataByQuestAction.WaitForNetworkConnection)
					  .OnComplete((Task<WWW> task) => {
							// Only failures are handled here. Quest mode and quest id were posted
							// under qt and qi.
							if (task.Error != null) {
								//通信失敗によりリクエストとコールバックを削除
								requestClearDeckByQuestStatus = ExceptionHandler(task.Error);
								
								if ( m_clearDeckDataByQuestDelegate != null ) {
									// On failure the callback gets the ExceptionHandler code and a
									// newly built ClearDeckData, not null.
									m_clearDeckDataByQuestDelegate.Invoke( requestClearDeckByQuestStatus, new ClearDeckData() );
									// Cleared so this callback runs at most once.
									m_clearDeckDataByQuestDelegate = null;
								}
							}
					   });
		// A fresh cancellation source is attached before the task starts.
		t.Cancellation= new CancellationTokenSource();
		//クリア時デッキ情報状態を変更
		requestClearDeckByQuestStatus = 1;
		
		// The coroutine starts after the status is set to 1, as in every request here.
		gameObject.StartCoroutine(t);
	}
	#endregion
}
