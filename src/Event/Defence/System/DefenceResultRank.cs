/*
 * Plays the defence event result screen as a frame-driven sequence: current points appear and
 * count up, then the bonus, then the running total, then the rank, an optional overtake effect,
 * and finally the OK button. Initialize loads the numbers from GameManager's defence result data
 * and starts the sequence, and Update runs one step per frame according to m_state. All states
 * share the sub-step index m_rno[0], the per-frame increment m_ctr[0] and the timer m_fctr[0], and
 * each resets m_rno[0] to 0 before handing over. Slide-in steps wait on m_animState, which
 * playAnim sets to running and the iTween callback animComplete sets back to idle.
 */
using System;
using UnityEngine;

public class DefenceResultRank : MonoBehaviour {
	[SerializeField] private GameObject m_currentPointRoot;
	[SerializeField] private GameObject m_bonusPointRoot;
	[SerializeField] private GameObject m_totalPointRoot;
	[SerializeField] private GameObject m_rankRoot;
	[SerializeField] private GameObject m_buttonOk;
	[SerializeField] private GameObject m_banner;
	
	[SerializeField] private SysFontText m_endTimeText;
	[SerializeField] private SysFontText m_restTimeText;
	
	[SerializeField] private exSpriteFont m_curPointText;
	[SerializeField] private exSpriteFont m_bonusPointText;
	[SerializeField] private exSpriteFont m_totalPointText;
	[SerializeField] private GuildEventRankCtrl	m_rankCtrl;
	[SerializeField] private GameObject m_serverErrorText;
	
	/// <summary>
	/// Stays STATE_IDLE (0) until Initialize runs, so Update does nothing before then.
	/// </summary>
	private ResultState m_state;
	private AnimState m_animState;

	/// <summary>
	/// Instance of the overtake prefab, created in resultOvertake and destroyed once it reports its
	/// end.
	/// </summary>
	private GameObject m_overtake;
	private GuildEventOvertake m_overtakeComponent;

	// 追加点数
	private int m_addPoint;
	// 現在点数
	private int m_curPoint;
	// 後に加算される点数
	private int m_curLastPoint;
	// ボーナス
	private int m_bonusPoint;
	// 後にボーナスとなる点数
	private int m_bonusLastPoint;
	// 合計点
	private int m_totalPoint;
	// 後に合計となる点数
	private int m_totalLastPoint;
	// 現在順位
	private int m_curRank;
	/// <summary>
	/// Rank at which the count in resultUpdateRank stops.
	/// </summary>
	private int m_curLastRank;
	// 順位増減
	private int m_addRank;
	
	private long m_endTime;
	
	private bool m_isServerActive;
	
	private DateTime	m_remainDate;
	private bool m_isTimeCount;
	private float m_passSec;
	
	/// <summary>
	/// Single-element arrays: m_rno[0] is the sub-step inside the current state, m_ctr[0] the
	/// integer step added per frame, and m_fctr[0] a countdown in seconds.
	/// </summary>
	private int[] m_rno;
	private int[] m_ctr;
	private float[] m_fctr;
	
	/// <summary>
	/// Allocates the shared step arrays at construction, so Update can index them even before
	/// Initialize.
	/// </summary>
	public DefenceResultRank()
	{
		m_rno = new int[ 1 ];
		m_ctr = new int[1];
		m_fctr = new float[ 1 ];
	}

