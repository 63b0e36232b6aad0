/*
 * Fills a score-event banner from one ActScoreEventTop. Initialize looks up named child objects
 * and writes the comma-formatted point and piece totals. It also shows the points left until the
 * next reward and toggles a lock image. It then hands off to the helpers, which show the owned
 * special pieces and set the reward icon and text. Each step is skipped when its child object is
 * not found, so a banner prefab may leave some parts out.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectVariousPieceEventBanner : MonoBehaviour
{
	private static readonly string TOTAL_POINT				= "TotalPoint";
	private static readonly string NEXT_POINT				= "NextPoint";
	private static readonly string PIECE_COUNT				= "PieceCount";
	private static readonly string LOCK_TOTAL_POINT_IMAGE	= "LockTotalPtImage";
	private static readonly string BLUE_PIECE				= "BluePiece";
	private static readonly string PINK_PIECE				= "PinkPiece";
	private static readonly string YELLOW_PIECE				= "YellowPiece";
	private static readonly string REWARD_ITEM_ROOT			= "RewardItemRoot";
	private static readonly string REWARD_ITEM				= "RewardItem";
	private static readonly string REWARD_TEXT				= "RewardText";

	public void Initialize(ActScoreEventTop scoreEventData)
	{
		GameObject totalPointObj = GameObjectExtension.FindChildWithAll(gameObject, TOTAL_POINT);
		if (totalPointObj != null)
		{
			exSpriteFont totalPointSpriteFont = totalPointObj.GetComponent<exSpriteFont>();
			totalPointSpriteFont.text = Utils.ValueAddComma(scoreEventData.currentPoint);
		}

		GameObject pieceCountObj = GameObjectExtension.FindChildWithAll(gameObject, PIECE_COUNT);
		if (pieceCountObj != null)
		{
			exSpriteFont pieceCountSpriteFont = pieceCountObj.GetComponent<exSpriteFont>();
			pieceCountSpriteFont.text = Utils.ValueAddComma(scoreEventData.currentSubPoint);
		}

		GameObject nextPointObj = GameObjectExtension.FindChildWithAll(gameObject, NEXT_POINT);
		if (nextPointObj != null)
		{
			// Clamped to zero so a total at or past the threshold shows the max-level string
			// rather than a negative number; e.g. next 5000 and current 4200 shows 800, while
			// current 5200 gives 0.
			int subValue = Mathf.Max(0, scoreEventData.nextRewardPoint - scoreEventData.currentPoint);
			exSpriteFont nextPointSpriteFont = nextPointObj.GetComponent<exSpriteFont>();
			string nextPointStr = (subValue > 0) ? Utils.ValueAddComma(subValue) : GameString.GetString("CARD_PARAM_MAXLV");
			nextPointSpriteFont.text = nextPointStr;
			nextPointSpriteFont.Commit();
		}

		GameObject lockTotalPointImageObj = GameObjectExtension.FindChildWithAll(gameObject, LOCK_TOTAL_POINT_IMAGE);
		if (lockTotalPointImageObj != null)
		{
			bool isActive = !scoreEventData.isOpenRewardInfo;
			lockTotalPointImageObj.SetActive(isActive);
		}

		// 特別ピースのアクティブ調整
		SetSpecialPieceSetActive(scoreEventData);

		// 報酬表示
		SetRewardData(scoreEventData.rewardData);
	}

	/// <summary>
	/// The list holds only the children that were found, added in blue, pink, yellow order;
	/// SetSpecialPieceSetActive pairs these positions with the status entries.
	/// </summary>
	private List<GameObject> GetSpecialPieceObjList()
	{
		List<GameObject> returnList = new List<GameObject>();
		GameObject bluePieceObj = GameObjectExtension.FindChildWithAll(gameObject, BLUE_PIECE);
		if (bluePieceObj != null)
		{
			returnList.Add(bluePieceObj);
		}

		GameObject pinkPieceObj = GameObjectExtension.FindChildWithAll(gameObject, PINK_PIECE);
		if (pinkPieceObj != null)
		{
			returnList.Add(pinkPieceObj);
		}

		GameObject yellowPieceObj = GameObjectExtension.FindChildWithAll(gameObject, YELLOW_PIECE);
		if (yellowPieceObj != null)
		{
			returnList.Add(yellowPieceObj);
		}

		return returnList;
	}

	private void SetSpecialPieceSetActive(ActScoreEventTop scoreEventData)
	{
		// 所持状態取得
		string existStatus = scoreEventData.existItemStatus;
		// A null or empty status leaves existCount at 0, so every found piece object is hidden.
		List<int> existList = null;
		int existCount = 0;
		if (!string.IsNullOrEmpty(existStatus))
		{
			existList = Utils.GetCSVStringSplitList(existStatus);
			existCount = existList.Count;
		}

		// 各オブジェのアクティブ調整
		List<GameObject> specialPieceObjList = GetSpecialPieceObjList();
		for (int index = 0; index < specialPieceObjList.Count; ++ index)
		{
			GameObject pieceObj = specialPieceObjList[index];
			if (pieceObj == null)
			{
				continue;
			}

			bool isExist = false;
			// Entry i of the parsed status controls list item i; only the value 1 counts as owned,
			// so a status parsed to [1,0,1] shows the first and third items.
			if (existCount > index)
			{
				if (existList[index] == 1)
				{
					isExist = true;
				}
			}

			pieceObj.SetActive(isExist);
		}
	}

	private void SetRewardData(DefenceDamageRankingData.RewardData rewardData)
	{
		GameObject rewardItemRootObj = GameObjectExtension.FindChildWithAll(gameObject, REWARD_ITEM_ROOT);
		// With no reward or no root object nothing is touched, so the root keeps the active state
		// it has in the prefab.
		if (rewardData == null || rewardItemRootObj == null)
		{
			return;
		}

		// 表示するアイコン画像取得できない時は特に何もしない
		string iconSpriteName = Utils.GetRewardIconSpriteName(rewardData.rewardType);
		if (string.IsNullOrEmpty(iconSpriteName))
		{
			return;
		}

		// 報酬セットが表示されていない時は表示する
		rewardItemRootObj.SetActive(true);

		GameObject rewardItemObj = GameObjectExtension.FindChildWithAll(gameObject, REWARD_ITEM, false);
		if (rewardItemObj != null)
		{
			exSprite rewardItemSprite = rewardItemObj.GetComponent<exSprite>();
			// Keeps the sprite's own atlas and only switches the index to the icon named for the
			// reward type.
			rewardItemSprite.SetSprite(rewardItemSprite.atlas, rewardItemSprite.atlas.GetIndexByName(iconSpriteName), false);
		}

		GameObject rewardTextObj = GameObjectExtension.FindChildWithAll(gameObject, REWARD_TEXT, false);
		if (rewardTextObj != null)
		{
			exSpriteFont rewardTextSpriteFont = rewardTextObj.GetComponent<exSpriteFont>();
			rewardTextSpriteFont.text = rewardData.rewardText;
			rewardTextSpriteFont.Commit();
		}
	}
}
