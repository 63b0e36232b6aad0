/*
 * Shows the current vote status for one ranking. Initialize makes sure the dialog asset is cached,
 * then sends the info request. On success it builds the dialog and turns the logs into either
 * chara or event entries. It then downloads their thumbnails or banners and fills the window slots
 * before growing the window open. m_logList is filled in step with whichever data list is used, so
 * index i in both, and slot button id i, refer to the same vote entry. Picking a slot records the
 * vote target and moves to the vote dialog state, while back closes and hands input to the
 * controller beneath.
 */
using UnityEngine;
using System.Collections.Generic;

// 現在の投票状況
public class AwardCurrentInfoDialogWindowController : AbstractAwardWindowController {

	// パス
	static private readonly string PATH_SIMPLE_DIALOG = "Prefabs/System/Dialog/FakeSimpleDialog";
	/// <summary>
	/// Loaded from Resources once for each filled chara slot in SetCharaResource, and a new icon is
	/// instantiated every time.
	/// </summary>
	private readonly string CARD_ICON_PREFAB = "Prefabs/Card/Common/CardIcon";

	// 対象ランキングID
	private int m_targetRankingId = -1;
	/// <summary>
	/// Stays -1 until Initialize stores the ranking; the request, log parsing, mode switch and vote
	/// selection all read it through this property.
	/// </summary>
	protected int TargetRanking { get { return m_targetRankingId; } }


	// ベースとなるダイアログ
	private SimpleDialog m_baseDialog;
	protected SimpleDialog BaseDialog { get { return m_baseDialog; } }

	// ウィンドウ
	private CurrentInfoWindow m_window;
	protected CurrentInfoWindow Window { get { return m_window; } }

	// 投票キャラボタンリスト
	private List<AwardUIButton> m_charaButtonList = new List<AwardUIButton>();
	protected List<AwardUIButton> CharaButtonList { get { return m_charaButtonList; } }

	// 投票イベントボタンリスト
	private List<AwardUIButton> m_eventButtonList = new List<AwardUIButton>();
	protected List<AwardUIButton> EventButtonList { get { return m_eventButtonList; } }

	// 対象となるイベントデータリスト
	private List<AwardVoteEventData.EventData> m_targetEventDataList = new List<AwardVoteEventData.EventData>();

	// 対象となるキャラデータリスト
	private List<AwardVoteCharaData> m_targetCharaDataList = new List<AwardVoteCharaData>();

	// キャラ/イベント/リストの不一致が起きないようにする為のリスト
	private List<AwardCurrentInfoData.AwardVoteLogData> m_logList = new List<AwardCurrentInfoData.AwardVoteLogData>();

//============================================================================
// 
// 初期設定
// 
//============================================================================
	// 初期化
	public void Initialize(int rankingId) {
		// Stored before anything else so RequestAPI sees it even when the request is deferred
		// behind the asset download.
		m_targetRankingId = rankingId;
		AwardResourceDataManager awardResourceMgr = AwardResourceDataManager.I;
		// Without the resource manager nothing can be loaded, so the controller destroys itself
		// and returns the bottom menu buttons to an enabled state.
		if(awardResourceMgr == null) {
			GameObject.Destroy(this.gameObject);
			BottomMenuManager.I.SetAllButtonEnable();
			return;
		}

		// アセットキャッシュ確認
		if(awardResourceMgr.GetDownloadAsset(awardResourceMgr.GetCurrentInfoDialogAssetData().FileName) == null){
			// リクエスト
			AwardResourceDataManager.I.DownloadRequest_CurrentInfoDialogAsset(()=>{
				// The request waits for the dialog asset, because InitializeUI instantiates the
				// window from that download cache.
				RequestAPI();
			});
		}else {
			// API Send Message.
			RequestAPI();
		}
	}

	// API Send Message.
	private void RequestAPI(){
		AwardCurrentInfoAction act = new AwardCurrentInfoAction();
		act.OnComplete += OnCompleteRequestAction;
		// A fresh action is built on each call, so a retry after a network error prepares a new
		// request with the same ranking.
		act.PrepareData(this.TargetRanking);
		act.Connect();
	}

