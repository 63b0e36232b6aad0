/*
 * Builds one reward row: Open sets the title, then places a sprite icon for each reward kind
 * stored under the row index and a card icon for each card copy, five to a grid row. CreateIcon
 * and CreateCardIcon share the cursor in m_posX and m_posY and pass the icon count back through
 * their return values. m_blockCount and m_cardIconImgCount let callers read back how many rows and
 * card textures the row used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestRewardExplainLine : MonoBehaviour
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

	/// <summary>
	/// Icons placed so far, used by getSpaceBlockSpace to count grid rows.
	/// </summary>
	private int m_blockCount;

	/// <summary>
	/// Distinct cards shown so far, which is also this row's offset into the shared texture array.
	/// </summary>
	private int m_cardIconImgCount;

	/// <summary>
	/// Local position for the next icon; it starts at the grid origin and moves after each icon.
	/// </summary>
	private float m_posX = -200f;

	private float m_posY = -31f;

	public int getCardIconImgNum()
	{
		return this.m_cardIconImgCount;
	}

	public int getSpaceBlockSpace()
	{
		// Rows beyond the first: 7 icons give 7/5 = 1, while exactly 5 give 1 - 1 = 0 because the
		// fifth icon does not open a new row. With no icons the result is -1.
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
		// Looks up the atlas frame named "present_" plus the reward kind, for example
		// "present_money".
		component.SetSprite(component.atlas, component.atlas.GetIndexByName(name), false);
		component.Commit();
		gameObject.SetActive(true);
		iconCount++;
		// After the fifth icon the cursor wraps back to x -200 and drops to y -81; otherwise it
		// moves 45 to the right.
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

	private int CreateCardIcon(int iconCount, List<CardData> cardList, List<int> numList, Texture2D[] texture2DList, int totalCardIconNum)
	{
		int num = 0;
		foreach (CardData current in cardList)
		{
			// numList is read by the same position as cardList, so each card is drawn as many
			// times as its count.
			for (int i = 0; i < numList[num]; i++)
			{
				GameObject original = Resources.Load("Prefabs/Card/Common/CardIcon") as GameObject;
				CardIconBase component = (UnityEngine.Object.Instantiate(original) as GameObject).GetComponent<CardIconBase>();
				component.transform.parent = base.transform;
				component.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -4f);
				component.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				SetupInfo info = new SetupInfo(current);
				// All copies of a card share one texture; with totalCardIconNum 3, the second card
				// reads slot 4.
				component.SetupCardIconParam(info, texture2DList[this.m_cardIconImgCount + totalCardIconNum], null);
				GameObject original2 = Resources.Load("Prefabs/Card/Common/CardIconAppend") as GameObject;
				CardIconAppend component2 = (UnityEngine.Object.Instantiate(original2) as GameObject).GetComponent<CardIconAppend>();
				component2.transform.parent = base.transform;
				component2.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -4f);
				component2.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
				optionParam.isRarityIconEnabled = true;
				optionParam.isManaPlusEnabled = true;
				optionParam.manaPlus = current.plusStatus;
				optionParam.manaPlusLimit = current.manaPlusLimit;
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
			}
			// Advanced once per card, not once per copy, to match how the textures are indexed.
			this.m_cardIconImgCount++;
			num++;
		}
		return iconCount;
	}

	public void Open(TopBannerEventData.TopBannerCardData topBannerCardData, Vector3 offSetPos, int index, Texture2D[] texture2DList, int totalCardIconNum)
	{
		this.title.Text = topBannerCardData.rewardText[index];
		int num = 0;
		// The fixed order of these checks sets the left-to-right order of the reward kinds on the
		// grid.
		if (topBannerCardData.crystalList.ContainsKey(index))
		{
			num = this.CreateIcon("crystal", num);
		}
		if (topBannerCardData.moneyList.ContainsKey(index))
		{
			num = this.CreateIcon("money", num);
		}
		if (topBannerCardData.friendList.ContainsKey(index))
		{
			num = this.CreateIcon("mate", num);
		}
		if (topBannerCardData.deckCostList.ContainsKey(index))
		{
			num = this.CreateIcon("cost", num);
		}
		if (topBannerCardData.boxList.ContainsKey(index))
		{
			num = this.CreateIcon("box", num);
		}
		if (topBannerCardData.expList.ContainsKey(index))
		{
			num = this.CreateIcon("exp", num);
		}
		if (topBannerCardData.cardList.ContainsKey(index))
		{
			num = this.CreateCardIcon(num, topBannerCardData.cardList[index], topBannerCardData.cardNumList[index], texture2DList, totalCardIconNum);
		}
	}
}
