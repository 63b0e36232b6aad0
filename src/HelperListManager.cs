/*
 * Fills a scroll list with one item per helper, passes item presses to a caller-supplied delegate,
 * and opens a card status view for the tapped helper's leader card once its images are downloaded.
 * A press records the helper in GameManager and in m_CurrentSelectedHelper, and OnCardTap later
 * opens the status view for that stored helper. While a view is open, currentHelper and the
 * isCardView/isCardViewTap flags reject further presses and taps, and closing the view clears
 * them. CloseList saves the chosen item's y in currentHelperY and Reposition moves it back there,
 * so Reposition is meant to follow CloseList. A dialog counter switches the GUI camera away from
 * the overlay camera while dialogs are open over the status view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HelperListManager : ScrollList {

	/// <summary>
	/// Signature of the gate stored by SetCardTapCallBacks; OnCardTapAction opens a status view
	/// only when the gate returns true.
	/// </summary>
	public delegate bool IsEnableToViewCardStatus();

	[SerializeField]
	private GameObject listItemPrefab;

	[SerializeField]
	private Camera overlayCamera;

	/// <summary>
	/// Assigned in SetHelperListData and invoked without a null check by the item press handler, by
	/// OnCardStatusViewCloseComplete and by OpenListCallback, so SetHelperListData has to run
	/// before any of them.
	/// </summary>
	private OnHelperPressedDelegate _pressedDelegate;
	public delegate void OnHelperPressedDelegate( HelperData helperData );
	
	enum CardImage
	{
		CARD = 0,
		BIG_IMAGE = 1,
		BIG_HIGH = 2,
		BIG_EX01 = 3,              // EXイメージ表示対応
		BIG_EX02 = 4,              // EXイメージ表示対応
		BIG_EX03 = 5,              // EXイメージ表示対応
		MAX,
	}

	private bool loadingTexture = false;
	/// <summary>
	/// Non-null only while a status view is open: set in OpenHelperCardStatus and cleared at the
	/// end of OnCardStatusViewCloseComplete.
	/// </summary>
	private HelperData currentHelper = null;
	/// <summary>
	/// Last helper pressed in the list, confirmed in a status view, or restored by
	/// OpenListCallback; OnCardTap opens the view for this helper.
	/// </summary>
	private HelperData m_CurrentSelectedHelper = null;

	/// <summary>
	/// Local y that the target item had before CloseList moved it; Reposition tweens the item back
	/// to it, and before any CloseList it is 0.
	/// </summary>
	private float currentHelperY;

	/// <summary>
	/// Number of dialogs currently open over the status view; the overlay camera is handed back
	/// only when this drops to zero.
	/// </summary>
	private int dialogCount = 0;
	private bool isCardView = false;
	/// <summary>
	/// True when a new status view may open; cleared on open and set again on close.
	/// </summary>
	private bool isCardViewTap = true;

	private Action m_Callback_BeforeViewCardStatus;
	private Action m_Callback_AfterFinishViewCardStatus;
	private IsEnableToViewCardStatus m_IsEnableToViewCardStatus;

	/// <summary>
	/// カード表示フラグ操作
	/// </summary>
	private void CardView( bool active ) {
		this.isCardView = active;
	}

	/// <summary>
	/// カード表示 Getter
	/// </summary>
	/// <returns>bool 表示中はtrue</returns>
	public bool IsCardView() {
		return this.isCardView;
	}

	/// <summary>
	/// カード表示フラグ操作
	/// </summary>
	public void CardViewTap( bool active ) {
		this.isCardViewTap = active;
	}

	/// <summary>
	/// カード表示 Getter
	/// </summary>
	/// <returns>bool 表示タップをチェックしない場合はtrue</returns>
	public bool IsCardViewTap() {
		return this.isCardViewTap;
	}

	/// <summary>
	/// Loads the HelperListItem prefab from Resources for each entry and positions it by index. An
	/// empty array adds no items, but the swipe range is still set up and the delegate is still
	/// stored.
	/// </summary>
	public void SetHelperListData( HelperData[] helperData, OnHelperPressedDelegate pressedDelegate ) {
		for( int i = 0; i < helperData.Length; i++ ) {
			ScrollListItem addListItem = ((GameObject)UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Stage/HelperListItem") )).GetComponent<ScrollListItem>();
			FixScrollItemPosition( addListItem.gameObject, i );
			SetListItem( addListItem, helperData[ i ] );
			this.m_scrollObjList.Add( addListItem );
		}
		this.SetupSwipeRange();

		_pressedDelegate = pressedDelegate;
	}

	private void SetListItem( ScrollListItem item, HelperData data ) {
		// If the prefab's component is not a HelperListItem, the item is still added to the list
		// but gets no data and no handlers.
		HelperListItem listItem = item as HelperListItem;
		if ( listItem != null ) {
			// Presses are ignored while textures load or a view is open; the helper goes to
			// GameManager before the caller's delegate runs.
			listItem.SetData( data, ( HelperData helperData ) =>
			                 {
				if( loadingTexture == false && currentHelper == null ) {
					GameManager.GetInstance().setNowHelperData(helperData);
					_pressedDelegate( helperData );

					// タップしたデータをフィールドにセット
					m_CurrentSelectedHelper = helperData;
				}
			}, OnCardTapAction );
		}
	}

	/// <summary>
	/// コールバック設定
	/// </summary>
	public void SetCardTapCallBacks( Action BeforeViewCardStatus, Action AfterFinishViewCardStatus, IsEnableToViewCardStatus FlagCheckAction ) {
		m_Callback_BeforeViewCardStatus = BeforeViewCardStatus;
		m_Callback_AfterFinishViewCardStatus = AfterFinishViewCardStatus;
		m_IsEnableToViewCardStatus = FlagCheckAction;
	}
	
	public void CloseScaleAnimation() {
		// Shrinks the list root's y scale to 0 over 0.15 s and hides the scroll bar.
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y",0,
		                                             "time",0.15f,
		                                             "easetype", iTween.EaseType.easeInOutQuad));

		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void CloseList(float time,int targetUserId, float targetY) {
		// Offsets the requested y by the current scroll distance before using it as the item's
		// local y.
		targetY -= GetScrolledLength();
		// From the deck scene, positions are set at once; otherwise they are tweened over time.
		// Either way the matching item goes to targetY and every other item moves to x 600. If
		// several items share the userId, currentHelperY keeps the y of the last one.
		if (GameManager.GetInstance().getIsFromeDeckScene())
		{
			for (int i = 0; i < m_scrollObjList.Count; i++) {
				HelperListItem item = (HelperListItem)m_scrollObjList[i];
				Vector3 localVec = m_scrollObjList[i].gameObject.transform.localPosition;
				if (item.GetHelperData().status.userId == targetUserId)
				{
					currentHelperY = m_scrollObjList[i].transform.localPosition.y;
					m_scrollObjList[i].gameObject.transform.localPosition = new Vector3(localVec.x, targetY, localVec.z);
				} else {
					m_scrollObjList[i].gameObject.transform.localPosition = new Vector3(600f, localVec.y, localVec.z);
				}
			}
		} else {
			for (int i = 0; i < m_scrollObjList.Count; i++) {
				HelperListItem item = (HelperListItem)m_scrollObjList[i];
				if (item.GetHelperData().status.userId == targetUserId)
				{
					currentHelperY = m_scrollObjList[i].transform.localPosition.y;
					iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "y", targetY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
				} else {
					iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "x", 600f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
				}
			}
		}
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void HiddenItem(float time,int targetUserId) {
		foreach ( var item in m_scrollObjList )
		{
			HelperListItem helper = (HelperListItem)item;
			// Only the first item with the matching userId slides out to x 600; the break stops
			// the search there.
			if (helper.GetHelperData().status.userId == targetUserId)
			{
				iTween.MoveTo( helper.gameObject, iTween.Hash( "x", 600f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
				break;
			}
		}
	}

	public void Reposition(float time,int selectedUserId) {
		for (int i = 0; i < m_scrollObjList.Count; i++) {
			HelperListItem item = (HelperListItem)m_scrollObjList[i];
			// The selected item returns to the y stored by CloseList, and the others slide back to
			// x 0.
			if (item.GetHelperData().status.userId == selectedUserId)
			{
				iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "y", currentHelperY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			} else {
				iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		m_scrollBarRoot.gameObject.SetActive(true);
	}

	public void OnCardTap( TouchCollision.TouchParam param ) {
		// Does nothing when no helper has been selected, because OnCardTapAction returns on null.
		OnCardTapAction(m_CurrentSelectedHelper);
	}

	private void OnCardTapAction( HelperData _helperData = null ) {
		if( _helperData == null ) {
			return;
		}

		//コネクト中は操作できない
		if(NetworkRequestManager.GetInstance().isConnecting())
		{
			return;			
		}

		// A null gate blocks the view entirely. The before-callback runs ahead of the
		// isCardViewTap check, so it can fire on a tap that then opens nothing because a view is
		// already showing.
		if ( this.m_IsEnableToViewCardStatus != null && this.m_IsEnableToViewCardStatus() ) {
			if ( this.m_Callback_BeforeViewCardStatus != null ) {
				this.m_Callback_BeforeViewCardStatus();
			}
		} else {
			return;
		}
		
		if ( !this.IsCardViewTap() ) {
			return;
		}

		// Both flags are set before the download starts, so taps made while images load fail the
		// IsCardViewTap check.
		this.CardView( true );
		this.CardViewTap( false );
		
		if( loadingTexture == false && currentHelper == null ) {
			this.RequestOpenHelperCardStatus( _helperData );
		}
	}

	private void RequestOpenHelperCardStatus( HelperData helperData ) {
		var reqImages = new List<string>();
		// Rarity 9 and above takes the middle image from the extra-image path. The request lists
		// the middle image first and the big image second, matching textureArray[0] and [1] below.
		if ( helperData.leaderCard.rarity >= 9 ) {
			reqImages.Add( Cards.GetExtraImagePath( helperData.leaderCard.middleImg ) );
		} else {
			reqImages.Add( Cards.GetImagePath( helperData.leaderCard.middleImg ) );
		}
		reqImages.Add( Cards.GetBigImagePath( (Consts.RARITY)helperData.leaderCard.rarity, helperData.leaderCard.bigImg ) );
		
		NetworkRequestManager.GetInstance().requestImagesByPath( reqImages.ToArray(), ( int result, UnityEngine.Texture2D[] textureArray ) =>
		                                                        {
			// If fewer than two textures arrive, 1x1 placeholder textures stand in and no texture
			// array is passed on.
			if ( textureArray.Length >= 2 ) {
				this.OpenHelperCardStatus( helperData, textureArray[0], textureArray[1], textureArray );
			} else {
				this.OpenHelperCardStatus( helperData, new Texture2D(1,1), new Texture2D(1,1) );
			}
			
			loadingTexture = false;
		},
		0,
		false
		);
	}

	private void OpenHelperCardStatus( HelperData helperData, Texture2D midTexture, Texture2D bigTexture, Texture2D[] texArray = null ) {
		try {
			// The list may have been destroyed while images were loading; Unity's == reports
			// destroyed objects as null, and the catch covers MissingReferenceException.
			if ( this.gameObject == null || this.overlayCamera == null ) return;
		} catch (MissingReferenceException) {
			return;
		}
		currentHelper = helperData;
		
		var info = new SetupInfo(helperData.leaderCard);
		info.SetImages( texArray, helperData.leaderCard.rarity );
		info.SetMiddleCardImage( midTexture );
		info.SetBigCardImage( bigTexture );
		info.SetBigHighCardImage( bigTexture );	// HIGHの画像が取得できていないのでHIGHを指定しても通常表示になる
		
		GameObject statusObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/cardstatusview")) as GameObject;
		statusObject.transform.parent = this.gameObject.transform;	// 呼出側に親子関係を持たせる
		// Subtracting (0, 0, -500) adds 500 to z, so the view is placed 500 units along z from the
		// overlay camera.
		statusObject.transform.position = this.overlayCamera.transform.position - new Vector3( 0, 0, -500f );
		statusObject.transform.localScale = Vector3.one;
		cardStatusView cardStatus = statusObject.GetComponent<cardStatusView> ();
		
		cardStatus.Setup(info, OnCardStatusViewCloseComplete, cardStatusView.TYPE.HELPER_SELECT, null, true, false);
		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera (this.overlayCamera);
		// These subscriptions last while the view is open and are removed in
		// OnCardStatusViewCloseComplete.
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent += OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent += OnCloseDialog;
		
		cardStatus.SetAwakeInfoDialogDelegate ( ()=> { this.OnOpenDialog(); }, ()=> { this.OnCloseDialog(); } );
		cardStatus.SetExAwakeInfoDialogDelegate ( ()=> { this.OnOpenDialog(); }, ()=> { this.OnCloseDialog(); } );
	}

	/// <summary>
	/// カードステータスのCloseCompleteで呼び出されます
	/// </summary>
	private void OnCardStatusViewCloseComplete( int result ) {

		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent -= OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= OnCloseDialog;

		// A result of 1 makes the shown helper the selection and notifies the caller; any other
		// result only closes the view.
		if( result == 1 && currentHelper != null) {
			m_CurrentSelectedHelper = currentHelper;
			if( loadingTexture == false ) {
				_pressedDelegate( currentHelper );
			}
		}
		//タップ情報をクリア
		this.CardView( false );
		this.CardViewTap( true );
		
		if ( this.m_Callback_AfterFinishViewCardStatus != null ) {
			this.m_Callback_AfterFinishViewCardStatus();
		}
		// Cleared last, which lets list presses and new card taps through again.
		currentHelper = null;
	}

	private void OnOpenDialog() {
		// Each open dialog releases the overlay camera. Counting lets nested dialogs close in any
		// order, and clamping at zero absorbs extra close events.
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		this.dialogCount++;
	}

	private void OnCloseDialog() {
		this.dialogCount--;
		if( this.dialogCount <= 0 ) {
			this.dialogCount = 0;
			EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(this.overlayCamera);
		}
	}
	
	public void EnableDisplay( bool isDisplay ) {
		m_scrollListRoot.gameObject.SetActive(isDisplay);

		this.getScrollListCamera().gameObject.SetActive( isDisplay );
	}

	public void SetActiveScrollListCamera( bool isActive ) {
		if ( this.getScrollListCamera() == null) return;
		this.getScrollListCamera().gameObject.SetActive( isActive );
	}

	public bool GetActiveScrollListCamera() {
		// Returns false when there is no scroll list camera.
		if ( this.getScrollListCamera() == null) return false;
		return this.getScrollListCamera().gameObject.activeSelf;
	}
	
	protected override void OpenListCallback ()
	{
		// When returning from the deck scene with a stored helper, that helper is applied again as
		// if it had just been pressed.
		if(GameManager.GetInstance().getIsFromeDeckScene() && GameManager.GetInstance().getNowHelperData() != null)
		{
			_pressedDelegate( GameManager.GetInstance().getNowHelperData() );
			
			// タップしたデータをフィールドにセット
			m_CurrentSelectedHelper = GameManager.GetInstance().getNowHelperData();
		}
	}

	public void SetActiveCardIconAppends( bool isActive ) {
		for ( int i = 0; i < this.m_scrollObjList.Count; i++ ) {
			HelperListItem item = this.m_scrollObjList[ i ] as HelperListItem;
			// Shows or hides the icon append object on every list item.
			item.IconAppendObj.SetActive( isActive );
		}
	}

}
