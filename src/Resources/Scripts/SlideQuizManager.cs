/*
 * Runs one slide-puzzle quiz round as a frame-driven state machine in Update. State 0 resets the
 * time bar, 1 opens the panel, and 3 waits half a second and starts the typewriter reveal of the
 * question. State 2 counts down 20 seconds while checking the sliders each frame, 4 or 5 show the
 * correct or incorrect result, and 6 plays the exit before settling at 7. SetQuizData must run
 * before the round starts, because it builds the sliders that IsCorrect, quizTime and the result
 * animations iterate. Either outcome appends a quiz log entry and a treasure result and then saves
 * player status. State 8 polls the retire menu and can restore the saved state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SlideQuizManager : TresureQuizBase
{
	public GameObject panel;
	public SysFontText questionText;
	public GameObject window;
	public GameObject seikai;
	public GameObject fuseikai;
	public exSprite cancelButton;
	public SysFontText difficultyText;
	public SysFontText genreText;
	public GameObject timeBar;
	public SysFontText timeDidit;

	[SerializeField] GameObject answerLine;
	[SerializeField] GameObject answerLineGlare;
	[SerializeField] GameObject answerLineBase;
	[SerializeField] GameObject answerLineBaseCorrect;
	[SerializeField] SlideQuizSlider sliderPrefab;
	SlideQuizSlider[] sliders;

	//----------------------------------------
	// state
	//----------------------------------------
	QuizData quizData;

	float time;
	float timeSpawn;

	exSprite timeBarExSprite;

	void Awake()
	{
		// Cached once so the countdown in Update can resize the bar every frame.
		timeBarExSprite = timeBar.GetComponent<exSprite>();
	}

	public override void Init()
	{
		// Hides every child of the quiz UI so nothing shows until Invoke reveals the panel and
		// window.
		Utils.DeactivateChildren(panel, false);
		Utils.DeactivateChildren(window, false);
		Utils.DeactivateChildren(seikai, false);
		Utils.DeactivateChildren(fuseikai, false);

		state = 0;

		questionText.Text = string.Empty;
		// Starts the glare at half grey and ping-pongs it to 0.8 grey every 0.8 seconds, until
		// StopAnswerLineAnimation halts it on a result.
		answerLineGlare.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		iTween.ColorTo(answerLineGlare, iTween.Hash(
			"color", new Color(0.8f, 0.8f, 0.8f, 0.8f),
			"namedcolorvalue", "_TintColor",
			"easetype", iTween.EaseType.easeOutSine,
			"looptype", iTween.LoopType.pingPong,
			"time", 0.8f));
	}

	void Update()
	{
		// States run in the order 0, 1, 3, 2, then 4 or 5, then 6 and 7; state 7 has no case, so
		// the round stays idle there.
		switch (state) {
		case 0: //初期化
			timeBarExSprite.width = 16f;
			// Full bar length; the countdown scales this as time / 20 * 18.75, so 10 seconds left
			// gives 9.375.
			timeBar.transform.localScale = new Vector3(18.75f, 1, 1);
			state = 1;
			break;
		case 1: //invoke
			Invoke();
			timeSpawn = 0.5f;
			state = 3;
			break;
		case 3: //制限時間開始前
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0f)
			{
				// Reveals the question at 0.05 seconds per character, so 40 characters take 2
				// seconds, with OnTextUpdate receiving the running character count.
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", 0,
					"to", quizData.text.Length,
					"time", quizData.text.Length * 0.05f,
					"easetype", iTween.EaseType.linear,
					"onupdate", "OnTextUpdate"
					));
				time = 20f;
				state = 2;
			}
			break;
		case 2:
			// A timeout in quizTime and a solved puzzle in CheckCorrect are both tested on every
			// frame of state 2.
			quizTime();
			timeDidit.Text = time.ToString("f2");
			timeBarExSprite.width = 16f;
			timeBar.transform.localScale = new Vector3(time/20f * 18.75f, 1, 1);

			//正解判定
			CheckCorrect();
			break;
		case 4: //正解時
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0f) 
			{
				// This branch does not reset timeSpawn, so it is already below zero and state 6
				// moves to 7 on the next frame; the incorrect branch gives state 6 another 0.5
				// seconds.
				state = 6;
				panel.animation.Play("Out");
				Utils.DeactivateChildren(window, false);
				isCollect = true;
			}
			break;
		case 5: //不正解時
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0f) 
			{
				timeSpawn = 0.5f;
				state = 6;
				panel.animation.Play("Out");
				Utils.DeactivateChildren(window, false);
				isCollect = false;
			}
			break;
		case 6: //終了
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0f) state = 7;
			break;

		// If state_bk was the countdown, the timer keeps running while the menu in m_QuestMenu is
		// polled.
		case 8:
			if (state_bk == 2) {
				quizTime();
			}
			IQuestMenu winQuest = m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
			if (winQuest != null){
				if (winQuest.CheckRetired()) {
					state = 9;
					EL_Singleton<QuestManager>.GetInstance().DestroyTreasureBox();
					// Retiring drops the treasure box and changes to the quest map, or to the
					// tournament failure scene when a tournament is running.
					EL_Singleton<GameManager>.GetInstance().ChangeScene(!EL_Singleton<GameManager>.GetInstance().IsTournament() ? GameManager.SceneState.QUEST_MAP : GameManager.SceneState.TournamentQuizFailed);
				} else if (winQuest.CheckCancelRetired()) {
					// Cancelling restores the interrupted state and destroys the menu so the round
					// continues.
					state = state_bk;
					Destroy(m_QuestMenu);
					m_QuestMenu = null;
				}
			}
			break;
		}
	}
 
	void OnCancelPressed(EX2D_Button _button) {
		// Only works during the countdown; zeroing time makes the next quizTime call go negative
		// and fail the round as a timeout.
		if(state != 2) return;
		time = 0;
	}

	void quizTime()
	{
		// Unscaled, so the limit keeps running whatever the time scale is.
		time -= Time.unscaledDeltaTime;

		if (time < 0f)
		{
			time = 0f;

			state = 5;

			PlayIncorrect();

			Utils.DeactivateChildren(fuseikai, true);
			fuseikai.animation.Play();

			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);

			// Two seconds of the incorrect animation play before state 5 starts the exit.
			timeSpawn = 2f;

			// Locks every slider so no drag can change the answer after the failure.
			foreach(SlideQuizSlider slider in sliders) {
				slider.DisableSlider();
			}

			//----------------------------------------
			// 不正解履歴保存

			QuizLogData quizLogData = new QuizLogData( 
				AbstractNetworkAction.userId,
				quizData.id,
				quizData.type,
				quizData.genreId,
				0);
				
			// The final 0 marks the attempt as incorrect; CheckCorrect logs the same fields with
			// 1.
			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(quizLogData);

			//----------------------------------------

			TreasureResultData treasureResultData = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 0);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(treasureResultData);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus ();

			//----------------------------------------

			if (m_QuestMenu && EL_Singleton<DialogManager>.GetInstance() && EL_Singleton<DialogManager>.GetInstance().GetDialog())
			{
				EL_Singleton<DialogManager>.GetInstance().GetDialog().ForceClose();
			}
		}
	}

	void StopAnswerLineAnimation()
	{
		iTween.Stop(answerLineGlare);
		iTween.ColorTo(answerLineGlare, iTween.Hash(
			"color", new Color(0.5f, 0.5f, 0.5f, 0.5f),
			"namedcolorvalue", "_TintColor",
			"easetype", iTween.EaseType.easeOutSine,
			"looptype", iTween.LoopType.none,
			"time", 0.5f));
	}

	void PlayIncorrect()
	{
		foreach(SlideQuizSlider slider in sliders) {
			slider.PlayAllIncorrect();
		}
		
		StopAnswerLineAnimation();
	}

	void OnTextUpdate(float val)
	{
		// val runs from 0 to the text length, so truncating it gives the number of characters
		// shown; at the end it equals the length and the full text shows.
		questionText.Text = quizData.text.Substring(0, (int)val);
	}

	//----------------------------------------

	public override void SetQuizData(List<QuizData> quizDataList) 
	{
		// Only the first entry is used; a null or empty list leaves quizData and sliders unset.
		if(quizDataList == null || quizDataList.Count == 0) return;
		quizData = quizDataList[0];

		// 改行処理
		quizData.text = quizData.text.Replace("@@", "\n");

		CreateSliders(quizData);
	}

	public void CreateSliders(QuizData data)
	{
		int count = 0;
		// Answers are counted up to the first null or empty entry; later entries are ignored even
		// if filled.
		foreach(string s in data.answer) 
		{
			if(string.IsNullOrEmpty(s)) break;
			count++;
		}

		sliders = new SlideQuizSlider[count];
		// Centres the columns 70 units apart around x = 0: with 4 answers halfCount is 1.5, baseX
		// is -105, and the columns sit at -105, -35, 35 and 105.
		float halfCount = count * 0.5f - 0.5f;
		float baseX = -70f * halfCount;

		for(int i=0; i<count; i++)
		{
			string ans = data.answer[i];

			SlideQuizSlider slider = (SlideQuizSlider)Instantiate(sliderPrefab);
			slider.transform.localScale = Vector3.one;
			slider.Init(ans, i);
			slider.transform.parent = window.transform;

			float posX = baseX + i * 70f;
			slider.transform.localPosition = new Vector3(posX, 0, -1);

			sliders[i] = slider;
		}

		int buf = 0;
		// Re-rolls every slider while the starting layout already solves the puzzle, at most 21
		// times; columns with a single candidate are correct in every roll.
		while(IsCorrect() && buf <= 20)
		{
			buf++;

			foreach(SlideQuizSlider slider in sliders) {
				slider.SlideToRandomPosition();
			}
		}

		foreach(SlideQuizSlider slider in sliders) {
			// Positions are applied only here, after re-rolling, with each column sliding in from
			// its starting offset.
			slider.InitSliderPosition(true);
		}
	}

	void CheckCorrect()
	{
		if (IsCorrect())
		{
			// State 4 waits out timeSpawn, set below to 2 seconds, before the exit.
			state = 4;

			Utils.DeactivateChildren(seikai, true);
			seikai.animation.Play();

			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1);

			//----------------------------------------
			// 正解履歴保存

			QuizLogData quizLogData = new QuizLogData( 
				AbstractNetworkAction.userId,
				quizData.id,
				quizData.type,
				quizData.genreId,
				1);

			//----------------------------------------

			EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(quizLogData);

			TreasureResultData treasureResultData = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 1);
			EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(treasureResultData);
			EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus ();
			timeSpawn = 2f;

			PlayCollect();

			foreach(SlideQuizSlider slider in sliders) {
				slider.DisableSlider();
			}
		}
	}

	void PlayCollect()
	{
		StopAnswerLineAnimation();

		StartCoroutine(_PlayCollect());
	}

	IEnumerator _PlayCollect()
	{
		// PlayIncorrect on a slider animates only its wrong candidates; the correct ones are left
		// for PlayCorrect at the end of this coroutine.
		foreach(SlideQuizSlider slider in sliders) {
			slider.PlayIncorrect();
		}

		//----------

		answerLine.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		iTween.ColorTo(answerLine, iTween.Hash(
			"color", Color.white,
			"namedcolorvalue", "_TintColor",
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 0.35f,
			"oncomplete", "FadeOutAnswerLine",
			"oncompletetarget", gameObject
			));

		//

		float answerLineBaseAnimationTime = 0.8f;

		// Sets the base colour first, flashes it lighter in 0.1 seconds, then eases it back over
		// 0.9 seconds starting 0.5 seconds later.
		answerLineBaseCorrect.renderer.material.SetColor("_Color", new Color(1f, 117f/255f, 25f/255f, 1f));

		iTween.ColorTo(answerLineBaseCorrect.gameObject, iTween.Hash(
			"time", 0.1f,
			"r", 1f,
			"g", 0.6784314f,
			"b", 0.2f,
			"looptype", iTween.LoopType.none,
			"easetype", iTween.EaseType.linear));

		StartCoroutine(Utils.WaitForSecondsCallback(
			0.5f,
			delegate
			{
				iTween.ColorTo(answerLineBaseCorrect.gameObject, iTween.Hash(
				"time", 0.9f,
				"r", 1f,
				"g", 117f/255f,
				"b", 25f/255f,
				"looptype", iTween.LoopType.none,
				"easetype", iTween.EaseType.linear));
			}));

		//----------

		iTween.EaseType easeType = iTween.EaseType.easeInQuad;

		// Over 0.8 seconds the correct bar grows to 448 wide at x = 0, while the plain base
		// shrinks to 0 toward x = 225.
		iTween.ScaleTo(answerLineBaseCorrect.gameObject, iTween.Hash(
			"x", 448f,
			"time", answerLineBaseAnimationTime,
			"easetype", easeType
			));
		iTween.MoveTo(answerLineBaseCorrect.gameObject, iTween.Hash(
			"x", 0f,
			"time", answerLineBaseAnimationTime,
			"isLocal", true,
			"easetype", easeType
			));

		//----------

		iTween.ScaleTo(answerLineBase.gameObject, iTween.Hash(
			"x", 0f,
			"time", answerLineBaseAnimationTime,
			"easetype", easeType
			));
		iTween.MoveTo(answerLineBase.gameObject, iTween.Hash(
			"x", 225f,
			"time", answerLineBaseAnimationTime,
			"isLocal", true,
			"easetype", easeType
			));

		//----------
		
		iTween.ScaleTo(answerLine.gameObject, iTween.Hash(
			"x", 448f,
			"time", answerLineBaseAnimationTime,
			"easetype", easeType
			));
		iTween.MoveTo(answerLine.gameObject, iTween.Hash(
			"x", 0f,
			"time", answerLineBaseAnimationTime,
			"isLocal", true,
			"easetype", easeType
			));

		//----------
		// キャラの再生時間見る

		foreach(SlideQuizSlider slider in sliders) {

			// Waits until the growing bar's width reaches this column: a column at x = -105 lights
			// once the scale passes 105, since -105 <= -210 + 105. Columns are handled left to
			// right because sliders holds them in x order. The null checks end the wait if either
			// object is destroyed.
			while(slider.gameObject != null && answerLineBaseCorrect != null)
			{
				Vector3 charaPosition = slider.gameObject.transform.localPosition;
				if (charaPosition.x <= -210f + answerLineBaseCorrect.transform.localScale.x) break;

				// Yields so the check repeats on a later frame.
				yield return new WaitForSeconds(float.MinValue);
			}

			if (slider.gameObject != null) slider.PlayCorrect();
		}
	}

	void FadeOutAnswerLine()
	{

		// Called when the answer line flash completes, and settles the line at 0.8 grey.
		iTween.ColorTo(answerLine, iTween.Hash(
			"color", new Color(0.8f, 0.8f, 0.8f, 0.8f),
			"namedcolorvalue", "_TintColor",
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 0.5f));
	}

	/// <summary>
	/// When set, IsCorrect reports success whatever the slider positions are.
	/// </summary>
	bool m_IsForceCorrect = false;
	bool IsCorrect()
	{
		if (m_IsForceCorrect) {
			return true;
		}
		// Every slider must sit on its correct character and not be mid-drag; with no sliders the
		// loop is skipped and this returns true.
		for(int i=0; i<sliders.Length; i++) {
			if(!sliders[i].IsCorrect) return false;
		}
		
		return true;
	}

	void Invoke()
	{
		Utils.DeactivateChildren(panel, true); 

		if (quizData != null)
		{
			difficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + quizData.answerRatio.ToString() + "%";
		}

		panel.animation.Play("In");

		Utils.DeactivateChildren(window, true);
		// The window grows from zero height to full height over 0.5 seconds.
		window.transform.localScale = new Vector3(1, 0, 1);
		iTween.ScaleTo(window.gameObject, iTween.Hash(
			"y", 1f,
			"time", 0.5f
			));
	}
}
