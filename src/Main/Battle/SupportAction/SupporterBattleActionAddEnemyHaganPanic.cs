/*
 * Plays a cut-in that puts a Panic buff on one enemy. After the delay, StartAction looks up the
 * Root, HitRoot and VoiceRoot children of the bundle, makes sure each has a
 * VoteResultEffAudioCtrl, and sets up how the bundle handles the battle UI. The routine then plays
 * the bundle at zero position, plays a random voice clip and moves the hit effect onto the first
 * target enemy. It waits until the animation has finished and no voice source is still playing.
 * Then EndAction applies the buff and destroys the bundle object before onEnd runs. StartAction
 * fills the target and voice-controller fields that the later steps read.
 */
using System.Collections;
using UnityEngine;



public class SupporterBattleActionAddEnemyHaganPanic : SupporterSPActionBase {

	public static readonly string NAME_CUTIN_ROOT		= "Root";
	public static readonly string NAME_HIT_ROOT			= "HitRoot";
	public static readonly string NAME_VOICE_ROOT		= "VoiceRoot";

	private GameObject m_cutinRoot						= null;
	private GameObject m_hitRoot						= null;
	private GameObject m_voiceRoot						= null;
	
	private VoteResultEffAudioCtrl m_voiceCtrl			= null;

	private Enemy m_targetEnemy							= null;


	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {

		yield return new WaitForSeconds(delay);

		this.StartAction();

		if (this.BundleCtrl != null) {

			bool isWait = true;
				
			this.BundleCtrl.PlayZeroPosition(
				()=> { isWait = false; }, false, false
			);
			
			// めくり音声再生
			this.PlayRandomVoice ();
			
			// めくりヒット
			this.SetHitEffectToEnemyPos ();
			
			// The loop ends only when the animation callback has fired and every voice source is
			// silent. Without a voice controller, IsPlayingVoice returns false, so only the
			// animation is waited on.
			while (isWait || this.IsPlayingVoice()) {
				
				yield return null;
			}
		}

		this.EndAction();

		if (onEnd != null) { onEnd(); }
	}


	private bool IsPlayingVoice() {

		if (m_voiceCtrl == null || m_voiceCtrl.AudioSourceArray == null) {

			return false;
		}

		foreach(AudioSource source in m_voiceCtrl.AudioSourceArray) {

			if (source == null) { continue; }

			if (source.isPlaying) {

				return true;
			}
		}

		return false;
	}


	private void PlayRandomVoice() {

		if (m_voiceCtrl == null) {

			return;
		}

		// When the audio-source array is still null, AdjustVolume is called before the array is
		// handed to PlayRandomAudioSource.
		if (m_voiceCtrl.AudioSourceArray == null) {

			m_voiceCtrl.AdjustVolume ();
		}

		SoundManager.PlayRandomAudioSource (m_voiceCtrl.AudioSourceArray);
	}


	private void SetHitEffectToEnemyPos() {

		if (m_targetEnemy == null || m_hitRoot == null) {

			return;
		}

		// Needs both a target and a hit root. If either is missing, the hit effect stays wherever
		// the bundle placed it.
		m_hitRoot.transform.position = m_targetEnemy.EnemyCard.transform.position;
	}


	protected override void StartAction() {

		this.InitializeMembers ();

		this.AttachVoteResultEffAudioCtrlForAllRoot ();

		this.InitializeBundleCtrl ();
		
		if (this.BundleCtrl != null) {

			// The flag is set on every start, and EndAction destroys the bundle object itself.
			this.BundleCtrl.IsDontDestroyAnimBundleCtrl = true;
		}
	}


	private void InitializeMembers() {

		m_targetEnemy = GetTargetEnemy ();

		// ルート取得
		m_cutinRoot	= GetBundleCtrlChild (NAME_CUTIN_ROOT);
		m_hitRoot	= GetBundleCtrlChild (NAME_HIT_ROOT);
		m_voiceRoot	= GetBundleCtrlChild (NAME_VOICE_ROOT);
	}


	private Enemy GetTargetEnemy() {

		if (Param == null || Param.targetEnemyList == null || Param.targetEnemyList.Length <= 0) {

			return null;
		}

		// Only the first target gets the effect. A null or empty list returns null, which skips
		// both the hit positioning and the buff.
		return Param.targetEnemyList [0];
	}


	private GameObject GetBundleCtrlChild(string name) {

		if (this.BundleCtrl == null) {

			return null;
		}
	
		return this.BundleCtrl.gameObject.FindChildWithAll (name, true);
	}


	private void AttachVoteResultEffAudioCtrlForAllRoot() {

		// ルートにスクリプトアタッチ
		AttachVoteResultEffAudioCtrl (ref m_cutinRoot);
		AttachVoteResultEffAudioCtrl (ref m_hitRoot);
		// Only the voice root's controller is kept. The cut-in and hit roots also get one
		// attached, but the return value is dropped.
		m_voiceCtrl = AttachVoteResultEffAudioCtrl (ref m_voiceRoot);
	}


	/// <summary>
	/// An existing component is reused rather than a second one added. A null root yields null.
	/// </summary>
	private static VoteResultEffAudioCtrl AttachVoteResultEffAudioCtrl(ref GameObject root) {

		if (root == null) {

			return null;
		}
		
		VoteResultEffAudioCtrl voiceCtrl = root.GetComponent<VoteResultEffAudioCtrl> ();

		if (voiceCtrl == null) {
			
			return root.AddComponent<VoteResultEffAudioCtrl>();
		}

		return voiceCtrl;
	}

	
	private void InitializeBundleCtrl() {

		if (this.BundleCtrl == null) {

			return;
		}

		this.BundleCtrl.DisableEscapeUICameraMove ();
		this.BundleCtrl.UseHideMoveAllBattleUI ();
	}
	

	protected override void EndAction() {

		this.AddHaganPanicBuffEnemy ();

		if (this.BundleCtrl != null) {

			// This runs after the buff is applied and before ActionRoutine calls onEnd.
			GameObject.Destroy (this.BundleCtrl.gameObject);
		}
	}


	private void AddHaganPanicBuffEnemy() {

		if (m_targetEnemy == null) {

			return;
		}

		// The buff values are fixed (ptype 2, duration 1) and are not read from Param.
		int _ptype				= 2;
		int _duration			= 1;

		m_targetEnemy.SetupBuff (
			Enemy.BuffType.Panic,
			_ptype,
			_duration,
			31,
			1,
			0,
			0,
			0,
			0,
			0,
			0,
			-1,
			false
		);
	}

}
