/*
 * Drives the raid screens' UI. RaidScrollList feeds swipes from its TouchCollision into a
 * SwipeListController, which moves a root transform with decaying speed inside a clamped range,
 * and updates the scroll bar knob each frame. The raid sub-mission data classes read achievement
 * conditions and cleared IDs from JSON. RaidSubmissionResultWindow uses the cleared IDs to lay out
 * clear icons, waits, shows a confirm dialog, then enables OK and shrinks itself away. RoomList
 * builds the challenge room list, opens a card status view on a helper after its images load, and
 * swaps GUI cameras while dialogs stack on top of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// スクロールリスト
public class RaidScrollList : MonoBehaviour
{
	/// <summary>
	/// Item count at or below which the scroll bar is hidden and the list cannot scroll.
	/// </summary>
	public const int SCROLLBAR_ENABLE_COUNT = 4;

	public const float DEFAULT_THRESHOLD			= 16.0f;						//!< 閾値
	public const float DEFAULT_SCROLLCAMERA_DEPTH	= 1.0f;							//!< スクロールカメラの奥行
	public const float ITEM_HEIGHT					= 93.0f;						//!< アイテムの高さ


	[SerializeField]
	private Transform		m_pivotTop;
	[SerializeField]
	private Transform		m_pivotBottom;

	[SerializeField]
	private Camera			m_scrollCamera;											//!< スクロール用カメラ
	[SerializeField]
	private TouchCollision	m_touchCollision;										//!< タッチコリジョン

	[SerializeField]
	protected ScrollBarCtrl		m_scrollBar;										//!< スクロールバー

	protected SwipeListController	m_swipeListCtr;									//!< スワイプリストコントローラー

	[SerializeField]
	protected Transform m_swipeRoot;

	/**
	 * 開始
	 */
	void Start()
	{
		// Registers this object's OnTouch and OnSwipe as the touch handlers; the last argument is
		// the threshold that TouchCollision is given.
		m_touchCollision.Initialize( gameObject, "OnTouch", "OnSwipe", DEFAULT_THRESHOLD );
	}

	/**
	 * 更新
	 */
	void Update()
	{
		// スワイプ
		SwipeListController list = m_swipeListCtr;
		// The controller exists only after Initialize ran with a non-null scroll bar, so
		// m_scrollBar is never null here.
		if ( list != null ) {
			list.Update();
			// The knob follows the controller's normalised position; it is recomputed every frame
			// even while the list is idle.
			m_scrollBar.SetKnob( list.GetSwipeRange() );
		}
	}

	/**
	 * 初期化
	 */
	public void Initialize( int numItem , GameObject swipRoot )
	{
		ScrollBarCtrl scroll = m_scrollBar;
		if ( scroll != null ) {
			// Example: with 7 items the bar is shown and iMax is 3, so swipeMax = 3 * 93 = 279 and
			// the root can move from y 0 to 279; with 4 or fewer items both limits are 0.
			bool isSet = numItem > SCROLLBAR_ENABLE_COUNT;
			//スクロールバー
			scroll.Initialize( -1.0f );
			scroll.gameObject.SetActive( isSet );

			/**
			 * 挑戦するアイテムが多い時にスクロールできるようにする
			 */
			int iMax = numItem - SCROLLBAR_ENABLE_COUNT;
			float swipeMin = 0.0f;
			float swipeMax = ( iMax <= 0 ) ? 0.0f : iMax * ITEM_HEIGHT;


			// The swipe controller is created only inside this block, so without a scroll bar the
			// list never scrolls.
			m_swipeRoot = swipRoot.transform;
			m_swipeListCtr = new SwipeListController( m_swipeRoot.gameObject , swipeMin , swipeMax );
		}

		/**
		 * ScrollListがスクロールできるカメラの位置
		 */
		Camera orthoCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
		// The pivots are turned into viewport fractions of the UI camera. Example: top at 0.8 and
		// bottom at 0.2 give a viewport rect from y 0.2 with height 0.6.
		Vector3 top = orthoCamera.WorldToViewportPoint( m_pivotTop.position );
		Vector3 bottom = orthoCamera.WorldToViewportPoint( m_pivotBottom.position );
		float rectY = bottom.y;
		float rectH = top.y - rectY;
		Rect rect = new Rect( 0f , rectY , 1f , rectH );
		// The scroll camera then renders only the band between the two pivots.
		m_scrollCamera.rect = rect;

		//カメラのサイズを見切れないようにする
		m_scrollCamera.orthographicSize = orthoCamera.orthographicSize * rectH;
	}

	/**
	 * タッチ許可
	 */
	public void EnableTouch()
	{
		m_touchCollision.IsEnable = true;
	}

	/**
	 * タッチ禁止
	 */
	public void DisableTouch()
	{
		m_touchCollision.IsEnable = false;
	}

	/**
	 * タッチ開始
	 */
	private void OnTouch( TouchCollision.TouchParam param )
	{
		//リストのボタンにタッチしたらボタンが押された処理
		Ray ray = new Ray( param.pos , Vector3.forward );
		RaycastHit hit;
		// Only colliders on layer 25 are hit, within 1000 units along +Z from the touch position.
		if ( Physics.Raycast( ray , out hit , 1000f , ( 1 << 25 ) ) ) {
			GameObject touchedObject = hit.collider.gameObject;
			if ( touchedObject != null ) {
				EX2D_Button button = touchedObject.GetComponent<EX2D_Button>();
				if ( button != null ) {
					// Both the pressed state and the button's callback are triggered directly from
					// the raycast hit.
					button.OnPressed( hit.point );
					button.InvokeCallBack();
				}
			}
		}
	}

	/**
	 * スワイプ開始
	 */
	private void OnSwipe( TouchCollision.MoveParam param )
	{
		SwipeListController list = m_swipeListCtr;
		if ( list != null ) {
			// Only the vertical move of the swipe is used; it restarts the controller's glide with
			// this speed.
			list.AddMoveSpeed( param.curMove.y );
		}
	}

	/**
	 * スクロールカメラの奥行設定
	 */
	public void SetScrollCameraDepth( float depth )
	{
		m_scrollCamera.depth = depth;
	}

	/**
	 * スクロールカメラの有効化
	 */
	public void EnableScrollCamera( bool isActive )
	{
		// カメラの切り替え.
		m_scrollCamera.gameObject.SetActive( isActive );
	}

	/**
	 * スクロールカメラの座標取得
	 */
	public Vector3 GetScrollCameraPos()
	{
		// Returns the origin when no camera is assigned, so callers get a value instead of an
		// exception.
		if ( m_scrollCamera == null ) {
			return Vector3.zero;
		}
		return m_scrollCamera.transform.localPosition;
	}

	/**
	 * スクロールカメラの座標設定
	 */
	public void SetScrollCameraPosition( Vector3 pos )
	{
		m_scrollCamera.transform.localPosition = pos;
	}

	/**
	 * スクロールバーを非表示する
	 */
	public void HideScrollBar()
	{
		m_scrollBar.gameObject.SetActive( false );
	}
}

