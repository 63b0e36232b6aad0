/*
 * Shows a guild event picture book window: counts collected cards, fills the header texts and
 * downloaded frame and banner textures, then creates the card list once and waits for it to load.
 * Open grows the window vertically from zero scale before allowing the back button; back shrinks
 * it, and OnCompleteCloseList, called by iTween when that ends, runs the close callback, hides the
 * window and pops the back button. The reward button opens the reward page in a notification when
 * a reward url was given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildEventPictBookWindow : GoldDungeonPictBookWindow
{
	[SerializeField]
	private EX2D_Button m_backButton;

	[SerializeField]
	private exSpriteBorder m_collectFrame;

	[SerializeField]
	private MeshRenderer m_DLcollectFrame;

	private Action m_pictBookCloseDelegate;

	private string m_rewardUrl;

	private string m_rewardTitle;

	/// <summary>
	/// False while the window is opening or closing so the back button cannot start a second close
	/// animation.
	/// </summary>
	private bool m_isBackButtonEnable;

	/// <summary>
	/// currentCount counts complete entries with collectStatus set and allCount is their total;
	/// both stay 0 when complete is null.
	/// </summary>
	public IEnumerator Initialize(Description description, Texture2D frameTexture, Texture2D collectFrameTexture, Texture2D barTexture, string rewardUrl = null, string rewardTitle = null, Action pictBookCloseDelegate = null)
	{
		m_description = description;
		int currentCount = 0;
		int allCount = 0;
		if (description.cardList.complete != null)
		{
			currentCount = 0;
			PictBookCardData[] complete = description.cardList.complete;
			foreach (PictBookCardData pictBookCardData in complete)
			{
				if (pictBookCardData.collectStatus)
				{
					currentCount++;
				}
			}
			allCount = description.cardList.complete.Length;
		}
		exSpriteFont currentCountFont = GetCurrentCountFont();
		if (currentCountFont != null)
		{
			currentCountFont.text = currentCount.ToString();
			currentCountFont.Commit();
		}
		exSpriteFont allCountFont = GetAllCountFont();
		if (allCountFont != null)
		{
			allCountFont.text = allCount.ToString();
			allCountFont.Commit();
		}
		exSpriteFont returnFont = GetReturnFont();
		if (returnFont != null)
		{
			returnFont.text = GameString.GetString("SYS_BACK");
			returnFont.Commit();
		}
		m_rewardUrl = rewardUrl;
		m_rewardTitle = rewardTitle;
		if (collectFrameTexture != null)
		{
			m_collectFrame.enabled = false;
			m_DLcollectFrame.material.mainTexture = collectFrameTexture;
		}
		Texture texture = m_description.topBanner;
		MeshRenderer topBannerRenderer = GetTopBannerRenderer();
		if (texture != null && topBannerRenderer != null)
		{
			topBannerRenderer.material.mainTexture = texture;
		}
		// Starts collapsed so the window stays invisible until Open grows it.
		base.transform.localScale = new Vector3(1f, 0f, 1f);
		// A null delegate keeps any one set earlier.
		if (pictBookCloseDelegate != null)
		{
			m_pictBookCloseDelegate = pictBookCloseDelegate;
		}
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_backButton);
		// The card list is made only once, so a later call updates texts and textures but does not
		// reload the cards.
		if (m_pictBookCardList == null)
		{
			UnityEngine.Object original = Resources.Load("Prefabs/Guild/GuildEventPictBookCardList");
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
			m_pictBookCardList = gameObject.GetComponent<GuildEventPictBookCardList>();
			m_pictBookCardList.transform.parent = base.transform;
			m_pictBookCardList.transform.localPosition = Vector3.zero;
			m_pictBookCardList.transform.localScale = Vector3.one;
			List<PictBookCardData> list = new List<PictBookCardData>();
			if (m_description.cardList.complete != null)
			{
				list.AddRange(m_description.cardList.complete);
			}
			// Waits for the card list's first load, so Initialize ends only after cards are bound
			// and its frame textures are set.
			yield return StartCoroutine(((GuildEventPictBookCardList)m_pictBookCardList).Init(0, allCount, list, new List<PictBookRewardData>(), frameTexture, barTexture));
		}
	}

	public override IEnumerator Open(float time = 0f)
	{
		base.gameObject.SetActive(true);
		base.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(base.gameObject, iTween.Hash("y", 1f, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
		yield return new WaitForSeconds(time);
		m_isBackButtonEnable = true;
	}

	protected override void OnPressed(EX2D_Button button)
	{
		// Buttons are told apart by GameObject name; other names are ignored.
		if (button.name == "PictBookBackButton" && m_isBackButtonEnable)
		{
			m_isBackButtonEnable = false;
			// OnCompleteCloseList runs on this object when the 0.3 second shrink ends.
			iTween.ScaleTo(base.gameObject, iTween.Hash("y", 0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncompletetarget", base.gameObject, "oncomplete", "OnCompleteCloseList"));
		}
		else
		{
			if (!(button.name == "RewardButton"))
			{
				return;
			}
			if (m_rewardUrl == null)
			{
				return;
			}
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
			string text = m_rewardTitle;
			if (string.IsNullOrEmpty(text))
			{
				// An empty or null title falls back to a localized default.
				text = GameString.GetString("PVN_EV_RULE");
			}
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_rewardUrl, text, true);
		}
	}

	private void OnCompleteCloseList()
	{
		if (m_pictBookCloseDelegate != null)
		{
			m_pictBookCloseDelegate();
		}
		m_isBackButtonEnable = true;
		base.gameObject.SetActive(false);
		// Pairs with the PushBackButton call in Initialize.
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_backButton);
	}
}
