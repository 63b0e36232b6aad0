/*
 * Draws the answer value as a 30-vertex circle whose radius is value percent of m_radius, with an
 * outline circle OUT_LINE_SIZE wider. For example, value 50 and m_radius 30 give radii of 15 and
 * 21.
 */
using UnityEngine;

namespace Quiz
{
	// 白いシルエットのみのボタン(Boss, Hazard用)
	public class RightBrainAnswerButton_Size : RightBrainAnswerButton_PrimitiveBase
	{

		private const int VERTEX_NUM = 30;

		//--------------------------------------------------------------------------
		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );

			RightBrain.SetupValueData setupValueData = setupData as RightBrain.SetupValueData;

			float r = m_radius * setupValueData.value * 0.01f;
			m_mainMesh.Setup( r, VERTEX_NUM, m_mainColor );
			m_subMesh.Setup( r + OUT_LINE_SIZE, VERTEX_NUM, m_subColor );
		}
	}
}
