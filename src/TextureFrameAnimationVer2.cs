/*
 * Plays a sprite-sheet animation by stepping the material's main texture offset through a grid of
 * m_xDiv by m_yDiv cells. Start builds the cell offsets and shows the start frame. Update waits
 * m_offsetSec once, then moves on one cell every m_speedSec and wraps back to the first cell. If a
 * camera name is set, playback pauses while the matching battle or UI camera is inactive.
 */
using UnityEngine;

public class TextureFrameAnimationVer2 : MonoBehaviour
{
	[SerializeField]
	private float       m_offsetSec = 0.0f;

	[SerializeField]
	private int         m_xDiv = 1;
	[SerializeField]
	private int         m_yDiv = 1;

	[SerializeField]
	private float       m_speedSec = 0.1f;

	[SerializeField]
	private int         m_startFrameNum = 1;

	[SerializeField]
	private string      m_targetCameraName = string.Empty;

	private Material    m_material = null;

	private float       m_time = 0;

	private const int   DIV_MAX = 64;

	private Vector2[]   m_offsets = null;

	private int         m_currentIndex = 0;

	private bool        m_isFinishedOffsetSec = false;

	private Camera      m_targetCamera = null;

	void Start ()
	{
		m_time = 0;

		var r = GetComponent<Renderer>();
		// With no renderer or material there is nothing to animate, so the component removes
		// itself.
		if ( r == null || r.material == null )
		{
			Destroy( this );
			return;
		}

		// Uses the renderer's own material instance, so scale and offset changes stay on this
		// object.
		m_material = r.material;

		// Grid counts outside 1..64 fall back to a single cell.
		if ( m_xDiv <= 0 || m_xDiv > DIV_MAX )
		{
			m_xDiv = 1;
		}

		if ( m_yDiv <= 0 || m_yDiv > DIV_MAX )
		{
			m_yDiv = 1;
		}

		float xDiv = 1.0f / m_xDiv;
		float yDiv = 1.0f / m_yDiv;

		Vector2 dstScale = new Vector2(xDiv, yDiv);
		m_material.SetTextureScale("_MainTex", dstScale);

		m_offsets = new Vector2[ m_xDiv * m_yDiv ];

		for ( int j = 0; j < m_yDiv; j++ )
		{
			for ( int i = 0; i < m_xDiv; i++ )
			{
				// Cells run left to right, then top to bottom. The v origin is at the bottom, so
				// row j sits at 1 - (j+1)/yDiv. With a 4x2 grid, index 5 is column 1 of row 1, at
				// offset (0.25, 0).
				m_offsets[ j * m_xDiv + i ] = new Vector2( xDiv * i, 1.0f - yDiv * ( j + 1 ) );
			}
		}

		// m_startFrameNum counts from 1; values outside the grid leave the first cell showing.
		if ( m_startFrameNum - 1 < m_offsets.Length && m_startFrameNum > 0 )
		{
			m_currentIndex = m_startFrameNum - 1;
		}

		m_material.SetTextureOffset("_MainTex", m_offsets[ m_currentIndex ]);

		if ( m_offsetSec <= 0 )
		{
			m_isFinishedOffsetSec = true;
		}

		InitializeTargetCameraInfo();
	}

	private void InitializeTargetCameraInfo()
	{
		if ( string.IsNullOrEmpty( m_targetCameraName ) == true )
		{
			return;
		}

		if ( EL_Singleton<GameManager>.IsValid() == false )
		{
			return;
		}

		// Searches children of the battle camera first, inactive ones included, then those of the
		// UI camera; the first camera whose name contains the text is used. With no match,
		// playback never pauses.
		Camera[] cameras = EL_Singleton<GameManager>.I.BattleCamera.GetComponentsInChildren<Camera>( true );
		if ( cameras != null && cameras.Length > 0 )
		{
			for ( int i = 0; i < cameras.Length; i++ )
			{
				if ( cameras[ i ].name.Contains( m_targetCameraName ) == true )
				{
					m_targetCamera = cameras[ i ];
					return;
				}
			}
		}

		cameras = EL_Singleton<GameManager>.I.UICamera.GetComponentsInChildren<Camera>( true );
		if ( cameras != null && cameras.Length > 0 )
		{
			for ( int i = 0; i < cameras.Length; i++ )
			{
				if ( cameras[ i ].name.Contains( m_targetCameraName ) == true )
				{
					m_targetCamera = cameras[ i ];
					return;
				}
			}
		}
	}

	void Update ()
	{
		// While the target camera is inactive or disabled, time does not build up either, so
		// playback resumes where it stopped.
		if ( m_targetCamera != null && m_targetCamera.isActiveAndEnabled == false )
		{
			return;
		}

		if ( m_isFinishedOffsetSec == false && m_time > m_offsetSec )
		{
			m_time = 0;

			m_isFinishedOffsetSec = true;

			ChangeTextureOffset();
		}

		if ( m_isFinishedOffsetSec == true && m_time > m_speedSec )
		{
			m_time = 0;

			ChangeTextureOffset();
		}

		// Time is added after the checks, so a frame change happens on the first frame after the
		// elapsed time exceeds the interval.
		m_time += Time.deltaTime;
	}

	private void ChangeTextureOffset()
	{
		m_currentIndex++;

		if ( m_currentIndex >= m_offsets.Length )
		{
			m_currentIndex = 0;
		}

		m_material.SetTextureOffset("_MainTex", m_offsets[ m_currentIndex ]);
	}
}
