/*
 * Shows a guild event reward dialog. It can carry a date or period caption, a rank or score with
 * an evaluation sprite, a banner texture, and either a message box or a second OK button.
 * initialize stores the settings and picks a message title by reward type. The EVENTOPEN type
 * leaves early into a system one-button dialog. The normal path slides the title in and then
 * chains iTween completion callbacks and short coroutines, each named by string: title → rank
 * delay → message or second button → OK enabled. Pressing OK plays the same chain in reverse and
 * destroys the object. The skip button destroys it at once.
 */
using UnityEngine;
using System.Collections;

public class GuildEventDialog : MonoBehaviour {
	public delegate void OnGameObjectDestroy();

	/// <summary>
	/// DAILY shows a month/day caption, SCORE shows accumulated points, and the other types show a
	/// placement; EVENTOPEN bypasses the banner animation entirely.
	/// </summary>
	public enum RewardType {
		DAILY = 0,
		TOTAL = 1,
		SCORE = 2,
		EVENTOPEN = 3,
		TEAM = 4,
		MAX = 5,
	};
	
	[SerializeField]GameObject m_titleBG = null;
	[SerializeField]GameObject m_messageBG = null;
	[SerializeField]GameObject m_banner = null;
	[SerializeField]exSprite m_article = null;
	[SerializeField]exSprite m_evaluation = null;
	[SerializeField]SysFontText m_dateText = null;
	[SerializeField]SysFontText m_rankText = null;
	[SerializeField]SysFontText m_messageText = null;
	[SerializeField]EX2D_Button m_buttonOK = null;
	[SerializeField]EX2D_Button m_buttonOK2 = null;
	[SerializeField]EX2D_Button m_skipButton = null;

	public delegate void SkipBtnCallback();

	private RewardType m_rewardType = RewardType.DAILY;
	private bool m_isMessage = false;
	/// <summary>
	/// Only filled when the type is DAILY; otherwise it keeps its previous value.
	/// </summary>
	private int m_date = 0;
	private int m_rank = 0;
	private OnGameObjectDestroy m_gameObjectDestroy = null;
	private SkipBtnCallback m_skipBtnCallback = null;

	public void SetSkipBtnCallback(SkipBtnCallback callback)
	{
		m_skipBtnCallback = callback;
	}

	void Start () {
		// Both OK buttons stay disabled until their own scale-in tween completes, so nothing can
		// start the exit chain early.
		m_buttonOK.ButtonEnable = false;
		m_buttonOK2.ButtonEnable = false;
	}

	public void initialize(RewardType type, bool isMessage, int rank, int date, int rewardCount, Texture2D tex, OnGameObjectDestroy _gameObjectDestroy = null, string _eventOpenMsg = "")
	{
		m_rewardType = type;
		m_isMessage = isMessage;
		m_rank = rank;
		m_gameObjectDestroy = _gameObjectDestroy;
		if(m_rewardType == RewardType.DAILY)
		{
			m_date = date;
		}

		if(m_isMessage)
		{
			string title = string.Empty;
			switch(m_rewardType)
			{
			case RewardType.DAILY:
				title = GameString.GetString("PVN_EV_PRESENT");
				break;

			case RewardType.TOTAL:
				title = GameString.GetString("PVN_EV_PRESENT_TOTAL");
				break;

			case RewardType.SCORE:
				title = GameString.GetString("PVN_EV_PRESENT_SCORE");
				break;

			case RewardType.TEAM:
				title = GameString.GetString("PVN_EV_PRESENT_TEAM");
				break;

			// The early return skips the banner texture, the skip button setup and dialogStart, so
			// none of the title animations run for this type.
			case RewardType.EVENTOPEN:
				title = _eventOpenMsg;
				m_messageText.Text = title;
				StartCoroutine("eventOpen", title);
				return;
			}

			m_messageText.Text = title;
		}
		m_banner.GetComponent<Renderer>().material.mainTexture = tex;

		// The skip button is shown only when rewardCount is 2 or more.
		if(rewardCount > 1){
			m_skipButton.gameObject.SetActive(true);
		}
		else{
			m_skipButton.gameObject.SetActive(false);
	}

		StartCoroutine("dialogStart");
	}

	void Update () {
	
	}

	private void initDate(int date)
	{
		// The last two decimal digits are taken as the day and the two digits above them as the
		// month; any higher digits are dropped.
		int start_month = (date / 100) % 100;
		int start_day = date % 100;
		
		m_article.enabled = false;
		m_dateText.enabled = true;
		m_dateText.Text = start_month.ToString() + GameString.GetString("SYS_MONTH") +  start_day.ToString() + GameString.GetString("SYS_DAY");
	}
	
