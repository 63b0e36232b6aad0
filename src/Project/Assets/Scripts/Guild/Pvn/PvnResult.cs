/*
 * Shows the ranked result list for a Pvn match and animates how the player's place changed since
 * the previous showing. Open gathers turn and time totals for every opponent and for the player,
 * sorts them with one of the nested comparers depending on the match rule, and builds one list row
 * per entry under the swipe container. It then stores the new ranking through GameManager, so the
 * next Open reads it back as the previous ranking. When the player's place changed, the list
 * container, the player's row and the rows passed are tweened together, and an input blocker stays
 * up until the container tween ends or the skip button completes every tracked tween. Close runs
 * the caller's delegate, and the next button will not close while a final top-three rank-in effect
 * is still playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pvn結果画面処理
/// </summary>
public class PvnResult : MonoBehaviour
{
	public enum TYPE
	{
		INTERRIM,//中間
		FINAL,//最終
		MUSOU_RESULT,
	};
	
	public enum STATE : int
	{
		INIT,
		OPEN,
		OPENED,	
		CLOSE,
		CLOSED,
	};

	/// <summary>
	/// Holds one entry's sort keys and its places; Open uses the turn/time constructor.
	/// </summary>
	public class PvnScore {
		/// <summary>
		/// Id of the local player, read by every comparer below to break full ties in the player's
		/// favour; Open sets it to the player count, one past the opponents' ids 0..n-1, before
		/// sorting.
		/// </summary>
		public static int my_id;

		public int id;
		public int turn;
		public float time;
		/// <summary>
		/// Zero-based position in the current sort, written as each row is built.
		/// </summary>
		public int rank_now;
		/// <summary>
		/// Position from the previous showing, or -1 when no previous ranking was stored.
		/// </summary>
		public int rank_last;
		
		public int totalKill;

		public PvnScore(int _id, int _turn, float _time)
		{
			id = _id;
			turn = _turn;
			time = _time;
		}
		
		public PvnScore(int _id, int _totalKill)
		{
			id = _id;
			totalKill = _totalKill;
		}
		
		/// <summary>
		/// turn > rising time
		/// MyPlayer	at foremost
		/// </summary>
		public class Sort : IComparer {
			/// <summary>
			/// Orders by fewer turns, then shorter time, then the local player, then lower id.
			/// Example: (turn 4, 20s) sorts before (turn 4, 25s), which sorts before (turn 5, 10s).
			/// </summary>
			public int Compare(object _x, object _y) {
				PvnScore x = (PvnScore)_x;
				PvnScore y = (PvnScore)_y;

				// Same reference compares equal, since sort routines may compare an item with
				// itself.
				if(x == y) {
					return 0;
				}
	
				if(x.turn != y.turn) {
					return x.turn - y.turn;	
				}
	
				if(x.time != y.time)
				{
					// 昇順
					return x.time < y.time ? -1 : 1;	
				}
				
				// Only reached on equal turn and time; putting the player first makes a tie show
				// the player above opponents.
				if(x.id == PvnScore.my_id) {
					return -1;
				}
				
				if(y.id == PvnScore.my_id) {
					return 1;
				}
				
				return x.id - y.id;
			}
		}
		
		/// <summary>
		/// time > turn
		/// MyPlayer	at foremost
		/// </summary>
		public class SortByTime : IComparer {
			/// <summary>
			/// Same tie chain as Sort with time and turn swapped, so (turn 6, 20s) now sorts before
			/// (turn 4, 25s).
			/// </summary>
			public int Compare(object _x, object _y) {
				PvnScore x = (PvnScore)_x;
				PvnScore y = (PvnScore)_y;

				if(x == y) {
					return 0;
				}
	
				if(x.time != y.time)
				{
					// 昇順
					return x.time < y.time ? -1 : 1;	
				}				

				if(x.turn != y.turn) {
					return x.turn - y.turn;	
				}
	
				
				if(x.id == PvnScore.my_id) {
					return -1;
				}
				
				if(y.id == PvnScore.my_id) {
					return 1;
				}
				
				return x.id - y.id;
			}
		}
		
		/// <summary>
		/// total kill > id
		/// MyPlayer	at foremost
		/// </summary>
		public class SortByTotalKill : IComparer {
			/// <summary>
			/// Orders by more kills first, descending unlike the other two comparers, then the
			/// player, then lower id.
			/// </summary>
			public int Compare(object _x, object _y) {
				PvnScore x = (PvnScore)_x;
				PvnScore y = (PvnScore)_y;

				if(x == y) {
					return 0;
				}
	
				if(x.totalKill != y.totalKill) {
					return x.totalKill > y.totalKill ? -1 : 1;	
				}
				
				if(x.id == PvnScore.my_id) {
					return -1;
				}
				
				if(y.id == PvnScore.my_id) {
					return 1;
				}
				
				return x.id - y.id;
			}
		}
	}

	/// <summary>
	/// Callback run once the screen reaches CLOSED.
	/// </summary>
	public delegate void OnCloseCompleteDelegate();

	// ================================
	[SerializeField]
	private GameObject swipe_target;

	[SerializeField]
	private exSprite obj_title;

	/// <summary>
	/// Parent for the animation spawned after the player moves up; overtake_root_down is its
	/// counterpart for moving down.
	/// </summary>
	[SerializeField]
	private Transform overtake_root_up;
	
	[SerializeField]
	private Transform overtake_root_down;

	/// <summary>
	/// Active while a rank-change tween runs; while it is on, swiping the list is turned off.
	/// </summary>
	[SerializeField]
	private GameObject overtake_block;

	public float open_close_time = 0.3f;
	/// <summary>
	/// Local y of the first row; each later row sits lower by the height accumulated above it.
	/// </summary>
	public float list_default_y = 120f;
	public float list_line_height = 10f;
	public float list_line_height_final_top3 = 20f;
	/// <summary>
	/// Added to the list's total height to give the swipe limit, which is floored at 0, so with the
	/// default a list no taller than 400 cannot scroll.
	/// </summary>
	public float swipe_max_y_offset = -400f;
	/// <summary>
	/// Distance below its place that each row slides in from when the player did not move up; row i
	/// starts after dbg_delay_offset + i * dbg_delay_rate seconds, e.g. row 3 after 1.3s with the
	/// defaults.
	/// </summary>
	public float dbg_y = -500f;
	public float dbg_delay_rate = 0.1f;
	public float dbg_delay_offset = 1f;

	private STATE state = STATE.INIT;
	private TYPE type = TYPE.INTERRIM;
	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	private GameObject[] obj_list;

	/// <summary>
	/// One-based final rank, set by Open only for the FINAL type and passed to the rank-in effect.
	/// </summary>
	private int my_rank;
	/// <summary>
	/// False only while a final top-three rank-in effect is pending or playing; the next button is
	/// ignored until the effect's callback sets it back.
	/// </summary>
	private bool m_isCompletedRankInEffect = true;
	
	/// <summary>
	/// Previous place minus current place of the player, positive after moving up and negative
	/// after dropping; handed to the overtake animation.
	/// </summary>
	private int rank_diff;
	
	/// <summary>
	/// GUI camera object, shaken when the player's rising row lands.
	/// </summary>
	private GameObject uiCameraObj;
	
	/// <summary>
	/// Every object given a rank-change tween, so the skip button can finish them all at once;
	/// being a set, it holds the swipe container only once.
	/// </summary>
	private HashSet<GameObject> skipTargetTweenObjList = new HashSet<GameObject>();

	private static string PATH_PREFAB_PVN_LIST = "Prefabs/Guild/GuildPvNList";
	private static string PATH_PREFAB_PVN_LIST_WITH_TEAMNAME = "Prefabs/Guild/GuildPvNListWithTeamName";
	private static string PATH_PREFAB_OVERTAKE_ANIMATION = "Prefabs/Guild/GuildOvertakeWithAnim";

	// ================================
	// public
	// ================================
	void Start()
	{
		Camera cam = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
		uiCameraObj = cam.gameObject;
	}

	/// <summary>
	/// Rebuilds obj_list and resets the static PvnScore.my_id on each call, before either list
	/// builder sorts.
	/// </summary>
	public void Open(TYPE _type, OnCloseCompleteDelegate handle = null)
	{
		state = STATE.OPEN;

		type = _type;

		onCloseCompleteDelegate = handle;

		int pvnPlayerNum = EL_Singleton<PlayersStatus>.GetInstance().pvnPlayerNum;
		int pvnMyTurn = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn;
		float pvnMyTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
		int[] pvnTotalTurn = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTurn;
		float[] pvnTotalTime = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTime;
		// Indexed by player id, sized n+1 so the player's id n fits, and filled with each id's
		// zero-based place by the list builders.
		int[] pvnNowRank = new int[pvnPlayerNum + 1];	// for judge

		ArrayList score_list = new ArrayList();
		// Opponents keep ids 0..n-1 matching the indexes of the status, texture and user data
		// arrays, so the player takes id n.
		int my_id = pvnPlayerNum;
		PvnScore.my_id = my_id;
		PvnScore score_me = new PvnScore(my_id, pvnMyTurn, pvnMyTime);
		score_list.Add(score_me);
		for(int i = 0 ; i < pvnPlayerNum ; ++i) {
			PvnScore score = new PvnScore(i, pvnTotalTurn[i], pvnTotalTime[i]);
			score_list.Add(score);
		}
		
		float total_height = 0;
		// Rule 2 ranks by time first and builds time-attack rows; any other rule ranks by turns
		// first.
		if (EL_Singleton<PlayersStatus>.GetInstance().pvnRule == 2) {
			total_height = MakeTimeBaseList(my_id, pvnNowRank, score_list);
		} else {
			total_height = MakeTurnBaseList(my_id, pvnNowRank, score_list);
		}

		// Saved as the previous ranking that the next Open's builders read with GetPvnLastRank,
		// which decides the rank-change animations.
		EL_Singleton<GameManager>.GetInstance().SetPvnLastRank(pvnNowRank);

		// スワイプ設定
		EX2D_SwipeController.SwipeInfo swipe_info = new EX2D_SwipeController.SwipeInfo();
		swipe_info.target = this.swipe_target;
		// Example: a total height of 600 gives a swipe range of 200; a total of 350 gives 0.
		swipe_info.pos_max = new Vector2(0, System.Math.Max(0, total_height + swipe_max_y_offset));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipe_info);

		// 最終
		if (type == TYPE.FINAL) {
			int indexFinal = obj_title.atlas.GetIndexByName("tournament_resultsFinal_title 1");
			obj_title.SetSprite(obj_title.atlas, indexFinal);
			obj_title.Commit();
			// pvnNowRank is zero-based, so place 0 becomes rank 1.
			my_rank = pvnNowRank[my_id] + 1;
			if (my_rank <= 3) {
				m_isCompletedRankInEffect = false;
				// A 0-to-1 tween over 0.7s used only as a delay; its completion starts the rank-in
				// effect, and Close cancels it via iTween.Stop on this object.
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.7f, "onupdate", "dummy", "oncomplete", "OnRankInEffectStart"));
			}
		}
	}

	/// <summary>
	/// Spawns the rank-in effect as a child placed 100 units toward negative z, and allows closing
	/// again once the effect reports completion.
	/// </summary>
	private void OnRankInEffectStart()
	{
		GameObject uiPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnResultRankIn"));
		uiPrefab.transform.parent = this.transform;
		uiPrefab.transform.localPosition = new Vector3 (0f, 0f, -100f);
		uiPrefab.GetComponent<PvnResultRankIn>().Open(my_rank, () => {
			m_isCompletedRankInEffect = true;
		});
	}


	/// <summary>
	/// Turn制
	/// </summary>
	/// <returns>An リスト全高.</returns>
	/// <param name="my_id">My Pvn identifier.</param>
	/// <param name="pvnNowRank">PVN now rank.</param>
	/// <param name="score_list">Score list.</param>
	private float MakeTurnBaseList(int my_id, int[] pvnNowRank, ArrayList score_list)
	{
		// 順位ソート
		score_list.Sort(new PvnScore.Sort());
			
		// Textures and user data are indexed by opponent id; the player's own row takes its data
		// from PlayersStatus and the leader deck instead.
		Texture2D[] pvnTexture = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture();
		ArrayList pvnUserDataList = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
		// Null when no earlier Open stored a ranking; then no overtake runs and every row slides
		// in.
		int[] pvnLastRank = EL_Singleton<GameManager>.GetInstance().GetPvnLastRank();


		// Reset because each build starts a fresh set of animated objects and a fresh rank
		// difference.
		skipTargetTweenObjList.Clear();
		rank_diff = 0;
		
		int last_my_rank = -1;
		int now_my_rank = -1;

		// 前回の順位
		if (pvnLastRank != null)
		{
			last_my_rank = pvnLastRank[my_id];
		}
		
		// Finds the player's zero-based place after sorting; Open always adds the player's entry,
		// so it is found.
		for (int i = 0; i < score_list.Count; i++)
		{
			PvnScore score = (PvnScore)score_list[i];
			if (score.id == my_id)
			{
				now_my_rank = i;
				break;
			}
		}
		
		bool rank = last_my_rank >= 0 && now_my_rank >= 0;
		bool isUp = false;
		if (rank)
		{
			// Example: previous place 5 and new place 2 give rank_diff 3 and isUp true.
			rank_diff = last_my_rank - now_my_rank;
			isUp = rank_diff > 0;
			
			// 最終
			if (type == PvnResult.TYPE.FINAL)
			{
				// Final results never play the overtake sequence here; their rows slide in like a
				// first showing.
				isUp = false;
			}
		}

		// 一覧リスト作成
		obj_list = new GameObject[score_list.Count];
		{
			float total_height = 0;
			for(int i = 0 ; i < obj_list.Length ; ++i) {
				// Marks the player's new row and every row between it and the old place. Example:
				// last 5, now 2 marks rows 2, 3 and 4, where rows 3 and 4 are the players
				// overtaken.
				bool overtake_target = isUp && last_my_rank > now_my_rank && (now_my_rank <= i && i < last_my_rank);
				PvnScore score = (PvnScore)score_list[i];
				bool is_self = (score.id == my_id);
				// Rows stack downward from list_default_y; the player's row gets its own depth,
				// -10 against -1, so it can overlap rows it slides past.
				Vector3 target_pos = new Vector3(0, -total_height + list_default_y, is_self ? -10 : -1);

				obj_list[i] = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_PVN_LIST_WITH_TEAMNAME));
				obj_list[i].transform.parent = swipe_target.transform;
				obj_list[i].transform.localPosition = target_pos;
				obj_list[i].transform.localScale = Vector3.one;


				// 追い越しアニメーション
				if (overtake_target) {
					int diff = (last_my_rank - now_my_rank);
					// Duration is 0.1s per place gained with a floor of 0.2s, so a gain of 3 takes
					// 0.3s and a gain of 1 takes 0.2s.
					float time = Mathf.Max(0.1f * diff, 0.2f);
					float delay = 0.5f;
					
					if (is_self) {
						// カメラの移動
						StartRankChangeCameraMove(last_my_rank, now_my_rank, time, delay);
						// 自分のアニメーション
						StartRankChangeSelfMove(obj_list[i], target_pos, last_my_rank, now_my_rank, time, delay);
					} else {
						// 自分以外のアニメーション
						Vector3 start_pos = obj_list[i].transform.localPosition;
						// Each passed row starts one row height higher and drops into place as the
						// player rises past it.
						start_pos.y += GuildPvNList.GetHeight();
						obj_list[i].transform.localPosition = start_pos;

						iTween.MoveTo(obj_list[i], iTween.Hash("y", list_default_y - total_height, "islocal", true, 
															"time", time, "delay", delay, "easetype", iTween.EaseType.easeOutQuart));

						skipTargetTweenObjList.Add(obj_list[i]);
					}
				}
				else
				{
					if (is_self) {
						// Only reached for the player while not moving up, since a rising player's
						// row is always an overtake target; scrolls from three rows above the top
						// to the player's place over a time proportional to the row count.
						StartRankChangeCameraMove(-3, (now_my_rank < 0 ? 1 : now_my_rank), obj_list.Length*dbg_delay_rate, 0);
					}
					
					if (isUp == false)
					{
						// Every row slides in from dbg_y below its place, staggered by index; when
						// the player moved up, rows outside the overtake range simply stay where
						// they were placed.
						iTween.MoveFrom(obj_list[i], iTween.Hash("y", target_pos.y + dbg_y, "islocal", true, "delay", (dbg_delay_rate * i) + dbg_delay_offset, "easetype", iTween.EaseType.easeOutQuart));
					}
				}


				// 表示設定
				Texture2D texture = null;
				// Team name is set only when one is present; the other fields are always filled.
				FriendData userData = new FriendData();
				if (is_self) {
					PvnOlyEvData eventData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
					if (eventData != null && !string.IsNullOrEmpty(eventData.teamInfo.name))
					{
						userData.teamName = eventData.teamInfo.name;
					}
					userData.name = EL_Singleton<PlayersStatus>.GetInstance().UserName;
					userData.level = EL_Singleton<PlayersStatus>.GetInstance().Level;
					userData.leaderCardAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().attr;
					userData.leaderCardSubAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().GetSubAttribute();
					texture = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().smallTexture;
				} else {
					PvnMatchUserData pvnUserData = (PvnMatchUserData)pvnUserDataList[score.id];
					if (pvnUserData.evTeamInfo != null && !string.IsNullOrEmpty(pvnUserData.evTeamInfo.name))
					{
						userData.teamName = pvnUserData.evTeamInfo.name;
					}
					userData.name = pvnUserData.name;
					userData.level = pvnUserData.lv;
					userData.leaderCardAttr = pvnUserData.leaderCard.attr;
					userData.leaderCardSubAttr = pvnUserData.leaderCard.GetSubAttribute();
					texture = pvnTexture[score.id];
				}
	
				// Both places are stored on the score handed to Setup, so the row receives old and
				// new place together.
				score.rank_now = i;
				score.rank_last = pvnLastRank != null ? pvnLastRank[score.id] : -1;
				obj_list[i].GetComponent<GuildPvNList>().Setup(userData, texture, score, type, is_self);
				total_height += GuildPvNList.GetHeight();
				// The first three rows of a FINAL list get the wider gap
				// list_line_height_final_top3 after them, every other row list_line_height.
				total_height += type != TYPE.FINAL || i >= 3 ? list_line_height : list_line_height_final_top3;


				// Records the id's place for Open to save as the next previous ranking.
				pvnNowRank[score.id] = i;
			}
			
			// Total height of all rows and gaps, used by Open for the swipe limit.
			return total_height;
		}
	}
	
	/// <summary>
	/// 時間制
	/// </summary>
	/// <returns>An リスト全高.</returns>
	/// <param name="my_id">My Pvn identifier.</param>
	/// <param name="pvnNowRank">PVN now rank.</param>
	/// <param name="score_list">Score list.</param>
	private float MakeTimeBaseList(int my_id, int[] pvnNowRank, ArrayList score_list)
	{
		// 順位ソート
		score_list.Sort(new PvnScore.SortByTime());
			
		// Same inputs as the turn-based builder, but rows are time-attack rows and both rising and
		// falling players are animated, for FINAL results too.
		Texture2D[] pvnTexture = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture();
		ArrayList pvnUserDataList = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
		int[] pvnLastRank = EL_Singleton<GameManager>.GetInstance().GetPvnLastRank();


		skipTargetTweenObjList.Clear();
		rank_diff = 0;
		
		int last_my_rank = -1;
		int now_my_rank = -1;

		// 前回の順位
		if (pvnLastRank != null)
		{
			// Unlike the turn-based builder, the player's current place is only looked up when a
			// previous ranking exists, so without one rank stays false and no row moves.
			last_my_rank = pvnLastRank[my_id];
			for(int i = 0 ; i < score_list.Count ; ++i) {
				PvnScore score = (PvnScore)score_list[i];
				if (score.id == my_id)
				{
					now_my_rank = i;
				}
			}
		}

		// rank_diff stays 0 unless both places are known.
		bool rank = last_my_rank >= 0 && now_my_rank >= 0;
		if (rank)
		{
			rank_diff = last_my_rank - now_my_rank;
		}

		// 一覧リスト作成
		obj_list = new GameObject[score_list.Count];
		{
			float total_height = 0;
			// The leader's time, against which each later row's gap is measured.
			float first_time = ((PvnScore)score_list[0]).time;
			for(int i = 0 ; i < obj_list.Length ; ++i) {
				PvnScore score = (PvnScore)score_list[i];
				bool is_self = (score.id == my_id);
				Vector3 target_pos = new Vector3(0, -total_height + list_default_y, is_self ? -10 : -1);

				obj_list[i] = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_PVN_LIST));
				obj_list[i].transform.parent = swipe_target.transform;
				obj_list[i].transform.localPosition = target_pos;
				obj_list[i].transform.localScale = Vector3.one;


				if (rank)
				{
					// 追い越しアニメーション
					if (last_my_rank > now_my_rank && now_my_rank <= i && i < last_my_rank) {
						int diff = (last_my_rank - now_my_rank);
						float time = Mathf.Max(0.1f * diff, 0.2f);
						float delay = 0.5f;
						
						if (is_self) {
							// カメラの移動
							StartRankChangeCameraMove(last_my_rank, now_my_rank, time, delay);
							// 自分のアニメーション
							StartRankChangeSelfMove(obj_list[i], target_pos, last_my_rank, now_my_rank, time, delay);
						} else {
							// 自分以外のアニメーション
							Vector3 start_pos = obj_list[i].transform.localPosition;
							start_pos.y += GuildPvNList.GetHeight();
							obj_list[i].transform.localPosition = start_pos;

							iTween.MoveTo(obj_list[i], iTween.Hash("y", list_default_y - total_height, "islocal", true, 
																"time", time, "delay", delay, "easetype", iTween.EaseType.easeOutQuart));

							skipTargetTweenObjList.Add(obj_list[i]);
						}
					}
					// 追い抜かれアニメーション
					else if (last_my_rank < now_my_rank && last_my_rank < i && i <= now_my_rank) {
						int diff = (now_my_rank - last_my_rank);
						// Floor of 0.5s here, so a drop of 3 places takes 0.5s and a drop of 7
						// takes 0.7s.
						float time = Mathf.Max(0.1f * diff, 0.5f);
						float delay = 0.5f;
						
						if (is_self) {
							// カメラの移動
							StartRankChangeCameraMove(last_my_rank, now_my_rank, time, delay);
							// 自分のアニメーション
							StartRankChangeSelfMove(obj_list[i], target_pos, last_my_rank, now_my_rank, time, delay);
						} else {
							// 自分以外のアニメーション
							Vector3 start_pos = obj_list[i].transform.localPosition;
							// Each row that passed the player starts one row height lower and
							// rises into place.
							start_pos.y -= GuildPvNList.GetHeight();
							obj_list[i].transform.localPosition = start_pos;

							iTween.MoveTo(obj_list[i], iTween.Hash("y", list_default_y - total_height, "islocal", true, 
																"time", time, "delay", delay, "easetype", iTween.EaseType.easeOutQuart));

							skipTargetTweenObjList.Add(obj_list[i]);
						}
					}
				}


				// 表示設定
				Texture2D texture = null;
				FriendData userData = new FriendData();
				if (is_self) {
					PvnOlyEvData eventData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
					if (eventData != null && !string.IsNullOrEmpty(eventData.teamInfo.name))
					{
						userData.teamName = eventData.teamInfo.name;
					}
					userData.name = EL_Singleton<PlayersStatus>.GetInstance().UserName;
					userData.level = EL_Singleton<PlayersStatus>.GetInstance().Level;
					userData.leaderCardAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().attr;
					userData.leaderCardSubAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().GetSubAttribute();
					texture = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().smallTexture;
				} else {
					PvnMatchUserData pvnUserData = (PvnMatchUserData)pvnUserDataList[score.id];
					if (pvnUserData.evTeamInfo != null && !string.IsNullOrEmpty(pvnUserData.evTeamInfo.name))
					{
						userData.teamName = pvnUserData.evTeamInfo.name;
					}
					userData.name = pvnUserData.name;
					userData.level = pvnUserData.lv;
					userData.leaderCardAttr = pvnUserData.leaderCard.attr;
					userData.leaderCardSubAttr = pvnUserData.leaderCard.GetSubAttribute();
					texture = pvnTexture[score.id];
				}
	
				score.rank_now = i;
				score.rank_last = pvnLastRank != null ? pvnLastRank[score.id] : -1;
				// The leader gets -1 as its gap; others get their time minus the leader's.
				// Example: leader 30.0s and this row 32.5s give 2.5.
				obj_list[i].GetComponent<GuildPvNList>().SetupTimeAttack(userData, texture, score, type, is_self, i == 0? -1 : (score.time - first_time));
				total_height += GuildPvNList.GetHeight();
				total_height += type != TYPE.FINAL || i >= 3 ? list_line_height : list_line_height_final_top3;


				pvnNowRank[score.id] = i;
			}
			
			return total_height;
		}
	}
	
	/// <summary>
	/// Scrolls the list container from the old place's offset to the new one while blocking other
	/// input; the tween's completion or the skip button lifts the block.
	/// </summary>
	private void StartRankChangeCameraMove(int fromIndex, int toIndex, float time, float delay)
	{
		// No move means no scroll, no block and no sound.
		if (fromIndex == toIndex) {
			return;
		}
		
		EnableOvertakeActSkipInput(true);

		// True when the index falls, which is a rise in the ranking since index 0 is the top.
		bool isRankDown = fromIndex > toIndex;

		// Example with a row height of 50, from 5 to 2: the index falls, so start y is 250 - 100 =
		// 150 and end y is 100. The 100-unit shift goes on the start when the index falls and on
		// the end otherwise.
		float fromPosY = GuildPvNList.GetHeight() * fromIndex + (isRankDown? -100 : 0);
		float toPosY   = GuildPvNList.GetHeight() * toIndex   + (isRankDown? 0 : -100);
		
		int playerNum = EL_Singleton<PlayersStatus>.GetInstance().pvnPlayerNum;
		// Container内のUI表示範囲に制限
		toPosY = Mathf.Clamp(toPosY, 0, GuildPvNList.GetHeight() * (playerNum - 3.5f));
		
		float cameraMoveTime = time;
		
		iTween.EaseType easeType = isRankDown ? iTween.EaseType.easeInOutCirc : iTween.EaseType.easeOutSine;
		
		
		Vector3 pos = this.swipe_target.transform.localPosition;
		pos.y = fromPosY;
		this.swipe_target.transform.localPosition = pos;
		
		// Its completion calls EnableOvertakeActSkipInput(false) on this object, re-enabling
		// swipe.
		iTween.MoveTo(this.swipe_target, iTween.Hash("y", toPosY, "islocal", true, 
                                                    "time", cameraMoveTime, "delay", delay, "easetype", easeType,
                                                    "oncompletetarget", this.gameObject, "oncomplete", "EnableOvertakeActSkipInput", "oncompleteparams", false));
		
		skipTargetTweenObjList.Add(this.swipe_target);
		
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn); 
	}
	/// <summary>
	/// Moves the row back to its old place, offset by the places moved, and tweens it to its new
	/// target; a rising row also grows to 1.1 scale and then runs the landing chain, a falling row
	/// spawns the downward animation.
	/// </summary>
	private void StartRankChangeSelfMove(GameObject obj, Vector3 targetPos, int fromIndex, int toIndex, float time, float delay)
	{
		if (fromIndex == toIndex) {
			return;
		}
		
		bool isRankDown = fromIndex > toIndex;
		
		int rankdown = isRankDown? (fromIndex - toIndex) : (toIndex - fromIndex);
		
		if (isRankDown) // 追い越す 下から上に
		{
			Vector3 pos = obj.transform.localPosition;
			pos.y -= GuildPvNList.GetHeight() * rankdown;
			obj.transform.localPosition = pos;
			
			iTween.MoveTo(obj, iTween.Hash("position", targetPos, "islocal", true, 
			                               "time", time, "delay", delay, "easetype", iTween.EaseType.easeInOutCirc,
			                               "oncomplete", "OnOvertakeAction001", "oncompletetarget", this.gameObject, "oncompleteparams", obj));
			
			iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "islocal", true, 
			                                "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutQuart));
		}
		else // 追い抜かれる 上から下に
		{
			Vector3 pos = obj.transform.localPosition;
			pos.y += GuildPvNList.GetHeight() * rankdown;
			obj.transform.localPosition = pos;
			
			iTween.MoveTo(obj, iTween.Hash("position", targetPos, "islocal", true, 
			                               "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutSine, 
			                               "oncomplete", "OnRankDownAction", "oncompletetarget", this.gameObject, "oncompleteparams", obj));
		}

		skipTargetTweenObjList.Add(obj);
	}	
	
	/// <summary>
	/// First landing step: shrinks the row back to normal scale after a 0.2s pause, then goes on to
	/// the impact step.
	/// </summary>
	private void OnOvertakeAction001(object obj)
	{
		GameObject selfObj = (GameObject)obj;
		iTween.ScaleTo(selfObj, iTween.Hash("scale", new Vector3(1, 1, 1), "islocal", true, 
		                                    "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeInBack,
		                                    "oncomplete", "OnOvertakeAction002", "oncompletetarget", this.gameObject, "oncompleteparams", selfObj));
	}

	/// <summary>
	/// Impact step: sound, a 0.4s shake of the GUI camera by 15 units on x and y, and the overtake
	/// animation under overtake_root_up given rank_diff.
	/// </summary>
	private void OnOvertakeAction002(object obj)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidLand);
		iTween.ShakePosition(this.uiCameraObj, new Vector3(1, 1, 0) * 15, 0.4f);

		GameObject animationPrefab = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_OVERTAKE_ANIMATION));
		Transform prefabTrans = animationPrefab.transform;
        prefabTrans.parent = overtake_root_up;
		prefabTrans.localPosition = Vector3.zero;
		prefabTrans.localRotation = Quaternion.identity;
		prefabTrans.localScale = Vector3.one;

		animationPrefab.GetComponent<GuildOvertakeWithAnim>().Setup(rank_diff, 0.5f, null);
	}
	
	/// <summary>
	/// Counterpart for a drop, spawning the same animation under overtake_root_down, where
	/// rank_diff is negative.
	/// </summary>
	private void OnRankDownAction()
	{
		GameObject animationPrefab = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_OVERTAKE_ANIMATION));
		Transform prefabTrans = animationPrefab.transform;
        prefabTrans.parent = overtake_root_down;
		prefabTrans.localPosition = Vector3.zero;
		prefabTrans.localRotation = Quaternion.identity;
		prefabTrans.localScale = Vector3.one;

		animationPrefab.GetComponent<GuildOvertakeWithAnim>().Setup(rank_diff, 0.5f, null);
	}
	
	/// <summary>
	/// Skip button handler: jumps every tracked tween to its end and lifts the input block at once
	/// instead of waiting for the container tween.
	/// </summary>
	private void OnOvertakeSkip(EX2D_Button button)
	{
		foreach (GameObject obj in skipTargetTweenObjList)
		{
			iTween.Complete(obj);
		}
		skipTargetTweenObjList.Clear();
		
		EnableOvertakeActSkipInput(false);
	}
	
	private void EnableOvertakeActSkipInput(bool flag)
	{
		// The blocker and swipe are kept opposite, with swipe off while the block is up.
		this.overtake_block.SetActive(flag);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(!flag, this.swipe_target);
	}
	
	private void OnOpenComplete()
	{
		state = STATE.OPENED;
	}

	public void Close()
	{
		// Disables every child button first so no further press arrives during closing.
		EX2D_Button[] list = base.GetComponentsInChildren<EX2D_Button>();
		foreach (EX2D_Button but in list)
		{
			but.ButtonEnable = false;
		}
		
		// Stops tweens on this object, such as the pending rank-in delay; tweens on rows and the
		// container are left running.
		iTween.Stop(base.gameObject);
		
		// Passes through CLOSE straight to CLOSED, as closing has no animation here.
		state = STATE.CLOSE;
		
		OnCloseComplete();
	}
	
	private void OnCloseComplete()
	{
		state = STATE.CLOSED;

		if (onCloseCompleteDelegate != null) {
			onCloseCompleteDelegate();
		}
	}

	// ================================
	// callback
	// ================================
	private void OnPressedNext(EX2D_Button button)
	{
		// CLOSE and CLOSED are the last enum values, so any press after Close is ignored.
		if(state >= STATE.CLOSE) {
			return;
		}

		// Refuses to leave while a final top-three rank-in effect has not reported completion.
		if (this.m_isCompletedRankInEffect == false) {
			return;
		}

		Close();
	}
}