	// API通信完了
	private void OnCompleteRequestAction(int result) {
		// A negative result is an error; in the error dialog's callback, a result of 0 closes
		// through the back path, and any other value calls RequestAPI again.
		if(result < 0){
			// ネットワークエラー発生
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.NetworkErrorConnectionType.COMMON_API, result,
			(int _result)=>{
					if(_result == 0){
						BottomMenuManager.I.SetAllButtonEnable();
						OnPressedBackButton();
					}else{
						RequestAPI();
					}
				}
			);
			return;
		}

		InitializeUI();
	}

	// ウィンドウ生成
	private bool InitializeUI() {

		// Create Dialog Prefab Object.
		GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load(PATH_SIMPLE_DIALOG));
		Transform dialogTrans = dialogObj.transform;
		dialogTrans.parent = this.transform;
		Utils.InitTransform(dialogTrans);
		// Offsets the dialog 400 units along negative z relative to this controller.
		dialogTrans.localPosition = Vector3.forward * -400f;
		m_baseDialog = dialogObj.GetComponent<SimpleDialog>();
		// Sets a 480 by 580 dialog whose back action closes through OnPressedBackButton.
		BaseDialog.Init(480, 580, SimpleDialog.BackGroundBorderType.DEFAULT, OnPressedBackButton, false);

		BottomMenuManager.I.SetAllButtonEnable();

		AwardResourceDataManager awardResourceManager = AwardResourceDataManager.I;
		if(awardResourceManager == null){
			return false;
		}

		// 生成済みでない場合
		if(Window == null){
			// Only built when no window exists yet; the prefab comes from the cache that
			// Initialize filled.
			GameObject windowObj = (GameObject)GameObject.Instantiate(
					 awardResourceManager.GetDownloadAsset(awardResourceManager.GetCurrentInfoDialogAssetData().FileName)
				);

			// プレハブにスキンがなかったらはじく
			if (windowObj == null){
				return false;
			}

			Transform windowTrans = windowObj.transform;
			windowTrans.parent = BaseDialog.GetWindowTrans();
			Utils.InitTransform(windowTrans);
			windowTrans.localPosition = new Vector3(0f, 0f, -5f);
			
			// The skin component is added at runtime, and Parse must run before any step that
			// reads its slots, texts or roots.
			m_window = windowObj.AddComponent<CurrentInfoWindow>();
			// スキンクラスが存在しなければ、ここ以下は通らないようにする.
			if (Window == null){
				return false;
			}

			Window.Parse();
		}

		// Kept hidden until OnCompleteDownloadImages has filled the slots and shows it.
		Window.RootObject.SetActive(false);

		// リストデータからキャラ/イベントのデータクラスに収める
		ParseLogList(awardResourceManager.LogList);

		// ボタンイベント登録
		RegisterButtons();

		// ボタンイベント無効化
		SetAllButtonDisable();

		// SetTitleImage
		SetTitleImage();

		// 開催中のコンテストを取得.
		SwitchTargetMode();

		// The ticket count is written now and again once the images arrive.
		UpdateTicketCount();


		// ダイアログ開く.
		BaseDialog.GetWindowTrans().localScale = new Vector3(1f,0f,1f);

		// 画像リクエスト
		this.DownloadRequestAllImages(()=>{
			// The UI finishes in this callback; when there is nothing to download it runs
			// synchronously, before InitializeUI returns.
			OnCompleteDownloadImages();
		});

		return true;
	}

	// リストデータからキャラ/イベントのデータクラスに収める
	private void ParseLogList(List<AwardCurrentInfoData.AwardVoteLogData> targetLogList) {
		// 投票対象割り出し
		//	log.VoteType => 0:Event, 1:Chara

		AwardResourceDataManager awardResourceManager = AwardResourceDataManager.GetInstance();
		if(awardResourceManager == null){
			return;
		}

		// The ranking decides which list is filled, so only one of the chara or event lists gets
		// entries for a given dialog.
		if(awardResourceManager.IsCharaParseRankingId(this.TargetRanking)){
			for(int i = 0, count = targetLogList.Count; i < count; ++i) {
				AwardCurrentInfoData.AwardVoteLogData log = targetLogList[i];
				// キャラの対象IDを割り出し
				AwardVoteCharaData data = awardResourceManager.GetCharaData(this.TargetRanking, log.VoteID);
				// Logs with no matching data are dropped from both lists so the indexes stay
				// aligned; for example, logs A, B and C with no data for B give m_logList [A, C],
				// and slot 1 shows C.
				if(data != null){
					m_logList.Add(log);
					m_targetCharaDataList.Add(data);
				}
			}

		}else{
			for(int i = 0, count = targetLogList.Count; i < count; ++i) {
				AwardCurrentInfoData.AwardVoteLogData log = targetLogList[i];
				//　イベントの対象IDを割り出し
				AwardVoteEventData.EventData data = awardResourceManager.GetEventData(log.VoteID);
				if(data != null){
					m_logList.Add(log);
					m_targetEventDataList.Add(data);
				}
			}
		}
	}

	// 交換チケットカウント配置
	private void UpdateTicketCount() {
		int count = AwardResourceDataManager.I.GetTicketCount();
		// D5 pads to five digits, so 42 becomes 00042.
		Window.CurrentEventPointText.text = string.Format("{0:D5}", count);
		Window.CurrentEventPointText.Commit();
	}
	

	// ボタンイベント登録
	private void RegisterButtons() {
		// Each button id is its slot index i, which OnPressedButton uses to read m_logList; chara
		// and event buttons share the same ids, but SwitchTargetMode activates only one of their
		// roots.
		for(int i = 0, count = Window.TargetCharaList.Count; i < count; i++) {
			AwardUIButton button = Window.TargetCharaList[i].CharaButtonObject.AddComponent<AwardUIButton>();
			button.Initialize(null, null, OnPressedButton, i);
			AllUIButtons.Add(button);
		}

		for(int i = 0, count = Window.TargetEventList.Count; i < count; i++) {
			AwardUIButton button = Window.TargetEventList[i].ButtonObject.AddComponent<AwardUIButton>();
			button.Initialize(null, null, OnPressedButton, i);
			AllUIButtons.Add(button);
		}
	}

	// Title画像
	private void SetTitleImage() {
		// Without a title texture the banner is left as the prefab has it.
		if(AwardUIManager.I.ContestTitleImage == null) {
			return;
		}
		Window.BannerImageObject.SetTexture(AwardUIManager.I.ContestTitleImage);
		Window.BannerImageObject.AdjustTextureScale();
	}

	// モード切り替え
	private void SwitchTargetMode() {
		AwardResourceDataManager awardResourceManager = AwardResourceDataManager.GetInstance();
		if(awardResourceManager == null){
			return;
		}

		// With no matching logs, both target roots and the message are hidden, and an error text
		// chosen by the ranking type is shown instead.
		if(m_logList.Count < 1) {
			Window.VoteTargetCharaRoot.SetActive(false);
			Window.VoteTargetEventRoot.SetActive(false);
			Window.MessageText.gameObject.SetActive(false);
			if(awardResourceManager.IsCharaParseRankingId(this.TargetRanking)){
				Window.ErrorText.Text = GameString.GetString("AWARD_ERROR_NON_VOTE_CHARA");
			}else{
				Window.ErrorText.Text = GameString.GetString("AWARD_ERROR_NON_VOTE_EVENT");
			}
		}else if(awardResourceManager.IsCharaParseRankingId(this.TargetRanking)){
			Window.MessageText.Text = GameString.GetString("AWARD_MESSAGE_CURRENT_VOTE_STATUS");
			Window.VoteTargetCharaRoot.SetActive(true);
			Window.VoteTargetEventRoot.SetActive(false);
		} else {
			Window.MessageText.Text = GameString.GetString("AWARD_MESSAGE_CURRENT_VOTE_STATUS");
			Window.VoteTargetCharaRoot.SetActive(false);
			Window.VoteTargetEventRoot.SetActive(true);
		}
	}

