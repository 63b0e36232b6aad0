/*
 * Runs the friend screens and their server calls from one singleton. A scene change is queued by
 * ChangeScene, directly or after a master fade-out, and Update builds it one frame later by
 * swapping the screen prefab and fading back in. Searches, message lists, profile display,
 * greetings and follow changes each set `state`, send one request through NetworkRequestManager,
 * and reset `state` in their completion path before calling back the caller's delegate. Search and
 * message pages are stored in FriendInfo and MessageInfo with their page numbers and leader-card
 * textures, and new textures replace the ones held before. The search methods do nothing while
 * `state` is anything but NONE.
 */
using UnityEngine;
using System;
using System.Collections;

public class FriendManager : EL_Singleton<FriendManager> {

	/// <summary>
	/// Picks the prefab ChangeScene_Impl loads. NONE also marks that no scene change is waiting.
	/// </summary>
	public enum SCENE {
		NONE,
		MENU,
		FOLLOWING,
		FOLLOWER,
		SEARCH,
		MESSAGE,
		MESSAGE_VIEW,
		INVITE,
	}

	/// <summary>
	/// The one operation in progress. Only the Search* methods check it before starting; the other
	/// requests overwrite it.
	/// </summary>
	public enum STATE {
		NONE,
		SEARCH,
		PROFILE,
		MESSAGE_GET,
		CHANGE_SCENE_FADE_OUT,
		CHANGE_SCENE_EXEC,
		CHEER,
		FOLLOW,
		FOLLOW_DELETE,
	}

	/// <summary>
	/// One page of search results. data_list holds FriendData, texture_array holds the leader-card
	/// textures requested in data_list order, page_now is the requested page and page_max is never
	/// below 1.
	/// </summary>
	public class FriendInfo {
		public ArrayList data_list = null;
		public Texture2D[] texture_array = null;
		public int page_now = 1;
		public int page_max = 1;
	}
	/// <summary>
	/// Same layout for one page of a friend's messages; data_list holds FriendMessageData here.
	/// </summary>
	public class MessageInfo {
		public ArrayList data_list = null;
		public Texture2D[] texture_array = null;
		public int page_now = 1;
		public int page_max = 1;
	}

	/// <summary>
	/// Search and message handlers treat -1 as an empty result rather than a failure. Follow
	/// handling reads the same value as ERROR_FOLLOWING below.
	/// </summary>
	public const int ERROR_USER_NOT_FOUND    = -1;

	/// <summary>
	/// Follow results are tested against these codes in OnAddFollowUserComplete. ERROR_BAN is also
	/// raised locally when the target is already flagged as banned, so the server is never called
	/// in that case.
	/// </summary>
	public const int ERROR_FOLLOWING         = -1;
	public const int ERROR_FOLLOWER          = -2;
	public const int ERROR_ALREADY           = -3;
	public const int ERROR_MYSELF            = -4;
	public const int ERROR_RESTRICT          = -6;
	public const int ERROR_BLOCK             = -7;
	public const int ERROR_BAN               = -101;

	/// <summary>
	/// Set by ChangeSceneWork and read, then reset to NONE, by ChangeScene_Impl.
	/// </summary>
	private SCENE next_scene = SCENE.NONE;
	/// <summary>
	/// The screen now shown. It is destroyed and replaced on each scene change and is parented
	/// under this object.
	/// </summary>
	private GameObject scene_obj = null;
	private STATE state = STATE.NONE;

	private FriendInfo friend_info = new FriendInfo();

	/// <summary>
	/// Page of the request in flight. It is copied into page_now only when a response is stored, so
	/// a failed request keeps the old page number.
	/// </summary>
	private int page_temp = 0;

	/// <summary>
	/// The friend whose profile or messages are open. RequestListMessage and the MESSAGE_VIEW
	/// switch read it, so it must be set before either runs.
	/// </summary>
	private FriendData detail_friend_data = null;

	private bool isCommunityAllowedAge = false;

	private Texture2D detail_friend_texture = null;

	private MessageInfo message_info = new MessageInfo();

	public delegate void OnListMessageCompleteDelegate(int result);
	private OnListMessageCompleteDelegate onListMessageCompleteDelegate;

	public delegate void OnSearchCompleteDelegate(int result);

