/*
 * Animates a talk-scene character's local position, alpha, scale and rotation, and each call takes
 * a completion callback. Move, AlphaFade, Scale and Rotate hand their tweens to iTween, which
 * calls private handlers on this object by method name; those handlers invoke the stored callback
 * once and then clear it. Quake and PingPong wait one frame in a coroutine, record a start
 * position, then run their own coroutine, and they restore that position when they finish or are
 * stopped. On an object that is inactive in the hierarchy, every call completes at once. OnDisable
 * stops the object's iTweens and the coroutines.
 */
using UnityEngine;
using System.Collections;

public class TalkCharacter : MonoBehaviour {
	/// <summary>
	/// Kept in a field because iTween reaches OnMoveCompleted by name and cannot pass the callback
	/// along; a new Move overwrites a pending one.
	/// </summary>
	private System.Action onMoveCompletedDelegate;

	/// <summary>
	/// Captured only when no quake is running, so a restarted quake still returns to the original
	/// spot rather than to a shaken position.
	/// </summary>
	private UnityEngine.Vector3 quakeStartPosition = UnityEngine.Vector3.zero;
	private Coroutine quakeCoroutine = null;
	private UnityEngine.Vector3 pingPongStartPosition = UnityEngine.Vector3.zero;
	private Coroutine pingPongCoroutine = null;
	/// <summary>
	/// Seconds per ping-pong leg, reused as the duration of the return move.
	/// </summary>
	private float pingPongSpeed = 0f;
	/// <summary>
	/// Only the most recent delay is held, so a second call before the first frame passes leaves
	/// the earlier delay unreachable from OnDisable.
	/// </summary>
	private Coroutine waitOneFrameCoroutine = null;

	private System.Action onAlphaFadeCompletedDelegate = null;
	private System.Action onScaleCompletedDelegate = null;
	private System.Action onRotateCompletedDelegate = null;

	public float GetAlpha()
	{
		// With no renderer there is no material to read, so the character counts as fully opaque.
		if (renderer == null) {
			return 1f;
		}

		return renderer.material.color.a;
	}

	/// <summary>
	/// 이동.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="deltaX">X.</param>
	/// <param name="deltaY">Y.</param>
	/// <param name="easeType">Ease type.</param>
	/// <param name="onCompleted">On completed.</param>
	public void Move(float duration, float deltaX, float deltaY, iTween.EaseType easeType, System.Action onCompleted)
	{
		// Stored before the inactive check so the immediate-completion path below also fires it.
		onMoveCompletedDelegate = onCompleted;

		if (!gameObject.activeInHierarchy) {
			OnMoveCompleted();
			return;
		}

		// Targets are relative to the current local position: at x = 2 with deltaX = 3, the tween
		// ends at x = 5.
		iTween.MoveTo(gameObject, iTween.Hash("x", transform.localPosition.x + deltaX, "y", transform.localPosition.y + deltaY,
											  "looptype", iTween.LoopType.none, "easetype", easeType,
		                             		  "oncomplete", "OnMoveCompleted", "oncompletetarget", gameObject,
		                             		  "time", duration, "islocal", true));
	}

	private void OnMoveCompleted()
	{
		if (onMoveCompletedDelegate != null) {
			onMoveCompletedDelegate();
			onMoveCompletedDelegate = null;
		}
	}

	/// <summary>
	/// 흔들기.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="rangeX">Range x.</param>
	/// <param name="rangeY">Range y.</param>
	/// <param name="onCompleted">On completed.</param>
	public void Quake(float duration, float rangeX, float rangeY, System.Action onCompleted)
	{
		if (!gameObject.activeInHierarchy) {
			if (onCompleted != null) {
				onCompleted();
			}
			return;
		}

		waitOneFrameCoroutine = StartCoroutine(_StartQuakeDelay(duration, rangeX, rangeY, onCompleted));
	}

	private IEnumerator _StartQuakeDelay(float duration, float rangeX , float rangeY, System.Action onCompleted)
	{
		yield return null;

		// While a quake is still running, the current position is a shaken one, so the earlier
		// saved start is kept and only the old coroutine is stopped.
		if (quakeCoroutine == null) {
			quakeStartPosition = transform.localPosition;
		} else {
			StopCoroutine(quakeCoroutine);
			quakeCoroutine = null;
		}

		quakeCoroutine = StartCoroutine(_Quake(duration, rangeX, rangeY, onCompleted));

		waitOneFrameCoroutine = null;
	}

	/// <summary>
	/// 흔들기 멈춤.
	/// </summary>
	public void StopQuake()
	{
		if (quakeCoroutine != null) {
			StopCoroutine(quakeCoroutine);
			quakeCoroutine = null;
			// Passing null restores the start position without running the callback given to
			// Quake.
			OnQuakeCompleted(null);
		}
	}

