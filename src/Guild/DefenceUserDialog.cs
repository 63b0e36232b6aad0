/*
 * Shows another user's profile through a two-step network chain. OpenFriendData stores the target
 * user and a callback, then requests the friend detail. On success, LoadFriendDataComplete copies
 * the response into m_friendData and m_dialogData and requests the leader card image.
 * LoadLeaderIconComplete then instantiates the profile prefab and passes everything to
 * ProfileManager.Open. The stored callback receives true if the user abandons the flow at the
 * error dialog, and false once the profile has been opened.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ディフェンスユーザーダイアログ
/// </summary>
public class DefenceUserDialog {
	/// <summary>
	/// Kept so the retry from the network error dialog can reissue the request for the same user.
	/// </summary>
	private int						m_targetUserId = 0;
	private FriendData				m_friendData = new FriendData();
	private UserDialogData			m_dialogData = new UserDialogData();
	private Texture2D				m_leaderIcon = null;
	private UserDeckData			m_leaderCardDetail = new UserDeckData();
	/// <summary>
	/// Null is allowed; each call site checks for null before invoking it.
	/// </summary>
	private System.Action<bool>		m_openAction = null;

	#region プロフィール情報開く

	/// <summary>
	/// Both fields must be set before the request is sent, because the completion handlers read
	/// them.
	/// </summary>
	private void OpenFriendData(int userId, System.Action<bool> _act) {
		// 相手のユーザーIDをセットする
		this.m_targetUserId = userId;
		this.m_openAction = _act;
		this.LoadFriendData();
	}

	/// プロフィール情報取得
	private void LoadFriendData() {
		NetworkRequestManager.GetInstance().requestFriendDetail( m_targetUserId, LoadFriendDataComplete );
	}

	/// プロフィール情報取得完了
	private void LoadFriendDataComplete( int result
										,UserData userData
										,UserStatusData userStatusData
										,ArrayList userQuizRecordDataList
										,UserBattleRecordData userBattleRecordData
										,int friendFollowingNum
										,bool isFollowing
										,bool isFollower
										,ArrayList pvnRecordDataList
										,bool messagePossibility
										,bool greetingFlag
										,int bestGenreId
										,UserDeckData leaderCardDetail)
	{
		if( result < 0 ) {
			// ネットワーク系のダイアログ表示
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			// In this YES/NO dialog, an answer of 0 ends the flow and reports true. Any other
			// answer calls LoadFriendData again with the stored user id, so the request repeats
			// until it succeeds or the user answers 0.
			manager.InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) => {
				if(_result == 0){
					if(m_openAction != null){
						m_openAction(true);
					}
				}else{
					this.LoadFriendData();
				}
			});
			// Returning here keeps m_friendData and m_dialogData unchanged after a failed
			// response.
			return;
		}
		m_friendData.userId				= userData.id;
		m_friendData.level				= userStatusData.level;
		m_friendData.name				= userData.name;
		m_friendData.appealComment		= userData.appealComment;
		m_friendData.greetingFlag		= greetingFlag;
		m_friendData.leaderCardImg		= userData.leaderCardImg;
		m_friendData.leaderCardAttr		= userData.leaderCardAttr;
		m_friendData.isFollowing		= isFollowing;
		m_friendData.isFollower			= isFollower;
		// The unread count is not part of the response, so it is always reset to 0.
		m_friendData.noReadNum			= 0;
		m_friendData.banStatus			= userData.status;	// 通報BAN状態

		m_dialogData.userData				= userData;
		m_dialogData.userStatusData			= userStatusData;
		m_dialogData.userQuizRecordDataList	= userQuizRecordDataList;
		m_dialogData.userBattleRecordData	= userBattleRecordData;
		m_dialogData.friendFollowingNum		= friendFollowingNum;
		m_dialogData.isFollowing			= isFollowing;
		m_dialogData.isFollower				= isFollower;
		m_dialogData.pvnRecordDataList		= pvnRecordDataList;
		m_dialogData.messagePossibility		= messagePossibility;
		m_dialogData.bestGenreId			= bestGenreId;
		m_leaderCardDetail = leaderCardDetail;

		// The icon request reads m_friendData.leaderCardImg, so it has to run after the copy
		// above.
		this.LoadLeaderIcon();
	}

	//リーダーアイコン取得
	private void LoadLeaderIcon() {
		string[] leaderCardImgList = new string[]{ m_friendData.leaderCardImg };
		NetworkRequestManager.GetInstance().requestImagesByPath( leaderCardImgList, LoadLeaderIconComplete );
	}

	///リーダーアイコン取得完了
	private void LoadLeaderIconComplete( int result, Texture2D[] texList ) {
		// A failed, null or empty image result leaves the icon null, and the profile still opens
		// without it.
		this.m_leaderIcon = ( result >= 0 && texList != null && texList.Length > 0 ) ? texList[0] as Texture2D : null;

		// プロフィール生成
		Object.Instantiate(Resources.Load("Prefabs/System/Profile"));
		// The message flag passed to Open is true only when the server allows messaging and the
		// player's FriendMask is off.
		ProfileManager manager = EL_Singleton<ProfileManager>.GetInstance();
		
		// プロフィール情報更新
		manager.Open( this.m_friendData
									,m_leaderIcon
									,m_dialogData.userData
									,m_dialogData.userStatusData
									,m_dialogData.userQuizRecordDataList
									,m_dialogData.userBattleRecordData
									,m_dialogData.friendFollowingNum
									,m_dialogData.isFollowing
									,m_dialogData.isFollower
									,m_dialogData.pvnRecordDataList
									,m_dialogData.messagePossibility && !PlayersStatus.GetInstance().FriendMask
									,m_dialogData.bestGenreId
									,OnCheer
									,OnFollowOn
									,OnFollowOff
									,OnCloseComplete
									,m_leaderCardDetail );
		
		// Reports false only after ProfileManager.Open has been called.
		if(m_openAction != null){
			m_openAction(false);
		}
	}

	/// 応援完了
	private void OnCheer( int result, int pointTotal ) {
	}

	/// フォロー完了
	private void OnFollowOn( int result
		,UserStatusData userStatusData
		,FriendTotalNumData friendTotalNumData
		,ArrayList friendFollowStatusDataList  )
	{
	}

	/// フォロー解除完了
	private void OnFollowOff( int result
		,UserStatusData userStatusData
		,FriendTotalNumData friendTotalNumData )
	{
	}

	/// プロフィール情報閉じた
	private void OnCloseComplete() {
	}

	#endregion

	#region sub class
	/// <summary>
	/// Holds the friend-detail response until the icon request completes and the profile can be
	/// opened.
	/// </summary>
	private class UserDialogData{
		public UserData userData;
		public UserStatusData userStatusData;
		public ArrayList userQuizRecordDataList;
		public UserBattleRecordData userBattleRecordData;
		public int friendFollowingNum;
		public bool isFollowing;
		public bool isFollower;
		public ArrayList pvnRecordDataList;
		public bool messagePossibility;
		public int bestGenreId;
	}
	#endregion
}
