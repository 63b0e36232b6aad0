/*
 * Represents one selectable point on the gold dungeon map: it wraps a group's data in a
 * Description, shows the badge matching the group's view state, holds an icon handed in by its
 * owner and raises OnSelected when its button is pressed. The owner must call Initialize before
 * GroupData or ChangeViewState is used, and may pool and reinitialize the same point for other
 * groups.
 */
using System;
using UnityEngine;

public class GoldDungeonMapPoint : MonoBehaviour
{
	public class Description
	{
		public GoldDungeonGroupList.Group groupData;

		/// <summary>
		/// Asset key for the group's icon: ic prefixed with gdi_, or null when there is no group
		/// data.
		/// </summary>
		public string GetIconPath()
		{
			if (this.groupData == null)
			{
				return null;
			}
			return "gdi_" + this.groupData.ic;
		}
	}

	private const float FORCUS_SCALE = 1.1f;

	private Transform m_transform;

	private Description m_description;

	private Transform m_iconTransform;

	[SerializeField]
	private GameObject m_newIcon;

	[SerializeField]
	private GameObject m_clearIcon;

	[SerializeField]
	private GameObject m_completeIcon;

	/// <summary>
	/// Starts as an empty delegate so OnPressed can invoke it without a null check.
	/// </summary>
	private Action<GoldDungeonMapPoint> m_onSelected = delegate
	{
	};

	public event Action<GoldDungeonMapPoint> OnSelected
	{
		add
		{
			this.m_onSelected = (Action<GoldDungeonMapPoint>)Delegate.Combine(this.m_onSelected, value);
		}
		remove
		{
			this.m_onSelected = (Action<GoldDungeonMapPoint>)Delegate.Remove(this.m_onSelected, value);
		}
	}

	/// <summary>
	/// Caches the component's transform on first access.
	/// </summary>
	private Transform T
	{
		get
		{
			Transform transform;
			return this.m_transform = (transform = (this.m_transform ?? this.transform));
		}
	}

	public Description description
	{
		get
		{
			return this.m_description;
		}
	}

	public Transform iconTransform
	{
		get
		{
			return this.m_iconTransform;
		}
	}

	public GoldDungeonGroupList.Group GroupData
	{
		get
		{
			return this.m_description.groupData;
		}
	}

	public void Initialize(Description description)
	{
		this.m_description = description;
		this.RefleshViewState();
	}

	public void ChangeViewState(int groupId, int viewState)
	{
		if (m_description.groupData.groupID == groupId)
		{
			m_description.groupData.viewState = viewState;
			RefleshViewState();
		}
	}

	/// <summary>
	/// Hides all badges, then shows at most one: view state 0 shows new, 2 shows clear and 3 shows
	/// complete. Any other value, or missing data, shows none.
	/// </summary>
	public void RefleshViewState()
	{
		InitializeViewStateIcon();
		if (m_description == null || m_description.groupData == null)
		{
			return;
		}
		if (m_description.groupData.viewState == 0 && m_newIcon != null)
		{
			m_newIcon.SetActive(true);
		}
		if (m_description.groupData.viewState == 2 && m_clearIcon != null)
		{
			m_clearIcon.SetActive(true);
		}
		if (m_description.groupData.viewState == 3 && m_completeIcon != null)
		{
			m_completeIcon.SetActive(true);
		}
	}

	private void InitializeViewStateIcon()
	{
		if (m_newIcon != null)
		{
			m_newIcon.SetActive(false);
		}
		if (m_clearIcon != null)
		{
			m_clearIcon.SetActive(false);
		}
		if (m_completeIcon != null)
		{
			m_completeIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Parents icon at this point's origin with unit scale and keeps it as the current icon.
	/// </summary>
	public void SetIcon(Transform icon)
	{
		m_iconTransform = icon;
		m_iconTransform.parent = T;
		m_iconTransform.localPosition = Vector3.zero;
		m_iconTransform.localScale = Vector3.one;
	}

	public void RemoveIcon()
	{
		UnityEngine.Object.Destroy(m_iconTransform.gameObject);
		m_iconTransform = null;
	}

	/// <summary>
	/// Shrinks the point to 75% of its current scale, then tweens it in local space to FORCUS_SCALE
	/// over time seconds with ease-in-out.
	/// </summary>
	public void InForcus(float time = 0f)
	{
		base.transform.localScale = new Vector3(base.transform.localScale.x * 0.75f, base.transform.localScale.y * 0.75f, 1f);
		iTween.ScaleTo(base.gameObject, iTween.Hash("x", FORCUS_SCALE, "y", FORCUS_SCALE, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "oncomplete", "ForcusComplete", "oncompletetarget", base.gameObject));
	}

	private void ForcusComplete()
	{
	}

	/// <summary>
	/// Button callback that raises OnSelected with this point.
	/// </summary>
	public void OnPressed(EX2D_Button button)
	{
		m_onSelected(this);
	}
}
