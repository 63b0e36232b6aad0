/*
 * Builds and runs a line-matching quiz. Setup splits each non-empty answer string at "_" into a
 * left text and a right text, and creates one button per text: left buttons get even ids, and the
 * next odd id is their correct partner. It places the buttons in rows shuffled by a seed that is
 * stored back into the quiz data. Taps come back through OnButtonTapCallback, which remembers the
 * first button and, on a tap on the other side, joins the two through ConnectLine; that call first
 * detaches either button's earlier partner, so a new connection replaces old ones. GetCorrectState
 * stays Unsettled until every left button is paired. OnAnswer and OnTimeUp lock the buttons and
 * run timed coroutines that slide the left column, pop marks and redraw the correct lines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quiz{
    public class LineMatching : Base{
        /// <summary>
        /// Tracks the quiz phase; SetBallAuraObject reads it to pick colors. It stays UNKNOWN until
        /// Setup sets CHOOSE_ANSWER, and OnAnswer or OnTimeUp move it to FINISH_ANSWER or TIMEUP.
        /// </summary>
        enum STATE {
            UNKNOWN = -1,
            CHOOSE_ANSWER,
            FINISH_ANSWER,
            TIMEUP,
        }

        private const int ANSWER_BUTTON_ROW = 4;
        private const int ANSWER_BUTTON_COL = 2;

        private const string DIVISION_CHARA = "_";

        /// <summary>
        /// Local x of the left and right button columns. BUTTON_LEFT_MOVE_POS_X is where
        /// MoveForShowCorrect_IncorrectPanel slides the left column once the quiz ends.
        /// </summary>
        private const float BUTTON_LEFT_POS_X = -165f;
        private const float BUTTON_RIGHT_POS_X = 158f;
        private const float BUTTON_LEFT_MOVE_POS_X = -93f;

        /// <summary>
        /// Sentinel meaning no button is waiting for a second tap; it is also the value that
        /// ResetPrevId restores.
        /// </summary>
        private const int DEFAULT_PREV_TAPPED_BUTTON_INDEX = -1;

        /// <summary>
        /// Layout tables indexed by min(pair count, 4) - 1. A row's y is TOP_POS_Y[i] - row *
        /// HEIGHT_INTERVAL[i]. For 3 pairs, i = 2 gives rows at 85, 0 and -85; for 4 pairs, rows
        /// sit at 105, 35, -35 and -105. With one pair, the only row sits at 0.
        /// </summary>
        readonly float[] TOP_POS_Y = new float[]{  0f,  60f,  85f,  105f };
        readonly float[] HEIGHT_INTERVAL  = new float[]{  0f,  120f,  85f,  70f };

        /// <summary>
        /// Set by the first OnSS_Answer_CallBack after GetSSAnswerTargetList clears it, so later
        /// callbacks in the same round are ignored.
        /// </summary>
        bool alreadyDoneCallBack;

        /// <summary>
        /// Id of the first button of a tap pair, or DEFAULT_PREV_TAPPED_BUTTON_INDEX while no tap
        /// is pending.
        /// </summary>
        private int m_PrevTappedId = DEFAULT_PREV_TAPPED_BUTTON_INDEX;
        /// <summary>
        /// All buttons, indexed by id: 2k is the left text of pair k and 2k+1 its right text. The
        /// array is filled in Setup and read by nearly every other method.
        /// </summary>
        private LineMatchButton[] m_ButtonObjects;

        /// <summary>
        /// Button whose marker is currently shown. It is cleared by ReleaseCurrentButton when a
        /// line is connected, and OnMenuPressed forwards to it.
        /// </summary>
        private LineMatchButton m_CurrentTapButton = null;

        public delegate void OnTapCallBack(LineMatchButton lmButton);

        /// <summary>
        /// Row-to-id maps: m_DescListLeft[row] is the id of the left button drawn in that row, top
        /// first. Code that must visit buttons in screen order goes through these lists instead of
        /// through id order.
        /// </summary>
        private int[] m_DescListLeft;
        private int[] m_DescListRight;

        /// <summary>
        /// Number of pairs, equal to the count of non-empty answer strings. IsAllSetLine compares
        /// against it.
        /// </summary>
        private int m_PareNum;

        private STATE m_CurrentState = STATE.UNKNOWN;

        private void ResetPrevId()
        {
               m_PrevTappedId = DEFAULT_PREV_TAPPED_BUTTON_INDEX;
        }
        private void SetState(STATE _s)
        {
               m_CurrentState = _s;
        }

        private LineMatching.STATE GetCurrentState()
        {
               return m_CurrentState;
        }

        /// <summary>
        /// Base setup runs first, then the tap state and the callback flag are reset before Setup
        /// can be called.
        /// </summary>
        protected override void Awake(){
            base.Awake();
            InitParams();
        }

        private void InitParams()
        {
               ResetPrevId();
               alreadyDoneCallBack = false;
        }

        public override void Setup(QuizData _data){

            // The state is set before the early returns, so a quiz with no valid pairs still
            // reports CHOOSE_ANSWER. In that case m_ButtonObjects stays null, or empty when
            // parsing fails.
            SetState(STATE.CHOOSE_ANSWER);
            QuizData data = _data;

            // 対の数を取得
            m_PareNum = GetPareCount( data.answer );
            // Each pair yields two buttons: for example, 3 pairs give 6 buttons with ids 0 to 5.
            int answerNum = m_PareNum * 2;

            if (m_PareNum <= 0)
                return;

            // ボタンを生成
            m_ButtonObjects = new LineMatchButton[answerNum];
            UnityEngine.Object prefab = Resources.Load("Prefabs/Quest/Quiz_LineMatch/LineMatchingButton");

            // 回答文字列を解析する
            string[] parsedAnswer = ParseAnswer( data.answer, m_PareNum, answerNum );

            if (parsedAnswer == null)
                return;

            // シャッフル処理
            int _seed = UnityEngine.Random.seed;
            if (data.isDoneShuffle)
            {
                _seed = data.shuffleSeed;
            }
            UnityEngine.Random.seed = _seed;

            // Two independent permutations of 0..m_PareNum-1, one per column.
            // shuffledSequenceNumbersLeft[k] is the row for pair k's left button.
            int[] shuffledSequenceNumbersLeft = GetShuffledSequenceArray( m_PareNum, m_PareNum ).ToArray();
            int[] shuffledSequenceNumbersRight = GetShuffledSequenceArray( m_PareNum, m_PareNum ).ToArray();

            // The seed is saved and the data is flagged only after both permutations are drawn, so
            // a later Setup reproduces the same two draws.
            data.shuffleSeed = _seed;
            data.isDoneShuffle = true;

            m_DescListLeft = new int[m_PareNum];
            m_DescListRight = new int[m_PareNum];

            for ( int index = 0; index < m_PareNum; index++ )
            {
                // Pair k uses ids 2k (left) and 2k+1 (right). Each id is passed to Init as the
                // other's correct partner.
                int listIndex = 2*index;
                int listIndex2 = 2*index+1;

                // Inverts the permutation. If pair 0's left button lands in row 2, then
                // m_DescListLeft[2] = 0.
                m_DescListLeft[shuffledSequenceNumbersLeft[index]] = listIndex;
                m_DescListRight[shuffledSequenceNumbersRight[index]] = listIndex2;

                // ボタンを生成してセットする
                int i = Mathf.Min(m_PareNum,TOP_POS_Y.Length)-1;

                // 生成
                // left
                GameObject leftObject  = (GameObject)Instantiate( prefab );
                // right
                GameObject rightObject = (GameObject)Instantiate( prefab );

                // 親をセット
                leftObject.transform.parent = transform;
                rightObject.transform.parent = transform;

                // The component is fetched from each fresh instance; the prefab is expected to
                // carry a LineMatchButton.
                m_ButtonObjects[listIndex] = leftObject.GetComponent<LineMatchButton>();
                m_ButtonObjects[listIndex2] = rightObject.GetComponent<LineMatchButton>();

                // 座標をセット
                m_ButtonObjects[listIndex].transform.localPosition = new Vector3( BUTTON_LEFT_POS_X, TOP_POS_Y[i] - shuffledSequenceNumbersLeft[index]*HEIGHT_INTERVAL[i] , -2f );      // Left 側のボタン配置

                // 回答文をセットする ( positionId は、意識しなくていいけど決められた配列から見て何番目かってもの。ボタンの座標と同意)
                m_ButtonObjects[listIndex].Init( this, OnButtonTapCallback, listIndex, listIndex2,  shuffledSequenceNumbersLeft[index], parsedAnswer[listIndex], true );

                // Left 側のAuraをセットする
                LineMatchButton.COLOR_ID auraColorId = m_ButtonObjects[listIndex].Convert_Int2ColorID(shuffledSequenceNumbersLeft[index]);
                m_ButtonObjects[listIndex].InstantiateDecidedAura( auraColorId );


                // 座標をセット
                m_ButtonObjects[listIndex2].transform.localPosition = new Vector3( BUTTON_RIGHT_POS_X, TOP_POS_Y[i] - shuffledSequenceNumbersRight[index]*HEIGHT_INTERVAL[i] , -2f );      // Right 側のボタン配置


                // 回答文をセットする ( positionId は、意識しなくていいけど決められた配列から見て何番目かってもの。ボタンの座標と同意)
                m_ButtonObjects[listIndex2].Init( this, OnButtonTapCallback, listIndex2, listIndex, shuffledSequenceNumbersRight[index] , parsedAnswer[listIndex2], false );

            }


        }

        // 対のつながり情報の総数を返す
        private int GetPareCount( string[] strArray )
        {
            int count = 0;
            foreach ( string eachStr in strArray )
            {
                if ( !String.IsNullOrEmpty(eachStr) )
                {
                    count++;
                }
            }

            return count;
        }

        // 選択肢の文字列を解析する
        private string[] ParseAnswer( string[] AnswerStrArray, int pareNum, int answerNum  )
        {
            string[] ansStrArray = new string[answerNum];
            int count = 0;

            // 対の数だけ計算する
            foreach ( string eachStr in AnswerStrArray )
            {
                if ( !String.IsNullOrEmpty(eachStr) )
                {
                    // 回答文を分解する
                    string[] ansPareStr = eachStr.Split( DIVISION_CHARA.ToCharArray() );

                    // 区切りが不正だった場合
                    if ( ansPareStr.Length < 2 )
                    {
                        return null;
                    }

                    ansStrArray[2*count] = ansPareStr[0];
                    ansStrArray[2*count+1] = ansPareStr[1];


                    count++;
                }
            }

            // 期待する対の数と、回答をパースした数で、数が合わなかった場合
            if ( count != pareNum )
            {
                return null;
            }

            return ansStrArray;
        }

        // 指定個数の最大値未満の整数で構成したシャッフル済み配列を返す
        // length: シャッフルする配列の要素数
        // MaxValue: シャッフルする配列の最大数
        // 戻り値 : 要素代入された配列(List)
        private List<int> GetShuffledSequenceArray( int length, int MaxValue)
        {
            if ( MaxValue < length )
            {
                return null;
            }

            List<int> shuffleArray = new List<int>();
            List<int> array = new List<int>();

            for ( int index = 0; index<MaxValue;index++)
            {
                array.Add(index);
            }

            // シャッフル処理
            int number;
            int num;
            for ( int count = 0; count < length ; count++ )
            {
                // Range with int arguments excludes its upper bound, so num is always a valid
                // index into the remaining pool.
                num = UnityEngine.Random.Range( 0, array.Count);
                number = array[num];
                shuffleArray.Add(number);

                array.RemoveAt(num);
            }

            return shuffleArray;
        }

        // 条件を満たす線が指定対数分引かれているか
        private bool IsAllSetLine()
        {
            int count = 0;
            // Only left buttons are counted, so each line counts once even though both ends store
            // the partner.
            foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsLeft  && lmButton.HasPare() )
                {
                    count++;
                }
            }

            return (count == m_PareNum);
        }

        // 全問正解した時
        private bool IsCorrectAnswer()
        {
            // This is an AND over left buttons only. It starts as true, so with no left buttons
            // the result would be correct.
            bool isCorrect = true;

            foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsLeft )
                {
                    isCorrect &= lmButton.IsCorrect;
                }
            }

            return isCorrect;
        }

        //----------
        // Delegates
        #region callBack
        private void OnButtonTapCallback( LineMatchButton lmButton ){
            if ( m_PrevTappedId == DEFAULT_PREV_TAPPED_BUTTON_INDEX )
            {
                m_PrevTappedId = lmButton.GetId;
            }else
            {
                if( m_ButtonObjects[m_PrevTappedId].IsLeft != lmButton.IsLeft )
                {
                    // ConnectLine resets m_PrevTappedId when it finishes, so the next tap starts a
                    // new pair.
                    ConnectLine( m_PrevTappedId, lmButton.GetId  );
                }else
                {
                    // 前回Tap してたボタンをActiveにしていたマーカーを削除する
                    m_ButtonObjects[m_PrevTappedId].DestroyMarker();
                    m_PrevTappedId = lmButton.GetId;
                    m_CurrentTapButton = lmButton;

                    // 新しいボタンにマーカーを発生させる
                    lmButton.InstantiateMarker();
                }
            }
        }

        /// <summary>
        /// Clears the markers of every button in the tapped button's column, using the row list of
        /// that side. It then records lmButton as the current tap and also clears the previous
        /// current button's marker if it was on the same side.
        /// </summary>
        public void SwitchCurrentActiveMarker( LineMatchButton lmButton  )
        {
            // 同じ側のマーカーを削除する
            int[] currentDescList = lmButton.IsLeft ? m_DescListLeft : m_DescListRight;
            for ( int index = 0 ;index<currentDescList.Length; index++)
            {
                m_ButtonObjects[currentDescList[index]].DestroyMarker();
            }

            // まだ、ボタンを一度も押していないとき
            if ( m_CurrentTapButton == null )
            {
                m_CurrentTapButton = lmButton;
                return;
            }

            // 同じ側でボタン押しを反応させた時
            if ( m_CurrentTapButton.IsLeft == lmButton.IsLeft)
            {
                // 前回押しの状態から、押しボタンのマーカーを削除する
                m_CurrentTapButton.DestroyMarker();
            }

            m_CurrentTapButton = lmButton;

        }

        public void ReleaseCurrentButton()
        {
               m_CurrentTapButton = null;
        }

        #endregion

        // 以下、LineMatchButton へのインターフェイス


        // ボタン位置を返す
        public Vector3 GetButtonPosition(int index)
        {
               return m_ButtonObjects[index].transform.position;
        }

        public GameObject GetButtonObject(int index)
        {
               return m_ButtonObjects[index].gameObject;
        }
        // ----------
        // Operations

        public void ConnectLine( int _idFrom, int _idTo, bool isForce = false )
        {
               // _idFrom is the button that holds the line effect. The order of steps matters:
               // markers and tap state are cleared, old links are detached, the new pair ids are
               // stored, and only then is the line drawn.
               LineMatchButton from = m_ButtonObjects[_idFrom];
            LineMatchButton to = m_ButtonObjects[_idTo];

               // 強制セットされているボタンでは、操作をできないようにする
               if ( to.IsForceFixed )
               {
                   return;
               }

            // 押したボタンを非アクティブにする
            from.DestroyMarker();
            to.DestroyMarker();

            // 押したボタンを忘れさせる
            ReleaseCurrentButton();

            if ( m_PrevTappedId != DEFAULT_PREV_TAPPED_BUTTON_INDEX )
            {
                m_ButtonObjects[m_PrevTappedId].DestroyMarker();
            }

            // Detaching both ends first keeps the old partners from still pointing at these
            // buttons after SetPare overwrites the ids.
            CheckSetLine( from );
            CheckSetLine( to );

            // ボタン情報を更新
            SetPare( from, _idTo, isForce );
            SetPare( to, _idFrom, isForce );

            // 始点ボタンの線色を更新
            int posIndex = from.IsLeft ? from.GetPosId : to.GetPosId;
            from.SetLineEffect( from,to, posIndex, isForce, false );

            // Forced links also show the cover overlay on both buttons; SetPare has already fixed
            // and deactivated them.
            if ( isForce )
            {
                from.SetCorrectCoverButtonActive( true );
                to.SetCorrectCoverButtonActive( true );
            }


            if ( m_PrevTappedId != DEFAULT_PREV_TAPPED_BUTTON_INDEX )
            {
                ResetPrevId();
            }


        }


        // delay 秒後に線を引く
        public void ConnectLineWithDelay( int _idFrom, int _idTo, float delay , bool isForced = false)
        {
            StartCoroutine(DelayConnectLine(_idFrom, _idTo, delay, isForced ));
            }

        /// <summary>
        /// Adds frame time until delay is reached. When delay is 0 or less, the loop is skipped and
        /// ConnectLine runs inside the StartCoroutine call, before it returns.
        /// </summary>
        private IEnumerator DelayConnectLine( int _idFrom, int _idTo, float delay, bool isForce = false )
        {
            float time = 0f;

            while( time < delay )
            {
                time += Time.deltaTime;
                yield return null;
            }

            ConnectLine( _idFrom, _idTo, isForce );

        }



        /// <summary>
        /// If the button already has a line, clears it and fully resets the old partner. A left
        /// partner gets its row-colored aura back, matching the state Setup gives unpaired left
        /// buttons.
        /// </summary>
        void CheckSetLine( LineMatchButton lmButton ){
            if ( lmButton.IsSetLine )
            {
                int oldPareId = lmButton.GetPareId;
                lmButton.ResetLine();
                lmButton.ResetDecideAura();

                LineMatchButton oldPareLmButton = m_ButtonObjects[oldPareId];
                oldPareLmButton.ResetLine();
                oldPareLmButton.ResetButtonColor();
                oldPareLmButton.ResetDecideAura();
                oldPareLmButton.ResetBallSprite();

                if ( oldPareLmButton.IsLeft  )
                {
                    oldPareLmButton.InstantiateDecidedAura( oldPareLmButton.Convert_Int2ColorID(oldPareLmButton.GetPosId) );
                }


            }
        }

        /// <summary>
        /// Stores the partner id on one end only; callers must call it for both ends. When forced,
        /// the button is fixed and stops taking taps, and ConnectLine then refuses it as a target.
        /// </summary>
        void SetPare( LineMatchButton lmButton, int _pareId , bool isForced = false)
        {
            lmButton.SetPareId( _pareId );
               lmButton.SetLineFlag( );

               if ( isForced )
               {
                   lmButton.ForceFix();
                lmButton.DeactivateButton();
               }
        }

        public void SetBallAuraObject( LineMatchButton lmButton, bool showAnswer  )
        {
               // An unpaired button (GetPareId of -1) is treated as its own partner, so both
               // effect updates land on the same button.
               LineMatchButton pareButton = (lmButton.GetPareId != -1) ? m_ButtonObjects[lmButton.GetPareId]: lmButton;

            var def_Size = 0.66f;
            float angle_z = 0f;


               // 強制表示用の色を取得する
               if ( lmButton.IsForceFixed )
            {
                   LineMatchButton.COLOR_ID showId = ( GetCurrentState() == STATE.FINISH_ANSWER || GetCurrentState() == STATE.TIMEUP ) ?
                                                       LineMatchButton.COLOR_ID.CORRECT : LineMatchButton.COLOR_ID.INCORRECT;
                   lmButton.UpdateEffects( showId, def_Size, angle_z, true );
                   pareButton.UpdateEffects( showId, def_Size, angle_z, true );

                   return;
                }

            // 回答表示する時
            if ( showAnswer || GetCurrentState() == STATE.FINISH_ANSWER || GetCurrentState() == STATE.TIMEUP )
            {
                // そもそも、回答が無い場合
                if ( lmButton.GetPareId < 0 )
                {
                    pareButton = m_ButtonObjects[lmButton.GetCorrectId];
                }

                if ( lmButton.IsCorrect )
                {
                    lmButton.UpdateEffects( LineMatchButton.COLOR_ID.CORRECT, def_Size, angle_z, true );     // 正解の時、青色側のボールは正解色になる
                    pareButton.UpdateEffects( LineMatchButton.COLOR_ID.CORRECT, def_Size, angle_z, true );
                }else{

                    lmButton.UpdateEffects( LineMatchButton.COLOR_ID.INCORRECT, def_Size, angle_z, false );      // 不正解の時、青色側のボールも不正解色になる
                    pareButton.UpdateEffects( LineMatchButton.COLOR_ID.INCORRECT, def_Size, angle_z, false );
                }

            }else
            {
                // 設定した色に変更する
                LineMatchButton.COLOR_ID colorId = GetPareColorID( lmButton );

                lmButton.UpdateEffects(  colorId, def_Size, angle_z, true  );
                pareButton.UpdateEffects( colorId, def_Size , angle_z, true );
            }
        }


        // ボタンとそのペアのラインのアクティブ状態を切り替える。回答表示する時に使う
        public void SwitchLineActivation( LineMatchButton lmButton, bool active  )
        {
               // Unpaired buttons have no line to toggle, so the call does nothing.
               if ( lmButton.GetPareId < 0 )
               {
                   return;
               }

               LineMatchButton pareButton = m_ButtonObjects[lmButton.GetPareId];
               if ( active )
               {
                   lmButton.ActivateLineObject();
                pareButton.ActivateLineObject();
               }else
               {
                   lmButton.DeactivateLineObject();
                pareButton.DeactivateLineObject();
               }
        }

        /// <summary>
        /// Both ends of a pair resolve to the same color: the one derived from the left button's
        /// row id.
        /// </summary>
        public LineMatchButton.COLOR_ID GetPareColorID( LineMatchButton lmButton )
        {
            int pareId = lmButton.GetPareId;
               if ( pareId < 0 )
               {
                   return LineMatchButton.COLOR_ID.DEFAULT;
            }

               LineMatchButton pareButton = m_ButtonObjects[pareId];
               return lmButton.IsLeft ? lmButton.Convert_Int2ColorID(lmButton.GetPosId) :
                                       pareButton.Convert_Int2ColorID(pareButton.GetPosId);

        }

        #region override methods

        /// <summary>
        /// Instantiates the cross sprite under parent with zero scale. It grows to 0.9 over 0.5 s
        /// after delay, then shrinks back to 0 starting 1 s after delay, so it stays fully visible
        /// for about 0.5 s.
        /// </summary>
        protected override void CreateBatuPanel(Transform parent, float delay)
        {
            // パネルを作る
            GameObject parentObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
            parentObj.transform.parent = parent;
            parentObj.transform.localPosition = new Vector3(-102f, 3.5f, -10f);
            parentObj.transform.localScale = new Vector3(0f, 0f, 0f);

            iTween.ScaleTo(parentObj.gameObject, iTween.Hash("x", 0.9f, "y", 0.9f, "z", 0.9f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
            iTween.ScaleTo(parentObj.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));
        }

        /// <summary>
        /// Same pop-in and pop-out timing as CreateBatuPanel, using the circle sprite.
        /// </summary>
        protected override void CreateMaruPanel(Transform parent, float delay)
        {
            // パネルを作る
            GameObject parentObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
            parentObj.transform.parent = parent;
            parentObj.transform.localPosition = new Vector3(-102f, 3.5f, -10f);
            parentObj.transform.localScale = new Vector3(0f, 0f, 0f);

            iTween.ScaleTo(parentObj.gameObject, iTween.Hash("x", 0.9f, "y", 0.9f, "z", 0.9f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
            iTween.ScaleTo(parentObj.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));

            // 配下の部品でアニメーションを流すので、〇部分は参照取っておく
            m_maruObject = parentObj;
        }

        /// <summary>
        /// Starts _PlayCollect, which yields for one frame and ends.
        /// </summary>
        private void PlayCollect()
        {
            StartCoroutine(_PlayCollect());
        }

        private IEnumerator _PlayCollect()
        {
            yield return null;
        }
        #endregion

        // ボタンを定位置に配置する
        public override void EnterAnswers()
        {
            // iTween で、移動させる。
                for ( int _id = 0; _id < m_ButtonObjects.Length; _id++ )
                {
                    int descId = _id % 2 == 0 ? m_DescListLeft[_id/2] : m_DescListRight[_id/2];
                    LineMatchButton lmButton = m_ButtonObjects[descId];
                    Transform tr = lmButton.transform;

                float origin_x = tr.localPosition.x;    // 元の座標
                   float target_x = (_id % 2 == 0) ? tr.localPosition.x - 1000f : tr.localPosition.x + 1000f;  // 左右に大きく振ってある座標

                   tr.localPosition = new Vector3( target_x, tr.localPosition.y, tr.localPosition.z );     // 座標を設定する

                // The stagger follows the visit order: for 3 pairs, the delays run 0.1, 0.15, up
                // to 0.35 s, each move lasting 0.3 s.
                iTween.MoveTo( lmButton.gameObject, iTween.Hash( "x", origin_x ,  "time", 0.3f, "delay", 0.1f + (_id*0.05f), "easetype", iTween.EaseType.easeInOutQuart ) );

                }
        }


        /// <summary>
        /// Null components keep the object's current local value; the target is then tweened in
        /// local space.
        /// </summary>
        private void Set_iTween_POS_MoveTo( GameObject obj, float? x = null, float? y = null, float? z = null, float time = 0.1f, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad ){
            Vector3 prevPos = obj.transform.localPosition;

            if(x != null)
                prevPos.x = (float)x;
            if(y != null)
                prevPos.y = (float)y;
            if(z != null)
                prevPos.z = (float)z;

             iTween.MoveTo( obj, iTween.Hash("position",prevPos, "time",time, "isLocal",true, "easetype",easeType) );
         }

        private void Set_iTween_X_ScaleTo( GameObject obj, float scale, float time, iTween.EaseType easeType  )
        {
            iTween.ScaleTo(obj.gameObject, iTween.Hash("x", scale, "time", time, "easetype", easeType));
        }


        /// <summary>
        /// A single selected number has no meaning here, so -1 is returned.
        /// </summary>
        public override int GetSelectNo()
        {
               // LMQは無効
            return -1;
        }

        // 「誤っている」ものを描画する
        public override void SelectIncorrectID()
        {
        }


        /// <summary>
        /// The id is ignored and the call always reports success.
        /// </summary>
        public override bool AddSelectID(int select_id)
        {
            return true;
        }

        public override CorrectState GetCorrectState(){

            // Correctness is only judged once every pair has a line; a partly linked board stays
            // Unsettled.
            if ( IsAllSetLine() )
            {
                   return IsCorrectAnswer() ? CorrectState.Correct : CorrectState.Incorrect;
            }

            return CorrectState.Unsettled;
        }


        // 回答した時
        public override void EscapeAnswers()
        {
        }

        public override void OnEntry()
        {
        }

        /// <summary>
        /// Locks every button and colors it by correctness. Two coroutines then start, both waiting
        /// 0.5 s: one slides the left column, and the other shows the circle or cross marks.
        /// Correct-answer lines are redrawn only when the answer was wrong.
        /// </summary>
        public override void OnAnswer( bool is_collect)
        {
               SetState(STATE.FINISH_ANSWER);

               foreach ( LineMatchButton lmButton in m_ButtonObjects )
               {
                   lmButton.DeactivateButton();
                   lmButton.DestroyMarker();
                lmButton.ResetButtonPosition();
                // This runs after the state becomes FINISH_ANSWER, so the line color reflects the
                // final result.
                lmButton.UpdateLineColor();   // ここ、正誤判定が入ったとたんだからここでいいはず。
                lmButton.ResetDecideAura();

                   // 正誤判定
                LineMatchButton.COLOR_ID colorId = lmButton.IsCorrect ? LineMatchButton.COLOR_ID.CORRECT : LineMatchButton.COLOR_ID.INCORRECT;

                lmButton.UpdateEffects( colorId, 0.66f, 0f , lmButton.IsCorrect);

               }

               float move_wait = 0.2f;
               float OK_Batu_InstWaitTime = 0.5f;      // OK/Batuの判定タイミングを図る

            StartCoroutine( MoveForShowCorrect_IncorrectPanel( move_wait, OK_Batu_InstWaitTime ) );
               StartCoroutine( ShowCorrect_IncorrectMark( move_wait, OK_Batu_InstWaitTime ) );

               if ( is_collect )
            {
                PlayCollect();
            }else{
                // 不正解の時だけ正解を表示する。
                ShowOnlyIncorrectAnswerEffect( OK_Batu_InstWaitTime + move_wait );
            }
        }

        // 位置を正解の位置にうつす前。表示液の入れ替え前に線を飛ばす
        private IEnumerator MoveForShowCorrect_IncorrectPanel( float moveTime, float StartWaitTime )
        {

            yield return new WaitForSeconds( StartWaitTime );

            foreach( LineMatchButton lmButton in m_ButtonObjects )
            {
                // 線を作る処理の強制中断
                lmButton.ForceResetLineUpdateCoroutine();

                if ( ! lmButton.IsLeft )
                {
                    continue;
                }

                Vector3 pos = lmButton.transform.localPosition;
                pos.x  = BUTTON_LEFT_MOVE_POS_X;
                iTween.MoveTo( lmButton.gameObject, iTween.Hash("position", pos , "time",moveTime, "isLocal",true, "easeType", iTween.EaseType.easeOutQuad, "onupdate", "UpdateTargetLinePos" , "onupdateparams", lmButton, "onupdatetarget", this.gameObject ));
            }

        }

        // 回答を表示するため左右の位置を調整する。
        private void MoveHorizontalPosition( float moveTime )
        {
            foreach( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsLeft )
                {
                    continue;
                }

                Vector3 pos = lmButton.transform.localPosition;
                pos.y = m_ButtonObjects[lmButton.GetCorrectId].transform.localPosition.y;
                iTween.MoveTo( lmButton.gameObject, iTween.Hash("position", pos , "time",moveTime, "isLocal",true, "easeType", iTween.EaseType.easeOutQuad ));

            }
        }

        // 線のスプライトのPositionを変更する
        private void UpdateTargetLinePos( LineMatchButton lmButton )
        {
            LineMatchButton pareButton = m_ButtonObjects[lmButton.GetCorrectId];

            if ( lmButton.HasLineRenderer() )
            {
                lmButton.UpdateLinePosition( lmButton.GetBallPos(), pareButton.GetBallPos(), 1f );
            }

            if ( pareButton.HasLineRenderer( ) )
            {
                pareButton.UpdateLinePosition( pareButton.GetBallPos(), lmButton.GetBallPos(), 1f );
            }

        }

        /// <summary>
        /// Same end sequence as OnAnswer, but the state becomes TIMEUP and the correct answers are
        /// always shown.
        /// </summary>
        public override void OnTimeUp()
        {
            SetState(STATE.TIMEUP);

            foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                lmButton.DeactivateButton();
                lmButton.DestroyMarker();

                lmButton.ResetButtonPosition();
                lmButton.UpdateLineColor();   // ここ、正誤判定が入ったとたんだからここでいいはず。
                lmButton.ResetDecideAura();

                // 正誤判定
                LineMatchButton.COLOR_ID colorId = lmButton.IsCorrect ? LineMatchButton.COLOR_ID.CORRECT : LineMatchButton.COLOR_ID.INCORRECT;
                lmButton.UpdateEffects(colorId, 0.66f, 0f , lmButton.IsCorrect);
            }

            float move_wait = 0.2f;
            float OK_Batu_InstWaitTime = 0.5f;      // OK/Batuの判定タイミングを図る

            StartCoroutine( MoveForShowCorrect_IncorrectPanel( move_wait, OK_Batu_InstWaitTime ) );
               StartCoroutine( ShowCorrect_IncorrectMark( move_wait, OK_Batu_InstWaitTime ) );

               ShowOnlyIncorrectAnswerEffect( move_wait + OK_Batu_InstWaitTime );

        }

        // 不正答の時のみ、正答演出を行う
        private void ShowOnlyIncorrectAnswerEffect( float delatStartTime = 0f )
        {
            // At 0 every line starts at delatStartTime; a positive value would stagger them by row
            // index.
            float delays = 0f; // 線を引く間隔

            foreach ( LineMatchButton lmButton in m_ButtonObjects )
               {
                if ( lmButton.IsForceFixed || lmButton.IsCorrect )
                   {
                    continue;
                   }

                   // 不正解のものを消す
                lmButton.ResetLine();
               }


            LineMatchButton lmButtonCorrect;

            for ( int i = 0; i < m_DescListLeft.Length ; i++ )
            {
                   lmButtonCorrect = m_ButtonObjects[m_DescListLeft[i]];

                   // 正解のもの（bool、ID指定）は再度引く
                   if ( lmButtonCorrect.IsForceFixed || !lmButtonCorrect.IsLeft  || lmButtonCorrect.IsCorrect )
                {
                    continue;
                }

                StartCoroutine( DrawLineWithDelay( lmButtonCorrect, delatStartTime + i*delays, false, true ) );
            }

        }

        // Correct/Incorrect のFontImage を表示する
        private IEnumerator ShowCorrect_IncorrectMark( float delayTime , float StartWaitTime )
        {
            yield return new WaitForSeconds( StartWaitTime );

            int count = 0;
            float dispDelayTime = 0.1f;

            for ( int i = 0; i < m_DescListLeft.Length ; i++ )
            {
                   // IDだけ取得する
                LineMatchButton lmButton = m_ButtonObjects[m_DescListLeft[i]];

                   // 右側にあるやつは除外
                if ( ! lmButton.IsLeft )
                {
                    continue;
                }

                if ( lmButton.IsCorrect )
                   {
                       CreateMaruPanel( lmButton.transform, delayTime + count*dispDelayTime );       // 攻略ボタンのアニメーション呼ぶ
                   }else
                   {
                       CreateBatuPanel( lmButton.transform, delayTime + count*dispDelayTime );       // 攻略ボタンのアニメーション呼ぶ
                   }

                count++;
            }

        }

        public override void Correct(){}

        public override void Incorrect(){}

        /// <summary>
        /// Returns the unfixed left buttons minus one. The loop stops once it holds one fewer than
        /// GetActiveAnswersNum: with 4 active it returns 3. With 1 active, count never equals 0, so
        /// that button is returned. With none, the list is empty and null is returned.
        /// </summary>
        public override List<GameObject> GetSSAnswerTargetList()
        {
               // ボタン押した回数初期化
               alreadyDoneCallBack = false;

            int causionDone = GetActiveAnswersNum();

            int count =0;
            List<GameObject> objList = new List<GameObject>();

            foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsForceFixed || !lmButton.IsLeft   )
                {
                    continue;

                }

                objList.Add( lmButton.gameObject );
                   count++;

                // ボタンを１つ除いたあとの数を貯めたら終わる。
                if ( count == causionDone - 1 )
                {
                    break;
                }
            }

            return objList.Count >= 1 ? objList: null;
        }

        /// <summary>
        /// Every unfixed left button, or null when there are none.
        /// </summary>
        public List<GameObject> GetLeftSideButtonObjectList( )
        {
            List<GameObject> objList = new List<GameObject>();

            foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsForceFixed || !lmButton.IsLeft   )
                {
                    continue;

                }

                objList.Add( lmButton.gameObject );
            }

            return (objList.Count >= 1 ? objList : null);
        }

        /// <summary>
        /// Left buttons not yet force-fixed, meaning the pairs still open to the player.
        /// </summary>
        public override int GetActiveAnswersNum()
        {
               int count = 0;
               foreach ( LineMatchButton lmButton in m_ButtonObjects )
            {
                if ( lmButton.IsLeft && !lmButton.IsForceFixed )
                   {
                       count++;
                   }
                }

            return count;
        }

        /// <summary>
        /// The whole board counts as one answer.
        /// </summary>
        public override int GetCorrectAnswersNum()
        {
            return 1;
        }


        /// <summary>
        /// Only the first call after GetSSAnswerTargetList changes the flag; repeats return without
        /// effect.
        /// </summary>
        public override void OnSS_Answer_CallBack()
        {
            if ( ! alreadyDoneCallBack )
            {
                alreadyDoneCallBack = true;
            }else
            {
                return;
            }

        }


        /// <summary>
        /// Clears every unfixed line, then draws the correct line for each unfixed left row,
        /// top-down when isDesc is true and bottom-up otherwise. With isAutoCorrect false, each
        /// drawn pair is stored and force-fixed. With it true, lines are only drawn.
        /// </summary>
        public void ForceAllMatch( bool isDesc = true, bool isAutoCorrect = false  )
        {
               foreach ( LineMatchButton lmButton in m_ButtonObjects )
               {
                if ( lmButton.IsForceFixed )
                   {
                    continue;
                   }

                   // 固定されていない線を消す
                lmButton.ResetLine();

               }

               // Zero delay step, so every row begins drawing on the next frame whichever order is
               // used.
               float delays = 0f; // 線を引く間隔

               LineMatchButton lmButtonCorrect;

               if ( isDesc )
               {
                   for ( int i = 0; i < m_DescListLeft.Length ; i++ )
                   {
                       lmButtonCorrect = m_ButtonObjects[m_DescListLeft[i]];

                       // 固定済み・右側のものは除外
                       if ( lmButtonCorrect.IsForceFixed || !lmButtonCorrect.IsLeft )
                       {
                           continue;
                       }

                       StartCoroutine( DrawLineWithDelay( lmButtonCorrect , i * delays, true, isAutoCorrect  ) );
                   }
               }else
               {
                   for ( int i = m_DescListLeft.Length-1; 0 <= i ; i-- )
                   {
                       lmButtonCorrect = m_ButtonObjects[m_DescListLeft[i]];

                       // 固定済み・右側のものは除外
                       if ( lmButtonCorrect.IsForceFixed || !lmButtonCorrect.IsLeft )
                       {
                           continue;
                       }

                       StartCoroutine( DrawLineWithDelay( lmButtonCorrect , i * delays, true, isAutoCorrect  ) );
                   }
               }
        }

        // ボタン同士を線でつなぐ
        private IEnumerator DrawLineWithDelay( LineMatchButton lmButton, float delay = 0.2f , bool isForced = false, bool isAutoCorrect = false )
        {
            float time = 0f;

            int correctPareId = lmButton.GetCorrectId;
               LineMatchButton pareObj = m_ButtonObjects[correctPareId];

            while( time < delay )
            {
                yield return null;
                time += Time.deltaTime;
            }

            // The color row comes from the left end, as in ConnectLine.
            int posIndex = lmButton.IsLeft ? lmButton.GetPosId : pareObj.GetPosId;
            lmButton.SetLineEffect( lmButton, pareObj, posIndex, isForced, isAutoCorrect);

               yield return new WaitForSeconds(0.1f);

               // 正答演出の場合は、ここから下の処理はしない
               if ( isAutoCorrect )
               {
                   yield break;
               }

               // Stores both ends so IsAllSetLine and the per-button correctness see the pair.
               // When isForced is true, both ends are also locked.
               SetPare( lmButton, correctPareId, isForced );
               SetPare( pareObj, lmButton.GetId , isForced ) ;

        }

        public void Finish()
        {
        }

        public void OnCancelPressed()
        {
        }

        public void ResetAnswer()
        {
        }

        public override void OnSS_AnswerCut_CallBack(){}

        /// <summary>
        /// Lets the currently marked button react to the menu opening, since its marker can still
        /// be active while a coroutine runs.
        /// </summary>
        public override void OnMenuPressed()
        {
            // コルーチンの活動中に、前の CurrentTap してたボタンのマーカーを削除しなければならない
            if ( m_CurrentTapButton != null )
            {
                m_CurrentTapButton.OnMenuButtonPressed();
            }
        }
    }
}
