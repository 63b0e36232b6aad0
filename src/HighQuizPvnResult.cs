/*
 * Builds and animates the result board shown during a PvN quiz battle: a member list at ENTRY, or
 * a ranking list at INTERRIM and FINAL. Open copies background, flag, title and lead-icon objects
 * from the battle manager into locators, picks a layout from the type and the one-on-one flag, and
 * then calls MakeTurnBaseList to create one row per score. MakeTurnBaseList also fills a rank
 * table that non-entry types store as the next "last rank". Rows near the player fly in with
 * staggered iTween delays, and the player's row sets totalDelay, which the later rank-in and
 * overtake effects wait on. The lead-icon effect is a chain of iTween callbacks named by string,
 * and Close ends in the optional close delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// 通常Pvn時のリザルト
public class HighQuizPvnResult : MonoBehaviour
{
	public delegate void OnCloseCompleteDelegate();

	/// <summary>
	/// The comparison in OnPressedNext relies on this declaration order, so CLOSE and CLOSED must
	/// stay after the open states.
	/// </summary>
	public enum STATE
	{
		INIT,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED
	}

	public enum TYPE
	{
		ENTRY,
		INTERRIM,
		FINAL
	}
	/// <summary>
	/// Vertical step added per row before the line gap, so one ordinary row takes 100 +
	/// list_line_height = 110 units.
	/// </summary>
	private const float ONE_OFFSET_SIZE = 100.0f;	// 一つアイテムを動かすためのオフセット

	public float open_close_time = 0.3f;
	public float list_default_y	= 180.0f;
	public float list_line_height = 10;				// リストだけのラインの高さ
	public float list_line_height_final_top3 = 20;	// リストだけのラインの高さ（トップ３）
	public float swipe_max_y_offset	= -400;
	public float dbg_y = -500;
	public float dbg_delay_rate = 0.1f;
	public float dbg_delay_offset = 1.0f;
	[SerializeField] GameObject m_swipeTarget = null;			// 画面全体をスワイプするオブジェクト
	[SerializeField] GameObject m_bgLocatorObj = null;
	[SerializeField] GameObject m_titleLocatorObj = null;
	[SerializeField] GameObject m_titleTextLocatorObj = null;
	[SerializeField] GameObject m_flagLocatorObj = null;
	[SerializeField] GameObject m_leadIconLocatorObj = null;
	[SerializeField] GameObject m_resultTitle;
	[SerializeField] GameObject m_entryTitle;
	[SerializeField] exSpriteBorder m_dialogSprite;
	[SerializeField] Transform m_titleTransform;
	[SerializeField] Camera m_scrollCamera;
	[SerializeField] Transform m_nextButton;

	[SerializeField] Transform m_overtakeRootUp = null;
	[SerializeField] Transform m_overtakeRootDown = null;

	/// <summary>
	/// OnOvertakeSkip force-completes the tweens of the objects in this set, and MakeTurnBaseList
	/// empties it before each rebuild.
	/// </summary>
	HashSet<GameObject> skipTargetTweenObjList = new HashSet<GameObject>();
	
	STATE state;

	TYPE m_type;

	OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	GameObject[] obj_list = null;

	private readonly Vector3 EntryViewTop		= new Vector3(0f	, 145f, 0f);
	private readonly Vector3 EntryViewBottom	= new Vector3(0f	, -360f, 0f);

	private readonly Vector3 IntervalViewTop		= new Vector3(0f	, 145f, 0f);
	private readonly Vector3 IntervalViewBottom		= new Vector3(0f	, -360f, 0f);
	
	private readonly Vector3 FinishViewTop		= new Vector3(0f	, 235f, 0f);
	private readonly Vector3 FinishViewBottom	= new Vector3(0f	, -360f, 0f);

	private readonly Vector3 OneOnOneViewTop	= new Vector3(0f	, 146f, 0f);
	private readonly Vector3 OneOnOneViewBottom	= new Vector3(0f	, -140f, 0f);

	/// <summary>デバッグ用</summary>
	public int testrank = 4;

	public float straching_min = 0.001f;	// 最小の伸び率
	public float straching_max = 0.6f;		// 静止状態での伸び率
	public float straching_time = 0.8f;		// 伸び率のセット時間
	public float random_acceleration = 400.0f;
	public float rank_offset_from_bottom = 1.5f;
	/// <summary>
	/// One-based rank of the player, set in Open for FINAL and passed to the rank-in effect.
	/// </summary>
	int my_rank = 0;
	/// <summary>
	/// Step count handed to GuildOvertakeWithAnim by the overtake and rank-down effects.
	/// </summary>
	int rank_diff = 0;
	GameObject uiCameraObj = null;
	/// <summary>
	/// Set only when a border row is created, and then regrouped by SetupTweenEffect together with
	/// the rows.
	/// </summary>
	GameObject m_borderObj = null;
	private bool m_isOneOnOne = false;		// 1on1のフラグか

	void Start()
	{
		// The camera object is cached here because the landing and lead-icon effects shake it.
		Camera camera = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
		uiCameraObj = camera.gameObject;
	}
	
	// ロケータにオブジェクトを配置
	void SetupLocatorObjects()
	{
		// Each copy below is optional: a missing source object just leaves its locator empty.
		EventPortalPvnData evPvnData = EL_Singleton<GameManager>.GetInstance ().GetEventPortalPvnData ();

		GameObject quest_obj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetQuestObj();
		if (quest_obj != null) {
			Transform bg = quest_obj.transform.FindChild ("DialogBG");
			if (bg != null) {
				GameObject bgObj = (GameObject)GameObject.Instantiate (bg.gameObject);
				bgObj.transform.parent = m_titleLocatorObj.transform;
				bgObj.transform.localPosition = Vector3.zero;
			}
			
			Transform flagObj = quest_obj.transform.FindChild ("FlagUI");
			if (flagObj != null) {
				GameObject flag = (GameObject)GameObject.Instantiate (flagObj.gameObject);
				flag.SetActive (false);
				flag.transform.parent = m_flagLocatorObj.transform;
				flag.transform.localPosition = Vector3.zero;
				flag.SetActive (true);

				// The round index picks the cloth child by two digits, so round 3 enables
				// "Cloth/03". Its InteractiveCloth is kept for CloseRoutine.
				int round_id = evPvnData.roundIndex;
				Transform cloth = flag.transform.FindChild ( "Cloth/" + round_id.ToString ("D2"));
				if (cloth != null) {
					cloth.gameObject.SetActive (true);
					m_cloth = cloth.GetComponent<InteractiveCloth> ();
				}
			}
		}

		// ボードに背景を置く
		GameObject bgCard = EL_Singleton<EventPvnBattleManager>.GetInstance().GetBgObj();
		if (bgCard != null) {
			GameObject obj = (GameObject)GameObject.Instantiate (bgCard);
			obj.transform.parent = m_bgLocatorObj.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
		}

		// ボードにリードアイコンを置く
		GameObject commonObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetCommonObj();
		if( commonObj != null )
		{
			GameObject leadObj = GameObjectExtension.FindChildWithAll( commonObj, "LeadIcon", true );
			if( leadObj != null )
			{
				GameObject obj = (GameObject)GameObject.Instantiate(leadObj);
				obj.transform.parent = m_leadIconLocatorObj.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				// The icon starts at zero scale and stays hidden until ReadIconRoutine scales it
				// up.
				obj.transform.localScale	= Vector3.zero;
				obj.layer = LayerMask.NameToLayer("Fade");
			}
		}
	}

	void SetupTitleText( TYPE type )
	{
		GameObject quest_obj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetQuestObj();
		Transform text = null;
		// FINAL and any other value use the result title.
		switch (type)
		{
		case TYPE.ENTRY:
			text = quest_obj.transform.FindChild ("Title_Member");
			break;
		case TYPE.INTERRIM:
			text = quest_obj.transform.FindChild ("Title_Interval");
			break;
		default:
			text = quest_obj.transform.FindChild ("Title_Result");
			break;
		}
		
		if (text != null) {
			GameObject titleObj = (GameObject)GameObject.Instantiate( text.gameObject );
			titleObj.transform.parent = m_titleTextLocatorObj.transform;
			Utils.InitTransform(titleObj.transform);
		}
	}

	// タイプごとのUI配置更新
	void SetupTypeUI()
	{
		// The one-on-one layout is applied first. Each case below skips its own viewport when the
		// flag is set, except that FINAL still hides the flag.
		if( m_isOneOnOne )
		{
			list_default_y = 64f;
			m_dialogSprite.height = 330f;
			m_dialogSprite.gameObject.transform.localPosition = new Vector3(0,115,-100);
			m_titleTransform.localPosition = new Vector3(0,160,-100);
			SetScrollViewPort(OneOnOneViewTop, OneOnOneViewBottom);
		}

		switch(m_type)
		{
		case TYPE.ENTRY:
			if( !m_isOneOnOne )
				SetScrollViewPort(EntryViewTop, EntryViewBottom);
			break;
		case TYPE.INTERRIM:
			if( !m_isOneOnOne )
				SetScrollViewPort(IntervalViewTop, IntervalViewBottom);
			break;
		case TYPE.FINAL:
			m_flagLocatorObj.SetActive(false);
			if( !m_isOneOnOne )
			{
				list_default_y = 240f;
				swipe_max_y_offset = -590.0f;
				m_dialogSprite.height = 650f;
				m_dialogSprite.gameObject.transform.localPosition = new Vector3(0,55,-100);
				m_titleTransform.localPosition = new Vector3(0,250,-100);
				m_nextButton.transform.localPosition = new Vector3(180,310,-150);
				SetScrollViewPort(FinishViewTop, FinishViewBottom);
			}
			break;
		}
	}
	
	/// <summary>
	/// The call order matters here: m_isOneOnOne must be read before SetupTypeUI and
	/// MakeTurnBaseList, which both branch on it, and m_type must be set before the list is built.
	/// </summary>
	public void Open(TYPE _type, OnCloseCompleteDelegate handle = null)
	{
		EventPortalPvnData evPvnData = EL_Singleton<GameManager>.GetInstance ().GetEventPortalPvnData ();

		SetupLocatorObjects();
		
		SetupTitleText(_type);

		state = STATE.OPEN;

		m_type = _type;
		
		onCloseCompleteDelegate = handle;
		
		m_isOneOnOne = EL_Singleton<EventPvnBattleManager>.GetInstance().IsOneOnOneBattle();
		
		SetupTypeUI();
		
		int player_num = EL_Singleton<PlayersStatus>.GetInstance().pvnPlayerNum;
		// The table is indexed by score id, so it assumes ids run from 0 to pvnPlayerNum.
		int[] pvnNowRank = new int[player_num+1];
		int my_id = EventPvnBattleManager.PvnScore.my_id;

		float obj_height = 0;
		obj_height =  MakeTurnBaseList( my_id, pvnNowRank );
		
		if( m_type != TYPE.ENTRY )
		{
			// Only ranking screens store the table, so the next interim screen compares against it
			// as rank_last.
			EL_Singleton<GameManager>.GetInstance().SetPvnLastRank(pvnNowRank);
		}

		if( !m_isOneOnOne )
		{
			EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
			info.target = m_swipeTarget;
			// The swipe limit is the list height less the visible span. Ten plain rows plus a
			// border give 1100 + 30 = 1130, and 1130 - 400 leaves 730. Short lists clamp to 0, so
			// they cannot scroll.
			info.pos_max = new Vector2(0, System.Math.Max(0,obj_height + swipe_max_y_offset ) ); 
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo( info );

		}
		if (m_type == TYPE.FINAL && evPvnData.resultAssetName != string.Empty) {
			// 最終ランキング表示の場合
			my_rank = pvnNowRank[my_id] + 1;
			// boaderRank is compared as a one-based rank, so rank 3 with border 3 still counts as
			// a rank-in.
			if (my_rank <= evPvnData.boaderRank) {
				// ボーダー以内対象なら、ランクインする
				StartCoroutine (RankInEffectRoutine(totalDelay + 0.6f));
			}
		}
	}

	IEnumerator RankInEffectRoutine(float time)
	{
		yield return new WaitForSeconds(time);
		OnRankInEffectStart();
	}
	
	void OnRankInEffectStart()
	{
		// ランクイン演出開始
		GameObject inObj = (GameObject)GameObject.Instantiate( Resources.Load ("Prefabs/Battle/HighQuiz/HighQuizPvnResultRankIn") );
		inObj.transform.parent = this.transform;
		inObj.transform.localPosition = new Vector3 (0, 0, -150);
		Utils.SetLayerChildren( inObj, "Fade" );
		inObj.GetComponent<HighQuizPvnResultRankIn>().Open(m_isOneOnOne, my_rank, () => {
				
		});
	}

	/// <summary>
	/// Returns the total list height, which Open uses as the swipe range. It also fills
	/// pvnNowRank[id] with each row's zero-based index.
	/// </summary>
	float MakeTurnBaseList( int my_id, int[] pvnNowRank )
	{
		EventPortalPvnData evPvnData = EL_Singleton<GameManager>.GetInstance ().GetEventPortalPvnData ();

		List<EventPvnBattleManager.PvnScore> scoreList = EL_Singleton<EventPvnBattleManager>.GetInstance().GetEventPvnScoreList();
		
		int my_index = 0;
		int [] id_list = EL_Singleton<GameManager>.GetInstance().GetPvnLastRank();

	    // 自分の番号を探す
		List<EventPortalMatchUserData> nullUserList = new List<EventPortalMatchUserData>();	// AIのリスト
		EventPortalMatchUserData myData = null;

		float height = 0;

		List<EventPortalMatchUserData> matchDataList = EL_Singleton<GameManager>.GetInstance().GetEventPortalPvnData().matchDataList;
		// Entries with a negative userId are collected as AI. Any other entry becomes myData, and
		// if several exist the last one wins.
		foreach (EventPortalMatchUserData data in matchDataList) {
			if( data.userId < 0 ) { nullUserList.Add(data); }
			else { myData = data; }
		}

		// If my_id is not in the list, my_index stays 0 and the first row is treated as the
		// player's.
		for( int i=0; i < scoreList.Count; i ++ )
		{
			if( scoreList[i].id == my_id )
			{
				my_index = i;
				break;
			}
		}

		skipTargetTweenObjList.Clear();

		GameObject lowOvertakePlayerObj = null;

		// 一旦全部のオブジェクトを作る
		obj_list = new GameObject[ scoreList.Count ];
		for( int i=0; i<obj_list.Length; i++ )
		{
			EventPvnBattleManager.PvnScore score = scoreList[i];
			bool isMy = score.id == my_id ? true : false;
			Vector3 position = new Vector3( 0, list_default_y-height, -10);
			
		    // アイテム生成
			if( m_type == TYPE.ENTRY )
			{
				obj_list[i] = (GameObject)GameObject.Instantiate( Resources.Load ("Prefabs/Battle/HighQuiz/HighQuizMemberItem") );
			}
			else
			{
				obj_list[i] = (GameObject)GameObject.Instantiate( Resources.Load ("Prefabs/Battle/HighQuiz/HighQuizRankingItem") );
			}
			if( isMy )
			{
				lowOvertakePlayerObj = obj_list[i];
			}
			
			// 位置等のセットアップ
			SetupListItem( obj_list[i], i, height, my_index );
			
			// リストの中からデータを探す
			score.rank_now = i;												// 現在の順位を記録しておく
			// With no stored ranking, rank_last is -1, which marks the row as having no previous
			// rank.
			score.rank_last = (id_list != null) ? id_list[score.id] : -1;	// 前回の順位
				
			// 自分もしくはNPCのデータを抽出する
			EventPortalMatchUserData data = null;
			if (isMy) {
				// 自分
				data = myData;
			} else {
				// NPC
				foreach (EventPortalMatchUserData res in nullUserList) {
					// No break, so if ids repeat the last match is used. With no match, data stays
					// null and goes to Setup.
					if (res.id == score.id) {
						data = res;
					}
				}
			}
			
			// 順位アイテムのセットアップ
			if( m_type == TYPE.ENTRY )
			{
				// 順位アイテムのセットアップ(メンバー)
				obj_list[i].GetComponent<HighQuizPvnMemberItem>().Setup(data);
			}
			else
			{
				// 順位アイテムのセットアップ(ランキング)
				obj_list[i].GetComponent<HighQuizPvnResultItem>().Setup (data, score, isMy);		// 現在の順位、前回の順位
			}

			height = height + ONE_OFFSET_SIZE;

			// The first three FINAL rows get the larger gap. For example, FINAL row 0 adds 100 +
			// 20, so row 1 sits at list_default_y - 120.
			if( m_type == TYPE.FINAL && i < 3 )
			{
				height = height + list_line_height_final_top3;
			}
			else
			{
				height = height + list_line_height;
			}

			// ボーダーアイテムを作る
			if( m_type != TYPE.ENTRY && evPvnData.boaderRank == i + 1 && !m_isOneOnOne )
			{ 
				GameObject quest_obj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetQuestObj();
				Transform borderObj = quest_obj.transform.FindChild( "ResultBoader" );
				m_borderObj = (GameObject)GameObject.Instantiate(borderObj.gameObject);
				m_borderObj.transform.parent = m_swipeTarget.transform;
				m_borderObj.transform.localPosition = position + new Vector3(0,-80,-10);
					
				// アイテムの高さ分プラス
				height = height + 20.0f;          
				if( m_type == TYPE.FINAL && i < 3 )
				{
					height = height + list_line_height_final_top3;
				}
				else
				{
					height = height + list_line_height;
				}	
			}

			// 次回参照用に記録しておく
			pvnNowRank[score.id] = i;
		}

		if( m_type != TYPE.ENTRY && !m_isOneOnOne )
		{
			// Scrolls so the player's row is near the top, at 115 units per row starting one row
			// above. With my_index 5 and 10 players, y = 460 within [0, 977.5], while my_index 0
			// clamps to 0.
			float y = (115.0f) * (my_index-1);
			int num = EL_Singleton<PlayersStatus>.GetInstance().pvnPlayerNum;
			y = Mathf.Clamp(y, 0, 115.0f * (num-rank_offset_from_bottom));
			Vector3 pos = m_swipeTarget.transform.localPosition;
			pos.y = y;
			m_swipeTarget.transform.localPosition = pos;
		}

		if (m_type == TYPE.INTERRIM && !m_isOneOnOne)
		{
			// 順位中間の場合には追い抜き演出
			SetupTweenEffect( lowOvertakePlayerObj, my_index, totalDelay-0.2f );
		}

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);

		return height;
	}

	/// <summary>
	/// Rows above myRank (an index) go into the upMove container and rows below it into lowMove.
	/// Each row's world position is kept on reparenting, and the player's row stays put.
	/// </summary>
	private void SetupTweenEffect( GameObject myItem, int myRank, float delay )
	{
		EventPortalPvnData evPvnData = EL_Singleton<GameManager>.GetInstance ().GetEventPortalPvnData ();

		GameObject upMoveObj = new GameObject("upMove");
		{
			upMoveObj.transform.parent = m_swipeTarget.transform;
			upMoveObj.transform.localPosition = Vector3.zero;
			upMoveObj.transform.localScale = Vector3.one;
		}
		GameObject lowMoveObj = new GameObject("lowMove");
		{
			lowMoveObj.transform.parent = m_swipeTarget.transform;
			lowMoveObj.transform.localPosition = Vector3.zero;
			lowMoveObj.transform.localScale = Vector3.one;
		}
		
		// 自分の順位以降のカードは追い抜き系の演出として、下方向に落とす
		for( int i=0; i<obj_list.Length; i++ )
		{
			if(myRank == i) { continue; }
			
			Vector3 pos = obj_list[i].transform.position;
			Vector3 basePos = new Vector3( pos.x, obj_list[i].transform.position.y, obj_list[i].transform.position.z );
			if( i < myRank )
			{
				obj_list[i].transform.parent = upMoveObj.transform;
				obj_list[i].transform.position = basePos;
			}
			else
			{
				obj_list[i].transform.parent = lowMoveObj.transform;
				obj_list[i].transform.position = basePos;
			}
		}
		
		// ボーダーもあるならこれも落とす
		if (m_borderObj != null)
		{
			Vector3 pos = m_borderObj.transform.position;
			Vector3 basePos = new Vector3( pos.x, m_borderObj.transform.position.y, m_borderObj.transform.position.z );
			// A border below the player's row moves with the lower group, and one above it moves
			// with the upper group.
			if( evPvnData.boaderRank >= myRank+1 )
			{
				m_borderObj.transform.parent = lowMoveObj.transform;
				m_borderObj.transform.position = basePos;
			}
			else
			{
				m_borderObj.transform.parent = upMoveObj.transform;
				m_borderObj.transform.position = basePos;
			}
		}

		// 記録しておいたポジションに自分の位置を合わせる
		upMoveObj.transform.localPosition = new Vector3( 0, -60, -20 );
		lowMoveObj.transform.localPosition = new Vector3( 0, 60, -20 );
		
		// まずは追い抜き系の演出として、下方向に落としてから　その後控には上下にバラバラになる
		iTween.MoveTo(upMoveObj, iTween.Hash(
			"position", new Vector3(0, 0, -20 ),
			"islocal", true,
			"time", 0.2f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutQuad
		));
		iTween.MoveTo(lowMoveObj, iTween.Hash(
			"position", new Vector3(0, 0, -20 ),
			"islocal", true,
			"time", 0.2f,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutQuad
		));

	}


	// 整列用のリストアイテムを生成
	void SetupListItem( GameObject item, int index, float height, int myRank )
	{
		// The same formula as in MakeTurnBaseList, so this is the row's resting spot.
		Vector3 position = new Vector3(0, list_default_y-height, -10);
		int offsetNum = 5;

		if( m_type == TYPE.ENTRY )
		{
			obj_list[index].transform.parent = m_swipeTarget.transform;
			obj_list[index].transform.localPosition = position;
			obj_list[index].transform.localScale = Vector3.one;
		}
		else
		{
			int delta = index - myRank;
			// Only rows fewer than 5 away from the player's index fly in. The others, and every
			// one-on-one row, are placed directly.
			if( Mathf.Abs(delta) < offsetNum && !m_isOneOnOne )
			{
				// 自分の付近の場合
				float speed = 0.2f;
				// Each animated row waits 0.1 seconds longer than the one before, counted by
				// showCount across calls.
				float delay = 0.1f*showCount;
	
				obj_list[index].transform.parent = m_swipeTarget.transform;
				// The row starts 800 units to the right and slides to its slot.
				obj_list[index].transform.localPosition = position + new Vector3(800*1,0,0);
	
				if( myRank == index )
				{
					// 自分の場合にはさらにdelayをつける
					int num = 0;
					// num counts the neighbours that animate before and after the player, capped
					// at 5 on each side.
					if( myRank - offsetNum < 0 )
					{
						num += myRank;
					}
					else
					{
						num += offsetNum;
					}
					if( myRank + offsetNum >= obj_list.Length )
					{
						num += obj_list.Length - myRank;
					}
					else
					{
						num += offsetNum;
					}
					// With my_index 2 in 10 rows, num = 2 + 5 = 7, so delay is 1.6 and totalDelay
					// is 1.8, and the landing follows at 2.2. This replaces the showCount delay
					// for the player's row.
					delay = 0.2f*num + 0.2f; 
					totalDelay = delay + speed;
					// Enlarged to 1.2 so that OnOvertakeAction001 can shrink it back to 1 when it
					// lands.
					obj_list[index].transform.localScale = new Vector3(1.2f,1.2f,1.0f);
					
					// 着地演出
					StartCoroutine(DelayLandEffectRoutine(index, totalDelay+0.4f));
				}
				else
				{
					obj_list[index].transform.localScale = Vector3.one;
				}
	
	            // 飛んできて止まる演出
				iTween.MoveTo(obj_list[index], iTween.Hash(
				    "position", position,
				    "islocal", true,
				    "time", speed,
					"delay", delay,
				    "easetype", iTween.EaseType.linear,
		            "oncomplete", "OnOvertakeAction001",
		            "oncompletetarget", this.gameObject,
		            "oncompleteparams", obj_list[index]
				));
				showCount += 1;
			}
			else
			{
				// それ以外だったらポジション移動のみ
				obj_list[index].transform.parent = m_swipeTarget.transform;
				obj_list[index].transform.localPosition = position;
				obj_list[index].transform.localScale = Vector3.one;
	
				// 1on1の場合のリードアイコンは別タイミング
				if( m_isOneOnOne && m_type != TYPE.FINAL && myRank == index  )
				{
					// In one-on-one non-final screens no row flies in, so the lead icon starts
					// after a fixed 0.8 seconds.
					StartCoroutine(ReadIconRoutine(index, 0.8f));
				}
			}
		}
	}

	IEnumerator DelayLandEffectRoutine( int index, float time )
	{
		yield return new WaitForSeconds(time);
		// 着地演出
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidLand);
		// Shakes the UI camera by 15 units for 0.4 seconds, and the next wait lets the shake
		// finish before the icon appears.
		iTween.ShakePosition(uiCameraObj, new Vector3(1f, 1f, 0) * 15f, 0.4f);
		yield return new WaitForSeconds(0.4f);
		
		yield return StartCoroutine(ReadIconRoutine( index ));
	}

	// 参加中のプレイヤーの演出かつイベント終了時はリードアイコンを付ける
	IEnumerator ReadIconRoutine( int index, float delay = 0 )
	{
		if( delay != 0.0f )
		{
			yield return new WaitForSeconds(delay);
		}

		// The effect needs an exSprite under the lead-icon locator, and each callback below looks
		// it up again.
		exSprite sprite = m_leadIconLocatorObj.GetComponentInChildren<exSprite>();
		if (sprite == null)
		{
			yield break;
		}

		bool isNeedLeadIcon = true;
		EventPortalPvnData evPvnData = EL_Singleton<GameManager>.GetInstance ().GetEventPortalPvnData ();
		// index is zero-based, so boaderRank > index means the row lies inside the border.
		isNeedLeadIcon &= evPvnData.boaderRank > index;
		isNeedLeadIcon &= !(m_type == TYPE.FINAL);
		if( !isNeedLeadIcon ) { yield break; }

        sprite.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        // Grows 1.3 to 1.5 here, then shrinks to 1 in OnLeadEffectStartCompleted, then fades in
        // onLeadStartAlpha. Every step is chained by method-name strings that must match exactly.
        iTween.ScaleTo(sprite.gameObject, iTween.Hash(
            "scale", new Vector3(1.5f, 1.5f, 1f),
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInQuart,
            "oncomplete", "OnLeadEffectStartCompleted",
            "oncompletetarget", this.gameObject
        ));
	}

	void OnLeadEffectStartCompleted()
	{
		exSprite sprite = m_leadIconLocatorObj.GetComponentInChildren<exSprite>();
		if (sprite == null)
		{
			return;
		}
		iTween.ScaleTo(sprite.gameObject, iTween.Hash(
			"scale", new Vector3(1f, 1f, 1f),
			"islocal", true,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeInQuart,
			"oncomplete", "onLeadStartAlpha",
			"oncompletetarget", this.gameObject
		));
	}
	
	
	// ボードを表示演出
	void onLeadStartAlpha()
	{
		exSprite sprite = m_leadIconLocatorObj.GetComponentInChildren<exSprite>();
		if (sprite == null)
		{
			return;
		}
		
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidLand);
        iTween.ShakePosition(uiCameraObj, new Vector3(1f, 1f, 0) * 10f, 0.4f);
		// The particle is optional. Its children are moved to the Fade layer like the icon.
		UnityEngine.Object prefab = Resources.Load("Prefabs/Guild/PvnOly/PvnOlyOvertakeParticle");
		if(prefab != null)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(prefab);
			if (obj != null)
			{
				obj.transform.SetParent(sprite.transform, false);
				Utils.InitTransform(obj.transform);
				Transform[] children = obj.GetComponentsInChildren<Transform>();
				foreach (Transform child in children)
				{
					child.gameObject.layer = LayerMask.NameToLayer("Fade");
				}
			}
		}
		
		// フェードアウト
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", 0.6f,
			"delay", 0.5f,
			"onupdate", "OnLeadEffectEndUpdate",
			"oncomplete", "OnLeadEffectEndCompleted",
			"oncompletetarget", this.gameObject
		));
	}
	
	/// <summary>
	/// The sprite is looked up on every frame, so an icon destroyed mid-fade just makes later
	/// updates return.
	/// </summary>
	void OnLeadEffectEndUpdate(float alpha)
	{
		exSprite sprite = m_leadIconLocatorObj.GetComponentInChildren<exSprite>();
		if (sprite == null)
		{
			return;
		}
		Color cur = sprite.color;
		cur.a = alpha;
		sprite.color =  cur;
	}
	
	void OnLeadEffectEndCompleted()
	{
		exSprite sprite = m_leadIconLocatorObj.GetComponentInChildren<exSprite>();
		if (sprite == null)
		{
			return;
		}
		GameObject.Destroy(sprite.gameObject);
	}

	// 一個抜いた演出
	void OnOvertakeAction001( object obj )
	{
		// Returned to full scale after a 0.2-second pause, which ends the 1.2 enlargement of the
		// player's row.
		GameObject nextTarget = (GameObject)obj;
		iTween.ScaleTo(nextTarget, iTween.Hash(
			"scale", new Vector3(1.0f,1.0f, 1.0f),
			"islocal", true,
			"time", 0.2f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.easeInBack
		));
	}

	void OnOvertakeAction002( object obj )
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidLand);
		iTween.ShakePosition(uiCameraObj, new Vector3(1f, 1f, 0) * 15f, 0.4f);
		
		// Shows the upward overtake banner under m_overtakeRootUp with rank_diff steps.
		GameObject overObj = (GameObject)GameObject.Instantiate( Resources.Load ("Prefabs/Guild/GuildOvertakeWithAnim") );
		Transform trans = overObj.transform;
		trans.parent = m_overtakeRootUp;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		
		overObj.GetComponent<GuildOvertakeWithAnim>().Setup( rank_diff, 0.5f );
	}

	void OnRankDownAction()
	{
		// The same banner placed under m_overtakeRootDown for a rank drop.
		GameObject downObj = (GameObject)GameObject.Instantiate( Resources.Load ("Prefabs/Guild/GuildOvertakeWithAnim") );
		Transform trans = downObj.transform;
		trans.parent = m_overtakeRootDown;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		
		downObj.GetComponent<GuildOvertakeWithAnim>().Setup( rank_diff, 0.5f );
	}

	void OnOvertakeSkip( EX2D_Button button )
	{
		// iTween.Complete jumps each tween to its end.
		foreach(GameObject obj in skipTargetTweenObjList)
		{
			iTween.Complete( obj );
		}
		skipTargetTweenObjList.Clear();
	}

	float totalDelay = 0;
	int showCount = 0; 
	
	void OnOpenComplete()
	{
		state = STATE.OPENED;
	}
	
	
	public void Close()
	{
		// スキップボタン削除
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		foreach(EX2D_Button button in buttons)
		{
			button.ButtonEnable = false;
		}
		iTween.Stop (this.gameObject);
		// The state passes through CLOSE to CLOSED within this one call, and the delegate runs
		// last.
		state = STATE.CLOSE;
		OnCloseComplete();
	}
	
	void OnCloseComplete()
	{
		state = STATE.CLOSED;
		
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate();
		}
	}

	//　次へ進むボタンの挙動
	void OnPressedNext( EX2D_Button button )
	{
		// 他の処理が終了していなければ飛ばない
		if (state >= STATE.CLOSE)
		{
			return;
		}
		state = STATE.CLOSE;
		Close();
	}
	
	/// <summary>
	/// Crops the scroll camera to the band between top and bottom, which are offsets from this
	/// object's position. If bottom maps to viewport y 0.1 and top to 0.8, the rect is (0, 0.1, 1,
	/// 0.7) and the orthographic size is scaled by 0.7, so content keeps the UI camera's scale.
	/// </summary>
	private void SetScrollViewPort (Vector3 top, Vector3 bottom) {
		Camera ui_camera = EL_Singleton<GameManager>.GetInstance().UICamera;
		Vector3 pos_top = ui_camera.WorldToViewportPoint (top + transform.position);
		Vector3 pos_bottom = ui_camera.WorldToViewportPoint (bottom + transform.position);
		float offset_y = pos_bottom.y;
		float height = pos_top.y - offset_y;
		var rect = new Rect (0.0f, offset_y, 1.0f, height);
		m_scrollCamera.rect = rect;
		m_scrollCamera.orthographicSize = ui_camera.orthographicSize * height;
	}

	InteractiveCloth m_cloth = null;

	/// <summary>
	/// Waves the flag before closing. It first sets low stiffness with a push along z, then waits,
	/// raises the stiffness, waits again and closes, for 1.6 seconds at the default timing. Without
	/// cloth it closes at once.
	/// </summary>
	IEnumerator CloseRoutine()
	{
		if (m_cloth == null)
		{
			Close ();
			yield break;
		}

		m_cloth.randomAcceleration = new Vector3 (0, 0, random_acceleration);
		m_cloth.stretchingStiffness = straching_min;
		yield return new WaitForSeconds (straching_time);

		m_cloth.stretchingStiffness = straching_max;
		yield return new WaitForSeconds (straching_time);

		// 終了
		Close ();
	}
}
