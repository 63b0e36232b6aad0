/*
 * Plays an intro animation and then waits for the player. Start stops every SimpleITween and
 * SimpleExSpriteAlpha child, and Update starts them all once the master fade has finished. OK
 * presses then step the state from EXEC to WAIT to EXIT. The first press in EXEC skips the
 * animation, and the next press closes the view and calls the handler given to Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class Story : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> obj_texts;

	private STATE state;
	public enum STATE
	{
		INIT,
		EXEC,
		WAIT,
		EXIT
	}

	// Use this for initialization
	void Start ()
	{
		SimpleITween[] itw = GetComponentsInChildren<SimpleITween> ();
		foreach (var obj in itw) {
			obj.isAutoPlay = false;
			obj.Stop();
		}
		SimpleExSpriteAlpha[] alp = GetComponentsInChildren<SimpleExSpriteAlpha> ();
		foreach (var obj in alp) {
			obj.isAutoPlay = false;
			obj.Stop();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		switch (state) {
		case STATE.INIT:
			if (FaderManager.GetInstance ().isFading (FaderManager.TYPE.MASTER)) {
				break;
			}

			SimpleITween[] itw = GetComponentsInChildren<SimpleITween> ();
			foreach (var obj in itw) {
				obj.Play();
			}
			SimpleExSpriteAlpha[] alp = GetComponentsInChildren<SimpleExSpriteAlpha> ();
			foreach (var obj in alp) {
				obj.Play();
			}
			state = STATE.EXEC;
			break;
		}
	}

	public delegate void OnCloseCompleteDelegate ();
	private OnCloseCompleteDelegate onCloseCompleteDelegate;
	public void Open (OnCloseCompleteDelegate handle = null)
	{
		onCloseCompleteDelegate = handle;
	}

	public void Close ()
	{
		// Unity defers Destroy to the end of the frame, so the handler below still runs while this
		// object exists.
		Destroy (gameObject);

		if (onCloseCompleteDelegate == null) {
			return;
		}
		onCloseCompleteDelegate ();
	}

	private void Skip ()
	{
		SimpleITween[] itw = GetComponentsInChildren<SimpleITween> ();
		foreach (var obj in itw) {
			obj.Stop();
		}
		SimpleExSpriteAlpha[] alp = GetComponentsInChildren<SimpleExSpriteAlpha> ();
		foreach (var obj in alp) {
			obj.Stop();
		}

		// Stopped tweens leave sprites partway through, so each sprite is set to unit scale and
		// white colour.
		exSprite[] exs = GetComponentsInChildren<exSprite> ();
		foreach (var obj in exs) {
			obj.gameObject.transform.localScale = Vector3.one;
			obj.color = Color.white;
		}
	}

	private void OnPressedOK (EX2D_Button button)
	{
		switch (state) {
		case STATE.EXEC:
			state = STATE.WAIT;
			Skip ();
			break;

		case STATE.WAIT:
			state = STATE.EXIT;
			Close ();
			return;
		}
	}

	private void OnTextComplete ()
	{
		// Text completion only moves EXEC to WAIT, so the next OK press closes without a skip; in
		// any other state it is ignored.
		if (state != STATE.EXEC) {
			return;
		}

		state = STATE.WAIT;
	}
}
