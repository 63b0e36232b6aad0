/*
 * Runs an event area map: on top of the shared area behaviour it loads a background map, effect
 * bundles and textures, replays an opening animation once, blocks locked quests with dialogs, and
 * runs a small tutorial around an evidence button. Init starts the downloads and chains
 * loading-effect setup after the image step, and onEndInit is invoked only when that chain
 * finishes. SetStageData either plays the opening first or builds the quest buttons directly; both
 * paths route button presses through InvokeStage so lock checks run. m_buttonTapped, the tutorial
 * state and m_evidenceMapUI are shared between the button handler, the tutorial steps and
 * TalkUiActive. OnDestroy releases cached textures and any effect holders still held.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリアマネージャー.
/// イベントエリアでイベント内容を保持、描画させる管理点
/// 表示されるエリアの情報を元に、
/// エリアの背景にその内容を表示させる.
/// </summary>
public class KonyEventAreaManager : AreaManager
{
	/// <summary>
	/// Layer given to the evidence button in normal play; OnPressedEvidenceUIButton restores it
	/// after the tutorial moved it to LAYER_DIALOG.
	/// </summary>
	private const int LAYER_QUIZUI		= 8;		//クイズのUIと同じレイヤー
	/// <summary>
	/// Layer used for the tutorial finger and the evidence button while the tutorial dialog is in
	/// front.
	/// </summary>
	private const int LAYER_DIALOG		= 21;		//ダイアログレイヤー

	[SerializeField] private GameObject m_uiRoot = null;
	private KonyEventAreaData	m_konyEvData	= null;		//!< エリアデータ

	private GameObject m_assetBundleMap		= null;		// アセットバンドルマップ

	private KonyEventLockedQuestDialog m_lockedQuestDialog = null;

	/// <summary>
	/// Filled by DownloadUnlockEffect; OpenLockedDialog reads the "eact_" keyed entry to hand the
	/// effect resource to the locked-quest dialog.
	/// </summary>
	private Dictionary<string, ResourceHolder> m_UnlockEffHolderDict = null;		//アンロックエフェクト
	/// <summary>
	/// Same dictionary instance the loading-effect callback receives, so its Clear there also
	/// empties this field before OnDestroy sees it.
	/// </summary>
	private Dictionary<string, ResourceHolder> m_LoadingEffectDict = null;		//ローディングエフェクト
	/// <summary>
	/// Keyed by the request path; entries are overwritten by later downloads of the same path and
	/// destroyed in OnDestroy.
	/// </summary>
	private Dictionary<string, Texture2D> m_TextureCache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Set on the first evidence button press and cleared only by the evidence manager's destroy
	/// callback, so repeat taps are ignored meanwhile.
	/// </summary>
	private bool m_buttonTapped = false;	//AreaModeButtonをタッチ済みか

	private GameObject m_evidenceMapUI = null;
	private readonly Vector3 UI_DIALOG_POS				= new Vector3(0, 0, -100);
	private readonly Vector3 UI_BUTTON_EVIDENCE			= new Vector3(-194, -201, -90);
	/// <summary>
	/// Same XY as UI_BUTTON_EVIDENCE but nearer the camera (z -110 instead of -90), so the button
	/// sits above the tutorial overlay.
	/// </summary>
	private readonly Vector3 UI_BUTTON_EVIDENCE_TUTORIAL_POS = new Vector3(-194, -201, -110);

	private GameObject m_fingerIcon = null;	//指アイコン

	/// <summary>
	/// チュートリアルの状態.
	/// </summary>
	public enum TUTORIAL_STATE
	{
		/// <summary>
		/// Value held until GenerateTalkStoryManager sets OPEN_UI; Init also resets to it when the
		/// evidence button is created.
		/// </summary>
		UNDEFINED = -1,
		/// <summary>
		/// Numeric value 0 doubles as the index into talkDataList, so reordering these members
		/// changes which talk entry is shown.
		/// </summary>
		OPEN_UI = 0,							// UIを開く
		OPEN_DETAIL_DIALOG,						// 詳細ダイアログを開く
		SWITCH_TO_SKETCHMAP,					// 調査地点スイッチ
		SET_MEMBER,								// パーティ編成
		END_TUTORIAL,							// チュートリアル終了
		MAX,
	}

	/// <summary>
	/// イベントエリアデータを取得.
	/// </summary>
	public KonyEventAreaData KonyEvData
	{
		get { return m_konyEvData; }
	}

	public KonyEvidenceUIData KonyEviUIData {
		get { 
			// Null when no event data has been assigned, which keeps IsUITutorial false before
			// Init copies the data.
			return m_konyEvData != null ? KonyEvData.evidenceUIData : null; 
		}
	}

	public bool IsUITutorial {
		get {
			return KonyEviUIData != null ? KonyEviUIData.isTutorialFlag : false;
		}
	}

	public void SetLock()
	{
		m_buttonTapped = true;
	}

	public void ResetLock()
	{
		m_buttonTapped = false;
	}

	public bool IsLocked
	{
		get { return m_buttonTapped; }
	}

	/// <summary>
	/// Returns true and the cached texture on a hit; on a null or empty key or a miss it sets tex
	/// to null and returns false.
	/// </summary>
	public bool GetTextureFromCache(string _key, ref Texture2D tex)
	{
		if (string.IsNullOrEmpty(_key)) {
			tex = null;
			return false;
		}
		if (m_TextureCache.ContainsKey(_key)) {
			tex = m_TextureCache[_key];
			return true;
		}
		tex = null;
		return false;
	}

	private TUTORIAL_STATE m_tutorialState = TUTORIAL_STATE.UNDEFINED;	// チュートリアルの状態
	public TUTORIAL_STATE TutorialState { get{ return m_tutorialState; } }
	public void SetTutorialState(TUTORIAL_STATE _s) { m_tutorialState = _s; }

	/// <summary>
	/// 初期化 起動時に一通り呼ばれる.
	/// </summary>
	/// <param name="areaData">Area data.</param>
	/// <param name="onEndInit">終了通知の受け取り.</param>
	public override void Init (AreaData areaData, System.Action onEndInit)
	{
		// Null is passed so the base does not signal completion; onEndInit is instead called after
		// this class's own downloads finish.
		base.Init (areaData, null);

		ResourceHolder holder = GameManager.GetInstance().GetResourceHolderAreaBG();
		if (holder != null) {
			BG_map.SetActive (false);

			// Detaching before the destroy keeps the old map from staying under BG alongside the
			// new one.
			if (m_assetBundleMap != null) {
				m_assetBundleMap.transform.parent = null;

				Utils.SafeDestroy (ref m_assetBundleMap);
			}

			m_assetBundleMap = GameObject.Instantiate (holder.Resource) as GameObject;

			if (m_assetBundleMap != null) {
				Transform t = m_assetBundleMap.transform;
				t.parent = BG.transform;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
		}

		// Without event data there is nothing to download, so completion is reported immediately.
		if (areaData == null || areaData.konyEventData == null) {
			if (onEndInit != null) {
				onEndInit ();
			}
			return;
		}

		m_konyEvData = areaData.konyEventData;
		// Image download and then loading-effect download run in sequence; onEndInit fires at the
		// end of that chain, possibly after the code below has run.
		DownloadImages (m_konyEvData, ()=> {
			// ローディングエフェクトのDLが終わってから次の処理
			DownloadLoadingEffect (onEndInit);
		});


		if (KonyEviUIData != null && KonyEviUIData.isEnableShowUIFlag)
		{
			// The button is parented to m_uiRoot and gets this object as its callback target.
			m_evidenceMapUI = GameObject.Instantiate(Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceUIButton")) as GameObject;
			m_evidenceMapUI.transform.parent = m_uiRoot.transform;
			m_evidenceMapUI.transform.localPosition = UI_BUTTON_EVIDENCE;
			m_evidenceMapUI.GetComponent<EX2D_Button>().CallBackClass = this.gameObject;

			SetTutorialState(TUTORIAL_STATE.UNDEFINED);
		}
	}

	public override void SetStageData (AreaData areaData, StageData[] stageData, string catsTalk, System.Action onEnd)
	{
		// The opening plays only when an asset is named and GameManager has not marked it played;
		// PlayOpeningEffect sets that flag and clears the name afterwards.
		if (areaData.konyEventData != null && !string.IsNullOrEmpty (areaData.konyEventData.openingAssetName) && !EL_Singleton<GameManager>.GetInstance().isPlayedKonyOpening) {
			// オープニング演出再生
			DownloadingOpeningEffectAct (()=>{
				// Stage setup waits until the opening finishes, and onEnd is passed to the base
				// here rather than called directly.
				base.SetStageData(areaData, stageData, catsTalk, onEnd);
				if ( StageObj != null ) {
					for (int i = 0; i < StageObj.Length; ++i) {
						if (StageObj [i] != null) {
							// 表示エフェクト用メソッドを外から強制的にセットする
							StageObj [i].GetComponent<AreaStage> ().SetShowLockedPressedMethod (InvokeStage);
						}
					}
				}
			});
		} else {
			// クエスト情報とかセットする.
			base.SetStageData(areaData, stageData, catsTalk, null);

			if ( StageObj != null ) {
				for (int i = 0; i < StageObj.Length; ++i) {
					if (StageObj [i] != null) {
						// 表示エフェクト用メソッドを外から強制的にセットする
						StageObj [i].GetComponent<AreaStage> ().SetShowLockedPressedMethod (InvokeStage);

						// 鍵がかかっている場合のみクエストボタン作り直し
						if (StageDataArray [i].konyEventStageData.IsLocked ()) {
							UnityEngine.Object.Destroy (StageObj [i]);
							StageObj [i] = null;

							GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Area/AreaStage")) as GameObject;
							Transform questbutton = obj.transform.FindChild("Icon");
							Utils.ReplaceSpriteByName(questbutton.GetComponent<exSprite>(),"quest_off");

							StageObj [i] = obj;
							StageObj [i].transform.parent = BG.transform;

							// 表示エフェクト用メソッドを外から強制的にセットする
							StageObj [i].GetComponent<AreaStage> ().SetShowLockedPressedMethod (InvokeStage);
							// The same index i is passed so the rebuilt button maps back to
							// StageDataArray[i].
							StageObj[i].GetComponent<AreaStage>().SetInfo(
								i, 
								StageDataArray[i], 
								GameManager.GetInstance().GetCurrentDifficultyMode());
						}
					}
				}
			}

			// 演出は、クエスト情報セット後に呼ばれる.
			DownloadUnlockEffect (null);

			// 表示が終わったらこっち
			if (onEnd != null) {
				onEnd ();
			}
		}
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy ();

		// Textures are destroyed as a batch before the cache is cleared, so no texture stays
		// referenced only by the dictionary.
		if(m_TextureCache != null && 0 < m_TextureCache.Count){
			List<Texture2D> ls = new List<Texture2D>(m_TextureCache.Values);
			Utils.DestroyTexture(ref ls);
			m_TextureCache.Clear();
		}

		// ロードしたリソースを破棄.
		if (m_UnlockEffHolderDict != null) {
			foreach (ResourceHolder holder in m_UnlockEffHolderDict.Values) {
				if (holder != null) {
					holder.Dispose ();
				}
			}

			m_UnlockEffHolderDict.Clear ();
			m_UnlockEffHolderDict = null;
		}

		// Usually already emptied by the loading-effect callback, which disposes and clears this
		// same dictionary after building the effect.
		if (m_LoadingEffectDict != null) {
			foreach (ResourceHolder holder in m_LoadingEffectDict.Values) {
				if (holder != null) {
					holder.Dispose ();
				}
			}

			m_LoadingEffectDict.Clear ();
			m_LoadingEffectDict = null;
		}
	}

	/// <summary>
	/// クエスト開始 by Popup.
	/// </summary>
	/// <param name="index">index.</param>
	public override void InvokeStage(int index)
	{
		// ロックされていたらダイアログを出して何もしない.
		if (StageDataArray[index].konyEventStageData != null && StageDataArray[index].questNew) {
			// Only new quests with state 1, 2 or 3 are blocked; any other state, a null
			// konyEventStageData or a non-new quest falls through to the base start.
			if(
				2 == StageDataArray[index].konyEventStageData.state ||	//!< クイズ未達成時
				1 == StageDataArray[index].konyEventStageData.state ||	//!< 期間ロック時
				3 == StageDataArray[index].konyEventStageData.state		//!< 先頭ステージ未クリア時
			)
			{
				OpenLockedDialog (index);
				return;
			}
		}

		base.InvokeStage (index);
	}


	/// <summary>
	/// 画像をまとめてリクエストしてキャッシュに保持する.
	/// </summary>
	/// <param name="pathList">画像パスのリスト.</param>
	/// <param name="onEnd">終了通知.</param>
	public void ImageDownloadRequest(List<string> pathList, Action onEnd)
	{
		// On failure onEnd is never called; the scene switches to FATAL instead.
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathList,
			(int result, Texture2D[] textures) =>
			{
				// ネットワークエラー
				if( result < 0 )
				{
					// 通常起こらないので、ここではエラーハンドリングを行いません.
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}

				// 結果がおかしい
				if( pathList.Count != textures.Length ) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}

				for( int i = 0; i < pathList.Count; i++ )
				{
					// Example: paths ["a","b"] with textures [T0,T1] yield cache["a"]=T0 and
					// cache["b"]=T1.
					m_TextureCache[pathList[i]] = textures[i];
				}
				if(onEnd != null){
					onEnd.Invoke();
				}
			}
		, 0, false);
	}

	public override void InvokeStageSpecial()
	{
		EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu ();

		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_VOTE);
	}

	/// <summary>
	/// 期間ロックなどで止められた時にかける事。
	/// </summary>
	/// <param name="index">Index.</param>
	private void OpenLockedDialog( int index )
	{
		// The area is deactivated and swiping disabled while a dialog is up; every close path
		// below re-enables both.
		base.SetActive(false);
		// 左から右へスワイプ禁止
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, this.gameObject );

		// ロック解除条件がアイテム枚数によって消えていたら？
		if( 2 == StageDataArray[index].konyEventStageData.state ||//!< クイズ未達成時
			3 == StageDataArray[index].konyEventStageData.state	//!< 先頭ステージ未クリア時
			)
		{
			// States 2 and 3 use the event-specific dialog; state 1 goes to the generic OK dialog
			// with dateLockedText in the else branch.
			GameObject obj = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Event/Kony/KonyEventLockedQuestDialog"));
			obj.transform.parent = m_uiRoot.transform;
			obj.transform.localPosition = UI_DIALOG_POS;

			m_lockedQuestDialog = obj.GetComponent<KonyEventLockedQuestDialog>();
			// 初期化コール
			m_lockedQuestDialog.Initialize( StageDataArray[index],
				() =>
				{
					// スワイプ許可
					base.SetActive(true);
					EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, this.gameObject );
					m_lockedQuestDialog = null;
				});
			//　アイテム枚数完了チェック済みならば
			//　アンロック条件チェックを行う.
			if( m_lockedQuestDialog.IsCollectedAllItems() )
			{
				m_lockedQuestDialog.SetOnUnlocked(
					() => {
						// スワイプ許可
						base.SetActive(true);
						EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, this.gameObject );

						// After unlocking, the base start is called directly, skipping this
						// class's lock check in InvokeStage.
						base.InvokeStage(index);
					});
				// エフェクトリソースを登録しちゃいます
				string assetName = "eact_" + m_konyEvData.unlockAssetName;
				// If the unlock effect has not finished loading yet, no effect resource is set on
				// the dialog.
				if( m_UnlockEffHolderDict != null && m_UnlockEffHolderDict.ContainsKey( assetName ) )
				{
					m_lockedQuestDialog.unlockEffectRes = m_UnlockEffHolderDict[assetName].Resource;
				}
			}

			m_lockedQuestDialog.Open();
		}
		else {
			// The instantiated dialog prefab is read back through the DialogManager singleton and
			// removed by SetAutoDestroy.
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialogMng = EL_Singleton<DialogManager>.GetInstance();
			dialogMng.SetDialogInfo(DialogManager.TYPE_OK, null, StageDataArray[index].konyEventStageData.dateLockedText);
			dialogMng.SetAutoDestroy(true);
			dialogMng.SetOnCloseCompleteDelegate((res)=>{
				base.SetActive(true);
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, this.gameObject );
			});
		}
	}

	/// <summary>
	/// 必要な画像リソースをダウンロード
	/// </summary>
	/// <param name="data">イベントエリアデータ.</param>
	/// <param name="onEnd">終了通知.</param>
	private void DownloadImages(KonyEventAreaData data, System.Action onEnd)
	{
		if (data == null) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		List<string> pathList = new List<string>();

		// With no paths there is no request, so onEnd runs synchronously and the loading-effect
		// step starts at once.
		if (pathList.Count <= 0) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}
		ImageDownloadRequest(pathList, onEnd);
	}

	/// <summary>
	/// 必要なアンロック演出をダウンロードする。
	/// </summary>
	/// <param name="onEnd">終了通知.</param>
	private void DownloadUnlockEffect(System.Action onEnd)
	{
		if (m_konyEvData == null) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		if (String.IsNullOrEmpty (m_konyEvData.unlockAssetName)) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		List<LoadCommand> commandList = new List<LoadCommand>();

		// The bundle name is "eact_" plus the configured asset name; OpenLockedDialog looks it up
		// with the same prefix.
		commandList.Add (new LoadCommand ("eact_" + m_konyEvData.unlockAssetName, m_konyEvData.unlockAssetVer, string.Empty));

		if (commandList.Count <= 0) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		EL_Singleton<ResourceManager>.GetInstance().Load(
			commandList,
			(Dictionary<string, ResourceHolder> loadedResourceList)=> {
				m_UnlockEffHolderDict = loadedResourceList;

				if (onEnd != null) {
					onEnd ();
				}
			});
	}

	/// <summary>
	/// 必要なローディングエフェクトをダウンロードする。
	/// </summary>
	/// <param name="onEnd">終了通知.</param>
	private void DownloadLoadingEffect(System.Action onEnd)
	{
		if (m_konyEvData == null) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		// A missing name or a version of zero or below means no loading effect, and completion is
		// reported at once.
		if (string.IsNullOrEmpty (m_konyEvData.loadingAsset) || 0 >= m_konyEvData.loadingAssetVer) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		List<LoadCommand> commandList = new List<LoadCommand>();
		commandList.Add (new LoadCommand ("eact_" + m_konyEvData.loadingAsset, m_konyEvData.loadingAssetVer, string.Empty));

		if (commandList.Count <= 0) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		EL_Singleton<ResourceManager>.GetInstance().Load(
			commandList,
			(Dictionary<string, ResourceHolder> loadedResourceList)=> {
				m_LoadingEffectDict = loadedResourceList;

				// onEnd runs before the effect is attached to the fader, so Init's caller
				// continues before the loading visuals are ready.
				if (onEnd != null) {
					onEnd ();
				}

				string assetName = "eact_" + m_konyEvData.loadingAsset;

				if( m_LoadingEffectDict.ContainsKey(assetName) )
				{
					// ローディングエフェクトを生成してFaderManagerに渡す.
					if( FaderManager.IsValid() == false ) {
					} else {
						FaderManager fader = EL_Singleton<FaderManager>.GetInstance();

						// An effect is built only if the fader has none yet, so a second load does
						// not replace an existing one.
						if( fader.GetNowloadingExtend() == null ) {
							GameObject obj = GameObject.Instantiate (m_LoadingEffectDict [assetName].Resource) as GameObject;
							fader.SetNowloadingExtend (obj);

							Transform t = obj.transform;
							t.parent = fader.NowLoading.gameObject.transform;
							// The effect is parented under the fader's NowLoading object at this
							// fixed offset and left inactive.
							t.localPosition = new Vector3 (-60, -169, -510);
							t.localScale = Vector3.one;

							obj.SetActive (false);

							// パーティクル状態取得
							ParticleSystem particle = obj.GetComponent<ParticleSystem>();
							// エフェクト設定
							fader.SetKonyLoadingEffect (particle);
							// BGが存在していたら設定
							Transform bg = t.Find ("BG");
							if (bg != null) {
								fader.SetKonyBG (bg.gameObject);
							}
						}
					}

					// ここでうちきり.
					if (loadedResourceList != null) {
						// The holders are disposed once the effect object is instantiated; this
						// dictionary is m_LoadingEffectDict, so the field is emptied too.
						foreach (ResourceHolder holder in loadedResourceList.Values) {
							if (holder != null) {
								holder.Dispose ();
							}
						}

						loadedResourceList.Clear ();
						loadedResourceList = null;
					}
				}
			});
	}

	/// <summary>
	/// 必要なオープニング演出をダウンロードして再生する。
	/// </summary>
	/// <param name="onEnd">終了通知.</param>
	private void DownloadingOpeningEffectAct(System.Action onEnd)
	{
		if (m_konyEvData == null || string.IsNullOrEmpty (m_konyEvData.openingAssetName)) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		List<LoadCommand> commandList = new List<LoadCommand>();

		commandList.Add (new LoadCommand ("eact_" + m_konyEvData.openingAssetName, m_konyEvData.openingAssetVer, string.Empty));

		if (commandList.Count <= 0) {
			if (onEnd != null) {
				onEnd ();
			}
			return;
		}

		EL_Singleton<ResourceManager>.GetInstance().Load(
			commandList,
			(Dictionary<string, ResourceHolder> loadedResourceList)=> {
				// ロードしたものはコルーチンで叩き台にして再生し、開放する.
				StartCoroutine(PlayOpeningEffect(loadedResourceList, onEnd));
			});
	}

	/// <summary>
	/// オープニングエフェクトを再生する.
	/// </summary>
	/// <returns>The opening effect.</returns>
	/// <param name="loadedResourceList">Loaded resource list.</param>
	private IEnumerator PlayOpeningEffect(Dictionary<string, ResourceHolder> loadedResourceList, Action onEnd)
	{
		string assetName = "eact_" + m_konyEvData.openingAssetName;

		// アセットバンドルがなければ関係ないので抜ける.
		if (loadedResourceList == null || loadedResourceList.Count == 0 || !loadedResourceList.ContainsKey (assetName)) {
			if (onEnd != null) {
				onEnd ();
			}
			yield break;
		}

		//暗転
		bool isWait = true;
		GameManager gameMng = EL_Singleton<GameManager> .GetInstance();
		Vector3 uiCamOrgPos = gameMng.UICamera.transform.position;

		// If the master fader is not already faded, any running fade is awaited before a
		// one-second fade to black.
		if( !EL_Singleton<FaderManager>.I.isFade( FaderManager.TYPE.MASTER )) {
			while( EL_Singleton<FaderManager> .GetInstance().isFading ( FaderManager.TYPE.MASTER )) {
				yield return 0;
			}

			isWait = true;
			EL_Singleton<FaderManager> .GetInstance ().FadeOut (
				FaderManager.TYPE.MASTER,
				1f,
				Color.black,
				() => {
					isWait = false;
				});
			while (isWait) {
				yield return 0;
			}

		}
		//BGM止めて
		int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;
		EL_Singleton<SoundManager>.GetInstance().StopBGM();
		//他カメラ止めて
		gameMng.BattleCamera.gameObject.SetActive (false);
		gameMng.UICameraDialog.gameObject.SetActive (false);
		//各UIよけて
		gameMng.UICamera.transform.position = new Vector3 (5000f, 5000f, uiCamOrgPos.z);

		//生成して、しばらく待ちぼうけ
		GameObject bundleObj = (GameObject)GameObject.Instantiate (loadedResourceList [assetName].Resource);
		Transform trans = bundleObj.transform;
		// Placed at z -4000 so it renders in front of the remaining scene during playback.
		trans.position = new Vector3 (0f, 0f, -4000f);

		// イベントで指定されたアセット毎に持っているAnimatorからランタイムコントローラーを取り出して再生
		// 基本的にはスプライトとアニメーションだけのロジックだが、直接のシェーダー制御とスクリプト変更不可能なので制御用コンポーネントを挿入する
		AnimationBundleController bundleCtrl = null;
		// Only the first Animator found, inactive ones included, gets the controller; with none,
		// the effect is not waited on and is not destroyed below.
		Animator[] animatorList = bundleObj.GetComponentsInChildren<Animator> (true);
		if( animatorList != null && animatorList.Length > 0 ) {
			Animator anim = animatorList [0];
			bundleCtrl = anim.gameObject.AddComponent<AnimationBundleController> ();
		}
		if (bundleCtrl != null) {
			bundleCtrl.gameObject.SetActive (true);
			isWait = true;
			// あとは制御スクリプトで色々やってるので完了待ち
			bundleCtrl.Play (()=>{
				isWait = false;
			});
			while(isWait) {
				yield return 0;
			}
		}

		// 他カメラ戻して
		gameMng.BattleCamera.gameObject.SetActive (true);
		gameMng.UICameraDialog.gameObject.SetActive (true);
		gameMng.UICamera.transform.localPosition = uiCamOrgPos;

		//リソース開放
		if (loadedResourceList != null) {
			foreach (ResourceHolder holder in loadedResourceList.Values) {
				if (holder != null) {
					holder.Dispose ();
				}
			}

			loadedResourceList.Clear ();
			loadedResourceList = null;
		}

		//エフェクトのオブジェクトごと削除
		if (bundleCtrl != null) {
			GameObject.Destroy (bundleCtrl.gameObject);
		}

		//BGM戻し
		EL_Singleton<SoundManager>.GetInstance().PlayBgm(
			(SoundManager.BGM)lastBgmIndex,
			0f,
			null,
			0,
			false
		);
		//暗転解除
		isWait = true;
		// Fades back in over one second and waits for the callback before finishing.
		EL_Singleton<FaderManager> .GetInstance ().FadeIn (
			FaderManager.TYPE.MASTER,
			1f,
			Color.black,
			() => {
				isWait = false;
			});
		while (isWait) {
			yield return 0;
		}

		if (onEnd != null) {
			AreaData tmpAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
			if (tmpAreaData != null && tmpAreaData.konyEventData != null) {
				// Clearing the asset name and setting isPlayedKonyOpening keeps SetStageData from
				// playing the opening again; this runs only when onEnd is given.
				tmpAreaData.konyEventData.openingAssetName = string.Empty;
			}
			EL_Singleton<GameManager>.GetInstance().isPlayedKonyOpening = true;

			onEnd ();
		}
	}

	private void OnPressedEvidenceUIButton()
	{
		// Guards against double taps while the evidence manager is open.
		if( IsLocked ) {
			return;
		}
		SetLock();

		if (m_AreaModeButtonObj != null) {
			m_AreaModeButtonObj.SetActive (false);
		}
		// Restores the normal layer and position in case the tutorial had raised the button.
		m_evidenceMapUI.layer = LAYER_QUIZUI;	// UI非表示になるので、UIボタン様にする.
		m_evidenceMapUI.transform.localPosition = UI_BUTTON_EVIDENCE;
		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceManager")) as GameObject;
		obj.transform.parent = transform;
		// Placed at z -410 under this object so the evidence screen draws in front of the area.
		obj.transform.localPosition = Vector3.forward * (-410);
		// The destroy callback is the only place the lock is released and the area mode button
		// shown again.
		obj.GetComponent<KonyEvidenceManager>().SetDestroyCallback( () => 
		{ 
			ResetLock();
			if (m_AreaModeButtonObj != null) {
				m_AreaModeButtonObj.SetActive (true);
			}
		});

		DestroyFingerIcon ();
	}

	protected override void OnEndStageClearEvent () {
		// In tutorial mode the normal clear flow is replaced by switching to MAP_EVENT_BEGIN,
		// which leads to OnMapEventBeginAction.
		if (IsUITutorial) {
			m_State = STATE.MAP_EVENT_BEGIN;
		} else {
			base.OnEndStageClearEvent ();
		}
	}

	protected override void OnMapEventBeginAction ()
	{
		// チュートリアルの場合
		Action onTalkComplete = () => {
			// 指表示＆ステージボタン出す
			TalkUiActive (true, -1);
			GenerateFingerIcon ();
			m_evidenceMapUI.transform.localPosition = UI_BUTTON_EVIDENCE_TUTORIAL_POS;
			m_evidenceMapUI.layer = LAYER_DIALOG;
			if (EL_Singleton<FaderManager>.IsValid ()) {
				EL_Singleton<FaderManager>.I.FadeOut_MaskingMenu ();
			}
		};
		GenerateTalkStoryManager (onTalkComplete);
	}

	protected override void OnMapEventExecAction () {
	}

	private void GenerateFingerIcon()
	{
		// Returns early if a finger already exists, so repeated calls create only one.
		if (m_fingerIcon != null) {
			return;
		}
		m_fingerIcon = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Tutorial/Finger"));

		Transform m_fingerTransform = m_fingerIcon.transform;
		m_fingerTransform.parent = m_evidenceMapUI.transform;
		m_fingerTransform.localPosition = new Vector3 (0, 0, -10);
		m_fingerTransform.localScale = Vector3.one;
		m_fingerTransform.localRotation = Quaternion.identity;

		m_fingerIcon.layer = LAYER_DIALOG;
		// Only direct children are moved to the dialog layer; deeper descendants keep their prefab
		// layers.
		foreach(Transform t in m_fingerIcon.transform){
			t.gameObject.layer = LAYER_DIALOG;
		}
	}

	private void DestroyFingerIcon()
	{
		if (m_fingerIcon != null) {
			GameObject.Destroy (m_fingerIcon);
			m_fingerIcon = null;
		}
	}

	/// <summary>
	/// チュートリアル終了.
	/// </summary>
	public void OnEndTutorial()
	{
		TalkUiActive (true);
		ChangeState ();
	}

	/// <summary>
	/// Also hides or shows the evidence button so it follows the rest of the area UI.
	/// </summary>
	override public void TalkUiActive(bool active, int stageIndex = -1, bool memoriFlag = false)
	{
		base.TalkUiActive (active, stageIndex, memoriFlag);

		if (m_evidenceMapUI != null) {
			m_evidenceMapUI.SetActive (active);
		}
	}

	private void GenerateTalkStoryManager(Action _onTalkComplete) {
		// Without evidence UI data the talk is skipped and the completion callback runs directly.
		if (KonyEviUIData == null) {
			_onTalkComplete ();
			return;
		}

		SetTutorialState (TUTORIAL_STATE.OPEN_UI);
		KonyTutorialTalkData talkData = KonyEviUIData.talkData;
		// State OPEN_UI is 0, so talkDataList[0] is shown; an empty or missing list skips straight
		// to completion.
		int index = (int)TutorialState;
		if (talkData != null && 0 <= index && index < talkData.talkDataList.Count) {
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
			Transform t = obj.transform;
			t.parent = this.transform;
			t.localPosition = new Vector3(0, 0, -100);

			KonyTutorialTalkData.TalkData tmpTalkData = talkData.talkDataList[index];

			// The area UI is hidden while the talk plays and shown again by the completion
			// callback.
			TalkUiActive (false);

			TalkStoryManager.CreateAndOpen(
				this.gameObject,
				() => { 
					_onTalkComplete();
				},
				tmpTalkData.TalkImg, 
				tmpTalkData.TalkSound, 
				tmpTalkData.TalkSE, 
				tmpTalkData.TalkText);
		} else {
			_onTalkComplete();
		}

	}
}
