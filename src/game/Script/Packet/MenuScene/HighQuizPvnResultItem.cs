/*
 * Builds one row of a quiz result list by cloning prefab parts that the EventPvnBattleManager
 * singleton holds and placing each clone under one of the serialized locators. Setup picks the
 * background, school-name plate, "you" marker and standing character from the user data, then
 * calls SetupScore. SetupScore fills the turn count, time, previous rank, rank-change arrow and
 * current-rank badge. A negative userId marks an NPC row, and it changes both the background clone
 * and which score backing stays visible.
 */
using System;
using UnityEngine;

public class HighQuizPvnResultItem : MonoBehaviour
{
	[SerializeField]
	private Transform m_bgLocator;
	[SerializeField]
	private Transform m_charaLocator;
	[SerializeField]
	private Transform m_nameLocator;
	[SerializeField]
	private Transform m_leadLocator;
	[SerializeField]
	private Transform m_youLocator;
	[SerializeField]
	private exSpriteFont m_turnNum;
	[SerializeField]
	private exSprite m_batchBG;
	[SerializeField]
	private exSpriteFont m_batchNum;
	[SerializeField]
	private exSpriteFont m_quizTime;
	[SerializeField]
	private exSpriteFont m_beforRank;
	[SerializeField]
	private exSprite m_rankMove;
	[SerializeField]
	private GameObject m_normalBatch;
	[SerializeField]
	private GameObject m_rankInBatch;
	[SerializeField]
	private GameObject m_scoreBgPlayer;
	[SerializeField]
	private GameObject m_scoreBgNpc;

	/// <summary>
	/// Each clone is reparented and then reset to zero position and unit scale, so it sits exactly
	/// on its locator whatever transform it had in the source object. Any source object that is
	/// null or lacks the named child is skipped, and that part of the row stays empty.
	/// </summary>
	public void Setup(EventPortalMatchUserData userData, EventPvnBattleManager.PvnScore score, bool isMine)
	{
		GameObject commonObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetCommonObj();
		GameObject questObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetQuestObj();
		GameObject charaSet = EL_Singleton<EventPvnBattleManager>.GetInstance().GetCharaSet(userData.assetName);
		if (questObj != null)
		{
			Transform bgTransform = questObj.transform.FindChild("BG_Player");
			// A negative userId is treated as an NPC, so the NPC background replaces the player
			// one.
			if (userData.userId < 0)
			{
				bgTransform = questObj.transform.FindChild("BG_Npc");
			}
			if (bgTransform != null)
			{
				GameObject bgObj = UnityEngine.Object.Instantiate(bgTransform.gameObject) as GameObject;
				bgObj.transform.parent = this.m_bgLocator;
				bgObj.transform.localPosition = Vector3.zero;
				bgObj.transform.localScale = Vector3.one;
			}
		}
		if (commonObj != null)
		{
			// cmId is zero-padded to two digits, so cmId 3 looks up "name03".
			Transform nameTransform = commonObj.transform.FindChild("SchoolName_Rnadscape/name" + userData.cmId.ToString("D2"));
			if (nameTransform != null)
			{
				GameObject nameObj = UnityEngine.Object.Instantiate(nameTransform.gameObject) as GameObject;
				nameObj.transform.parent = this.m_nameLocator;
				nameObj.transform.localPosition = Vector3.zero;
				nameObj.transform.localScale = Vector3.one;
				nameObj.layer = LayerMask.NameToLayer("CustomUI");
				exSprite nameSprite = nameObj.GetComponent<exSprite>();
				// The anchor is moved to the left middle so that names of different widths all
				// start at the locator instead of centring on it.
				nameSprite.anchor = exPlane.Anchor.MidLeft;
				nameSprite.Commit();
			}
			Transform youTransform = commonObj.transform.FindChild("YouIcon");
			// The marker is cloned only for the viewing player's own row.
			if (isMine && youTransform != null)
			{
				GameObject youObj = UnityEngine.Object.Instantiate(youTransform.gameObject) as GameObject;
				youObj.transform.parent = this.m_youLocator;
				youObj.transform.localPosition = Vector3.zero;
				youObj.transform.localRotation = Quaternion.identity;
				youObj.transform.localScale = Vector3.one;
				youObj.layer = LayerMask.NameToLayer("CustomUI");
			}
		}
		if (charaSet != null)
		{
			Transform standTransform = charaSet.transform.FindChild("Stand");
			if (standTransform != null)
			{
				GameObject standObj = UnityEngine.Object.Instantiate(standTransform.gameObject) as GameObject;
				standObj.transform.parent = this.m_charaLocator;
				standObj.transform.localPosition = Vector3.zero;
				standObj.transform.localScale = Vector3.one;
				standObj.layer = LayerMask.NameToLayer("CustomUI");
			}
		}
		// Only one of the two score backings is left active: the NPC one for negative ids, the
		// player one otherwise.
		if (userData.userId < 0)
		{
			this.m_scoreBgPlayer.SetActive(false);
		}
		else
		{
			this.m_scoreBgNpc.SetActive(false);
		}
		this.SetupScore(score);
	}

	/// <summary>
	/// Ranks in the score are zero-based and are shown with 1 added, so rank_now 0 is displayed as
	/// "1".
	/// </summary>
	private void SetupScore(EventPvnBattleManager.PvnScore score)
	{
		this.m_turnNum.text = score.turn.ToString();
		// Whole seconds lose their decimals while other values keep two: 12.0 becomes "12" and
		// 12.5 becomes "12.50".
		string text = string.Format("{0:f2}", score.time).Replace(".00", string.Empty);
		this.m_quizTime.text = string.Format(GameString.GetString("PVN_SEC"), text);
		this.m_beforRank.text = string.Format(GameString.GetString("PVN_ORDER"), score.rank_last + 1);
		// A negative rank_last means there is no previous rank, so the arrow is hidden and the
		// text set just above is overwritten.
		if (score.rank_last < 0)
		{
			this.m_rankMove.gameObject.SetActive(false);
			this.m_beforRank.text = GameString.GetString("EVENT_PORTAL_INVALID");
		}
		else if (score.rank_now == score.rank_last)
		{
			this.m_rankMove.SetSprite(this.m_rankMove.atlas, this.m_rankMove.atlas.GetIndexByName("rankNoCHANGE"), false);
		}
		else if (score.rank_now < score.rank_last)
		{
			this.m_rankMove.SetSprite(this.m_rankMove.atlas, this.m_rankMove.atlas.GetIndexByName("rankUP"), false);
		}
		else
		{
			this.m_rankMove.SetSprite(this.m_rankMove.atlas, this.m_rankMove.atlas.GetIndexByName("rankDOWN"), false);
		}
		this.m_rankMove.Commit();
		// Indexes 0 to 2 get the top-three badge sprite, named "tournament_ranking1" to
		// "tournament_ranking3"; any other index shows its number in the plain badge.
		if (score.rank_now < 3)
		{
			this.m_normalBatch.SetActive(false);
			this.m_rankInBatch.SetActive(true);
			string name = "tournament_ranking" + (score.rank_now + 1).ToString();
			exSprite rankSprite = this.m_rankInBatch.GetComponent<exSprite>();
			rankSprite.SetSprite(rankSprite.atlas, rankSprite.atlas.GetIndexByName(name), false);
			rankSprite.Commit();
		}
		else
		{
			this.m_normalBatch.SetActive(true);
			this.m_rankInBatch.SetActive(false);
			exSpriteFont rankFont = this.m_normalBatch.GetComponentInChildren<exSpriteFont>();
			rankFont.text = (score.rank_now + 1).ToString();
		}
	}
}
