/*
 * Runs the timed variant of a cooperative quest event. It keeps a remaining-time value and a kill
 * count, and shows both in child sprite fonts and in a two-layer time bar. It reacts to answer,
 * quiz-time and enemy-kill events. Initialize must run first, because it finds the children by
 * name and stores the EndlessBattleData that the handlers read and write back. A time change from
 * an answer is stored in the data at once; a floating text is then handed
 * AddRemainTimeSecondByBall, which brings the display up to the stored value. Update polls
 * m_remainTime every frame to step the bar, to start or stop the low-time caution and, at zero, to
 * lock further time changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*==========================================================================================  
 * クラス概要  :  協力クエストイベント制御を行うクラス
 *==========================================================================================  */
public class EndlessBattleController : QuestEventControllerBase
{
	/// <summary>
	/// Refill state of the front time bar; Update acts only on MOVING and turns END into NONE on
	/// the next frame, so INIT and NONE are both idle.
	/// </summary>
	private enum TIME_BAR_ANIMATION_STATE{
		NONE,
		INIT,
		MOVING,
		END,
	}
	/*----- 定数定義 -----*/



	/*----- ダメージ表示定数 -----*/

	//パネルの点滅速度
	private const float TIMEFONT_BLINK_TIME = 0.5f;
	//パネルの拡縮速度
	private const float TIMEADD_SCALE_TIME = 0.2f;
	//パネルの拡大率
	private const float TIMEADD_SCALE = 2.0f;

	//パネルの拡縮速度
	private const float KILLADD_SCALE_TIME = 0.2f;

	/// <summary>
	/// Frames the front bar takes to grow to a new target; a gap of 0.2 in scale grows by 0.01 per
	/// frame.
	/// </summary>
	private const int ANIMATION_FRAME = 20;

	/// <summary>
	/// Highest kill count shown as digits; above it the label stays at 999 and the plus object is
	/// shown.
	/// </summary>
	private const int OVERKILLMARK_LINE = 999;

	/// <summary>
	/// Exact child names that Attach compares against every transform under this object.
	/// </summary>
	private const string TIME_LABEL = "TimeLabel";
	private const string TIME_REMAIN = "TimeRemain";
	private const string TIME_BORDER = "TimeBorder";
	private const string TIME_BAR = "TimeBar";
	private const string TIME_BARBASE = "TimeBarBase";

	private const string EFFECT_TARGET = "EffectTarget";
	private const string OVER_PLUS = "OverPlusObj";
	private const string KILL_COUNT = "KillCount";

	/// <summary>
	/// Remaining seconds below which Update starts the caution fade and the red blinking of the
	/// time text.
	/// </summary>
	private const float CAUTION_LIMITLINE = 5.0f;

	/// <summary>
	/// Created on first use under the GUI manager rather than under this object, which is why
	/// OnDestroy removes it explicitly.
	/// </summary>
	private TimeAttckCautionFadeController m_cautionCtl;

	//クエストデータ
	private EndlessBattleData m_ebQuestData = null;

	private exSpriteFont m_timeFont = null;		//残り時間
	private exSpriteFont m_killFont = null;		//撃破数
	private exSprite m_timeObjSprite = null;

	private readonly	Color COLOR_GRAY = new Color( 0.82f, 0.82f, 0.82f, 1.0f );

	/// <summary>
	/// The base layer follows the remaining time at once; the front layer shrinks at once but grows
	/// only through the frame animation.
	/// </summary>
	private GameObject m_timeBar		= null;
	private GameObject m_timeBarBase	= null;

	private exSpriteBorder	m_timeBorder	= null;
	private GameObject		m_effectTarget	= null;
	private GameObject		m_overKillPlus	= null;

	/// <summary>
	/// Displayed remaining seconds, assigned only through SetRemainTime and so kept within
	/// 0..initRemainTime; it can lag behind m_ebQuestData.currentRemainTime, which
	/// CreateAddRemainTimeFont changes first.
	/// </summary>
	private float m_remainTime;
	private int m_killCount;

