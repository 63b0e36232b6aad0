/*
 * Shows the choice value as a circular sector of that many degrees, drawn as two meshes, with the
 * inner one at 35% of the radius.
 */
using UnityEngine;

namespace Quiz
{
	/// <summary>脳ブロックの選択肢クラス(角度).</summary>
	public class RightBrainAnswerButton_Angle : RightBrainAnswerButton_PrimitiveBase
	{
		#region constant variable.
		/// <summary>円を分割する数.</summary>
		private const int VERTEX_NUM = 30;
		#endregion

		#region public method.
		/// <summary>セットアップ.</summary>
		public override void Setup(RightBrain.SetupDataBase setupData)
		{
			base.Setup(setupData);

			RightBrain.SetupValueData valueData = (RightBrain.SetupValueData)setupData;
			// 30個の点用意して円形のメッシュを作っているので、0～29個の点で円を形成する.
			float radian = (float)valueData.value;
			// The value is used as degrees: 30 points are scaled by the fraction of a full circle,
			// with at least 3. A value of 90 gives ceil(7.5) = 8 points, while 10 gives 1, which
			// is raised to 3.
			int vertexNum = Mathf.Max(Mathf.CeilToInt((float)VERTEX_NUM * radian / 360.0f), 3);

			// 三角メッシュセットアップ.
			m_mainMesh.Setup(m_radius, vertexNum, m_mainColor, radian);
			m_subMesh.Setup(m_radius * 0.35f, vertexNum, m_subColor, radian);
		}
		#endregion
	}
}
