/*
 * Runs a panel quiz in which the player either taps numbered panels in ascending order (COUNTUP)
 * or picks the values that m_divisionValue divides evenly (MOD). Setup reads the quiz data, loads
 * optional correct and incorrect effect templates, generates values through Shuffle and
 * GetRandomValue, then lays out a grid of CountUpElementNumber panels that report taps to
 * OnPressedButton. Each tap is checked against m_currentIdx or m_correctValue, plays a sound and
 * an effect, and either advances progress or charges a time penalty through the reduce callback.
 * When every target is found, AllCorrect disables the panels, bumps a quest counter and fires the
 * finished callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz
{
    public class CountUpQuiz : Base
    {
        /// <summary>
        /// Only the starting value of m_panelCount; Setup replaces it with the panel count from the
        /// quiz data.
        /// </summary>
        public static readonly int BUTTON_NUM = 9;
        public static readonly float PER_LINE_COUNT = 3;
        public static readonly int DEFAULT_PARTICAL_SCALE_ADJUST = 200;
        public static readonly float DEFAULT_PARTICAL_POS_Z = -100;

        public static readonly int DEFAULT_PANEL_WIDTH = 434;					//表示するパネル全体の幅
        public static readonly int DEFAULT_PANEL_HEIGHT = 293;					//表示するパネル全体の高さ
        public static readonly int DEFAULT_PANEL_X_SPACE = 10;				//パネル同士の間の広さ（横）
        public static readonly int DEFAULT_PANEL_Y_SPACE = 8;				//パネル同士の間の広さ（縦）

        public static readonly string BUTTON_NAME = "Answer_";

        /// <summary>
        /// Key looked up in the special quiz's other asset names to find the effect prefab; the
        /// next two names are the child objects cloned as correct and incorrect effects.
        /// </summary>
        public static readonly string ASSETKEY_CORRECT_EFFECT = "a";
        public static readonly string ASSETKEY_CORRECT_EFFECT_CORRECT = "Correct";
        public static readonly string ASSETKEY_CORRECT_EFFECT_INCORRECT = "InCorrect";

        /// <summary>
        /// Called with m_reduceTime on every wrong tap; while no callback is set, wrong taps cost
        /// no time.
        /// </summary>
        private System.Action<float> m_reduceASTimeCallback;
        private float m_reduceTime;
        private System.Action m_finishedCallback;

        /// <summary>
        /// orderNo is the panel's rank in the ascending value list before shuffling, so in COUNTUP
        /// mode it is the tap order the player must follow.
        /// </summary>
        public struct CountUpData
        {
            public int orderNo;
            public int targetValue;
            public CountUpData(int _orderNo,int _targetValue)
            {
                orderNo = _orderNo;
                targetValue = _targetValue;
            }
        }

        private enum QUIZ_TYPE
        {
            COUNTUP = 1,
            MOD = 2,
        }

        private CountUpElementBase[] m_countUpElementes;
        /// <summary>
        /// Generated values indexed by rank, ascending; m_correctValue holds the MOD-mode answers
        /// still untapped, and entries are removed as they are found.
        /// </summary>
        private int[] m_targetValue;
        private List<int> m_correctValue = new List<int>();

        private List<CountUpData> m_countUpDataList = new List<CountUpData>();

        private QUIZ_TYPE m_type = QUIZ_TYPE.COUNTUP;
        private GameObject m_correctEffectObj;
        private GameObject m_incorrectEffectObj;

        private int m_panelCount = BUTTON_NUM;//パネルの数

        private QuizData m_quizData;
        int m_answerCount;
        int m_divisionValue;
        

        /// <summary>
        /// In COUNTUP mode, the orderNo of the next panel to tap; it is advanced only in that mode,
        /// so MOD taps keep the base sound pitch.
        /// </summary>
        int m_currentIdx;
        bool m_isFinish;
        /// <summary>
        /// Panel cell width from Setup, reused to scale effect particles in OnPressedButton.
        /// </summary>
        float m_particalWidth;
        /// <summary>
        /// Multiplied on each correct tap after the first: the first plays at 1, the second at
        /// 1.06, the third at 1.06 × 1.12 ≈ 1.187.
        /// </summary>
        float m_currentPitch = 1f;

        public override void Setup(QuizData data)
        {
            m_quizData = data;
            m_reduceTime = m_quizData.reduceTime;
            
            m_type = (QUIZ_TYPE)m_quizData.subGenreId;
            m_panelCount = m_quizData.panelCount;
            m_answerCount = m_quizData.correctCount;
            m_divisionValue = m_quizData.divisionValue;

            // Effects are loaded only when the skill holder list exists, the asset key is present
            // and the holder has the prefab; otherwise both templates stay null and taps show no
            // effect.
            if (BattleSkillManager.I.SkillHolderList != null)
            {
                SpQuizData spQuizData = GameManager.GetInstance().GetCurrentSpQuizData();
                if (spQuizData.qteData.otherAssetNames.ContainsKey(ASSETKEY_CORRECT_EFFECT))
                {
                    string effectPlayName = Utils.MakeSingleQteEffectString(spQuizData.qteData.otherAssetNames[ASSETKEY_CORRECT_EFFECT]);
                    if (BattleSkillManager.I.SkillHolderList.ContainsKey(effectPlayName))
                    {
                        GameObject effectObj = (GameObject)Instantiate(BattleSkillManager.I.SkillHolderList[effectPlayName].Resource);
                        effectObj.transform.parent = this.transform;
                        Transform childTransform = effectObj.transform.FindChild(ASSETKEY_CORRECT_EFFECT_CORRECT);
                        if (childTransform != null)
                        {
                            m_correctEffectObj = childTransform.gameObject;
                        }
                        childTransform = effectObj.transform.FindChild(ASSETKEY_CORRECT_EFFECT_INCORRECT);
                        if (childTransform != null)
                        {
                            m_incorrectEffectObj = childTransform.gameObject;
                        }
                        // The prefab copy is parented under the quiz and hidden; its two children
                        // are kept only as templates cloned on each tap.
                        effectObj.SetActive(false);
                    }
                }
            }

            // Both arrays must be sized before Shuffle, because GetRandomValue writes
            // m_targetValue by index.
            m_countUpElementes = new CountUpElementBase[m_panelCount];
            m_targetValue = new int[m_panelCount];
            // Columns per row are floor(sqrt(panelCount)); 9 panels give 3, while 10 panels also
            // give 3 and spill into a fourth row.
            int width = (int)Mathf.Sqrt(m_panelCount);

            Shuffle();

            //パネル基本データの生成
            float size_x = m_particalWidth =  (DEFAULT_PANEL_WIDTH - ((width + 1) * DEFAULT_PANEL_X_SPACE)) / width;
            // Sizes use integer division before becoming floats: with width 3, x is (434 - 40) / 3
            // = 131 and y is (293 - 32) / 3 = 87, giving steps of 141 and 95.
            float size_y = (DEFAULT_PANEL_HEIGHT - ((width + 1) * DEFAULT_PANEL_Y_SPACE)) / width;
            float space_x = size_x + DEFAULT_PANEL_X_SPACE;
            float space_y = size_y + DEFAULT_PANEL_Y_SPACE;

            float add_pos_x = 0f;
            float add_pos_y = 0f;
            // Even widths have no middle cell, so every position is shifted by half a panel.
            if (width % 2 == 0)
            {
                add_pos_x = size_x / 2f;
                add_pos_y = size_y / 2f;
            }

            float pos_x = 0f;
            float pos_y = 0f;
			for(int i = 0;i < m_panelCount;i++)
			{
				GameObject target = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz_CountUp/CountUpElement"));
				target.transform.parent = this.transform;
				// Column and row are offset by floor(width / 2) to spread cells around zero; for
				// width 3, i = 4 sits at (0, 0) and i = 0 at (-141, -95).
				pos_x = (i % width - Mathf.FloorToInt(width / 2f) ) * space_x + add_pos_x;
				pos_y = (Mathf.FloorToInt(i / width) - Mathf.FloorToInt(width / 2f)) * space_y + add_pos_y;
				target.transform.localPosition = new Vector3(pos_x,pos_y, -1f);
				target.name = BUTTON_NAME + i;
                CountUpElementNumber cueNumber = target.GetComponent<CountUpElementNumber>();
                // Panel i takes the i-th entry of the shuffled list, so values land on random
                // cells.
                cueNumber.Initialize(OnPressedButton, m_countUpDataList[i],new Vector3(size_x,size_y,1));
                m_countUpElementes[i] = cueNumber;
				
			}
        }

        public void SetReduceASTimeCallback(System.Action<float> callback)
        {
            m_reduceASTimeCallback = callback;
        }

        public void SetFinishedCallback( System.Action callback)
        {
            m_finishedCallback = callback;
        }

        //列のシャッフル
        private void Shuffle()
        {
            m_countUpDataList.Clear();
            int min = m_quizData.min;
            int max = m_quizData.max;
            int span = m_quizData.span;

            GetRandomValue(min, max, span);

            // Pairs each rank with its value, then shuffles so grid position no longer reveals the
            // order.
            for (int i = 0; i < m_panelCount; ++i)
            {
                CountUpData data = new CountUpData(i, m_targetValue[i]);
                m_countUpDataList.Add(data);
            }
            Utils.ShuffleList(m_countUpDataList);
        }

        private void GetRandomValue(int min, int max, int span)
        {
            m_correctValue.Clear();
            // Seeds Unity's shared random state from the clock ticks, truncated to int.
            int seed = (int)System.DateTime.Now.Ticks;
            UnityEngine.Random.seed = seed;

            List<int> correctIndex = new List<int>();
            // MOD mode first picks which loop iterations become divisible answers: a start in [0,
            // panelCount - answerCount), then steps drawn from [1, num). With 9 panels and 3
            // answers, a start of 2 gives num = floor(7 / 3) = 2, so every step is 1 and
            // iterations 2, 3 and 4 are chosen.
            if (m_type == QUIZ_TYPE.MOD)
            {
                int corrInde = UnityEngine.Random.Range(0, m_panelCount - m_answerCount);
                correctIndex.Add(corrInde);
                int num = Mathf.FloorToInt((m_panelCount - corrInde) / (float)m_answerCount);
                for (int i = 1; i < m_answerCount; ++i)
                {
                    corrInde += UnityEngine.Random.Range(1, num);
                    correctIndex.Add(corrInde);
                }
            }

            int currentValue;
            int currentMin;
            int nextValue;
            for (int i = 0; i < m_panelCount; ++i)
            {
                // Values are drawn from the largest down: each lies in [currentMin, max) and then
                // becomes the next max, while currentMin reserves span per remaining panel. With
                // min 1, span 5 and 9 panels, the first draw is at least 41 and the next lies in
                // [36, first), so m_targetValue ends up ascending.
                currentMin = min + (m_panelCount - 1 - i) * span;
                currentValue = UnityEngine.Random.Range(currentMin, max);
                if (m_type == QUIZ_TYPE.MOD)
                {

                    // Chosen iterations are moved onto a multiple of m_divisionValue and recorded
                    // as answers; the others are moved off multiples, both through GetNextNumber.
                    if (correctIndex.Contains(i))
                    {
                        if (currentValue % m_divisionValue != 0)
                        {
                            currentValue = GetNextNumber(true, currentValue, currentMin, max);
                        }
                        m_correctValue.Add(currentValue);
                    }
                    else
                    {
                        if (currentValue % m_divisionValue == 0)
                        {
                            currentValue = GetNextNumber(false, currentValue, currentMin, max);
                        }
                    }
                }
                // Iteration i fills index panelCount - 1 - i, so the first and largest value is
                // stored last.
                m_targetValue[m_panelCount - 1 - i] = max = currentValue;
            }
        }

        /// <summary>
        /// Scans upward from min to max inclusive and returns the first value with the wanted
        /// divisibility that m_targetValue does not already hold; if none qualifies, currentValue
        /// comes back unchanged.
        /// </summary>
        private int GetNextNumber(bool isNoRemainder, int currentValue, int min, int max)
        {
            int retValue = currentValue;
            for (int i = min; i <= max; ++i)
            {
                if (isNoRemainder && i % m_divisionValue == 0 && Array.IndexOf(m_targetValue, i) < 0)
                {
                    retValue = i;
                    break;
                }
                else if (!isNoRemainder && i % m_divisionValue != 0 && Array.IndexOf(m_targetValue, i) < 0)
                {
                    retValue = i;
                    break;
                }
            }
            return retValue;
        }
        
        /*
         * Quizで必須の関数
         */
        public bool IsFinished()
        {
            return m_isFinish;

        }

        /// <summary>
        /// After this, OnEntry does nothing, every panel is locked, and the clear is counted in the
        /// quest manager.
        /// </summary>
        public void Finish()
        {
            m_isFinish = true;

            SetButtonDisEnable();
            IncrementQuizCount();
        }
        void SetButtonDisEnable()
        {
            for (int i = 0; i < m_panelCount; ++i)
            {
                CountUpElementBase button = m_countUpElementes[i];
                button.SetTouchEnable(false,true);
            }
        }
        
		public override void Correct()
		{
		}


		/*
		 * BaseのOnエントリー
		 */
        public override void OnEntry()
        {
            if (m_isFinish)
            {
                return;
            }

            for (int i = 0; i < m_panelCount; ++i)
            {
                CountUpElementBase button = m_countUpElementes[i];
                button.Enter();
            }
        }

        public void AllCorrect()
        {
            Finish();
            if (m_finishedCallback != null)
            {
                m_finishedCallback();
            }
        }

        private void OnPressedButton(CountUpElementBase selectButton)
        {
            GameObject effectObj = null;
            bool isCorrect = false;
            if (m_type == QUIZ_TYPE.COUNTUP)
            {
                // In COUNTUP a tap is right only on the panel whose rank equals m_currentIdx; in
                // MOD any value still in m_correctValue counts.
                if (m_currentIdx == selectButton.GetOrderNo())
                {
                    isCorrect = true;
                }
            }
            else
            {
                if (m_correctValue.Contains(selectButton.GetValue()))
                {
                    isCorrect = true;
                }
            }

            if (isCorrect)
            {
                if (m_currentIdx == 1)
                {
                    m_currentPitch *= 1.06f;                    
                }
                else if (m_currentIdx > 1)
                {
                    m_currentPitch *= 1.12f;
                }
                SoundManager.GetInstance().PlayPitch(SoundManager.SE.OK_1, m_currentPitch);
                
                selectButton.SetSelect(true);
                if (m_correctEffectObj != null)
                {
                    effectObj = (GameObject)Instantiate(m_correctEffectObj);
                }
                // COUNTUP ends when the index reaches panelCount; MOD ends when the last answer is
                // removed from m_correctValue.
                if (m_type == QUIZ_TYPE.COUNTUP)
                {
                    ++m_currentIdx;
                    if (m_currentIdx == m_panelCount)
                    {
                        AllCorrect();
                    }
                }
                else
                {
                    m_correctValue.Remove(selectButton.GetValue());
                    if (m_correctValue.Count == 0)
                    {
                        AllCorrect();
                    }
                }
            }
            else
            {
                SoundManager.I.PlaySE(SoundManager.SE.NG);

                if (m_incorrectEffectObj != null)
                {
                    effectObj = (GameObject)Instantiate(m_incorrectEffectObj);
                }
                // The wrong panel is re-enabled so it can be tapped again.
                selectButton.ReEnableButton();
                if (m_reduceASTimeCallback != null)
                {
                    m_reduceASTimeCallback(m_reduceTime);
                }
            }

            if (effectObj != null)
            {
                //パーティクルのサイズの調整
                ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    float size = particle.startSize;
                    // Start size scales with panel width over 200; at width 131, a size of 10
                    // becomes 6.55.
                    size = (size * m_particalWidth) / DEFAULT_PARTICAL_SCALE_ADJUST;

                    particle.startSize = size;
                }


                {
                    Vector3 pos = selectButton.GetPosition();
                    // The effect follows the tapped panel's position but is set to a fixed depth
                    // of -100.
                    pos.z = DEFAULT_PARTICAL_POS_Z;
                    effectObj.transform.position = pos;
                }
            }
        }

        public override Type GetQuizType()
        {
            return Type.PanelQTE;
        }

        /// <summary>
        /// COUNTUP clears add to CountUpDarkCount and others to CountUpLightCount; nothing is
        /// counted without a quest manager.
        /// </summary>
        void IncrementQuizCount()
        {
            QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
            if (questManager == null)
            {
                return;
            }
            if (m_type == QUIZ_TYPE.COUNTUP)
            {
                questManager.CountUpDarkCount += 1;
            }
            else
            {
                questManager.CountUpLightCount += 1;
            }
        }

        public override void OnTimeUp()
        {

        }

        public override void EnterAnswers()
        {

        }

        /// <summary>
        /// Stays Unsettled; completion is signalled through m_finishedCallback in AllCorrect.
        /// </summary>
        public override CorrectState GetCorrectState()
        {
            return CorrectState.Unsettled;
        }

        public override void EscapeAnswers()
        {
        }

        public override int GetSelectNo()
        {
            return 0;
        }

        public override void SelectIncorrectID()
        {
        }

        public override bool AddSelectID(int select_id)
        {
            return true;
        }

        public override void OnAnswer(bool is_collect)
        {
        }

        public override List<GameObject> GetSSAnswerTargetList()
        {
            return null; ;
        }

        public override int GetActiveAnswersNum()
        {
            // Every panel counts as an active answer, while GetCorrectAnswersNum reports a fixed
            // 1.
            return m_panelCount;
        }

        public override int GetCorrectAnswersNum()
        {
            return 1;
        }

        public override void OnSS_Answer_CallBack()
        {
        }

        public override void OnSS_AnswerCut_CallBack()
        {
        }

        public override void OnMenuPressed()
        {
        }
    }

}
