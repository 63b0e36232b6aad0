/*
 * Plays a raid ranking reward popup that shows a banner texture, a rank number, either a month/day
 * date (DAILY) or an article sprite, and optionally a reward message, as a chain of iTween and
 * coroutine callbacks. initialize stores the settings and starts dialogStart. The title slides in,
 * and after 0.2 s either the message panel scales in and enables m_buttonOK, or the second OK
 * button scales in and enables itself. OnPressedOK disables both buttons and runs the matching
 * exit chain, which always ends in disappearTitles and then killSelf; killSelf destroys the object
 * and calls the optional destroy callback. Start disables both buttons so neither can be pressed
 * before its entry animation completes.
 */
using UnityEngine;
using System.Collections;

public class RaidRankingDialog : MonoBehaviour {

	[SerializeField]
	private GameObject m_titleBG;
	[SerializeField]
	private GameObject m_messageBG;
	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private exSprite m_article;
	[SerializeField]
	private SysFontText m_dateText;
	[SerializeField]
	private SysFontText m_messageText;
	[SerializeField]
	private exSpriteFont m_order;
	[SerializeField]
	private RaidRankNumberCtr m_rankNumberCtr;
	[SerializeField]
	private EX2D_Button m_buttonOK;
	[SerializeField]
	private EX2D_Button m_buttonOK2;

	public enum RewardType: int
    {
		DAILY = 0,
		TOTAL,
		SCORE,
		MAX
    }

	/// <summary>
	/// Chooses date or article sprite in dialogStart, and the message text in initialize.
	/// </summary>
	private RewardType				m_rewardType;

	/// <summary>
	/// True selects the message panel with m_buttonOK; false selects the second button path.
	/// </summary>
	private bool					m_isMessage;

	/// <summary>
	/// Set only for DAILY; other types leave it unchanged.
	/// </summary>
	private int						m_date;

	private OnGameObjectDestroy		m_gameObjectDestroy;

	// Use this for initialization
	void Start () {
		m_buttonOK.ButtonEnable = false;
		m_buttonOK2.ButtonEnable = false;
	}

	/// <summary>
	/// Invoked from killSelf once the exit animation has finished.
	/// </summary>
	public delegate void OnGameObjectDestroy();

	public void initialize(RewardType type, bool isMessage, int rank, int date, Texture2D tex, OnGameObjectDestroy _gameObjectDestroy = null)
	{
		m_rewardType = type;

		m_isMessage = isMessage;

		m_gameObjectDestroy = _gameObjectDestroy;

		m_order.text = GameString.GetString("RAID_PORTAL_ORDER");

		// The rank is always shown right-aligned at 0.4 scale.
		m_rankNumberCtr.setValue(rank, RaidRankNumberCtr.Align.ALIGN_RIGHT, 0.4f);

		if( m_rewardType == RewardType.DAILY )
		{
			m_date = date;
		}

		if (m_isMessage)
		{
			string message = string.Empty;
			switch( m_rewardType )
			{
			case RewardType.DAILY:
				message = GameString.GetString("PVN_EV_PRESENT");
				break;
			case RewardType.TOTAL:
				message = GameString.GetString("PVN_EV_PRESENT_TOTAL");
				break;
			case RewardType.SCORE:
				message = GameString.GetString("PVN_EV_PRESENT_SCORE");
				break;
			}
			m_messageText.Text = message;
		}

		m_banner.renderer.material.mainTexture = tex;

		StartCoroutine("dialogStart");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void initDate(int date)
	{
		// The date is packed in decimal as month then day in its last four digits: for example
		// 1123 gives month 11 and day 23.
		int month = (date / 100) % 100;
		int day = date % 100;

		m_article.enabled = false;

		m_dateText.enabled = true;
		
		m_dateText.Text = month.ToString() + GameString.GetString("SYS_MONTH") + day.ToString() + GameString.GetString("SYS_DAY");
	}

	private void dialogStart()
	{
		if( m_rewardType == RewardType.DAILY )
		{
			initDate( m_date );
		}
		else
		{
			m_dateText.enabled = false;
			m_article.enabled = true;
			// SCORE and the other non-daily type (TOTAL) pick different article sprites from the
			// same atlas.
			if( m_rewardType == RewardType.SCORE )
			{
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_ruikei"));
			}
			else
			{
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_kikan"));
			}
		}

		// iTween calls oncomplete by method name on this gameObject, so renaming any callback
		// method in these chains silently breaks the sequence.
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash("x", 0, "time", 0.5f,
                    "oncomplete", "appearTitleComplete", "oncompletetarget", gameObject));

		SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp);
	}

	private void appearTitleComplete()
	{
		StartCoroutine("appearRank",0.2f);
	}

	IEnumerator appearRank(float time)
	{
		yield return new WaitForSeconds(time);
		appearRankComplete();
	}

	private void appearRankComplete()
	{
		// Without a message, the second button appears almost at once, after 0.01 s.
		if(!m_isMessage)
		{
			StartCoroutine("appearSecondButton", 0.01f);
		}
		else
		{
			StartCoroutine("appearMessage", 0.5f);
		}
	}

	IEnumerator appearMessage(float time)
	{
		yield return new WaitForSeconds(time);
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.2f,
                    "oncomplete", "appearMessageComplete", "oncompletetarget", gameObject));
	}

	private void appearMessageComplete()
	{
		m_buttonOK.ButtonEnable = true;
	}

	private void disappearMessage()
	{
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash("x", 0f, "y", 0f, "time", 0.2f,
                    "oncomplete", "disappearTitles", "oncompletetarget", gameObject));
	}

	private void disappearTitles()
	{
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash("x", -800f, "time", 0.5f,
                    "oncomplete", "killSelf", "oncompletetarget", gameObject));
	}

	private void killSelf()
	{
		// Unity destroys the object at the end of the frame, so the callback below still runs.
		Destroy( this.gameObject );
		if( m_gameObjectDestroy != null )
		{
			m_gameObjectDestroy();
		}
	}

	IEnumerator appearSecondButton(float time)
	{
		yield return new WaitForSeconds(time);
		iTween.ScaleTo(m_buttonOK2.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.5f,
                    "oncomplete", "appearSecondButtonComplete", "oncompletetarget", gameObject));
	}

	private void appearSecondButtonComplete()
	{
		m_buttonOK2.ButtonEnable = true;
	}

	private void disappearSecondButton()
	{
		iTween.ScaleTo(m_buttonOK2.gameObject,iTween.Hash("x", 0f, "y", 0f, "time", 0.2f,
                    "oncomplete", "disappearTitles", "oncompletetarget", gameObject));
	}

	private void OnPressedOK(EX2D_Button btn)
	{
		// Both buttons are disabled first so that a second press cannot start the exit chain
		// twice.
		m_buttonOK.ButtonEnable = false;
		m_buttonOK2.ButtonEnable = false;
		if(!m_isMessage)
		{
			disappearSecondButton();
		}
		else
		{
			disappearMessage();
		}
	}
	
}
