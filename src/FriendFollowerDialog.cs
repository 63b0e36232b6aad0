/*
 * Popup that presents friend-follow campaign data. It shows a title, a two-line warning, the
 * remaining reward count and an optional follow-block warning, with a banner downloaded by path.
 * After instantiating it, the caller passes the data and a close action to Initilize. The window
 * opens by scaling to full height once the banner loads, or at once when there is no banner.
 * Closing scales it back down and then OnCompleteCloseAnim destroys the object, frees the banner
 * and calls the close action. The buttons share text through SNS, open a detail page or copy text
 * to the clipboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendFollowerDialog : MonoBehaviour
{
	/// <summary>
	/// Stored by Initilize and called from OnCompleteCloseAnim.
	/// </summary>
	private Action m_onCloseAction;

	private FriendFollowData m_friendFollowData;

	/// <summary>
	/// Downloaded banner texture; freed through ReleaseTexture when the dialog closes.
	/// </summary>
	private Texture2D m_friendFollowImage;

	[SerializeField]
	private GameObject m_windowRoot;

	[SerializeField]
	private GameObject m_shareRoot;

	[SerializeField]
	private exSprite m_colliderSprite;

	[SerializeField]
	private exSpriteFont m_titleFont;

	[SerializeField]
	private exSpriteFont m_rewardFont;

	[SerializeField]
	private SysFontText m_rewardCountText;

	[SerializeField]
	private exSpriteFont m_warningFont;

	[SerializeField]
	private exSpriteFont m_detailFont1;

	[SerializeField]
	private exSpriteFont m_detailFont2;

	[SerializeField]
	private Renderer m_bannerImageRendere;

	private static Action dwl;

	/// <summary>
	/// For example, topImage "abc" gives "/friend/friendFollow/abc.png".
	/// </summary>
	private readonly string FRIEND_FOLLOW_IMAGE_PATH_FORMAT = "/friend/friendFollow/{0}.png";

	private readonly Vector3 DEFAULT_SHARE_ROOT_POSITION = new Vector3(0f, -220f, 0f);

	/// <summary>
	/// Slightly higher than the default share-root position, used while the follow-block warning is
	/// shown.
	/// </summary>
	private readonly Vector3 FOLLOWBLOCK_SHARE_ROOT_POSITION = new Vector3(0f, -207.2f, 0f);

	private void Start()
	{
		// The window starts collapsed to zero height, and the backdrop starts transparent and
		// fades to half alpha.
		this.m_windowRoot.transform.localScale = new Vector3(1f, 0f, 1f);
		this.m_colliderSprite.color = new Color(1f, 1f, 1f, 0f);
		this.PlayFade(0.5f);
	}

	private void Update()
	{
	}

	public void Initilize(FriendFollowData data, Action _onCloseAction)
	{
		// Null data destroys the dialog at once; the close action passed here is not stored, so it
		// is not called.
		if (data == null)
		{
			this.OnCompleteCloseAnim();
			return;
		}
		this.m_friendFollowData = data;
		this.m_onCloseAction = _onCloseAction;
		this.InitializeDisplay();
	}

	private void InitializeDisplay()
	{
		if (!string.IsNullOrEmpty(this.m_friendFollowData.dialogTitle) && this.m_titleFont != null)
		{
			this.m_titleFont.text = this.m_friendFollowData.dialogTitle;
		}
		if (!string.IsNullOrEmpty(this.m_friendFollowData.warningText))
		{
			// "@@" acts as a line break: "A@@B" puts "A" in m_detailFont1 and "B" in
			// m_detailFont2, and any third part is ignored.
			string[] array = this.m_friendFollowData.warningText.Replace("@@", "\n").Split(new char[]
			{
				'\n'
			});
			if (array.Length > 0 && !string.IsNullOrEmpty(array[0]) && this.m_detailFont1 != null)
			{
				this.m_detailFont1.text = array[0];
			}
			if (array.Length > 1 && !string.IsNullOrEmpty(array[1]) && this.m_detailFont2 != null)
			{
				this.m_detailFont2.text = array[1];
			}
		}
		if (this.m_rewardFont != null)
		{
			this.m_rewardFont.text = GameString.GetString("FRIEND_FOLLOW_REWARD_COUNT");
		}
		if (this.m_rewardCountText != null)
		{
			// The remaining reward count is filled into the localized format string.
			this.m_rewardCountText.Text = string.Format(GameString.GetString("FRIEND_FOLLOW_REWARD_REMAIN_NUM"), this.m_friendFollowData.rewardCount);
		}
		// Follow-block mode shows the warning and moves the share buttons to their alternate
		// position.
		if (this.m_friendFollowData.isFollowBlock)
		{
			if (this.m_warningFont != null)
			{
				this.m_warningFont.text = GameString.GetString("FRIEND_FOLLOW_FOLLOW_BLOCK_WARNING");
				this.m_warningFont.gameObject.SetActive(true);
			}
			if (this.m_shareRoot != null)
			{
				this.m_shareRoot.transform.localPosition = this.FOLLOWBLOCK_SHARE_ROOT_POSITION;
			}
		}
		else
		{
			if (this.m_warningFont != null)
			{
				this.m_warningFont.gameObject.SetActive(false);
			}
			if (this.m_shareRoot != null)
			{
				this.m_shareRoot.transform.localPosition = this.DEFAULT_SHARE_ROOT_POSITION;
			}
		}
		// With a banner, opening waits for the download callback; without one, the window opens
		// now.
		if (!string.IsNullOrEmpty(this.m_friendFollowData.topImage))
		{
			List<string> list = new List<string>(1);
			list.Add(string.Format(this.FRIEND_FOLLOW_IMAGE_PATH_FORMAT, this.m_friendFollowData.topImage));
			NetworkRequestManager.GetInstance().requestImagesByPath(list, new NetworkRequestManager.RecievedAllTextures(this.OnCompleteImageRequest), 0, false);
		}
		else
		{
			this.PlayOpenAnimation();
		}
	}

	private void OnCompleteImageRequest(int result, Texture2D[] texArray)
	{
		// A failed or empty download closes the dialog instead of opening it.
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			this.OnCompleteCloseAnim();
			return;
		}
		this.m_friendFollowImage = texArray[0];
		this.m_bannerImageRendere.material.mainTexture = this.m_friendFollowImage;
		this.PlayOpenAnimation();
	}

	private void OnPressClose(EX2D_Button button)
	{
		// iTween calls OnCompleteCloseAnim on this object once the 0.2s collapse finishes, while
		// the backdrop fades out at the same time.
		iTween.ScaleTo(this.m_windowRoot, iTween.Hash(new object[]
		{
			"y",
			0f,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeInQuad,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"OnCompleteCloseAnim"
		}));
		this.PlayFade(0f);
	}

	private void OnPressedTwitter(EX2D_Button button)
	{
		if (!string.IsNullOrEmpty(this.m_friendFollowData.twitterAppText))
		{
			SNS.Twitter.PostMessage(this.m_friendFollowData.twitterAppText, SNS.Twitter.FormatType.Invite);
		}
	}

	private void OnPressedLine(EX2D_Button button)
	{
		if (!string.IsNullOrEmpty(this.m_friendFollowData.lineAppText))
		{
			SNS.Line.PostMessage(this.m_friendFollowData.lineAppText);
		}
	}

	private void OnPressedDetailInfo(EX2D_Button button)
	{
		if (!string.IsNullOrEmpty(this.m_friendFollowData.detailInfoUrl))
		{
			// The Notification prefab is instantiated before NotificationManager opens the
			// host-prefixed URL.
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + this.m_friendFollowData.detailInfoUrl, this.m_friendFollowData.dialogTitle, true);
		}
	}

	private void OnPressedCopy(EX2D_Button button)
	{
		if (!string.IsNullOrEmpty(this.m_friendFollowData.copyText))
		{
			Native.PostClipboard(this.m_friendFollowData.copyText, null);
		}
		// The copy confirmation appears even when there was no text to copy.
		this.OnEndCopy();
	}

	private void OnEndCopy()
	{
		Utils.ShowSimpleOkDialog(GameString.GetString("SYSTEM_COPY_ACTION"), delegate
		{
		});
	}

	private void PlayOpenAnimation()
	{
		iTween.ScaleTo(this.m_windowRoot, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeInQuad
		}));
	}

	private void PlayFade(float targetAlphaRatio)
	{
		// Activates the backdrop, then tweens its alpha to the target over 0.2s.
		if (this.m_colliderSprite == null)
		{
			return;
		}
		this.m_colliderSprite.gameObject.SetActive(true);
		iTween.ColorTo(this.m_colliderSprite.gameObject, iTween.Hash(new object[]
		{
			"a",
			targetAlphaRatio,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeInQuad
		}));
	}

	private void ReleaseTexture()
	{
		Utils.DestroyTexture(this.m_friendFollowImage);
	}

	private void OnCompleteCloseAnim()
	{
		// Unity's Destroy takes effect at the end of the frame, so the texture release and the
		// close action still run.
		UnityEngine.Object.Destroy(base.gameObject);
		this.ReleaseTexture();
		if (this.m_onCloseAction != null)
		{
			this.m_onCloseAction();
		}
	}
}
