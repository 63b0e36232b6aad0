/*
 * Shows a friend-invitation popup that displays an invite count and the player's invite code, and
 * offers sharing by mail, LINE or Twitter. Open fills the texts, shows the LINE and Twitter
 * buttons only when those services report they can be used, and grows the background from zero to
 * full size. Close shrinks the background back to zero, then runs the caller's callback and
 * destroys the popup. The button handlers build the share text from GameString entries and the
 * player's invite code.
 */
using UnityEngine;
using System;
using SNS;

public class FriendInvoke : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		CLOSE
	}

	[SerializeField] private exSpriteFont text_num = null;
	[SerializeField] private SysFontText text_userId = null;
	[SerializeField] private exSprite m_BG = null;
	[SerializeField] private EX2D_Button m_ButtonMail = null;
	[SerializeField] private EX2D_Button m_ButtonLine = null;
	[SerializeField] private EX2D_Button m_ButtonTwitter = null;

	private Action m_OnCloseCompleteHandle = null;

	/// <summary>
	/// Starts as MAIN because MAIN is the first enum member and nothing else assigns it, so the
	/// first Close call is accepted.
	/// </summary>
	private STATE state;

	void Start()
	{

	}
	void Update()
	{

	}

	/// <summary>
	/// The callback passed here runs once, at the end of the close animation.
	/// </summary>
	public void Open(int invoke_user_num, Action onCloseCompleteHandle = null)
	{
		m_OnCloseCompleteHandle = onCloseCompleteHandle;

		text_num.text = string.Format(GameString.GetString("FRIEND_INVOKE_NUM"), invoke_user_num);
		text_num.Commit();

		text_userId.Text = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;

		m_ButtonLine.gameObject.SetActive(SNS.Line.IsUseEnable());
		m_ButtonTwitter.gameObject.SetActive(SNS.Twitter.IsUseEnable());

		// Vector3.forward is (0, 0, 1), so x and y start at zero while z stays at one, and the
		// tween below grows x and y to 1 over 0.25 seconds.
		m_BG.gameObject.transform.localScale = Vector3.forward;

		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
																		"x", 1
																		, "y", 1
																		, "islocal", true
																		, "time", 0.25f
																		));
	}

	public void Close()
	{
		// Once the state is CLOSE, later calls return at once, so repeated taps start only one
		// shrink and one Destroy.
		if (state != STATE.MAIN) return;
		state = STATE.CLOSE;

		iTween.ScaleTo(m_BG.gameObject, iTween.Hash(
																		"x", 0
																		, "y", 0
																		, "islocal", true
																		, "time", 0.25f
																		, "oncompletetarget", gameObject
																		, "oncomplete", (Action)(() => 
																		{
																			// The handle is cleared after it runs, so it cannot
																			// fire a second time.
																			if (m_OnCloseCompleteHandle != null)
																			{
																				m_OnCloseCompleteHandle();
																				m_OnCloseCompleteHandle = null;
																			}

																			Destroy(gameObject);
																		})
																		));
	}

	void OnPressedClose(EX2D_Button button)
	{
		Close();
	}

	void OnPressedMail(EX2D_Button button)
	{
		Native.ShowInvitationCodeView(text_userId.Text);
	}

	void OnPressedLine(EX2D_Button button)
	{
		string user_id = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;		
		string url = GameString.GetString("SNS_URL_ANDROID");
		string message = GameString.GetString("SNS_MESSAGE");
		// The third format argument is empty here; the Twitter handler fills that slot with a
		// hashtag instead.
		string text = string.Format(message, user_id, url, string.Empty);
		
		Line.PostMessage(text);
	}

	void OnPressedTwitter(EX2D_Button button)
	{
		string user_id = EL_Singleton<PlayersStatus>.GetInstance().InviteCode;
		string url = GameString.GetString("SNS_URL_ANDROID");
		string hashtag = GameString.GetString("SNS_TWITTER_HASHTAG");
		string message = GameString.GetString("SNS_MESSAGE");
		string text = string.Format(message, user_id, url, hashtag);

		Twitter.PostMessage(text, Twitter.FormatType.Invite);
	}
}
