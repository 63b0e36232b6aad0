/*
 * Fills the raid-area portal panel from the event data in RaidAreaDataHolder, then handles its
 * share-confirmation dialog. Setup must run first: it writes the remaining time, the point
 * counters, the next reward and the banner, ticker, character and SP-button textures, sizing each
 * image from its texture's pixel size. Two flags gate the buttons. m_IsRunningButtonAction covers
 * the button's press animation. m_IsConnecting covers the server request that runs before the
 * message is posted through SNS.Twitter.
 */
using UnityEngine;

/// <summary>
/// HKT以外のポータル用パーツクラス
/// </summary>
public class LzPortalParts : MonoBehaviour
{
	private const string BASE_URL = "https://twitter.com/intent/tweet?text={0}";

	// 残り時間の親領域GameObject
	[SerializeField]
	private GameObject m_LastTimeArea;
	// ExFont
	[SerializeField]
	private exSpriteFont m_LastTime;

	// ポイント情報の親領域GameObject
	[SerializeField]
	private GameObject m_PointInfo;

	// お知らせボタンGameObject
	[SerializeField]
	private GameObject m_InfoButton;

	// バナー画像
	[SerializeField]
	private Renderer m_BannerImage;
	// テロップ画像
	[SerializeField]
	private Renderer m_TickerImage;

	// 立ち絵
	[SerializeField]
	private Renderer m_CharacterImage;
	/// <summary>
	/// Setup moves this pivot to the camera's bottom-right world point, and the character image is
	/// then offset from it.
	/// </summary>
	[SerializeField]
	private Transform m_CharaImagePivot;

	// 現在ポイント
	[SerializeField]
	private exSpriteFont m_TotalPoint;
	// 次報酬までのポイント
	[SerializeField]
	private exSpriteFont m_nextPoint;
		// 報酬領域GameObject
		[SerializeField]
		private GameObject m_rewardGO;
	// 報酬アイコン
	[SerializeField]
	private exSprite m_rewardImg;
	// 報酬名称
	[SerializeField]
	private exSpriteFont m_rewardText;
	// 次報酬ポイントラベルGameObject
	[SerializeField]
	private GameObject m_nextPointLabel;
	// ポイント報酬取得完了GameObject
	[SerializeField]
	private GameObject m_CompleteImg;

	/// <summary>
	/// Optional reference; Setup calls Init only when it is assigned.
	/// </summary>
	[SerializeField]
	private RaidPortalCharaTapController m_TapVoiceCtrl;

	// SPイベントボタン画像
	[SerializeField]
	private Renderer m_SpEventButtonImage;

	// バナーバナー内に表示する情報テキスト
	[SerializeField]
	private exSpriteFont m_limitTime;
	// ダイアログ
	[SerializeField]
	private GameObject m_ConfirmDialog;
	/// <summary>
	/// Title and text are written only when IsSNSActive is true, so otherwise they keep their scene
	/// values.
	/// </summary>
	[SerializeField]
	private SysFontText m_ConfirmDialogTitle;
	[SerializeField]
	private SysFontText m_ConfirmDialogText;
	/// <summary>
	/// Pushed onto the GUI controller when the dialog opens and removed again by OnTapClosedBtn.
	/// </summary>
	[SerializeField]
	private EX2D_Button m_BackButton;

	//通信中フラグ
	private bool m_IsConnecting;
	//ボタン演出中フラグ
	private bool m_IsRunningButtonAction;

