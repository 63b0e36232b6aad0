/*
 * Runs the title screen as a per-frame state machine: Start plays the logo animation and enters
 * LOGIN, and Update sends each frame to the handler for the current State. Handlers use m_StateSub
 * as a step counter so that each network request or popup starts only once per state entry, and
 * ChangeState resets that counter and sets whether the buttons respond. Login goes through a
 * register check, a user status fetch and a multi-deck fetch, and each result either shows a
 * dialog that returns to LOGIN or ends in STANDBY with m_NextScene and m_IsRegisterUser set. From
 * STANDBY the start button runs LOGINBONUS, NOTIFICATION, VERSION_UP and EXIT in enum order, and
 * EXIT fades out and changes to m_NextScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleManager : EL_Singleton<TitleManager> {

    /// <summary>
    /// Compared with the status argument of the register-check callback, not with resultu.
    /// </summary>
    public const int ERROR_NOT_REGISTER = -2;
    /// <summary>
    /// Compared with resultu, and only after every negative status has been handled.
    /// </summary>
    private const int NEW_GAME_PLUS_REGISTER = 5;
    /// <summary>
    /// Compared with resultu, and only when present data was also returned.
    /// </summary>
    private const int MIGRATING_PRESENTBOX2 = 6;



	public GameObject TitleLogo;
	/// <summary>
	/// World-space position the logo is tweened back to after Start moves it to the parent's
	/// origin.
	/// </summary>
	private Vector3 m_TitleLogoDefaultPos;

	private bool m_IsGameStart;
	private bool m_IsRegisterUser;

    public exSpriteFont TitleVersion;
	public exSpriteFont m_ServerURL;

    //タイトルの状態
    enum State {
        LOGIN,              //起動時ログイン中
        STANDBY,            //タップでログインの「タップ画面」
        PHONE_CHANGE,       //携帯機変中  
        ADVANCED,           //上級者   
        LOGINBONUS,         //ログインボーナス 
        NOTIFICATION,       //お知らせ   
        VERSION_UP,         //バージョンアップ
        EXIT,               //終了中
        MIGRATING_PRESENTBOX2,   //デフォルトIDに移行中のプレゼント件数確認
    }

    private State m_State;
    /// <summary>
    /// Step within the current state. ChangeState resets it to 0, so re-entering a state runs its
    /// first step again.
    /// </summary>
    private int m_StateSub;

	/// <summary>
	/// Scene loaded after the exit fade: PROLOGUE for unregistered or new-game-plus users, WORLD
	/// once user status has loaded.
	/// </summary>
	private GameManager.SceneState m_NextScene;

	private GameObject m_LoginBonusObj;
	private Vector3    m_LoginBonusObjPos;
    private GameObject m_LoginBonusMainObj;
	private GameObject m_LoginCamera;
	private GameObject m_LoginCamera2D;
	private GameObject m_LoginBonusShadow;
	private GameObject m_LoginLightObj;
	private GameObject m_LoginBonusUI;

	// ボタン
	[SerializeField]
	private EX2D_Button m_ButtonNext;
	[SerializeField]
	private EX2D_Button m_ButtonKishuhen;
	[SerializeField]
	private EX2D_Button m_ButtonQuit;
    // Alternative Title 
    [SerializeField]
    private MeshRenderer m_titleAlternativeRenderer;
   
	/// <summary>
	/// Static, so its value survives scene reloads. Start reads it to choose between the
	/// alternative title renderer and the regular logo.
	/// </summary>
	public  static  bool			isChangeTitleImageFlag	  = false;

	private bool m_IsTitleLogoSetting;

	private bool m_IsOnLogin;
	private bool m_LoginEnd;
	bool m_IsInterval;
	bool m_IntervalStart;

	private int m_StampDay;
	private int m_TotalStampDay;
	private ArrayList m_StampPresentDataList;
	private ArrayList m_StampItemListDataList;

	protected override void Initialize(){
	}

	public void Init () {
	}

	void Start () {
		// SetNextWorldId(1) is a default here. A registered login later overwrites both world ids
		// from the saved status.
		PlayersStatus.GetInstance().SaveAllPlayerStatus();
		EL_Singleton<GameManager>.GetInstance().SetNextWorldId(1);
		EL_Singleton<EX2D_GUIController>.I.ResetGUICamera();
		TitleLogoSetting();
		// ChangeState disables all three buttons until STANDBY is reached.
		ChangeState(State.LOGIN);

		m_ButtonKishuhen.gameObject.SetActive(false);

		SoundManager.GetInstance().PlayBgm(SoundManager.BGM.Title, 0);

		if(isChangeTitleImageFlag == true){
			// Alternative Title 
			m_titleAlternativeRenderer.gameObject.SetActive(true);

			TitleLogo.gameObject.SetActive(false);

			// Turns off any exSprite on this object as well, so only the alternative renderer
			// shows.
			exSprite m_titleSprite = GetComponent<exSprite>();
			if(m_titleSprite != null){
				m_titleSprite.enabled = false;
			}

		}
		else{
			m_titleAlternativeRenderer.gameObject.SetActive(false);

			TitleLogo.gameObject.SetActive(true);
		}

		// Commit is called after each text change.
		TitleVersion.text = "Version " + NetworkNative.getNativeVersionName();
		TitleVersion.Commit();

		m_ServerURL.text = string.Empty;
		m_ServerURL.Commit();

		if(isChangeTitleImageFlag == true){
			Vector3 m_titleAlternativeScale = m_titleAlternativeRenderer.transform.localScale;

			// Fixed scales are used for the two known aspect types. Otherwise the height is twice
			// the camera's orthographic size divided by 100, and the width is three quarters of
			// that. Example: size 640 gives 12.8 by 9.6.
			if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9){
				m_titleAlternativeScale.x = 6.45f;
				m_titleAlternativeScale.y = 8.60f;
			}else if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3){
				m_titleAlternativeScale.x = 6f;
				m_titleAlternativeScale.y = 8f;
			}else{
				float tmpCamSize = GameManager.I.UICamera.orthographicSize / 100 * 2;
				float tmpCamSizeX = tmpCamSize * 0.75f;
				m_titleAlternativeScale.x = tmpCamSizeX;
				m_titleAlternativeScale.y = tmpCamSize;
			}

			m_titleAlternativeRenderer.transform.localScale = m_titleAlternativeScale;
		}
	}
	
	void Update () {
		switch(m_State){
		// PHONE_CHANGE and ADVANCED have no per-frame work. They wait for their popup callbacks to
		// call ChangeState.
		case State.LOGIN:			CheckRegister();			break;
		case State.STANDBY:			OnStandby();				break;
		case State.PHONE_CHANGE:									break;
		case State.ADVANCED:										break;
		case State.LOGINBONUS:		OnLoginBonus();				break;
		case State.NOTIFICATION:	OnNotification();					break;
        case State.VERSION_UP:	    OnVersionUp();						break;
		case State.EXIT:			OnExit();					break;
		}
	}


	#region State
	/// <summary>
	/// ユーザー情報の有無を問い合わせ
	/// </summary>
	private void CheckRegister(){
		// Incrementing before the request keeps Update from sending checkRegister again while the
		// reply is pending.
		switch(m_StateSub){
		case 0:
			m_StateSub++;
			NetworkRequestManager.GetInstance().checkRegister(OnCheckRegisterComplete);
			break;
		}
	}

	/// <summary>
	/// ユーザー情報問い合わせのコールバック
	/// </summary>
	/// <param name="status"></param>
	/// <param name="userId"></param>
	/// <param name="advancedUserData"></param>
	/// <param name="resultu"></param>
	/// <param name="presentStatusData"></param>
	private void OnCheckRegisterComplete(int status, int userId, AdvancedUserData advancedUserData, int resultu, NewPresentStatusData presentStatusData){
		NetworkNative.createRegistrationId();
		
		PlayersStatus.GetInstance().SetAdvancedUserInfo(advancedUserData);

		AtlasBundleManager abMgr = AtlasBundleManager.GetInstance();


		// The second if is the body of this one, so the conversion is sent only when the purchase
		// type is 0 and the static flag is still false. The flag is set first so it is sent once
		// per run.
		if (Native.GetPurchaseType() == 0) //初回のみ
		// ゲス->ゲスの場合でもSCは送信するので「IsFoxSdkSendConversion」でFoxSdkへの送信済か判断する
		if(false == AbstractNetworkAction.IsFoxSdkSendConversion)
		{
			AbstractNetworkAction.IsFoxSdkSendConversion = true;
			FoxPlugin.sendConversion("default");
		}


		// プレゼント移行チェック中か？
		if (presentStatusData != null && resultu == MIGRATING_PRESENTBOX2)
		{
			m_ButtonKishuhen.gameObject.SetActive(false);
			if(PresentMigrateMenu.GetInstance() == null)
			{
				Object.Instantiate(Resources.Load("Prefabs/Present/PresentMigrateMenu"));
				PresentMigrateMenu.I.Open(presentStatusData, () => {
					ChangeState(State.LOGIN);
				});
			}
			else
			{
				PresentMigrateMenu.I.ApplyParam(presentStatusData, () => {
					ChangeState(State.LOGIN);
				});
			}
		}
		else
		{
			// For any other result, a leftover migration menu from an earlier pass is closed.
			if(PresentMigrateMenu.GetInstance() != null)
			{
				PresentMigrateMenu.GetInstance().Close();
			}


			// -2 is tested before the general status < 0 branch, which would otherwise treat an
			// unregistered user as an unknown error. This path shows the phone-change button and
			// goes to the prologue.
			if (status == ERROR_NOT_REGISTER){
				m_ButtonKishuhen.gameObject.SetActive(true);
				m_NextScene = GameManager.SceneState.PROLOGUE;

				m_IsRegisterUser = false;
				// Without an AtlasBundleManager the atlas version request is skipped and STANDBY
				// is entered at once.
				if (abMgr != null){
					abMgr.RequestAtlasVersionData(delegate{
						ChangeState(State.STANDBY);
					});
				}else{
					ChangeState(State.STANDBY);
				}
			}
			else if (status == -60000)		// 要バージョンアップ
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("NETWORK_ERROR_VERSION"));
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) => {
					ChangeState(State.LOGIN);
			        Native.launchMyselfMarket();
			    }) ;
			}
			else if (status == -999)
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("MAINTENANCE"));
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) => {
					ChangeState(State.LOGIN);
			    }) ;
			}
			else if (status < 0)			// 未知のエラー
			{
				DialogManager.GetInstance().InvokeNetworkErrorDialog(
					AbstractDialog.ButtonType.Yes,
					status,
					(int result) => {
						ChangeState(State.LOGIN);
					});
			}
			else if (resultu == NEW_GAME_PLUS_REGISTER)	// 新規作成
			{
				m_ButtonKishuhen.gameObject.SetActive(false);
				m_NextScene = GameManager.SceneState.PROLOGUE;

				m_IsRegisterUser = false;
				PlayersStatus.GetInstance().IsNewGamePlusStart = true;
				if (abMgr != null){
					abMgr.RequestAtlasVersionData(delegate{
						ChangeState(State.STANDBY);
					});
				}else{
					ChangeState(State.STANDBY);
				}
			}
			else
			{
				// Registered user: the promotion check runs first, then atlas versions when
				// available, then the user status request, whose callback continues the chain.
				Native.SendIdfaOrAdidWithUid( AbstractNetworkAction.userId.ToString(), false );

				m_ButtonKishuhen.gameObject.SetActive(false);
				Native.CheckAndGivePromotionItems((bool promo_result, int count) =>
				{
					if (abMgr != null){
						abMgr.RequestAtlasVersionData(delegate{
							PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
						});
					}else{
						PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnUserStatusDataComplete);
					}
				});
			}
		}
	}

	private void OnUserStatusDataComplete(int result)
	{
		PlayersStatus status = PlayersStatus.GetInstance();
		// A negative result, or a banned user whose popup closes, sends the flow back to LOGIN.
		if (result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				AbstractDialog.ButtonType.Yes,
				result,
				(int _result) => {
					ChangeState(State.LOGIN);
				});
		}
		else if (status.isBAN()){
			//BAN 
			GameObject banObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/BAN"));
			// Parented to the title object at z -100.
			banObj.transform.parent = gameObject.transform;
			banObj.transform.localPosition = new Vector3(0, 0, -100);
			banObj.GetComponent<BAN>().Open(delegate {
				ChangeState(State.LOGIN);
			});
		}else{
			PlayersStatus pStatus = PlayersStatus.GetInstance();
			GameManager gMgr = GameManager.GetInstance();

			// Normalises the saved world. World 2 falls back to 1 unless it is marked visible, and
			// 0 becomes 1. Example: saved 2 with visibility not ON sets both current and next to
			// 1.
			int currentWorldId = pStatus.currentWorldId;
			if (currentWorldId == 2 && 
				pStatus.visiableWorld2 != UserStatusData.VISIABLE_WORLD_STATUS.ON){
				currentWorldId = 1;
			}else if (currentWorldId == 0){
				currentWorldId = 1;
			}

			gMgr.SetCurrentWorldId(currentWorldId);
			gMgr.SetNextWorldId(currentWorldId);

			m_NextScene = GameManager.SceneState.WORLD;
			m_IsRegisterUser = true;
			
			// Achievement
			if ((int)pStatus.TutorialId >= 33) {
				AchievementManager.GetInstance().UnlockTutorialClearAchievement();
			}

			// 複数デッキデータを取る 	
			NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserMultiDeckDataComplete);
		}
	}

	/// <summary>
	/// 複数デッキデータ取得コールバック
	/// </summary>
	/// <param name="result"></param>
	/// <param name="mainDeckNo">メインデッキNO</param>
	/// <param name="decks">複数デッキデータリスト</param>
	private void OnUserMultiDeckDataComplete(int result, int mainDeckNo, UserDeckData[][] decks){
		// A negative result, a negative main deck number, or a null or empty deck array all count
		// as failure.
		if (result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				AbstractDialog.ButtonType.YesNo,
				result,
				(int _result) => {
					// Choosing No restarts login. Any other answer re-sends the same deck request
					// with this method as callback, so it can retry any number of times.
					if ( _result == DialogManager.RESULT_NO ) {
						ChangeState(State.LOGIN);
					} else {
						NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, OnUserMultiDeckDataComplete);
					}
			});
		}
		else
		{
			GameManager.GetInstance().SetUserMultiDeckData(decks);
			GameManager.GetInstance().SetMainDeckNo(mainDeckNo);

			// The maximum deck count follows the number of decks returned.
			GameManager.GetInstance().SetMaxDeckNum(decks.Length);

			// OnInitComplete runs only after the leader card textures have loaded.
			GameManager.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(() => {
				OnInitComplete();
			});
		}
	}
	
	
	/// <summary>
	/// リスト取得処理が終わった後の処理
	/// </summary>
	private void OnInitComplete(){
		// A user who is not advanced but has tutorial id 33 or above is offered the advanced
		// setup. ADVANCED keeps the buttons disabled until a popup callback returns to STANDBY.
		if (!PlayersStatus.GetInstance().IsAdvancedUser() && (int)PlayersStatus.GetInstance().GetTutorialId() >= 33) {
			ChangeState(State.ADVANCED);

			//上級者準備ダイアログ
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Advanced/AdvancedInfo0002") );
			obj.transform.parent = gameObject.transform;
			obj.transform.localPosition = new Vector3(0, 0, -30);
			obj.GetComponent<AdvancedInfo>().Open(delegate(AdvancedInfo.RESULT result) {
				if (result == AdvancedInfo.RESULT.OK) {
					//登録する
					GameObject obj2 = (GameObject)Instantiate( Resources.Load("Prefabs/Advanced/AdvancedManager") );
					obj2.transform.parent = gameObject.transform;
					obj2.transform.localPosition = new Vector3(0, 0, -30);
					// The result of AdvancedManager is not inspected. Every outcome returns to
					// STANDBY.
					obj2.GetComponent<AdvancedManager>().Open(delegate(AdvancedManager.RESULT _result) {
						ChangeState(State.STANDBY);
					});
				} else {
					//キャンセル
					ChangeState(State.STANDBY);
				}
			});
		} else {
			ChangeState(State.STANDBY);
		}
	}



	/// <summary>
	/// タイトルロゴ
	/// </summary>
	private void TitleLogoSetting(){
		// Guards against replaying the intro tween if this is called more than once.
		if (m_IsTitleLogoSetting) { return; }
		m_IsTitleLogoSetting = true;
		
		m_TitleLogoDefaultPos = TitleLogo.transform.position;
		// The logo starts at its parent's origin, keeping its z, and iTween moves it back to the
		// saved world position over 0.9 seconds.
		TitleLogo.transform.localPosition = new Vector3(0, 0, TitleLogo.transform.localPosition.z);

		iTween.MoveTo(TitleLogo.gameObject, iTween.Hash(
			"position", m_TitleLogoDefaultPos,
			"time", 0.9f,
			"easeType", iTween.EaseType.easeOutQuad,
			"oncomplete", "TitleLogoSettingEnd", 
			"oncompletetarget", gameObject ));
	}
	/// <summary>
	/// タイトルロゴ アニメ終了
	/// </summary>
	private void TitleLogoSettingEnd () {
	}

	/// <summary>
	/// ログインボーナス終了
	/// </summary>
	public void ChangeLoginEnd (){
		// OnLoginBonus polls this flag and advances once it is true.
		m_LoginEnd = true;
	}
	/// <summary>
	/// 演出待ち
	/// </summary>
	/// <returns>The wait.</returns>
	IEnumerator intervalWait(){
		// Sets m_IsInterval after 0.2 seconds, which lets OnLoginBonus create the login bonus
		// controller.
		yield return new WaitForSeconds(0.2f);
		m_IsInterval = true;
	}


	#endregion
	

	private void OnStandby(){
		// Step 0 runs once per STANDBY entry. Step 1 idles until a button handler changes the
		// state.
		switch(m_StateSub){
		case 0:
			// isFirstTitle is cleared here, so the Google Play auto login starts only on the first
			// title visit.
			if (GameManager.GetInstance().isFirstTitle) {
				GooglePlayGameService googlePlayGameService = GooglePlayGameService.GetInstance();
				if (googlePlayGameService != null){
					googlePlayGameService.StartAutoLogin();
				}

				GameManager.GetInstance().isFirstTitle = false;
			}
			m_StateSub = 1;
			break;
		case 1:
			break;
		}
	}
	

	/// <summary>
	/// ログインボーナス
	/// </summary>
	private void OnLoginBonus(){
		// Three phases across frames: start the 0.2-second wait once, then create the controller
		// once, then wait for m_LoginEnd. The coroutine is started by name so StopCoroutine with
		// the same name can stop an earlier run.
		if (!m_IsInterval){
			if (!m_IntervalStart){
				StopCoroutine("intervalWait");
				m_IntervalStart = true;

				StartCoroutine("intervalWait");
			}
		}else if (!m_IsOnLogin) {
			m_IsOnLogin = true;
			
			//ログインボーナス
			GameObject logInBonusObj = (GameObject)Instantiate( Resources.Load("Prefabs/LoginBonus/LoginBonusCtrl") );
			Vector3 pos = logInBonusObj.transform.localPosition;
			logInBonusObj.transform.parent = gameObject.transform;
			// Keeps the prefab's own y, centres x and moves the controller to z -500 under the
			// title object.
			logInBonusObj.transform.localPosition = new Vector3(0, pos.y, -500);
			logInBonusObj.GetComponent<LoginBonusCtrl>().initialize(false, OnLoginBonusComplete);
		}else{
			if (!m_LoginEnd){ return; }
			// LOGINBONUS + 1 is NOTIFICATION. Next is enabled after ChangeState on purpose,
			// because ChangeState disables it for non-STANDBY states.
			ChangeState(m_State + 1);
			m_ButtonNext.ButtonEnable = true;
		}
	}

	private void OnLoginBonusComplete (bool isBonus) {
		// With no bonus the state advances at once. Otherwise m_LoginEnd is set and the next
		// Update advances.
		if (!isBonus){
			ChangeState(m_State + 1);
		}else{
			ChangeLoginEnd();
		}
	}



	
	/// <summary>
	/// スタートボタン押した後
	/// </summary>
	private void OnExit(){
		// The flag makes the exit sequence start only once, even though Update calls this every
		// frame while in EXIT.
		if (m_IsGameStart) { return; }
		m_IsGameStart = true;
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Good);
		EL_Singleton<SoundManager>.GetInstance().StopBGM();

		// The 2-second timer and the fade-out start together. The timer then changes the scene.
		StartCoroutine("OnButtonPressTimer");
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master();
		GameManager.GetInstance().ResetBackFromDeckData();
	}

	#region ログインボーナス
	/// <summary>
	/// These getters return the values stored by stampGetDelegate. They stay 0 or null until it has
	/// received a non-zero stampOrder.
	/// </summary>
	public int getStampDay () {
		return m_StampDay;
	}

	public int getTotalStampDay () {
		return m_TotalStampDay;
	}

	public ArrayList GetstampPresentData_List () {
		return m_StampPresentDataList;
	}

	public ArrayList GetstampItemListData_List () {
		return m_StampItemListDataList;
	}

	void stampGetDelegate(
		int result, 
		int stampOrder, 
		int stampDay, 
		ArrayList stampPresentDataList, 
		ArrayList stampItemListDataList, 
		int stampGoAround) {
		// A stampOrder of 0 skips the bonus visuals and moves to the next state. Otherwise the
		// stamp data is stored and the bonus scene is built under this object.
		if (stampOrder == 0) {
			ChangeState(m_State + 1);
		}else{
			m_StampPresentDataList = stampPresentDataList;
			m_StampItemListDataList = stampItemListDataList;
			m_StampDay = stampOrder;
			m_TotalStampDay = stampDay;
			
			m_LoginBonusShadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
			m_LoginBonusShadow.transform.parent = gameObject.transform;
			m_LoginBonusShadow.transform.position = new Vector3(gameObject.transform.position.x,
				gameObject.transform.position.y,
				gameObject.transform.position.z - 50);
			
			m_LoginCamera = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/m_LoginCamera"));
			m_LoginCamera.transform.parent = transform;
			
			m_LoginBonusObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Ita"));
			m_LoginBonusObj.transform.parent = transform;
			m_LoginBonusObjPos = m_LoginBonusObj.transform.position;
			// The board is shifted 5 units right, then tweened back to its saved position over 0.5
			// seconds. When that finishes, iTween calls loginbonus_obj_Init on this object by
			// name.
			m_LoginBonusObj.transform.position = new Vector3(m_LoginBonusObj.transform.position.x + 5,m_LoginBonusObj.transform.position.y, m_LoginBonusObj.transform.position.z);
			
			m_LoginCamera2D = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera2D"));
			m_LoginCamera2D.transform.parent = transform;
			// The 2D camera and the UI are both placed 600 units below their prefab local
			// positions.
			m_LoginCamera2D.transform.localPosition = new Vector3(m_LoginCamera2D.transform.localPosition.x,
				m_LoginCamera2D.transform.localPosition.y - 600,
				m_LoginCamera2D.transform.localPosition.z);
			
			m_LoginBonusUI = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusUI"));
			m_LoginBonusUI.transform.parent = transform;
			m_LoginBonusUI.transform.localPosition = new Vector3(m_LoginBonusUI.transform.localPosition.x, m_LoginBonusUI.transform.localPosition.y - 600, m_LoginBonusUI.transform.localPosition.z);
			m_LoginBonusUI.GetComponent<LoginBonusUI>().Open(stampGoAround);
			
			iTween.MoveTo(m_LoginBonusObj,
				iTween.Hash(
					"position", m_LoginBonusObjPos,
					"time", 0.5f,
					"easeType", iTween.EaseType.easeOutCirc,
					"oncomplete", "loginbonus_obj_Init", 
					"oncompletetarget", gameObject ));
		}
	}

	void loginbonus_obj_Init () {
		m_LoginLightObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/lightita"));
		m_LoginLightObj.transform.parent = transform;
		
		m_LoginBonusMainObj = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/LoginManager"));
		m_LoginBonusMainObj.transform.parent = transform;
		
		// The sliding board is replaced by the light and manager objects created above.
		Destroy(m_LoginBonusObj);
		
		// Tweens 0 to 1 over one second only as a timer. When it completes, the Next button is
		// enabled.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to",1, "time", 1,"onupdate", "dummy","oncomplete","OnLoginbonusWaitTimeComplete"));
	}

	private void OnLoginbonusWaitTimeComplete(){
		m_ButtonNext.ButtonEnable = true;
	}
	#endregion 
	/// <summary>
	/// お知らせ
	/// </summary>
	private void OnNotification(){
		switch(m_StateSub){
		case 0:
			// Incremented first, so the notification window opens only once per entry into
			// NOTIFICATION.
			m_StateSub++;
			
			Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
			NotificationManager.GetInstance().SetCloseCompleteDelegate(OnNotificationCloseComplete);
			// The news page URL is built from the network host.
			NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"), true);
			break;
		}
	}
	/// <summary>
	/// お知らせ閉じたら
	/// </summary>
	private void OnNotificationCloseComplete(string msg, bool isChangeScene){
		// When the notification reports a scene change, the state stays NOTIFICATION with step 1,
		// so Update does nothing further here.
		if(isChangeScene == false)
		{
			ChangeState(m_State + 1);
		}
	}
	/// <summary>
	/// バージョンアップ
	/// </summary>
	private void OnVersionUp(){
		switch(m_StateSub){
		case 0:
			// Without a newer app version the flow goes straight to EXIT. Otherwise a yes/no
			// dialog is shown, and it advances to EXIT on either answer after optionally opening
			// the store.
			if (NetworkNative.IsNewVersionAppExists()) {
				m_StateSub++;

		        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("SYS_NEW_VERSION"));
		        DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result){
                    if (result == DialogManager.RESULT_YES) {
                        Native.launchMyselfMarket();
					}
					ChangeState(m_State + 1);
				});
			}else{
				ChangeState(m_State + 1);
			}
			break;
		}
	}

	/// <summary>
	/// Waits long enough for the fade, then loads m_NextScene and destroys the title object.
	/// </summary>
	IEnumerator OnButtonPressTimer(){
		yield return new WaitForSeconds(2.0f);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(m_NextScene);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	// スタートボタン押下
	void OnButtonPressed (EX2D_Button button) {
		// The start button acts only in STANDBY. Registered users go through the login bonus
		// chain, and everyone else goes straight to EXIT.
		switch(m_State){
		case State.LOGINBONUS:
			break;
		case State.STANDBY:
			if (m_IsRegisterUser){
				ChangeState(State.LOGINBONUS);
			}else{
				ChangeState(State.EXIT);
			}
			break;
		}
	}

	// 携帯機変スタートボタン押下
	void OnPhoneChangeButton (EX2D_Button button) {
		// Entering PHONE_CHANGE disables the buttons while the popup is open.
		ChangeState(State.PHONE_CHANGE);
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Advanced/PhoneChangeManager") );
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0, 0, -30);
		obj.GetComponent<PhoneChangeManager>().Open(delegate(PhoneChangeManager.RESULT result) {
			// The phone-change button is shown again only for users who are not advanced. COMPLETE
			// restarts login, and any other result returns to STANDBY.
			m_ButtonKishuhen.gameObject.SetActive(!PlayersStatus.GetInstance().IsAdvancedUser());
			if (result == PhoneChangeManager.RESULT.COMPLETE) {
				ChangeState(State.LOGIN);
			}else{
				ChangeState(State.STANDBY);
			}
		});
	}

	// 終了ボタン押下
	void OnPressedQuit (EX2D_Button button){
        Native.applicationQuit();
    }

	/// <summary>
	/// ステート変更
	/// </summary>
	/// <param name="_state"></param>
	private void ChangeState(State _state) {
		m_State = _state;
		m_StateSub = 0;
		// Buttons respond only in STANDBY. Every other state disables all three, and callers that
		// need Next enabled set it after this call.
		switch(m_State){
		case State.STANDBY:
			m_ButtonNext.ButtonEnable = true;
			m_ButtonKishuhen.ButtonEnable = true;
			m_ButtonQuit.ButtonEnable = true;

			break;
		default:
			m_ButtonNext.ButtonEnable = false;
			m_ButtonKishuhen.ButtonEnable = false;
			m_ButtonQuit.ButtonEnable = false;
			break;
		}
	}

}
