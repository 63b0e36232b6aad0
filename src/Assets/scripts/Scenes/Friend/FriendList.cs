/*
 * Shows one friend row: name, level, comment, an optional tournament team name, the leader card
 * icon, a mutual-follow mark and an unread badge. Setup fills the row, and SetButtonType picks
 * which cheer or follow button object is shown. Taps are ignored while a profile is open or
 * FriendManager is busy. Otherwise they ask FriendManager to do the work, passing this row's
 * completion handlers. Those handlers update the button state and the mutual mark, then call the
 * delegates the owner registered.
 */
using UnityEngine;
using System.Collections;

public class FriendList : MonoBehaviour
{
	public enum STATE
	{
		NONE,
		REQUEST
	}


	public delegate void OnPressedBGDelegate(FriendData friend_data, Texture2D leader_chara_texture);
	public delegate void OnCheerStartDelegate();
	public delegate void OnCheerEndDelegate();
	public delegate void OnFollowStartDelegate();
	public delegate void OnFollowEndDelegate();
	public delegate void OnBGStartDelegate();
	public delegate void OnBGEndDelegate();
	public delegate void OnRemoveFollowerEndDelegate();


	public enum BUTTON_TYPE
	{
		NONE,
		CHEER,
		FOLLOW,
	}

	public enum BUTTON_STATE
	{
		NONE,
		ENABLE,
		DISABLE,
	}


	// フレンドデータ
	private FriendData friend_data;
	private Texture2D leader_chara_texture;


	// 外観パーツ
	[SerializeField] private SysFontText text_name = null;
	[SerializeField] private SysFontText text_level = null;
	[SerializeField] private SysFontText text_comment = null;

	/// <summary>
	/// button_type chooses which pair of buttons the row uses, and button_state chooses which
	/// button of that pair is visible.
	/// </summary>
	private BUTTON_TYPE button_type;
	private BUTTON_STATE button_state;

	[SerializeField] private GameObject button_cheer_enable = null;
	[SerializeField] private GameObject button_cheer_disable = null;
	[SerializeField] private GameObject button_follow_enable = null;
	[SerializeField] private GameObject button_follow_disable = null;

	[SerializeField] private exSpriteBorder obj_BG = null;
	[SerializeField] private GameObject obj_mutual = null;

	// トーナメント関連追加
	[SerializeField] private GameObject obj_BG_friend = null;
	[SerializeField] private GameObject obj_BG_myself = null;
	[SerializeField] private GameObject obj_tounament_teamname = null;
	[SerializeField] private SysFontText obj_tounament_teamname_text = null;
	[SerializeField]protected GameObject m_IconBase = null;		//!< アイコンの親


	// キャラアイコン
	protected CardIconBase m_CharaIcon;

	// 内部パラメーター
	private STATE state = STATE.NONE;


	// デリゲート
	private OnPressedBGDelegate onPressedBGDelegate = null;
	private OnCheerStartDelegate onCheerStartDelegate = null;
	private OnCheerEndDelegate onCheerEndDelegate = null;
	private OnFollowStartDelegate onFollowStartDelegate = null;
	private OnFollowEndDelegate onFollowEndDelegate = null;
	private OnBGStartDelegate onBGStartDelegate = null;
	private OnBGEndDelegate onBGEndDelegate = null;
	private OnRemoveFollowerEndDelegate onRemoveFollowerEndDelegate = null;