	/// <summary>
	/// セットアップ.
	/// </summary>
	/// <returns>SetUp成否.</returns>
	public bool Setup()
	{
		RaidAreaDataHolder dataHolder = EL_Singleton<RaidAreaDataHolder>.GetInstance();
		if( dataHolder == null ){
			return false;
		}

		RaidAreaData.EventInfo eventInfo = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;

		// Bails out before any UI is touched, so a false result leaves the panel in its scene
		// state.
		if( eventInfo == null || eventInfo.lzData == null )
		{
			return false;
		}

        Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
        if( uiCamera == null )
        {
            return false;
        }

		// カメラに収まる右下座標を計算.
		Vector3 screenPos = uiCamera.ViewportToWorldPoint ( new Vector3( 1f, 0f, 0f ) );

		//残り時間.
		m_LastTime.text = eventInfo.limitMsg;
		m_LastTime.Commit ();

		//現在ポイント.
		m_TotalPoint.text = eventInfo.currentPoint.ToString ();
		m_TotalPoint.Commit ();
		//次回のスコア報酬までのポイント.
		m_nextPoint.text = (eventInfo.totalScore.nextPoint - eventInfo.currentPoint).ToString ();
		m_nextPoint.Commit ();

		m_limitTime.text = eventInfo.lzData.eventBannerLimitTimeText;
		m_limitTime.Commit ();

		//次回ポイント報酬
		bool isFinishedAllReward = true;
		// An empty sprite name is taken to mean every reward is already collected. The reward area
		// is then swapped for the completion image.
		string spriteName = Utils.GetRewardIconSpriteName( eventInfo.totalScore.rewardType );
		if(!string.IsNullOrEmpty(spriteName)) 
		{
			isFinishedAllReward = false;
			// The icon is looked up by name in the atlas the sprite already uses.
			m_rewardImg.SetSprite( m_rewardImg.atlas, m_rewardImg.atlas.GetIndexByName ( spriteName ) );
			m_rewardText.text = eventInfo.totalScore.rewardText;
			m_rewardText.Commit ();
		}

		//報酬をすべて取得していたら.
		if(isFinishedAllReward){
			m_rewardGO.SetActive ( false );
			m_nextPointLabel.SetActive ( false );
			m_CompleteImg.SetActive ( true );
		}

		//SNS依存コンテンツ処理
		if( IsSNSActive () ) {
			m_ConfirmDialogTitle.Text = 	eventInfo.lzData.confirmTitle;
			m_ConfirmDialogText.Text  = 	eventInfo.lzData.confirmText;
			//バナー
			m_BannerImage.material.mainTexture = dataHolder.GetBannerImg();
			m_BannerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			adjustScale( m_BannerImage );
		}else{
			//非アクティブにする.
			m_BannerImage.gameObject.SetActive(false);
		}

		//テロップ
		m_TickerImage.material.mainTexture = dataHolder.GetTickerImg();
		m_TickerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		adjustScale ( m_TickerImage );

		//立ち絵
		m_CharacterImage.material.mainTexture = dataHolder.GetCharaImg ();
		m_CharacterImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		adjustScale ( m_CharacterImage );

		//立ち絵回転
		m_CharaImagePivot.position = screenPos;
		Vector3 pivotLocalPos = m_CharaImagePivot.localPosition;
		pivotLocalPos.z = 0;
		m_CharaImagePivot.localPosition = pivotLocalPos;

		Vector3 localPos = m_CharacterImage.transform.localPosition;
		// Shifts the character by half its texture size in pixels, using integer division. For
		// example, a 512×1024 texture moves x by −256 and y by +512.
		localPos.x -= m_CharacterImage.material.mainTexture.width / 2;
		localPos.y += m_CharacterImage.material.mainTexture.height / 2;
		localPos.z = 0;
		m_CharacterImage.transform.localPosition = localPos;
		// タップボイスデータセットアップ.
		if( m_TapVoiceCtrl != null ){
			m_TapVoiceCtrl.Init();
		}
		// SPイベントボタン.
		m_SpEventButtonImage.material.mainTexture = dataHolder.GetSpEventButtonImg();
		// A missing SP-event texture hides the button instead of sizing it.
		if( m_SpEventButtonImage.material.mainTexture == null ){
			m_SpEventButtonImage.gameObject.SetActive( false );
		}else{
			m_SpEventButtonImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			adjustScale( m_SpEventButtonImage );
		}

		return true;
	}

	/// <summary>
	/// お知らせボタンのGameObject参照を取得する.
	/// </summary>
	public GameObject GetInfoButton()
	{
		return m_InfoButton;
	}
	/// <summary>
	/// 残り時間のGameObject参照を取得する.
	/// </summary>
	public GameObject GetLastTimeArea()
	{
		return m_LastTimeArea;
	}

	/// <summary>
	/// ポイント情報のGameObject参照を取得.
	/// </summary>
	public GameObject GetPointInfo()
	{
		return m_PointInfo;
	}

