/*
 * A battle button that shows how many supporter-skill uses remain and opens the supporter-skill
 * flow when pressed. Initialized finds child objects by name and starts with the UI switched off.
 * Outside callers then feed it state through SetDisplaySkillLimit, SetUseSkillState and
 * SetSupporterQuizState. SetActiveUIObjects, ActiveStartingButton and OpenSupporterDialog read
 * that state to decide which objects show and which dialog opens. A limit of -1 switches to an
 * unlimited display built on the hard background instead of the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonStartingHagan4 : ButtonStartingDie {
	protected static readonly string	BUNDLE_EFFECT_OPTION_NAME	= "Effect";
	protected static readonly string	BUNDLE_PRESS_EFFECT_OPTION_NAME	= "Press";
	protected static readonly string	BUNDLE_SKILLCOUNT_NAME		= "SkillLimitCount";
	protected static readonly string	BUNDLE_USEEYEOFF_NAME		= "UseEyeOff";
	protected static readonly string	BUNDLE_USEEYEON_NAME		= "UseEyeOn";
	protected static readonly string	BUNDLE_USECOUNT_NAME		= "UseCount";
	protected static readonly string	TEXTURE_BG_HARD_NAME		= "BGHard";
	protected static readonly string	TEXTURE_BG_ON_NAME			= "BGon";
	protected static readonly string	TEXTURE_BG_OFF_NAME			= "BGoff";
	protected static readonly string	EFFECT_ANM_FLAG_NAME		= "PressTrigger";
	protected static readonly string	BUNDLE_BUTTONOFF_NAME		= "ButtonOff";
	private const float					SUPPORTER_SKILL_DELAY		= 0.0f;
	/// <summary>
	/// The count texture is scaled to about one seventh of its width, so each limit value selects
	/// one horizontal cell through the texture offset.
	/// </summary>
	protected static readonly Vector2	BUNDLE_TILLING				= new Vector2( 0.1428f, 1.0f );
	/// <summary>
	/// Compared against m_useSkillState when choosing the Quiz-state dialog text.
	/// </summary>
	protected static readonly int		USE_SKILL_FLAG				= 1;
	/// <summary>
	/// A skill limit equal to this value means unlimited uses.
	/// </summary>
	protected static readonly int		INFINITY_USE_SKILL_FLAG		= -1;
	protected static readonly int		MAX_SKILLCOUNT				= 5;

	private static readonly Color		SELECT_ENEMIES_VIEW_BG_COLOR	= new Color( 94f / 255f, 78f / 255f, 73f / 255f );

	private static readonly string		ANALYZE_WINDOW_PREFAB_PATH	= "Prefabs/Battle/Hagan4SelectEnemiesViewAnalyze3InfoWindow";


	/// <summary>
	/// Holds the children named UseEyeOff1 through UseEyeOff5 and UseEyeOn1 through UseEyeOn5 at
	/// indices 0 to 4; a slot stays null if its child is absent.
	/// </summary>
	private GameObject[]		m_skillCountEyeOff = new GameObject[MAX_SKILLCOUNT];
	private GameObject[]		m_skillCountEyeOn = new GameObject[MAX_SKILLCOUNT];
	private GameObject			m_skillCountEye;
	private GameObject			m_backGroundOn;
	private GameObject			m_backGroundOff;
	private GameObject			m_backGroundHard;
	private GameObject			m_buttonOff;
	private GameObject			m_effectObj;
	private Animator			m_effectPressAnimator;
	private Renderer			m_skillLimitRenderer;
	private GameObject			m_skillLimitCount;

	private QuizManager.State	m_quizState;
	/// <summary>
	/// Zero lets the button activate; ActiveStartingButton forces the button off for any other
	/// value.
	/// </summary>
	private int					m_useSkillState;
	/// <summary>
	/// -1 means unlimited, 0 means used up, and 1 to 5 are remaining uses; it stays 0 until
	/// SetDisplaySkillLimit is called.
	/// </summary>
	private int					m_skillLimit;

	protected override void Initialized()
	{
		base.Initialized();

		if( m_buttonActiveEffect != null ) m_buttonActiveEffect.SetActive( true );

		Transform tempTransform;
		tempTransform = transform.Find( BUNDLE_EFFECT_OPTION_NAME );
		if( tempTransform != null )
		{
			m_effectObj			= tempTransform.gameObject;
			m_effectPressAnimator	= m_effectObj.GetComponent<Animator>();
		}
		tempTransform = transform.Find( BUNDLE_BUTTONOFF_NAME );
		if( tempTransform != null )
		{
			m_buttonOff = tempTransform.gameObject;
			m_buttonOff.SetActive( false );
		}

		tempTransform = transform.Find( BUNDLE_SKILLCOUNT_NAME );
		if( tempTransform != null )
		{
			m_skillLimitCount	= tempTransform.gameObject;
			m_skillLimitRenderer= m_skillLimitCount.GetComponent<Renderer>();
		}
		// Tiling is set once here so that later offset changes only move between cells.
		if( m_skillLimitRenderer != null ) m_skillLimitRenderer.material.mainTextureScale = BUNDLE_TILLING;

		tempTransform = transform.Find( TEXTURE_BG_ON_NAME );
		if( tempTransform != null ) m_backGroundOn = tempTransform.gameObject;

		tempTransform = transform.Find( TEXTURE_BG_OFF_NAME );
		if( tempTransform != null ) m_backGroundOff = tempTransform.gameObject;
		
		tempTransform = transform.Find( TEXTURE_BG_HARD_NAME );
		if( tempTransform != null ) m_backGroundHard = tempTransform.gameObject;

		tempTransform = transform.Find( BUNDLE_USECOUNT_NAME );
		if( tempTransform != null ) m_skillCountEye = tempTransform.gameObject;

		// Child names are 1-based, so i = 0 looks up UseEyeOff1 and UseEyeOn1.
		for( int i = 0; i < MAX_SKILLCOUNT; i++ )
		{
			int			position = i + 1;
			GameObject	temporaryObj;

			temporaryObj = gameObject.FindChildWithAll( BUNDLE_USEEYEOFF_NAME + position );
			if( temporaryObj != null ) m_skillCountEyeOff[i] = temporaryObj;

			temporaryObj = gameObject.FindChildWithAll( BUNDLE_USEEYEON_NAME + position );
			if( temporaryObj != null ) m_skillCountEyeOn[i] = temporaryObj;
		}

		// Starts hidden; with m_skillLimit still at its default of 0, the backgrounds show the off
		// state.
		UpdateSupporterSkillButton( false );
	}

	private void SetActiveLoopEffect( bool isActive )
	{
		m_effectObj.SetActive( isActive );
	}

	/// <summary>
	/// Stores the limit and redraws the count, the eyes and the overall active state.
	/// </summary>
	public void SetDisplaySkillLimit( int skillLimit ) {

		m_skillLimit = skillLimit;

		// The unlimited case returns before the count texture and the eyes are touched.
		if( skillLimit == INFINITY_USE_SKILL_FLAG )
		{
			SetActiveInfinityUIObjects();
			SetActiveLoopEffect( true );
			return;
		}

		// Values such as -2 or 6 are still stored in m_skillLimit, but the display is left
		// unchanged.
		if( skillLimit < 0 || skillLimit > MAX_SKILLCOUNT ) return;
		// A limit of 2 gives an x offset of 2 × 0.1428 = 0.2856, the third cell.
		m_skillLimitRenderer.material.mainTextureOffset = new Vector2( skillLimit * BUNDLE_TILLING.x, 0.0f );
	
		int i;
		// The first skillLimit "on" eyes are lit; a limit of 3 turns on indices 0 to 2 and turns
		// off 3 and 4. The "off" eyes are not toggled.
		for( i = 0; i < MAX_SKILLCOUNT; i++ )
			if( i < skillLimit )
				m_skillCountEyeOn[i].SetActive( true );
			else
				m_skillCountEyeOn[i].SetActive( false );

		if( skillLimit == 0 )
			SetActiveUIObjects( false );
		else
			SetActiveUIObjects( true );
	}
	
	/// <summary>
	/// A thin entry point that forwards to SetActiveUIObjects.
	/// </summary>
	public void UpdateSupporterSkillButton( bool isActive )
	{
		SetActiveUIObjects( isActive );
	}

	public void SetActiveUIObjects( bool isActive )
	{
		SetActiveLoopEffect( isActive );

		// Unlimited mode uses the hard background; otherwise the on/off backgrounds and the button
		// are updated.
		if( m_skillLimit == INFINITY_USE_SKILL_FLAG )
		{
			SetActiveInfinityUIObjects( isActive );
		}
		else
		{
			SetActiveBGObjects( isActive );
			ActiveStartingButton( isActive );
		}
	}

	public void SetActiveBGObjects( bool isActive )
	{
		// A used-up limit always shows the off background, even when activation is requested.
		if( m_skillLimit == 0 ) isActive = false;

		if( m_backGroundOn  != null )	m_backGroundOn.SetActive( isActive );
		if( m_backGroundOff != null )	m_backGroundOff.SetActive( !isActive );
	}

	/// <summary>
	/// isActive only reaches the button; the hard background is shown and the other backgrounds and
	/// count displays are hidden either way.
	/// </summary>
	public void SetActiveInfinityUIObjects( bool isActive = true )
	{
		if( m_backGroundHard != null )	m_backGroundHard.SetActive( true );
		if( m_backGroundOn   != null )	m_backGroundOn.SetActive( false );
		if( m_backGroundOff  != null )	m_backGroundOff.SetActive( false );
		if( m_skillCountEye  != null )	m_skillCountEye.SetActive( false );
		if( m_skillLimitCount!= null )	m_skillLimitCount.SetActive( false );

		ActiveStartingButton( isActive );
	}

	protected override void OnPressedStartingButton()
	{
		// A press that follows a move, signalled by the inherited flag, is swallowed and the flag
		// is cleared.
		if( m_isMove )
		{
			m_isMove = false;
			return;
		}
	
		if( EL_Singleton<QuizManager>.GetInstance() == null ) return;
		if( EL_Singleton<DeckManager>.GetInstance() == null ) return;

		// Uses the state last passed to SetSupporterQuizState, not the manager's live state.
		if( m_quizState != QuizManager.State.Quiz &&
				m_quizState != QuizManager.State.GenreSelect ) return;

		// The supporter list is filled lazily from DeckManager; if it is still empty, the press is
		// ignored.
		if( m_supporterList == null || m_supporterList.Count <= 0 )	m_supporterList = EL_Singleton<DeckManager>.GetInstance().GetSupporterList();

		if( m_supporterList == null || m_supporterList.Count <= 0 ) return;

		SoundManager	soundManager = EL_Singleton<SoundManager>.GetInstance();
		if( soundManager != null )	soundManager.PlaySE( SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		OpenSupporterDialog();

		// The press animation runs whichever dialog path OpenSupporterDialog took.
		m_effectPressAnimator.SetTrigger( EFFECT_ANM_FLAG_NAME );
	}

	public override void ActiveStartingButton( bool isActive )
	{
		List<Supporter>	list = EL_Singleton<DeckManager>.GetInstance().GetSupporterList();
		// With no supporters the button is left as it is.
		if( list.Count == 0 ) return;

		// A used-up limit or a non-zero use state overrides a request to activate.
		if( m_skillLimit == 0 || m_useSkillState != 0 ) isActive = false;

		m_buttonStarting.gameObject.SetActive( isActive );
		SetActiveLoopEffect( isActive );
		// The off graphic is shown exactly when the main button is hidden.
		if( m_buttonOff != null ) m_buttonOff.SetActive( !isActive );
	}

	/// <summary>
	/// Only stores the value; the display changes on the next ActiveStartingButton call.
	/// </summary>
	public void SetUseSkillState( int skillState )
	{
		m_useSkillState	= skillState;
	}

	protected override void OpenSupporterDialog()
	{
		// Only the first supporter in the list is used.
		Supporter	supporter	= m_supporterList[0];
		QuizManager	quizManager	= EL_Singleton<QuizManager>.GetInstance();

		// The checks run in order: availability, then targets, then the special-skill bypass, and
		// last the choice of message.
		if( !quizManager.IsAvailableSupporterSkill() )
		{
			quizManager.OpenSupporterSkillNotAvailableDialog();
			return;
		}

		QuizManager.SelectEnemiesViewParam	param	= GetSelectEnemiesViewParam( supporter );
		if( param.selectableEnemyList.Count == 0 )
		{
			quizManager.CallUsageSupporterSkillDialog( supporter,
													GameString.GetString( "EVENT_HAGAN4_SUPPORTERSKILL_NOTARGET" ) );
			return;
		}

		// An active special skill invokes the skill directly with the target parameters and skips
		// the usage dialog and the limit check.
		if( supporter.IsSpSkillActive() )
		{
			quizManager.InvokeSupporterSkillIgnoreSupporterSkillDialog( supporter, SUPPORTER_SKILL_DELAY, param );
			return;
		}

		// Reads the manager's current state, unlike the stored m_quizState.
		QuizManager.State	quizState = quizManager.GetState();
		// For example, a limit of 3 in GenreSelect falls through to the USED text, while Quiz
		// state with a use state of 0 gives the QUIZ text.
		if( m_skillLimit == 0 )
		{
			quizManager.CallUsageSupporterSkillDialog( supporter, 
															GameString.GetString( "EVENT_HAGAN4_SUPPORTERSKILL_LIMIT" ) );
		}
		else if( quizState == QuizManager.State.Quiz && m_useSkillState != USE_SKILL_FLAG )
		{
			quizManager.CallUsageSupporterSkillDialog( supporter,
															GameString.GetString( "EVENT_HAGAN4_SUPPORTERSKILL_QUIZ" ) );
		}
		else
		{
			quizManager.CallUsageSupporterSkillDialog( supporter, 
															GameString.GetString( "EVENT_HAGAN4_SUPPORTERSKILL_USED" ) );
		}
	}

	/// <summary>
	/// Read by OnPressedStartingButton to gate presses.
	/// </summary>
	public void SetSupporterQuizState( QuizManager.State quizState )
	{
		m_quizState	= quizState;
	}

	private QuizManager.SelectEnemiesViewParam GetSelectEnemiesViewParam( Supporter supporter )
	{
		QuizManager.SelectEnemiesViewParam	param	= new QuizManager.SelectEnemiesViewParam();
		param.selectableEnemyList					= EventData_Hagan4.GetSelectableEnemyList( supporter );
		param.selectableEnemyEffect					= EventData_Hagan4.GetSelectableEnemyEffect();
		param.numMaxCanSelect						= GetNumCanSelectEnemies();
		param.isReturnBattleUI						= false;
		param.backGroundEffect						= EventData_Hagan4.GetSelectEnemiesViewBGEffect();
		param.backGroundColor						= SELECT_ENEMIES_VIEW_BG_COLOR;
		// Loaded on every call; Resources.Load returns null when no asset exists at the path.
		param.analyzeWindowPrefab					= Resources.Load<GameObject>( ANALYZE_WINDOW_PREFAB_PATH );

		return param;
	}

	/// <summary>
	/// The selection view allows a fixed maximum of one enemy.
	/// </summary>
	private int GetNumCanSelectEnemies()
	{
		return 1;
	}
}