//============================================================================
// 
// ボタン挙動
// 
//============================================================================
	// UI汎用ボタン押下処理
	// key value
	// 0 アイドルのid
	// 100:戻る
	public override void OnPressedButton(int _id) {
		// Buttons go off first so another press cannot start a second close during the 0.5 s
		// tween.
		SetAllButtonDisable();

		// 投票選択
		AwardResourceDataManager.I.SetVoteTarget(TargetRanking, m_logList[_id].VoteID);

		// 閉じる
		OnClose(() => {
			// 投票ダイアログへ
			AwardManager.I.PushNextAreaState(typeof(AwardAreaState_VoteDialog));
			// Runs after the close tween: the vote dialog state is pushed first, and only then is
			// this controller unregistered and destroyed.
			AwardUIManager.I.UnRegisterController<AwardCurrentInfoDialogWindowController>();
			GameObject.Destroy(this.gameObject);
		});
	}

	// Backボタン押下処理
	public override void OnPressedBackButton(int _id) {
		// 戻る以外のボタン
		if(_id != 100) {
			// Only the back id 100 closes the dialog; every other id is ignored here.
			return;
		}
		OnPressedBackButton();
	}

	// Backボタン押下処理
	private void OnPressedBackButton() {
		SetAllButtonDisable();

		// 閉じる
		OnClose(() => {
			AwardUIManager mgr = AwardUIManager.GetInstance();
			mgr.UnRegisterController<AwardCurrentInfoDialogWindowController>();
			// The controller now on top gets its buttons and cameras back, as input was handed to
			// this dialog while it was open.
			AbstractAwardWindowController tController = mgr.GetTopController<AbstractAwardWindowController>();
			tController.SetAllButtonEnable();
			tController.SetAllCameraEnable();
			GameObject.Destroy(this.gameObject);
		});
	}

	// 現在投票状況ボタン押下処理
	public override void OnPressedCurrentInfoButton(int _id) {
	}