// スワイプリスト制御
public class SwipeListController
{
	/// <summary>
	/// IDLE leaves the root where it is; SWIPE moves it a little each Update until its speed runs
	/// out.
	/// </summary>
	public enum State
	{
		IDLE ,		//!< 待機
		SWIPE ,		//!< スワイプ
		MAX ,
	};

	private State	m_state;			//!< 状態

	private GameObject	m_swipeRoot;	//!< スワイプルート
	private float	m_swipeMin;			//!< スワイプ最小
	private float	m_swipeMax;			//!< スワイプ最大
	private float	m_swipeMove;		//!< スワイプ移動量

	private float	m_speed;			//!< 速度
	/// <summary>
	/// Speed lost per Update call, so a swipe of speed 5 moves 5, 4, 3, 2 and 1 units, 15 in total,
	/// and stops on the sixth call.
	/// </summary>
	private float	m_brake = 1.0f;		//!< 減速量

	/// <summary>
	/// Sign of the swipe, -1 or 1, multiplied with the unsigned speed.
	/// </summary>
	private float	m_dist;				//!< 距離

	/**
	 * 初期化
	 */
	public SwipeListController( GameObject swipeRoot , float min , float max )
	{
		m_swipeMin		= min;
		m_swipeMax		= max;
		m_swipeRoot = swipeRoot;

		// Moves the root to the minimum at once, so a new controller always starts at the top of
		// its range.
		Reset();
	}

	public void Reset()
	{
		{
			Vector3 listPos = m_swipeRoot.transform.localPosition;
			listPos.y = m_swipeMin;
			m_swipeRoot.transform.localPosition = listPos;
		}

		m_swipeMove = 0.0f;

		m_state = State.IDLE;
	}

	/**
	 * 更新
	 */
	public void Update()
	{
		switch ( m_state ) {
		case State.IDLE:
			// 待機
			break;

		case State.SWIPE:
			// スワイプ
			UpdateSwipe();
			break;
		}
	}

	/**
	 * スワイプ範囲取得
	 */
	public float GetSwipeRange()
	{
		// Returns 0 when the range is empty, which avoids dividing by zero when the list is too
		// short to scroll.
		if ( m_swipeMax == m_swipeMin ) {
			return 0.0f;
		}

		// Divides the raw y by the span. With the minimum of 0 that RaidScrollList passes this
		// gives 0 to 1, e.g. y 139.5 over a span of 279 gives 0.5.
		return m_swipeRoot.transform.localPosition.y / ( m_swipeMax - m_swipeMin );
	}

