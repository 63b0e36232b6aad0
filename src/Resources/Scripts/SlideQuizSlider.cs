/*
 * Holds one answer column of candidate characters, one of them built as correct from the answer's
 * first character, and lets the player drag the column vertically to choose. Characters are
 * shuffled and stacked 50 units apart downward under sliderParent, so raising sliderParent to 50 *
 * selectedIndex brings that character to the line. The press, move and release handlers record the
 * drag start, snap the column near slots while moving, and round to the nearest slot on release.
 * IsCorrect is true only when the selected character is the correct one and no drag is in
 * progress. Init must run first, since the other members read charas.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SlideQuizSlider : MonoBehaviour
{
	public const float size = 50f;

	[SerializeField] SlideQuizCharacter charaPrefab;
	[SerializeField] exSpriteBorder sliderBase;
	[SerializeField] EX2D_Button button;
	[SerializeField] Transform sliderParent;
	[SerializeField] GameObject m_SlideLane;

	SlideQuizCharacter[] charas;
	int selectedIndex = -1;
	bool isMoving;
	Vector3 sliderBeginPosition;
	Vector3 touchBeginPosition;

	bool canSlide = true;
	QuizManager quizMan;

	int colIndex = -1;
	public bool IsCorrect
	{
		get {
			// isMoving keeps a held column from counting as solved until it is released.
			return charas[selectedIndex].IsCorrect && !isMoving;
		}
	}

	public void Init(string answer, int colIndex)
	{
		this.colIndex = colIndex;

		List<SlideQuizCharacter> charas = new List<SlideQuizCharacter>();

		// The first character of answer is the correct one; the rest are decoys.
		SlideQuizCharacter c0 = CreateChara(answer[0], true);
		charas.Add(c0);

		for(int i=1; i<answer.Length; i++) {
			SlideQuizCharacter chara = CreateChara(answer[i], false);
			charas.Add(chara);
		}

		this.charas = charas.ToArray();

		InitSliderBase();
		Shuffle();

		// Chosen after Shuffle so the starting slot is random; it reaches sliderParent only
		// through InitSliderPosition.
		selectedIndex = RandomIndex();

		quizMan = EL_Singleton<QuizManager>.GetInstance();
	}

	public void InitOnlyOneChara(string answer, int colIndex)
	{
		this.colIndex = colIndex;

		List<SlideQuizCharacter> charas = new List<SlideQuizCharacter>();

		SlideQuizCharacter c0 = CreateChara(answer[0], true);
		charas.Add(c0);

		this.charas = charas.ToArray();

		InitSliderBase();
		Shuffle();

		// quizMan is left unset here, so the touch handlers skip the quiz state check for this
		// slider.
		selectedIndex = RandomIndex();
	}

	void InitSliderBase()
	{
		// The background grows 50 per extra character and shifts down by half that: with 4
		// characters the height is 240 and offset.y is -75.
		float count = charas.Length - 1;
		sliderBase.height = 90f + size * count;

		Vector2 offset = sliderBase.offset;
		offset.y = -25 * count;
		sliderBase.offset = offset;
		sliderBase.Commit();
	}

	public void InitSliderPosition(bool animate=false)
	{
		Vector3 targetPosition = new Vector3(0, size * selectedIndex, -1);

		if (animate)
		{
			// Even columns start above their range and odd columns below it, so neighbouring
			// columns slide in from opposite sides; 4 characters in column 0 start at 3 * 50 + 40
			// = 190.
			int baseY = (colIndex % 2 == 0) ? charas.Length - 1 : 0;
			float additionalY = (colIndex % 2 == 0) ? 40 : -40;
			sliderParent.localPosition = new Vector3(0, size * baseY + additionalY, -1);

			iTween.MoveTo(sliderParent.gameObject, iTween.Hash(
				"position", targetPosition,
				"time", 0.8f,
				"isLocal", true,
				"easetype", iTween.EaseType.easeInOutBack
				));
		}
		else {
			sliderParent.localPosition = targetPosition;
		}

		transform.localScale = Vector3.one;
	}

	public void SlideToRandomPosition()
	{
		selectedIndex = RandomIndex();
	}

	public void SlideToInCorrectPosition()
	{
		selectedIndex = RandomIndexWithoutCorrect();
	}

	private int RandomIndexWithoutCorrect()
	{
		if(charas.Length <= 1) return 0;

		List<int> list = new List<int>();
		for(int i=0; i<charas.Length; i++) {

			if(!charas[i].IsCorrect) {
				list.Add(i);
			}
		}

		// Range with int arguments excludes the upper bound, so any index into list can be drawn.
		int index = UnityEngine.Random.Range(0, list.Count);

		return list[index];
	}

	private int RandomIndex()
	{
		if(charas.Length <= 1) return 0;

		List<int> list = new List<int>();
		for(int i=0; i<charas.Length; i++) list.Add(i);

		int index = UnityEngine.Random.Range(0, list.Count);

		return list[index];
	}

	public void Shuffle()
	{
		// Two sorts with a random comparison reorder the characters; each is then reparented and
		// placed at y = -50 * i, so its slot matches its array index.
		List<SlideQuizCharacter> list = new List<SlideQuizCharacter>(charas);

		list.Sort(delegate(SlideQuizCharacter a, SlideQuizCharacter b) {
			return UnityEngine.Random.Range(-1, 2);
		});

		list.Sort(delegate(SlideQuizCharacter a, SlideQuizCharacter b) {
			return UnityEngine.Random.Range(-1, 2);
		});

		charas = list.ToArray();
		for(int i=0; i<charas.Length; i++) {
			SlideQuizCharacter chara = charas[i];
			chara.transform.parent = sliderParent;
			chara.transform.localPosition = new Vector3(0, - SlideQuizSlider.size * i, -1);
			chara.transform.localScale = Vector3.one;
		}
	}

	public void DisableSlider()
	{
		canSlide = false;
	}

	//----------------------------------------
	// private
	//----------------------------------------

	SlideQuizCharacter CreateChara(char chara, bool isCorrect)
	{
		SlideQuizCharacter obj = (SlideQuizCharacter)Instantiate(charaPrefab);
		obj.SetChara(chara, isCorrect);
		return obj;
	}

	void OnSliderPressed(Vector3 pos)
	{
		// Drag input is ignored outside the quiz state and after DisableSlider.
		if (quizMan != null && quizMan.GetState() != QuizManager.State.Quiz)
		{
			return;
		}
		if (!canSlide)
		{
			return;
		}
		// Storing the start positions lets GetSliderPosition apply only the finger's offset from
		// here.
		sliderBeginPosition = sliderParent.localPosition;
		touchBeginPosition = pos;
		isMoving = true;
	}

	void OnSliderMoved(Vector3 pos)
	{
		if (quizMan != null && quizMan.GetState() != QuizManager.State.Quiz)
		{
			return;
		}
		if (!canSlide)
		{
			return;
		}
		sliderParent.localPosition = GetSliderPosition(pos);

		float posY = sliderParent.localPosition.y;

		// Snaps only within 12.5 units of a slot. posY 140 gives 152.5 % 50 = 2.5, so the index is
		// 3 and y becomes 150; posY 120 gives 32.5, so the column keeps following the finger.
		if((posY+ SlideQuizSlider.size*0.25f) % SlideQuizSlider.size < SlideQuizSlider.size*0.5f)
		{
			int index = (int)((posY + SlideQuizSlider.size*0.25f) / SlideQuizSlider.size);
			if (selectedIndex != index)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);
			}
			selectedIndex = index;
		
			sliderParent.localPosition = new Vector3(0, SlideQuizSlider.size * index, -1);
		}
	}

	void OnSliderReleased(Vector3 pos)
	{
		if (quizMan != null && quizMan.GetState() != QuizManager.State.Quiz)
		{
			return;
		}
		if (!canSlide)
		{
			return;
		}
		sliderParent.localPosition = GetSliderPosition(pos);

		float posY = sliderParent.localPosition.y;

		// Rounds to the nearest slot: posY 120 gives (120 + 25) / 50 = 2, so y becomes 100.
		int index = (int)((posY + SlideQuizSlider.size*0.5f) / SlideQuizSlider.size);
		selectedIndex = index;
		sliderParent.localPosition = new Vector3(0, SlideQuizSlider.size * index, -1);

		isMoving = false;
	}

	Vector3 GetSliderPosition(Vector3 pos)
	{
		// Only vertical movement counts, and y is clamped to 0 through 50 * (n - 1), the range
		// where some character sits on the line.
		Vector3 diff = pos - touchBeginPosition;
		diff.x = 0;
		diff.z = 0;

		Vector3 ret = sliderBeginPosition + diff;

		float y = ret.y;

		float maxY = SlideQuizSlider.size * (charas.Length-1);

		y = Mathf.Min(y, maxY);
		y = Mathf.Max(y, 0f);

		ret.y = y;

		return ret;
	}

	public void PlayCorrect()
	{
		// Each correct character plays its effect and is tinted over 0.35 seconds.
		foreach(SlideQuizCharacter chara in charas) {
			if(chara.IsCorrect) {
				chara.PlayCorrect();

				iTween.ColorTo(chara.gameObject, iTween.Hash(
					"color", new Color(1f, 0.85882354f, 0.30196078f, 1f),
					"namedcolorvalue", "_TintColor",
					"time", 0.35f
					));
			}
		}
	}

	public void PlayIncorrect()
	{
		foreach(SlideQuizCharacter chara in charas) {
			if(!chara.IsCorrect) {
				chara.PlayIncorrect();
			}
		}
	}

	public void PlayAllIncorrect()
	{
		foreach(SlideQuizCharacter chara in charas) {
			chara.PlayIncorrect();
		}
	}

	public string GetCurrentAnswer()
	{
		return charas[selectedIndex].GetText();
	}

	public void SetAnswerToCurrentIndex(string str)
	{
		char[] answer = str.ToCharArray();
		// Overwrites the selected character with the first character of str, flagged as incorrect.
		charas[selectedIndex].SetChara(answer[0],false);
	}

	public int GetActiveAnswerNum()
	{
		int num = 0;
		for (int i = 0; i < charas.Length; ++i)
		{
			if (charas[i].gameObject.activeSelf)
			{
				++num;
			}
		}
		return num;
	}

	public int GetCharasLength()
	{
		return charas.Length;
	}

	public int GetActiveIncorrectAnswerNum()
	{
		int num = 0;
		for (int i = 0; i < charas.Length; ++i)
		{
			// Hidden characters are skipped, so this counts only visible decoys.
			if (!charas[i].gameObject.activeSelf)
			{
				continue;
			}
			if (!charas[i].IsCorrect)
			{
				++num;
			}
		}
		return num;
	}

	public GameObject GetIncorrectCharaObject(int index=0)
	{
		// Returns null for an index past the end or for a correct character.
		if (charas.Length <= index) {
			return null;
		}
		if (charas [index].IsCorrect) {
			return null;
		}
		return charas[index].gameObject;
	}

	public void ForceSetToCorrectAnswer()
	{
		DisableSlider();
		// Takes the first correct character, and if there is none selectedIndex stays unchanged;
		// the column then tweens there in 0.3 seconds.
		for (int i = 0; i < charas.Length; ++i)
		{
			if (charas[i].IsCorrect)
			{
				selectedIndex = i;
				break;
			}
		}
		Vector3 targetPosition = new Vector3(0, size * selectedIndex, -1);
		iTween.MoveTo(sliderParent.gameObject, iTween.Hash(
			"position", targetPosition,
			"time", 0.3f,
			"isLocal", true,
			"easetype", iTween.EaseType.easeInOutBack
			));
	}

	public void SetDisableSlideLaneObject() {
		if (m_SlideLane != null) {
			m_SlideLane.SetActive (false);
		}
	}
}