	/// <summary>
	/// Kill count at the last UpdateKillCount; cut-in thresholds are searched above this value and
	/// up to the current count. It is protected so that the orb subclass can keep it in step with
	/// its own count.
	/// </summary>
	protected int m_preKillCount;

	/// <summary>
	/// Set once the time reaches zero and never cleared in this class; while it is set, time
	/// changes are ignored, but kills are still counted.
	/// </summary>
	private bool m_isScoreLock = false;


	/// <summary>
	/// True while the caution and blink run, so that Update starts and stops them only once for
	/// each crossing of the threshold.
	/// </summary>
	private bool m_isCautionFade = false;

	private float m_incrementScalePerFrame = 1.0f;
	/// <summary>
	/// Scale x the front bar should end at, set on every UpdateTimeBar call; it is -1 until the
	/// first call.
	/// </summary>
	private float m_currentTargetScale = -1.0f;

	/// <summary>
	/// Scales recorded by Attach; bar widths and text pop-ups are computed relative to these.
	/// </summary>
	private Vector3 m_timeBarBaseInitScale = Vector3.zero;
	private Vector3 m_timeBarInitScale = Vector3.zero;
	private Vector3 m_timeFontInitScale = Vector3.zero;
	private Vector3 m_killFontInitScale = Vector3.zero;

	private TIME_BAR_ANIMATION_STATE m_timeBarAnimationState = TIME_BAR_ANIMATION_STATE.INIT;

	/*==========================================================================================  
	 * 初期化処理
	 *========================================================================================== */

	//------------------------------------------------------------------------------------------
	public void Initialize( EndlessBattleData data,bool isRenume )
	{
		// The children must be found first; the display calls below use the fields that Attach
		// fills.
		Attach();
		m_ebQuestData = data;

		// On resume the saved time and kill count are restored; otherwise the timer starts full
		// and kills start at zero.
		if( isRenume == true )
		{
			SetRemainTime( m_ebQuestData.currentRemainTime );
			m_killCount = m_ebQuestData.killCount;
		}
		else
		{
			SetRemainTime( m_ebQuestData.initRemainTime );
			m_killCount = 0;
		}

		m_preKillCount = m_killCount;

		if( m_killCount <= 0 )
		{
			m_killCount = 0;
		}

		SetConvertRemainTimeUI(m_remainTime );
		SetKillCountUI( m_killCount );
		UpdateTimeBar( m_remainTime );

		// The clamped values are written back, so a saved time outside 0..initRemainTime is
		// corrected in the data as well.
		m_ebQuestData.currentRemainTime = m_remainTime;
		m_ebQuestData.killCount = m_killCount;
	}


	//-----------------------------------------------------------------------------------
	private void Attach()
	{
		// Passing true includes inactive children. If two children share a name, the later one
		// overwrites the earlier one. A missing child leaves its field null, and the methods that
		// use that field then skip it.
		Transform[] trans = this.GetComponentsInChildren<Transform>( true );

		int count = trans.Length;
		for( int i = 0 ; i < count  ; i++ )
		{
			Transform tran = trans[ i ];
			if( tran.name == TIME_LABEL )
			{
				m_timeObjSprite = tran.GetComponent<exSprite>();
			}
			else if( tran.name == TIME_REMAIN )
			{
				m_timeFontInitScale = tran.localScale;
				m_timeFont = tran.GetComponent<exSpriteFont>();
			}
			else if( tran.name == TIME_BORDER )
			{
				m_timeBorder = tran.GetComponent<exSpriteBorder>();
			}
			else if( tran.name == TIME_BAR )
			{
				m_timeBar = tran.gameObject;
				m_timeBarInitScale = tran.localScale;
			}
			else if( tran.name == TIME_BARBASE )
			{
				m_timeBarBase = tran.gameObject;
				m_timeBarBaseInitScale = tran.localScale;
			}
			else if( tran.name == EFFECT_TARGET )
			{
				m_effectTarget = tran.gameObject;
			}
			else if( tran.name == OVER_PLUS )
			{
				m_overKillPlus = tran.gameObject;
			}
			else if( tran.name == KILL_COUNT )
			{
				m_killFontInitScale = tran.localScale;
				m_killFont = tran.GetComponent<exSpriteFont>();
			}
		}
	}

