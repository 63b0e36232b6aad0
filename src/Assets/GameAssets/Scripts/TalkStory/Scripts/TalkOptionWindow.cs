/*
 * Shows a stack of dialogue choices in a panel that slides with iTween between three places: open,
 * hidden with a strip still visible, and closed below the screen. RegisterOption adds the choices,
 * reusing pooled objects, and Open then sizes the panel by how many there are. Option buttons are
 * switched off whenever a slide starts and switched on only when opening finishes. The handle's
 * press and release handlers swap between a hide pair and a show pair, and these ask the story
 * manager to hide or reopen the panel. Picking a choice asks the manager to close the panel and
 * jump to that choice's label; when the close finishes, the story advances and the choices go back
 * to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class TalkOptionWindow : MonoBehaviour {

	/// <summary>
	/// Local y the window rests at when opened with a single option; CalcMaxHeight raises it by 80
	/// for each extra option.
	/// </summary>
	private const float DEFAULT_OPEN_WINDOW_HEIGHT = -260;
	/// <summary>
	/// Gap in world units from the camera's bottom edge, used below it for the closed position and
	/// above it for the hidden strip.
	/// </summary>
	private const float WINDOW_HEIGHT_OFFSET = 44;
	private const float TWEEN_TIME = 0.3f;
	private const string OPTION_OBJECT_PATH = "Prefabs/TalkStory/TalkOption";
	private const string TALK_OPTION_NAME_PREFIX = "Option";
	/// <summary>
	/// Vertical step between stacked options: option n sits at n * -80, so the third option (index
	/// 2) is at y = -160.
	/// </summary>
	private const float OPTION_DIFF_POSITION = -80;
	private const float DEFAULT_UI_MASK_HEIGHT = 290;
	/// <summary>
	/// Number of options kept for reuse after a close; any beyond this are destroyed.
	/// </summary>
	private const int POOL_MAX_SIZE = 3;

	/// <summary>
	/// World y of the dialogue UI camera's bottom edge, set once in Start; it stays 0 when no such
	/// camera is available.
	/// </summary>
	private float				m_bottomHeight;
	private float				m_showHeight;
	private float				m_hideHeight;

	[SerializeField]
	private Transform			m_optionsParent = null;
	private EX2D_Swipe  		m_hideButton = null;
	[SerializeField]
	private exSprite			m_hideButtonSprite = null;
	private SimpleITween		m_hideButtonSimpleITween = null;
	
	private bool				m_isOpened = false;
	private bool				m_isShow = false;

	/// <summary>
	/// optionList holds the options shown now, in registration order; optionPool holds inactive
	/// ones waiting to be reused.
	/// </summary>
	private List<TalkOption>	optionList = new List<TalkOption>();
	private List<TalkOption>	optionPool = new List<TalkOption>();


	private Vector3	m_hideButtonSpriteDefaultPosition = Vector3.zero;

	/// true : 열려있음 false : 닫혀있음
	public bool IsOpend
	{
		get
		{
			return m_isOpened;
		}
	}

	public bool IsShow
	{
		get
		{
			return m_isShow;
		}
	}

	// Use this for initialization
	void Start () {
		Camera UIDialoCamera = null;
		if (EL_Singleton<GameManager>.IsValid()) 
		{
			UIDialoCamera = EL_Singleton<GameManager>.I.UICameraDialog;
		}
		if (UIDialoCamera != null)
		{
			// Viewport y = 0 is the bottom of the view, so this gives the screen bottom in world
			// space.
			m_bottomHeight = UIDialoCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, 0.0f)).y;
		}

		m_hideButton = GetComponent<EX2D_Swipe>();
		
		if (m_hideButtonSprite != null)
		{
			m_hideButtonSpriteDefaultPosition = m_hideButtonSprite.transform.localPosition;
			m_hideButtonSimpleITween = m_hideButtonSprite.GetComponent<SimpleITween>();   
		}
	}

	/// <summary>
	/// Recomputes the open and hidden heights and gives them to the swipe control as its drag
	/// limits. Both depend on optionList, so options must be registered before Open.
	/// </summary>
	private void Init()
	{
		Transform thisTransform = transform;

		if (m_hideButton != null)
		{
			m_showHeight = CalcMaxHeight();
			m_hideHeight = CalcMinHeight();
			
			m_hideButton.MaxPosition = new Vector3(thisTransform.localPosition.x, m_showHeight, thisTransform.localPosition.z);
			m_hideButton.MinPosition = new Vector3(thisTransform.localPosition.x, m_hideHeight, thisTransform.localPosition.z);
		}
	}

	/// 점환 창 열기
	public void Open()
	{
		// Heights are recomputed only on the first Open after a Close, so reopening from the
		// hidden state keeps the earlier layout.
		if (m_isOpened == false)
		{
			Init();			
		}

		// 열기 전에 불리는 함수들을 모두 비활성화.
		SetEnableButtons(false);
		if (m_hideButton != null)
		{
			m_hideButton.ButtonEnable = false;
		}

		if (m_hideButtonSprite != null && m_hideButtonSimpleITween != null)
		{
			m_hideButtonSprite.transform.localPosition = m_hideButtonSpriteDefaultPosition;
			m_hideButtonSimpleITween.Stop();
		}

		Move(m_showHeight, true, TWEEN_TIME, iTween.EaseType.easeOutCubic, "OnCompleteOpen");

		// The mask grows by 80 per extra option, as CalcMaxHeight does: three options give 290 + 2
		// * 80 = 450.
		float height = DEFAULT_UI_MASK_HEIGHT + (optionList.Count - 1) * 80f;
		EL_Singleton<TalkStoryManager>.I.TalkUIMaskFadeOut(TWEEN_TIME, height, new Color(1f, 1f, 1f, 0.4f));

		m_isOpened = true;
		m_isShow = true;
	}



	/// 점환 창 열기 완료한 후
	private void OnCompleteOpen()
	{
		SetEnableButtons(true);
		if (m_hideButton != null && m_hideButtonSprite != null) {
			m_hideButton.ButtonEnable = true;
			m_hideButton.Pressed = "OnPressedHide";
			m_hideButton.Released = "OnReleasedHide";
			m_hideButtonSprite.scale = new Vector2(1f, 1f);
		}		
	}

	/// 점환 창 닫기
	public void Close()
	{
		// The flags drop at once rather than when the slide completes, so the next Open runs Init
		// again.
		m_isOpened = false;
		m_isShow = false;
		
		// 닫기 전에 불리는 함수들을 모두 비활성화.
		SetEnableButtons(false);
		if (m_hideButton != null)
		{
			m_hideButton.ButtonEnable = false;
		}

		if (m_hideButtonSprite != null && m_hideButtonSimpleITween != null)
		{
			m_hideButtonSprite.transform.localPosition = m_hideButtonSpriteDefaultPosition;
			m_hideButtonSimpleITween.Stop();
		}

		// The target is in world space, because Move is called with isLocal false: 44 units below
		// the screen bottom, fully out of view.
		float height = m_bottomHeight - WINDOW_HEIGHT_OFFSET;
		Move(height, false, TWEEN_TIME, iTween.EaseType.easeOutCubic, "OnCompleteClose");
		EL_Singleton<TalkStoryManager>.I.TalkUIMaskFadeIn(TWEEN_TIME);
	}

	/// 점환 창 닫기 완료한 후
	private void OnCompleteClose()
	{
		// The story is advanced before the options are recycled.
		EL_Singleton<TalkStoryManager>.I.Next();



		// 재활용 할 수 있는 부분은 풀에 넣고 풀에 있는 최대 크기보다 넘어가는 경우 동적 할당을 활용합니다.
		optionPool.AddRange(optionList);
		optionList.Clear();

		// Example: closing with five options and an empty pool puts five in the pool; indices 4
		// and 3 are destroyed and three remain.
		if (optionPool.Count > POOL_MAX_SIZE)
		{
			// 오른쪽 끝부터 풀에 있는 최대 크기보다 높은 개수에 해당하는 경우 제거.
			for (int i = optionPool.Count - 1; i >= POOL_MAX_SIZE; --i)
			{
				var temp = optionPool[i];
				optionPool.RemoveAt(i);
				Object.Destroy(temp.gameObject);
			}
		}

		// Kept options are deactivated so they disappear until RegisterOption reactivates them.
		for (int i = 0; i < optionPool.Count; ++i)
		{
			optionPool[i].gameObject.SetActive(false);
		}
	}

	/// 화면 밖으로 숨기기.
	public void Hide()
	{
		SetEnableButtons(false);
		if (m_hideButton != null)
		{
			m_hideButton.ButtonEnable = false;
		}

		if (m_hideButtonSprite != null && m_hideButtonSimpleITween != null)
		{
			m_hideButtonSprite.transform.localPosition = m_hideButtonSpriteDefaultPosition;
			// Unlike Open and Close, the arrow tween is played here while the window sits hidden.
			m_hideButtonSimpleITween.Play();
		}

		// m_hideHeight is a local y that leaves a strip of the window showing above the screen
		// bottom.
		Move(m_hideHeight, true, TWEEN_TIME, iTween.EaseType.easeOutCubic, "OnCompleteHide");
		EL_Singleton<TalkStoryManager>.I.TalkUIMaskFadeIn(TWEEN_TIME);
	}

	/// 화면 밖으로 숨기기를 완료한 후
	private void OnCompleteHide()
	{
		m_isShow = false;

		// The handlers switch to the show pair and the arrow sprite flips vertically, so the next
		// gesture on the handle reopens the window.
		m_hideButton.ButtonEnable = true;
		m_hideButton.Pressed = "OnPressedShow";
		m_hideButton.Released = "OnReleasedShow";
		m_hideButtonSprite.scale = new Vector2(1f, -1f);

	}
	
	/// 지정된 높이로 움직이게 하기 (m_iTween 시스템을 이용)
	private void Move(float height, bool isLocal = true, float time = 2f,
	                  iTween.EaseType ease = iTween.EaseType.easeOutCubic, string onComplete = ""){
		// Only the y coordinate is tweened. iTween calls onComplete by method name on this object,
		// so the completion methods must keep their names.
		iTween.MoveTo(gameObject, iTween.Hash("y", height, "isLocal", isLocal, "time", time,
		                                      "easetype", ease, "oncomplete", onComplete, "oncompletetarget", gameObject));
	}
	
	/// 옵션 버튼에 대해 버튼 동작 유무 정하기 (active)
	private void SetEnableButtons(bool enable)
	{
		for(int i = 0; i < optionList.Count; ++i)
		{
			// In Unity, destroyed objects also compare equal to null here.
			if(optionList[i] == null)
				continue;
			
			optionList[i].SetEnableButton(enable);
		}
	}

	private void OnPressedHide(Vector3 pos)
	{
		if (EL_Singleton<TalkStoryManager>.IsValid())
		{
			EL_Singleton<TalkStoryManager>.I.SetEnableSwipe(false);
		}
	}

	private void OnReleasedHide(Vector3 pos)
	{
		const float SWIPE_THRESHOLD = 120f;

		bool resultOne = true;
		bool resultTwo = true;
		bool resultThree = true;
		if (m_hideButton != null)
		{
			// Hides on a downward drag of at least 120, a tap, or a detected down swipe. A y
			// difference of -150 qualifies; -100 and +150 do not. Without a swipe control all
			// three flags stay true, so the window hides.
			resultOne = Mathf.Abs(m_hideButton.PositionDiff.y) >= Mathf.Abs(SWIPE_THRESHOLD) &&
						Mathf.Sign(m_hideButton.PositionDiff.y) < 0f;
			resultTwo = m_hideButton.IsTap();
			resultThree = m_hideButton.GetSwipeDirection() == EX2D_Swipe.SwipeDirection.DOWN;
		}

		if (resultOne || resultTwo || resultThree)
		{
			if (EL_Singleton<TalkStoryManager>.IsValid())
			{
				EL_Singleton<TalkStoryManager>.I.HideOptionWindow();
			}
		}
		else
		{
			// Otherwise the window slides back to the open height, and OnCompleteOpen re-enables
			// the buttons and the hide handlers.
			Move(m_showHeight, true, TWEEN_TIME, iTween.EaseType.easeOutCubic, "OnCompleteOpen");
		}

		if (m_hideButton != null)
		{
			m_hideButton.StopReverb();
		}
	}

	private void OnPressedShow(Vector3 pos)
	{
		if (EL_Singleton<TalkStoryManager>.IsValid())
		{
			EL_Singleton<TalkStoryManager>.I.SetEnableSwipe(false);
		}
	}

	private void OnReleasedShow(Vector3 pos)
	{
		const float SWIPE_THRESHOLD = 120f;
		
		bool resultOne = true;
		bool resultTwo = true;
		bool resultThree = true;
		if (m_hideButton != null)
		{
			// This mirrors OnReleasedHide: an upward drag of at least 120, a tap or an up swipe
			// reopens the window through the manager, and anything else settles it back at the
			// hidden height.
			resultOne = Mathf.Abs(m_hideButton.PositionDiff.y) >= Mathf.Abs(SWIPE_THRESHOLD) &&
			Mathf.Sign(m_hideButton.PositionDiff.y) > 0f;
			resultTwo = m_hideButton.IsTap();
			resultThree = m_hideButton.GetSwipeDirection() == EX2D_Swipe.SwipeDirection.UP;
		}
		
		if (resultOne || resultTwo || resultThree)
		{
			if (EL_Singleton<TalkStoryManager>.IsValid())
			{
				EL_Singleton<TalkStoryManager>.I.OpenOptionWindow();
			}
		}
		else
		{
			Move(m_hideHeight, true, TWEEN_TIME, iTween.EaseType.easeOutCubic, "OnCompleteHide");
		}

		if (m_hideButton != null)
		{
			m_hideButton.StopReverb();
		}
	}

	private void OnPressedOption(TalkOption.Data optionData)
	{
		if (EL_Singleton<TalkStoryManager>.IsValid() == false)
		{
			return;
		}

		// Closing is requested before jumping to the chosen label.
		EL_Singleton<TalkStoryManager>.I.CloseOptionWindow();
		EL_Singleton<TalkStoryManager>.I.GotoLabel(optionData.label);
	}

	/// 보여질 옵션들 등록함 (중복 되게 하면 안됨.)
	public void RegisterOption(string text, string label)
	{ 
		RegisterOption(new TalkOption.Data(text, label));
	}

	private void RegisterOption(TalkOption.Data option)
	{
		TalkOption talkOption = null;
		Transform talkOptionTransform = null;

		// The last pooled option is taken, so removing it from the end of the list needs no
		// shifting; pooled objects are already under m_optionsParent.
		if (optionPool != null && optionPool.Count > 0)
		{
			talkOption = optionPool[optionPool.Count - 1];
	
			talkOptionTransform = talkOption.transform;

			optionPool.RemoveAt(optionPool.Count - 1);
		}
		else
		{
			// With an empty pool, a new option is built from the prefab under Resources; if
			// loading fails, nothing is registered.
			var talkOptionGameObject = Resources.Load<GameObject>(OPTION_OBJECT_PATH);
			if (talkOptionGameObject == null)
			{
				return;
			}

			var go = (GameObject)Object.Instantiate(talkOptionGameObject);
			if (go == null)
			{
				return;
			}
		
			talkOption = go.GetComponent<TalkOption>();
			talkOptionTransform = go.transform;
			talkOptionTransform.parent = m_optionsParent;
		}

		if (talkOption == null || talkOptionTransform == null)
		{
			return;
		}

		// The name and position come from the index the option is about to take, so the first
		// option is Option0 at y = 0.
		talkOption.name = TALK_OPTION_NAME_PREFIX + optionList.Count.ToString();
		
		talkOption.gameObject.SetActive(true);

		talkOptionTransform.localPosition = Vector3.up * (optionList.Count * OPTION_DIFF_POSITION);

		talkOption.Initialize(option, OnPressedOption);
		// The buttons stay disabled until OnCompleteOpen enables them.
		talkOption.SetEnableButton(false);

		optionList.Add(talkOption);
	}


	/// <summary>
	/// Three options give -260 + 2 * 80 = -100; with no options the result is -340.
	/// </summary>
	private float CalcMaxHeight()
	{
		const float BIG_OPTION_OFFSET = 80f;

		return DEFAULT_OPEN_WINDOW_HEIGHT + (optionList.Count - 1) * BIG_OPTION_OFFSET;
	}

	/// <summary>
	/// Converts the world point 44 above the screen bottom into the parent's local space, matching
	/// the local moves used for hiding.
	/// </summary>
	private float CalcMinHeight()
	{
		Transform thisTransform = transform;
		Transform thisParentTransform = transform.parent;
		
		Vector3 minWorldPos = new Vector3(
			thisTransform.position.x, m_bottomHeight + WINDOW_HEIGHT_OFFSET, thisTransform.position.z);
		
		return thisParentTransform.InverseTransformPoint(minWorldPos).y;
	}
}
