/*
 * Shows a result-ad popup and reports when it closes. Initialize sets the textures, hides the
 * market button when it has no texture or store string, and scales the popup in from zero over 0.2
 * seconds. Both buttons stay disabled until the scale-in ends. The market button posts the ad ID
 * and opens the store; close destroys the popup and then runs the completion callback.
 */
using System;
using UnityEngine;

public class ResultAdDialog : MonoBehaviour
{

	[SerializeField] private GameObject m_adObject;

	[SerializeField] private EX2D_Button m_marketButton;
	[SerializeField] private EX2D_Button m_closeButton;
	
	private Action m_dialogCompleted;
	private int m_adID;
	private bool m_isSendGA;

	private string m_marketStr = string.Empty;
	private bool m_isMarketActive = true;

	public void Initialize(Texture2D _adTex, Texture2D _marketTex,Texture2D _closeTex,string marketStr,bool isSendGA,int adID,  Action _delegate)
	{
		m_adID = adID;
		m_isSendGA = isSendGA;
		// Both a button texture and a store string are needed for the market button to be shown.
		m_isMarketActive = (_marketTex != null) && !string.IsNullOrEmpty(marketStr);

		m_adObject.renderer.material.mainTexture = _adTex;

		if (m_isMarketActive)
		{
			m_marketButton.gameObject.renderer.material.mainTexture = _marketTex;
			m_marketButton.ButtonEnable = false;
		}
		else
		{
			m_marketButton.gameObject.SetActive(false);
		}

		m_closeButton.gameObject.renderer.material.mainTexture = _closeTex;

		m_marketStr = marketStr;
		m_dialogCompleted = _delegate;

		m_closeButton.ButtonEnable = false;

		this.gameObject.transform.localScale = new Vector3(0f,0f, 1);
		iTween.ScaleTo(this.gameObject , iTween.Hash(
			"x", 1,
			"y", 1,
			"time", 0.2f,
		    "islocal", true,
		    "easetype", iTween.EaseType.linear,
			"oncomplete", "OnInitializeComplete",
			"oncompletetarget", this.gameObject));

	}

	private void OnInitializeComplete()
	{
		if(m_isMarketActive)
		{
			m_marketButton.ButtonEnable = true;
		}
		m_closeButton.ButtonEnable = true;
	}

	/// <summary>
	/// <!-- リザルト広告用 -->
	/// Button EventListener
	/// </summary>
	private void OnPressedMarket()
	{
		if(m_isSendGA)
		{
			// The page view is sent only when the ad's flag asks for it; the ad post and store
			// launch always happen.
			Native.TrackPageView("/ad/" + m_adID);
		}
		EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.AD, m_adID.ToString() );

		Native.LaunchMarket(m_marketStr);
	}

	/// <summary>
	/// <!-- リザルト広告用 -->
	/// Button EventListener
	/// </summary>
	private void OnPressedClose()
	{
		if (m_isMarketActive)
		{
			m_marketButton.ButtonEnable = false;
		
		}
		m_closeButton.ButtonEnable = false;

		Destroy(this.gameObject);

		// The callback is cleared after use so that it runs only once.
		if (m_dialogCompleted != null)
		{
			m_dialogCompleted();
			m_dialogCompleted = null;
		}
	}
}
