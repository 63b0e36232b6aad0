/*
 * Extends the festival window parse with the parts of a detail view: thumbnail image, group header
 * image, card grid, comment text, vote button, paging arrows, top banner, blank card object and a
 * vote controller holding a counter and a slider. ParseUIObject runs the base parse, scans the
 * root's direct children, looks inside the vote controller found there, and then inside its
 * counter and slider children. Inside a found thumbnail base or bottom-info child, a missing
 * image, comment root, comment text, vote button or vote controller makes the whole parse fail.
 * Other missing parts only leave their properties unset.
 */
using System;
using UnityEngine;

public class EvolFestivalDetailWindow : EvolFestivalWindowBase
{
	/// <summary>
	/// Keys used with Contains match any child name holding them, while keys passed to
	/// Transform.Find must equal the child's name exactly. Short keys such as TEXT, LEFT and RIGHT
	/// are only looked up under a parent that was found first.
	/// </summary>
	private static readonly string NAME_THUMBNAIL_BASE = "UI_DISPLAY_ART_BASE";
	private static readonly string NAME_GROUP_IMG = "UI_GROUP_IMG";
	private static readonly string NAME_CARD_ROOT = "UI_CARD_ROOT";
	private static readonly string NAME_BOT_INFO = "UI_BOT_INFO";
	private static readonly string NAME_COMMENT_ROOT = "UI_COMMENT_ROOT";
	private static readonly string NAME_COMMENT_TEXT = "TEXT";
	private static readonly string NAME_VOTE_OBJ = "UI_VOTE_BUTTON";
	private static readonly string NAME_VOTE_CONTROLLER = "UI_VOTE_CONTROLLER";
	private static readonly string NAME_VOTE_COUNTER = "COUNTER";
	private static readonly string NAME_VOTE_SLIDER = "SLIDER";
	private static readonly string NAME_VOTE_COUNTER_ANCHOR = "COUNTER_ANCHOR";
	private static readonly string NAME_VOTE_SLIDER_ANCHOR = "SLIDE_ANCHOR";
	private static readonly string NAME_VOTE_SLIDER_ANCHOR_L = "LEFT";
	private static readonly string NAME_VOTE_SLIDER_ANCHOR_R = "RIGHT";
	private static readonly string NAME_VOTE_SLIDER_BUTTON_MINUS = "UI_BUTTON_MINUS";
	private static readonly string NAME_VOTE_SLIDER_BUTTON_PLUS = "UI_BUTTON_PLUS";
	private static readonly string NAME_VOTE_SLIDER_BUTTON_ICON = "UI_BUTTON_SLIDER";
	private static readonly string NAME_VOTE_SLIDER_BUTTON_GAUGE = "UI_BUTTON_GAUGE";
	private static readonly string NAME_VOTE_SLIDER_BUTTON_BG_SLIDER = "UI_BUTTON_BG_SLIDER";
	private static readonly string NAME_PAGING_ROOT = "UI_PAGING_ROOT";
	private static readonly string NAME_PAGING_RIGHT = "RIGHT";
	private static readonly string NAME_PAGING_LEFT = "LEFT";
	private static readonly string NAME_THUMBNAIL_IMG = "IMAGE";
	private static readonly string NAME_TOP_BANNER = "UI_TOP_BANNER";
	private static readonly string NAME_ICON_BLANK = "UI_CARD_BLANK_OBJ";
	private static readonly string NAME_COUNTER_TEXT = "VOTE_COUNT";

	private GameObject m_thumbnailObj;
	private GameObject m_headerGroupImgObj;
	private GameObject m_commentRootObj;
	private GameObject m_commentObj;
	private GameObject m_voteButtonObj;
	private GameObject m_cardRootObj;
	private GameObject m_pagingLeftObj;
	private GameObject m_pagingRightObj;
	private GameObject m_topBannerRootObj;
	private GameObject m_iconBlankObj;

	private GameObject m_voteControllerObj;
	private GameObject m_voteCounterRootObj;
	private GameObject m_voteSliderObj;
	private GameObject m_voteCounterAnchor;
	private exSpriteFont m_ticketDisplayText;
	/// <summary>
	/// Stay at Vector3.zero when the slider has no LEFT or RIGHT anchor child.
	/// </summary>
	private Vector3 m_anchorPositionLeft = Vector3.zero;
	private Vector3 m_anchorPositionRight = Vector3.zero;

