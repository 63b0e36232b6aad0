/*
 * Runs a quiz in which each choice is moved to a left or right position. Answer state lives in a
 * JudgeGroupData built from the quiz data, and display and animation are delegated to
 * JudgeGroupPrefabs. Setup wires the two together and, for a raid defender, adds a ghost view and
 * reports the correct answer as a bitmask to the quiz manager. GetSelectNo reports the current
 * placement, GetCorrectState settles once all answers are in or SelectIncorrectID has flagged a
 * time-out, and OnAnswer shows sprMaru or sprBatu marks and locks every choice. Index-based
 * helpers force, soft-lock or shake choices for the SS battle flow.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
    public class JudgeGroup : Base
    {
        // お供え物(選択肢)の置き場所の値. 中央(左右どちらにも置かれていない)の値から先は未回答
        public class GhostPositionState
        {
            public enum StateENum
            {
                END_VAL = (int)JudgeGroupData.JudgeGroupPosValue.CENTER,
            }
        }

        private JudgeGroupData m_judgeGroupData;
        /// <summary>
        /// Setup uses this without a null check, so it must be assigned before Setup runs.
        /// </summary>
        public JudgeGroupPrefabs m_judgeGroupPrefabs;

        // raid用の防衛側のお供え物の描画用gameObject
        private GameObject m_raidGhostViewObject;
        /// <summary>
        /// Set by SelectIncorrectID and cleared in each Setup; it makes GetCorrectState settle even
        /// when not every choice is placed.
        /// </summary>
        private bool m_raidIsTimeOver;

        /// <summary>
        /// Cached select value: 16 (1 &lt;&lt; 4) after Awake, overwritten on every GetSelectNo
        /// call.
        /// </summary>
        int m_currentSelectStateBit;
        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            m_currentSelectStateBit = 1 << 4;
        }

        /*
         * baseのsetup
         */
        public override void Setup(QuizData data)
        {
            m_judgeGroupData = new JudgeGroupData(data);
            m_judgeGroupPrefabs.SetJudgeGroupData(m_judgeGroupData);
            m_judgeGroupPrefabs.Setup();

            // raid関係
            m_raidIsTimeOver = false;
            // Only a defender gets a separate ghost view; otherwise the quiz's own object serves
            // as the view parent returned by GetGhostViewParent.
            if (GameManager.I != null && GameManager.I.IsDefender())
            {
                // 防衛側
                m_raidGhostViewObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidJudgeGroupGhostUI"));
                Transform ghostTransform = m_raidGhostViewObject.transform;
                ghostTransform.parent = transform;
                ghostTransform.localPosition = Vector3.back * 5f;// Ghostの表示は1つ前面に出す
                ghostTransform.localScale = Vector3.one;

                JudgeGroupGhostUI judgeGroupGhostUI = m_raidGhostViewObject.GetComponent<JudgeGroupGhostUI>();
                if (judgeGroupGhostUI != null)
                {
                    judgeGroupGhostUI.CheckActive(data.answer);
                }
                if (QuizManager.I != null)
                {
                    // The defender reports the bitmask from GetCorrectNo; m_judgeGroupData was
                    // created above, so the -1 case does not arise here.
                    QuizManager.I.currentQuiz.correctNo = GetCorrectNo();
                }
            }
            else
            {
                m_raidGhostViewObject = this.gameObject;
            }
        }

        protected override void CreateBatuPanel(Transform parent, float delay)
        {
            GameObject batuObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
            batuObject.transform.parent = parent;
            batuObject.transform.localPosition = new Vector3(-102.0f, 3.5f, -11f);
            batuObject.transform.localScale = new Vector3(0f, 0f, 0f);

            // The mark pops from scale 0 to 0.9 over 0.5 s after delay with an overshoot ease,
            // then shrinks back to 0 starting 1 s after delay, so it is fully shown from about
            // delay + 0.5 to delay + 1.
            iTween.ScaleTo(batuObject.gameObject, iTween.Hash("x", 0.9f, "y", 0.9f, "z", 0.9f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
            iTween.ScaleTo(batuObject.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));
        }
        protected override void CreateMaruPanel(Transform parent, float delay)
        {
            GameObject target = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
            target.transform.parent = parent;
            target.transform.localPosition = new Vector3(-102.0f, 3.5f, -11f);
            target.transform.localScale = new Vector3(0f, 0f, 0f);

            iTween.ScaleTo(target.gameObject, iTween.Hash("x", 0.9f, "y", 0.9f, "z", 0.9f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
            iTween.ScaleTo(target.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));

            // Only the sprMaru mark is kept in m_maruObject; CreateBatuPanel stores nothing.
            m_maruObject = target;
        }
        /*
         * Quizで必須の関数
         */
        // スキル終了後に呼ばれます。
        public override void EnterAnswers()
        {
            m_judgeGroupPrefabs.InChoiceObjectAnimation();
        }

        public override int GetSelectNo()
        {
            // Without data the value is 15 << 4 = 240; otherwise JudgeGroupData computes it from
            // the current placements.
            if (m_judgeGroupData == null)
            {
                m_currentSelectStateBit = 15 << 4;
            }
			else
			{
				m_currentSelectStateBit = m_judgeGroupData.CalcValueFromCurrentSelectState();
			}
            return m_currentSelectStateBit;
        }

        public override void SelectIncorrectID()
        {
            // Only raises the time-over flag that GetCorrectState checks.
            m_raidIsTimeOver = true;
        }

        public override bool AddSelectID(int select_id)
        {
            // ここには来ないようにする。デバッグ時は流しておく。
            return true;
        }

        // raid用の防衛側のお供え物の描画用gameObjectの親objectを返す
        // (外部に直接晒さないように)
        public Transform GetGhostViewParent()
        {
            return m_raidGhostViewObject.transform;
        }
		/// <summary>
		/// Builds a bitmask in which "R" at index i sets bit i and "L" adds nothing; other strings
		/// are ignored. For L, R, R the result is 2 + 4 = 6, and it is -1 without data.
		/// </summary>
		private int GetCorrectNo()
		{
            if (m_judgeGroupData == null)
            {
                return -1;
            }
			string[] correctAnswerStringArray = m_judgeGroupData.GetCorrectAnswer();
			int correctNo = 0;
			for(int i = 0; i < correctAnswerStringArray.Length; i++)
			{
				if (correctAnswerStringArray[i] == "L")
				{
					correctNo += 0;
				}
				else if (correctAnswerStringArray[i] == "R")
				{
					correctNo += 1 << i;
				}
			}
			return correctNo;
		}
        public override CorrectState GetCorrectState()
        {
            // Once all choices are placed or time is over, the result comes from IsCorrectAnswer;
            // until then it is Unsettled.
            if (m_judgeGroupData.IsFinishAnswer() || m_raidIsTimeOver)
            {
                return m_judgeGroupData.IsCorrectAnswer() ? CorrectState.Correct : CorrectState.Incorrect;
            }
            else
            {
                return CorrectState.Unsettled;
            }
        }

        public override void EscapeAnswers()
        {
        }

        // OnEntry
        public override void OnEntry()
        {
            m_judgeGroupPrefabs.SetupChoiceAndGroupText();
        }

        public override void OnAnswer(bool is_collect)
        {
            // One choice object is fetched per entry, so the prefab set must have at least as many
            // choices as this array. Every choice is locked and its arrow hidden, whatever its
            // mark.
            int[] correctArray = m_judgeGroupData.GetCorrectArray();//0がボツ　1がマル　2がバツ
            for (int i = 0; i < correctArray.Length; i++)
            {
                GameObject obj = m_judgeGroupPrefabs.GetChoiceObject(i);
                obj.transform.localScale = Vector3.one;

                if (correctArray[i] == 0)//ボツ
                {

                }
                else if (correctArray[i] == 1)//マル
                {
                    CreateMaruPanel(obj.transform, 0);
                    m_judgeGroupPrefabs.SetCorrectColorChoiceObj(i);
                }
                else//バツ
                {
                    CreateBatuPanel(obj.transform, 0);
                    m_judgeGroupPrefabs.SetIncorrectChoiceObj(i);
                }
                m_judgeGroupData.SetPositionLocked(i);
                m_judgeGroupPrefabs.SetActiveChoiceObjArrow(i,false);
            }
        }

        // ターンが終わった時に呼ばれます。
        public override void OnTimeUp()
        {
            // Turn end reuses OnAnswer, so all marks are shown and every choice is locked, just as
            // when answering.
            OnAnswer(false);
        }

        public override void Correct()
        {
        }
		
		/// <summary>
		/// Fills indices 0 to num - 1, fetches the correct position strings for all of them, and
		/// force-moves each choice there.
		/// </summary>
		private void ForceAllCorrect()
		{
			int num = m_judgeGroupData.GetNum();
			int[] allArray = new int[num];
			for(int i=0;i<num;i++)
			{
				allArray[i] = i;
			}
			string[] choiceStringArray = m_judgeGroupData.GetSetCorrectAnswer(allArray);
			for(int i=0;i<num;i++)
			{
				m_judgeGroupPrefabs.SetForceMove(allArray[i],choiceStringArray[i]);
			}
		}

        public override void Incorrect()
        {
        }

        public override List<GameObject> GetSSAnswerTargetList()
        {
            return m_judgeGroupPrefabs.GetChoiceObjectList();
        }

        public override int GetActiveAnswersNum()
        {
            return m_judgeGroupPrefabs.GetActiveChoiceObjectNum();
        }

        /**
         * SSバトルの答え合わせシーン用、SSはCorrectだと正解を強制的にsetしてInCorrectだと間違えをsetする
         * SingleではCorrectとInCorrectでそれぞれ正誤を決めているため統一すると分かりにくくなる。
         */
        public override int GetCorrectAnswersNum()
        {
            return 1;
        }

        public void ForceMoveCorrect(int[] indexs)
        {
            // answerStrings lines up with indexs by position, so entry i moves choice indexs[i].
            string[] answerStrings = m_judgeGroupData.GetSetCorrectAnswer(indexs);
            for (int i = 0; i < indexs.Length; ++i)
            {
                m_judgeGroupPrefabs.SetForceMove(indexs[i],answerStrings[i]);
            }
        }

        public void SetSoftLockedBeforeForceMove(int[] indexs)
        {
            for (int i = 0; i < indexs.Length; ++i)
            {
                // Soft-locks each listed choice, named for use before a force move.
                m_judgeGroupPrefabs.SetSoftPositionLocked(indexs[i]);
            }
        }

        public void InvalidMove(int[] indexs)
        {
            for (int i = 0; i < indexs.Length; ++i)
            {
                m_judgeGroupPrefabs.InvalidMove_Shake(indexs[i]);
            }
        }

        public int[] GetTargetIndex(int num)
        {
            // Choice indices for the SS flow, chosen by JudgeGroupData from num.
            return m_judgeGroupData.GetSSTargetAnswerIndex(num);
        }

        public void Finish()
        {
        }

        // 「C」のタップを検知する
        public void OnCancelPressed()
        {
        }

        // 回答をリセットする(まだ確定してないやつ)
        public void ResetAnswer()
        {
            
        }

        public override void OnSS_Answer_CallBack()
        {
	
        }

        public override void OnSS_AnswerCut_CallBack()
        {
			
        }
		
        public override void OnMenuPressed()
        {
            // The prefab reference may be unassigned, so the menu press is forwarded only when it
            // exists.
            if (m_judgeGroupPrefabs != null)
            {
                m_judgeGroupPrefabs.OnMenuButtonPressed();
            }
        }
    }
}
