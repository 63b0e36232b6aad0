/*
 * Shows a list of reward entries one at a time in a banner, each entry getting its own run of the
 * base slide animation. Play fills the banner from the entry at index m_playCnt, then starts the
 * base animation. When that run ends, or Skip forces its end, OnCompletePlay moves the index on
 * and calls Play again until the list runs out. It then calls the stored end callback once and
 * clears it. Reset must run before a new pass so the first entry is shown again, and Setup records
 * the root's x position, which Skip uses to place the banner.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreEventResultNoRankItem : ScoreEventResultItemBase
{
	/// <summary>
	/// 所有报酬数据
	/// </summary>
	public List<ScoreEventResultItemData> ItemDataList
	{
		get
		{
			return m_itemDataList;
		}
	}
	private List<ScoreEventResultItemData> m_itemDataList = new List<ScoreEventResultItemData>();

	/// <summary>
	/// 奖励数
	/// </summary>
	[SerializeField]
	private exSpriteFont m_rewardText;

	/// <summary>
	/// 奖励图标
	/// </summary>
	[SerializeField]
	private exSprite m_rewardObj;

	/// <summary>
	/// 直接获得的pt数值
	/// </summary>
	[SerializeField]
	private exSpriteFont m_rewardGetPointText;

	/// <summary>
	/// 名称文本
	/// </summary>
	[SerializeField]
	private SysFontText m_nameText;

	/// <summary>
	/// 卡片
	/// </summary>
	[SerializeField]
	private GameObject m_card;

	/// <summary>
	/// 显示奖励序号
	/// </summary>
	private int m_playCnt;

	/// <summary>
	/// 横幅背景
	/// </summary>
	public Texture BGBannerTexture
	{
		set
		{
			// 显示背景
			m_bgRenderer.material.mainTexture = value;
		}
	}


	#region 公开方法

	/// <summary>
	/// 重置
	/// </summary>
	public void Reset()
	{
		// Rewinds to the first entry; OnCompletePlay only ever raises this index.
		m_playCnt = 0;
	}

	/// <summary>
	/// 显示设置
	/// </summary>
	/// <param name="info"></param>
	public override void Setup(ActScoreQuestData info)
	{
		// The starting x is kept so Skip can place the root at the mirrored x.
		m_defaultPosX = m_root.transform.localPosition.x;
		m_isSetupEnd = true;
	}


	/// <summary>
	/// 播放动画
	/// </summary>
	/// <param name="onEnd">结束回调</param>
	public override void Play(System.Action onEnd)
	{
		// The banner content is filled before the base animation starts, so each run shows the
		// entry at the current index.
		SetupInfo();
		base.Play(onEnd);
	}

	#endregion


	#region 私有方法

	/// <summary>
	/// 显示设置
	/// </summary>
	private void SetupInfo()
	{
		//処理安定化のため、ここで正しくリソースを開放しておく
		if(m_card.transform.childCount > 0)
		{
			// Walks from the last child down, so detaching a child never shifts the index of one
			// not yet visited.
			for(int i=m_card.transform.childCount - 1; i>=0; i--)
			{
				Transform unuseTr = m_card.transform.GetChild(i);
				if(unuseTr != null)
				{
					// Destroy only takes effect at the end of the frame, so detaching first
					// empties m_card at once and leaves no old icon beside the new one.
					unuseTr.parent = null;
					GameObject.Destroy(unuseTr.gameObject);
				}

			}
		}


		// A null list or an index past the end leaves the card area empty and the other texts as
		// they were.
		if (m_itemDataList != null && m_playCnt < m_itemDataList.Count)
		{
			ScoreEventResultItemData item = m_itemDataList[m_playCnt];

			// 显示直接获得的pt数值
			m_rewardGetPointText.text = string.Format(GameString.GetString("RAID_REWARD_GET_POINT"), item.nextPoint);
			m_rewardGetPointText.Commit();

			// 根据类型改变显示内容
			string iconSpriteName = Utils.GetRewardIconSpriteNameByPresentType((Consts.PRESENT_TYPE)item.type);

			// 如果有图标
			if (!string.IsNullOrEmpty(iconSpriteName))
			{
				// A CARD entry without cardData is drawn by the item-icon branch below instead.
				if (item.type == (int)Consts.PRESENT_TYPE.CARD && item.cardData != null)
				{
					m_card.SetActive(true);
					m_rewardObj.gameObject.SetActive(false);
					m_rewardText.gameObject.SetActive(false);


					// The icon is created once per entry and kept on the entry, so a later call
					// sets up the existing icon again.
					if (item.charaIcon == null)
					{
						// 显示图标
						item.charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
						item.charaIcon.transform.parent = m_card.transform;
						item.charaIcon.transform.localPosition = new Vector3(0, 0, -1);
						item.charaIcon.transform.localScale = Vector3.one;
					}

					SetupInfo info = new SetupInfo(item.cardData);
					item.charaIcon.SetupCardIconParam(info, item.cardTexture);

					m_nameText.Text = item.cardData.name;
				}
				else
				{
					m_card.SetActive(false);
					m_rewardText.gameObject.SetActive(true);
					// 显示奖励数
					m_rewardText.text = item.itemCnt.ToString();
					m_rewardText.Commit();

					exAtlas atlas = m_rewardObj.atlas;
					m_rewardObj.gameObject.SetActive(true);
					// The sprite is looked up by name in the atlas the sprite already uses, so the
					// icon has to be in that atlas.
					m_rewardObj.SetSprite(atlas, atlas.GetIndexByName(iconSpriteName));
					m_rewardObj.Commit();

					// Present types not listed here keep the name text from the previous entry.
					switch ((Consts.PRESENT_TYPE)item.type)
					{
						case Consts.PRESENT_TYPE.MONEY:
							m_nameText.Text = GameString.GetString("SYS_MONEY");
							break;
						case Consts.PRESENT_TYPE.FP:
							m_nameText.Text = GameString.GetString("SYS_FP");
							break;
						case Consts.PRESENT_TYPE.CRYSTAL:
							m_nameText.Text = GameString.GetString("SYS_CRYSTAL");
							break;
						case Consts.PRESENT_TYPE.EXP:
							m_nameText.Text = GameString.GetString("SYS_EXP");
							break;
						case Consts.PRESENT_TYPE.COSTUP:
							m_nameText.Text = GameString.GetString("SYS_COSTUP");
							break;
						case Consts.PRESENT_TYPE.CARDLIMITUP:
							m_nameText.Text = GameString.GetString("SYS_CARDLIMITUP");
							break;
						case Consts.PRESENT_TYPE.EVENT_POINT:
							m_nameText.Text = GameString.GetString("SYS_RANK_POINT_UNION");
							break;
					}
				}
				
			}
		}
	}

	/// <summary>
	/// 跳过动画
	/// </summary>
	public override void Skip()
	{
		m_enableSkip = true;

		// 强制移动到最终位置
		iTween.Stop(m_root);
		// The root snaps to the negated start x, e.g. a start x of 300 ends at -300.
		m_root.transform.localPosition = new Vector3(-m_defaultPosX, m_root.transform.localPosition.y, m_root.transform.localPosition.z);
		// Skipping ends the run the same way a finished tween does, so the next entry still plays.
		OnCompletePlay();
	}

	/// <summary>
	/// 播放结束
	/// </summary>
	protected override void OnCompletePlay()
	{
		m_enableSkip = false;

		// 下一个要显示的奖励
		m_playCnt++;

		if (m_itemDataList != null && m_playCnt < m_itemDataList.Count)
		{
			// Playing again refills the banner from the new index and starts another slide. For
			// example, with 3 entries this line runs twice before the callback fires.
			Play(m_onEnd);
		}
		else
		{
			if (m_onEnd != null)
			{
				m_onEnd();
				// Cleared so a later OnCompletePlay cannot call the same callback twice.
				m_onEnd = null;
			}
		}
	}
	#endregion
}
