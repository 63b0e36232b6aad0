/*
 * Shows the die event rankings, with tabs that switch between a team view and a personal view.
 * Setup clears the top and bottom menus, fills both notice labels, adopts the tab list if it has
 * any entries, and lays out three ranking rows. It then sets WAIT_DOWNLOAD, and the next Update
 * fades in, calls requestData and moves to MAIN. The tab and arrow handlers act only in MAIN: they
 * change m_tagIndex or m_pageNo and then redraw through loadCurrentTypeRankingData. Back fades
 * out, reports BACK and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 決戦イベントのランキングシーン
/// </summary>
public class DieEventRankingScene : EL_Singleton<DieEventRankingScene>
{
	/// <summary>
	/// シーンの終了結果
	/// </summary>
	public enum EndResult
	{
		BACK = 0,		// 戻る
	}

	/// <summary>
	/// 内部ステート
	/// </summary>
	public enum State
	{
		NONE = 0,
		WAIT_DOWNLOAD,
		MAIN,
		END,
	}

	/// <summary>
	/// setTagColor gives the selected tab sprite a z of -11 and every other tab -6, and keeps their
	/// x and y unchanged.
	/// </summary>
	const float TAG_FRONT_Z = -11;
	const float TAG_BACK_Z = -6;

	[SerializeField]
	private List<TagView> m_tagViewList;

	[SerializeField]
	private Transform m_TeamListRoot;
	[SerializeField]
	private Transform m_teamLocTop;
	[SerializeField]
	private Transform m_teamLocBottom;

	[SerializeField]
	private GameObject m_TeamRoot;
	[SerializeField]
	private GameObject m_PersonalRoot;

	[SerializeField]
	private GameObject	m_rightArrow;
	[SerializeField]
	private GameObject	m_leftArrow;

	[SerializeField]
	private SysFontText	m_noticeTextPersonal;
	[SerializeField]
	private SysFontText	m_noticeTextTeam;

	private State m_state;
	private System.Action<EndResult> m_onEnd;

	/// <summary>
	/// Setup replaces this list only when its argument has entries, so an empty argument leaves it
	/// empty.
	/// </summary>
	private List<TagInfo> m_tagInfoList = new List<TagInfo>();
	/// <summary>
	/// The tab index starts at 0 and, after a tap, holds the ButtonID that UpdateTagVisible
	/// assigned.
	/// </summary>
	private int m_tagIndex;
	/// <summary>
	/// The left arrow lowers the page only while it is above 1, and the right arrow raises it only
	/// while it is below m_pageMax.
	/// </summary>
	private int m_pageNo;
	private int m_pageMax;

	private bool	m_lr;

	/// <summary>
	/// 現在のタグの情報
	/// </summary>
	private TagInfo CurrentTagInfo
	{
		// List indexing throws ArgumentOutOfRangeException unless m_tagIndex is below the count,
		// so at least one tab must exist before SetTagUI runs.
		get{ return m_tagInfoList[m_tagIndex]; }
	}

	/// <summary>
	/// タグ情報
	/// </summary>
	public class TagInfo
	{
		public TagType type;
		public string title;
	}

	[System.Serializable]
	class TagView
	{
		public SysFontText	label;
		public exSprite		sprite;
	}

	/// <summary>
	/// タグの種類
	/// </summary>
	public enum TagType
	{
		Team = 0,
		Daily,
	}

	protected override void Initialize()
	{
	}

	public void Setup(
		List<TagInfo> _tagList,
		System.Action<EndResult> onEnd)
	{
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
		gameMgr.DestroyTopMenu();
		gameMgr.DestroyBottomMenu();

		string notice = GameString.GetString("PVN_EV_NOTICE");
		m_noticeTextPersonal.Text = notice;
		m_noticeTextTeam.Text = notice;

		// With an empty list, the tab views and roots are left as they were.
		if(_tagList.Count > 0)
		{
			m_tagInfoList = _tagList;
			UpdateTagVisible();
		}

		m_onEnd = onEnd;

		m_state = State.WAIT_DOWNLOAD;

		setUpTeamInfo();
	}

	void setUpTeamInfo()
	{
		Vector3 start = Vector3.zero;

		// Each row sits at i times half the top-to-bottom offset, plus 4 units along Vector3.back
		// per index. For example, with top at y 100 and bottom at y -100, diff is -100 in y, so
		// the rows land at y 0, -100 and -200 with z 0, -4 and -8.
		Vector3 diff = (m_teamLocBottom.localPosition - m_teamLocTop.localPosition) / 2;

		for(int i = 0; i < 3;i++)
		{

			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Die/DieEventRankingItem"));
			
			Transform t = obj.transform;
			t.parent = m_TeamListRoot;
			t.localPosition = start + (diff * i) + (Vector3.back * 4 * i);

			// ランキング項目
			DieEventRankingItem item = obj.GetComponent<DieEventRankingItem>();

		}

	}

	void Update()
	{
		switch (m_state)
		{
			case State.NONE:
				break;

			case State.WAIT_DOWNLOAD:

				// This case runs for a single frame, because it switches the state to MAIN right
				// after fading in and requesting data.
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

				requestData();

				m_state = State.MAIN;
				break;

			case State.MAIN:
				break;

			case State.END:
				break;
		}
	}

	/**
	 * データのリクエスト
	 * **/
	void requestData()
	{
	}

	void steNewRankData()
	{
	}
	
	void UpdateTagVisible()
	{
		// View i is shown only when a tab exists at index i, and its button ID is set to i so that
		// OnPressedTag can map a tap back to the tab.
		for(int i = 0;i < m_tagViewList.Count;++i)
		{
			TagView view = m_tagViewList[i];
			if(view == null)
			{
				continue;
			}

			var index = i;
			var active = index < m_tagInfoList.Count;
			view.sprite.gameObject.SetActive(active);
			if(active)
			{
				view.label.Text = m_tagInfoList[index].title;
				
				var button = view.sprite.GetComponent<EX2D_Button>();
				if(button != null)
				{
					button.ButtonID = index;
				}
			}
		}

		setTagColor();
		SetTagUI();

	}

	void setTagColor()
	{
		for(int i = 0;i < m_tagViewList.Count;++i)
		{
			TagView view = m_tagViewList[i];
			var index = i;
			var isCurrent = m_tagIndex == index;
			if(isCurrent)
			{
				//選択
				view.label.FontColor = Color.white;
				view.sprite.color = Color.white;
				Vector3 pos = view.sprite.transform.localPosition;
				view.sprite.transform.localPosition = new Vector3(pos.x,pos.y,TAG_FRONT_Z);

			}
			else
			{
				//非選択
				view.label.FontColor = Color.gray;
				view.sprite.color = Color.gray;
				Vector3 pos = view.sprite.transform.localPosition;
				view.sprite.transform.localPosition = new Vector3(pos.x,pos.y,TAG_BACK_Z);

			}
		}
	}

	void SetTagUI()
	{

		TagInfo info = CurrentTagInfo;
	
		// Any type other than Team, such as Daily, shows the personal root instead.
		m_TeamRoot.SetActive(info.type == TagType.Team);
		m_PersonalRoot.SetActive(!(info.type == TagType.Team));

	}

	/// <summary>
	/// 指定したタイプのデータを表示
	/// </summary>
	/// <param name="pageNo">Page no.</param>
	void loadCurrentTypeRankingData(int pageNo)
	{
		setTagColor();
		SetTagUI();
		m_pageNo = pageNo;

		PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();

		switch (CurrentTagInfo.type)
		{
			case TagType.Daily:
				break;

			case TagType.Team:
				break;
		}
	}

	void OnDestroy()
	{
	}


	void OnPressedBack()
	{
		_End(EndResult.BACK);
	}

	void OnPressedTag(EX2D_Button button)
	{

		if(m_state != State.MAIN)
		{
			return;
		}

		// ButtonID equals the tab's index in m_tagInfoList, as set by UpdateTagVisible.
		m_tagIndex = button.ButtonID;
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1);

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,gameObject);

		// Switching tabs keeps the current page number rather than resetting it.
		loadCurrentTypeRankingData(m_pageNo);
	}

	void OnPressedArrowL()
	{

		if(m_state != State.MAIN)
		{
			return;
		}

		if(m_pageNo > 1)
		{
			m_pageNo --;
			// m_lr records the direction of the last page turn: false for left and true for right.
			m_lr = false;
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,gameObject);
			loadCurrentTypeRankingData(m_pageNo);
		}


	}

	void OnPressedArrowR()
	{

		if(m_state != State.MAIN)
		{
			return;
		}

		if(m_pageNo < m_pageMax)
		{
			m_pageNo ++;
			m_lr = true;
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,gameObject);
			loadCurrentTypeRankingData(m_pageNo);
		}
	}



	/// <summary>
	/// 終了
	/// </summary>
	/// <param name="result">終了結果</param>
	void _End(EndResult result)
	{
		// Setting END makes the tab and arrow handlers ignore input while the fade-out runs.
		m_state = State.END;

		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(
			delegate()
			{
				// The callback runs before Destroy, while this scene's objects still exist.
				if(m_onEnd != null)
					m_onEnd(result);
				Destroy(gameObject);
			});
	}

}
