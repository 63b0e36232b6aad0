/*
 * Runs an event area that downloads a gacha button image, a tips image and an optional rule button
 * image, then loads a point generator asset bundle, and shows a gacha button whose badge counts
 * how many prize boxes the current points can buy. SetStageData hides the UI, reads points and
 * cost, and calls RequestTextures; that request's callback starts the bundle load, whose callback
 * initializes the generator with OnGeneratePoint. OnCompleteOpenStageDialog depends on the two
 * download flags: when one is not yet set, a coroutine polls it every frame before showing the
 * tips dialog or the generator. The button callbacks request a prize box or open the rule page.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//=============================================================================
/**
 *	エステレラ！！エリアイベント
 */
//=============================================================================
public class EsterellaEventAreaManager : AssetBundleAreaManager {

	//-----------------------------------------------
	// serialize
	//-----------------------------------------------
	#region - serialize -
	[SerializeField] GameObject		m_gachaButtonObj;
	/// <summary>
	/// UpdateBadge parents a newly created badge under this renderer's parent and reads it with no
	/// null check, so it is expected to be assigned.
	/// </summary>
	[SerializeField] MeshRenderer	m_gachaButtonRenderer;
	[SerializeField] PrizeBoxPointGenerator m_pointGenerator;
	[SerializeField] GameObject		m_ruleButtonObj;
	[SerializeField] BoxCollider	m_ruleButtonCollider;
	[SerializeField] MeshRenderer	m_ruleButtonRenderer;
	#endregion serialize

	//-----------------------------------------------
	// member
	//-----------------------------------------------
	#region - member -
	private const float GACHA_BADGE_OFFSET_X = -15f;
	private const float GACHA_BADGE_OFFSET_Y = -18f;

	private Texture2D m_gachaButtonTexture;
	private Texture2D m_pointGeneratorTipsTexture;
	private Texture2D m_ruleButtonTexture;
	private Badge m_gachaBadge;
	private int m_prizeBoxPoint;
	/// <summary>
	/// Starts at 1 and is then replaced from event data; UpdateBadge gives a count of 0 when the
	/// cost is 0.
	/// </summary>
	private int m_prizeBoxCost = 1;
	private ResourceHolder m_pointGeneratorAsset;
	private string m_pointGeneratorAssetName;

	/// <summary>
	/// Set by the texture request callback and polled each frame by WaitDownloadTexture.
	/// </summary>
	private bool isDownloadedTexture = false;
	/// <summary>
	/// Set only in OnFinishDownloadPointGeneratorAsset and polled by WaitDownloadGeneratorIcon.
	/// </summary>
	private bool isDownloadedIcon = false;
	#endregion member
	//-----------------------------------------------
	// function
	//-----------------------------------------------
	#region - function -
	// ------------------------------
	// 登録処理
	// ------------------------------
	public override void SetStageData(AreaData area_data, StageData[] stageData, string _catsTalk, System.Action onEnd) {
		// The checks below read m_AreaData, not the area_data argument.
		base.SetStageData( area_data, stageData, _catsTalk, onEnd );

		//! ボタンの初期化
		if (m_gachaButtonObj != null) {
			// All three pieces start hidden; the download callbacks make them visible later.
			m_gachaButtonObj.SetActive(false);
		}

		if (m_pointGenerator != null) {
			m_pointGenerator.gameObject.SetActive(false);
		}

		if (m_ruleButtonObj != null) {
			m_ruleButtonObj.SetActive(false);
		}

		// Without event data nothing is requested, so both download flags stay false.
		if ( m_AreaData == null || m_AreaData.esterellaEventData == null ) {
			return;
		}

		//! データ更新
		m_prizeBoxPoint = m_AreaData.esterellaEventData.currentPrizeBoxPoint;
		m_prizeBoxCost  = m_AreaData.esterellaEventData.prizeBoxCost;

		//! テクスチャ取得
		//! テクスチャDL後はラベルが更新される.
		RequestTextures();
	}