	/// <summary>
	/// Target of the latest greeting or follow change; its flags are updated on success. The
	/// name-and-id overloads set it to null, so in that case only the caller's delegate learns the
	/// outcome.
	/// </summary>
	private FriendData current_friend_data = null;
	/// <summary>
	/// Inserted into the success dialog text with string.Format.
	/// </summary>
	private string friendName = null;

	/// <summary>
	/// Callers' handlers are kept here while the network request runs and are invoked by the
	/// matching completion method.
	/// </summary>
	private OnSearchCompleteDelegate onSearchCompleteDelegate = null;
	private ProfileManager.OnCheerDelegate onProfileCheerDelegate = null;
	private ProfileManager.OnFollowOnDelegate onProfileFollowOnDelegate = null;
	private ProfileManager.OnFollowOffDelegate onProfileFollowOffDelegate = null;
	private ProfileManager.OnFollowerOffDelegate onProfileFollowerOffDelegate = null;
	private ProfileManager.OnCloseCompleteDelegate onProfileCloseCompleteDelegate = null;

	public FriendInfo GetFriendInfo() {
		return friend_info;
	}

	public FriendData GetDetailFriendData() {
		return detail_friend_data;
	}

	public void SetDetailFriendData(FriendData data) {
		detail_friend_data = data;
	}

	public bool IsCommunityAllowedAge()
	{
		return isCommunityAllowedAge;
	}

	public void SetCommunityAllowedAge(bool isAllowed)
	{
		isCommunityAllowedAge = isAllowed;
	}

	public Texture2D GetDetailFriendTexture() {
		return detail_friend_texture;
	}

	public void SetDetailFriendTexture(Texture2D texture) {
		detail_friend_texture = texture;
	}

	public MessageInfo GetMessageInfo()
	{
		return message_info;
	}

	/// <summary>
	/// Nothing is needed when the singleton is created; the first screen is built by Init.
	/// </summary>
	protected override void Initialize() {

	}

	/// <summary>
	/// Queues the menu without a fade; the prefab itself is built by the next Update.
	/// </summary>
	public void Init() {
		ChangeScene( SCENE.MENU, true );

		EL_Singleton< GameManager >.GetInstance().PlayLastAreaBgm();
	}

	/// <summary>
	/// Builds the queued scene one frame after it was queued, or after the fade-out callback has
	/// queued it. The state is reset before the build, and a master fade-in starts only when isFade
	/// reports true for the master fader.
	/// </summary>
	void Update () {	
		switch( state ) {
		case STATE.CHANGE_SCENE_EXEC:
			state = STATE.NONE;
			ChangeScene_Impl();

			if(EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER) == true)
			{
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
			break;
		}
	}

