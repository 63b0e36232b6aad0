/*
 * Shows the choice value as the brightness of one sprite, where a higher value gives a darker
 * grey.
 */
using UnityEngine;

namespace Quiz
{
	public class RightBrainAnswerButton_Dark_2 : RightBrainAnswerButton
    {
        #region member variable.

        [SerializeField]
        private exSprite m_Dark;

		#endregion

		#region public method.
		public override void Initialize(System.Action<RightBrainAnswerButton> onClick)
		{
			base.Initialize(onClick);
        }

        /// <summary>Setup.</summary>
        public override void Setup(RightBrain.SetupDataBase setupData)
        {
            base.Setup(setupData);

            RightBrain.SetupValueData valueData = (RightBrain.SetupValueData)setupData;

            // The value is read as hundredths of darkness: 30 gives 0.3 and a grey of 0.7, 0 gives
            // white and 100 gives black.
            float tmpDark = valueData.value / 100f;
            m_Dark.color = new Color(1.0f - tmpDark, 1.0f - tmpDark, 1.0f - tmpDark);
        }
        #endregion
    }
}