	private IEnumerator _Quake(float duration, float rangeX , float rangeY, System.Action onCompleted)
	{
		float timer = 0f;
		// Because the test is <=, a duration of 0 still shakes for one frame: the timer starts at
		// 0, passes the test, and then grows by deltaTime.
		while (timer <= duration) {
			// Random.value lies in [0,1] and maps to an offset in [-rangeX, rangeX]; for example,
			// rangeX 4 with value 0.25 gives 0.25*8-4 = -2.
			float x = quakeStartPosition.x + Random.value * rangeX * 2f - rangeX;
			float y = quakeStartPosition.y + Random.value * rangeY * 2f - rangeY;
			transform.localPosition = new UnityEngine.Vector3(x, y, 0f);
			timer += Time.deltaTime;

			yield return null;
		}

		// The callback runs while quakeCoroutine still refers to this coroutine; the field is
		// cleared only afterwards.
		OnQuakeCompleted(onCompleted);

		quakeCoroutine = null;
	}

	private void OnQuakeCompleted(System.Action onCompleted)
	{
		transform.localPosition = quakeStartPosition;
		quakeStartPosition = UnityEngine.Vector3.zero;

		if (onCompleted != null) {
			onCompleted();
		}
	}

	/// <summary>
	/// 핑퐁.
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="speed">Speed.</param>
	/// <param name="onCompleted">On completed.</param>
	public void PingPong(float duration, float x, float y, float speed, System.Action onCompleted)
	{
		if (!gameObject.activeInHierarchy) {
			if (onCompleted != null) {
				onCompleted();
			}

			return;
		}

		waitOneFrameCoroutine = StartCoroutine(_StartPingPongDelay(duration, x, y, speed, onCompleted));
	}

	private IEnumerator _StartPingPongDelay(float duration, float x, float y, float speed, System.Action onCompleted)
	{
		yield return null;

		if (pingPongCoroutine == null) {
			pingPongStartPosition = transform.localPosition;
		} else {
			StopCoroutine(pingPongCoroutine);
			pingPongCoroutine = null;
		}

		pingPongSpeed = speed;
		// Bounces between the current position and the absolute local (x, y), taking `speed`
		// seconds per leg, and keeps looping until OnPingPongCompleted removes the iTween
		// component.
		iTween.MoveTo(gameObject, iTween.Hash("x", x, "y", y, "looptype", iTween.LoopType.pingPong,
		                                      "easetype", iTween.EaseType.linear,
		                                      "time", speed, "islocal", true));

		// The looping tween has no end of its own; this coroutine ends it after `duration`
		// seconds.
		pingPongCoroutine = StartCoroutine(_WaitEndOfPingPong(duration, onCompleted));

		waitOneFrameCoroutine = null;
	}

	/// <summary>
	/// 핑퐁 멈춤.
	/// </summary>
	public void StopPingPong()
	{
		if (pingPongCoroutine != null) {
			StopCoroutine(pingPongCoroutine);
			pingPongCoroutine = null;
			OnPingPongCompleted(null);
		}
	}

	private IEnumerator _WaitEndOfPingPong(float duration, System.Action onCompleted)
	{
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(duration);

		OnPingPongCompleted(onCompleted);

		pingPongCoroutine = null;
	}

	private void OnPingPongCompleted(System.Action onCompleted)
	{
		// Destroys the first iTween component on the object to end the looping tween, so it does
		// not fight the return move.
		iTween iTween = GetComponent<iTween>();
		if (iTween != null) {
			Destroy(iTween);
		}

		// Reads the saved start and speed before they are zeroed below; for example, with a speed
		// of 0.5, the character glides back over 0.5 s.
		iTween.MoveTo(gameObject, iTween.Hash("x", pingPongStartPosition.x, "y", pingPongStartPosition.y,
		                                      "looptype", iTween.LoopType.none,
		                                      "easetype", iTween.EaseType.linear,
		                                      "time", pingPongSpeed, "islocal", true));

		pingPongStartPosition = UnityEngine.Vector3.zero;
		pingPongSpeed = 0f;
		if (onCompleted != null) {
			onCompleted();
			onCompleted = null;
		}
	}

	/// <summary>
	/// 알파 페이드.
	/// </summary>
	/// <param name="fadeTime">Fade time.</param>
	/// <param name="targetAlpha">Target alpha.</param>
	/// <param name="onCompleted">On completed.</param>
	public void AlphaFade(float fadeTime, float targetAlpha, System.Action onCompleted)
	{
		onAlphaFadeCompletedDelegate = onCompleted;

		// Without a renderer nothing fades, and the callback fires immediately.
		if (renderer == null) {
			OnAlphaFadeCompleted();
			return;
		}

		if (!gameObject.activeInHierarchy) {
			// On an inactive object, the target alpha is applied directly instead of tweened.
			OnUpdateAlpha(targetAlpha);
			OnAlphaFadeCompleted();
			return;
		}

		// Starts from the current alpha, and iTween passes each interpolated float to
		// OnUpdateAlpha; for example, going from 1 to 0 over 2 s gives 0.5 at 1 s.
		iTween.ValueTo(gameObject, iTween.Hash("from", renderer.material.color.a, "to", targetAlpha, "time", fadeTime,
		                                       "onupdate", "OnUpdateAlpha",
		                                       "oncomplete", "OnAlphaFadeCompleted", "oncompletetarget", gameObject,
		                                       "easeType", iTween.EaseType.linear));
	}

