/*
 * Finds and caches the vote top-menu window's UI objects by searching child names in a prefab
 * hierarchy. Parse locates a child whose name contains ROOT, then runs one of two button parsers
 * depending on whether the current world contest is the 2018 award. It then builds the back button
 * and fills the header (ticket count, deadline) and footer (result, rule, notice) references from
 * the info containers. All lookups match names by substring, and a later match overwrites an
 * earlier one. The read-only properties return null until Parse has found the matching child, and
 * objects that belong only to the other contest mode stay null.
 */
using UnityEngine;

/// <summary>
/// 	投票TOPメニューウインドウの管理クラス.
/// </summary>
public class AwardTopMenuWindow : AbstractAwardWindow
{
	/// <summary>
	/// Matched with Contains, so any direct child whose name includes this text counts as the root.
	/// </summary>
	private readonly string ROOT_NAME			= "ROOT";

	/// <summary>
	/// Button name fragments searched for by ParseUIObject in the non-2018 layout; each child is
	/// tested against them in the order of its else-if chain.
	/// </summary>
	private readonly string UI_BUTTON_MVE		= "UI_MVE_BUTTON";
	private readonly string UI_BUTTON_FEMALE	= "UI_FEMALE_BUTTON";
	private readonly string UI_BUTTON_MALE		= "UI_MALE_BUTTON";
	private readonly string UI_BUTTON_VOICE		= "UI_VOICE_BUTTON";
	private readonly string UI_BUTTON_BGM		= "UI_BGM_BUTTON";
	private readonly string UI_BUTTON_ART		= "UI_ART_BUTTON";

	/// <summary>
	/// Top-info container and the two text children ParseTopInfo looks for inside it.
	/// </summary>
	private readonly string UI_TOP_INFO			= "UI_TOP_INFO";
	private readonly string UI_INFO_TEXT_COUNT	= "UI_INFO_TEXT_COUNT";
	private readonly string UI_INFO_TEXT_PERIOD	= "UI_INFO_TEXT_PERIOD";

	/// <summary>
	/// Bottom-info container and its children. The result and rule button names are searched both
	/// directly under the root and inside this container.
	/// </summary>
	private readonly string UI_BOT_INFO			= "UI_BOT_INFO";
	private readonly string UI_BUTTON_RESULT	= "UI_INTERMIDIATE_BUTTON";
	private readonly string UI_BUTTON_RULE		= "UI_RULE_BUTTON";
	private readonly string UI_INFO_TEXT_FOOTER	= "UI_INFO_TEXT_FOOTER";
	private readonly string UI_INFO_BASE_FOOTER	= "UI_INFO_BASE_FOOTER";
	private readonly string UI_INFO_PARTS_FOOTER	= "UI_INFO_PARTS_FOOTER";

	// Award2018.
	private readonly string UI_BUTTON_FEMALE_1314	= "UI_FEMALE_1314_BUTTON";
	/// <summary>
	/// Button name fragments for the 2018 layout, used only by ParseUIObjectAward2018.
	/// </summary>
	private readonly string UI_BUTTON_MALE_1314	= "UI_MALE_1314_BUTTON";
	private readonly string UI_BUTTON_FEMALE_1516	= "UI_FEMALE_1516_BUTTON";
	private readonly string UI_BUTTON_MALE_1516 = "UI_MALE_1516_BUTTON";
	private readonly string UI_BUTTON_FEMALE_1718 = "UI_FEMALE_1718_BUTTON";
	private readonly string UI_BUTTON_MALE_1718 = "UI_MALE_1718_BUTTON";
	private readonly string UI_BUTTON_MVES = "UI_MVES_BUTTON";

	//------------------------------
	// TopMenuWindow
	//------------------------------

	/// <summary>
	/// 	TopMenuWindow（TOP共通情報info）ゲームオブジェクト
	/// </summary>		
	private GameObject	m_topInfoObjRoot = null;
	/// <summary>
	/// 	残りチケットゲームオブジェクト
	/// </summary>		
	private exSpriteFont m_ticketCounter = null;
	/// <summary>
	/// Set only in the 2018 mode, as a SysFontText. In the other mode m_ticketCounter is set
	/// instead, so exactly one of the two can be non-null after parsing.
	/// </summary>
	private SysFontText m_ticketCounterText = null;

