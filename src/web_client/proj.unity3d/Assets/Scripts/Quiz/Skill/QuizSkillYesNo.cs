/*
 * Runs a yes/no quiz as a chain of up to DISPLAY_YESNO_QUIZ_MAX questions that must all be
 * answered correctly. Setup moves questions from the front of the QuizManager's yes/no list into a
 * queue. EnterAnswers dequeues the next one, slides both answer objects in from the right and,
 * when the last lands, shows its question text. AddSelectID compares the choice with the current
 * question's ri: a match with questions left advances, a match on the last sets Correct, and any
 * miss sets Incorrect. Awake must find children named Answer1 and Answer2 first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Quiz
{
	/// <summary>
	/// Yesかnoの2択クイズ
	/// </summary>
	public class QuizSkillYesNo : Base
	{
		/// <summary>
		/// ファンクション
		/// </summary>
		public enum Function
		{
			None = 0,
			Appear,
			Main,
			Disappear,
		}

		//回答欄増やすかもしれないので定数に
		public const int DISPLAY_YESNO_QUIZ_MAX = 10;	//候補表示クイズ最大数
		public const int ANSWER_MAX = 2;				//回答欄の最大数

		private YESNO_ANSWER_INFO m_nowAnswerInfo;					//現在の回答
		private Queue<YESNO_ANSWER_INFO> m_yesNoAnswerInfoQueue = new Queue<YESNO_ANSWER_INFO>();//優先度順の回答キュー

		private GameObject[] m_answerObjects = new GameObject[ANSWER_MAX];
		private Vector3[] m_defaultPositions = new Vector3[ANSWER_MAX];

		/// <summary>
		/// Stays -1 until Setup sets 0; EnterAnswers then sets it to the current question's ri,
		/// which doubles as an index into m_answerObjects.
		/// </summary>
		private int m_correctNumber = -1;
		private int m_selectID = -1;

		/// <summary>
		/// The first question's text is set directly; later ones go through
		/// RequestDisplayQuestionText.
		/// </summary>
		private bool m_isFirstEnter = true;

		private CorrectState m_correctState;

		protected override void Awake()
		{
			base.Awake();

			//yes、noの2択ボタンの初期化
			for(int i = 0;i < ANSWER_MAX;++i)
			{
				// Index i maps to child "Answer(i+1)", and i is the select id compared against ri,
				// so Answer1 is id 0 and Answer2 is id 1.
				m_answerObjects[i] = this.transform.FindChild("Answer" + (i + 1).ToString()).gameObject;
				m_defaultPositions[i] = m_answerObjects[i].transform.localPosition;
				m_answerObjects[i].SetActive(false);

			}
		}

		void Start()
		{


		}

		private void Update()
		{
		}

		private void Func_Appear()
		{
		}

		private void Func_Main()
		{
		}

		private void Func_Disappear()
		{
		}

		public override void Setup(QuizData data)
		{

			m_correctNumber = 0;

			List<YesNoQuizData> yesnoList = EL_Singleton<QuizManager>.GetInstance().GetYesNoQuizList();

			// Entries are taken from index 0 and removed from the returned list, so a list of 15
			// queues 10 and leaves 5, while a list of 3 queues all 3 and leaves it empty.
			for(int i = 0; i < DISPLAY_YESNO_QUIZ_MAX;++i)
			{

				if(yesnoList.Count <= 0)
				{
					break;
				}

				YESNO_ANSWER_INFO newAnswerInfo = new YESNO_ANSWER_INFO();
				newAnswerInfo.quizData = yesnoList[0];
				m_yesNoAnswerInfoQueue.Enqueue(newAnswerInfo);
				yesnoList.RemoveAt(0);

			}

		}

		public override CorrectState GetCorrectState()
		{
			return m_correctState;
		}

		/**
		 * 受け取った回答を判定
		 */
		public override bool AddSelectID(int select_id)
		{

			m_selectID = select_id;

			// Requires EnterAnswers to have run, since m_nowAnswerInfo is only assigned there.
			YesNoQuizData nowQuiz = m_nowAnswerInfo.quizData;

			// 回答判定
			if(nowQuiz.ri == select_id)
			{
				QuizManager qm = EL_Singleton<QuizManager>.GetInstance();

				//残り回答がない場合は、正解
				if(m_yesNoAnswerInfoQueue.Count > 0)
				{
					EnterAnswers();
				}
				else
				{
					m_correctState = CorrectState.Correct;
				}
			}
			else
			{ // 不正解
				m_correctState = CorrectState.Incorrect;
			}

			// Returns true on every path, whether the answer matched or not.
			return true;
			
		}

		/**
		 * 回答欄を出す
		 */
		public override void EnterAnswers()
		{
			m_nowAnswerInfo = m_yesNoAnswerInfoQueue.Dequeue();
			m_correctNumber = m_nowAnswerInfo.quizData.ri;

			int answerLength = m_answerObjects.Length;
			for(int i = 0;i < answerLength;++i)
			{
				GameObject answerObject = m_answerObjects[i];
				Vector3 moveTarget = m_defaultPositions[i];
				// Each button starts 1000 units right of its home x and slides back; with delay
				// i*0.1 and time 0.3, Answer1 lands at 0.3s and Answer2 at 0.4s.
				moveTarget.x += 1000f;
				
				// 位置・透明度を設定
				answerObject.GetComponent<exSprite>().color = new Color(1,1,1,1);
				answerObject.transform.localPosition = moveTarget;
				answerObject.SetActive(true);
				
				iTween.MoveTo(
					answerObject,
					iTween.Hash(
						"isLocal",true,
			            "x",m_defaultPositions[i].x,
			            "time",0.3f,                      
			            "delay",i*0.1f,                   
			            "easetype", iTween.EaseType.easeInOutQuart,
						"oncompletetarget", this.gameObject,                   
						"oncomplete", (i == answerLength - 1)? "OnCompleteMoveYesNoButton" : "dummy"                   
						)
					);
				
			}

		}

		void OnCompleteMoveYesNoButton()
		{
			QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
			
			if(m_isFirstEnter)
			{
				qm.SetQuestionText(m_nowAnswerInfo.quizData.text);
				m_isFirstEnter = false;
			}
			else
			{
				qm.RequestDisplayQuestionText(m_nowAnswerInfo.quizData.text);
			}
		}

		/**
		 * 回答欄をひっこめるよ
		 */
		public override void EscapeAnswers()
		{
		}

		/**
		 * クイズ開始時に呼ぶ
		 */
		public override void OnEntry()
		{
		}

		/**
		 * 回答時に呼ばれる
		 */
		public override void OnAnswer(bool is_collect)
		{

			// A correct choice rises to y 120, a wrong one to 112.2 and is greyed out.
			float highY = 110f + 10f;

			if(is_collect)
			{
				// 正解時
			}
			else
			{
				// 不正解
				highY = 120f - 7.8f;

				// m_selectID must already hold 0 or 1 from AddSelectID, as it indexes the answer
				// array directly.
				m_answerObjects[m_selectID].GetComponent<exSprite>().color =  new Color(0.5f, 0.5f, 0.5f, 1);
			}

			iTween.MoveTo(
				m_answerObjects[m_selectID],
			    iTween.Hash(
				"isLocal",true,
				"y",highY,
				"time",0.5f,
				"easetype", iTween.EaseType.easeInOutQuart
				)
			    );

		}

		/**
		 * 時間切れ時に呼ばれる
		 */
		public override void OnTimeUp()
		{
			// Active wrong answers drop to y -200 over 2 seconds while the correct one rises to
			// 120 and gets a CreateMaruPanel on its transform.
			for(int i = 0;i < ANSWER_MAX;++i)
			{
				//生成されていなければ次へ
				if(!m_answerObjects[i].activeInHierarchy || i ==  m_correctNumber)
				{
					continue;
				}

				iTween.MoveTo(m_answerObjects[i].gameObject,iTween.Hash("isLocal",true,
				                                                        "y",-200,
				                                                        "time",2f
				                                                        ));
			}

			if(m_correctNumber != -1)
			{
				iTween.MoveTo(
					m_answerObjects[m_correctNumber],
				    iTween.Hash(
					"isLocal",true,
					"y",120f,
					"time",0.5f,
					"easetype", iTween.EaseType.easeInOutQuart
					)
				    );
				
				CreateMaruPanel(m_answerObjects[m_correctNumber].transform,0f);
			}

		}

		//回答
		public override void Correct()
		{
			// Tries id 0 then id 1, stopping once the state is Correct; that state is only reached
			// on the last queued question, so on earlier ones a matching id just advances to the
			// next question.
			for(int i = 0; i < ANSWER_MAX; ++i)
			{
				AddSelectID(i);
				
				if (GetCorrectState() == CorrectState.Correct)
				{
					return;
				}
			}
		}
		
		//回答
		public override void Incorrect()
		{
			// Stops after the first id that leaves the state anything other than Correct.
			for(int i = 0; i < ANSWER_MAX; ++i)
			{
				AddSelectID(i);
				
				if (GetCorrectState() != CorrectState.Correct)
				{
					return;
				}
			}
		}

		/**
		 * 回答できる番号を削減したリストを返す
		 */
		public override List<GameObject> GetSSAnswerTargetList()
		{
			// Collects the active answers other than the correct one, e.g. with ri 0 and both
			// shown, only Answer2.
			List<GameObject> list = new List<GameObject>();

			//回答欄から
			for(int i = 0;i < ANSWER_MAX;++i)
			{
				//生成されていなければ次へ
				if(!m_answerObjects[i].activeInHierarchy || i ==  m_correctNumber)
				{
					continue;
				}

				list.Add(m_answerObjects[i]);
			}

			//空だと意味がないので呼び出し元に通知
			if(list.Count < 1)
			{
				return null;
			}
			
			return list;
		}

		/**
		 * 現在の回答欄の数を返す
		 */
		public override int GetActiveAnswersNum()
		{
			// Counts 0 until EnterAnswers runs, since Awake hides both buttons.
			int activeNum = 0;

			foreach(GameObject answer in m_answerObjects)
			{
				if(answer.activeInHierarchy)
				{
					activeNum ++;
				}
			}

			return activeNum;
		}

		/**
		 * 回答できる数を返す
		 */
		public override int GetCorrectAnswersNum()
		{
			// Exactly one of the two buttons is correct for each question.
			return 1;
		}

		#region 使わないもの

		/**
		 * クイズのタイプを返す
		 */
		public override Type GetQuizType()
		{
			return Quiz.Type.QSYesNo;
		}

		public override void OnSS_Answer_CallBack()
		{

		}

		public override void OnMenuPressed()
		{
		}

		public override void OnSS_AnswerCut_CallBack()
		{
		}
	}

	#endregion

	public class YESNO_ANSWER_INFO
	{
		/// <summary>
		/// The question whose ri and text drive the buttons and displayed question.
		/// </summary>
		public YesNoQuizData quizData;
	}
}
