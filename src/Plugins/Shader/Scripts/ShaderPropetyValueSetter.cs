/*
 * Drives material shader properties from a Transform's values every frame. Each Setting names a
 * material slot on this object's MeshRenderer, a property name, a value type and a target
 * Transform. Start binds a setting's material only when the target is set, the slot index is in
 * range and the material has the property. Update then writes the target's values to every bound
 * material. Float and Int read localPosition.x, while Color and Vector4 read localPosition x, y
 * and z plus localScale.x as the fourth component.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class ShaderPropetyValueSetter : MonoBehaviour
{
	public enum Type
	{
		Float,
		Color,
		Int,
		Vector4,
	};

	[System.Serializable]
	class Setting
	{
		public int              materialElementNo = 0;
		public string           propetyName = string.Empty;
		public Type             type = Type.Float;
		public Transform        valueTarget = null;
		[System.NonSerialized]
		public Material         material = null;
	};

	[SerializeField]
	private Setting[]           m_settings;
	private MeshRenderer        m_meshRenderer = null;

	void Awake()
	{
		m_meshRenderer = GetComponent<MeshRenderer>();
	}

	// Use this for initialization
	void Start ()
	{
		if ( m_settings == null || m_settings.Length == 0 )
		{
			return;
		}

		for ( int i = 0, max = m_settings.Length; i < max; i++ )
		{
			Setting setting = m_settings[ i ];

			if ( setting.valueTarget == null )
			{
				continue;
			}

			if ( setting.materialElementNo >= 0 && setting.materialElementNo < m_meshRenderer.materials.Length )
			{
				// Reading materials gives this renderer its own material instances, so the values
				// set in Update affect only this object.
				Material material = m_meshRenderer.materials[ setting.materialElementNo ];

				if ( material == null )
				{
					continue;
				}

				if ( material.HasProperty( setting.propetyName ) == true )
				{
					setting.material = material;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( m_settings == null || m_settings.Length == 0 )
		{
			return;
		}

		for ( int i = 0, max = m_settings.Length; i < max; i++ )
		{
			Setting setting = m_settings[ i ];

			if ( setting.material == null )
			{
				continue;
			}

			if ( setting.material.HasProperty( setting.propetyName ) == false )
			{
				continue;
			}

			switch ( setting.type )
			{
				case Type.Float:
					{
						setting.material.SetFloat( setting.propetyName, setting.valueTarget.localPosition.x );
					}
					break;

				case Type.Color:
					{
						Vector3 localPosition = setting.valueTarget.localPosition;

						// Each component is floored and cast to byte, then converted to a 0–1
						// color. For example, x = 128.9 floors to 128, which becomes about 0.502.
						Color color = new Color32( ( byte )Mathf.FloorToInt( localPosition.x ), ( byte )Mathf.FloorToInt( setting.valueTarget.localPosition.y ),
													( byte )Mathf.FloorToInt( setting.valueTarget.localPosition.z ), ( byte )Mathf.FloorToInt( setting.valueTarget.localScale.x )
												 );
						setting.material.SetColor( setting.propetyName, color );
					}
					break;

				case Type.Int:
					{
						// Floors the x position, so 2.9 gives 2 and -0.5 gives -1.
						setting.material.SetInt( setting.propetyName, Mathf.FloorToInt( setting.valueTarget.localPosition.x ) );
					}
					break;

				case Type.Vector4:
					{
						Vector3 localPosition = setting.valueTarget.localPosition;
						Vector4 vector        = new Vector4( localPosition.x, setting.valueTarget.localPosition.y, setting.valueTarget.localPosition.z, setting.valueTarget.localScale.x );
						setting.material.SetVector( setting.propetyName, vector );
					}
					break;
			}
		}
	}
}