	void Awake()
	{
		// Installs InvokeProfile as the default background handler, which also enables the
		// background button. The owner can replace it or pass null to disable it.
		SetOnPressedBGDelegate(InvokeProfile);


		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9){
			this.gameObject.transform.localScale = new Vector3 (0.97f, 0.97f, 1.0f);
		}
	}

	//------------------------------
	// 外部処理
	//------------------------------
	// フレンドデータをOBJに反映
	public void Setup(FriendData data, Texture2D texture, bool isMutual, bool isDispNew, bool isMyself = false)
	{
		// The two backgrounds are mutually exclusive, so the player's own row never shows the
		// friend background.
		this.obj_BG_friend.SetActive (!isMyself);
		this.obj_BG_myself.SetActive (isMyself);

		friend_data = data;
		leader_chara_texture = texture;

		text_name.Text = data.name;

		if(this.obj_tounament_teamname != null && this.obj_tounament_teamname_text != null)
		{
			if(!string.IsNullOrEmpty(data.teamName))
			{
				this.obj_tounament_teamname.SetActive(true);
				this.obj_tounament_teamname_text.Text = data.teamName;
			}
			else
			{
				this.obj_tounament_teamname.SetActive(false);
			}
		}

		text_level.Text = "Lv." + data.level;
		text_comment.Text = data.appealComment;

		// The icon is created only on the first Setup call, and later calls reuse it with new
		// parameters.
		if(m_CharaIcon == null)
		{
			// アイコンの生成
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_IconBase.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0, 0, 0);
		}

		// アイコンの設定
		SetupInfo setupInfo = new SetupInfo ();
		setupInfo.elem	 = data.leaderCardAttr;			// 属性.
		setupInfo.subElem = data.leaderCardSubAttr;			// サブ属性.
		setupInfo.rarity	 = data.leaderCardRarity;		// レアリティ.

		m_CharaIcon.SetupCardIconParam(setupInfo, texture);

		if(data.leaderCardFlashIconType == 1)
		{
			m_CharaIcon.SetPresentIcon();
		}

		obj_mutual.SetActive(isMutual);

		// A badge is added only when the caller asks for it and there is at least one unread item.
		// It is placed at a fixed offset inside this row.
		if(isDispNew && 0 < data.noReadNum)
		{
			GameObject obj = ((GameObject)Instantiate(Resources.Load("Prefabs/System/Badge")));
			obj.transform.parent = base.gameObject.transform;
			obj.transform.localPosition = new Vector3(-225.0f, -20.0f, -5.0f);

			Badge b = obj.GetComponent<Badge>();
			b.SetNumber (data.noReadNum);

		}

	}

	public void SetButtonType(BUTTON_TYPE _button_type, BUTTON_STATE _button_state)
	{
		button_type = _button_type;

		SetButtonState(_button_state);
	}



	public void SetButtonState(BUTTON_STATE _button_state)
	{
		button_state = _button_state;

		// Example: with CHEER and NONE, both cheer buttons are hidden and follow_enable is shown
		// instead. With FOLLOW and ENABLE, only follow_enable is shown. With NONE as the type, all
		// four buttons are hidden.
		button_cheer_enable.SetActive(button_type == BUTTON_TYPE.CHEER && button_state == BUTTON_STATE.ENABLE);
		button_cheer_disable.SetActive(button_type == BUTTON_TYPE.CHEER && button_state == BUTTON_STATE.DISABLE);
		button_follow_enable.SetActive((button_type == BUTTON_TYPE.CHEER && button_state == BUTTON_STATE.NONE) || (button_type == BUTTON_TYPE.FOLLOW && button_state == BUTTON_STATE.ENABLE));
		button_follow_disable.SetActive(button_type == BUTTON_TYPE.FOLLOW && button_state == BUTTON_STATE.DISABLE);
	}



	public void SetOnPressedBGDelegate(OnPressedBGDelegate handle)
	{
		onPressedBGDelegate = handle;
		// The background is tappable only while a handler is set. SetButtonEnable keeps the same
		// rule.
		obj_BG.gameObject.GetComponent<EX2D_Button>().ButtonEnable = (onPressedBGDelegate != null);
	}

	public void SetOnDeleteFollowerUserComplete(OnRemoveFollowerEndDelegate handle){
		onRemoveFollowerEndDelegate = handle;
	}
	

	/// <summary>
	/// Every argument replaces the stored delegate, so passing null clears it. The follower-removal
	/// delegate is set separately.
	/// </summary>
	public void SetDelegate(
		OnCheerStartDelegate _onCheerStartDelegate,
		OnCheerEndDelegate _onCheerEndDelegate,
		OnFollowStartDelegate _onFollowStartDelegate,
		OnFollowEndDelegate _onFollowEndDelegate,
		OnBGStartDelegate _onBGStartDelegate,
		OnBGEndDelegate _onBGEndDelegate
		)
	{
		onCheerStartDelegate = _onCheerStartDelegate;
		onCheerEndDelegate = _onCheerEndDelegate;
		onFollowStartDelegate = _onFollowStartDelegate;
		onFollowEndDelegate = _onFollowEndDelegate;
		onBGStartDelegate = _onBGStartDelegate;
		onBGEndDelegate = _onBGEndDelegate;
	}


	// BGタッチイベント
	void OnPressedBG(EX2D_Button button)
	{
		if (onPressedBGDelegate != null)
		{
			// The background handler runs before the start delegate, so by default the detail
			// request has already been made when the owner is told it began.
			onPressedBGDelegate(friend_data, leader_chara_texture);
		}

		if(onBGStartDelegate != null)
		{
			onBGStartDelegate();
		}
	}

	private void InvokeProfile(FriendData friend_data, Texture2D leader_chara_texture)
	{
		// These two checks give the same busy guard as the cheer and follow handlers. A rejected
		// tap plays no sound and reaches no callback.
		if (ProfileManager.isEnable() == true) return;
		if (EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE) return;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		
		// This row's own completion handlers are passed along, so cheer or follow actions taken in
		// the detail view also update this row. OnProfileComplete calls onBGEndDelegate when the
		// detail finishes.
		EL_Singleton<FriendManager>.GetInstance().RequestFriendDetail(friend_data, leader_chara_texture, OnSendGreetingComplete, OnAddFollowUserComplete, OnDeleteFollowUserComplete, OnDeleteFollowerUserComplete, OnProfileComplete);
	}

	private void OnProfileComplete()
	{
		if(onBGEndDelegate != null)
		{
			onBGEndDelegate();
		}
	}

	// 声援ボタンタッチイベント
	void OnPressedCheerEnable(EX2D_Button button)
	{
		if (ProfileManager.isEnable() == true) return;
		if (EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE) return;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

		// The cheer start delegate runs right after the request is made, and the matching end
		// delegate runs from OnSendGreetingComplete.
		EL_Singleton<FriendManager>.GetInstance().RequestSendGreeting(friend_data, OnSendGreetingComplete);

		if(onCheerStartDelegate != null)
		{
			onCheerStartDelegate();
		}
	}

	private void OnSendGreetingComplete(int result, int pointTotal)
	{
		// A positive result counts as success. On failure the buttons are left unchanged, but the
		// end delegate is still called.
		if (result > 0)
		{
			if (button_type == BUTTON_TYPE.CHEER)
			{
				SetButtonState(BUTTON_STATE.DISABLE);
			}

			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Greeting);
		}

		if(onCheerEndDelegate != null)
		{
			onCheerEndDelegate();
		}
	}

	// お気に入りボタンタッチイベント
	void OnPressedFollowEnable(EX2D_Button button)
	{
		if (ProfileManager.isEnable() == true) return;
		if (EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE) return;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

		EL_Singleton<FriendManager>.GetInstance().RequestAddFollowUser(friend_data, OnAddFollowUserComplete);

		if(onFollowStartDelegate != null)
		{
			onFollowStartDelegate();
		}
	}

	private void OnAddFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
	{
		if (result > 0)
		{
			if (button_type == BUTTON_TYPE.FOLLOW)
			{
				SetButtonState(BUTTON_STATE.DISABLE);
			}

			if (button_type == BUTTON_TYPE.CHEER)
			{
				// Following from a cheer row re-enables cheering only when greetingFlag is false,
				// that is, when this friend has not yet been greeted.
				SetButtonState(!friend_data.greetingFlag ? BUTTON_STATE.ENABLE : BUTTON_STATE.DISABLE);
			}
		}

		if (result > 0)
		{
			// The mutual mark comes from the follow status returned by the server. It uses the
			// first entry of the list, which is assumed to describe this friend.
			FriendFollowStatusData friendFollowStatusData = (FriendFollowStatusData)friendFollowStatusDataList[0];

			obj_mutual.SetActive(friendFollowStatusData.isFollower);
		}

		if(onFollowEndDelegate != null)
		{
			onFollowEndDelegate();
		}
	}

	private void OnDeleteFollowUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		if (result > 0)
		{
			if (button_type == BUTTON_TYPE.FOLLOW)
			{
				SetButtonState(BUTTON_STATE.ENABLE);
			}

			if (button_type == BUTTON_TYPE.CHEER)
			{
				// For a cheer row, NONE hides both cheer buttons and shows follow_enable again, so
				// the user can re-follow. Unlike the add handler, this handler calls no end
				// delegate.
				SetButtonState(BUTTON_STATE.NONE);
			}
		}

		if (result > 0)
		{
			obj_mutual.SetActive(false);
		}
	}

	private void OnDeleteFollowerUserComplete(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		// Only forwards the event to the owner. This row changes none of its own buttons or marks
		// here.
		if(onRemoveFollowerEndDelegate != null){
			onRemoveFollowerEndDelegate();
		}
	}

	// ボタンタッチ有効状態を設定する
	public void SetButtonEnable(bool _isButtonEnable)
	{
		// Disabling affects all four button objects, including hidden ones, so the state stays
		// consistent when SetButtonState later shows another button.
		obj_BG.gameObject.GetComponent<EX2D_Button>().ButtonEnable = (_isButtonEnable && onPressedBGDelegate != null);
		button_cheer_enable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_cheer_disable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_follow_enable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_follow_disable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
	}

	// 高さを取得する
	public float GetHeight()
	{
		// The row height is the height of the background sprite border, for example for laying out
		// rows in a list.
		return obj_BG.height;
	}
}
