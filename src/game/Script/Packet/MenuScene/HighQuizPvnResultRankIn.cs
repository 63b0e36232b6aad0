/*
 * Shows a rank announcement overlay and runs it through OPEN, EXEC, CLOSE and EXIT. Open sets up
 * the visuals and fades the backing sprite in. When the fade ends, the rank animation plays.
 * Update waits for that animation to stop and then calls Close. Close fades the backing out, calls
 * the optional callback and destroys this object.
 */
using System;
using UnityEngine;

public class HighQuizPvnResultRankIn : MonoBehaviour
{
	public delegate void OnCloseComplete();

	private enum STATE
	{
		OPEN,
		EXEC,
		CLOSE,
		EXIT
	}

	[SerializeField]
	private GameObject obj_rank_1;

	[SerializeField]
	private GameObject obj_rank_2;

	[SerializeField]
	private GameObject obj_rank_3;

	[SerializeField]
	private GameObject obj_rank;

	[SerializeField]
	private exSprite sprite_collider;

	[SerializeField]
	private Animation anim_rank;

	[SerializeField]
	private GameObject effect_root;

	[SerializeField]
	private GameObject m_rankinRoot;

	[SerializeField]
	private GameObject m_rankinHeader;

	[SerializeField]
	private GameObject m_particleRoot;

	private float fade_time = 0.25f;

	private HighQuizPvnResultRankIn.OnCloseComplete onCloseComplete;

	private HighQuizPvnResultRankIn.STATE state;

	private void Start()
	{
	}

	/// <summary>
	/// Update acts only in EXEC, and Close moves the state to CLOSE, so the animation ending
	/// triggers Close just once.
	/// </summary>
	private void Update()
	{
		HighQuizPvnResultRankIn.STATE state = this.state;
		if (state == HighQuizPvnResultRankIn.STATE.EXEC)
		{
			if (!this.anim_rank.isPlaying)
			{
				this.Close();
			}
		}
	}

	/// <summary>
	/// If the manager has no result object, this returns before anything changes: no fade starts
	/// and the callback is never called.
	/// </summary>
	public void Open(bool isMain, int _rank, HighQuizPvnResultRankIn.OnCloseComplete _handle = null)
	{
		GameObject resultObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetResultObj();
		if (resultObj == null)
		{
			return;
		}
		this.state = HighQuizPvnResultRankIn.STATE.OPEN;
		this.onCloseComplete = _handle;
		// The main variant clones the whole result object, moves its "nyuushou 2" child under
		// m_rankinRoot and destroys the built-in header. The other variant shows one of the three
		// prebuilt rank objects for ranks 1 to 3.
		if (isMain)
		{
			this.anim_rank.playAutomatically = false;
			this.anim_rank.Stop();
			this.obj_rank_1.SetActive(false);
			this.obj_rank_2.SetActive(false);
			this.obj_rank_3.SetActive(false);
			GameObject effectObj = UnityEngine.Object.Instantiate(resultObj) as GameObject;
			effectObj.transform.parent = this.effect_root.transform;
			Utils.InitTransform(effectObj.transform);
			Utils.SetLayerChildren(effectObj, "Fade");
			effectObj.SetActive(true);
			this.obj_rank.SetActive(false);
			this.m_particleRoot.SetActive(false);
			GameObject rankinObj = effectObj.transform.FindChild("nyuushou 2").gameObject;
			rankinObj.transform.parent = this.m_rankinRoot.transform;
			Utils.InitTransform(rankinObj.transform);
			UnityEngine.Object.Destroy(this.m_rankinHeader);
		}
		else
		{
			this.anim_rank.playAutomatically = false;
			this.anim_rank.Stop();
			this.obj_rank_1.SetActive(_rank == 1);
			this.obj_rank_2.SetActive(_rank == 2);
			this.obj_rank_3.SetActive(_rank == 3);
			// For ranks of 4 and up, the child named by the zero-padded rank is cloned, so rank 5
			// looks up "05". A missing child leaves only the fade.
			if (_rank >= 4)
			{
				Transform rankTransform = resultObj.transform.FindChild(_rank.ToString("D2"));
				if (rankTransform != null)
				{
					GameObject rankObj = UnityEngine.Object.Instantiate(rankTransform.gameObject) as GameObject;
					rankObj.transform.parent = this.effect_root.transform;
					rankObj.transform.localScale = new Vector3(1f, 1f, 1f);
					rankObj.transform.localPosition = new Vector3(0f, 0f, 0f);
					rankObj.layer = LayerMask.NameToLayer("Fade");
				}
			}
			this.obj_rank.SetActive(false);
		}
		// iTween calls the onupdate and oncomplete handlers on this GameObject by method name, so
		// renaming OnColliderUpdate or the completion methods breaks the sequence.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			1,
			"time",
			this.fade_time,
			"onupdate",
			"OnColliderUpdate",
			"oncomplete",
			"OnColliderOpenComplete"
		}));
	}

	/// <summary>
	/// obj_rank stays hidden until the fade-in finishes, and only then is shown along with the
	/// animation and jingle.
	/// </summary>
	private void OnColliderOpenComplete()
	{
		this.state = HighQuizPvnResultRankIn.STATE.EXEC;
		this.obj_rank.SetActive(true);
		this.anim_rank.Play();
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp, false);
	}

	public void Close()
	{
		this.state = HighQuizPvnResultRankIn.STATE.CLOSE;
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			1,
			"to",
			0,
			"time",
			this.fade_time,
			"onupdate",
			"OnColliderUpdate",
			"oncomplete",
			"OnColliderCloseComplete"
		}));
	}

	/// <summary>
	/// The callback is cleared after it is invoked, so it runs at most once before this object is
	/// destroyed.
	/// </summary>
	private void OnColliderCloseComplete()
	{
		this.state = HighQuizPvnResultRankIn.STATE.EXIT;
		if (this.onCloseComplete != null)
		{
			this.onCloseComplete();
			this.onCloseComplete = null;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// The iTween value from 0 to 1 is scaled so that the backing sprite is at most 75% opaque.
	/// </summary>
	private void OnColliderUpdate(float param)
	{
		Color color = this.sprite_collider.color;
		color.a = 0.75f * param;
		this.sprite_collider.color = color;
	}
}
