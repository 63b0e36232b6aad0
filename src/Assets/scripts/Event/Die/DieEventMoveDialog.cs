/*
 * Shows a dialog for picking the team to move to. Setup puts the first boss team ahead of the
 * other teams, downloads an emblem and a portrait for each team, then builds one row per team and
 * animates everything in with iTween. m_state gates the back, rule and move handlers, most of
 * which act only in MAIN. Confirming a team starts a coroutine that asks the server for the move,
 * may play an effect bundle and a confirm dialog, closes the window and changes scene. Back (when
 * allowed) closes the window, may fade, reports BACK and destroys the dialog; OnDestroy frees
 * textures and effect resources.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DieEventMoveDialog : MonoBehaviour
{
	/// <summary>
	/// Update does no per-state work; the state only decides which handlers accept input.
	/// </summary>
	public enum State
	{
		NONE,
		WAIT_DOWNLOAD,
		END_DOWNLOAD,
		IN,
		MAIN,
		TEAM_EFFECT_ACT,
		OUT,
		END,
	}

	public enum EndResult
	{
		MOVE,
		BACK,
	}

	/// <summary>
	/// Destroy releases all three textures by ref through Utils.DestroyTexture.
	/// </summary>
	private class TeamTexture
	{
		public Texture2D emblem;
		public Texture2D portrate;
		public Texture2D landscape;

		public TeamTexture () { }

		public void Destroy ()
		{
			Utils.DestroyTexture (ref emblem);
			Utils.DestroyTexture (ref portrate);
            Utils.DestroyTexture (ref landscape);
		}
	}

	#region Inspector properties
	[SerializeField] private GameObject m_moveRoot = null;
	[SerializeField] private GameObject m_listRoot = null;
	[SerializeField] private GameObject m_confirmRoot = null;
	[SerializeField] private EX2D_Button m_closeButton = null;
	[SerializeField] private exSpriteBorder m_buttomLeftBorder = null;
	[SerializeField] private exSpriteBorder m_buttomRightBorder = null;
	#endregion

	#region Private properties

	private State m_state { get; set; }
	private bool m_withFade { get; set; }
	private int m_myTeamId { get; set; }
	/// <summary>
	/// Keyed by team id. _DownloadImages fills it with Add, which throws on a duplicate id, and
	/// _CreateMoveItem reads it by indexer.
	/// </summary>
	private Dictionary<int, TeamTexture> m_teamTextureDict = new Dictionary<int, TeamTexture>();
	/// <summary>
	/// The boss team, if any, comes first, followed by the non-boss teams in input order.
	/// </summary>
	private List<DieEventTeamData> m_teamList { get; set; }
	/// <summary>
	/// Holds every EX2D_Button under this object, inactive ones included, so _SetButtonEnable can
	/// toggle them together.
	/// </summary>
	private List<EX2D_Button> m_buttonList = new List<EX2D_Button>();
	private List<DieEventMoveItem> m_itemCtrlList = new List<DieEventMoveItem>();
    private Action<EndResult> m_onEnd { get; set; }

    private ResourceHolder m_effectResHolder;
    private GameObject m_effectObj;

	/// <summary>
	/// Set when the list holds a boss; it selects the taller border layout.
	/// </summary>
	private bool isActiveBoss;
	private GameObject m_bossMoveItem;

	/// <summary>
	/// Set when userState is 3; it selects the boss appearance animation and is cleared in
	/// AppearanceBoss.
	/// </summary>
	private bool isAnim;
	/// <summary>
	/// Holds only the non-boss rows, in list order; the slide and move-down tweens animate these.
	/// </summary>
	private List<GameObject> m_teamMoveItemList = new List<GameObject>();
	
	/// <summary>
	/// ルール説明のURL(表示タイプ2のとき使用)
	/// </summary>
    private string m_ruleUrl2;
    /// <summary>
    /// True only when userState is 2; it allows back and skips the move effect.
    /// </summary>
    private bool m_canClose;

	#endregion

	#region Public method
	// ================================================================
	// Public method
	// ================================================================

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="teamList">チームデータリスト</param>
	/// <param name="isUseFade">フェードを利用するか</param>
	/// <param name="userState">閉じれるかどうか。 2="運命の分岐点"「章一覧」、3="運命の分岐点"「本部に戻る」</param>
	/// <param name="myTeamID">自チーム番号</param>
	/// <param name="ruleUrl2">ルールURL</param>
	/// <param name="onEnd">終了時コールバック</param>
	public void Setup( List<DieEventTeamData> teamList, bool isUseFade, int userState, int myTeamID, string ruleUrl2, Action<EndResult> onEnd )
	{
#region SetupState
		// A null list ends at once with BACK, before any state, fade or layout change.
		if (teamList == null) {
			if (onEnd != null) {
				onEnd (EndResult.BACK);
			}
			return;
		}
		bool isHide = false;

		//ボスがいるかどうか
		m_teamList = new List<DieEventTeamData>();
		// Only the first boss is taken before the loop breaks, and non-boss teams are appended
		// after it. For example, [A, Boss, C] becomes [Boss, A, C].
		foreach(var data in teamList){
			if(data.isBoss){
				isActiveBoss = true;
				m_teamList.Add(data);
				break;
			}
		}
		
		foreach(var data in teamList){
			if(!data.isBoss){
				m_teamList.Add(data);
			}
		}
		
		m_myTeamId = myTeamID;
		m_withFade = isUseFade;
		m_ruleUrl2 = ruleUrl2;
		m_onEnd = onEnd;

		// This fade-out is paired with FadeIn_MaskingMenu in _EndRoutine.
		if (m_withFade) {
			EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu (null);
		}
	
		if (m_moveRoot != null) {
			// The root is collapsed vertically here so it can be scaled back in once the images
			// arrive.
			m_moveRoot.transform.localScale = new Vector3 (1f, 0f, 1f);
		}
		
		//閉じれる状態かどうか
		switch(userState){
		case 2:
			isHide = true;
			break;
			
		case 3:
			isAnim = true;
			break;
		}
		// When the dialog cannot be closed, the close button is shifted 10000 units left so it
		// lies outside the view.
		if (m_closeButton != null && !isHide) {
			m_closeButton.gameObject.transform.localPosition -= new Vector3 (10000f, 0f, 0f);
		}
		m_canClose = isHide;
		
		EX2D_Button[] buttons = this.gameObject.GetComponentsInChildren<EX2D_Button> (true);
		if (buttons != null) {
			m_buttonList.AddRange(buttons);
		}

		// The boss row needs extra room, so both bottom borders are 500 high at y -99.4 instead of
		// 370 high at y -34.
		if (isActiveBoss) {
			m_buttomLeftBorder.height = 500f;
			m_buttomLeftBorder.transform.localPosition = new Vector3 (-170f, -99.4f, 0f);
			m_buttomRightBorder.height = 500f;
			m_buttomRightBorder.transform.localPosition = new Vector3 (170f, -99.4f, 0f);
		} else {
			m_buttomLeftBorder.height = 370f;
			m_buttomLeftBorder.transform.localPosition = new Vector3 (-170f, -34f, 0f);
			m_buttomRightBorder.height = 370f;
			m_buttomRightBorder.transform.localPosition = new Vector3 (170f, -34f, 0f);
		}
#endregion

		// After all textures load, this builds the rows and scales the root's y from 0 to 1 over
		// 0.25s. OnCompleteMoveRoot continues the animation from there. Without a root, input
		// opens directly in MAIN.
		_DownloadImages(m_teamList, delegate {
			_CreateMoveItem(m_myTeamId);

			if (m_moveRoot != null) {
				m_moveRoot.transform.localScale = new Vector3 (1f, 0f, 1f);
				iTween.ScaleTo (m_moveRoot, iTween.Hash (
					"y", 1f,
					"islocal", true,
					"time", 0.25f,
					"easetype", iTween.EaseType.easeOutQuad,
					"oncomplete", "OnCompleteMoveRoot",
					"oncompletetarget", this.gameObject
                    ));
                _SetState(State.IN);
			} else {
                _SetState(State.MAIN);
			}
		});
		// Set after the download starts; the completion callback later moves the state on to IN or
		// MAIN.
		_SetState(State.WAIT_DOWNLOAD);
	}
	#endregion

	#region Private method
	// ================================================================
	// Private method
	// ================================================================

	// ----------------------------------------------------------------
	// Unity functions
	// ----------------------------------------------------------------
	private void Update()
	{
		switch (m_state) {
		case State.NONE:
			break;

		case State.WAIT_DOWNLOAD:
			break;

		case State.IN:
			break;

		case State.MAIN:
			break;

		case State.OUT:
			break;

		case State.END:
			break;
		}
	}

	/// <summary>
	/// Runs on every destruction, including a scene change, so textures and effect objects are
	/// freed on each exit path.
	/// </summary>
	private void OnDestroy()
	{
		_ReleaseTeamTexture();

		_SafeReleaseEffectResource();
	}

	// ----------------------------------------------------------------
	// Event handler
	// ----------------------------------------------------------------
	
	private void OnPressedBack()
	{
        // Back needs both a closable dialog and the MAIN state.
        if(m_canClose == false){
            return;
        }
		if (m_state != State.MAIN) {
			return;
		}
		SoundManager sndMgr = EL_Singleton<SoundManager>.GetInstance ();
		sndMgr.PlaySE (SoundManager.SE.Cancel);
		_End (EndResult.BACK);
	}

	private void OnPressedRule()
	{
		if (m_state != State.MAIN) {
			return;
		}

		// The notification prefab is instantiated before the manager opens the rule page at HOST
		// plus m_ruleUrl2.
		GameObject prefab = Resources.Load ("Prefabs/System/Notification") as GameObject;
		GameObject.Instantiate (prefab);

		EL_Singleton<NotificationManager>.GetInstance ().Open (AbstractNetworkAction.HOST + m_ruleUrl2, GameString.GetString("PVN_EV_RULE"), true);
	}

	private void OnPressedMoveTeam(DieEventTeamData teamData)
	{
		if (m_confirmRoot == null) {
			return;
		}
		
		string message = string.Empty;
		// A team id of 1 or more means the player already belongs to a team, so the normal move
		// message is used; 0 or below gets the first-move text. Either way the target team's name
		// is formatted in.
		if( m_myTeamId >= 1 )
		{ // 通常の移動
			message = string.Format( GameString.GetString("DIE_EV_MOVE_DLG_NORMAL"), teamData.name );
		}
		else
		{ // 初回の移動
			message = string.Format( GameString.GetString("DIE_EV_MOVE_DLG_FIRST"), teamData.name );
		}

		// Result 1 is yes. TEAM_EFFECT_ACT then blocks back and rule while the move coroutine
		// runs.
		Utils.ShowYesNoDialog (message, delegate(int result) {
			if (result == 1) {
				_SetState (State.TEAM_EFFECT_ACT);
				StartCoroutine (_TeamMoveRoutine (teamData));
			}
		});
	}

	private void OnPressedTeamHead()
	{
	}

	private void _SetState(State s)
	{
		m_state = s;
	}

	// ----------------------------------------------------------------
	// バナー画像ダウンロード
	// ----------------------------------------------------------------
	
	private void _DownloadImages (List<DieEventTeamData> teamList, System.Action onEnd)
	{
		if (teamList == null) {
			if(onEnd != null) {onEnd();}
			return;
		}
		
		// Clearing earlier textures first keeps the dictionary Add calls from hitting existing
		// ids.
		_ReleaseTeamTexture ();

		// Two paths are added per team, emblem then portrait, so team idx maps to textures idx*2
		// and idx*2+1. For example, team 1 uses textures 2 and 3.
		List<string> paths = new List<string>();
		for(int idx=0; idx<teamList.Count; ++idx)
		{
			DieEventTeamData team = teamList[idx];
			paths.Add( DieEventUtils.GetEmblemImagePath(team.emblemImg) );
			paths.Add( DieEventUtils.GetLeaderImagePath(team.leaderPortraitImg) );
		}
	
		for (int idx=0; idx < paths.Count; ++idx) {
		}
		NetworkRequestManager.GetInstance ().requestImagesByPath (paths, delegate(int result, Texture2D[] textures) {
			// A negative result switches to the FATAL scene without calling onEnd.
			if (result < 0) {
				EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
				return;
			}
			for (int idx = 0; idx < teamList.Count; idx++) {
				int baseIdx = idx * 2;
				TeamTexture tex = new TeamTexture ();
				tex.emblem = textures [baseIdx];
				tex.portrate = textures [baseIdx + 1];
				m_teamTextureDict.Add (teamList [idx].id, tex);
			}
			if (onEnd != null) {
				onEnd ();
			}
		}, 0);
	}

	private void _ReleaseTeamTexture()
	{
		if (m_teamTextureDict == null || m_teamTextureDict.Count <= 0) {
			return;
		}

		foreach (var tex in m_teamTextureDict) {
			if(tex.Value != null){	
				tex.Value.Destroy ();	
			}
		}
		m_teamTextureDict.Clear ();

	}

	private void _CreateMoveItem(int myTeamID)
	{
		m_itemCtrlList.Clear ();

        // Rows are stacked downward from y 280. Each normal row first drops by 120. Without a boss
        // and without isAnim, rows land at 160, 40 and -80. With a boss first, the boss lands at
        // 160 and normal rows at 20 and -100.
        float itemHeight = 120;
        float itemMargin = 20;
        float baseY = 280;
		for (int idx = 0; idx < m_teamList.Count; idx++) {
			DieEventTeamData teamData = m_teamList[idx];

			GameObject moveItemObj;
			if(teamData.isBoss){
				// The boss row uses its own prefab.
				moveItemObj = (GameObject)Instantiate(Resources.Load ("Prefabs/Event/Die/DieEventMoveItem_H_Boss"));
				Transform tr = moveItemObj.transform;
				tr.parent = m_listRoot.transform;
				// Without isAnim the boss starts off to the right at x 1000 and slides in. With
				// isAnim it sits at x 0 with scale 0 until AppearanceBoss reveals it, and baseY
				// keeps the 120 so normal rows start 120 higher and are pushed down later.
				if(isAnim == false){
					baseY -= itemHeight;
					tr.localPosition = new Vector3(1000, baseY, 0);
                    baseY -= itemMargin;
				}else {
					tr.localPosition = new Vector3(0, baseY - itemHeight, 0);
					tr.localScale = new Vector3(0, 0, 1);
					baseY -= itemMargin;
				}

				m_bossMoveItem = moveItemObj;
			}else {
				moveItemObj = (GameObject)Instantiate(Resources.Load ("Prefabs/Event/Die/DieEventMoveItem_H"));
				Transform tr = moveItemObj.transform;
				tr.parent = m_listRoot.transform;
				baseY -= itemHeight;
				// Normal rows always start at x 1000 and slide to x 0 in OnCompleteMoveRoot.
				tr.localPosition = new Vector3 (1000, baseY, 0);

				m_teamMoveItemList.Add(moveItemObj);
			}

			DieEventMoveItem itemCtrl = moveItemObj.GetComponent<DieEventMoveItem> ();
			if (itemCtrl == null) {
				continue;
			}

			// Textures were keyed by the ids of this same list, so each team has an entry here.
			TeamTexture tex = m_teamTextureDict [teamData.id];
			if (tex == null) {
				continue;
			}

			itemCtrl.Initialize ();
            // A row is marked as the player's own when its id equals myTeamID, and a press is
            // routed to OnPressedMoveTeam.
            itemCtrl.Setup(teamData, tex.portrate, myTeamID == teamData.id, new System.Action<DieEventTeamData>(this.OnPressedMoveTeam));
        
			m_itemCtrlList.Add (itemCtrl);
		}
	}

    /// <summary>
    /// iTween calls this through its oncomplete message when the root finishes scaling in.
    /// </summary>
    private void OnCompleteMoveRoot()
    {
		// Normal path: the boss slides in and MoveBoss sets MAIN, and normal rows follow with
		// delays of (i+1)*0.1s so they trail the boss.
		if(isAnim == false){
			MoveBoss();
		
			for (int i = 0; i < m_teamMoveItemList.Count; i++) {
				iTween.MoveTo (m_teamMoveItemList [i],
	               iTween.Hash (
						"x", 0f,
		            	"islocal", true,
		                "time", 0.2f,
						"delay", (i+1)*0.1f,
		                "easetype", iTween.EaseType.easeOutQuad,
						"oncomplete", "PlayUIMoveSE",
						"oncompletetarget", this.gameObject
					)
	                );
			}
		}else {
			// Boss-animation path: rows slide with i*0.1s delays, then MoveDownItems pushes them
			// down after 0.5s. MAIN is only set later, in AppearanceBoss.
			for (int i = 0; i < m_teamMoveItemList.Count; i++) {
				iTween.MoveTo (m_teamMoveItemList [i],
	               iTween.Hash (
						"x", 0f,
		            	"islocal", true,
		                "time", 0.2f,
						"delay", i*0.1f,
		                "easetype", iTween.EaseType.easeOutQuad,
						"oncomplete", "PlayUIMoveSE",
						"oncompletetarget", this.gameObject
					)
	                );
			}
		
			MoveDownItems(0.5f);
		}

    }
	
	/// <summary>
	/// Used as the oncomplete of each slide tween, so the sound plays once per row.
	/// </summary>
	private void PlayUIMoveSE()
	{
		SoundManager sndMgr = EL_Singleton<SoundManager>.GetInstance ();
		sndMgr.PlaySE (SoundManager.SE.UI_Move);
	}

	/// <summary>
	/// 移動できるアイテムの移動
	/// </summary>
	private void MoveDownItems(float delay)
    {
		// Each row ends up 130 below its current y. For example, 140 becomes 10. The row index
		// goes to AppearanceBoss as the oncomplete parameter.
		float itemHeight = 130;
		for (int i = 0; i < m_teamMoveItemList.Count; i++) {
			float posY = m_teamMoveItemList[i].transform.localPosition.y;
			posY -= itemHeight;
			iTween.MoveTo (m_teamMoveItemList [i],
               iTween.Hash (
					"y", posY,
					"islocal", true,
					"time", 0.5f,
					"delay", delay,
					"easetype", iTween.EaseType.easeOutQuad,
					"oncompletetarget", this.gameObject,
					"oncomplete", "AppearanceBoss",
					"oncompleteparams", i
				)
                );
		}
    }

	/// <summary>
	/// MAIN is set here at the start of the slide, whether or not a boss row exists.
	/// </summary>
	private void MoveBoss()
	{
		if (m_bossMoveItem != null) {
			iTween.MoveTo (m_bossMoveItem,
	               iTween.Hash (
							"x", 0f,
			            	"islocal", true,
			                "time", 0.2f,
			                "easetype", iTween.EaseType.easeOutQuad,
							"oncomplete", "PlayUIMoveSE",
							"oncompletetarget", this.gameObject
						)
		                );
		}

        _SetState(State.MAIN);
	}

	private void AppearanceBoss(int i)
	{
		// Only the tween of the row with index 2 reveals the boss and plays its animation; calls
		// with other indexes do nothing.
		if (i == 2) {
			m_bossMoveItem.transform.localScale = new Vector3(1, 1, 1);
			DieEventMoveItem itemCtrl = m_bossMoveItem.GetComponent<DieEventMoveItem> ();
			itemCtrl.PlayAnimation ();
			isAnim = false;
            _SetState(State.MAIN);
		}
	}
	
	/// <summary>
	/// This toggles the dialog's buttons and each row's move button together.
	/// </summary>
	private void _SetButtonEnable(bool isEnable)
	{
		for (int idx=0; idx < m_buttonList.Count; ++idx) {
			m_buttonList[idx].ButtonEnable = isEnable;
		}
		
		for (int idx=0; idx < m_itemCtrlList.Count; ++idx) {
			m_itemCtrlList[idx].SetInputEnalbe(isEnable);
		}
	}

	/// <summary>
	/// Both roots collapse over 0.25s; onEnd is attached only to the m_moveRoot tween.
	/// </summary>
	private void _CloseWindow(Action onEnd)
	{
		iTween.ScaleTo(m_listRoot, iTween.Hash("y", 0f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
		iTween.ScaleTo(m_moveRoot, iTween.Hash("y", 0f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", onEnd));
	}

	/// <summary>
	/// END is set first so the handlers ignore input while closing.
	/// </summary>
	private void _End(EndResult result)
	{
        _SetState(State.END);
		StartCoroutine (_EndRoutine(result));
	}
	
	/// <summary>
	/// The close tween and the fade run at the same time. The callback fires only after both
	/// finish, and then the dialog destroys itself.
	/// </summary>
	private IEnumerator _EndRoutine(EndResult result)
	{
		bool isCloseWindow = false;
		_CloseWindow(delegate {
			isCloseWindow = true;
		});

		if (m_withFade) {
			bool isEndFade = false;
			EL_Singleton<FaderManager>.GetInstance ().FadeIn_MaskingMenu (delegate() {
				isEndFade = true;
			});
			while (!isEndFade) { yield return 0; }
		}

		while (!isCloseWindow) {yield return 0;}

		if (m_onEnd != null) {
			m_onEnd(result);
		}

		GameObject.Destroy (this.gameObject);
	}

	private IEnumerator _TeamMoveRoutine(DieEventTeamData target)
	{
		bool isWait = false;

		// Input stays off until the server answers; a null area means the retry was cancelled,
		// which restores input and MAIN.
		_SetButtonEnable (false);

		AreaData recvAreaData = null;
		isWait = true;
		_RequestMoveTeam (target, delegate(AreaData area) {
			isWait = false;
			if (area == null) {
				return;
			}
			recvAreaData = area;
		});
		while (isWait) {yield return 0;}

		if (recvAreaData == null) {
			_SetButtonEnable (true);
            _SetState(State.MAIN);
			yield break;
		}

		// The effect plays only for a target with state 1 when the dialog is not closable.
		if (target.state == 1 && this.m_canClose == false) {
			yield return StartCoroutine (_TeamMoveEffectCoroutine (isWait, target));
		}
	
		if (m_moveRoot != null) {
			isWait = true;
			_CloseWindow (delegate {
				isWait = false;
			});
			while (isWait){yield return 0;}
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // Current and next area are both set to the received area before the scene change.
        gm.SetCurrentAreaData(recvAreaData);
        gm.SetNextAreaData(recvAreaData);

		gm.ChangeScene (GameManager.SceneState.EVENT_QUEST_AREA);
	}

    /// <summary>
    /// isWait is a by-value parameter, so changes to it here never reach the caller's variable.
    /// </summary>
    private IEnumerator _TeamMoveEffectCoroutine(bool isWait, DieEventTeamData target)
    {
        isWait = true;
        var nameVersionPair = new Dictionary<string, int>();
        nameVersionPair.Add(target.choiceAssetName, target.choiceAssetVer);
	
		PvnOlyUtils.StartDownloadEffectActAssetBundle( nameVersionPair, 
			delegate(Dictionary<string, ResourceHolder> loadedResourceList) {
				isWait = false;
				try {
					// The loaded bundle is looked up under "eact_" plus the asset name. A
					// validation failure or missing key frees the resources, leaves the holder
					// null and returns input to MAIN.
					string bundleName = "eact_" + target.choiceAssetName;
					PvnOlyUtils.ValidateAssetBundleWithException(bundleName, loadedResourceList);
					m_effectResHolder = loadedResourceList[bundleName];
					
				} catch(Exception) {
					_SafeReleaseEffectResource ();
				}
			}
		);

        while (isWait) { yield return 0; }
        if (m_effectResHolder == null) {
            _SetButtonEnable(true);
            _SetState(State.MAIN);
            yield break;
        }

        if (m_moveRoot != null) {
            isWait = true;
            _CloseWindow (delegate {
                isWait = false;
            });
            while (isWait){yield return 0;}
        }
	    
		AnimationBundleController bundleCtrl = null;
        // The effect plays to its end, then the confirm dialog is parented under m_confirmRoot and
        // awaited.
        m_effectObj = (GameObject)Instantiate(m_effectResHolder.Resource);
        isWait = true;
        bundleCtrl = m_effectObj.AddComponent<AnimationBundleController>();
        bundleCtrl.Play( delegate(){
			isWait = false;
		});
        while(isWait) { yield return 0; }

        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Die/DieEventMoveConfirmDialog"));
        DieEventMoveConfirmDialog dialog = obj.GetComponent<DieEventMoveConfirmDialog>();
        
        Transform tr = obj.transform;
        tr.parent = m_confirmRoot.transform;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        isWait = true;
        dialog.Initialize(target, delegate(){
            isWait = false;
        });
        while(isWait) { yield return 0; }

        if (bundleCtrl != null) {
            // The wait uses the Out clip's length when that clip exists, otherwise 0.5s.
            float waitSec = 0.5f;
            bundleCtrl.Out();
            Animation anim = bundleCtrl.gameObject.GetComponent<Animation>();
            if (anim != null) {
                string[] teamBundleAnimName = {
                    "Die_TeamChange_Move_In", "Die_TeamChange_Move_Out", 
                };
                AnimationClip clip = anim.GetClip(teamBundleAnimName[1]);
                if (clip != null) {
                    anim.Play(clip.name);
                    waitSec = clip.length;
                }
            }
            
            yield return new WaitForSeconds(waitSec);
        }
    }

	private void _RequestMoveTeam(DieEventTeamData targetTeam, Action<AreaData> onEnd)
	{
		NetworkRequestManager.GetInstance ().RequestDieEventMoveTeam (targetTeam.id, delegate(int result, AreaData areaData) {
			if (result < 0) {
				// Dialog result 0 cancels and reports null; any other result retries with the same
				// callback. onEnd therefore fires once, with the final outcome.
				EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int dlgResult) {
					if (dlgResult == 0) {
						// リトライ取りやめ
						if(onEnd != null){
							onEnd(null);
						}
					} else {
						// リトライ
						_RequestMoveTeam(targetTeam, onEnd);
					}
				});
				return;
			}
			if(onEnd != null){
				onEnd(areaData);
			}
		});
	}

    /// <summary>
    /// Fields are nulled after release, so repeated calls do nothing.
    /// </summary>
    private void _SafeReleaseEffectResource()
    {
        if (m_effectObj != null) {
            GameObject.Destroy(m_effectObj);
            m_effectObj = null;
        }
        
        if(m_effectResHolder != null){
            m_effectResHolder.Dispose ();
            m_effectResHolder = null;
        }
    }
	#endregion
}