	/// <summary>
	/// 	[読み取り専用]TopMenuWindow（TOP共通情報info）ゲームオブジェクト
	/// </summary>
	public GameObject TopInfoObjRoot
	{
		get{ return m_topInfoObjRoot; }
	}
	/// <summary>
	/// Null in 2018 mode or when no count child was found; callers should check both counter
	/// properties.
	/// </summary>
	public exSpriteFont TicketCounter
	{
		get{ return m_ticketCounter; }
	}
	public SysFontText TicketCounterText
	{
		get { return m_ticketCounterText; }
	}



	/// <summary>
	/// 	TopMenuWindow（受付終了期限root）ゲームオブジェクト
	/// </summary>
	SysFontText m_untilTimeText	= null;

	/// <summary>
	/// 	[読み取り専用]受付終了期限ルート
	/// </summary>
	public SysFontText UntilTimeText
	{
		get{ return m_untilTimeText; }
	}



	/// <summary>
	/// 	TopMenuWindow（個別機能系info）ゲームオブジェクト
	/// </summary>		
	private GameObject	m_botInfoObjRoot = null;

	/// <summary>
	/// 	[読み取り専用]TopMenuWindow（個別機能系info）ゲームオブジェクト
	/// </summary>
	public GameObject BotInfoObjRoot
	{
	   	get{ return m_botInfoObjRoot; }
	}



	/// <summary>
	/// 	集計表オブジェクト.
	/// </summary>
	private GameObject m_intermidiateResultButtonObject = null;

	/// <summary>
	///  [読み取り専用]集計表オブジェクト.
	/// </summary>
	public GameObject IntermidiateResultButtonObject
	{
		get{ return m_intermidiateResultButtonObject; }
	}



	/// <summary>
	/// 	ルールおはなしオブジェクト.
	/// </summary>
	private GameObject m_ruleButtonObject = null;

	/// <summary>
	///  [読み取り専用]ルールおはなしオブジェクト.
	/// </summary>
	public GameObject RuleButtonObject
	{
		get{ return m_ruleButtonObject; }
	}



	/// <summary>
	/// 	脚注UIオブジェクト.
	/// </summary>
	SysFontText m_noticeText	= null;

	/// <summary>
	///  [読み取り専用]脚注UIオブジェクト.
	/// </summary>
	public SysFontText NoticeText
	{
		get{ return m_noticeText; }
	}



	/// <summary>
	/// 	脚注背景画像オブジェクト.
	/// </summary>
	GameObject m_noticeBG	= null;

	/// <summary>
	///  [読み取り専用]脚注背景画像オブジェクト.
	/// </summary>
	public GameObject NoticeBG
	{
		get{ return m_noticeBG; }
	}



	/// <summary>
	/// 	脚注装飾オブジェクト.
	/// </summary>
	GameObject m_footerParts	= null;

	/// <summary>
	///  [読み取り専用]脚注装飾オブジェクト.
	/// </summary>
	public GameObject FooterParts
	{
		get{ return m_footerParts; }
	}	



	/// <summary>
	/// 	MVEボタン.
	/// </summary>
	private GameObject m_mveButtonObject = null;
	/// <summary>
	/// 	ミューズボタン.
	/// </summary>
	private GameObject m_femaleButtonObject = null;
	/// <summary>
	/// 	Uボタン.
	/// </summary>
	private GameObject m_maleButtonObject = null;
	/// <summary>
	/// 	音声ボタンボタン.
	/// </summary>
	private GameObject m_charaVoiceButtonObject = null;
	/// <summary>
	/// 	BGMボタン.
	/// </summary>
	private GameObject m_bgmButtonObject = null;
	/// <summary>
	/// 	画像ボタン.
	/// </summary>
	private GameObject m_artButtonObject = null;


