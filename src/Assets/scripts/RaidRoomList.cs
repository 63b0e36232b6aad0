using UnityEngine;
using System.Collections;
#if UNITY_ANDROID || (UNITY_IPHONE && !UNITY_EDITOR)
using ExitGames.Client.GCMPlugin;
#endif

public class RaidRoomList : MonoBehaviour
{
	public enum SEARCHING_TYPE : int
	{
		NORMAL = 0,
		NEARING,
	}
	
	[SerializeField] RoomListManager roomListManager;
	[SerializeField] GameObject m_messageDialog;
	[SerializeField] EX2D_Button m_updateButton;
	[SerializeField] EX2D_Button m_friendButton;
	[SerializeField] EX2D_Button m_makeRoomButton;
	[SerializeField] EX2D_Button m_backButton;
	[SerializeField] SysFontText m_waitingDialogText;
	[SerializeField] GameObject m_makeRoomDialogBackground;
	[SerializeField] GameObject m_makeRoomDialog;
	[SerializeField] SysFontText m_explainText;
	[SerializeField] GameObject m_explainNpc;
	[SerializeField] EX2D_Button m_makeRoomAllButton;
	[SerializeField] EX2D_Button m_makeRoomFriendButton;
	[SerializeField] SysFontText m_TitleText;
	private QuestData m_questData;
	
	private Calculator m_calcObj; // フレンドフィルター用入力フォーム.

	private const int	DEFAULT_FONT_SIZE		= 14;
	private const int	MINIMUM_FONT_SIZE		= 10;

	string m_roomPass = string.Empty;

	private bool	m_isBackEnable = true;
	public void SetBackEnable(bool isEnable){
		m_isBackEnable = isEnable;
	}

	System.Action m_onCheckerSuccess;
	System.Action m_onCheckerFailed;

	/**
	 * 初期化 引数は説明文.
	 */
	public void Initialize(string explainText, Texture2D explainNpc){
		m_makeRoomButton.ButtonEnable = true;
		m_messageDialog.SetActive(false);
		m_makeRoomDialog.SetActive(false);
		m_makeRoomDialogBackground.SetActive(false);
		m_explainText.Text = explainText;
		m_explainNpc.renderer.material.mainTexture = explainNpc;

		// ルームリストマネージャ初期化.
		roomListManager.Initialize(
			delegate(){
				this.DisableButtons();
			},
			delegate(){
				this.EnableButtons();
			}
		);
	}

	// UPDATEボタンを押したときの処理
	public void UpdateRoomList()
	{
		roomListManager.SetActiveRoomList(false);
		ShowMessageDialog(GameString.GetString("RAID_TEAM_SEARCH"));
		NetworkRequestManager.GetInstance().RequestRaidGetRoomList( OnRaidRoomListUpdate,this.m_questData.id,this.m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,string.Empty);
	}

	/**
	 * 戻るボタン.
	 */
	private void OnBackButton(){
		if( this.m_isBackEnable )
		{
			OnBackToDeckSelect();
		}
	}

	// ロビーに戻る
	void OnBackToDeckSelect()
	{
		if( this.m_isBackEnable == false )
		{
			return;
		}
		EL_Singleton<RaidSceneManager>.GetInstance().BackToDeckSelect();
	}

	private void OnUpdateButton(EX2D_Button button){
		roomListManager.SetActiveRoomList(false);
		ShowMessageDialog(GameString.GetString("RAID_TEAM_SEARCH"));
		DisableButtons();
		NetworkRequestManager.GetInstance().RequestRaidGetRoomList( OnRaidRoomListUpdate,this.m_questData.id,this.m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,string.Empty);
	}

