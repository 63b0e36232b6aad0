/*
 * Drives the opening animation of a massive raid. Initialize checks both callbacks and the child
 * parts, shows one avatar per helper and hands the effect camera to the deck manager and post
 * effects; any failure destroys the object and returns false. While the animation plays, a click
 * sets the animator's skip flag, events tagged ATTACK call the attack callback, and reaching Idle
 * calls the completion callback, restores the camera and destroys the object. Update does nothing
 * until Initialize has set the animator.
 */
using System;
using UnityEngine;

public class MassiveRaidStartEffectController : AEVListenerBase
{
	private System.Action m_onComplete;

	private System.Action m_onAttack;

	private UnityEngine.Animator m_animator;

	private readonly string AVATER_ROOT = "Avater_offset";

	private readonly string AVATER_PREFIX = "Avater_";

	private readonly string ANIM_EVENT_KEY_ATTACK = "ATTACK";

	public MassiveRaidStartEffectController()
	{
	}

	public bool Initialize(int helperNum, System.Action onAttack, System.Action onComplete)
	{
		try
		{
			if (onAttack == null)
			{
				throw new Exception("onAttack is null");
			}
			this.m_onAttack = onAttack;
			if (onComplete == null)
			{
				throw new Exception("onComplete is null");
			}
			this.m_onComplete = onComplete;

			this.m_animator = base.gameObject.GetComponentInChildren<UnityEngine.Animator>();
			if (this.m_animator == null)
			{
				throw new Exception("not found Animator");
			}


			VoteResultEffAudioCtrl voteResultEffAudioCtrl = base.gameObject.GetComponent<VoteResultEffAudioCtrl>();
			if (voteResultEffAudioCtrl == null)
			{
				voteResultEffAudioCtrl = base.gameObject.AddComponent<VoteResultEffAudioCtrl>();
			}
			voteResultEffAudioCtrl.AdjustVolume();

			Utils.AttachNotifyObject(base.gameObject, base.gameObject, true);

			UnityEngine.Camera camera = base.gameObject.GetComponentInChildren<UnityEngine.Camera>();
			if (camera != null)
			{
				EL_Singleton<DeckManager>.I.SetExternalCamera(camera);
				EL_Singleton<PostEffectController>.I.Register(camera);
			}
			else
			{
				throw new Exception("not found camera");
			}

			UnityEngine.Transform transform = Utils.TransformFind(base.transform, this.AVATER_ROOT);
			if (transform == null)
			{
				throw new Exception("not found " + this.AVATER_ROOT);
			}
			UnityEngine.Transform[] array = new UnityEngine.Transform[transform.childCount];
			int i = 0;
			while (i < transform.childCount)
			{
				array[i] = transform.GetChild(i);
				i++;
			}

			// Children are ordered by the number after the prefix, so Avater_2 comes before
			// Avater_10; with helperNum 2 and children Avater_1 to Avater_3, only Avater_1 and
			// Avater_2 stay active.
			Array.Sort<Transform>(array, cpz);

			int num;
			for (i = 0; i < array.Length; i = num + 1)
			{
				array[i].gameObject.SetActive(i < helperNum);
				num = i;
			}
		}
		catch (Exception)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return false;
		}
		return true;
	}

	private void Update()
	{
		if (this.m_animator == null)
		{
			return;
		}

		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			this.m_animator.SetBool("skip", true);
		}

		if (this.m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			this.m_onComplete();
			EL_Singleton<DeckManager>.I.ResetExternalCamera();
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected override void EventSpAction(string str)
	{
		string[] array = str.Split(new char[]
		{
			'-'
		});
		// The event string is split on hyphens and only its second part is checked, e.g.
		// "Eff-ATTACK" fires onAttack but "ATTACK" alone does not.
		if (array.Length >= 2 && array[1] == this.ANIM_EVENT_KEY_ATTACK)
		{
			this.m_onAttack();
		}
	}

	private int cpz(Transform left, Transform right)
	{
		int num;
		// The prefix length is skipped, not matched; a remainder that is not an integer throws,
		// Array.Sort wraps that in an InvalidOperationException, and Initialize's catch turns it
		// into a destroy and false.
		if (!int.TryParse(left.name.Substring(this.AVATER_PREFIX.Length), out num))
		{
			throw new Exception("int.TryParse error " + left.name);
		}
		int num2;
		if (!int.TryParse(right.name.Substring(this.AVATER_PREFIX.Length), out num2))
		{
			throw new Exception("int.TryParse error " + right.name);
		}
		int result;
		if (num < num2)
		{
			result = -1;
		}
		else if (num > num2)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
}
