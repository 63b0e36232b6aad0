/*
 * Runs a timed ordering quiz. Four answers appear on buttons in shuffled order, and the player
 * taps them into four slots one after another. The player wins only if the taps pick
 * quizData.answer entries 0, 1, 2, 3 in that order. SetQuizData must run before Update reaches
 * state 3, because that state reads the question text. Update steps through the intro, the text
 * reveal, a 20-second countdown, the result and the exit, while the button callbacks fill or clear
 * slots only during the countdown. Both the tap path and the timeout path log the result, add a
 * treasure result and save player status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SortQuizManager : TresureQuizBase
{
	private const int ANSWER_COUNT = 4;

	public GameObject panel;

	public SysFontText questionText;

	public GameObject window;

	public GameObject slots;

	public GameObject seikai;

	public GameObject fuseikai;

	public GameObject[] answer = new GameObject[4];

	public SysFontText[] answerText = new SysFontText[4];

	public GameObject[] slot = new GameObject[4];

	public GameObject[] label = new GameObject[4];

	public exSprite cancelButton;

	public SysFontText difficultyText;

	public SysFontText genreText;

	public GameObject timeBar;

	public SysFontText timeDidit;

	private QuizData quizData;

	/// <summary>
	/// Seconds left in the countdown; it starts at 20 and is clamped to 0 on timeout.
	/// </summary>
	private float time;

	/// <summary>
	/// Shared countdown used as the delay in states 3, 4, 5 and 6.
	/// </summary>
	private float timeSpawn;

	/// <summary>
	/// Indexed by answer button, not by slot: true while that button has not yet been placed into a
	/// slot.
	/// </summary>
	private bool[] active_slot = new bool[4];

	/// <summary>
	/// For each slot in tap order, the quizData.answer index placed there, or -1 while the slot is
	/// empty. The quiz is solved when answerSort[i] == i for every slot.
	/// </summary>
	private int[] answerSort = new int[4];

	/// <summary>
	/// For each answer button, the quizData.answer index it shows: a shuffled permutation of 0..3
	/// built in state 3.
	/// </summary>
	private int[] collectSort = new int[4];

	/// <summary>
	/// Next slot to fill, from 0 to 4; reaching 4 triggers grading.
	/// </summary>
	private int currentSlot;

	/// <summary>
	/// Per-slot offsets added to each slot's world position when a label flies into it.
	/// </summary>
	private Vector3[] offset = new Vector3[]
	{
		new Vector3(0f, -5f, -10f),
		new Vector3(0f, -3f, -10f),
		new Vector3(0f, -3f, -10f),
		new Vector3(0f, -5f, -10f)
	};

	/// <summary>
	/// Inverse of collectSort, filled by RunCorrectAnswerAnimation: correctAnswer[i] is the button
	/// that shows answer i.
	/// </summary>
	private int[] correctAnswer = new int[4];

	private exSprite timeBarExSprite;

	private void Awake()
	{
		this.timeBarExSprite = this.timeBar.GetComponent<exSprite>();
	}

	/// <summary>
	/// Resets the widgets for a new quiz. Answer buttons are parked at x 800 and the slot row at x
	/// -800 so that Invoke can slide them to x 0. Every button becomes tappable again, and state 0
	/// restarts the Update sequence.
	/// </summary>
	public override void Init()
	{
		Utils.DeactivateChildren(this.panel, false);
		Utils.DeactivateChildren(this.window, false);
		Utils.DeactivateChildren(this.seikai, false);
		Utils.DeactivateChildren(this.fuseikai, false);
		this.state = 0;
		for (int i = 0; i < 4; i++)
		{
			this.answer[i].transform.localPosition = new Vector3(800f, this.answer[i].transform.localPosition.y, this.answer[i].transform.localPosition.z);
			this.answerText[i].Text = string.Empty;
			this.active_slot[i] = true;
			Utils.DeactivateChildren(this.label[i], false);
		}
		this.slots.transform.localPosition = new Vector3(-800f, this.slots.transform.localPosition.y, this.slots.transform.localPosition.z);
		this.questionText.Text = string.Empty;
		this.currentSlot = 0;
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
		{
			// Translate is relative, so the 40-unit shift on 16:9 Android screens applies on top
			// of the cancel button's current position.
			this.cancelButton.gameObject.transform.Translate(Vector3.left * 40f);
		}
	}

	/// <summary>
	/// Per-frame state machine. State 0 fills the time bar, 1 opens the panel, 3 waits 0.5 s and
	/// starts the question, 2 runs the countdown, and 4 and 5 wait on the result and play the exit
	/// animation. State 6 waits before the idle state 7, and 8 holds while the quest menu is open.
	/// </summary>
	private void Update()
	{
		switch (this.state)
		{
		case 0:
			this.timeBarExSprite.width = 16f;
			this.timeBar.transform.localScale = new Vector3(18.75f, 1f, 1f);
			this.state = 1;
			break;
		case 1:
			this.Invoke();
			this.timeSpawn = 0.5f;
			this.state = 3;
			break;
		case 2:
			this.quizTime();
			this.timeDidit.Text = this.time.ToString("f2");
			this.timeBarExSprite.width = 16f;
			// The bar scales in proportion to the time left; e.g. 10 s gives 10 / 20 * 18.75 =
			// 9.375, and 18.75 is the full bar.
			this.timeBar.transform.localScale = new Vector3(this.time / 20f * 18.75f, 1f, 1f);
			break;
		case 3:
			this.timeSpawn -= Time.deltaTime;
			if (this.timeSpawn < 0f)
			{
				// Reveals the question one character at a time by tweening a float from 0 to the
				// text length into OnTextUpdate. At 0.05 s per character, a 40-character question
				// takes 2 s.
				iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
				{
					"from",
					0,
					"to",
					this.quizData.text.Length,
					"time",
					(float)this.quizData.text.Length * 0.05f,
					"easetype",
					iTween.EaseType.linear,
					"onupdate",
					"OnTextUpdate"
				}));
				// collectSort starts as 3, 2, 1, 0, and each position j is swapped with positions
				// 1 to 3 on a coin flip, which shuffles the button order. Every slot in answerSort
				// is cleared to -1.
				for (int i = 0; i < 4; i++)
				{
					this.collectSort[i] = 3 - i;
					this.answerSort[i] = -1;
				}
				for (int j = 0; j < 4; j++)
				{
					for (int k = 1; k < 4; k++)
					{
						if (UnityEngine.Random.Range(0, 2) == 0)
						{
							int num = this.collectSort[j];
							this.collectSort[j] = this.collectSort[k];
							this.collectSort[k] = num;
						}
					}
				}
				for (int l = 0; l < 4; l++)
				{
					// Button l shows quizData.answer[collectSort[l]], which is why a tap records
					// collectSort and not the button index.
					this.answerText[l].Text = this.quizData.answer[this.collectSort[l]];
				}
				this.time = 20f;
				this.state = 2;
			}
			break;
		case 4:
			this.timeSpawn -= Time.deltaTime;
			if (this.timeSpawn < 0f)
			{
				this.state = 6;
				this.panel.animation.Play("Out");
				Utils.DeactivateChildren(this.window, false);
				Utils.DeactivateChildren(this.slots.gameObject, false);
				// isCollect is set true only on this path, reached after a fully correct ordering.
				this.isCollect = true;
			}
			break;
		case 5:
			this.timeSpawn -= Time.deltaTime;
			if (this.timeSpawn < 0f)
			{
				// A failure leaves 0.5 s in state 6 before the idle state.
				this.timeSpawn = 0.5f;
				this.state = 6;
				this.panel.animation.Play("Out");
				Utils.DeactivateChildren(this.slots.gameObject, false);
				Utils.DeactivateChildren(this.window, false);
				this.isCollect = false;
			}
			break;
		case 6:
			this.timeSpawn -= Time.deltaTime;
			if (this.timeSpawn < 0f)
			{
				this.state = 7;
			}
			break;
		case 7:
			break;
		case 8:
		{
			// If the menu was opened during the countdown, the timer keeps running while the menu
			// is shown.
			if (this.state_bk == 2)
			{
				this.quizTime();
			}
			IQuestMenu questMenu = this.m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
			// Retiring removes the treasure box and changes scene to the quest map, or to the
			// tournament opponent panel during a tournament. Cancelling destroys the menu and
			// restores state_bk.
			if (questMenu.CheckRetired())
			{
				this.state = 9;
				QuestManager instance = EL_Singleton<QuestManager>.GetInstance();
				instance.DestroyTreasureBox();
				EL_Singleton<GameManager>.GetInstance().ChangeScene((!EL_Singleton<GameManager>.GetInstance().IsTournament()) ? GameManager.SceneState.QUEST_MAP : GameManager.SceneState.TORNAMENT_CHOOSE_ENE_PANEL);
			}
			else if (questMenu.CheckCancelRetired())
			{
				this.state = this.state_bk;
				UnityEngine.Object.Destroy(this.m_QuestMenu);
				this.m_QuestMenu = null;
			}
			break;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Advances the countdown with unscaled time, so a changed Time.timeScale does not slow it. At
	/// zero it records a failure the same way a wrong ordering does: state 5, fuseikai and the NG
	/// sound, the correct-order reveal, a 3 s wait, a quiz log entry and a treasure result of 0 for
	/// step currentStep - 1, then a save. A dialog still open while the quest menu exists is
	/// force-closed.
	/// </summary>
	private void quizTime()
	{
		this.time -= Time.unscaledDeltaTime;
		if (this.time < 0f)
		{
			this.time = 0f;
			this.state = 5;
			Utils.DeactivateChildren(this.fuseikai, true);
			this.fuseikai.animation.Play();
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			this.RunCorrectAnswerAnimation();
			this.timeSpawn = 3f;
			QuizLogData quizLogData = new QuizLogData(AbstractNetworkAction.userId, this.quizData.id, this.quizData.type, this.quizData.genreId, 0);
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(quizLogData);
			TreasureResultData treasureResultData = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(treasureResultData);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			if (this.m_QuestMenu && EL_Singleton<DialogManager>.GetInstance() != null && EL_Singleton<DialogManager>.GetInstance().GetDialog() != null)
			{
				EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
			}
		}
	}

	/// <summary>
	/// val is truncated to a whole character count; the tween ends at the text length, so Substring
	/// stays in range.
	/// </summary>
	private void OnTextUpdate(float val)
	{
		this.questionText.Text = this.quizData.text.Substring(0, (int)val);
	}

	/// <summary>
	/// Keeps only the first entry and turns each "@@" into a line break; a null or empty list
	/// leaves quizData as it was.
	/// </summary>
	public override void SetQuizData(List<QuizData> quizDataList)
	{
		if (quizDataList == null || quizDataList.Count == 0)
		{
			return;
		}
		this.quizData = quizDataList[0];
		this.quizData.text = this.quizData.text.Replace("@@", "\n");
	}

	/// <summary>
	/// Opens the quiz. It shows the panel with its In animation and grows the window from zero
	/// height over 0.5 s. It also slides the answers and the slot row to x 0 from the positions
	/// Init gave them, with each answer starting 0.05 s after the one before.
	/// </summary>
	private void Invoke()
	{
		Utils.DeactivateChildren(this.panel, true);
		if (this.quizData != null)
		{
			// The difficulty label shows the answer ratio as a percent; it is skipped when no quiz
			// data was set.
			this.difficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + this.quizData.answerRatio + "%";
		}
		this.panel.animation.Play("In");
		Utils.DeactivateChildren(this.window, true);
		this.window.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(this.window.gameObject, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.5f
		}));
		for (int i = 0; i < 4; i++)
		{
			iTween.MoveTo(this.answer[i].gameObject, iTween.Hash(new object[]
			{
				"x",
				0,
				"islocal",
				true,
				"time",
				0.5f,
				"delay",
				0.05f * (float)i
			}));
		}
		iTween.MoveTo(this.slots.gameObject, iTween.Hash(new object[]
		{
			"x",
			0,
			"islocal",
			true,
			"time",
			0.5f
		}));
	}

	/// <summary>
	/// Works only during the countdown. Every placed answer is cleared: buttons are un-greyed and
	/// tappable, labels are hidden, slots are emptied and filling restarts at slot 0.
	/// </summary>
	private void OnCancelPressed(EX2D_Button _button)
	{
		if (this.state != 2)
		{
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			this.active_slot[i] = true;
			Utils.DeactivateChildren(this.label[i], false);
			this.answerSort[i] = -1;
			this.answer[i].GetComponent<exSprite>().color = new Color(1f, 1f, 1f);
			this.answer[i].GetComponent<exSprite>().Commit();
			this.answer[i].GetComponent<EX2D_Button>().ButtonScaleAction = true;
			this.currentSlot = 0;
		}
	}

	/// <summary>
	/// Places the tapped answer into the next slot. The button is found by its object name, and any
	/// name other than Answer1 to Answer4 falls back to button 0. A button already placed is
	/// ignored until cancel.
	/// </summary>
	private void OnAnswerPressed(EX2D_Button _button)
	{
		if (this.state != 2)
		{
			return;
		}
		int num = 0;
		string name = _button.name;
		if (name != null)
		{
			switch (name)
			{
			case "Answer1":
				num = 0;
				break;
			case "Answer2":
				num = 1;
				break;
			case "Answer3":
				num = 2;
				break;
			case "Answer4":
				num = 3;
				break;
			}
		}
		if (this.active_slot[num])
		{
			this.active_slot[num] = false;
			// Stores the answer index the button shows. E.g. with collectSort 2, 0, 3, 1, tapping
			// Answer2 first stores 0 in slot 0, which is correct.
			this.answerSort[this.currentSlot] = this.collectSort[num];
			Utils.DeactivateChildren(this.label[num], true);
			this.label[num].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			this.label[num].transform.localPosition = new Vector3(-185f, 0f, -10f);
			iTween.ScaleTo(this.label[num].gameObject, iTween.Hash(new object[]
			{
				"scale",
				Vector3.one,
				"time",
				0.3f,
				"islocal",
				true
			}));
			iTween.MoveTo(this.label[num].gameObject, iTween.Hash(new object[]
			{
				"position",
				this.slot[this.currentSlot].transform.position + this.offset[this.currentSlot],
				"time",
				0.3f,
				"easetype",
				iTween.EaseType.easeInOutQuad
			}));
			this.answer[num].GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f);
			this.answer[num].GetComponent<exSprite>().Commit();
			this.answer[num].GetComponent<EX2D_Button>().ButtonScaleAction = false;
			// Stops the button's tweens and resets its scale, so it is not left mid
			// press-animation once ButtonScaleAction is off.
			iTween.Stop(this.answer[num].gameObject);
			this.answer[num].transform.localScale = new Vector3(1f, 1f, 1f);
			this.currentSlot++;
			// Grading starts at state 4 (correct) and drops to 5 at the first slot whose answer
			// index differs from its position.
			if (this.currentSlot == 4)
			{
				this.state = 4;
				for (int i = 0; i < 4; i++)
				{
					if (this.answerSort[i] != i)
					{
						this.state = 5;
						break;
					}
				}
				if (this.state == 4)
				{
					Utils.DeactivateChildren(this.seikai, true);
					this.seikai.animation.Play();
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
					QuizLogData quizLogData = new QuizLogData(AbstractNetworkAction.userId, this.quizData.id, this.quizData.type, this.quizData.genreId, 1);
					EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(quizLogData);
					TreasureResultData treasureResultData = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 1);
					EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(treasureResultData);
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
					for (int j = 0; j < 4; j++)
					{
						// On success each label gets a PanelSweep effect and the slot row
						// flattens. The labels then fly up and shrink 0.1 s apart, starting at 1.2
						// s, while state 4 waits 2 s.
						GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
						gameObject.transform.parent = this.label[j].gameObject.transform;
						gameObject.transform.localPosition = new Vector3(0f, 0f, -10f);
					}
					iTween.ScaleTo(this.slots.gameObject, iTween.Hash(new object[]
					{
						"y",
						0f,
						"time",
						0.7f,
						"delay",
						0.5f,
						"easetype",
						iTween.EaseType.easeInOutQuad
					}));
					for (int k = 0; k < 4; k++)
					{
						iTween.MoveTo(this.label[k].gameObject, iTween.Hash(new object[]
						{
							"position",
							new Vector3(0f, 2290f, 0f),
							"time",
							0.4f,
							"delay",
							1.2000000476837158 + 0.1 * (double)k,
							"easetype",
							iTween.EaseType.easeInBack
						}));
						iTween.ScaleTo(this.label[k].gameObject, iTween.Hash(new object[]
						{
							"scale",
							Vector3.zero,
							"time",
							0.4f,
							"delay",
							1.2000000476837158 + 0.1 * (double)k,
							"easetype",
							iTween.EaseType.easeInBack
						}));
					}
					this.timeSpawn = 2f;
				}
				else
				{
					Utils.DeactivateChildren(this.fuseikai, true);
					this.fuseikai.animation.Play();
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
					QuizLogData quizLogData2 = new QuizLogData(AbstractNetworkAction.userId, this.quizData.id, this.quizData.type, this.quizData.genreId, 0);
					EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(quizLogData2);
					TreasureResultData treasureResultData2 = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 0);
					EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(treasureResultData2);
					EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
					// A wrong order gets the same failure logging as a timeout, then reveals the
					// correct order with a 3 s wait.
					this.RunCorrectAnswerAnimation();
					this.timeSpawn = 3f;
				}
			}
		}
	}

	/// <summary>
	/// Reveals the correct order after a failure. It inverts collectSort into correctAnswer, e.g.
	/// collectSort 2, 0, 3, 1 gives correctAnswer 1, 3, 0, 2, and marks each button. The button
	/// holding answer k then moves to local y 105 - 70k (105, 35, -35, -105), so the buttons line
	/// up in order. Placed labels and the slot row fall away with a random spin, and the cancel
	/// button is hidden.
	/// </summary>
	private void RunCorrectAnswerAnimation()
	{
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				if (this.collectSort[j] == i)
				{
					this.correctAnswer[i] = j;
				}
			}
		}
		this.CreateIsCorrectIcon();
		for (int k = 0; k < 4; k++)
		{
			float y = 105 - k * 70;
			// A placed, visible label is reparented to the slot row so it falls with it; its z is
			// then reset to -10.
			if (!this.active_slot[this.correctAnswer[k]] && this.label[this.correctAnswer[k]].activeSelf)
			{
				this.label[this.correctAnswer[k]].transform.parent = this.slots.transform;
				Vector3 localPosition = this.label[this.correctAnswer[k]].transform.localPosition;
				this.label[this.correctAnswer[k]].transform.localPosition = new Vector3(localPosition.x, localPosition.y, -10f);
			}
			if (this.answer[this.correctAnswer[k]].transform.localPosition.y != y)
			{
				iTween.MoveTo(this.answer[this.correctAnswer[k]], iTween.Hash(new object[]
				{
					"y",
					y,
					"islocal",
					true,
					"time",
					0.3f,
					"easetype",
					iTween.EaseType.easeInOutQuad
				}));
			}
			exSprite component = this.answer[this.correctAnswer[k]].GetComponent<exSprite>();
			component.color = new Color(1f, 1f, 1f, 1f);
			// active_slot is indexed by button here, so this drops the label of each button k that
			// was placed.
			if (!this.active_slot[k])
			{
				iTween.MoveTo(this.label[k].gameObject, iTween.Hash(new object[]
				{
					"y",
					-600f,
					"time",
					1f,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.easeInExpo
				}));
				iTween.RotateAdd(this.label[k].gameObject, iTween.Hash(new object[]
				{
					"z",
					(UnityEngine.Random.Range(0, 2) != 0) ? 360f : -360f,
					"time",
					1f,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.easeInExpo
				}));
			}
		}
		this.cancelButton.gameObject.SetActive(false);
		iTween.MoveTo(this.slots.gameObject, iTween.Hash(new object[]
		{
			"y",
			-600f,
			"time",
			1f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInExpo
		}));
		iTween.RotateAdd(this.slots.gameObject, iTween.Hash(new object[]
		{
			"z",
			(UnityEngine.Random.Range(0, 2) != 0) ? 30f : -30f,
			"time",
			1f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInExpo
		}));
	}

	/// <summary>
	/// For each answer i, finds the button j that shows it. It attaches sprMaru when slot i holds
	/// answer i and that button was placed, and sprBatu otherwise. OneShotEffect is disabled on the
	/// icon, which is parented to the button at a fixed local offset so it moves with the button.
	/// </summary>
	private void CreateIsCorrectIcon()
	{
		for (int i = 0; i < 4; i++)
		{
			bool flag = false;
			if (this.answerSort[i] == i)
			{
				flag = true;
			}
			for (int j = 0; j < 4; j++)
			{
				if (this.collectSort[j] == i)
				{
					GameObject gameObject;
					if (flag && !this.active_slot[j])
					{
						gameObject = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
					}
					else
					{
						gameObject = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
					}
					OneShotEffect component = gameObject.GetComponent<OneShotEffect>();
					if (component != null)
					{
						component.enabled = false;
					}
					gameObject.transform.parent = this.answer[j].transform;
					gameObject.transform.localPosition = new Vector3(-132f, 3.5f, -9f);
					gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				}
			}
		}
	}
}