	/**
	 * フレンドルーム検索ボタン.
	 */
	private void OnFriendButton(EX2D_Button button){
		DisableButtons();
		roomListManager.SetActiveRoomList(false);
		m_calcObj = ((GameObject)Instantiate(Resources.Load("Prefabs/System/Calculator"))).GetComponent< Calculator >();
		m_calcObj.transform.parent = this.transform;
		m_calcObj.transform.localPosition = Vector3.back * 200f;
		m_calcObj.transform.localScale = Vector3.one;
		// 入力フォーム.
		m_calcObj.Initialize (
			// 閉じるボタン.
			delegate(){
				roomListManager.SetActiveRoomList(true); // ルームリストを表示.
				EnableButtons();
			}, 
			// OKボタン.
			delegate(string _pass){
				// リクエスト押下をロック.
				m_calcObj.LockBackButton(true);
				if(string.IsNullOrEmpty(_pass) || _pass.Length < 5){
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
						(int)DialogManager.buttonKind.ONE,
						null,
						GameString.GetString("EV_RAID_INPUT_FAILED")
					);
					EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret) {
						// pass入力解禁
						m_calcObj.LockBackButton(false);
					});
				}else{
					m_roomPass = _pass;
					RequestFriendRoom(m_roomPass);
				}
			});
	}
	
	// ロビー情報を更新、画面表示内容を更新
	void OnRaidRoomListUpdate(int result,RaidRoomListData raidRoomListData)
	{
		if(result >= 0){
			OpenRoomList(raidRoomListData);
		}
		roomListManager.SetActiveRoomList(true);
		m_messageDialog.SetActive (false);
		
		EnableButtons();
		
		if( EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial() )
		{
			SetupTutorialMode();
		}
	}

	/**
	 * フレンド部屋リクエスト.
	 */
	private void RequestFriendRoom(string passcode){
		NetworkRequestManager.GetInstance().RequestRaidGetRoomList( 
			// 完了したとき.
			delegate(int _ret, RaidRoomListData _data) {
				if(_ret < 0){
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
						(int)DialogManager.buttonKind.ONE,
						_ret,
						delegate(int _ret2) {
							// 入力解禁.
							m_calcObj.LockBackButton(false);
						}, 
						NetworkRequestManager.ErrorCheckSkipFlag.NONE
					);
					return;
				}
				// 該当部屋なし.
				if(_data.roomList.Count <=0){
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
						(int)DialogManager.buttonKind.ONE,
						null,
						GameString.GetString("EV_RAID_INPUT_NOT_FOUND")
					);
					EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int ret) {
						// pass入力解禁
						m_calcObj.LockBackButton(false);
					});
					return;
				}
				
				// 該当部屋あり.
				roomListManager.RequestJoinRoom(
					_data.roomList[0],
					false,
					delegate(int _ret2){
						m_calcObj.Close(); // 計算機を閉じる.
					},
					true
				);
			},
			// ミッションの定義ＩＤ
			this.m_questData.id,
			this.m_questData.raidDif,
			(int)SEARCHING_TYPE.NEARING,
			passcode
		);
	}
	
	private void OnMakeRoomDialogButton(EX2D_Button button){
		DisableButtons();
		roomListManager.SetActiveRoomList(false);

		RaidSceneManager raidManager = EL_Singleton<RaidSceneManager>.GetInstance();
		raidManager.isMadeRoomMyself = true;
		if(raidManager.IsPlayingTutorial())
		{
	        raidManager.HideFinger();
        	NetworkRequestManager.GetInstance().RequestRaidCreateRoom( 
			 OnRaidCreateRoom,
			 m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
			 false
			);
		}
		else
		{
			m_makeRoomDialog.SetActive(true);
			m_makeRoomDialogBackground.SetActive(true);
			Vector3 _scale = m_makeRoomDialog.transform.localScale;
			_scale.y = 0.0f;
			m_makeRoomDialog.transform.localScale = _scale;
			iTween.ScaleTo(m_makeRoomDialog,iTween.Hash("y",1,"time",0.1f));
		}
	}
	
	void OnMakeRoomDialogCloseButton(EX2D_Button button)
	{
		m_backButton.ButtonEnable = true;
		iTween.ScaleTo(m_makeRoomDialog,iTween.Hash("y",0,"time",0.2f,"oncomplete","OnMakeRoomDialogCloseButtonClose","oncompletetarget",gameObject));
	}
	
	void OnMakeRoomDialogCloseButtonClose()
	{
		this.m_makeRoomDialog.SetActive(false);
		m_makeRoomDialogBackground.SetActive(false);
		roomListManager.SetActiveRoomList(true);
		EnableButtons();
		// チュートリアル対応.
		if(EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()){
			SetupTutorialMode();
		}
	}
	
	private void OnMakeRoomButton(EX2D_Button button)
	{
		// ルームを作成するボタン.
		RaidSceneManager raidManager = EL_Singleton<RaidSceneManager>.GetInstance();
		raidManager.isMadeRoomMyself = true;
		
		if(raidManager.IsPlayingTutorial())
		{
			raidManager.HideFinger();
		}

		DisableButtons();
		m_makeRoomAllButton.ButtonEnable = false;
		m_makeRoomFriendButton.ButtonEnable = false;

		if(raidManager.GetSelectedData().noQuestMP) {
			RequestMPChecker(
				delegate () {
					RequestCreateGlobalRoom();
				},
				delegate () {
					// 失敗した場合は画面を再開する
					EnableButtons();
				}
			);
		} else {
			RequestCreateGlobalRoom();
		}
	}
	
	public void RequestMPChecker(System.Action _onSuccess,System.Action _onFailed )
	{
		this.m_onCheckerSuccess = _onSuccess;
		this.m_onCheckerFailed = _onFailed;

		NetworkRequestManager.GetInstance().RequestRaidChecker(this.OnRaidChecker,m_questData.id,m_questData.raidDif,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
		false
		);
	}
	
	void OnRaidChecker(int result,UserStatusData status)
	{
		if(result == -1)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			
			
			if(this.m_questData.requiredAction > EL_Singleton<PlayersStatus>.GetInstance().MaxStamina)
			{
                manager.SetDialogInfo(
                (int)DialogManager.buttonKind.ONE,
                null,
                GameString.GetString("STAGE_ERROR_MP_MAX_NEW")
				);
                manager.SetAutoDestroy(true);
                manager.SetOnCloseCompleteDelegate(delegate(int _ret)
                {
                if(this.m_onCheckerFailed!=null)
                {
                this.m_onCheckerFailed.Invoke();
                }
                });
				
			}
			else
			{
				
				manager.SetDialogInfo(
				(int)DialogManager.buttonKind.TWO,
				null,
				string.Format(GameString.GetString ("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal)
				);
				manager.SetAutoDestroy(true);

				manager.SetOnCloseCompleteDelegate(delegate(int _ret)
					{
						if(_ret==1)
						{
							NetworkRequestManager.GetInstance().requestUsingCrystal(3,
							OnUsingCrystalComplete,
							0);
						}
						else
						{
							if(this.m_onCheckerFailed!=null)
							{
							this.m_onCheckerFailed.Invoke();
							}
						}
					}
				);	
			}
		}
		else if(result <0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			(int)DialogManager.buttonKind.TWO,
			result,
			delegate(int _result) {
				if(_result == 1)
				{
					NetworkRequestManager.GetInstance().RequestRaidChecker(this.OnRaidChecker,m_questData.id,m_questData.raidDif,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
					false
					);
				}
				else
				{
					if(this.m_onCheckerFailed!=null)
					{
					this.m_onCheckerFailed.Invoke();
					}
				}
			});
		}
		else
		{
			EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedData().noQuestMP = false;
			if(this.m_onCheckerSuccess != null)
			{
				m_onCheckerSuccess.Invoke();
			}
		}
	}
	
	void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		if(result == -1)	//クリスタルが足りない.
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.buttonKind.TWO,
				null,
				GameString.GetString("STAGE_NO_CRYSTAL")
				);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
		}
		else if(result <0)
		{
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			(int)DialogManager.buttonKind.TWO,
			result,
			delegate(int _result) {
				if(_result == 1)
				{
					NetworkRequestManager.GetInstance().requestUsingCrystal(3,OnUsingCrystalComplete,0);
				}
				else
				{
					if(this.m_onCheckerFailed!=null)
					{
					this.m_onCheckerFailed.Invoke();
					}
				}
			});
			return;
			
		}
		else	//OK
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.buttonKind.ONE,
				null,
				GameString.GetString("STAGE_HEAL_MP")
				);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result) {
                NetworkRequestManager.GetInstance().RequestRaidChecker(this.OnRaidChecker,m_questData.id,m_questData.raidDif,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
                false
                );
			});
			
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
		}
	}
	
	void OnShopDialogComplete(int result)
	{
		if(result == 1)
		{
			GameObject shopObj = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
			shopObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;

			shopObj.transform.localPosition = new Vector3(0, 0, -450);
			EL_Singleton<ShopManager>.GetInstance().Init(
				delegate() {
					// キャンセルした場合は画面を再開する
					if (this.m_onCheckerFailed != null) {
						this.m_onCheckerFailed();
					}
				}
			);
		}
		else
		{
			if(this.m_onCheckerFailed!=null)
			{
				this.m_onCheckerFailed.Invoke();
			}
		}
	}

	private void RequestCreateGlobalRoom()
	{
		NetworkRequestManager.GetInstance().RequestRaidCreateRoom( 
			 OnRaidCreateRoom,
			 m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
			 false
		);
	}
	
	void OnMakeFriendRoomButton(EX2D_Button button)
	{
		m_makeRoomDialog.SetActive(false);
		m_makeRoomDialogBackground.SetActive(false);
		
		DisableButtons();
		
		m_makeRoomAllButton.ButtonEnable = false;
		m_makeRoomFriendButton.ButtonEnable = false;
	
		roomListManager.SetActiveRoomList(false);
		m_messageDialog.SetActive(false);
		roomListManager.SetActiveRoomList(true);
		
		NetworkRequestManager.GetInstance().RequestRaidCreateRoom(OnRaidCreateRoomNear,
        m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NEARING,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
        false);
	}
	
	void OnRaidCreateRoom(int result, int secondaryResult, RaidRoomData raidRoomData)
	{
		if(result<0)
		{
			
			EnableButtons();
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			(int)DialogManager.buttonKind.TWO,
			result,
			delegate(int _result) {
				if(_result != 0)
				{
					NetworkRequestManager.GetInstance().RequestRaidCreateRoom( 
					OnRaidCreateRoom,
					m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
					false
					);
				}
			});
			return;
		}
		//待合室へ.
		EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomData(raidRoomData);
		EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM, false);
	}
	
	void OnRaidCreateRoomNear(int result, int secondaryResult, RaidRoomData raidRoomData)
	{
	    if(result<0)
	    {
	        m_makeRoomButton.ButtonEnable = true;
	        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
	        (int)DialogManager.buttonKind.TWO,
	        result,
	        delegate(int _result) {
	        if(_result != 0)
	        {
	            NetworkRequestManager.GetInstance().RequestRaidCreateRoom(OnRaidCreateRoom,
	            m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NEARING,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
	            false);
	        }
	        });
	        return;
	    }
	    //待合室へ.
	    EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomData(raidRoomData);
	    EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM, false);
	}
	
	/**
	 * 引数としてクエストデータを受け取る.
	 */
	public void setQuestData(QuestData data){
		m_questData = data;
	}
	
	public void OpenRoomList(RaidRoomListData data){
		if(data!=null){
			roomListManager.Open(data);
		}else{
			this.UpdateRoomList();
		}
	}
	
	public void SetupTutorialMode()
	{
		m_backButton.gameObject.SetActive(false);
		m_updateButton.ButtonEnable = false;
		m_friendButton.ButtonEnable = false;
		
		roomListManager.SetActiveNotFoundText(true);
		roomListManager.roomList.HideRoomListFade();
	}
	
	public void CreateTutorialRoom()
	{
		EL_Singleton<RaidSceneManager>.GetInstance().HideFinger();
		
		NetworkRequestManager.GetInstance().RequestRaidCreateRoom( 
			 OnRaidCreateRoom,
			 m_questData.id,m_questData.raidDif,(int)SEARCHING_TYPE.NORMAL,EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
			 false
		);
	}
	
	void EnableButtons()
	{
		m_updateButton.ButtonEnable = true;
		m_friendButton.ButtonEnable = true;
		m_makeRoomButton.ButtonEnable = true;
		m_backButton.ButtonEnable = true;
		m_makeRoomAllButton.ButtonEnable = true;
		m_makeRoomFriendButton.ButtonEnable = true;
	}
	
	void DisableButtons()
	{
		m_updateButton.ButtonEnable = false;
		m_friendButton.ButtonEnable = false;
		m_makeRoomButton.ButtonEnable = false;
		m_backButton.ButtonEnable = false;
	}
	
	// GPSを有効化するコルーチン.
	IEnumerator WaitGetLocationData(System.Action onSuccess, System.Action onFailed = null) {
		
		if (EL_Singleton<LocationManager>.GetInstance().CurrentStatus != LocationManager.STATUS.COMPLETE) {
			// 現在地情報を取得開始.
			StartCoroutine(EL_Singleton<LocationManager>.GetInstance().StartAcquiringLocation());
		}

		// 取得完了を待つ.
		yield return EL_Singleton<LocationManager>.GetInstance().IsCompleted();

		if (EL_Singleton<LocationManager>.GetInstance().CurrentStatus == LocationManager.STATUS.COMPLETE) {
			if (onSuccess != null) {
				onSuccess();
			}
		} else {
			// 現在地を取得できなかったので、ダイアログを出す
			Instantiate(Resources.Load("Prefabs/System/Dialog"));

			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				(int)DialogManager.buttonKind.TWO,
				null,
				GameString.GetString ("LOCATION_ERROR_ANDROID")
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				if (onFailed != null) {
					onFailed();
				}
				
				// ロケーションの設定を開く.
				if (result == 1) {
#if UNITY_ANDROID || (UNITY_IPHONE && !UNITY_EDITOR)
					Native.OpenLocationSetting();
#endif
				}
			});
		}
	}
	
	/** 通信中ダイアログ.
	 **/
	private void ShowMessageDialog(string text)
	{
		m_waitingDialogText.Text = text;
		m_messageDialog.SetActive(true);
	}
	
	public void SetQuestTitleText()
	{
		QuestData questData = EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData();
		if(questData == null)
		{
			//レイドクエストが選ばれていない場合
			return;
		}

		string text = questData.title + " " + questData.text;

		m_TitleText.Text = text;
		m_TitleText.FontSize = Mathf.Max( Mathf.Min(DEFAULT_FONT_SIZE, DEFAULT_FONT_SIZE - (text.Length - DEFAULT_FONT_SIZE)), MINIMUM_FONT_SIZE);
	}
}