	/**
	 * スワイプ更新
	 */
	private void UpdateSwipe()
	{
		if ( m_swipeRoot != null ) {
			Vector3 listPos = m_swipeRoot.transform.localPosition;

			// The current speed is applied before the brake is taken off, so the first step uses
			// the full swipe speed.
			m_swipeMove = m_speed;
			m_speed -= m_brake;

			float y = listPos.y + m_swipeMove * m_dist;
			// Clamps y into [m_swipeMin, m_swipeMax]; a swipe past either end stops at the edge
			// while the speed keeps decaying.
			y = Mathf.Max( m_swipeMin , Mathf.Min( y , m_swipeMax ) );

			m_swipeRoot.transform.localPosition = new Vector3( listPos.x , y , listPos.z );

			// 移動が一定以下になったら終了
			if ( m_swipeMove < 0.001f ) {
				m_swipeMove = 0.0f;
				m_state = State.IDLE;
			}
		}
	}

	/**
	 * スワイプする
	 */
	public void AddMoveSpeed( float speed )
	{
		// Each call replaces the previous speed rather than adding to it; the sign is kept apart
		// in m_dist.
		m_speed = Mathf.Abs( speed );
		m_dist = ( speed < 0.0f ) ? -1.0f : 1.0f;

		m_state = State.SWIPE;
	}
};

/**
 * サーバ受信データ
 */
public class RaidSubmissionReceiveData : AbstractData
{
	/// <summary>
	/// JSON keys read from each condition object in json2Data.
	/// </summary>
	public const string RAIDSM_RECEIVEDATA = "cpSm";
	public const string RAIDSM_CONDITION_TEXT = "txt";
	public const string RAIDSM_CONDITION_CATEGORY = "ctgry";
	public const string RAIDSM_CONDITION_VALUE = "val";
	public const string RAIDSM_CONDITION_VALUE2 = "val2";
	public const string RAIDSM_CONDITION_ID = "id";

	RaidSubmissionCondition[] m_conditionList;
	/// <summary>
	/// -1 means no ChangeStatus condition supplied a status type.
	/// </summary>
	int m_enemyStatusType = -1;
	List<int> m_targetSpSkillTypeList;

	/**
	 * JSONから必要なデータ達成条件だけを抜き出す
	 */
	public override void json2Data(JSONObject raidSubmissionJsonList)
	{
		ArrayList jsonList = raidSubmissionJsonList.list;
		int dataLength = jsonList.Count;
		// One condition per array element. Missing keys fall back to the given defaults: empty
		// strings or 0.
		m_conditionList = new RaidSubmissionCondition[dataLength];
		for ( int i = 0; i < dataLength; i++ ) {
			JSONObject jsonObj = ((JSONObject)jsonList[i]);
			RaidSubmissionCondition data = new RaidSubmissionCondition();
			data.Text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAIDSM_CONDITION_TEXT , string.Empty ) , false );
			data.Category= jsonObj.GetInt( RAIDSM_CONDITION_CATEGORY , 0 );
			data.Value = jsonObj.GetInt( RAIDSM_CONDITION_VALUE , 0 );
			data.Value2 = jsonObj.GetString( RAIDSM_CONDITION_VALUE2 , string.Empty );
			data.ID = jsonObj.GetInt( RAIDSM_CONDITION_ID , 0 );
			m_conditionList[i] = data;
		}

		// Prepare must run after the array is filled because it derives the enemy status type and
		// skill list from it.
		Prepare( m_conditionList );
	}

	public RaidSubmissionCondition[] ConditionList
	{
		get{
			return m_conditionList;
		}
	}


	public string SearchText( int targetID )
	{
		// Returns the text of the first condition whose ID matches, or null when none matches.
		foreach ( RaidSubmissionCondition condition in ConditionList ) {
			if ( condition.ID == targetID ) {
				return condition.Text;
			}
		}
		return null;
	}

	public int SearchTargetEnemyStatusType()
	{
		// Returns -1 before any data has been parsed.
		if ( m_conditionList == null ) {
			return -1;
		}
		
		return m_enemyStatusType;
	}

	//スキルの種別が達成条件に指定された条件にはまっているか確認
	//スキルの種別はConst.BattleActionTypeを信用する
	public bool CheckValidSpSkillType( int skillType )
	{
		// An absent or empty list means no skill counts.
		if ( m_targetSpSkillTypeList == null || m_targetSpSkillTypeList.Count <= 0 ) {
			return false;
		}

		// A -1 entry works as a wildcard that accepts every skill type.
		bool isValid = m_targetSpSkillTypeList.Contains( -1 );
		if ( isValid ) {
			return true;
		}
		
		isValid = m_targetSpSkillTypeList.Contains( skillType );
		
		return isValid;
	}

	public void Prepare( RaidSubmissionCondition[] conditionList )
	{
		m_enemyStatusType = -1;
		// The list is rebuilt on each call, so conditions from an earlier parse do not carry over.
		m_targetSpSkillTypeList = new List<int>();
		m_targetSpSkillTypeList.Clear();

		foreach ( RaidSubmissionCondition condition in conditionList ) {
			RaidSubmissionCategory cate = (RaidSubmissionCategory)condition.Category;
			if ( cate == RaidSubmissionCategory.ChangeStatus ) {
				//敵ステータス変更系
				if ( !string.IsNullOrEmpty( condition.Value2 ) ) {
					// If several ChangeStatus conditions carry a Value2, the last one wins.
					// int.Parse throws FormatException on non-numeric text.
					m_enemyStatusType = int.Parse( condition.Value2 );
				}
			}
			else if ( cate == RaidSubmissionCategory.NumUsedSpSkill ) {
				//特定キャラのスキル発動系
				string[] array = condition.Value2.Split( new char[]{ ',' } );
				foreach ( var data in array ) {
					if ( !string.IsNullOrEmpty( data ) ) {
						int value = int.Parse( data );
						m_targetSpSkillTypeList.Add( value );
					}
				}
			}
		}		
		
		// Stores the array passed in, so calling Prepare directly also sets ConditionList.
		m_conditionList = conditionList;
	}


	public override bool validateData()
	{
		return true;
	}
}

