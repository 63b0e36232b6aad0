/*
 * Shows an answer value as sprite-font digits on a quiz answer button. Initialize blanks the text
 * and gives its renderer an alpha-blend shader. Setup writes the value from a SetupValueData and
 * hides it with alpha 0. PlayEntry starts the base entry animation and then makes the digits fully
 * opaque. Every alpha change in this class goes through SetAlpha.
 */
using System;

using UnityEngine;

namespace Quiz
{
	// 数字表示のボタン(Battleの敵装備力比用)
	public class RightBrainAnswerButton_Number : RightBrainAnswerButton
	{
		[SerializeField]
		private exSpriteFont m_spriteFont = null;

		//--------------------------------------------------------------------------
		public override void Initialize( Action< RightBrainAnswerButton > onClick )
		{
			base.Initialize( onClick );

			// The digits stay blank until Setup supplies a value.
			m_spriteFont.text = string.Empty;
			m_spriteFont.renderer.material.shader = Shader.Find( "ex2D/No Flash/Alpha Blend" );
		}

		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );

			// setupData must be a SetupValueData; for any other type the as-cast gives null and
			// the next line throws a NullReferenceException.
			RightBrain.SetupValueData setupValueData = setupData as RightBrain.SetupValueData;
			m_spriteFont.text = setupValueData.value.ToString();

			SetAlpha( 0f );
		}

		protected override void PlayEntry( float time, float deley, Action onComplete )
		{
			base.PlayEntry( time, deley, onComplete );

			SetAlpha( 1f );
		}

		protected override void PlayShuffleOut( float time, float deley, Action onComplete )
		{
			base.PlayShuffleOut( time, deley, onComplete );
		}

		protected override void PlayShuffleIn( float time, float deley, Action onComplete )
		{
			base.PlayShuffleIn( time, deley, onComplete );
		}

		//--------------------------------------------------------------------------
		private void PlayFadeIn( float time, float deley, bool isIgnoreTimeScale = true )
		{
			iTween.StopByName( this.gameObject, "TextAlpha" );
			// The fixed tween name lets the StopByName call above cancel a fade still running on
			// this object before a new one starts.
			iTween.ValueTo( this.gameObject, iTween.Hash(
				"name", "TextAlpha",
				"from", 0f,
				"to", 1f,
				"time", time,
				"deley", deley,
				"ignoretimescale", isIgnoreTimeScale,
				"easetype", iTween.EaseType.easeInQuint,
				"onupdate", new Action< float >( SetAlpha )
			) );
		}

		private void PlayFadeOut( float time, float deley )
		{
			iTween.StopByName( this.gameObject, "TextAlpha" );
			iTween.ValueTo( this.gameObject, iTween.Hash(
				"name", "TextAlpha",
				"from", 1f,
				"to", 0f,
				"time", time,
				"deley", deley,
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuint,
				"onupdate", new Action< float >( SetAlpha )
			) );
		}

		private void SetAlpha( float alpha )
		{
			Color color = m_spriteFont.topColor;
			color.a = alpha;
			// The alpha is combined with topColor's RGB and written to both gradient ends, so any
			// separate bottom colour is replaced by the top one. Commit applies the change to the
			// font.
			m_spriteFont.topColor = m_spriteFont.botColor = color;
			m_spriteFont.Commit();
		}
	}	
}
