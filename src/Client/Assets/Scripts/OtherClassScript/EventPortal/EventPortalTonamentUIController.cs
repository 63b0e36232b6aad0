/*
 * Builds and runs a tournament bracket screen for an event portal, drawing each entrant's progress
 * as a LineRenderer polyline with the entrant's icon at its tip. SetupTournamentUI picks the
 * difficulty mode to show, loads the UI parts from bundles, creates the mode switch button and
 * draws the lines for that mode. It also takes the last quest of that mode as the quest to
 * challenge. Picking another mode runs SwitchTournamentByMode, which destroys the old lines,
 * collapses the UI, refreshes the quest and button state, then expands the UI and redraws. Button
 * handlers move between the TOURNAMENT and QUESTLIST states, and leaving from TOURNAMENT fires the
 * close callback and destroys this object. GetTrailPosition sets m_isReachedChampion, and
 * CreateTournamentLine reads it after its loop, so the champion effect depends on that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ハイクイトーナメント画面 UIコントローラー
/// </summary>
public class EventPortalTonamentUIController : MonoBehaviour
{    
	/// <summary> 状態 </summary>
	public enum STATE 
	{
		/// <summary>
		/// Default value of m_state until SetupTournamentUI runs; ChangeState treats it like
		/// TOURNAMENT and enables both buttons.
		/// </summary>
		NONE,
		/// <summary>
		/// Bracket is shown; the reflect and next buttons are enabled.
		/// </summary>
		TOURNAMENT,
		/// <summary>
		/// Entered from OnPressedReflect while the quest list is shown; the reflect and next
		/// buttons are disabled, and the back button returns to TOURNAMENT.
		/// </summary>
		QUESTLIST,
	}

    /// <summary>
    /// Holds a start and an end position, which are read-only after construction.
    /// </summary>
    public class MoveData
    {
        private Vector3 m_moveFrom;
        private Vector3 m_moveTo;

        public MoveData(Vector3 _moveFrom, Vector3 _moveTo)
        {
            this.m_moveFrom = _moveFrom;
            this.m_moveTo = _moveTo;
        }

        public Vector3 moveFrom{ get { return m_moveFrom; } }
        public Vector3 moveTo { get { return m_moveTo; } }
    }

    /* 定数 */
    private const float LINE_VERTICAL_LENGHT = 50.0f;
    /// <summary>
    /// Base horizontal step of a bracket line: stage 2 moves 1x (30), stage 3 moves 2x (60) and
    /// stage 4 moves 4x (120). It is also used as the z offset of the next-button text.
    /// </summary>
    private const float LINE_HORIZONTAL_LENGTH = 30.0f;
    /// <summary>
    /// Step count of TaurnamentLineAnimation; its loop runs frame 0 through 200 inclusive, which is
    /// 201 frames.
    /// </summary>
    private const int DEFAULT_FRAME_RATE = 200;

	// アセットバンドル名(プレフィックス)
	private const string ASSET_PARSE_ROOT = "HighQuizTournamentCommon";
	/// <summary>
	/// Bundle list that must be loaded before the name plates, which are looked up as "name01",
	/// "name02" and so on.
	/// </summary>
	private const string ASSET_NAME = "SchoolNameRoot";
	private const string PREFIX_NAME_PLATE = "name";

	/// <summary>
	/// Bundle list for entrant icons, which are looked up as "icon01", "icon02" and so on.
	/// </summary>
	private const string ASSET_ICON = "IconRoot";
	private const string PREFIX_ICON = "icon";

	/// <summary>
	/// Bundle list holding "button01" (next), "button02" (reflect) and the next-button text.
	/// </summary>
	private const string ASSET_COMMON = "CommonRoot";
	private const string PREFIX_BURRON = "button";
	private const string ASSET_NAME_NEXT_BUTTON_NEXT = "buttonNextText";
	private const string ASSET_BG = "Background";
	private const string ASSET_CHAMPION_EFFECT = "ChampionEffect";

	/// <summary>
	/// Used both as the bundle list name and as the prefab name searched inside it.
	/// </summary>
	private const string ASSET_TROPHY = "HSQ_Trophy";
    
	/* メンバ変数 */
	[SerializeField]
	private GameObject m_uiPartsRoot;
	/// <summary>
	/// One anchor per entrant; slot i receives the plate with number i+1.
	/// </summary>
	[SerializeField]
	private Transform[] m_namePlateRoot;
	/// <summary>
	/// Parent of each entrant's line; index i matches key i of the stairs dictionary and slot i of
	/// m_moveIconRoot.
	/// </summary>
	[SerializeField]
	private Transform[] m_lineStartRoot;

	// コマのRoot
	[SerializeField]
	private Transform[] m_moveIconRoot;
	
	/// <summary>
	/// Anchor for the instantiated next-button graphic.
	/// </summary>
	[SerializeField]
	private Transform m_nextButton_LOC;
	/// <summary>
	/// Anchor for the next-button text; its local x is 23 for talk-only quests to make room for
	/// m_storyIcon, and 0 otherwise.
	/// </summary>
	[SerializeField]
	private Transform m_nextButtonText_LOC;
	[SerializeField]
	private Transform m_reflectButton_LOC;
	[SerializeField]
	private Transform m_background_LOC;
	[SerializeField]
	private Transform m_trophy_LOC;
	/// <summary>
	/// Parent of both the inactive cached effect and the active copy.
	/// </summary>
	[SerializeField]
	private Transform m_championEffect_LOC;

	/// <summary>
	/// Enabled or disabled by ChangeState.
	/// </summary>
	[SerializeField]
	private EX2D_Button m_reflectButton;
	[SerializeField]
	private EX2D_Button m_nextButton;
	[SerializeField]
	private EX2D_Button m_backButton;

	/// <summary>
	/// Shown only when the next quest is talk-only.
	/// </summary>
	[SerializeField]
	private GameObject m_storyIcon;

	/// <summary>
	/// Changed only through ChangeState.
	/// </summary>
	private STATE m_state;

	public STATE state 
	{
		get { return m_state; }
	}
    /// <summary>
    /// Written by SetAnimationPosition and read by TaurnamentLineAnimation, keyed by entrant index.
    /// </summary>
    private Dictionary<int, List<Vector3>> m_movePositionDict;
    /// <summary>
    /// Color of lines for entrants whose stairs equal the maximum among all entrants.
    /// </summary>
    private readonly Color TOURNAMENT_LINE_COLOR = new Color(0.965f, 0.184f, 0.361f);
    /// <summary>
    /// Color of lines for entrants below the maximum stairs.
    /// </summary>
    private readonly Color TOURNAMENT_LOSE_LINE_COLOR = new Color(0.243f, 0.329f, 0.984f);

    /// <summary>
    /// Used as both the start width and the end width of every bracket line.
    /// </summary>
    [SerializeField]
    private float LINE_RENDERE_WIDTH = 5.0f;
    /// <summary>
    /// Every line made by CreateLineRendereObject; SwitchTournamentByMode destroys them and clears
    /// the list.
    /// </summary>
    private List<LineRenderer> m_lineRendereList = new List<LineRenderer>();
    /// <summary>
    /// Line prefab, loaded once by CreateLineRendereObject; TaurnamentLineAnimation instantiates it
    /// as well, so it relies on that load having happened.
    /// </summary>
    private Object m_lineObj;

	/// <summary>
	/// Created once by CreateSwitchModeButton and reused on later calls.
	/// </summary>
	private GameObject m_difficultyButtonObj;

    /* ユーザから渡されたデータ */
    private EventPortalData.PortalInfo m_info;
    /// <summary>
    /// Called at most once by OnCompleteClose, which clears it afterwards.
    /// </summary>
    private System.Action m_onCloseComp;

    /* 既にDLした対象QUESTデータ情報 */
    // 難易度ごとのクエストをキャッシュ(QuestData)
    private Dictionary<DifficultyMode, System.Collections.ArrayList> m_questDict;

	// 挑戦対象クエスト
    private QuestDataForEventDungeon m_nextQuest;
	/// <summary>
	/// Position of m_nextQuest in its mode's list; it is always set to Count - 1 and is passed on
	/// to SelectedQuestData.
	/// </summary>
	private int m_questIndex;

	/// <summary>
	/// Reset at the start of CreateTournamentLine and set by GetTrailPosition when any entrant has
	/// 4 or more stairs.
	/// </summary>
	private bool m_isReachedChampion = false;
	/// <summary>
	/// Inactive template instance made in CreateUiParts; only copies of it are shown.
	/// </summary>
	private GameObject m_championEffectCache = null;
	/// <summary>
	/// Active copy of the cache; it is destroyed when the difficulty mode is switched.
	/// </summary>
	private GameObject m_championEffect = null;

	/// <summary>
	/// 状態を切り替え、ボタンの有効状態を更新する
	/// </summary>
	/// <param name="state"></param>
	private void ChangeState(STATE state)
	{
		// Only QUESTLIST disables the two buttons; NONE and TOURNAMENT both enable them.
		m_state = state;
		if (state == STATE.QUESTLIST) {
			m_reflectButton.ButtonEnable = false;
			m_nextButton.ButtonEnable = false;
		} else {
			m_reflectButton.ButtonEnable = true;
			m_nextButton.ButtonEnable = true;
		}
	}

    /// <summary>
    /// トーナメントUIセットアップ
    /// </summary>
    /// <param name="info"></param>
    /// <param name="onClose"></param>
    public void SetupTournamentUI(EventPortalData.PortalInfo info, System.Action onClose)
	{		
		// Without the manager the method returns before any state, data or close callback is
		// stored.
		EventPortalManager portalMgr = EventPortalManager.GetInstance();
		if (portalMgr == null){
			return;
		}
        
        var gameMgr = GameManager.GetInstance();

		// Sets the state first, so the reflect and next buttons are enabled before the quest
		// checks below gray out the next button.
		ChangeState(STATE.TOURNAMENT);

		// ユーザから渡されたデータ
		m_info = info;

        // 難易度ごとのクエスト情報を取得
        m_questDict = gameMgr.GetQuestDataDictByMode();

        // ユーザ指定の難易度モードが存在するかチェック
        if(m_questDict.ContainsKey(gameMgr.GetUserDifficultyMode()))
        {
            // 存在するなら指定のモードに入っていく
            gameMgr.SetCurrentDifficultyMode(gameMgr.GetUserDifficultyMode());
        }
        // 指定のモードが存在しない場合はデフォルトに更新
        if (!m_questDict.ContainsKey(gameMgr.GetCurrentDifficultyMode()))
        {
            // デフォルトはノーマルモード
            if (m_questDict.ContainsKey(DifficultyMode.Normal))
            {
                // Passes isInit true so that no switch coroutine starts, because the lines are
                // drawn further down. Passes isUserTrigger false so that the user's saved mode is
                // not overwritten by the fallback. Easy is used when Normal has no quests.
                SwitchDifficultyMode(DifficultyMode.Normal, true, false);
            }
            else
            {
                SwitchDifficultyMode(DifficultyMode.Easy, true, false);
            }
        }

		// Must run before CreateTournamentLine, which copies m_championEffectCache made here.
		CreateUiParts();

        // 作成可能な難易度ボタンを取得
        DifficultyMode[] availableQuestList;

        DifficultyMode selectMode = gameMgr.GetCurrentDifficultyMode();
		// The modes offered are exactly the keys of the quest dictionary.
		availableQuestList = m_questDict.Keys.ToArray();
		
		CreateSwitchModeButton(selectMode, availableQuestList);

        // 難易度ごとのトーナメント情報を取得
        EventPortalData.PortalInfo.TournamentUIInfo uiInfo = info.tournamentDict[selectMode];
		// tournamentDict must contain the selected mode; the Dictionary indexer throws when the
		// key is missing.
		CreateTournamentLine(uiInfo.stairsDict);



        // The last quest of the mode's list is the challenge target, so the list must not be
        // empty.
        var questList = this.m_questDict[gameMgr.GetCurrentDifficultyMode()];
		this.m_questIndex = questList.Count - 1;
        this.m_nextQuest = (QuestDataForEventDungeon)questList[this.m_questIndex];

		// Talk-only quests shift the text 23 units right and show the story icon; the else branch
		// resets both for other quests.
		if (m_nextQuest.onlyTalkFlg == 1) {
			m_nextButtonText_LOC.localPosition = new Vector3(23, 0, 0);
			m_storyIcon.SetActive (true);
		} else {
			m_nextButtonText_LOC.localPosition = Vector3.zero;
			m_storyIcon.SetActive (false);
		}

        // クリア済みなら、ボタン押下不可
        if (m_nextQuest.clearCount > 0 && m_nextQuest.pvnWin != -1){
            Utils.SetButtonEnableWithGrayScale(m_nextButton);
			SetButtonTextColor(m_nextButtonText_LOC, Color.gray);
		}else{
            Utils.SetButtonEnableFromGrayScale(m_nextButton);
			SetButtonTextColor(m_nextButtonText_LOC, Color.white);
		}

		// コールバック登録
		m_onCloseComp = onClose;

		// The fade runs last, after every part has been created and placed.
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
	}

	/// <summary>
	/// UIのプレハブを生成して配置
	/// </summary>
	private void CreateUiParts()
	{
		// バンドルからUIパーツまとめて読込み
		EventPortalManager portalMgr = EventPortalManager.GetInstance();
		// Loads the shared root list before the lists for each part group.
		portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_PARSE_ROOT);

		// 名前の校舎板
		if(m_namePlateRoot != null)
		{
			portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_NAME);

			for(int i = 0; i < m_namePlateRoot.Length; i++)
			{
				// The "d2" format pads to two digits, so i = 0 looks up "name01" and i = 9 looks
				// up "name10". When a prefab is not found, that slot is skipped.
				GameObject obj = portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_NAME_PLATE + (i + 1).ToString("d2"));
				if(obj == null)	{
					continue;
				}

				var trans = obj.transform;
				trans.parent = m_namePlateRoot[i];
				// A local z of -10 sets the plate in front of its anchor; icons and buttons use
				// -20.
				trans.localPosition = Vector3.back * 10.0f;
				trans.localScale = Vector3.one;
			}
		}


		// コマの顔
		if(m_moveIconRoot != null)
		{
			portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_ICON);

			for(int i = 0; i < m_moveIconRoot.Length; i++)
			{
				// Uses the same numbering as the name plates: slot i gets "icon" plus i+1 padded
				// to two digits.
				GameObject obj = portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_ICON + (i + 1).ToString("d2"));
				if(obj == null)	{
					continue;
				}
				
				var trans = obj.transform;
				trans.parent = m_moveIconRoot[i];
				trans.localPosition = Vector3.back * 20.0f;
				trans.localScale = Vector3.one;
			}
		}

		// 共通系
		portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_COMMON);

		// 挑戦開始ボタン
		GameObject nextButtonObj = portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_BURRON + 1.ToString("d2"));
		// "button01" from the common list is the next button, and "button02" is the reflect
		// button.
		if(nextButtonObj != null){
			var trans = nextButtonObj.transform;
			trans.parent = m_nextButton_LOC;
			trans.localPosition = Vector3.back * 20.0f;
			trans.localScale = Vector3.one;
		}

		GameObject nextButtonTextObj = portalMgr.ResourceMgr.SearchAndInstantiate(ASSET_NAME_NEXT_BUTTON_NEXT);
		if(nextButtonTextObj != null){
			var trans = nextButtonTextObj.transform;
			trans.parent = m_nextButtonText_LOC;
			// The text sits at a local z of -30, in front of the button graphic at -20.
			trans.localPosition = Vector3.back * LINE_HORIZONTAL_LENGTH;
			trans.localScale = Vector3.one;
		}

		// 対策ボタン
		GameObject reflectButtonObj = portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_BURRON + 2.ToString("d2"));
		if(reflectButtonObj != null){
			var trans = reflectButtonObj.transform;
			trans.parent = m_reflectButton_LOC;
			trans.localPosition = Vector3.back * 20.0f;
			trans.localScale = Vector3.one;
		}

		// 背景
		portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_BG);
		// The background keeps its anchor's origin, with no z offset.
		GameObject bgObj = portalMgr.ResourceMgr.SearchAndInstantiate(ASSET_BG);
		if(bgObj != null){
			var trans = bgObj.transform;
			trans.parent = m_background_LOC;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
		}

		// 優勝トロフィー
		portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_TROPHY);
		GameObject trophyObj = portalMgr.ResourceMgr.SearchAndInstantiate(ASSET_TROPHY);
		if(trophyObj != null){
			var trans = trophyObj.transform;
			trans.parent = m_trophy_LOC;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
		}

		// 優勝エフェクト
		GameObject effObj = portalMgr.ResourceMgr.SearchAndInstantiate(ASSET_CHAMPION_EFFECT);
		// Only a reference to the effect is kept; it is deactivated, and CreateTournamentLine
		// shows copies of it. The bundle lists are cleared after this block, once every part
		// exists.
		if(effObj != null){
			m_championEffectCache = effObj;
			var trans = effObj.transform;
			trans.parent = m_championEffect_LOC;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
			effObj.SetActive(false);
		}

		// すべて作成済みので、ロードしたデータ消しに掛かる
		portalMgr.ResourceMgr.ClearBundleObjectList();
	}

	/// <summary>
	/// 難易度モード切り替え
	/// クリックに連動して、モード難易度モードを切り替え、
	/// 指定難易度に対応したUIに更新する
	/// UIパーツの表示切替
	/// </summary>
	/// <param name="newMode"></param>
	private void SwitchDifficultyMode(DifficultyMode newMode)
	{
		// Overload passed to the mode button as its callback; it saves the choice as the user's
		// mode and animates the switch.
		SwitchDifficultyMode(newMode, false, true);
	}

	/// <summary>
	/// isUserTrigger saves newMode as the user's preference; isInit skips the redraw coroutine
	/// because the caller draws the lines itself.
	/// </summary>
	private void SwitchDifficultyMode(DifficultyMode newMode, bool isInit, bool isUserTrigger)
    {
        var gameManager = GameManager.GetInstance();
		if (isUserTrigger){
			gameManager.SetUserDifficultyMode(newMode);
		}
        gameManager.SetCurrentDifficultyMode(newMode);

		if (!isInit) {
			StartCoroutine(SwitchTournamentByMode());
		}
    }

	/// <summary>
	/// トーナメント情報切り替え出力
	/// </summary>
	/// <returns></returns>
	private IEnumerator SwitchTournamentByMode()
	{
		// 各ラインは消す
		if(m_lineRendereList != null && m_lineRendereList.Count > 0){
			foreach(var obj in m_lineRendereList){
				// Destroys each line's whole GameObject, not just the LineRenderer component.
				Destroy(obj.gameObject);
			}
		}
		m_lineRendereList.Clear();

		// 優勝エフェクト初出しならここで削除
		if (m_championEffect != null) {
			// Only the active copy is destroyed; the inactive cache is kept for the next redraw.
			Destroy(m_championEffect);
		}


		// 一度縮小して、外側から見えないように
		iTween.ScaleTo(this.m_uiPartsRoot, iTween.Hash("y", 0.0f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
		// Waits 0.5 s, longer than the 0.3 s shrink, so the quest and button updates below happen
		// while the UI is collapsed.
		yield return new WaitForSeconds(0.5f);

        // ボタン情報を切り替える
        GameManager gameMgr = GameManager.GetInstance();
        var questDataList = m_questDict[gameMgr.GetCurrentDifficultyMode()];
        m_questIndex = questDataList.Count - 1;
        // Same rule as setup: the last quest of the new mode's list becomes the target.
        m_nextQuest = (QuestDataForEventDungeon)questDataList[m_questIndex];

		if (m_nextQuest.onlyTalkFlg == 1) {
			m_nextButtonText_LOC.localPosition = new Vector3(23, 0, 0);
			m_storyIcon.SetActive (true);
		} else {
			m_nextButtonText_LOC.localPosition = Vector3.zero;
			m_storyIcon.SetActive (false);
		}

		// クリア済みながボタン押下不可
		if (m_nextQuest.clearCount > 0 && m_nextQuest.pvnWin != -1){
			Utils.SetButtonEnableWithGrayScale(m_nextButton);
			SetButtonTextColor(m_nextButtonText_LOC, Color.gray);
		}else{
			Utils.SetButtonEnableFromGrayScale(m_nextButton);
			SetButtonTextColor(m_nextButtonText_LOC, Color.white);
		}
		
		// UIパーツをサイズもとに戻す
		iTween.ScaleTo(this.m_uiPartsRoot, iTween.Hash("y", 1.0f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
		// Waits 0.2 s, so the lines are drawn while the 0.3 s grow is still running.
		yield return new WaitForSeconds(0.2f);

		// 切り替え後、切り替え後の難易度で作成を行う
        EventPortalData.PortalInfo.TournamentUIInfo trInfo = m_info.tournamentDict[gameMgr.GetCurrentDifficultyMode()];
		// tournamentDict must also contain the newly selected mode.
		CreateTournamentLine(trInfo.stairsDict);
	}

    /// <summary>
    /// トーナメント情報を作成する
    /// </summary>
    public void CreateTournamentLine(Dictionary<int, int> stairsDict)
    {
		// Reset before drawing so a champion from the previous mode does not carry over.
		this.m_isReachedChampion = false;
        if (m_lineStartRoot == null || m_lineStartRoot.Length < 0) {
            return;
        }
		
        // Largest stairs value among all entrants, or 0 for an empty dictionary. For example,
        // {0:2, 1:4, 2:1} gives 4, so only entrant 1 keeps the highlight color.
        var max = 0;
        foreach (var data in stairsDict)
        {
            if (max < data.Value)
            {
                max = data.Value;
            }
        }

        // Walks the anchor indices, so dictionary keys outside the anchor range are never drawn.
        for (var i = 0; i < m_lineStartRoot.Length; i++)
        {
            var stairs = 0; // トーナメント上、勝負してきた段数
            List<Vector3> posList = new List<Vector3>();
            
            // 配置する親データが存在した場合だけ生成
            if (stairsDict.TryGetValue(i, out stairs))
            {
                // For stairs below 1, GetTrailPosition returns an empty list; the entrant then
                // gets a line object with no vertices, its icon is not moved, and the icon is
                // grayed unless max is also 0.
                posList = GetTrailPosition(i, stairs);
                if (posList == null && posList.Count > 0)
                {
                    continue;
                }
                
                CreateLineRendereObject(posList, i, stairs, max);
            }
        }

		// The effect is created once after the loop, even when several entrants reached stage 4.
		if(this.m_isReachedChampion){
			this.m_championEffect = (GameObject)Instantiate(this.m_championEffectCache);
			this.m_championEffect.transform.parent = this.m_championEffect_LOC;
			Utils.InitTransform(m_championEffect.transform);
			this.m_championEffect.SetActive(true);
			Utils.AnimationPlayAll(this.m_championEffectCache, true);
		}

    }

	/// <summary>
	/// 他難易度のトーナメントに切り替えるボタンを作る
	/// </summary>
	/// <param name="selectedMode"></param>
	/// <param name="availableModes"></param>
	private void CreateSwitchModeButton(DifficultyMode selectedMode, DifficultyMode[] availableModes)
	{

		// アトラスアニメボタン作成
		if (m_difficultyButtonObj == null) {
			// Position is relative to the portal UI's right border: 250 left, 320 down, and z
			// -600, the same front depth that ChangeDifficultButtonPos(true) uses.
			EventPortalManager mgr = EventPortalManager.GetInstance();
			EventPortalUI ui = mgr.GetPortalUI();
            Vector3 pos = ui.GetRightBorderRootPos();
			m_difficultyButtonObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaModeButton"));
			m_difficultyButtonObj.transform.parent = this.gameObject.transform;
			m_difficultyButtonObj.transform.localPosition = new Vector3(pos.x - 250, pos.y - 320, -600);
            
            // 子供のlayerを変更
            Transform[] trList = m_difficultyButtonObj.GetComponentsInChildren<Transform>(true);
            if(trList != null){
                foreach(Transform tr in trList){
                    tr.gameObject.layer = LayerMask.NameToLayer("QuizUI");
                }
            }
        }
		
        // otherDifficultyModeは指定のモードより 高い難易度 > 低い難易度のインデックス順で入るようにする
		AreaModeButton switchModeButton = m_difficultyButtonObj.GetComponent<AreaModeButton>();
		// Runs on every call, including when the object already exists, so the selected mode and
		// available modes are refreshed each time. Picking a mode calls the one-argument
		// SwitchDifficultyMode.
		switchModeButton.SetupSwitchModeButtonForceActive(selectedMode, availableModes, null, SwitchDifficultyMode, SwitchModeButton.Direction.DOWN, true);
	}

    /// <summary>
    /// アニメーション用のデータをセットする 
    /// </summary>
    /// <param name="prevDict"></param>
    /// <param name="postDict"></param>
    private void SetAnimationPosition(Dictionary<int, int> prevDict, Dictionary<int, int> postDict)
    {
        if (m_lineStartRoot == null || m_lineStartRoot.Length < 0)
        {
            return;
        }

        // Missing keys leave the out value at 0, so an entrant absent from prevDict is treated as
        // having 0 stairs.
        var length = m_lineStartRoot.Length;
        m_movePositionDict = new Dictionary<int, List<Vector3>>();

        for(var i = 0; i < length; i++)
        {
            var posList = new List<Vector3>();

            int prevValue;
            prevDict.TryGetValue(i, out prevValue);

            int postValue; 
            postDict.TryGetValue(i, out postValue);

            // Example: prev 1 and post 2 give only the stage-2 segment; equal or falling values
            // give an empty list.
            posList = GetPositionDifferenceList(i, prevValue, postValue);

            m_movePositionDict.Add(i, posList);
        }
    }
    
    /// <summary>
    /// 即時値で動かすよう変更
    /// </summary>
    /// <returns></returns>
    private IEnumerator TaurnamentLineAnimation()
    {
        int frame = 0;
        Dictionary<int, LineRenderer> renList = new Dictionary<int, LineRenderer>();

        // 箱を先に作成
        foreach (var kvp in m_movePositionDict)
        {
            // Entrants with no new segment get no line object.
            if(kvp.Value == null || kvp.Value.Count < 1)
            {
                continue;
            }

            var obj = (GameObject)Instantiate(m_lineObj);
            var trans = obj.transform;
            obj.transform.parent = m_lineStartRoot[kvp.Key].transform;
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.identity;

            var rendere = obj.GetComponent<LineRenderer>();
            // Each line starts with a single vertex at the segment's first point.
            rendere.SetVertexCount(1);                          // とりあえず、始点から
            rendere.SetPosition(0, kvp.Value[0]);
            renList.Add(kvp.Key, rendere);
            
        }

        // 差分の値を取得数分、動かす
        while (frame <= DEFAULT_FRAME_RATE)
        {
            // 各行つごとの差分値を取っておいて、動かしていく
            foreach (var kvp in m_movePositionDict)
            {
                LineRenderer rendere;
                if (renList.TryGetValue(kvp.Key, out rendere))
                {
                    rendere.SetVertexCount(2);
                    rendere.SetPosition(1, kvp.Value[1] * frame / DEFAULT_FRAME_RATE);
                }
            }
            frame++;
            yield return null;
        }
    }

    /// <summary>
    /// 指定の段数分の折れ線グラフ移動情報を取得する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="stairs"></param>
    /// <returns></returns>
    private List<Vector3> GetTrailPosition(int index, int stairs)
    {
        var posList = new List<Vector3>();

        var initPosition = new Vector3();
        
        // An entrant with 0 stairs, or a negative value, gets an empty list.
        if (stairs < 1)
        { 
            // 行かずに負けていたら、動かない
            return posList;
        }
        
        if (stairs >= 1)
        {
            // 第1段: 始点
            posList.Add(initPosition); 
            // Stage 1 is a single vertical segment from (0,0,0) to (0,50,0); with stairs of 1 the
            // list ends here with those 2 points.
            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);            // 初回だけ上に上げる

            // 第1段: 終点
            posList.Add(initPosition);
        }
         
        if (stairs >= 2)
        {
            // Removes the first vertex equal to the current tip. After stage 1 that is the (0,50)
            // end point, which the cluster below adds back as its last point.
            posList.Remove(initPosition);
            // Adds four vertices 0.01 apart leading into the corner, for example (0,49.97),
            // (0,49.98), (0,49.99) and (0,50).
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            // Direction comes from bit 0 of index. Example for index 5 with stairs 3: left 30 to
            // (-30,50), then up to (-30,100). Stage 3 uses bit 1, which is 0, so the line moves
            // right 60 to (30,100), then up to (30,150).
            var vec = GetGoVector(index, 1);
            initPosition += (vec * LINE_HORIZONTAL_LENGTH);         // 横に移動

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動
        }
          
        if (stairs >= 3)
        {
            // At this point the tip has not been added to the list yet, so this Remove finds no
            // match.
            posList.Remove(initPosition);

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            var vec = GetGoVector(index, 2);
            initPosition += (vec * LINE_HORIZONTAL_LENGTH * 2);         // 横に移動
                                                                        
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動
        }
          
        if (stairs >= 4)
        {
            posList.Remove(initPosition);

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            var vec = GetGoVector(index, 3);
            // Stage 4 moves 120 units, doubling the reach of stage 3, and is the only stage that
            // sets the champion flag.
            initPosition += (vec * LINE_HORIZONTAL_LENGTH * 4);         // 横に移動
                                                                        
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動

			// 優勝フラグをセット
			this.m_isReachedChampion = true;
        }

        // Appends the final tip for 2 or more stairs; a stage-1 list already ends at its tip with
        // 2 points.
        if (posList.Count > 2){
            posList.Add(initPosition);
        }
        return posList;
    }

    /// <summary>
    /// 前回情報と、更新情報での差分を取得する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="prevStairs"></param>
    /// <param name="postStairs"></param>
    /// <returns></returns>
    private List<Vector3> GetPositionDifferenceList(int index, int prevStairs, int postStairs)
    {
        var posList = new List<Vector3>();
        var initPosition = new Vector3();

        // 進出しないなら差分なし
        if (prevStairs >= postStairs)
        {
            return posList;
        }

        // 今回分求める(GetTrailPositionは初期位置に足さないと足りないから)
        if (postStairs == 1)
        {
            // 第1段: 始点
            posList.Add(initPosition);

            // 上に上げる
            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);

            // 第1段: 終点
            posList.Add(initPosition);
        }
        else if (postStairs == 2)
        {
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            var vec = GetGoVector(index, 1);
            initPosition += (vec * LINE_HORIZONTAL_LENGTH);         // 横に移動

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動
        }
        else if (postStairs == 3)
        {
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            var vec = GetGoVector(index, 2);
            initPosition += (vec * LINE_HORIZONTAL_LENGTH * 2);         // 横に移動

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動
        }
        else if (postStairs == 4)
        {
            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - Vector3.up * 0.01f * i);
            }

            var vec = GetGoVector(index, 3);
            initPosition += (vec * LINE_HORIZONTAL_LENGTH * 4);         // 横に移動

            for (var i = 3; i >= 0; i--)
            {
                posList.Add(initPosition - vec * 0.01f * i);
            }

            initPosition += (Vector3.up * LINE_VERTICAL_LENGHT);        // 縦に移動
        }

        // Stage 1 returns its 2 points as they are; the other stages return 4 + 4 + 1 = 9 points.
        if (posList.Count > 2){
            posList.Add(initPosition);
        }
        return posList;
    }

    /// <summary>
    /// 進行方向を取得
    /// </summary>
    /// <param name="index"></param>
    /// <param name="stairs"></param>
    /// <returns></returns>
    private Vector3 GetGoVector(int index, int stairs)
    {
        var moveVector = new Vector3();

        // どっち向くか取得
        if (stairs == 1)
        {
            // Stage n reads bit n-1 of index, giving left when the bit is set and right otherwise.
            // Index 6 (binary 110) goes right, then left, then left. Any other stairs value
            // returns a zero vector.
            moveVector = (index & 1) != 0 ? Vector3.left : Vector3.right;
        }
        else if (stairs == 2)
        {
            moveVector = (index & 2) != 0 ? Vector3.left : Vector3.right;
        }
        else if (stairs == 3)
        {
            moveVector = (index & 4) != 0 ? Vector3.left : Vector3.right;
        }
        return moveVector;
    }

    /// <summary>
    /// 座標情報を元にLineRendereを作る
    /// </summary>
    /// <param name="posList"></param>
    private void CreateLineRendereObject(List<Vector3> posList, int index, int currentStairs, int maxStairs)
    {
        // プレハブを作る
        if (m_lineObj == null)
        {
            // Loaded from Resources once and kept for every later line.
            m_lineObj = Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalTournamentLine");
        }

        var parentTrans = m_lineStartRoot[index].transform;
        var obj = (GameObject)Instantiate(m_lineObj);
        var trans = obj.transform;
        trans.parent = parentTrans;
        // Vector3.back puts the line at a local z of -1, in front of its anchor.
        trans.localPosition = Vector3.back;
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;

        var rendere = obj.GetComponent<LineRenderer>();
        if(rendere == null)
        {
            // Without a LineRenderer, the method returns before the line is tracked, drawn, or the
            // icon is updated.
            return;
        }

        // Tracked here so that SwitchTournamentByMode can destroy the line.
        m_lineRendereList.Add(rendere);
        rendere.SetWidth(this.LINE_RENDERE_WIDTH, this.LINE_RENDERE_WIDTH);
        rendere.SetVertexCount(posList.Count);
        // Starts with the highlight color; the branch below may replace it with the lose color.
        rendere.SetColors(TOURNAMENT_LINE_COLOR, TOURNAMENT_LINE_COLOR);

        for (var i = 0; i < posList.Count; i++)
        {
            rendere.SetPosition(i, posList[i]);
        }

        // コマの位置を更新する
        if (posList.Count - 1 > 0)
        {
            // The icon moves only when the line has at least 2 vertices, and it is placed at the
            // last vertex, the tip.
            var pos = posList[posList.Count - 1];
            this.m_moveIconRoot[index].transform.localPosition = pos;
            this.m_moveIconRoot[index].gameObject.SetActive(true);
        }

        // チャレンジ対象より前段数でやっつけられてたら、グレーに
        if (currentStairs != maxStairs)
        {
            // ラインをグレーに
            rendere.SetColors(TOURNAMENT_LOSE_LINE_COLOR, TOURNAMENT_LOSE_LINE_COLOR);

            // コマもグレーに
			var iconList = m_moveIconRoot[index].GetComponentsInChildren<exSprite>(true);
            // Example: with a maximum of 3, an entrant at 2 gets the lose color and gray sprites,
            // including sprites on inactive children.
            foreach(var it in iconList){
                it.color = Color.gray;
            }
        }
		else
		{
			var iconList = m_moveIconRoot[index].GetComponentsInChildren<exSprite>(true);
			// Resets the sprites to white, because the icons are reused across mode switches and
			// may still be gray from the previous mode.
			foreach(var it in iconList){
				it.color = Color.white;
			}
		}
    }
    
	/// <summary>
	/// サブミッションボタン押下
	/// </summary>
	/// <param name="button"></param>
    private void OnPressSubMissionButton(EX2D_Button button)
    {
        // ボタンから遷移していない場合には、最下段のデータを探しに行く
        if (this.m_nextQuest == null)
        {
            // Falls back to the last quest of the current mode, the same choice setup makes.
            GameManager gameMgr = GameManager.GetInstance();
            var questDataList = m_questDict[gameMgr.GetCurrentDifficultyMode()];
            m_nextQuest = (QuestDataForEventDungeon)questDataList[questDataList.Count - 1];
        }

        // サブミッション確認は、挑戦可能な最下段の情報で行う
		if(this.m_nextQuest.onlyTalkFlg == 1 || 
			this.m_nextQuest.subMissionDataList == null || 
			this.m_nextQuest.subMissionDataList.Length <= 0){
			// No dialog opens for talk-only quests or when the quest has no sub-missions.
			return;
		}

		// The dialog is instantiated from Resources without a parent and opened with the target
		// quest.
		GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalSubMissionDialog"));
		EventPortalSubMissionDialog dialog = dialogObj.GetComponent<EventPortalSubMissionDialog>();

		dialog.Open(m_nextQuest);
    }

	/// <summary>
	/// 戻るボタン押下
	/// </summary>
	/// <param name="button"></param>
    private void OnPressBackButton(EX2D_Button button)
    {
        EventPortalManager portalMgr = EventPortalManager.GetInstance();
        EventPortalUI portalUI = portalMgr.GetPortalUI();

        // 戻るボタンが使用可能な場合だけ処理を受け付ける
		if (portalUI == null || portalUI.isPressBackEnable == false)
        {
            return;
        }

		switch(this.m_state)
		{
			// Returns from the quest list: hides the list and the character, restores and
			// refreshes the mode button, then redraws the bracket through the user-trigger path,
			// which also saves the current mode as the user's choice.
			case STATE.QUESTLIST:
				portalMgr.ShowCover();
				portalUI.HideQuestList();
				portalUI.MoveChara(false);

                // 戻ってきたら、難易度切り替えボタンを復旧させる
                SetActiveDifficultyButton(true);
                var currentDifficultyMode = EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode();


                CreateSwitchModeButton(currentDifficultyMode, m_questDict.Keys.ToArray<DifficultyMode>());
                SwitchDifficultyMode(currentDifficultyMode);

				ChangeState(STATE.TOURNAMENT);
				break;

			// Disables the pressed button so it cannot fire again during the 0.2 s shrink. iTween
			// then calls OnCompleteClose on this GameObject.
			case STATE.TOURNAMENT:
				portalMgr.ShowCover();
				button.ButtonEnable = false;
				
				// 縮小して終了
				iTween.ScaleTo(this.gameObject, iTween.Hash("y", 0.0f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteClose", "oncompletetarget", this.gameObject));
				break;
		}
    }

	/// <summary>
	/// 挑戦開始ボタン押下
	/// </summary>
	/// <param name="button"></param>
	private void OnPressedNext(EX2D_Button button)
	{
		// There is no target until SetupTournamentUI has run.
		if(this.m_nextQuest == null) {
			return;
		}

        // デッキ選択画面からはこの画面に来れない.
        if(EventPortalManager.GetInstance().GetScene() == EventPortalManager.SCENE.CHOOSE_DECK)
        {
            return;
        }

        // ストーリーだけみるときの処理
		if (this.m_nextQuest.onlyTalkFlg == 1) {
			EventPortalManager portalMgr = EventPortalManager.GetInstance();
			EventPortalUI portalUI = portalMgr.GetPortalUI();
			portalUI.OnPressedOnlyTalkQuest (this.m_nextQuest);
		}
		else {
			EventPortalManager portalMgr = EventPortalManager.GetInstance();
			EventPortalUI portalUI = portalMgr.GetPortalUI();
            portalUI.SelectedQuestData(this.m_nextQuest, this.m_questIndex);
		}        

		// ボタン消す
		SetActiveDifficultyButton(false);
	}
	
	/// <summary>
	/// 苦手対策ボタン押下
	/// </summary>
	/// <param name="button"></param>
	private void OnPressedReflect(EX2D_Button button)
	{
		// Sends the mode button back to z -200, behind the front images, before the quest list
		// opens.
		ChangeDifficultButtonPos(false);

		EventPortalManager portalMgr = EventPortalManager.GetInstance();
		portalMgr.ShowCover();

		// UI更新
		EventPortalUI portalUI = portalMgr.GetPortalUI();
        portalUI.SetupQuestList();

		// ボタン消す
		SetActiveDifficultyButton(false);

		// Entering QUESTLIST disables the reflect and next buttons until the back button restores
		// TOURNAMENT.
		ChangeState(STATE.QUESTLIST);
	}

	/// <summary>
	/// 画面終了時に呼ばれる
	/// </summary>
	private void OnCompleteClose()
	{
		// コールバックがあったら発火して終了
        if (this.m_onCloseComp != null)
        {
            // The callback is cleared before the object is destroyed, so it fires at most once.
            this.m_onCloseComp();
            this.m_onCloseComp = null;
        }

        Destroy(this.gameObject);
	}

    /// <summary>
    /// 見せない
    /// </summary>
    public void TurnOffButton()
    {
        // These buttons are deactivated as whole GameObjects, so ChangeState, which only toggles
        // ButtonEnable, does not bring them back.
        this.m_reflectButton.gameObject.SetActive(false);
        this.m_nextButton.gameObject.SetActive(false);
        this.m_backButton.gameObject.SetActive(false);
    }

    public void SetSchoolNameByList(List<GameObject> schoolObj)
    {
        // Does nothing unless the list has exactly one object per plate anchor.
        if (m_namePlateRoot == null || schoolObj.Count != m_namePlateRoot.Length)
        {
            return;
        }

        for (int i = 0; i < m_namePlateRoot.Length; i++)
        {
            // Reparents the caller's objects in the same way CreateUiParts places bundle plates,
            // at a local z of -10.
            var trans = schoolObj[i].transform;
            trans.parent = m_namePlateRoot[i];
            trans.localPosition = Vector3.back * 10.0f;
            trans.localScale = Vector3.one;
        }
    }

	/// <summary>
	/// トロフィーObjectを設定する
	/// </summary>
	/// <param name="TrophyObj"></param>
	public void SetTrophyObjObj(GameObject TrophyObj)
	{
		// Does nothing without an anchor or an object.
		if (m_trophy_LOC == null || TrophyObj == null)
		{
			return;
		}

		var trans = TrophyObj.transform;
		trans.parent = m_trophy_LOC;
		// An externally supplied trophy sits at a local z of -10, whereas the bundle trophy sits
		// at the anchor's origin.
		trans.localPosition = Vector3.back * 10.0f;
		trans.localScale = Vector3.one;
	}

	private void SetButtonTextColor(Transform _textLOC, Color _color)
	{
		// text生成
		if(_textLOC.childCount>0){
			// Enumerating a Transform visits only its direct children; children without an
			// exSprite are skipped, and Commit is called after each color change.
			foreach (Transform text in _textLOC.transform){
				var spr = text.GetComponent<exSprite>();
				if (spr != null){
					spr.color = _color;
					spr.Commit ();
				}
			}
		}
	}

	/// <summary>
	/// 難易度ボタン・位置を変える
	/// </summary>
	/// <param name="isFront"></param>
	public void ChangeDifficultButtonPos(bool isFront)
	{
		//難易度ボタンが存在していなかったら何もしない
		if (m_difficultyButtonObj == null) {
			// Does nothing before CreateSwitchModeButton has created the button.
			return;
		}

		// Keeps x and y and changes only the depth: -600 brings the button to the front, and -200
		// places it behind the front images.
		var output = m_difficultyButtonObj.transform.localPosition;
		if(isFront){
			// ボタンを手前におく
			m_difficultyButtonObj.transform.localPosition = new Vector3(output.x, output.y, -600);
		}else{
			// 手前の画像の後ろに
			m_difficultyButtonObj.transform.localPosition = new Vector3(output.x, output.y, -200);
		}
	}

	/// <summary>
	/// 難易度ボタンを出力するかを決める
	/// </summary>
	/// <param name="isActive"></param>
	public void SetActiveDifficultyButton(bool isActive)
	{
		//難易度ボタンが存在していなかったら何もしない
		if (m_difficultyButtonObj != null) {
			// Does nothing before the button has been created.
			m_difficultyButtonObj.SetActive(isActive);
		}
	}
}