	private void initEvaluate(int rank)
	{
		// For SCORE the rank argument holds a point total; otherwise it is a placement. Placements
		// 1–100 get one sprite and 101–500 another, and anything above 500 keeps whatever sprite
		// m_evaluation already shows.
		if(m_rewardType == RewardType.SCORE)
		{
			m_rankText.Text = string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), rank);
			m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_achievement"), false);
		}
		else
		{
			m_rankText.Text = string.Format(GameString.GetString("RESULT_ORDER"), rank);
			if(rank <= 100)
			{
				m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_excellent"), false);
			}
			else if(rank <= 500)
			{
				m_evaluation.SetSprite(m_evaluation.atlas, m_evaluation.atlas.GetIndexByName("moji_great"), false);
			}
		}
	}

	private void dialogStart()
	{
		if(m_rewardType == RewardType.DAILY)
		{
			initDate(m_date);
		}
		else
		{
			m_dateText.enabled = false;
			m_article.enabled = true;
			if(m_rewardType == RewardType.SCORE)
			{
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_ruikei"), false);
			}
			else
			{
				m_article.SetSprite(m_article.atlas, m_article.atlas.GetIndexByName("moji_kikan"), false);
			}
		}

		initEvaluate(m_rank);

		// Slides the title to x 0; its completion starts the rest of the appear chain through
		// appearTitleComplete.
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash(
				"x", 0,
				"time", 0.5f,
				"oncomplete", "appearTitleComplete",
				"oncompletetarget", this.gameObject));
		
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp, false);
	}

	private void eventOpen(string _msg)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		GameObject particle = (GameObject)Instantiate( Resources.Load("Prefabs/Quest/QuestClearPresentParticle") );
		GameObject dialog = (GameObject)Instantiate( Resources.Load("Prefabs/System/Dialog") );
		
		// The one-button dialog destroys itself. Its close delegate runs the destroy callback and
		// then removes this dialog object as well.
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.ONE_BUTTON, null, _msg);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
			if(m_gameObjectDestroy != null)
			{
				m_gameObjectDestroy();
			}
			Destroy(this.gameObject);
		});
	}

	private void appearTitleComplete()
	{
		StartCoroutine("appearRank", 0.2f);
	}
	
	IEnumerator appearRank(float time) 
	{
		yield return new WaitForSeconds(time);
		appearRankComplete();
	}

	private void appearRankComplete()
	{
		// Without a message, the second OK button scales in almost at once; with a message, the
		// message box appears after 0.5 s and enables the first OK.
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
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash(
				"x", 1.0f,
				"y", 1.0f,
				"time", 0.2f,
				"oncomplete", "appearMessageComplete",
				"oncompletetarget", this.gameObject));
	}

	private void appearMessageComplete()
	{
		m_buttonOK.ButtonEnable = true;
	}

	private void disappearMessage()
	{
		iTween.ScaleTo(m_messageBG.gameObject, iTween.Hash(
				"x", 0.0f,
				"y", 0.0f,
				"time", 0.2f,
				"oncomplete", "disappearTitles",
				"oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// Both exit paths, message and second button, end here before killSelf.
	/// </summary>
	private void disappearTitles()
	{
		iTween.MoveTo(m_titleBG.gameObject, iTween.Hash(
				"x", -800f,
				"time", 0.5f,
				"oncomplete", "killSelf",
				"oncompletetarget", this.gameObject));
	}

	private void killSelf()
	{
		// Unity defers Destroy until the end of the frame, so the callback below still runs with
		// this object alive.
		Destroy(this.gameObject);
		if(m_gameObjectDestroy != null)
		{
			m_gameObjectDestroy();
		}
	}
	
	IEnumerator appearSecondButton(float time) 
	{
		yield return new WaitForSeconds(time);
		iTween.ScaleTo(m_buttonOK2.gameObject, iTween.Hash(
				"x", 1.0f,
				"y", 1.0f,
				"time", 0.5f,
				"oncomplete", "appearSecondButtonComplete",
				"oncompletetarget", this.gameObject));
	}
	
	private void appearSecondButtonComplete()
	{
		m_buttonOK2.ButtonEnable = true;
	}

	private void disappearSecondButton()
	{
		iTween.ScaleTo(m_buttonOK2.gameObject, iTween.Hash(
				"x", 0.0f,
				"y", 0.0f,
				"time", 0.2f,
				"oncomplete", "disappearTitles",
				"oncompletetarget", this.gameObject));
	}

	private void OnPressedOK(EX2D_Button btn)
	{
		// Disabling both buttons first stops a repeated press from restarting the exit tweens.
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

	private void onClickSkipBtn(EX2D_Button button)
	{
		// The skip path drops all exit animation and calls the skip callback, not
		// m_gameObjectDestroy.
		Destroy(this.gameObject);
		if(m_skipBtnCallback != null){
			m_skipBtnCallback();
		}
	}

}