	private GameObject m_sliderMinusButtonObj;
	private GameObject m_sliderPlusButtonObj;
	private GameObject m_sliderIconButtonObj;
	private GameObject m_sliderBackButtonObj;
	private GameObject m_sliderGaugeObj;

	private GameObject m_voteCounterTextObj;

	public GameObject ThumbnailObj { get { return this.m_thumbnailObj; } }
	public GameObject HeaderGroupImgObj { get { return this.m_headerGroupImgObj; } }
	public GameObject CommentRootObj { get { return this.m_commentRootObj; } }
	public GameObject CommentObj { get { return this.m_commentObj; } }
	public GameObject VoteButtonObj { get { return this.m_voteButtonObj; } }
	public GameObject IconRootObj { get { return this.m_cardRootObj; } }
	public GameObject PagingLeftObj { get { return this.m_pagingLeftObj; } }
	public GameObject PagingRightObj { get { return this.m_pagingRightObj; } }
	public GameObject TopBannerRootObj { get { return this.m_topBannerRootObj; } }
	public GameObject IconBlankObj { get { return this.m_iconBlankObj; } }
	public GameObject VoteControllerObj { get { return this.m_voteControllerObj; } }
	public GameObject VoteCounterRootObj { get { return this.m_voteCounterRootObj; } }
	public GameObject VoteSliderObj { get { return this.m_voteSliderObj; } }
	public GameObject VoteCounterAnchor { get { return this.m_voteCounterAnchor; } }
	public exSpriteFont TicketDisplayText { get { return this.m_ticketDisplayText; } }
	public Vector3 AnchorPositionLeft { get { return this.m_anchorPositionLeft; } }
	public Vector3 AnchorPositionRight { get { return this.m_anchorPositionRight; } }
	public GameObject SliderMinusButtonObject { get { return this.m_sliderMinusButtonObj; } }
	public GameObject SliderPlusButtonObject { get { return this.m_sliderPlusButtonObj; } }
	public GameObject SliderIconButtonObj { get { return this.m_sliderIconButtonObj; } }
	public GameObject SliderBackButtonObj { get { return this.m_sliderBackButtonObj; } }
	public GameObject SliderGaugeObj { get { return this.m_sliderGaugeObj; } }

	public GameObject VoteCounterTextObj { get{ return this.m_voteCounterTextObj; } }

