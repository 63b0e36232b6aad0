/*
 * Runs a countdown for one area's prize box point and lets the player collect it when the
 * countdown ends. Initialize builds the icon and starts in GENERATE or FULL. Update recomputes the
 * remaining time every frame from the last server reply and switches GENERATE to FULL at zero.
 * Pressing the button in FULL sends a request; a reply with points goes through HARVEST (effect,
 * trail coroutine, callback, dialog) and back to GENERATE. GUI input is turned off while the
 * request and the trail run, and turned back on when they end or fail.
 */
using UnityEngine;
using System.Collections;

public class PrizeBoxPointGenerator : MonoBehaviour
{	
	/// <summary>
	/// Seconds the trail takes to move from the full effect to the target; also the delay before
	/// the trail is hidden.
	/// </summary>
	private const float HARVEST_TRAIL_TIME = 0.8f;

	[SerializeField]
	private GameObject remainingTimeRoot = null;		// 残り時間を表示するメッシュのroot

	[SerializeField]
	private Transform gaugeTransform = null;			// 残り時間を表示するゲージ

	[SerializeField]
	private exSpriteFont remainingTimeText = null;		// 残り時間

	/// <summary>
	/// NONE until Initialize runs; Update computes the time in NONE but changes nothing else.
	/// </summary>
	private STATE state = STATE.NONE;
	private GameObject fullObject = null;
	private GameObject harvestEffectObject = null;
	private Transform harvestTrailTransform = null;
	private Transform harvestTrailTarget = null;
	private Texture2D tipsTexture = null;

	private int areaId = 0;										// リソース再生成対象のエリアのid
	private float firstRemainingTime = 0f;						// 1回目通信時の残り時間
	private float requestTime = 0f;								// 最後に通信した時間
	private float remainingTime = 0f;							// 残り時間
	/// <summary>
	/// With the float.MaxValue default, the clamp in Update has no upper limit until Initialize
	/// sets a real maximum.
	/// </summary>
	private float maxRemainingTime = float.MaxValue;			// 残り時間の最大値
	private float remainingTimeOffset = 0f;						// 残り時間に加算する値
	private PrizeBoxPointGenerateData generateData = null;		// resource生成時のdata

	private bool isRequest = false;
	private bool isMoveHarvestTrail = false;
	private Animation playingAnimation = null;					// 再生しているアニメーション

	private System.Action<PrizeBoxPointGenerateData> onCompleteGenerate = null;		// 生成完了時のcallback

	// バックグラウンド復帰時 = MonoBehaviour.OnApplicationPause
	private System.DateTime pauseTime;

	/// <summary>
	/// CreateIcon must run first, because ChangeState switches fullObject and harvestEffectObject
	/// on and off, and CreateIcon is what finds them. A remainingTime of exactly 0 starts in FULL.
	/// </summary>
	public void Initialize(int areaId, float remainingTime, float maxRemainingTime, float requestTime, Texture2D tipsTexture, 
							ResourceHolder icon, Transform trailTarget, System.Action<PrizeBoxPointGenerateData> onCompleteGenerate)
	{
		this.CreateIcon(icon);

		this.state = (remainingTime != 0f) ? STATE.GENERATE : STATE.FULL;
		// Runs before the time fields below are set, so GENERATE draws the text and gauge from the
		// old field values until the next Update.
		this.ChangeState(this.state);

		this.areaId = areaId;
		this.requestTime = requestTime;
		// Caps the server value, e.g. 5000 with a maximum of 3600 becomes 3600.
		this.firstRemainingTime = Mathf.Min(remainingTime, maxRemainingTime);
		this.remainingTime		= Mathf.Min(remainingTime, maxRemainingTime);
		this.maxRemainingTime = maxRemainingTime;

		this.onCompleteGenerate = onCompleteGenerate;
		this.tipsTexture		= tipsTexture;
		this.harvestTrailTarget = trailTarget;

		this.isRequest = false;
	}