public class RaidSubmissionCondition
{
	public string	Text;
	public int		Value;
	public string	Value2;
	public int		Category;
	public int		ID;
}

/**
*  データ送信用の処理
*/
public class RaidSubmissionResultData : AbstractData
{
	public const string POSTDATA_NUM_STATUS_CHANGED = "csmnst";
	public const string POSTDATA_TEAM_CORRECT_RATE = "csmtcr";
	public const string POSTDATA_TOTAL_DAMAGE = "csmtmd";
	public const string POSTDATA_NUM_CLEAR_TURN = "csmnct";
	public const string POSTDATA_GAMEOVER_FLAG = "csmgmo";
	public const string POSTDATA_NUM_TOTAL_DEAD_COUNT = "csmtdc";
	public const string POSTDATA_NUM_TOTAL_ALIVE_CHARACTER = "csmtac";
	public const string POSTDATA_NUM_TOTAL_USED_SPSKILL = "csmtus";
	public const string POSTDATA_NUM_TOTAL_CORRECT_ALL = "csmnca";
	public const string POSTDATA_BROKE_PARTSID_LIST = "csmbpl";
		
	//達成条件に使われているイベント回数
	public int numStatusChanged;
	
	//合計属性一致率
	public int teamCorrectRate;

	//1ターンで与えた最大ダメージ
	public int totalMaxDamagePerOneTurn;

	//クリアターン
	public int numClearTurn;

	public RaidSubmissionResultData()
	{
		Reset();
	}
		
	//データ作成
	public void MakeData( int _teamCorrectRate )
	{
		// Clears every counter first, so only the rate survives from a new MakeData call.
		Reset();
		teamCorrectRate = _teamCorrectRate;
	}

	//初期化
	void Reset()
	{
		numStatusChanged = 0;
		teamCorrectRate = 0;
		totalMaxDamagePerOneTurn = 0;
		numClearTurn = 0;
	}

	//受信データの正規化
	public override bool validateData()
	{
		return true;
	}
}

//! 達成結果
public class RaidSubmissionResultReceiveData : AbstractData
{
	public int[]					clearIDList;	//!< 達成したミッションのIDリスト

	/**
	 * レスポンスから必要なデータだけを抜き出す
	 */
	public override void json2Data(JSONObject jsonObj)
	{
		// A null response leaves clearIDList as it was.
		if ( jsonObj == null ) {
			return;
		}

		ArrayList jsonClearIDList = jsonObj.list;
		int dataLength = jsonClearIDList.Count;
	 	clearIDList = new int[ dataLength ];

		for ( int i = 0 ; i < dataLength ; i++ ) {
			JSONObject clearIDListArray = ((JSONObject)jsonClearIDList[i]);

			// Each element's "id" is read, with 0 when the key is missing.
			clearIDList[i] = clearIDListArray.GetInt( "id" , 0 );
		}
	}

	public override bool validateData()
	{
		return true;
	}
}

// 達成ウィンドウ
public class RaidSubmissionResultWindow : CustomBehaviour
{
	public delegate void OnShowDialogComplete();

	/// <summary>
	/// Seconds between the window appearing and the reward dialog opening.
	/// </summary>
	public const float	DISPLAY_DIALOG_TIMER = 1.5f;

	public enum Function
	{
		None,

		AppearEffect,											// エフェクト表示
	}

	[SerializeField]
	private GameObject	m_Root;						//!< 全体のroot
	[SerializeField]
	private GameObject	m_buttonOK;					//!< OKボタン


	//!< サブミッションクリアアニメーション
	[SerializeField]
	private Transform					m_iconRootTrans1;
	[SerializeField]
	private Transform					m_iconRootTrans2;
	[SerializeField]
	private Transform					m_iconRootTrans3;
	[SerializeField]
	private SubMissionClearIcon[]		m_clearIconList1;
	[SerializeField]
	private SubMissionClearIcon[]		m_clearIconList2;
	[SerializeField]
	private SubMissionClearIcon[]		m_clearIconList3;
	List<SubMissionClearIcon>	m_activeIconList;