	/// <summary>
	///  [読み取り専用]MVEボタンオブジェクト.
	/// </summary>
	public GameObject MVEButtonObject
	{
		get{ return m_mveButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]ミューズボタンオブジェクト.
	/// </summary>
	public GameObject FemaleButtonObject
	{
		get{ return m_femaleButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]Uボタンオブジェクト.
	/// </summary>
	public GameObject MaleButtonObject
	{
		get{ return m_maleButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]音声ボタンオブジェクト.
	/// </summary>
	public GameObject CharaVoiceButtonObject
	{
		get{ return m_charaVoiceButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]BGMボタンオブジェクト.
	/// </summary>
	public GameObject BGMButtonObject
	{
		get{ return m_bgmButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]画像ボタンオブジェクト.
	/// </summary>
	public GameObject ArtButtonObject
	{
		get{ return m_artButtonObject; }
	}


	// Award2018
	/// <summary>
	///ミューズMVESボタン.
	/// </summary>
	private GameObject m_mvesButtonObject = null;



	/// <summary>
	/// 	前方投票ボタン
	/// </summary>
	private GameObject m_female1314ButtonObject = null;
	/// <summary>
	/// 	後方投票ボタン
	/// </summary>
	private GameObject m_male1314ButtonObject = null;
	/// <summary>
	/// 	前方投票ボタン
	/// </summary>
	private GameObject m_female1516ButtonObject = null;
	/// <summary>
	/// 	後方投票ボタン
	/// </summary>
	private GameObject m_male1516ButtonObject = null;
	/// <summary>
	/// 	前方投票ボタン
	/// </summary>
	private GameObject m_female1718ButtonObject = null;
	/// <summary>
	/// 	後方投票ボタン
	/// </summary>
	private GameObject m_male1718ButtonObject = null;

	/// <summary>
	///  [読み取り専用]MVESボタンオブジェクト.
	/// </summary>
	public GameObject MVESButtonObject
	{
		get{ return m_mvesButtonObject; }
	}


	/// <summary>
	///  [読み取り専用]ミューズボタンオブジェクト.
	/// </summary>
	public GameObject Female1314ButtonObject
	{
		get{ return m_female1314ButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]Uボタンオブジェクト.
	/// </summary>
	public GameObject Male1314ButtonObject
	{
		get{ return m_male1314ButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]ミューズボタンオブジェクト.
	/// </summary>
	public GameObject Female1516ButtonObject
	{
		get{ return m_female1516ButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]Uボタンオブジェクト.
	/// </summary>
	public GameObject Male1516ButtonObject
	{
		get{ return m_male1516ButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]ミューズボタンオブジェクト.
	/// </summary>
	public GameObject Female1718ButtonObject
	{
		get{ return m_female1718ButtonObject; }
	}
	/// <summary>
	///  [読み取り専用]Uボタンオブジェクト.
	/// </summary>
	public GameObject Male1718ButtonObject
	{
		get{ return m_male1718ButtonObject; }
	}


	/// <summary>
	/// Caches the window's UI references and returns false if the hierarchy is empty, the root or a
	/// parser fails, or the back button cannot be built. The two info parsers return nothing, so
	/// gaps in the info areas do not fail Parse.
	/// </summary>
	public override bool Parse()
	{
		// With no children there is nothing to search, so parsing stops before the root is needed.
		if( transform.childCount < 1 )
		{
			return false;
		}
			
		// Every matching child is visited, so if several names contain ROOT the last one in
		// sibling order becomes the root.
		foreach( Transform pt in transform )
		{
			if( pt.name.Contains( ROOT_NAME ) )
			{
				m_rootObject = pt.gameObject;
			}
		}

		// The contest id decides the button layout. The same check is repeated in ParseTopInfo to
		// pick the ticket-counter component, so both must stay consistent.
		int contestId = EL_Singleton<GameManager>.GetInstance().WorldContestId;
		if(Consts.IsAward2018(contestId)){
			if( ! ParseUIObjectAward2018() )
			{
				return false;
			}
		} else {
			if( ! ParseUIObject() )
			{
				return false;
			}
		}

		// The back button is built after the root and buttons are known, and before the info areas
		// are parsed.
		if( ! GenerateBackButton() )
		{
			return false;
		}

		// Must run after a button parser, because these read the TopInfoObjRoot and BotInfoObjRoot
		// references that the button parser set.
		ParseTopInfo();
		ParseBotInfo();

		return true;
	}

	/// <summary>
	/// 	パースUIオブジェクト.
	/// </summary>
	private bool ParseUIObject()
	{
		// Fails when Parse found no child whose name contains ROOT.
		if (m_rootObject == null) 
		{
			return false;
		}
		// Only direct children of the root are searched. Each child sets at most one field, the
		// first whose fragment its name contains.
		foreach (Transform childTransform in m_rootObject.transform) 
		{
			if (childTransform.name.Contains (UI_BUTTON_MVE)) 
			{
				this.m_mveButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_FEMALE)) 
			{
				this.m_femaleButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_MALE)) 
			{
				this.m_maleButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_VOICE)) 
			{
				this.m_charaVoiceButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_BGM)) 
			{
				this.m_bgmButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_ART)) 
			{
				this.m_artButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_TOP_INFO)) 
			{
				this.m_topInfoObjRoot = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BOT_INFO)) 
			{
				this.m_botInfoObjRoot = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_RESULT)) 
			{
				this.m_intermidiateResultButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_RULE)) 
			{
				this.m_ruleButtonObject = childTransform.gameObject;
			}
		}
		return true;
	}

