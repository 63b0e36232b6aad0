/*
 * Builds the single-raid quiz result strip, one column per answered quiz. ApplyAdditionalQuizUI
 * advances the column counter and shows the background. It then schedules a correct or incorrect
 * icon and starts a coroutine. For each special-panel type, that coroutine flies a ball effect to
 * the slot from GetNextInconPosition and then places a panel there through SetPanelEffect. The
 * per-type best values, the active-panel dictionary, the column counter and the background row
 * flags are shared state, and ResetUI returns them all to their start values once _OnAllCorrect
 * has played the all-correct effect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SingleRaidBattleUI : RaidBattleUIBase
{
    [SerializeField]
    private Transform m_frameRoot;
    [SerializeField]
    private Transform m_correctStateRoot;
	[SerializeField] private GameObject m_bg;

    /// <summary>
    /// White marks a panel that set a new best value for its type. Grey marks a panel that did not,
    /// and also a former best panel once it has been replaced.
    /// </summary>
    private readonly Color WHITE_COLOR = new Color(1.0f, 1.0f, 1.0f);
    private readonly Color GLAY_COLOR = new Color(0.2f, 0.2f, 0.2f);
    

    /// <summary>
    /// Used three ways: the ball flight time, the wait before each panel is placed, and (halved, so
    /// 0.25 s) the scale-in time of the correct/incorrect icons.
    /// </summary>
    private readonly float SP_PANEL_EFFECT_MOVE_TIME = 0.5f;
    /// <summary>
    /// Despite the name, this is the horizontal spacing of the state icons: icon index 2 sits at x
    /// = 140.
    /// </summary>
    private readonly float CORRECT_STATE_Y_OFFSET = 70.0f;

    /// <summary>
    /// Horizontal step per quiz column. The Y offset below drops the second and later panels of the
    /// same quiz one row down, so column 2's lower row is (140, -41.1).
    /// </summary>
    private readonly float SP_PANEL_EFFECT_X_OFFSET = 70.0f;
    private readonly float SP_PANEL_EFFECT_Y_OFFSET = 41.1f;

    private readonly Vector3 CORRECT_ICON_SCALE = new Vector3(0.5f, 0.5f, 1.0f);

    /// <summary>
    /// Only the y of the one-row and two-row positions is tweened. The default position is restored
    /// whole in ResetUI.
    /// </summary>
    private readonly Vector3 SP_PANEL_DEFAULT_BG_POSITION = new Vector3(0.0f, 451f, 135f);
    private readonly Vector3 SP_PANEL_LAW_ONE_BG_POSITION = new Vector3(0.0f, 407f, 135f);
    private readonly Vector3 SP_PANEL_LAW_TWO_BG_POSITION = new Vector3(0.0f, 370.6f, 135f);

	/// <summary>
	/// Each flag lets its background move happen once per session. Once the two-row flag is set,
	/// the one-row move can no longer trigger.
	/// </summary>
	private bool m_isAlreadyMoveOneLawPosition = false;
	private bool m_isAlreadyMoveTwoLawPosition = false;

    /// <summary>
    /// Highest value seen so far for each type this session. A new panel counts as a new best only
    /// when its value is strictly greater.
    /// </summary>
    private int m_attackUpValue = 0;
    private int m_guardUpValue = 0;
    private int m_chainUpValue = 0;
    private int m_skillBoostValue = 0;
    private int m_recoverHpValue = 0;

    /// <summary>
    /// Keyed by (int)SPPANELTYPE. Holds the panel currently showing the best value for that type,
    /// and is read by GetIconPositionByType and ResetPanelEffect.
    /// </summary>
    private Dictionary<int, GameObject> m_spPanelActiveEffetObjectDict = new Dictionary<int, GameObject>();
	/// <summary>
	/// Every column root created by SetPanelEffect, including grey ones that never enter the
	/// dictionary, so that ResetUI can destroy them all.
	/// </summary>
	private List<GameObject> m_spPanelEffectObjectList = new List<GameObject>();
    /// <summary>
    /// Starts at -1 so the increment in ApplyAdditionalQuizUI makes the first quiz column 0.
    /// </summary>
    private int m_currentQuizIndex = -1;

    private List<GameObject> m_correctStateIconList = new List<GameObject>();

    private GameObject m_allCorrectObj = null;	// 全クリ時のエフェクト用
    /// <summary>
    /// Cleared when an icon is created and set again by the iTween completion callback.
    /// _OnAllCorrect polls it.
    /// </summary>
    private bool m_isIconMoveComplete = false;	// アイコンのアニメーションが終了したか
    
    public override void Init(int enemyCount)
    {
        base.Init(enemyCount);
        SetStunGaugeSetActive(false);
		// The background stays hidden until the first quiz result is applied.
		m_bg.SetActive(false);
    }

    public override void UpdateUI(Enemy raidEnemy)
    {
        base.UpdateUI(raidEnemy);
    }

    /// <summary>
    /// Puts a frame prefab under parent, then loads the icon prefab whose path is built from the
    /// enum name (AtkUp gives "Prefabs/SpecialPanel/SpPanelIcon_AtkUp"). The icon is scaled to 0.8
    /// and the text shows 0 until the caller sets the real value.
    /// </summary>
    private QuizSPPanelRoot CreatePanelEffect(Transform parent, SPPANELTYPE type)
    {
        // 枠
        GameObject QuizSPPanelRootPrefab = Instantiate(Resources.Load("Prefabs/SpecialPanel/QuizSPPanelRoot")) as GameObject;
        QuizSPPanelRootPrefab.transform.parent = parent;
        QuizSPPanelRootPrefab.transform.localPosition = Vector3.zero;
        QuizSPPanelRootPrefab.transform.localScale = Vector3.one;
        QuizSPPanelRoot quizSPPanelRoot = QuizSPPanelRootPrefab.GetComponent<QuizSPPanelRoot>();

        // アイコン
        string spPanelIconPass = string.Format("Prefabs/SpecialPanel/SpPanelIcon_{0}", type.ToString());
        GameObject spPanelIconPrefab = Instantiate(Resources.Load(spPanelIconPass)) as GameObject;
        exSprite spPanelIconSprite = spPanelIconPrefab.GetComponent<exSprite>();
        Transform t = spPanelIconPrefab.transform;
        t.parent = QuizSPPanelRootPrefab.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;

		spPanelIconSprite.scale = new Vector2(0.8f, 0.8f);
		

        if (quizSPPanelRoot != null)
        {
            quizSPPanelRoot.SetSPPanelIcon(spPanelIconPrefab);
            quizSPPanelRoot.SetParamText(type, 0, false);
            quizSPPanelRoot.AdjustObjectPosBySingleRaid(type);
        }

        return quizSPPanelRoot;
    }

    /// <summary>
    /// Places a panel in the current column: row 0 normally, the lower row when isSamePanel is
    /// true. It updates the per-type best and returns the panel only when the value is a new best,
    /// otherwise null.
    /// </summary>
    private GameObject SetPanelEffect(SPPANELTYPE type, int value, bool isSamePanel = false)
    {
        QuizSPPanelRoot quizSPPanelRoot = null;
    
        GameObject applyRoot = new GameObject("PanelEffectRoot");
        Transform applyRootTransform = applyRoot.transform;
        applyRootTransform.parent = m_frameRoot.transform;


		if (isSamePanel)
		{
			applyRootTransform.localPosition = new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, - SP_PANEL_EFFECT_Y_OFFSET, 0);
		}
		else
		{
			applyRootTransform.localPosition = new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, 0, 0);
		}
		
        applyRootTransform.localScale = new Vector3(0.8f, 0.8f, 1);

		// Recorded before the best check, so panels that are not a new best are still destroyed on
		// reset.
		m_spPanelEffectObjectList.Add(applyRoot);
		
        quizSPPanelRoot = CreatePanelEffect(applyRootTransform, type);
        Transform transform = quizSPPanelRoot.transform;
        transform.parent = applyRoot.transform;
        Utils.InitTransform(transform);

        // MaxValueを超えているかどうか
        bool isActiveMax = false;

        switch (type)
        {
            case SPPANELTYPE.AtkUp:
                // Strict comparison. With a stored 10, a value of 10 gives a grey panel and
                // returns null, while 15 gives a white panel and stores 15.
                isActiveMax = m_attackUpValue < value;
                m_attackUpValue = Mathf.Max(m_attackUpValue, value);
                break;
            case SPPANELTYPE.GuardUp:
                isActiveMax = m_guardUpValue < value;
                m_guardUpValue = Mathf.Max(m_guardUpValue, value);
                break;
            case SPPANELTYPE.NumChainUp:
                isActiveMax = m_chainUpValue < value;
                m_chainUpValue = Mathf.Max(m_chainUpValue, value);
                break;
            case SPPANELTYPE.SkillBoost:
                isActiveMax = m_skillBoostValue < value;
                m_skillBoostValue = Mathf.Max(m_skillBoostValue, value);
                break;
            case SPPANELTYPE.RecoverHp:
                isActiveMax = m_recoverHpValue < value;
                m_recoverHpValue = Mathf.Max(m_recoverHpValue, value);
                break;
        }

        if (quizSPPanelRoot != null)
        {
            quizSPPanelRoot.ClearNumberObject();
            quizSPPanelRoot.SetParamText(type, value, false);
            quizSPPanelRoot.AdjustObjectPosBySingleRaid(type);

            quizSPPanelRoot.SetIconAndFontColor(isActiveMax ? WHITE_COLOR : GLAY_COLOR);
        }

        if (isActiveMax)
        {
            GameObject ejectsObject = null;
            // The previous best panel for this type is greyed rather than destroyed, because its
            // root stays in m_spPanelEffectObjectList. Remove comes before Add since
            // Dictionary.Add throws on an existing key.
            if (m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out ejectsObject) && ejectsObject != null)
            {
                // アクティブだったら無効にする
                exSprite[] exSprites = ejectsObject.GetComponentsInChildren<exSprite>(true);
                foreach (exSprite exSprite in exSprites)
                {
                    if (exSprite != null)
                    {
                        exSprite.color = GLAY_COLOR;
                    }
                }

                m_spPanelActiveEffetObjectDict.Remove((int)type);
            }
            m_spPanelActiveEffetObjectDict.Add((int)type, quizSPPanelRoot.gameObject);
            return quizSPPanelRoot.gameObject;
        }
        return null;
    }

    private void ResetAllParamValue()
    {
        m_attackUpValue = 0;
        m_guardUpValue = 0;
        m_chainUpValue = 0;
        m_skillBoostValue = 0;
        m_recoverHpValue = 0;
    }

    /// <summary>
    /// Icons are spaced by index and start at scale zero, then tween to 0.5 over 0.25 s. Correct
    /// icons use easeOutBack for an overshoot and also play their own animation.
    /// </summary>
    private void CreateCorrectStateIcon(int index, bool isCorrect)
    {
        UnityEngine.Object prefab = null;
        if (isCorrect)
        {
            prefab = Resources.Load("Prefabs/System/CommonCorrectWithAnim");
        }
        else
        {
            prefab = Resources.Load("Prefabs/System/CommonBatsu");
        }
        Vector3 stateIconPos = Vector3.zero + new Vector3(index * CORRECT_STATE_Y_OFFSET, 0.0f, 0.0f);
        GameObject applyRoot = Instantiate(prefab) as GameObject;
        Transform transform = applyRoot.transform;
        transform.parent = m_correctStateRoot;
        transform.localScale = Vector3.zero;
        transform.localPosition = stateIconPos;

        m_correctStateIconList.Add(applyRoot);
        // Cleared here so that _OnAllCorrect waits for this newest icon's tween.
        m_isIconMoveComplete = false;

        iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
        if (isCorrect)
        {
            easeType = iTween.EaseType.easeOutBack;
        }
        // oncompletetarget points at this object so that iTween calls OnCompleteIconMove on this
        // component.
        iTween.ScaleTo(applyRoot, iTween.Hash("x", CORRECT_ICON_SCALE.x, "y", CORRECT_ICON_SCALE.y, "islocal", true, "time", SP_PANEL_EFFECT_MOVE_TIME / 2.0f, "easetype", easeType, "oncomplete", "OnCompleteIconMove", "oncompletetarget", gameObject));

        if (isCorrect)
        {
            if (applyRoot.animation != null)
            {
                applyRoot.animation.Play();
            }
        }
    }
    private void OnCompleteIconMove()
    {
        m_isIconMoveComplete = true;
    }

    /// <summary>
    /// World position of the current best panel for the type. When there is none, the frame root
    /// plus the current column's row-0 offset is used.
    /// </summary>
    public Vector3 GetIconPositionByType(SPPANELTYPE type)
    {
        Vector3 animeResultPosition = Vector3.zero;

        animeResultPosition = m_frameRoot.position;

        GameObject resultRootObject = null;
        if (m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out resultRootObject))
        {
            animeResultPosition = resultRootObject.transform.position;
        }
        else
        {
            animeResultPosition += new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, 0, 0);
        }

        return animeResultPosition;
    }

    /// <summary>
    /// Gives the world target of a ball: the first panel of a quiz goes to row 0 and later ones to
    /// the lower row. As a side effect it moves the background down on the first call of each kind,
    /// tweening y over 0.1 s.
    /// </summary>
    public Vector3 GetNextInconPosition(bool isSamePanel)
    {
        Vector3 animeResultPosition = m_frameRoot.position;
        if (isSamePanel)
        {
            // With column 1, a same-quiz panel lands at the frame position plus (70, -41.1, 0).
            animeResultPosition += new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, - SP_PANEL_EFFECT_Y_OFFSET, 0);
        }
        else
        {		
			animeResultPosition += new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex + 1, 0, 0);
        }

		// The two-row move is checked first, so one call cannot trigger both moves.
		if (isSamePanel && ! m_isAlreadyMoveTwoLawPosition)
		{
			m_isAlreadyMoveTwoLawPosition = true;
			iTween.MoveTo(m_bg, iTween.Hash("y", SP_PANEL_LAW_TWO_BG_POSITION.y, "time", 0.1f, "islocal", true));
		}

        if (! m_isAlreadyMoveOneLawPosition && ! m_isAlreadyMoveTwoLawPosition)
		{
			m_isAlreadyMoveOneLawPosition = true;		
			iTween.MoveTo(m_bg, iTween.Hash("y", SP_PANEL_LAW_ONE_BG_POSITION.y, "time", 0.1f, "islocal", true));
		}

        return animeResultPosition;
    }

    /// <summary>
    /// Destroys the active panel for the type and forgets it. The type's best value is left
    /// unchanged.
    /// </summary>
    public void ResetPanelEffect(SPPANELTYPE type)
    {
        GameObject resultRootObject = null;
        if (m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out resultRootObject))
        {
            Destroy(resultRootObject);
            m_spPanelActiveEffetObjectDict.Remove((int)type);
        }
    }

    /// <summary>
    /// Destroys icons and panels, clears the dictionary and the list, sets the column back to -1,
    /// zeroes the best values, and hides and re-homes the background with both row flags cleared.
    /// </summary>
    public void ResetUI()
    {
        foreach (GameObject stateIconObj in m_correctStateIconList)
        {
            if (stateIconObj != null)
            {
                Destroy(stateIconObj);
            }
        }
		foreach (GameObject spPanelEffectObject in m_spPanelEffectObjectList)
		{
			Destroy(spPanelEffectObject);
		}

        m_spPanelActiveEffetObjectDict.Clear();

		m_spPanelEffectObjectList.Clear();
        m_currentQuizIndex = -1;
        ResetAllParamValue();
		
		m_bg.SetActive(false);
		m_isAlreadyMoveTwoLawPosition = false;
		m_isAlreadyMoveOneLawPosition = false;
		m_bg.transform.localPosition = SP_PANEL_DEFAULT_BG_POSITION;
    }

    /// <summary>
    /// Builds an unparented root holding a panel that shows value. Nothing here tracks it, so the
    /// caller owns and destroys it.
    /// </summary>
    public GameObject CreatePanelIconAndParam(SPPANELTYPE type, int value)
    {
        GameObject resultRoot = new GameObject();
        Transform rootTransform = resultRoot.transform;
        QuizSPPanelRoot quizSPPanelRoot = CreatePanelEffect(rootTransform, type);

        Transform transform = quizSPPanelRoot.transform;
        transform.parent = resultRoot.transform;
        Utils.InitTransform(transform);
        if (quizSPPanelRoot != null)
        {
            quizSPPanelRoot.ClearNumberObject();
            quizSPPanelRoot.SetParamText(type, value, false);
            quizSPPanelRoot.AdjustObjectPosBySingleRaid(type);
        }
        return resultRoot;
    }

    public void ActPanelEffect()
    {
        
    }

    private void ClearPanelEffect()
    {
        
    }

    public void SetCorrect(int quizNum, bool isCorrect)
    {
        
    }

    /// <summary>
    /// The internal column counter advances on every call, but the icon uses the currentQuizIndex
    /// argument. The icon appears after 0.5 s, while the panel animation starts at once.
    /// </summary>
    public void ApplyAdditionalQuizUI(int currentQuizIndex, QuizData quizData, Vector3 startPos, Action onComplete)
    {
        m_currentQuizIndex ++;

		m_bg.SetActive(true);

        StartCoroutine(Utils.WaitForSecondsCallback(0.5f, () =>
        {
            CreateCorrectStateIcon(currentQuizIndex, quizData.isCollect);
        }));

        // 特殊枠アニメーションを再生
        RequestSpecialPanelAnimation(quizData, startPos, onComplete);
    }

    private void RequestSpecialPanelAnimation(QuizData data, Vector3 startPos, Action onComplete)
    {
        StartCoroutine(_PlaySpecialPanelAnimation(data, startPos, onComplete));
    }

    /// <summary>
    /// Only correct answers produce panels. Types with no entry in spPanelRatioValueDic are
    /// skipped. Each remaining type takes 0.5 s, one after another, and onComplete runs after the
    /// loop, or straight away for a wrong answer.
    /// </summary>
    private IEnumerator _PlaySpecialPanelAnimation(QuizData data, Vector3 startPos, Action onComplete)
    {
        if (data.isCollect)
        {
            UnityEngine.Object prefab = Resources.Load("Prefabs/Battle/Effect/SpPanelEffect");
            List<int> spPanelTypeList = data.spPanelTypes;
            for (int index = 0; index < spPanelTypeList.Count; ++ index)
            {
                SPPANELTYPE type = (SPPANELTYPE)spPanelTypeList[index];
                int param = 0;
                if (data.spPanelRatioValueDic.TryGetValue((int)type, out param))
                {
                    GameObject obj = Instantiate(prefab) as GameObject;
                    SpPanelBallEffect effe = obj.GetComponent<SpPanelBallEffect>();

                    // Pushes the start point 320 units along -z so the ball is drawn in front.
                    Vector3 displayOffste = Vector3.back * 320.0f;
                    Vector3 endPos = GetNextInconPosition(index == 0 ? false : true);

                    Vector3[] path = new Vector3[] { startPos + displayOffste, endPos };
                    effe.Setup(path, SP_PANEL_EFFECT_MOVE_TIME, type);

                    yield return new WaitForSeconds(SP_PANEL_EFFECT_MOVE_TIME);

                    GameObject applyRoot = SetPanelEffect(type, param, index == 0 ? false : true);
                    if (applyRoot != null)
                    {
                        // Only a new best panel gets the punch-scale feedback.
                        iTween.PunchScale(applyRoot, new Vector3(1.25f, 1.25f, 1.0f), 0.5f);
                    }
                }
            }
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
		
    }

    public override void ShowAllCorrect()
    {
        StartCoroutine(_OnAllCorrect());

    }

    /// <summary>
    /// Waits for the last icon's scale-in and a further 0.2 s. It then replaces any earlier effect
    /// and plays the sound, waits until the effect's animation stops, and destroys it before
    /// resetting the whole UI.
    /// </summary>
    private IEnumerator _OnAllCorrect()
    {
        // アイコンの移動アニメを待ってから再生
        while (! m_isIconMoveComplete)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.2f);
		
		
        // 生成済みの物があったら破棄する
        if (m_allCorrectObj != null)
        {
            GameObject.Destroy(m_allCorrectObj);
            m_allCorrectObj = null;
        }

        // エフェクト生成
        m_allCorrectObj = Instantiate(Resources.Load("Prefabs/Battle/SingleRaid/allCorrectEffect")) as GameObject;
        m_allCorrectObj.transform.parent = m_correctStateRoot.transform;
        m_allCorrectObj.transform.localPosition = new Vector3(102.0f, 0f, -20f);
        m_allCorrectObj.transform.localScale = Vector3.one;

        // SE再生
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break);

        while (m_allCorrectObj.animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // エフェクト消去
        GameObject.Destroy(m_allCorrectObj);
        m_allCorrectObj = null;
        ResetUI();
    }
}
