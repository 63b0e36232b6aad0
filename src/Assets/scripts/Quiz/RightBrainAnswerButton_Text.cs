/*
 * Shows the answer as a system-font string. Setup copies the text from a SetupTextData, and
 * PlayEntry snaps it to full alpha. The shuffle-out and shuffle-in animations fade the text out
 * and back in over half of their time, on top of whatever the base class animates. Both fades run
 * as a named iTween value tween whose updates pass through SetTextAlpha.
 */
using System;

using UnityEngine;

namespace Quiz
{
	// 文字表示用のボタン
	public class RightBrainAnswerButton_Text : RightBrainAnswerButton 
	{
		[SerializeField]
		private SysFontText m_text = null;

		//--------------------------------------------------------------------------
		public override void Initialize( Action<RightBrainAnswerButton> onClick )
		{
			base.Initialize( onClick );

			m_text.Text = string.Empty;
		}

		public override void Setup( RightBrain.SetupDataBase setupData )
		{
			base.Setup( setupData );

			// setupData must be a SetupTextData; otherwise the cast yields null and the next line
			// throws.
			RightBrain.SetupTextData setupTextData = setupData as RightBrain.SetupTextData;
			m_text.Text = setupTextData.text;
		}


		// テキストのアルファ値を調整
		// 点滅処理によるアニメーションによって、
		// テキストのアルファ値が0になってしまうのを補正する
		private void SetTextAlpha( float alpha )
		{
			Color color  = m_text.FontColor;
			color.a      = alpha;
			m_text.FontColor = color;
			
			// マテリアルに指定した色情報を適応
			m_text.RefleshMaterialColor();
		}

		protected override void PlayEntry( float time, float deley, Action onComplete )
		{
			base.PlayEntry( time, deley, onComplete );

			// アルファ値を1にして完全に表示する
			SetTextAlpha( 1f );
		}

		protected override void PlayShuffleOut( float time, float deley, Action onComplete )
		{
			base.PlayShuffleOut( time, deley, onComplete );
		
			// For example, a time of 0.4 fades the text out over 0.2 seconds, ignoring the time
			// scale.
			PlayFadeOutText( time * 0.5f, deley );
		}

		protected override void PlayShuffleIn( float time, float deley, Action onComplete )
		{
			base.PlayShuffleIn( time, deley, onComplete );

			PlayFadeInText( time * 0.5f, deley, true );
		}

		//--------------------------------------------------------------------------
		private void PlayFadeInText( float time, float deley, bool isIgnoreTimeScale = true )
		{
			// The fade-in and fade-out share this tween name, so starting one stops the other and
			// the two never write the alpha at the same time.
			iTween.StopByName( this.gameObject, "TextAlpha" );
			iTween.ValueTo( this.gameObject, iTween.Hash(
				"name", "TextAlpha",
				"from", 0f,
				"to", 1f,
				"time", time,
				"delay", deley,
				"ignoretimescale", isIgnoreTimeScale,
				"easetype", iTween.EaseType.easeInQuint,
				"onupdate", new Action< float >( SetTextAlpha )
			) );
		}

		private void PlayFadeOutText( float time, float deley )
		{
			iTween.StopByName( this.gameObject, "TextAlpha" );
			iTween.ValueTo( this.gameObject, iTween.Hash(
				"name", "TextAlpha",
				"from", 1f,
				"to", 0f,
				"time", time,
				"delay", deley,
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeInQuint,
				"onupdate", new Action< float >( SetTextAlpha )
			) );
		}
	}	
}
