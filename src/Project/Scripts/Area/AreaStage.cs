/*
 * Drives one stage icon on the area map. SetInfo must run first. It stores the index, stage data
 * and difficulty, places the icon, picks the icon sprite, status badge and completion marker from
 * the stage's state, and sets up floating and shadow by animation type. Two effects pause the
 * float and restart it when they finish: the sub-mission completion effect, whose end is polled in
 * Update, and the stage opening effect, which an iTween callback ends. A press launches the stage
 * through AreaManager, or, for NORMAL-state stages with a handler set, calls that handler.
 */
using UnityEngine;
using System;
using System.Collections;

public class AreaStage : MonoBehaviour
{
	const string STATE_SPRITE_NEW = "new";
	const string STATE_SPRITE_CLEAR = "clear";
	const string STATE_SPRITE_COMPLETE = "text_complete";


	public exSprite stateSprite;		// Status sprite (new, cleared, etc.).
	public exSprite stateSpriteNewAnim;	// Status sprite (New with alpha animation).

	int						index;							// id.
	StageData				stage_data;						// Quest information held by the stage.
	public exSpriteFont	stageNumber;					// Number of stage.
	public exSprite		iconSprite;						// Icon.
	public GameObject stateCompEffect;
	
	public Animation animationEffectCompleteNotify;
	public delegate void CompleteEffectDelegate();
	public CompleteEffectDelegate complteEffectNotifyDelegate;

	[SerializeField]
	private exSprite		shadowSprite;					// Sprite casting the shadow.
	/// <summary>
	/// Guards the one-time -5 Z shift in SetupFloatingAnimation, so repeated calls don't keep
	/// shifting Z.
	/// </summary>
	private bool			isAdjustedZ		= false;		// Z coordinates of Areaicon finished adjusting.
	/// <summary>
	/// Captured in Awake; the opening effect's move and scale tweens end at this position and at
	/// the scale below.
	/// </summary>
	private Vector3			m_iconOrgPos	= Vector3.zero;	// Original position of icon.
	private Vector3			m_iconOrgScale	= Vector3.one;	// Original scale of icon.
	public bool 			isLocked			= false;		// Lock.
	private DifficultyMode	currentMode;					// Current difficulty level.
	/// <summary>
	/// Set when a float was requested while this object was inactive; OnEnable then starts it.
	/// </summary>
	private bool isReservedFloatAnim = false; // Whether the floating animation is reserved.
	/// <summary>
	/// Optional. When set, pressing a NORMAL-state stage calls it with the stage index instead of
	/// launching the stage.
	/// </summary>
	private Action<int> CallBack_PressedShowLocked;

