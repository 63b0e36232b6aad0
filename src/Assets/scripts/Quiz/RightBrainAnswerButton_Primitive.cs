/*
 * Base class for answer buttons drawn as two vertex-coloured meshes. Initialize derives a shared
 * radius from the button sprite, or from the border when there is no sprite, and prepares both
 * meshes. Subclasses then build the shapes in Setup from m_radius and the two colours.
 */
using System;

using UnityEngine;

namespace Quiz
{
	// 原色シルエットのスーパークラス(Boss, Hazard, Rapid用)
	public class RightBrainAnswerButton_PrimitiveBase : RightBrainAnswerButton
	{
		protected const float OUT_LINE_SIZE = 6f;

		//--------------------------------------------------------------------------
		[SerializeField]
		protected RightBrainMesh m_mainMesh = null;

		[SerializeField]
		protected RightBrainMesh m_subMesh = null;

		[SerializeField]
		protected Color m_mainColor = new Color( 0f, 1f, 0.5f );

		[SerializeField]
		protected Color m_subColor = new Color( 1f, 0.2f, 0.5f );

		//--------------------------------------------------------------------------
		protected float m_radius;

		//--------------------------------------------------------------------------
		public override void Initialize( Action< RightBrainAnswerButton > onClick )
		{
			base.Initialize( onClick );

			if ( m_buttonSprite != null )
			{
				// The radius is 30% of the shorter side, so a 200×100 sprite gives 30. With
				// neither a sprite nor a border, the radius stays 0.
				m_radius = Mathf.Min( m_buttonSprite.width, m_buttonSprite.height ) * 0.3f;
			}
			else if ( m_buttonBorder != null )
			{
				m_radius = Mathf.Min( m_buttonBorder.width, m_buttonBorder.height ) * 0.3f;
			}

			m_mainMesh.Initialize();
			m_subMesh.Initialize();
		}

		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );
		}


		public void OverrideMeshColor( Color mainColor, Color subColor )
		{
			m_mainColor = mainColor;
			m_subColor = subColor;
		}
	}	
}
