/*
 * Fills in one row of a present list. Setup stores the row's id, present data, texture and press
 * handler, writes the title and message text, and then shows or hides the icon objects according
 * to the present type. OnPressed later passes the stored id and data back to that handler. The
 * getters return what Setup stored, and GetHeight reports the height of the row's background.
 */
using UnityEngine;

public class PresentList : MonoBehaviour
{
	[SerializeField]
	private SysFontText text_title;

	[SerializeField]
	private SysFontText text_message;

	[SerializeField]
	private GameObject	m_Icon;

	[SerializeField]
	private exSprite icon_bg;

	[SerializeField]
	private exSprite icon_common;

	[SerializeField]
	private Renderer textureIcon;

	/// <summary>
	/// Both card icons are created only in the CARD branch of Setup and are then kept for later
	/// Setup calls; every other branch can only hide them, so they stay null until a CARD present
	/// has been set up.
	/// </summary>
	private CardIconBase	m_CharaIcon		= null;
	private CardIconAppend	m_CharaIconAppend	= null;

	[SerializeField]
	private exSpriteBorder obj_BG;

	/// <summary>
	/// Receives the id and the PresentData that Setup stored, when the row's button is pressed.
	/// </summary>
	public delegate void OnPressedDelegate(int id, PresentData data);
	private OnPressedDelegate	onPressedDelegate;

	private PresentData			present_data;
	private Texture2D			present_texture;

	/// <summary>
	/// Id given by the caller to Setup and passed back unchanged through the press handler.
	/// </summary>
	private int					list_id;


	void Start()
	{
	}


	void Update()
	{
	}


