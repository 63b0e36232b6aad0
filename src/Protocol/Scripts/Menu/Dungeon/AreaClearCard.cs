/*
 * Plays an area-clear reward presentation. Open swaps the card texture to the reward card's, plays
 * the "in" clip, fills both text lines, and hides the three particle objects and the window group.
 * Each of these is shown again when its own iTween timer ends. The 0-to-1 ValueTo tweens only
 * serve as delays, and their callbacks turn the renderers on and start the particle moves or the
 * window stretch. Close plays the "out" clip, shrinks the window and reports after a fixed second.
 */
using UnityEngine;

public class AreaClearCard : MonoBehaviour
{
//	delegate

	public delegate void OnCompleteDelegate();


//	param

	public enum STATE
	{
		STANDBY,
		OPEN,
		CLOSE,
	}

	[SerializeField]
	private GameObject 		card;
	[SerializeField]
	private GameObject 		particle_upper;
	[SerializeField]
	private GameObject 		particle_lower;
	[SerializeField]
	private GameObject 		particle_center;
	[SerializeField]
	private GameObject 		window_obj;
	[SerializeField]
	private SysFontText 	window_text_upper;
	[SerializeField]
	private SysFontText 	window_text_lower;

	private OnCompleteDelegate	onOpenCompleteDelegate;
	private OnCompleteDelegate	onCloseCompleteDelegate;

	/// <summary>
	/// Starts as STANDBY, the enum's default value. Open sets OPEN without checking it, and only
	/// Close reads it, to ignore repeated calls.
	/// </summary>
	private STATE state;

