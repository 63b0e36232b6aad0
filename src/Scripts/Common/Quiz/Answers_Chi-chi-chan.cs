/*
 * Abstract base for Unity quiz answer panels; subclasses supply setup from QuizData, selection,
 * correctness and skill callbacks. Answer button presses come in through OnAnswerPressed, which
 * checks QuizManager's state for the current game mode. It then maps the button name to a
 * zero-based index and hands it to AddSelectID, playing a select sound only when that returns
 * true. Circle and cross markers pop in and out with iTween, and the latest circle is kept so its
 * world position can be read later.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	/// <summary>
	/// 基底クラス
	/// </summary>
	public abstract class Base : CustomBehaviour
	{
		public abstract void EnterAnswers();
		public abstract void EscapeAnswers();
		public abstract void OnEntry();
		public abstract void OnAnswer(bool is_collect);
		public abstract void OnTimeUp();
		public abstract void Setup(QuizData data);
		/// <summary>
		/// Returns -1 unless a subclass overrides it.
		/// </summary>
		public virtual int GetSelectNo()
		{
			return -1;
		}
		public abstract bool AddSelectID(int select_id);
		public virtual void SelectIncorrectID()
		{
		}
		/// <summary>
		/// Returns Unsettled unless a subclass overrides it.
		/// </summary>
		public virtual CorrectState GetCorrectState()
		{
			return CorrectState.Unsettled;
		}
		public abstract void Correct();
		public virtual void Incorrect()
		{
		}
		public abstract List<GameObject> GetSSAnswerTargetList();
		public abstract int GetActiveAnswersNum();
		public abstract int GetCorrectAnswersNum();
		public abstract void OnSS_Answer_CallBack();
		public abstract void OnSS_AnswerCut_CallBack();
		public abstract void OnMenuPressed();

		/// <summary>
		/// CreateMaruPanel overwrites this with each new circle marker; the shown code never clears
		/// it.
		/// </summary>
		protected GameObject m_maruObject = null;
		
		/// <summary>
		/// Awake
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// ボタンイベント
		/// </summary>
		private void OnAnswerPressed(EX2D_Button button)
		{
            GameManager gm = GameManager.GetInstance();
            QuizManager qm = EL_Singleton<QuizManager>.GetInstance();

            // Defender and coop 2P modes accept input only in Quiz or their member-skill wait
            // state. During the wait, presses are ignored while a skill disables selection, and in
            // either state they are ignored once IsAllReadyShowSelector is true. Other modes rely
            // only on IsQuizButtonEnableState.
            if (gm.IsDefender())
            {
                if (qm.GetState() == QuizManager.State.RaidMemberSkillWait && qm.IsDisabledSelectAnswerBySS())
                {
                    return;
                } 

                if (qm.GetState() != QuizManager.State.Quiz && qm.GetState() != QuizManager.State.RaidMemberSkillWait)
                {
                    return;
                }
                if (qm.IsAllReadyShowSelector())
                {
                    return;
                }
            }
            else if (gm.IsCoop2P())
            {
                if (qm.GetState() == QuizManager.State.Coop2PMemberSkillWait && qm.IsDisabledSelectAnswerBySS())
                {
                    return;
                }

                if (qm.GetState() != QuizManager.State.Quiz && qm.GetState() != QuizManager.State.Coop2PMemberSkillWait)
                {
                    return;
                }
                if (qm.IsAllReadyShowSelector())
                {
                    return;
                }
            }
            else
            {
                if (!EL_Singleton<QuizManager>.GetInstance().IsQuizButtonEnableState())
                {
                    return;
                }
            }

			// A button name outside Answer1 to Answer12 leaves no at 0, so it is handled like
			// Answer1.
			int no = 0;
			switch (button.name)
			{
				case "Answer1":
					no = 0;
					break;
				
				case "Answer2":
					no = 1;
					break;
				
				case "Answer3":
					no = 2;
					break;
				
				case "Answer4":
					no = 3;
					break;

				case "Answer5":
					no = 4;
					break;

				case "Answer6":
					no = 5;
					break;

				case "Answer7":
					no = 6;
					break;

				case "Answer8":
					no = 7;
					break;

				case "Answer9":
					no = 8;
					break;

				case "Answer10":
					no = 9;
					break;

				case "Answer11":
					no = 10;
					break;

				case "Answer12":
					no = 11;
					break;
			}
			 
			// The subclass decides whether the index is accepted, so the sound plays only for
			// accepted selections.
			bool result = AddSelectID(no);
            if (result)
            {
                //選択した効果音
                SoundManager instance = SoundManager.GetInstance();
                instance.PlaySE(SoundManager.SE.Select);
            }
		}

		/// <summary>
		/// バツ設定マーカー作成
		/// </summary>
		protected virtual void CreateBatuPanel(Transform parent, float delay)
		{
			// The marker starts at zero scale and grows to full over 0.5 s after delay, with
			// easeOutBack overshooting slightly. It then shrinks from 1 s after delay; with delay
			// 0.2 it is full at 0.7 s, shrinks from 1.2 s and is gone by 1.7 s. Unlike the circle,
			// no reference is kept.
			GameObject maru = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
			maru.transform.parent = parent;
			maru.transform.localPosition = new Vector3(-132f, 3.5f, -10f);
			maru.transform.localScale = new Vector3(0f, 0f, 0f);
			iTween.ScaleTo(maru.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
			iTween.ScaleTo(maru.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));
		}

		/// <summary>
		/// 丸設定マーカー作成
		/// </summary>
		protected virtual void CreateMaruPanel(Transform parent, float delay)
		{
			// Uses the same pop-in and pop-out timing and position as the cross marker.
			GameObject maru = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
			maru.transform.parent = parent;
			maru.transform.localPosition = new Vector3(-132f, 3.5f, -10f);
			maru.transform.localScale = new Vector3(0f, 0f, 0f);
			iTween.ScaleTo(maru.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
			iTween.ScaleTo(maru.gameObject, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "time", 0.5f, "delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));

			m_maruObject = maru;
		}
		
		public Vector3 GetMaruObjectPosition()
		{
			// Returns zero when no circle marker has been created yet.
			if (m_maruObject == null)
			{
				return Vector3.zero;
			}
			
			return m_maruObject.transform.position;
		}

		/// <summary>
		/// Returns Answers4 unless a subclass overrides it.
		/// </summary>
		public virtual Type GetQuizType()
		{
			return Type.Answers4;
		}
	}


}