	protected override bool ParseUIObject()
	{
		// The base parse must succeed before the detail parts are looked up under m_rootObject.
		if(!base.ParseUIObject())
		{
			return false;
		}
		if (this.m_rootObject == null)
		{
			return false;
		}
		foreach(Transform trans in this.m_rootObject.transform)
		{
			if(trans.name.Contains(EvolFestivalDetailWindow.NAME_THUMBNAIL_BASE))
			{
				// Find needs a child named exactly IMAGE; without it the whole parse returns
				// false.
				Transform imgT = trans.Find(EvolFestivalDetailWindow.NAME_THUMBNAIL_IMG);
				if(imgT == null)
				{
					return false;
				}
				this.m_thumbnailObj = imgT.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_GROUP_IMG))
			{
				this.m_headerGroupImgObj = trans.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_CARD_ROOT))
			{
				this.m_cardRootObj = trans.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_BOT_INFO))
			{
				// The comment root, its TEXT child, the vote button and the vote controller are
				// all required here. The first one missing returns false, and fields set before it
				// stay set.
				Transform commentRoot = trans.Find(EvolFestivalDetailWindow.NAME_COMMENT_ROOT);
				if(commentRoot == null)
				{
					return false;
				}
				this.m_commentRootObj = commentRoot.gameObject;
				Transform commentObj = commentRoot.Find(EvolFestivalDetailWindow.NAME_COMMENT_TEXT);
				if(commentObj == null)
				{
					return false;
				}
				this.m_commentObj = commentObj.gameObject;
				Transform voteObj = trans.Find(EvolFestivalDetailWindow.NAME_VOTE_OBJ);
				if(voteObj == null)
				{
					return false;
				}
				this.m_voteButtonObj = voteObj.gameObject;

				Transform voteController = trans.Find(EvolFestivalDetailWindow.NAME_VOTE_CONTROLLER); 
				if(voteController == null)
				{
					return false;
				}
				this.m_voteControllerObj = voteController.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_PAGING_ROOT))
			{
				Transform leftPagingObj = trans.Find(EvolFestivalDetailWindow.NAME_PAGING_LEFT);
				Transform rightPagingObj = trans.Find(EvolFestivalDetailWindow.NAME_PAGING_RIGHT);
				// The paging arrows are optional but recorded as a pair: if either is missing,
				// neither field is set.
				if(leftPagingObj != null && rightPagingObj != null)
				{
					this.m_pagingLeftObj = leftPagingObj.gameObject;
					this.m_pagingRightObj = rightPagingObj.gameObject;
				}
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_TOP_BANNER))
			{
				this.m_topBannerRootObj = trans.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_ICON_BLANK))
			{
				this.m_iconBlankObj = trans.gameObject;
			}
		}

		// The vote controller is recorded in the bottom-info branch above, so this scan has to
		// follow the root scan. COUNTER is checked before SLIDER, and a VOTE_COUNT name does not
		// contain COUNTER, so it reaches the last branch.
		foreach(Transform trans in this.VoteControllerObj.transform)
		{
			if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_COUNTER))
			{
				this.m_voteCounterRootObj = trans.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER))
			{
				this.m_voteSliderObj = trans.gameObject;
			}
			else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_COUNTER_TEXT))
			{
				this.m_voteCounterTextObj = trans.gameObject;
			}
		}


		// The counter and slider are optional; each block runs only when its child was found.
		if(this.VoteCounterRootObj != null)
		{
			foreach(Transform trans in this.VoteCounterRootObj.transform)
			{
				if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_COUNTER_ANCHOR))
				{
					this.m_voteCounterAnchor = trans.gameObject;
					// The ticket text is built on the anchor object itself, and its GameObject
					// goes to Utils.SetLayerChildren with the QuizUI layer name.
					this.m_ticketDisplayText = AbstractAwardWindow.GenerateExSpriteFontObj(this.VoteCounterAnchor);
					Utils.SetLayerChildren(this.TicketDisplayText.gameObject, "QuizUI");
				}
			}
		}

		if(this.VoteSliderObj != null)
		{
			foreach(Transform trans in this.VoteSliderObj.transform)
			{
				// This is a separate if, not part of the chain below, so a child matching
				// SLIDE_ANCHOR is also tested against the button keys. Only the anchor's own
				// children whose names contain LEFT or RIGHT supply the stored positions, which
				// are local to that anchor.
				if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_ANCHOR))
				{
					foreach(Transform a in trans.transform)
					{
						if(a.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_ANCHOR_L))
						{
							this.m_anchorPositionLeft = a.localPosition;
						}
						else if(a.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_ANCHOR_R))
						{
							this.m_anchorPositionRight = a.localPosition;
						}
					}
				}
				if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_BUTTON_MINUS))
				{
					this.m_sliderMinusButtonObj = trans.gameObject;
				}
				else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_BUTTON_PLUS))
				{
					this.m_sliderPlusButtonObj = trans.gameObject;
				}
				else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_BUTTON_ICON))
				{
					this.m_sliderIconButtonObj = trans.gameObject;
				}
				else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_BUTTON_BG_SLIDER))
				{
					this.m_sliderBackButtonObj = trans.gameObject;
				}
				else if(trans.name.Contains(EvolFestivalDetailWindow.NAME_VOTE_SLIDER_BUTTON_GAUGE))
				{
					this.m_sliderGaugeObj = trans.gameObject;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Calls Reposition on the card root's UIGrid so its children are arranged again. Does nothing
	/// when the card root or its grid component is absent.
	/// </summary>
	public void RefreshIconGrid()
	{
		if(this.IconRootObj != null)
		{
			UIGrid grid = this.IconRootObj.GetComponent<UIGrid>();
			if(grid != null)
			{
				grid.Reposition();
			}
		}
	}
}
