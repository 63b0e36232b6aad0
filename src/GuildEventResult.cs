/*
 * Plays a guild event result screen as a frame-driven state machine: the current points, the total
 * points and the guild rank each slide in and count up, an overtaken-guild panel may follow, and
 * then the OK button appears. Update calls one step method per frame, chosen by m_state, and each
 * step method walks its own sub-steps through m_rno[0]. Slide-ins start with playAnim and are
 * polled through m_animState until the tween's animComplete callback sets it back to idle.
 * Initialize must run first, because m_state starts as STATE_IDLE and nothing advances until
 * Initialize sets it.
 */
using UnityEngine;

public class GuildEventResult : MonoBehaviour {
	//=============================
	// 定数定義
	//=============================
	protected enum ResultState
	{
		/// <summary>
		/// Value 0, so it is also the default of m_state before Initialize runs.
		/// </summary>
		STATE_IDLE,               // 待機
		STATE_CUR_POINT,          // 現在ポイント表示
		STATE_ADD_CUR_POINT,      // 現在ポイント更新
		STATE_TOTAL,              // 累計ポイント表示
		STATE_ADD_TOTAL,          // 累計ポイント更新
		STATE_RANK,               // ギルドランク表示
		STATE_UPDATE_RANK,        // ギルドランク更新
		STATE_OVERTAKE,           // 抜かれたギルド表示
		STATE_DISP_BUTTON,        // Okボタン表示
		STATE_SKIP,               // 結果スキップ
		STATE_END,                // 結果終了
		STATE_MAX
	};
	protected enum AnimState
	{
		ANIM_IDLE,
		ANIM_RUN
	};

	//=============================
	// メンバ変数
	//=============================
	[SerializeField] protected GameObject    m_currentPointRoot;           // 現在ポイントオブジェクト
	[SerializeField] protected GameObject    m_totalPointRoot;             // 累計ポイントオブジェクト
	[SerializeField] protected GameObject    m_rankRoot;                   // ランクオブジェクト
	[SerializeField] protected GameObject    m_buttonOk;                   // Okボタンオブジェクト
	[SerializeField] protected GameObject    m_banner;                     // 上部バナー
	[SerializeField] protected SysFontText   m_endTimeText;                // 終了時間テキスト
	[SerializeField] protected SysFontText   m_restTimeText;               // 残り時間テキスト
	[SerializeField] protected exSpriteFont  m_curPointText;               // 現在ポイントテキスト
	[SerializeField] protected exSpriteFont  m_totalPointText;             // 累計ポイントテキスト
	[SerializeField] protected GuildEventRankCtrl m_rankCtrl;              // ギルドランクコントローラ
	[SerializeField] protected GameObject    m_serverErrorText;            // イベント停止中テキスト
	protected ResultState   m_state;                                       // 状態
	protected AnimState     m_animState;                                   // アニメ状態
	protected GameObject    m_overtake = null;                            // 抜かれたギルドオブジェクト
	protected GuildEventOvertake m_overtakeComponent = null;               // 抜かれたギルドコンポーネント
	protected int           m_addPoint;                                    // 加算ポイント
	protected int           m_curPoint;                                    // 現在のポイント
	protected int           m_curLastPoint;                                // 最終的な現在ポイント
	protected int           m_totalPoint;                                  // 現在の累計ポイント
	protected int           m_totalLastPoint;                              // 最終的な累計ポイント
	protected int           m_curRank;                                     // 現在のランク
	protected int           m_curLastRank;                                 // 最終的な現在ランク
	protected int           m_addRank;                                     // 加算ランク
	protected long          m_endTime;                                     // イベント終了日時
	protected bool          m_isServerActive;                              // サーバ停止中であるか
	protected System.DateTime m_remainDate;                                // 残時間ポインタ
	/// <summary>
	/// Sub-step index shared by all step methods; every method sets it back to 0 before changing
	/// m_state, so the next state starts at its first step.
	/// </summary>
	protected int[]         m_rno = new int[1];                            // 実行番号
	/// <summary>
	/// Per-frame increment used by the counting steps for points and rank.
	/// </summary>
	protected int[]         m_ctr = new int[1];                            // ループカウンタ
	/// <summary>
	/// Seconds left in a pause, reduced by Time.deltaTime each frame.
	/// </summary>
	protected float[]       m_fctr = new float[1];                         // ループカウンタ
	protected bool			m_isTimeCount = false;						   // 時間を進めるか
	protected float			m_passSec = 0f;								   // 経過秒
	
