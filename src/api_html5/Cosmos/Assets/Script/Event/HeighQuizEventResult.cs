/*
 * Runs the result screen of a high-score quiz event in Unity, with each loading step started from
 * the previous step's callback. SetupInfo first loads the reward card images, then the event icon
 * and grade textures, then the optional asset bundles. When both bundles load, an opening
 * animation with tournament UI plays before the result panel; otherwise a fallback background
 * (m_bg) fades in and prepareShowPanel is called directly. The panel then runs a chain of iTween
 * steps: the clear turn slides in, the rank spins in, reward cards animate, and an optional
 * message dialog sets isAllowExit. currentState records the running step so the skip button can
 * jump its tween to the end, and OnDestroy releases textures, the instantiated prefab and bundle
 * holders.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HeighQuizEventResult : MonoBehaviour {

	private const string EVENTPORTAL_TOURNAMENT = "Prefabs/Event/HightQuiz/UI/EventPortalTournament";
	private const string REWARD_CARD = "Prefabs/Result/RewardCard";
	private const string ICON_ROOT = "IconRoot";
	private const string BACKGROUND = "Background";
	private const string SCHOOL_NAME = "SchoolNameRoot";
	private const string TROPHY = "HSQ_Trophy";
	private const string PREFIX_LOC = "LOC_";

	/// <summary>
	/// Cap for the displayed clear turn count; a clearTurn of 1200 is shown as "999".
	/// </summary>
	private const int MAX_TURN = 999;

	[SerializeField]
	private GameObject m_bg;
	[SerializeField]
	private GameObject m_root;
	[SerializeField]
	private Renderer m_battleRank;
	[SerializeField]
	private Renderer m_mahoujin;
	
	[SerializeField]
	private Renderer m_eventIconRenderer;

	[SerializeField]
	private GameObject m_rewardCardRoot;

	[SerializeField]
	private GameObject m_clearTurnParent;
	[SerializeField]
	private GameObject m_clearTurn;
	[SerializeField]
	private exSpriteFont m_clearTurnFont;
	[SerializeField]
	private exSprite m_windowBottom;

	[SerializeField]
	private GameObject m_buttomOK;
	[SerializeField]
	private GameObject m_buttomRetry;

	[SerializeField]
	private GameObject m_animationRoot;	

	/// <summary>
	/// Bundles loaded by DownOpeningAssetBundle, keyed by their "epc_"-prefixed names;
	/// SetBackGround and onBundleDownloadFinished look resources up here, and OnDestroy disposes
	/// each holder.
	/// </summary>
	private Dictionary<string, ResourceHolder> m_OpeningEffectDict = null;

	/// <summary>
	/// Each step of the result chain sets this before starting its tween, and OnSkipPressed
	/// switches on it.
	/// </summary>
	private STATE currentState;

	private Texture2D[] m_rewardTexList;
	private Texture2D[] m_uiTexList;

	private ResultManager m_manager;	
	private ActScoreQuestData m_actScoreQuestData;
	private RewardCard[] m_rewardCardArray;

	/// <summary>
	/// Set by CheckDialog, either at once or when the message dialog closes; OK and Retry ignore
	/// presses until then.
	/// </summary>
	private bool isAllowExit;

	/// <summary>
	/// Becomes true only in onShownResultPanel, so skip presses before that, including during the
	/// opening animation and panel scale-in, do nothing.
	/// </summary>
	private bool m_allowSkip;

	private Animation m_animation;
	

	private GameObject m_animationObj;
	private GameObject m_tournamentObj;
	/// <summary>
	/// Instance of the icon bundle's resource; its Background, IconRoot, SchoolNameRoot and
	/// HSQ_Trophy children are read from it.
	/// </summary>
	private GameObject m_codeInstantiatedPrefab;

	/// <summary>
	/// Set in onBundleDownloadFinished to the event's clip state, paused on its first frame.
	/// </summary>
	[NonSerialized]
	private AnimationState m_currentAnimationState;

	/// <summary>
	/// Resumes the paused clip and waits until normalizedTime is 0 again, which happens when a clip
	/// that stops at its end rewinds; starting at time 0.001 rather than 0 keeps this loop from
	/// ending at once. Without an animation it only waits the 1 second before prepareShowPanel.
	/// </summary>
	IEnumerator PlayStartAnimation () {
		if((m_animation != null) && (m_currentAnimationState != null)) {
			// NOTE: the initial state was created with time = 0.001f and speed = 0f
			m_currentAnimationState.speed = 1f;
			m_animation.Play(m_currentAnimationState.name);
			while(m_currentAnimationState.normalizedTime != 0) {
				yield return 0;
			}
		}
		yield return new WaitForSeconds(1);
		prepareShowPanel();
	}
	
	#region Set Data
	/// <summary>
	/// Reparents targetObj and sets its local position to (0, 0, zOrder) with unit scale; callers
	/// pass -1, -2 and -20 to stack tournament UI, animation and icons at different depths.
	/// </summary>
	private void AddChild(GameObject targetObj, float zOrder, GameObject parentObj)
	{
		Transform traBase = targetObj.transform;
		traBase.parent = parentObj.transform;
		traBase.localPosition = new Vector3(0.0f, 0.0f, zOrder);
		traBase.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Entry point that starts the loading chain; the retry button is greyed unless retryStatus is
	/// 1, there is no stage-clear talk text, the retry data allows another try, and the game is not
	/// coop 2P.
	/// </summary>
	public void SetupInfo(ResultManager manager)
	{
		m_manager = manager;
		m_actScoreQuestData = GameManager.GetInstance().GetActScoreQuestData();
		
		m_rewardCardRoot.SetActive(true);
		
		QuestRetryData retryData = GameManager.GetInstance().GetCurrentQuestRetryData();
		bool isRetryButtonEnabled = false;
		if(retryData != null) {
			isRetryButtonEnabled = (retryData.canAgain && retryData.CanAgainLimitType(8, -1));
		}
		
		if(GameManager.GetInstance().IsCoop2P() == true)
		{
			isRetryButtonEnabled = false;
		}
		
		 if((PlayersStatus.GetInstance().retryStatus != 1)
			|| !String.IsNullOrEmpty(GameManager.GetInstance().GetStageClearTalkText())
			|| !isRetryButtonEnabled)
		{
			EX2D_Button button = m_buttomRetry.GetComponent<EX2D_Button>();
			
			if(button != null)
			{
				Utils.SetButtonEnableWithGrayScale(button);
			}
		}
		
		
		// Only items with a smallImg are requested, so the returned textures line up with those
		// items alone: for items with images [a, none, b], item 0 gets rewardTex[0], item 1 gets
		// null, and item 2 gets rewardTex[1].
		List<ActScoreQuestItemData> itemDataList = m_actScoreQuestData.itemDataList;
		List<string> requestImageList = new List<string> ();
		if (itemDataList.Count > 0) {
			foreach(ActScoreQuestItemData item in itemDataList) {
				if (!String.IsNullOrEmpty (item.cardData.smallImg))
					requestImageList.Add (Cards.GetImagePath (item.cardData.smallImg));
			}
		}
		
		// With no images the request is skipped; when the request fails, the lambda returns
		// without calling OnCompleteRequestItemImage, so the rest of the setup does not run.
		if (requestImageList != null && requestImageList.Count > 0) {
			NetworkRequestManager.GetInstance ().requestImagesByPath (requestImageList, (int result1, Texture2D[] rewardTex) => {
				if(result1 < 0) {
					return;
				}

				UnityEngine.Object rewardCardPrefab = Resources.Load(REWARD_CARD);
				
				// +: 右    -:　左
				Vector3 rewardCardPosition = new Vector3(-50f, 0f, -10f);
				m_rewardCardArray = new RewardCard[itemDataList.Count];
				int texIndex = 0;
				for (int i = 0; i < itemDataList.Count; i++) {
					CardData cardData = itemDataList [i].cardData;
					// A null card ends the loop, and the remaining array slots stay null.
					if (cardData == null) {
						//													中断
						break;
					}
					rewardCardPosition.x += 85;
					if( i == 5 )
					{
						rewardCardPosition.x = 35;
						rewardCardPosition.y -= 65;
					}
					m_rewardCardArray [i] = ((GameObject)Instantiate (rewardCardPrefab)).GetComponent<RewardCard> ();
					m_rewardCardArray [i].IsTreasure = false;
					cardData.smallTexture = String.IsNullOrEmpty (cardData.smallImg) ? null : rewardTex [texIndex++];
					m_rewardCardArray [i].SetCardData (cardData);
					m_rewardCardArray [i].transform.parent = m_rewardCardRoot.transform;
					m_rewardCardArray [i].transform.localPosition = rewardCardPosition;
					m_rewardCardArray [i].transform.localScale = Vector3.one;
					
					// Kept so that OnDestroy can release these textures.
					m_rewardTexList = rewardTex;
				}
				
				OnCompleteRequestItemImage();
			},	0,	false);
		}
		else
		{			
			OnCompleteRequestItemImage();
		}
	}
	
	private void OnCompleteRequestItemImage()
	{
		// The request order fixes the result order: texList[0] is the top icon and texList[1] is
		// the clear-grade image.
		List<string> requestUrls = new List<string>{m_actScoreQuestData.topIconImg, m_actScoreQuestData.clearTurnGrade};
		NetworkRequestManager.GetInstance ().requestImagesByPath (requestUrls, (int result, Texture2D[] texList) => {
			if(result < 0) {
				// A network error shows an OK dialog, and closing it switches to the FATAL scene.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (int _result) => {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				},	0);
				return;
			}
			
			if(texList.Length > 0) {
				
				m_eventIconRenderer.material.mainTexture = m_actScoreQuestData.topIconTexture = texList[0];
				m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
				// Sizes the icon renderer from the texture at 100 pixels per unit; a 256x128
				// texture gives a scale of 2.56 x 1.28.
				float xScale = m_actScoreQuestData.topIconTexture.width / 100.0f;
				float yScale = m_actScoreQuestData.topIconTexture.height / 100.0f;
				m_eventIconRenderer.transform.localScale = new Vector3(xScale, yScale,1);
				
				m_battleRank.material.mainTexture = m_actScoreQuestData.clearGradeTexture = texList[1];
				m_battleRank.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
				
				m_uiTexList = texList;
			}
			
			// m_bg is hidden here, and the later steps reactivate it whenever they fall back to
			// the plain background.
			m_bg.SetActive(false);
			DownOpeningAssetBundle();
		},	0,	false);
	}
	
	/// <summary>
	/// Branches on how many bundles loaded: more than 1 means both the icon and animation bundles,
	/// so the full opening runs. Exactly 1 sets only the background and then shows the panel. Zero
	/// or null falls back to m_bg. All bundle names get the "epc_" prefix.
	/// </summary>
	private void DownOpeningAssetBundle()
	{
		if(!m_actScoreQuestData.isHighQuizBundleValidateData()) {
			m_bg.SetActive(true);
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
			return;
		}

		List<LoadCommand> bundleList = new List<LoadCommand>();
		if(!String.IsNullOrEmpty(m_actScoreQuestData.iconAssetBundleName)) {
			string iconBundleName = "epc_" + m_actScoreQuestData.iconAssetBundleName;
			bundleList.Add (new LoadCommand(iconBundleName, m_actScoreQuestData.iconAssetBundleVer));
		}
		
		if (m_actScoreQuestData.isHaveAnimationBundle())
		{
			string bundleName = "epc_" + m_actScoreQuestData.assetBundleName;
			bundleList.Add (new LoadCommand(bundleName, m_actScoreQuestData.assetBundleVer));
		}
		
		EL_Singleton<ResourceManager>.GetInstance().Load(bundleList, (Dictionary<String, ResourceHolder> loadedResourceList) => {
			if(loadedResourceList != null) {
				m_OpeningEffectDict = loadedResourceList;
				m_bg.SetActive(false);
				if(loadedResourceList.Count> 1) {
					onBundleDownloadFinished();
				}else if(loadedResourceList.Count > 0) {
					SetBackGround();
					// SetBackGround's null-holder path already activated m_bg and started a fade,
					// so this check keeps a second fade from starting.
					if(!m_bg.activeSelf) {
						EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
					}
				}else if(loadedResourceList.Count == 0) {
					m_bg.SetActive(true);
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
				}
			} else {
				m_bg.SetActive(true);
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
			}
		});
	}
	
	/// <summary>
	/// Instantiates the icon bundle resource and moves its Background child under this object at
	/// scale 1.2 (z scale 0). If the key is missing, m_codeInstantiatedPrefab stays null and
	/// nothing is added; a null holder triggers the fallback.
	/// </summary>
	private void SetBackGround() {
		ResourceHolder iconBundleHolder;
		bool isIconBundle = m_OpeningEffectDict.TryGetValue("epc_" + m_actScoreQuestData.iconAssetBundleName, out iconBundleHolder);
		if(isIconBundle) {
			if(iconBundleHolder == null)
			{
				m_bg.SetActive(true);
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
				return;
			}
			
			m_codeInstantiatedPrefab = (GameObject)Instantiate(iconBundleHolder.Resource);
		}
		
		if(m_codeInstantiatedPrefab != null)
		{
			GameObject bg = m_codeInstantiatedPrefab.transform.FindChild(BACKGROUND).gameObject;
			AddChild(bg, 0, this.gameObject);
			bg.transform.localScale = new Vector3(1.2f,1.2f,0);
		}
	}
	#endregion
	
	#region Method
	/// <summary>
	/// Returns early if SetBackGround fell back. Otherwise it builds the tournament UI under
	/// m_animationRoot, instantiates the animation with an audio controller, and hands school names
	/// and the trophy from the icon prefab to the tournament controller.
	/// </summary>
	private void onBundleDownloadFinished() {
		SetBackGround();
		if(m_bg.activeSelf) {
			return;
		}
		m_tournamentObj = (GameObject)Instantiate(Resources.Load(EVENTPORTAL_TOURNAMENT));
		AddChild(m_tournamentObj, -1, m_animationRoot);
		ResourceHolder animationBundleHolder;
		bool isAnimationBundle = m_OpeningEffectDict.TryGetValue("epc_" + m_actScoreQuestData.assetBundleName, out animationBundleHolder);
		if(isAnimationBundle)
		{
			if(animationBundleHolder == null)
			{
				m_bg.SetActive(true);
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(prepareShowPanel);
				return;
			}
			
			m_animationObj = (GameObject)Instantiate(animationBundleHolder.Resource);
			m_animationObj.AddComponent<VoteResultEffAudioCtrl>();
			AddChild(m_animationObj, -2, m_animationRoot);
		}
		
		EventPortalTonamentUIController eventTorna = m_tournamentObj.GetComponent<EventPortalTonamentUIController>();
		eventTorna.TurnOffButton();
		
		GameObject parentSchool = m_codeInstantiatedPrefab.transform.FindChild(ICON_ROOT).gameObject;
		var schoolNameList = new List<GameObject> ();
		foreach (Transform child in parentSchool.transform) {
			schoolNameList.Add (child.gameObject);
		}
		
		GameObject nameBase = m_codeInstantiatedPrefab.transform.FindChild(SCHOOL_NAME).gameObject;
		var playerNameList = new List<GameObject> ();
		foreach (Transform child in nameBase.transform) {
			playerNameList.Add (child.gameObject);
		}
		
		eventTorna.SetSchoolNameByList(playerNameList);
		
		GameObject trophyObj = m_codeInstantiatedPrefab.transform.FindChild(TROPHY).gameObject;
		eventTorna.SetTrophyObjObj(trophyObj);
		
		for(int i =0;i < schoolNameList.Count;i++)
		{
			//BoneIconの方
			string loc = PREFIX_LOC + (i + 1).ToString("00");
			Transform traLoc = m_animationObj.transform.FindChild(loc);
			if (traLoc != null)
				AddChild(schoolNameList[i], -20, traLoc.gameObject);
		}
		
		m_animation = m_animationObj.GetComponent<Animation>();
		if(m_animation != null) {
			m_currentAnimationState = m_animation[m_actScoreQuestData.animationName];
			if(m_currentAnimationState != null) {
				// Shows the first frame paused (speed 0) during the fade-in; PlayStartAnimation
				// later sets speed to 1 and relies on this non-zero start time.
				m_currentAnimationState.time = 0.001f;
				m_currentAnimationState.speed = 0;
				m_animation.Play(m_currentAnimationState.name);
			}
		}
		
		// Once the fade-in completes, RunAnimation starts PlayStartAnimation as a coroutine.
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(RunAnimation);
	}
	
	private void RunAnimation() {
		StartCoroutine(PlayStartAnimation());
	}
	
	#endregion

	#region Unity System Method
	
	/// <summary>
	/// Reached from every path, whether fallback or after the opening animation. It clamps and
	/// writes the clear turn, then places the turn parent off to the side at x 500 and the rank and
	/// turn at scale 3, ready to slide and shrink in. Finally it flattens the animation root to y 0
	/// over 0.4 s.
	/// </summary>
	private void prepareShowPanel() {
		currentState = STATE.PREPARE;
		int actualClearTurn = (m_actScoreQuestData.clearTurn <= MAX_TURN) ? m_actScoreQuestData.clearTurn : MAX_TURN;
		m_clearTurnFont.text = actualClearTurn.ToString ();
		m_clearTurnFont.Commit ();
		
		m_clearTurnParent.transform.localPosition = new Vector3(500,0,0);
		m_battleRank.transform.localScale = new Vector3(3f, 3f, 1f);
		this.m_clearTurn.transform.localScale = new Vector3(3f, 3f, 1f);

		// iTween calls the oncomplete method by name on oncompletetarget, so these strings must
		// match method names in this class.
		iTween.ScaleTo(m_animationRoot, iTween.Hash("y",0f, "time", 0.4f, "oncomplete", "onFinishedAnimationRootScaleTo", "oncompletetarget", this.gameObject)); 
	}

	
	private void onFinishedAnimationRootScaleTo()
	{
		m_animationRoot.SetActive(false);
		showResultPanel();
	}
	
	private void showResultPanel() {
		currentState = STATE.START;
		// Grows the result panel root to full height over 0.4 s.
		iTween.ScaleTo(m_root, iTween.Hash("y",1f, "time", 0.4f, "oncomplete", "onShownResultPanel", "oncompletetarget", this.gameObject)); 
	}
	
	private void onShownResultPanel()
	{
		m_allowSkip = true;
		currentState = STATE.MOVE_CLEAR_TURN;
		// Slides the turn parent from x 500 to 0 after a 0.2 s delay.
		iTween.MoveTo(m_clearTurnParent, iTween.Hash("x", 0f, "time", 0.5f , "delay", 0.2, "oncomplete", "onMovedTurnRoot", "oncompletetarget", this.gameObject));
		
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}
	
	/// <summary>
	/// Skip handler: it stops the tween, snaps the object to its end state, and calls the same
	/// completion method so the chain continues; FinishClearTurnScale and FinishRankScale follow
	/// the same pattern.
	/// </summary>
	private void FinishMoveTurnRoot()
	{
		iTween.Stop(m_clearTurnParent);
		m_clearTurnParent.transform.localPosition = Vector3.zero;
		
		onMovedTurnRoot();
	}

	private void onMovedTurnRoot()
	{
		currentState = STATE.DISPLAY_CLEAR_TURN;
		this.m_clearTurn.SetActive (true);
		// Shrinks the clear turn from scale 3 to 1.1.
		iTween.ScaleTo(m_clearTurn.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f),  "easetype", iTween.EaseType.easeInQuint, "time", 0.3f, "oncomplete", "onFinishedTurnScaleTo", "oncompletetarget", this.gameObject)); 
	}
	
	private void FinishClearTurnScale()
	{
		iTween.Stop(m_clearTurn);
		
		// On skip the scale snaps to 1, not 1.1, and rotation is reset.
		this.m_clearTurn.transform.localScale = Vector3.one;
		this.m_clearTurn.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		onFinishedTurnScaleTo();
	}
	
	private void onFinishedTurnScaleTo()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		currentState = STATE.DISPLAY_RANK;
		m_battleRank.gameObject.SetActive (true);
		RunScaleAnimation(m_battleRank.gameObject, "onFinishedRankScaleTo");		
	}
	
	private void FinishRankScale()
	{
		iTween.Stop(m_battleRank.gameObject);
		
		this.m_battleRank.gameObject.transform.localScale = Vector3.one;
		this.m_battleRank.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		onFinishedRankScaleTo();
	}
	
	/// <summary>
	/// Scales the target to 1 while adding two full turns (720 degrees) over the same 0.7 s; only
	/// the rotation tween carries the callback, so the chain continues when both tweens end.
	/// </summary>
	private void RunScaleAnimation(GameObject target, string callback)
	{
		iTween.ScaleTo(target, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easetype", iTween.EaseType.easeInQuint, "time", 0.7f));
		iTween.RotateAdd(target, iTween.Hash("z", 720.0f, "time", 0.7f , "easetype", iTween.EaseType.easeOutQuint, "oncomplete", callback, "oncompletetarget", this.gameObject)); // 0.7秒化
	}
	
	private void onFinishedRankScaleTo()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		currentState = STATE.SHOW_REWARD_CARD;
		
		StartShowRewordCard();
	}
	
	private void StartShowRewordCard()
	{
		if(m_rewardCardArray != null)
		{
			for(int i = 0; i < m_rewardCardArray.Length; i++)
			{
				// Staggers the cards by 0.2 s each; the sixth card (i = 5) starts after 1.0 s.
				m_rewardCardArray[i].SetAnim((float)(i * 0.2));
			}
		}
		
		// The dialog check runs as soon as the card animations are started, not when they finish.
		CheckDialog();
	}
	
	private void FinishShowRewordCard()
	{
		if(m_rewardCardArray != null)
		{
			for(int i = 0; i < m_rewardCardArray.Length; i++)
			{
				m_rewardCardArray[i].SetFix();
			}
		}
		CheckDialog();
	}
	
	/// <summary>
	/// When resultMessage is set, it instantiates the dialog prefab, configures an auto-destroying
	/// OK dialog, and allows exit once the dialog closes; with no message, exit is allowed at once.
	/// </summary>
	void CheckDialog() {
		currentState = STATE.SHOW_RESULT_DIALOG;
		
		if(!string.IsNullOrEmpty(m_actScoreQuestData.resultMessage))
		{
			UnityEngine.Object originalPrefab = Resources.Load("Prefabs/System/Dialog");
			Instantiate(originalPrefab);
			
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, m_actScoreQuestData.resultMessage);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				isAllowExit = true;
			});
			
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		}
		else
		{
			isAllowExit = true;
		}
	}
	
	/// <summary>
	/// Passes control back to the result manager, but only after isAllowExit is set.
	/// </summary>
	private void OnOKPressed(EX2D_Button button)
	{
		if(!isAllowExit)
		{
			return;
		}
		
		if(m_manager != null)
		{
			m_manager.shownScoreDialog();
		}
	}

	private void OnRetryButtonPressed(EX2D_Button button)
	{
		if(!isAllowExit)
		{
			return;
		}
		GameObject retryDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
		RetryDialog component = retryDialog.GetComponent<RetryDialog>();
		retryDialog.transform.parent = this.gameObject.transform;
		// Places the retry dialog under this object at z -200, in front of the result panel.
		retryDialog.transform.localPosition = new Vector3(0f, 0f, -200f);
		component.Request();
	}

	private void OnSkipPressed(EX2D_Button button)
	{
		if(!m_allowSkip)
		{
			return;
		}
		
		// States not listed here, such as PREPARE, START and SHOW_RESULT_DIALOG, leave a skip
		// press with no effect.
		switch(currentState)
		{
		case STATE.MOVE_CLEAR_TURN:
			FinishMoveTurnRoot();
			break;
		case STATE.DISPLAY_CLEAR_TURN:
			FinishClearTurnScale();
			break;
		case STATE.DISPLAY_RANK:
			FinishRankScale();
			break;
		case STATE.SHOW_REWARD_CARD:
			FinishShowRewordCard();
			break;
		}
	}
	#endregion
	
	#region Dispose
	/// <summary>
	/// Releases the downloaded textures, the instantiated icon prefab and every loaded bundle
	/// holder.
	/// </summary>
	void OnDestroy()
	{
		Utils.DestroyTexture(ref m_rewardTexList);
		Utils.DestroyTexture(ref m_uiTexList);

		if(m_codeInstantiatedPrefab != null) {
			Destroy(m_codeInstantiatedPrefab);
			m_codeInstantiatedPrefab = null;
		}
		
		if(m_OpeningEffectDict != null) {
			foreach(ResourceHolder resourceHolder in m_OpeningEffectDict.Values) {
				if(resourceHolder != null) {
					resourceHolder.Dispose();
				}
			}
			m_OpeningEffectDict.Clear();
			m_OpeningEffectDict = null;
		}
	}
	#endregion

	#region State
	/// <summary>
	/// The steps of the result sequence, listed in the order the chain sets them.
	/// </summary>
	private enum STATE
	{
		INIT,
		PREPARE,
		START,
		ANIMATIION,
		MOVE_CLEAR_TURN,
		DISPLAY_CLEAR_TURN,
		DISPLAY_RANK,
		SHOW_REWARD_CARD,
		SHOW_RESULT_DIALOG,
	}
	#endregion
}