	/// <summary>
	/// Position and scale are read before anything moves the icon, so the opening effect can tween
	/// back to them.
	/// </summary>
	void Awake() {
		if (iconSprite != null) {
			m_iconOrgPos = iconSprite.transform.localPosition;
			m_iconOrgScale = iconSprite.transform.localScale;
		}
	}

	
	/*
	*  Initialize stage.
	*/
	public void SetInfo(int _index, StageData _stage_data, DifficultyMode mode = DifficultyMode.Normal )
	{
		index = _index;
		stage_data = _stage_data;
		currentMode = mode;
		// Reset so a reused stage drops an earlier lock; the state switch below sets it again.
		isLocked = false;

		// Move to the specified position.
		gameObject.transform.localPosition = new Vector3( stage_data.x, stage_data.y, -15f );
		
		// Set the stage number.
		stageNumber.text = ( index + 1 ).ToString();
		// The shown number is one-based: index 0 shows "1".
		stageNumber.Commit();

		// Hide sprites for stage state.
		SetStateSpriteActive(false);
		// The completion marker starts hidden and is shown below only for a completed sub-mission
		// state.
		stateCompEffect.gameObject.SetActive(false);
		
		// Check icon type.
		switch( (Consts.STAGE_ICON_TYPE)stage_data.iconType )
		{
		// Boss and tutorial boss share the boss icon; icon types not listed keep the sprite the
		// prefab already has.
		case Consts.STAGE_ICON_TYPE.BOSS:
		case Consts.STAGE_ICON_TYPE.TUTORIAL_BOSS:
			// Boss icon.
			iconSprite.SetSprite( iconSprite.atlas, iconSprite.atlas.GetIndexByName( "quest_boss" ) );
			iconSprite.Commit();
			break;
		case Consts.STAGE_ICON_TYPE.TRIAL :
			// Trial archive.
			iconSprite.SetSprite( iconSprite.atlas, iconSprite.atlas.GetIndexByName( "quest_tri" ) );
			iconSprite.Commit();
			break;
		case Consts.STAGE_ICON_TYPE.SECRET:
			// A secret stage with its own image name only hides the number; the icon sprite isn't
			// touched here.
			if (!string.IsNullOrEmpty(stage_data.iconImg)) {
				stageNumber.gameObject.SetActive(false);
				break;
			}
			// Without an image name, the trial icon is reused and the number text becomes a red
			// localized label.
			iconSprite.SetSprite(iconSprite.atlas, iconSprite.atlas.GetIndexByName("quest_tri"));
			iconSprite.Commit();
			stageNumber.text        = GameString.GetString("AREA_SEC_STG");
			stageNumber.topColor    = Color.red;
			stageNumber.botColor    = Color.red;
			stageNumber.Commit();
			break;
		}

		// State check.
		switch( (Consts.PROGRESS)stage_data.GetState( currentMode ) )
		{
		// A locked stage deactivates itself. If its animation type floats in every state, the
		// float started later in SetInfo is reserved and begun by OnEnable.
		case Consts.PROGRESS.LOCKED:
			// Not yet unlocked.
			isLocked = true;
			gameObject.SetActive( false );
			break;
		// Shows the animated badge when stateSpriteNewAnim exists, otherwise the plain status
		// sprite.
		case Consts.PROGRESS.NEW:
			// New available.
			SetStateSpriteActive(true, true);
			break;
		case Consts.PROGRESS.NORMAL:
			break;
		case Consts.PROGRESS.JUST_CLEARD:
		case Consts.PROGRESS.CLEARD:
			// For cleared stages, the sub-mission state picks the marker. Completed shows the
			// completion effect at full alpha, just-completed swaps the status sprite to the
			// complete text, and any other state shows a static clear badge.
			Consts.STAGE_SMSTATE smState = (Consts.STAGE_SMSTATE)stage_data.GetSmState(currentMode);
			if(smState == Consts.STAGE_SMSTATE.COMPLETED) {
				stateCompEffect.gameObject.SetActive(true);
				// Each child sprite is set to opaque white and its iTween is stopped, so the
				// marker stays fixed at full alpha.
				exSprite[] children = stateCompEffect.GetComponentsInChildren<exSprite>();
				Color fixedAlpha= Color.white;
				foreach(var child in children) {
					child.color = fixedAlpha;
					iTween.Stop(child.gameObject);
				}
			} else if(smState == Consts.STAGE_SMSTATE.JUST_COMPLETED) {
				// Only the image changes here; visibility stays as set by the earlier
				// SetStateSpriteActive(false).
				SetStateSprite(STATE_SPRITE_COMPLETE);
			}else {
				SetStateSpriteActive(true);
				SetStateSprite(STATE_SPRITE_CLEAR);
				stateSprite.color = Color.white;
				// Stopping the tween keeps the badge at the white colour just set.
				iTween.Stop(stateSprite.gameObject);
			}
			break;
		}

		if (stage_data.iconAnimType == 4 ||
		    stage_data.stageType == 5) {
			stageNumber.gameObject.SetActive(false);
		}

		// Float and shadow are set up after the state is known, because the default animation type
		// floats only NEW and NORMAL stages.
		SetupIconAnimation(true);
		SetupShadowSprite();


		// New availability information display.
		if( stage_data.questNew && 0 < stage_data.GetState( currentMode ) )
		{
			// Runs last, so the new badge replaces any clear badge set above; a state of 0 or
			// below gets no badge.
			SetStateSpriteActive(true, true);
			SetStateSprite( STATE_SPRITE_NEW );
		}
	}

