/*
 * Drives raid room choice through a chain of prefab windows, each loaded from Resources, parented
 * under RaidAreaUIController, registered there and later fetched and destroyed by type. Initialize
 * opens the room list, or the friend-or-public selector when IsPlayFriend is set. Friend leads to
 * a passcode calculator whose valid code triggers an update request and picks a room; public
 * clears the passcode and opens the room list. Backing out of the list or calculator returns to
 * the selector, and the filter window replaces the list until its back button. The update request
 * delegate must be added before Initialize.
 */
using UnityEngine;

public class RaidAreaRoomSelector : MonoBehaviour
{
	public delegate void OnRequestUpdateRoomList(System.Action onCompleted);
	/// <summary>
	/// Room-list update request supplied by the owner; it is called with a callback to run when the
	/// request finishes.
	/// </summary>
	private OnRequestUpdateRoomList m_OnRequestUpdateRoomList = null;
	
	public void Initialize()
	{
		if ( ! EL_Singleton<RaidAreaDataHolder>.I.IsPlayFriend)
		{
			OpenRoomList();
		}
		else
		{
			OpenPlaySelector();
		}
	}

	public void AddListener( OnRequestUpdateRoomList	onRequestUpdateRoomList )
	{
		m_OnRequestUpdateRoomList += onRequestUpdateRoomList;
	}