	/// <summary>
	/// Set only when the object is created and never reset, so the countdown runs from 1.5 seconds
	/// a single time per window.
	/// </summary>
	float m_effectTimer = DISPLAY_DIALOG_TIMER;


	public void Initialize( RaidSubmissionResultReceiveData smResultRecvData )
	{
		QuestData questData = GameManager.GetInstance().GetCurrentQuestData();
		RaidSubmissionReceiveData recvData = questData.raidSubmissionRecvData;

		// Every icon in all three sets is hidden first, so only the set picked below becomes
		// visible.
		HideClearIconAll();
		
		int[] clearIDList = smResultRecvData.clearIDList;
		m_activeIconList = MakeActiveSubmissionClearIconList( clearIDList );
		if ( m_activeIconList == null ){ return; }
		
		// m_activeIconList[i] is read for each cleared ID, so the chosen icon set has to supply at
		// least that many icons.
		for ( int i = 0, listMax = clearIDList.Length ; i < listMax ; ++i ) {
			int clearID = clearIDList[i];
			string text = recvData.SearchText( clearID );
			
			// A missing condition text shows as an empty label rather than null.
			if ( string.IsNullOrEmpty( text ) ){ text = string.Empty; }
			
			SubMissionClearIcon submissionIcon = m_activeIconList[i];
			
			bool isGet = false;
			int count = 1;
			
			Vector3 iconPos = submissionIcon.transform.localPosition;
			// Each icon is passed a position 2 units nearer in Z than where it sits.
			iconPos.z = iconPos.z - 2.0f;
			submissionIcon.SetActive( true );
			submissionIcon.Initialize( iconPos, isGet, count, i, text );
		}

		// OK stays disabled until the reward dialog closes and OnCompleteSubmissionPrizeClose
		// turns it back on.
		m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
		
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );

		// Starts the appear-effect function, which Update drives through Func_AppearEffect.
		RequestFunction( (int)Function.AppearEffect );
	}

	List<SubMissionClearIcon> MakeActiveSubmissionClearIconList( int[] clearIDList )
	{
		List<SubMissionClearIcon> list = new List<SubMissionClearIcon>();
		list.Clear();
		
		int clearIDNum = clearIDList.Length;
		
		// Picks icons by the number of cleared IDs: 1 to 3 use the matching set, re-centred at y
		// 0; 4 uses set 3 plus the first icon of set 2; 5 uses sets 3 and 2. Any other count gives
		// an empty list.
		switch( clearIDNum )
		{
			case 1:
				Vector3 pos = m_iconRootTrans1.localPosition;
				pos.y = 0.0f;
				m_iconRootTrans1.localPosition = pos;
				foreach ( SubMissionClearIcon icon in m_clearIconList1 ) {
					list.Add( icon );
				}
				break;
			
			case 2:
				Vector3 pos2 = m_iconRootTrans2.localPosition;
				pos2.y = 0.0f;
				m_iconRootTrans2.localPosition = pos2;
				foreach ( SubMissionClearIcon icon in m_clearIconList2 ) {
					list.Add( icon );
				}
				break;
			
			case 3:
				Vector3 pos3 = m_iconRootTrans3.localPosition;
				pos3.y = 0.0f;
				m_iconRootTrans3.localPosition = pos3;
				foreach ( SubMissionClearIcon icon in m_clearIconList3 ) {
					list.Add( icon );
				}
				break;
			
			case 4:
				foreach ( SubMissionClearIcon icon in m_clearIconList3 ) {
					list.Add( icon );
				}
				list.Add( m_clearIconList2[0] );
				break;

			case 5:
				foreach ( SubMissionClearIcon icon in m_clearIconList3 ) {
					list.Add( icon );
				}
				foreach ( SubMissionClearIcon icon in m_clearIconList2 ) {
					list.Add( icon );
				}
				break;
		}
		
		return list;
	}

	void HideClearIconAll()
	{
		foreach( SubMissionClearIcon icon in m_clearIconList1 ) {
			icon.SetActive( false );
		}

		foreach( SubMissionClearIcon icon in m_clearIconList2 ) {
			icon.SetActive( false );
		}

		foreach( SubMissionClearIcon icon in m_clearIconList3 ) {
			icon.SetActive( false );
		}
	}


	/**
	 * 更新
	 */
	void Update()
	{
		switch( (Function)GameFunction )
		{
		case Function.AppearEffect:
			Func_AppearEffect();
			break;
		}
	}

	void Func_AppearEffect()
	{
		switch( GameState )
		{
		// Acts only while GameState is 1. Once the timer reaches zero it opens the dialog, spawns
		// the particle effect, plays the sound and ends the function, so this body runs once.
		case 1 :
			m_effectTimer -= Time.deltaTime;
			if ( m_effectTimer <= 0.0f ) {

				string tempMessage = GameString.GetString( "RAID_SUBMISSION_REWARD_CONFIRM" );				
				StartCoroutine( ShowDialog( tempMessage, delegate() {
					OnCompleteSubmissionPrizeClose();
				} ) );

				GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Quest/QuestClearPresentParticle" ) );
				obj.transform.position = new Vector3( 0 , 2000.0f , -580.0f );

				SoundManager.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );
				
				FinishFunction();
			}
			break;
		}
	}

	private IEnumerator ShowDialog( string iMessage, OnShowDialogComplete oncomplete = null )
	{
		bool onClicked = false;
		while (true)
		{
			// Waits, one yield at a time, until no other dialog is open, so this dialog never
			// overlaps an existing one.
			if (DialogManager.GetInstance().GetDialog() == null)
			{
				break;
			}

			yield return new WaitForSeconds(0);
		}

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
		var dlgMan = DialogManager.GetInstance();
		
		dlgMan.SetDialogInfo(DialogManager.TYPE_OK, null, iMessage);
		dlgMan.SetAutoDestroy(true);
		// The close callback sets the flag that ends the second wait loop, and it clears
		// oncomplete so the callback can fire only once.
		dlgMan.SetOnCloseCompleteDelegate((int result) =>
		{
			onClicked = true;
			if (oncomplete != null)
			{
				oncomplete();
				oncomplete = null;
			}
		});
		
		while (true)
		{
			if (onClicked)
			{
				break;
			}
			
			yield return new WaitForSeconds(0);
		}
		
		yield return 0;
	}

	/** サブミッション表示完了処理*/
	private void OnCompleteSubmissionPrizeClose()
	{
		m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
	}

	//OKボタンが押されたら閉じる
	private void OnPressedOK( EX2D_Button button )
	{
		// Shrinks the root to zero over 0.2 seconds; iTween then calls OnCompleteClose on this
		// object, which destroys the window.
		iTween.ScaleTo( m_Root , iTween.Hash( "scale" , Vector3.zero , "islocal" , true , "time" , 0.2f , "oncomplete" , "OnCompleteClose" , "oncompletetarget" , this.gameObject ) );
	}

	/** 閉じるアニメーション完了時に呼ばれる*/
	private void OnCompleteClose()
	{
		Destroy( this.gameObject );
	}
}