	private void SetKillCountUI( int count )
	{
		if( m_killFont != null )
		{
			// Example: 1000 kills show "999" with the plus object active; 999 kills show "999"
			// without it.
			bool isOverKill = count > OVERKILLMARK_LINE;
			if( isOverKill == true )
			{
				m_killFont.text	= OVERKILLMARK_LINE.ToString();
			}
			else
			{
				m_killFont.text = count.ToString();
			}

			if( m_overKillPlus != null )
			{
				m_overKillPlus.SetActive( isOverKill );
			}
		}
	}

	private void SetConvertRemainTimeUI( float remainTime )
	{
		if( m_timeFont != null )
		{
			m_timeFont.text = TimeUtils.FloatTimeToSSxx( remainTime,true );
		}
	}

	/// <summary>
	/// Brings the display in line with the stored time without any tween; a stored zero also
	/// triggers the lock through UpdateRemainTime.
	/// </summary>
	public void ReLoadEBDate()
	{
		UpdateRemainTime( m_ebQuestData.currentRemainTime );

		SetConvertRemainTimeUI( m_remainTime );

		UpdateTimeBar( m_remainTime );
	}

	/// <summary>
	/// Counts the text from the old value to m_remainTime over |second|/10 seconds, while the text
	/// grows to twice its size in 0.2 s and shrinks back when the count ends. m_remainTime must
	/// already hold the new time: for second = -5 and m_remainTime 20, the text counts from 25 down
	/// to 20 over 0.5 s.
	/// </summary>
	private void RequestTimeAddAnim( float second )
	{
		if (m_timeFont != null)
		{
			float time = Mathf.Abs( second ) / 10.0f;
			float addToValue = m_remainTime;
			float addFromValue = m_remainTime - second;

			iTween.ValueTo(m_timeFont.gameObject, iTween.Hash("from", addFromValue, "to", addToValue, "onupdate", "UpdateTimeAddAnim",
																					"onupdatetarget", this.gameObject,
																					"oncomplete", "CompleteTimeAddAnim",
																					"oncompletetarget", this.gameObject,
																					"absoluteapply", true, "absolutecomplete", true, "time", time));

			iTween.ScaleTo(m_timeFont.gameObject, iTween.Hash("x", m_timeFontInitScale.x * TIMEADD_SCALE, "y", m_timeFontInitScale.y * TIMEADD_SCALE, "islocal", true, "absoluteapply", true, "absolutecomplete", true, "time", TIMEADD_SCALE_TIME));
		}
	}

	private void UpdateTimeAddAnim( float val )
	{
		SetConvertRemainTimeUI( val );
	}

	private void CompleteTimeAddAnim()
	{
		if (m_timeFont != null)
		{
			iTween.ScaleTo(m_timeFont.gameObject, iTween.Hash("x", m_timeFontInitScale.x, "y", m_timeFontInitScale.y, "islocal", true, "absoluteapply", true, "absolutecomplete", true, "time", TIMEADD_SCALE_TIME));
		}
	}

	/// <summary>
	/// Grows the kill text to twice its recorded scale; CompleteKillAddAnim then returns it to that
	/// scale.
	/// </summary>
	private void RequestKillAddAnim()
	{
		if( m_killFont != null )
		{
			iTween.ScaleTo( m_killFont.gameObject, iTween.Hash( "x", m_killFontInitScale.x * TIMEADD_SCALE, 
																"y", m_killFontInitScale.y * TIMEADD_SCALE, 
																"islocal", true,
																"oncomplete", "CompleteKillAddAnim",
																"oncompletetarget", this.gameObject,
																"absoluteapply", true, "absolutecomplete", true, 
																"time", KILLADD_SCALE_TIME ) );

		}
	}

	private void CompleteKillAddAnim()
	{
		if( m_killFont != null )
		{
			iTween.ScaleTo( m_killFont.gameObject, iTween.Hash( "x", m_killFontInitScale.x, 
																"y", m_killFontInitScale.y, 
																"islocal", true, 
																"absoluteapply", true, "absolutecomplete", true,
																"time", KILLADD_SCALE_TIME ) );
		}
	}