	// ------------------------------
	// 開始演出で呼ばれる
	// ------------------------------
	protected override void OnCompleteOpenStageDialog()
	{
		//! 初回起動のみ
		if (EL_Singleton<PlayersStatus>.I.GetIsFirstEntryEsterellaArea()){

			//! ポイントジェネレータの振舞い説明ダイアログを開く
			if (isDownloadedTexture) {
				// The texture is ready, so the dialog opens at once; the first-entry flag is saved
				// and the base intro only continues after the dialog closes.
				GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog/ImageDialog") );
				ImageDialog imageDialog = dialog.GetComponent<ImageDialog>();
				imageDialog.Init(m_pointGeneratorTipsTexture);
				imageDialog.SetOnCloseCompleteDelegate((int result)=>{
					//! 開始演出は後でセットする
					EL_Singleton<PlayersStatus>.I.SetIsFirstEntryEsterellaArea();
					base.OnCompleteOpenStageDialog();
				});
				imageDialog.Open();
				//! ポイントジェネレータ周りのUI表示
				if (m_gachaButtonObj != null && (m_gachaButtonTexture != (Texture2D)null)) {
					m_gachaButtonObj.SetActive(true);
					UpdateBadge();
				}
			} else {
				// The texture is not ready yet; the coroutine waits for it and then runs the same
				// save-and-continue step.
				StartCoroutine (WaitDownloadTexture (()=>{
				EL_Singleton<PlayersStatus>.I.SetIsFirstEntryEsterellaArea();
					base.OnCompleteOpenStageDialog();
				}));
			}

			if (isDownloadedIcon) {
				if (m_pointGenerator != null) {
					m_pointGenerator.gameObject.SetActive(true);
				}
			} else {
				StartCoroutine (WaitDownloadGeneratorIcon ());
			}

		} else {
			EL_Singleton<PlayersStatus>.I.SetIsFirstEntryEsterellaArea();
			//! 通常の開始演出
			base.OnCompleteOpenStageDialog();
		}
	}

	private IEnumerator WaitDownloadGeneratorIcon(){
		// Yields once per frame until the bundle callback sets the flag.
		while(!isDownloadedIcon){
			yield return null;
		}
		if (m_pointGenerator != null) {
			m_pointGenerator.gameObject.SetActive(true);
		}
	}

	private IEnumerator WaitDownloadTexture(System.Action onComplete){
		while(!isDownloadedTexture){
			yield return null;
		}
		// If the tips texture is null, for example because the image list came back empty, no
		// dialog opens and onComplete runs directly.
		if (m_pointGeneratorTipsTexture != null) {
			GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog/ImageDialog") );
			ImageDialog imageDialog = dialog.GetComponent<ImageDialog>();
			imageDialog.Init(m_pointGeneratorTipsTexture);
			imageDialog.SetOnCloseCompleteDelegate((int result)=>{
				if( onComplete != null ){
					onComplete();
				}
			});
			imageDialog.Open();
		} else if( onComplete != null ){
			onComplete();
		}
		//! ポイントジェネレータ周りのUI表示
		if (m_gachaButtonObj != null && (m_gachaButtonTexture != (Texture2D)null)) {
			m_gachaButtonObj.SetActive(true);
			UpdateBadge();
		}
	}

	// ------------------------------
	// エステレラリソースダウンロード終了
	// ------------------------------
	private void OnFinishDownloadPointGeneratorAsset( Dictionary<string, ResourceHolder> loadedResourceList )
	{
		if (loadedResourceList != null && loadedResourceList.Count > 0) {
			// The key must match the "uip_" name used in the load command built in
			// RequestTextures.
			string unityName = "uip_" + m_pointGeneratorAssetName;
			ResourceHolder assetHolder = loadedResourceList[unityName];
			if( assetHolder != null && m_pointGenerator )
			{
				float recoveryTime = m_AreaData.esterellaEventData.pointRecoveryTime;
				float maxRecoveryTime = m_AreaData.esterellaEventData.pointMaxRecoveryTime;
				float timeStamp = m_AreaData.esterellaEventData.timeStamp;
				// Passing OnGeneratePoint lets each generated point update the badge; the gacha
				// button transform is passed along too.
				m_pointGenerator.Initialize(m_AreaData.id, recoveryTime, maxRecoveryTime, timeStamp, m_pointGeneratorTipsTexture, assetHolder, m_gachaButtonObj.transform, OnGeneratePoint);
				// While a talk script is playing, the generator and the gacha button are left
				// hidden here.
				if (!m_AreaData.playTalkScriptFlg) {
					m_pointGenerator.gameObject.SetActive(true);
				}
				// Disposed only after Initialize has used it.
				assetHolder.Dispose();
			}
		}
		// Set even when the list is null or empty, so a waiting WaitDownloadGeneratorIcon still
		// ends.
		isDownloadedIcon = true;

		//! ガチャボタン
		if( m_gachaButtonObj != null && !m_AreaData.playTalkScriptFlg) {
			m_gachaButtonObj.SetActive(true);
			UpdateBadge();
		}
	}

