/*
 * Draws the answer value as a regular polygon with that many corners, plus a second polygon in the
 * sub colour whose sides sit OUT_LINE_SIZE further out. Initialize saves the mesh root's starting
 * position so that Setup can lower a triangle and put every other shape back in place.
 */
using System;

using UnityEngine;

namespace Quiz
{
	// ポリゴンが描ける白いシルエットだけのボタン(Boss, Hazard用)
	public class RightBrainAnswerButton_Polygon : RightBrainAnswerButton_PrimitiveBase
	{
		// Setting -------------------------------------------
		[SerializeField]
		private Transform m_meshRoot = null;

		//--------------------------------------------------------------------------
		private Vector3 m_defaultMeshPos;

		//--------------------------------------------------------------------------
		public override void Initialize( Action< RightBrainAnswerButton > onClick )
		{
			base.Initialize( onClick );

			m_defaultMeshPos = m_meshRoot.localPosition;
		}

		//--------------------------------------------------------------------------
		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );

			RightBrain.SetupValueData setupValueData = setupData as RightBrain.SetupValueData;

			Nullable< Quaternion > quaternion = null;

			if ( setupValueData.value == 4 )
			{
				// The first corner points straight up, so a square would stand as a diamond;
				// turning it 45° makes its sides axis-aligned.
				quaternion = Quaternion.AngleAxis( 45f, Vector3.forward );
			}

			m_mainMesh.Setup( m_radius, setupValueData.value, m_mainColor, dirRot: quaternion );

			// サブメッシュの大きさ -------
			float range = Mathf.PI / setupValueData.value;
			// width is the centre-to-side distance. Growing it by OUT_LINE_SIZE and scaling back
			// by ratio keeps the outline even along every side: n=4 and r=30 give width≈21.2,
			// ratio≈1.414 and a sub radius of about 38.5.
			float cos = Mathf.Cos( range );
			float width = m_radius * cos;

			float ratio = m_radius / width;
			m_subMesh.Setup( ( width + OUT_LINE_SIZE ) * ratio, setupValueData.value, m_subColor, dirRot: quaternion);
			// サブメッシュの大きさ -------

			//三角形
			if ( setupValueData.value == 3 )
			{
				Vector3 meshPos = m_defaultMeshPos;
				// With one corner up, the triangle's bounding box is centred r/4 above the origin.
				// Lowering it by 0.8·r/3 (8 for r=30) roughly offsets that.
				meshPos.y -= m_radius / setupValueData.value * 0.8f;
				m_meshRoot.localPosition = meshPos;
			}
			else
			{
				m_meshRoot.localPosition = m_defaultMeshPos;
			}
		}
	}	
}
