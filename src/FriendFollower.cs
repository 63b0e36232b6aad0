/*
 * Shows one page of the player's followers as a scrolling list, with page arrows, a page-jump
 * dialog and a follower count. BuildPage redraws everything from FriendManager.GetFriendInfo(). It
 * destroys the old rows, creates one FriendList row per entry, slides the rows in with staggered
 * iTween moves, and sets the swipe range. The state field gates input. Each page request moves it
 * to REQ until its callback returns it to MAIN. A tutorial step sets TUTORIAL in Start, so that
 * Update plays a talk story once the master fade ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendFollower : MonoBehaviour
{
	/// <summary>
	/// MAIN accepts page input; REQ while a page request is pending; TUTORIAL waits for the fade;
	/// TUTORIAL_EXEC covers the talk story until its completion callback returns to MAIN.
	/// </summary>
	private enum STATE
	{
		MAIN,
		REQ,
		TUTORIAL,
		TUTORIAL_EXEC
	}

	[SerializeField]
	private GameObject obj_page;

	[SerializeField]
	private SysFontText text_page;

	[SerializeField]
	private GameObject obj_arrow_l;

	[SerializeField]
	private GameObject obj_arrow_r;

	[SerializeField]
	private GameObject swipe_target;

	[SerializeField]
	private exSpriteFont text_follower_num;

	[SerializeField]
	private exSpriteFont text_not_found;

	[SerializeField]
	private GameObject obj_back_button;

	/// <summary>
	/// Rows of the current page; index i matches data_list[i] and texture_array[i] of the friend
	/// info it was built from.
	/// </summary>
	private GameObject[] obj_list;

	private FriendFollower.STATE state;

	/// <summary>
	/// The first row sits at this local y; each later row is placed lower by the previous rows'
	/// heights plus list_line_height.
	/// </summary>
	public float list_default_y = 180f;

	public float list_line_height = 5f;

	/// <summary>
	/// Added to the total list height to get the swipe limit, so a list shorter than 400 units does
	/// not scroll.
	/// </summary>
	public float swipe_max_y_offset = -400f;

	/// <summary>
	/// The dbg_ fields time the row slide-in: duration, per-row stagger, base delay and starting x.
	/// </summary>
	public float dbg_list_time = 0.5f;

	public float dbg_list_delay = 0.075f;

	public float dbg_list_delay_offset = 0.25f;

	public float dbg_list_default_pos = 600f;

	private void Start()
	{
		this.BuildPage();
		// The tutorial is only entered at FRIEND sub-step 3; BuildPage has already run either way.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 3)
		{
			this.state = FriendFollower.STATE.TUTORIAL;
		}
	}

	private void BuildPage()
	{
		// The null check lets the first call, before any rows exist, skip the cleanup.
		for (int i = 0; this.obj_list != null && i < this.obj_list.Length; i++)
		{
			UnityEngine.Object.Destroy(this.obj_list[i]);
			this.obj_list[i] = null;
		}
		FriendManager.FriendInfo friendInfo = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		// The flag passed is true only when the page has no entries.
		Utils.DeactivateChildren(this.text_not_found.gameObject, friendInfo.data_list.Count <= 0);
		this.obj_page.SetActive(friendInfo.data_list.Count > 0);
		this.text_page.Text = friendInfo.page_now.ToString() + "/" + friendInfo.page_max.ToString();
		// Left arrow only past page 1, right arrow only before the last page; on page 1 of 1 both
		// flags are false.
		Utils.DeactivateChildren(this.obj_arrow_l, friendInfo.page_now > 1);
		Utils.DeactivateChildren(this.obj_arrow_r, friendInfo.page_now < friendInfo.page_max);
		// An empty page leaves a zero-length array and no rows.
		this.obj_list = new GameObject[friendInfo.data_list.Count];
		float num = 0f;
		for (int i = 0; i < friendInfo.data_list.Count; i++)
		{
			this.obj_list[i] = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Friend/FriendList")) as GameObject);
			this.obj_list[i].transform.parent = this.swipe_target.transform;
			// Each row starts off to the side at x = dbg_list_default_pos and is then tweened to
			// local x 0.
			this.obj_list[i].transform.localPosition = new Vector3(this.dbg_list_default_pos, this.list_default_y - num, -1f);
			// With the defaults, row 0 starts after 0.25s and row 2 after 0.075*2+0.25 = 0.4s.
			iTween.MoveTo(this.obj_list[i], iTween.Hash(new object[]
			{
				"x",
				0,
				"islocal",
				true,
				"time",
				this.dbg_list_time,
				"delay",
				this.dbg_list_delay * (float)i + this.dbg_list_delay_offset,
				"easetype",
				iTween.EaseType.easeOutQuart
			}));
			FriendList component = this.obj_list[i].GetComponent<FriendList>();
			// num grows after the row is placed, so row i's y depends only on the rows before it.
			num += component.GetHeight();
			num += this.list_line_height;
			FriendData friendData = (FriendData)friendInfo.data_list[i];
			// The third argument is true only when the follow is mutual.
			component.Setup(friendData, friendInfo.texture_array[i], friendData.isFollowing && friendData.isFollower, false, false);
			// The follow button is enabled only for followers the player does not already follow.
			component.SetButtonType(FriendList.BUTTON_TYPE.FOLLOW, (!friendData.isFollowing) ? FriendList.BUTTON_STATE.ENABLE : FriendList.BUTTON_STATE.DISABLE);
			// A row that removes a follower triggers ReloadPage, which refetches the same page.
			component.SetOnDeleteFollowerUserComplete(new FriendList.OnRemoveFollowerEndDelegate(this.ReloadPage));
		}
		// Resets the scroll to the top for the new page.
		Vector3 localPosition = this.swipe_target.transform.localPosition;
		localPosition.y = 0f;
		this.swipe_target.transform.localPosition = localPosition;
		EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
		swipeInfo.target = this.swipe_target;
		// For example, rows totalling 520 give a limit of max(0, 520-400) = 120; totals under 400
		// give 0.
		swipeInfo.pos_max = new Vector2(0f, (float)Math.Max(0.0, (double)(num + this.swipe_max_y_offset)));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
		FriendTotalNumData friendTotalNumData = EL_Singleton<GameManager>.GetInstance().GetFriendTotalNumData();
		// Shown as "followerNum/followerMaxNum" from GameManager's totals.
		this.text_follower_num.text = string.Format("{0}/{1}", friendTotalNumData.followerNum, friendTotalNumData.followerMaxNum);
		this.text_follower_num.Commit();
	}

	private void Update()
	{
		// Update only acts in TUTORIAL; every other state returns at once.
		if (this.state != FriendFollower.STATE.TUTORIAL)
		{
			return;
		}
		// Waits until the master fade finishes so the talk story does not start under it.
		if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
		{
			return;
		}
		// The state changes before the async calls so that later frames cannot start the story a
		// second time.
		this.state = FriendFollower.STATE.TUTORIAL_EXEC;
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory")) as GameObject;
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -410f);
		List<string> tutorialBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList((Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub(), string.Empty);
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(tutorialBgmList, SoundManager.VOICE_GROUP.Talk, delegate(int result)
		{
			// Opens the story once the voice download reports back, whatever its result. Closing
			// the story sets tutorial progress to CARD_EVOL_OPEN step 0, and only then does input
			// reopen with MAIN.
			EL_Singleton<TalkStoryManager>.GetInstance().Open("friend_follower", base.gameObject, delegate
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_EVOL_OPEN, 0, delegate
				{
					this.state = FriendFollower.STATE.MAIN;
				}, true);
			}, true, null, false, 0);
		}, false);
	}

	private void OnBackButton(EX2D_Button button)
	{
		// Back is ignored while a profile is open or FriendManager is busy.
		if (ProfileManager.isEnable() || EL_Singleton<FriendManager>.I.GetState() != FriendManager.STATE.NONE)
		{
			return;
		}
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU, false);
	}

	private void ReloadPage()
	{
		// Refetches the current page; does nothing while a request or the tutorial is active.
		if (this.state != FriendFollower.STATE.MAIN)
		{
			return;
		}
		this.state = FriendFollower.STATE.REQ;
		EL_Singleton<FriendManager>.GetInstance().SearchFollowerCurrentPage(delegate(int result)
		{
			this.state = FriendFollower.STATE.MAIN;
			// A negative result shows a network error and keeps the old rows; otherwise the page
			// is rebuilt.
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
			}
			else
			{
				this.BuildPage();
			}
		});
	}

	private void OnPressedArrowL()
	{
		if (this.state != FriendFollower.STATE.MAIN)
		{
			return;
		}
		this.state = FriendFollower.STATE.REQ;
		// Same request pattern as ReloadPage, for the previous page.
		EL_Singleton<FriendManager>.GetInstance().SearchFollowerPrevPage(delegate(int result)
		{
			this.state = FriendFollower.STATE.MAIN;
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
			}
			else
			{
				this.BuildPage();
			}
		});
	}

	private void OnPressedArrowR()
	{
		if (this.state != FriendFollower.STATE.MAIN)
		{
			return;
		}
		this.state = FriendFollower.STATE.REQ;
		// Same request pattern, for the next page.
		EL_Singleton<FriendManager>.GetInstance().SearchFollowerNextPage(delegate(int result)
		{
			this.state = FriendFollower.STATE.MAIN;
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
			}
			else
			{
				this.BuildPage();
			}
		});
	}

	private void OnPressedChange()
	{
		if (this.state != FriendFollower.STATE.MAIN)
		{
			return;
		}
		// The state stays MAIN while the dialog is open and becomes REQ only once a new page is
		// chosen.
		this.BootChangePage(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now, 1, EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max, delegate(int _no)
		{
			this.state = FriendFollower.STATE.REQ;
			EL_Singleton<FriendManager>.GetInstance().SearchFollower(_no, delegate(int result)
			{
				this.state = FriendFollower.STATE.MAIN;
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
				}
				else
				{
					this.BuildPage();
				}
			});
		});
	}

	private void BootChangePage(int now, int min, int max, Action<int> _onOK)
	{
		// Creates the page-jump dialog under this object at z -430.
		PageChangeDialog component = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog")) as GameObject).GetComponent<PageChangeDialog>();
		component.transform.parent = base.transform;
		component.transform.localPosition = new Vector3(0f, 0f, -430f);
		component.transform.localScale = Vector3.one;
		PageChangeDialog.InitData initData = new PageChangeDialog.InitData();
		initData.curPage = now;
		// figureMax is the digit count of the last page; for example 12 gives 2.
		initData.figureMax = max.ToString().Length;
		initData.pageMax = max;
		initData.pageMin = min;
		initData.isAutoClose = true;
		// Swipe is disabled while the dialog is open and re-enabled on any result.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
		component.Initialize(initData, delegate(PageChangeDialog.Result _result, int _num)
		{
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
			// Only an OK for a different page runs _onOK. Clearing it afterwards stops a repeated
			// callback from starting a second request.
			if (_result == PageChangeDialog.Result.OK && _num != now && _onOK != null)
			{
				_onOK(_num);
				_onOK = null;
			}
		});
	}
}