//============================================================================
// 
// ダイアログ開閉
// 
//============================================================================
	// ダイアログオープン
	public override void OnOpen(System.Action _callback) {
		SetAllButtonDisable();
		if(_callback == null) {
			_callback = () => {};
		}
		// Grows y to 1 over 0.5 s; iTween passes the callback through oncompleteparams to
		// OnOpenComplete, which enables buttons after running it.
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"y", 1, "time", 0.5f, "oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject, "oncompleteparams", _callback,
			"absoluteapply", true, "absolutecomplete", true
		));
	}
	
	// ダイアログオープン終了
	protected override void OnOpenComplete(System.Action _callback) {
		// コールバック
		if(_callback != null) {
			_callback();
		}
		SetAllButtonEnable();
	}

	// ダイアログ閉じる
	protected override void OnClose(System.Action _onCloseCompleteAct) {
		// A null action is swapped for an empty one, so OnCloseComplete always has something to
		// call.
		if(_onCloseCompleteAct == null) {
			_onCloseCompleteAct = () => {};
		}

		// Shrinks y to 0 over 0.5 s; the close action runs only in OnCloseComplete, after
		// DisposeEventResources.
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"y", 0, "time", 0.5f, "oncomplete", "OnCloseComplete", "oncompletetarget", this.gameObject, "oncompleteparams", _onCloseCompleteAct, 
			"absoluteapply", true, "absolutecomplete", true
		));
	}

	// ダイアログクローズ終了
	protected override void OnCloseComplete(System.Action _onCloseCompleteAct) {
		// テクスチャ等、リソース解放
		DisposeEventResources();

		if(_onCloseCompleteAct != null) {
			_onCloseCompleteAct();
		}
	}

	// 解放処理
	protected void DisposeEventResources() {
	}

