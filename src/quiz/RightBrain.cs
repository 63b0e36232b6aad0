/*
 * Runs a timed four-choice quiz where each answer immediately brings up the next question. Setup
 * builds the answer buttons for the sub-genre, the optional correct, incorrect and combo effects,
 * the failed-answer voices and the combo slot settings. EnterAnswers fills the buttons and plays
 * their entry tween, and OnEntry then opens input. Each press goes to OnAnswer, which adjusts the
 * combo, plays sounds, effects and character reactions, then calls AfterAnswer to tween the
 * buttons out, regenerate the choices with Shuffle and tween them back in. OnTimeUp closes input,
 * scales the stored counter damage by the combo and records the result, after which m_isTimeUp
 * stops Update and OnEntry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz
{
	/// <summary>脳ブロック問題クラス.</summary>
	public class RightBrain : Base
	{
		/// <summary>ジャンル</summary>
		public enum GenreType
        {
            /// <summary>
            /// The cast of QuizData.subGenreId picks both the prefab in InstantiateAnswerButton and
            /// the generator in Shuffle: Text uses answer strings, Gear a permutation, and every
            /// other value GetRandomValue.
            /// </summary>
            Text = 0,		//テキスト
            Number = 1,	//数字
            Long = 2,		//ロングショット
            Polygon = 3,	//ポリゴン
            Size = 4,		//大きさ
            Count = 5,		//個数
            Angle = 6,		//角度
            Dark = 7,        //暗さ
            Gear = 8,        //ギア
            /// <summary>
            /// Max only marks the number of genres; no branch in this class handles it, so it falls
            /// to the default cases.
            /// </summary>
            Max,
        }

		/// <summary>セットアップデータ(ベース).</summary>
		public abstract class SetupDataBase
		{
			/// <summary>
			/// Set for exactly one entry per question, the one built at index 0 in Shuffle, and
			/// copied by each button into IsCollect.
			/// </summary>
			public bool isCollect;
		}

		/// <summary>セットアップデータ(テキスト用).</summary>
		public class SetupTextData : SetupDataBase
		{
			/// <summary>
			/// Text choices come from QuizData.answer, entries 0 to 3.
			/// </summary>
			public string text;
		}

		/// <summary>セットアップデータ(値用).</summary>
		public class SetupValueData : SetupDataBase
		{
			/// <summary>
			/// Each button subclass reads this as its own quantity, such as degrees for Angle, item
			/// count for Count or darkness in hundredths for Dark_2.
			/// </summary>
			public int value;
		}

		#region member variables.
		/// <summary>アイテムの個数.</summary>
		protected const int BUTTON_NUM = 4;
		/// <summary>コンボ表示の最大値</summary>
		private const int COMBO_MAX = 99;
		/// <summary>Entry animation time.</summary>
		private const float ANIM_ENTRY_TIME = 0.25f;
		/// <summary>Entry animation delay.</summary>
		private const float ANIM_ENTRY_DELEY = 0f;
		/// <summary>Shuffle out animation time.</summary>
		private const float ANIM_SHUFFLE_OUT_TIME = 0.025f;
		/// <summary>Shuffle out animation delay.</summary>
		private const float ANIM_SHUFFLE_OUT_DELEY = 0.05f;
		/// <summary>Shuffle in animation time.</summary>
		private const float ANIM_SHUFFLE_IN_TIME = 0.025f;
		/// <summary>Shuffle in animation delay.</summary>
		private const float ANIM_SHUFFLE_IN_DELEY = 0f;
		/// <summary>Combo count for voice.</summary>
		private const int VOICE_COMBO_COUNT = 3;
		/// <summary>Animation name.</summary>
		protected enum ComboAnimId
        {
			/// <summary>
			/// PlayComboAnim matches these names against the ends of the combo effect's animation
			/// state names, so each needs a state whose name ends with the same text.
			/// </summary>
			Loop,
			CountUp,
			CountUp2,
			CountDown,
			Finish,
		}
		/// <summary>
		/// Key looked up in qteData.otherAssetNames to find the effect holder whose children supply
		/// the correct and incorrect templates.
		/// </summary>
		public static readonly string ASSETKEY_CORRECT_EFFECT = "a";	// 正解のエフェクト.
		/// <summary>
		/// Child names searched under that holder for the two templates.
		/// </summary>
		public static readonly string ASSETKEY_CORRECT_EFFECT_CORRECT = "Correct";		// 正解エフェクトの正解オブジェクトの名前.
		public static readonly string ASSETKEY_CORRECT_EFFECT_INCORRECT = "InCorrect";	// 正解エフェクトの不正解オブジェクトの名前.
		/// <summary>
		/// Key looked up in qteData.otherAssetNames for the combo counter effect holder.
		/// </summary>
		public static readonly string ASSETKEY_COMBO_EFFECT = "b";	// コンボカウントのエフェクト.

		/// <summary>Answer button.</summary>
		protected RightBrainAnswerButton[] m_buttons = new RightBrainAnswerButton[BUTTON_NUM];
		/// <summary>Button grid.</summary>
		protected UIGrid m_grid = null;
		/// <summary>Correct effect.</summary>
		protected GameObject m_correctEffectObj = null;
		/// <summary>Incorrect effect.</summary>
		protected GameObject m_incorrectEffectObj = null;
		/// <summary>Combo effect.</summary>
		private GameObject m_comboEffectObj = null;
		/// <summary>Combo effect of animation.</summary>
		private Animation m_comboEffectAnim = null;
		/// <summary>Combo counter font.</summary>
		private exSpriteFont m_comboEffectFont = null;
		/// <summary>QTE effect.</summary>
		private SingleQteEffect m_qteMainEffect = null;
		/// <summary>Quiz data.</summary>
		protected QuizData m_quizData = null;
		protected Action<float> m_reduceASTimeCallback = null;
		/// <summary>Was time up?</summary>
		protected bool m_isTimeUp = false;
		/// <summary>Correct count.</summary>
		protected int m_comboCount = 0;
		protected float m_reduceTime = 0.0f;
		protected int m_countUpPoint = 0;
		/// <summary>Animation ID.</summary>
		private ComboAnimId m_currentComboAnimId;

		/// <summary>セットアップデータリスト.</summary>
		private List<SetupDataBase> m_setupDataList = new List<SetupDataBase>();
		/// <summary>Failed voice key.</summary>
		private List<string> m_failedVoiceList = new List<string>();
		/// <summary>
		/// Each key found in qteData.voiceAssetNames becomes a voice_-prefixed name in
		/// m_failedVoiceList during Setup; one is picked at random on a wrong answer.
		/// </summary>
		public static readonly string[] FAILED_VOICE_KEYS = { "fv1", "fv2", "fv3" };
		/// <summary>Combo voice key.</summary>
		public static readonly string[] COMBO_VOICE_KEYS = { "cv1", "cv2", "cv3", "cv4", "cv5" };
		/// <summary>Slot setting.</summary>
		private class SlotSetting
		{
			/// <summary>
			/// Value written to the animator parameter Reaction; zero or less means no reaction.
			/// </summary>
			public int reactionNo;
			/// <summary>
			/// Must be one of COMBO_VOICE_KEYS, or PlayComboVoice plays nothing.
			/// </summary>
			public string voiceKey;
		}
		/// <summary>
		/// Indexed by slot number and built by SetupSlotSettings; an entry is null where its
		/// segment was malformed, which keeps later indexes aligned.
		/// </summary>
		private List<SlotSetting> m_slotSettings = new List<SlotSetting>();

		/// <summary>
		/// Correct answers per slot, read from the QTE controller with a default of 3; it stays 0
		/// without a QTE effect, which turns off all slot reactions in OnAnswer.
		/// </summary>
		private int m_combo;	// コンボの回数.
		/// <summary>
		/// Expected number of dash-separated segments in the slot setting string, default 5.
		/// </summary>
		private int m_slotNum;	// QTEのスロットの数.
		#endregion

		/// <summary>セットアップ.</summary>
		public override void Setup(QuizData data)
		{
			// With null data nothing is built, not even the buttons.
			if (data == null)
			{
				return;
			}

			this.m_quizData = data;
			// Cached here so SetupComboEffect, called below, can parent the combo effect under it.
			this.m_qteMainEffect = QuizManager.I.QteEffect;

			// 自身の設定.
			this.m_grid = base.gameObject.FindChildWithAll("Grid", true).GetComponent<UIGrid>();

			// 共通エフェクトを作る.
			if (BattleSkillManager.I.SkillHolderList != null)
			{
				// Effects and failed voices are only prepared when the skill holder list exists;
				// otherwise the effect fields stay null and OnAnswer skips them.
				SpQuizData spQuizData = GameManager.GetInstance().GetCurrentSpQuizData();
				//正解のエフェクトを出す.
				SetupCorrectAndIncorrectEffect(spQuizData.qteData);

                //コンボ掛けるエフェクトを出す.
                SetupComboEffect(spQuizData.qteData);

				// Initialize the failed voice list.
				for (int i = 0; i < FAILED_VOICE_KEYS.Length; ++i)
				{
					if (spQuizData.qteData.voiceAssetNames.ContainsKey(FAILED_VOICE_KEYS[i]))
					{
						string voiceName = "voice_" + spQuizData.qteData.voiceAssetNames[FAILED_VOICE_KEYS[i]];
						m_failedVoiceList.Add(voiceName);
					}
				}
			}

			// Initialize the slot settings.
			SetupSlotSettings();

			//ジャンルに合ったアイテムをセットアップ
			InstantiateAnswerButton(data.subGenreId);

			// グリッドをリポジション.
			this.m_grid.Reposition();
			// Order matters: the buttons must already be under the grid for Reposition to lay them
			// out, and SetupAnswerButton must come after it, because each button's Initialize
			// saves its laid-out local position as the resting spot.
			this.m_grid.enabled = false;	// ひとまずオフ.

			//回答側のセットアップ.
			SetupAnswerButton();
		}

		/// <summary>Show the answer.</summary>
		public override void EnterAnswers()
		{
			// Shuffle setup data.
			Shuffle();

			// Play button enter animation.
			PlayButtonAnimation(RightBrainAnswerButton.AninationID.Entry, RightBrain.ANIM_ENTRY_TIME, RightBrain.ANIM_ENTRY_DELEY, delegate() {
				// On entry callback.
				OnEntry();
			});
		}

		/// <summary>OnEntry.</summary>
		public override void OnEntry()
		{
			// After time up the buttons stay disabled even if an entry tween finishes late.
			if (m_isTimeUp)
			{
				// After finishing anima, When be intertal timeup.
				return;
			}

			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				RightBrainAnswerButton button = m_buttons[i];
				button.IsEnabledButton = true;
			}
		}

		/// <summary>Shuffle the setup data.</summary>
		private void Shuffle()
		{
			// Rebuilds the four choices from scratch. In every genre index 0 is the correct one,
			// and the finished list goes to Utils.ShuffleList, after which only isCollect marks
			// the correct entry.
			this.m_setupDataList.Clear();
			SetupDataBase setupData = null;
			GenreType genreType = (GenreType)m_quizData.subGenreId;
			switch (genreType)
			{
				case GenreType.Text:	// テキスト
					for (int i = 0; i < BUTTON_NUM; ++i)
					{
						SetupTextData textData = new SetupTextData();

						// 0番目が正解の選択肢.
						textData.isCollect = i == 0;

						// 各アイテムのテキストをセット.
						textData.text = m_quizData.answer[i];

						setupData = textData;
						this.m_setupDataList.Add(setupData);
					}
					break;
				case GenreType.Gear: // ギア
					{
						// checkList holds 1 to max, and a Fisher-Yates pass over indexes 1 to
						// max-1 shuffles all but the first entry (integer Random.Range excludes
						// its upper bound). The correct choice therefore always has value 1, and
						// the other three are distinct values from 2 to max. With max 6,
						// [1,2,3,4,5,6] might become [1,4,6,2,3,5], giving choices 1, 4, 6 and 2.
						// max must be at least 4 for four entries to exist.
						List<int> checkList = new List<int>();
						for (int i = 1; i <= m_quizData.max; i++)
						{
							checkList.Add(i);
						}

						for(int i = 1; i < m_quizData.max;i++)
						{
							int data = checkList[i];
							int val = UnityEngine.Random.Range(i, m_quizData.max);
							checkList[i] = checkList[val];
							checkList[val] = data;
						}

						for (int i = 0; i < BUTTON_NUM; ++i)
						{
							SetupValueData valueData = new SetupValueData();

							// 0番目が正解の選択肢.
							valueData.isCollect = i == 0;

							// 各アイテムの値をセット.
							valueData.value = checkList[i];
							 
							setupData = valueData;
							this.m_setupDataList.Add(setupData);
						}
					}
					break;
				default:
					int[] values;
					// GetRandomValue returns a descending series, so the correct choice at index 0
					// is the largest value.
					GetRandomValue(out values, this.m_quizData.min, this.m_quizData.max, this.m_quizData.span);

						for (int i = 0; i < BUTTON_NUM; ++i)
						{
							SetupValueData valueData = new SetupValueData();

							// 0番目が正解の選択肢.
							valueData.isCollect = i == 0;

							// 各アイテムの値をセット.
							valueData.value = values[i];

							setupData = valueData;
							this.m_setupDataList.Add(setupData);
						}
				break;
			}

			// 必要な数のセットアップデータの補助が出来たのでシャッフルして終了~。
			Utils.ShuffleList(this.m_setupDataList);
		}

		/// <summary>Generate random value.</summary>
		private void GetRandomValue(out int[] values, int min, int max, int span)
		{
			values = new int[BUTTON_NUM];
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				// Each value is drawn below the previous one minus span, while ret_min leaves room
				// for the buttons still to come. With min 0, max 20 and span 3: index 0 draws from
				// [9,20), say 15, and max becomes 12; index 1 draws from [6,12), say 10, and max
				// becomes 7; index 2 draws from [3,7), say 5, and max becomes 2; index 3 draws
				// from [0,2), say 1. The result is 15, 10, 5, 1, descending with gaps of at least
				// span.
				int ret_min = min + ((BUTTON_NUM - 1) - i) * span;	// 最小値 = 最小値 + (正解を抜いたボタン数 - カウントしてるボタンの数) * Span.
				int ret_max = max;
				// max is overwritten with the drawn value so that the next upper bound follows
				// from it.
				values[i] = max = UnityEngine.Random.Range(ret_min, ret_max);
				max = max - span;
			}
		}

		/// <summary>Play button animation.</summary>
		private void PlayButtonAnimation(RightBrainAnswerButton.AninationID animId, float time, float deley, Action onComplete)
		{
			// Reapplies the current setup data to each button and starts the same tween on all
			// four. Input is closed first so no answer lands mid-animation, and any running tween
			// is stopped so it cannot overlap the new one. The onComplete callback is handed to
			// every button.
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				SetupDataBase setupData = m_setupDataList[i];

				RightBrainAnswerButton button = m_buttons[i];

				// Stop button animation.
				iTween.Stop(button.gameObject);

				// Set button options.
				button.IsEnabledButton = false;
				button.Setup(setupData);

				// Play animation.
				button.Play(animId, time, deley, onComplete);
			}
		}

		/// <summary>Setup slot setting data.</summary>
		private void SetupSlotSettings()
		{
			// Without a QTE effect there is no controller to read, so m_combo stays 0 and no slots
			// are made.
			if (QuizManager.I.QteEffect == null)
			{
				return;
			}

			ABPController controller = QuizManager.I.QteEffect.GetABPController();
			m_combo = controller.GetInt(controller.gameObject, ABPUtils.SINGLE_QTE.COMBO_COUNT, 3);
			m_slotNum = controller.GetInt(controller.gameObject, ABPUtils.SINGLE_QTE.COMBO_SLOT_COUNT, 5);
			string settingString = controller.GetString(controller.gameObject, ABPUtils.SINGLE_QTE.COMBO_SLOT_SETTING, string.Empty);
			// The string is dash-separated segments of the form reactionNo:voiceKey, for example
			// 0:cv1-2:cv2-0:cv3-3:cv4-0:cv5 for five slots. If the segment count differs from
			// m_slotNum, the whole setting is ignored.
			string[] split = settingString.Split('-');
			if (split.Length != m_slotNum)
			{
				return;
			}

			for (int i = 0; i < split.Length; ++i)
			{
				string[] elements = split[i].Split(':');
				if (elements.Length == 2)
				{
					int value = 0;
					// A reaction number that fails to parse stays 0, which means no reaction, but
					// the voice key is still kept.
					int.TryParse(elements[0], out value);
					m_slotSettings.Add(new SlotSetting { reactionNo = value, voiceKey = elements[1], });
				}
				else
				{
					m_slotSettings.Add(null);
				}
			}
		}

		/// <summary>Answer event.</summary>
		protected virtual void OnAnswer(RightBrainAnswerButton selectButton)
		{
			GameObject effectObj = null;
			// CountUp is used unless a slot reaction plays, which switches it to CountUp2.
			ComboAnimId comboAnimId = ComboAnimId.CountUp;

			// 正解なら.
			if (selectButton.IsCollect)
			{
				this.m_comboCount++;

				SoundManager.I.PlaySE(SoundManager.SE.OK_1);

				// 正解の時のエフェクトがあれば出す.
				if (this.m_correctEffectObj != null)
				{
					effectObj = (GameObject)GameObject.Instantiate(this.m_correctEffectObj);
				}

				// A slot fires at every multiple of m_combo, and slotNo counts these milestones
				// from 0. With m_combo 3, combo 3 gives slot 0, 6 gives slot 1 and 15 gives slot
				// 4; 18 is past a five-slot list, so the last slot repeats.
				if (m_combo > 0 && m_comboCount % m_combo == 0)
				{
					int slotNo = m_comboCount / m_combo - 1;
					SlotSetting setting = null;
					if (slotNo < m_slotSettings.Count)
					{
						setting = m_slotSettings[slotNo];
					}
					else if (m_slotSettings.Count > 0)
					{
						setting = m_slotSettings[m_slotSettings.Count - 1];
					}
					// Play voice and character reaction.
					if (setting != null)
					{
						PlayComboVoice(setting.voiceKey);
						if (setting.reactionNo > 0)
						{
							var qteEffect = QuizManager.I.QteEffect;
							var animator = qteEffect.GetAnimator();
							// Reaction is set and then reset to 0 by the coroutine one frame
							// later, so the value only holds for a single frame.
							animator.SetInteger("Reaction", setting.reactionNo);
							StartCoroutine(Utils.WaitForOneFrame(() =>
							{
								animator.SetInteger("Reaction", 0);
							}));
							comboAnimId = ComboAnimId.CountUp2;
						}
					}
				}

				// The shown count is capped at COMBO_MAX (99), while m_comboCount itself keeps
				// counting.
				if (m_comboEffectObj != null)
				{
					// Update and show animation of the combo counter.
					m_comboEffectFont.text = Mathf.Min(m_comboCount, COMBO_MAX).ToString();
					PlayComboAnim(comboAnimId);
				}
			}
			// 不正解なら.
			else
			{
				// A wrong answer takes one off the combo instead of resetting it, and never goes
				// below 0.
				this.m_comboCount = Mathf.Max(this.m_comboCount - 1, 0);
				SoundManager.I.PlaySE(SoundManager.SE.NG);

				// 不正解の時のエフェクトがあれば出す.
				if (this.m_incorrectEffectObj != null)
				{
					effectObj = (GameObject)GameObject.Instantiate(this.m_incorrectEffectObj);
				}

				// コンボが減ったよをアピール.
				if (m_comboEffectObj != null)
				{
					// At 0 the counter is hidden instead of showing zero; the next correct answer
					// shows it again through PlayComboAnim.
					if (this.m_comboCount > 0)
					{
						// Update and show animation of the combo counter.
						m_comboEffectFont.text = Mathf.Min(this.m_comboCount, COMBO_MAX).ToString();
						PlayComboAnim(ComboAnimId.CountDown);
					}
					else
					{
						// Hide combo effect.
						m_comboEffectObj.SetActive(false);
					}
				}

				// Play failed voice.
				if (m_failedVoiceList.Count > 0)
				{
					// Integer Random.Range excludes Count, so any listed voice can be picked.
					int index = UnityEngine.Random.Range(0, m_failedVoiceList.Count);
					SoundManager.I.PlayVoice(m_failedVoiceList[index], SoundManager.VOICE_PRIORITY.PLAYER);
				}

				// Get elapsed combo to play character reaction.
				if (m_combo > 0 && (m_comboCount + 1) % m_combo == 0)
				{
					// m_comboCount + 1 is the count before this miss, so this branch runs when the
					// miss drops the combo just below a milestone. If that slot had a reaction,
					// the nearest earlier slot with a reaction is replayed. With m_combo 3 and
					// slots 0 and 1 both reacting, falling from 6 to 5 replays slot 0's reaction.
					// If no earlier slot has one, nothing plays.
					int slotNo = (m_comboCount + 1) / m_combo - 1;
					SlotSetting setting = null;
					if (0 <= slotNo && slotNo < m_slotSettings.Count && m_slotSettings[slotNo] != null && m_slotSettings[slotNo].reactionNo > 0)
					{
						for (int i = slotNo - 1; i >= 0; --i)
						{
							setting = m_slotSettings[i];
							if (setting != null && setting.reactionNo > 0)
							{
								var qteEffect = QuizManager.I.QteEffect;
								var animator = qteEffect.GetAnimator();
								animator.SetInteger("Reaction", setting.reactionNo);
								StartCoroutine(Utils.WaitForOneFrame(() =>
								{
									animator.SetInteger("Reaction", 0);
								}));
								break;
							}
						}
					}
				}
			}

			// エフェクトの位置を調整する.
			if (effectObj != null)
			{
				Vector3 pos = selectButton.CachedTransform.position;
				// The effect is placed on the pressed button, moved 10 units toward negative z.
				pos.z -= 10.0f;
				effectObj.transform.position = pos;
			}

			// 次の回答準備.
			AfterAnswer();
		}

		/// <summary>Play combo voice.</summary>
		private void PlayComboVoice(string voiceKey)
		{
			// Only keys listed in COMBO_VOICE_KEYS are played; the asset name comes from
			// qteData.voiceAssetNames with a voice_ prefix.
			int modIndex = Array.FindIndex(COMBO_VOICE_KEYS, obj => obj == voiceKey);
			if (modIndex != -1)
			{
				var spQuizData = GameManager.GetInstance().GetCurrentSpQuizData();
				if (spQuizData.qteData.voiceAssetNames.ContainsKey(voiceKey))
				{
					var fileName = "voice_" + spQuizData.qteData.voiceAssetNames[COMBO_VOICE_KEYS[modIndex]];
					SoundManager.I.PlayVoice(fileName, SoundManager.VOICE_PRIORITY.PLAYER);
				}
			}
		}

		/// <summary>After answer.</summary>
		protected void AfterAnswer()
		{
			// Play button animation for next generate quiz.
			PlayButtonAnimation(RightBrainAnswerButton.AninationID.ShuffleOut, RightBrain.ANIM_SHUFFLE_OUT_TIME, RightBrain.ANIM_SHUFFLE_OUT_DELEY, delegate()
			{
				// Shuffle setup data.
				Shuffle();

				// Play button enter animation.
				PlayButtonAnimation(RightBrainAnswerButton.AninationID.ShuffleIn, RightBrain.ANIM_SHUFFLE_IN_TIME, RightBrain.ANIM_SHUFFLE_IN_DELEY, OnEntry);
			});
		}

		/// <summary>On time up.</summary>
		public override void OnTimeUp()
		{
			// Disable all answer buttons.
			for (int i = 0; i < BUTTON_NUM; i++)
			{
				// Input is closed first so no press is handled after time up.
				RightBrainAnswerButton button = m_buttons[i];
				button.IsEnabledButton = false;
			}

			// Play animation.
			if (m_comboCount > 0)
			{
				PlayComboAnim(ComboAnimId.Finish);
			}

			// コンボ数に応じてカウンターダメージを決める.
			SpQuizData spQuizData = GameManager.GetInstance().GetCurrentSpQuizData();
			int counterDamage = spQuizData.qteData.counterDamage;
			// The stored counter damage is replaced by the base times the combo, capped at
			// counterDamageMax. Base 100 and max 500 give 300 for combo 3, 500 for combo 7 and 0
			// for combo 0.
			spQuizData.qteData.counterDamage = Mathf.Min(counterDamage * m_comboCount, spQuizData.qteData.counterDamageMax);

			// QUESTの手動クリア用
			EL_Singleton<QuestManager>.I.ExQuizComboCountList.Add(Mathf.Min(m_comboCount, COMBO_MAX));
			// Each time up appends one entry to each of the three QuestManager lists, with the
			// combo capped at 99.
			EL_Singleton<QuestManager>.I.ExQuizJunreList.Add(m_quizData.genreId);
			EL_Singleton<QuestManager>.I.ExQuizSubJunreList.Add(m_quizData.subGenreId);

			// Set last. It stops Update from switching to the Loop animation, so Finish is not
			// replaced, and it stops OnEntry from re-enabling the buttons.
			m_isTimeUp = true;
		}

		/// <summary>Set reduce answer time callback.</summary>
		public void SetReduceASTimeCallback(Action<float> callback)
		{
			m_reduceASTimeCallback = callback;
		}

        /// <summary>Set effect options.</summary>
        protected void SetupCorrectAndIncorrectEffect(SingleQteData qteData)
        {
            // 正解のエフェクト作る.
            if (qteData.otherAssetNames.ContainsKey(ASSETKEY_CORRECT_EFFECT))
            {
                // The holder name is built from the asset name by Utils.MakeSingleQteEffectString
                // and must exist in the BattleSkillManager holder list.
                string holderName = Utils.MakeSingleQteEffectString(qteData.otherAssetNames[ASSETKEY_CORRECT_EFFECT]);
                if (EL_Singleton<BattleSkillManager>.I.SkillHolderList.ContainsKey(holderName))
                {
                    GameObject obj = (GameObject)GameObject.Instantiate(EL_Singleton<BattleSkillManager>.I.SkillHolderList[holderName].Resource);
                    {
                        obj.transform.parent = this.transform;
                        // The Correct and InCorrect children are kept as templates, and OnAnswer
                        // instantiates one copy per answer; either stays null if its child is
                        // missing.
                        Transform child = obj.transform.FindChild(ASSETKEY_CORRECT_EFFECT_CORRECT);
                        if (child != null)
                        {
                            this.m_correctEffectObj = child.gameObject;
                        }
                        child = obj.transform.FindChild(ASSETKEY_CORRECT_EFFECT_INCORRECT);
                        if (child != null)
                        {
                            this.m_incorrectEffectObj = child.gameObject;
                        }
                    }
                    // The holder instance is hidden, so the templates under it never show in
                    // place.
                    obj.SetActive(false);
                }
            }
        }

        /// <summary>Set combo effect options.</summary>
        protected virtual void SetupComboEffect(SingleQteData qteData)
        {	// コンボのエフェクト作る.
            if (qteData.otherAssetNames.ContainsKey(ASSETKEY_COMBO_EFFECT))
            {
                string holderName = Utils.MakeSingleQteEffectString(qteData.otherAssetNames[ASSETKEY_COMBO_EFFECT]);
                if (EL_Singleton<BattleSkillManager>.I.SkillHolderList.ContainsKey(holderName))
                {
                    // Created hidden; PlayComboAnim activates it at the first combo change.
                    m_comboEffectObj = (GameObject)GameObject.Instantiate(EL_Singleton<BattleSkillManager>.I.SkillHolderList[holderName].Resource);
                    m_comboEffectAnim = m_comboEffectObj.GetComponent<Animation>();
                    m_comboEffectFont = m_comboEffectObj.GetComponentInChildren<exSpriteFont>();
                    m_comboEffectObj.SetActive(false);

                    // Effect main is null, effect play on the own position.
                    if (m_qteMainEffect != null)
                    {
                        // Without a main QTE effect it stays unparented at its own position.
                        m_comboEffectObj.transform.parent = m_qteMainEffect.transform;
                    }
                }
            }
        }

		/// <summary>Play combo animation.</summary>
		private void PlayComboAnim(ComboAnimId id)
		{
			if (m_comboEffectAnim != null)
			{
				m_comboEffectAnim.gameObject.SetActive(true);
				// Stop rewinds, so a repeated CountUp plays from its start; Animation.Play alone
				// does not rewind a clip that is already playing.
				m_comboEffectAnim.Stop();
				foreach (AnimationState animState in m_comboEffectAnim)
				{
					// A state matches when the id text first appears at the very end of its name.
					// For CountUp, a state named Combo_CountUp matches but Combo_CountUp2 does
					// not, since the substring from the match is CountUp2. The first match wins,
					// and m_currentComboAnimId changes only when a state was found.
					int index = animState.name.IndexOf(id.ToString());
					if (index >= 0 && animState.name.Substring(index) == id.ToString())
					{
						m_comboEffectAnim.Play(animState.name);
						m_currentComboAnimId = id;
						break;
					}
				}
			}
		}

		/// <summary>Update.</summary>
		private void Update()
		{
			// 時間制限を超えてたら何もしない.
			if (m_isTimeUp)
			{
				return;
			}

			// Once any non-Loop combo animation ends, Loop starts; Loop itself is not restarted
			// here.
			if (m_comboEffectAnim != null && m_comboEffectAnim.gameObject.activeSelf && m_currentComboAnimId != ComboAnimId.Loop)
			{
				if (!m_comboEffectAnim.isPlaying)
				{
					// Animation loop.
					PlayComboAnim(ComboAnimId.Loop);
				}
			}
		}

		/// <summary>Correct.</summary>
		public override void Correct()
		{
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				var button = m_buttons[i];
				// Buttons are enabled and disabled as a group in this class, so a disabled first
				// button means input is closed and the scan stops.
				if (!button.IsEnabledButton)
				{
					break;
				}
				if (button.IsCollect)
				{
					// Fires the EX2D_Button callback of the first correct button in button order.
					button.Button.InvokeCallBack();
					break;
				}
			}
		}

		/// <summary>Incorrect.</summary>
		public override void Incorrect()
		{
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				var button = m_buttons[i];
				if (!button.IsEnabledButton)
				{
					break;
				}
				// Same as Correct, but fires the first wrong choice in button order.
				if (!button.IsCollect)
				{
					button.Button.InvokeCallBack();
					break;
				}
			}
		}

		/// <summary>セットアップ.</summary>
		protected virtual void SetupAnswerButton()
		{
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				RightBrainAnswerButton button = m_buttons[i];

				// Each button reports its presses to OnAnswer.
				button.Initialize(OnAnswer);
			}
		}

		/// <summary>アイテムのインスタン生成</summary>
		protected void InstantiateAnswerButton(int subGenreId)
		{
			//prefab path
			string path = "Prefabs/Battle/Quiz_RightBrain/";

			//アイテム生成
			for (int i = 0; i < BUTTON_NUM; ++i)
			{
				RightBrainAnswerButton item = null;
				string buttonPath = path;
				// Unknown sub-genres fall back to the Number prefab.
				switch ((GenreType)subGenreId)
				{
					case GenreType.Text:	//テキスト
						buttonPath += "Quiz_RightBrain_Text";
						break;
					case GenreType.Number:	//数字
						buttonPath += "Quiz_RightBrain_Number";
						break;
					case GenreType.Size:	//大きさ
						buttonPath += "Quiz_RightBrain_Size";
						break;
					case GenreType.Polygon:	//ポリゴン
						buttonPath += "Quiz_RightBrain_Polygon";
						break;
					case GenreType.Angle:	//角度
						buttonPath += "Quiz_RightBrain_Angle";
						break;
					case GenreType.Count:	//個数
						buttonPath += "Quiz_RightBrain_Count";
						break;
					case GenreType.Long:	//ロングショット
						buttonPath += "Quiz_RightBrain_Long";
						break;
					case GenreType.Dark:
						buttonPath += "Quiz_RightBrain_Dark";
						break;
					case GenreType.Gear:
						buttonPath += "Quiz_RightBrain_Gear";
						break;
					default:
						// 数字をベースでおく
						buttonPath += "Quiz_RightBrain_Number";
						break;
				}

				GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(buttonPath));
				obj.name = "Answer" + i;
				item = obj.GetComponent<RightBrainAnswerButton>();
				// Parented under the grid so that Reposition in Setup lays them out.
				item.CachedTransform.parent = m_grid.CachedTransform;

				m_buttons[i] = item;
			}
		}

		#region rc_wait動作おいてある

		/// <summary>正解状態を返す(クイズ選択開始前にAPIで正誤判定している場合は用途なし)</summary>
		public override CorrectState GetCorrectState()
		{
			// The quiz judges each press itself, so the base-class answer protocol below returns
			// fixed values: correctness unsettled, selection number 0, four active answers and one
			// correct answer.
			return CorrectState.Unsettled;
		}

		public override void EscapeAnswers() { }

		/// <summary>選択した回答NOの取得</summary>
		public override int GetSelectNo()
		{
			return 0; // 脳ブロは回答なしで判定するので戻り値は0
		}

		public override void SelectIncorrectID() { }

		public override bool AddSelectID(int select_id) { return true; }

		public override void OnAnswer(bool is_collect) { }

		public override List<GameObject> GetSSAnswerTargetList()
		{
			return null;
		}

		public override int GetActiveAnswersNum()
		{
			return BUTTON_NUM;
		}

		public override int GetCorrectAnswersNum()
		{
			return 1;
		}

		public override void OnSS_Answer_CallBack()
		{}

		public override void OnSS_AnswerCut_CallBack()
		{}

		public override void OnMenuPressed()
		{}

		#endregion rc_wait動作おいてある

		public override Type GetQuizType()
		{
			// Reported to the caller as a panel QTE.
			return Type.PanelQTE;
		}
	}// RightBrain class
}
