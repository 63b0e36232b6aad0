using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プロフィール画面 (Prefabs/System/Profile, 自分のものは Prefabs/System/ProfileSelf).
/// フレンド詳細(friend/frienddetails)の内容を表示し、声援・フォロー・フォロー解除・フォロワー解除・
/// メッセージ・リーダーカード詳細を行います. 結果は開いた側のデリゲートに返します.
/// </summary>
public class ProfileManager : EL_Singleton<ProfileManager> {

	public delegate void OnCheerDelegate(int result, int pointTotal);
	public delegate void OnFollowOnDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList);
	public delegate void OnFollowOffDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
	public delegate void OnFollowerOffDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
	public delegate void OnCloseCompleteDelegate();

	// 外観パーツ
	[SerializeField] private GameObject m_windowRoot = null;
	[SerializeField] private SysFontText m_nameText = null;
	[SerializeField] private SysFontText m_levelText = null;
	[SerializeField] private SysFontText m_commentText = null;
	[SerializeField] private SysFontText m_followingNumText = null;
	[SerializeField] private SysFontText m_battleRecordText = null;
	[SerializeField] private SysFontText m_quizRecordText = null;
	[SerializeField] private SysFontText m_bestGenreText = null;
	[SerializeField] private GameObject m_iconBase = null;

	[SerializeField] private EX2D_Button m_buttonCheer = null;
	[SerializeField] private EX2D_Button m_buttonFollowOn = null;
	[SerializeField] private EX2D_Button m_buttonFollowOff = null;
	[SerializeField] private EX2D_Button m_buttonFollowerOff = null;
	[SerializeField] private EX2D_Button m_buttonMessage = null;
	[SerializeField] private EX2D_Button m_buttonCardDetail = null;

	// レイド部屋の待機中に開いた時のウィンドウ位置
	[SerializeField] private Vector3 m_raidRoomWaitPosition = new Vector3(0.0f, 120.0f, 0.0f);

	// 表示中のユーザー
	private FriendData m_friendData = null;
	private Texture2D m_leaderTexture = null;
	private UserDeckData m_leaderCardDetail = null;
	private bool m_isSelf = false;
	private bool m_messagePossibility = false;

	private CardIconBase m_charaIcon = null;
	private bool m_isCardDetailEnable = true;
	private GameObject m_cardStatusViewObj = null;

	// デリゲート
	private OnCheerDelegate m_onCheer = null;
	private OnFollowOnDelegate m_onFollowOn = null;
	private OnFollowOffDelegate m_onFollowOff = null;
	private OnFollowerOffDelegate m_onFollowerOff = null;
	private OnCloseCompleteDelegate m_onCloseComplete = null;
	private System.Action<bool> m_onLegendActive = null;

	/// <summary>
	/// プロフィールが開いているか.
	/// </summary>
	public static bool isEnable()
	{
		return IsValid();
	}

	/// <summary>
	/// 他のユーザーのプロフィールを開きます.
	/// </summary>
	public void Open(FriendData friendData, Texture2D texture, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
		int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, int bestGenreId,
		OnCheerDelegate onCheer, OnFollowOnDelegate onFollowOn, OnFollowOffDelegate onFollowOff, OnFollowerOffDelegate onFollowerOff, OnCloseCompleteDelegate onCloseComplete,
		UserDeckData leaderCardDetail)
	{
		m_isSelf = false;
		m_onCheer = onCheer;
		m_onFollowOn = onFollowOn;
		m_onFollowOff = onFollowOff;
		m_onFollowerOff = onFollowerOff;
		m_onCloseComplete = onCloseComplete;

		Setup(friendData, texture, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, messagePossibility, bestGenreId, leaderCardDetail);
	}

	/// <summary>
	/// 他のユーザーのプロフィールを開きます(フォロワー解除なし).
	/// </summary>
	public void Open(FriendData friendData, Texture2D texture, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
		int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, int bestGenreId,
		OnCheerDelegate onCheer, OnFollowOnDelegate onFollowOn, OnFollowOffDelegate onFollowOff, OnCloseCompleteDelegate onCloseComplete,
		UserDeckData leaderCardDetail)
	{
		Open(friendData, texture, userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing, isFollower, pvnRecordDataList,
			messagePossibility, bestGenreId, onCheer, onFollowOn, onFollowOff, null, onCloseComplete, leaderCardDetail);
	}

	/// <summary>
	/// 自分のプロフィールを開きます. リーダーカードの画像はここで読み込みます.
	/// </summary>
	public void Open(PlayersStatus playersStatus, UserDeckData leaderCardDetail, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
		int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, int bestGenreId,
		OnCloseCompleteDelegate onCloseComplete)
	{
		m_isSelf = true;
		m_onCloseComplete = onCloseComplete;

		FriendData friendData = new FriendData();
		friendData.userId = userData.id;
		friendData.level = (userStatusData != null) ? userStatusData.level : playersStatus.Level;
		friendData.name = userData.name;
		friendData.appealComment = userData.appealComment;
		friendData.leaderCardImg = userData.leaderCardImg;
		friendData.leaderCardAttr = userData.leaderCardAttr;
		friendData.leaderCardSubAttr = userData.leaderCardSubAttr;
		friendData.leaderCardRarity = userData.leaderCardRarity;
		friendData.banStatus = userData.status;

		Setup(friendData, null, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, false, bestGenreId, leaderCardDetail);

		NetworkRequestManager.GetInstance().requestImagesByPath(new string[] { Cards.GetImagePath(userData.leaderCardImg) }, (int result, Texture2D[] textureArray) => {
			if (this == null || textureArray == null || textureArray.Length < 1) {
				return;
			}
			m_leaderTexture = textureArray[0];
			SetupIcon();
		});
	}

	/// <summary>
	/// リーダーカード詳細を開いた時に、レジェンド表示の切り替えを知らせるコールバックを設定します.
	/// </summary>
	public void SetOnLegendActiveCallback(System.Action<bool> callback)
	{
		m_onLegendActive = callback;
	}

	/// <summary>
	/// レイド部屋の待機中のレイアウトにします(メンバーステータスと並べるため上に寄せます).
	/// </summary>
	public void SetLayoutForRaidRoomWait()
	{
		if (m_windowRoot != null) {
			m_windowRoot.transform.localPosition = m_raidRoomWaitPosition;
		}
	}

	/// <summary>
	/// リーダーカード詳細を開けなくします.
	/// </summary>
	public void DisableCardDetailFunction()
	{
		m_isCardDetailEnable = false;
		if (m_buttonCardDetail != null) {
			m_buttonCardDetail.ButtonEnable = false;
		}
	}

	/// <summary>
	/// 閉じます. 閉じ終わりのデリゲートを呼びます.
	/// </summary>
	public void Close()
	{
		OnCloseCompleteDelegate handle = m_onCloseComplete;
		m_onCloseComplete = null;
		ForceClose();

		if (handle != null) {
			handle();
		}
	}

	/// <summary>
	/// デリゲートを呼ばずにすぐ閉じます.
	/// </summary>
	public void ForceClose()
	{
		if (m_cardStatusViewObj != null) {
			Destroy(m_cardStatusViewObj);
			m_cardStatusViewObj = null;
		}
		Destroy(gameObject);
	}

	//------------------------------
	// 表示
	//------------------------------
	private void Setup(FriendData friendData, Texture2D texture, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData,
		int friendFollowingNum, bool messagePossibility, int bestGenreId, UserDeckData leaderCardDetail)
	{
		m_friendData = friendData;
		m_leaderTexture = texture;
		m_leaderCardDetail = leaderCardDetail;
		m_messagePossibility = messagePossibility;

		m_nameText.Text = friendData.name;
		m_levelText.Text = "Lv." + friendData.level;
		m_commentText.Text = friendData.appealComment;
		m_followingNumText.Text = friendFollowingNum.ToString();

		if (userBattleRecordData != null) {
			m_battleRecordText.Text = userBattleRecordData.winCount + " / " + userBattleRecordData.battleCount;
		} else {
			m_battleRecordText.Text = "-";
		}

		// ジャンルごとの正解数
		System.Text.StringBuilder quizRecord = new System.Text.StringBuilder();
		if (userQuizRecordDataList != null) {
			foreach (UserQuizRecordData record in userQuizRecordDataList) {
				if (quizRecord.Length > 0) {
					quizRecord.Append("\n");
				}
				quizRecord.Append(Utils.QuizGenre2GenreString((QuizData.Genre)record.genre) + " " + record.correctCount + " / " + record.answerCount);
			}
		}
		m_quizRecordText.Text = quizRecord.ToString();
		m_bestGenreText.Text = Utils.QuizGenre2GenreString((QuizData.Genre)bestGenreId);

		SetupIcon();
		RefreshButtons();
	}

	private void SetupIcon()
	{
		if (m_charaIcon == null) {
			m_charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_charaIcon.transform.parent = m_iconBase.transform;
			m_charaIcon.transform.localPosition = Vector3.zero;
		}

		SetupInfo setupInfo = new SetupInfo();
		setupInfo.elem = m_friendData.leaderCardAttr;
		setupInfo.subElem = m_friendData.leaderCardSubAttr;
		setupInfo.rarity = m_friendData.leaderCardRarity;
		m_charaIcon.SetupCardIconParam(setupInfo, m_leaderTexture);
	}

	private void RefreshButtons()
	{
		bool isOther = !m_isSelf;
		m_buttonCheer.gameObject.SetActive(isOther && m_friendData.isFollowing);
		m_buttonCheer.ButtonEnable = !m_friendData.greetingFlag;
		m_buttonFollowOn.gameObject.SetActive(isOther && !m_friendData.isFollowing);
		m_buttonFollowOff.gameObject.SetActive(isOther && m_friendData.isFollowing);
		m_buttonFollowerOff.gameObject.SetActive(isOther && m_friendData.isFollower && m_onFollowerOff != null);
		m_buttonMessage.gameObject.SetActive(isOther && m_messagePossibility && GetFriendScene() != null);
		m_buttonCardDetail.ButtonEnable = m_isCardDetailEnable && m_leaderCardDetail != null;
	}

	// フレンド画面で開いている時のフレンドマネージャ
	private FriendManager GetFriendScene()
	{
		FriendManager friendManager = EL_Singleton<FriendManager>.GetInstance();
		if (friendManager == null || friendManager.gameObject == gameObject) {
			return null;
		}
		return friendManager;
	}

	// 声援・フォローの通信はフレンドマネージャが行います. フレンド画面以外ではこのプロフィールに持たせます.
	private FriendManager GetFriendManager()
	{
		FriendManager friendManager = EL_Singleton<FriendManager>.GetInstance();
		if (friendManager == null) {
			friendManager = gameObject.AddComponent<FriendManager>();
		}
		return friendManager;
	}

	private bool IsBusy()
	{
		FriendManager friendManager = EL_Singleton<FriendManager>.GetInstance();
		return (friendManager != null && friendManager.GetState() != FriendManager.STATE.NONE && friendManager.GetState() != FriendManager.STATE.PROFILE)
			|| m_cardStatusViewObj != null;
	}

	//------------------------------
	// ボタン
	//------------------------------
	void OnPressedClose(EX2D_Button button)
	{
		if (IsBusy()) return;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
		Close();
	}

	// 声援
	void OnPressedCheer(EX2D_Button button)
	{
		if (IsBusy()) return;

		GetFriendManager().RequestSendGreeting(m_friendData, (int result, int pointTotal) => {
			if (result > 0) {
				m_friendData.greetingFlag = true;
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Greeting);
			}
			RefreshButtons();
			if (m_onCheer != null) {
				m_onCheer(result, pointTotal);
			}
		});
	}

	// フォロー
	void OnPressedFollowOn(EX2D_Button button)
	{
		if (IsBusy()) return;

		GetFriendManager().RequestAddFollowUser(m_friendData, (int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList) => {
			RefreshButtons();
			if (m_onFollowOn != null) {
				m_onFollowOn(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
			}
		});
	}

	// フォロー解除
	void OnPressedFollowOff(EX2D_Button button)
	{
		if (IsBusy()) return;

		GetFriendManager().RequestDeleteFollowUser(m_friendData, (int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData) => {
			RefreshButtons();
			if (m_onFollowOff != null) {
				m_onFollowOff(result, userStatusData, friendTotalNumData);
			}
		});
	}

	// フォロワー解除
	void OnPressedFollowerOff(EX2D_Button button)
	{
		if (IsBusy()) return;

		GetFriendManager().RequestDeleteFollowerUser(m_friendData, (int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData) => {
			RefreshButtons();
			if (m_onFollowerOff != null) {
				m_onFollowerOff(result, userStatusData, friendTotalNumData);
			}
		});
	}

	// メッセージ (フレンド画面のみ)
	void OnPressedMessage(EX2D_Button button)
	{
		FriendManager friendManager = GetFriendScene();
		if (IsBusy() || friendManager == null) return;

		friendManager.SetDetailFriendData(m_friendData);
		friendManager.SetDetailFriendTexture(m_leaderTexture);
		friendManager.ChangeScene(FriendManager.SCENE.MESSAGE_VIEW);
		Close();
	}

	// リーダーカード詳細
	void OnPressedCardDetail(EX2D_Button button)
	{
		if (IsBusy() || !m_isCardDetailEnable || m_leaderCardDetail == null) return;

		UserDeckData deckData = m_leaderCardDetail;
		List<string> pathList = new List<string>();
		pathList.Add((deckData.rarity >= 9) ? Cards.GetExtraImagePath(deckData.middleImg) : Cards.GetImagePath(deckData.middleImg));
		pathList.Add(Cards.GetBigImagePath((Consts.RARITY)deckData.rarity, deckData.bigImg));

		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), (int result, Texture2D[] textureArray) => {
			if (this == null) {
				return;
			}
			SetupInfo setupInfo = new SetupInfo(deckData);
			if (textureArray != null && textureArray.Length >= 2) {
				setupInfo.SetImages(textureArray, deckData.rarity);
				setupInfo.SetMiddleCardImage(textureArray[0]);
				setupInfo.SetBigCardImage(textureArray[1]);
				setupInfo.SetBigHighCardImage(textureArray[1]);
			}

			m_cardStatusViewObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
			m_cardStatusViewObj.transform.parent = transform;
			m_cardStatusViewObj.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
			m_cardStatusViewObj.transform.localScale = Vector3.one;

			cardStatusView view = m_cardStatusViewObj.GetComponent<cardStatusView>();
			view.Setup(setupInfo, (int statusResult) => {
				Destroy(m_cardStatusViewObj);
				m_cardStatusViewObj = null;
			}, cardStatusView.TYPE.FOLLOWER_DETAIL);
			if (m_onLegendActive != null) {
				view.OnLegendActive += m_onLegendActive;
			}
		});
	}
}