//============================================================================
// 
// 画像リクエストコールバック
// 
//============================================================================

	public void  DownloadRequestAllImages(System.Action _callback){

		// The chara list is checked first, but ParseLogList fills only one list, so at most one
		// branch adds paths; entries with empty paths are skipped.
		List<string> serverImageList = new List<string>();

		// キャラリスト名称登録
		if(m_targetCharaDataList.Count > 0) {
			for(int i = 0, count = m_targetCharaDataList.Count; i < count; ++i) {
				AwardVoteCharaData charaData = m_targetCharaDataList[i];
				if(charaData != null && !string.IsNullOrEmpty(charaData.CharaThumbnailPath) ) {
					serverImageList.Add(Cards.GetImagePath( charaData.CharaThumbnailPath ));
				}
			}
		}
		// イベントリスト名称登録
		else if(m_targetEventDataList.Count > 0) {
			for(int i = 0, count = m_targetEventDataList.Count; i < count; ++i) {
				AwardVoteEventData.EventData eventData = m_targetEventDataList[i];
				if(eventData != null && !string.IsNullOrEmpty(eventData.BannerImagePath) ) {
					serverImageList.Add(AwardResourceDataManager.GetBannerPath( eventData.BannerImagePath ));

				}
			}
		}


		// With nothing to fetch, the callback runs at once so the window still opens.
		if(serverImageList.Count > 0) {
			AwardResourceDataManager.I.DownloadRequest_ImageResoureces(serverImageList,_callback);
		} else {
			_callback();
		}
	}

	/// <summary>
	/// 全ての画像リクエスト終了時の処理
	/// </summary>
	private void OnCompleteDownloadImages() {
		//---------------------------------------------
		// Setup Texture
		// キャラリスト名称登録
		if(m_targetCharaDataList.Count > 0) {
			SetCharaResource();
		} else if(m_targetEventDataList.Count > 0) {
			SetEventResource();
		}

		// 交換チケットカウント配置
		int count = AwardResourceDataManager.I.GetTicketCount();
		Window.CurrentEventPointText.text = string.Format("{0:D5}", count);
		Window.CurrentEventPointText.Commit();

		// ウィンドウ表示
		SetAllButtonEnable();
		// The root is shown before the base window's y scale, zeroed in InitializeUI, grows to 1
		// over 0.3 s.
		Window.RootObject.SetActive(true);
		//---------------------------------------------

		iTween.ScaleTo(
				BaseDialog.GetWindowTrans().gameObject,
				iTween.Hash(
						"y", 1f,
						"islocal", true,
						"time", 0.3f
				)
		);
	}
	
	/// <summary>
	/// キャラリソースセットアップ
	/// </summary>
	private void SetCharaResource() {
		// Slots beyond the parsed data are hidden; for example, 5 slots with 3 entries hide slots
		// 3 and 4.
		for(int i = 0, count = Window.TargetCharaList.Count; i < count; ++i) {
			CurrentInfoWindow.CharaButton target = Window.TargetCharaList[i];
			// 不一致により処理が終了していない場合は、ここで抜ける
			if(m_targetCharaDataList.Count <= i) {
				target.RootObject.SetActive(false);
				continue;
			}
			// ウィンドウ側にキャラデータを配置
			AwardVoteCharaData charaData = m_targetCharaDataList[i];
			if(charaData == null) {
				target.RootObject.SetActive(false);
				continue;
			}

			target.SetCharaName(charaData.CharaName);
			// m_logList[i] matches charaData because ParseLogList appended both together.
			target.SetCount(m_logList[i].VoteCount);

			// Card Icon
			GameObject iconObj = (GameObject)GameObject.Instantiate(
					Resources.Load( CARD_ICON_PREFAB )
					);

			// Cache Avatar.
			CardIconBase cardIcon = iconObj.GetComponent<CardIconBase>();
			Utils.SetLayerChildren(cardIcon.gameObject, "Dialog");

			// Add parent object.
			cardIcon.transform.parent = target.CharaAnchorObject.transform;
			cardIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			cardIcon.transform.localScale    = Vector3.one;

			SetupInfo setupInfo = new SetupInfo();
			// The rarity and subElem values are passed as they stand; only the element comes from
			// the chara data.
			setupInfo.rarity  = 11;
			setupInfo.elem    = charaData.MainAttrIndex;
			setupInfo.subElem = -1;

			// The texture is looked up with the same path built in DownloadRequestAllImages, so it
			// finds the downloaded image.
			cardIcon.SetupCardIconParam(
					setupInfo,
					AwardResourceDataManager.I.GetTexture(Cards.GetImagePath(charaData.CharaThumbnailPath))
					);
		}
	}

	/// <summary>
	/// イベントリソースセットアップ
	/// </summary>
	private void SetEventResource() {
		for(int i = 0, count = Window.TargetEventList.Count; i < count; ++i) {
			CurrentInfoWindow.EventButton target = Window.TargetEventList[i];
			// 不一致により処理が終了していない場合は、ここで抜ける
			if(m_targetEventDataList.Count <= i) {
				target.RootObject.SetActive(false);
				continue;
			}
			// ウィンドウ側にイベントデータを配置
			AwardVoteEventData.EventData eventData = m_targetEventDataList[i];
			if(eventData == null) {
				target.RootObject.SetActive(false);
				continue;
			}
			// Uses the same banner path as the download request, and m_logList[i] lines up with
			// eventData as in the chara case.
			target.SetTexture(AwardResourceDataManager.I.GetTexture(AwardResourceDataManager.GetBannerPath(eventData.BannerImagePath)));
			target.SetCount(m_logList[i].VoteCount);
		}
	}


//============================================================================
// 
// その他・デバッグ用など
// 
//============================================================================

	// ユーザーデータ更新
	protected override void UpdateSaveData() {
	}
	
	// 全カメラ有効化
	public override void SetAllCameraEnable() {
	}
	
	// 全カメラ無効化
	public override void SetAllCameraDisable() {
	}

	
}