	/// <summary>
	/// Same search as ParseUIObject but for the 2018 button set. The info containers, result button
	/// and rule button are handled identically, so Parse always gets the containers from whichever
	/// parser ran.
	/// </summary>
	private bool ParseUIObjectAward2018()
	{
		if (m_rootObject == null) 
		{
			return false;
		}
		foreach (Transform childTransform in m_rootObject.transform) 
		{
			// The MVES fragment does not appear inside the plain MVE fragment and the reverse
			// holds too, so checking it first does not hide the other button names.
			if (childTransform.name.Contains (UI_BUTTON_MVES)) 
			{
				this.m_mvesButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_FEMALE_1314)) 
			{
				this.m_female1314ButtonObject = childTransform.gameObject;
			} 
			else if(childTransform.name.Contains(UI_BUTTON_MALE_1314))
			{
				this.m_male1314ButtonObject = childTransform.gameObject;
			} 
			else if(childTransform.name.Contains(UI_BUTTON_FEMALE_1516))
			{
				this.m_female1516ButtonObject = childTransform.gameObject;
			} 
			else if(childTransform.name.Contains(UI_BUTTON_MALE_1516))
			{
				this.m_male1516ButtonObject = childTransform.gameObject;
			} 
			else if(childTransform.name.Contains(UI_BUTTON_FEMALE_1718))
			{
				this.m_female1718ButtonObject = childTransform.gameObject;
			} 
			else if(childTransform.name.Contains(UI_BUTTON_MALE_1718))
			{
				this.m_male1718ButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_TOP_INFO)) 
			{
				this.m_topInfoObjRoot = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BOT_INFO)) 
			{
				this.m_botInfoObjRoot = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_RESULT)) 
			{
				this.m_intermidiateResultButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_RULE)) 
			{
				this.m_ruleButtonObject = childTransform.gameObject;
			}
		}
		return true;
	}

	/// <summary>
	/// Does nothing if no top-info container was found. Otherwise it searches only that container's
	/// direct children.
	/// </summary>
	void ParseTopInfo()
	{
		if (TopInfoObjRoot == null)
			return;

		foreach (Transform childTransform in TopInfoObjRoot.transform)
		{
			if (childTransform.name.Contains (UI_INFO_TEXT_COUNT)) 
			{
				// Re-reads the contest id for each count child instead of using the value Parse
				// read.
				int contestId = EL_Singleton<GameManager>.GetInstance().WorldContestId;
				if (Consts.IsAward2018(contestId)) {
					// GetComponent gives null if the child lacks a SysFontText, leaving
					// TicketCounterText null without an error.
					m_ticketCounterText = childTransform.gameObject.GetComponent<SysFontText> ();
				} else {
					// 機械文字数字パース
					m_ticketCounter = GenerateExSpriteFontObj( childTransform.gameObject );
				}
			} else if (childTransform.name.Contains (UI_INFO_TEXT_PERIOD)) 
			{
				// The deadline text uses SysFontText in both contest modes.
				m_untilTimeText =  childTransform.gameObject.GetComponent<SysFontText>();
			}

		}
	}

	/// <summary>
	/// Runs after the button parser, so a result or rule button found here replaces one already
	/// found directly under the root. The footer text, background and decoration are searched only
	/// here.
	/// </summary>
	void ParseBotInfo()
	{
		if (BotInfoObjRoot == null)
			return;

		foreach (Transform childTransform in BotInfoObjRoot.transform)
		{
			// Same fragments as in the button parsers. Overwriting the earlier match makes the
			// bottom-info copy win when both exist.
			if (childTransform.name.Contains (UI_BUTTON_RESULT)) 
			{
				this.m_intermidiateResultButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_BUTTON_RULE)) 
			{
				this.m_ruleButtonObject = childTransform.gameObject;
			} 
			else if (childTransform.name.Contains (UI_INFO_TEXT_FOOTER)) 
			{
				// Null if the footer child has no SysFontText. The background and decoration
				// references keep the whole GameObject instead.
				m_noticeText = childTransform.gameObject.GetComponent<SysFontText>();
			}
			else if (childTransform.name.Contains (UI_INFO_BASE_FOOTER)) 
			{
				m_noticeBG = childTransform.gameObject;
			}
			else if (childTransform.name.Contains (UI_INFO_PARTS_FOOTER)) 
			{
				m_footerParts = childTransform.gameObject;
			}


		}
	}

}
