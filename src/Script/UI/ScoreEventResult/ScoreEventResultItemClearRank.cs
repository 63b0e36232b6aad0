/*
 * Shows clear rewards as pages of icons, filling the serialized sprite slots from a flat reward
 * list. Each Play slides one page through the base panel animation. Setup downloads the background
 * banner, the clear grade image and the card images for card rewards in one request, then assigns
 * them in that same order. The completion step advances the page and replays while items remain,
 * then calls the caller's callback after the last page.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ScoreEventResultItemClearRank : ScoreEventResultItemBase {
	#region field
	/// <summary>
	/// Per-page slot count, used only to size the default array; paging uses the serialized array's
	/// actual length.
	/// </summary>
	private const int DISPLAY_ITEM_MAX = 10;		// 1ページで表示するアイテム数

	[SerializeField] Renderer m_rankIcon;
	[SerializeField] exSprite[] m_rewardSprite = new exSprite[DISPLAY_ITEM_MAX];

	private List<ItemData> m_itemDataList = new List<ItemData>();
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
			if( !string.IsNullOrEmpty( info.clearGrade ) ) {				
				paths.Add( info.clearGrade );
			}

			if(info != null)
			{
				foreach(var data in info.itemDataList)
				{
					ItemData tmpData = new ItemData();
					tmpData.type = data.type;
					tmpData.cardData = data.cardData;
					tmpData.itemCnt = data.itemCount;
					tmpData.rewardIconName = Utils.GetPresentIconName((Consts.PRESENT_TYPE)data.type);
					m_itemDataList.Add(tmpData);

					// カードならイラストを表示
					if(tmpData.type == (int)Consts.PRESENT_TYPE.CARD && tmpData.cardData != null)
					{
						paths.Add(Utils.GetCardIconPath(tmpData.cardData.smallImg));
					}
				}
			}

			NetworkRequestManager.GetInstance().requestImagesByPath( paths, (result1, texList) => {
				if( result1 < 0 ) {
					m_isSetupEnd = true;
					return;
				}

				// n follows the path order: banner, then grade, then card images only, so non-card
				// items take no texture slot. For example, a banner, a grade and items [money,
				// card, card] give bg = 0, grade = 1 and cards = 2 and 3.
				int n = 0;
				if( !string.IsNullOrEmpty(info.itemBgBanner) ) {
					m_bgRenderer.material.mainTexture = texList[n];
					n++;
				}
				if( !string.IsNullOrEmpty( info.clearGrade ) ) {				
					m_rankIcon.material.mainTexture = texList[n];
					n++;
				}
				// アイテムの情報
				if(m_itemDataList != null)
				{
					for(int i = 0; i < m_itemDataList.Count; i++)
					{
						ItemData tmpData = m_itemDataList[i];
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

	private void SetupInfo() {
		if(m_rewardSprite == null)
		{
			return;
		}

		for(int i = 0; i < m_rewardSprite.Length; i++)
		{
			// Card icons from the previous page are children of the slots and are removed before
			// the next page is built.
			for( int j = 0; j < m_rewardSprite [i].transform.childCount; j++ )
			{
				Transform child = m_rewardSprite[i].transform.GetChild (j);
				child.parent = null;
				Destroy (child.gameObject);
			}

		}
		// First item index of the current page. With 23 items and 10 slots, page 0 shows items
		// 0-9, page 1 shows 10-19, and page 2 shows 20-22 with slots 3-9 hidden.
		int count = m_playCnt * m_rewardSprite.Length;
		if(m_itemDataList != null && count < m_itemDataList.Count)
		{
			for(int i = 0; i < m_rewardSprite.Length; i++)
			{
				if(count + i < m_itemDataList.Count)
				{
					ItemData tmpItemdata = m_itemDataList[count + i];
					if( tmpItemdata.type == (int)Consts.PRESENT_TYPE.CARD && tmpItemdata.cardData != null ) {

						CardIconBase charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
						charaIcon.transform.parent = m_rewardSprite[i].transform;
						charaIcon.transform.localPosition = new Vector3( 0f, 0f, -1f );
						charaIcon.transform.localScale = Vector3.one;
						
						// The slot's own sprite is hidden so only the card icon shows in it.
						m_rewardSprite[i].enabled = false;

						SetupInfo setupInfo = new SetupInfo( tmpItemdata.cardData );
						charaIcon.SetupCardIconParam( setupInfo, tmpItemdata.cardTexture, null );

					} else {
						m_rewardSprite[i].enabled = true;

						m_rewardSprite[i].SetSprite( m_rewardSprite[i].atlas, m_rewardSprite[i].atlas.GetIndexByName( tmpItemdata.rewardIconName ), false );
					}
				}
				else
				{
					// 表示しない
					m_rewardSprite[i].enabled = false;
				}
			}
		}
	}

	protected override void OnCompletePlay() {
		m_enableSkip = false;

		m_playCnt ++;

		// Paging ends once the next page would start past the list. With 23 items and 10 slots,
		// m_playCnt = 3 gives 30, so the callback runs.
		int count = m_playCnt * m_rewardSprite.Length;
		if(m_itemDataList != null && count < m_itemDataList.Count)
		{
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
		public int					type;
		public CardData  			cardData;
		public Texture2D 			cardTexture;
		public int 					itemCnt;
		public string rewardIconName = string.Empty;
	}

	#endregion
}
