/*
 * Shows each choice as a gear image picked by sprite name from the sprite's own atlas.
 */
using UnityEngine;

namespace Quiz
{
	/// <summary>脳ブロックの選択肢クラス(ギア).</summary>
	public class RightBrainAnswerButton_Gear : RightBrainAnswerButton
	{
		#region private constantvariable

		private const string CHANGE_IMG_PATH = "RightBrain_Gear";//画像切り替え.

		#endregion

		#region member variable.

		[SerializeField]
		private exSprite m_changeImg;

		#endregion

		#region public method.

		/// <summary>Initialize.</summary>
		public override void Initialize(System.Action<RightBrainAnswerButton> onClick)
		{
			base.Initialize(onClick);
		}

		/// <summary>Setup.</summary>
		public override void Setup(RightBrain.SetupDataBase setupData)
		{
			base.Setup(setupData);

			// Set value.
			RightBrain.SetupValueData valueData = (RightBrain.SetupValueData)setupData;
			int value = valueData.value;

			// The correct choice always shows RightBrain_Gear0 whatever its value, while a wrong
			// choice with value 4 shows RightBrain_Gear4. In the Gear genre of RightBrain.Shuffle
			// the correct value is 1 and the wrong ones run from 2 upward.
			if(valueData.isCollect)
			{
				// 正解の間だけ0状態.
				m_changeImg.SetSprite(m_changeImg.atlas, m_changeImg.atlas.GetIndexByName(CHANGE_IMG_PATH + 0), false);
			}
			else
			{
				m_changeImg.SetSprite(m_changeImg.atlas, m_changeImg.atlas.GetIndexByName(CHANGE_IMG_PATH + value), false);
			}
		}

		#endregion
	}
}
