/*
 * Base behaviour for one answer choice: it holds the correct flag, forwards presses to the
 * callback from RightBrain and runs the entry and shuffle tweens. Awake caches the transform, the
 * required EX2D_Button and one sprite renderer. Initialize must come after the grid layout,
 * because it saves the current local position as the resting spot and moves the button off to the
 * side. After that, Setup and Play are called once per question, and subclasses override Setup to
 * draw their value.
 */
using UnityEngine;

namespace Quiz
{
	/// <summary>脳ブロックの選択肢クラス(ベース).</summary>
	[RequireComponent(typeof(EX2D_Button))]
	public class RightBrainAnswerButton : MonoBehaviour
	{
		#region member variable.
		// レイアウトアライメント、ボタンの色の切り替えはUIのスプライトとスプライトボーダータイプに対応する.
		/// <summary>EX2Dボタン.</summary>
		private EX2D_Button m_button = null;
		/// <summary>Button sprite.</summary>
		protected exSprite m_buttonSprite = null;
		/// <summary>Button border sprite.</summary>
		protected exSpriteBorder m_buttonBorder = null;

		/// <summary> 選択肢のボタン情報</summary>
		private System.Action<RightBrainAnswerButton> m_onClick;
		/// <summary> 正解フラグ</summary>
		private bool m_isCollect;

		/// <summary>Cached transform.</summary>
		protected Transform m_cachedTransform = null;

		/// <summary>Default position.</summary>
		private Vector3 m_defaultPos;
		/// <summary>Disp out position.</summary>
		private Vector3 m_dispOutPos;

		/// <summary>アニメーションID</summary>
		public enum AninationID
		{
			/// <summary>
			/// Entry moves the button from its off position back to its resting spot; ShuffleOut
			/// and ShuffleIn only scale it.
			/// </summary>
			Entry,	// 最初の出現アニメ.
			ShuffleOut,	// 出ていく.
			ShuffleIn,	// 入ってくる.
		}
		#endregion

		#region accessor
		/// <summary>Get EX2D_Button.</summary>
		public EX2D_Button Button
		{
			get { return m_button; }
		}

		/// <summary>isEnable.</summary>
		public bool IsEnabledButton
		{
			// Reads and writes EX2D_Button.ButtonEnable directly, so RightBrain's enable state is
			// the button's own.
			get { return m_button.ButtonEnable; }
			set { m_button.ButtonEnable = value; }
		}

		/// <summary>正解かどうか.</summary>
		public bool IsCollect
		{
			get { return m_isCollect; }
		}

		/// <summary>CachedTransform.</summary>
		public Transform CachedTransform
		{
			get { return m_cachedTransform; }
		}
		#endregion

		#region private, public method.
		/// <summary>Awake.</summary>
		protected virtual void Awake()
		{
			m_cachedTransform = this.transform;
			m_button = this.gameObject.GetComponent<EX2D_Button>();

			// Get sprite renderer components.
			m_buttonSprite = this.gameObject.GetComponent<exSprite>();
			// An exSpriteBorder is only looked up when no exSprite exists, so at most one of the
			// two fields is set; subclasses check both.
			if (m_buttonSprite == null)
			{
				m_buttonBorder = this.gameObject.GetComponent<exSpriteBorder>();
			}
		}
		/// <summary>Initialize.</summary>
		public virtual void Initialize(System.Action<RightBrainAnswerButton> onClick)
		{
			m_onClick = onClick;

			// Save position.
			m_dispOutPos = m_defaultPos = m_cachedTransform.localPosition;

			// Store disp out position.
			m_dispOutPos.x *= 4f;
			// The off position is the resting position with x multiplied by 4. An x of 120 becomes
			// 480, while a button at x 0 gets no horizontal move. The button waits there until the
			// Entry tween.
			m_cachedTransform.localPosition = m_dispOutPos;
		}

		/// <summary>セットアップ.</summary>
		public virtual void Setup(RightBrain.SetupDataBase setupData)
		{
			// Only the correct flag is kept here; subclasses read their value from the same data.
			m_isCollect = setupData.isCollect;
		}

		/// <summary>Click event.</summary>
		private void OnClick()
		{
			// Forwards to the callback from Initialize, which RightBrain sets to OnAnswer.
			m_onClick(this);
		}

		/// <summary>Play.</summary>
		public void Play(AninationID state, float time, float deley, System.Action onComplete)
		{
			// Entry tweens the local position to the saved resting spot with no delay. ShuffleOut
			// scales to 0.75 and ShuffleIn back to 1, both ignoring time scale, and each passes
			// onComplete to iTween.
			switch (state)
			{
				case AninationID.Entry:
					PlayEntry(time, deley, onComplete);
					break;
				case AninationID.ShuffleIn:
					PlayShuffleIn(time, deley, onComplete);
					break;
				case AninationID.ShuffleOut:
					PlayShuffleOut(time, deley, onComplete);
					break;
			}
		}

		/// <summary>Play entry.</summary>
		protected virtual void PlayEntry(float time, float deley, System.Action onComplete)
		{
			// Move animation.
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", m_defaultPos,
				"islocal", true,
				"time", time,
				"delay", 0f,
				"easetype", iTween.EaseType.easeInOutQuart,
				"oncomplete", onComplete,
				"absoluteapply", true,
				"absolutecomplete", true
			));
		}

		/// <summary>Play shuffle out.</summary>
		protected virtual void PlayShuffleOut(float time, float deley, System.Action onComplete)
		{
			// Scale animation.
			iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", new Vector3(0.75f, 0.75f, 1f),
				"time", time,
				"deley", deley,
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInCubic,
				"oncomplete", onComplete,
				"absoluteapply", true,
				"absolutecomplete", true
			));
		}

		/// <summary>Play shuffle in.</summary>
		protected virtual void PlayShuffleIn(float time, float deley, System.Action onComplete)
		{
			// Scale animation.
			iTween.ScaleTo(gameObject, iTween.Hash(
				"scale", Vector3.one,
				"time", time,
				"deley", deley,
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeOutCubic,
				"oncomplete", onComplete,
				"absoluteapply", true,
				"absolutecomplete", true
			));
		}
		#endregion
	}
}