	/// <summary>
	/// Falls back to this object's position when no EffectTarget child was found.
	/// </summary>
	public Vector3 GetEffectTargetPosition()
	{
		if( m_effectTarget != null )
		{
			return m_effectTarget.transform.position;
		}

		return this.transform.position;
	}

	public bool IsPlayCutinEffect()
	{
		return GetCutinEffectKillCount() > 0;
	}

	// ----------------------------------------------------------------------------
	public void UpdateKillCount()
	{
		// Marks the current count as seen, so a threshold already reported by
		// GetCutinEffectKillCount is not reported again.
		m_preKillCount = m_killCount;
	}

	// ----------------------------------------------------------------------------
	public int GetCutinEffectKillCount()
	{
		// Returns the cut-in threshold passed since the last UpdateKillCount, or 0, using the list
		// from GameManager's data. When several thresholds were passed, the last one in list order
		// wins: with list [10, 20], previous count 9 and current count 20, the result is 20.
		int killNum = 0;
		EndlessBattleData data = GameManager.I.GetEndlessBattleData();
		if ( data != null )
		{
			List<int> cutinList = data.cutinTimingList;
			if( cutinList != null && cutinList.Count > 0 )
			{
				for( int i = 0 ; i < cutinList.Count ; ++i )
				{
					int killCount = cutinList[ i ];
					if ( m_preKillCount < killCount && killCount <= m_killCount )
					{
						killNum = killCount;
					}
				}
			}
		}
		return killNum;
	}

	/// <summary>
	/// Only positive additions play the pop-up; the total is floored at zero and stored in the
	/// data, even after the time lock.
	/// </summary>
	private void AddKillCount( int count )
	{
		m_killCount += count;
		if( m_killCount <= 0 )
		{
			m_killCount = 0;
		}

		if( count > 0 )
		{
			RequestKillAddAnim();
		}
		SetKillCountUI( m_killCount );
		m_ebQuestData.killCount = m_killCount;
	}

	/// <summary>
	/// Quiz-time path: applies the change straight to the stored time, clamped, with no tween or
	/// floating text.
	/// </summary>
	private void AddRemainTimeSecond( float second )
	{
		if( m_isScoreLock == true )
		{
			return;
		}

		UpdateRemainTime( m_ebQuestData.currentRemainTime + second );

		SetConvertRemainTimeUI( m_remainTime );

		UpdateTimeBar( m_remainTime );

		m_ebQuestData.currentRemainTime = m_remainTime;
	}

