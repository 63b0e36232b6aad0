/*
 * Runs a trace-the-characters quiz on a 3x3 grid of character buttons. Setup picks a random chain
 * of neighbouring cells for the answer letters and puts dummy letters in the remaining cells, then
 * Init places the buttons and wires their callbacks. The callbacks grow or trim a path of adjacent
 * buttons, held in m_currentTraceButtons and mirrored as text in m_currentAnswer, while pooled
 * LineRenderers draw the fixed segments and a rubber-band line to the finger. GetCorrectState
 * compares that text with the answer once the finger is released, and tracing stays inert until
 * OnEntry sets m_isEnableTrace. OnAnswer and OnTimeUp replay the player's or the correct path and
 * slide its buttons into a row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Quiz {
    public class TraceChara : Base {
        /// <summary>
        /// Handler for a press on a button; the handler in this class returns true only when the
        /// press starts or resumes a trace.
        /// </summary>
        public delegate bool OnCharaTraceStart(TraceCharaButton button);
        public delegate void OnCharaTrace(Vector3 pos);
        public delegate void OnCharaRelease(Vector3 pos);
        public delegate void OnCharaTap(TraceCharaButton button);
    
        /// <summary>
        /// Selection id stored by AddSelectID and returned by GetSelectNo; nothing else in this
        /// class reads it.
        /// </summary>
        private int m_selectID = -1;

	    // State
	    enum STATE
	    {
		    UNKNOWN			    = -1,
	
		    NOT_ENTRIED			= 0,
		    UNSETTLED			= 1,		//回答中

		    SS_ANSWER			= 2,		//親ＳＳ発動中
		    SS_ANSWER_FINISHED	= 3,		//親ＳＳ発動終了
		    TIMEUP				= 4,
	    }
	    /// <summary>
	    /// Quiz phase for this question. TIMEUP makes GetCorrectState skip the answer check, and
	    /// both SS_ANSWER states make IsQuizState reject further input.
	    /// </summary>
	    STATE m_currentState = STATE.UNKNOWN;

        void SetState(STATE _s) { m_currentState = _s; }

        //---------------------------------------
        //タッチ操作関連
        //-----------------------------------
        enum FINGER_STATE {
            UNKNOWN = -1,
            TRACING, //操作中
            RELEASED,// 操作終了
        }
        /// <summary>
        /// RELEASED is what lets GetCorrectState judge the answer; TRACING is what lets DrawLine
        /// draw the rubber-band line.
        /// </summary>
        FINGER_STATE m_currentFingerState = FINGER_STATE.UNKNOWN;
        void SetFingerState(FINGER_STATE _s) { m_currentFingerState = _s; }

        const int ROW_NUM = 3;
        const int COLUMN_NUM = 3;
        /// <summary>
        /// Nine cells, indexed row by row from 0 at top-left to 8 at bottom-right.
        /// </summary>
        const int TRACE_BUTTON_NUM = ROW_NUM * COLUMN_NUM;

        const float BOX_WIDTH = 80f;
        const float BOX_HEIGHT = 80f;
        const float BUTTON_DISTANCE_X = 130f;
        const float BUTTON_DISTANCE_Y = 98f;
        const float BUTTON_OFFSET_Y = 5f;
        /// <summary>
        /// Per-segment animation time for player lines and the base segment time for the auto
        /// trace; EnterAnswers also uses it as the slide-in delay.
        /// </summary>
        const float DURATION_LINE_ANIME = 0.1f;//ラインを書く時のアニメ時間

        const float LINE_WIDTH = 25f;
        const float LINE_WIDTH_CORRECT = 45f;
        //---------------------------------------------

        const string PATH_PREFAB_BUTTON = "Prefabs/Quest/Quiz_TraceChara/TraceCharaButton";
        const string PATH_PREFAB_LINE = "Prefabs/Quest/Quiz_LineMatch/LineRenderObject";
        const string PATH_PREFAB_HINT_LINE = "Prefabs/Quest/Quiz_TraceChara/GuideLineRenderObject";
        const string PATH_PREFAB_MAGIC_CIRCLE = "Prefabs/Battle/QuizSkill/AnswerBoostEffect_MagicCircle";
        const string PATH_PREFAB_CORRECT_EFFECT = "Prefabs/Quest/Quiz_TraceChara/CorrectButtonEffect";
        
        /// <summary>
        /// Neighbour masks indexed by cell. The bit for cell i is LEFT_BIT &gt;&gt; i, and an entry
        /// marks the cells a path may step to from that cell.
        /// </summary>
        readonly ulong[] NEIGHBOR_BIT_BOARD = new ulong[TRACE_BUTTON_NUM]{
	        0b000010110000,
	        0b000101111000,
	        0b000010011000,
	        0b000110010110,
	        0b000111101111,
	        0b000011010011,
	        0b000000110010,
	        0b000000111101,
	        0b000000011010,
        };
        /// <summary>
        /// Bit 8, so LEFT_BIT &gt;&gt; i puts cell 0 at bit 8 and cell 8 at bit 0.
        /// </summary>
        const ulong LEFT_BIT = 0b000100000000;
        /// <summary>
        /// Row layout for the answer reveal, indexed by answer length minus one (clamped to 2..5).
        /// Each entry is the leftmost x and the step between letters.
        /// </summary>
        readonly float[] ANSWER_SHOW_LEFT_POS_X = new float[] { 0.0f, 0.0f, -84.0f, -126.0f, -168.0f, -198.0f };
        readonly float[] ANSWER_SHOW_DISTANCE_X = new float[] { 0.0f, 0.0f, 84.0f, 84.0f, 84.0f, 79.2f };

        readonly Color LINE_COLOR_FIX = new Color(148.0f / 255, 255.0f / 255, 134.0f / 255);
        readonly Color LINE_COLOR_TRACING = new Color(255.0f / 255, 116.0f / 255, 109.0f / 255);
        readonly Color LINE_COLOR_INCORRECT = Color.red;
        readonly Color LINE_COLOR_CORRECT = new Color(1,1,103.0f/255);
	
	    [SerializeField]
	    GameObject m_guide;

        //---------------------------------
        //オブジェクト
        //-------------------
        [SerializeField]
        GameObject m_hintLines = null;

        [SerializeField]
        GameObject m_windowL = null;

        [SerializeField]
        GameObject m_windowR = null;

        [SerializeField]
        GameObject m_windowExAwSpt = null;
        
        [SerializeField]
        GameObject m_hintLinesExAwSpt = null;
        //-----------------

        TraceCharaButton[] m_traceButtons;//管理しているボタン群
        /// <summary>
        /// The traced path in order; ReTrace, the auto trace and OnUpdateMoveAnimation index into
        /// it.
        /// </summary>
        List<TraceCharaButton> m_currentTraceButtons;//現在書かれているボタン群
        string m_correctText;//正解の文字列
	    /// <summary>
	    /// Cell index of each answer letter, in answer order; consecutive entries are grid
	    /// neighbours.
	    /// </summary>
	    List<int> m_correctCharaPos;//正解番号の配置場所
        /// <summary>
        /// Every cell not in m_correctCharaPos, in ascending order; Init indexes the shuffled dummy
        /// letters by position in this list.
        /// </summary>
        List<int> m_dummyCharaPos;//ダミー番号の配置場所
        StringBuilder m_currentAnswer;//現在書いている答え
        /// <summary>
        /// Set only by OnEntry; TraceNewChara does nothing while it is false.
        /// </summary>
        bool m_isEnableTrace;//書く操作ができるかどうか
        TraceCharaButton m_lastTraceButton;//最後に描いたボタン
        /// <summary>
        /// Button holding the first answer letter. A trace can start only on this button, and a tap
        /// with no path starts from it automatically.
        /// </summary>
        TraceCharaButton m_firstCorrectButton;
        /// <summary>
        /// Rubber-band line from the last traced button to the finger; it is created once and
        /// reused, and its vertices are cleared rather than released.
        /// </summary>
        LineRenderer m_lineRenderer;//現在描写している線
        /// <summary>
        /// Segments between traced buttons; segment k joins path entries k and k+1, which
        /// OnUpdateMoveAnimation relies on.
        /// </summary>
        List<LineRenderer> m_fixedLineRenderers;//確定している線
        List<LineRenderer> m_correctLineRenderers;//正解アニメで使用する線
        /// <summary>
        /// Released line objects. GetLineObject reactivates the first inactive entry.
        /// </summary>
        List<GameObject> m_pooledLineObjects;//再利用可能の線


        /// <summary>
        /// Guards OnSS_Answer_CallBack so it acts once per GetSSAnswerTargetList call.
        /// </summary>
        bool m_alreadyDoneCallBack = false;
        /// <summary>
        /// Set by _ActivateTitle; lets Update show the guide during the Pre state.
        /// </summary>
        bool m_alreadyDonePreTween = false;

        bool m_isExAwakeSupporterQuiz = false;//カレイド・ジャスティスを使った問題かどうか

        // Managerの参照
        QuizManager quizMan;
        SoundManager soundMan;

		#region Life cycle events
        /// <summary>
        /// InitParams runs here so the lists exist before Setup or any callback uses them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            InitParams();
			
			//ガイドは最初のみ表示する
			m_guide.SetActive(false);
        }
		
		#endregion

        /// <summary>
        /// Builds the board. The dummy list is cleaned of every answer letter and padded with
        /// copies of the first answer letter until answer plus dummies reach nine. Example: 4
        /// answer letters and 2 dummies give 6, so three copies are added, leaving 5 dummies for
        /// the 5 free cells. The list is then shuffled and each cell gets its answer letter or the
        /// dummy at its index in dummyPos. The method returns early with nothing placed if a button
        /// prefab lacks TraceCharaButton. The dummyCharas argument is modified.
        /// </summary>
        public void Init(List<char> correctCharas, List<char> dummyCharas, List<int> correctPos, List<int> dummyPos, OnCharaTraceStart onCharaTraceStart, OnCharaTrace onCharaTrace, OnCharaTap onCharaTap, OnCharaRelease onCharaRelease, QuizData quizData){
            soundMan = EL_Singleton<SoundManager>.GetInstance();
            quizMan = EL_Singleton<QuizManager>.GetInstance();

            m_currentAnswer = new StringBuilder();

            if(!InstantiateTraceButtons()){
                return;
            }

            int correctCount = correctCharas.Count;

            for(int i = 0;i < correctCount;i++){
                // A while loop is used so every duplicate of an answer letter leaves the dummy
                // list, not just the first.
                while(dummyCharas.Contains(correctCharas[i])){
                    dummyCharas.Remove(correctCharas[i]);
                }
            }

            int dummyNum = correctCharas.Count + dummyCharas.Count;
            if(dummyNum < TRACE_BUTTON_NUM){
                int pushCount = TRACE_BUTTON_NUM - dummyNum;
                for(int j = 0; j < pushCount; ++j){
                    dummyCharas.Add(correctCharas[0]);
                }
            }

            Utils.ShuffleList<char>(dummyCharas);
            
            // All cells are positioned before any is initialised, so button positions are final
            // when Init runs.
            for(int i = 0; i < TRACE_BUTTON_NUM; ++i){
                m_traceButtons[i].transform.localPosition = GetTraceButtonPos(i);
            }

            for(int i = 0; i < TRACE_BUTTON_NUM; ++i){
                if(correctPos.Contains(i)){
                    int index = correctPos.IndexOf(i);
                    m_traceButtons[i].Init(correctCharas[index],true,i,index,onCharaTraceStart,onCharaTrace,onCharaTap,onCharaRelease);
                    if(index == 0){
                        m_firstCorrectButton = m_traceButtons[i];
                    }
                    continue;
                }

                int d_index = dummyPos.IndexOf(i);
                // dummyPos holds every non-answer cell in ascending order, so d_index runs from 0
                // to the number of free cells minus one. Only that many shuffled dummies are used.
                m_traceButtons[i].Init(dummyCharas[d_index],false,i,d_index,onCharaTraceStart,onCharaTrace,onCharaTap,onCharaRelease);
            }

			//タブレットの時は窓枠を広くする
			if(Utils.getAndroidScreenType () == Utils.AndroidScreenType.AndroidScreenType_4_3){
				
				m_windowL.GetComponent<exSprite>().scale = new Vector2(1.2f,1.0f);
				m_windowL.GetComponent<exSprite>().offset = new Vector2(-194.0f,0.0f);
				m_windowR.GetComponent<exSprite>().scale = new Vector2(-1.2f,1.0f);
				m_windowR.GetComponent<exSprite>().offset = new Vector2(194.0f,0.0f);
				
				if(m_windowExAwSpt != null){
					m_windowExAwSpt.GetComponent<exSpriteBorder>().width = 600.0f;
				}
			}
        }

        /// <summary>
        /// Maps a cell index to a local position: 130 units between columns, 98 between rows,
        /// everything lowered by 5, with z fixed at -3. Example: cell 2 is row 0, column 2, giving
        /// (130, 93, -3); cell 4 gives (0, -5, -3).
        /// </summary>
        Vector3 GetTraceButtonPos(int index){
            int row = (int)Mathf.Floor( index / 3);
            int column = index % 3;
            float x = column == 0 ? -130f : (column == 1 ? -0f : +BUTTON_DISTANCE_X);
            float y = row == 0 ? BUTTON_DISTANCE_Y : (row == 1 ? 0f : -BUTTON_DISTANCE_Y);
            y -= BUTTON_OFFSET_Y;
            return new Vector3(x,y,-3f);
        }

        void InitParams(){
	        m_correctText = string.Empty;
            m_fixedLineRenderers = new List<LineRenderer>();
            m_correctLineRenderers = new List<LineRenderer>();
            m_lastTraceButton = null;
            m_currentTraceButtons = new List<TraceCharaButton>();
            m_pooledLineObjects = new List<GameObject>();
        }

        /// <summary>
        /// Creates the nine buttons only on the first call and keeps them for later boards. It
        /// returns false as soon as a prefab instance lacks TraceCharaButton, leaving the rest of
        /// the array unfilled.
        /// </summary>
        bool InstantiateTraceButtons(){
            if(m_traceButtons == null){
                m_traceButtons = new TraceCharaButton[TRACE_BUTTON_NUM];

                UnityEngine.Object prefab = Resources.Load(PATH_PREFAB_BUTTON);
                for(int i = 0; i < TRACE_BUTTON_NUM; ++i){
                    GameObject obj = (GameObject)Instantiate(prefab);

                    var tr = obj.transform;
                    tr.parent = this.transform;
                    tr.localScale = Vector3.one * 0.9f;

                    var script = obj.GetComponent<TraceCharaButton>();
                    if(script == null){
                        return false;
                    }

                    m_traceButtons[i] = script;
                }
            }
            return true;
        }

        /// <summary>
        /// Depth-first random walk that places strLen letters on distinct neighbouring cells,
        /// starting from a random cell. failCountDic caches the untried candidates at each depth.
        /// When a depth has none, the walk steps back and removes the dead-end cell from the
        /// previous depth's candidates. If it backs up to the first cell, which has no cached list,
        /// it returns null without trying another start. A strLen of 0 or 1 yields one random cell.
        /// </summary>
        List<int> GetCorrectCharaPos(int strLen){
            var posList = new List<int>();

            //forは最長の長さに対応
            var failCountDic = new Dictionary<int,List<int>>();

            ulong usedPosBit = 0b0;
            int currentPos = UnityEngine.Random.Range(0,TRACE_BUTTON_NUM);
            int strCount = 0;

            posList.Add(currentPos);
            usedPosBit |= LEFT_BIT >> currentPos;
            strCount++;

            while(strCount < strLen){
                List<int> nextPosList = null;
                // A cached list means this depth was reached before, and cells already proven dead
                // have been removed from it.
                failCountDic.TryGetValue(strCount,out nextPosList);
                if(nextPosList == null){
                    nextPosList = SearchNextAvailablePos(usedPosBit,currentPos);
                    failCountDic.Add(strCount,nextPosList);
                }

                if(nextPosList.Count == 0){
                    // The cache for this depth is dropped so it is rebuilt from the new
                    // predecessor when the walk descends again.
                    failCountDic.Remove(strCount);
                    strCount--;

                    List<int> failList = null;
                    failCountDic.TryGetValue(strCount,out failList);
                    if(failList == null){
                        return null;
                    }

                    failList.Remove(currentPos);
                    // The abandoned cell's bit is cleared so other branches may use it.
                    usedPosBit &= ~(LEFT_BIT >> currentPos);
                    currentPos = posList[posList.Count-2];
                    posList.RemoveAt(posList.Count-1);

                    continue;
                }

                int nextIndex = UnityEngine.Random.Range(0,nextPosList.Count);
                posList.Add(nextPosList[nextIndex]);
                currentPos = nextPosList[nextIndex];
                usedPosBit |= LEFT_BIT >> currentPos;

                strCount++;
            }

            return posList;
        }

        /// <summary>
        /// Returns, in ascending order, the neighbours of pos whose bits are not set in usedPosBit.
        /// Callers pass used cells, or for the drag check also hidden cells.
        /// </summary>
        List<int> SearchNextAvailablePos(ulong usedPosBit,int pos){
            var gird = new List<int>();

            ulong result = ~(usedPosBit) & NEIGHBOR_BIT_BOARD[pos];
            
            for(int i = 0;i < TRACE_BUTTON_NUM; ++i){
                //指定した位置のgridに最短手が存在しているか
                if((LEFT_BIT >> i & result) != 0){
                    gird.Add(i);
                }
            }
            return gird;
        }

        /// <summary>
        /// Returns the cells 0..maxLength-1 that hold no answer letter. It returns null when the
        /// answer list is null or covers every cell, as a nine-letter answer does.
        /// </summary>
        List<int> GetDummyPosFromCorrectPos(List<int> correctCharaPos,int maxLength){
            if(correctCharaPos == null){
                return null;
            }
            var ret = new List<int>();

            for(int i = 0;i < maxLength;++i){
                if(!correctCharaPos.Contains(i)){
                    ret.Add(i);
                }
            }
            
            if(ret.Count == 0){return null;}

            return ret;
        }
        
        /// <summary>
        /// Draws one fixed segment from _from to _to using a pooled object anchored at _from. It
        /// either sets the end point at once or grows it over DURATION_LINE_ANIME. The renderer is
        /// recorded in m_fixedLineRenderers whether or not it animates.
        /// </summary>
        void DrawFixedLine(Vector3 _from,Vector3 _to,bool forceToDraw = false,bool playSE = true,bool playAnime = false){
            var obj = GetLineObject();
            var tr = obj.transform;

            tr.parent = this.transform;
            tr.position = _from;
            tr.localScale = Vector3.one;

            var renderer = obj.GetComponent<LineRenderer>();
            renderer.SetWidth(LINE_WIDTH,LINE_WIDTH);
            var col = LINE_COLOR_FIX;
            renderer.SetColors(col,col);


            if(playAnime){
                StartCoroutine(_DrawFixedLineAnimCoroutine(renderer,_from,_to,DURATION_LINE_ANIME));
            }else{
                Vector3 destination = _to - _from;
                UpdateLinePosition(renderer,destination);
            }

            if(playSE){
                soundMan.PlaySE(SoundManager.SE.UI_Move);
            }

            m_fixedLineRenderers.Add(renderer);
        }

        /// <summary>
        /// Grows the segment from the anchor toward _to. The ratio is capped at 1, so the final
        /// frame lands exactly on _to even when deltaTime overshoots.
        /// </summary>
        IEnumerator _DrawFixedLineAnimCoroutine(LineRenderer _renderer,Vector3 _from,Vector3 _to,float _duration){
            float currentTime = 0;
            while(currentTime < _duration){
                currentTime += Time.deltaTime;
                var ratio = (currentTime/_duration < 1) ? currentTime/_duration : 1;
                var destination = (_to - _from) * ratio;
                UpdateLinePosition(_renderer,destination);
                yield return null;
            }
        }

        /// <summary>
        /// Draws the rubber-band line only while a finger is tracing. The renderer is fetched from
        /// the pool on first use and kept in m_lineRenderer afterwards.
        /// </summary>
        void DrawLine(Vector3 _from,Vector3 _to){
            if( m_currentFingerState != FINGER_STATE.TRACING ){
                return;
            }
            if(m_lineRenderer == null){
                var obj = GetLineObject();
                m_lineRenderer = obj.GetComponent<LineRenderer>();
                if(m_lineRenderer == null){
                    return;
                }
            }
            var tr = m_lineRenderer.transform;

            tr.parent = this.transform;
            tr.position = _from;
            tr.localScale = Vector3.one;

            m_lineRenderer.SetWidth(LINE_WIDTH,LINE_WIDTH);
            var col = LINE_COLOR_TRACING;
            m_lineRenderer.SetColors(col,col);
            
            Vector3 destination = _to - _from;

            UpdateLinePosition(m_lineRenderer,destination);
        }

        /// <summary>
        /// Rebuilds the line as two points: a start slightly forward of the object's origin and the
        /// given offset as the end.
        /// </summary>
        void UpdateLinePosition(LineRenderer renderer,Vector3 destination){
            if(renderer == null){return;}

            renderer.SetVertexCount(0);
            renderer.SetVertexCount(2);
            renderer.SetPosition(0,(Vector3.forward * 0.5f));
            renderer.SetPosition(1,destination);
        }

        /// <summary>
        /// Clears the rubber-band line and returns every fixed segment to the pool. The traced path
        /// and answer text are left untouched.
        /// </summary>
        void ResetLineObject(){
            if(m_lineRenderer != null){
                m_lineRenderer.SetVertexCount(0);
            }
            if(m_fixedLineRenderers != null){
                foreach(var item in m_fixedLineRenderers){
                    item.SetVertexCount(0);
                    ReleaseLineObject(item.gameObject);
                }
                m_fixedLineRenderers.Clear();
            }
        }

        void ResetNotFixedLine(){
            if(m_lineRenderer != null){
                m_lineRenderer.SetVertexCount(0);
            }
        }

        /// <summary>
        /// Appends btn to the path. With no last button it starts a new path: the old path, text
        /// and lines are cleared and no segment is drawn. Otherwise btn must be a grid neighbour of
        /// the last button, or nothing happens. This method does not check for cells already on the
        /// path; callers do that.
        /// </summary>
        void TraceNewChara(TraceCharaButton btn,bool playTraceAnim = false,bool playScaleAnim = true){
            if(!m_isEnableTrace){return;}
            if(m_lastTraceButton == null){
                m_currentTraceButtons.Clear();
                m_currentAnswer.Length = 0;
                ResetLineObject();

                m_lastTraceButton = btn;
                m_currentTraceButtons.Add(btn);
                m_currentAnswer.Append(btn.GetText());
                return;
            }

            // The shift binds tighter than &, so this tests btn's bit against the last button's
            // neighbour mask.
            ulong isChecked = NEIGHBOR_BIT_BOARD[m_lastTraceButton.Id] & LEFT_BIT >> btn.Id;

            if(isChecked == 0){
                return;
            }

            if(playTraceAnim){
                DrawFixedLine(m_lastTraceButton.transform.position,btn.transform.position,false,true,true);
            }else{
                DrawFixedLine(m_lastTraceButton.transform.position,btn.transform.position,false,true,false);
            }
            
            m_lastTraceButton = btn;
            m_currentTraceButtons.Add(btn);
            m_currentAnswer.Append(btn.GetText());
            btn.OnTraceChara(playScaleAnim);
        }

        bool CheckAlreadyTrace(TraceCharaButton btn){
            int index = m_currentTraceButtons.IndexOf(btn);
            if(index >= 0){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Trims the path back to btn, keeping btn, by resetting all buttons and lines and
        /// replaying the kept entries through TraceNewChara without animation. If btn is not on the
        /// path, only the reset happens.
        /// </summary>
        void ReTrace(TraceCharaButton btn){
            ResetLineObject();
            foreach(var item in m_traceButtons){
                item.Reset();
            }

            if(!CheckAlreadyTrace(btn)){
                return;
            }

            // Clearing the last button makes the first replayed entry take TraceNewChara's
            // start-new-path branch.
            m_lastTraceButton = null;
            m_currentAnswer.Length = 0;

            // A copy is needed because TraceNewChara appends to m_currentTraceButtons while the
            // loop reads the old order.
            var currentTraceButtons = new List<TraceCharaButton>(m_currentTraceButtons);
            
            int index = m_currentTraceButtons.IndexOf(btn);
            m_currentTraceButtons.Clear();
            for(int i = 0; i <= index; ++i){
                TraceNewChara(currentTraceButtons[i],false,false);
            }
        }

        /// <summary>
        /// The guide is shown during the Quiz state, or during Pre once the entry tween has
        /// finished.
        /// </summary>
        void Update(){
            if(quizMan != null){
                if( (quizMan.GetState() == QuizManager.State.Quiz ) || ( quizMan.GetState() == QuizManager.State.Pre && m_alreadyDonePreTween )){
				
				    m_guide.SetActive(true);
                }else{
				    m_guide.SetActive(false);
                }
            }else{
                m_guide.SetActive(false);
            }

            //タイムアップなどでクイズが終了助したら、無理やり終了させる
            if(quizMan != null){
            // If the quiz leaves the Quiz state mid-drag, the finger is forced to RELEASED so
            // GetCorrectState can judge the partial answer.
            if(quizMan.GetState() != QuizManager.State.Quiz && m_currentFingerState == FINGER_STATE.TRACING){
                ResetNotFixedLine();
                SetFingerState(FINGER_STATE.RELEASED);
                }
            }
        }

        /// <summary>
        /// answer[0] is the correct text and answer[1] the dummy letters. When the data has already
        /// been shuffled, its stored seed is reused so the same layout is rebuilt; otherwise the
        /// current seed is used and saved afterwards.
        /// </summary>
        public override void Setup(QuizData _data) {
            var data = _data;
			//基本情報保存
            m_correctText = data.answer[0];
            
            var pieceList = new List<char>(data.answer[0].ToCharArray());
            var noMatchList = new List<char>(data.answer[1].ToCharArray());
            
            //ここでシードを指定して、シャッフルを同一にする
            int randomSeed = UnityEngine.Random.seed;
            if(data.isDoneShuffle){
                randomSeed = data.shuffleSeed;
            }
            
            // The global seed is set before both GetCorrectCharaPos and the shuffle in Init, so
            // both follow from it.
            UnityEngine.Random.seed = randomSeed;
            m_correctCharaPos = GetCorrectCharaPos(pieceList.Count);
            m_dummyCharaPos = GetDummyPosFromCorrectPos(m_correctCharaPos,TRACE_BUTTON_NUM);

            //ダミー文字を判定させるための条件
            SetState(STATE.NOT_ENTRIED);     

            // カレイド・ジャスティス使ったクイズか判定
            m_isExAwakeSupporterQuiz = (_data.exAwakeSupporterId != 0);
            // The special-quiz window is only switched on here; nothing in this class switches it
            // off.
            if( m_isExAwakeSupporterQuiz == true && m_windowExAwSpt != null ){
                m_windowExAwSpt.SetActive( true );
            }
            
		    // Traceの初期化
            Init(pieceList,noMatchList,m_correctCharaPos,m_dummyCharaPos,
                new OnCharaTraceStart(_OnCharaTraceStart),
                new OnCharaTrace(_OnCharaTrace),
                new OnCharaTap(_OnCharaTap),
                new OnCharaRelease(_OnCharaRelease),
                _data
            );
            
            data.shuffleSeed = randomSeed;
            data.isDoneShuffle = true;
        }

        /// <summary>
        /// True only while the manager exists, is in the Quiz state and no special answer is
        /// running or finished.
        /// </summary>
        bool IsQuizState(){
            if(quizMan == null || quizMan.GetState() != QuizManager.State.Quiz) {
                return false;
            }

            if(m_currentState == STATE.SS_ANSWER ||
               m_currentState == STATE.SS_ANSWER_FINISHED ){
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the button holding answer letter index, or null if the index or its cell is out
        /// of range.
        /// </summary>
        TraceCharaButton GetCorrectButtonFromIndex(int index){
            if(index < 0 || index >= m_correctCharaPos.Count){
                return null;
            }
            
            int charaPos = m_correctCharaPos[index];
            
            if(charaPos < 0 || charaPos >= m_traceButtons.Length){
                return null;
            }
            return m_traceButtons[charaPos];
        }
        #region Callback from TraceCharaButton

        /// <summary>
        /// A press on the first answer letter starts a new path. A press on a cell already on the
        /// path trims the path to that cell and resumes from it. Any other press clears the path
        /// and answer text and returns false. Every button and line is reset first in all cases.
        /// </summary>
        bool _OnCharaTraceStart(TraceCharaButton btn){ 
            
            if(!IsQuizState()){return false;}
            
            SetFingerState( FINGER_STATE.TRACING );

            ResetLineObject();

            m_lastTraceButton = null;

            foreach(var item in m_traceButtons){
                item.Reset();
            }

            if(btn.StringIndex == 0 && btn.IsCorrectChara){
                TraceNewChara(btn);
                return true;
            }

            if(CheckAlreadyTrace(btn)){
                ReTrace(btn);
                return true;
            }else{
                m_currentTraceButtons.Clear();
                m_currentAnswer.Length = 0;
            }

            return false;
        }

        /// <summary>
        /// Called when the drag passes over a button. Dragging back onto the second-to-last button
        /// undoes the last step; other cells already on the path are ignored. A new cell is added
        /// only once a path has started.
        /// </summary>
        void _OnCharaTraceComplete(TraceCharaButton btn){
            
            if(!IsQuizState()){return;}

            if(btn == m_lastTraceButton){
                return;

            }
            if(CheckAlreadyTrace(btn)){
                if(m_currentTraceButtons.Count >= 2 && btn == m_currentTraceButtons[m_currentTraceButtons.Count-2]){
                    m_lastTraceButton.Reset();
                    ReTrace(btn);
                }
                return;
            }

            if(m_lastTraceButton != null){
                TraceNewChara(btn);
            }
        }

        /// <summary>
        /// Handles each drag position by hit-testing the button under it, then drawing the
        /// rubber-band line. The line is drawn only while the last button still has a free
        /// neighbour that is unused and visible; otherwise it is cleared.
        /// </summary>
        void _OnCharaTrace(Vector3 pos) {
            if(!IsQuizState()){return;} 

            var btn = this.TryRaycast<TraceCharaButton>(pos);
            if(btn != null){
                _OnCharaTraceComplete(btn);
            }

            if(m_lastTraceButton != null){
                ulong nbb = 0x000000000000;
                for(int i = 0; i < m_traceButtons.Length; ++i){
                    if(m_currentTraceButtons.Contains(m_traceButtons[i]) ||
                        !m_traceButtons[i].gameObject.activeInHierarchy){

                        nbb |= LEFT_BIT >> m_traceButtons[i].Id;
                    }
                }
                var list = SearchNextAvailablePos(nbb,m_lastTraceButton.Id);
                if(list.Count == 0){
                    ResetNotFixedLine();
                    return;
                }

                // z is forced to 0 so the line end sits on the touch plane whatever depth the
                // input carried.
                DrawLine(m_lastTraceButton.transform.position,new Vector3(pos.x,pos.y,0));
            }
        }

        /// <summary>
        /// Tap input. Tapping the last cell of a path of two or more removes it. Tapping an earlier
        /// cell trims the path to that cell. Tapping a single-cell path does nothing. A new cell is
        /// added with animation, and if no path exists the first answer letter is traced
        /// automatically first.
        /// </summary>
        void _OnCharaTap(TraceCharaButton btn){ 

            if(!IsQuizState()){return;}

            SetFingerState( FINGER_STATE.RELEASED );
            
            if(CheckAlreadyTrace(btn)){
                int index = m_currentTraceButtons.IndexOf(btn);
                if(index > 0 && index == m_currentTraceButtons.Count - 1){
                    ReTrace(m_currentTraceButtons[index-1]);
                }else if(index < m_currentTraceButtons.Count - 1){
                    ReTrace(m_currentTraceButtons[index]);
                }
                return;
            }

            // Finger state is RELEASED at this point, so Incorrect here means the current text is
            // wrong; the red segments from the last release go back to the normal colour.
            if(GetCorrectState() ==  CorrectState.Incorrect){
                if(m_fixedLineRenderers != null){
                    foreach(var item in m_fixedLineRenderers){
                        var col = LINE_COLOR_FIX;
                        item.SetColors(col,col);
                    }
                }
            }

            if(m_lastTraceButton == null && m_currentAnswer.Length == 0){
                TraceNewChara(m_firstCorrectButton);
            }

            TraceNewChara(btn,true);
        }

        /// <summary>
        /// On release the rubber-band line is cleared. If the text then differs from the answer,
        /// every fixed segment turns red and a sound plays.
        /// </summary>
        void _OnCharaRelease(Vector3 pos){
            if(!IsQuizState()){
                return;
            }

            SetFingerState( FINGER_STATE.RELEASED);

            if(m_lineRenderer != null){
                m_lineRenderer.SetVertexCount(0);
            }

            if(GetCorrectState() ==  CorrectState.Incorrect){
                if(m_fixedLineRenderers != null){
                    foreach(var item in m_fixedLineRenderers){
                        var col = LINE_COLOR_INCORRECT;
                        item.SetColors(col,col);
                    }
                }
                soundMan.PlaySE(SoundManager.SE.Dead);
            }
        }
        #endregion
        #region Physics

        GameObject TryRaycast(Vector3 rayOrigin) {
            RaycastHit hit = new RaycastHit();
            // Casts along +z from the touch point and returns the first object hit, or null.
            if (Physics.Raycast(rayOrigin, Vector3.forward, out hit)) {
                // TouchMarkerはZ値が0なのでこの判定基準でもOK
                return hit.transform.gameObject;
            }else{
                return null;
            }

        }

        T TryRaycast<T>(Vector3 rayOrigin) where T : Component {
            var obj = TryRaycast(rayOrigin);
            if (obj == null) return null;
            return obj.GetComponent<T>();
        }
        #endregion

        /// <summary>
        /// Returns the first inactive pooled object after reactivating it; otherwise it loads and
        /// creates a new line prefab. New objects join the pool only when ReleaseLineObject is
        /// called.
        /// </summary>
        GameObject GetLineObject(){
            var pool_cnt = m_pooledLineObjects.Count;
            for(int i = 0;i < pool_cnt;i++){
                if(!m_pooledLineObjects[i].activeInHierarchy){
                    m_pooledLineObjects[i].SetActive(true);
                    return m_pooledLineObjects[i];
                }
            }

            UnityEngine.Object obj = Resources.Load(PATH_PREFAB_LINE);
            return (GameObject)Instantiate(obj);
        }

        void ReleaseLineObject(GameObject line){
            m_pooledLineObjects.Add(line);
            line.SetActive(false);
        }
		#region override photo
		/// <summary>
		/// The cross mark pops up to 0.9 scale over 0.5 s after the delay, then shrinks back to 0
		/// starting one second later.
		/// </summary>
		protected override void CreateBatuPanel( Transform parent, float delay )
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/sprBatu" ) );
			obj.transform.parent = parent;
			obj.transform.localPosition = new Vector3( -75, 3.5f, -10 );
			obj.transform.localScale = new Vector3( 0, 0, 0 );
			
			iTween.ScaleTo( obj.gameObject, iTween.Hash( 
				"x", 0.9f, 
				"y", 0.9f,
                "z", 0.9f,
				"time", 0.5f,
				"delay", delay, 
				"easetype", iTween.EaseType.easeOutBack
			));
			iTween.ScaleTo( obj.gameObject, iTween.Hash( 
				"x", 0.0f, 
				"y", 0.0f,
                "z", 0.0f,
				"time", 0.5f,
				"delay", 1.0f+delay, 
				"easetype", iTween.EaseType.easeInBack
			));
		}
		
		/// <summary>
		/// Same pop-in and shrink as the cross mark; the created object is also kept in
		/// m_maruObject.
		/// </summary>
		protected override void CreateMaruPanel( Transform parent, float delay )
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/sprMaru" ) );
			obj.transform.parent = parent;
			obj.transform.localPosition = new Vector3( -75, 3.5f, -10 );
			obj.transform.localScale = new Vector3( 0, 0, 0 );
			
			iTween.ScaleTo( obj.gameObject, iTween.Hash( 
				"x", 0.9f, 
				"y", 0.9f,
                "z", 0.9f,
				"time", 0.5f,
				"delay", delay, 
				"easetype", iTween.EaseType.easeOutBack
			));
			iTween.ScaleTo( obj.gameObject, iTween.Hash( 
				"x", 0.0f, 
				"y", 0.0f,
                "z", 0.0f,
				"time", 0.5f,
				"delay", 1.0f+delay, 
				"easetype", iTween.EaseType.easeInBack
			));
			m_maruObject = obj;
		}
		
		#endregion
		
		
		/// <summary>
		/// After the delay, hides every button not on the player's path and the active hint lines,
		/// adds the correct-answer effect, then replays the player's path with the correct-line
		/// style.
		/// </summary>
		IEnumerator _PlayCorrect(float delay){
            yield return new WaitForSeconds(delay);

		    //ここで正解画像が出る
		    //TraceChara系統の回答ボタンが引っ込む感じで。

            int buttonCount = m_traceButtons.Length;

            for(int i = 0;i < buttonCount;i++){
                if(!m_currentTraceButtons.Contains(m_traceButtons[i])){
                    m_traceButtons[i].gameObject.SetActive(false);
                }
            }
            
            if( m_isExAwakeSupporterQuiz == false ){
                m_hintLines.SetActive( false );
            } else {
                m_hintLinesExAwSpt.SetActive( false );
            }

            var correctFlashObj = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_CORRECT_EFFECT));
            correctFlashObj.transform.parent = this.transform;
            correctFlashObj.transform.localPosition = new Vector3(0,0,-3.5f);

            StartCoroutine(_PlayAutoTrace(new Action(OnCompletePlayAutoTrace),true));
        }

        /// <summary>
        /// Clears the player's lines, hides the hint lines and dummy buttons, then auto-traces the
        /// correct path so only answer cells remain.
        /// </summary>
        void PlayIncorrect(){
            ResetLineObject();

            if(m_isExAwakeSupporterQuiz == false){
                m_hintLines.SetActive( false );
            } else {
                m_hintLinesExAwSpt.SetActive( false );
            }

            int count = m_dummyCharaPos.Count;

            for(int i = 0; i < count; ++i){
                m_traceButtons[m_dummyCharaPos[i]].gameObject.SetActive(false);
            }
            
            StartCoroutine(_PlayAutoTrace(new Action(OnCompletePlayAutoTrace),false));
        }

        /// <summary>
        /// Draws a thick segment between each pair of consecutive answer letters, following the
        /// player's path when _isCorrect is true. Each segment grows over its duration and then
        /// pops the next answer button. Segments are stored in the correct or fixed list at the
        /// same index as their first cell, which OnUpdateMoveAnimation needs to find them.
        /// </summary>
        IEnumerator _PlayAutoTrace(Action _callback = null,bool _isCorrect = false){
            if(_isCorrect){
                soundMan.PlaySE(SoundManager.SE.Summon);
            }

            for(int i = 0;i < m_correctCharaPos.Count - 1;i++){
                var fixedLineObject = GetLineObject();
                
                Vector3 from = GetCorrectButtonFromIndex(i).transform.position;
                Vector3 to = GetCorrectButtonFromIndex(i+1).transform.position;

                if(_isCorrect){
                    from = m_currentTraceButtons[i].transform.position;
                    to = m_currentTraceButtons[i+1].transform.position;
                }
                
                var tr = fixedLineObject.transform;
                tr.parent = this.transform;
                tr.position = from;
                tr.localScale = Vector3.one;

                var fixedLineRenderer = fixedLineObject.GetComponent<LineRenderer>();
                //判定で色変えに対応するため。
                if(_isCorrect){
                    m_correctLineRenderers.Add(fixedLineRenderer);
                }else{
                    m_fixedLineRenderers.Add(fixedLineRenderer);
                }
                fixedLineRenderer.SetWidth(LINE_WIDTH_CORRECT,LINE_WIDTH_CORRECT);
                var col = LINE_COLOR_FIX;
                if(_isCorrect){
                    col = LINE_COLOR_CORRECT;
                }
                fixedLineRenderer.SetColors(col,col);
                
                            
                float currentTime = 0;
                float duration = DURATION_LINE_ANIME;
                // Long answers keep the total near 0.4 s. For example, 8 letters give 0.05 s per
                // segment, so 7 segments take 0.35 s.
                if(m_correctCharaPos.Count > 4){
                    duration = 0.4f/m_correctCharaPos.Count;
                }

                while(currentTime < duration){
                    currentTime += Time.deltaTime;
                    var ratio = (currentTime/duration < 1) ? currentTime/duration : 1;
                    var destination = (to - from) * ratio;
                    UpdateLinePosition(fixedLineRenderer,destination);
                    yield return null;
                }

                GetCorrectButtonFromIndex(i+1).OnTraceChara(true);
            }

            if(_callback != null){
                _callback();
            }
        }

        /// <summary>
        /// Runs after the auto trace. It lines the path's buttons up in one row at y 0, moving the
        /// first directly and the others with their segments attached. On a correct answer it adds
        /// the magic circle and, for answers under six letters, the circle mark on the first
        /// button.
        /// </summary>
        void OnCompletePlayAutoTrace(){
            m_firstCorrectButton.DisableMarker();
            if(GetCorrectState() == CorrectState.Correct ){
                CreateMagic();
            }

            var destinationPos = new List<Vector3>();

            for(int i = 0; i < m_correctCharaPos.Count; ++i){
                destinationPos.Add(new Vector3(GetAnswerShowXPos(m_correctCharaPos.Count,i),0,-3f));
            }
            for(int i = 0; i < m_correctCharaPos.Count; ++i){
                if(i == 0){
                    MoveAnimation(GetCorrectState() == CorrectState.Correct ? m_currentTraceButtons[i].gameObject : GetCorrectButtonFromIndex(i).gameObject,destinationPos[i],0.3f);
                    if(GetCorrectState() == CorrectState.Correct && m_correctCharaPos.Count < 6){
                        CreateMaruPanel(m_currentTraceButtons[i].transform,0.3f);
                    }
                    continue;
                }

                if(GetCorrectState() == CorrectState.Correct){
                    MoveAnimationWithLine(m_currentTraceButtons[i],m_currentTraceButtons[i-1],destinationPos[i],0.3f);
                }else{
                    MoveAnimationWithLine(GetCorrectButtonFromIndex(i),GetCorrectButtonFromIndex(i-1),destinationPos[i],0.3f);
                }
            }
        }

        /// <summary>
        /// Example: 4 letters use layout 3, giving x of -126, -42, 42, 126. Lengths below 3 use
        /// layout 2 (-84, 0, 84). Lengths over 6 use layout 5, and letters past index 5 share the
        /// last x.
        /// </summary>
        float GetAnswerShowXPos(int _length,int _index){
            int i = Mathf.Clamp(_length-1,2,5);
            int j = Mathf.Clamp(_index,0,5);
			
            return ANSWER_SHOW_LEFT_POS_X[i] + ANSWER_SHOW_DISTANCE_X[i] * j;
        }

        void CreateMagic(){
            GameObject _obj = (GameObject)Instantiate( Resources.Load( PATH_PREFAB_MAGIC_CIRCLE ) );

            var _tr = _obj.transform;

            _tr.parent = transform;
            _tr.localScale = Vector3.one * 1.5f;
            _tr.localPosition = Vector3.back * 2.5f;
        }
        
        void MoveAnimation(GameObject obj,Vector3 toPos,float time = 0.1f){
            iTween.MoveTo(obj,iTween.Hash(
                "position",toPos,
                "time",time,
                "isLocal",true,
                "easetype",iTween.EaseType.easeInOutQuad
            ));
        }

        //fix line with parent trace

        void MoveAnimationWithLine(TraceCharaButton button,TraceCharaButton nextButton,Vector3 toPos,float time = 0.1f){
            // iTween calls OnUpdateMoveAnimation on this object every frame and once at the end,
            // passing the moving button and the previous one.
            var list = new List<TraceCharaButton>();
            list.Add(button);
            list.Add(nextButton);
            iTween.MoveTo(button.gameObject,iTween.Hash(
                "position",toPos,
                "time",time,
                "isLocal",true,
                "easetype",iTween.EaseType.easeInOutQuad,
                "onupdate","OnUpdateMoveAnimation",
                "onupdateparams",list,
                "onupdatetarget",gameObject,
                "oncomplete","OnUpdateMoveAnimation",
                "oncompleteparams",list,
                "oncompletetarget",gameObject
            ));
        }

        /// <summary>
        /// Keeps the segment between the previous button and the moving one attached while they
        /// move. The segment is re-anchored at the moving button and pointed back at the previous
        /// one. Its index is the previous button's place in the path for a correct answer, or its
        /// answer index otherwise. Both line lists are updated when they hold that index.
        /// </summary>
        void OnUpdateMoveAnimation(List<TraceCharaButton> list){
            if(list == null || list.Count < 2){
                return;
            }

            var button = list[0];
            var nextButton = list[1];
            int index = GetCorrectState() == CorrectState.Correct ? m_currentTraceButtons.IndexOf(nextButton) : nextButton.StringIndex;

            if(m_fixedLineRenderers.Count > index){
                LineRenderer renderer = m_fixedLineRenderers[index];
                renderer.transform.position = button.transform.position;
                Vector3 destinationPos = nextButton.transform.position - button.transform.position;
                UpdateLinePosition(renderer,destinationPos);
            }

            if(m_correctLineRenderers.Count > index){
                LineRenderer renderer = m_correctLineRenderers[index];
                renderer.transform.position = button.transform.position;
                Vector3 destinationPos = nextButton.transform.position - button.transform.position;
                UpdateLinePosition(renderer,destinationPos);
            }
        }


        public override int GetSelectNo() { return m_selectID; }

        public override void SelectIncorrectID() { }
        public override bool AddSelectID(int select_id) {
            m_selectID = select_id;
            return true;
        }

        /// <summary>
        /// The answer is judged only after a release and not after time-up. A finished special
        /// answer counts as correct; everything else stays unsettled.
        /// </summary>
        public override CorrectState GetCorrectState() {

            if (m_currentFingerState == FINGER_STATE.RELEASED && m_currentState != STATE.TIMEUP) {
                return (IsCorrectAnswer()) ? CorrectState.Correct : CorrectState.Incorrect;
            }

            if (m_currentState == STATE.SS_ANSWER_FINISHED) {
                return CorrectState.Correct;
            }

            return CorrectState.Unsettled;
        }
        bool IsCorrectAnswer() {
            return m_correctText.Equals(m_currentAnswer.ToString());
        }

        /// <summary>
        /// Each button starts 1000 units to the right and slides back to its x over 0.3 s after a
        /// short delay. The guide flag is set at 0.3 s and the hint lines appear at 0.5 s.
        /// </summary>
        public override void EnterAnswers() {
            // アニメーションで出現
            StartCoroutine(_ActivateTitle(0.3f));
            
            int buttonCount = m_traceButtons.Length;
            for (int i = 0; i < buttonCount; ++i) {
                var tr = m_traceButtons[i].transform;
                var trX = tr.localPosition.x;
                tr.localPosition = new Vector3(trX + 1000, tr.localPosition.y,tr.localPosition.z );
                iTween.MoveTo(m_traceButtons[i].gameObject, iTween.Hash(
                    "x", trX,
                    "time", 0.3f,
                    "delay", DURATION_LINE_ANIME,
                    "easetype", iTween.EaseType.easeInOutQuart));
            }

            StartCoroutine(_DrawHintLines(0.5f));
        }

        IEnumerator _ActivateTitle(float delay){
            yield return new WaitForSeconds(delay);
            m_alreadyDonePreTween = true;
        }
        
        
        IEnumerator _DrawHintLines(float _delay){
            yield return new WaitForSeconds(_delay);

            if(m_isExAwakeSupporterQuiz == false){
                m_hintLines.SetActive(true);
            } else {
                m_hintLinesExAwSpt.SetActive(true);
            }
        }

        /// <summary>
        /// Deactivates each button's children and moves the button 2000 units up.
        /// </summary>
        public override void EscapeAnswers(){
            int buttonCount = m_traceButtons.Length;
            for(int i = 0;i < buttonCount;i++){
                Utils.DeactivateChildren(m_traceButtons[i].gameObject);
                m_traceButtons[i].transform.localPosition += Vector3.up * 2000;
            }
        }
        /// <summary>
        /// Enables taps on every button and trace input, and moves the question out of NOT_ENTRIED.
        /// </summary>
        public override void OnEntry() {
            int buttonCount = m_traceButtons.Length;
            for(int i = 0;i < buttonCount;i++){
                m_traceButtons[i].EnableTap();
            }
            m_isEnableTrace = true;
            SetState(STATE.UNSETTLED);
        }
        public override void OnAnswer(bool is_correct) {
            m_guide.SetActive(false);
            
            if(is_correct){
                StartCoroutine(_PlayCorrect(0.2f));
            }else{
                PlayIncorrect();
            }
        }
        public override void OnTimeUp() {
            m_guide.SetActive(false);
            // TIMEUP is set before PlayIncorrect so GetCorrectState reports Unsettled rather than
            // judging a partial path during the replay.
            SetState(STATE.TIMEUP);
            PlayIncorrect();
        }
        public override void Correct() {}
        public override void Incorrect() {}

        public override List<GameObject> GetSSAnswerTargetList() {
            // Clearing the guard here lets the next OnSS_Answer_CallBack act once.
            m_alreadyDoneCallBack = false;

            var list = new List<GameObject>();
            // Only dummy cells that are still visible are returned.
            foreach(var item in m_dummyCharaPos){
                if(!m_traceButtons[item].gameObject.activeInHierarchy){continue;}
                list.Add(m_traceButtons[item].gameObject);
            }
            return list;
        }
        /// <summary>
        /// Counts buttons active in the hierarchy, answer and dummy cells alike.
        /// </summary>
        public override int GetActiveAnswersNum() {
            int count = 0;
                foreach(var btn in m_traceButtons){
                    if(btn.gameObject.activeInHierarchy){
                       
                        count++;
                    }
                }
            
            return count;
        }
        public override int GetCorrectAnswersNum() {
            return m_correctCharaPos.Count;
        }

        //CANCELが押された時に呼ばれる
        public void OnCancelPressed(){
            // Calls Restart on every button, if they have been created.
            if(m_traceButtons != null){
                foreach(var item in m_traceButtons){
                    item.Restart();
                }
            }
        }
        /// <summary>
        /// Acts only on the first call after GetSSAnswerTargetList; later calls return at once.
        /// </summary>
        public override void OnSS_Answer_CallBack() {
            if(!m_alreadyDoneCallBack){
                m_alreadyDoneCallBack = true;
            }else{
                return;
            }

            SetState(STATE.SS_ANSWER);
            ForceToAnswer();
            return;
        }

        /// <summary>
        /// Fills the path and answer text with the answer buttons in order without drawing lines,
        /// then marks the special answer finished so GetCorrectState reports Correct.
        /// </summary>
        void ForceToAnswer(){
            ResetLineObject();
            m_currentAnswer.Length = 0;
            m_currentTraceButtons.Clear();
            for(int i = 0;i < m_correctCharaPos.Count;i++){
               m_currentTraceButtons.Add(GetCorrectButtonFromIndex(i));
                m_currentAnswer.Append(GetCorrectButtonFromIndex(i).GetText());
            }
            SetState(STATE.SS_ANSWER_FINISHED);

        }

        /// <summary>
        /// Trims the path back to the first answer letter if it is on the path; otherwise only
        /// resets all buttons and lines.
        /// </summary>
        public override void OnSS_AnswerCut_CallBack() {
            ReTrace(m_firstCorrectButton);
        }
    
        public override void OnMenuPressed()
        {
        }

	}

}
