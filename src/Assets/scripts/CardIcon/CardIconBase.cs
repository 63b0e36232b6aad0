/*
 * Renders a card icon from a rarity, a main element and an optional sub element (-1 meaning none),
 * together with a character texture. The setup overloads pass these values through the rarity
 * effect step, the attribute icon step and the frame steps, in that order, and each step writes to
 * the serialized sprite references below. Sprite names and frame parts come from virtual methods,
 * so a subclass can change the art while keeping the same setup sequence. The remaining public
 * methods recolor, hide, relayer or grayscale those same parts after setup. The present marker and
 * its blink controller are created when first requested and hidden again by each setup call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カードのアイコンベース
/// </summary>
public class CardIconBase : MonoBehaviour
{
	/// <summary>
	/// Default sprite names handed out by the virtual getters below; because these constants are
	/// private, a subclass changes the names by overriding the getters, as CardIconLarge does with
	/// its own set.
	/// </summary>
	private const string MAIN_ATTR_F_ICON_NANE = "face_fire";
	private const string SUB_ATTR_F_ICON_NANE = "face_sub_fire";
	private const string MAIN_ATTR_W_ICON_NANE = "face_water";
	private const string SUB_ATTR_W_ICON_NANE = "face_sub_water";
	private const string MAIN_ATTR_T_ICON_NANE = "face_thunder";
	private const string SUB_ATTR_T_ICON_NANE = "face_sub_thunder";
	private const string MAIN_ATTR_D_ICON_NAME = "face_dark";
	private const string SUB_ATTR_D_ICON_NAME = "face_sub_dark";
	private const string MAIN_ATTR_L_ICON_NAME = "face_light";
	private const string SUB_ATTR_L_ICON_NAME = "face_sub_light";

	/// <summary>
	/// RefreshChara puts this on the character renderer when it is given no texture, but it hides
	/// the image at the same time, so this texture only shows if something reactivates the object.
	/// </summary>
	[SerializeField]
	protected Texture2D m_DefaultTexture;	// 画像がnullのとき用に表示するデフォルトのTexture
	[SerializeField]
	protected GameObject m_CharaImg;		// キャラ画像部分

	/// <summary>
	/// SetMainAttributeIcon and SetSubAttributeIcon pick the sprite per element, and hide the icon
	/// when the element is -1 or not one of the five handled values.
	/// </summary>
	[SerializeField]
	protected exSprite m_MainAttributeIcon;	// メイン属性表示用アイコン
	[SerializeField]
	protected exSprite m_SubAttributeIcon;	// サブ属性表示用アイコン
	[SerializeField]
	protected exSprite m_CardFrameIcon;		// カードフレーム表示用
	/// <summary>
	/// Only recolored and hidden in this class; the sub frame that SetCardSubFrame shows is the top
	/// icon and bottom border further down.
	/// </summary>
	[SerializeField]
	protected exSprite m_CardSubFrameIcon;	// カードサブフレーム表示用

	/// <summary>
	/// SetFrameIconEffect shows these per rarity; if either of these two references is null, that
	/// method changes nothing at all.
	/// </summary>
	[SerializeField]
	protected exSprite m_FrameEffect_SS;				// 最高レア枠用「SS/THIRD」エフェクト
	[SerializeField]
	protected exSprite m_FrameEffect_LEGEND;			// L枠用「LEGEND」エフェクト
	/// <summary>
	/// Used for rarity 9 and above with a sub element; SetDoubleColorFrameIconEffect turns both on
	/// and tints them with GetColorByAttr.
	/// </summary>
	[SerializeField]
	protected exSprite m_FrameEffect_MainAttr;			// ダブル属性用：メイン属性のエフェクト
	[SerializeField]
	protected exSprite m_FrameEffect_SubAttr;			// ダブル属性用：サブ属性のエフェクト
	/// <summary>
	/// SetCardSubFrame shows this pair only when it finds names for both pieces; otherwise it hides
	/// both together.
	/// </summary>
	[SerializeField]
	protected exSprite m_FrameTopIcon;					// 枠上部：ダブル属性用アイコン
	[SerializeField]
	protected exSpriteBorder m_FrameBottomBorder;		// 枠下部：ダブル属性用アイコン

	/// <summary>
	/// 子供要素のTransformリスト(重い) 初回使用時に初期化される
	/// </summary>
	protected Transform[] childrenList;		// 全子供要素

	/// <summary>
	/// SetPresentIcon creates this on first use and keeps it for later calls; it is null until
	/// then, and every user of this field checks for that.
	/// </summary>
	protected GameObject m_presentIcon;	// プレゼントアイコン

	/// <summary>
	/// Blink controller created alongside the present marker and handed that marker's sprite; every
	/// setup call hides it as well.
	/// </summary>
	protected MultiExSpriteBlink m_multiExSpriteBlink;

	/// <summary>
	/// Tints for the double element frame effects, chosen by GetColorByAttr; any element outside
	/// these five gets white.
	/// </summary>
	protected readonly Color COLOR_FIRE = new Color32(248,  66,  0, 255);
	protected readonly Color COLOR_WATER = new Color32(26, 138, 184, 255);
	protected readonly Color COLOR_THUNDER = new Color32(196,192, 0, 255);
	protected readonly Color COLOR_DARK = new Color32(128, 0, 128, 255);
	protected readonly Color COLOR_LIGHT = new Color32(255, 255, 200, 255);

	#region Utility Function.

	/// <summary>
	/// メイン属性画像(属性:炎)のファイル名を返す
	/// </summary>
	protected virtual string GetMainAttributeFileName_F()
	{
		return MAIN_ATTR_F_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:炎)のファイル名を返す
	/// </summary>
	protected virtual string GetSubAttributeFileName_F()
	{
		return SUB_ATTR_F_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:水)のファイル名を返す
	/// </summary>
	protected virtual string GetMainAttributeFileName_W()
	{
		return MAIN_ATTR_W_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:水)のファイル名を返す
	/// </summary>
	protected virtual string GetSubAttributeFileName_W()
	{
		return SUB_ATTR_W_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:雷)のファイル名を返す
	/// </summary>
	protected virtual string GetMainAttributeFileName_T()
	{
		return MAIN_ATTR_T_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:雷)のファイル名を返す
	/// </summary>
	protected virtual string GetSubAttributeFileName_T()
	{
		return SUB_ATTR_T_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:暗)のファイル名を返す
	/// </summary>
	protected virtual string GetMainAttributeFileName_D()
	{
		return MAIN_ATTR_D_ICON_NAME;
	}

	/// <summary>
	/// サブ属性画像(属性:暗)のファイル名を返す
	/// </summary>
	protected virtual string GetSubAttributeFileName_D()
	{
		return SUB_ATTR_D_ICON_NAME;
	}

	/// <summary>
	/// メイン属性画像(属性:光)のファイル名を返す
	/// </summary>
	protected virtual string GetMainAttributeFileName_L()
	{
		return MAIN_ATTR_L_ICON_NAME;
	}

	/// <summary>
	/// サブ属性画像(属性:光)のファイル名を返す
	/// </summary>
	protected virtual string GetSubAttributeFileName_L()
	{
		return SUB_ATTR_L_ICON_NAME;
	}
	#endregion

	#region Setup Function.
	/// <summary>
	/// カードアイコンをセットアップ
	/// </summary>
	public virtual void SetupCardIconParam(SetupInfo _info, Texture2D _charaTex, OptionParam _param = null)
	{
		// A null option object is replaced by defaults, so frame effects are on unless a caller
		// passes options with m_frameEffectEnabled set to false.
		OptionParam monoParam = new OptionParam();
		if (_param != null)
		{
			monoParam = _param;
		}
		// Calls the non-virtual overload with the resolved options, then applies the character
		// texture; a subclass that overrides this method still reaches the shared frame and icon
		// steps by calling base.
		SetupCardIconParam(_info, monoParam);
		RefreshChara(_charaTex);

		// プレゼントアイコンはSetupCardIconParamされたら非表示
		if (m_multiExSpriteBlink != null)
		{
			m_multiExSpriteBlink.gameObject.SetActive(false);
		}

		if (m_presentIcon != null)
		{
			m_presentIcon.SetActive(false);
		}
	}
	
	/// <summary>
	/// カードアイコンをセットアップ
	/// </summary>
	public void SetupCardIconParam(SetupInfo _info, OptionParam _param = null)
	{
		// --引数変換開始-- //
		int rarity = _info.rarity;
		// An element of -1 means none; a subElem of -1 marks a single element card in every step
		// below.
		int elem = _info.elem;
		int subElem = _info.subElem;

		// Null options become defaults here too, since this public overload can also be called
		// directly without a texture.
		OptionParam mangedParam = _param ?? new OptionParam();
		// --引数変換終了-- //

		// 超ベル(9以上)のレアリティならアイコン枠エフェクトを出す
		if (mangedParam.m_frameEffectEnabled)
		{
			// When the options disable effects, the effect sprites are not touched and keep
			// whatever state an earlier setup left them in.
			SetFrameIconEffect(rarity, elem, subElem);
		}

		SetAttirbuteIcons(rarity, elem, subElem);

		// 枠設定
		if (subElem != -1)
		{
			// For a dual element card, the main frame takes the sub element and the top and bottom
			// pieces take the main element: elem FIRE with subElem WATER gives a WATER frame with
			// FIRE pieces.
			SetCardFrame(rarity, subElem);
			SetCardSubFrame(rarity, elem);
		}
		else
		{
			// Single element card: the frame uses elem and SetCardSubFrame receives -1, so whether
			// the pieces show depends on what Utils returns for -1.
			SetCardFrame(rarity, elem);
			SetCardSubFrame(rarity, subElem);
		}

		// プレゼントアイコンはSetupCardIconParamされたら非表示
		if (m_multiExSpriteBlink != null)
		{
			// Any present marker from an earlier SetPresentIcon call is hidden on each setup; the
			// objects are kept, so a later SetPresentIcon reuses them.
			m_multiExSpriteBlink.gameObject.SetActive(false);
		}

		if (m_presentIcon != null)
		{
			m_presentIcon.SetActive(false);
		}
	}
	#endregion

	#region Setter Functions.

	public void printParam(int rarity, int mainAttr, int subAttr)
	{
	}

	/// <summary>
	/// キャラ画像を設定する(SmallCard用)
	/// </summary>
	public void RefreshChara(Texture2D smallTex)
	{
		// A texture shows the image; null puts the default texture on the material but hides the
		// object, so the icon shows only its frame.
		if (smallTex != null)
		{
			m_CharaImg.GetComponent<Renderer>().material.mainTexture = smallTex;
			m_CharaImg.SetActive(true);
		}
		else
		{
			m_CharaImg.GetComponent<Renderer>().material.mainTexture = m_DefaultTexture;
			m_CharaImg.SetActive(false);
		}
	}

	/// <summary>
	/// キャラ画像の色を変える
	/// </summary>
	public void SetCharaColor(Color color)
	{
		m_CharaImg.GetComponent<Renderer>().material.color = color;
	}

	/// <summary>
	/// キャラ画像の色tweenを止める
	/// </summary>
	public void StopCharaImgColorTween()
	{
		// GetComponent returns one iTween on the image, and it is stopped only when its name is
		// partyDamage, so other tweens keep running.
		iTween tween = m_CharaImg.GetComponent<iTween>();
		if (tween != null)
		{
			if (tween._name == "partyDamage")
			{
				iTween.StopByName(m_CharaImg, tween._name);
			}
		}
	}

	/// <summary>
	/// キャラ画像のアクティブをセット
	/// </summary>
	public void ActivateCharaImg(bool flag)
	{
		m_CharaImg.SetActive(flag);
	}

	/// <summary>
	/// 挙動を伴うカード素材を返す
	/// </summary>
	/// <returns></returns>
	public GameObject GetCharaObject()
	{
		return m_CharaImg;
	}
	#endregion

	#region Set Frame Icon.

	/// <summary>
	/// カード枠アイコンの画像を設定する
	/// </summary>
	/// <param name="rarity"></param>
	/// <param name="attr"></param>
	protected virtual void SetCardFrame(int rarity, int attr)
	{
		// The name comes from the element and rarity; an empty or null name returns early and
		// leaves the previous frame sprite in place.
		string frameName = Utils.GetFrameName(attr, rarity);
		if (string.IsNullOrEmpty(frameName))
		{
			return;
		}
		Utils.ReplaceSpriteByName(m_CardFrameIcon, frameName, false, true);
	}

	/// <summary>
	/// カードのサブ枠を設定する
	/// </summary>
	/// <param name="rarity"></param>
	/// <param name="attr"></param>
	protected virtual void SetCardSubFrame(int rarity, int attr)
	{
		// Both pieces are looked up with the same element and rarity; if either name is empty,
		// both are hidden rather than showing only one half.
		string topFrameName = Utils.GetSubFrameName("top", attr, rarity);
		string btmFrameName = Utils.GetSubFrameName("btm", attr, rarity);
		if (string.IsNullOrEmpty(topFrameName) || string.IsNullOrEmpty(btmFrameName))
		{
			m_FrameTopIcon.gameObject.SetActive(false);
			m_FrameBottomBorder.gameObject.SetActive(false);
			return;
		}
		Utils.ReplaceSpriteByName(m_FrameTopIcon, topFrameName, false, true);
		Utils.ReplaceSpriteBorderByName(m_FrameBottomBorder, btmFrameName, true);

		// Activated after the sprites are replaced, so a pair hidden by an earlier call or by
		// SetNullCardFrame appears again.
		m_FrameTopIcon.gameObject.SetActive(true);
		m_FrameBottomBorder.gameObject.SetActive(true);
	}

	/// <summary>
	/// Frame部分のColor変更
	/// </summary>
	public void SetCardFrameColor(Color color)
	{
		// Sets the renderer material color of the frame and sub frame, unlike
		// SetCardFrameAllPartsColor, which sets the exSprite color property.
		m_CardFrameIcon.GetComponent<Renderer>().material.color = color;
		m_CardSubFrameIcon.GetComponent<Renderer>().material.color = color;
	}
	
	/// <summary>
	/// カード枠の全パーツのColorを変更
	/// </summary>
	public void SetCardFrameAllPartsColor(Color color)
	{
		// Applies one color to the frame, sub frame, both attribute icons and the top and bottom
		// pieces; the character image and rarity effects keep their colors.
		m_CardFrameIcon.color = color;
		
		m_CardSubFrameIcon.color = color;
		
		m_MainAttributeIcon.color = color;
		m_SubAttributeIcon.color = color;
		
		m_FrameTopIcon.color = color;
		m_FrameBottomBorder.color = color;
	}
	
	/// <summary>
	/// アイコン(属性アイコン以外も透明)を透明にする
	/// </summary>
	public void SetOnlyIcon()
	{
		// Hides every frame part, attribute icon and effect, and leaves the character image as it
		// is.
		m_CardFrameIcon.gameObject.SetActive(false);
		m_CardSubFrameIcon.gameObject.SetActive(false);
		m_MainAttributeIcon.gameObject.SetActive(false);
		m_SubAttributeIcon.gameObject.SetActive(false);
		m_FrameTopIcon.gameObject.SetActive(false);
		m_FrameBottomBorder.gameObject.SetActive(false);

		m_FrameEffect_SS.gameObject.SetActive(false);
		m_FrameEffect_LEGEND.gameObject.SetActive(false);
		m_FrameEffect_MainAttr.gameObject.SetActive(false);
		m_FrameEffect_SubAttr.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// アイコンがnullだったらデフォルトアイコンで補う
	/// </summary>
	public void SetNullIcon()
	{
		// Only the frame is filled in; attribute icons and effects keep their current state.
		SetNullCardFrame();	// nullは枠を補うよ
	}
	/// <summary>
	/// nullだった場合に用いる、無属性デフォルト枠を設定する
	/// </summary>
	protected void SetNullCardFrame()
	{
		// Swaps in a fixed frame sprite name and hides the top and bottom pieces, which a later
		// SetCardSubFrame call can show again.
		Utils.ReplaceSpriteByName(m_CardFrameIcon, "own_frame4", false, true);
		m_FrameTopIcon.gameObject.SetActive(false);
		m_FrameBottomBorder.gameObject.SetActive(false);
	}
	#endregion
	
	#region Set Frame Icon Extra.

	/// <summary>
	/// レアリティによって枠アイコンに効果をつけたりつけなかったり
	/// </summary>
	/// <param name="rarity"></param>
	protected void SetFrameIconEffect(int rarity, int mainAttr, int subAttr)
	{
		// Both rarity effect references are required; when either is null, nothing here changes,
		// including the double element effects.
		if (m_FrameEffect_SS == null || m_FrameEffect_LEGEND == null)
		{
			return;
		}

		// 超ベルで属性が2つあればMain/Subに分ける
		if (9 <= rarity && subAttr != -1)
		{
			// Example: rarity 9 with subAttr WATER takes this path and returns before the switch,
			// so SS and LEGEND are switched off inside the double effect method instead, as long
			// as both double effects exist.
			SetDoubleColorFrameIconEffect(mainAttr, subAttr);
			return;
		}
		// そうでなければMain/Subのエフェクトを表示しない
		else
		{
			// A single element or a rarity below 9 hides the double effects before the rarity
			// switch turns on at most one of SS and LEGEND.
			m_FrameEffect_MainAttr.gameObject.SetActive(false);
			m_FrameEffect_SubAttr.gameObject.SetActive(false);
		}

		// 登録されてないやつとか指定されてないやつはオフにする
		switch ((Consts.RARITY)rarity)
		{
		// LEGEND shows only for rarity L, and the SS effect is hidden, so at most one of the two
		// is active.
		case Consts.RARITY.L:
			m_FrameEffect_SS.gameObject.SetActive(false);
			m_FrameEffect_LEGEND.gameObject.SetActive(true);
			break;
		// SS has no statements, so it shares the SS_PLUS branch.
		case Consts.RARITY.SS:
			// falldown
		case Consts.RARITY.SS_PLUS:
			m_FrameEffect_SS.gameObject.SetActive(true);
			m_FrameEffect_LEGEND.gameObject.SetActive(false);
			break;
		// Any other rarity value hides both effects, including values with no matching enum
		// member.
		default:
			m_FrameEffect_SS.gameObject.SetActive(false);
			m_FrameEffect_LEGEND.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// ダブル属性用のエフェクト
	/// </summary>
	/// <param name="maintAttr"></param>
	/// <param name="subAttr"></param>
	protected void SetDoubleColorFrameIconEffect(int maintAttr, int subAttr)
	{
		// Both double effects are required; if either is missing, this returns before SS and
		// LEGEND are switched off, leaving them as they were.
		if (m_FrameEffect_MainAttr == null || m_FrameEffect_SubAttr == null)
		{
			return;
		}

		// メインエフェクトはオフにする
		m_FrameEffect_SS.gameObject.SetActive(false);
		m_FrameEffect_LEGEND.gameObject.SetActive(false);

		m_FrameEffect_MainAttr.gameObject.SetActive(true);
		m_FrameEffect_SubAttr.gameObject.SetActive(true);

		// Each tint comes from GetColorByAttr; an element it does not handle gives white, so the
		// effect still shows but is not tinted.
		m_FrameEffect_MainAttr.color = GetColorByAttr(maintAttr);
		m_FrameEffect_SubAttr.color = GetColorByAttr(subAttr);
	}

	/// <summary>
	/// 属性に依存した色を返す
	/// </summary>
	protected Color GetColorByAttr(int attr)
	{
		// Maps each of the five elements to its tint; -1 or any other value falls to the default
		// and returns white.
		switch (attr)
		{
		case (int)Consts.ELEMENT.FIRE:
			return COLOR_FIRE;
		case (int)Consts.ELEMENT.WATER:
			return COLOR_WATER;
		case (int)Consts.ELEMENT.THUNDER:
			return COLOR_THUNDER;
		case (int)Consts.ELEMENT.DARK:
			return COLOR_DARK;
		case (int)Consts.ELEMENT.LIGHT:
			return COLOR_LIGHT;
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// アイコンのエフェクト系を強制的に非表示にする
	/// </summary>
	public void ForceDeactivateFrameEffect()
	{
		// Covers SS and LEGEND only; ForceDeactivetAttEffect hides the double element pair.
		m_FrameEffect_SS.gameObject.SetActive(false);
		m_FrameEffect_LEGEND.gameObject.SetActive(false);
	}

	/// <summary>
	/// 属性のエフェクト系を強制的に非表示にする
	/// </summary>
	public void ForceDeactivetAttEffect()
	{
		m_FrameEffect_MainAttr.gameObject.SetActive(false);
		m_FrameEffect_SubAttr.gameObject.SetActive(false);
	}
	#endregion
	
	#region Set Attribute Icon

	/// <summary>
	/// 属性(メイン＆サブ)のアイコンを設定する
	/// </summary>
	protected void SetAttirbuteIcons(int rarity, int mainAttr, int subAttr)
	{
		SetMainAttributeIcon(rarity, mainAttr);
		SetSubAttributeIcon(rarity, subAttr);
	}

	/// <summary>
	/// メイン属性のアイコンを設定する
	/// </summary>
	protected void SetMainAttributeIcon(int rarity, int mainAttr)
	{
		// 属性が指定されてなかったら消す
		if (mainAttr == -1)
		{
			// -1 hides the icon before any sprite lookup, so the old sprite stays on the hidden
			// object.
			m_MainAttributeIcon.gameObject.SetActive(false);
			return;
		}

		m_MainAttributeIcon.gameObject.SetActive(true);

		// Each element picks its name through a virtual getter, so a subclass changes the art
		// without touching this switch; an unknown element hides the icon again.
		switch (mainAttr)
		{
		case (int)Consts.ELEMENT.FIRE:
			Utils.ReplaceSpriteByName(m_MainAttributeIcon, GetMainAttributeFileName_F(), false, true);
			break;
		case (int)Consts.ELEMENT.WATER:
			Utils.ReplaceSpriteByName(m_MainAttributeIcon, GetMainAttributeFileName_W(), false, true);
			break;
		case (int)Consts.ELEMENT.THUNDER:
			Utils.ReplaceSpriteByName(m_MainAttributeIcon, GetMainAttributeFileName_T(), false, true);
			break;
		case (int)Consts.ELEMENT.DARK:
			Utils.ReplaceSpriteByName(m_MainAttributeIcon, GetMainAttributeFileName_D(), false, true);
			break;
		case (int)Consts.ELEMENT.LIGHT:
			Utils.ReplaceSpriteByName(m_MainAttributeIcon, GetMainAttributeFileName_L(), false, true);
			break;
		default:
			m_MainAttributeIcon.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// サブ属性のアイコンを設定する
	/// </summary>
	protected void SetSubAttributeIcon(int rarity, int subAttr)
	{
		// Activated first and hidden again on -1 or an unknown element, so the end state matches
		// checking before activating.
		m_SubAttributeIcon.gameObject.SetActive(true);

		// 属性が指定されてなかったら消す
		if (subAttr == -1)
		{
			m_SubAttributeIcon.gameObject.SetActive(false);
			return;
		}

		// 派生属性
		switch (subAttr)
		{
		case (int)Consts.ELEMENT.FIRE:
			Utils.ReplaceSpriteByName(m_SubAttributeIcon, GetSubAttributeFileName_F(), false, true);
			break;
		case (int)Consts.ELEMENT.WATER:
			Utils.ReplaceSpriteByName(m_SubAttributeIcon, GetSubAttributeFileName_W(), false, true);
			break;
		case (int)Consts.ELEMENT.THUNDER:
			Utils.ReplaceSpriteByName(m_SubAttributeIcon, GetSubAttributeFileName_T(), false, true);
			break;
		case (int)Consts.ELEMENT.DARK:
			Utils.ReplaceSpriteByName(m_SubAttributeIcon, GetSubAttributeFileName_D(), false, true);
			break;
		case (int)Consts.ELEMENT.LIGHT:
			Utils.ReplaceSpriteByName(m_SubAttributeIcon, GetSubAttributeFileName_L(), false, true);
			break;
		default:
			m_SubAttributeIcon.gameObject.SetActive(false);
			break;
		}
	}
	#endregion

	#region Other Functions.

	/// <summary>
	/// 子供要素個々の「Layer」タグを変更する
	/// </summary>
	public void SetLayer(int layer)
	{
		// The child list is built once, including inactive children, and reused after that;
		// objects parented later, such as the present marker from SetPresentIcon, are not in it
		// and keep their layer.
		if(childrenList == null)
		{
		    childrenList = gameObject.GetComponentsInChildren<Transform>(true);	// trueにしないと非アクティブ時機能しない
		}
		
		foreach (Transform child in childrenList)
		{
		    child.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// カードアイコンの色を統合で
	/// </summary>
	public void SetColor(Color color)
	{
		// 振り分けられてるイマゲちゃんを取る
		SetCharaColor(color);
		// The character image and frame are tinted through renderer materials; the rest are
		// exSprites whose color is set and then pushed with Commit, and each is skipped when its
		// reference is null.
		SetCardFrameColor(color);
		if (m_MainAttributeIcon != null)
		{
			m_MainAttributeIcon.color = color;
			m_MainAttributeIcon.Commit();
		}

		if (m_SubAttributeIcon != null)
		{
			m_SubAttributeIcon.color = color;
			m_SubAttributeIcon.Commit();
		}

		if (m_CardFrameIcon != null)
		{
			m_CardFrameIcon.color = color;
			m_CardFrameIcon.Commit();
		}

		if (m_FrameEffect_SS != null)
		{
			m_FrameEffect_SS.color = color;
			m_FrameEffect_SS.Commit();
		}

		if (m_FrameEffect_LEGEND != null)
		{
			m_FrameEffect_LEGEND.color = color;
			m_FrameEffect_LEGEND.Commit();
		}

		if (m_FrameEffect_MainAttr != null)
		{
			m_FrameEffect_MainAttr.color = color;
			m_FrameEffect_MainAttr.Commit();
		}

		if (m_FrameEffect_SubAttr != null)
		{
			m_FrameEffect_SubAttr.color = color;
			m_FrameEffect_SubAttr.Commit();
		}

		if (m_FrameTopIcon != null)
		{
			m_FrameTopIcon.color = color;
			m_FrameTopIcon.Commit();
		}

		if (m_FrameBottomBorder != null)
		{
			m_FrameBottomBorder.color = color;
			m_FrameBottomBorder.Commit();
		}
	}

	/// <summary>
	/// アイコンをグレースケール表示にする
	/// </summary>
	/// <param name="isGrayscale">グレースケールにするかどうか</param>
	/// <param name="haveSubAttr">グレースケールじゃ無い状態なら、サブあるかも</param>
	public void SetFrameGrayScale(bool isGrayscale, bool haveSubAttr)
	{
		// Grayscale hides the top and bottom pieces and puts the named grayscale shader on the
		// frame material; turning it off restores the ex2D shader and shows the pieces again only
		// when haveSubAttr is true, so the caller must say whether the card has a sub element.
		if (m_FrameBottomBorder == null || m_CardFrameIcon == null)
		{
			return;
		}
		if (isGrayscale)
		{
			m_FrameTopIcon.gameObject.SetActive(false);
			m_FrameBottomBorder.gameObject.SetActive(false);

			Material mt = m_CardFrameIcon.gameObject.renderer.material;
			mt.shader = Shader.Find("Custom/GrayScale");
			m_CardFrameIcon.gameObject.renderer.material = mt;
		}
		else
		{
			if (haveSubAttr)
			{
				m_FrameTopIcon.gameObject.SetActive(true);
				m_FrameBottomBorder.gameObject.SetActive(true);
			}

			Material mt = m_CardFrameIcon.gameObject.renderer.material;
			mt.shader = Shader.Find("ex2D/Alpha Blended");
			m_CardFrameIcon.gameObject.renderer.material = mt;
		}
	}
	#endregion

	#region Present Functions.

	/// <summary>
	/// プレゼントアイコン表示
	/// </summary>
	public virtual void SetPresentIcon()
	{
		// プレゼントアイコン
		if (m_multiExSpriteBlink == null)
		{
			// The blink controller is loaded from Resources and instantiated once, parented at the
			// card origin, then reused; if the prefab has no MultiExSpriteBlink, this returns
			// before the marker is created.
			m_multiExSpriteBlink = (Instantiate(Resources.Load("Prefabs/Card/Common/MultiExSpriteBlink")) as GameObject).GetComponent<MultiExSpriteBlink>();
			if (m_multiExSpriteBlink == null)
			{
				return;
			}
			m_multiExSpriteBlink.transform.parent = this.transform;
			m_multiExSpriteBlink.transform.localPosition = Vector3.zero;
		}
		m_multiExSpriteBlink.gameObject.SetActive(true);

		// アイコン
		if (m_presentIcon == null)
		{
			// The marker is likewise created once, placed at a fixed local offset and given a
			// scale of one; SetPresentIconZOrder can later change only its z.
			m_presentIcon = Instantiate(Resources.Load("Prefabs/Card/Common/PresentIcon")) as GameObject;
			if (m_presentIcon == null)
			{
				return;
			}
			m_presentIcon.transform.parent = this.transform;
			m_presentIcon.transform.localPosition = new Vector3(25, -25, -0.6f);
			m_presentIcon.transform.localScale = Vector3.one;
		}

		exSprite ex = m_presentIcon.GetComponent<exSprite>();
		if (ex != null)
		{
			List<exSpriteBase> list = new List<exSpriteBase>();
			list.Add(ex);

			// The marker's sprite becomes the only entry in the blink list; Setup runs on every
			// call, not only when the objects are new.
			m_multiExSpriteBlink.Setup(list, 1.4f, 1f);
		}

		return;
	}

	/// <summary>
	/// プレゼントアイコンをローカル空間でZ移動させる
	/// </summary>
	public void SetPresentIconZOrder(float zValue)
	{
		// Keeps the marker's x and y and replaces only z; does nothing before the first
		// SetPresentIcon call.
		if (m_presentIcon != null)
		{
			Vector3 pos = m_presentIcon.transform.localPosition;
			pos.z = zValue;
			m_presentIcon.transform.localPosition = pos;
		}
	}
	#endregion

	/// <summary>
	/// カード画像のみ表示する
	/// </summary>
	public void SetCharaImageOnly()
	{
		// Hides the same set of parts as SetOnlyIcon, listed in a different order; the character
		// image is left as it is.
		m_MainAttributeIcon.gameObject.SetActive(false);
		m_SubAttributeIcon.gameObject.SetActive(false);
		m_CardFrameIcon.gameObject.SetActive(false);
		m_CardSubFrameIcon.gameObject.SetActive(false);

		m_FrameEffect_SS.gameObject.SetActive(false);
		m_FrameEffect_LEGEND.gameObject.SetActive(false);
		m_FrameEffect_MainAttr.gameObject.SetActive(false);
		m_FrameEffect_SubAttr.gameObject.SetActive(false);

		m_FrameTopIcon.gameObject.SetActive(false);
		m_FrameBottomBorder.gameObject.SetActive(false);
	}

	/// <summary>
	/// 追加機能設定用Param
	/// </summary>
	public class OptionParam
	{
		/// <summary>
		/// True by default, so frame effects are applied unless a caller clears it; false makes
		/// setup skip SetFrameIconEffect entirely.
		/// </summary>
		public bool m_frameEffectEnabled;

		public OptionParam()
		{
			m_frameEffectEnabled = true;
		}
	}
}
