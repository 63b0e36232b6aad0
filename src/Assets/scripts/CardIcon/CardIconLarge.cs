/*
 * Adapts the card icon to the large layout: the same setup sequence runs, but attribute sprites
 * use the m2 names, the frame and sub frame are border sprites named by the large frame lookups,
 * and rarity 9 or above adds a background texture chosen by element. Setup calls the base version
 * first and then applies the frames and background again, and the present marker is placed at an
 * offset of its own.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カードアイコンLarge部分
/// </summary>
public class CardIconLarge : CardIconBase
{
	/// <summary>
	/// Large layout sprite names returned by the getter overrides below; the base class reaches
	/// them only through those getters.
	/// </summary>
	private const string MAIN_ATTR_F_ICON_NANE = "m2_fire";
	private const string SUB_ATTR_F_ICON_NANE = "m2_sub_fire";
	private const string MAIN_ATTR_W_ICON_NANE = "m2_water";
	private const string SUB_ATTR_W_ICON_NANE = "m2_sub_water";
	private const string MAIN_ATTR_T_ICON_NANE = "m2_thunder";
	private const string SUB_ATTR_T_ICON_NANE = "m2_sub_thunder";
	private const string MAIN_ATTR_D_ICON_NANE = "m2_dark";
	private const string SUB_ATTR_D_ICON_NANE = "m2_sub_dark";
	private const string MAIN_ATTR_L_ICON_NANE = "m2_light";
	private const string SUB_ATTR_L_ICON_NANE = "m2_sub_light";

	/// <summary>
	/// Shown with an element background texture for rarity 9 and above, and hidden otherwise.
	/// </summary>
	[SerializeField]
	protected GameObject m_BackGround;
	/// <summary>
	/// The SetCardFrame and SetCardSubFrame overrides here write to these borders in place of the
	/// base frame icon and top and bottom pieces.
	/// </summary>
	[SerializeField]
	protected exSpriteBorder m_MainFrameBorder;
	[SerializeField]
	protected exSpriteBorder m_SubFrameBorder;

	#region Setup Function.
	/// <summary>
	/// カードアイコンをセットアップ
	/// </summary>
	public override void SetupCardIconParam(SetupInfo _info, Texture2D _charaTex, OptionParam _param = null)
	{
		// --引数変換開始-- //
		int rarity = _info.rarity;
		int elem = _info.elem;
		int subElem = _info.subElem;

		// Null options become defaults before being passed to base, so base and this method see
		// the same options object.
		OptionParam monoParam = new OptionParam();
		if (_param != null)
		{
			monoParam = _param;
		}
		// --引数変換終了-- //

		base.SetupCardIconParam(_info, _charaTex, monoParam);

		// 枠設定
		if (subElem != -1)
		{
			// Frames are applied here after base setup with the same swap rule: a dual element
			// card gets the sub element's frame and the main element's sub frame.
			SetCardFrame(rarity, subElem);
			SetCardSubFrame(rarity, elem);
		}
		else
		{
			SetCardFrame(rarity, elem);
			SetCardSubFrame(rarity, subElem);
		}
		// The background follows the main element, not the sub element, even on a dual element
		// card.
		SetBgAnimation(rarity, elem);

		// プレゼントアイコンはSetupCardIconParamされたら非表示
		if (m_multiExSpriteBlink != null)
		{
			// Hidden again here as in base, so the marker stays off after a large setup.
			m_multiExSpriteBlink.gameObject.SetActive(false);
		}

		if (m_presentIcon != null)
		{
			m_presentIcon.SetActive(false);
		}
	}
	#endregion

	#region Utility Function.

	/// <summary>
	/// メイン属性画像(属性:炎)のファイル名を返す
	/// </summary>
	protected override string GetMainAttributeFileName_F()
	{
		return MAIN_ATTR_F_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:炎)のファイル名を返す
	/// </summary>
	protected override string GetSubAttributeFileName_F()
	{
		return SUB_ATTR_F_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:水)のファイル名を返す
	/// </summary>
	protected override string GetMainAttributeFileName_W()
	{
		return MAIN_ATTR_W_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:水)のファイル名を返す
	/// </summary>
	protected override string GetSubAttributeFileName_W()
	{
		return SUB_ATTR_W_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:雷)のファイル名を返す
	/// </summary>
	protected override string GetMainAttributeFileName_T()
	{
		return MAIN_ATTR_T_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:雷)のファイル名を返す
	/// </summary>
	protected override string GetSubAttributeFileName_T()
	{
		return SUB_ATTR_T_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:暗)のファイル名を返す
	/// </summary>
	protected override string GetMainAttributeFileName_D()
	{
		return MAIN_ATTR_D_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:暗)のファイル名を返す
	/// </summary>
	protected override string GetSubAttributeFileName_D()
	{
		return SUB_ATTR_D_ICON_NANE;
	}

	/// <summary>
	/// メイン属性画像(属性:光)のファイル名を返す
	/// </summary>
	protected override string GetMainAttributeFileName_L()
	{
		return MAIN_ATTR_L_ICON_NANE;
	}

	/// <summary>
	/// サブ属性画像(属性:光)のファイル名を返す
	/// </summary>
	protected override string GetSubAttributeFileName_L()
	{
		return SUB_ATTR_L_ICON_NANE;
	}
	#endregion

	#region Set Icon.

	/// <summary>
	/// カード枠アイコンの画像を設定する
	/// </summary>
	/// <param name="rarity"></param>
	/// <param name="mainAttr"></param>
	protected override void SetCardFrame(int rarity, int mainAttr)
	{
		// Looks up a large frame name and puts it on the main border; an empty name leaves the
		// previous border sprite in place.
		string frameName = Utils.GetLargeFrameName(mainAttr, rarity);
		if (string.IsNullOrEmpty(frameName))
		{
			return;
		}
		Utils.ReplaceSpriteBorderByName(m_MainFrameBorder, frameName, true);
	}

	/// <summary>
	/// カードのサブ枠を設定する
	/// </summary>
	/// <param name="rarity"></param>
	/// <param name="subAttr"></param>
	protected override void SetCardSubFrame(int rarity, int subAttr)
	{
		// An empty name hides the sub border; otherwise the border is shown and given the named
		// sprite.
		string subFrameName = Utils.GetLargeSubFrameName(subAttr, rarity);
		if (string.IsNullOrEmpty(subFrameName))
		{
			m_SubFrameBorder.gameObject.SetActive(false);
			return;
		}

		m_SubFrameBorder.gameObject.SetActive(true);
		Utils.ReplaceSpriteBorderByName(m_SubFrameBorder, subFrameName, true);
	}

	/// <summary>
	/// アイコン背面へのエフェクト設定
	/// </summary>
	protected void SetBgAnimation(int rarity, int attr)
	{
		// Rarity 9 or above loads the element's background texture from Resources and puts it on
		// the background material; lower rarities only hide the object and keep the old texture.
		if (9 <= rarity)
		{
			m_BackGround.SetActive(true);
			string imgPath = Utils.GetSSCardBackgroundPath(attr);
			Texture2D backImg = (Texture2D)Resources.Load(imgPath);
			m_BackGround.renderer.material.mainTexture = backImg;
		}
		else
		{
			m_BackGround.SetActive(false);
		}
	}
	#endregion

	#region Present Functions.

	/// <summary>
	/// プレゼントアイコン表示
	/// </summary>
	public override void SetPresentIcon()
	{
		// プレゼントアイコン
		if (m_multiExSpriteBlink == null)
		{
			// Same one-time creation as the base version; only the marker's position differs.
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
			m_presentIcon = Instantiate(Resources.Load("Prefabs/Card/Common/PresentIcon")) as GameObject;
			if (m_presentIcon == null)
			{
				return;
			}
			m_presentIcon.transform.parent = this.transform;
			// Large layout offset for the marker; unlike the base version, the scale is not reset
			// after parenting.
			m_presentIcon.transform.localPosition = new Vector3(-30, -85, -0.6f);
		}

		exSprite ex = m_presentIcon.GetComponent<exSprite>();
		if (ex != null)
		{
			List<exSpriteBase> list = new List<exSpriteBase>();
			list.Add(ex);

			m_multiExSpriteBlink.Setup(list, 1.4f, 1f);
		}

		return;
	}
	#endregion
}
