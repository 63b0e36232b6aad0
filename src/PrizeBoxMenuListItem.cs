/*
 * Shows one prize box item as a card icon with a rarity and attribute overlay, greyed out with a
 * completed marker once the item is opened. Setup can be called again on the same item and reuses
 * both icons. The detail button appears only when the item has a detail URL, and a press passes
 * that URL to the stored callback.
 */
using System;
using UnityEngine;

public class PrizeBoxMenuListItem : MonoBehaviour
{
	private const string ICON_PREFAB_PATH = "Prefabs/Card/Common/CardIcon";

	private const string ICON_APPEND_PREFAB_PATH = "Prefabs/Card/Common/CardIconAppend";

	private CardIconBase cardIcon;

	private CardIconAppend cardIconAppend;

	[SerializeField]
	private EX2D_Button detailButton;

	[SerializeField]
	private GameObject completedIcon;

	/// <summary>
	/// Tint applied to both icon parts when the item is already opened.
	/// </summary>
	private static readonly Color GRAY_COLOR = new Color(0.25f, 0.25f, 0.25f, 1f);

	private Action<string> onPressedDetailButton;

	private string detailUrl = string.Empty;

	/// <summary>
	/// Stores the callback before the main setup; calling the two-argument overload alone keeps any
	/// callback stored earlier.
	/// </summary>
	public void Setup(PrizeBoxData.ItemInfo itemInfo, Texture2D cardTexture, Action<string> onPressedDetailButton)
	{
		this.onPressedDetailButton = onPressedDetailButton;
		this.Setup(itemInfo, cardTexture);
	}

	public void Setup(PrizeBoxData.ItemInfo itemInfo, Texture2D cardTexture)
	{
		// Both icon objects are created on the first Setup only and reused afterwards.
		if (this.cardIcon == null)
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/Card/Common/CardIcon");
			this.cardIcon = (UnityEngine.Object.Instantiate(prefab) as GameObject).GetComponent<CardIconBase>();
			Transform transform = this.cardIcon.transform;
			transform.SetParent(base.transform);
			transform.localPosition = Vector3.zero;
		}
		if (this.cardIconAppend == null)
		{
			UnityEngine.Object prefab2 = Resources.Load("Prefabs/Card/Common/CardIconAppend");
			this.cardIconAppend = (UnityEngine.Object.Instantiate(prefab2) as GameObject).GetComponent<CardIconAppend>();
			Transform transform2 = this.cardIconAppend.transform;
			transform2.SetParent(base.transform);
			// The overlay sits one unit toward negative z from the card icon.
			transform2.localPosition = Vector3.back;
		}
		SetupInfo setupInfo = new SetupInfo(itemInfo.cardData);
		CardIconBase.OptionParam optionParam = new CardIconBase.OptionParam();
		optionParam.m_frameEffectEnabled = false;
		this.cardIcon.SetupCardIconParam(setupInfo, cardTexture, optionParam);
		// Frame and attribute effects are forced off after setup, in addition to the frame option
		// set above.
		this.cardIcon.ForceDeactivateFrameEffect();
		this.cardIcon.ForceDeactivetAttEffect();
		CardIconAppend.OptionParam optionParam2 = new CardIconAppend.OptionParam();
		optionParam2.isRarityIconEnabled = true;
		optionParam2.isManaPlusEnabled = true;
		this.cardIconAppend.SetupOption(optionParam2, itemInfo.cardData.rarity, itemInfo.cardData.attr);
		if (itemInfo.isOpened)
		{
			this.cardIcon.SetColor(PrizeBoxMenuListItem.GRAY_COLOR);
			this.cardIconAppend.SetColor(PrizeBoxMenuListItem.GRAY_COLOR);
			this.completedIcon.SetActive(true);
		}
		else
		{
			this.cardIcon.SetColor(Color.white);
			this.cardIconAppend.SetColor(Color.white);
			this.completedIcon.SetActive(false);
		}
		this.detailUrl = itemInfo.detailUrl;
		bool flag = this.HasDetail();
		// The button is hidden and disabled together when there is no detail URL.
		this.detailButton.gameObject.SetActive(flag);
		this.detailButton.ButtonEnable = flag;
	}

	public bool HasDetail()
	{
		return !string.IsNullOrEmpty(this.detailUrl);
	}

	public void SetLayer(int layer)
	{
		if (this.cardIcon != null)
		{
			this.cardIcon.SetLayer(layer);
		}
		if (this.cardIconAppend != null)
		{
			this.cardIconAppend.SetLayer(layer);
		}
		// Passing true includes inactive children, so hidden parts of the detail button also move
		// to the new layer.
		Transform[] componentsInChildren = this.detailButton.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		this.completedIcon.layer = layer;
	}

	private void OnPressedDetailButton()
	{
		// A press with no stored callback does nothing.
		if (this.onPressedDetailButton != null)
		{
			this.onPressedDetailButton(this.detailUrl);
		}
	}
}
