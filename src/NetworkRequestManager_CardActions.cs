/*
 * Sends card and clear-deck requests to the server and hands each result to a callback the caller
 * supplies. Most request methods follow the same sequence: set that operation's status field to
 * ACCEPTED, store the success delegate in a field, build the POST fields, call request2Server on a
 * new action object, and wrap its WaitForNetworkConnection in an IteratorTasks.Task that runs as a
 * coroutine on gameObject. The status becomes REQUESTED just before the coroutine starts. The
 * task's OnComplete handler acts only when the transfer fails: it turns the error into a status
 * code with ExceptionHandler and reports that code to the caller. The matching recieve/receive
 * method invokes the stored delegate once, clears it, and sets the status to REQUESTEND. Each
 * operation has only one delegate field, so starting the same operation again before it ends
 * replaces the earlier caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class NetworkRequestManager
{
	#region ClearDeckByQuest
	/////////////////////////////////// クエスト用クリアーデッキ取得
	/**
	 * クリアデッキデータ取得で呼び出す
	 */
	public void recieveClearDeckDataByQuest(int result, ClearDeckData data){
		// The delegate is cleared after it is called, so it runs at most once. A later duplicate
		// receive only resets the status.
		if (m_clearDeckDataByQuestDelegate != null) {
			m_clearDeckDataByQuestDelegate(result, data);
			m_clearDeckDataByQuestDelegate = null;
		}
		// REQUESTEND is set even when no delegate was waiting, so code that polls the status field
		// still sees the request finish.
		requestClearDeckByQuestStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region ClearDeckPostFavorite
	//////// クリアデッキのお気に入りポスト処理
	/**
	 * クリアデッキのお気に入りポストリクエスト開始直後に呼び出す
	 */
	public void requestClearDeckPostFavorite(List<long> addList, List<long> rmList, ClearDeckPostFavoriteDelegate _postFavoriteDelegate)
	{
		// The status moves from ACCEPTED to REQUESTED. It ends as REQUESTEND on a normal finish,
		// or as the code ExceptionHandler returns on a transport error.
		requestClearDeckPostFavoriteStatus = NETWORKREQUESTSTATUS_ACCEPTED;
		
		// The delegate is kept in a field so that both the error closure below and
		// recieveClearDeckPostFavorite reach the same callback. Whichever of them fires first
		// clears it.
		m_clearDeckPostFavoriteDelegate = _postFavoriteDelegate;
		
		//アクションクラス
		ClearDeckPostFavoriteAction clearDeckPostFavoriteAction = new ClearDeckPostFavoriteAction();
		// The action packs the added and removed ID lists into its own post data. The other
		// requests here build a PostData ArrayList themselves.
		clearDeckPostFavoriteAction.CreatePostData(addList, rmList);
		//窓口にデータを送る
		clearDeckPostFavoriteAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(clearDeckPostFavoriteAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			// Only a failed transfer is handled here. When t.Error is null the closure does
			// nothing, and the result arrives through recieveClearDeckPostFavorite.
			if (t.Error != null)
			{
				// The code from ExceptionHandler is stored in the status field and also passed to
				// the delegate, so the caller and any poller see the same value.
				requestClearDeckPostFavoriteStatus = ExceptionHandler(t.Error);
				if(m_clearDeckPostFavoriteDelegate != null){
					m_clearDeckPostFavoriteDelegate(requestClearDeckPostFavoriteStatus);
					m_clearDeckPostFavoriteDelegate = null;
				}
			}
		});
		// REQUESTED is set after the task is built but before the coroutine starts, so the status
		// reads REQUESTED for the whole time the connection is pending.
		requestClearDeckPostFavoriteStatus = NETWORKREQUESTSTATUS_REQUESTED;
		// Each request gets a new CancellationTokenSource, so cancelling one task does not affect
		// the tasks of other requests.
		task.Cancellation = new IteratorTasks.CancellationTokenSource();
		// The task runs as a Unity coroutine on this gameObject, which steps
		// WaitForNetworkConnection forward frame by frame.
		gameObject.StartCoroutine(task);
	}
	/**
	 * クリアデッキのポスト通信おくり終わった時に呼び出す
	 */
	public void recieveClearDeckPostFavorite(int result){
		// The result code is passed through unchanged. The delegate is then cleared so that a
		// duplicate call cannot fire it again.
		if (m_clearDeckPostFavoriteDelegate != null) {
			m_clearDeckPostFavoriteDelegate(result);
			m_clearDeckPostFavoriteDelegate = null;
		}
		requestClearDeckPostFavoriteStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region FavoriteClearDeckData
	/////////////////////////////////// お気に入りクリアデッキ取得
	/**
     * お気に入りクリアデッキデータ取得リクエスト開始直後に呼び出す
     */
	public void requestFavoriteClearDeckData(int userId ,FavoriteClearDeckDataDelegate _clearDeckDataDelegate)
    {
        // This reuses the ACCEPTED, REQUESTED, REQUESTEND sequence, with
        // requestFavoriteClearDeckStatus as the status field.
        requestFavoriteClearDeckStatus = NETWORKREQUESTSTATUS_ACCEPTED;
        m_favoriteClearDeckDataDelegate = _clearDeckDataDelegate;

        FavoriteClearDeckDataAction favoriteClearDeckDataAction = new FavoriteClearDeckDataAction();
		
		ArrayList f_arr = new ArrayList();
		// The user ID is sent under the key "i", the same key the warehouse requests use for it.
		f_arr.Add(new PostData("i",userId));
		
        // Passing null as the second argument means no JSON body is sent; only the form fields in
        // f_arr go out.
        favoriteClearDeckDataAction.preparePostData(f_arr, null);
        favoriteClearDeckDataAction.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(favoriteClearDeckDataAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t)
        {
            if (t.Error != null)
            {
                requestFavoriteClearDeckStatus = ExceptionHandler(t.Error);
                if (m_favoriteClearDeckDataDelegate != null)
                {
                    // On error the callback gets a new, empty FavoriteClearDeckData rather than
                    // null, together with the ExceptionHandler code.
                    m_favoriteClearDeckDataDelegate(requestFavoriteClearDeckStatus, new FavoriteClearDeckData());
                    m_favoriteClearDeckDataDelegate = null;
                }
            }
        });
        requestFavoriteClearDeckStatus = NETWORKREQUESTSTATUS_REQUESTED;
        task.Cancellation = new IteratorTasks.CancellationTokenSource();
        gameObject.StartCoroutine(task);
	}
	
	/**
	 * お気に入りクリアデッキデータ取得終了時に呼び出す
	 */
	public void recieveFavoriteClearDeckData(int result, FavoriteClearDeckData data){
		// This passes the server's result and data to the stored callback once, then clears it.
		if (m_favoriteClearDeckDataDelegate != null) {
			m_favoriteClearDeckDataDelegate(result,data);
			m_favoriteClearDeckDataDelegate = null;
		}
		requestFavoriteClearDeckStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region EvolMapData
	/////////////////////////////////// 進化マップデータ取得(エボマス)
	/**
     * 進化マップデータ取得リクエスト開始直後に呼び出す
     */
	public void requestEvolMapData(int _aimCardId ,EvolMapDataDelegate _evolMapDataDelegate)
    {
        // The evolution map request follows the same status sequence, using requestEvolMapStatus.
        requestEvolMapStatus = NETWORKREQUESTSTATUS_ACCEPTED;
        m_evolMapDelegate = _evolMapDataDelegate;

        EvolMapDataAction evolMapDataAction = new EvolMapDataAction();
		
		ArrayList f_arr = new ArrayList();
		// Only one field is posted: the target card ID, under "aimCardId".
		f_arr.Add(new PostData("aimCardId",_aimCardId));
		
        evolMapDataAction.preparePostData(f_arr, null);
        evolMapDataAction.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(evolMapDataAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t)
        {
            if (t.Error != null)
            {
                requestEvolMapStatus = ExceptionHandler(t.Error);
                if (m_evolMapDelegate != null)
                {
                    // As with the favorite deck request, a failure delivers an empty EvolMapData
                    // instead of null.
                    m_evolMapDelegate(requestEvolMapStatus, new EvolMapData());
                    m_evolMapDelegate = null;
                }
            }
        });
        requestEvolMapStatus = NETWORKREQUESTSTATUS_REQUESTED;
        task.Cancellation = new IteratorTasks.CancellationTokenSource();
        gameObject.StartCoroutine(task);
	}
	
	/**
	 * 進化マップデータ取得終了時に呼び出す
	 */
	public void recieveEvolMapData(int result, EvolMapData data){
		// This delivers the map data to the waiting callback once, then clears the field.
		if (m_evolMapDelegate != null) {
			m_evolMapDelegate(result,data);
			m_evolMapDelegate = null;
		}
		requestEvolMapStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region ClearDeckPostData
	//////// クリアデッキのポスト処理
	/**
	 * クリアデッキのポストリクエスト開始直後に呼び出す
	 */
	public void requestClearDeckPostData(ClearDeckPostData data, ClearDeckDataPostDelegate _clearDeckDataPostDelegate)
	{
        // The clear-deck post uses its own status field, so it does not interfere with the
        // favorite post above.
        requestClearDeckPostStatus = NETWORKREQUESTSTATUS_ACCEPTED;

        m_clearDeckDataPostDelegate = _clearDeckDataPostDelegate;
		
		//アクションクラス
		ClearDeckDataPostAction clearDeckDataPostAction = new ClearDeckDataPostAction();
		// The action turns the deck data into a JSON object, which becomes the request body.
		JSONObject postData = clearDeckDataPostAction.CreatePostData(data);
		// The form-field list is empty here; everything is sent in the JSON body passed as the
		// second argument.
		clearDeckDataPostAction.preparePostData(new ArrayList(), postData);
		//窓口にデータを送る
		clearDeckDataPostAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(clearDeckDataPostAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
                // On a transport failure the callback gets only the status code, because this
                // operation returns no data.
                requestClearDeckPostStatus = ExceptionHandler(t.Error);
				if(m_clearDeckDataPostDelegate != null){
					m_clearDeckDataPostDelegate(requestClearDeckPostStatus);
					m_clearDeckDataPostDelegate = null;
				}
			}
		});
        requestClearDeckPostStatus = NETWORKREQUESTSTATUS_REQUESTED;
		task.Cancellation = new IteratorTasks.CancellationTokenSource();
		gameObject.StartCoroutine(task);
	}
	/**
	 * クリアデッキのポスト通信おくり終わった時に呼び出す
	 */
	public void recieveClearDeckPostData(int result){
		// This calls the stored callback with the server result, once, and then clears it.
		if (m_clearDeckDataPostDelegate != null) {
			m_clearDeckDataPostDelegate(result);
			m_clearDeckDataPostDelegate = null;
		}
		requestClearDeckPostStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region 預かりカードリスト取得
    //預かりリストリクエスト
    /**
     * 預かりリストリクエスト開始直後に呼び出す
     */
    public void requestReserveCardList(long cardID, ReserveCardListDelegate reserveCardListDelegate)
    {
        // The reserve-card list request follows the same ACCEPTED, REQUESTED, REQUESTEND sequence.
        requestReserveCardListStatus = NETWORKREQUESTSTATUS_ACCEPTED;
        // The parameter has the same name as the field, so this. is needed to store the callback
        // in the field.
        this.reserveCardListDelegate = reserveCardListDelegate;

        ReserveCardListAction reserveCardListAction = new ReserveCardListAction();
		
		ArrayList f_arr = new ArrayList();
		// The selected card's ID is sent under "baseusercardid".
		f_arr.Add(new PostData("baseusercardid",cardID));
		
        reserveCardListAction.preparePostData(f_arr, null);
        reserveCardListAction.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(reserveCardListAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t)
        {
            if (t.Error != null)
            {
                requestReserveCardListStatus = ExceptionHandler(t.Error);
                if (reserveCardListDelegate != null)
                {
                    // On failure the callback gets an empty ArrayList, so the list argument is
                    // never null on this path.
                    reserveCardListDelegate(requestReserveCardListStatus, new ArrayList());
                    reserveCardListDelegate = null;
                }
            }
        });
        requestReserveCardListStatus = NETWORKREQUESTSTATUS_REQUESTED;
        task.Cancellation = new IteratorTasks.CancellationTokenSource();
        gameObject.StartCoroutine(task);
    }

    /**
     * 預かりリストリクエスト終了時に呼び出す
     */
    public void receiveReserveCardList(int result, ArrayList reserveCardList)
    {
        // This hands the server's reserve list to the stored callback, then clears the field.
        if (reserveCardListDelegate != null)
        {
            reserveCardListDelegate(result, reserveCardList);
            reserveCardListDelegate = null;
        }
        requestReserveCardListStatus = NETWORKREQUESTSTATUS_REQUESTEND;
    }
	#endregion
    #region 預かりカード選択
    /**
* 預かりカード選択リクエスト開始直後に呼び出す
*/
    public void RequestSetReserveCard(long baseCardID, int cardID, SetReserveCardDelegate setReserveCardDelegate)
    {
        // Choosing a reserve card uses its own status field and delegate field.
        requestSetReserveCardStatus = NETWORKREQUESTSTATUS_ACCEPTED;
        this.setReserveCardDelegate = setReserveCardDelegate;

        SetReserveCardAction setReserveCardAction = new SetReserveCardAction();

        ArrayList f_arr = new ArrayList();
        // Two fields are posted: the base user card ID and the chosen card's ID.
        f_arr.Add(new PostData("baseusercardid", baseCardID));
        f_arr.Add(new PostData("cardId", cardID));

        setReserveCardAction.preparePostData(f_arr, null);
        setReserveCardAction.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(setReserveCardAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t)
        {
            if (t.Error != null)
            {
                requestSetReserveCardStatus = ExceptionHandler(t.Error);
                // Here the field is used through this., so clearing it also stops
                // receiveSetReserveCard from calling it again.
                if (this.setReserveCardDelegate != null)
                {
                    this.setReserveCardDelegate(requestSetReserveCardStatus);
                    this.setReserveCardDelegate = null;
                }
            }
        });
        requestSetReserveCardStatus = NETWORKREQUESTSTATUS_REQUESTED;
        task.Cancellation = new IteratorTasks.CancellationTokenSource();
        gameObject.StartCoroutine(task);
    }

    /**
		 * 預かりカード選択リクエスト終了時に呼び出す
		 */
    public void receiveSetReserveCard(int result)
    {
        // This reports only the result code; the field is cleared after the call.
        if (setReserveCardDelegate != null)
        {
            setReserveCardDelegate(result);
            setReserveCardDelegate = null;
        }
        requestSetReserveCardStatus = NETWORKREQUESTSTATUS_REQUESTEND;
    }
    #endregion
	#region 画像取得用
	/**
	 * 獲得したカードの画像を取得
	 */
	public void requestUserCardImage(ArrayList userCardDataList, int imageSizeType, ImageRequestDelegate imageRequestDelegate)
	{
		// The image size type selects which of four status fields to mark ACCEPTED. A size type
		// that matches no case leaves every status unchanged, but the request is still made.
		switch(imageSizeType){
			case IMAGETYPE_SMALL:
			requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_ACCEPTED;
			break;
			case IMAGETYPE_MIDDLE:
			requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_ACCEPTED;
			break;
			case IMAGETYPE_BIG:
			requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_ACCEPTED;
			break;
			case IMAGETYPE_MIDDLE2:
			requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_ACCEPTED;
			break;
		}
		
		// These shared counters are set to the list's length and to zero before any image is
		// requested.
		totalUserCardCount = userCardDataList.Count;
		cardCount = 0;
		
		// requestImageData receives three methods of this class to create each request, apply each
		// image and report completion, plus the caller's delegate and a starting index of 0.
		requestImageData(userCardDataList, imageSizeType,
		                 createCardImageRequest,
		                 setUserCardImage,
		                 recieveUserCardImage,
		                 imageRequestDelegate,
		                 0);
		
		// REQUESTED is set only after requestImageData returns, and for the same size type that
		// was marked ACCEPTED above.
		switch(imageSizeType){
			case IMAGETYPE_SMALL:
			requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_REQUESTED;
			break;
			case IMAGETYPE_MIDDLE:
			requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_REQUESTED;
			break;
			case IMAGETYPE_BIG:
			requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_REQUESTED;
			break;
			case IMAGETYPE_MIDDLE2:
			requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_REQUESTED;
			break;
		}
	}
	
	/**
	 * 獲得したカードの画像を受け取った時に呼び出す
	 */
	public void recieveUserCardImage(int result, int imageSizeType)
	{
		// Only IMAGENOTFOUNDERROR is kept as its own status. Any other result, including other
		// error codes, sets the matching status to REQUESTEND.
		switch(imageSizeType){
			case IMAGETYPE_SMALL:
			if(result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
			{
				requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}else{
				requestUserCardSmallImageStatus = NETWORKREQUESTSTATUS_REQUESTEND;
			}
			break;
			case IMAGETYPE_MIDDLE:
			if(result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
			{
				requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}else{
				requestUserCardMiddleImageStatus = NETWORKREQUESTSTATUS_REQUESTEND;
			}
			break;
			case IMAGETYPE_BIG:
			if(result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
			{
				requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}else{
				requestUserCardBigImageStatus = NETWORKREQUESTSTATUS_REQUESTEND;
			}
			break;
			case IMAGETYPE_MIDDLE2:
			if(result == NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR)
			{
				requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
			}else{
				requestUserCardMiddleImage2Status = NETWORKREQUESTSTATUS_REQUESTEND;
			}
			break;
		}
	}
	#endregion
	#region すべてのカードの販売
	/**
	* すべてのカードの販売リクエスト開始直後に呼び出す
	*/
	public void requestCardSell(ArrayList cardIdList,ArrayList materiaBoxCardIDs,ArrayList materiaBoxCardCount,ArrayList materiaBoxCardholdCount , CardSellDelegate _cardSellDelegate, CardSellErrorDelegate _cardSellErrorDelegate)
	{
		// Selling stores only the success callback in a field. The error callback goes to the
		// action and is captured by the closure below.
		requestCardSellStatus = NETWORKREQUESTSTATUS_ACCEPTED;

		cardSellDelegate = _cardSellDelegate;

		// Both ID strings start empty. A field is added to arr only when its source list has
		// entries.
		string u_cardids = string.Empty;
		string mibox_cardids = string.Empty;
		ArrayList arr = new ArrayList();
		
		//u_cardid
		if(cardIdList.Count > 0)
		{
			// The IDs are joined with commas. For example, IDs 12 and 34 produce "12,34,", and the
			// Substring below removes the trailing comma to give "12,34".
			for(int i=0; i<cardIdList.Count; i++)
			{
				// The list must hold boxed long values; any other boxed type makes this cast throw
				// InvalidCastException.
				long v = (long)cardIdList[i];
				u_cardids += v + ",";
			}
			// The Count check above keeps this Substring from running on an empty string. With no
			// card IDs, "usercardid" is not posted at all.
			u_cardids = u_cardids.Substring(0, u_cardids.Length - 1);
			arr.Add(new PostData("usercardid", u_cardids));
		}

		//素材ボックスのカードIDを添える
		if(materiaBoxCardIDs.Count > 0)
		{
			for(int i=0; i<materiaBoxCardIDs.Count; i++)
			{
				// The three lists are read in parallel, so the count and hold lists need at least
				// as many entries as the ID list. For example, IDs [5,6], counts [2,1] and holds
				// [10,3] produce "5|2|10,6|1|3" after trimming.
				mibox_cardids += materiaBoxCardIDs[i] + "|" + materiaBoxCardCount[i] + "|" + materiaBoxCardholdCount[i] + ",";
			}
			mibox_cardids = mibox_cardids.Substring(0, mibox_cardids.Length - 1);
			arr.Add(new PostData("mtrialBoxData", mibox_cardids.ToString()));
		}
		
		CardSellAction cardSellAction = new CardSellAction();
		// The action receives the error callback as well, so it can report failures it detects
		// itself.
		cardSellAction.cardSellErrorDelegate = _cardSellErrorDelegate;


		cardSellAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardSellAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardSellAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// The closure calls the captured _cardSellErrorDelegate parameter, not a field,
				// and passes it the ExceptionHandler code.
				requestCardSellStatus = ExceptionHandler(t.Error);
				if(_cardSellErrorDelegate != null){
					_cardSellErrorDelegate(requestCardSellStatus);
					_cardSellErrorDelegate = null;
				}
			}
		});
		// This request attaches no CancellationTokenSource before the coroutine starts.
		requestCardSellStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}

	/**
	* すべてのカードの販売終了時に呼び出す
	*/
	public void recieveCardSell(int sales, int totalMoney)
	{
		// On success the callback receives the sales value and the new total money.
		if (cardSellDelegate != null)
		{
			cardSellDelegate(sales, totalMoney);
			cardSellDelegate = null;
		}
		requestCardSellStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region カードを倉庫に入れる
	/**
	* カードを倉庫にリクエスト開始直後に呼び出す
	*/
	public void requestCardWarehouse(int userId, int hash, ArrayList cardIdList, int targetWarehouseNo, CardWarehouseDelegate _cardWarehouseDelegate, CardWarehouseErrorDelegate _cardWarehouseErrorDelegate)
	{
		// Storing a card in the warehouse keeps the success callback in a field. The error
		// callback goes to the action and the closure.
		requestCardWarehouseStatus = NETWORKREQUESTSTATUS_ACCEPTED;

		cardWarehouseDelegate = _cardWarehouseDelegate;
		
		string ids = string.Empty;
		// There is no empty check here. An empty cardIdList leaves ids empty, and Substring(0, -1)
		// then throws ArgumentOutOfRangeException, so the list must have at least one entry.
		for(int i=0; i<cardIdList.Count; i++)
		{
			long v = (long)cardIdList[i];
			ids += v + ",";
		}
		// This removes the trailing comma left by the loop, so "7,8," becomes "7,8".
		ids = ids.Substring(0, ids.Length - 1);
		ArrayList arr = new ArrayList();
		arr.Add(new PostData("i", userId));
		// The hash value is sent under "unikey", next to the user ID under "i".
		arr.Add(new PostData("unikey", hash));
		arr.Add(new PostData("usercardid", ids));
		// The destination warehouse number is posted with the card IDs.
		arr.Add(new PostData("warehouseNo", targetWarehouseNo));
		
		CardWarehouseAction cardWarehouseAction = new CardWarehouseAction();
		cardWarehouseAction.cardWarehouseErrorDelegate = _cardWarehouseErrorDelegate;
		
		cardWarehouseAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardWarehouseAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardWarehouseAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// The failure code is both stored and passed to the error callback captured from
				// the parameter.
				requestCardWarehouseStatus = ExceptionHandler(t.Error);
				if(_cardWarehouseErrorDelegate != null){
					_cardWarehouseErrorDelegate(requestCardWarehouseStatus);
					_cardWarehouseErrorDelegate = null;
				}
			}
		});
		requestCardWarehouseStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* カードを倉庫に入れる終了時に呼び出す
	*/
	public void recieveCardWarehouse()
	{
		// The success callback takes no arguments; it only signals that the cards were stored.
		if (cardWarehouseDelegate != null)
		{
			cardWarehouseDelegate();
			cardWarehouseDelegate = null;
		}
		requestCardWarehouseStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region 倉庫からカードを取り出す
	/**
	* 倉庫からカードを取り出すリクエスト開始直後に呼び出す
	*/
	public void requestCardWarehouseDraw(int userId, int hash, ArrayList cardIdList, int targetWarehouseNo, CardWarehouseDrawDelegate _cardWarehouseDrawDelegate, CardWarehouseDrawErrorDelegate _cardWarehouseDrawErrorDelegate)
	{
		// Taking cards out of the warehouse posts the same four fields as storing them, and uses
		// separate status and delegate fields.
		requestCardWarehouseDrawStatus = NETWORKREQUESTSTATUS_ACCEPTED;

		cardWarehouseDrawDelegate = _cardWarehouseDrawDelegate;

		
		string ids = string.Empty;
		// As when storing, cardIdList must not be empty, or the Substring call below throws.
		for(int i=0; i<cardIdList.Count; i++)
		{
			long v = (long)cardIdList[i];
			ids += v + ",";
		}
		ids = ids.Substring(0, ids.Length - 1);
		ArrayList arr = new ArrayList();
		arr.Add(new PostData("i", userId));
		// The hash is sent under "unikey" and the warehouse number under "warehouseNo", the same
		// as when storing.
		arr.Add(new PostData("unikey", hash));
		arr.Add(new PostData("usercardid", ids));
		arr.Add(new PostData("warehouseNo", targetWarehouseNo));

		CardWarehouseDrawAction cardWarehouseDrawAction = new CardWarehouseDrawAction();
		cardWarehouseDrawAction.cardWarehouseDrawErrorDelegate = _cardWarehouseDrawErrorDelegate;
		
		cardWarehouseDrawAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardWarehouseDrawAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardWarehouseDrawAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// Failures go to the error callback captured from the parameter, which is then
				// cleared inside the closure.
				requestCardWarehouseDrawStatus = ExceptionHandler(t.Error);
				if(_cardWarehouseDrawErrorDelegate != null){
					_cardWarehouseDrawErrorDelegate(requestCardWarehouseDrawStatus);
					_cardWarehouseDrawErrorDelegate = null;
				}
			}
		});

		requestCardWarehouseDrawStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* 倉庫からカードを取り出す終了時に呼び出す
	*/
	public void recieveCardWarehouseDraw()
	{
		// This signals completion with no data, then clears the field.
		if (cardWarehouseDrawDelegate != null)
		{
			cardWarehouseDrawDelegate();
			cardWarehouseDrawDelegate = null;
		}
		requestCardWarehouseDrawStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region カードを合成
	/**
	* カードを合成リクエスト開始直後に呼び出す
	*/
	public void requestCardCompo(long baseUserCardId,ArrayList cardIdList , ArrayList materiaBoxCardIDs, ArrayList materiaBoxCardCount, ArrayList materiaBoxCardholdCount, CardCompoDelegate _cardCompoDelegate, CardCompoErrorDelegate _cardCompoErrorDelegate)
	{
        // Composition keeps the success callback in a field. The error callback goes to the action
        // and is captured by the closure.
        requestCardCompoStatus = NETWORKREQUESTSTATUS_ACCEPTED;
		
		cardCompoDelegate = _cardCompoDelegate;

		
		string u_cardids = string.Empty;
		string mibox_cardids = string.Empty;
		ArrayList arr = new ArrayList();
		// The base card ID is always posted, as a string. The material fields below are added only
		// when their lists are not empty.
		arr.Add(new PostData("baseusercardid",baseUserCardId.ToString()));
		
		//u_cardid
		if(cardIdList.Count > 0)
		{
			// This uses the same comma joining and trailing-comma trim as selling. An empty
			// cardIdList leaves out "usercardid".
			for(int i=0; i<cardIdList.Count; i++)
			{
				long v = (long)cardIdList[i];
				u_cardids += v + ",";
			}
			u_cardids = u_cardids.Substring(0, u_cardids.Length - 1);
			arr.Add(new PostData("usercardid", u_cardids));
		}

		//素材ボックスのカードIDを添える
		if(materiaBoxCardIDs.Count > 0)
		{
			for(int i=0; i<materiaBoxCardIDs.Count; i++)
			{
				// Each material box entry is "id|count|hold". The count and hold lists must be at
				// least as long as the ID list.
				mibox_cardids += materiaBoxCardIDs[i] + "|" + materiaBoxCardCount[i] + "|" + materiaBoxCardholdCount[i] + ",";
			}
			mibox_cardids = mibox_cardids.Substring(0, mibox_cardids.Length - 1);
			arr.Add(new PostData("mtrialBoxData", mibox_cardids.ToString()));
		}
		
		CardCompoAction cardCompoAction = new CardCompoAction();
		cardCompoAction.cardCompoErrorDelegate = _cardCompoErrorDelegate;
		
		cardCompoAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardCompoAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardCompoAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// A transport error is passed to the captured error callback as the
				// ExceptionHandler code.
				requestCardCompoStatus = ExceptionHandler(t.Error);
				if(_cardCompoErrorDelegate != null){
					_cardCompoErrorDelegate(requestCardCompoStatus);
					_cardCompoErrorDelegate = null;
				}
			}
		});
        requestCardCompoStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* カードを合成終了時に呼び出す
	*/
	public void recieveCardCompo(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray
	                             , bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel
	                             ,int oldPlusLimit ,int newPlusLimit,int oldPlusStatus ,int newPlusStatus , CardCompoAction.ComposedExAwakeData exAwakeData)
	{
		// The composition result is passed to the stored callback in the same order the callback
		// takes it, and the field is then cleared.
		if (cardCompoDelegate != null)
		{
			cardCompoDelegate(totalMoney, composedCardData, userCardDataList, levelUpInfoDataArray
			                  , isAwakeSkillUp, oldAwakeSkillLevel, newAwakeSkillLevel
			                  , oldPlusLimit, newPlusLimit, oldPlusStatus, newPlusStatus , exAwakeData);
			cardCompoDelegate = null;
		}
        requestCardCompoStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
	#region カードを分解
	/**
	* カードを分解リクエスト開始直後に呼び出す
	*/
	public void requestCardDecompo(long baseUserCardId, CardDecompoDelegate _cardDecompoDelegate, CardDecompoErrorDelegate _cardDecompoErrorDelegate)
	{
		// Decomposition posts only the base card ID and keeps the success and error callbacks
		// separate.
		requestCardDecompoStatus = NETWORKREQUESTSTATUS_ACCEPTED;
		
		cardDecompoDelegate = _cardDecompoDelegate;

		ArrayList arr = new ArrayList();
		arr.Add(new PostData("baseusercardid",baseUserCardId.ToString()));
		
		CardDecompoAction cardDecompoAction = new CardDecompoAction();
		cardDecompoAction.cardDecompoErrorDelegate = _cardDecompoErrorDelegate;
		
		cardDecompoAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardDecompoAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardDecompoAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// On failure only the error callback is called; cardDecompoDelegate stays set.
				requestCardDecompoStatus = ExceptionHandler(t.Error);
				if(_cardDecompoErrorDelegate != null){
					_cardDecompoErrorDelegate(requestCardDecompoStatus);
					_cardDecompoErrorDelegate = null;
				}
			}
		});
		requestCardDecompoStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* カードを分解終了時に呼び出す
	*/
	public void receiveCardDecompo(int result, int totalMoney, ArrayList userCardDataList,int addPlace,string url ,string title)
	{
		// This passes the result, money, card list, placement value, url and title straight
		// through, then clears the field.
		if (cardDecompoDelegate != null)
		{
			cardDecompoDelegate(result, totalMoney, userCardDataList, addPlace,url,title);
			cardDecompoDelegate = null;
		}
		requestCardDecompoStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion

	#region スペシャルカードを分解
	/**
	* スペシャルカードを分解リクエスト開始直後に呼び出す
	*/
	public void requestCardDecompoDst(long baseUserCardId, CardDecompoDstDelegate _cardDecompoDstDelegate, CardDecompoDstErrorDelegate _cardDecompoDstErrorDelegate)
	{
		// Special-card decomposition mirrors the plain version, but uses its own status field,
		// delegate field and action type.
		requestCardDecompoDstStatus = NETWORKREQUESTSTATUS_ACCEPTED;
		
		cardDecompoDstDelegate = _cardDecompoDstDelegate;
		
		ArrayList arr = new ArrayList();
		arr.Add(new PostData("baseusercardid",baseUserCardId.ToString()));
		
		CardDecompoDstAction cardDecompoDstAction = new CardDecompoDstAction();
		cardDecompoDstAction.cardDecompoDstErrorDelegate = _cardDecompoDstErrorDelegate;
		
		cardDecompoDstAction.preparePostData(arr, null);
		//窓口にデータを送る
		cardDecompoDstAction.request2Server();
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardDecompoDstAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// Failure reporting goes through the captured error callback, as in the other card
				// operations.
				requestCardDecompoDstStatus = ExceptionHandler(t.Error);
				if(_cardDecompoDstErrorDelegate != null){
					_cardDecompoDstErrorDelegate(requestCardDecompoDstStatus);
					_cardDecompoDstErrorDelegate = null;
				}
			}
		});
		requestCardDecompoDstStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* スペシャルカードを分解終了時に呼び出す
	*/
	public void receiveCardDecompoDst(ArrayList cardDataList ,int randomCount)
	{
		// On success the callback receives the card data list and a count; the field is then
		// cleared.
		if (cardDecompoDstDelegate != null)
		{
			cardDecompoDstDelegate(cardDataList ,randomCount);
			cardDecompoDstDelegate = null;
		}
		requestCardDecompoDstStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion

    #region カードの魔力値削除
    /**
    * カードの魔力値削除リクエスト開始直後に呼び出す
    */
    public void requestCardResetMana(long baseUserCardId, CardResetManaDelegate _delegate)
    {
        // Resetting mana uses a single callback for both outcomes, distinguished by the result
        // code.
        requestCardResetManaStatus = NETWORKREQUESTSTATUS_ACCEPTED;

        // The callback is stored for receiveCardResetMana, and the closure also captures the
        // parameter for the error path.
        cardResetManaDelegate = _delegate;

        ArrayList arr = new ArrayList();
        arr.Add(new PostData("baseusercardid", baseUserCardId.ToString()));

        CardResetManaAction cardResetManaAction = new CardResetManaAction();
        cardResetManaAction.preparePostData(arr, null);
        cardResetManaAction.request2Server();

        IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardResetManaAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t)
        {
            if (t.Error != null)
            {
                requestCardResetManaStatus = ExceptionHandler(t.Error);
                if (_delegate != null)
                {
                    // On a transport error the callback receives the ExceptionHandler code with
                    // null card data, so callers must check the code before using the card.
                    _delegate(requestCardResetManaStatus, null);
                    _delegate = null;
                }
            }
        });
        requestCardResetManaStatus = NETWORKREQUESTSTATUS_REQUESTED;
        gameObject.StartCoroutine(task);
    }

    /**
    * カードの魔力値削除終了時に呼び出す
    */
    public void receiveCardResetMana(int result, UserCardData cardData)
    {
        // On completion the callback gets the server result and the updated card.
        if (cardResetManaDelegate != null)
        {
            cardResetManaDelegate(result, cardData);
            cardResetManaDelegate = null;
        }
        requestCardResetManaStatus = NETWORKREQUESTSTATUS_REQUESTEND;
    }
    #endregion

	#region カードのエクス覚醒スキル削除
	/**
	* カードのエクス覚醒スキル削除リクエスト開始直後に呼び出す
	*/
	public void requestCardDetachExAwake(long baseUserCardId, int awakeSkillId, int attachedIndex, int attachedNum, 
	                                     CardDetachExAwakeDelegate _cardDetachExAwakeDelegate, 
	                                     CardDetachExAwakeErrorDelegate _cardDetachExAwakeErrorDelegate)
	{
		// Detaching an extra awake skill uses a separate status field and separate success and
		// error callbacks.
		requestCardDetachExAwakeStatus = NETWORKREQUESTSTATUS_ACCEPTED;
		
		cardDetachExAwakeDelegate = _cardDetachExAwakeDelegate;

		ArrayList arr = new ArrayList();
		// Here the card ID is posted under "usercardid", not "baseusercardid" as in the compose
		// and decompose requests.
		arr.Add(new PostData("usercardid", baseUserCardId.ToString()));
		// The skill ID, its attached index and the number to remove are posted together with the
		// card ID.
		arr.Add(new PostData("awakeskillid", awakeSkillId));
		arr.Add(new PostData("index", attachedIndex));
		arr.Add(new PostData("num", attachedNum));
		
		CardDetachExAwakeAction cardDetachExAwakeAction = new CardDetachExAwakeAction();
		cardDetachExAwakeAction.cardDetachExAwakeErrorDelegate = _cardDetachExAwakeErrorDelegate;
		
		cardDetachExAwakeAction.preparePostData(arr, null);
		cardDetachExAwakeAction.request2Server();
		
		//サーバーの状態を調べる
		IteratorTasks.Task task = new IteratorTasks.Task<WWW>(cardDetachExAwakeAction.WaitForNetworkConnection).OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				// The failure code goes to the error callback captured from the parameter.
				requestCardDetachExAwakeStatus = ExceptionHandler(t.Error);
				if(_cardDetachExAwakeErrorDelegate != null){
					_cardDetachExAwakeErrorDelegate(requestCardDetachExAwakeStatus);
					_cardDetachExAwakeErrorDelegate = null;
				}
			}
		});
		requestCardDetachExAwakeStatus = NETWORKREQUESTSTATUS_REQUESTED;
		gameObject.StartCoroutine(task);
	}
	
	/**
	* カードのエクス覚醒スキル削除終了時に呼び出す
	*/
	public void receiveCardDetachExAwake(UserCardData baseUserCard, UserCardData detachedUserCard, int addPlace)
	{
		// On success the callback receives the updated base card, the detached card and a
		// placement value, and the field is then cleared.
		if (cardDetachExAwakeDelegate != null)
		{
			cardDetachExAwakeDelegate(baseUserCard, detachedUserCard, addPlace);
			cardDetachExAwakeDelegate = null;
		}
		requestCardDetachExAwakeStatus = NETWORKREQUESTSTATUS_REQUESTEND;
	}
	#endregion
}
