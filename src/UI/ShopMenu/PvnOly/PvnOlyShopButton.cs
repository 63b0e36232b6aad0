/*
 * Animates a shop button in and out by fading a sprite and two text components between opaque and
 * transparent colors, while the bordered point background grows from zero to the width it had at
 * Awake, or shrinks back to zero. Opening or closing first cuts short any running animation and
 * fires its pending callback. It then picks from/to pairs, reversed for closing, snaps the visuals
 * to the start values, and starts a coroutine that launches three iTween value tweens and waits
 * the shared duration. Completion comes from that wait, not from the tweens. A close deactivates
 * the object before the caller's callback runs.
 */
using UnityEngine;
using System;
using System.Collections;

public partial class PvnOlyShopButton : MonoBehaviour {
	private readonly Color BUTTON_COLOR_VISIBLE = new Color(1f, 1f, 1f, 1f);
	private readonly Color BUTTON_COLOR_INVISIBLE = new Color(1f, 1f, 1f, 0f);
	private readonly Color TEXT_COLOR_VISIBLE = new Color(0.376f, 0f, 0f, 1f);
	private readonly Color TEXT_COLOR_INVISIBLE = new Color(0f, 0f, 0f, 0f);

	/// <summary>
	/// Start and end of one tweened value; Inverse swaps them, so a close pair is the open pair run
	/// backwards.
	/// </summary>
	private struct AnimationParam<T> {
		public T fromValue;
		public T toValue;
		public AnimationParam(T fromVal, T toVal) {
			fromValue = fromVal;
			toValue = toVal;
		}

		public static AnimationParam<T> Inverse(AnimationParam<T> source) {
			return new AnimationParam<T>(source.toValue, source.fromValue);
		}
	}
	
	/// <summary>
	/// Used both as the tween duration and as the coroutine's wait, so the completion callback
	/// fires as the tweens finish.
	/// </summary>
	private const float ANIMATION_TIME = 0.5f;
	private const float POINT_BACKGROUND_WIDTH_MIN = 0f;
	
	[SerializeField]
	private exSprite m_button;
	[SerializeField]
	private SysFontText m_pointInfoText;
	[SerializeField]
	private exSpriteFont m_pointText;
	[SerializeField]
	private exSpriteBorder m_pointBackGround;

	/// <summary>
	/// Full-open target width, read in Awake before any animation can set the width to zero;
	/// reading it later could capture a shrunken width.
	/// </summary>
	private float m_pointBackGroundWidthBackup;

	private Coroutine m_animationCoroutine;
	private Action m_onCompleteAnimationDelegate;

	void Awake() {
		BackupPointBackGroundWidth();
	}
	
	private void BackupPointBackGroundWidth() {
		m_pointBackGroundWidthBackup = m_pointBackGround.width;
	}

	/// <summary>
	/// Stops the coroutine and every iTween on this object, then fires the pending callback, so an
	/// interrupted close still deactivates the object and callers are never left waiting.
	/// </summary>
	private void StopAnimationImmediately() {
		if(null == m_animationCoroutine)	return;

		StopCoroutine(m_animationCoroutine);
		m_animationCoroutine = null;
		iTween.Stop(gameObject, true);
		InvokeOnCompleteAnimationDelegate();
	}
	
	public void PlayOpenAnimation(Action onCompleteDelegate = null) {
		StopAnimationImmediately();

		// Activated first because Unity cannot start a coroutine on an inactive object.
		gameObject.SetActive(true);

		PlayAnimation(true, onCompleteDelegate);
	}
	
	public void PlayCloseAnimation(Action onCompleteDelegate = null) {
		StopAnimationImmediately();

		Action tmpAction = () => {
			gameObject.SetActive(false);
			if(null != onCompleteDelegate) {
				onCompleteDelegate();
			}
		};

		PlayAnimation(false, tmpAction);
	}

	private void PlayAnimation(bool isOpen, Action onCompleteDelegate) {
		// Stored before starting, so either the coroutine's end or an interruption can fire it.
		m_onCompleteAnimationDelegate = onCompleteDelegate;
		AnimationParam<Color> buttonColorAnimParam;
		AnimationParam<Color> textsColorAnimParam;
		AnimationParam<float> pointBGWidthAnimParam;
		GetAnimationParam(isOpen, out buttonColorAnimParam, out pointBGWidthAnimParam, out textsColorAnimParam);
		InvokeAnimation(buttonColorAnimParam, pointBGWidthAnimParam, textsColorAnimParam);
	}

	private void GetAnimationParam(bool isOpen, out AnimationParam<Color> buttonColorAnimParam, out AnimationParam<float> pointBGWidthAnimParam, out AnimationParam<Color> textsColorAnimParam) {
		buttonColorAnimParam = new AnimationParam<Color>(BUTTON_COLOR_INVISIBLE, BUTTON_COLOR_VISIBLE);
		pointBGWidthAnimParam = new AnimationParam<float>(POINT_BACKGROUND_WIDTH_MIN, m_pointBackGroundWidthBackup);
		textsColorAnimParam = new AnimationParam<Color>(TEXT_COLOR_INVISIBLE, TEXT_COLOR_VISIBLE);
		// For example, a close fades the button alpha from 1 to 0 and shrinks the width from the
		// saved value to 0.
		if(!isOpen) {
			buttonColorAnimParam = AnimationParam<Color>.Inverse(buttonColorAnimParam);
			pointBGWidthAnimParam = AnimationParam<float>.Inverse(pointBGWidthAnimParam);
			textsColorAnimParam = AnimationParam<Color>.Inverse(textsColorAnimParam);
		}
	}

