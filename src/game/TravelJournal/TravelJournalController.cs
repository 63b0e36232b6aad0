/*
 * Drives the travel journal book: it builds the window, plays the book's open and page-turn
 * animations, and creates the mission page chosen by tab. The book asset must be supplied through
 * SetJournalAssetbundle before Initialize. The first Initialize plays an open animation and
 * finishes setup in its completion callback, while later calls rebuild straight away. Each tab
 * lazily creates a child object holding its mission controller. Animation completion is awaited by
 * one coroutine at a time, so starting a new wait cancels the callback of the pending one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 旅の手帳 最上位コントローラ
/// </summary>
public class TravelJournalController : MonoBehaviour
{
	public const string UIP_TJ_BOOK = "UIP_TJ_Book";
	public const string UIP_TJ_CAM = "UIP_TJ_Cam";
	public const string UIP_TJ_ANIM_OPEN = "UIP_TJ_anim_Open";
	public const string UIP_TJ_ANIM_OPEN_SHORT = "UIP_TJ_anim_Open_short";
	public const string UIP_TJ_ANIM_TURN = "UIP_TJ_anim_Turn";
	public const string UIP_TJ_ANIM_TURN_BACK = "UIP_TJ_anim_Turn_back";
	public const string UIP_TJ_ANIM_TURN_1P = "UIP_TJ_anim_Turn_1P";
	public const string UIP_TJ_ANIM_TURN_1P_BACK = "UIP_TJ_anim_Turn_1P_back";
	public const string UIP_TJ_ANIM_CLOSE = "UIP_TJ_anim_Close";
	public const string UIP_TJ_OPEN = "UIP_TJ_Open";
	public const string UIP_TJ_OPEN_SHORT = "UIP_TJ_Open_short";
	public const string UIP_TJ_WEEKLY_PANEL = "UIP_TJ_WeeklyPanel";
	public const string UIP_TJ_CLOSE = "UIP_TJ_Close";
	public const string UIP_TJ_CLEAR = "UIP_TJ_Clear";
	public const string UIP_TJ_LOSE = "UIP_TJ_Lose";
	public const string UIP_TJ_GACHA_POINT_GET = "UIP_TJ_GachaPointGet";
	public const string UIP_TJ_GACHA_POINT_FULL = "UIP_TJ_GachaPointFull";
	public const string UIP_TJ_GACHA_BUTTON_LOOP = "UIP_TJ_GachaButtonLoop";
	public const string UIP_TJ_GET_BUTTON_LOOP = "UIP_TJ_GetButtonLoop";
	public const string UIP_TJ_WIN = "UIP_TJ_Win";

	private const int RENDER_TEX_DEPTH_BIT = 16;

	private GameObject m_bookAssetObj;
	/// <summary>
	/// Taken from the book's UIP_TJ_Book child; while null, PlayAnimation skips playback and runs
	/// callbacks at once.
	/// </summary>
	public Animation journalAnim;
	/// <summary>
	/// Handle of the pending completion wait; null when none is running.
	/// </summary>
	private Coroutine m_WaitAnimComp;
	private GameObject m_journalWindowObj;
	private TravelJournalWindow m_journalWindow;
	private GameObject m_normalMissionObj;
	private GameObject m_eventMissionObj;
	private GameObject m_weeklyMissionObj;
	private NormalMissionController m_normalMissionCtrl;
	private EventMissionController m_eventMissionCtrl;
	private WeeklyMissionController m_weeklyMissionCtrl;
	/// <summary>
	/// One-shot request for a page-turn animation on the next page setup; InitEachMissionController
	/// clears it.
	/// </summary>
	public bool isNeedPageAnim = false;
	public Consts.MISSION_TYPE previousOpenTab;

	/// <summary>
	/// Converted to animation clip names by GetPlayAnimationString.
	/// </summary>
	public enum PageMoveType
	{
		NONE = 0,
		NEXT_PAGE,
		END_PAGE,
		PREV_PAGE,
		TOP_PAGE,
	}

	private Renderer m_pageRenderer;
	private Camera m_rendererCamera;
	private RenderTexture m_renderTexture;

	/// <summary>
	/// Read only on the repeat-Initialize path, where it is cleared after the tab icons are
	/// refreshed.
	/// </summary>
	private bool m_isNeedUpdateTabState = false;

	#region アクセサ
	public void SetJournalAssetbundle(GameObject asset)
	{
		m_bookAssetObj = asset;
	}
	public GameObject GetJournalAssetbundle()
	{
		return m_bookAssetObj;
	}
	public TravelJournalWindow GetTravelJournalWindow()
	{
		return m_journalWindow;
	}
	public GameObject GetNormalMissionObj()
	{
		return m_normalMissionObj;
	}
	public GameObject GetEventMissionObj()
	{
		return m_eventMissionObj;
	}
	public GameObject GetWeeklyMissionObj()
	{
		return m_weeklyMissionObj;
	}
	public bool GetIsNeedUpdateTabState()
	{
		return m_isNeedUpdateTabState;
	}
	public void SetIsNeedUpdateTabState(bool flag)
	{
		m_isNeedUpdateTabState = flag;
	}
	#endregion

	#region 初期化
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(Consts.MISSION_TYPE type)
	{
		// The window prefab is instantiated only once and kept as a child of this object.
		if (m_journalWindowObj == null)
		{
			GameObject windowObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/TravelJournalWindow"));
			if (windowObj != null)
			{
				windowObj.transform.parent = gameObject.transform;
				windowObj.transform.localPosition = Vector3.zero;
				m_journalWindowObj = windowObj;
			}
		}

		// m_journalWindow is null only on the first call, which takes the open-animation path;
		// later calls skip the animation.
		if (m_journalWindow == null)
		{
			m_journalWindow = m_journalWindowObj.GetComponent<TravelJournalWindow>();

			// Relies on m_bookAssetObj already being set, because it searches the book for the
			// page renderer.
			CreateRenderCamera();

			// 本を開くアニメーションを再生
			PlayOpenBookAnimation(()=>
			{
				// The window was hidden by PlayOpenBookAnimation and reappears only after the book
				// has opened, with tabs and the page set up right after.
				m_journalWindowObj.SetActive(true);
				SetupTravelJournalWindow();
				SetupEachPageMission(type);
				m_journalWindow.SetTabStateIcon();
				
			});
		}
		else
		{
			SetupTravelJournalWindow();
			SetupEachPageMission(type);

			// On this path tab icons update only on request, while the first-open path always
			// updates them.
			if (m_isNeedUpdateTabState)
			{
				m_journalWindow.SetTabStateIcon();
				m_isNeedUpdateTabState = false;
			}
		}

	}

	/// <summary>
	/// 本を開くアニメーションを再生
	/// </summary>
	private void PlayOpenBookAnimation(System.Action onEnd)
	{
		//アニメーション再生
		GameObject bookObj = m_bookAssetObj.FindChildWithAll(UIP_TJ_BOOK);
		// If the book child is missing, journalAnim keeps its earlier value, which may be null.
		if (bookObj != null)
		{
			journalAnim = bookObj.GetComponent<Animation>();
		}

		// セットアップが終わるまで非表示
		m_journalWindowObj.SetActive(false);
		

		// 旅の手帳の現在状態により再生するアニメーションが異なる
		string openAnimType = null;
		string openEffectType = null;
		// Chooses the long or short opening clip and its matching effect object.
		GetOpenAnimAndEffectType(ref openAnimType, ref openEffectType);
		GameObject effectObj = m_bookAssetObj.FindChildWithAll(openEffectType);
		// The effect is shown for the duration of the open clip and hidden again in its callback.
		if (effectObj != null) effectObj.SetActive(true);

		PlayAnimation(openAnimType, ()=>
		{
			// オープンアニメーション終了時
			ResetPageRender();
			if (effectObj != null) effectObj.SetActive(false);
			if (onEnd != null) onEnd();
		});

	}

	private void SetupTravelJournalWindow()
	{
		m_journalWindow.Initialize();
		// Tab presses use the same setup methods as Initialize, so switching tabs rebuilds that
		// page.
		m_journalWindow.SetOnPressedNormalTab(SetUpNormalMission);
		m_journalWindow.SetOnPressedEventTab(SetUpEventMission);
		m_journalWindow.SetOnPressedWeeklyTab(SetUpWeeklyMission);
	}
	private void GetOpenAnimAndEffectType(ref string openAnimType, ref string openEffectType)
	{
		// Short variants are the default; only renewal == 1 picks the full opening, and missing
		// journal data keeps the short ones.
		openAnimType = UIP_TJ_ANIM_OPEN_SHORT;
		openEffectType = UIP_TJ_OPEN_SHORT;

		TravelJournalData journalData = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
		if (journalData == null) return;
		if (journalData.renewal == 1)
		{
			openAnimType = UIP_TJ_ANIM_OPEN;
			openEffectType = UIP_TJ_OPEN;
		}
	}

	/// <summary>
	/// 各ミッションページ初期化
	/// </summary>
	private void SetupEachPageMission(Consts.MISSION_TYPE missionType)
	{
		// Any type other than normal or event, including unknown values, opens the weekly page.
		switch (missionType)
		{
			case Consts.MISSION_TYPE.NORMAL:
				SetUpNormalMission();
				break;
			case Consts.MISSION_TYPE.EVENT:
				SetUpEventMission();
				break;
			case Consts.MISSION_TYPE.WEEKLY:
				SetUpWeeklyMission();
				break;
			default:
				SetUpWeeklyMission();
				break;
		}
	}

	/// <summary>
	/// とくべつミッション画面のセットアップ
	/// </summary>
	private void SetUpNormalMission()
	{
		// Each page object and its controller are created on first use and then reused.
		if (m_normalMissionObj == null)
		{
			GameObject normalMission = new GameObject("NormalMissionController");
			normalMission.transform.parent = gameObject.transform;
			normalMission.transform.localPosition = Vector3.zero;
			m_normalMissionObj = normalMission;
		}

		if (m_normalMissionCtrl == null)
		{
			m_normalMissionCtrl = m_normalMissionObj.AddComponent<NormalMissionController>();
		}

		// とくべつミッション初期化
		InitEachMissionController<NormalMissionController>(Consts.MISSION_TYPE.NORMAL, m_normalMissionCtrl);
	}

	/// <summary>
	/// いべんとミッション画面のセットアップ
	/// </summary>
	private void SetUpEventMission()
	{
		if (m_eventMissionObj == null)
		{
			GameObject eventMission = new GameObject("EventMissionController");
			eventMission.transform.parent = gameObject.transform;
			eventMission.transform.localPosition = Vector3.zero;
			m_eventMissionObj = eventMission;
		}

		if (m_eventMissionCtrl == null)
		{
			m_eventMissionCtrl = m_eventMissionObj.AddComponent<EventMissionController>();
		}

		// いべんとミッション初期化
		InitEachMissionController<EventMissionController>(Consts.MISSION_TYPE.EVENT, m_eventMissionCtrl);
	}

	/// <summary>
	/// うぃーくりーミッション画面のセットアップ
	/// </summary>
	private void SetUpWeeklyMission()
	{
		if (m_weeklyMissionObj == null)
		{
			GameObject weeklyMission = new GameObject("WeeklyMissionController");
			weeklyMission.transform.parent = gameObject.transform;
			weeklyMission.transform.localPosition = Vector3.zero;
			m_weeklyMissionObj = weeklyMission;
		}

		if (m_weeklyMissionCtrl == null)
		{
			m_weeklyMissionCtrl = m_weeklyMissionObj.AddComponent<WeeklyMissionController>();
		}

		// ウィークリーミッション初期化
		InitEachMissionController<WeeklyMissionController>(Consts.MISSION_TYPE.WEEKLY, m_weeklyMissionCtrl);
	}

	/// <summary>
	/// Shared by all three tabs; initializes the page either at once or hidden behind a single-page
	/// turn.
	/// </summary>
	private void InitEachMissionController<T>(Consts.MISSION_TYPE missionType, T missionCtrl) where T : TravelJournalMissionBase
	{
		// Clearing the flag first means only this setup animates, and later setups initialize
		// directly.
		if (isNeedPageAnim)
		{
			isNeedPageAnim = false;
			MakeRendererTexture();
			AdjustWindowObjSetActive(missionType);
			// The page is built while hidden, then shown once the turn clip finishes, after the
			// tab position and colours are adjusted.
			missionCtrl.gameObject.SetActive(false);
			missionCtrl.Initialize();
			PlayAnimation(UIP_TJ_ANIM_TURN_1P, () =>
			{
				ResetPageRender();
				GetTravelJournalWindow().AdjustTabPosition();
				GetTravelJournalWindow().SetTabMaterialColor();
				missionCtrl.gameObject.SetActive(true);
			});
		}
		else
		{
			missionCtrl.Initialize();
		}
	}
	#endregion

	#region セットアップ
	private void AdjustWindowObjSetActive(Consts.MISSION_TYPE missionType)
	{
		List<GameObject> objList = new List<GameObject>()
		{
			m_normalMissionObj,
			m_eventMissionObj,
			m_weeklyMissionObj
		};

		// List positions 1 to 3 are compared with the enum's integer value; for example, a value
		// of 2 activates m_eventMissionObj and hides the other two, and pages not yet created are
		// skipped.
		for (int i = 1; i <= objList.Count; i++)
		{
			GameObject obj = objList[i - 1];
			if (obj == null) continue;

			if ((int)missionType == i)
			{
				obj.SetActive(true);
			}
			else
			{
				obj.SetActive(false);
			}
		}
	}
	#endregion


	#region アニメーション
	/// <summary>
	/// The callback fires after the clip length in seconds plus one frame, or immediately if no
	/// Animation is found.
	/// </summary>
	public void PlayAnimation(string name, System.Action onCompleted = null)
	{
		if (journalAnim == null)
		{
			if (onCompleted != null)
			{
				onCompleted();
			}
			return;
		}

		journalAnim.Play(name);
		float length = journalAnim[name].length;
		WaitComplete(length, onCompleted);
	}

	private void WaitComplete(float time, System.Action onCompleted)
	{
		// Cancels any pending wait, so its callback never runs; only the latest animation's
		// callback fires.
		StopWaitComplete();
		m_WaitAnimComp = StartCoroutine(_WaitComplete(time, onCompleted));
	}
	private void StopWaitComplete()
	{
		if (m_WaitAnimComp != null)
		{
			StopCoroutine(m_WaitAnimComp);
			m_WaitAnimComp = null;
		}
	}
	private IEnumerator _WaitComplete(float time, System.Action onCompleted)
	{
		yield return new WaitForSeconds(time);
		// Waits one more frame after the clip time before calling back.
		yield return null;

		if (onCompleted != null)
			onCompleted();

		m_WaitAnimComp = null;
	}

	/// <summary>
	/// クリックされたコマンド側からページめくりのタイプを決定する
	/// </summary>
	public string GetPlayAnimationString(PageMoveType type)
	{
		// NONE and unlisted values fall back to the single-page forward turn.
		string str = string.Empty;
		switch (type)
		{
		case PageMoveType.NEXT_PAGE:
			str = TravelJournalController.UIP_TJ_ANIM_TURN_1P;
			break;
		case PageMoveType.END_PAGE:
			str = TravelJournalController.UIP_TJ_ANIM_TURN;
			break;
		case PageMoveType.PREV_PAGE:
			str = TravelJournalController.UIP_TJ_ANIM_TURN_1P_BACK;
			break;
		case PageMoveType.TOP_PAGE:
			str = TravelJournalController.UIP_TJ_ANIM_TURN_BACK;
			break;
		default:
			str = TravelJournalController.UIP_TJ_ANIM_TURN_1P;
			break;
		}

		return str;
	}

	#endregion

	#region レンダーテクスチャの作成

	public void MakeRendererTexture()
	{
	}

	private void SetupRenderCamera()
	{
	}

	/// <summary>
	/// Clears the texture, sets the colour fully transparent and hides the page object; does
	/// nothing when no renderer was found.
	/// </summary>
	public void ResetPageRender()
	{
		if (m_pageRenderer != null)
		{
			m_pageRenderer.material.mainTexture = null;
			m_pageRenderer.material.color = new Color(0f, 0f, 0f, 0f);
			m_pageRenderer.gameObject.SetActive(false);
		}
	}

	private void CreateRenderCamera()
	{
		// Takes the page renderer from the book asset and starts it hidden before the camera is
		// created.
		GameObject pageObj = m_bookAssetObj.FindChildWithAll("Paeg00");
		m_pageRenderer = pageObj.GetComponent<Renderer>();
		ResetPageRender();

		GameObject renderCameraObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/RenderCamera"));
		m_rendererCamera = renderCameraObj.GetComponent<Camera>();
		// Parented under this controller so it follows the journal object.
		m_rendererCamera.transform.parent = transform;
		SetupRenderCamera();

		// The camera stays inactive after creation.
		m_rendererCamera.gameObject.SetActive(false);
	}

	#endregion
}