	// Animation of icon.
	private void SetupIconAnimation( bool bPlay ) {
		// Before SetInfo there is no stage data, so nothing is animated.
		if (stage_data == null) {
			return;
		}

		Consts.PROGRESS state = (Consts.PROGRESS)stage_data.GetState(currentMode);

		// Animation type.
		switch (stage_data.iconAnimType) {
		// Both ALWAYS_FLOAT types float in every state; ALWAYS_NOMOVE never floats.
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_FLOAT_SHADOW:
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_FLOAT:
			SetupFloatingAnimation(bPlay);
			break;
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_NOMOVE:
			break;
		// NOCLEAR_FLOAT_SHADOW and any unknown type float only while NEW or NORMAL; for example, a
		// CLEARD stage of this type stays still.
		case (int)Consts.STAGE_ICON_ANIM_TYPE.NOCLEAR_FLOAT_SHADOW:
		default:
			if (state == Consts.PROGRESS.NEW || state == Consts.PROGRESS.NORMAL) {
				SetupFloatingAnimation(bPlay);
			}
			break;
		}
	}
	private void SetupFloatingAnimation( bool bPlay ) {
		// An icon without a SimpleITween never floats.
		SimpleITween tween	= iconSprite.GetComponent<SimpleITween>();
		if( tween == null ) {
			return;
		}

		// Any pending reservation is dropped, and the icon is reset before the tween stops, so
		// passing false leaves a still icon at (0, 0, -1).
		isReservedFloatAnim	= false;
		iconSprite.transform.localPosition	= new Vector3( 0f, 0f, -1f );
		// Temporary stop.
		tween.Stop();

		// Play.
		if( bPlay ) {
			if(!isAdjustedZ) {
				// Adjust the Z coordinate.
				var pos = this.transform.localPosition;
				// With SetInfo's Z of -15, the stage ends at -20; the flag stops a second call
				// from taking it to -25.
				pos.z -= 5f;
				this.transform.localPosition = pos;
				isAdjustedZ = true;
			}

			if (gameObject.activeSelf) {
				// A coroutine can't start on an inactive object, hence the reservation in the else
				// branch. It is started by name, so the method must keep the name InvokeTweenPlay.
				StartCoroutine ("InvokeTweenPlay", 0.1f);
			} else {
				// Reserved if the activation was delayed.
				isReservedFloatAnim = true;
			}
		}
	}
	private IEnumerator InvokeTweenPlay( float delay ) {
		yield return new WaitForSeconds( delay );

		// The component is looked up again after the wait rather than reused from before it.
		SimpleITween tween	= iconSprite.GetComponent<SimpleITween>();
		if( tween == null ) {
			yield break;
		}
		tween.Play();
	}
	private void SetupShadowSprite() {
		if (shadowSprite == null || stage_data == null) {
			return;
		}

		switch (stage_data.iconAnimType) {
		case (int)Consts.STAGE_ICON_ANIM_TYPE.NOCLEAR_FLOAT_SHADOW:
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_FLOAT_SHADOW:
			shadowSprite.gameObject.SetActive(true);
			break;
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_NOMOVE:
		case (int)Consts.STAGE_ICON_ANIM_TYPE.ALWAYS_FLOAT:
			shadowSprite.gameObject.SetActive(false);
			break;
		// Unknown types leave the shadow as it already was.
		default:
			break;
		}
	}

	// Switch status sprite visibility.
	private void SetStateSpriteActive(bool isActive, bool asNewAnim = false) {
		bool existsNewAnimComponent = (stateSpriteNewAnim != null);

		// With asNewAnim, the animated sprite replaces the plain one when present: (true, true)
		// with stateSpriteNewAnim set shows only the animated sprite, and without it shows
		// stateSprite. Without asNewAnim, the animated sprite is always hidden.
		if( asNewAnim ) {
			stateSprite.gameObject.SetActive(isActive && !existsNewAnimComponent);
			if (existsNewAnimComponent) {
				stateSpriteNewAnim.gameObject.SetActive(isActive);
			}			
		} else {
			stateSprite.gameObject.SetActive(isActive);
			if (existsNewAnimComponent) {
				stateSpriteNewAnim.gameObject.SetActive(false);
			}			
		}
	}
	// Change sprite style.
	private void SetStateSprite( string name ) {
		// For "new" with an animated sprite, the badge is shown by switching objects; every other
		// name is applied to stateSprite through Utils.ReplaceSpriteByName.
		if (stateSpriteNewAnim != null && name == STATE_SPRITE_NEW) {
			stateSpriteNewAnim.gameObject.SetActive(true);
			stateSprite.gameObject.SetActive(false);
		} else {
			Utils.ReplaceSpriteByName( stateSprite, name );
		}
	}
	
	public void InvokeSubmissionCompleteEffect(CompleteEffectDelegate deletegate) {
		// Stops the float, so the effect plays on a still icon.
		SetupIconAnimation(false);
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaSubMissionCompStage"));
		// Storing this Animation makes Update poll for its end and makes OnStagePressed ignore
		// presses until then.
		animationEffectCompleteNotify = obj.GetComponent<Animation>();
		complteEffectNotifyDelegate = deletegate;
		
		Transform objTransform = obj.transform;
		objTransform.parent = iconSprite.gameObject.transform;
		// Parented to the icon and placed at (0, 0, -2) relative to it.
		objTransform.localPosition = Vector3.back * 2f;
		objTransform.localScale = Vector3.one;

		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.NewArea, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

	}


	// Initial state of stage opening effect.
	public void PrepareStageOpenEffect() {
		// Hides icon and shadow so that InvokeStageOpenEffect can reveal them.
		iconSprite.gameObject.SetActive( false );
		shadowSprite.gameObject.SetActive( false );
	}

