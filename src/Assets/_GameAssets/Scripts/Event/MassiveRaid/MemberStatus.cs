using System;
using System.Collections;

/// <summary>
/// 他のユーザーのステータス(プロフィール)を開く
/// </summary>
public class MemberStatus
{
	private int m_userId;
	private UnityEngine.Texture2D m_iconTexture;
	private Action m_onClose;
	private bool m_isUseFriendMask;

	/// <summary>
	/// ユーザーの詳細を読み込んでプロフィールを開く
	/// </summary>
	/// <param name="isUseFriendMask">フレンド機能の制限中はメッセージを送れなくする</param>
	public void BootStatusWindow(int userId, UnityEngine.Texture2D iconTexture, Action onClose, bool isUseFriendMask)
	{
		m_userId = userId;
		m_iconTexture = iconTexture;
		m_onClose = onClose;
		m_isUseFriendMask = isUseFriendMask;
		NetworkRequestManager.GetInstance().requestFriendDetail(m_userId, OnLoadFriendDataComplete);
	}

	private void OnLoadFriendDataComplete(int result, UserData userData, UserStatusData userStatusData,
	                                      ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
	                                      int friendFollowingNum, bool isFollowing, bool isFollower,
	                                      ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag,
	                                      int bestGenreId, UserDeckData leaderCardDetail)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, result, (int _result) =>
			{
				if (_result != DialogManager.RESULT_NO)
				{
					NetworkRequestManager.GetInstance().requestFriendDetail(m_userId, OnLoadFriendDataComplete);
				}
				else if (m_onClose != null)
				{
					m_onClose();
				}
			});
			return;
		}

		FriendData friendData = new FriendData();
		friendData.userId = userData.id;
		friendData.level = userStatusData.level;
		friendData.name = userData.name;
		friendData.appealComment = userData.appealComment;
		friendData.greetingFlag = greetingFlag;
		friendData.leaderCardImg = userData.leaderCardImg;
		friendData.leaderCardAttr = userData.leaderCardAttr;
		friendData.leaderCardSubAttr = userData.leaderCardSubAttr;
		friendData.leaderCardRarity = userData.leaderCardRarity;
		if (leaderCardDetail != null)
		{
			friendData.leaderCardFlashIconType = (int)leaderCardDetail.flashIconType;
		}
		friendData.isFollowing = isFollowing;
		friendData.isFollower = isFollower;
		friendData.banStatus = userData.status;

		bool isMessage = messagePossibility && !(m_isUseFriendMask && EL_Singleton<PlayersStatus>.GetInstance().FriendMask);

		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Profile"));
		EL_Singleton<ProfileManager>.GetInstance().Open(friendData, m_iconTexture, userData, userStatusData, userQuizRecordDataList, userBattleRecordData,
		                                                friendFollowingNum, isFollowing, isFollower, pvnRecordDataList, isMessage, bestGenreId,
		                                                null, null, null, null, OnCloseComplete, leaderCardDetail);
	}

	private void OnCloseComplete()
	{
		if (m_onClose != null)
		{
			m_onClose();
		}
	}
}