	/// <summary>
	/// Shows a change that CreateAddRemainTimeFont has already stored. It reloads m_remainTime from
	/// the data, which can trigger the lock, then counts the text toward it. A gain also starts the
	/// delayed bar refill; zero or a loss plays the damage sound and shakes this object.
	/// </summary>
	private void AddRemainTimeSecondByBall( float second )
	{
		if( m_isScoreLock == true )
		{
			return;
		}

		UpdateRemainTime( m_ebQuestData.currentRemainTime );

		if( Mathf.Approximately( second,0.0f ) == false )
		{
			RequestTimeAddAnim( second );
		}
		else
		{
			SetConvertRemainTimeUI( m_remainTime );
		}

		UpdateTimeBar( m_remainTime );

		if( second > 0.0f )
		{
			StartCoroutine("WaitRunTimeBarAnimation");
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Damage, -1 );
			iTween.ShakePosition( gameObject, iTween.Hash("y", 10, "x", 5, "time", 0.5f) );
		}
	}

	/// <summary>
	/// Width is the remaining share of initRemainTime times the recorded scale, with time above the
	/// maximum treated as full. Example: 30 of 60 seconds with an initial x of 1.0 gives 0.5. The
	/// base layer is set directly; the front layer is only cut down here, and a larger value is
	/// kept as the refill target.
	/// </summary>
	private void UpdateTimeBar( float remainTime )
	{
		if (m_timeBarBase == null || m_timeBar == null)
		{
			return;
		}

		float remain = Mathf.Min( remainTime,m_ebQuestData.initRemainTime );

		float rateBase = (remain / m_ebQuestData.initRemainTime) * m_timeBarBaseInitScale.x;
		rateBase = Mathf.Max( rateBase,0.0f );
		Vector3 vecBase = new Vector3( rateBase, m_timeBarBaseInitScale.y, 1.0f );
		m_timeBarBase.transform.localScale = vecBase;

		float rate = (remain / m_ebQuestData.initRemainTime) * m_timeBarInitScale.x;

		if ( m_timeBar.transform.localScale.x > rate )
		{
			rate = Mathf.Max( rate,0.0f );
			Vector3 vec = new Vector3( rate, m_timeBarInitScale.y, 1.0f );
			m_timeBar.transform.localScale = vec;
		}

		m_currentTargetScale = rate;
	}


	/// <summary>
	/// A null payload counts as a wrong answer and costs incorrectMinusTime.
	/// </summary>
	protected override void OnAnswered( EventData data )
	{
		if ( data.obj == null )
		{
			//間違い
			float totalSec = m_ebQuestData.incorrectMinusTime;
			CreateAddRemainTimeFont( -totalSec );
		}

		if ( data.obj is QuizData ) 
		{
			QuizData quizData = (QuizData)data.obj ;

			//時間ブースト
			if (quizData.spPanelTypes.Contains(7) && quizData.isCollect)
			{
				// Missing entries leave 0, which CreateAddRemainTimeFont ignores.
				int ratio = 0 ;
				quizData.spPanelRatioValueDic.TryGetValue( 7, out ratio ) ;

				float total = (float)ratio ;
				CreateAddRemainTimeFont( total );
			}

			//間違い
			if ( quizData.isCollect == false )
			{
				float totalSec = m_ebQuestData.incorrectMinusTime;
				CreateAddRemainTimeFont( -totalSec );
			}
		}
	}

	protected override void OnUpdateQuizTime( EventData data )
	{
		// Only float payloads are taken as a change in seconds.
		if( data.obj is float )
		{
			AddRemainTimeSecond( (float)data.obj );
		}
	}

	protected override void OnKillEnemy( EventData data )
	{
		if( data.obj is Enemy )
		{
			Enemy enemy = (Enemy)data.obj;

			if( enemy.param == null ) return;

			AddKillCount( 1 );
		}
	}

	/// <summary>
	/// Stores the clamped new time immediately, then spawns the floating text with
	/// AddRemainTimeSecondByBall and the clamped change. Example: at 58 of 60 seconds, +5 stores 60
	/// and passes 2, while the text still reads "+5". Zero changes, and changes after the lock, do
	/// nothing.
	/// </summary>
	private void CreateAddRemainTimeFont( float addRemainTime )
	{
		if( m_isScoreLock == true )
		{
			return;
		}

		if( Mathf.Approximately( addRemainTime,0.0f ) )
		{
			return;
		}

		float convertRemainTime = m_ebQuestData.currentRemainTime + addRemainTime;

		if( convertRemainTime <= 0.0f )
		{
			convertRemainTime = 0.0f;
		}
		else if( convertRemainTime > m_ebQuestData.initRemainTime )
		{
			convertRemainTime = m_ebQuestData.initRemainTime;
		}

		float convertRate = convertRemainTime - m_ebQuestData.currentRemainTime;
		m_ebQuestData.currentRemainTime = convertRemainTime;

		// テキストオブジェクトを作る
		GameObject obj  = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/TimeAttackScoreFont"));
		obj.transform.parent   = transform.gameObject.transform;
		obj.transform.position = new Vector3( -133f, 1743.0f, -30.0f ); // 射出位置
		TimeAttackScoreFont script = obj.GetComponent<TimeAttackScoreFont>();
		string text = string.Empty;
		if ( 0.0f < addRemainTime )
		{
			text += "+";
		}
		// The number is truncated toward zero, so -3.5 shows as "-3"; negatives get their sign
		// from the integer itself.
		text += (int)addRemainTime + GameString.GetString("QUEST_STATUS_UNIT_SEC");
		script.SetText( text, 0.0f < convertRate, true );
		script.StartAnimForEB( AddRemainTimeSecondByBall, convertRate );
	}



	/// <summary>
	/// The zero check locks only once, and the caution starts only once while the time is between 0
	/// and 5 seconds.
	/// </summary>
	private void Update()
	{
		switch( m_timeBarAnimationState )
		{
		case TIME_BAR_ANIMATION_STATE.MOVING:
			TimeBarIncrease();
			break;
		case TIME_BAR_ANIMATION_STATE.END:
			m_timeBarAnimationState = TIME_BAR_ANIMATION_STATE.NONE;
			break;
		}


		if( m_remainTime >= CAUTION_LIMITLINE )
		{
			if( m_isCautionFade == true )
			{
				StopCautionAnimation();
				StopTimeFontBlink();
				m_isCautionFade = false;
			}
		}
		else
		{
			if( m_remainTime <= 0.0f )
			{
				if( m_isScoreLock == false )
				{
					m_isScoreLock = true;
					StopCautionAnimation();

					SetGrayScale();
					SetConvertRemainTimeUI( 0.0f );
				}
			}
			else
			{
				if( m_isCautionFade == false )
				{
					RequestCautionAnimation();
					RequestTimeFontBlink();
					m_isCautionFade = true;
				}
			}
		}
	}

	/// <summary>
	/// The blink is stopped before the text is grayed, so that its tween cannot recolor the text
	/// afterwards.
	/// </summary>
	private void SetGrayScale()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.RaidAttackFlashAll, -1 );

		if( m_timeObjSprite != null )
		{
			m_timeObjSprite.color = Color.gray;
		}
		
		if( m_timeFont != null )
		{
			StopTimeFontBlink();
			
			m_timeFont.topColor = Color.gray;
			m_timeFont.botColor = Color.gray;
		}

		if( m_timeBorder != null )
		{
			m_timeBorder.color = COLOR_GRAY;
		}
	}


	/// <summary>
	/// The caution object is instantiated only on the first call, at local z -200 under the GUI
	/// manager; later calls reuse it. The map field and battle effects are switched on as well.
	/// </summary>
	private void RequestCautionAnimation()
	{
		if( m_cautionCtl == null )
		{
			GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/TimeAttackCautionFade" ) );
			obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
			obj.transform.localPosition = Vector3.back * 200.0f;
			m_cautionCtl = obj.GetComponent<TimeAttckCautionFadeController>();
		}

		m_cautionCtl.StartFadeAnimation();

		QuestMapManager mapManager = QuestManager.GetInstance().MapManager;
		if( mapManager != null )
		{
			mapManager.ChangeTimeAttackEffectOnField(true);
			mapManager.ChangeTimeAttackEffectOnBattle(true);
		}
	}

	/// <summary>
	/// Leaves the caution object alone if it was never created, but always switches the map effects
	/// off.
	/// </summary>
	private void StopCautionAnimation()
	{
		if( m_cautionCtl != null )
		{
			m_cautionCtl.StopFadeAnimation();
		}
		
		QuestMapManager mapManager = QuestManager.GetInstance().MapManager;
		if( mapManager != null )
		{
			mapManager.ChangeTimeAttackEffectOnField(false);
			mapManager.ChangeTimeAttackEffectOnBattle(false);
		}
	}

	/// <summary>
	/// Stops every tween on this object, then ping-pongs a value between 1 and 0 every 0.5 s.
	/// </summary>
	private void RequestTimeFontBlink()
	{
		if( m_timeFont != null )
		{
			iTween.Stop( gameObject );

			iTween.ValueTo( gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "onupdate", "UpdateTimeFontBlink", "time", TIMEFONT_BLINK_TIME, "looptype", iTween.LoopType.pingPong )  );
		}
	}

	/// <summary>
	/// Green and blue follow the value while red stays at 1, so the text pulses between white and
	/// red.
	/// </summary>
	private void UpdateTimeFontBlink( float val )
	{
		if( m_timeFont != null )
		{
			float colorVal = 1.0f * val;

			Color color = new Color( 1.0f, colorVal, colorVal );

			m_timeFont.topColor = color;
			m_timeFont.botColor = color;
		}
	}

	/// <summary>
	/// iTween.Stop on this object also ends any other tween on it, such as the damage shake.
	/// </summary>
	private void StopTimeFontBlink()
	{
		if( m_timeFont != null )
		{
			iTween.Stop( gameObject );

			m_timeFont.topColor = Color.white;
			m_timeFont.botColor = Color.white;
		}
	}

	/// <summary>
	/// Adds the per-frame step, capped at the target. Once the bar is at or past the target, it is
	/// snapped to the target and the state becomes END, so a target lowered mid-animation is
	/// reached on the next frame.
	/// </summary>
	private void TimeBarIncrease()
	{		
		Vector3 currentBarScale = m_timeBar.transform.localScale;
		if( currentBarScale.x >= m_currentTargetScale )
		{
			Vector3 newBarScale = new Vector3( m_currentTargetScale,m_timeBarInitScale.y, 1.0f );
			m_timeBar.transform.localScale = newBarScale;
			m_timeBarAnimationState = TIME_BAR_ANIMATION_STATE.END;
			
			return;
		}
		
		currentBarScale.x += m_incrementScalePerFrame;
		currentBarScale.x = Mathf.Min( currentBarScale.x,m_currentTargetScale );
		
		m_timeBar.transform.localScale = currentBarScale;
	}

	
	/// <summary>
	/// After 0.3 s (1.5 × 0.2), starts the refill if the bar is still short of the target. The step
	/// is fixed from the gap at that moment, so a gap of 0.3 grows by 0.015 per frame. If the bar
	/// is already MOVING, the earlier step is kept.
	/// </summary>
	private IEnumerator WaitRunTimeBarAnimation()
	{
		yield return new WaitForSeconds( TIMEADD_SCALE_TIME * 1.5f );
		
		Vector3 currentBarScale = m_timeBar.transform.localScale;
		
		if( currentBarScale.x < m_currentTargetScale )
		{
			if( m_timeBarAnimationState != TIME_BAR_ANIMATION_STATE.MOVING )
			{
				m_incrementScalePerFrame = (m_currentTargetScale - m_timeBar.transform.localScale.x)/(float)ANIMATION_FRAME;
				m_timeBarAnimationState = TIME_BAR_ANIMATION_STATE.MOVING;
			}				
		}
	}

	private void RunTimeBarAnimation()
	{
		Vector3 currentBarScale = m_timeBar.transform.localScale;
		
		if( currentBarScale.x < m_currentTargetScale )
		{
			if( m_timeBarAnimationState != TIME_BAR_ANIMATION_STATE.MOVING )
			{
				m_incrementScalePerFrame = (m_currentTargetScale - m_timeBar.transform.localScale.x)/(float)ANIMATION_FRAME;
				m_timeBarAnimationState = TIME_BAR_ANIMATION_STATE.MOVING;
			}				
		}
	}

	private void OnDestroy()
	{
		if( m_cautionCtl != null )
		{
			Destroy( m_cautionCtl.gameObject );
		}
	}

	/// <summary>
	/// Example: -2 becomes 0, and 70 becomes 60 when the maximum is 60.
	/// </summary>
	private void SetRemainTime( float time )
	{
		m_remainTime = time;
		if( m_remainTime <= 0.0f )
		{
			m_remainTime = 0.0f;
		}
		else if( m_remainTime > m_ebQuestData.initRemainTime )
		{
			m_remainTime = m_ebQuestData.initRemainTime;
		}
	}

	/// <summary>
	/// Like SetRemainTime, but the first time zero is reached it also locks time changes, stops the
	/// caution and grays the display.
	/// </summary>
	private void UpdateRemainTime( float time )
	{
		SetRemainTime( time );
			
		if( (m_remainTime <= 0.0f ) && ( m_isScoreLock == false ) )
		{
			m_isScoreLock = true;
			StopCautionAnimation();
			
			SetGrayScale();
			SetConvertRemainTimeUI( 0.0f );
		}
	}
}
