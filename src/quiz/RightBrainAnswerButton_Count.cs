/*
 * Shows the choice value as that many small squares placed on random points of a position table.
 * Initialize resizes the square meshes and clones the mesh root up to 12 copies. Each Setup then
 * rotates the table at random, puts the first count copies on distinct points and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	/// <summary>脳ブロックの選択肢クラス(個数).</summary>
	public class RightBrainAnswerButton_Count : RightBrainAnswerButton_PrimitiveBase
	{
		#region constant variable.
		/// <summary>あらかじめ用意してある個数.</summary>
		private const int COUNT_MAX = 12;
		#endregion

		#region member variable.
		/// <summary>メッシュルート.</summary>
		[SerializeField]
		private Transform m_meshRoot;
		/// <summary>位置テーブルルート.</summary>
		[SerializeField]
		private Transform m_posTblRoot;
		/// <summary>ボタンの横幅から任意の大きさのメッシュを作るための係数.</summary>
		private float m_rate = 0f;

		/// <summary>描画に使うTransformリスト.</summary>
		private Transform[] m_transfromList = new Transform[COUNT_MAX];
		/// <summary>Default shader.</summary>
		private Shader m_defaultShader;
		#endregion

		#region private, public method
		/// <summary>Initialize.</summary>
		public override void Initialize(System.Action<RightBrainAnswerButton> onClick)
		{
			base.Initialize(onClick);

			// メッシュの魔改造.
			float meshSize = m_radius * 0.25f;
			float meshSubSize = meshSize + 12f;	// 見やすいように、個数の場合は線の太さを増やす.
			(m_mainMesh as RightBrainMeshSquare).Setup(meshSize, meshSize, m_mainColor);
			(m_subMesh as RightBrainMeshSquare).Setup(meshSubSize, meshSubSize, m_subColor);

			// 初期はTransformをそるために使う.
			m_defaultShader = m_mainMesh.renderer.material.shader;
			// The original root is slot 0, and the 11 clones share its parent, giving COUNT_MAX
			// transforms.
			m_transfromList[0] = m_meshRoot;
			// 足りない分は生成して増やす.
			for (int i = 1; i < COUNT_MAX; ++i)
			{
				Transform obj = ((GameObject)GameObject.Instantiate(m_meshRoot.gameObject)).transform;
				obj.parent = m_meshRoot.parent;
				Utils.InitTransform(obj);
				m_transfromList[i] = obj;
			}

			// Store rate.
			if (m_buttonSprite != null)
			{
				// m_rate is half the button's width-to-height ratio and stays 0 when neither
				// renderer is present; a 200 by 100 button gives 1.0.
				m_rate = (m_buttonSprite.width / m_buttonSprite.height) * 0.5f;
			}
			else if (m_buttonBorder != null)
			{
				m_rate = (m_buttonBorder.width / m_buttonBorder.height) * 0.5f;
			}
		}

		/// <summary>セットアップ.</summary>
		public override void Setup(RightBrain.SetupDataBase setupData)
		{
			base.Setup(setupData);

			// 渡された個数の分だけ表示.
			RightBrain.SetupValueData valueData = (RightBrain.SetupValueData)setupData;
			int count = valueData.value;
			// Values are clamped to 1 through 12, so 0 or less shows one square and 20 shows
			// twelve.
			if (count > COUNT_MAX)
			{
				count = COUNT_MAX;
			}
			else if (count <= 0)
			{
				count = 1;
			}

			//前後に隠れるのを防ぐ為に、ランダムに回転させる
			m_posTblRoot.localRotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward);

			// 使用場所を計算.
			List<int> list = new List<int>();
			// Points are chosen without repeats: each pick removes its index from the list, so two
			// squares never share a point. The table needs at least 12 children for these indexes.
			for(int i = 0; i < COUNT_MAX;i++)
			{
				list.Add(i);
			}

			// 渡された個数の分だけ表示.
			for (int i = 0; i < count; ++i)
			{
                int randValue = Random.Range(0, list.Count - 1);

				// Get position.
				Transform trans = m_posTblRoot.GetChild(list[(randValue)]);
                list.RemoveAt(randValue);

				// Move given buttton.
				Transform target = m_transfromList[i];
				target.gameObject.SetActive(true);
				target.position = trans.position;

				// 形状を自分が持つ色に合わせる.
				var pos = target.localPosition;
				// x is scaled by 1 + m_rate to spread the points across a wide button; with m_rate
				// 1.0, a local x of 30 becomes 60.
				pos.x += (pos.x * m_rate);
				target.localPosition = pos;
				for (int j = 0; j < target.childCount; ++j)
				{
					Material material = target.GetChild(j).renderer.material;
					// Each child material gets the default shader back.
					material.shader = m_defaultShader;
				}
			}

			// Hide other buttton.
			for (int i = count; i < COUNT_MAX; ++i)
			{
				m_transfromList[i].gameObject.SetActive(false);
			}
		}
		#endregion
	}
}