	private void InvokeAnimation(AnimationParam<Color> buttonColorAnimParam, AnimationParam<float> pointBGWidthAnimParam, AnimationParam<Color> textsColorAnimParam) {
		// Applies the start values now so no frame shows a stale look before the tweens begin.
		SetButtonColor(buttonColorAnimParam.fromValue);
		SetPointBackGroundWidth(pointBGWidthAnimParam.fromValue);
		SetTextsColor(textsColorAnimParam.fromValue);

		m_animationCoroutine = StartCoroutine(AnimationHandler(buttonColorAnimParam, pointBGWidthAnimParam, textsColorAnimParam));
	}

	private System.Collections.IEnumerator AnimationHandler(AnimationParam<Color> buttonColorAnimParam, AnimationParam<float> pointBGWidthAnimParam, AnimationParam<Color> textsColorAnimParam) {
		PlayButtonColorAnimation(buttonColorAnimParam, ANIMATION_TIME);
		PlayPointBackGroundWidthAnimation(pointBGWidthAnimParam, ANIMATION_TIME);
		PlayTextsColorAnimation(textsColorAnimParam, ANIMATION_TIME);
		yield return new WaitForSeconds(ANIMATION_TIME);
		// Cleared before the callback, so a callback that starts another animation does not stop
		// the new coroutine.
		m_animationCoroutine = null;
		InvokeOnCompleteAnimationDelegate();
	}

	private void InvokeOnCompleteAnimationDelegate() {
		if(m_onCompleteAnimationDelegate == null) {
			return;
		}

		// Taken and cleared before invoking, so the callback runs once and a new delegate set from
		// inside it survives.
		Action onComplete = m_onCompleteAnimationDelegate;
		m_onCompleteAnimationDelegate = null;
		onComplete();
	}
	
	private static void PlayAnimation<T>(GameObject targetObject, AnimationParam<T> animationParam, Action<T> updateHandler, Action onCompleteHandler, float animationTime) {
		var hash = new Hashtable();
		hash.Add("from", animationParam.fromValue);
		hash.Add("to", animationParam.toValue);
		hash.Add("time", animationTime);
		hash.Add("delay", 0f);
		hash.Add("easeType", iTween.EaseType.linear);
		hash.Add("loopType", iTween.LoopType.none);
		// iTween finds these callbacks by method name on the target object, so each handler must
		// be a named method on this component, not a lambda.
		hash.Add("onupdate", updateHandler.Method.Name);
		hash.Add("onupdatetarget", targetObject);
		hash.Add("oncomplete", onCompleteHandler.Method.Name);
		hash.Add("oncompletetarget", targetObject);
		
		iTween.ValueTo(targetObject, hash);
	}

	/// <summary>
	/// Exists only because each tween needs an oncomplete method name; the end of the animation is
	/// handled by the coroutine.
	/// </summary>
	private void OnCompleteAnimationPart() {
		
	}
	
	private void PlayButtonColorAnimation(AnimationParam<Color> animationParam, float animationTime) {
		PlayAnimation(gameObject, animationParam, SetButtonColor, OnCompleteAnimationPart, animationTime);
	}
	
	private void SetButtonColor(Color color) {
		if(null == m_button)	return;
		
		m_button.color = color;
	}
	
	private void PlayPointBackGroundWidthAnimation(AnimationParam<float> animationParam, float animationTime) {
		PlayAnimation(gameObject, animationParam, SetPointBackGroundWidth, OnCompleteAnimationPart, animationTime);
	}
			
	private void SetPointBackGroundWidth(float width) {
		if(null == m_pointBackGround)	return;

		m_pointBackGround.width = width;
	}

	private void PlayTextsColorAnimation(AnimationParam<Color> animationParam, float animationTime) {
		PlayAnimation(gameObject, animationParam, SetTextsColor, OnCompleteAnimationPart, animationTime);
	}

	/// <summary>
	/// The sprite font's outline and shadow get the same color, so they fade together with the
	/// text.
	/// </summary>
	private void SetTextsColor(Color color) {
		if(null != m_pointInfoText) {
			m_pointInfoText.FontColor = color;
		}

		if(null != m_pointText) {
			m_pointText.topColor = color;
			m_pointText.botColor = color;
			m_pointText.outlineColor = color;
			m_pointText.shadowColor = color;
		}
	}
	
	public void SetPoint(int point) {
		if(null == m_pointText)	return;

		// Shows digit grouping using the current culture; 1234567 becomes "1,234,567" with a comma
		// separator.
		m_pointText.text = string.Format("{0:#,0}", point);
		m_pointText.Commit();
	}
}