	public void Setup(int id, PresentData data, Texture2D texture, OnPressedDelegate handler)
	{
		list_id				= id;
		present_data		= data;
		present_texture		= texture;
		onPressedDelegate	= handler;

		// Each numeric reward type formats typeValue into its own localized string, looked up by
		// key.
		if (present_data.type == (int)Consts.PRESENT_TYPE.MONEY) {
			text_title.Text = string.Format(GameString.GetString("SYS_MONEY_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.FP) {
			text_title.Text = string.Format(GameString.GetString("SYS_FP_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.CRYSTAL) {
			text_title.Text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.EXP) {
			text_title.Text = string.Format(GameString.GetString("SYS_EXP_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.COSTUP) {
			text_title.Text = string.Format(GameString.GetString("SYS_COSTUP_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.CARDLIMITUP) {
			text_title.Text = string.Format(GameString.GetString("SYS_CARDLIMITUP_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.EVENT_POINT) {
			text_title.Text = string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), present_data.typeValue);
		}
		else if (present_data.type == (int)Consts.PRESENT_TYPE.STAMP) {
			// STAMP takes its title from shout.
			text_title.Text = present_data.shout.name;
		}
		else {
			// Every other type, including CARD and any type not listed above, reads card.name, so
			// card must be set for those types.
			text_title.Text = present_data.card.name;
		}
		text_message.Text = present_data.text;

		var present_type = (Consts.PRESENT_TYPE)present_data.type;

		// A type with no case here leaves every icon's visibility as it was before.
		switch ((Consts.PRESENT_TYPE)present_data.type) {
			case Consts.PRESENT_TYPE.MONEY:
			case Consts.PRESENT_TYPE.CRYSTAL:
			case Consts.PRESENT_TYPE.FP:
				// キャラアイコン非表示
				if (m_CharaIcon != null) {
					m_CharaIcon.gameObject.SetActive(false);
				}
				if (m_CharaIconAppend != null) {
					m_CharaIconAppend.gameObject.SetActive(false);
				}

				// 背景アイコン非表示
				icon_bg.gameObject.SetActive(false);

				// 共通アイコン表示
				{
					string sprite_name;
					if (present_data.type == (int)Consts.PRESENT_TYPE.MONEY) {
						sprite_name = "present_money";
					}
					else if (present_data.type == (int)Consts.PRESENT_TYPE.CRYSTAL) {
						sprite_name = "present_crystal";
					}
					else
					{
						// Only MONEY, CRYSTAL and FP reach this block, so this branch is reached
						// only by FP.
						sprite_name = "present_mate";
					}
					icon_common.SetSprite(icon_common.atlas, icon_common.atlas.GetIndexByName(sprite_name));
					icon_common.Commit();
				}

				break;

			case Consts.PRESENT_TYPE.COSTUP:
			case Consts.PRESENT_TYPE.CARDLIMITUP:
			case Consts.PRESENT_TYPE.EVENT_POINT:
				// キャラアイコン非表示
				if (m_CharaIcon != null) {
					m_CharaIcon.gameObject.SetActive(false);
				}
				if (m_CharaIconAppend != null) {
					m_CharaIconAppend.gameObject.SetActive(false);
				}

				// 背景アイコン非表示
				icon_bg.gameObject.SetActive(false);

				// 共通アイコン表示
				icon_common.SetSprite(icon_common.atlas, icon_common.atlas.GetIndexByName(Utils.GetPresentIconName(
					(Consts.PRESENT_TYPE)present_data.type)));
				icon_common.Commit();

				break;

			case Consts.PRESENT_TYPE.CARD:
				// 共通アイコン非表示
				icon_common.gameObject.SetActive(false);

				// The card icon is loaded from Resources on first use and placed at the origin of
				// m_Icon.
				if (m_CharaIcon == null) {
					m_CharaIcon = ((GameObject)Instantiate(Resources.Load(
						"Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
					m_CharaIcon.transform.parent			= m_Icon.transform;
					m_CharaIcon.transform.localPosition	= new Vector3(0, 0, 0);
				}
				// The same SetupInfo feeds the card icon and also supplies the rarity and element
				// for the append layer below.
				SetupInfo setup = new SetupInfo(data.card);
				m_CharaIcon.SetupCardIconParam(setup, present_texture, null);

				// The append layer sits under m_Icon one unit away on z from the card icon, so the
				// two do not share a depth.
				if (m_CharaIconAppend == null) {
					m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load(
						"Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
					m_CharaIconAppend.transform.parent			= m_Icon.transform;
					m_CharaIconAppend.transform.localPosition	= new Vector3(0, 0, -1);
				}
                // Turns on the rarity icon and the mana-plus display, using the card's plusStatus
                // and manaPlusLimit.
                CardIconAppend.OptionParam param		= new CardIconAppend.OptionParam();
				param.isRarityIconEnabled				= true;
				param.isManaPlusEnabled					= true;
				param.manaPlus							= data.card.plusStatus;
                param.manaPlusLimit = data.card.manaPlusLimit;
				m_CharaIconAppend.SetupOption(param, setup.rarity, setup.elem);
				break;

			case Consts.PRESENT_TYPE.EXP:
				// キャラアイコン非表示
				if (m_CharaIcon != null) {
					m_CharaIcon.gameObject.SetActive(false);
				}
				if (m_CharaIconAppend != null) {
					m_CharaIconAppend.gameObject.SetActive(false);
				}

				// 背景アイコン非表示
				icon_bg.gameObject.SetActive(false);

				// 共通アイコン表示
				icon_common.SetSprite(icon_common.atlas, icon_common.atlas.GetIndexByName(Utils.GetPresentIconName(
					present_type)));
				icon_common.Commit();

				break;

			case Consts.PRESENT_TYPE.STAMP:
				// キャラアイコン非表示
				if (m_CharaIcon != null) {
					m_CharaIcon.gameObject.SetActive(false);
				}
				if (m_CharaIconAppend != null) {
					m_CharaIconAppend.gameObject.SetActive(false);
				}

				// 共通アイコン非表示
				icon_common.gameObject.SetActive(false);

				// スタンプアイコン表示
				textureIcon.gameObject.SetActive(true);
				Utils.SetRendererMainTexture(textureIcon, texture);
				break;
		}
	}


	/// <summary>
	/// The button argument is not used. Nothing happens if Setup has not yet given a handler.
	/// </summary>
	void OnPressed(EX2D_Button button)
	{
        if (onPressedDelegate != null) {
			onPressedDelegate(list_id, present_data);
		}
	}


	public PresentData GetPresentData()
	{
		return present_data;
	}

	public Texture2D GetPresentTexture()
	{
		return present_texture;
	}

	/// <summary>
	/// The height is taken from the obj_BG border sprite.
	/// </summary>
	public float GetHeight()
	{
		return obj_BG.height;
	}

}