	// アイコンの生成
	private void CreateIcon(ResourceHolder icon)
	{
		GameObject iconObject = UnityEngine.Object.Instantiate( icon.Resource ) as GameObject;
		VoteResultEffAudioCtrl voteResultEffAudioCtrl = iconObject.AddComponent<VoteResultEffAudioCtrl>();
		if( voteResultEffAudioCtrl != null ){
			voteResultEffAudioCtrl.AdjustVolume();
		}
		Transform iconObjectTransform = iconObject.transform;
		iconObjectTransform.SetParent( this.transform );
		iconObjectTransform.localPosition = Vector3.zero;
		iconObjectTransform.localScale = Vector3.one;
		iconObjectTransform.localRotation = Quaternion.identity;

		// buttonに関する設定
		Transform buttonTransform = iconObjectTransform.FindChild("ROOT/BUTTON");
		EX2D_Button button = buttonTransform.gameObject.GetComponent<EX2D_Button>();
		if (button != null)
		{
			button.CallBackClass  = this.gameObject;
			// The button calls this method by its name, so renaming OnPressedGenerateButton breaks
			// the link.
			button.MethodToInvoke = "OnPressedGenerateButton";
		}

		// effectのオブジェクトを取得
		Transform rootEffectTransform = iconObjectTransform.FindChild("ROOT_EFFECT");
		if (rootEffectTransform != null)
		{
			this.fullObject = rootEffectTransform.gameObject;
			// Reads the field before Initialize assigns it; the ChangeState call in Initialize
			// then sets this object's real active state.
			this.fullObject.SetActive(remainingTime <= 0f);
		}

		Transform rootHarvestEiffectTransform = iconObjectTransform.FindChild("ROOT_FINISH");
		if (rootHarvestEiffectTransform != null)
		{
			this.harvestEffectObject = rootHarvestEiffectTransform.gameObject;
			this.harvestEffectObject.SetActive(false);
		}

		Transform rootTrailTransform = iconObjectTransform.FindChild("ROOT_TRAIL");
		if (rootTrailTransform != null)
		{
			this.harvestTrailTransform = rootTrailTransform;
			this.harvestTrailTransform.gameObject.SetActive(false);
		}
	}

	// 残り時間のテキストの更新
	private void UpdateText()
	{
		if (this.remainingTimeText == null)
		{
			return;
		}

		// Rounds up, so 0.2 seconds left shows as one second and zero appears only when the time
		// is truly over.
		int sec = Mathf.CeilToInt(this.remainingTime);
        string strRemainingTime = TimeUtils.secondsToHMMSS(sec);
		this.remainingTimeText.text = strRemainingTime;
		this.remainingTimeText.Commit();	// reloadTextureResourceとするとAtlasBundleなどで管理しているTextureをDestroyしてしまう
	}

	// ゲージの更新
	private void UpdateGauge()
	{
		if (this.gaugeTransform == null)
		{
			return;
		}

		Vector3 scale = gaugeTransform.localScale;
		// Fraction of the maximum, e.g. 1800 of 3600 gives an x scale of 0.5.
		scale.x = this.remainingTime / this.maxRemainingTime;
		gaugeTransform.localScale = scale;
	}

	// ボタン
	void OnPressedGenerateButton()
	{
		// Stops a second request from being sent before the callback clears the flag.
		if (this.isRequest)
		{	// 通信処理中だったら抜ける
			return;
		}

		// ステータスに応じて処理を分ける
		if (state == STATE.GENERATE)
		{	// 生成中(TIPSを表示)
			if (this.tipsTexture != null)
			{
				GameObject dialogPrefab = UnityEngine.Object.Instantiate( Resources.Load("Prefabs/System/Dialog/ImageDialog") ) as GameObject;
				ImageDialog dialog = dialogPrefab.GetComponent<ImageDialog>();
				dialog.SetOnCloseCompleteDelegate( 
					delegate(int result)
					{
						// Runs when the tips dialog closes and records the player's first entry to
						// the area.
						PlayersStatus.I.SetIsFirstEntryEsterellaArea();
					}
				);
				dialog.Init(this.tipsTexture);
				dialog.Open();
			}
		}
		else if (state == STATE.FULL)
		{	// MAX状態(収集開始)
			// The GUI stays disabled until OnCompleteGenerateRequest, or the trail, turns it back
			// on.
			NetworkRequestManager.GetInstance().RequestGeneratePrizeBoxPoint(this.areaId, this.OnCompleteGenerateRequest);
			this.isRequest = true;
			
			// ボタン操作を無効にする
			EL_Singleton<EX2D_GUIController>.GetInstance().enable = false;
		}
	}