	//=============================
	// メンバ関数
	//=============================
#region MonoBehaviour
	// Unityコールバック
	protected virtual void Awake()
	{
		// サーバーデータが無い場合は
		m_serverErrorText.SetActive( !(EL_Singleton<GameManager>.GetInstance().GetPvnResultData().isEnable) );
	}
#endregion

#region public method
	// 初期化
	public virtual void Initialize()
	{
		PvnEvResultData resultData = EL_Singleton<GameManager>.GetInstance().GetPvnResultData();
		m_state        = ResultState.STATE_CUR_POINT;
		m_animState    = AnimState.ANIM_IDLE;
		m_rno[0]       = 0;
		m_addPoint     = resultData.pt;
		m_curPoint     = 0;
		// The total starts at totalPt minus pt so that adding pt later lands exactly on totalPt,
		// e.g. totalPt 500 and pt 120 start at 380 and count to 500.
		m_totalPoint   = (resultData.totalPt - resultData.pt);
		// The rank shown first is rank + upRank, and m_addRank = -upRank makes the count end at
		// rank; e.g. rank 5 and upRank 3 show 8, count down to 5, and the negative m_addRank later
		// selects STATE_OVERTAKE.
		m_curRank      = (resultData.rank + resultData.upRank);
		m_addRank      = (-resultData.upRank);
		// 終了期間の表示
		m_endTimeText.Text = GameString.GetString("PVN_EV_END");
		m_restTimeText.Text = resultData.endDate;
		// When this is false, resultRank skips the rank and overtake stages entirely.
		m_isServerActive = resultData.isEnable;
		
		// バナー設定
		m_banner.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvLogoBanner();
	}
#endregion