	private void Awake()
	{
		// Shows the server error text when comStatus is non-zero; Initialize uses the same test to
		// skip the rank stage.
		m_serverErrorText.SetActive( EL_Singleton<GameManager>.GetInstance().GetDefResultData().comStatus != 0 );
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void Initialize()
	{
		DefenceBattleRewardData data = EL_Singleton<GameManager>.GetInstance().GetDefResultData();
		m_state = ResultState.STATE_CUR_POINT;
		m_animState = AnimState.ANIM_IDLE;
		
		m_rno[ 0 ] = 0;
		
		m_addPoint = data.getPt;
		m_bonusLastPoint = data.finishPt;
		m_curPoint = 0;
		// Total before this battle: with curPt 500, getPt 100 and finishPt 50 the total starts at
		// 350, and resultAddTotal counts it back up to 500.
		m_totalPoint = data.curPt- data.getPt - data.finishPt;
		
		// The rank shown first is the rank before this battle; with order 10 and orderUp 5 it
		// starts at 15, and m_addRank is -5, a climb toward first place.
		m_curRank = data.order + data.orderUp;
		m_addRank = -data.orderUp;
		
		m_endTimeText.Text = GameString.GetString("PVN_EV_END");
		
		m_isServerActive = data.comStatus == 0;
		
		// The first element of the banner list becomes the banner texture; without a list the
		// banner is hidden.
		if( EL_Singleton<GameManager>.GetInstance().GetDefBanner() != null )
		{
			m_banner.renderer.material.mainTexture = (Texture)EL_Singleton<GameManager>.GetInstance().GetDefBanner()[0];
		}
		else
		{
			m_banner.SetActive( false );
		}
	}
	
	void Update()
	{
		if( m_isTimeCount ) m_passSec += Time.deltaTime;
		
		// Each handler advances its own m_rno[0] steps and then sets the next state; STATE_SKIP
		// and STATE_END do nothing, so the sequence rests there.
		switch ( m_state ) {
		case ResultState.STATE_IDLE:
			resultIdle();
			break;
		case ResultState.STATE_CUR_POINT:
			resultCurPoint();
			break;
		case ResultState.STATE_ADD_CUR_POINT:
			resultAddCurPoint();
			break;
		case ResultState.STATE_BONUS:
			resultBonus();
			break;
		case ResultState.STATE_ADD_BONUS:
			resultAddBonus();
			break;
		case ResultState.STATE_TOTAL:
			resultTotal();
			break;
		case ResultState.STATE_ADD_TOTAL:
			resultAddTotal();
			break;
		case ResultState.STATE_RANK:
			resultRank();
			break;
		case ResultState.STATE_UPDATE_RANK:
			resultUpdateRank();
			break;
		case ResultState.STATE_OVERTAKE:
			resultOvertake();
			break;
		case ResultState.STATE_DISP_BUTTON:
			resultDispButton();
			break;
		case ResultState.STATE_SKIP:
			break;
		case ResultState.STATE_END:
			break;
		}
	}
	
	private enum AnimState
	{
		ANIM_IDLE = 0,
		ANIM_RUN = 1,
	}
	
	private enum ResultState
	{
		STATE_IDLE = 0,
		STATE_CUR_POINT,
		STATE_ADD_CUR_POINT,
		STATE_BONUS,
		STATE_ADD_BONUS,
		STATE_TOTAL,
		STATE_ADD_TOTAL,
		STATE_RANK,
		STATE_UPDATE_RANK,
		STATE_OVERTAKE,
		STATE_DISP_BUTTON,
		STATE_SKIP,
		STATE_END,
		STATE_MAX,
	}
	
	private void resultIdle()
	{
	}
	
	/// <summary>
	/// Sets the start value, slides the current-point panel in over 0.4 s with a sound, then waits
	/// for animComplete before counting.
	/// </summary>
	private void resultCurPoint()
	{
		switch ( m_rno[0] ) {
		case 0:
			m_curPointText.text = m_curPoint.ToString();
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
			playAnim( 0.4f, m_currentPointRoot );
			m_rno[0]++;
			break;
		case 1:
			if ( m_animState == AnimState.ANIM_IDLE ) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_ADD_CUR_POINT;
			}
			break;
		}
	}

	private void resultAddCurPoint()
	{
		switch( m_rno[0] ) {
		case 0:
			// The step size makes the count take about eleven frames: 100 points gives a step of
			// 10 and reaches 100 on the tenth frame; 0 points gives a step of 1, and the clamp
			// below ends the count in one frame.
			m_ctr[ 0 ] = m_addPoint / 11 + 1;
			m_curLastPoint = m_curPoint + m_addPoint;
			m_rno[ 0 ]++;
			break;
		case 1:
			m_curPoint += m_ctr[ 0 ];
			// Clamping to the target keeps the last step from overshooting, and the sequence then
			// moves on to the 0.2 s pause.
			if ( m_curPoint >= m_curLastPoint ) {
				m_curPoint = m_curLastPoint;
				m_rno[ 0 ]++;
			}
			m_curPointText.text = m_curPoint.ToString();
			break;
		case 2:
			m_fctr[ 0 ] = 0.2f;
			m_rno[ 0 ]++;
			break;
		case 3:
			m_fctr[ 0 ] -= Time.deltaTime;
			if ( m_fctr[ 0 ] <= 0.0f )
				m_rno[ 0 ]++;
			break;
		case 4:
			m_rno[ 0 ] = 0;
			m_state = ResultState.STATE_BONUS;
			break;
		}
	}