	/// <summary>
	/// テロップ画像を取得.
	/// </summary>
	public Renderer GetTickerImage()
	{
		return m_TickerImage;
	}

	/// <summary>
	/// 画像のスケールを調整
	/// </summary>
	private void adjustScale ( Renderer target ) 
	{
		// スケール調整.
		float width 	= target.material.mainTexture.width  / 100f;
		// Uses 100 pixels per unit, so a 300×150 texture becomes a scale of 3 × 1.5, with z fixed
		// at −10.
		float height 	= target.material.mainTexture.height / 100f;
		target.transform.localScale = new Vector3( width, height, -10f );
	}
	/// <summary>
	///【ボタンタップイベント】ツイッター投稿
	/// </summary>
	public void OnTapTwitterBtn(EX2D_Button button)
	{
		// Ignores taps while a request is pending or the press animation is still running.
		if( m_IsConnecting || m_IsRunningButtonAction ) 
		{
			return;
		}
		m_IsRunningButtonAction = true;

		Vector3 vec = button.gameObject.transform.localScale;
		// Enlarges the button by 10% and tweens it back to its saved scale over 0.2 s. On
		// completion iTween calls OnFinishedButtonAction on this object, which clears the
		// animation flag.
		button.transform.localScale = new Vector3(vec.x * 1.1f, vec.y * 1.1f, vec.z);
		iTween.ScaleTo(button.gameObject, iTween.Hash( 
			"scale", vec,
			"time", 0.2,
			"easeType", iTween.EaseType.easeInQuint,
			"oncomplete", "OnFinishedButtonAction",
			"oncompletetarget", gameObject
		));
		// The dialog opens at once, without waiting for the tween to finish.
		OpenConfirmDialog();
	}

	public void OpenConfirmDialog()
	{
		m_ConfirmDialog.SetActive(true);
		// While the dialog is open, the back button is registered and swiping on this object is
		// disabled.
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_BackButton);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
	}

	public void OnTapClosedBtn()
	{
		m_ConfirmDialog.SetActive(false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_BackButton);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
	}

	public void OnTapConfrimBtn()
	{
		//多重送信禁止
		if( m_IsConnecting || m_IsRunningButtonAction ) {
			return;
		}
		// Set before the request and cleared first thing in OnFinishTwitter, which blocks
		// duplicate sends.
		m_IsConnecting = true;
		NetworkRequestManager.GetInstance().RequestRaidSpEventButtonInfo(OnFinishTwitter);
	}

	/// <summary>
	/// ボタンアクション演出終了
	/// </summary>
	public void OnFinishedButtonAction()
	{
		m_IsRunningButtonAction = false;
	}

	public void OnFinishTwitter(int result)
	{
		m_IsConnecting = false;
		//投稿処理
		if (result == 1) {
			m_ConfirmDialog.SetActive(false);
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
			SNS.Twitter.PostMessage (EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.lzData.eventDiffusionWord, SNS.Twitter.FormatType.Invite);
		}else{
			//サーバーエラー
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.TYPE_YESNO, result,
				_result => 
				{
					// In the error dialog, 0 moves to the FATAL scene, and any other choice
					// resends the same request with this callback.
					if (_result == 0){
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					}else{
						NetworkRequestManager.GetInstance().RequestRaidSpEventButtonInfo(OnFinishTwitter);
					}
				}
			);
		}
	}

	/// <summary>
	/// 【ボタンタップイベント】追加情報ボタン
	/// </summary>
	private void OnTapInfoButton()
	{
		// The notification prefab is instantiated before Open is called. The page is HOST joined
		// with the event's eventInfoURL.
		Object.Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.lzData.eventInfoURL, EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.lzData.eventInfoTitle, true );

	}

	private bool IsSNSActive() 
	{
		RaidAreaData.EventInfo eventInfo = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;
		LzData LzData = eventInfo.lzData;

		// SNS content counts as active only when lzExist is set and both confirm strings are
		// non-empty.
		if(LzData.lzExist){
			if( !string.IsNullOrEmpty ( LzData.confirmTitle ) && !string.IsNullOrEmpty ( LzData.confirmText ) ) {
				return true;
			}
		}

		return false;
	}
}