	// Play stage opening effect.
	public void InvokeStageOpenEffect( Action onEnd ) {
		// Shows the icon, reapplies the shadow for the animation type and stops the float; the
		// float resumes in OnEndStageOpenEffect.
		iconSprite.gameObject.SetActive( true );
		SetupShadowSprite();
		SetupIconAnimation(false);
		
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/StagePopEffect"));

		Transform objTransform = obj.transform;
		objTransform.parent = gameObject.transform;
		objTransform.localPosition = Vector3.back * 2f;
		objTransform.localScale = Vector3.one;

		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.RaidEmo, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

		// Effect of fly in the icon.
		GameObject moveIcon = iconSprite.gameObject;
		// The icon grows from zero to its Awake scale over 0.4 s; on completion, iTween calls
		// OnEndStageOpenEffect on this object with onEnd as the argument.
		moveIcon.transform.localScale = Vector3.zero;
		iTween.ScaleTo( moveIcon, iTween.Hash( "scale", m_iconOrgScale,
		                                      "islocal", true,
		                                      "delay", 0,
		                                      "time", 0.4f,
		                                      "easetype", iTween.EaseType.easeOutSine,
		                                      "oncomplete", "OnEndStageOpenEffect",
		                                      "oncompletetarget", gameObject,
		                                      "oncompleteparams", onEnd ) );
		
		// At the same time it rises from 50 units below its Awake position to that position;
		// easeOutBack overshoots slightly before settling.
		moveIcon.transform.localPosition = m_iconOrgPos + (new Vector3( 0, -50, 0 ));
		iTween.MoveTo( moveIcon, iTween.Hash( "position", m_iconOrgPos,
		                                     "islocal", true,
		                                     "delay", 0,
		                                     "time", 0.4f,
		                                     "easetype", iTween.EaseType.easeOutBack ) );
	}

	// Completion of stage opening effect.
	private void OnEndStageOpenEffect( Action onEnd ) {
		// Restarts the float, then reports the end to the caller; onEnd may be null.
		SetupIconAnimation(true);
		if( onEnd != null ) {
			onEnd();
		}
	}

	public void SetIconEffectObj( GameObject effObj ) {
		if( iconSprite == null || effObj == null ) {
			return;
		}

		Transform objTransform = effObj.transform;
		// Moved under the icon to its origin at unit scale, so the effect follows the icon's
		// float.
		objTransform.parent = iconSprite.gameObject.transform;
		objTransform.localPosition = Vector3.zero;
		objTransform.localScale = Vector3.one;
	}
	
	void OnEnable() {
		// Starts a float reserved while inactive, with the same 0.1 s delay as a direct start.
		if (isReservedFloatAnim) {
			StartCoroutine ("InvokeTweenPlay", 0.1f);
			isReservedFloatAnim = false;
		}
	}

	void Update() {
		// Polled every frame. Once the animation stops, the delegate runs, the effect is destroyed
		// and the fields are cleared so this happens once. Then the marker shows, sub-mission
		// state 2 is stored for the current mode and the float restarts.
		if(animationEffectCompleteNotify != null && !animationEffectCompleteNotify.isPlaying) {
			if(complteEffectNotifyDelegate != null) {
				complteEffectNotifyDelegate();
			}
			Destroy(animationEffectCompleteNotify.gameObject);
			animationEffectCompleteNotify = null;
			complteEffectNotifyDelegate = null;
			
			stateCompEffect.gameObject.SetActive(true);
			
			stage_data.SetSmState(currentMode, 2);
			
			SetupIconAnimation(true);
		}
	}

	// Invoke stage.
	private void OnStagePressed( EX2D_Button button )
	{
		// A state of 0 plays the cancel sound; the guards below ignore presses silently.
		if( stage_data.GetState( currentMode ) == 0 ) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );
			return;
		}

		// If the completion effect is being played, not invoking.
		if(animationEffectCompleteNotify != null) {
			return;
		}

		// Invoking during the animation not accepted.
		AreaManager am = EL_Singleton< AreaManager >.GetInstance();
		// Only AreaManager's MAIN state accepts the press.
		if( am.State != AreaManager.STATE.MAIN ) {
			return;
		}

		// The decide sound plays only after every guard has passed, including for LOCKED, which
		// then does nothing.
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Decide );

		switch( (Consts.PROGRESS)stage_data.GetState( currentMode ) )
		{
		case Consts.PROGRESS.LOCKED:
			break;
		case Consts.PROGRESS.NORMAL:
			// Indication acceptable unlocked message.
			if( CallBack_PressedShowLocked != null ) {
				// Hands the index to the registered handler; without one, the stage starts
				// directly.
				CallBack_PressedShowLocked( index );
			} else {
				InvokeStage();
			}
			break;
		case Consts.PROGRESS.NEW:							
		default:
			// Invoking quest itself.
			InvokeStage();
			break;
		}
	}
	
	// Play the stage.
	private void InvokeStage()
	{	
		// AreaManager is given the index that SetInfo stored.
		EL_Singleton<AreaManager>.GetInstance().InvokeStage( index );
	}

	public string StageName {
		// Reads stage_data, so SetInfo must have run.
		get { return stage_data.name; }
	}

	public void SetShowLockedPressedMethod( Action< int > onPressed ) {
		CallBack_PressedShowLocked = onPressed;
	}
}
