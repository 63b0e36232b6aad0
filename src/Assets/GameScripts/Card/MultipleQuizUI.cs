/*
 * Shows the running results of a multiple-question quiz: a row of correct or wrong marks and, for
 * correct answers, effect balls that fly into a grid of special-panel icons with one column per
 * question. ApplyAdditionalQuizUI advances the column counter, schedules the mark and starts the
 * panel coroutine, which places each panel and keeps only the highest value per panel type lit
 * white while lower ones turn grey. ShowAllCorrect waits for the newest mark's tween, plays a
 * closing effect, and then ResetUI clears every created object and counter back to the starting
 * layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultipleQuizUI : MonoBehaviour
{
	private readonly Color WHITE_COLOR = new Color(1f, 1f, 1f);

	private readonly Color GLAY_COLOR = new Color(0.2f, 0.2f, 0.2f);

	private readonly float SP_PANEL_EFFECT_MOVE_TIME = 0.5f;

	/// <summary>
	/// Horizontal spacing of the result marks per question index, e.g. index 3 sits at local x 210
	/// under the state root.
	/// </summary>
	private readonly float CORRECT_STATE_Y_OFFSET = 70f;

	/// <summary>
	/// Column width of the panel grid per question; a panel in column 2 sits at local x 140 under
	/// the frame root.
	/// </summary>
	private readonly float SP_PANEL_EFFECT_X_OFFSET = 70f;

	/// <summary>
	/// Drop for a question's second and later panel types, which form a lower row.
	/// </summary>
	private readonly float SP_PANEL_EFFECT_Y_OFFSET = 41.1f;

	private readonly Vector3 CORRECT_ICON_SCALE = new Vector3(0.5f, 0.5f, 1f);

	/// <summary>
	/// Background positions for no panels, one panel row and two panel rows; only the y values are
	/// tweened, while ResetUI restores the default position whole.
	/// </summary>
	private readonly Vector3 SP_PANEL_DEFAULT_BG_POSITION = new Vector3(0f, 451f, 135f);

	private readonly Vector3 SP_PANEL_LAW_ONE_BG_POSITION = new Vector3(0f, 407f, 135f);

	private readonly Vector3 SP_PANEL_LAW_TWO_BG_POSITION = new Vector3(0f, 370.6f, 135f);

	[SerializeField]
	private Transform m_frameRoot;

	[SerializeField]
	private Transform m_correctStateRoot;

	[SerializeField]
	private GameObject m_bg;

	/// <summary>
	/// Per panel type (as int), the panel object currently showing that type's highest value, the
	/// one lit white; GetIconPositionByType and ResetPanelEffect look it up here.
	/// </summary>
	private Dictionary<int, GameObject> m_spPanelActiveEffetObjectDict = new Dictionary<int, GameObject>();

	/// <summary>
	/// Every PanelEffectRoot created, kept so ResetUI can destroy them all.
	/// </summary>
	private List<GameObject> m_spPanelEffectObjectList = new List<GameObject>();

	/// <summary>
	/// Set once the background has moved to the one-row or two-row height, so each move happens at
	/// most once until ResetUI.
	/// </summary>
	private bool m_isAlreadyMoveOneLawPosition;

	private bool m_isAlreadyMoveTwoLawPosition;

	/// <summary>
	/// Column of the current question; -1 means none yet, so the first ApplyAdditionalQuizUI call
	/// makes it 0.
	/// </summary>
	private int m_currentQuizIndex = -1;

	/// <summary>
	/// Highest value shown so far for each panel type; ResetAllParamValue sets them back to zero.
	/// </summary>
	private int m_attackUpValue;

	private int m_guardUpValue;

	private int m_chainUpValue;

	private int m_skillBoostValue;

	private int m_recoverHpValue;

	private List<GameObject> m_correctStateIconList = new List<GameObject>();

	private GameObject m_allCorrectObj;

	/// <summary>
	/// Cleared when a result mark is created and set when its scale tween ends; _OnAllCorrect waits
	/// on it.
	/// </summary>
	private bool m_isIconMoveComplete;

	public MultipleQuizUI()
	{
	}

	public void Init()
	{
		m_bg.SetActive(false);
	}

	/// <summary>
	/// Builds a panel root from the shared prefab plus an icon prefab chosen by the enum name, e.g.
	/// AtkUp loads SpPanelIcon_AtkUp; the icon is shrunk to 0.8 and the text starts at 0.
	/// </summary>
	private QuizSPPanelRoot CreatePanelEffect(Transform parent, SPPANELTYPE type)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/SpecialPanel/QuizSPPanelRoot"));
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		QuizSPPanelRoot component = gameObject.GetComponent<QuizSPPanelRoot>();
		string path = string.Format("Prefabs/SpecialPanel/SpPanelIcon_{0}", type.ToString());
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(path));
		exSprite component2 = gameObject2.GetComponent<exSprite>();
		UnityEngine.Transform transform;
		transform = gameObject2.transform;
		transform.parent = gameObject.transform;
		transform.localPosition = Vector3.zero;
		transform.localScale = UnityEngine.Vector3.one;
		component2.scale = new Vector2(0.8f, 0.8f);
		if (component != null)
		{
			component.SetSPPanelIcon(gameObject2);
			component.SetParamText(type, 0, false);
			component.AdjustObjectPosBySingleRaid(type);
		}
		return component;
	}

	/// <summary>
	/// Places a panel for the current column and decides whether it becomes the lit one for its
	/// type. The value must be strictly above the stored best: with AtkUp at 20, a value of 20 is
	/// drawn grey and null is returned, while 30 is drawn white, greys the old best, replaces it in
	/// the dictionary and is returned for the punch effect. Types outside the switch keep flag
	/// false, so they are drawn grey.
	/// </summary>
	private GameObject SetPanelEffect(SPPANELTYPE type, int value, bool isSamePanel = false)
	{
		GameObject result;
		QuizSPPanelRoot quizSPPanelRoot = null;
		GameObject gameObject = new GameObject("PanelEffectRoot");
		UnityEngine.Transform transform;
		transform = gameObject.transform;
		transform.parent = m_frameRoot.transform;
		if (isSamePanel)
		{
			// Second and later types of one question go to the lower row, e.g. column 2 gives
			// (140, -41.1, 0).
			transform.localPosition = new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, -SP_PANEL_EFFECT_Y_OFFSET, 0f);
		}
		else
		{
			transform.localPosition = new Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, 0f, 0f);
		}
		transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		m_spPanelEffectObjectList.Add(gameObject);
		quizSPPanelRoot = CreatePanelEffect(transform, type);
		UnityEngine.Transform transform2;
		transform2 = quizSPPanelRoot.transform;
		transform2.parent = gameObject.transform;
		Utils.InitTransform(transform2);
		bool flag = false;
		GameObject gameObject2;
		exSprite[] componentsInChildren;
		switch (type)
		{
		case SPPANELTYPE.AtkUp:
			flag = (m_attackUpValue < value);
			m_attackUpValue = Mathf.Max(m_attackUpValue, value);
			break;
		case SPPANELTYPE.GuardUp:
			flag = (m_guardUpValue < value);
			m_guardUpValue = Mathf.Max(m_guardUpValue, value);
			break;
		case SPPANELTYPE.NumChainUp:
			flag = (m_chainUpValue < value);
			m_chainUpValue = Mathf.Max(m_chainUpValue, value);
			break;
		case SPPANELTYPE.SkillBoost:
			flag = (m_skillBoostValue < value);
			m_skillBoostValue = Mathf.Max(m_skillBoostValue, value);
			break;
		case SPPANELTYPE.RecoverHp:
			flag = (m_recoverHpValue < value);
			m_recoverHpValue = Mathf.Max(m_recoverHpValue, value);
			break;
		}
		if (quizSPPanelRoot != null)
		{
			quizSPPanelRoot.ClearNumberObject();
			quizSPPanelRoot.SetParamText(type, value, false);
			quizSPPanelRoot.AdjustObjectPosBySingleRaid(type);
			quizSPPanelRoot.SetIconAndFontColor((!flag) ? GLAY_COLOR : WHITE_COLOR);
		}
		if (flag)
		{
			if (this.m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out gameObject2))
			{
				if (gameObject2 != null)
				{
					// The old best's sprites, inactive ones included, are greyed so only the new
					// best stays white.
					componentsInChildren = gameObject2.GetComponentsInChildren<exSprite>(true);
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						if (componentsInChildren[i] != null)
						{
							componentsInChildren[i].color = GLAY_COLOR;
						}
					}
				}
				// Removing first keeps the Add below from throwing on a duplicate key.
				this.m_spPanelActiveEffetObjectDict.Remove((int)type);
			}
			this.m_spPanelActiveEffetObjectDict.Add((int)type, quizSPPanelRoot.gameObject);
			result = quizSPPanelRoot.gameObject;
		}
		else
		{
			result = null;
		}
		return result;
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
	/// Marks are laid out left to right by index, start at zero scale and grow to half size in 0.25
	/// s; correct marks overshoot with easeOutBack and also play their own animation if they have
	/// one.
	/// </summary>
	private void CreateCorrectStateIcon(int index, bool isCorrect)
	{
		UnityEngine.Object original = null;
		if (isCorrect)
		{
			original = UnityEngine.Resources.Load("Prefabs/System/CommonCorrectWithAnim");
		}
		else
		{
			original = UnityEngine.Resources.Load("Prefabs/System/CommonBatsu");
		}
		Vector3 b = new Vector3(index * this.CORRECT_STATE_Y_OFFSET, 0f, 0f);
		GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
		UnityEngine.Transform transform;
		transform = gameObject.transform;
		transform.parent = this.m_correctStateRoot;

		transform.localScale = Vector3.zero;

		transform.localPosition = b;

		this.m_correctStateIconList.Add(gameObject);

		// Cleared before the tween so _OnAllCorrect waits for this newest mark and not an earlier
		// one.
		this.m_isIconMoveComplete = false;

		iTween.EaseType easetype = iTween.EaseType.easeInOutQuad;

		if (isCorrect)
		{
			easetype = iTween.EaseType.easeOutBack;
		}

		// The completion message goes to this component's object, where OnCompleteIconMove lives.
		iTween.ScaleTo(gameObject, iTween.Hash(new object[]
		{
			"x",
			CORRECT_ICON_SCALE.x,
			"y",
			CORRECT_ICON_SCALE.y,
			"islocal",
			true,
			"time",
			SP_PANEL_EFFECT_MOVE_TIME / 2f,
			"easetype",
			easetype,
			"oncomplete",
			"OnCompleteIconMove",
			"oncompletetarget",
			base.gameObject
		}));
		if (isCorrect && null != gameObject.animation)
		{
			gameObject.animation.Play();
		}
	}

	private void OnCompleteIconMove()
	{
		this.m_isIconMoveComplete = true;
	}

	/// <summary>
	/// Returns the world position of the lit panel for the type or, if none exists, the frame root
	/// shifted to the current column on the top row.
	/// </summary>
	public Vector3 GetIconPositionByType(SPPANELTYPE type)
	{
		Vector3 vector = new Vector3(0f, 0f, 0f);
		vector = m_frameRoot.position;
		GameObject gameObject;
		if (m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out gameObject))
		{
			vector = gameObject.transform.position;
		}
		else
		{
			vector += new UnityEngine.Vector3(SP_PANEL_EFFECT_X_OFFSET * m_currentQuizIndex, 0f, 0f);
		}
		return vector;
	}

	/// <summary>
	/// Gives the world target for a flying ball and, as a side effect, moves the background to make
	/// room. The first call moves it to the one-row height; the first lower-row call moves it to
	/// the two-row height, after which the one-row move is no longer made.
	/// </summary>
	public Vector3 GetNextInconPosition(bool isSamePanel)
    {
		Vector3 position = m_frameRoot.position;
		if (isSamePanel)
		{
			position += new Vector3((float)m_currentQuizIndex * SP_PANEL_EFFECT_X_OFFSET, 
				      0f - SP_PANEL_EFFECT_Y_OFFSET, 0f);
		}
		else
		{
			position += new Vector3((float)m_currentQuizIndex * SP_PANEL_EFFECT_X_OFFSET + 
				      1f, 0f, 0f);
		}
		if (isSamePanel && !m_isAlreadyMoveTwoLawPosition)
		{
			m_isAlreadyMoveTwoLawPosition = true;
			iTween.MoveTo(m_bg, iTween.Hash(new object[]
			{
				"y",
				SP_PANEL_LAW_TWO_BG_POSITION.y,
				"time",
				0.1f,
				"islocal",
				true
			}));
		}
		if (!m_isAlreadyMoveOneLawPosition && !m_isAlreadyMoveTwoLawPosition)
		{
			m_isAlreadyMoveOneLawPosition = true;
			iTween.MoveTo(m_bg, iTween.Hash(new object[]
			{
				"y",
				SP_PANEL_LAW_ONE_BG_POSITION.y,
				"time",
				0.1f,
				"islocal",
				true
			}));
		}
		return position;
	}

	/// <summary>
	/// Destroys the panel currently lit for the type; nothing happens if that type has none.
	/// </summary>
	public void ResetPanelEffect(SPPANELTYPE type)
	{
		GameObject gameObject;
		if (m_spPanelActiveEffetObjectDict.TryGetValue((int)type, out gameObject))
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Undoes everything the display built: destroys marks and panel holders, empties the lit-panel
	/// map, sets the column back to -1, zeroes the best values, and hides and repositions the
	/// background so the next quiz starts from the default layout.
	/// </summary>
	public void ResetUI()
	{
		GameObject gameObject;
		foreach (GameObject item in m_correctStateIconList)
        {
			gameObject = item;
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		GameObject gameObject2;
		foreach (GameObject item2 in m_spPanelEffectObjectList)
        {
			gameObject2 = item2;
			UnityEngine.Object.Destroy(gameObject2);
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
	/// Builds a panel with its value that is neither parented under this UI nor added to its lists,
	/// so the caller owns it and ResetUI does not destroy it.
	/// </summary>
	public GameObject CreatePanelIconAndParam(SPPANELTYPE type, int value, bool needScale)
	{
		GameObject gameObject = new GameObject();
		UnityEngine.Transform transform;
		transform = gameObject.transform;
		QuizSPPanelRoot quizSPPanelRoot = CreatePanelEffect(transform, type);
		UnityEngine.Transform transform2;
		transform2 = quizSPPanelRoot.transform;
		transform2.parent = gameObject.transform;
		Utils.InitTransform(transform2);
		if (quizSPPanelRoot != null)
		{
			quizSPPanelRoot.ClearNumberObject();
			quizSPPanelRoot.SetParamText(type, value, false);
			quizSPPanelRoot.AdjustObjectPosBySingleRaid(type);
			if (needScale)
			{
				quizSPPanelRoot.SetIconScaleFromMultipleQuiz();
			}
		}
		return gameObject;
	}

	/// <summary>
	/// Two indices are used: currentQuizIndex places the result mark, while the internal counter
	/// advanced here picks the panel column. The mark appears after 0.5 s, while the panel
	/// animation starts at once.
	/// </summary>
	public void ApplyAdditionalQuizUI(int currentQuizIndex, QuizData quizData, Vector3 startPos, System.Action onComplete, bool needDelay)
	{
		m_currentQuizIndex++;
		m_bg.SetActive(true);
		base.StartCoroutine(Utils.WaitForSecondsCallback(0.5f, delegate
		{
			CreateCorrectStateIcon(currentQuizIndex, quizData.isCollect);
		}));
		RequestSpecialPanelAnimation(quizData, startPos, onComplete, needDelay);
	}

	private void RequestSpecialPanelAnimation(QuizData data, Vector3 startPos, System.Action onComplete, bool needDelay)
	{
		base.StartCoroutine(_PlaySpecialPanelAnimation(data, startPos, onComplete, needDelay));
	}

	/// <summary>
	/// Only correct answers get panels. For each listed type that has a value, a ball flies from
	/// startPos, moved 320 units along negative z, to the next target over 0.5 s, and the panel is
	/// placed when the wait ends. A type without a value is skipped but still advances index, so
	/// the next type goes to the lower row. needDelay adds 1.5 s before onComplete, which wrong
	/// answers also reach.
	/// </summary>
	private IEnumerator _PlaySpecialPanelAnimation(QuizData data, Vector3 startPos, System.Action onComplete, bool needDelay)
	{
		if (data.isCollect)
		{
			UnityEngine.Object prefab = UnityEngine.Resources.Load("Prefabs/Battle/Effect/SpPanelEffect");
			List<int> spPanelTypeList = data.spPanelTypes;
			int index = 0;
			while (index < spPanelTypeList.Count)
			{
				SPPANELTYPE type = (SPPANELTYPE)spPanelTypeList[index];
				int param = 0;
				if (data.spPanelRatioValueDic.TryGetValue((int)type, out param))
				{
					GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
					SpPanelBallEffect effe = obj.GetComponent<SpPanelBallEffect>();
					Vector3 displayOffste = Vector3.back * 320f;
					Vector3 endPos = GetNextInconPosition(index != 0);
					Vector3[] path = new Vector3[]
					{
						startPos + displayOffste,
						endPos
					};
					effe.Setup(path, SP_PANEL_EFFECT_MOVE_TIME, type);
					yield return new WaitForSeconds(SP_PANEL_EFFECT_MOVE_TIME);
					GameObject applyRoot = SetPanelEffect(type, param, index != 0);
					if (applyRoot != null)
					{
						// Only a new best is returned, so only it gets the punch.
						iTween.PunchScale(applyRoot, new Vector3(1.25f, 1.25f, 1f), 0.5f);
					}
				}
				index++;
			}
			yield return null;
		}
		if (needDelay)
		{
			yield return new WaitForSeconds(1.5f);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void ShowAllCorrect()
	{
		base.StartCoroutine(_OnAllCorrect());
	}

	/// <summary>
	/// Waits for the newest mark's tween, then 0.2 s, replaces any effect still showing, plays a
	/// sound and waits for the effect's animation to stop before clearing the whole UI.
	/// </summary>
	private IEnumerator _OnAllCorrect()
	{
		while (!m_isIconMoveComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.2f);
		if (m_allCorrectObj != null)
		{
			UnityEngine.Object.Destroy(m_allCorrectObj);
			m_allCorrectObj = null;
		}
		UnityEngine.Object obj = UnityEngine.Resources.Load("Prefabs/Battle/SingleRaid/allCorrectEffect");
		m_allCorrectObj = (GameObject)UnityEngine.Object.Instantiate(obj);
		m_allCorrectObj.transform.parent = m_correctStateRoot;
		m_allCorrectObj.transform.localPosition = new Vector3(102f, 0f, -20f);
		m_allCorrectObj.transform.localScale = UnityEngine.Vector3.one;
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		while (m_allCorrectObj.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		UnityEngine.Object.Destroy(m_allCorrectObj);
		m_allCorrectObj = null;
		// ResetUI runs here, so after the effect the display returns to its empty layout.
		ResetUI();
		yield break;
	}
}
