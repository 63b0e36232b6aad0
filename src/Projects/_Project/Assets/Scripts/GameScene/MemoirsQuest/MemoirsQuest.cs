/*
 * Drives the memoirs list window. A public Open overload stores a list and a close callback,
 * builds the quest list and its touch collider, fetches event button images, then chains iTween
 * completion methods (called by name on this gameObject) through title, window and list animations
 * until the state reaches SELECT or SELECT_QUEST. Picking an entry requests its talk data: talk
 * types 1, 2, 4 and 5 play a story prologue and reopen the list, while type 3 fetches the quest
 * list, stores the matching quest and talk script in GameManager and closes. The helper, deck and
 * confirm path runs through ChangeState, which decides which buttons respond, and leads to an
 * event dungeon step request whose result chooses between error dialogs, crystal use and closing
 * into the game. Fields such as current_quest_index, current_quest_data, selectedHelperUserId and
 * token carry the player's choices between these callbacks.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MemoirsQuest : EL_Singleton<MemoirsQuest>
{
    ///メモリーズ話ファイル
    private ListMemoirsTalkData m_listMemoirsTalkData;

	// ----- インスペクタメンバ変数 -----
	///   TitleWindow　タイトルオブジェクト
	 [SerializeField]
    GameObject obj_title_quest;
	
	///   TitleWindow 『Lv』関係のタイトルオブジェクト
	 [SerializeField]
	GameObject obj_title_level;
	
	///   TitleWindow タイトルオブジェクト
	[SerializeField]
	GameObject obj_title;
	
	///   TitleWindow ウィンドウオブジェクト
	 [SerializeField]
	GameObject obj_window;
	
	///   TitleWindow　クエストリストオブジェクト
	[SerializeField]
	GameObject obj_questListRoot;
	
	///   TitleWindow デッキセレクター
	[SerializeField]
	DeckSelector Deck;
	
	///   TitleWindow ヘルパーリストマネージャー
	[SerializeField]
	HelperListManager helperList;
	
	///   TitleWindow ボタンYES
	[SerializeField]
	EX2D_Button ButtonYes;
	
	///   TitleWindow ボタンNO
	[SerializeField]
	EX2D_Button ButtonNo;
	
	///   TitleWindow 戻るボタン
	[SerializeField]
	EX2D_Button ButtonBack;
	
	///   TitleWindow タイトル
	[SerializeField]
	SysFontText m_titleText;
	
	///   TitleWindow 詳細
	[SerializeField]
	SysFontText m_detailText;
	
	///   TitleWindow クエストが見つかりませんでした。
	 [SerializeField]
	exSpriteFont m_NotFoundText;
	
	///   TitleWindow ヘルパーリストタイトル
	[SerializeField]
	GameObject helperTitleObject;
	
	///   TitleWindow ヘルパーリスト用のタイトル
	[SerializeField]
	exSpriteFont helperTitle;
	
	///   TitleWindow ヘルパーリストタッチコリジョン
	[SerializeField]
	TouchCollision helperTouchCollision;
	
	///   TitleWindow (限界突破カード表示用)
	[SerializeField]
	Camera scrollViewCamera;
	
	// ----- エラー対応によって増えたメンバー変数ここから-----
	
	///   エラー対応-カメラ
	 [SerializeField]
	GameObject	obj_quest_list_window;
	
	///   TitleWindow キャラ
	 [SerializeField]
 	GameObject m_Chara;
	
	///   TitleWindow バナー画像
	 [SerializeField]
	GameObject m_BannerImage;
	
	///   TitleWindow タイトル背景
	 [SerializeField]
	GameObject m_BannerBG;
	

	// ----- プライベートメンバ変数 -----
	private TYPE										type;
	/// <summary>
	/// Set by both public Open overloads and called from OnCloseComplete with the close result.
	/// Each Open overwrites it, so only the latest caller is notified.
	/// </summary>
	private OnCloseCompleteDelegate		onCloseCompleteDelegate;
	/// <summary>
	/// Row objects that are animated, enabled and destroyed by index. obj_list_pos holds their rest
	/// positions at matching indices, so both lists must stay the same length and order.
	/// </summary>
	private List<GuildEventQuestList>				obj_list;
	private List<Vector2>								obj_list_pos;
	
	///   メモリーズデータリスト
 	private List<MemoirsData>			m_DungeonDataList;
	/// <summary>
	/// Assigned only by the ArrayList overload of Open. Its Count decides whether the not-found
	/// text shows when type is LEVEL.
	/// </summary>
	private ArrayList					m_LevelList;
	/// <summary>
	/// Set in OnPressedLevelList. It selects which row moves, which quest m_questList shows or
	/// hides, and is passed to Close as the result given to the close callback.
	/// </summary>
	private int							current_quest_index;
	/// <summary>
	/// Cast from GameManager's quest list. The deck setup, the prologue texture scan and every step
	/// request read it.
	/// </summary>
	private QuestDataForEventDungeon	current_quest_data;
	
	///   リストのデフォルトY位置
	public float						list_default_y = 130;
	
	///   リストの1行あたりの高さ
	public float						list_line_height = 87.5f;
	/// <summary>
	/// Stays false until the first OnOpenComplete. While false, opening scales the title up from
	/// zero and slides the back button; after that, reopening skips both.
	/// </summary>
	private bool						m_isInitialize;
	/// <summary>
	/// Read only in PlayOpenAnimation. When the window is already initialized and this is true,
	/// reopening animates this gameObject's y scale instead of calling OnExplainComplete directly.
	/// </summary>
	private bool						m_isPrologue;
	private TouchCollision				m_questCol;
	private QuestListManager			m_questList;
	/// <summary>
	/// Regenerated on each PlayOpenAnimation and sent with every step request, including retries
	/// and the retry after crystal use. All attempts within one opening therefore share a token.
	/// </summary>
	private string						token = string.Empty;
	/// <summary>
	/// Stays -1 until a helper is tapped. It is then passed to HiddenItem, Reposition and every
	/// step request.
	/// </summary>
	private int							selectedHelperUserId = -1;
	private bool 						isHelperSelected;
	/// <summary>
	/// Written only by ChangeState. OnPressedYes and OnPressedNo compare against it to ignore
	/// presses during confirmation.
	/// </summary>
	private STATE						currentState;
	/// <summary>
	/// The card tap callbacks on the helper list and on the deck clear and restore this flag. Both
	/// read it through IsEnableToViewCharaStatus, so a status view opened from one list blocks the
	/// other.
	/// </summary>
	private bool 						m_isEnableToViewCharaStatus = true;
	/// <summary>
	/// Re-entry guard for OnPressedLeveTalkScriptlList. It is cleared on talk request failure, when
	/// the prologue closes, or in OnCloseComplete.
	/// </summary>
	private bool 						isPressLevelTalkScript;
	/// <summary>
	/// Cleared when a list entry is pressed and restored in OnCloseComp once the window has shrunk,
	/// so the back button cannot close the window during that animation.
	/// </summary>
	private bool 						m_canPushBackButton = true;

#region EVENT HANDLER
	/// <summary>
	/// Passed to the helper list and the deck as tap callbacks, together with the reset and query
	/// methods below.
	/// </summary>
	public void SetViewCharaStatusFlag()
	{
		m_isEnableToViewCharaStatus = false;
	}
	
	public void ResetViewCharaStatusFlag()
	{
		m_isEnableToViewCharaStatus = true;
	}
	
	public bool IsEnableToViewCharaStatus()
	{
		return m_isEnableToViewCharaStatus;
	}

#endregion EVENT HANDLER

								

	// ----- メンバー関数 -----
	
	/**
	* @par 初期化した時
	*/
	protected override void Initialize() 
	{
	
	}
	
	/**
	* @par オブジェクトが動作をする前に最初に呼ばれる
	*/
	void Awake()
	{
	
	}
	
	/**
	* @par オブジェクトが動作し始める直前に呼ばれる
	*/
	void Start()
	{
	
	}
	
	/**
	* @par メモリーズリスト画面開く
	*
	* @param _list リスト
	* @param handle CallBackMethod
	*/
	public void Open(List<MemoirsData> _data_list, OnCloseCompleteDelegate handle)
	{
		// A null list is replaced with an empty one so that Open() can read Count and loop over it
		// without checks. A non-null list is kept by reference, not copied.
		if(_data_list == null){
			m_DungeonDataList = new List<MemoirsData>();
		}
		else{
			m_DungeonDataList = _data_list;
		}
	
		type = TYPE.DUNGEON;
		onCloseCompleteDelegate = handle;
		Open();
	}
	
	/**
	* @par メモリーズリスト画面開く
	*
	* @param _list リスト
	* @param handle CallBackMethod
	*/
	public void Open(ArrayList _data_list, OnCloseCompleteDelegate handle)
	{
		// Stored as given; Open() reads its Count when type is LEVEL.
		m_LevelList = _data_list;
		
		type = TYPE.LEVEL;
		onCloseCompleteDelegate = handle;
		Open();
	}
	
	/**
	* @par メモリーズリスト画面開くオープン
	*/
	private void Open()
	{
		m_titleText.Text = GameString.GetString("MEMORIES_QUEST_TITLE");
		m_detailText.Text = GameString.GetString("MEMORIES_QUEST_DETAIL");
		obj_list = new List<GuildEventQuestList>();
		obj_list_pos = new List<Vector2>();
		
		int count = 0;
		bool is_NotFoundText_Active = false;
		// The not-found label uses the Count of whichever list matches type. A count of zero or
		// less shows the label.
		if( type == TYPE.DUNGEON )
		{
			count = m_DungeonDataList.Count;
		}
		else
		{
			count = m_LevelList.Count;
		}
		
		obj_title_quest.SetActive(type == TYPE.DUNGEON);
		obj_title_level.SetActive(type == TYPE.LEVEL);
		is_NotFoundText_Active = count <= 0;

		m_NotFoundText.gameObject.SetActive( is_NotFoundText_Active );
		Deck.gameObject.SetActive(false);
		// The collider and list prefabs are instantiated only on the first open and reused
		// afterwards. After the list is reparented under the collider, its original prefab local
		// position is added to its new local position.
		if (m_questCol == null) {
			m_questCol = ((GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestListCollision"))).GetComponent<TouchCollision>();
			m_questCol.transform.parent = obj_questListRoot.transform;
			m_questCol.transform.localPosition = new Vector3(0, 0, -1);
		}
		if (m_questList == null) {
			m_questList = ((GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestList"))).GetComponent<QuestListManager>();
			Vector3 position = m_questList.transform.localPosition;
			m_questList.transform.parent = m_questCol.transform;
			m_questList.transform.localPosition += position;
			m_questList.Initialize(this);
		}
		
		// Setup and SetMemoirsData run on every open with OnPressedQuestList as the row callback,
		// so the rows reflect the latest list.
		m_questList.Setup();
		m_questList.SetMemoirsData(	m_DungeonDataList, OnPressedQuestList		);
		
		// The collider forwards touches and swipes to the list object through the method names
		// "OnTouch" and "OnSwipe".
		m_questCol.Initialize(m_questList.gameObject, "OnTouch", "OnSwipe", 16.0f);
		
		// Before the first open, the title is kept at zero scale so it stays hidden while button
		// images load; PlayOpenAnimation grows it later.
		if (!m_isInitialize) {
			obj_title.transform.localScale = Vector3.zero;
		}

		// The set removes duplicate button image names, so each distinct image is requested once.
		// For example, three entries sharing one name produce a single path.
		HashSet<string> eventQuestButtonSet = new HashSet<string>();
		for (int i = 0, max = m_DungeonDataList.Count; i < max; ++i)
		{
			MemoirsData memoirsData = m_DungeonDataList[i];
			if (!String.IsNullOrEmpty(memoirsData.eventQuestButtonAll))
			{
				eventQuestButtonSet.Add(memoirsData.eventQuestButtonAll);
			}
		}

		int count2 = eventQuestButtonSet.Count;
		if (count2 > 0)
		{
			List<string> imageList = new List<string>(eventQuestButtonSet);
			PathManager pm = EL_Singleton<PathManager>.GetInstance();
			for( int i = 0 ; i < count2 ; i++ )
			{
				// Each name is replaced in place by its full EVENT_LIST path; the list order
				// follows the set's enumeration order.
				imageList[ i ] = pm.GetImagePath( imageList[ i ], PathManager.ImageHeader.EVENT_LIST );
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath( imageList, delegate( int result, Texture2D[] textureArray )
			{
				// On a failed download the buttons keep their default art, and the window still
				// opens.
				if (result < 0)
				{
					PlayOpenAnimation();
					return;
				}
				
				// Textures are matched to rows by index i, so m_questList.QuestObjList must follow
				// the order of m_DungeonDataList.
				for (int i = 0, max = m_DungeonDataList.Count; i < max; ++i)
				{
					MemoirsData data = m_DungeonDataList[i];
					if (!String.IsNullOrEmpty(data.eventQuestButtonAll))
					{
						// Array.Find returns the first texture whose file name without extension
						// equals the entry's image name, or null. For example, a texture named
						// "btn_a.png" matches "btn_a".
						Texture2D tex = Array.Find(textureArray, delegate (Texture2D checkTex) { return Path.GetFileNameWithoutExtension(checkTex.name) == data.eventQuestButtonAll; });
						if (tex != null)
						{
							var quest = m_questList.QuestObjList[i].GetComponent<MemoreisScriptList>();
							quest.SetEventButtonImg(tex, data.isShowTitleText);
						}
					}
				}
				
				PlayOpenAnimation();
			} , 0);
		}
		else
		{
			PlayOpenAnimation();
		}
	}
	
	/**
	* @brief オープンアニメーション
	*/
	private void PlayOpenAnimation()
	{
		// On the first open, the window's y scale is flattened to 0 and the title grows over 0.2
		// s. iTween then calls OnExplainComplete by name on this gameObject.
		if (!m_isInitialize) {
			obj_title.transform.localScale = Vector3.zero;
			obj_window.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
			
			iTween.ScaleTo(obj_title, iTween.Hash(
					"scale",		Vector3.one,
					"islocal",		true,
					"time",			0.2f,
					"easetype",		iTween.EaseType.easeInOutQuad,
					"oncomplete",	"OnExplainComplete",
					"oncompletetarget",	gameObject
				));
		} else {
			if (m_isPrologue) {
				iTween.ScaleTo(gameObject, iTween.Hash(
						"y",			1.0f,
						"time",			0.2f,
						"easetype",		iTween.EaseType.easeInOutQuad,
						"oncomplete",	"OnExplainComplete",
						"oncompletetarget",	gameObject
					));
			} else {
				OnExplainComplete();
			}
		}
		
		// Widens the helper collider to the visible screen width in UI units: twice the
		// orthographic size gives the height, and multiplying by the aspect ratio gives the width.
		// For example, size 320 at 1136x640 gives 640 * 1.775 = 1136.
		BoxCollider col = helperTouchCollision.GetComponentInChildren<BoxCollider>();
		if (col != null) {
			float x = (EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize * 2f) *
										((float)Screen.width / (float)Screen.height);
			Vector3 size = col.size;
			col.size = new Vector3(x, size.y, size.z);
		}
		
		token = Utils.GenerateQuestToken();
		
		// OPEN falls into ChangeState's default branch, so every button is disabled while the
		// opening animations run.
		ChangeState(STATE.OPEN);
	}
	
	/**
	* @par 説明画像アニメーション完了
	*/
	private void OnExplainComplete()
	{
		// The list opens and the window's y scale grows in parallel over 0.2 s; the window
		// animation then calls OnQuestWindowComplete.
		m_questList.OpenList(0.2f);
		iTween.ScaleTo(obj_window, iTween.Hash(
				"y",			1.000000f,
				"time",			0.2f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncomplete",	"OnQuestWindowComplete",
				"oncompletetarget",	gameObject
			));
	}

	/**
	* @par ウィンドウアニメーション完了
	*/
	private void OnQuestWindowComplete()
	{
		// Rows slide to x 0 with a 0.1 s stagger. Only the last row names OnOpenComplete as its
		// completion; the others name "dummy". With three rows, starts are at 0, 0.1 and 0.2 s and
		// the last one finishes at 0.4 s.
		for (int i = 0; i < obj_list.Count; i++) {
			iTween.MoveTo(obj_list[i].gameObject, iTween.Hash(
					"x",			0,
					"islocal",		true,
					"time",			0.2f,
					"delay",		i * 0.1f,
					"easetype",		iTween.EaseType.linear,
					"oncomplete",	i != (obj_list.Count - 1) ? "dummy" : "OnOpenComplete",
					"oncompletetarget",	gameObject
				));
		}
		// On the first open the back button slides 500 units right. With no rows, that slide
		// carries OnOpenComplete. Later opens with no rows call OnOpenComplete directly and leave
		// the button where the first open put it.
		if (!m_isInitialize) {
			if (obj_list.Count == 0) {
				iTween.MoveTo(ButtonBack.gameObject, iTween.Hash(
						"x",			ButtonBack.transform.localPosition.x + 500.000000f,
						"islocal",		true,
						"time",			0.2f,
						"easetype",		iTween.EaseType.easeInOutQuad,
						"oncomplete",	"OnOpenComplete",
						"oncompletetarget",	gameObject
					));
			} else {
				iTween.MoveTo(ButtonBack.gameObject, iTween.Hash(
						"x",			ButtonBack.transform.localPosition.x + 500.000000f,
						"islocal",		true,
						"time",			0.2f,
						"easetype",		iTween.EaseType.easeInOutQuad
					));
			}
		} else {
			if (obj_list.Count == 0) {
				OnOpenComplete();
			}
		}
	}

	/**
	* @par オープンアニメーション完了
	*/
	private void OnOpenComplete()
	{
		// DUNGEON moves to SELECT, and LEVEL moves to SELECT_QUEST and enables the list menu.
		// HELPER changes no state here.
		m_isInitialize = true;
		if (type == TYPE.DUNGEON) {
			ChangeState(STATE.SELECT);
		} else {
			if (type == TYPE.LEVEL) {
				ChangeState(STATE.SELECT_QUEST);
				m_questList.SetQuestListMenuActive(true);
			}
		}
	}
	
	/**
	* @par クローズ
	*/
	private void Close(int result)
	{
		// Shrinks the whole gameObject in y over 0.3 s. oncompleteparams forwards result to
		// OnCloseComplete, which passes it to the close callback.
		ChangeState(STATE.CLOSE);
		m_questList.CloseList(0.3f);
		iTween.ScaleTo(gameObject, iTween.Hash(
				"y",			0,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncomplete",	"OnCloseComplete",
				"oncompletetarget",	gameObject,
				"oncompleteparams",	result
			));
	}

	/**
	* @par クローズ
	*/
	public void CloseWindow( int result )
	{
		// Unlike Close, this shrinks only obj_window, and its completion goes to OnCloseDeck,
		// which also hides helper items, the list window and the back button. The back button and
		// the network error dialog call it with -1.
		ChangeState( STATE.CLOSE );
		m_questList.CloseList( 0.3f );
		iTween.ScaleTo( obj_window, iTween.Hash(
				"y",			0,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncomplete",	"OnCloseDeck",
				"oncompletetarget",	gameObject,
				"oncompleteparams",	result
			) );
	}
	
	/**
	* @par クローズ
	*/
	private void OnCloseDeck(int result)
	{
		// The close callback runs before the helper items, the list window and the back button are
		// hidden.
		OnCloseComplete(result);
		
		helperList.HiddenItem(0.0f,selectedHelperUserId);
		
		// ヘルパー選択肢外す
		obj_quest_list_window.SetActive( false );
		
		//戻るボタン
		ButtonBack.gameObject.SetActive( false );
	}
	
	/**
	* @par クローズ完了
	*/
	private void OnCloseComp()
	{
		// Completion of the shrink started in OnPressedQuestList. It hides the same objects as
		// OnCloseDeck but does not call the close callback, and it re-enables the back button.
		helperList.HiddenItem(0.0f,selectedHelperUserId);
		
		// ヘルパー選択肢外す
		obj_quest_list_window.SetActive( false );
		
		//戻るボタン
		ButtonBack.gameObject.SetActive( false );		
		
		m_canPushBackButton = true;
	}
	
	/**
	* @par デッキを開く
	*/
	private void OpenDeck()
	{
		// Reverses OnPressedQuestList's shrink. ChangeState(OPEN) disables every button, and no
		// iTween completion follows, so the state stays OPEN until another ChangeState.
		ChangeState(STATE.OPEN);
		m_questList.OpenList(0.3f);
		iTween.ScaleTo(obj_window, iTween.Hash(
				"y",		1,
				"time",		0.3f,
				"easetype",	iTween.EaseType.easeInOutQuad,
				"oncompletetarget",	gameObject
			));
		
		obj_quest_list_window.SetActive( true );
		// Enabled directly after ChangeState(OPEN) disabled it, so the back button works while the
		// list is open again.
		ButtonBack.gameObject.SetActive(true);
		ButtonBack.ButtonEnable = true;
	}
	
	/**
	* @par ヘルパーリストをクローズ
	*/
	private void CloseHelperList(int result)
	{
		// Brings the quest collider back and hides the helper title, then shrinks the window and
		// passes result through to OnCloseComplete.
		ChangeState(STATE.CLOSE);
		helperList.CloseScaleAnimation();
		m_questCol.gameObject.SetActive(true);
		helperTitleObject.SetActive(false);
		iTween.ScaleTo(	obj_window, iTween.Hash(
				"y",			0,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncomplete",	"OnCloseComplete",
				"oncompletetarget",	gameObject,
				"oncompleteparams",	result
			));
	}
	
	/**
	* @par クローズ完了
	* 次のアニメーションに移る
	*/
	private void OnCloseComplete(int result)
	{
		// Destroys the rows, then notifies the caller if a callback was given. Clearing the talk
		// guard afterwards lets the next opening accept a press.
		for (int i = 0; i < obj_list.Count; ++i) {
			Destroy(obj_list[i].gameObject);
		}
		
		if( onCloseCompleteDelegate != null )
		{
			onCloseCompleteDelegate(result);
		}
		
		isPressLevelTalkScript = false;
	}
	
	/**
	* @par ボタンが押された
	*
	* @param result 押された場所
	*/ 
	private void OnPressedQuestList(int result)
	{
		// The talk request starts first; the list and window then shrink in parallel with that
		// request, and back presses stay blocked until OnCloseComp.
		m_canPushBackButton = false;
		OnPressedLeveTalkScriptlList(result);
		m_questList.CloseList(0.3f);
		iTween.ScaleTo(obj_window, iTween.Hash(
				"y",			0,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncompletetarget",	gameObject,
				"oncomplete",	"OnCloseComp"
			));
	}

	/**
	* @par ボタンが押された
	*
	* @param result 押された場所
	*/ 
	private void OnPressedLevelList(int result)
	{
		m_questList.SetQuestListMenuActive(false);
		// A negative result closes the whole window with that value. Otherwise the index selects
		// from GameManager's quest list, and the cast to QuestDataForEventDungeon throws if the
		// entry has another type.
		if (result >= 0) {
			current_quest_index = result;
			current_quest_data = (QuestDataForEventDungeon)EL_Singleton<GameManager>.GetInstance().GetQuestDataList()[current_quest_index];
			OpenDialog();
		} else {
			Close(result);
		}
	}
	
	/**
	* @par ボタンが押された
	*
	* @param result 押された場所
	*/ 
	public void OnPressedLeveTalkScriptlList(int result)
	{
		// Ignores repeated presses until one of the paths below clears the flag.
		if(isPressLevelTalkScript)
		{
			return;
		}
		
		isPressLevelTalkScript = true;
		
		// A negative result is handed straight to AreaManager.
		if (result < 0)
		{
			EL_Singleton<AreaManager>.GetInstance().OnMemoirsQuestCloseComplete(result);
			return;
		}
				
		MemoirsData MemoirsDataTemp = m_DungeonDataList[ result ];
		
		// 会話前BGMを取得する為にここで取得
		EL_Singleton<GameManager>.GetInstance().CurrentMemoirs = m_DungeonDataList[ result ];
		
		// クエストに入らないタイプの話
		if (MemoirsDataTemp.talkType == 1 || MemoirsDataTemp.talkType == 2 || MemoirsDataTemp.talkType == 4 || MemoirsDataTemp.talkType == 5)
		{
			// The BGM playing now is captured and passed on as the BGM to restore after the
			// prologue.
			int endBgm = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;

			// 一覧表示が成功と同時処理を終わらせる
			NetworkRequestManager.GetInstance().requestListTalkDataMemoirs( MemoirsDataTemp, delegate( int resultStatus, ListMemoirsTalkData listMemoirsTalkData )
			{
				// Failure, missing data or an empty script list reopens the list instead of
				// playing a talk.
				if( resultStatus < 0 || listMemoirsTalkData == null || listMemoirsTalkData.talkScript == null || !listMemoirsTalkData.talkScript.Any() )
				{
					OpenDeck();
					m_questList.SetEnableScroll();
					isPressLevelTalkScript = false;
					return;
				}
				// Only the first script entry is played for these talk types.
				ListMemoirsTalkData.TalkScript talkScript = listMemoirsTalkData.talkScript[0];
				// ストーリー会話
				ShowStoryPrologue(
					talkScript.talkText,
					talkScript.talkImg,
					delegate ()
					{
						OpenDeck();
						m_questList.SetEnableScroll();
						isPressLevelTalkScript = false;
					},
					endBgm,
					talkScript.talkSound,
					talkScript.talkSE,
					EL_Singleton<GameManager>.GetInstance().IsNeedTalkBackImg(),
					talkScript.id);
			} );
		}
		// クエストに入る会話
		else if (MemoirsDataTemp.talkType == 3)
		{
			// 一覧表示が成功と同時処理を終わらせる
			NetworkRequestManager.GetInstance().requestListTalkDataMemoirs( MemoirsDataTemp, delegate( int resultStatus, ListMemoirsTalkData listMemoirsTalkData )
			{
				// Type 3 needs only a non-null response; its talkScript list is copied later
				// without a count check.
				if( resultStatus < 0 || listMemoirsTalkData == null )
				{
					OpenDeck();
					m_questList.SetEnableScroll();
					isPressLevelTalkScript = false;
					return;
				}
				// Kept in a field because DelegateQuestDataList and its retries read stageId,
				// questId, stageName and talkScript from it.
				m_listMemoirsTalkData = listMemoirsTalkData;

				// クエストデータ一覧取得
				NetworkRequestManager.GetInstance().requestQuestDataList( m_listMemoirsTalkData.stageId, AbstractNetworkAction.userId, 
					delegate( int _result, ArrayList _list ){ DelegateQuestDataList( _result , _list ); } );
			} );
		}
		else
		{
			// Any other talkType hands the index to AreaManager, the same as a negative result.
			EL_Singleton<AreaManager>.GetInstance().OnMemoirsQuestCloseComplete(result);
		}
	}
	
	private void DelegateQuestDataList( int result, ArrayList _list )
	{
		// エラー
		if( result < 0 )
		{
			// On error, some codes switch to the world scene. Otherwise a yes/no dialog appears: 0
			// closes the window with -1, and any other answer repeats the same request with the
			// stored stageId.
			GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
			if( gameManager.IsNeedAreaEventGoToWorld( result ) )
			{
				gameManager.ChangeScene( GameManager.SceneState.WORLD );
			}
			else
			{
				DialogManager DialogManagerTemp = EL_Singleton<DialogManager>.GetInstance( );
				DialogManagerTemp.InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate( int _result ) {
					if(_result == 0)
					{
						CloseWindow( -1 );
					}
					else
					{
						NetworkRequestManager.GetInstance().requestQuestDataList( m_listMemoirsTalkData.stageId, AbstractNetworkAction.userId, 
						delegate( int __result, ArrayList __list ){ DelegateQuestDataList( __result , __list ); } );
					}
				}, 0 );
			}
		}
		else
		{
			// (これが成功した時点で)ここからデータを取り出す
			QuestData questData = new QuestData();
			
			// クエストデータから値取り出し
			foreach( QuestData QuestDataTemp in _list )
			{
				// Takes the first quest whose id equals the talk data's questId. If none matches,
				// the default QuestData created above is stored.
				if( QuestDataTemp.id == m_listMemoirsTalkData.questId )
				{
					// 取得した
					questData = QuestDataTemp;
					
					// 見つけた
					break;
				}
			}
			
			// ゲームマネージャー呼び出し
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			
			if( questData != null )
			{
				// The stage title comes from the talk data rather than from the quest list.
				questData.stageTitle = m_listMemoirsTalkData.stageName;
			}
			
			// クエストデータ保管
			gm.SetCurrentQuestData( questData );
			
			// クエストモード選択
			gm.SetQuestMode(GameManager.QUEST_MODE.EVENT_TALK_SCRIPT);
			
			// クエスト拡張モード
			gm.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
			
			// PVN拡張モード
			gm.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
							
			// 会話データを入れる
			List<TalkScriptData> talkScriptList = new List<TalkScriptData>();
			
			// Copies each script entry into a TalkScriptData, keeping the order, so GameManager
			// receives the talk in sequence.
			foreach( ListMemoirsTalkData.TalkScript TalkScriptTemp in m_listMemoirsTalkData.talkScript )
			{
				TalkScriptData TalkScriptDataTemp = new TalkScriptData();
				TalkScriptDataTemp.talkText = TalkScriptTemp.talkText;
				TalkScriptDataTemp.imgList = TalkScriptTemp.talkImg;
				TalkScriptDataTemp.soundList = TalkScriptTemp.talkSound;
				TalkScriptDataTemp.seList = TalkScriptTemp.talkSE;
				TalkScriptDataTemp.id = TalkScriptTemp.id;
				TalkScriptDataTemp.uiType = TalkScriptTemp.uiType;
				talkScriptList.Add(TalkScriptDataTemp);
			}
			
			gm.SetTalkScriptList(talkScriptList);
			
			// Closes the whole window and passes current_quest_index to the close callback.
			Close( current_quest_index );
		}
	}
	
	/**
	* @par　ストーリープロローグ
	*
	* @param scriptText テキスト
	* @param onCloseComplete CallBackMethod
	*/
	private void ShowStoryPrologue(string scriptText,string imgList, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete,int endBgmId=-1,string _bgmStrings = null,string _seStrings = null,bool needBackImg = false,int _scriptId = 0)
	{
		if( imgList != null && imgList.Length > 0 )
		{
			// Image names are split on '|', and each becomes "talkstory/<name>.png". When
			// needBackImg is true, one extra slot at the end takes AreaManager's background path.
			// For example, "a|b" with the background gives three paths.
			string[] aImgList = imgList.Split('|');
			int pathMaxIndex = ( needBackImg ) ? aImgList.Length + 1 : aImgList.Length;
			string[] pathList = new string[pathMaxIndex];
			string prePath = "talkstory/";
			for (int i = 0; i < aImgList.Length; i++)
			{
				pathList[i]	 = prePath + aImgList[i] + ".png";
			}
			
			if ( needBackImg )
			{
				pathList[pathMaxIndex-1]	 = EL_Singleton<AreaManager>.GetInstance().GetTalkBackImgString();
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList, delegate( int result, Texture2D[] textureArray )
			{
				// A null array or a count different from pathMaxIndex shows an OK error dialog and
				// then reruns the whole method with the same arguments; there is no retry limit.
				if( textureArray == null || pathMaxIndex != textureArray.Length )
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate( int _result ) {
						ShowStoryPrologue(scriptText, imgList, onCloseComplete, endBgmId, _bgmStrings, _seStrings, needBackImg, _scriptId);
					}, 0 );
				}
				else
				{
					if (needBackImg)
					{
						// The last texture is the background and goes to AreaManager.
						EL_Singleton<AreaManager>.GetInstance().SetTalkBackTexture( textureArray[textureArray.Length-1] );
						
						// ゲームマネージャー呼び出し
						GameManager gameManagerTemp = EL_Singleton<GameManager>.GetInstance();	
						
						Texture2D[] copything = new Texture2D[textureArray.Length];
						
						// Copies all but the last texture into an array of the full length, so the
						// final slot stays null. For example, 3 textures give a copy of 2 textures
						// plus null.
						Array.Copy( textureArray , 0 , copything , 0 , textureArray.Length - 1 );
						
						// ゲームマネージャーにセット
						gameManagerTemp.SetCurrentPrologueTexture( copything );
					}
					else
					{
						// ゲームマネージャー呼び出し
						GameManager gameManagerTemp = EL_Singleton<GameManager>.GetInstance();	
	
						// ゲームマネージャーにセット
						gameManagerTemp.SetCurrentPrologueTexture( textureArray );
					}
					StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings, _scriptId);
				}
			}, 0 );
		}
		else
		{
			// With no image string, the talk starts without any download.
			StartStoryPrologue(scriptText, onCloseComplete, endBgmId, _bgmStrings, _seStrings, _scriptId);
		}
	}
	
	/**
	* @par　ストーリープロローグ再生開始
	*
	* @param scriptText テキスト
	* @param onCloseComplete CallBackMethod
	*/
	private void StartStoryPrologue(string scriptText, TalkStoryManager.OnCloseCompleteDelegte onCloseComplete,int endBgmId=-1,string _bgmStrings = null,string _seStrings = null,int _scriptId = 0)
	{			
		// イベントクエスト受注画面表示時
		List<string> seList = null;
		// The '|'-separated names in _bgmStrings become the voice download list, and those in
		// _seStrings become the SE list. A null string leaves its list null.
		if(_bgmStrings != null)
		{
			string[] seNames = _bgmStrings.Split('|');
			seList = new List<string>();
			foreach (string name in seNames)
			{
				seList.Add( name );
			}
		}
				
		List<string> seList2 = null;
		if(_seStrings != null)
		{
			string[] seNames = _seStrings.Split('|');
			seList2 = new List<string>();
			foreach (string name in seNames)
			{
				seList2.Add( name );
			}
		}
	
		// The talk prefab is parented to this window and placed at z -10.
		GameObject TalkStoryObj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
		TalkStoryObj.transform.parent = transform;
		TalkStoryObj.transform.localPosition = new Vector3(0.000000f,0.000000f,-10.000000f);
		// The voice download, then the SE download, then the talk opening run as nested callbacks;
		// both download results are ignored.
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(seList,SoundManager.VOICE_GROUP.Talk, delegate (int result) {
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadSE(seList2,SoundManager.SE_GROUP.Talk, delegate (int result_se) {
				EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();

				// When IsTalkBgMapDownload is true, the area UI is hidden for the talk and shown
				// again in the close callback before onCloseComplete runs.
				if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload()){
					TalkUiActive( false );
				}

				EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, gameObject,
					delegate() 
					{
						if (EL_Singleton<GameManager>.GetInstance().IsTalkBgMapDownload())
						{
							TalkUiActive( true );
						}

						onCloseComplete();
						EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);
					}, true, scriptText, false,_scriptId);
				
				// 終了bgm更新
				if (endBgmId != -1)
				{
					// Assigned after Open returns, and only when a real id was passed; -1 leaves
					// TalkStoryManager's value as it was.
					EL_Singleton<TalkStoryManager>.GetInstance().EndReBgmId = endBgmId;
				}
			}, false);
		}, false);
	}

	// --------------------------------
	/**
	* @brief 会話時でもUIを表示するかどうかを設定する
	* 
	* @retval   void   
	* @param[in]    bool    active  会話中でもUIを表示する場合にはtrue
	*/
	// --------------------------------
	private void TalkUiActive( bool active )
	{

		// Skips the UI toggle when there is no AreaManager instance.
		if (EL_Singleton<AreaManager>.GetInstance() != null)
		{
			EL_Singleton<AreaManager>.GetInstance().TalkUiActive( active, -1, true );
		}
	}

	/**
	* @par ダイアログ開く
	*/
	private void OpenDialog()
	{
		// LIST_MOVE disables every button while the rows move.
		ChangeState(STATE.LIST_MOVE);
		for (int i = 0; i < obj_list.Count; i++) {
			// The chosen row moves to the first row's y minus 20 and starts only after the others'
			// staggered delays; the other rows slide to x 500.
			if (i == current_quest_index) {
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash(
						"y",			obj_list_pos[0].y - 20.000000f,
						"islocal",		true,
						"time",			0.2f,
						"delay",		(obj_list.Count - 1) * 0.1f,
						"easetype",		iTween.EaseType.linear,
						"oncomplete",	"OnOpenListComplete",
					"oncompletetarget",	gameObject
					));
			}
			else {
				iTween.MoveTo(obj_list[i].gameObject, iTween.Hash(
						"x",			500,
						"islocal",		true,
						"time",			0.2f,
						"delay",		i * 0.1f,
						"easetype",		iTween.EaseType.linear
					));
			}
		}
		// With no rows, the list manager animates the selection itself and calls
		// OnOpenListComplete.
		if (obj_list.Count == 0) {
			m_questList.SetAllButton(false);
			m_questList.SelectQuest(new System.Action(OnOpenListComplete), current_quest_index, true);
		}
	}
	
	/**
	* @par 完了
	*/
	private void OnOpenListComplete()
	{
		OpenHelperList();
		if (m_questList != null) {
			m_questList.RestoreDisplayMainInfo();
		}
	}

	/**
	* @par ヘルパーリストを開く
	*/
	private void OpenHelperList()
	{
		// From here, type stays HELPER until the deck's init callback sets it to LEVEL.
		type = TYPE.HELPER;
		ChangeState(STATE.SELECT_HELPER);
		isHelperSelected = false;
		
		helperList.Initialize();
		helperList.Setup();
		helperList.transform.localScale = Vector3.one;
		// Only helpers that have not expired are offered.
		HelperData[] _HelperData = EL_Singleton<GameManager>.GetInstance().GetHelpersWithoutExpired();
		helperList.SetHelperListData(_HelperData, 
			delegate(HelperData helperData) {
				// Only the first tap is accepted. It records the user id, closes the list keeping
				// that helper at -170, and continues to the deck.
				if (!isHelperSelected)
				{
					isHelperSelected 	  = true;
					selectedHelperUserId = helperData.status.userId;
					
					helperList.CloseList(0.3f, helperData.status.userId, -170);					
					OnHelperCloseComplete();					
				}
			});
		helperList.SetCardTapCallBacks(
			() => {
				SetViewCharaStatusFlag();
			}, 
			() => {
				ResetViewCharaStatusFlag();
			}, 
			IsEnableToViewCharaStatus
			);

		helperList.OpenList(0.3f);

		// The quest collider is turned off and the helper collider on, so touches go only to the
		// helper list.
		m_questCol.gameObject.SetActive(false);
				
		helperTouchCollision.gameObject.SetActive(true);
		helperTouchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16.0f);
		
		helperTitleObject.SetActive(true);
		helperTitle.text = GameString.GetString("HELPER_SELECT_TITLE");
		helperTitle.Commit();
	}
	
	/**
	* @par ヘルパーを閉じる
	*/
	private void OnHelperCloseComplete()
	{
		m_questCol.gameObject.SetActive(true);
		helperTitleObject.SetActive(false);
		helperTouchCollision.gameObject.SetActive(false);
		iTween.ScaleTo(obj_window, iTween.Hash(
				"y",			1.0f,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeInOutQuad,
				"oncomplete",	"OnSelectHelperComplete",
				"oncompletetarget",	gameObject
			));
	}

	/**
	* @par デッキ表示
	*/
	private void OnSelectHelperComplete()
	{
		// オープンデッキをここに配置(SETUPする前にHELPERの行を顕在化させる事が大事)
		EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(delegate ()
		{
			// Runs after all small deck textures load. The InitDeck callback sets type back to
			// LEVEL and continues to OnOpenDeckComplete.
			Deck.gameObject.SetActive(true);
			Deck.InitDeck(delegate() { type = TYPE.LEVEL; OnOpenDeckComplete(); }, current_quest_data, null, 0);
			Deck.SetCardTapCallBacks(
				() => {
					SetViewCharaStatusFlag();
				}, 
				() => {
					ResetViewCharaStatusFlag();
				}, 
				IsEnableToViewCharaStatus
			);
			
			// Yes and No start flattened in x so that OnOpenDeckComplete can grow them.
			ButtonYes.gameObject.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
			ButtonNo.gameObject.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);

			m_questList.ShowSelectedQuest(current_quest_index);
		});
		

	}

	/**
	* @par デッキ表示完了
	*/
	private void OnOpenDeckComplete()
	{
		// PREPARATION enables Yes, No and Back while the buttons grow over 0.1 s.
		ChangeState(STATE.PREPARATION);
		iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash(
				"x",			1,
				"islocal",		true,
				"time",			0.1f,
				"easetype",		iTween.EaseType.linear
			));
		iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash(
				"x",			1,
				"islocal",		true,
				"time",			0.1f,
				"easetype",		iTween.EaseType.linear
			));
	}
	
	/**
	* @par ダイアログ閉じる
	*/
	private void CloseDialog()
	{
		// Hides the helper row and waits for the deck animation before moving on.
		ChangeState(STATE.LIST_MOVE);
		helperList.HiddenItem(0.2f,selectedHelperUserId);
		Deck.CloseAnimation(delegate() { OnCloseDeckComplete(); });
	}

	/**
	* @par デッキ閉じて完了
	*/
	private void OnCloseDeckComplete()
	{
		ChangeState(STATE.SELECT_HELPER);
		Deck.gameObject.SetActive(false);
		// Rows return to their stored positions; the chosen row goes back without delay.
		for (int i = 0; i < obj_list.Count; i++) {
			iTween.MoveTo(obj_list[i].gameObject, iTween.Hash(
					"x",			obj_list_pos[i].x,
					"y",			obj_list_pos[i].y,
					"islocal",		true,
					"time",			0.2f,
					"delay",		i != current_quest_index ? i * 0.1f : 0.0f,
					"easetype",		iTween.EaseType.linear
				));
		}
		if (obj_list.Count == 0) {
			m_questList.CancelQuest(new System.Action(OnCloseQuestComplete), current_quest_index);
		}
	}
	
	/**
	* @par 閉じる完了
	*/
	public void OnCloseQuestComplete()
	{
		m_questList.SetAllButton(true);
	}
	
	/**
	* @par クエスト開始前
	*/
	public void OnBeforeQuestConfirm()
	{
		// BEFORE_CONFIRM makes Yes and No ignore further presses, and the deck stays locked until
		// OnQuestConfirmComplete.
		ChangeState(STATE.BEFORE_CONFIRM);
		Deck.lockDeck = true;
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if (gm != null) {
			AreaData currentArea = gm.GetCurrentAreaData();
			if (currentArea != null) {
				// An area or world id of 0 is replaced by a temporary area from GameManager, set
				// both as the current and the next area.
				if (currentArea.id == 0 || currentArea.worldId == 0) {
					// エリアIDが不正な場合使用可能なエリアから一つページを先読みしておく
					AreaData area = gm.PickUpTemporaryAreaData(true);
					gm.SetCurrentAreaData(area);
					gm.SetNextAreaData(area);
				}
	
			}
		}

		string needTextures = "";
		string separator = ""; // 初回は空、以後は区切り文字"|"とする
		if (current_quest_data != null) {
			// Scans talk types 0 to 4 and joins the non-empty image strings with '|'. For example,
			// "p1" and "c1|c2" give "p1|c1|c2".
			for (int i = 0; i < 5; ++i) {
				QuestData.TalkData talkData = current_quest_data.GetTalkData((QuestData.TalkType)i);
				if (talkData == null) {
					continue;
				}
				if (talkData.talkImg != null && talkData.talkImg.Length > 0) {
					needTextures += (separator + talkData.talkImg);
					separator    =  "|";
				}
			}
		}
		// 指定したイメージ名の会話がprologがあればダウンロードしてから表示、会話がなければ会話表示へ
		if (needTextures != null && needTextures.Length > 0) {
			// Textures are fetched one at a time; QuestConfirm runs after the last one.
			downloadPrologueTextures(needTextures, 0);
		}
		// プロローグ会話はロードしなくてもいい場合は会話表示へ
		else {			
			QuestConfirm();
		}
	}
	
	/**
	* @par プロローグ会話が存在する場合に、ダウンロード
	*
	* @param imgListForTalk 会話(プロローグ)で使われるテクスチャが段落ごとに記載されている全ての文字列
	* @param index 現在読み込んでいるテクスチャのインデックス
	*/
	private void downloadPrologueTextures(string imgListForTalk, int index) {
		// テキスト区切り文字で、記載されているイメージ名を取得
		string[] aImgList = imgListForTalk.Split('|');
		// One "talk/<name>.png" path per call, where index walks through the split names.
		string[] path = new string[1] { "talk/" + aImgList[index] + ".png" };
		NetworkRequestManager.GetInstance().requestImagesByPath(path, delegate(int result, Texture2D[] textureArray) {
			if ((textureArray == null) || (textureArray.Length != 1)) {
				// テクスチャがダウンロードできていない時（エラーを表示）
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result) {
					// On failure, the same index is retried after the OK dialog, with no retry
					// limit.
					downloadPrologueTextures(imgListForTalk, index);
					},
					0 );
			}
			else {
				// ダウンロードしたテクスチャを削除（Talk.csでパスからダウンロードしなおされるので止む無く）
				// ※TalkScriptDataにこのプロローグ会話で使われるテクスチャと会話が記載されているのでTalk.csで再度ダウンロードされなくても良いようにしたいところ。
				Utils.DestroyTexture(ref textureArray);
				// 次に読み込むテクスチャがない場合、会話表示を処理
				if (index >= imgListForTalk.Split('|').Length - 1) {
					// Reached at the last index. For three names, indices 0 and 1 recurse, and
					// index 2 (2 >= 3 - 1) confirms.
					QuestConfirm();
				}
				// 次に読み込むテクスチャがある場合、
				else {
					downloadPrologueTextures(imgListForTalk, index + 1);
				}
			}}, 0);
	}
	
	/**
	* @par YESボタンが押された
	*/
	public void OnPressedYes(EX2D_Button button)
	{
		// An invalid deck shows an OK dialog and leaves the state unchanged.
		if(!Deck.IsValidDeck()) {
			// デッキにキャラクターが存在しない場合（3×3Deckでは当てはまらない）
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK,null,GameString.GetString("STAGE_ERROR_INVALID_DECK"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate (int result) { });
			return;
		}
		
		// Presses are ignored during confirmation and while the deck is moving.
		bool bPossible = (currentState != STATE.BEFORE_CONFIRM && currentState != STATE.CONFIRM);
		
		if (!Deck.isMoving) {
			if(bPossible) {
				OnBeforeQuestConfirm();
			}
		}
	}
	
	/**
	* @par NOボタンが押された
	*/
	public void OnPressedNo(EX2D_Button button)
	{
		bool bPossible = (currentState != STATE.BEFORE_CONFIRM && currentState != STATE.CONFIRM);
		
		if (!Deck.isMoving) {
			if(bPossible) {
				PreparationToHelperSelect();
			}
		}
	}
	
	/**
	* @par 戻るボタン
	* 
	* @param button
	*/ 
	private void OnBackButton(EX2D_Button button)
	{
		// Blocked between a list press and OnCloseComp.
		if( ! m_canPushBackButton )
		{
			return;
		}

		AreaManager areaManager = EL_Singleton<AreaManager>.GetInstance();
		if (areaManager != null)
		{
			areaManager.SetupSwipeInfo(false);
		}
		CloseWindow(-1);
	}

	/**
	* @par ヘルパー選択からクエスト選択に戻る
	*/
	private void HelperSelectToQuestSelect()
	{
		// Closes the helper list and gives touch control back to the quest list in the
		// SELECT_QUEST state.
		helperList.CloseList( 0.3f );
		helperTitleObject.SetActive(false);
		helperTouchCollision.gameObject.SetActive(false);
		m_questList.ShowList( 0.3f , -1 );
		m_questList.SetAllButton(true);
		m_questCol.gameObject.SetActive(true);
		m_questList.CancelQuestComplete();
		ChangeState( STATE.SELECT_QUEST );
	}
	
	/**
	* @par 進行前に戻る
	*/
	private void PreparationToHelperSelect()
	{
		// Back stays disabled until the deck's close animation finishes, and SELECT_HELPER is set
		// only in that callback.
		ButtonBack.ButtonEnable = false;
		m_questList.SetQuestListMenuActive(false);
		
		Deck.CloseAnimation(delegate() 
		{
			Deck.gameObject.SetActive(false);
			ButtonBack.ButtonEnable = true;
			ChangeState(STATE.SELECT_HELPER);
		});
		
		ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		iTween.ScaleTo(ButtonYes.gameObject, iTween.Hash(
				"x",			0.0f,
				"islocal",		true,
				"time",			0.1f,
				"easetype",		iTween.EaseType.linear
			));
		iTween.ScaleTo(ButtonNo.gameObject, iTween.Hash(
				"x",			0.0f,
				"islocal",		true,
				"time",			0.1f,
				"easetype",		iTween.EaseType.linear
			));
			
		m_questList.HideSelectedQuest(current_quest_index, delegate() {
			m_questCol.gameObject.SetActive(false);
		});

		// Reopens helper selection: clearing isHelperSelected lets the next tap count, and
		// Reposition uses the previously chosen helper.
		isHelperSelected = false;
		helperTitleObject.SetActive(true);
		helperTouchCollision.gameObject.SetActive(true);
		helperList.Reposition(0.2f,selectedHelperUserId);

	}
	
	/**
	* カード所持上限確認時に進行確認を行う。
	* 
	* @param result ダイアログの結果。
	*/
	private void OnCardLimitConfirmComplete(int result)
	{
		// Only result 0 returns to preparation here.
		if ( result == 0 ) {
			OnQuestConfirmComplete();
		}
	}

	/**
	* @par クエスト開始
	*/
	private void QuestConfirm()
	{
		ChangeState(STATE.CONFIRM);

		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();

		// The checks run in order: card limit, then stamina against requiredAction, then rank,
		// then the device check computed here. Only when all pass is the step request sent.
		Game.Error.Code ec = Game.Device.Injustice.Check();
		if (status.IsOverCardLimit) {
			//  カード所持数オーバー
			Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);
		} else if (current_quest_data.requiredAction > status.MaxStamina) {
			// エラー : スタミナが足りない
			Utils.OpenRankErrorDialog(OnQuestConfirmComplete);
		} else if (current_quest_data.requiredRating > status.GuildRank) {
			// エラー : ランクが足りない
			Utils.OpenGuildRankErrorDialog(OnQuestConfirmComplete);
		} else if( ec != Game.Error.Code.NONE ) {
			// 不正チェック
			DialogManager.GetInstance().InvokeCommonErrorDialog(DialogManager.TYPE_OK, (int)ec, (ret)=> {
				// A failed device check always ends in the FATAL scene after the dialog.
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			});
		} else {
			// エラー : 無し
			NetworkRequestManager.GetInstance().requestEventDungeonStep( current_quest_data, Deck.currentDeckNo, 
				 EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, 
				 OnEventDungeonStepComplete );
		}
	}

	/**
	* @par イベント会話
	*/
	private void OnEventDungeonTalkScriptComplete(int resultu, List<TalkScriptData> talkScriptList)
	{
		// ゲームマネージャー呼び出し
		GameManager gm = EL_Singleton<GameManager>.GetInstance();

		// ステージデータ取得		
		StageData stageData = gm.GetCurrentStageData();
		// The stage name from GameManager's current stage becomes the quest's title before the
		// quest is stored.
		current_quest_data.stageTitle = stageData.name;

		// クエストデータ保管
		gm.SetCurrentQuestData(current_quest_data);
		
		// クエストモード選択
		gm.SetQuestMode(GameManager.QUEST_MODE.EVENT_TALK_SCRIPT);
		
		// クエスト拡張モード
		gm.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
		
		// PVN拡張モード
		gm.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);

		//会話テキスト保管
		gm.SetTalkScriptList(talkScriptList);

	
		Close( current_quest_index );
	}
	
	/**
	* @par ステップ確認問い合わせ完了
	*
	* @param resultu 結果
	* @param resultData ステップ結果
	*/
	private void OnEventDungeonStepComplete(int resultu, QuestStepResultData resultData)
	{
		// -1 leads to the stamina dialog, -2 to the deck cost dialog, -4 to the invalid deck
		// dialog, and other negative codes to a network retry dialog; success prepares the event
		// quest and closes.
		if (resultu == -1) {
			Utils.OpenStaminaErrorDialog(OnStaminaDialogComplete);
		} else if (resultu == -2) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				// Yes opens the card scene; any other answer returns to preparation.
				if (result == 1) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				} else {
					OnQuestConfirmComplete();
				}
			});
		} else if (resultu == -4) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
			// ゲーム的に進めない状態なので、デッキ構成できないエラー表示
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_ERROR_INVALID_DECK"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				OnQuestConfirmComplete();
			});
		}else if (resultu < 0) { // ネットワークSTEP実行が失敗した場合
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, resultu, delegate( int _result ) {
				if(_result == 0)
				{
					OnQuestConfirmComplete();
				}
				else
				{
					// The retry adds extra arguments to the request that the first attempt does
					// not send.
					NetworkRequestManager.GetInstance().requestEventDungeonStep( current_quest_data, Deck.currentDeckNo, 
					 	 EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, 
					 	 OnEventDungeonStepComplete, true, 0, 0, 0, string.Empty, -1 );
				}
			}, 0 );
		}else{
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			StageData stageData = gm.GetCurrentStageData();
			PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();

			// On success, the event quest data is set up, the deck and status are saved, and the
			// window closes with the chosen index.
			DataUtils.SetupDataForEventQuest( resultData, current_quest_data, stageData.name, GameManager.QUEST_MODE.EVENT);
			gm.SetMainDeckNo(Deck.currentDeckNo);
			gm.SetGotoInGame(true);
			status.ClearBuffData();
			status.SaveMultiDeckData();
			status.SaveAllPlayerStatus(false);
			Close(current_quest_index);
		}
	}

	/**
	* @par スタミナエラー
	*
	* @param result リトライするか
	*/
	private void OnStaminaDialogComplete(int result)
	{
		// 1 spends crystals through requestUsingCrystal; any other answer returns to preparation.
		if (result == 1) {
			NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
		} else {
			OnQuestConfirmComplete();
		}
	}


	/**
	 * @par クリスタル使用完了
	*
	* @param result 結果
	* @param userStatusData ユーザーステータス
	 */
	private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
	{
		// -1 means no crystals and offers the shop; other negative codes show a retry dialog. On
		// success, the status is updated and the step request is sent again after the OK dialog.
		if (result == -1) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
		} else if (result < 0) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate( int _result ) {
				if(_result == 0)
				{
					OnQuestConfirmComplete();
				}
				else
				{
					NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
				}
			}, 0 );
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_HEAL_MP"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate (int _result) {
				NetworkRequestManager.GetInstance().requestEventDungeonStep( current_quest_data, Deck.currentDeckNo, 
					 EL_Singleton<GameManager>.GetInstance().GetHelperVersion(), selectedHelperUserId, token, 
					 OnEventDungeonStepComplete );
			});
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
		}
	}
	
	/**
	* @par ショップ
	*
	* @param result ショップを見るかどうか
	*/
	private void OnShopDialogComplete(int result)
	{
		// The shop opens only on 1, but preparation is restored in either case.
		if (result == 1) {
			OnShopOpen();
			Utils.OpenShop(new Vector3(0.0f, 0.0f, -450.0f), OnShopClosed);
		}
		OnQuestConfirmComplete();
	}

	/**
	* @par 確認完了
	*/
	private void OnQuestConfirmComplete()
	{
		// Unlocks the deck and re-enables Yes, No and Back.
		ChangeState(STATE.PREPARATION);
		Deck.lockDeck = false;
	}

	/**
	* @par ステートチェンジ
	*
	* @param state
	*/
	private void ChangeState(STATE state)
	{
		// The select states enable only Back and the rows, PREPARATION enables Yes, No and Back
		// with the rows off, and every other state disables all of them.
		switch(state) {
			case STATE.SELECT:
			case STATE.SELECT_QUEST:
			case STATE.SELECT_HELPER:
				ButtonYes.ButtonEnable = false;
				ButtonNo.ButtonEnable = false;
				ButtonBack.ButtonEnable = true;
				for (int i = 0; i < obj_list.Count; i++) {
					obj_list[i].SetButtonEnable(true);
				}
				break;
			case STATE.PREPARATION:
				ButtonYes.ButtonEnable = true;
				ButtonNo.ButtonEnable = true;
				ButtonBack.ButtonEnable = true;
				for (int i = 0; i < obj_list.Count; i++) {
					obj_list[i].SetButtonEnable(false);
				}
				break;
			default:
				ButtonYes.ButtonEnable = false;
				ButtonNo.ButtonEnable = false;
				ButtonBack.ButtonEnable = false;
				for (int i = 0; i < obj_list.Count; i++) {
					obj_list[i].SetButtonEnable(false);
				}
				break;
		}
		
		// Stored after the buttons are updated, so GetCurrentState reflects the latest call.
		currentState = state;
	}
	
	private void OnShopOpen()
	{
		// The scroll camera is turned off and the selected quest hidden while the shop is open;
		// OnShopClosed reverses both.
		scrollViewCamera.enabled = false;
		m_questList.ForceHideSelectedQuest(current_quest_index);
	}
	
	private void OnShopClosed()
	{
		scrollViewCamera.enabled = true;
		m_questList.ForceShowSelectedQuest(current_quest_index);
	}
	
	/**
	* @par 閉じた時のコールバック
	*/
	public delegate void OnCloseCompleteDelegate(int result);
	
	/**
	* @enum STATE
	*
	*/
	public enum STATE {
		OPEN,
		SELECT,
		SELECT_QUEST,
		LIST_MOVE,
		SELECT_HELPER,
		PREPARATION,
		CONFIRM,
		BEFORE_CONFIRM,
		CLOSE,
	}
	
	/**
	* @par 何のリストか
	*
	*/
	public enum TYPE {
		DUNGEON,
		LEVEL,
		HELPER,
	}
	
	/**
	* @par 会話タイミング
	*
	*/
	public enum TALK_TIMING
	{
		/// <summary>
		/// Numbering starts at 1, so the following values are 2 to 5 and MAX is 6.
		/// </summary>
		AREAOPEN = 1,
		STAGEICON_PUSH,
		QUESTMAIN,
		STAGEICON_LIST,
		QUEST_CLEAR_ONLY,
		MAX

	}
	
	/**
	* @par getter Funtion
	*/
	public STATE GetCurrentState()
	{
		return currentState;
	}
	
	public int GetCurrentQuestIndex()
	{
		return current_quest_index;
	}
}