	/// <summary>
	/// 残り時間をセット
	/// </summary>
	/// <param name='remainDate'>
	/// 残り時間
	/// </param>
	protected void setRemainTimeText(System.DateTime remainDate)
	{
		
	}

	
	protected void Update()
	{
		//時間を進めるフラグがオンの時は進める
		if (m_isTimeCount)
		{
			m_passSec += Time.deltaTime;
		}
		
		// STATE_SKIP and STATE_END do nothing here, so the screen rests in STATE_END until
		// OnButtonOK changes the scene.
		switch( m_state ){
		case ResultState.STATE_IDLE:
			resultIdle();
			break;
		case ResultState.STATE_CUR_POINT:
			resultCurPoint();
			break;
		case ResultState.STATE_ADD_CUR_POINT:
			resultAddCurPoint();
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

	/// <summary>
	/// 待機中処理
	/// </summary>
	protected void resultIdle()
	{
	}

    /// <summary>
    /// 現在ポイントを表示。
    /// </summary>
	protected void resultCurPoint()
	{
		switch (m_rno[0]) {
		case 0:
            // ポイントテキストの設定
			m_curPointText.text = m_curPoint.ToString();
            // カーソルの「移動」音を流す
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
            // 引数１「０．４秒」、引数2「現在ポイントオブジェクト」
            // アニメーションの再生。時間の経過とともに「現在ポイントオブジェクト」が更新される
			playAnim( 0.4f, m_currentPointRoot );
			// Step 1 waits until animComplete has reset m_animState.
			m_rno[0] ++;
			break;
		case 1:
            // アニメ状態が「待機」ならば
			if (m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state	= ResultState.STATE_ADD_CUR_POINT;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// 現在ポイントを加算
	/// </summary>
	protected void resultAddCurPoint()
	{
		switch (m_rno[0]) {
		case 0:
            // 引数の調整し循環定数設定
			m_ctr[0] = m_addPoint / 11 + 1;
            // 最後の現在ポイントを＝｛現在のポイント + 加算されたポイント｝
			m_curLastPoint = m_curPoint + m_addPoint;
			m_rno[0] ++;
			break;
		case 1:
            // 現在ポイント＋＝ループの定数を加算
			m_curPoint += m_ctr[0];
            // もし現在ポイント＞＝最後の現在ポイント ならば「最後の現在ポイント」を設定
			if (m_curPoint >= m_curLastPoint) {
				// The clamp keeps the last step from overshooting the final value on the display.
				m_curPoint = m_curLastPoint;
                // 次のステップへ
				m_rno[0] ++;
			}
            // 現在ポイント表示更新
			m_curPointText.text = m_curPoint.ToString();
			break;
		case 2:
            // 待ち時間の設定
			m_fctr[0] = 0.2f;
			m_rno[0] ++;
			break;
		case 3:
            // 待ち時間から deltaTime 経過分を引く
			m_fctr[0] -= Time.deltaTime;

			if	(m_fctr[0] <= 0.0f) {
				m_rno[0] ++;
			}
			break;
		case 4:
            // 実行番号を０値にする
			m_rno[0] = 0;
            // 累計ポイント表示状態へ
			m_state	= ResultState.STATE_TOTAL;
			break;
		default:
			break;
		}
	}

    /// <summary>
    /// 累計ポイントを表示。
    /// </summary>
	protected void resultTotal()
	{
		switch (m_rno[0]) {
		case 0:
            // ポイントテキストの設定
			m_totalPointText.text = m_totalPoint.ToString();
            // カーソルの「移動」音を流す
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );
            // 引数１「０．４秒」、引数2「累計ポイントオブジェクト」
            // アニメーションの再生。時間の経過とともに「累計ポイントオブジェクト」が更新される
			playAnim( 0.4f, m_totalPointRoot );
			m_rno[0] ++;
			break;
		case 1:
            // アニメ状態が「待機」ならば
			if (m_animState == AnimState.ANIM_IDLE) {
				m_rno[0] = 0;
				m_state	= ResultState.STATE_ADD_TOTAL;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// 累計ポイントに上乗せ
	/// </summary>
	protected void resultAddTotal()
	{
		switch (m_rno[0]) {
		case 0:
            // 引数の調整し循環定数設定
			m_ctr[0] = m_addPoint / 11 + 1;
            // 最後の現在ポイントを＝｛累計ポイント + 加算されたポイント｝
			m_totalLastPoint = m_totalPoint + m_addPoint;
			m_rno[0] ++;
			break;
		case 1:
            // 現在累計ポイント＋＝ループの定数を加算
			m_totalPoint += m_ctr[0];
            // もし現在の累計ポイント＞＝最後の現在ポイント ならば「最後の現在ポイント」を設定
			if (m_totalPoint >= m_totalLastPoint) {
				m_totalPoint = m_totalLastPoint;
                // 次のステップへ
				m_rno[0] ++;
			}
            // 累計ポイント表示更新
			m_totalPointText.text = m_totalPoint.ToString();
			break;
		case 2:
            // 待ち時間の設定
			m_fctr[0] = 0.2f;
			m_rno[0] ++;
			break;
		case 3:
            // 待ち時間から deltaTime 経過分を引く
			m_fctr[0] -= Time.deltaTime;
			if (m_fctr[0] <= 0.0f) {
				m_rno[0] ++;
			}
			break;
		case 4:
            // 実行番号を０値にする
			m_rno[0] = 0;
            // ランク表示状態へ
			m_state	= ResultState.STATE_RANK;
			break;
		default:
			break;
		}
	}

    /// <summary>
    /// ギルドのランクを表示。
    /// </summary>
   	protected void resultRank()
	{
		switch( m_rno[0] ){
		case	0:
            // サーバ停止中ならボタン表示へ
			if	( !m_isServerActive )
			{
				m_rno[0] = 0;
				m_state	= ResultState.STATE_DISP_BUTTON;
				return;
			}
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.UI_Move );	// カーソル移動音
            // Shows the starting rank, the pre-update value computed in Initialize.
            m_rankCtrl.initialize( m_curRank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f, -1, false );
			m_rankCtrl.transform.localScale = new Vector3( 0.65f, 0.8f, 1.0f );
			playAnim( 0.5f, m_rankRoot );
			m_rno[0] ++;
			break;
		case	1:
			if	( m_animState == AnimState.ANIM_IDLE ){
				m_rno[0] = 0;
				m_state	= ResultState.STATE_UPDATE_RANK;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
    /// ギルドランクの加算。
    /// </summary>
   	protected void resultUpdateRank()
	{
		switch (m_rno[0]) {
		case 0:
			// Integer division truncates toward zero, and the added sign keeps the step nonzero;
			// e.g. m_addRank -3 gives 0 + -1 = -1, so 8 counts to 5 in three frames, and -50 gives
			// -2 + -1 = -3, finishing in 17 frames.
			m_ctr[0] = m_addRank / 21 + ((m_addRank >= 0) ? 1 : -1);
			m_curLastRank = m_curRank + m_addRank;
			m_rno[0] ++;
			break;
		case 1:
			m_curRank += m_ctr[0];
            // 最終ランクに到達したら値を確定
			if	( (m_addRank >= 0 && m_curRank >= m_curLastRank) || (m_addRank < 0 && m_curRank <= m_curLastRank) ){
				m_curRank = m_curLastRank;
				m_rno[0] ++;
			}
            // ランキング情報を更新
            m_rankCtrl.setValue( m_curRank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f, -1 );
			break;
		case 2:
			// Pauses 0.6 seconds on the final rank.
			m_fctr[0] = 0.6f;
			m_rno[0] ++;
			break;
		case 3:
			m_fctr[0] -= Time.deltaTime;
			if	( m_fctr[0] <= 0.0f ){
				m_rno[0] ++;
			}
			break;
		case 4:
			m_rno[0] = 0;
			// Only a negative m_addRank, meaning a positive upRank, shows the overtaken-guild
			// panel.
			m_state	= ( m_addRank >= 0 ) ? ResultState.STATE_DISP_BUTTON : ResultState.STATE_OVERTAKE;
			break;
		default:
			break;
		}
	}

    /// <summary>
    /// 抜かれたギルド名表示。
    /// </summary>
   	protected void resultOvertake()
	{
		switch( m_rno[0] ){
		case	0:
			// Equals upRank from the result data, the number of places gained.
			int rank = -m_addRank;
			// Loads the prefab from Resources and creates a new instance each time this stage is
			// entered.
			m_overtake = (GameObject)Instantiate( Resources.Load( "prefabs/Guild/GuildEventOvertake" ) );
			m_overtakeComponent = m_overtake.GetComponent<GuildEventOvertake>();
			m_overtake.transform.parent = this.transform;
			// Parents the panel to this object at its local origin, with a z offset of -10.
			m_overtake.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );
			m_overtakeComponent.initialize( rank );
			m_rno[0] ++;
			break;
		case	1:
			// Polled every frame; once the panel reports it has ended, the instance is destroyed
			// and both references are cleared before the button stage.
			if	( m_overtakeComponent.isEnd() ){
				Destroy( m_overtake );
				m_overtake = null;
				m_overtakeComponent = null;
				m_rno[0] = 0;
				m_state	= ResultState.STATE_DISP_BUTTON;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
    /// 終了ボタン表示。
    /// </summary>
   	protected void resultDispButton()
	{
		switch( m_rno[0] ){
		case	0:
			// The button slides in the same way as the other panels, and STATE_END is reached only
			// after its tween completes.
			playAnim( 0.5f, m_buttonOk );
			m_rno[0] ++;
			break;
		case	1:
			if	( m_animState == AnimState.ANIM_IDLE ){
				m_rno[0] = 0;
				m_state	= ResultState.STATE_END;
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
    /// 結果スキップ処理
    /// </summary>
	protected void resultSkip()
	{
		// Jumps straight to the end state without finishing any count, so the text keeps whatever
		// value it last showed.
		m_rno[0] = 0;
		m_state	= ResultState.STATE_END;
	}
	
	
	/// <summary>
    /// 結果表示終了。
    /// </summary>
	protected void resultEnd(){
	}


#region util
	/// <summary>
	/// アニメーション再生
	/// </summary>
	protected void playAnim( float time, GameObject obj )
	{
		// Set before the tween starts, so the polling sub-step waits for this tween's completion
		// callback; only one animation is tracked at a time.
		m_animState = AnimState.ANIM_RUN;
		// iTween moves obj's x to 0 over the given seconds and then calls animComplete by name on
		// this gameObject, so renaming animComplete would leave every stage waiting forever.
		iTween.MoveTo( obj, iTween.Hash( "x", 0, "time", time, "oncomplete", "animComplete", "oncompletetarget", gameObject ) );
	}
	
	/// <summary>
	/// アニメーション再生完了
	/// </summary>
	protected void animComplete()
	{
		// This is the only place that returns m_animState to idle, which lets the waiting step
		// methods advance.
		m_animState = AnimState.ANIM_IDLE;
	}

	/// <summary>
    /// [UI] 終了ボタンが押された
    /// </summary>
    /// <param name="btn">ボタン</param>
	protected void OnButtonOK( EX2D_Button btn )
	{
		// Changes to the guild main scene no matter which state the sequence is in.
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GUILD_MAIN );
	}
#endregion

}
