/*
 * Shows one card's details on an exchange result screen. Setup fills the name, HP, attack, skill,
 * evolution and breed labels, takes over the card texture, and enables each skill button only when
 * the card has that skill. The skill button callbacks read the card stored by Setup and open an OK
 * dialog with the skill's name and text. The back button runs the callback passed to Setup, and
 * OnDestroy releases the held texture.
 */
using UnityEngine;
using System;

public class CardExchangeResult : MonoBehaviour {

	// フォント
	[SerializeField]	private GameObject m_cardObj 		= default(GameObject);		//!< テクスチャをセットするパーツ
	[SerializeField]	private GameObject m_cardObjLegend 		= default(GameObject);		//!< テクスチャをセットするパーツ
	[SerializeField]	private SysFontText		m_textName	= default(SysFontText);	//!< 名前
	[SerializeField]	private exSpriteFont	m_textHp	= default(exSpriteFont);	//!< HP
	[SerializeField]	private exSpriteFont	m_textAtk	= default(exSpriteFont);	//!< Attack
	[SerializeField]	private SysFontText		m_textSkillSS	= default(SysFontText);	//!< SS
	[SerializeField]	private SysFontText		m_textSkillAS	= default(SysFontText);	//!< AS
	/// <summary>
	/// Texture this component holds: Setup releases any earlier one before storing the new one, and
	/// OnDestroy releases the last one.
	/// </summary>
	private Texture2D m_cardTexture = null;	//!< テクスチャふぇ

	[SerializeField]	private exSpriteFont		m_evolFont	= default(exSpriteFont);	//!< 進化
	[SerializeField]	private EX2D_Button		m_buttonAnswerSkill	= default(EX2D_Button);

	[SerializeField]	private EX2D_Button		m_buttonSpecialSkill	= default(EX2D_Button);


	[SerializeField]	private exSpriteFont		m_textBreed	= default(exSpriteFont);	//!< 種族

	private UserCardData m_userCardData = null;	//!< カードデータ

	private Action m_onEndAction;

	private void OnDestroy()
	{
		Utils.DestroyTexture(ref m_cardTexture);
	}

	/*
	 * セットアップ
	 */
	public void Setup(UserCardData cardData, Texture2D middleTex, Action onEndAction)
	{
		// A null card returns at once, leaving the labels, stored card and end callback as they
		// were.
		if (cardData == null)
		{
			return ;
		}

		m_userCardData = cardData;

		m_onEndAction = onEndAction;

		// The casts drop any fraction, so a health of 120.9 shows as 120.
		int hp	= (int)cardData.health;
		int atk	= (int)cardData.attack;

		m_textName.Text = cardData.name;
		m_textHp.text	= String.Format(GameString.GetString("GACHA_HP"),	hp);		// HP
		m_textHp.Commit();
		m_textAtk.text	= String.Format(GameString.GetString("GACHA_ATK"),	atk);		// Atk
		m_textAtk.Commit();
		// A missing skill shows the GACHA_SKILL_NONE string instead of a name.
		m_textSkillSS.Text = cardData.spSkillData != null ? cardData.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		m_textSkillAS.Text = cardData.answerSkillData != null ? cardData.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE");

		// ボタンの非活性化設定
		m_buttonSpecialSkill.ButtonEnable = cardData.spSkillData != null;
		// With its button disabled, a missing skill's callback is not expected to run, but both
		// callbacks still handle a null skill.
		m_buttonAnswerSkill.ButtonEnable  = cardData.answerSkillData != null;

		// 進化表示
		createEvol(cardData.attr, cardData.evoMax, cardData.evoNow);

		// The texture from an earlier Setup is released before middleTex is stored, so the caller
		// hands middleTex over to this component.
		Utils.DestroyTexture(ref m_cardTexture);
		m_cardTexture = middleTex;
		m_cardObj.renderer.material.mainTexture = m_cardTexture;
		// 種族
		m_textBreed.text = cardData.breedName;
		m_textBreed.Commit();

		// Rarity 11 or higher swaps which object shows the card. Every material of the normal
		// object gets the legend object's old texture, the legend object shows the card, and the
		// normal object is hidden. Rarity 10 keeps the normal object.
		if(cardData.rarity >= 11)
		{
			var temp =  m_cardObjLegend.renderer.material.mainTexture;
			foreach(var data in m_cardObj.renderer.materials)
			{
				data.mainTexture = temp;
			}
			m_cardObjLegend.renderer.material.mainTexture = m_cardTexture;
			m_cardObj.SetActive(false);
		}
	}
	
	//-----------------------------
	/* 進化数値の設定 */
	//-----------------------------
	private void createEvol(int type, int evolMax, int evolNum) {
		// With evolNum 2 and evolMax 5 this shows "2/5".
		m_evolFont.text = evolNum.ToString() + "/" + evolMax.ToString();
	}

	/// <summary>
	/// ボタンが押下コールバック.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	private void OnBackButton(EX2D_Button button)
	{
		// Without a callback from Setup, pressing back does nothing.
		if(m_onEndAction != null)
		{
			m_onEndAction();
		}
	}
	
	/// <summary>
	/// 回答スキルが押下されたコールバック.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	private void OnPressedAnswerSkill(EX2D_Button button)
	{
		if (m_userCardData == null) {
			// 基本的にはあり得ない
			return;
		}
		
		// スキルがあった場合は情報を更新する
		string nameAnswer = string.Empty;
		string textAnswer = string.Empty;
		if(null != m_userCardData.answerSkillData) {
			nameAnswer			= m_userCardData.answerSkillData.name;
			textAnswer			= m_userCardData.answerSkillData.text;
		}
		else {
			// スキルがない
			nameAnswer = textAnswer = GameString.GetString("GACHA_SKILL_NONE");
		}
		
		// 表示
		UnityEngine.Object obj = Instantiate(Resources.Load ("Prefabs/System/Dialog"));
		// The dialog prefab is created first; the singleton manager then gets the OK type, the
		// title and the body.
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.TYPE_OK, nameAnswer, textAnswer, true);
	}
	
	/// <summary>
	/// スペシャルスキルが押下されたコールバック.
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	private void OnPressedSpecialSkill(EX2D_Button button)
	{
		if (m_userCardData == null) {
			// 基本的にはあり得ない
			return;
		}
		
		// スキルがあった場合は情報を更新する
		int timing = 0;
		string nameSpecial  = string.Empty;
		string textSpecial  = string.Empty;
		SkillData pskill = m_userCardData.spSkillData;
		if(null != pskill) {
			timing				= (int)pskill.timing;
			nameSpecial			= pskill.name;
			textSpecial			= pskill.text;
		}
		else {
			// スキルがない
			nameSpecial = textSpecial = GameString.GetString("GACHA_SKILL_NONE");
		}
		
		// 発動タイミングがある場合は説明に付加する
		string description = timing <= 0 ? textSpecial : String.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), textSpecial, timing);
		
		// 表示
		UnityEngine.Object obj = Instantiate(Resources.Load ("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.TYPE_OK, nameSpecial, description, true);
	}
}
