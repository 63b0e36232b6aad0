/*
 * Shows a battle message in a window. The window first collapses to zero height, then scales open,
 * types the text out, waits, and scales shut. Each stage starts from the previous stage's
 * completion callback. The caller's onComplete runs only after the closing scale finishes.
 */
using System;
using UnityEngine;


public class BattleMessageWindow : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_text;
	[SerializeField]
	private exSpriteBorder m_bg;

	public void Open(string message, Action onComplete, float openTime = 0.1f, float waitTime = 3.3333333f, float closeTime = 0.1f, float textSpeed = 1f)
	{
		Vector3 localScale = base.transform.localScale;
		localScale.y = 0f;
		base.transform.localScale = localScale;
		int num;
		int num2;
		// Measures the current text and the new message so the background can grow by the height
		// difference.
		this.m_text.GetPreBoundsSize(this.m_text.Text, out num, out num2);
		int num3;
		int num4;
		this.m_text.GetPreBoundsSize(message, out num3, out num4);
		// The background only ever grows. For example, if the old text is 40 high and the new one
		// 70, it adds 30; if the new one is 30 high, it adds 0.
		this.m_bg.height += Mathf.Max(num4 - num2, 0);
		// Cleared so the old text isn't visible while the window scales open; the typing animation
		// fills it in afterwards.
		this.m_text.Text = string.Empty;
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[] 
		{
			"y",
			1f,
			"islocal",
			true,
			"time",
			openTime,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			new Action(delegate()
			{
				Utils.PlayTextAnimation(this.m_text, message, delegate()
				{
					base.StartCoroutine(Utils.WaitForSecondsCallback(waitTime, delegate
					{
						iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
						{
							"y",
							0f,
							"islocal",
							true,
							"time",
							closeTime,
							"easetype",
							iTween.EaseType.linear,
							"oncomplete",
							onComplete,
							"absoluteapply",
							true,
							"absolutecomplete",
							true
						}));
					}));
				}, textSpeed);
			}),
			"absoluteapply",
			true,
			"absolutecomplete",
			true
		}));
	}
}