	private void ChangeScene_Impl() {
		Destroy( scene_obj );

		// Maps the scene to a prefab name. INVITE shares FriendSearch, and MENU, NONE or any other
		// value falls back to FriendMenu.
		string file_name = 
			( next_scene == SCENE.FOLLOWING ) ? "FriendFollowing" :
			( next_scene == SCENE.FOLLOWER ) ? "FriendFollower" :
			( next_scene == SCENE.SEARCH ) ? "FriendSearch" : 
			( next_scene == SCENE.MESSAGE ) ? "FriendMessage" : 
			( next_scene == SCENE.MESSAGE_VIEW ) ? "FriendMessageView" :
			( next_scene == SCENE.INVITE) ? "FriendSearch" : "FriendMenu";

		// Loaded from Resources under Prefabs/Friend. The instance is placed at local position (0,
		// 0, -1) under this object at unit scale.
		scene_obj = Instantiate( Resources.Load( "Prefabs/Friend/" + file_name ) ) as GameObject;
		scene_obj.transform.parent = gameObject.transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale = Vector3.one;

		// Entering a message view subtracts that friend's unread count from the global total, e.g.
		// 5 unread with noReadNum 2 leaves 3, then refreshes the menu.
		switch (next_scene) {
		case SCENE.MESSAGE_VIEW:
			PlayersStatus.GetInstance().MessageTotalNum -= detail_friend_data.noReadNum;
			PlayersStatus.GetInstance().RefreshMenu();
			break;
		}
		// Cleared so that the next change has to be queued again.
		next_scene = SCENE.NONE;
		
		{// シーンが変わったので AtlasTexture のメモリを優先して解放する
			// The atlas manager may not exist, hence the null check. The unused-asset unload then
			// frees what the destroyed screen no longer references.
			AtlasBundleManager atlasbundle_manager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if(atlasbundle_manager != null) {
				atlasbundle_manager.DestroyAtlasTextureHavingNoReferenceCount();
			}
			
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// With is_immediate the scene is queued at once. Otherwise GUI input is disabled and state is
	/// CHANGE_SCENE_FADE_OUT until the fade-out finishes; the callback then queues the scene and
	/// turns input back on. In both cases the swap itself happens in Update.
	/// </summary>
	public void ChangeScene( SCENE scene, bool is_immediate = false ) { //パラメータにpublicを付けないようにしたいが、お知らせWebが踏みにいくため付けている
		if( is_immediate ) {
			ChangeSceneWork( scene );
		}else{
			EL_Singleton< EX2D_GUIController >.I.enable = false;
			state = STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( () => {
				ChangeSceneWork( scene );
				EL_Singleton< EX2D_GUIController >.I.enable = true;
			} );
		}
	}
	/// <summary>
	/// Only queues the change; the CHANGE_SCENE_EXEC state is what makes Update build it.
	/// </summary>
	private void ChangeSceneWork( SCENE scene ) {
		state = STATE.CHANGE_SCENE_EXEC;
		next_scene = scene;
	}

	public STATE GetState() {
		return state;
	}

	/// <summary>
	/// Returns without calling the handler if another operation is running. Success data goes
	/// straight to OnSearchComplete_Impl, and failures go to OnSearchError.
	/// </summary>
	public void SearchFollowing( int page, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;

		page_temp = page;
		NetworkRequestManager.GetInstance().requestListFollowing( page, OnSearchComplete_Impl, OnSearchError );
		
	}

	public void SearchFollowingNextPage( OnSearchCompleteDelegate handle ) {
		SearchFollowing( friend_info.page_now + 1, handle );
	}

	public void SearchFollowingCurrentPage( OnSearchCompleteDelegate handle ) {
		SearchFollowing( friend_info.page_now, handle );
	}

	/// <summary>
	/// No clamping here: with page_now 1 the page requested is 0. The next-page methods likewise
	/// ignore page_max.
	/// </summary>
	public void SearchFollowingPrevPage( OnSearchCompleteDelegate handle ) {
		SearchFollowing( friend_info.page_now - 1, handle );
	}

	public void SearchFollower( int page, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;

		page_temp = page;
		NetworkRequestManager.GetInstance().requestListFollower( page, OnSearchComplete_Impl, OnSearchError );
	}

	public void SearchFollowerNextPage( OnSearchCompleteDelegate handle ) {
		SearchFollower( friend_info.page_now + 1, handle );
	}

	public void SearchFollowerCurrentPage( OnSearchCompleteDelegate handle ) {
		SearchFollower( friend_info.page_now, handle );
	}
	
	public void SearchFollowerPrevPage( OnSearchCompleteDelegate handle ) {
		SearchFollower( friend_info.page_now - 1, handle );
	}

	/// <summary>
	/// Candidate searches go through OnSearchComplete, which handles negative results. They pass no
	/// total-count data, so the global friend totals are left as they are.
	/// </summary>
	public void SearchByLevel( int page, int level_type, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;

		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByLevel( page, level_type, delegate( int result, int pageMax, ArrayList friendCandidateList ) {
			OnSearchComplete( result, pageMax, friendCandidateList, null );
		});
	}

	public void SearchByName( int page, string name, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByName( page, name, delegate( int result, int pageMax, ArrayList friendCandidateList ) {
			OnSearchComplete( result, pageMax, friendCandidateList, null );
		});
	}

	public void SearchByInviteCode( int page, string inviteCode, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestFriendCandidatesByInviteCode( page, inviteCode, delegate( int result, int pageMax, ArrayList friendCandidateList ) {
			OnSearchComplete( result, pageMax, friendCandidateList, null );
		});
	}

	/// <summary>
	/// This callback gives the list before pageMax, so the arguments are reordered when they are
	/// forwarded.
	/// </summary>
	public void SearchMessageSendFriend( int page, OnSearchCompleteDelegate handle ) {
		
		if( state != STATE.NONE ) {
			return;
		}
		
		state = STATE.SEARCH;
		onSearchCompleteDelegate = handle;
		
		page_temp = page;
		NetworkRequestManager.GetInstance().requestListMessageSendFriend( page, delegate( int result, ArrayList friendDataList, int pageMax ) {
			OnSearchComplete( result, pageMax, friendDataList, null );
		});
	}

    /// <summary>
    /// Status -50000 shows a network error dialog, and after it closes the caller gets
    /// ERROR_USER_NOT_FOUND. Any other status goes to OnSearchComplete. For -1 that yields an empty
    /// page reported as 1.
    /// </summary>
    private void OnSearchError(int status)
    {
        if (status == -50000)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.DIALOG_TYPE.OK, status, delegate( int _result ) {
                SearchComplete(ERROR_USER_NOT_FOUND);
            });
        }
        else
        {
            OnSearchComplete(status, 0, null, null);
        }
    }

