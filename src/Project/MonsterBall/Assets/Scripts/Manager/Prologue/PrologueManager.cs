/*
 * Drives the prologue as a chain of callbacks. Once the master fade ends it opens the Story
 * prefab, then a talk sequence whose events collect a nickname, an invite code, an agreement and a
 * first card before registering the user on the server. After the talk closes it fetches user
 * status and deck data, stores the decks in GameManager, loads leader-card textures and moves to
 * the WORLD scene. Registration input is held in PlayersStatus.register_user_param, and the paused
 * TalkStoryManager is kept in a field so each sub-flow can resume it with Next.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrologueManager : EL_Singleton<PrologueManager>
{
	public enum STATE
	{
		INIT,
	}

	private STATE state;

	[SerializeField]
	private GameObject guild_BG;

	private TalkStoryManager manager;


	/// <summary>
	/// Registration result meaning the invite code was rejected; it sends the player back to
	/// nickname input instead of the generic network error dialog.
	/// </summary>
	public const int ERROR_INVITE = -5;

	protected override void Initialize()
	{
	}

	// Use this for initialization
	void Start ()
	{
		guild_BG.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		// Incrementing past INIT leaves a value with no case, so the story opens exactly once, on
		// the first frame the master fade is not running.
		switch (state) {
		case STATE.INIT:
			if (FaderManager.GetInstance ().isFading (FaderManager.TYPE.MASTER)) {
				break;
			}

			++state;
			OpenStory_1 ();
			break;
		}
	}

	void OpenStory_1 ()
	{
		guild_BG.SetActive(false);
		var story = (GameObject)Instantiate (Resources.Load ("Prefabs/Tutorial/Story"));
		story.transform.parent = transform;
		story.transform.localPosition = Vector3.zero;
		story.GetComponent<Story> ().Open (OpenTalk);
	}

	private void OpenTalk ()
	{
		guild_BG.SetActive(true);
		var talkstory = (GameObject)Instantiate (Resources.Load ("Prefabs/TalkStory/TalkStory"));
		talkstory.transform.parent = transform;
		talkstory.transform.localPosition = new Vector3 (0.0f, 0.0f, -410.0f);

		// 音声用bgmリスト取得
		List<string> bgmList = GameManager.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.CHOOSE_FIRST_CARD, string.Empty);
		// 会話で使う音声のダウンロード
		SoundManager.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk, delegate(int result) {
			// The talk opens in the voice download callback without checking its result. When the
			// talk finishes, user status is requested next.
			TalkStoryManager.GetInstance().Open("prologue", this.gameObject, delegate(){
				PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataUpdateComplete);
			}, true, null, false, 0);
		}, false);
	}

	private void OnEventNickName (TalkStoryManager _manager)
	{
		// Keeps the talk manager so InputExit can show it again and advance it after the agreement
		// step.
		manager = _manager;
		manager.gameObject.SetActive (false);
		InputNickName (OnInputNickNameCloseComplete);
	}

	void InputNickName (NickName.OnCloseCompleteDelegate handle)
	{
		var ps = PlayersStatus.GetInstance ();
		// For a new-game-plus start, the current user name pre-fills the nickname field.
		if (ps.IsNewGamePlusStart) {
			ps.register_user_param.name = ps.UserName;
		}
		var nickname = (GameObject)Instantiate (Resources.Load ("Prefabs/Tutorial/NickName"));
		nickname.transform.parent = transform;
		nickname.transform.localPosition = new Vector3 (0.0f, 0.0f, -450.0f);
		nickname.GetComponent<NickName> ().Open (ps.register_user_param.name, ps.register_user_param.invite, handle);
	}

	void OnInputNickNameCloseComplete (string _name, string _invite)
	{
		if (PlayersStatus.GetInstance().IsNewGamePlusStart) {
			PlayersStatus.GetInstance().UserName = _name;
		}
		PlayersStatus.GetInstance().register_user_param.name = _name;
		PlayersStatus.GetInstance().register_user_param.invite = _invite;

		InputAgreement ();
	}

	void InputAgreement ()
	{
		var nickname = (GameObject)Instantiate (Resources.Load ("Prefabs/Tutorial/Agreement"));
		nickname.transform.parent = transform;
		nickname.transform.localPosition = new Vector3 (0.0f, 0.0f, -450.0f);
		nickname.GetComponent<Agreement> ().Open (OnInputAgreementCloseComplete);
	}

	void OnInputAgreementCloseComplete (int result, bool _isAgreement)
	{
		// A negative result from the agreement view returns to nickname entry; otherwise the
		// choice is stored and the talk resumes.
		if (result >= 0) {
			PlayersStatus.GetInstance ().register_user_param.isAgreement = _isAgreement;
			InputExit ();
		} else {
			InputNickName (OnInputNickNameCloseComplete);
		}
	}

	void InputExit ()
	{
		manager.gameObject.SetActive (true);
		manager.Next ();
	}

	private void OnEventChooseFirstCard (TalkStoryManager _manager)
	{
		manager = _manager;
		manager.gameObject.SetActive (false);
		var view = (GameObject)Instantiate (Resources.Load ("Prefabs/Tutorial/ChooseFirstCard"));
		view.transform.parent = gameObject.transform;
		view.transform.localPosition = new Vector3 (0.0f, 0.0f, -450.0f);
		// The chosen card id is stored before registering, because registerUser reads every field
		// from register_user_param.
		view.GetComponent<ChooseFirstCard> ().Open ((int card_id) => {
			PlayersStatus.GetInstance ().register_user_param.card_id = card_id;
			registerUser();
		});
	}

	private void registerUser()
	{
		PlayersStatus ps = PlayersStatus.GetInstance();
		bool kddi = Native.hasKtBHome();
		UserFromAttributeData attr_data = Native.GetInstallReferrer();
		// Both branches send the same fields. Only the request differs: a fresh registration or a
		// new-game-plus restart.
		if( ps.IsNewGamePlusStart == false )
		{
			NetworkRequestManager.GetInstance ().registerUser (ps.register_user_param.name, ps.register_user_param.isAgreement, true, 0, 0, ps.register_user_param.invite, kddi, ps.register_user_param.card_id, attr_data, OnRegisterUserComplete);
		} else
		{
			NetworkRequestManager.GetInstance ().newGamePlus (ps.register_user_param.name, ps.register_user_param.isAgreement, true, 0, 0, ps.register_user_param.invite, kddi, ps.register_user_param.card_id, attr_data, OnRegisterUserComplete);
		}
	}

	private void OnRegisterUserComplete (int result)
	{
		// The invite error reopens nickname input with OnReInputNickNameCloseComplete, which
		// registers again directly and skips the agreement step.
		if (result == ERROR_INVITE) {
			Instantiate (Resources.Load ("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YES_ONLY, null, GameString.GetString("TUTORIAL_INVITE_ERROR"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
				InputNickName (OnReInputNickNameCloseComplete);
			});
		}
		else
		if (result < 0) {
			// YES abandons to the FATAL scene; any other answer resends the registration with the
			// stored parameters.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int _result){
				if (_result == (int)DialogManager.RESULT_TYPE.YES) {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					registerUser();
				}
			}, 0);
		} else {
			var ps = PlayersStatus.GetInstance();
			// Success clears new-game-plus mode, so a later registerUser call would take the
			// fresh-registration branch.
			ps.IsNewGamePlusStart = false;
			ps.SetConfigStatus_NOTIFACTIONFULL(1);	// 初期値は受け取る設定
			ps.SetConfigStatus_NOTIFGRIMORE(1);	// 初期値は受け取る設定
			Native.SendIdfaOrAdidWithUid( AbstractNetworkAction.userId.ToString(), false );
			Native.CheckAndGivePromotionItems();

			if( Native.GetPurchaseType() == Native.PurchaseType.npi )
			{
				int IOS_PRICE_TIER = 9599;
				FoxPlugin.sendLtv( IOS_PRICE_TIER, AbstractNetworkAction.userId.ToString() );

				FoxPlugin.sendEvent("userreg",null,null,0);
			}

			// Resumes the talk that the first-card event paused.
			manager.gameObject.SetActive (true);
			manager.Next ();
		}
	}

	void OnReInputNickNameCloseComplete (string _name, string _invite)
	{
		PlayersStatus.GetInstance().register_user_param.name = _name;
		PlayersStatus.GetInstance().register_user_param.invite = _invite;

		registerUser();
	}


	// ユーザーステータス情報リクエストコールバック
	void OnUserStatusDataUpdateComplete(int result)
	{
		if(result < 0)
		{
			// Whatever the dialog answer, the status request is retried with this same callback,
			// so it repeats until it succeeds.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, delegate(int _result){
				PlayersStatus.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(OnUserStatusDataUpdateComplete));
			});
			return;
		}
		// ユーザーデッキ情報リクエスト
		NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserDeckDataComplete);
	}
	
	// ユーザーデッキ情報リクエストコールバック
	void OnUserDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks)
	{
		// A negative main deck number or an empty deck array counts as failure even when result is
		// non-negative.
		if(result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(2, result, delegate(int _result){
				if(_result == (int)DialogManager.RESULT_TYPE.YES)
				{
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserDeckDataComplete);
				}
			}, 0);
			return;
		}
		
		GameManager.GetInstance().SetUserMultiDeckData(decks);
		GameManager.GetInstance().SetMainDeckNo(mainDeckNo);
		// The deck count comes from the outer array length; for example, three deck rows give a
		// maximum of three.
		GameManager.GetInstance().SetMaxDeckNum(decks.Length);
		
		GameManager.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(delegate {
			// With FriendMask set, an under-age notice must be closed before the scene change;
			// otherwise the WORLD scene loads at once.
			if(PlayersStatus.GetInstance().FriendMask) {
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YES_ONLY, null, GameString.GetString("TUTORIAL_UNDER_AGE_WORNING"));
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result){
					OpenStory_2();
				});
			} else {
				OpenStory_2();
			}
		});
	}

	void OpenStory_2 ()
	{
		GameManager.GetInstance ().ChangeScene (GameManager.SceneState.WORLD);
	}
}
