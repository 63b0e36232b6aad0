using System;
using UnityEngine;

/// <summary>
/// プレイヤーの状態：サーバーのユーザーステータス(UserStatusData)から設定する値
/// </summary>
public partial class PlayersStatus
{
	// ユーザー
	public string UserName = string.Empty;
	public int Level;
	public int Exp;
	public int MaxExp;
	public int NowLevelStartExp;
	public int Money;
	public int Crystal;
	public int FriendPoint;
	public int GuildRank;
	public string UserRankName = string.Empty;
	public int isAgeLimitOver = -1;
	public bool UserParentStatus;

	// 前回の経験値 (リザルトの経験値ゲージ用)
	public int Last_Exp;
	public int Last_MaxExp;
	public int Last_NowLevelStartExp;

	// 行動力(スタミナ)
	public int Stamina;
	public int MaxStamina;
	public int StaminaView;
	public int TIME_CYCLE;						// 行動力が1回復する秒数
	public DateTime ServerTime = DateTime.Now;	// ユーザーステータスを受け取った時のサーバー時刻
	public DateTime refreshTime = DateTime.Now;	// 行動力を計算した時刻
	public int t_time;							// ユーザーステータスを受け取ってからの秒数
	public int SecondsBeforeNextRecovery;
	public int SecondsBeforeFullRecovery;
	public bool IsSetUserStatusData;
	private float m_userStatusSetTime;

	// カード、プレゼント、メッセージ
	public int UserMaxCard;
	public int UserNowCard;
	public int PresentNum;
	public int MessageTotalNum;

	// チュートリアル
	public Consts.TUTORIAL_ID TutorialId;
	public int TutorialIdSub;
	public Consts.TUTORIAL_ID TutorialId_Temp;
	public int TutorialIdSub_Temp;
	private OnTutorialProgressCompleteDelegate onTutorialProgressCompleteDelegate;

	// オプション
	public UserStatusData.FOLLOW_BLOCK_STATUS followBlockStatus = UserStatusData.FOLLOW_BLOCK_STATUS.DISABLE;
	public UserStatusData.RELEASE_ALLAREA_STATUS releaseAllAreaStatus = UserStatusData.RELEASE_ALLAREA_STATUS.DISABLE;
	public UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS sameEvolMaterialAllocationStatus = UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION_STATUS.DISABLE;
	public UserStatusData.VISIABLE_WORLD_STATUS visiableWorld2 = UserStatusData.VISIABLE_WORLD_STATUS.OFF;
	private int m_materialBoxStatus;
	private UserStatusData.SELECT_GENRE_BIT m_selectGenre = UserStatusData.DEFAULT_SELECT_GENRE;

	/// <summary>
	/// カードの所持数が上限を超えているか
	/// </summary>
	public bool IsOverCardLimit
	{
		get { return UserNowCard > UserMaxCard; }
	}

	/// <summary>
	/// サーバーのユーザーステータスを反映する
	/// </summary>
	/// <param name="isInitTime">true:時刻(行動力の回復)も設定しなおす</param>
	public void SetUserStatusData(UserStatusData userStatusData, bool isInitTime = false)
	{
		if (userStatusData == null)
		{
			return;
		}

		if (!string.IsNullOrEmpty(userStatusData.name))
		{
			UserName = userStatusData.name;
		}
		Level = userStatusData.level;
		Exp = userStatusData.exp;
		MaxExp = userStatusData.maxExp;
		NowLevelStartExp = userStatusData.nowLevelStartExp;
		Money = userStatusData.money;
		Crystal = userStatusData.crystal;
		FriendPoint = userStatusData.point;
		GuildRank = userStatusData.guildRank;
		UserRankName = userStatusData.rankName;
		isAgeLimitOver = userStatusData.ageLimitOver;
		UserParentStatus = userStatusData.parentStatus;

		Stamina = userStatusData.action;
		MaxStamina = userStatusData.actionMax;
		TIME_CYCLE = userStatusData.actionRecoverTime;
		if (isInitTime || !IsSetUserStatusData)
		{
			ServerTime = userStatusData.nowTime;
			refreshTime = userStatusData.refreshTime;
			t_time = 0;
			m_userStatusSetTime = Time.realtimeSinceStartup;
		}
		StaminaView = Stamina;

		UserMaxCard = userStatusData.maxCard;
		UserNowCard = userStatusData.nowCard;
		PresentNum = userStatusData.presentNum;
		MessageTotalNum = userStatusData.messageNum;

		followBlockStatus = userStatusData.followBlockStatus;
		releaseAllAreaStatus = userStatusData.releaseAllAreaStatus;
		sameEvolMaterialAllocationStatus = userStatusData.sameEvolMaterialAllocationStatus;
		visiableWorld2 = userStatusData.visiableWorld2;
		m_materialBoxStatus = (int)userStatusData.materialBoxStatus;
		m_selectGenre = userStatusData.selectGenre;

		SetUserStatusSettings(userStatusData);

		IsSetUserStatusData = true;
		life_view_update();
	}

	/// <summary>
	/// リザルトの経験値ゲージ用に、今の経験値を取っておく
	/// </summary>
	public void SetupLastExpData()
	{
		Last_Exp = Exp;
		Last_MaxExp = MaxExp;
		Last_NowLevelStartExp = NowLevelStartExp;
	}

	/// <summary>
	/// サーバーからユーザーステータスを取り直す
	/// </summary>
	public void NetworkRequest_UserStatusData(OnUserStatusDataCompleteDelegate onComplete = null)
	{
		NetworkRequestManager.GetInstance().requestUserStatus(AbstractNetworkAction.userId, (int result, UserStatusData userStatusData) =>
		{
			if (result >= 0)
			{
				SetUserStatusData(userStatusData, true);
			}
			if (onComplete != null)
			{
				onComplete(result);
			}
		});
	}

	public int getMaterialBoxStatus()
	{
		return m_materialBoxStatus;
	}

	public void setMaterialBoxStatus(int status)
	{
		m_materialBoxStatus = status;
	}

	public UserStatusData.SELECT_GENRE_BIT getSelectGenre()
	{
		return m_selectGenre;
	}

	public void setSelectGenre(UserStatusData.SELECT_GENRE_BIT selectGenre)
	{
		m_selectGenre = selectGenre;
	}

	/// <summary>
	/// ジャンル選択が使えるか (サーバーから選択が来ている)
	/// </summary>
	public bool IsEnableSelectGenre()
	{
		return m_selectGenre != UserStatusData.SELECT_GENRE_BIT.OFF;
	}

	/// <summary>
	/// 全エリア開放が使えるか
	/// </summary>
	public bool IsEnableReleaseAllArea()
	{
		return releaseAllAreaStatus != UserStatusData.RELEASE_ALLAREA_STATUS.DISABLE;
	}

	/// <summary>
	/// 行動力の表示を時間で進める
	/// </summary>
	void Update()
	{
		if (IsSetUserStatusData)
		{
			t_time = (int)(Time.realtimeSinceStartup - m_userStatusSetTime);
			life_view_update();
		}
	}
}
