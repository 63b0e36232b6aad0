/*
 * Runs a slide quiz in which each answer character gets its own SlideQuizSlider in a centred row,
 * plus two hidden one-character copies per position that are used for the reveal. CreateSliders
 * builds the sliders from QuizData and shuffles them away from the solution with a seed that it
 * writes back into the data, so the same layout comes back on a later setup. IsCorrect and
 * GetCorrectState read the sliders' positions. OnAnswer and OnTimeUp hide the interactive sliders
 * and tween the background, answer line and hidden copies into view. The three slider arrays are
 * shared by all of this, so CreateSliders must run before the answer, time-up or SS methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


namespace Quiz
{

public class Slide : Base
{
    /// <summary>
    /// Local y targets for the reveal tweens. The player's characters or the solution go to the
    /// upper area at 120; after a wrong answer, the solution copies go to the lower area at 40.
    /// </summary>
    private const float ON_TIMEUP_TARGET_AREA_POS_Y = 120f;
    private const float ON_TIMEUP_ANSWER_LINE_POS_Y = 90f;
    private const float ON_TIMEUP_BG_POS_Y = 30f;
    private const float ON_INCORRECT_ANSWER_TARGET_AREA_POS_Y = 115;
    private const float ON_INCORRECT_ANSWER_CORRECT_TARGET_AREA_POS_Y = 40f;
    private const float ON_CORRECT_BG_POS_Y = -18f;

    /// <summary>
    /// True only when every entry of data.answer is non-empty. When false, the reveal adds a
    /// CreateMaruPanel marker, and after a wrong answer also a CreateBatuPanel marker, on the first
    /// copy.
    /// </summary>
    private bool m_IsFullLength;

    private QuizData quizData;

	[SerializeField]
	GameObject m_BG_Parent;

    [SerializeField]
    GameObject m_BG;

    [SerializeField]
    GameObject answerLine;
    [SerializeField]
    GameObject answerLineGlare;
    [SerializeField]
    GameObject answerLineBase, answerLineBaseCorrect;

    [SerializeField]
    SlideQuizSlider sliderPrefab;

	[SerializeField]
	GameObject m_CorrectAnswerParent, m_InCorrectAnswerParent;

    /// <summary>
    /// All three arrays have one entry per used answer position, and index i in each refers to the
    /// same character slot and x position.
    /// </summary>
    SlideQuizSlider[]
        sliders, //処理したSliderがいれる配列
        m_CorrectAnswerSliders, //正解のSliderの配列
        m_IncorrectAnswerSliders; //不正解のSliderの配列

    /// <summary>
    /// Returns -1 before CreateSliders has run, which tells "not built" apart from a built quiz
    /// with 0 sliders.
    /// </summary>
    public int GetSliderCount() 
    { 
        return sliders == null ? -1 : sliders.Length; 
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Starts the glare pulse: the tint is set to half grey, then ping-pongs up to 0.8 grey every
    /// 0.8 s. It ignores Time.timeScale, so it keeps moving when the game time is scaled or
    /// stopped.
    /// </summary>
    public void Init()
    {
        answerLineGlare.renderer.material.color =
            new Color(0.5f, 0.5f, 0.5f, 0.5f);
        iTween.ColorTo(answerLineGlare, iTween.Hash(
            "color", new Color(0.8f, 0.8f, 0.8f, 0.8f),
            "namedcolorvalue", "_TintColor",
            "easetype", iTween.EaseType.easeOutSine,
            "looptype", iTween.LoopType.pingPong,
            "time", 0.8f,
            "ignoretimescale", true));
    }

    public override void Setup(QuizData _data)
    {
        Init();

        CreateSliders(_data);
    }

    public void CreateSliders(QuizData data)
    {
        // Counts answer positions up to the first null or empty entry and ignores anything after
        // it. For example, {"a","b","","c"} gives 2 sliders and m_IsFullLength false.
        int numSliders = 0;
        foreach (var answer in data.answer)
        {
            if (string.IsNullOrEmpty(answer))
                break;
            ++numSliders;
        }

		sliders = new SlideQuizSlider[numSliders];
        m_CorrectAnswerSliders = new SlideQuizSlider[numSliders];
        m_IncorrectAnswerSliders = new SlideQuizSlider[numSliders];
		m_IsFullLength = numSliders == data.answer.Length;

        // Centres the row on x = 0 with 70 units between sliders. For 4 sliders, Sx = 1.5 and
        // startX = -105, giving x = -105, -35, 35, 105; a single slider sits at 0.
        float Sx = ( numSliders ) * 0.5f - 0.5f;
        float startX = -70f * Sx;

        // The first setup takes the current global seed and records it below. Once isDoneShuffle
        // is set, the stored seed is applied instead, so the shuffle repeats. Assigning it reseeds
        // the global UnityEngine.Random generator.
        int seed = UnityEngine.Random.seed;
        if (data.isDoneShuffle) seed = data.shuffleSeed;
        UnityEngine.Random.seed = seed;
        for (int i = 0; i < numSliders; ++i)
		{
			string answer = data.answer[i];
            // The interactive slider is parented under this object; its two reveal copies are
            // created at the same x.
            SlideQuizSlider slider = (SlideQuizSlider)Object.Instantiate(sliderPrefab);
            slider.Init(answer, i);
            Transform t = slider.transform;
            t.localScale = Vector3.one;
            t.parent = transform;

            float x = startX + i * 70f;
            slider.transform.localPosition = new Vector3(x, 0f, -1f);
            sliders[i] = slider;
            m_CorrectAnswerSliders[i] = GenerateOneCharaSlider(answer, i, x, true);
            m_CorrectAnswerSliders[i].SetDisableSlideLaneObject();

            m_IncorrectAnswerSliders[i] = GenerateOneCharaSlider(answer, i, x, false);
            m_IncorrectAnswerSliders[i].SetDisableSlideLaneObject();
		}

		// While every slider still shows its correct character, all sliders are moved to random
		// positions again, for at most 21 passes (retryCnt 0 through 20).
		int retryCnt = 0;
		while (IsCorrect() && retryCnt <= 20)
		{
			++retryCnt;
			foreach (var slideSlider in sliders)
			{
				slideSlider.SlideToRandomPosition();
			}
		}
		data.shuffleSeed = seed;
		data.isDoneShuffle = true;

		foreach (var slideSlider in sliders)
		{
			slideSlider.InitSliderPosition(true);
		}
    }

    //１文字分のスライダーを作成、答え回収演出用に使う
    private SlideQuizSlider GenerateOneCharaSlider(string answer, int i, float posX, bool isCorrect)
    {
        SlideQuizSlider slider = (SlideQuizSlider)Object.Instantiate(sliderPrefab);
        slider.transform.localScale = Vector3.one;
        slider.InitOnlyOneChara(answer, i);
        var t = slider.transform;
        t.parent = (!isCorrect) ? m_InCorrectAnswerParent.transform : m_CorrectAnswerParent.transform;
        t.localPosition = new Vector3(posX, 0f, -1f);
        t.localScale = Vector3.zero;
        slider.DisableSlider();
        
        return slider;
    }

    /// <summary>
    /// True only when every slider reports IsCorrect; this is also true when there are zero
    /// sliders.
    /// </summary>
    private bool IsCorrect()
    {
        for (int i = 0; i < sliders.Length; ++i)
        {
            if (sliders[i].IsCorrect == false)
                return false;
        }
        return true;
    }

    void OnSlideMoveEnd()
    {
    }

    /// <summary>
    /// The selection-based overrides do nothing here; answer state comes from the slider positions
    /// through IsCorrect.
    /// </summary>
    public override int GetSelectNo() { return -1; }
    public override void SelectIncorrectID() { }
    public override bool AddSelectID(int select_id) { return true; }
    /// <summary>
    /// Reports Unsettled until IsCorrect holds, and Correct once it does.
    /// </summary>
    public override CorrectState GetCorrectState()
    {
        if (!IsCorrect())
            return CorrectState.Unsettled;
        return (IsCorrect()) ? CorrectState.Correct : CorrectState.Incorrect;
    }


    /// <summary>
    /// Spawns the prefab at a fixed offset under parent and grows it to 0.9 over 0.5 s after delay,
    /// then shrinks it to zero starting 1 s after delay. With delay 0.4, it grows from 0.4 to 0.9 s
    /// and shrinks from 1.4 to 1.9 s.
    /// </summary>
    protected override void CreateBatuPanel( Transform parent, float delay )
    {
        GameObject sprBatu = Instantiate(Resources.Load("Prefabs/Battle/sprBatu")) as GameObject;
        sprBatu.transform.parent = parent;
        sprBatu.transform.localPosition = new Vector3(-65f, 3.5f, -10f);
        sprBatu.transform.localScale = new Vector3(0f, 0f, 0f);
        iTween.ScaleTo(sprBatu.gameObject, iTween.Hash(
            "x", 0.9f, "y", 0.9f, "z", 0.9f,
            "time", 0.5f,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(sprBatu.gameObject, iTween.Hash(
            "x", 0f, "y", 0f, "z", 0f,
            "time", 0.5f,
            "delay", 1.0f + delay,
            "easetype", iTween.EaseType.easeInBack));
    }

    /// <summary>
    /// Same timing as CreateBatuPanel; the spawned object is also kept in m_maruObject.
    /// </summary>
    protected override void CreateMaruPanel( Transform parent, float delay )
    {
        GameObject sprMaru = Instantiate(Resources.Load("Prefabs/Battle/sprMaru")) as GameObject;
        sprMaru.transform.parent = parent;
        sprMaru.transform.localPosition = new Vector3(-65f, 3.5f, -10f);
        sprMaru.transform.localScale = new Vector3(0f, 0f, 0f);
        iTween.ScaleTo(sprMaru.gameObject, iTween.Hash(
            "x", 0.9f, "y", 0.9f, "z", 0.9f,
            "time", 0.5f,
            "delay", delay,
            "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(sprMaru.gameObject, iTween.Hash(
            "x", 0f, "y", 0f, "z", 0f,
            "time", 0.5f,
            "delay", 1.0f + delay,
            "easetype", iTween.EaseType.easeInBack));
        m_maruObject = sprMaru;
    }

    protected void CreateCorrect_IncorrectPanel()
    {


    }

	private IEnumerator PlayTargetCharaAnim()
	{
        yield return null;
	}



    public override void EnterAnswers()
	{

	}



    public override void EscapeAnswers()
	{

	}

    public override void OnEntry()
    {

    }

	/// <summary>
	/// First disables each interactive slider and collapses its y scale to zero over 0.1 s. The
	/// correct branch then plays the collect effect and raises the solution copies. The other
	/// branch shows the player's characters above and the solution below.
	/// </summary>
	public override void OnAnswer( bool is_collect )
    {
        //sliderの表示を消す
        for (int i = 0; i < sliders.Length; ++i)
        {
            sliders[i].DisableSlider();
            iTween.ScaleTo(sliders[i].gameObject, iTween.Hash(
                    "y", 0f,
                    "time", 0.1f,
                    "easetype", iTween.EaseType.easeOutBack));
        }


        CreateCorrect_IncorrectPanel();

        if (is_collect)
        {
			// Indexing [0] needs at least one slider; the marker appears only when some answer
			// slots were empty.
			if(!m_IsFullLength){
	            CreateMaruPanel(m_CorrectAnswerSliders[0].transform, 0.4f);
			}

            // Here null fills x, so 30 is the y target.
            Set_iTween_POS_MoveTo(m_BG_Parent, null, ON_TIMEUP_BG_POS_Y);
            Set_iTween_POS_MoveTo(   m_BG, y: ON_CORRECT_BG_POS_Y);
            Set_iTween_POS_MoveTo(answerLineBase, y: ON_TIMEUP_ANSWER_LINE_POS_Y);
            Set_iTween_POS_MoveTo(answerLineBaseCorrect, y: ON_TIMEUP_ANSWER_LINE_POS_Y);
            Set_iTween_POS_MoveTo(answerLine, y: ON_TIMEUP_ANSWER_LINE_POS_Y);
            Set_iTween_POS_MoveTo(answerLineGlare, y: 0);

            PlayCollect();
            SetSliderAnimation(m_CorrectAnswerSliders, ON_TIMEUP_TARGET_AREA_POS_Y);
        }
        else
        {
            // This must run before SetSliderAnimation so the incorrect copies already show the
            // player's characters when they scale up.
            SetCurrentAnswerToIncorrect();

            //要素を動かす
	        Vector3 data_pos_bg = m_BG_Parent.transform.localPosition;
            data_pos_bg.y = ON_TIMEUP_BG_POS_Y;
	
	        iTween.MoveTo(m_BG_Parent, iTween.Hash(
                "position", 	data_pos_bg,
		        "time", 		0.1f,
		        "isLocal", 		true,
                "easetype", iTween.EaseType.easeInOutQuad
                ));

            data_pos_bg = answerLineBase.transform.localPosition;
            data_pos_bg.y = ON_TIMEUP_ANSWER_LINE_POS_Y;
            iTween.MoveTo(answerLineBase, iTween.Hash(
                "position", 	data_pos_bg,
		        "time", 		0.1f,
		        "isLocal", 		true,
                "easetype", iTween.EaseType.easeInOutQuad
                ));

            SetSliderAnimation(m_CorrectAnswerSliders, ON_INCORRECT_ANSWER_CORRECT_TARGET_AREA_POS_Y);
            SetSliderAnimation(m_IncorrectAnswerSliders, ON_TIMEUP_TARGET_AREA_POS_Y);

			if(!m_IsFullLength){
	            CreateMaruPanel(m_CorrectAnswerSliders[0].transform, 0.4f);
	            CreateBatuPanel(m_IncorrectAnswerSliders[0].transform, 0.4f);
			}
        }
    }

    /// <summary>
    /// Skips the copy when the solution-copy array and the sliders differ in length. Otherwise each
    /// incorrect copy takes the character its slider currently shows.
    /// </summary>
    private void SetCurrentAnswerToIncorrect()
    {
        if (m_CorrectAnswerSliders.Length != sliders.Length) return;

        for (int i = 0; i < sliders.Length; ++i)
        {
            m_IncorrectAnswerSliders[i].SetAnswerToCurrentIndex(sliders[i].GetCurrentAnswer());
        }
    }

    /// <summary>
    /// Same layout moves as a wrong answer, except that only the solution copies are raised, to the
    /// upper area.
    /// </summary>
    public override void OnTimeUp()
    {
        //sliderの表示を消す
        for (int i = 0; i < sliders.Length; ++i)
        {
            sliders[i].DisableSlider();
            iTween.ScaleTo(sliders[i].gameObject, iTween.Hash(
                    "y", 0f,
                    "time", 0.1f,
                    "easetype", iTween.EaseType.easeOutBack));
        }

        //要素を動かす
        Vector3 data_pos_bg = m_BG_Parent.transform.localPosition;
        data_pos_bg.y = ON_TIMEUP_BG_POS_Y;
	
	    iTween.MoveTo(m_BG_Parent, iTween.Hash(
            "position", 	data_pos_bg,
		    "time", 		0.1f,
		    "isLocal", 		true,
            "easetype", iTween.EaseType.easeInOutQuad
            ));

        data_pos_bg = answerLineBase.transform.localPosition;
        data_pos_bg.y = ON_TIMEUP_ANSWER_LINE_POS_Y;
        iTween.MoveTo(answerLineBase, iTween.Hash(
            "position", 	data_pos_bg,
		    "time", 		0.1f,
		    "isLocal", 		true,
            "easetype", iTween.EaseType.easeInOutQuad
            ));

        SetSliderAnimation(m_CorrectAnswerSliders, ON_TIMEUP_TARGET_AREA_POS_Y);

		if(!m_IsFullLength){
	        CreateMaruPanel(m_CorrectAnswerSliders[0].transform, 0.4f);
		}
    }

    /// <summary>
    /// Setting scale to one makes the hidden copies visible. Only y is tweened over 0.3 s, so each
    /// copy keeps its x and z.
    /// </summary>
    private void SetSliderAnimation( SlideQuizSlider[] sliders, float y_moveTo )
    {
        for (int i = 0; i < sliders.Length; ++i)
        {
            sliders[i].transform.localScale = Vector3.one;
            Vector3 data_pos = sliders[i].transform.localPosition;
            data_pos.y = y_moveTo;

            iTween.MoveTo(sliders[i].gameObject, iTween.Hash(
                    "position", 	data_pos,
		            "time", 		0.3f,
				    "isLocal", 		true,
                    "easetype", iTween.EaseType.easeInOutQuad
                    ));
        }
    }

    public override void Correct()
    {
    }

    public override void Incorrect()
    {
    }

    private void PlayCollect()
    {
        // Ends the glare ping-pong from Init before the collect coroutine starts.
        StopAnswerLineAnimation();

        StartCoroutine(_PlayCollect());
    }
    /// <summary>
    /// Flashes the answer line to white over 0.35 s. iTween then calls FadeOutAnswerLine by name as
    /// a message on this gameObject, so renaming that method breaks the fade-back.
    /// </summary>
    private IEnumerator _PlayCollect()
    {
        answerLine.renderer.material.color =
            new Color(0.5f, 0.5f, 0.5f, 0.5f);
        iTween.ColorTo(answerLine.gameObject, iTween.Hash(
            "color", Color.white,
            "namedcolorvalue", "_TintColor",
            "easetype", iTween.EaseType.easeInOutSine,
            "time", 0.35f,
            "oncomplete", "FadeOutAnswerLine",
            "oncompletetarget", this.gameObject));
        
        float answerLineBaseAnimationTime = 0.8f;
        // The correct base is set to one colour, tweened to another over 0.1 s, and tweened back
        // over 0.9 s after 0.5 s.
        answerLineBaseCorrect.renderer.material.SetColor("_Color", new Color(1f, 0.45882353f, 0.09803922f, 1f));
        iTween.ColorTo(answerLineBaseCorrect.gameObject, iTween.Hash(
            "time", 0.1f,
            "r", 1f,
            "g", 0.6784314f,
            "b", 0.2f,
            "looptype", iTween.LoopType.none,
            "easetype", iTween.EaseType.linear));
        StartCoroutine(Utils.WaitForSecondsCallback(0.5f, () =>
        {
            iTween.ColorTo(answerLineBaseCorrect.gameObject, iTween.Hash(
                "time", 0.9f,
                "r", 1f,
                "g", 0.45882353f,
                "b", 0.09803922f,
                "looptype", iTween.LoopType.none,
                "easetype", iTween.EaseType.linear));
            return;
        }));
        // Over 0.8 s, the correct base and answer line grow in x to 448 while the old base shrinks
        // to 0, which gives a wipe.
        iTween.EaseType easeType = iTween.EaseType.easeInQuad;
        Set_iTween_X_ScaleTo(answerLineBaseCorrect, 448f, answerLineBaseAnimationTime, easeType);
        Set_iTween_X_ScaleTo(answerLineBase, 0f, answerLineBaseAnimationTime, easeType);
        Set_iTween_X_ScaleTo(answerLine, 448f, answerLineBaseAnimationTime, easeType);



        // Each solution copy waits until the growing base's edge, -210 plus its x scale, reaches
        // the copy's x, and then plays its correct effect, so copies light up left to right. A
        // copy at x = 35 waits until the scale reaches 245.
        foreach (var slider in m_CorrectAnswerSliders)
        {
            while (slider.gameObject != null && answerLineBaseCorrect != null)
            {
                Vector3 sliderPos = slider.gameObject.transform.localPosition;
                if (sliderPos.x <= -210f + answerLineBaseCorrect.transform.localScale.x) break;
                else yield return new WaitForSeconds(float.MinValue);
            }
            if (slider.gameObject != null) slider.PlayCorrect();

            slider.PlayCorrect();
        }
    }

    /// <summary>
    /// Tweens the answer line's tint back to 0.8 grey over 0.5 s.
    /// </summary>
    private void FadeOutAnswerLine()
    {
        iTween.ColorTo(answerLine.gameObject, iTween.Hash(
            "color", new Color(0.8f, 0.8f, 0.8f, 0.8f),
            "namedcolorvalue", "_TintColor",
            "easetype", iTween.EaseType.easeInOutSine,
            "time", 0.5f));
    }

    private void StopAnswerLineAnimation()
    {
        // Stop cancels the looping tween first, so the fade back to 0.5 grey is not fought by the
        // ping-pong.
        iTween.Stop(answerLineGlare);
        iTween.ColorTo(answerLineGlare, iTween.Hash(
            "color", new Color(0.5f, 0.5f, 0.5f, 0.5f),
            "namedcolorvalue", "_TintColor",
            "easetype", iTween.EaseType.easeOutSine,
            "looptype", iTween.LoopType.none,
            "time", 0.5f));
    }

    //誤答(すでに誤答なら意味なし)
    private void PlayIncorrect()
    {
        // Plays the incorrect effect on every interactive slider, then stops the glare pulse.
        foreach (SlideQuizSlider s in sliders)
        {
            s.PlayAllIncorrect();
        }

        StopAnswerLineAnimation();
    }


    /// <summary>
    /// The distance argument is an absolute target coordinate on one axis, not an offset; the Y
    /// variant works the same way.
    /// </summary>
    private void Set_iTween_X_MoveTo(GameObject obj, float distance, float time, bool isLocal, iTween.EaseType easeType)
    {
        iTween.MoveTo(obj, iTween.Hash(
            "x", distance,
            "time", time,
            "isLocal", isLocal,
            "easetype", easeType));
    }
    private void Set_iTween_Y_MoveTo(GameObject obj, float distance, float time, bool isLocal, iTween.EaseType easeType)
    {
        iTween.MoveTo(obj, iTween.Hash(
            "y", distance,
            "time", time,
            "isLocal", isLocal,
            "easetype", easeType));
    }

    /// <summary>
    /// Scales only x; y and z keep their current values.
    /// </summary>
    private void Set_iTween_X_ScaleTo(GameObject obj, float scale, float time, iTween.EaseType easeType)
    {
        iTween.ScaleTo(obj, iTween.Hash(
            "x", scale,
            "time", time,
            "easetype", easeType));
    }

    private void Set_iTween_POS_MoveTo(GameObject obj, float? x = null, float? y = null, float? z = null, float time = 0.1f, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad)
    {
        // Starts from the current local position and replaces only the axes that are given. For
        // example, y: 90 moves vertically and keeps x and z.
        Vector3 moveTo = obj.transform.localPosition;
        if (x != null) moveTo.x = (float)x;
        if (y != null) moveTo.y = (float)y;
        if (z != null) moveTo.z = (float)z;

        iTween.MoveTo(obj, iTween.Hash(
            "position", moveTo,
            "time", time,
            "isLocal", true,
            "easetype", easeType));
    }


    //BEGIN SSで使うメソッド==============

    /// <summary>
    /// 新星爆発で弾く対象のOBJをリストで渡す
    /// </summary>
    public override List<GameObject> GetSSAnswerTargetList()
    {
        // Collects every active wrong-character object from each slider, in slider order.
        List<GameObject> objectList = new List<GameObject>();

        //全スライダー
        foreach (SlideQuizSlider slider in sliders)
        {
            //そのスライダーの全キャラ
            for (int chara = 0; chara < slider.GetCharasLength(); ++chara)
            {
                var getObject = slider.GetIncorrectCharaObject(chara);

                if ((getObject != null) && getObject.activeSelf)
                {
                    objectList.Add(getObject);
                }
            }
        }

        // Returns null, not an empty list, when no active targets remain.
        if (objectList.Count < 1) { return null; }

        return objectList;
    }

    /// <summary>
    /// 表示されている回答の数だけを返す
    /// </summary>
    public override int GetActiveAnswersNum()
    {
        // Returns the largest GetActiveAnswerNum across sliders, or -1 with zero sliders. Counts
        // 3, 5, 2 give 5.
        int maxActiveSelectNum = 0;

        if (sliders.Length < 1) { return -1; }

        maxActiveSelectNum = sliders[0].GetActiveAnswerNum();


        for (int slider = 1; slider < sliders.Length; ++slider)
        {
            int calcVal = sliders[slider].GetActiveAnswerNum();
            maxActiveSelectNum = (maxActiveSelectNum >= calcVal) ? maxActiveSelectNum : calcVal;
        }
        return maxActiveSelectNum;
    }


    /// <summary>
    /// 各スライダーの表示されている誤答の数を返す
    /// </summary>
    public List<int> GetActiveIncorrectAnswerNum()
    {
        // Holds one count per slider, in slider order; the method returns null when there are zero
        // sliders.
        List<int> calcVal = new List<int>();

        if (sliders.Length < 1) { return null; }

        for (int slider = 0; slider < sliders.Length; ++slider)
        {
            calcVal.Add(sliders[slider].GetActiveIncorrectAnswerNum());
        }
        return calcVal;
    }

    /// <summary>
    /// 反応してはいけない回答の個数を返す
    /// </summary>
    public override int GetCorrectAnswersNum()
    {
        // Always 1 for this quiz type.
        return 1;
    }

    /// <summary>
    /// 反応する回答がなくなったとき、回答を爆破した後呼ばれる
    /// </summary>
    public override void OnSS_Answer_CallBack()
    {
        //全スライダー
        for (int slider = 0; slider < sliders.Length; ++slider)
        {
            //正解だったら用なし
            if (sliders[slider].IsCorrect == true)
            {
                sliders[slider].DisableSlider();
            }
            else //間違いだったら、それを表示して終了
            {
                sliders[slider].ForceSetToCorrectAnswer();
            }
        }
    }

    /// <summary>
    /// ポーズで使用、次枠で強制終了する前に呼ばれるメソッド
    /// </summary>
    public override void OnMenuPressed()
    {
    }

    /// <summary>
    /// オーラ処理が終わった後に枠ID削る処理
    /// </summary>
    public override void OnSS_AnswerCut_CallBack()
    {

    }

    public void Finish()
	{	

	}

    public void OnCancelPressed()
    {

    }

}
}
