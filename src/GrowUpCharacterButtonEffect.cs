/*
 * Shows one of three state children (COMPLETE, ACTIVE or DISABLE) to match a node status. It also
 * spawns the release effect prefab and tells the caller how long to wait. SetGrowUpEffectPrefab
 * and Initialize must run before the other methods, which skip any child or prefab that is null.
 */
using UnityEngine;

public class GrowUpCharacterButtonEffect : MonoBehaviour
{
	private static readonly Vector3 GROW_UP_EFFECT_LOCAL_POSISION = new Vector3(0f, 0f, -50f);

	private static readonly string NAME_COMPLETE = "COMPLETE";

	private static readonly string NAME_ACTIVE = "ACTIVE";

	private static readonly string NAME_DISABLE = "DISABLE";

	private GameObject m_growUpEffectPrefab;

	private GameObject m_complete;

	private GameObject m_active;

	private GameObject m_disable;

	public void SetGrowUpEffectPrefab(GameObject prefab)
	{
		m_growUpEffectPrefab = prefab;
	}

	public void Initialize()
	{
		m_complete = base.gameObject.FindChildWithAll(NAME_COMPLETE);
		m_active = base.gameObject.FindChildWithAll(NAME_ACTIVE);
		m_disable = base.gameObject.FindChildWithAll(NAME_DISABLE);
	}

	/// <summary>
	/// Each known status shows exactly one child. Any other value leaves the current visibility
	/// unchanged.
	/// </summary>
	public void SetStatus(GrowUpCharacterBoardData.Node.Status status)
	{
		switch (status)
		{
		case GrowUpCharacterBoardData.Node.Status.LOCK:
			SafeSetActive(m_complete, false);
			SafeSetActive(m_active, false);
			SafeSetActive(m_disable, true);
			break;
		case GrowUpCharacterBoardData.Node.Status.ACTIVE:
			SafeSetActive(m_complete, false);
			SafeSetActive(m_active, true);
			SafeSetActive(m_disable, false);
			break;
		case GrowUpCharacterBoardData.Node.Status.COMPLETE:
			SafeSetActive(m_complete, true);
			SafeSetActive(m_active, false);
			SafeSetActive(m_disable, false);
			break;
		}
	}

	public void SetActiveAll(bool isActive)
	{
		SafeSetActive(m_complete, isActive);
		SafeSetActive(m_active, isActive);
		SafeSetActive(m_disable, isActive);
	}

	/// <summary>
	/// The clone is placed at local z -50, in front of the button, and a sound is played. The wait
	/// is the effect's destroy time minus 0.2 seconds, never below zero. For example, 1.5 gives 1.3
	/// and 0.1 gives 0. Without a OneShotEffect component, the effect is still spawned but 0 is
	/// returned.
	/// </summary>
	public float PlayGrowUpEffect()
	{
		if (m_growUpEffectPrefab == null)
		{
			return 0f;
		}
		GameObject gameObject = (GameObject)Object.Instantiate(m_growUpEffectPrefab);
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = GROW_UP_EFFECT_LOCAL_POSISION;
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha, 5);
		OneShotEffect component = gameObject.GetComponent<OneShotEffect>();
		if (component == null)
		{
			return 0f;
		}
		float b = component.destroy_time - 0.2f;
		return Mathf.Max(0f, b);
	}

	private void SafeSetActive(GameObject gameObject, bool enable)
	{
		if (!(gameObject == null))
		{
			gameObject.SetActive(enable);
		}
	}
}
