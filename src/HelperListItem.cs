/*
 * Fills one row in a scrolling list of helpers. SetData sets the helper's name, level, comment, a
 * mutual-follow marker, the leader card's icon and a remaining-time label. The card icon and its
 * overlay are instantiated from prefabs on the first SetData and reused when the row is filled
 * again. Both press handlers pass the stored HelperData to the delegates given in SetData, so
 * SetData must run first.
 */
using UnityEngine;
using System;

public class HelperListItem : ScrollListItem {

	public delegate void OnPressedDelegate(HelperData helperData);
	public delegate void OnCardPressedDelegate(HelperData helperData);

	// ------------------------------------------------------------
	// serialize
	// ------------------------------------------------------------
	[SerializeField] SysFontText nameText;
	[SerializeField] SysFontText levelText;
	[SerializeField] SysFontText commentText;
	[SerializeField] GameObject  mutualObject;
	[SerializeField] exSpriteFont expireTimeText;

	OnPressedDelegate     _del;
	OnCardPressedDelegate _cardDel;
	private HelperData _helperData;

	//アイコン表示用
	CardIconBase m_CharaIcon  = null;
	CardIconAppend m_CharaIconAppend = null;

	public GameObject IconAppendObj
	{
		// Valid only after SetData has created the overlay.
		get { return m_CharaIconAppend.gameObject; }
	}

	/// <summary>
	/// ヘルパーデータを設定する。
	/// </summary>
	/// <param name="helperData">HelperData.</param>
	/// <param name="del">Del.</param>
	public void SetData(HelperData helperData, OnPressedDelegate del, OnCardPressedDelegate cardDel) {

		_helperData = helperData;

		_del = del;
		_cardDel = cardDel;

		this.nameText.Text = helperData.status.name;
		this.levelText.Text = "Lv." + helperData.status.level;
		this.commentText.Text = helperData.status.appealComment;

		// The marker shows only when follower and following are both true.
		bool isMutual = helperData.status.isFollower && helperData.status.isFollowing;

		mutualObject.SetActive(isMutual);

		//アイコン
		if (m_CharaIcon == null)
		{
			m_CharaIcon = ((GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = this.transform;
			// The overlay below sits one unit in front of this icon (z -2 against -1) at the same
			// x and y.
			m_CharaIcon.transform.localPosition = new Vector3(-175, -50, -1);
		}
		SetupInfo setupInfo = new SetupInfo(helperData.leaderCard);
		m_CharaIcon.SetupCardIconParam(setupInfo, helperData.leaderCard.smallTexture, null);


		//サブアイコン
		if (m_CharaIconAppend == null) {
			m_CharaIconAppend = ((GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
			m_CharaIconAppend.transform.parent = this.transform;
			m_CharaIconAppend.transform.localPosition = new Vector3(-175, -50, -2);
		}
		CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();

		option.isManaPlusEnabled = true;
		option.manaPlus = helperData.leaderCard.plusStatus;
		option.manaPlusLimit = helperData.leaderCard.manaPlusLimit;
		
		option.isParamLabelEnabled = true;
		option.text = GetLevelText(helperData.leaderCard.level, helperData.leaderCard.maxLv);
		option.isAwoke = helperData.leaderCard.IsAwokeChara();

		// The equipped count is set only when there is at least one exceed awake skill.
		if(setupInfo.exceedAwakeSkills != null){
			option.isExAwakeEquiped = setupInfo.exceedAwakeSkills.Length > 0;
			if(option.isExAwakeEquiped){
				option.exAwakeEquipedNum = setupInfo.exceedAwakeSkills.Length;
			}
		}

		m_CharaIconAppend.SetupOption(option, setupInfo.rarity, setupInfo.elem);

		// The present marker is turned on only for the Present flash type.
		if(helperData.leaderCard.flashIconType == CardData.FlashIconType.Present) {
			m_CharaIconAppend.SetPresentIcon( true );
		}

		// 有効期限
		if (helperData.expireTime >= 0) {
			// A negative expireTime shows a fixed string from HELPER_NO_FOLLOW_NO_FOLLOWER instead
			// of a remaining time.
			expireTimeText.text = GetExpireTimeText(helperData.expireTime);
		} else {
			expireTimeText.text = GameString.GetString("HELPER_NO_FOLLOW_NO_FOLLOWER");
		}
		expireTimeText.Commit();
	}

	public void OnPressed() {
		this._del(this._helperData);
	}

	public void OnCardPressed()
	{
		this._cardDel(this._helperData);
	}

	public HelperData GetHelperData() {
		return this._helperData;
	}

	//有効期限までの残り時間を文字列で返す。
	private string GetExpireTimeText(int expireTime)
	{
		// Remaining seconds are the expiry minus the server Unix time, and the largest whole unit
		// present is shown, rounded. For example, 6000 s is 1 h 40 min, so Hours is 1 and
		// TotalHours 1.67 rounds to 2. An expiry already passed gives negative Days and Hours, so
		// it ends in the minute branch with a negative count.
		int serverTime = PlayersStatus.GetInstance().GetServerTimeWithUnixTime();
		int expire = expireTime - serverTime;
		TimeSpan ts = new TimeSpan(0, 0, expire);
		
		string formatDay = GameString.GetString("HELPER_FORMAT_DAY");
		string formatHour = GameString.GetString("HELPER_FORMAT_HOUR");
		string formatMinute = GameString.GetString("HELPER_FORMAT_MINUTE");
		
		string format = string.Empty;
		if(ts.Days >= 1){
			format = string.Format(formatDay, (int)Math.Round(ts.TotalDays));
		}else if(ts.Hours >= 1){
			format = string.Format(formatHour, (int)Math.Round(ts.TotalHours));
		}else{
			format = string.Format(formatMinute, (int)Math.Round(ts.TotalMinutes));
		}
		
		return format;
	}
	
	
	//最大レベルならMAX表記、それ以外はレベル表記を返す。
	string GetLevelText(int currentLv, int maxLv){
		// Levels at or above maxLv show the MAX string; for example, level 40 of 50 shows the
		// CARD_LV string followed by 40.
		if(currentLv >= maxLv) {
			return GameString.GetString("CARD_PARAM_MAXLV");
		} else {
			return GameString.GetString("CARD_LV") + currentLv;
		}
	}

}
