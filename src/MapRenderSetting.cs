/*
 * Holds inspector-set fog settings for a map (color, mode, start and end distance, on/off) and
 * exposes them as read-only properties; nothing here applies them to rendering.
 */
using UnityEngine;

public class MapRenderSetting : MonoBehaviour 
{
	[SerializeField]
	private Color m_fogColor = new Color(0f,0f,0f,1f);
	[SerializeField]
	private FogMode m_FogMode = FogMode.Linear;
	[SerializeField]
	private float m_fogStartDistance;
	[SerializeField]
	private float m_fogEndDistance;
	[SerializeField]
	private bool m_isEnableFog = false;

	public Color FogColor
	{
		get
		{
			return m_fogColor;
		}
	}

	public FogMode SelectFogMode
	{
		get
		{
			return m_FogMode;
		}
	}

	public float FogStartDistance
	{
		get
		{
			return m_fogStartDistance;
		}
	}

	public float FogEndDistance
	{
		get
		{
			return m_fogEndDistance;
		}
	}

	public bool IsEnableFog
	{
		get
		{
			return m_isEnableFog;
		}
	}
}