	// 通信時のCallback
	private void OnCompleteGenerateRequest(int result, PrizeBoxPointGenerateData data)
	{
		this.isRequest = false;
		
		// On an error, the state stays FULL so the player can press again.
		if (result < 0 || data == null)
		{
			// ボタン操作を有効にする
			EL_Singleton<EX2D_GUIController>.GetInstance().enable = true;

			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_OK, 
				result,
				delegate(int _result)
				{
				}
			);
			return;
		}

		// 残り時間に関わる情報の更新
		this.requestTime		= Time.time;
		this.firstRemainingTime = data.recoveryTime;
		this.remainingTime		= data.recoveryTime;
		this.remainingTimeOffset = 0f;
	
		// Only a positive point count plays the harvest effects. Otherwise the callback is told
		// straight away and Update moves FULL to GENERATE once the new time is above zero.
		if (data.point > 0)
		{	// 点数があればHARVESTに移して点数取得
			this.generateData = data;
			ChangeState(STATE.HARVEST);
		}
		else
		{	// 点数が無かったらcallbackを実行してEVENT画面に数字をリセットする
			// ボタン操作を有効にする
			EL_Singleton<EX2D_GUIController>.GetInstance().enable = true;

			if (this.onCompleteGenerate != null)
			{
				this.onCompleteGenerate(data);
			}
		}
	}

	// ポイント取得確認ダイアログを表示
	private void OpenHarvestDialog()
	{
		string contentTitle = this.generateData.prizeBoxTitle;
		if (string.IsNullOrEmpty(contentTitle))
		{
			// Falls back to the point name plus a localized title when the server sends no title.
			contentTitle = this.generateData.pointName + GameString.GetString("GAMEOVER_TIPS_02_TITLE");
		}
		string text = string.Format( GameString.GetString("PRIZE_BOX_GET_POINT"), this.generateData.pointName, this.generateData.point, this.generateData.pointUnitName, contentTitle);

		Utils.ShowSimpleOkDialog(text, delegate()
		{
			// generateData is kept until the player closes the dialog.
			this.generateData = null;
		});
	}

	// 演出の開始(トレイル演出)
	private void StartTrailAnimation()
	{
		// With no trail or no target, only input is restored; the callback and dialog are not run.
		if (this.harvestTrailTransform == null || this.harvestTrailTarget == null)
		{	// trailの情報が無ければ更新だけしてやめる
			// ボタン操作を有効にする
			EL_Singleton<EX2D_GUIController>.GetInstance().enable = true;
			return;
		}

		StopCoroutine(MoveTrail());
		StartCoroutine(MoveTrail());
	}

	// 軌跡の移動
	private IEnumerator MoveTrail()
	{
		this.harvestTrailTransform.gameObject.SetActive(true);
		this.isMoveHarvestTrail = true;

		// The trail starts at the full effect's world position and ends at the target's position
		// as it was read here.
		Vector3 startPosition = fullObject.transform.position;
		Vector3 targetPosition = this.harvestTrailTarget.position;
		float time = 0f;
		while (time < PrizeBoxPointGenerator.HARVEST_TRAIL_TIME)
		{	// 軌跡の移動
			// Moves in a straight line, e.g. 0.4 seconds in gives the midpoint; the loop exits
			// just before reaching t = 1.
			this.harvestTrailTransform.position = Vector3.Lerp(startPosition, targetPosition, time / PrizeBoxPointGenerator.HARVEST_TRAIL_TIME);

			time += Time.deltaTime;
			yield return null;
		}
		this.isMoveHarvestTrail = false;

		// ボタン操作を有効にする
		EL_Singleton<EX2D_GUIController>.GetInstance().enable = true;

		// The dialog opens only when a callback is set, and after that callback.
		if (this.onCompleteGenerate != null)
		{	// 演出が完了したらEventシーンのポイント表示も変更してもらう
			this.onCompleteGenerate(this.generateData);
			this.OpenHarvestDialog();
		}

		// The trail stays visible for another 0.8 seconds, then hides.
		yield return new WaitForSeconds(PrizeBoxPointGenerator.HARVEST_TRAIL_TIME);
		this.harvestTrailTransform.gameObject.SetActive(false);
	}

	// ステータスを変更
	private void ChangeState(STATE nextState)
	{
		this.state = nextState;
		this.ChangeStateImpl();
	}

	// ステータスを変更したときの処理
	void ChangeStateImpl()
	{
		switch (this.state)
		{
		case STATE.GENERATE:
			// GENERATE and FULL expect the objects found by CreateIcon to exist.
			this.remainingTimeRoot.SetActive(true);
			this.fullObject.SetActive(false);
			this.harvestEffectObject.SetActive(false);
			this.UpdateText();
			this.UpdateGauge();
			break;
		case STATE.FULL:
			this.remainingTimeRoot.SetActive(false);
			this.fullObject.SetActive(true);
			this.harvestEffectObject.SetActive(false);

			Animation fullAnimation = this.fullObject.GetComponent<Animation>();
			if (fullAnimation != null)
			{
				fullAnimation.Play();
			}
			break;
		case STATE.HARVEST:
			// HARVEST leaves remainingTimeRoot as it was; it hides the full effect and shows the
			// finish effect.
			this.fullObject.SetActive(false);
			this.harvestEffectObject.SetActive(true);

			Animation harvestAnimation = this.harvestEffectObject.GetComponent<Animation>();
			if (harvestAnimation != null)
			{
				this.playingAnimation = harvestAnimation;
				harvestAnimation.Play();
			}

			this.StartTrailAnimation();
			break;
		}
	}

	void Update()
	{	
		// 残り時間の計算
		float time = Time.time;

		// E.g. first 600, request at Time.time 100, now 160: 600 - 60 + 0 = 540.
		this.remainingTime = (this.firstRemainingTime - (time - this.requestTime)) + this.remainingTimeOffset;
		this.remainingTime = Mathf.Clamp(this.remainingTime, 0f, this.maxRemainingTime);

		switch (this.state)
		{
		case STATE.GENERATE:
			this.UpdateText();
			this.UpdateGauge();

			if ( this.remainingTime <= 0f)
			{	// 時間が0になったら次のステータスに遷移
				ChangeState(STATE.FULL);
			}
			break;
		case STATE.FULL:
			// ボタンを押すまで時間の更新はしない
			break;
		case STATE.HARVEST:
			// HARVEST ends only when a harvest Animation was recorded, it has stopped playing, and
			// the trail has finished moving.
			if (this.playingAnimation != null && !this.playingAnimation.isPlaying && !this.isMoveHarvestTrail)
			{	// 演出が終わったらGENERATE状態に変更する
				ChangeState(STATE.GENERATE);
			}
			break;
		}
	}

	// バックグラウンド復帰時
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			// Stores the wall-clock time when the app pauses.
			this.pauseTime = System.DateTime.Now;
		}
		else
		{
			// On resume, the paused seconds are taken off the starting value, e.g. 120 seconds
			// away turns 540 into 420.
			double total = (System.DateTime.Now - this.pauseTime).TotalSeconds;
			this.firstRemainingTime -= (float)total;
		}
	}

	// 状態
	private enum STATE
	{
		/// <summary>
		/// Default before Initialize chooses GENERATE or FULL.
		/// </summary>
		NONE,
		GENERATE,	// 生成中,時間が経てばFULLに遷移
		FULL,		// MAX到達(これ以上は時間加算しない)
		HARVEST,	// パーティクル&水滴の表示
	}
}