	// ------------------------------
	// バナーとルールのテクスチャの取得
	// ------------------------------
	private void RequestTextures()
	{
		List<string> path_list = CreateRequestPathList();
		// Reset before the request so that OnCompleteOpenStageDialog waits for this response.
		isDownloadedTexture = false;
		NetworkRequestManager.GetInstance().requestImagesByPath (path_list, (int _result, Texture2D[] texList) => {
			// Set before the result check, so the waiting coroutine also ends on an error; a retry
			// clears it again at the start of RequestTextures.
			isDownloadedTexture = true;
			//! エラーエンド
			if (_result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, _result,	(int ret) => {
					if(ret == DialogManager.RESULT_YES) {
						// A retry rebuilds the path list and sends the whole request again.
						RequestTextures();
					} else {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				}
				);
				return;
			}

			//!NullObjectの場合
			if( texList.Length == 0 ){
				return;
			}

			//! ベース画面表示
			if (texList.Length > 0){
				// The indices follow CreateRequestPathList: 0 is the button, 1 is the tips image,
				// and 2 exists only when a rule image name was added. With two paths, the rule
				// texture stays null.
				m_gachaButtonTexture = texList[0];
				m_pointGeneratorTipsTexture = texList[1];
				m_ruleButtonTexture = (texList.Length < 3) ? null : texList[2];
				if( m_gachaButtonRenderer != null ){
					Utils.SetRendererMainTexture( m_gachaButtonRenderer, m_gachaButtonTexture, true );
				}
				string ruleUrl = m_AreaData.esterellaEventData.ruleUrl;
				// The rule button needs both a rule texture and a non-empty rule URL, and these
				// are checked separately from the image name.
				if( m_ruleButtonRenderer != null && m_ruleButtonTexture != null && !string.IsNullOrEmpty(ruleUrl) ){
					Utils.SetRendererMainTexture( m_ruleButtonRenderer, m_ruleButtonTexture, true );
					// The collider matches the texture's pixel size; a 120x40 texture gives (120,
					// 40, 1).
					m_ruleButtonCollider.size = new Vector3(m_ruleButtonTexture.width, m_ruleButtonTexture.height, 1f);
					m_ruleButtonObj.SetActive(true);
				}
			}

			//! アセット取得
			m_pointGeneratorAssetName = m_AreaData.esterellaEventData.pointGeneratorAssetname;
			if( !string.IsNullOrEmpty(m_pointGeneratorAssetName)) {
				isDownloadedIcon = false;
				List< LoadCommand > commands = new List< LoadCommand >();
				string unityName = "uip_" + m_pointGeneratorAssetName;
				commands.Add( new LoadCommand(unityName, m_AreaData.esterellaEventData.pointGeneratorAssetVersion, string.Empty) );
				EL_Singleton<ResourceManager>.GetInstance().Load( commands, OnFinishDownloadPointGeneratorAsset, null, null );
			}


		} );
	}


	// ------------------------------
	// バッジの表示状態を更新する
	// ------------------------------
	private void UpdateBadge()
	{
		// The count is floor(points / cost); for example, 7 points at a cost of 3 gives 2.
		int badgeNum = (float)m_prizeBoxCost != 0 ? Mathf.FloorToInt(m_prizeBoxPoint / (float)m_prizeBoxCost) : 0;

		// No badge is created until the count is positive; after that it is reused and only hidden
		// when the count is 0.
		if (badgeNum <= 0 && m_gachaBadge == null)
			return;

		if (m_gachaBadge == null)
		{
			GameObject badgeObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));