// レイドタイムカウント
public class RaidTimeCount : MonoBehaviour
{
	[SerializeField]
	private exSpriteFont m_timeCount;										// タイマー

	[SerializeField]
	private GameObject m_animCtrl;											// アニメーションプレハブ

	public void Initialize( float time )
	{
		SetTimeCount( time );
	}

	void Update()
	{
		// The object destroys itself as soon as the animation on m_animCtrl is no longer playing,
		// so the pop-up lasts exactly one animation.
		if ( !m_animCtrl.animation.isPlaying ) {
			Destroy( this.gameObject );
		}
	}

	/** タイマーカウント(時間を設定)*/
	void SetTimeCount( float time )
	{
		// 色
		if ( time >= 20.0f ) {
			// 赤色
			Color tempColor = new Color( 1.0f, 104.0f / 255.0f, 104.0f / 255.0f, 1.0f );
			m_timeCount.botColor = tempColor; 
			m_timeCount.topColor = tempColor;
			m_timeCount.outlineColor = new Color( 1.0f, 125.0f / 255.0f, 125.0f / 255.0f, 0.5f );
		}
		else {
			// 緑色
			Color tempColor = new Color( 107.0f / 255.0f, 212.0f / 255.0f, 89.0f / 255.0f, 1.0f );
			m_timeCount.botColor = tempColor; 
			m_timeCount.topColor = tempColor;
			m_timeCount.outlineColor = new Color( 104.0f / 255.0f, 1.0f, 160.0f / 255.0f, 0.5f );
		}

		// Shown with a plus sign and two decimals, e.g. 3.456 becomes "+3.46".
		string displayTime = "+" + time.ToString( "f2" );

		m_timeCount.text = displayTime;
	}
}

/**
 *  レイド挑戦ボタン(チュートリアルでサーチを使うので作った)
 */
public class RaidToEventButton : MonoBehaviour
{
	[SerializeField]
	private GameObject m_icon;												// アイコン

	public void SetData( Texture2D _tex )
	{
		// Replaces the main texture on the icon's renderer material.
		m_icon.renderer.material.mainTexture = _tex;
	}
}

// 挑戦可能リストのスクロールリスト
public class RoomList : ScrollList
{
	public delegate void OnHelperPressedDelegate( RaidRoomListData.RoomListInfo roomListInfo );

	/// <summary>
	/// Indices into the texture array returned by the image request: CARD is the middle image and
	/// BIG_IMAGE the big one.
	/// </summary>
	private enum CardImage
	{
		CARD,
		BIG_IMAGE,
		BIG_HIGH,
		BIG_EX01,
		BIG_EX02,
		BIG_EX03,

		MAX
	}

	[SerializeField]
	private ScrollListItem	listItemPrefab;
	[SerializeField]
	private UnityEngine.Camera overlayCamera;
	[SerializeField]
	private GameObject roomListFade;

