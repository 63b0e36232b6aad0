/*
 * Drives a four-choice quiz answer panel: it finds the four answer objects, takes their texts from
 * QuizData and tracks which slot is correct and which one the player picked. Setup fills and may
 * shuffle the texts but blanks the labels; EnterAnswers slides the panels in and OnEntry then
 * shows the texts and enables the buttons. OnAnswer and OnTimeUp animate the outcome from
 * _correctNumber and _selectID, and the skill callbacks set _selectID directly. In defender or 2P
 * co-op mode the correct slot comes from the data; otherwise the texts are shuffled with a seed
 * that is saved back into the data so the same order can be rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Quiz
{
	/// <summary>
	/// 4択の回答クラス
	/// </summary>
	public class Answers4 : Base
	{
		// アンサーモデルの数
		private static readonly int kAnswerNum = 4;

		// アンサーモデル
		private GameObject[] answers = new GameObject[kAnswerNum];

		// アンサーモデルの位置
		private Vector3[] defaultPositions = new Vector3[kAnswerNum];

		// 正解の番号
		private int _correctNumber = -1;
        /// <summary>
        /// Slot index (0 to 3) of the right answer after any shuffle; -1 until Setup assigns it.
        /// </summary>
        public int correctNumber
        {
            get { return _correctNumber; }
        }

		/// <summary>
		/// Answer texts in display order, so index i is the text for answers[i] and is compared
		/// against _correctNumber.
		/// </summary>
		private string[] answerTexts = new string[kAnswerNum];

        // ボタン
		private EX2D_Button[] _buttons = new EX2D_Button[kAnswerNum];

        // 選択肢のID
        private int _selectID = -1;
        
        /// <summary>
        /// Caches the children named Answer1 to Answer4, their buttons and their starting local
        /// positions, which EnterAnswers later uses as its tween targets.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < kAnswerNum; i++)
            {
				answers[i] = transform.FindChild("Answer" + (i + 1)).gameObject;
				defaultPositions[i] = answers[i].transform.localPosition;
                Utils.DeactivateChildren(answers[i]);
				_buttons[i] = answers[i].GetComponent<EX2D_Button>();
			}
		}


        public override void Setup(QuizData data)
        {
			if (data != null) {
				for (int i = 0; i < kAnswerNum; ++i)
				{
					answerTexts[i] = data.answer[i];
				}

				// Counts answers whose first three characters are identical; only when exactly one
				// answer matches is the counter bumped and "{id,char}," appended to
				// m_quizCheatStr.
				int cheatCount = 0;
				int cheatIdx = 0;
				for (int i = 0; i < kAnswerNum; ++i)
				{
					if (answerTexts[i].Length >= 3 && answerTexts[i][0] == answerTexts[i][1] && answerTexts[i][1] == answerTexts[i][2])
					{
						++cheatCount;
						cheatIdx = i;
					}
				}

				if (cheatCount == 1)
				{
					GameManager.GetInstance().m_quizCheatCount += 1;
					GameManager.GetInstance().m_quizCheatStr += "{" + data.id + "," + answerTexts[cheatIdx][0] + "},";
				}
			}

            // In these modes the data's correctNo is used as is and no shuffle happens; with null
            // data the previous _correctNumber is kept.
            if (GameManager.GetInstance().IsDefender() || GameManager.GetInstance().IsCoop2P())
            {
                if (data != null)
                {
                    _correctNumber = data.correctNo;
                }
            }
            else
            {
				//  正解番号の初期化
				this._correctNumber = 0;

				// Slot 0 is treated as correct before shuffling. Reusing data.shuffleSeed when a
				// shuffle was already done reseeds Unity's global generator, so the same swaps and
				// the same order come out again.
				int seed = UnityEngine.Random.seed;
				if (data != null && data.isDoneShuffle) {
					seed = data.shuffleSeed;
				}
				UnityEngine.Random.seed = seed;

				// Five passes of coin-flip swaps of neighbours, tracking where the correct text
				// moves. For example, with the correct text at 0, swapping 0 and 1 moves it to 1,
				// and a swap of 1 and 2 in the same pass moves it on to 2.
				for (int count = 0; count < 5; count++)
				{
					for (int i = 0; i < kAnswerNum - 1; i++)
					{
						if (UnityEngine.Random.Range(0, 100) < 50)
						{
							string tmp = this.answerTexts[i];
							this.answerTexts[i] = this.answerTexts[i + 1];
							this.answerTexts[i + 1] = tmp;

							if (i == this.correctNumber)
							{
								this._correctNumber = i + 1;
							}
							else if (this.correctNumber == i + 1)
							{
								this._correctNumber = i;
							}
						}
					}
				}

				// Saving the seed and setting isDoneShuffle makes a later Setup on this data
				// repeat the shuffle.
				if (data != null) {
					data.shuffleSeed = seed;
					data.isDoneShuffle = true;
				}
            }

            // Labels are left blank here; the texts are only written in OnEntry.
            for (int i = 0; i < kAnswerNum; i++)
            {
				SysFontText text = answers[i].transform.FindChild("Text").GetComponent<SysFontText>();
				if (text != null)
				{
					text.Text = string.Empty;
				}
			}

		}

        public override int GetSelectNo()
        {
            return _selectID;
        }

        /// <summary>
        /// なにかいい間違った感じの回答を用意します。
        /// </summary>
        public override void SelectIncorrectID()
        {
            // Picks the lowest slot that is not correct; for example, with the correct slot at 0
            // it selects 1.
            for (int i = 0; i < kAnswerNum; i++)
            {
                if (i != _correctNumber)
                {
                    _selectID = i;
                    return;
                }
            }
        }

        /// <summary>
        /// 選択肢のIDを更新
        /// </summary>
        /// <param name="select_id">Select_id.</param>
        public override bool AddSelectID(int select_id)
        {
            _selectID = select_id;
            return true;
        }

        /// <summary>
        /// 正解不正解状態を取得
        /// </summary>
        /// <returns>The correct state.</returns>
        public override CorrectState GetCorrectState()
        {
            // -1 is the "nothing selected" marker used by _selectID.
            if (_selectID == -1)
            {
                return CorrectState.Unsettled;
            }
            if (_selectID == _correctNumber)
            {
                return CorrectState.Correct;
            }
            return CorrectState.Incorrect;
        }

        /// <summary>
        /// 入場
        /// </summary>
        public override void EnterAnswers()
        {
            // Each panel starts 1000 units right of its saved position and slides back in over
            // 0.3s, each 0.1s later than the last. Slot 3 starts at 0.3s and lands at 0.6s.
            // Buttons stay off until OnEntry.
            for (int i = 0; i < answers.Length; i++)
            {
                answers[i].GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 1f);
                answers[i].transform.localPosition = new Vector3(defaultPositions[i].x + 1000, defaultPositions[i].y, defaultPositions[i].z);
                Utils.DeactivateChildren(answers[i], true);
                iTween.MoveTo(answers[i].gameObject, iTween.Hash("x", defaultPositions[i].x, "time", 0.3f, "delay", (i) * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
				_buttons[i].ButtonEnable = false;

			}
        }

        /// <summary>
        /// 退場
        /// </summary>
        public override void EscapeAnswers()
        {
            for (int i = 0; i < kAnswerNum; i++)
            {
                // The += offset adds to the current position, so each call lifts the panels
                // another 2000; EnterAnswers later resets them from defaultPositions.
                Utils.DeactivateChildren(answers[i], true);
                answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
                answers[i].transform.localPosition += Vector3.up * 2000;
            }
        }

        /// <summary>
        /// 入場終了
        /// </summary>
        public override void OnEntry()
        {
            for (int i = 0; i < kAnswerNum; i++)
            {
                SysFontText text = answers[i].GetComponentInChildren<SysFontText>();
                if (text != null)
                {
                    text.Text = answerTexts[i];
                }
				_buttons[i].ButtonEnable = true;
            }
        }
        
        /// <summary>
        /// 回答後処理
        /// </summary>
        public override void OnAnswer(bool is_collect)
        {
			//　選択肢をアニメーションで外に消す
            for (int i = 0; i < kAnswerNum; i++)
            {
                // Uses _selectID as an index. It keeps the picked panel, hidden panels and, after
                // a wrong answer, the correct panel; all others slide off to x 1000.
                if (i == _selectID || !answers[i].activeInHierarchy || (!is_collect && i == correctNumber))
                {
                    continue;
                }
                answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
                iTween.MoveTo(answers[i].gameObject, iTween.Hash("x", 1000, "time", 2.0f));
                _buttons[i].ButtonEnable = false;
            }

            // Marker表示処理
            float yPos = 120f;
            // On a right answer the picked panel gets the circle panel and a sweep effect and
            // rises to y 120. On a wrong one the correct panel moves to y 41.9 with a circle 0.2s
            // later, and the picked panel gets a cross, turns grey and rises only to 112.2.
            if (is_collect)
            {
                CreateMaruPanel(answers[_selectID].transform, 0f);

                GameObject se = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
                se.transform.parent = answers[_selectID].transform;
                se.transform.localPosition = new Vector3(-187.38f, 2.5f, -10f);
                se.transform.localScale = new Vector3(0.45f, 0.45f, 1.0f);
            }
            else
            {
                // 正解の選択肢を強調表示して位置調整(フラットからの位置を調整する)
                iTween.MoveTo(answers[correctNumber], iTween.Hash("isLocal", true, "y", 41.9f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

                CreateMaruPanel(answers[correctNumber].transform, 0.2f);
                CreateBatuPanel(answers[_selectID].transform, 0f);
                answers[_selectID].GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                yPos = 112.2f;
                answers[correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
            }

            Hashtable position2 = iTween.Hash(
                "isLocal", true,
                "y", yPos,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeInOutQuart
            );
            iTween.MoveTo(answers[_selectID], position2);
			answers[_selectID].GetComponent<EX2D_Button>().ButtonEnable = false;
        }

        /// <summary>
        /// 時間切れ
        /// </summary>
        public override void OnTimeUp()
        {
            for (int i = 0; i < kAnswerNum; i++)
            {
                // Visible wrong panels drop to y -200 while the correct one rises to y 120 with a
                // circle, so only the answer stays in place.
                if (answers[i].activeInHierarchy && i != _correctNumber)
                {
                    answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
                    iTween.MoveTo(answers[i].gameObject, iTween.Hash("isLocal", true, "y", -200, "time", 2.0f));
                }
            }
            if (correctNumber != -1)
            {
                iTween.MoveTo(answers[correctNumber], iTween.Hash("isLocal", true, "y", 120f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
                CreateMaruPanel(answers[correctNumber].transform, 0f);
                answers[correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
            }
        }

        /// <summary>
        /// 画面/アイコン揺れ用回答する
        /// </summary>
        public override void Correct()
        {
            // Tries each slot in turn until GetCorrectState reports Correct, leaving _selectID on
            // the correct slot.
            for (int i = 0; i < kAnswerNum; ++i)
            {
                AddSelectID(i);
                if (GetCorrectState() == CorrectState.Correct)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 画面/アイコン揺れ用回答する
        /// </summary>
        public override void Incorrect()
        {
            // Stops at the first slot that is not correct: slot 0, or slot 1 when 0 is correct.
            for (int i = 0; i < kAnswerNum; ++i)
            {
                AddSelectID(i);
                if (GetCorrectState() == CorrectState.Incorrect)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 正解以外の表示中の選択肢
        /// </summary>
        /// <returns>The S targetlist.</returns>
        public override List<GameObject> GetSSAnswerTargetList()
        {
            int i = 0;
            List<GameObject> answerList = new List<GameObject>();
            // 選択肢を用意
            for (i = 0; i < answers.Length; i++)
            {
                // Only visible, wrong panels are listed; an empty result is returned as null
                // rather than as an empty list.
                if (answers[i].activeInHierarchy && i != _correctNumber)
                {
                    answerList.Add(answers[i]);
                }
            }
            if (answerList.Count < 1)
            {
                return null;
            }
            return answerList;
        }

        /// <summary>
        /// 表示されている回答の数を返す
        /// </summary>
        public override int GetActiveAnswersNum()
        {
            int active_num = 0;
            foreach (var ans in answers)
            {
                if (ans.activeInHierarchy)
                {
                    active_num++;
                }
            }
            return active_num;
        }

        /// <summary>
        /// 正解回答数を返す
        /// </summary>
        public override int GetCorrectAnswersNum()
        {
            // Only one slot, _correctNumber, can ever match in this panel.
            return 1;
        }

        /// <summary>
        /// ソウルスキー回答報酬
        /// </summary>
        public override void OnSS_Answer_CallBack()
        {
            // Selects the correct slot for the player; AddSelectID here always returns true, so
            // the select sound always plays.
            bool result = AddSelectID(correctNumber);
            if (result)
            {
                SoundManager instance = SoundManager.GetInstance();
                instance.PlaySE(SoundManager.SE.Select);
            }
        }

        /// <summary>
        /// ソウルスキー回答不正解
        /// </summary>
        public override void OnSS_AnswerCut_CallBack()
        {
            // ※何も処理を入れないこと
        }

        /// <summary>
        /// Menuキーが押されたときの処理
        /// </summary>
        public override void OnMenuPressed()
        {
        }
    }
}
