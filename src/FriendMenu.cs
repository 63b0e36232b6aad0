/*
 * Runs the friend top menu. It shows following and follower counts and a badge for unread
 * messages, and each button issues a FriendManager request before switching to a sub-screen. It
 * also runs the friend tutorial steps and opens the friend invite dialog. State drives Update:
 * INIT becomes MAIN on the first frame and applies tutorial highlighting. TUTORIAL waits for the
 * fade, plays the talk story, advances the tutorial sub-step and returns to INIT. SetState enables
 * all five buttons only in MAIN, and the tutorial code then narrows them to a single button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//##################################################
//Friend画面
//##################################################
public class FriendMenu : MonoBehaviour {
	//##################################################
	//State
	//##################################################
	//--------------------------------------------------
	//State
	//--------------------------------------------------
	public enum STATE {
		INIT
		, MAIN
		, DIALOG
		, REQ
		, TUTORIAL
		, TUTORIAL_EXEC
	}
	
	//--------------------------------------------------
	//State/Button_Type
	//--------------------------------------------------
	public enum BUTTON_TYPE {
		/// <summary>
		/// Values run 0 to 4 in order, and MAX is their count; SetButtonEnable(bool) loops from
		/// FOLLOWING up to MAX, so any type added before MAX is covered.
		/// </summary>
		FOLLOWING = 0
		, FOLLOWER
		, SEARCH
		, MESSAGE
		, FROEND_FOLLOW
		
		, MAX
	}
	
	//##################################################
	//Serialize
	//##################################################
	
	//--------------------------------------------------
	//Text
	//--------------------------------------------------
	[SerializeField]
	private exSpriteFont						text_following_num;
	[SerializeField]
	private exSpriteFont						text_follower_num;
	
	//--------------------------------------------------
	//Image_Button
	//--------------------------------------------------
	[SerializeField]
	private GameObject							obj_button_following;
	[SerializeField]
	private GameObject							obj_button_follower;
	[SerializeField]
	private GameObject							obj_button_search;
	[SerializeField]
	private GameObject							obj_button_message;
	[SerializeField]
	private GameObject							obj_button_invite;
	
	//##################################################
	//Private
	//##################################################
	//--------------------------------------------------
	//State
	//--------------------------------------------------
	private STATE								state								= STATE.INIT;
	
	//##################################################
	//Start
	//##################################################
	void Start() {
		// Supplies the counts and the enbleFollowFriendBtn flag used below.
		FriendTotalNumData _total_num_data = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		
		//--------------------------------------------------
		//フレンド数
		//--------------------------------------------------
		text_following_num.text = string.Format(
			"{0}/{1}"
			, _total_num_data.followNum
			, _total_num_data.followMaxNum
		);
		text_following_num.Commit();
		text_follower_num.text = string.Format(
			"{0}/{1}"
			, _total_num_data.followerNum
			, _total_num_data.followerMaxNum
		);
		text_follower_num.Commit();

		Consts.TUTORIAL_ID _tutorial	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int _tutorial_sub				= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		// Sub-step 0 of the friend tutorial sets TUTORIAL, so Update opens the talk story instead
		// of going straight to MAIN.
		if(_tutorial == Consts.TUTORIAL_ID.FRIEND && _tutorial_sub == 0) {
			SetState(STATE.TUTORIAL);
		}
		
		//--------------------------------------------------
		//メッセージ
		//--------------------------------------------------
		if(EL_Singleton<PlayersStatus>.GetInstance().FriendMask) {
			//機能制限
			obj_button_message.GetComponent<exSprite>().color = Color.gray;
		}
		int _num = EL_Singleton<PlayersStatus>.GetInstance().MessageTotalNum;
		// A badge is attached at the button's upper left, with its number capped at 99.
		if(_num > 0) {
			//new表示
			GameObject _obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Badge"));
			_obj.transform.parent = obj_button_message.transform;
			_obj.transform.localPosition = new Vector3(-85, 40, -1);
			Badge _badge = _obj.GetComponent<Badge>();
			_badge.SetNumber(_num, 99);
		}
		
		//--------------------------------------------------
		//フレンド申請
		//--------------------------------------------------
		if(_total_num_data != null) {
			// The invite button is shown and enabled only when the server data allows it.
			SetButtonActive(BUTTON_TYPE.FROEND_FOLLOW, _total_num_data.enbleFollowFriendBtn);
			
			//アイコンの表示制御
			SetButtonEnable(BUTTON_TYPE.FROEND_FOLLOW, _total_num_data.enbleFollowFriendBtn);

			if(_total_num_data.enbleFollowFriendBtn) {
				GameManager _gm = EL_Singleton<GameManager>.GetInstance();
				// The flag is cleared before the dialog opens, so arriving from a notification
				// opens the invite dialog only once.
				if(_gm.IsChangeSceneFriendMinFromNotification()) {
					_gm.SetIsChangeSceneFriendMinFromNotification(false);
					OnPressedInvite(null);
				}
			}
		}
	}
	
	//##################################################
	//Update
	//##################################################
	void Update() {
		switch(state) {
		case STATE.INIT:
			// All buttons are enabled first; during the friend tutorial the block below then
			// leaves only the current step's button enabled.
			SetState(STATE.MAIN);
			Consts.TUTORIAL_ID _tutorial	= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			int _tutorial_sub				= EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
			if(_tutorial == Consts.TUTORIAL_ID.FRIEND) {
				GameObject _ui_finger = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				// Sub-step 1 points at search, 2 at following, 3 at follower, and 4 or any other
				// value at message.
				_ui_finger.transform.parent 		= (_tutorial_sub == 1) ? obj_button_search.transform
													: (_tutorial_sub == 2) ? obj_button_following.transform
													: (_tutorial_sub == 3) ? obj_button_follower.transform
													: (_tutorial_sub == 4) ? obj_button_message.transform
													: obj_button_message.transform;
				_ui_finger.transform.localPosition 	= new Vector3(0.0f, 0.0f, -100.0f);
				
				// The current step's button stays white and the others turn grey; invite is always
				// grey and disabled during the tutorial.
				SetButtonColor(obj_button_search, 		(_tutorial_sub == 1) ? Color.white : Color.gray);
				SetButtonColor(obj_button_following,	(_tutorial_sub == 2) ? Color.white : Color.gray);
				SetButtonColor(obj_button_follower,		(_tutorial_sub == 3) ? Color.white : Color.gray);
				SetButtonColor(obj_button_message,		(_tutorial_sub == 4) ? Color.white : Color.gray);
				SetButtonColor(obj_button_invite, Color.gray);
				SetButtonEnable(BUTTON_TYPE.SEARCH,			(_tutorial_sub == 1));
				SetButtonEnable(BUTTON_TYPE.FOLLOWING,		(_tutorial_sub == 2));
				SetButtonEnable(BUTTON_TYPE.FOLLOWER,		(_tutorial_sub == 3));
				SetButtonEnable(BUTTON_TYPE.MESSAGE,		(_tutorial_sub == 4));
				SetButtonEnable(BUTTON_TYPE.FROEND_FOLLOW,	false);
			}
			break;
		case STATE.TUTORIAL:
			// Stays in TUTORIAL until the master fade ends.
			if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) { break; }
			// Switching to TUTORIAL_EXEC first makes this block run only once.
			SetState(STATE.TUTORIAL_EXEC);
			
			GameObject _talk = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
			_talk.transform.parent = this.transform;
			_talk.transform.localPosition = new Vector3(0.0f, 0.0f, -410.0f);
			
			// Voice data is downloaded first; then the "friend" talk story opens, and when it
			// closes the sub-step goes up by one and the state returns to INIT to highlight the
			// next button.
			List<string> _bgm_list = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.FRIEND, string.Empty);
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(_bgm_list, SoundManager.VOICE_GROUP.Talk, (System.Int32 result) => {
				EL_Singleton<TalkStoryManager>.GetInstance().Open("friend", this.gameObject, () => {
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND, EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() + 1, () => {
						SetState(STATE.INIT);
					}, true);
				}, true, null, false, 0);
			}, false);
			break;
		}
	}
	
	//##################################################
	//Click
	//##################################################
	//--------------------------------------------------
	//Following
	//--------------------------------------------------
	private void OnPressedFollowing(EX2D_Button button) {
		// GUI input is off during the request and back on in the callback. A failure returns to
		// MAIN; on success the scene changes and the state stays REQ.
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		
		SetState(STATE.REQ);
		
		EL_Singleton<FriendManager>.GetInstance().SearchFollowing(1, delegate(int result) {
			EL_Singleton<EX2D_GUIController>.I.enable = true;

			if(result < 0) {
				SetState(STATE.MAIN);
			}
			else {
				EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.FOLLOWING, false);
			}
		});
	}
	
	//--------------------------------------------------
	//Follower
	//--------------------------------------------------
	private void OnPressedFollower(EX2D_Button button) {
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		
		SetState(STATE.REQ);
		
		EL_Singleton<FriendManager>.GetInstance().SearchFollower(1, delegate(int result) {
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			if(result < 0) {
				SetState(STATE.MAIN);
			}
			else {
				EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.FOLLOWER, false);
			}
		});
	}
	
	//--------------------------------------------------
	//Search
	//--------------------------------------------------
	private void OnPressedSearch(EX2D_Button button) {
		// No request is made before changing to the search screen.
		SetState(STATE.REQ);
		
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.SEARCH, false);
	}
	
	//--------------------------------------------------
	//Message
	//--------------------------------------------------
	private void OnPressedMessage(EX2D_Button button) {
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		SetState(STATE.REQ);
		
		// A negative r0 means the age check failed. Otherwise the community flag is true unless r0
		// equals OVER_18, and the message screen reads it to decide whether to show its broadcast
		// button.
		Game.User.Info.CheckAgeForCommunity((int r0) => {
			if(r0 < 0) {
				EL_Singleton<EX2D_GUIController>.I.enable = true;
				//ERROR
				SetState(STATE.MAIN);
				return;
			}
			//OK
			EL_Singleton<FriendManager>.GetInstance().SetCommunityAllowedAge(!(r0 == (int)Game.User.Info.AgeCommunityStatus.OVER_18));
			
			// Loads page 1 of the friends that can be messaged before the scene changes.
			EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(1, delegate(int r1) {
				EL_Singleton<EX2D_GUIController>.I.enable = true;
				if(r1 < 0) {
					SetState(STATE.MAIN);
				}
				else {
					EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MESSAGE, false);
				}
			});
		});
	}
	
	//--------------------------------------------------
	//フレンド招待
	//--------------------------------------------------
	private void OnPressedInvite(EX2D_Button button) {
		// DIALOG keeps all buttons disabled until OnCloseFriendInvite.
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		SetState(STATE.DIALOG);
		
		NetworkRequestManager.GetInstance().requestFriendFollowData(OnRecieveFriendFollowData);
	}
	
	//フレンド招待データ取得
	private void OnRecieveFriendFollowData(int result, FriendFollowData data){
		EL_Singleton<EX2D_GUIController>.I.enable=true;
		
		//通信エラー
		if(result < 0) {
			// Choice 0 moves to the FATAL scene. Any other choice turns input off and repeats the
			// same request with this callback, so it retries until it succeeds or the user picks
			// 0.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, (_result) => {
																if(_result == 0) {
																	EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
																}
																else{
																	EL_Singleton<EX2D_GUIController>.I.enable = false;
																	NetworkRequestManager.GetInstance().requestFriendFollowData(OnRecieveFriendFollowData);
																}
															}
			, 0);
			return;
		}
		
		//ダイアログ生成
		GameObject _dialog = GameObject.Instantiate(Resources.Load("Prefabs/Friend/FriendFollowerDialog")) as GameObject;
		Transform _dialog_t = _dialog.transform;
		_dialog_t.parent = base.gameObject.transform;
		Utils.InitTransform(_dialog_t);
		_dialog_t.localPosition = new Vector3(0,0,-500.0f);
		
		FriendFollowerDialog _ffd = _dialog.GetComponent<FriendFollowerDialog>();
		
		// Closing the dialog calls OnCloseFriendInvite, which returns to MAIN.
		_ffd.Initilize(data, OnCloseFriendInvite);
	}
	
	//フレンド招待終了
	private void OnCloseFriendInvite(){
		SetState(STATE.MAIN);
	}
	
	//##################################################
	//共通
	//##################################################
	
	//--------------------------------------------------
	//State
	//--------------------------------------------------
	private void SetState(STATE _state) {
		state = _state;
		
		//ボタン有効
		bool _btn_enable = true;
		// Only MAIN leaves the buttons enabled; INIT, DIALOG, REQ, TUTORIAL and TUTORIAL_EXEC
		// disable all five.
		switch(_state) {
		case STATE.MAIN:			break;
		default:			_btn_enable = false;	break;
		}
		SetButtonEnable(_btn_enable);
	}
	
	//--------------------------------------------------
	//Button_Enable
	//--------------------------------------------------
	private void SetButtonEnable(BUTTON_TYPE _button_type, bool _isButtonEnable) {
		switch(_button_type) {
		case BUTTON_TYPE.FOLLOWING:			obj_button_following.GetComponent<EX2D_Button>().ButtonEnable	= _isButtonEnable;	break;
		case BUTTON_TYPE.FOLLOWER:			obj_button_follower.GetComponent<EX2D_Button>().ButtonEnable	= _isButtonEnable;	break;
		case BUTTON_TYPE.SEARCH:				obj_button_search.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;	break;
		case BUTTON_TYPE.MESSAGE:			obj_button_message.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;	break;
		case BUTTON_TYPE.FROEND_FOLLOW:	obj_button_invite.GetComponent<EX2D_Button>().ButtonEnable		= _isButtonEnable;	break;
		}
	}
	
	private void SetButtonEnable(bool _isButtonEnable) {
		const int _LOOP_MAX = (int)BUTTON_TYPE.MAX;
		
		for(int ii=(int)BUTTON_TYPE.FOLLOWING; ii < _LOOP_MAX; ii++) {
			SetButtonEnable((BUTTON_TYPE)ii, _isButtonEnable);
		}
	}
	
	//--------------------------------------------------
	//Button_Color
	//--------------------------------------------------
	private void SetButtonColor(GameObject btn, Color color) {
		// The true argument includes inactive children, and each sprite is committed so the color
		// shows.
		exSprite[] _exSprites = btn.GetComponentsInChildren<exSprite>(true);
		if(_exSprites != null) {
			foreach(exSprite _exSprite in _exSprites) {
				_exSprite.color = color;
				_exSprite.Commit();
			}
		}
	}
		
	//--------------------------------------------------
	//Button_Active
	//--------------------------------------------------
	private void SetButtonActive(BUTTON_TYPE _button_type, bool _isButtonActive) {
		// Shows or hides the whole button object, unlike SetButtonEnable, which only changes
		// whether it responds.
		switch(_button_type) {
		case BUTTON_TYPE.FOLLOWING:			obj_button_following.SetActive(_isButtonActive);	break;
		case BUTTON_TYPE.FOLLOWER:			obj_button_follower.SetActive(_isButtonActive);		break;
		case BUTTON_TYPE.SEARCH:				obj_button_search.SetActive(_isButtonActive);		break;
		case BUTTON_TYPE.MESSAGE:			obj_button_message.SetActive(_isButtonActive);		break;
		case BUTTON_TYPE.FROEND_FOLLOW:	obj_button_invite.SetActive(_isButtonActive);		break;
		}
	}
}