	private System.Action m_OnOpenCardStatusView = null;
	private System.Action m_OnClosedCardStatusView = null;
	private OnHelperPressedDelegate	_pressedDelegate = null;
	private bool loadingTexture = false;
	private RaidRoomListData.RoomListInfo currentRoomListInfo = null;
	/// <summary>
	/// Number of dialogs currently open over the card status view; the overlay camera comes back
	/// only when it drops to 0.
	/// </summary>
	private int dialogCount = 0;
	/// <summary>
	/// While true, a second card status view cannot be opened from the list.
	/// </summary>
	private bool m_IsCardStatusViewOpened = false;

	public void ChangeView(bool isShowSubMission)
	{
		if ( m_scrollObjList == null || m_scrollObjList.Count <= 0 ) {
			return;
		}
		
		foreach( ScrollListItem listItem in m_scrollObjList ) {
			// With `as`, an item of another type becomes null here.
			var tempItem = listItem as RaidRoomListItem;
			tempItem.ChangeView( isShowSubMission );
        }
	}

	// カードステータスビュー表示時のCallbackを設定する
	public void SetCardStatusViewDelegate( System.Action onOpen, System.Action onClose )
	{
		m_OnOpenCardStatusView = onOpen;
		m_OnClosedCardStatusView = onClose;
	}