	private void OnUpdateAlpha(float alpha)
	{
		// Color is a struct, so it is copied, edited and assigned back; editing the alpha in place
		// would change only the copy.
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}

	private void OnAlphaFadeCompleted()
	{
		if (onAlphaFadeCompletedDelegate != null) {
			onAlphaFadeCompletedDelegate();
			onAlphaFadeCompletedDelegate = null;
		}
	}

	/// <summary>
	/// 크기 변경.
	/// </summary>
	/// <param name="scaleTime">Scale time.</param>
	/// <param name="targetSize">Target size.</param>
	/// <param name="onCompleted">On completed.</param>
	public void Scale(float scaleTime, UnityEngine.Vector3 targetSize, System.Action onCompleted)
	{
		onScaleCompletedDelegate = onCompleted;
		
		// The renderer check gates scaling even though only the transform changes.
		if (renderer == null) {
			OnScaleCompleted();
			return;
		}
		
		if (!gameObject.activeInHierarchy) {
			OnUpdateScale(targetSize);
			OnScaleCompleted();
			return;
		}
		
		// Because from and to are Vector3 values, iTween hands OnUpdateScale a Vector3 on each
		// update.
		iTween.ValueTo(gameObject, iTween.Hash("from", transform.localScale, "to", targetSize, "time", scaleTime,
		                                       "onupdate", "OnUpdateScale",
		                                       "oncomplete", "OnScaleCompleted", "oncompletetarget", gameObject,
		                                       "easeType", iTween.EaseType.linear));
	}
	
	private void OnUpdateScale(UnityEngine.Vector3 scale)
	{
		transform.localScale = scale;
	}
	
	private void OnScaleCompleted()
	{
		if (onScaleCompletedDelegate != null) {
			onScaleCompletedDelegate();
			onScaleCompletedDelegate = null;
		}
	}

	/// <summary>
	/// 회전.
	/// </summary>
	/// <param name="rotateTime">Rotate time.</param>
	/// <param name="targetRotate">Target rotate.</param>
	/// <param name="onCompleted">On completed.</param>
	public void Rotate(float rotateTime, UnityEngine.Vector3 targetRotate, System.Action onCompleted)
	{
		onRotateCompletedDelegate = onCompleted;

		if (renderer == null) {
			OnRotateCompleted();
			return;
		}

		if (!gameObject.activeInHierarchy) {
			OnUpdateRotate(targetRotate);
			OnRotateCompleted();
			return;
		}

		// Euler angles are interpolated per component from world rotation, so going from 350 to 10
		// sweeps 340 degrees down rather than 20 up.
		iTween.ValueTo(gameObject, iTween.Hash("from", transform.rotation.eulerAngles, "to", targetRotate, "time", rotateTime,
		                                       "onupdate", "OnUpdateRotate",
		                                       "oncomplete", "OnRotateCompleted", "oncompletetarget", gameObject,
		                                       "easeType", iTween.EaseType.linear));
	}

	private void OnUpdateRotate(Vector3 rotate)
	{
		// Sets world rotation, which differs from local rotation under a rotated parent.
		transform.rotation = Quaternion.Euler(rotate.x, rotate.y, rotate.z);
	}

	private void OnRotateCompleted()
	{
		if (onRotateCompletedDelegate != null) {
			onRotateCompletedDelegate();
			onRotateCompletedDelegate = null;
		}
	}

	private void OnDisable()
	{
		// Stopping the tweens means their oncomplete handlers never run, so the move and alpha
		// callbacks are dropped here.
		iTween.Stop(gameObject);

		onAlphaFadeCompletedDelegate = null;

		onMoveCompletedDelegate = null;

		// Coroutines stopped here do not run their completion handlers, so no quake or ping-pong
		// callback fires and no start position is restored.
		if (pingPongCoroutine != null) {
			StopCoroutine(pingPongCoroutine);
			pingPongCoroutine = null;
		}

		if (quakeCoroutine != null) {
			StopCoroutine(quakeCoroutine);
			quakeCoroutine = null;
		}

		if (waitOneFrameCoroutine != null) {
			StopCoroutine(waitOneFrameCoroutine);
			waitOneFrameCoroutine = null;
		}
	}
}
