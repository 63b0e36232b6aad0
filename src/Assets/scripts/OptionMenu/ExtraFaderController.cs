/*
 * Plays a named fade state on the first Animator found on this object or its children, keeps it
 * enabled only for the clip length plus half a second, then runs the callback. Starting a fade
 * stops one in progress without running its callback.
 */
using UnityEngine;
using System.Collections;

public class ExtraFaderController : MonoBehaviour
{
	private Coroutine coroutine = null;

	public void FadeIn(System.Action onCompleted)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		coroutine = StartCoroutine(_Fade("Base.FadeIn", onCompleted));
	}

	public void FadeOut(System.Action onCompleted)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		coroutine = StartCoroutine(_Fade("Base.FadeOut", onCompleted));
	}

	IEnumerator _Fade(string animationName, System.Action onCompleted)
	{
		var animator = GetAnimator();
		if (animator == null)
		{
			// With no Animator, the callback runs at once so callers are not left waiting.
			if (onCompleted != null)
				onCompleted();
			coroutine = null;
			yield break;
		}

		animator.enabled = true;
		animator.Play(animationName);
		// Updating by zero time makes the state info below describe the state just played.
		animator.Update(0f);
		var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// Half a second is added on top of the clip length before the animator is disabled.
		yield return new WaitForSeconds(stateInfo.length + 0.5f);
		animator.enabled = false;
		if (onCompleted != null)
			onCompleted();
		coroutine = null;
	}

	void Awake()
	{
		// Kept disabled until a fade starts.
		var animator = GetAnimator();
		if (animator != null)
			animator.enabled = false;
	}

	Animator GetAnimator()
	{
		var animators = GetComponentsInChildren<Animator>();
		if (animators != null && animators.Length > 0)
			return animators[0];
		return null;
	}

	void OnDisabled()
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}
	}
}