	public void SetHelperListData( RaidRoomListData roomListData, OnHelperPressedDelegate pressedDelegate )
	{
		List<RaidRoomListData.RoomListInfo> infoList = RaidAreaDataHolder.I.GetValidRoomListInfo( roomListData );
		int infoCount = infoList.Count;
		for (int i = 0; i < infoCount; ++i)
		{
			// One item is created per valid room and placed by its index in the list.
			ScrollListItem item = (ScrollListItem)UnityEngine.Object.Instantiate(listItemPrefab);
			FixScrollItemPosition(item.gameObject, i);
			SetListItem( item, infoList[i] );
			m_scrollObjList.Add(item);
		}

		if ( infoCount > 0 ) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Set );
		}

		// Runs after every item has been added to m_scrollObjList.
		SetupSwipeRange();
		// The item callbacks read _pressedDelegate when they fire, so storing it after the items
		// are built still reaches them.
		_pressedDelegate = pressedDelegate;
	}
	
	private void SetListItem(ScrollListItem item, RaidRoomListData.RoomListInfo data)
	{
		RaidRoomListItem raidItem = item as RaidRoomListItem;
		if ( raidItem != null ) {
			raidItem.SetData(
				data,
				delegate(RaidRoomListData.RoomListInfo roomData) {
					// Presses are ignored while card images are loading.
					if( loadingTexture == false ) {
						_pressedDelegate( roomData );
					}},
				delegate(RaidRoomListData.RoomListInfo roomData) {
					// カードステータスビュー表示中は無効
					if( m_IsCardStatusViewOpened == true ) {
						return;
					}
					// 画像のロード中は無効
					if( loadingTexture == false ) {
						RequestOpenHelperCardStatus(roomData);
					}}
			);
		}
	}

	//スケールアニメーション
	public void CloseScaleAnimation()
	{
		iTween.ScaleTo( m_scrollListRoot , iTween.Hash( "y" , 0 , "time" , 0.15f , "easetype" , iTween.EaseType.easeInOutQuad ) );
		m_scrollBarRoot.gameObject.SetActive( false );
	}

	//スクロールリストの左に隠すアニメーション
	public void CloseList( float time , int targetUserId , float targetY )
	{
		targetY -= GetScrolledLength();

		for ( int i = 0 ; i < m_scrollObjList.Count ; ++i ) {
			iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "x" , 600.0f , "islocal" , true , "time" , time , "easetype" , iTween.EaseType.easeInOutQuad ) );
		}
		m_scrollBarRoot.gameObject.SetActive( false );
	}

	//スクロールリストを元に戻すアニメーション
	public void Reposition( float time , int selectedUserId )
	{
		for ( int i = 0 ; i < m_scrollObjList.Count ; ++i ) {
			iTween.MoveTo( m_scrollObjList[i].gameObject, iTween.Hash( "x" , 0.0f , "islocal" , true , "time" , time , "easetype" , iTween.EaseType.easeInOutQuad ) );
		}
		m_scrollBarRoot.gameObject.SetActive( true );
	}

	private void RequestOpenHelperCardStatus( RaidRoomListData.RoomListInfo roomListInfo )
	{
		m_IsCardStatusViewOpened = true;

		// 遷移先で必要になる画像のロードを開始しておく
		System.Collections.Generic.List<string> path = new System.Collections.Generic.List<string>();
		// Rarity 9 and above takes its middle image from the extra image path. The big image is
		// always requested second, so the order matches CardImage.
		if ( roomListInfo.cardData.rarity >= 9 ) {
			path.Add( Cards.GetExtraImagePath( roomListInfo.cardData.middleImg ) );
		} else {
			path.Add( Cards.GetImagePath( roomListInfo.cardData.middleImg ) );
		}
		path.Add( Cards.GetBigImagePath( (Consts.RARITY)roomListInfo.cardData.rarity , roomListInfo.cardData.bigImg ) );

		// Blocks list presses and new card views until the request callback below clears the flag.
		this.loadingTexture = true;

		// ロード中のUIを追加
		if ( m_OnOpenCardStatusView != null )
		{
			m_OnOpenCardStatusView();
		}
		
		// キャラカード情報の表示を行う
		NetworkRequestManager.GetInstance().requestImagesByPath( path.ToArray(), delegate( int result, UnityEngine.Texture2D[] textureArray )
		                                                        {
			// Needs at least two textures, the middle and big images; otherwise 1x1 blank textures
			// stand in so the view still opens.
			if (textureArray.Length >= (int)CardImage.BIG_IMAGE + 1)
			{
				// element = 0 = 中画像
				// element = 1 = 大画像
				this.OpenHelperCardStatus(
					roomListInfo,
					textureArray[ (int)CardImage.CARD ],
					textureArray[ (int)CardImage.BIG_IMAGE ],
					textureArray );
			}
			else
			{
				this.OpenHelperCardStatus( roomListInfo, new UnityEngine.Texture2D(1, 1), new UnityEngine.Texture2D(1, 1) );
			}
			this.loadingTexture = false;
		}
		);
	}

	private void OpenHelperCardStatus(
		RaidRoomListData.RoomListInfo roomListInfo,
		UnityEngine.Texture2D midTexture,
		UnityEngine.Texture2D bigTexture,
		UnityEngine.Texture2D[] LegendImg = null )
	{
		this.currentRoomListInfo = roomListInfo;
		
		// ボトムメニューを消す
		GameManager.GetInstance().ActiveBottomMenu( false );
		GameManager.GetInstance().ActiveTopMenu( false );
		
		SetupInfo info = new SetupInfo( roomListInfo.cardData );
		info.SetImages( LegendImg, roomListInfo.cardData.rarity );
		info.SetMiddleCardImage( midTexture );
		info.SetBigCardImage( bigTexture );
		info.SetBigHighCardImage( bigTexture );
		
		GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Card/cardstatusview" ) );
		obj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
		// Subtracting -500 puts the view 500 units further along Z than the overlay camera.
		obj.transform.position = overlayCamera.transform.position - new Vector3( 0, 0, -500 );
		obj.transform.localScale = Vector3.one;
		
		cardStatusView view = obj.GetComponent< cardStatusView >();
		if ( view != null ) {
			view.Setup( info , delegate( int result ){ OnCardStatusViewCloseComplete( result ); }, cardStatusView.TYPE.HELPER_SELECT, null, true, false );
			view.SetAwakeInfoDialogDelegate( delegate( ) {
				this.OnOpenDialog();
			}, delegate( )
			{
				this.OnCloseDialog();
			} );
			view.SetExAwakeInfoDialogDelegate( delegate( ) {
				this.OnOpenDialog();
			}, delegate( )
			{
				this.OnCloseDialog();
			} );
		}

		// ダイアログとカードステータスビューのカメラ切り替え用
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent += new DialogManager.OnOpenDialogDelegate( this.OnOpenDialog );
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent += new DialogManager.OnCloseDialogDelegate( this.OnCloseDialog );

		// カードステータスビューのカメラに切り替え
		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera( overlayCamera );
	}
	//カードステータスビューを閉じる処理が終了した
	private void OnCardStatusViewCloseComplete( int result )
	{
		// デフォルトのカメラに戻す
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		// ボトムメニューを表示する
		GameManager.GetInstance().ActiveBottomMenu( true );
		GameManager.GetInstance().ActiveTopMenu( true );
		
		if ( m_OnClosedCardStatusView != null ) {
			m_OnClosedCardStatusView();
		}
		
		m_IsCardStatusViewOpened = false;

		// C# delegates compare by target and method, so removing a new delegate detaches the
		// handlers added when the view opened.
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent -= new DialogManager.OnOpenDialogDelegate( this.OnOpenDialog );
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= new DialogManager.OnCloseDialogDelegate( this.OnCloseDialog );


		//ダイアログは通信開始まで行うので閉じるタイミングをここへ移動
		if( result == 1 ) {
			if( currentRoomListInfo != null && loadingTexture == false ) {
				_pressedDelegate( currentRoomListInfo );
			}
		}
		// Cleared every time the view closes, so a later result cannot reuse an old room.
		currentRoomListInfo = null;
	}

	private void OnOpenDialog()
	{
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		++dialogCount;
	}

	private void OnCloseDialog()
	{
		--dialogCount;
		// Clamped at 0 so extra close events cannot drive the count negative. The overlay camera
		// returns only when the last open dialog closes.
		if( dialogCount <= 0 ) {
			dialogCount = 0;
			EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera( overlayCamera );
		}
	}

	public void ShowRoomListFade()
	{
		roomListFade.SetActive( true );
	}

	public void HideRoomListFade()
	{
		roomListFade.SetActive( false );
	}
};
