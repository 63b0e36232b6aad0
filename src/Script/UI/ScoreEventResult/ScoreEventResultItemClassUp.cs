/*
 * Shows class-up rewards one at a time in the shared slide-in, hold and slide-out panel. Setup
 * flattens every reward of every class into one list. It then downloads, in a single request, the
 * banner, one rank icon per reward and a card image for each card reward. Each Play fills the
 * panel from the entry at m_playCnt, and the overridden completion step advances the counter and
 * replays until the list runs out, only then calling the caller's callback. m_type, set through
 * SetType, picks the text for the point line.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ScoreEventResultItemClassUp : ScoreEventResultItemBase {
	public enum UNIT_TYPE {
		NORMAL = 0, 		// 雑賀残影戦
		ENDLESS_BATTLE = 1,	// 無限バトル
	};

	#region field

	[SerializeField] exSpriteFont m_rewardText;
	[SerializeField] exSprite m_rewardObj;
	[SerializeField] exSpriteFont m_rewardGetPointText;
	[SerializeField] SysFontText m_nameText;

	[SerializeField] GameObject m_card;

	[SerializeField] Renderer m_rankIcon;

	private List<ItemData> m_itemDataList = new List<ItemData>();
	/// <summary>
	/// Index of the reward entry currently shown; it is never reset here.
	/// </summary>
	private int m_playCnt;

	#endregion

	#region public method

	public override void Setup( ActScoreQuestData info ) {
		m_defaultPosX = m_root.transform.localPosition.x;

		if( info != null ) {
			List<string> paths = new List<string>();
			if( !string.IsNullOrEmpty(info.itemBgBanner) ) {
				paths.Add( info.itemBgBanner );
			}

			foreach(var data in info.classDataList)
			{
				foreach(var reward in data.classRewardList)
				{
					// リストに追加
					ItemData tmpItemdata = new ItemData();
					tmpItemdata.rewardIconName = Utils.GetRewardIconSpriteNameByPresentType((Consts.PRESENT_TYPE)reward.type);
					tmpItemdata.type = reward.type;
					tmpItemdata.cardData = reward.cardData;
					tmpItemdata.nextRankPoint = data.nextClassPoint;
					tmpItemdata.itemCnt = reward.itemCount;
					m_itemDataList.Add(tmpItemdata);

					// 次クラスのバナー
					paths.Add( data.nextRankIcon );

					// カードならイラストを表示
					if(tmpItemdata.type == (int)Consts.PRESENT_TYPE.CARD &&tmpItemdata.cardData != null)
					{
						paths.Add(Utils.GetCardIconPath(tmpItemdata.cardData.smallImg));
					}
				}
			}

			NetworkRequestManager.GetInstance().requestImagesByPath( paths, (result, texList) => {
				// On a failed download the panel is still marked ready, so IsSetupEnd turns true
				// while the textures stay unset.
				if( result < 0 ) {
					m_isSetupEnd = true;
					return;
				}

				// n walks texList in the order the paths were added: the banner if present, then
				// for each reward its rank icon and, for a card reward, its card image. For
				// example, a banner with rewards [money, card] gives bg = 0, money rank = 1, card
				// rank = 2 and card image = 3.
				int n = 0;
				if( !string.IsNullOrEmpty(info.itemBgBanner) ) {
					m_bgRenderer.material.mainTexture = texList[n];
					n++;
				}

				// ランクの情報
				if(m_itemDataList != null)
				{
					for(int i = 0; i < m_itemDataList.Count; i++)
					{
						ItemData tmpData = m_itemDataList[i];
						tmpData.rankTexture = texList[n];
						n++;
						// カード
						if((Consts.PRESENT_TYPE)tmpData.type == Consts.PRESENT_TYPE.CARD && tmpData.cardData != null)
						{
							tmpData.cardTexture = texList[n];
							n++;
						}
					}
				}

				m_isSetupEnd = true;

			}, 0, false );
		}
	}

	public override void Play( Action onEnd ) {
		SetupInfo();
		base.Play( onEnd );
	}

	#endregion

	#region private method

	private string GetRewardPointText()
	{
		string strReturn = string.Empty;


		// Any type not listed falls back to the same point text as NORMAL.
		switch ((UNIT_TYPE)m_type)
		{
			case UNIT_TYPE.NORMAL:			//雑賀
				strReturn = GameString.GetString("RAID_REWARD_GET_POINT");
				break;
			case UNIT_TYPE.ENDLESS_BATTLE:	//無限バトル
				strReturn = GameString.GetString("EVENT_ENDLESSBATTLE_REWARD_GET_KILLCOUNT");
				break;
			default:
				strReturn = GameString.GetString("RAID_REWARD_GET_POINT");
				break;
		}
		return strReturn;
	}

	private void SetupInfo() {
		if( m_card.transform.childCount > 0 ) {
			for( int i = 0; i < m_card.transform.childCount; i++ ) {
				Transform child = m_card.transform.GetChild( i );
				child.parent = null;
				Destroy( child.gameObject );
			}
		}
		// Past the end of the list nothing is refreshed and the previous entry's content stays.
		if(m_itemDataList != null && m_playCnt < m_itemDataList.Count)
		{
			ItemData tmpItemdata = m_itemDataList[m_playCnt];
			m_rewardText.text = tmpItemdata.itemCnt.ToString();
			// The chosen string is a format string, and its {0} receives the next class's point
			// requirement.
			m_rewardGetPointText.text = string.Format(GetRewardPointText(), tmpItemdata.nextRankPoint);
			m_rankIcon.material.mainTexture = tmpItemdata.rankTexture;

			if( !string.IsNullOrEmpty( tmpItemdata.rewardIconName ) ) {
				if( tmpItemdata.type == 4 && tmpItemdata.cardData != null ) {
					m_card.SetActive( true );
					m_rewardObj.gameObject.SetActive( false );
					m_rewardText.gameObject.SetActive( false );

					// The icon is created once per entry and parented under m_card.
					if( tmpItemdata.charaIcon == null ) {
						tmpItemdata.charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
						tmpItemdata.charaIcon.transform.parent = m_card.transform;
						tmpItemdata.charaIcon.transform.localPosition = new Vector3( 0f, 0f, -1f );
						tmpItemdata.charaIcon.transform.localScale = Vector3.one;
					}
					
					SetupInfo setupInfo = new SetupInfo(tmpItemdata.cardData);
					tmpItemdata.charaIcon.SetupCardIconParam( setupInfo, tmpItemdata.cardTexture, null );

					m_nameText.Text = tmpItemdata.cardData.name;

				} else {
					m_card.SetActive( false );
					m_rewardObj.gameObject.SetActive( true );
					m_rewardText.gameObject.SetActive( true );

					m_rewardObj.SetSprite( m_rewardObj.atlas, m_rewardObj.atlas.GetIndexByName( tmpItemdata.rewardIconName ), false );
					// Types outside this switch leave the name text from the previous entry.
					switch( (Consts.PRESENT_TYPE)tmpItemdata.type ) {
					case Consts.PRESENT_TYPE.MONEY: 		m_nameText.Text = GameString.GetString("SYS_MONEY"); break;
					case Consts.PRESENT_TYPE.FP: 			m_nameText.Text = GameString.GetString("SYS_FP"); break;
					case Consts.PRESENT_TYPE.CRYSTAL: 		m_nameText.Text = GameString.GetString("SYS_CRYSTAL"); break;
					case Consts.PRESENT_TYPE.EXP: 			m_nameText.Text = GameString.GetString("SYS_EXP"); break;
					case Consts.PRESENT_TYPE.COSTUP: 		m_nameText.Text = GameString.GetString("SYS_COSTUP"); break;
					case Consts.PRESENT_TYPE.CARDLIMITUP: 	m_nameText.Text = GameString.GetString("SYS_CARDLIMITUP"); break;
					case Consts.PRESENT_TYPE.EVENT_POINT: 	m_nameText.Text = GameString.GetString("SYS_RANK_POINT_UNION"); break;
					}
				}
			}
		}
	}

	protected override void OnCompletePlay() {
		m_enableSkip = false;

		// The base completion is not called; each finished slide moves on to the next entry
		// instead. With 3 entries the panel slides three times and the callback runs after the
		// third.
		m_playCnt ++;

		if(m_itemDataList != null && m_playCnt < m_itemDataList.Count)
		{
			// Play receives m_onEnd again, so the same callback is carried through to the final
			// entry.
			m_root.transform.localPosition = new Vector3( m_defaultPosX, m_root.transform.localPosition.y, m_root.transform.localPosition.z );
			Play( m_onEnd );
		}
		else
		{
			if( m_onEnd != null ) {
				m_onEnd();
				m_onEnd = null;
			}
		}
	}

	#endregion

	#region private class

	private class ItemData
	{
		public CardIconBase			charaIcon;
		public int					type;
		public CardData  			cardData;
		public int					nextRankPoint;
		public Texture2D 			cardTexture;
		public Texture2D 			rankTexture;
		public int 					itemCnt;
		public string rewardIconName = string.Empty;
	}

	#endregion
}
