/*
 * Builds the scrollable gold dungeon map: it places the background, creates one point per group
 * and lets the player swipe the point container sideways. Groups that fall outside the UI camera
 * viewport are kept as bare descriptions. Each frame RefreshIconScale turns descriptions that
 * scroll into view into points and sends points that leave it back to a pool, parking their icons
 * in a cache keyed by icon path. CreateMapPoint draws from that pool and cache before
 * instantiating anything new. Awake must run first, because it computes the swipe bounds and
 * registers them with the shared swipe controller that Update and RefreshIconScale read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldDungeonMap : MonoBehaviour
{
	/// <summary>
	/// Awake uses the same value as a literal -150f to pull both swipe bounds 150 units inward.
	/// </summary>
	private const float SWIPE_POSITION_OFFSET = -150f;

	/// <summary>
	/// Distance from the view centre at which a point's tilt angle reaches 90 degrees in
	/// RefreshIconScale; the literal 380f there has the same value.
	/// </summary>
	private const float SWIPE_CULLING_DISTANCE = 380f;

	[SerializeField]
	private GameObject m_arrowLeft;

	[SerializeField]
	private GameObject m_arrowRight;

	[SerializeField]
	private GameObject m_bgParent;

	[SerializeField]
	private GameObject m_mapPointParent;

	[SerializeField]
	private EX2D_Button m_returnButton;

	[SerializeField]
	private exSpriteFont m_returnFont;

	/// <summary>
	/// Gates point taps and the back button; SetScriptUI(false) clears it, and OpenQuestDialog
	/// clears it while it runs.
	/// </summary>
	private bool m_inputEnable;

	/// <summary>
	/// Icons detached from pooled points, keyed by icon path; CreateMapPoint takes an icon out of
	/// here before instantiating one, so each cached icon has one owner at a time.
	/// </summary>
	private Dictionary<string, Transform> m_mapIconTransformDic = new Dictionary<string, Transform>();

	/// <summary>
	/// Groups currently off screen, held without a point object; entries move between this list and
	/// m_mapPointList as the map scrolls.
	/// </summary>
	private List<GoldDungeonMapPoint.Description> m_descriptionList = new List<GoldDungeonMapPoint.Description>();

	/// <summary>
	/// When false, Update neither toggles the arrows nor rescales and recycles points; it is
	/// cleared while an event quest is open.
	/// </summary>
	private bool m_swipeUpdateEnable;

	private List<GoldDungeonMapPoint> m_mapPointList = new List<GoldDungeonMapPoint>();

	/// <summary>
	/// Deactivated points waiting for reuse; they keep the OnSelected handler added when they were
	/// first created.
	/// </summary>
	private Queue<GoldDungeonMapPoint> m_mapPointPool = new Queue<GoldDungeonMapPoint>();

	private UnityEngine.Object _cachedMapPointResource;

	/// <summary>
	/// Loads the point prefab from Resources on first use and keeps it for later instantiations.
	/// </summary>
	public UnityEngine.Object cachedMapPointResource
	{
		get
		{
			if (_cachedMapPointResource == null)
			{
				_cachedMapPointResource = UnityEngine.Resources.Load("Prefabs/GoldDungeon/GoldDungeonMapPoint");
			}
			return _cachedMapPointResource;
		}
	}

	private Camera m_camera;

	/// <summary>
	/// Fetches the UI camera from GameManager on first use and caches it.
	/// </summary>
	private Camera UICamera
	{
		get
		{
			Camera camera;
			return this.m_camera = (camera = (this.m_camera ?? EL_Singleton<GameManager>.GetInstance().UICamera));
		}
	}

	private void Awake()
	{
		GoldDungeonGroupList goldDungeonGroupList = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupList();
		Dictionary<string, ResourceHolder> goldDungeonAssets = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAssets();
		// The background asset key is the group list's bg value prefixed with gdb_; if no asset
		// has that key, no background is created.
		string key = "gdb_" + goldDungeonGroupList.gldD.bg;
		ResourceHolder resourceHolder;
		if (goldDungeonAssets.TryGetValue(key, out resourceHolder))
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(resourceHolder.Resource);
			gameObject.transform.parent = this.m_bgParent.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
		}
		this.m_returnFont.text = GameString.GetString("SYS_BACK");
		this.m_returnFont.Commit();
		// num and num2 track the smallest and largest negated group x; both start at 0, so the
		// range always includes 0.
		float num = 0f;
		float num2 = 0f;
		if (goldDungeonGroupList.gldGr != null)
		{
			int num3 = goldDungeonGroupList.gldGr.Length;
			this.m_descriptionList = new List<GoldDungeonMapPoint.Description>(num3);
			for (int i = 0; i < num3; i++)
			{
				GoldDungeonGroupList.Group group = goldDungeonGroupList.gldGr[i];
				UnityEngine.Vector3 a = new UnityEngine.Vector3(group.x, group.y, 0f);
				GoldDungeonMapPoint.Description description = new GoldDungeonMapPoint.Description();
				description.groupData = group;
				float num4 = -a.x;
				if (num4 < num)
				{
					num = num4;
				}
				if (num2 < num4)
				{
					num2 = num4;
				}
				// Only groups horizontally inside the unscrolled viewport get a point now; the
				// rest wait in m_descriptionList until RefreshIconScale finds them in view.
				UnityEngine.Vector3 vector = this.UICamera.WorldToViewportPoint(a);
				if (vector.x < 0f || vector.x > 1f)
				{
					this.m_descriptionList.Add(description);
				}
				else
				{
					GoldDungeonMapPoint item = this.CreateMapPoint(description);
					this.m_mapPointList.Add(item);
				}
			}
		}
		// Example: groups at x = 100 and x = 800 give num = -800 and num2 = 0, so the container
		// may slide from -650 to 0; a single group at x = 100 gives 0 to 0, so no swipe.
		num = Mathf.Min(num - -150f, 0f);
		num2 = Mathf.Max(num2 + -150f, 0f);
		this.CreateSwipeInfo(this.m_mapPointParent.gameObject, num, num2);
		this.m_swipeUpdateEnable = true;
		// From tutorial step 33 on, the area and guild prefabs are loaded over the map and the
		// event quest hooks are registered.
		if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 33)
		{
			GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/Area"));
			gameObject2.transform.parent = base.transform;
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localScale = Vector3.one;
			gameObject2.transform.FindChild("BGCamera").gameObject.SetActive(false);
			EL_Singleton<AreaManager>.GetInstance().SetChildActive(false);
			// While an event quest is open, swiping and the back button are off; on close, the
			// map's captured num..num2 range is registered on the shared controller again.
			EL_Singleton<AreaManager>.GetInstance().OnEventQuestOpen += delegate
			{
				this.m_swipeUpdateEnable = false;
				this.m_returnButton.ButtonEnable = false;
			};
			EL_Singleton<AreaManager>.GetInstance().OnEventQuestClose += delegate
			{
				this.CreateSwipeInfo(this.m_mapPointParent.gameObject, num, num2);
				this.m_swipeUpdateEnable = true;
				this.m_returnButton.ButtonEnable = true;
			};
			// Forwards each new quest's legend toggle to GoldDungeonManager.
			EL_Singleton<AreaManager>.GetInstance().OnEventQuestCreated += delegate(GuildEventQuest guildEvent)
			{
				guildEvent.OnLegendActive += delegate(bool isLegend)
				{
					EL_Singleton<GoldDungeonManager>.GetInstance().OnLegendActive(isLegend);
				};
			};
			GameObject gameObject3 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/World/GuildOnWorld"));
			gameObject3.transform.parent = base.transform;
			gameObject3.transform.localPosition = new Vector3(-190f, -250f, -100f);
			gameObject3.transform.localScale = Vector3.one;
			EL_Singleton<AreaManager>.GetInstance().GuildObj = gameObject3;
			AreaGuild component = gameObject3.GetComponent<AreaGuild>();
			component.SetNewDisplayed(EL_Singleton<GameManager>.GetInstance().GetEventDungeonDisplayNew());
			component.Open(delegate
			{
				EL_Singleton<AreaManager>.GetInstance().InvokeGuild();
			});
			EL_Singleton<AreaManager>.GetInstance().InvokeGuildImmediate();
		}
		// Input is enabled only after all setup, including the optional area objects.
		this.m_inputEnable = true;
	}

	private void Update()
	{
		if (!this.m_swipeUpdateEnable)
		{
			return;
		}
		EX2D_SwipeController.SwipeInfo swipeInfo = EL_Singleton<EX2D_SwipeController>.GetInstance().GetSwipeInfo();
		// With no registered swipe nothing can scroll, so both arrows hide.
		if (swipeInfo == null)
		{
			this.m_arrowLeft.SetActive(false);
			this.m_arrowRight.SetActive(false);
		}
		else if (swipeInfo.target != null)
		{
			// The left arrow shows until the container reaches pos_max_limit and the right arrow
			// until it reaches pos_min_limit, so at either end only one shows.
			this.m_arrowLeft.SetActive(swipeInfo.target.transform.localPosition.x < swipeInfo.pos_max_limit.x - float.Epsilon);
			this.m_arrowRight.SetActive(swipeInfo.target.transform.localPosition.x > swipeInfo.pos_min_limit.x + float.Epsilon);
			this.RefreshIconScale();
		}
	}

	/// <summary>
	/// Runs every frame while swiping is enabled, and again when a quest dialog closes. Both loops
	/// go backwards, so removing entries never skips unvisited ones; points created by the first
	/// loop are scaled by the second loop in the same call.
	/// </summary>
	private void RefreshIconScale()
	{
		EX2D_SwipeController.SwipeInfo swipeInfo = EL_Singleton<EX2D_SwipeController>.GetInstance().GetSwipeInfo();
		if (swipeInfo == null)
		{
			return;
		}
		// num is the scroll offset: with the container at x = -300, num is 300 and a group at x =
		// 500 is tested at 200.
		float num = -swipeInfo.target.transform.localPosition.x;
		int count = this.m_descriptionList.Count;
		for (int num2 = count - 1; num2 >= 0; num2--)
		{
			GoldDungeonMapPoint.Description description = this.m_descriptionList[num2];
			GoldDungeonGroupList.Group groupData = description.groupData;
			UnityEngine.Vector3 a = new UnityEngine.Vector3(groupData.x - num, groupData.y, 0f);
			UnityEngine.Vector3 vector = this.UICamera.WorldToViewportPoint(a);
			// A description whose scrolled position lies within the viewport becomes a live point.
			if (!(vector.x < 0f) && !(vector.x > 1f))
			{
				GoldDungeonMapPoint item = this.CreateMapPoint(description);
				this.m_descriptionList.Remove(description);
				this.m_mapPointList.Add(item);
			}
		}
		int count2 = this.m_mapPointList.Count;
		for (int num3 = count2 - 1; num3 >= 0; num3--)
		{
			GoldDungeonMapPoint goldDungeonMapPoint = this.m_mapPointList[num3];
			GoldDungeonGroupList.Group groupData2 = goldDungeonMapPoint.GroupData;
			UnityEngine.Vector3 a2 = new UnityEngine.Vector3(groupData2.x - num, groupData2.y, 0f);
			UnityEngine.Vector3 vector2 = this.UICamera.WorldToViewportPoint(a2);
			if (!(vector2.x < 0f) && !(vector2.x > 1f))
			{
				// Scale is the cosine of an angle that grows with distance from the view centre.
				// Distance 0 gives 1. Distance 190 gives 45 degrees, which the (45/45)^2 factor
				// leaves as it is, so about 0.71. At 380 the angle grows past 90 and is clamped,
				// giving about 0.
				float num4 = Mathf.Abs(goldDungeonMapPoint.transform.localPosition.x - num);
				float num5 = num4 / 380f * 90f;
				if (45f <= num4)
				{
					num5 *= Mathf.Pow(num5 / 45f, 2f);
					num5 = Mathf.Clamp(num5, 0f, 90f);
				}
				float f = Mathf.Cos(num5 * (float)System.Math.PI / 180f);
				goldDungeonMapPoint.transform.localScale = new Vector3(f, f, 1f);
			}
			else
			{
				// Unity's == null also catches a point whose object has been destroyed; such a
				// point is skipped.
				if (goldDungeonMapPoint == null)
				{
					continue;
				}
				string iconPath = goldDungeonMapPoint.description.GetIconPath();
				Transform iconTransform = goldDungeonMapPoint.iconTransform;
				// The first icon seen for a path is reparented under the map and hidden so it
				// outlives its pooled point; later ones with the same path are destroyed.
				if (!this.m_mapIconTransformDic.ContainsKey(iconPath))
				{
					Transform transform = iconTransform.transform;
					transform.parent = base.transform;
					iconTransform.gameObject.SetActive(false);
					this.m_mapIconTransformDic.Add(iconPath, transform);
				}
				else
				{
					goldDungeonMapPoint.RemoveIcon();
				}
				this.m_descriptionList.Add(goldDungeonMapPoint.description);
				goldDungeonMapPoint.gameObject.SetActive(false);
				this.m_mapPointPool.Enqueue(goldDungeonMapPoint);
				this.m_mapPointList.RemoveAt(num3);
			}
		}
	}

	/// <summary>
	/// Returns a point at the group's position, reusing a pooled one when there is one. OnSelected
	/// is hooked only on fresh instances, since pooled points keep their first handler. The icon
	/// comes from the cache if one with the same path is parked there, otherwise from the gold
	/// dungeon assets; if neither has it, no icon is set. Initialize runs last so the badges match
	/// the description.
	/// </summary>
	private GoldDungeonMapPoint CreateMapPoint(GoldDungeonMapPoint.Description description)
	{
		Dictionary<string, ResourceHolder> goldDungeonAssets = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAssets();
		UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(description.groupData.x, description.groupData.y, 0f);
		GoldDungeonMapPoint goldDungeonMapPoint = null;
		if (this.m_mapPointPool.Count == 0)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.cachedMapPointResource);
			goldDungeonMapPoint = gameObject.GetComponent<GoldDungeonMapPoint>();
			goldDungeonMapPoint.transform.parent = this.m_mapPointParent.transform;
			goldDungeonMapPoint.transform.localPosition = localPosition;
			goldDungeonMapPoint.OnSelected += OnMapPointPressed;
		}
		else
		{
			goldDungeonMapPoint = this.m_mapPointPool.Dequeue();
			goldDungeonMapPoint.gameObject.SetActive(true);
			goldDungeonMapPoint.transform.localPosition = localPosition;
		}
		string iconPath = description.GetIconPath();
		if (!string.IsNullOrEmpty(iconPath))
		{
			if (this.m_mapIconTransformDic.ContainsKey(iconPath))
			{
				this.m_mapIconTransformDic[iconPath].gameObject.SetActive(true);
				goldDungeonMapPoint.SetIcon(this.m_mapIconTransformDic[iconPath]);
				this.m_mapIconTransformDic.Remove(iconPath);
			}
			else
			{
				ResourceHolder value;
				if (goldDungeonAssets.TryGetValue(iconPath, out value))
				{
					GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(value.Resource);
					goldDungeonMapPoint.SetIcon(gameObject.transform);
				}
			}
		}
		goldDungeonMapPoint.Initialize(description);
		return goldDungeonMapPoint;
	}

	/// <summary>
	/// Registers target as the object the shared swipe controller moves, along x only, with the
	/// limits equal to the min..max range.
	/// </summary>
	private void CreateSwipeInfo(GameObject target, float min, float max)
	{
		EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
		swipeInfo.target = target;
		swipeInfo.pos_min = new Vector2(min, 0f);
		swipeInfo.pos_max = new Vector2(max, 0f);
		swipeInfo.pos_min_limit = swipeInfo.pos_min;
		swipeInfo.pos_max_limit = swipeInfo.pos_max;
		swipeInfo.type = EX2D_SwipeController.SwipeInfo.TYPE.X;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
	}

	private void OnMapPointPressed(GoldDungeonMapPoint mapPoint)
	{
		// Taps are ignored while input is off or when the group is marked disable.
		if (this.m_inputEnable && !mapPoint.GroupData.disable)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			this.StartCoroutine(this.OpenQuestDialog(mapPoint));
		}
	}

	/// <summary>
	/// It has no yield before its end, so StartCoroutine runs it to completion at once and input is
	/// off only during that call.
	/// </summary>
	private IEnumerator OpenQuestDialog(GoldDungeonMapPoint mapPoint)
	{
		this.m_inputEnable = false;
		mapPoint.InForcus(0.16f);
		GoldDungeonQuestDialog dialog = EL_Singleton<GoldDungeonManager>.GetInstance().CreateQuestDialog();
		dialog.Open(mapPoint.GroupData);
		// After the dialog closes, point scales are recomputed, replacing the scale that InForcus
		// tweened to.
		dialog.OnClosed += delegate
		{
			this.RefreshIconScale();
		};
		this.m_inputEnable = true;
		yield break;
	}

	/// <summary>
	/// Button callback; only the button named BackButton acts, returning to the world scene.
	/// </summary>
	private void OnPressed(EX2D_Button button)
	{
		if (!this.m_inputEnable)
		{
			return;
		}
		string name = button.name;
		if (name == "BackButton")
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
		}
	}

	/// <summary>
	/// Shows or hides the guild object, back button and arrows together and sets input to match. It
	/// relies on AreaManager.GuildObj, which Awake sets only from tutorial step 33.
	/// </summary>
	public void SetScriptUI(bool isActive)
	{
		EL_Singleton<AreaManager>.GetInstance().GuildObj.SetActive(isActive);
		this.m_returnButton.gameObject.SetActive(isActive);
		this.m_arrowLeft.gameObject.SetActive(isActive);
		this.m_arrowRight.gameObject.SetActive(isActive);
		this.m_inputEnable = isActive;
	}

	/// <summary>
	/// Applies view states by group id. Off-screen descriptions get the value written into their
	/// group data, so a point created later shows it through Initialize. Live points update and
	/// refresh their badges through ChangeViewState. Null or empty input changes nothing, and for a
	/// repeated id the first entry wins.
	/// </summary>
	public void ChangeMapViewState(GoldDungeonAcceptReward.Group[] groupViewState)
	{
		if (groupViewState == null || groupViewState.Length == 0)
		{
			return;
		}
		int num = groupViewState.Length;
		int count = this.m_descriptionList.Count;
		for (int i = 0; i < count; i++)
		{
			int groupID = this.m_descriptionList[i].groupData.groupID;
			for (int j = 0; j < num; j++)
			{
				if (groupID == groupViewState[j].id)
				{
					this.m_descriptionList[i].groupData.viewState = groupViewState[j].viewState;
					break;
				}
			}
		}
		int count2 = this.m_mapPointList.Count;
		for (int k = 0; k < count2; k++)
		{
			int groupID2 = this.m_mapPointList[k].GroupData.groupID;
			for (int l = 0; l < num; l++)
			{
				if (groupID2 == groupViewState[l].id)
				{
					this.m_mapPointList[k].ChangeViewState(groupID2, groupViewState[l].viewState);
					break;
				}
			}
		}
	}
}