			badgeObj.transform.parent = m_gachaButtonRenderer.transform.parent;
			// The z of -1 from Vector3.back is kept, and only x and y are set from the texture.
			Vector3 pos = Vector3.back;
			if (m_gachaButtonTexture != null)
			{
				pos.x = -1.0f * (m_gachaButtonTexture.width / 2.0f + GACHA_BADGE_OFFSET_X);
				pos.y = m_gachaButtonTexture.height / 2.0f + GACHA_BADGE_OFFSET_Y;
			}
			badgeObj.transform.localPosition = pos;

			m_gachaBadge = badgeObj.GetComponent<Badge>();
		}

		if (badgeNum > 0)
		{
			m_gachaBadge.gameObject.SetActive(true);
			m_gachaBadge.SetNumber(badgeNum);
		}
		else
		{
			m_gachaBadge.gameObject.SetActive(false);
		}

	}

	// ------------------------------
	// ポイント獲得コールバック
	// ------------------------------
	private void OnGeneratePoint(PrizeBoxPointGenerateData data){
		// A zero-point result still refreshes the badge but skips the pop effect.
		m_prizeBoxPoint += data.point;
		UpdateBadge();
		if( data.point > 0 && m_gachaBadge != null ){
			//! ポイント獲得エフェクト
			m_gachaBadge.transform.localScale = Vector3.one*1.3f;
			iTween.ScaleTo( m_gachaBadge.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.2f, "easeType", iTween.EaseType.easeInQuint ) );
		}
	}

	// ------------------------------
	// リクエストパス作成
	// ------------------------------
	private List<string> CreateRequestPathList()
	{
		// The order added here sets the texList indices that RequestTextures reads.
		List<string> pathes = new List<string>();

		//! ガチャボタン
		pathes.Add ("event/areaEvent/"+m_AreaData.esterellaEventData.buttonImageName+".png");
		//! アジャストタイム
		pathes.Add ("event/areaEvent/"+m_AreaData.esterellaEventData.pointGeneratorTipImage+".png");
		//! イベントルールくん
		string ruleUrl = m_AreaData.esterellaEventData.ruleButtonImageName;
		// When no rule image name is given, the list has two entries and the rule texture ends up
		// null.
		if( !string.IsNullOrEmpty(ruleUrl) ){
			pathes.Add ("event/areaEvent/"+m_AreaData.esterellaEventData.ruleButtonImageName+".png");
		}

		return pathes;
	}

	// ------------------------------
	// 破壊
	// ------------------------------
	protected override void OnDestroy() {
		base.OnDestroy();
		// Frees the downloaded textures after the base teardown.
		Utils.DestroyTexture(ref m_gachaButtonTexture);
		Utils.DestroyTexture(ref m_pointGeneratorTipsTexture);
		Utils.DestroyTexture(ref m_ruleButtonTexture);
	}
		
		
	#region - button callback -
	// ------------------------------
	// ガチャボタン
	// ------------------------------
	private void OnPressedGachaButton(EX2D_Button button) {		
		int boxId = m_AreaData.esterellaEventData.boxId;
		// Input is disabled while the request is in flight; OnPrizeBox enables it again only on
		// error, since success changes the scene.
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		NetworkRequestManager.GetInstance().RequestPrizeBox(OnPrizeBox, boxId);
	}

	// ------------------------------
	// 引数_TOPガチャへ
	// ------------------------------
	private void OnPrizeBox(int result, PrizeBoxData data)
	{	
		if (result < 0) {
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result,      (int _result) =>
			                                                                   {
				if( _result == DialogManager.RESULT_YES ) {
					int boxId = m_AreaData.esterellaEventData.boxId;
					// Retries with the same box id.
					NetworkRequestManager.GetInstance().RequestPrizeBox(OnPrizeBox, boxId);
				} else {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			}
			);
			return;
		}
		EL_Singleton<GameManager>.GetInstance().ChangeSceneToGachaFromPrizeBox(data);
	}

	// ------------------------------
	// イベントルールくん
	// ------------------------------
	private void OnRuleButton(){
		string url = m_AreaData.esterellaEventData.ruleUrl;
		string title = m_AreaData.esterellaEventData.ruleTitle;
		if( string.IsNullOrEmpty(url) ){
			return;
		}

		// The notification prefab is created before NotificationManager opens the page; the rule
		// URL is joined to the host prefix.
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + url, title, true);
	}

	#endregion button callback
	#endregion function
}
