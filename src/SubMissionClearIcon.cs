/*
 * Shows one sub-mission condition with its clear icon. On a first achievement the icon flies in
 * after a staggered delay: three tweens run together that spin it 720°, shrink it from 6× size and
 * move it from one of three start positions. Until its tween starts the icon stays hidden. When
 * the spin ends, an effect prefab is spawned on the icon and a sound plays. Otherwise the icon is
 * simply shown or hidden by the clear flag. isFinished is false only while a first-achievement
 * animation has yet to end.
 */
using UnityEngine;

public class SubMissionClearIcon : MonoBehaviour 
{
	private readonly Vector3[] TBL_START_POSITION = new Vector3[]{
		new Vector3(560f, -200f, -2f),
		new Vector3(200f, 400f, -2.1f),
		new Vector3(-560f, -200f, -2.2f),
	};

	public const float ANIMATION_DELAY_INTERVAL = 0.25f;
	public const float ANIMATION_FINISH_TIME = 0.3f;
	public const float ANIMATION_SCALE_RATE = 6f;
	public const float ANIMATION_ROTATE_ANGLE = 720f;
	[SerializeField] private SysFontText m_ConditionText;
	[SerializeField] private exSprite m_SpriteFrame;
	[SerializeField] private exSprite m_SpriteIcon;
	private exSpriteAnimation m_SpriteAnimation;
	private UnityEngine.Object m_PrefabEffectObject;
	private bool m_isFinished = false;



	private void Awake()
	{
		m_SpriteAnimation = m_SpriteIcon.gameObject.GetComponent<exSpriteAnimation>();
	}
	
	/// <summary>
	/// 設定
	/// </summary>
	public void Initialize(SubMissionData missionData, bool isFirstAcheived, int index, int delayCnt)
	{
		// index selects a start position and has to be 0, 1 or 2.
		Initialize(TBL_START_POSITION[index], isFirstAcheived, missionData.clearFlag, delayCnt, missionData.conditionText);
	}

	/// <summary>
	/// 設定
	/// </summary>
	public void Initialize(Vector3 startPos, bool isFirstAcheived, int clearFlag, int delayCnt, string conditionText)
	{
		// "@@" in the condition text marks a line break.
		m_ConditionText.Text = conditionText.Replace("@@", "\n");
		m_isFinished = true;
		GameObject iconObj = m_SpriteIcon.gameObject;

		// 最初の達成の時はアニメーションを行う
		if (isFirstAcheived)
		{
			m_PrefabEffectObject = Resources.Load("Prefabs/Result/SubmissionClear");

			// いったん見えないようにしておく
			m_SpriteIcon.enabled = false;
			m_SpriteAnimation.enabled = false;

			// Staggers icons, e.g. delayCnt 2 waits 0.5 s before the tweens start.
			float delay = delayCnt * ANIMATION_DELAY_INTERVAL;
			// Start and complete callbacks are found by name on this object, and the icon object
			// is passed to the complete callback.
			iTween.RotateAdd(iconObj , iTween.Hash(
				"z", ANIMATION_ROTATE_ANGLE,
				"time", ANIMATION_FINISH_TIME,
				"delay", delay,
				"islocal", true,
				"easetype", iTween.EaseType.linear,
				"onstart", "OnSubmissionIconStart",
				"onstarttarget", gameObject,
				"oncomplete", "OnSubmissionIconComplete",
				"oncompletetarget", gameObject,
				"oncompleteparams", iconObj
			));
			// Scales from 6× down to the icon's current scale over the same time as the spin.
			iTween.ScaleFrom(iconObj, iTween.Hash(
				"x", ANIMATION_SCALE_RATE,
				"y", ANIMATION_SCALE_RATE,
				"delay", delay,
				"easetype", iTween.EaseType.linear,
				"time", ANIMATION_FINISH_TIME,
				"islocal", true
			));

			iTween.MoveFrom(iconObj, iTween.Hash(
				"position", startPos,
				"delay", delay,
				"easetype", iTween.EaseType.easeOutCirc,
				"time", ANIMATION_FINISH_TIME,
				"islocal", true
			));
			// Stays false until OnSubmissionIconComplete sets it.
			m_isFinished = false;
		}
		// 一度クリアしていれば普通に表示だけを行う
		else
		{
			// Without a first achievement the icon appears only if the mission has been cleared.
			iconObj.SetActive(clearFlag > 0 ? true : false);

		}
	}

	private void Update()
	{

	}

	/// <summary>
	/// iTween開始コールバック
	/// </summary>
	void OnSubmissionIconStart()
	{
		// The icon was hidden in Initialize, so it first becomes visible when the delayed tween
		// begins.
		if (!this.m_SpriteIcon.enabled)
		{
			this.m_SpriteIcon.enabled = true;
		}
		if (!this.m_SpriteAnimation.enabled)
		{
			this.m_SpriteAnimation.enabled = true;
		}
	}

	/// <summary>
	/// iTween終了コールバック
	/// </summary>
	void OnSubmissionIconComplete(GameObject iconObj)
	{
		// The effect is placed at the icon's centre at unit local scale, so it follows the icon.
		GameObject effObj = Instantiate(m_PrefabEffectObject) as GameObject;
		Transform effTrans = effObj.transform;
		effTrans.parent = iconObj.transform;
		effTrans.localPosition = Vector3.zero;
		effTrans.localScale = Vector3.one;
		// SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		m_isFinished = true;
	}

	// 完了しているかどうか
	public bool isFinished
	{
		get{ return m_isFinished; }
	}

	// アクティブの状態を変更する
	public void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

}
