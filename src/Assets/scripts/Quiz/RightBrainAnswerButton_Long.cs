/*
 * Builds a tilted bar-shaped answer button from a percentage value: the value stretches the bar
 * from a quarter of the radius up to a cap, the outline mesh is a fixed margin larger, and the
 * random tilt range shrinks as the value grows.
 */
using System;

using UnityEngine;

namespace Quiz
{
	// 白いシルエットのみのボタン(Rapid用)
	public class RightBrainAnswerButton_Long : RightBrainAnswerButton_PrimitiveBase
	{
		private const float OUT_LINE_SIZE = 12f;
		private const float MIN_ANGLE = 20f;
		private const float MAX_ANGLE = 45f;

		private static readonly float MAX_WIDTH = 192f;

		//--------------------------------------------------------------------------
		[SerializeField]
		private Transform m_meshRoot = null;

		//--------------------------------------------------------------------------
		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );

			RightBrain.SetupValueData setupValueData = setupData as RightBrain.SetupValueData;

			// Value 50 gives param 0.5; values above 100 clamp to 1.
			float param = Mathf.Clamp01( ( float )( setupValueData.value ) * 0.01f );
			float width = m_radius * 0.25f;
			float reallyWidth = Mathf.Lerp( width, MAX_WIDTH, param );
			( ( RightBrainMeshSquare )m_mainMesh ).Setup( reallyWidth, width, m_mainColor );
			( ( RightBrainMeshSquare )m_subMesh ).Setup( reallyWidth + OUT_LINE_SIZE, width + OUT_LINE_SIZE, m_subColor );

			// Squaring param keeps tilt wide longer: at param 0.5, the limit is Lerp(45, 20, 0.25)
			// = 38.75 degrees.
			float maxAngleAxis = Mathf.Lerp( MAX_ANGLE, MIN_ANGLE, param * param );
			float angle = UnityEngine.Random.Range( -maxAngleAxis, maxAngleAxis );
			m_meshRoot.localRotation = Quaternion.AngleAxis( angle, Vector3.forward );
		}
	}
}