	/// <summary>
	/// The delay before the upper and lower particles appear and the time each takes to cross. Both
	/// objects share these two values.
	/// </summary>
	public	float	particle_ul_delay;
	public	float	particle_ul_time;
	/// <summary>
	/// The delay before the center particle appears and how long its no-op tween runs before its
	/// children are deactivated.
	/// </summary>
	public	float	particle_center_delay;
	public	float	particle_center_time;
	/// <summary>
	/// The delay before the window appears, and the duration of both its opening and its closing
	/// horizontal scale.
	/// </summary>
	public	float window_delay;
	public	float window_time;
	public	bool	isAutoOpen = true;
//	proc

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		if(isAutoOpen)
		{
			Open(null);
		}
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{

	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(AreaData area_data, DifficultyMode mode = DifficultyMode.Normal, OnCompleteDelegate handle = null)
	{
		state = STATE.OPEN;
		// Replaces any earlier handle, so only the latest caller is notified.
		onOpenCompleteDelegate =  handle;
		card.renderer.materials[0].mainTexture = area_data.GetRewardCard(mode).middleTexture;
		card.animation.clip = card.animation.GetClip("in");
		card.animation.Play();

		window_text_upper.Text = string.Format (GameString.GetString ("AREA_CLEAR_BONUS"), area_data.id);
		string cardName = area_data.GetRewardCard(mode).name;
		string oName = GameString.GetString("CARD_GET");
		window_text_lower.Text = cardName + oName;

		particle_upper.renderer.enabled = false;
		// This ValueTo has a dummy update and acts only as a timer: after particle_ul_delay
		// seconds, OnPartcleUpperDelayComplete runs on this object.
		iTween.ValueTo(particle_upper,iTween.Hash("from",0,"to",1,"time",particle_ul_delay,"onupdate","dummy","oncomplete","OnPartcleUpperDelayComplete","oncompletetarget",gameObject));
		particle_lower.renderer.enabled = false;
		iTween.ValueTo(particle_lower,iTween.Hash("from",0,"to",1,"time",particle_ul_delay,"onupdate","dummy","oncomplete","OnPartcleLowerDelayComplete","oncompletetarget",gameObject));
		particle_center.renderer.enabled = false;
		iTween.ValueTo(particle_center,iTween.Hash("from",0,"to",1,"time",particle_center_delay,"onupdate","dummy","oncomplete","OnPartcleCenterDelayComplete","oncompletetarget",gameObject));
		window_obj.renderer.enabled = false;
		window_text_upper.renderer.enabled = false;
		window_text_lower.renderer.enabled = false;
		iTween.ValueTo(window_obj,iTween.Hash("from",0,"to",1,"time",window_delay,"onupdate","dummy","oncomplete","OnWindowDelayComplete","oncompletetarget",gameObject));

		// Completion is reported after a fixed 3 seconds, whatever the configured delays and times
		// are. With no oncompletetarget, the message goes to this gameObject, which is the tween
		// target.
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"time", 3.0f,"onupdate","dummy","oncomplete","OnOpenComplete"));
	}
	/// <summary>
	/// Raises the open complete event.
	/// </summary>
	private void OnOpenComplete()
	{
		if(onOpenCompleteDelegate != null)
		{
			onOpenCompleteDelegate();
		}
	}

	/// <summary>
	/// Raises the partcle upper delay complete event.
	/// </summary>
	private void OnPartcleUpperDelayComplete()
	{
		particle_upper.renderer.enabled = true;
		// Mirrors the particle across the local x origin at constant speed, for example from x =
		// -200 to x = 200 over particle_ul_time seconds. Its children are then deactivated.
		iTween.MoveTo(particle_upper,iTween.Hash("x",particle_upper.transform.localPosition.x * -1.0f,"time",particle_ul_time,"islocal",true,"easetype",iTween.EaseType.linear,"oncomplete","OnPartcleUpperiTweenComplete","oncompletetarget",gameObject));
	}
	/// <summary>
	/// Raises the partcle lower delay complete event.
	/// </summary>
	private void OnPartcleLowerDelayComplete()
	{
		particle_lower.renderer.enabled = true;
		iTween.MoveTo(particle_lower,iTween.Hash("x",particle_lower.transform.localPosition.x * -1.0f,"time",particle_ul_time,"islocal",true,"easetype",iTween.EaseType.linear,"oncomplete","OnPartcleLoweriTweenComplete","oncompletetarget",gameObject));
	}
	/// <summary>
	/// Raises the partcle center delay complete event.
	/// </summary>
	private void OnPartcleCenterDelayComplete()
	{
		particle_center.renderer.enabled = true;
		iTween.ValueTo(particle_center,iTween.Hash("from",0,"to",1,"time",particle_center_time,"onupdate","dummy","oncomplete","OnPartcleCenteriTweenComplete","oncompletetarget",gameObject));
	}
	/// <summary>
	/// Raises the window delay complete event.
	/// </summary>
	private void OnWindowDelayComplete()
	{
		window_obj.renderer.enabled = true;
		window_text_upper.renderer.enabled = true;
		window_text_lower.renderer.enabled = true;
		// Collapsing x to 0 first makes the window stretch open horizontally to full width over
		// window_time.
		window_obj.transform.localScale = new Vector3(0,1,1);
		iTween.ScaleTo(window_obj,iTween.Hash("x",1,"time",window_time,"islocal",true,"easetype",iTween.EaseType.linear));
	}

	private void OnPartcleUpperiTweenComplete()
	{
		Utils.DeactivateChildren(particle_upper);
	}

	private void OnPartcleLoweriTweenComplete()
	{
		Utils.DeactivateChildren(particle_lower);
	}

	private void OnPartcleCenteriTweenComplete()
	{
		Utils.DeactivateChildren(particle_center);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close(OnCompleteDelegate handle = null)
	{
		// A second Close is ignored, so the out clip and the handle are not replaced. Open resets
		// the state, which allows closing again.
		if(state == STATE.CLOSE)
		{
			return;
		}
		state = STATE.CLOSE;
		onCloseCompleteDelegate = handle;
		card.animation.clip = card.animation.GetClip("out");
		card.animation.Play();
		// Forces full width first, so the shrink starts from 1 even if the opening stretch is
		// still running.
		window_obj.transform.localScale = Vector3.one;
		iTween.ScaleTo(window_obj,iTween.Hash("x",0,"time",window_time,"islocal",true,"easetype",iTween.EaseType.linear));

		// The handle fires after a fixed 1 second, whatever the length of the out clip or
		// window_time.
		iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",1,"time", 1.0f,"onupdate","dummy","oncomplete","OnCloseComplete"));
	}
	/// <summary>
	/// Raises the close complete event.
	/// </summary>
	private void OnCloseComplete()
	{
		if(onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate();
		}
	}
}
