/*
 * Finds the parts of an event vote window by scanning child objects whose names contain fixed key
 * strings, then lays out a row or grid of series logos. Parse must run first. It takes the root
 * child, records the top, bottom, button, banner, logo-base and frame objects under it, and builds
 * one Logo wrapper per child of the logo base. After that, SetTextureAndActivation fills the logos
 * from a texture array, deactivates the surplus and positions the active ones.
 * SetSelectedFramePosition moves one shared frame object onto a chosen logo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventVoteWindowBase : AbstractAwardWindow
{	
	/// <summary>
	/// Local Z offset given to the selection frame after it is reparented under a logo;
	/// Vector3.forward times -5 gives the local position (0, 0, -5).
	/// </summary>
	private const  float               SELECT_FRAME_POS_Z      = -5f;

	private GameObject m_topInfoObjRoot;
	private exSpriteFont m_ticketCounter;
	protected GameObject m_currentStatusButtonObject;
	protected GameObject m_botInfoObjRoot;
	protected GameObject m_voteButtonObject;
	protected GameObject m_eventBannerCamRoot;
	private GameObject m_eventSeriesLogoRootObj;
	protected List<Logo> m_eventSeriesLogoObjList;
	protected GameObject m_leftButtonObject;
	protected GameObject m_rightButtonObject;
	protected GameObject m_eventMVESelectedFrame;

	public GameObject TopInfoObjRoot {get{ return this.m_topInfoObjRoot; } }
	public exSpriteFont TicketCounter { get { return this.m_ticketCounter; } }
	public GameObject CurrentStatusButtonObject { get { return this.m_currentStatusButtonObject; } }
	public GameObject BotInfoObjRoot {get{ return this.m_botInfoObjRoot; } }
	public GameObject VoteButtonObject { get { return this.m_voteButtonObject; } }
	public GameObject EventBannerCamRoot { get { return this.m_eventBannerCamRoot; } }


	public List<EventVoteWindowBase.Logo> EventSeriesLogoObjList { get { return this.m_eventSeriesLogoObjList; } }
	public GameObject LeftButtonObject { get { return this.m_leftButtonObject; } }
	public GameObject RightButtonObject { get { return this.m_rightButtonObject; } }
	public GameObject EventMVESelectedFrame { get { return this.m_eventMVESelectedFrame; } }


	/// <summary>
	/// Wraps one logo slot: its root object, an image from a child whose name contains LOGO_IMAGE,
	/// and a selection icon from a child whose name contains SELECT_IMG. Either child may be
	/// absent, and the methods below then do nothing for that part.
	/// </summary>
	public class Logo
	{
		private GameObject m_rootObject;
		private ImageObject m_logoImageObject;
		private GameObject m_selectedIconObj;

		private readonly string UI_SERIES_LOGO_IMG = "LOGO_IMAGE";
		private readonly string UI_SERIES_LOGO_SELECT = "SELECT_IMG";

		public Logo(GameObject _RootObject)
		{
			this.m_rootObject = _RootObject;

			// Matching is by substring with no break, so if two children match the same key, the
			// later one in transform order is kept.
			foreach(Transform i in this.RootObject.transform)
			{
				if(i.name.Contains(this.UI_SERIES_LOGO_IMG))
				{
					this.m_logoImageObject = new ImageObject(i.gameObject, i.GetComponent<Renderer>());
				}
				else if(i.name.Contains(this.UI_SERIES_LOGO_SELECT))
				{
					this.m_selectedIconObj = i.gameObject;
				}
			}
			// A new slot starts with its selection icon off and its image renderer disabled; the
			// active state of its root is left as it was.
			this.SetUnSelect();
			this.SetInvisibleLogo();
		}

		public GameObject RootObject { get { return this.m_rootObject; } }
		public ImageObject LogoImageObject { get { return this.m_logoImageObject; } }
		public GameObject SelectedIconObj { get{ return this.m_selectedIconObj; } }

		/// <summary>
		/// Returns false without touching the image when the image child is missing or the texture
		/// is null; otherwise returns the image object's own result.
		/// </summary>
		public bool SetTexture(Texture2D _tex)
		{
			if(this.LogoImageObject == null || _tex == null)
			{
				return false;
			}
			return this.LogoImageObject.SetTexture(_tex);
		}

		public void SetInvisibleLogo()
		{
			this.SwitchLogoVisible(false);
		}

		public void SetVisibleLogo()
		{
			this.SwitchLogoVisible(true);
		}

		private void SwitchLogoVisible(bool _visible)
		{
			if(this.LogoImageObject == null || this.LogoImageObject.GetRenderer == null)
			{
				return;
			}
			this.LogoImageObject.GetRenderer.enabled = _visible;
		}

		public void SetDisableMe()
		{
			this.SwitchActivation(false);
		}

		public void SetEnableMe()
		{
			this.SwitchActivation(true);
		}

		private void SwitchActivation(bool _enable)
		{
			if(this.RootObject == null || this.RootObject.activeSelf == _enable)
			{
				return;
			}
			this.RootObject.SetActive(_enable);
		}

		public void SetUnSelect()
		{
			this.SwitchSelectObjActivation(false);
		}

		public void SetSelect()
		{
			this.SwitchSelectObjActivation(true);
		}

		private void SwitchSelectObjActivation(bool _enable)
		{
			if(this.SelectedIconObj == null || this.SelectedIconObj.activeSelf == _enable)
			{
				return;
			}
			this.SelectedIconObj.SetActive(_enable);
		}
	}

	/// <summary>
	/// Pairs slot i with texture i. Slots with a texture get it and are shown and activated, slots
	/// past the array's end are deactivated, and surplus textures are ignored. For example, 4 slots
	/// and 2 textures leave slots 0 and 1 active and slots 2 and 3 inactive. A null array entry
	/// still shows and activates its slot; only the texture call returns false.
	/// </summary>
	public void SetTextureAndActivation(Texture2D[] _textures)
	{
		if(this.EventSeriesLogoObjList == null || this.EventSeriesLogoObjList.Count < 1 || _textures == null)
		{
			return;
		}

		int texNum = _textures.Length;
		if(texNum < 1)
		{
			return;
		}

		int count =  this.EventSeriesLogoObjList.Count;
		for(int i = 0; i < count; i++)
		{
			if(texNum <= i)
			{
				this.EventSeriesLogoObjList[i].SetDisableMe();
				continue;
			}
			this.EventSeriesLogoObjList[i].SetTexture(_textures[i]);
			this.EventSeriesLogoObjList[i].SetVisibleLogo();
			this.EventSeriesLogoObjList[i].SetEnableMe();
		}
		// Layout must follow activation because it counts the active roots to choose an
		// arrangement.
		this.LayoutLogoButtons();
	}

	/// <summary>
	/// Layouts indexed by logo count minus one, for one to six logos: up to three logos sit on one
	/// row at y -30, and four or more use two rows at y 0 and -60, spaced 150 apart in x.
	/// </summary>
	private readonly Vector3[][] POSITION_JAG_ARRAY = {
		new Vector3[]{
			new Vector3(0.0f,-30.0f,0.0f),
		},
		new Vector3[]{
			new Vector3(-75.0f,-30.0f,0.0f),
			new Vector3(75.0f,-30.0f,0.0f),
		},
		new Vector3[]{
			new Vector3(-150.0f,-30.0f,0.0f),
			new Vector3(0.0f,-30.0f,0.0f),
			new Vector3(150.0f,-30.0f,0.0f),
		},
		new Vector3[]{
			new Vector3(-75.0f,0.0f,0.0f),
			new Vector3(75.0f,0.0f,0.0f),
			new Vector3(-75.0f,-60.0f,0.0f),
			new Vector3(75.0f,-60.0f,0.0f),
		},
		new Vector3[]{
			new Vector3(-150.0f,0.0f,0.0f),
			new Vector3(0.0f,0.0f,0.0f),
			new Vector3(150.0f,0.0f,0.0f),
			new Vector3(-75.0f,-60.0f,0.0f),
			new Vector3(75.0f,-60.0f,0.0f),
		},
		new Vector3[]{
			new Vector3(-150.0f,0.0f,0.0f),
			new Vector3(0.0f,0.0f,0.0f),
			new Vector3(150.0f,0.0f,0.0f),
			new Vector3(-150.0f,-60.0f,0.0f),
			new Vector3(0.0f,-60.0f,0.0f),
			new Vector3(150.0f,-60.0f,0.0f),
		},
	};

	/// <summary>
	/// Counts the active logo roots, then gives the first that many list entries the positions from
	/// the matching table entry; this fits the order SetTextureAndActivation leaves, with active
	/// slots leading. With two active logos, entry 1 places them at x -75 and 75.
	/// </summary>
	private void LayoutLogoButtons()
	{
		int num = 0;
		int count = this.EventSeriesLogoObjList.Count;
		for(int i = 0; i < count; i++)
		{
			if(this.EventSeriesLogoObjList[i].RootObject.activeSelf)
			{
				num++;
			}
		}

		// With no active logo there is no arrangement to pick, and the index num-1 would be -1.
		if(num < 1)
		{
			return;
		}

		for(int i = 0; i < num; i++)
		{
			this.EventSeriesLogoObjList[i].RootObject.transform.localPosition = this.POSITION_JAG_ARRAY[num-1][i];
		}
	}

	/// <summary>
	/// Reparents the shared frame under the chosen logo's root so it follows that logo, then resets
	/// its local position and scale so the logo's placement alone decides where it appears.
	/// </summary>
	public void SetSelectedFramePosition(int _logoId)
	{
		if(this.m_eventSeriesLogoObjList == null || this.m_eventSeriesLogoObjList.Count < 1)
		{
			return;
		}

		if(this.m_eventSeriesLogoObjList[_logoId] == null)
		{
			return;
		}

		GameObject logoRootObj = this.m_eventSeriesLogoObjList[_logoId].RootObject;
		if(logoRootObj == null)
		{
			return;
		}

		if(this.EventMVESelectedFrame != null)
		{
			Transform selectedFrameTrans = this.EventMVESelectedFrame.transform;
			// Setting parent keeps the frame's world transform, which is why the local position
			// and scale are reset right after.
			selectedFrameTrans.parent = logoRootObj.transform;
			selectedFrameTrans.localPosition = Vector3.forward * SELECT_FRAME_POS_Z;
			selectedFrameTrans.localScale = Vector3.one;
		}
	}

	private readonly string ROOT_NAME       = "ROOT";
	private readonly string UI_BUTTON_LEFT  = "UI_LEFT_BUTTON";
	private readonly string UI_BUTTON_RIGHT = "UI_RIGHT_BUTTON";
	private readonly string UI_TOP_INFO = "UI_TOP_INFO"; 
	private readonly string UI_INFO_TEXT_COUNT   = "UI_INFO_TEXT_COUNT";
	private readonly string UI_BUTTON_STATUS  = "UI_INFO_CURRENT_STATUS";
	private readonly string UI_BOT_INFO = "UI_BOT_INFO";
	private readonly string UI_BUTTON_VOTE            = "UI_VOTE_BUTTON";
	private readonly string UI_DISPLAY_BANNER = "UI_DISPLAY_EVENT_BANNER";
	private readonly string UI_SERIES_LOGO_ROOT = "UI_SERIES_LOGO_BASE";
	private readonly string UI_SELECTED_FRAME = "UI_SELECTED_FRAME";

	/// <summary>
	/// Returns false when there are no children, when ParseUIObject fails or when back-button
	/// generation fails. The top-info, bottom-info and logo steps only fill fields and do not
	/// change the result. Among children whose names contain ROOT, the last one becomes the root
	/// object.
	/// </summary>
	public override bool Parse()
	{
		if(this.transform.childCount < 1)
		{
			return false;
		}
		foreach(Transform trans in this.transform)
		{
			if(trans.name.Contains(this.ROOT_NAME))
			{
				this.m_rootObject = trans.gameObject;
			}
		}

		// Must precede the three parse steps below, which read the container objects it records.
		if(!this.ParseUIObject())
		{
			return false;
		}

		if(!this.GenerateBackButton())
		{
			return false;
		}

		this.ParseTopInfo();

		this.ParseBotInfo();
		this.ParseLogoObjects();

		return true;
	}

	/// <summary>
	/// Scans only the root's direct children. The else-if order decides which field a name
	/// containing several keys fills, and a later match of the same key overwrites an earlier one.
	/// </summary>
	private bool ParseUIObject()
	{
		if(this.RootObject == null)
		{
			return false;
		}

		foreach(Transform trans in this.RootObject.transform)
		{
			if(trans.name.Contains(this.UI_TOP_BANNER_ROOT))
			{
				this.ParseTitleBanner(trans);
			}
			else if(trans.name.Contains(this.UI_TOP_INFO))
			{
				this.m_topInfoObjRoot = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_BOT_INFO)) 
			{
				this.m_botInfoObjRoot = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_BUTTON_LEFT))
			{
				this.m_leftButtonObject = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_BUTTON_RIGHT))
			{
				this.m_rightButtonObject = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_DISPLAY_BANNER))
			{
				this.m_eventBannerCamRoot = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_SERIES_LOGO_ROOT))
			{
				this.m_eventSeriesLogoRootObj = trans.gameObject;
			}
			else if(trans.name.Contains(this.UI_SELECTED_FRAME))
			{
				this.m_eventMVESelectedFrame = trans.gameObject;
			}
		}
		return true;
	}

	private void ParseTopInfo()
	{
		if(this.TopInfoObjRoot == null)
		{
			return;
		}

		foreach(Transform trans in this.TopInfoObjRoot.transform)
		{
			if(trans.name.Contains(this.UI_INFO_TEXT_COUNT))
			{
				this.m_ticketCounter = AbstractAwardWindow.GenerateExSpriteFontObj(trans.gameObject);
			}
			else if(trans.name.Contains(this.UI_BUTTON_STATUS))
			{
				this.m_currentStatusButtonObject = trans.gameObject;
			}
		}
	}

	private void ParseBotInfo()
	{
		if(this.BotInfoObjRoot == null)
		{
			return;
		}

		foreach(Transform trans in this.BotInfoObjRoot.transform)
		{
			if(trans.name.Contains(this.UI_BUTTON_VOTE))
			{
				this.m_voteButtonObject = trans.gameObject;
			}	
		}

	}

	/// <summary>
	/// An existing list is cleared rather than replaced, so a caller holding the list sees the new
	/// slots. Every direct child of the logo base becomes a slot regardless of its name, in
	/// transform order, which is the index order the texture and frame methods use.
	/// </summary>
	private bool ParseLogoObjects()
	{
		if(this.m_eventSeriesLogoRootObj == null)
		{
			return false;
		}
		if(this.EventSeriesLogoObjList == null)
		{
			this.m_eventSeriesLogoObjList = new List<Logo>();
		}
		else
		{
			this.EventSeriesLogoObjList.Clear();
		}

		foreach(Transform trans in this.m_eventSeriesLogoRootObj.transform)
		{
			this.EventSeriesLogoObjList.Add(new Logo(trans.gameObject));
		}

		return true;
	}
}
