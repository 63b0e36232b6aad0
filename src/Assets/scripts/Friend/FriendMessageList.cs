/*
 * Fills one row of a friend message list: Setup writes the sender's name, level, message and a
 * relative age, and creates a card icon under m_IconBase the first time, then reuses it on later
 * calls. Start records the window's initial height, so UpdateHeight, which grows the window to fit
 * the message text, should run after Start.
 */
using UnityEngine;

public class FriendMessageList : MonoBehaviour {
	[SerializeField] protected SysFontText		text_name;
	[SerializeField] protected SysFontText		text_level;
	[SerializeField] protected SysFontText		text_message;
	[SerializeField] protected SysFontText		text_time;

	[SerializeField] protected exSpriteBorder	obj_window;
	[SerializeField] protected GameObject		obj_mutual;
	[SerializeField] protected GameObject		icon_new;

	[SerializeField] protected GameObject m_IconBase;
	protected CardIconBase m_CharaIcon = null;

	/// <summary>
	/// Window height captured in Start, used as fixed padding that UpdateHeight adds the message
	/// text height to.
	/// </summary>
	protected float default_height;

	void Start() {
		default_height	= obj_window.height;
	}

	void Update(){}

	public void Setup(FriendMessageData message_data, Texture2D texture_chara, bool isMutual, bool isDispNew) {
		text_name.Text		= message_data.fromName;
		text_level.Text		= "Lv." + message_data.fromLevel;
		text_message.Text	= message_data.fromMessage;
		obj_mutual.SetActive(false);

		// Age shows only its largest nonzero unit: 2 days 5 hours shows 2 days, over 99 days shows
		// "99+", and under one minute uses the near text.
		System.TimeSpan ts = System.DateTime.Now - message_data.fromTime;
		int max_day = 99;
		if(ts.Days > max_day) {
			text_time.Text = string.Format(GameString.GetString("FRIEND_DATE_DAY"), max_day + "+");
		} else if(ts.Days > 0) {
			text_time.Text = string.Format(GameString.GetString("FRIEND_DATE_DAY"), ts.Days);
		} else if(ts.Hours > 0) {
			text_time.Text = string.Format(GameString.GetString("FRIEND_DATE_HOUR"), ts.Hours);
		} else if(ts.Minutes > 0) {
			text_time.Text = string.Format(GameString.GetString("FRIEND_DATE_MINUTE"), ts.Minutes);
		} else {
			text_time.Text = GameString.GetString("FRIEND_DATE_NEAR");
		}

		if (m_CharaIcon == null) {
			Object obj_card_icon = Resources.Load("Prefabs/Card/Common/CardIcon");
			m_CharaIcon = ((GameObject)GameObject.Instantiate(obj_card_icon)).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_IconBase.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		
		SetupInfo setup_info = new SetupInfo();
		setup_info.elem = message_data.leaderCardAttr;
		setup_info.subElem = message_data.leaderCardSubAttr;
		setup_info.rarity = message_data.leaderCardRarity;
		m_CharaIcon.SetupCardIconParam(setup_info, texture_chara, null);

		if(icon_new != null) {
			icon_new.SetActive(false);
		}
	}

	public void UpdateHeight() {
		// Computed from the stored base each time, so repeated calls don't stack; Commit applies
		// the new size.
		obj_window.height = text_message.TextHeightPixels + default_height;
		obj_window.Commit();
	}

	public float GetHeight() {
		return obj_window.height;
	}
}
