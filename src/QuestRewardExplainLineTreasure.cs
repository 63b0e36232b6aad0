/*
 * Builds the treasure reward row: Open adds a money icon and a friend-point icon when those
 * amounts are nonzero, then one card icon for each treasure card, five to a grid row. Both
 * creation methods share the cursor in m_posX and m_posY and pass the running icon count through
 * their return values. Each card uses its own texture slot, and that count can be read back
 * through getCardIconImgNum.
 */
using System;
using UnityEngine;

public class QuestRewardExplainLineTreasure : MonoBehaviour
{
	public const float ICON_BASE_X = -200f;

	public const float ICON_BASE_Y = -31f;

	public const float ICON_SPACE_X = 45f;

	public const float ICON_SPACE_Y = 50f;

	public const int ICON_LINE_INDEX = 5;

	[SerializeField]
	public SysFontText title;

	[SerializeField]
	public exSprite icon_common;

	private int m_blockCount;

	/// <summary>
	/// Each card here takes its own slot, so this equals the number of card icons drawn.
	/// </summary>
	private int m_cardIconImgCount;

	private float m_posX = -200f;

	private float m_posY = -31f;

	public int getCardIconImgNum()
	{
		return this.m_cardIconImgCount;
	}

	public int getSpaceBlockSpace()
	{
		// Rows beyond the first: 10 icons give 2 - 1 = 1, and 11 icons give 2.
		int num = this.m_blockCount / 5;
		if (this.m_blockCount % 5 == 0)
		{
			num--;
		}
		return num;
	}

	private int CreateIcon(string fileName, int iconCount)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(this.icon_common.gameObject) as GameObject;
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -4f);
		string name = "present_" + fileName;
		exSprite component = gameObject.GetComponent<exSprite>();
		component.SetSprite(component.atlas, component.atlas.GetIndexByName(name), false);
		component.Commit();
		gameObject.SetActive(true);
		iconCount++;
		// The row wraps after every fifth icon. The updated count is returned so Open can pass it
		// into the next call.
		if (iconCount % 5 == 0)
		{
			this.m_posX = -200f;
			this.m_posY -= 50f;
		}
		else
		{
			this.m_posX += 45f;
		}
		this.m_blockCount++;
		return iconCount;
	}

	private int CreateCardIcon(int iconCount, CardData card, Texture2D[] texture2DList, int totalCardIconNum)
	{
		GameObject original = Resources.Load("Prefabs/Card/Common/CardIcon") as GameObject;
		CardIconBase component = (UnityEngine.Object.Instantiate(original) as GameObject).GetComponent<CardIconBase>();
		component.transform.parent = base.transform;
		component.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -4f);
		component.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		SetupInfo info = new SetupInfo(card);
		// With totalCardIconNum 2, the first treasure card reads slot 2 and the next card reads
		// slot 3.
		component.SetupCardIconParam(info, texture2DList[this.m_cardIconImgCount + totalCardIconNum], null);
		GameObject original2 = Resources.Load("Prefabs/Card/Common/CardIconAppend") as GameObject;
		CardIconAppend component2 = (UnityEngine.Object.Instantiate(original2) as GameObject).GetComponent<CardIconAppend>();
		component2.transform.parent = base.transform;
		component2.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -4f);
		component2.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
		optionParam.isRarityIconEnabled = true;
		optionParam.isManaPlusEnabled = true;
		optionParam.manaPlus = card.plusStatus;
		optionParam.manaPlusLimit = card.manaPlusLimit;
		component2.SetupOption(optionParam, info.rarity, info.elem);
		iconCount++;
		if (iconCount % 5 == 0)
		{
			this.m_posX = -200f;
			this.m_posY -= 50f;
		}
		else
		{
			this.m_posX += 45f;
		}
		this.m_blockCount++;
		// Advanced on every call, so repeated cards in treasureList still get separate textures.
		this.m_cardIconImgCount++;
		return iconCount;
	}

	public void Open(TopBannerEventData.TopBannerCardData topBannerCardData, Texture2D[] texture2DList, int totalCardIconNum)
	{
		// No title is set for this row. Icons are placed money first, then friend points, then
		// cards.
		int num = 0;
		if (topBannerCardData.treasureMoney != 0)
		{
			num = this.CreateIcon("money", num);
		}
		if (topBannerCardData.treasureFriendPoint != 0)
		{
			num = this.CreateIcon("mate", num);
		}
		foreach (CardData current in topBannerCardData.treasureList)
		{
			num = this.CreateCardIcon(num, current, texture2DList, totalCardIconNum);
		}
	}
}
