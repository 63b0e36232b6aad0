/*
 * Finds an outline display and its text under the root after the base vote window parse, then
 * shows one series' outline text. The text can be scrolled vertically within a given screen
 * height, and a scroll bar can be shown with it. AdjustDefaultTextPosition sets the starting
 * position and whether the bar is visible. UpdateOutlinePosition then moves the text by drag
 * deltas and keeps the knob in step.
 */
using UnityEngine;

public class MVEVoteWindow : EventVoteWindowBase
{
	#region ▽ Const
	
	private static readonly string PREFAB_SCOLL_BAR = "Prefabs/System/Dialog/ScrollBar";
	
	//テキストのｚ座標
	private const float OUTLINE_TEXT_POS_Z = 100f;

	#endregion ▲ Const

	#region ▽ Declaration

	protected GameObject m_eventMVEOutline;
	public GameObject EventMVEOutline{ get { return m_eventMVEOutline; } }
	protected SysFontText m_eventMVEOutlineText;
	public SysFontText EventMVEOutlineText{ get { return m_eventMVEOutlineText; } }
	protected ScrollBarCtrl m_scrollBarCtrl;
	protected ScrollBarCtrl ScrollBarCtrl { get { return m_scrollBarCtrl; } }

	// MV限定投票に使うUI
	private readonly string UI_DISPLAY_OUTLINE = "UI_DISPLAY_OUTLINE";
	private readonly string UI_DISPLAY_OUTLINE_TEXT = "TEXT";

	#endregion ▲ Declaration

	#region ▽ Function
	public override bool Parse()
	{
		bool baseRet = base.Parse();
		if (false == baseRet)
			return false;

		foreach (Transform child in this.RootObject.transform)
		{
			if (child.name.Contains(this.UI_DISPLAY_OUTLINE))
			{
				// UI_DISPLAY_OUTLINE
				this.m_eventMVEOutline = child.gameObject;

				// UI_DISPLAY_OUTLINE以下のTEXT
				GameObject textEnvelope = GameObjectExtension.FindChildWithAll(this.m_eventMVEOutline, this.UI_DISPLAY_OUTLINE_TEXT, false);
				if (textEnvelope != null)
				{
					this.m_eventMVEOutlineText = textEnvelope.GetComponent<SysFontText>();
				}
			}
		}
		return true;
	}

	public void GenerateScrollBar(Transform _parent)
	{
		if (_parent == null)
			return;

		GameObject scrollbarPerfab = (GameObject)Instantiate(Resources.Load(PREFAB_SCOLL_BAR));
		if (scrollbarPerfab != null)
		{
			Transform trans = scrollbarPerfab.transform;
			trans.parent = _parent;

			// センタリングさせるように座標調整.
			trans.localPosition = new Vector3(EventMVEOutlineText.MaxWidthPixels / 2.0f, 0.0f, -1.0f);
			trans.localScale = Vector3.one;

			m_scrollBarCtrl = scrollbarPerfab.GetComponent<ScrollBarCtrl>();
			this.ScrollBarCtrl.InitializeSettings(0.0f, false);
		}
	}

	public void DisplayEventOutlineText(AwardVoteEventData.EventData _dat, int _index)
	{
		// Returns without changing the text when the data or series list is null or the index is
		// not below the count.
		if (_dat == null ||
			_dat.SeriesInfo == null ||
			_dat.SeriesInfo.Count <= _index)
			return;

		string outlineText = _dat.SeriesInfo[_index].OutlineText;
		if (this.EventMVEOutlineText != null)
		{
			this.EventMVEOutlineText.Text = Utils.ReplaceReturnCodeToLocal(outlineText);
		}
	}

	public void AdjustDefaultTextPosition(Vector2 _screenSize)
	{
		this.EventMVEOutlineText.UpdateText();

		// If the text fits, it is centred and the bar is hidden. Otherwise it starts at the bottom
		// limit. For example, a height of 300 in a screen height of 200 gives y = -50.
		float fontHeight = this.GetTextHeight();
		if (fontHeight <= _screenSize.y)
		{
			this.EventMVEOutlineText.transform.localPosition = new Vector3(0f, 0f, OUTLINE_TEXT_POS_Z);
			if (this.ScrollBarCtrl != null)
				this.ScrollBarCtrl.gameObject.SetActive(false);
		}
		else
		{
			if (this.ScrollBarCtrl != null)
			{
				this.ScrollBarCtrl.gameObject.SetActive(true);
				this.ScrollBarCtrl.InitializeSettings(_screenSize.y, true);
			}
			this.EventMVEOutlineText.transform.localPosition = new Vector3(0f, -(fontHeight - _screenSize.y) / 2.0f, OUTLINE_TEXT_POS_Z);  
		}
	}

	public void UpdateOutlinePosition(Vector2 _screenSize, Vector3 _deltaPos)
	{
		float fontHeight = this.GetTextHeight();

		// アジャスト不要な時
		if (fontHeight <= _screenSize.y)
			return;

		// The text moves within plus or minus half its overflow. For example, a height of 300 in a
		// screen height of 200 allows y from -50 to 50.
		float limitTop = (fontHeight - _screenSize.y) / 2.0f;
		float limitBottom = -(fontHeight - _screenSize.y) / 2.0f;

		this.EventMVEOutlineText.transform.localPosition = new Vector3(
			0f, 
			Mathf.Clamp(this.EventMVEOutlineText.transform.localPosition.y + _deltaPos.y, limitBottom, limitTop), 
			OUTLINE_TEXT_POS_Z);

		// スクロール
		if (this.ScrollBarCtrl != null && fontHeight > 0f)
		{
			// Maps y onto 0 to 1 between the limits. For example, y = -50 gives 0, y = 0 gives
			// 0.5, and y = 50 gives 1.
			float knobPos = (this.EventMVEOutlineText.transform.localPosition.y - limitBottom) / (limitTop - limitBottom);
			this.ScrollBarCtrl.SetKnob(knobPos);
		}
	}

	public float GetTextHeight()
	{
		// Returns 0 when there is no text, so the callers above treat it as fitting.
		if (this.EventMVEOutlineText == null)
			return 0f;

		return this.EventMVEOutlineText.TextHeightPixels;
	}
	#endregion ▲ Function
}
