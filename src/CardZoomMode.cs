/*
 * Drives a zoom view of a card: a caller collects IZoomMode entries in a list, calls OnStart on
 * each to zoom in and OnEnd to go back, and reads each entry's Time for how long its animation
 * runs. The camera entry moves the camera over the card and rescales it, while UI entries slide
 * off screen or are hidden and later restored. During zoom the touch handlers pan the card through
 * raycasts onto a screen-sized collider and pinch to change Rate, which maps onto the camera Size
 * between MinSize and MaxSize. UpdateZoomMode runs each frame to apply fling inertia, pull the
 * card back inside the visible area and hide the buttons after idle time. ZoomModeCameraBase holds
 * the shared state; CreateAreaObject must run after construction before clamping or any Size
 * change works.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CardZoomMode
{
	/// <summary>
	/// Slide durations in seconds for the back button; the rotation button uses the same values.
	/// </summary>
	public static readonly float ZOOM_MODE_BACK_BUTTON_IN_TIME = 0.3f;
	public static readonly float ZOOM_MODE_BACK_BUTTON_OUT_TIME = 0.35f;
	/// <summary>
	/// Seconds without touch after which UpdateZoomMode slides the buttons out.
	/// </summary>
	private static readonly float ZOOM_MODE_BACK_BUTTON_DISPLAY_TIME = 1f;
	/// <summary>
	/// Lowest Rate a pinch may settle at; CheckCameraSizeLimit tweens back up to it and CalcMinSize
	/// builds MinSize around it.
	/// </summary>
	private static readonly float ZOOM_MODE_CAMERA_MIN_RATE = 0.11f;
	/// <summary>
	/// Every tween is started under one of these names so that a StopByName with the same name
	/// cancels just that tween before a new one begins, keeping two tweens from driving the same
	/// property at once.
	/// </summary>
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE = "CardCameraSize";
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CAMERA_RATE = "CardCameraRate";
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CAMERA_POS = "CardCameraPos";
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CARD_POS = "CardPos";
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CARD_ROT = "CardRot";
	private static readonly string ZOOM_MODE_ITWEEN_NAME_CARD_SCALE = "CardScale";
	
	/// <summary>
	/// Attaches the zoom-in and zoom-out callbacks to the camera entry and appends it to list.
	/// gameObject hosts the camera size tween and receives its update messages. The timing
	/// arguments are captured by the closures, so they apply every time the entry starts or ends.
	/// </summary>
	public static void SetupZoomModeCamera(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera, List<CardZoomMode.IZoomMode> list, float startTime = 0.3f, float startDeley = 0f, float endTime = 0.25f, float endDeley = 0f, bool isStartRot = false)
	{
		zoomModeCamera.onStart = delegate(CardZoomMode.ZoomModeCameraBase obj)
		{
			iTween.StopByName(obj.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_POS);
			iTween.MoveTo(obj.CardCamera.gameObject, iTween.Hash(new object[]
			{
				"name",
				CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_POS,
				"position",
				obj.CenterCameraPos,
				"time",
				startTime,
				"delay",
				startDeley,
				"easetype",
				iTween.EaseType.easeOutCubic
			}));
			// With isStartRot the card also turns a quarter turn. To learn the scale the turned
			// card needs, camera, rotation and scale are put briefly into their zoomed state,
			// measured with CalcCardScale, then restored so the tweens below start from the
			// current look.
			if (isStartRot)
			{
				Quaternion cardObj_rot = zoomModeCamera.CardObj.rotation;
				// Quarter turn about Vector3.back, applied on top of the card's current rotation.
				Quaternion a = cardObj_rot * Quaternion.AngleAxis(90f, Vector3.back);
				zoomModeCamera.CardCameraTransform.position = zoomModeCamera.CenterCameraPos;
				zoomModeCamera.CardObj.rotation = a;
				// Scale is set to one so the previous card scale does not affect the measurement.
				zoomModeCamera.CardScaleObject.localScale = Vector3.one;
				Vector3 zoomModeScale;
                zoomModeCamera.CalcCardScale(out zoomModeScale);
				// DefaultMinSize2 only counts when positive; the constructors default it to -1,
				// which leaves MinSize unchanged.
				if (zoomModeCamera.DefaultMinSize2 > 0f)
				{
					zoomModeCamera.MinSize = zoomModeCamera.DefaultMinSize2;
				}
				zoomModeCamera.CardCameraTransform.position = obj.DefaultCameraPos;
				zoomModeCamera.CardObj.rotation = cardObj_rot;
				zoomModeCamera.CardScaleObject.localScale = zoomModeCamera.CardLocalScale;
				// Stored only after the scale is restored, so CardLocalScale now holds the target
				// scale that later code such as OnClickRotation restores to.
				zoomModeCamera.CardLocalScale = zoomModeScale;
				iTween.StopByName(zoomModeCamera.CardScaleObject.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE);
				iTween.ScaleTo(zoomModeCamera.CardScaleObject.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE,
					"scale",
					zoomModeScale,
					"time",
					startTime,
					"delay",
					startDeley,
					"easetype",
					iTween.EaseType.easeOutCubic
				}));
				iTween.StopByName(zoomModeCamera.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT);
				iTween.RotateTo(zoomModeCamera.CardObj.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT,
					"rotation",
					a.eulerAngles,
					"time",
					startTime,
					"delay",
					startDeley,
					"easetype",
					iTween.EaseType.easeOutExpo
				}));
			}
			else
			{
                // Without rotation the card scales to CardLocalScale, which CalcCameraCenterPos
                // computed at construction or a rotation later replaced.
                iTween.StopByName(obj.CardScaleObject.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE);
				iTween.ScaleTo(obj.CardScaleObject.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE,
					"scale",
					obj.CardLocalScale,
					"time",
					startTime,
					"delay",
					startDeley,
					"easetype",
					iTween.EaseType.easeOutCubic
				}));
			}
			// Total seconds of this entry's animation, exposed through Time; with the defaults 0.3
			// + 0 = 0.3.
			obj.time = startTime + startDeley;
		};
        // Zooming out returns camera position, size, card scale, position and rotation to the
        // values recorded at construction.
        zoomModeCamera.onEnd = delegate(CardZoomMode.ZoomModeCameraBase obj)
		{
			iTween.StopByName(obj.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_POS);
			iTween.MoveTo(obj.CardCameraTransform.gameObject, iTween.Hash(new object[]
			{
				"name",
				CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_POS,
				"position",
				obj.DefaultCameraPos,
				"time",
				endTime,
				"delay",
				endDeley,
				"easetype",
				iTween.EaseType.easeOutCubic
			}));
			// The size tween runs only when size differs; its values reach the camera through the
			// named update message sent to gameObject.
			if (obj.Size != obj.DefaultSize)
			{
				iTween.StopByName(gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE);
				iTween.ValueTo(gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE,
					"from",
					obj.Size,
					"to",
					obj.DefaultSize,
					"time",
					endTime,
					"delay",
					endDeley,
					"easetype",
					iTween.EaseType.easeOutCubic,
					"onupdatetarget",
					gameObject,
					"onupdate",
					"OnUpdateZoomModeCameraSize"
				}));
			}
			iTween.StopByName(obj.CardScaleObject.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE);
			iTween.ScaleTo(obj.CardScaleObject.gameObject, iTween.Hash(new object[]
			{
				"name",
				CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE,
				"scale",
				obj.DefaultCardLocalScale,
				"time",
				endTime,
				"delay",
				endDeley,
				"easetype",
				iTween.EaseType.easeOutCubic
			}));
			// Position and rotation are tweened only when they differ from the recorded defaults.
			if (obj.CardObj.position != obj.DefaultCardPos)
			{
				iTween.StopByName(obj.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_POS);
				iTween.MoveTo(obj.CardObj.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_POS,
					"position",
					obj.DefaultCardPos,
					"time",
					endTime,
					"delay",
					endDeley,
					"easetype",
					iTween.EaseType.easeOutCubic
				}));
			}
			if (obj.CardObj.rotation != obj.DefaultCardRot)
			{
				iTween.StopByName(obj.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT);
				iTween.RotateTo(obj.CardObj.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT,
					"rotation",
					obj.DefaultCardRot.eulerAngles,
					"time",
					endTime * 0.75f,
					"delay",
					endDeley,
					"easetype",
					iTween.EaseType.easeOutExpo
				}));
			}
			obj.time = endTime + endDeley;
		};
		list.Add(zoomModeCamera);
	}
	
	/// <summary>
	/// Entry for an object that is simply hidden during zoom and shown again after; its time stays
	/// 0, so it adds no wait.
	/// </summary>
	public static void AddZoomModeNoEffectObject(Transform target, List<CardZoomMode.IZoomMode> list)
	{
		CardZoomMode.ZoomModeObject zoomModeObject = new CardZoomMode.ZoomModeObject(target, false);
		zoomModeObject.onStart = delegate(CardZoomMode.ZoomModeObject obj)
		{
			obj.IsActive = false;
		};
		zoomModeObject.onEnd = delegate(CardZoomMode.ZoomModeObject obj)
		{
			obj.IsActive = true;
		};
		list.Add(zoomModeObject);
	}
	
	/// <summary>
	/// Entry that slides a UI object 1000 units down out of view and back. time and delay are
	/// locals shared by both closures; each closure sets them before use.
	/// </summary>
	public static void AddZoomModeUIObject(Transform target, List<CardZoomMode.IZoomMode> list)
	{
		Vector3 pos;
		float time = 0.25f;
		float delay = 0f;
		CardZoomMode.ZoomModeObject zoomModeObject = new CardZoomMode.ZoomModeObject(target, false);
		zoomModeObject.onStart = delegate(CardZoomMode.ZoomModeObject obj)
		{
			// Zoom in: 0.3 s with no delay, so obj.time becomes 0.3.
			time = 0.3f;
			delay = 0f;
			pos = obj.DefaultPos;
			// DefaultPos is a world position here because the entry is built with isLocalPos
			// false, matching iTween MoveTo in world space.
			pos.y -= 1000f;
			// The tween is named after the transform, so the start and end tweens of the same
			// object cancel each other.
			iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
			iTween.MoveTo(obj.Trans.gameObject, iTween.Hash(new object[]
			{
				"name",
				obj.Trans.name,
				"position",
				pos,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutCubic
			}));
			obj.time = time + delay;
		};
		zoomModeObject.onEnd = delegate(CardZoomMode.ZoomModeObject obj)
		{
			time = 0.25f;
			// Zoom out starts 0.05 s later and lasts 0.25 s, so obj.time becomes 0.3.
			delay = 0.05f;
			iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
			iTween.MoveTo(obj.Trans.gameObject, iTween.Hash(new object[]
			{
				"name",
				obj.Trans.name,
				"position",
				obj.DefaultPos,
				"time",
				time,
				"delay",
				delay,
				"easetype",
				iTween.EaseType.easeOutCubic
			}));
			obj.time = time + delay;
		};
		list.Add(zoomModeObject);
	}
	
	/// <summary>
	/// Receives a tweened size value; a null camera is ignored.
	/// </summary>
	public static void OnUpdateZoomModeCameraSize(CardZoomMode.ZoomModeCameraBase zoomModeCamera, float value)
	{
		if (zoomModeCamera != null)
		{
			zoomModeCamera.Size = value;
		}
	}
	
	/// <summary>
	/// Receives a tweened rate value; the Rate setter turns it into a Size.
	/// </summary>
	public static void OnUpdateZoomModeCameraRate(CardZoomMode.ZoomModeCameraBase zoomModeCamera, float rate)
	{
		if (zoomModeCamera != null)
		{
			zoomModeCamera.Rate = rate;
		}
	}
	
	/// <summary>
	/// Touch down: marks the card as touched, resets the idle timer and slides the buttons in.
	/// isZoomModeMove starts false until a move event sets it. Stopping the card position tween and
	/// camera size tween hands control to the finger at once.
	/// </summary>
	public static void OnPressedZoomModeCard(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera, out bool isZoomModeMove, out bool isZoomModeTouch, out float zoomModeTimer, CardStatusViewZoomModeBackButton zoomModeBackButton, CardStatusViewZoomModeRotationButton zoomModeRotationButton = null)
	{
		isZoomModeMove = false;
		isZoomModeTouch = true;
		zoomModeTimer = 0f;
		zoomModeBackButton.PlayMoveIn(CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME, 0f, iTween.EaseType.easeOutCirc, null);
		if (zoomModeRotationButton != null)
		{
			zoomModeRotationButton.PlayMoveIn(CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME, 0f, iTween.EaseType.easeOutCirc, null);
		}
		if (zoomModeCamera != null)
		{
			iTween.StopByName(zoomModeCamera.CardObj.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_POS);
			iTween.StopByName(gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE);
		}
	}
	
	/// <summary>
	/// Touch up: if the finger moved more than 2 units between its last move and release, a fling
	/// is stored for UpdateZoomMode, e.g. moved (0,0) and released (5,0) gives distance 5 and
	/// direction (5,0,0). Otherwise both vectors are zeroed and no fling happens.
	/// </summary>
	public static void OnReleaseZoomModeCard(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera, out bool isZoomModeTouch, out float zoomModeTimer, ref Vector3 zoomModeBasePos, ref Vector3 zoomModeMoveDir)
	{
		isZoomModeTouch = false;
		zoomModeTimer = 0f;
		EX2D_GUIController instance = EL_Singleton<EX2D_GUIController>.I;
		if (Vector3.Distance(instance.ReleasePos1, instance.MovedPos1) > 2f)
		{
			zoomModeBasePos = instance.MovedPos1;
			zoomModeMoveDir = instance.ReleasePos1 - instance.MovedPos1;
		}
		else
		{
			zoomModeMoveDir = (zoomModeBasePos = Vector3.zero);
		}
	}
	
	/// <summary>
	/// A click after a drag only clears the move flag. A click without a drag recentres: the fling
	/// is dropped and card position and camera size tween back to ResetCardPos and DefaultSize over
	/// 0.25 s.
	/// </summary>
	public static void OnClickZoomModeCard(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera, ref bool isZoomModeMove, ref Vector3 zoomModeBasePos, ref Vector3 zoomModeMoveDir)
	{
		if (isZoomModeMove)
		{
			isZoomModeMove = false;
		}
		else
		{
			zoomModeMoveDir = (zoomModeBasePos = Vector3.zero);
			if (zoomModeCamera.CardObj.position != zoomModeCamera.ResetCardPos)
			{
				iTween.StopByName(zoomModeCamera.CardObj.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_POS);
				iTween.MoveTo(zoomModeCamera.CardObj.gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_POS,
					"position",
					zoomModeCamera.ResetCardPos,
					"time",
					0.25f,
					"easetype",
					iTween.EaseType.easeOutExpo
				}));
			}
			if (zoomModeCamera.Size != zoomModeCamera.DefaultSize)
			{
				// Stops both the rate and size tweens so a running limit tween cannot override
				// this reset.
				CardZoomMode.StopCameraTween(gameObject);
				iTween.ValueTo(gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE,
					"from",
					zoomModeCamera.Size,
					"to",
					zoomModeCamera.DefaultSize,
					"time",
					0.25f,
					"easetype",
					iTween.EaseType.easeOutExpo,
					"onupdatetarget",
					gameObject,
					"onupdate",
					"OnUpdateZoomModeCameraSize"
				}));
			}
		}
	}
	
	/// <summary>
	/// One-finger drag: moves the card by the finger's last step and marks that a move happened.
	/// </summary>
	public static void OnMoveZoomModeCard(CardZoomMode.ZoomModeCameraBase zoomModeCamera, out bool isZoomModeMove)
	{
		EX2D_GUIController instance = EL_Singleton<EX2D_GUIController>.I;
		zoomModeCamera.MovePos(instance.MovedPos1, instance.OldMovedPos1);
		isZoomModeMove = true;
	}
	
	/// <summary>
	/// Cancels the two tweens that drive the camera size.
	/// </summary>
	public static void StopCameraTween(GameObject gameObject)
	{
		iTween.StopByName(gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_RATE);
		iTween.StopByName(gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE);
	}
	
	/// <summary>
	/// Pulls the zoom back inside its limits: a Rate below 0.11 is tweened up to 0.11 over 0.5 s,
	/// otherwise a Size above DefaultSize is tweened back to it over 0.35 s. Checking the name of
	/// the iTween component keeps repeated calls from restarting a tween already running, though
	/// only the first iTween component found is checked.
	/// </summary>
	public static void CheckCameraSizeLimit(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera)
	{
		if (zoomModeCamera.Rate < CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE)
		{
			iTween iTween = gameObject.GetComponent<iTween>();
			if (iTween == null || iTween._name != CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_RATE)
			{
				iTween.ValueTo(gameObject, iTween.Hash(new object[]
				{
					"name",
					CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_RATE,
					"from",
					zoomModeCamera.Rate,
					"to",
					CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE,
					"time",
					0.5f,
					"easetype",
					iTween.EaseType.easeOutExpo,
					"onupdatetarget",
					gameObject,
					"onupdate",
					"OnUpdateZoomModeCameraRate"
				}));
			}
		}
		else
		{
			if (zoomModeCamera.Size > zoomModeCamera.DefaultSize)
			{
				iTween iTween2 = gameObject.GetComponent<iTween>();
				if (iTween2 == null || iTween2._name != CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE)
				{
					iTween.ValueTo(gameObject, iTween.Hash(new object[]
					{
						"name",
						CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CAMERA_SIZE,
						"from",
						zoomModeCamera.Size,
						"to",
						zoomModeCamera.DefaultSize,
						"time",
						0.35f,
						"easetype",
						iTween.EaseType.easeOutExpo,
						"onupdatetarget",
						gameObject,
						"onupdate",
						"OnUpdateZoomModeCameraSize"
					}));
				}
			}
		}
	}
	
	/// <summary>
	/// Two-finger gesture. Fingers that both moved more than 2 units with a dot product above 0.9
	/// count as a joint pan; otherwise the gesture is a pinch.
	/// </summary>
	public static void OnMultiMoveZoomModeCard(CardZoomMode.ZoomModeCameraBase zoomModeCamera, out bool isZoomModeMove)
	{
		EX2D_GUIController instance = EL_Singleton<EX2D_GUIController>.I;
		bool flag = true;
		Vector3 vector = instance.MovedPos1 - instance.OldMovedPos1;
		Vector3 vector2 = instance.MovedPos2 - instance.OldMovedPos2;
		float magnitude = vector.magnitude;
		float magnitude2 = vector2.magnitude;
		if (magnitude > 2f && magnitude2 > 2f)
		{
			float value = Vector3.Dot(vector, vector2);
			if (value > 0.9f)
			{
				flag = false;
			}
		}
		if (flag)
		{
			float num = Vector3.Distance(instance.MovedPos1, instance.MovedPos2);
			float num2 = Vector3.Distance(instance.OldMovedPos1, instance.OldMovedPos2);
			float d = Mathf.Abs(num - num2);
			// Rate change is the change in finger distance relative to screen width, doubled. E.g.
			// width 1000 and fingers going from 200 to 300 apart: 100 / 1000 * 2 = 0.2, and
			// spreading lowers Rate by 0.2. Mathf.Lerp in the Rate setter clamps to 0..1, so Size
			// stays within MinSize..MaxSize; rates between 0 and 0.11 are allowed here and pulled
			// back by CheckCameraSizeLimit.
			float num3 = (d / (float)Screen.width) * 2f;
			if (num > num2)
			{
				zoomModeCamera.Rate -= num3;
			}
			else
			{
				zoomModeCamera.Rate += num3;
			}
			// Clamped right away so a zoom cannot leave the card outside the area.
			zoomModeCamera.CardObj.position = zoomModeCamera.GetClampPos();
		}
		else
		{
			// A pan follows whichever finger moved farther this step.
			if (magnitude >= magnitude2)
			{
				zoomModeCamera.MovePos(instance.MovedPos1, instance.OldMovedPos1);
			}
			else
			{
				zoomModeCamera.MovePos(instance.MovedPos2, instance.OldMovedPos2);
			}
		}
		isZoomModeMove = true;
	}
	
	/// <summary>
	/// Rotation button: measures the scale the card needs after another quarter turn by setting
	/// default size, centred camera, reset position, the new rotation and unit scale, then restores
	/// them all. It then recentres through OnClickZoomModeCard and tweens scale and rotation over
	/// 0.25 s; onComplete runs when the rotation tween ends.
	/// </summary>
	public static void OnClickRotation(GameObject gameObject, CardZoomMode.ZoomModeCameraBase zoomModeCamera, ref bool isZoomModeMove, ref Vector3 zoomModeBasePos, ref Vector3 zoomModeMoveDir, Action onComplete)
	{
		// Cleared so the OnClickZoomModeCard call below takes its recentring branch.
		isZoomModeMove = false;
		Quaternion cardObj_rot = zoomModeCamera.CardObj.rotation;
		Quaternion zoomModeRot = cardObj_rot * Quaternion.AngleAxis(90f, Vector3.back);
		float size = zoomModeCamera.Size;
		Vector3 cameraPos = zoomModeCamera.CardCameraTransform.position;
		Vector3 cardPos = zoomModeCamera.CardObj.position;
		zoomModeCamera.Size = zoomModeCamera.DefaultSize;
		zoomModeCamera.CardCameraTransform.position = zoomModeCamera.CenterCameraPos;
		zoomModeCamera.CardObj.position = zoomModeCamera.ResetCardPos;
		zoomModeCamera.CardObj.rotation = zoomModeRot;
		zoomModeCamera.CardScaleObject.localScale = Vector3.one;
		Vector3 zoomModeScale;
        zoomModeCamera.CalcCardScale(out zoomModeScale);
		if (zoomModeCamera.DefaultMinSize2 > 0f)
		{
			// The z angle is turned into radians (factor pi/180). |cos| of at least 0.5 means
			// within 60 degrees of upright or upside down and picks DefaultMinSize; otherwise
			// DefaultMinSize2 is used, e.g. z = 90 gives cos 0 and DefaultMinSize2.
			float cosZ = Mathf.Abs(Mathf.Cos(zoomModeCamera.CardObj.rotation.eulerAngles.z * 0.017453292f));
			zoomModeCamera.MinSize = ((cosZ >= 0.5f) ? zoomModeCamera.DefaultMinSize : zoomModeCamera.DefaultMinSize2);
		}
		zoomModeCamera.Size = size;
		zoomModeCamera.CardCameraTransform.position = cameraPos;
		zoomModeCamera.CardObj.position = cardPos;
		zoomModeCamera.CardObj.rotation = cardObj_rot;
		zoomModeCamera.CardScaleObject.localScale = zoomModeCamera.CardLocalScale;
		// Starts the position and size tweens toward ResetCardPos and DefaultSize.
		CardZoomMode.OnClickZoomModeCard(gameObject, zoomModeCamera, ref isZoomModeMove, ref zoomModeBasePos, ref zoomModeMoveDir);
		iTween.StopByName(zoomModeCamera.CardScaleObject.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE);
		iTween.ScaleTo(zoomModeCamera.CardScaleObject.gameObject, iTween.Hash(new object[]
		{
			"name",
			CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_SCALE,
			"scale",
			zoomModeScale,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeOutCubic,
			"oncomplete",
			new Action(delegate()
			{
				// CardLocalScale takes the new scale only when the scale tween completes.
				zoomModeCamera.CardLocalScale = zoomModeScale;
			})
		}));
		iTween.StopByName(zoomModeCamera.CardCamera.gameObject, CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT);
		iTween.RotateTo(zoomModeCamera.CardObj.gameObject, iTween.Hash(new object[]
		{
			"name",
			CardZoomMode.ZOOM_MODE_ITWEEN_NAME_CARD_ROT,
			"rotation",
			zoomModeRot.eulerAngles,
			"time",
			0.25f,
			"easetype",
			iTween.EaseType.easeOutExpo,
			"oncomplete",
			onComplete
		}));
	}
	
	/// <summary>
	/// Called every frame. First it counts idle time while not touching, with the back button
	/// enabled and no rotation running, and after 1 s slides the buttons out. Then, while not
	/// touching, it applies the fling and springs the card back inside the area.
	/// </summary>
	public static void UpdateZoomMode(CardZoomMode.ZoomModeCameraBase zoomModeCamera, bool isZoomModeTouch, ref float zoomModeTimer, ref Vector3 zoomModeBasePos, ref Vector3 zoomModeMoveDir, CardStatusViewZoomModeBackButton zoomModeBackButton, bool isZoomModeRotation = false, CardStatusViewZoomModeRotationButton zoomModeRotationButton = null)
	{
		if (!isZoomModeTouch && zoomModeBackButton.IsEnabledButton && !isZoomModeRotation)
		{
			zoomModeTimer += Time.deltaTime;
			if (zoomModeTimer >= CardZoomMode.ZOOM_MODE_BACK_BUTTON_DISPLAY_TIME)
			{
				zoomModeTimer = 0f;
				zoomModeBackButton.PlayMoveOut(CardZoomMode.ZOOM_MODE_BACK_BUTTON_OUT_TIME, 0f, iTween.EaseType.easeInCubic, null);
				if (zoomModeRotationButton != null)
				{
					zoomModeRotationButton.PlayMoveOut(CardZoomMode.ZOOM_MODE_BACK_BUTTON_OUT_TIME, 0f, iTween.EaseType.easeInCubic, null);
				}
			}
		}
		if (zoomModeCamera != null && !isZoomModeTouch)
		{
			// Damping factor 0.8 minus frame time, floored at 0; at 0.016 s per frame the fling
			// shrinks to 0.784 of itself each frame and stops once its length falls to 0.1 or
			// below.
			float t = Mathf.Max(0.8f - Time.deltaTime, 0f);
			if (zoomModeMoveDir.sqrMagnitude > 0.01f)
			{
				// Moving from base to base plus direction shifts the card just as a drag of that
				// length would; the base then advances with it.
				zoomModeCamera.MovePos(zoomModeBasePos + zoomModeMoveDir, zoomModeBasePos);
				zoomModeBasePos += zoomModeMoveDir;
				zoomModeMoveDir *= t;
			}
			Vector3 clampPos = zoomModeCamera.GetClampPos();
			if (zoomModeCamera.CardObj.position != clampPos)
			{
				// Spring back: each frame the offset from the clamped position is scaled by 0.6
				// minus frame time, e.g. offset 10 at 0.016 s becomes 5.84.
				t = Mathf.Max(0.6f - Time.deltaTime, 0f);
				zoomModeCamera.CardObj.position = clampPos + (zoomModeCamera.CardObj.position - clampPos) * t;
			}
		}
	}
	
	/// <summary>
	/// Generic base whose type argument is the derived type, so callbacks receive the concrete
	/// entry. Both callbacks are optional; time is whatever the callbacks last stored.
	/// </summary>
	public abstract class ZoomModeBase<T> : CardZoomMode.IZoomMode where T : CardZoomMode.ZoomModeBase<T>
	{
		public Action<T> onStart;
		public Action<T> onEnd;
		public float time;
		
		public void OnStart()
		{
			if (this.onStart != null)
			{
				this.onStart((T)((object)this));
			}
		}
		
		public void OnEnd()
		{
			if (this.onEnd != null)
			{
				this.onEnd((T)((object)this));
			}
		}
		
		/// <summary>
		/// The base getter returns true and the setter does nothing; ZoomModeObject overrides both.
		/// </summary>
		public virtual bool IsActive
		{
			get
			{
				return true;
			}
			set
			{
			}
		}
		
		public float Time
		{
			get
			{
				return this.time;
			}
		}
	}
	
	public abstract partial class ZoomModeCameraBase : CardZoomMode.ZoomModeBase<CardZoomMode.ZoomModeCameraBase>
	{
		protected Camera m_camera;
		protected Vector3 m_defaultCameraPos = Vector3.zero;
		protected Vector3 m_centerCameraPos = Vector3.zero;
		/// <summary>
		/// Camera size at construction, set by each subclass before it calls CalcMinSize.
		/// </summary>
		protected float m_defaultSize;
		private float m_defaultMinSize;
		/// <summary>
		/// Minimum size used for turned cards; zero or below means it is not used.
		/// </summary>
		private float m_defaultMinSize2;
		private float m_minSize;
		protected Transform m_cardCameraTransform;
		protected Transform m_cardObj;
		/// <summary>
		/// Parent inserted above the card so zoom scaling does not touch the card's own transform.
		/// </summary>
		protected Transform m_cardScalingObject;
		protected Vector3 m_defaultCardPos = Vector3.zero;
		/// <summary>
		/// Position the card recentres to; stays zero until CreateAreaObject records it.
		/// </summary>
		protected Vector3 m_resetCardPos = Vector3.zero;
		private Vector3 m_defaultCardLocalScale = Vector3.one;
		/// <summary>
		/// Card scale for the zoomed view, produced by CalcCardScale.
		/// </summary>
		private Vector3 m_cardLocalScale = Vector3.one;
		protected Quaternion m_defaultCardRot;
		/// <summary>
		/// Screen-sized box that drag and area rays hit on its layer, giving points in the card's
		/// plane.
		/// </summary>
		protected GameObject m_inputCollider;
		/// <summary>
		/// Card corners live under the card and area corners under the camera; GetClampPos compares
		/// their world positions.
		/// </summary>
		protected Transform m_cardAnchorRoot;
		protected Transform m_cardAnchorLeftBottom;
		protected Transform m_cardAnchorRightTop;
		protected Transform m_areaAnchorRoot;
		protected Transform m_areaAnchorLeftBottom;
		protected Transform m_areaAnchorRightTop;
		/// <summary>
		/// Records default camera and card state and builds the input collider. It is first
		/// parented to the card to take its position, then moved to the card's parent, which keeps
		/// its world placement. Its size comes from the screen dimensions and its lossy scale, and
		/// its 0.5 z centre puts the front face at its origin. cardObj must have a parent.
		/// </summary>
		public ZoomModeCameraBase(Camera camera, Transform cardObj, float minSize, float minSize2)
		{
			this.m_defaultMinSize = (this.m_minSize = minSize);
			this.m_defaultMinSize2 = minSize2;
			this.m_camera = camera;
			this.m_cardCameraTransform = this.m_camera.transform;
			this.m_defaultCameraPos = this.m_cardCameraTransform.position;
			this.m_cardObj = cardObj;
			this.m_defaultCardPos = this.m_cardObj.position;
			this.m_defaultCardRot = this.m_cardObj.rotation;
			this.m_inputCollider = new GameObject("InputCollider");
			Transform transform = this.m_inputCollider.transform;
			transform.parent = cardObj;
			transform.localPosition = Vector3.zero;
			transform.localRotation = cardObj.parent.rotation;
			transform.localScale = Vector3.one;
			this.m_inputCollider.layer = cardObj.gameObject.layer;
			BoxCollider boxCollider = this.m_inputCollider.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3((float)Screen.width * transform.lossyScale.x, (float)Screen.height * transform.lossyScale.y, 1f);
			boxCollider.center = new Vector3(0f, 0f, 0.5f);
			transform.parent = cardObj.parent;
		}
		/// <summary>
		/// Orthographic size or field of view, depending on the subclass.
		/// </summary>
		public abstract float Size
		{
			get;
			set;
		}
		public Camera CardCamera
		{
			get
			{
				return this.m_camera;
			}
		}
		public float DefaultSize
		{
			get
			{
				return this.m_defaultSize;
			}
		}
		public float DefaultMinSize
		{
			get
			{
				return this.m_defaultMinSize;
			}
		}
		public float DefaultMinSize2
		{
			get
			{
				return this.m_defaultMinSize2;
			}
		}
		public float MinSize
		{
			get
			{
				return this.m_minSize;
			}
			set
			{
				this.m_minSize = value;
			}
		}
		/// <summary>
		/// E.g. default size 5 gives a maximum of 5.75.
		/// </summary>
		protected float MaxSize
		{
			get
			{
				return this.m_defaultSize * 1.15f;
			}
		}
		/// <summary>
		/// Size as a fraction of MinSize..MaxSize, e.g. Min 1, Max 5.75 and Size 5 give 4 / 4.75,
		/// about 0.842. The setter's Lerp clamps the fraction to 0..1.
		/// </summary>
		public float Rate
		{
			get
			{
				return (this.Size - this.MinSize) / (this.MaxSize - this.MinSize);
			}
			set
			{
				this.Size = Mathf.Lerp(this.MinSize, this.MaxSize, value);
			}
		}
		public Transform CardCameraTransform
		{
			get
			{
				return this.m_cardCameraTransform;
			}
		}
		public Vector3 DefaultCameraPos
        {
  			get
			{
				return this.m_defaultCameraPos;
			}
		}
		public Vector3 CenterCameraPos
		{
			get
			{
				return this.m_centerCameraPos;
			}
		}
		public Transform CardObj
		{
			get
			{
				return this.m_cardObj;
			}
		}
		public Vector3 DefaultCardPos
		{
			get
			{
				return this.m_defaultCardPos;
			}
		}
		public Vector3 ResetCardPos
		{
			get
			{
				return this.m_resetCardPos;
			}
		}
		public Vector3 DefaultCardLocalScale
		{
			get
			{
				return this.m_defaultCardLocalScale;
			}
		}
		public Vector3 CardLocalScale
		{
			get
			{
				return this.m_cardLocalScale;
			}
			set
			{
				this.m_cardLocalScale = value;
			}
		}
		public Transform CardScaleObject
		{
			get
			{
				return this.m_cardScalingObject;
			}
		}
		public Quaternion DefaultCardRot
		{
			get
			{
				return this.m_defaultCardRot;
			}
		}
		/// <summary>
		/// Recomputes MinSize so the given minimum is the size at Rate 0.11, the pinch limit:
		/// solving m = num + 0.11 * (Max - num) gives num = (m - 0.11 * Max) / 0.89. E.g. m 1 and
		/// Max 5.75 give about 0.413, and Rate at size 1 is then 0.11. A stored value below 0.11 is
		/// replaced by 0.11 instead. DefaultMinSize keeps the value passed in.
		/// </summary>
		protected void CalcMinSize()
		{
			float minSize = this.m_minSize;
			float num = (minSize - this.MaxSize * CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE) / (1f - CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE);
			if (this.m_minSize < CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE)
			{
				this.m_minSize = CardZoomMode.ZOOM_MODE_CAMERA_MIN_RATE;
			}
			else
			{
				this.m_minSize = num;
			}
		}
		/// <summary>
		/// Empty child placed at a local position with identity rotation and unit scale.
		/// </summary>
		protected Transform CreateCardAnchor(string name, Vector3 localPos, Transform parent)
		{
			GameObject gameObject = new GameObject(name);
			Transform transform = gameObject.transform;
			transform.parent = parent;
			transform.localPosition = localPos;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			return transform;
		}
		/// <summary>
		/// Builds the area corners at the screen's bottom-left and top-right, projected onto the
		/// input collider, under a root that follows the camera. It also records the card's current
		/// position as the recentre target. Clamping and the Size setters depend on this having
		/// run.
		/// </summary>
		public void CreateAreaObject()
		{
			GameObject gameObject = new GameObject("AreaAnchorRoot");
			this.m_areaAnchorRoot = gameObject.transform;
			this.m_areaAnchorRoot.parent = this.m_cardCameraTransform;
			this.m_areaAnchorRoot.localPosition = Vector3.zero;
			this.m_areaAnchorRoot.localRotation = this.m_cardCameraTransform.rotation;
			this.m_areaAnchorRoot.localScale = Vector3.one;
			this.m_areaAnchorLeftBottom = this.CreateAreaAnchor("AreaAnchorLeftBottom", new Vector3(0f, 0f));
			this.m_areaAnchorRightTop = this.CreateAreaAnchor("AreaAnchorRightTop", new Vector3((float)Screen.width, (float)Screen.height));
			this.m_resetCardPos = this.m_cardObj.position;
        }
		private Transform CreateAreaAnchor(string name, Vector3 screenPos)
		{
			GameObject gameObject = new GameObject(name);
			Transform transform = gameObject.transform;
			transform.parent = this.m_areaAnchorRoot;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			screenPos.z = 0f;
			RaycastHit raycastHit;
			// If the ray misses, the anchor keeps the position it had after parenting.
			if (Physics.Raycast(this.m_camera.ScreenPointToRay(screenPos), out raycastHit, this.m_camera.farClipPlane, 1 << this.m_inputCollider.layer))
			{
				transform.position = raycastHit.point;
			}
			return transform;
		}
		/// <summary>
		/// Scales the area root by Size / DefaultSize so the area rectangle follows the zoom, e.g.
		/// Size 2.5 with default 5 halves it. It uses the area root without a null check, so it
		/// needs CreateAreaObject to have run.
		/// </summary>
		protected void ResetAreaAnchorScale()
		{
			float num = this.Size / this.DefaultSize;
			this.m_areaAnchorRoot.localScale = new Vector3(num, num, 1f);
		}
		/// <summary>
		/// Moves the card by twice the distance between the two points projected onto the input
		/// collider. Points are converted from GUI-camera world space to screen space when a GUI
		/// camera exists; otherwise they are used as screen points. A ray that misses counts as the
		/// origin.
		/// </summary>
		public void MovePos(Vector3 pos, Vector3 oldPos)
		{
			Vector3 position = this.m_cardObj.position;
			Camera guicamera = EL_Singleton<EX2D_GUIController>.I.GUICamera;
			if (guicamera != null)
			{
				pos = guicamera.WorldToScreenPoint(pos);
				oldPos = guicamera.WorldToScreenPoint(oldPos);
			}
			RaycastHit raycastHit;
			Ray ray = this.m_camera.ScreenPointToRay(pos);
			Vector3 a = Vector3.zero;
			Vector3 a2 = Vector3.zero;
			if (Physics.Raycast(ray, out raycastHit, this.m_camera.farClipPlane, 1 << this.m_inputCollider.layer))
			{
				a = raycastHit.point;
			}
			Ray ray2 = this.m_camera.ScreenPointToRay(oldPos);
			if (Physics.Raycast(ray2, out raycastHit, this.m_camera.farClipPlane, 1 << this.m_inputCollider.layer))
			{
				a2 = raycastHit.point;
			}
			Vector3 b = a - a2;
			b *= 2f;
			position += b;
			this.m_cardObj.position = position;
		}
		/// <summary>
		/// Returns a card position that keeps the area covered or contained, and the position
		/// unchanged if either anchor root is missing. On each axis a card at least as large as the
		/// area is shifted so it still covers it. A smaller card is shifted back inside. E.g. area
		/// x -5..5 and card x -8..2: left is past the area and right falls short, so x shifts by
		/// +3.
		/// </summary>
		public Vector3 GetClampPos()
		{
			if (this.m_areaAnchorRoot == null || this.m_cardAnchorRoot == null)
			{
				return this.m_cardObj.position;
			}
			Vector3 position = this.m_cardObj.position;
			float num = Mathf.Min(this.m_cardAnchorRightTop.position.x, this.m_cardAnchorLeftBottom.position.x);
			float num2 = Mathf.Max(this.m_cardAnchorRightTop.position.x, this.m_cardAnchorLeftBottom.position.x);
			float num3 = num2 - num;
			float num4 = this.m_areaAnchorRightTop.position.x - this.m_areaAnchorLeftBottom.position.x;
			if (num3 >= num4)
			{
				if (num < this.m_areaAnchorLeftBottom.position.x && num2 < this.m_areaAnchorRightTop.position.x)
				{
					position.x += this.m_areaAnchorRightTop.position.x - num2;
				}
				if (num > this.m_areaAnchorLeftBottom.position.x && num2 > this.m_areaAnchorRightTop.position.x)
				{
					position.x += this.m_areaAnchorLeftBottom.position.x - num;
				}
			}
			else
			{
				if (num < this.m_areaAnchorLeftBottom.position.x)
				{
					position.x += this.m_areaAnchorLeftBottom.position.x - num;
				}
				if (num2 > this.m_areaAnchorRightTop.position.x)
				{
					position.x += this.m_areaAnchorRightTop.position.x - num2;
				}
			}
			float num5 = Mathf.Max(this.m_cardAnchorRightTop.position.y, this.m_cardAnchorLeftBottom.position.y);
			float num6 = Mathf.Min(this.m_cardAnchorRightTop.position.y, this.m_cardAnchorLeftBottom.position.y);
			float num7 = num5 - num6;
			float num8 = this.m_areaAnchorRightTop.position.y - this.m_areaAnchorLeftBottom.position.y;
			if (num7 <= num8)
			{
				if (num5 > this.m_areaAnchorRightTop.position.y && num6 > this.m_areaAnchorLeftBottom.position.y)
				{
					position.y += this.m_areaAnchorRightTop.position.y - num5;
				}
				if (num5 < this.m_areaAnchorRightTop.position.y && num6 < this.m_areaAnchorLeftBottom.position.y)
				{
					position.y += this.m_areaAnchorLeftBottom.position.y - num6;
				}
			}
			else
			{
				if (num5 < this.m_areaAnchorRightTop.position.y)
				{
					position.y += this.m_areaAnchorRightTop.position.y - num5;
				}
				if (num6 > this.m_areaAnchorLeftBottom.position.y)
				{
					position.y += this.m_areaAnchorLeftBottom.position.y - num6;
				}
			}
			return position;
		}
		/// <summary>
		/// Removes the helper objects. The card is moved to the scaling object's parent before that
		/// object is destroyed, so it is not destroyed with it.
		/// </summary>
		public void Destroy()
		{
			if (this.m_inputCollider != null)
			{
				UnityEngine.Object.Destroy(this.m_inputCollider);
			}
			if (this.m_cardScalingObject != null)
			{
                this.m_cardObj.parent = m_cardScalingObject.parent;
                UnityEngine.Object.Destroy(this.m_cardScalingObject.gameObject);
			}
			if (this.m_cardAnchorRoot != null)
			{
				this.m_cardObj.parent = this.m_cardAnchorRoot.parent;
				UnityEngine.Object.Destroy(this.m_cardAnchorRoot.gameObject);
			}
			if (this.m_cardAnchorLeftBottom != null)
			{
				UnityEngine.Object.Destroy(this.m_cardAnchorLeftBottom.gameObject);
			}
			if (this.m_cardAnchorRightTop != null)
			{
				UnityEngine.Object.Destroy(this.m_cardAnchorRightTop.gameObject);
			}
			if (this.m_areaAnchorRoot != null)
			{
				UnityEngine.Object.Destroy(this.m_areaAnchorRoot.gameObject);
			}
		}
		/// <summary>
		/// The centre camera position keeps the camera's z and takes x and y from the card anchor
		/// root. The camera is moved there only long enough for CalcCardScale to fill
		/// m_cardLocalScale, then returned to its default position.
		/// </summary>
		protected void CalcCameraCenterPos()
		{
			Vector3 position = this.m_cardCameraTransform.position;
            Vector3 position2 = this.m_cardAnchorRoot.position;
            position.x = position2.x;
			position.y = this.m_cardAnchorRoot.position.y;
			this.m_centerCameraPos = position;
			this.m_cardCameraTransform.position = this.m_centerCameraPos;
            this.CalcCardScale(out this.m_cardLocalScale);
            this.m_cardCameraTransform.position = this.m_defaultCameraPos;
		}
	}
	
	/// <summary>
	/// Camera entry where Size is the orthographic size. posZ at float.MaxValue leaves the card's z
	/// unchanged.
	/// </summary>
	public class ZoomModeCameraOrthographic : CardZoomMode.ZoomModeCameraBase
	{
		public ZoomModeCameraOrthographic(Camera camera, Transform cardObj, float minSize = 1f, float posZ = 3.40282347E+38f, float minSize2 = -1f) : base(camera, cardObj, minSize, minSize2)
		{
			this.m_defaultSize = camera.orthographicSize;
			base.CalcMinSize();
			bool isDestroyBoxCol = false;
			BoxCollider boxCollider = cardObj.collider as BoxCollider;
			if (boxCollider == null)
			{
				isDestroyBoxCol = true;
				boxCollider = cardObj.gameObject.AddComponent<BoxCollider>();
			}
			// Half extents of the card's BoxCollider; a missing collider is added for the
			// measurement and removed afterwards.
			float num = boxCollider.size.x * 0.5f;
			float num2 = boxCollider.size.y * 0.5f;
			GameObject gameObject = new GameObject("CardScaleingObject");
			this.m_cardScalingObject = gameObject.transform;
			this.m_cardScalingObject.parent = this.m_cardObj.parent;
			this.m_cardScalingObject.position = this.m_cardObj.position;
			this.m_cardScalingObject.rotation = this.m_cardObj.rotation;
			this.m_cardScalingObject.localScale = Vector3.one;
			this.m_cardObj.parent = this.m_cardScalingObject;
			if (posZ != float.MaxValue)
			{
				Vector3 position = this.m_cardObj.position;
				position.z = posZ;
				this.m_cardObj.position = position;
			}
			gameObject = new GameObject("CardAnchorRoot");
			this.m_cardAnchorRoot = gameObject.transform;
			this.m_cardAnchorRoot.parent = this.m_cardObj;
			this.m_cardAnchorRoot.localPosition = Vector3.zero;
			this.m_cardAnchorRoot.localRotation = Quaternion.identity;
			this.m_cardAnchorRoot.localScale = Vector3.one;
			// Corners at the collider's half extents in the card's local space, so they move and
			// scale with the card.
			this.m_cardAnchorLeftBottom = base.CreateCardAnchor("CardAnchorLeftBottom", new Vector3(-num, -num2), this.m_cardAnchorRoot);
			this.m_cardAnchorRightTop = base.CreateCardAnchor("CardAnchorRightTop", new Vector3(num, num2), this.m_cardAnchorRoot);
			if (isDestroyBoxCol)
			{
				UnityEngine.Object.Destroy(boxCollider);
			}
			base.CalcCameraCenterPos();
		}
		public override float Size
		{
			get
			{
				return this.m_camera.orthographicSize;
			}
			set
			{
				this.m_camera.orthographicSize = value;
				base.ResetAreaAnchorScale();
			}
		}
	}
	
	/// <summary>
	/// Camera entry where Size is the field of view.
	/// </summary>
	public class ZoomModeCameraFieldOfView : CardZoomMode.ZoomModeCameraBase
	{
		public ZoomModeCameraFieldOfView(Camera camera, Transform cardObj, float minSize = 3.5f, float posZ = 3.40282347E+38f, float minSize2 = -1f) : base(camera, cardObj, minSize, minSize2)
		{
			this.m_defaultSize = camera.fieldOfView;
			base.CalcMinSize();
			bool isDestroyBoxCol = false;
			BoxCollider boxCollider = cardObj.collider as BoxCollider;
			if (boxCollider == null)
			{
				isDestroyBoxCol = true;
				boxCollider = this.m_cardObj.gameObject.AddComponent<BoxCollider>();
			}
			// Both half extents are multiplied by localScale.y, and the collider's y centre offset
			// gives the pivot for the scaling object.
			float num = Mathf.Abs(boxCollider.size.x * 0.5f) * this.m_cardObj.localScale.y;
			float num2 = Mathf.Abs(boxCollider.size.y * 0.5f) * this.m_cardObj.localScale.y;
			Vector3 a = new Vector3(0f, boxCollider.center.y * this.m_cardObj.localScale.y);
			GameObject gameObject = new GameObject("CardScaleingObject");
			this.m_cardScalingObject = gameObject.transform;
			this.m_cardScalingObject.parent = this.m_cardObj.parent;
			this.m_cardScalingObject.position = this.m_cardObj.position + a;
			this.m_cardScalingObject.rotation = this.m_cardObj.rotation;
			this.m_cardScalingObject.localScale = Vector3.one;
			this.m_cardObj.parent = this.m_cardScalingObject;
			if (posZ != float.MaxValue)
			{
				Vector3 position = this.m_cardObj.position;
				position.z = posZ;
				this.m_cardObj.position = position;
			}
			gameObject = new GameObject("CardAnchorRoot");
			this.m_cardAnchorRoot = gameObject.transform;
			this.m_cardAnchorRoot.parent = this.m_cardObj;
			this.m_cardAnchorRoot.position = this.m_cardScalingObject.position;
			this.m_cardAnchorRoot.localRotation = Quaternion.identity;
			this.m_cardAnchorRoot.localScale = Vector3.one;
			// When the anchor root's rotation quaternion has a y component, the x corners are
			// swapped. They are created under the scaling object and then moved under the anchor
			// root, keeping their world positions.
			if (this.m_cardAnchorRoot.rotation.y == 0f)
			{
				this.m_cardAnchorLeftBottom = base.CreateCardAnchor("CardAnchorLeftBottom", new Vector3(-num, -num2), this.m_cardScalingObject);
				this.m_cardAnchorRightTop = base.CreateCardAnchor("CardAnchorRightTop", new Vector3(num, num2), this.m_cardScalingObject);
			}
			else
			{
				this.m_cardAnchorLeftBottom = base.CreateCardAnchor("CardAnchorLeftBottom", new Vector3(num, -num2), this.m_cardScalingObject);
				this.m_cardAnchorRightTop = base.CreateCardAnchor("CardAnchorRightTop", new Vector3(-num, num2), this.m_cardScalingObject);
			}
			this.m_cardAnchorLeftBottom.parent = this.m_cardAnchorRoot;
			this.m_cardAnchorRightTop.parent = this.m_cardAnchorRoot;
			if (isDestroyBoxCol)
			{
				UnityEngine.Object.Destroy(boxCollider);
			}
			base.CalcCameraCenterPos();
		}
		public override float Size
		{
			get
			{
				return this.m_camera.fieldOfView;
			}
			set
			{
				this.m_camera.fieldOfView = value;
				base.ResetAreaAnchorScale();
			}
		}
	}
	
	/// <summary>
	/// Entry for a plain object; it records its default position in world or local space, and
	/// IsActive toggles the object's active state.
	/// </summary>
	public class ZoomModeObject : CardZoomMode.ZoomModeBase<CardZoomMode.ZoomModeObject>
	{
		protected Transform m_transform;
		protected Vector3 m_defaultPos = Vector3.zero;
		public ZoomModeObject(Transform transform, bool isLocalPos = false)
		{
			this.m_transform = transform;
			if (isLocalPos)
			{
				this.m_defaultPos = this.m_transform.localPosition;
			}
			else
			{
				this.m_defaultPos = this.m_transform.position;
			}
		}
		public Transform Trans
		{
			get
			{
				return this.m_transform;
			}
		}
		public Vector3 DefaultPos
		{
			get
			{
				return this.m_defaultPos;
			}
		}
		public override bool IsActive
		{
			get
			{
				return this.m_transform.gameObject.activeSelf;
			}
			set
			{
				this.m_transform.gameObject.SetActive(value);
			}
		}
	}
	
	/// <summary>
	/// What the zoom list holds: start and end actions, visibility, and the seconds the last action
	/// takes.
	/// </summary>
	public interface IZoomMode
	{
		void OnStart();
		void OnEnd();
		bool IsActive
		{
			get;
			set;
		}
		float Time
		{
			get;
		}
	}
}