	public void RemoveListener( OnRequestUpdateRoomList	onRequestUpdateRoomList )
	{
		m_OnRequestUpdateRoomList -= onRequestUpdateRoomList;
	}
	private void OpenPlaySelector()
	{
		Object prefab = Resources.Load("Prefabs/Area/Raid/SelectFriendOrPublic");
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );
		RaidAreaPlaySelector raidPlaySelect = obj.GetComponent<RaidAreaPlaySelector>();
		EL_Singleton<RaidAreaUIController>.I.RegisterUI( raidPlaySelect );
		raidPlaySelect.Open( OnSelectorClickFriendButton, OnSelectorClickPublicButton,
			OnSelectorClose);
	}
	// パスコードの入力ウィンドウ
	private void OpenPassCodeDialog()
	{
		Object prefab = Resources.Load("Prefabs/System/Calculator");
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );
		Calculator cal = obj.GetComponent<Calculator>();
		cal.Initialize(this.OnCalculatorClose, this.OnCalculatorComplete);
		EL_Singleton<RaidAreaUIController>.I.RegisterUI( cal );
	}

	// 部屋のリスト
	private void OpenRoomList()
	{
		Object prefab = Resources.Load("Prefabs/Area/Raid/RaidAreaRoomList");

		GameObject obj = (GameObject)Instantiate(prefab);
		obj.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		RaidAreaRoomList raidroomListm = obj.GetComponent<RaidAreaRoomList>();
		// A delegate is immutable, so the list receives the handlers held at this moment;
		// listeners added to this selector later do not reach an already open list.
		raidroomListm.AddListener(
			m_OnRequestUpdateRoomList,
			new RaidAreaRoomList.OnSelectRoom( OnRoomListSelectRoom ),
			OnRoomListClickBackButton,
			OnFilterButton );
		// Listeners are attached before Initialize because Initialize fires the first update
		// request through them.
		raidroomListm.Initialize();
		EL_Singleton<RaidAreaUIController>.I.RegisterUI( raidroomListm );
	}

	private bool IsValidPassCode(string passCode)
	{
		// Codes shorter than five characters are rejected: "1234" fails, "12345" passes; null and
		// empty also fail.
		if( string.IsNullOrEmpty(passCode) || passCode.Length < 5 )
		{
			return false;
		}
		return true;
	}


	private void OnSelectorClickFriendButton()
	{
		EL_Singleton<RaidAreaDataHolder>.I.IsPlayFriend = true;
		RaidAreaPlaySelector raidPlaySelect = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidAreaPlaySelector>();
		// The selector is destroyed only in the close callback, after Close finishes.
		raidPlaySelect.Close(() => {
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaPlaySelector>();
			OpenPassCodeDialog();
		});
	}
	
	private void OnSelectorClickPublicButton()
	{
		EL_Singleton<RaidAreaDataHolder>.I.IsPlayFriend = false;
		RaidAreaPlaySelector raidPlaySelect = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidAreaPlaySelector>();
		raidPlaySelect.Close(() => {
			// Any passcode stored by an earlier friend attempt is cleared before the public list
			// opens.
			EL_Singleton<RaidAreaDataHolder>.I.InputPassCode = string.Empty;
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaPlaySelector>();
			OpenRoomList();
		});
	}
	
	private void OnSelectorClose()
	{
		EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker = true;
		// 予期せぬクロージャーにより、任意のクエストに直接参加後にフリールームを
		// 挟まずクエストから逸脱すると「ボスID」がセットされたままになり
		// 次回「マルチ」に参加した時にパーティ画面に遷移し、プレイヤーのタップにより
		// フリールームに遷移してしまう為、再度ここでクリアしておく
		EL_Singleton<RaidAreaDataHolder>.I.SetRaidBossInfo(null);
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaPlaySelector>();

	}
	

	private void OnCalculatorClose()
	{
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<Calculator>();
		OpenPlaySelector();
	}
	
	private void OnCalculatorComplete( string passCode )
	{
		Calculator dialog = EL_Singleton<RaidAreaUIController>.I.GetUI<Calculator>();
		if ( dialog == null ) return;
		// The calculator's back button stays locked from here until an error dialog is dismissed
		// or the calculator is destroyed after a room is chosen.
		dialog.LockBackButton( true );

		// 入力チェック
		if(! IsValidPassCode(passCode) )
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				DialogManager.TYPE_OK,
				GameString.GetString("EV_RAID_INPUT_FAILED"),
				null, (int ret) => {
					dialog.LockBackButton( false );
			});
			return;
		}
		// パスコード
		EL_Singleton<RaidAreaDataHolder>.I.InputPassCode = passCode;
		// リストの更新
		if( m_OnRequestUpdateRoomList != null )
		{
			// The passcode is stored before this request so it is already in the holder when the
			// request runs.
			m_OnRequestUpdateRoomList( OnCalculatorCompleteUpdateRoomList );
		}
	}
	
	private void OnCalculatorCompleteUpdateRoomList()
	{
		// The calculator is looked up again because it may have been closed while the request was
		// running; if it is gone nothing further happens.
		Calculator dialog = EL_Singleton<RaidAreaUIController>.I.GetUI<Calculator>();
		if ( dialog == null )
		{
			return;
		}

		// 一致したがクエストが存在しない
		RaidRoomListData roomListData = EL_Singleton<RaidAreaDataHolder>.I.RoomListData;
		if(roomListData == null)
		{
			dialog.LockBackButton( false );
		}

		// 有効なルーム情報数
		System.Collections.Generic.List<RaidRoomListData.RoomListInfo> list = EL_Singleton<RaidAreaDataHolder>.I.GetValidRoomListInfo( roomListData );
		if( list.Count <= 0 )
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				DialogManager.TYPE_OK,
				GameString.GetString("EV_RAID_INPUT_NOT_FOUND"),
				null, (int _ret) => {
					dialog.LockBackButton( false );
				});
			return;
		}

		// The first entry of the stored room list becomes the selection and the calculator is
		// destroyed.
		EL_Singleton<RaidAreaDataHolder>.I.SetSelectRoomInfo( roomListData.roomList[ 0 ] );
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<Calculator>();

	}
	private void OnRoomListSelectRoom(RaidRoomListData.RoomListInfo info)
	{
		//-- 低スペック端末でのみ警告表示
		bool isLowPowerDevice = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
		if (isLowPowerDevice)
		{ // 警告表示
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(DialogManager.TYPE_YESNO,
															GameString.GetString("RAID_AREA_LOW_MEMORY_MESSAGE"),
															null, (int result) => {
																if (result == DialogManager.RESULT_OK)
																{ // OKボタンを押したらクエストへ進む
																	EL_Singleton<RaidAreaDataHolder>.I.SetSelectRoomInfo(info);
																	EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaRoomList>();
																}
															});
		}
		else
		{ // そのままクエストに進む
			EL_Singleton<RaidAreaDataHolder>.I.SetSelectRoomInfo( info );
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaRoomList>();
		}
	}
	
	private void OnRoomListClickBackButton()
	{
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaRoomList>();
		EL_Singleton<RaidAreaDataHolder>.I.RoomListData = null;
		OpenPlaySelector();
	}

	private void OnFilterButton()
	{
		//-- フィルタ作成・表示
		// プレハブ取得
		Object prefab = Resources.Load("Prefabs/Area/Raid/RaidRoomFilter/RaidRoomFilter");
		GameObject raidroomfilterobj = (GameObject)Instantiate(prefab);
		raidroomfilterobj.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		raidroomfilterobj.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );

		// コンポーネント取得
		RaidRoomFilter raidroomfilter = raidroomfilterobj.GetComponent<RaidRoomFilter>();
		EL_Singleton<RaidAreaUIController>.I.RegisterUI( raidroomfilter );

		// 開く
		RaidRoomFilter roomfilter = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidRoomFilter>();
		roomfilter.Open( FilterBackButtonCallback );


		//-- 部屋リスト削除
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaRoomList>();
	}

	// フィルタ画面の戻るボタンの処理
	private void FilterBackButtonCallback()
	{
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidRoomFilter>();
		OpenRoomList();
	}


	/// <summary>
	/// Tears down whichever of the four windows are registered, checking each type first so absent
	/// ones are skipped.
	/// </summary>
	public void DestroyChildUI()
	{
		if ( EL_Singleton<RaidAreaUIController>.I.HasUIThisType( typeof( RaidAreaPlaySelector ) ) ) {
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaPlaySelector>();
		}

		if ( EL_Singleton<RaidAreaUIController>.I.HasUIThisType( typeof( Calculator ) ) ) {
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<Calculator>();
		}

		if ( EL_Singleton<RaidAreaUIController>.I.HasUIThisType( typeof( RaidAreaRoomList ) ) ) {
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaRoomList>();
		}

		if ( EL_Singleton<RaidAreaUIController>.I.HasUIThisType( typeof( RaidRoomFilter ) ) ) {
			EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidRoomFilter>();
		}
		
	}
}