	private void resultBonus()
	{
		switch ( m_rno[ 0 ] ) {
		case 0:
			m_bonusPointText.text = "0";
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
			playAnim( 0.4f, m_bonusPointRoot );
			m_rno[0]++;
			break;
		case 1:
			if ( m_animState == AnimState.ANIM_IDLE ) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_ADD_BONUS;
			}
			break;
		}
	}
	
	private void resultAddBonus()
	{
		switch( m_rno[0] ) {
		case 0:
			// Bonus counts from 0 up to finishPt with the same step rule as the current points.
			m_ctr[ 0 ] = m_bonusLastPoint / 11 + 1;
			m_bonusPoint = 0;
			m_rno[ 0 ]++;
			break;
		case 1:
			m_bonusPoint += m_ctr[ 0 ];
			if ( m_bonusPoint >= m_bonusLastPoint ) {
				m_bonusPoint = m_bonusLastPoint;
				m_rno[ 0 ]++;
			}
			m_bonusPointText.text = m_bonusPoint.ToString();
			break;
		case 2:
			m_fctr[ 0 ] = 0.2f;
			m_rno[ 0 ]++;
			break;
		case 3:
			m_fctr[ 0 ] -= Time.deltaTime;
			if ( m_fctr[ 0 ] <= 0.0f )
				m_rno[ 0 ]++;
			break;
		case 4:
			m_rno[ 0 ] = 0;
			m_state = ResultState.STATE_TOTAL;
			break;
		}
	}
	
	private void resultTotal()
	{
		switch ( m_rno[ 0 ] ) {
		case 0:
			m_totalPointText.text = m_totalPoint.ToString();
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
			playAnim( 0.4f, m_totalPointRoot );
			m_rno[0]++;
			break;
		case 1:
			if ( m_animState == AnimState.ANIM_IDLE ) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_ADD_TOTAL;
			}
			break;
		}
	}

	private void resultAddTotal()
	{
		switch( m_rno[0] ) {
		case 0:
			m_ctr[ 0 ] = m_addPoint / 11 + 1;
			// The target equals data.curPt, while the step comes from m_addPoint alone, so
			// counting from 350 to 500 with getPt 100 takes 15 steps of 10.
			m_totalLastPoint = m_totalPoint + m_addPoint + m_bonusLastPoint;
			m_rno[ 0 ]++;
			break;
		case 1:
			m_totalPoint += m_ctr[ 0 ];
			if ( m_totalPoint >= m_totalLastPoint ) {
				m_totalPoint = m_totalLastPoint;
				m_rno[ 0 ]++;
			}
			m_totalPointText.text = m_totalPoint.ToString();
			break;
		case 2:
			m_fctr[ 0 ] = 0.2f;
			m_rno[ 0 ]++;
			break;
		case 3:
			m_fctr[ 0 ] -= Time.deltaTime;
			if ( m_fctr[ 0 ] <= 0.0f )
				m_rno[ 0 ]++;
			break;
		case 4:
			m_rno[ 0 ] = 0;
			m_state = ResultState.STATE_RANK;
			break;
		}
	}
	
	private void resultRank()
	{
		switch ( m_rno[ 0 ] ) {
		case 0:
			// When the server reported an error, the rank is not shown and the sequence jumps
			// straight to the OK button.
			if ( !m_isServerActive ) {
				m_rno[ 0 ] = 0;
				m_state = ResultState.STATE_DISP_BUTTON;
				break;
			}
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
			m_rankCtrl.initialize( m_curRank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f, -1, false );
			m_rankCtrl.transform.localScale = new Vector3( 0.65f, 0.8f, 1.0f );
			playAnim( 0.5f, m_rankRoot );
			m_rno[0]++;
			break;
		case 1:
			if ( m_animState == AnimState.ANIM_IDLE ) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_UPDATE_RANK;
			}
			break;
		}
	}
	
	private void resultUpdateRank()
	{
		switch ( m_rno[ 0 ] ) {
		case 0:
			// The step is a twenty-first of the change plus one unit in its direction; integer
			// division truncates toward zero, so a change of -5 gives -5/21 + -1 = -1 and takes
			// five frames, and a change of 0 gives a step of 1 that the clamp below ends at once.
			m_ctr[ 0 ] = m_addRank / 21 + ( m_addRank >= 0 ? 1 : -1 );
			m_curLastRank = m_curRank + m_addRank;
			m_rno[ 0 ]++;
			break;
		case 1:
			m_curRank += m_ctr[ 0 ];
			// The direction-aware test makes both falling and rising ranks stop exactly on the
			// final rank.
			if ( ( m_addRank >= 0 && m_curRank >= m_curLastRank ) || ( m_addRank < 0 && m_curRank <= m_curLastRank ) ) {
				m_curRank = m_curLastRank;
				m_rno[ 0 ]++;
			}
			m_rankCtrl.setValue( m_curRank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f, -1 );
			break;
		case 2:
			m_fctr[ 0 ] = 0.6f;
			m_rno[ 0 ]++;
			break;
		case 3:
			m_fctr[ 0 ] -= Time.deltaTime;
			if ( m_fctr[ 0 ] <= 0.0f )
				m_rno[ 0 ]++;
			break;
		case 4:
			m_rno[ 0 ] = 0;
			// Only a negative m_addRank, that is a climb, plays the overtake effect; otherwise the
			// button comes next.
			m_state = m_addRank >= 0 ? ResultState.STATE_DISP_BUTTON : ResultState.STATE_OVERTAKE;
			break;
		}
	}

	private void resultOvertake()
	{
		switch ( m_rno[ 0 ] ) {
		case 0:
			// Number of places climbed, passed on to the overtake effect.
			int overtDigit = m_addRank * -1;
			m_overtake = (GameObject)Instantiate(Resources.Load( "prefabs/Guild/GuildEventOvertake" ));
			m_overtakeComponent = m_overtake.GetComponent< GuildEventOvertake >();
			// Parented under this result screen and placed at z -10 relative to it.
			m_overtake.transform.parent = transform;
			m_overtake.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );
			m_overtakeComponent.initialize( overtDigit );
			m_rno[ 0 ]++;
			break;
		case 1:
			// Polls the effect each frame and removes it once it reports the end.
			if ( m_overtakeComponent.isEnd() ) {
				Destroy( m_overtake );
				m_overtake = null;
				m_overtakeComponent = null;
				m_rno[ 0 ] = 0;
				m_state = ResultState.STATE_DISP_BUTTON;
			}
			break;
		}
	}
	
	private void resultDispButton()
	{
		switch( m_rno[ 0 ] ) {
		case 0:
			playAnim( 0.5f, m_buttonOk );
			m_rno[0]++;
			break;
		case 1:
			if ( m_animState == AnimState.ANIM_IDLE ) {
				m_rno[0] = 0;
				m_state = ResultState.STATE_END;
			}
			break;
		}
	}
	
	private void resultSkip()
	{
		m_rno[0] = 0;
		m_state = ResultState.STATE_END;
	}
	
	private void resultEnd()
	{
	}
	
	/// <summary>
	/// Starts a tween that slides obj to x 0 and marks the animation as running; the steps that
	/// follow wait until animComplete runs.
	/// </summary>
	private void playAnim( float time, GameObject obj )
	{
		m_animState = AnimState.ANIM_RUN;
		iTween.MoveTo( obj, iTween.Hash( "x", 0, "time", time, "oncomplete", "animComplete", "oncompletetarget", gameObject ) );
	}
	
	/// <summary>
	/// iTween callback named in playAnim's oncomplete; it clears the running flag that the waiting
	/// steps poll.
	/// </summary>
	private void animComplete()
	{
		m_animState = AnimState.ANIM_IDLE;
	}
	
	private void OnButtonOK( EX2D_Button btn )
	{
		// Raises the GameManager flag IsChangeResult when the OK button is pressed.
		EL_Singleton<GameManager>.GetInstance().IsChangeResult = true;
	}
}