	/// <summary>
	/// ERROR_USER_NOT_FOUND is stored as an empty page. Other negative results show a network error
	/// dialog, then report ERROR_USER_NOT_FOUND with friend_info left unchanged.
	/// </summary>
	private void OnSearchComplete( int result, int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData ) {

        if (result == ERROR_USER_NOT_FOUND) {
		} else if (result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.DIALOG_TYPE.OK, result, _result => {
				SearchComplete( ERROR_USER_NOT_FOUND );
			});
            return;
        }

		OnSearchComplete_Impl( pageMax, friendDataList, friendTotalNumData );
	}

	/// <summary>
	/// Totals are applied only when the server sent them. A pageMax of 0 is stored as 1, and a null
	/// list becomes an empty one so the image step can read Count.
	/// </summary>
	private void OnSearchComplete_Impl( int pageMax, ArrayList friendDataList, FriendTotalNumData friendTotalNumData )
    {
        if (friendTotalNumData != null)
        {
            GameManager.GetInstance().SetFriendTotalNumData(friendTotalNumData);
        }

        friend_info.page_max = Math.Max (1, pageMax);
		friend_info.data_list = friendDataList != null ? friendDataList : new ArrayList();
		friend_info.page_now = page_temp;

		RequestImagesByPath();
	}

	/// <summary>
	/// One path per entry is built from its leaderCardImg, in list order. An empty list skips the
	/// network and completes at once with no textures.
	/// </summary>
	private void RequestImagesByPath()
	{
		// テクスチャロード
		if( friend_info.data_list.Count > 0 ) {
			string[] pathes = new string[friend_info.data_list.Count];
			for( int i = 0; i < pathes.Length; ++i ) {
				pathes[i] = Cards.GetImagePath( ((FriendData)friend_info.data_list[i]).leaderCardImg );
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( pathes, OnImagesByPathComplete );// 画像は片っ端から破棄しないようにする
		} else {
			OnImagesByPathComplete( 1, null );// 画像は片っ端から破棄しないようにする
		}
	}
	
	/// <summary>
	/// The old textures are destroyed only here, after the new set has arrived, and then replaced.
	/// The caller gets 1 whatever result the image request gave.
	/// </summary>
	private void OnImagesByPathComplete( int result, Texture2D[] textureArray ) {
		Utils.DestroyTexture(ref friend_info.texture_array);
		
		{// 破棄出来るメモリは優先して破棄しておく
			AtlasBundleManager atlasbundle_manager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if(atlasbundle_manager != null) {
				atlasbundle_manager.DestroyAtlasTextureHavingNoReferenceCount();
			}
			
			Resources.UnloadUnusedAssets();
		}
		
		friend_info.texture_array = textureArray;
		
		SearchComplete( 1 );
	}

	/// <summary>
	/// Resets the state to NONE, calls the stored handler once if there is one, then drops it.
	/// </summary>
	private void SearchComplete( int result ) {
		state = STATE.NONE;
		
		if( onSearchCompleteDelegate != null ) {
			onSearchCompleteDelegate( result );
			onSearchCompleteDelegate = null;
		}
	}


	/// <summary>
	/// Stores the friend, the texture and all five profile callbacks for OnFriendDetailComplete,
	/// which passes them on to the profile window.
	/// </summary>
	public void RequestFriendDetail( FriendData _detail_friend_data,  Texture2D _detail_friend_texture,
	                                ProfileManager.OnCheerDelegate handle_cheer,
	                                ProfileManager.OnFollowOnDelegate handle_follow_on,
	                                ProfileManager.OnFollowOffDelegate handle_follow_off,
	                                ProfileManager.OnFollowerOffDelegate handle_follower_off,
	                                ProfileManager.OnCloseCompleteDelegate handle_close )
	{
		state = STATE.PROFILE;
		
		detail_friend_data = _detail_friend_data;
		detail_friend_texture = _detail_friend_texture;
		onProfileCheerDelegate = handle_cheer;
		onProfileFollowOnDelegate = handle_follow_on;
		onProfileFollowOffDelegate = handle_follow_off;
		onProfileFollowerOffDelegate = handle_follower_off;
		onProfileCloseCompleteDelegate = handle_close;
		
		NetworkRequestManager.GetInstance().requestFriendDetail( detail_friend_data.userId, OnFriendDetailComplete );
	}

	/// <summary>
	/// On failure only the close callback runs, after the error dialog, and no profile window is
	/// created.
	/// </summary>
	private void OnFriendDetailComplete( int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail ) {
		
		state = STATE.NONE;
		
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.DIALOG_TYPE.OK, result, _result => {
				if (onProfileCloseCompleteDelegate != null) {
					onProfileCloseCompleteDelegate.Invoke();
				}
			});
			return;
		}

		// The Profile prefab is instantiated before ProfileManager is fetched. Messaging is
		// offered only when the server allows it and PlayersStatus.FriendMask is false.
		Instantiate( Resources.Load( "Prefabs/System/Profile" ) );
		EL_Singleton< ProfileManager >.GetInstance().Open( detail_friend_data, detail_friend_texture, userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing, isFollower, pvnRecordDataList, messagePossibility && !PlayersStatus.GetInstance().FriendMask, bestGenreId, onProfileCheerDelegate, onProfileFollowOnDelegate, onProfileFollowOffDelegate, onProfileFollowerOffDelegate, onProfileCloseCompleteDelegate, leaderCardDetail );
	}

	/////////////////////////// メッセージリスト取得
	public void RequestListMessage( int page, OnListMessageCompleteDelegate handle ) {

		// Uses the id from detail_friend_data, so that field must already be set, e.g. by
		// RequestFriendDetail or SetDetailFriendData.
		state = STATE.MESSAGE_GET;
		onListMessageCompleteDelegate = handle;

		page_temp = page;
		NetworkRequestManager.GetInstance().requestListMessage( detail_friend_data.userId, page, OnListMessageComplete );
	}

	/// <summary>
	/// Negative results other than ERROR_USER_NOT_FOUND store nothing and report
	/// ERROR_USER_NOT_FOUND without a dialog. ERROR_USER_NOT_FOUND itself goes on to the storing
	/// step.
	/// </summary>
	private void OnListMessageComplete( int result, ArrayList friendMessageDataList, int pageMax ) {

		state = STATE.NONE;

		if (result == ERROR_USER_NOT_FOUND) {
        } else if (result < 0) {
			if( onListMessageCompleteDelegate != null ) {
				onListMessageCompleteDelegate( ERROR_USER_NOT_FOUND );
				onListMessageCompleteDelegate = null;
			}
			return;
		}

		// pageMax below 1 is kept as 1, e.g. 0 becomes one page.
		message_info.page_max = Math.Max (1, pageMax);
		message_info.data_list = friendMessageDataList;
		message_info.page_now = page_temp;

		// テクスチャロード
		if( message_info.data_list.Count > 0 ) {
			string[] pathes = new string[message_info.data_list.Count];
			for( int i = 0; i < pathes.Length; ++i ) {
				pathes[i] = Cards.GetImagePath( ((FriendMessageData)message_info.data_list[i]).leaderCardImg );
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( pathes, OnMessageImagesByPathComplete );// 画像は片っ端から破棄しないようにする
		} else {
			OnMessageImagesByPathComplete( 1, null );// 画像は片っ端から破棄しないようにする
		}
	}
	
	/// <summary>
	/// As with searches, the old message textures are released only once the new ones are here. The
	/// handler gets 1 whatever the image result was, and then it is dropped.
	/// </summary>
	private void OnMessageImagesByPathComplete( int result, Texture2D[] textureArray ) {
		Utils.DestroyTexture(ref message_info.texture_array);
		
		{// 破棄出来るメモリは優先して破棄しておく
			AtlasBundleManager atlasbundle_manager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if(atlasbundle_manager != null) {
				atlasbundle_manager.DestroyAtlasTextureHavingNoReferenceCount();
			}
			
			Resources.UnloadUnusedAssets();
		}
		
		message_info.texture_array = textureArray;

		if( onListMessageCompleteDelegate != null ) {
			onListMessageCompleteDelegate( 1 );
			onListMessageCompleteDelegate = null;
		}
	}
	
	
	/////////////////////////// 挨拶状送信
	public void RequestSendGreeting( FriendData _friend_data, ProfileManager.OnCheerDelegate handle ) {
		
		// A friend already flagged as banned never reaches the server: the completion runs at once
		// with ERROR_BAN and 0 points.
		state = STATE.CHEER;
		current_friend_data = _friend_data;
		
		friendName = current_friend_data.name;
		onProfileCheerDelegate = handle;

		if (current_friend_data.isBAN()) {
			OnSendGreetingComplete( ERROR_BAN, 0 );
		} else {
			int[] _friends = new int[]{current_friend_data.userId};
			NetworkRequestManager.GetInstance().requestSendGreeting( _friends, OnSendGreetingComplete );
		}
	}

	/// <summary>
	/// Same flow without a FriendData. current_friend_data is cleared so that no local greeting
	/// flag changes.
	/// </summary>
	public void RequestSendGreeting( string name, int userId, bool isBan, ProfileManager.OnCheerDelegate handle ) {
		
		state = STATE.CHEER;
		current_friend_data = null;

		friendName = name;
		onProfileCheerDelegate = handle;

		if (isBan) {
			OnSendGreetingComplete( ERROR_BAN, 0 );
		} else {
			int[] _friends = new int[]{ userId };
			NetworkRequestManager.GetInstance().requestSendGreeting( _friends, OnSendGreetingComplete );
		}
	}
	
	/// <summary>
	/// State is reset at once, not when the dialog closes. The cheer delegate is kept after the
	/// call, unlike the search handler.
	/// </summary>
	private void OnSendGreetingComplete( int result, int pointTotal ) {
		
		state = STATE.NONE;

		// ERROR_BAN is tested first because it is negative too and would otherwise get the generic
		// cheer error.
		if (result == ERROR_BAN) {
			Utils.ShowSimpleOkDialog( GameString.GetString("FRIEND_BAN"), null );
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );
		} else if (result < 0) {
			Utils.ShowSimpleOkDialog( GameString.GetString( "FRIEND_CHEER_ERROR" ), null );
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );
		} else if( current_friend_data != null ) {
			current_friend_data.greetingFlag = true;
		}

		if( onProfileCheerDelegate != null ) {
			onProfileCheerDelegate( result, pointTotal );
		}
	}
	
	
	/////////////////////////// フォローユーザー登録
	public void RequestAddFollowUser( FriendData _friend_data, ProfileManager.OnFollowOnDelegate handle ) {
		
		// A banned target goes straight to the error path with ERROR_BAN. Otherwise a single id is
		// sent in an ArrayList.
		state = STATE.FOLLOW;
		current_friend_data = _friend_data;

		friendName = current_friend_data.name;
		onProfileFollowOnDelegate = handle;

		if (current_friend_data.isBAN()) {
			OnAddFollowUserError( ERROR_BAN );
		} else {
			ArrayList _friends = new ArrayList(1);
			_friends.Add(current_friend_data.userId);
			NetworkRequestManager.GetInstance().requestAddFollowUser( _friends, OnAddFollowUserComplete, OnAddFollowUserError );
		}
	}

	/// <summary>
	/// Same flow with current_friend_data null, so isFollowing is not updated locally.
	/// </summary>
	public void RequestAddFollowUser( string name, int userId, bool isBan, ProfileManager.OnFollowOnDelegate handle ) {
		
		state = STATE.FOLLOW;
		current_friend_data = null;

		friendName = name;
		onProfileFollowOnDelegate = handle;

		if (isBan) {
			OnAddFollowUserError( ERROR_BAN );
		} else {
			ArrayList _friends = new ArrayList(1);
			_friends.Add(userId);
			NetworkRequestManager.GetInstance().requestAddFollowUser( _friends, OnAddFollowUserComplete, OnAddFollowUserError );
		}
	}
	
	/// <summary>
	/// Results that carry no data reuse the full handler with nulls, which skips the status and
	/// total updates.
	/// </summary>
	private void OnAddFollowUserError( int result )
    {
        OnAddFollowUserComplete(result, null, null, null);
    }

    /// <summary>
    /// Status and totals from the server are applied before any dialog. Each outcome shows a dialog
    /// and resets state only when it closes, so state stays FOLLOW and searches are refused until
    /// the user dismisses it.
    /// </summary>
    private void OnAddFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
        if (userStatusData != null)
        {
            PlayersStatus.GetInstance().SetUserStatusData(userStatusData, true);
        }

        if (friendTotalNumData != null)
        {
            GameManager.GetInstance().SetFriendTotalNumData(friendTotalNumData);
        }

        // Here -1 means ERROR_FOLLOWING. The listed codes are tested before the general negative
        // branch, e.g. -6 gets the restrict message while an unlisted -5 gets the network error
        // dialog.
        if (result == ERROR_FOLLOWING)
        {
            Utils.ShowSimpleOkDialog(GameString.GetString("FRIEND_FOLLOW_ERROR_NUM"), () =>
			{
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
        }
        else if (result == ERROR_FOLLOWER || result == ERROR_BLOCK)
        {
			Utils.ShowSimpleOkDialog( GameString.GetString("FRIEND_FOLLOW_ERROR_OVER"), () =>
			{
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
        }
        else if (result == ERROR_BAN)
        {
			Utils.ShowSimpleOkDialog( GameString.GetString("FRIEND_BAN"), () =>
			{
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
        }
        else if (result == ERROR_ALREADY ||
                 result == ERROR_MYSELF)
        {
            Utils.ShowSimpleOkDialog(GameString.GetString("FRIEND_FOLLOW_ERROR"), () =>
			{
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
        }
        else if (result == ERROR_RESTRICT)
        {
            Utils.ShowSimpleOkDialog(GameString.GetString("FRIEND_FOLLOW_ERROR_RESTRICT"), () =>
			{
                state = STATE.NONE;
                if (onProfileFollowOnDelegate != null)
                {
                    onProfileFollowOnDelegate.Invoke(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
                }
            });
        }
        else if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.DIALOG_TYPE.OK, result, _result => {
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
        }
        else
        {
            // Success marks the friend as followed, formats friendName into the message and plays
            // the Good sound while the dialog is open.
            if (current_friend_data != null)
            {
                current_friend_data.isFollowing = true;
            }

			Utils.ShowSimpleOkDialog( string.Format(GameString.GetString("FRIEND_FOLLOW_SUCCESS"), friendName), () =>
			{
				state = STATE.NONE;
				if (onProfileFollowOnDelegate != null) {
					onProfileFollowOnDelegate.Invoke( result, userStatusData, friendTotalNumData, friendFollowStatusDataList );
				}
			});
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Good );
        }
    }
	
	
	/////////////////////////// フォローユーザー解除
	public void RequestDeleteFollowUser( FriendData _friend_data, ProfileManager.OnFollowOffDelegate handle ) {
		
		// Unfollowing also uses the FOLLOW state. There is no ban check, so the request always
		// goes to the server.
		state = STATE.FOLLOW;
		current_friend_data = _friend_data;

		friendName = current_friend_data.name;
		onProfileFollowOffDelegate = handle;

		ArrayList _friends = new ArrayList(1);
		_friends.Add(current_friend_data.userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowUser( _friends, OnDeleteFollowUserComplete, OnDeleteFollowUserError );
	}

	/// <summary>
	/// Same as above with current_friend_data null, so isFollowing is left alone.
	/// </summary>
	public void RequestDeleteFollowUser( string name, int userId, ProfileManager.OnFollowOffDelegate handle ) {
		
		state = STATE.FOLLOW;
		current_friend_data = null;

		friendName = name;
		onProfileFollowOffDelegate = handle;

		ArrayList _friends = new ArrayList(1);
		_friends.Add(userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowUser( _friends, OnDeleteFollowUserComplete, OnDeleteFollowUserError );
	}
	
	/// <summary>
	/// Failures without data reuse the full handler with null status and totals.
	/// </summary>
	private void OnDeleteFollowUserError( int result ) {
		OnDeleteFollowUserComplete( result, null, null );
	}
	
	/// <summary>
	/// Any negative result gets a single removal-error dialog. Success clears isFollowing and
	/// formats the name into the message. Either way state returns to NONE only when the dialog
	/// closes, and then the handler runs.
	/// </summary>
	private void OnDeleteFollowUserComplete( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData ) {
		
		if( userStatusData != null ) {
			PlayersStatus.GetInstance().SetUserStatusData( userStatusData, true );
		}

		if( friendTotalNumData != null ) {
			GameManager.GetInstance().SetFriendTotalNumData( friendTotalNumData );
		}
		
		if( result < 0 ) {
			Utils.ShowSimpleOkDialog( GameString.GetString("FRIEND_FOLLOW_REMOVE_ERROR"), () =>
			{
				state = STATE.NONE;
				if( onProfileFollowOffDelegate != null ) {
					onProfileFollowOffDelegate( result, userStatusData, friendTotalNumData );
				}
			});
		} else {

			if( current_friend_data != null ) {
				current_friend_data.isFollowing = false;
			}
			
			Utils.ShowSimpleOkDialog( string.Format( GameString.GetString("FRIEND_FOLLOW_DELETE_SUCCESS"), friendName ), () =>
			{
				state = STATE.NONE;
				if( onProfileFollowOffDelegate != null ) {
					onProfileFollowOffDelegate( result, userStatusData, friendTotalNumData );
				}
			});
		}
	}
	
	/////////////////////////// フォロワー解除
	public void RequestDeleteFollowerUser( FriendData _friend_data, ProfileManager.OnFollowerOffDelegate handle ) {
		
		// Removes this user from the player's followers. It follows the unfollow flow but clears
		// isFollower on success.
		state = STATE.FOLLOW;
		current_friend_data = _friend_data;

		friendName = current_friend_data.name;
		onProfileFollowerOffDelegate = handle;

		ArrayList _friends = new ArrayList(1);
		_friends.Add(current_friend_data.userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowerUser( _friends, OnDeleteFollowerUserComplete, OnDeleteFollowerUserError );
	}

	/// <summary>
	/// Name-and-id variant; with no FriendData, no local flag is changed.
	/// </summary>
	public void RequestDeleteFollowerUser( string name, int userId, ProfileManager.OnFollowerOffDelegate handle ) {
		
		state = STATE.FOLLOW;
		current_friend_data = null;

		friendName = name;
		onProfileFollowerOffDelegate = handle;

		ArrayList _friends = new ArrayList(1);
		_friends.Add(userId);
		NetworkRequestManager.GetInstance().requestDeleteFollowerUser( _friends, OnDeleteFollowerUserComplete, OnDeleteFollowerUserError );
	}
	
	/// <summary>
	/// Failures without data reuse the full handler with nulls.
	/// </summary>
	private void OnDeleteFollowerUserError( int result ) {
		OnDeleteFollowerUserComplete( result, null, null );
	}
	
	/// <summary>
	/// Same dialog-then-reset order as the unfollow handler. The handler is called only after the
	/// dialog is dismissed.
	/// </summary>
	private void OnDeleteFollowerUserComplete( int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData ) {
		
		if( userStatusData != null ) {
			PlayersStatus.GetInstance().SetUserStatusData( userStatusData, true );
		}

		if( friendTotalNumData != null ) {
			GameManager.GetInstance().SetFriendTotalNumData( friendTotalNumData );
		}
		
		if( result < 0 ) {
			Utils.ShowSimpleOkDialog( GameString.GetString("FRIEND_FOLLOWER_REMOVE_ERROR"), () =>
			{
				state = STATE.NONE;
				if( onProfileFollowerOffDelegate != null ) {
					onProfileFollowerOffDelegate( result, userStatusData, friendTotalNumData );
				}
			});
		} else {
			
			if( current_friend_data != null ) {
				current_friend_data.isFollower = false;
			}
			
			Utils.ShowSimpleOkDialog( string.Format( GameString.GetString("FRIEND_FOLLOWER_DELETE_SUCCESS"), friendName ), () =>
			{
				state = STATE.NONE;
				if( onProfileFollowerOffDelegate != null ) {
					onProfileFollowerOffDelegate( result, userStatusData, friendTotalNumData );
				}
			});
		}
	}
}
