/*
 * Downloads the card and character images, voices and asset bundles that event gacha screens need,
 * as chains of asynchronous requests in which each completion handler stores its results and then
 * starts the next request. The change-card chain loads card images and then character images for
 * chosen cards, and reports through m_OnFinishedEventResourceDownloadByChangeCardDelegate. The
 * multi-event chain loads character, button, discount and grab-bag images, voices, effect bundles
 * and free ten-shot button images, and reports through
 * m_OnFinishedMultiEventResourceDownloadDelegate. Each download returns one flat texture array,
 * and its handler matches textures back to entries by rebuilding the same filtered lists in the
 * same order. A failed download result reports false and ends the chain.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public partial class GameManager : EL_Singleton<GameManager>
{
	/// <summary>
	/// Stores the completion delegate in a field and splits each pair into two parallel lists. The
	/// key is a card index inside that entry's data.cardList, and the value is the display entry.
	/// For example, the pair (2, A) targets A.data.cardList[2]. Because the delegate lives in a
	/// field, a second call made before the first chain finishes replaces the callback that the
	/// first chain will invoke.
	/// </summary>
	public void PrepareEventGachaByChangeCard(OnFinishedEventResourceDownloadByChangeCardDelegate onFinishedEventResourceDownloadByChangeCardDelegate, List<KeyValuePair<int, GachaEventDisplayData>> targetDataAndIdx)
	{
		m_OnFinishedEventResourceDownloadByChangeCardDelegate = onFinishedEventResourceDownloadByChangeCardDelegate;
		
		// A null list reports false at once, and no request is made.
		if (targetDataAndIdx == null || targetDataAndIdx.Count < 0)
		{
			if (m_OnFinishedEventResourceDownloadByChangeCardDelegate != null)
			{
				m_OnFinishedEventResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}
		
		
		// ターゲットのガチャを登録してください
		m_TargetGachaEventDisplayData = null;
		// Both lists are rebuilt on every call. Index i of m_TargetGachaEventDisplayIdx always
		// belongs to index i of m_TargetGachaEventDisplayData, and both handlers rely on that
		// pairing.
		m_TargetGachaEventDisplayData = new List<GachaEventDisplayData>();
		m_TargetGachaEventDisplayIdx = null;
		m_TargetGachaEventDisplayIdx = new List<int>();
		
		for(int i=0; i<targetDataAndIdx.Count; ++i)
		{
			m_TargetGachaEventDisplayIdx.Add(targetDataAndIdx[i].Key);
			m_TargetGachaEventDisplayData.Add(targetDataAndIdx[i].Value);
		}
		
		// Starts the first request. The rest of the chain runs from the download callbacks.
		RequestEventGachaCardTextureByChangeCard();
	}
	
	//ターゲットのガチャのカード画像を取得する
	void RequestEventGachaCardTextureByChangeCard()
	{
		// A path is added only for entries whose index is inside cardList and whose card has a
		// middleImg. The path list can therefore be shorter than the target list, and the handler
		// recounts the skipped entries to realign.
		List<string> list = new List<string>();
		
		for(int i=0; i<m_TargetGachaEventDisplayData.Count; ++i)
		{
			System.Collections.ArrayList cardList = m_TargetGachaEventDisplayData[i].data.cardList;
			int targetCardidx = m_TargetGachaEventDisplayIdx[i];
			
			if(cardList !=null && targetCardidx < cardList.Count)
			{
				CardData card = (CardData)cardList[targetCardidx];

				if (card != null && !string.IsNullOrEmpty(card.middleImg))
				{
					list.Add(Cards.GetImagePath(card.middleImg));
				}
				
			}
			
		}
		
		// The handler assumes the textures come back in the same order as the paths in list.
		NetworkRequestManager.GetInstance().requestImagesByPath(list, OnFinishedEventGachaDownloadCardTextureByChangeCard);	
	}
	//ターゲットのガチャのカード画像のダウンロードが完了した
	void OnFinishedEventGachaDownloadCardTextureByChangeCard(int result, Texture2D[] texArray)
	{
		// skipped counts the entries that produced no path, so i - skipped is that entry's
		// position in texArray. For example, with targets [ok, no image, ok], two paths are
		// requested, and at i=2 with skipped=1 the code reads texArray[1].
		int skipped = 0;
		// A negative result, a null array or an empty array reports false and stops the chain
		// before character images are requested.
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedEventResourceDownloadByChangeCardDelegate != null)
			{
				m_OnFinishedEventResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}
		
		
		for(int i=0; i<m_TargetGachaEventDisplayData.Count; ++i)
		{
			GachaEventDisplayData eventDisplayData = m_TargetGachaEventDisplayData[i];
			int targetCardidx = m_TargetGachaEventDisplayIdx[i];
			
			System.Collections.ArrayList cardList = eventDisplayData.data.cardList;
			// This repeats the same test used when building the request, so an entry is skipped
			// here exactly when it added no path there.
			CardData card = (cardList != null && targetCardidx < cardList.Count) ? (CardData)cardList[targetCardidx] : null;
			if (card == null || string.IsNullOrEmpty(card.middleImg))
			{
				++skipped;
				continue;
			}
			// The array is sized to the whole cardList, but only the target slot is filled. An
			// existing array is reused, so textures stored earlier in other slots are kept.
			if(eventDisplayData.cardTextureList == null)
			{
				eventDisplayData.cardTextureList = new Texture2D[eventDisplayData.data.cardList.Count];
			}
			
			eventDisplayData.cardTextureList[targetCardidx] = texArray[i - skipped];
			
		}	
		
		// Card images are done, so the chain moves on to character images for the same targets.
		RequestEventGachaCharaTextureByChangeCard();
		
	}
	//ターゲットのガチャのキャラ画像を取得する
	void RequestEventGachaCharaTextureByChangeCard()
	{
		List<string> list = new List<string>();
		
		for(int i=0; i<m_TargetGachaEventDisplayData.Count; ++i)
		{
			System.Collections.ArrayList cardList = m_TargetGachaEventDisplayData[i].data.cardList;
			int targetCardidx = m_TargetGachaEventDisplayIdx[i];
			
			if(cardList !=null && targetCardidx < cardList.Count)
			{
				CardData card = (CardData)cardList[targetCardidx];

				if (card != null && !string.IsNullOrEmpty(card.gachaCardAdditionData.charaImg))
				{
					// Character image paths are built from gachaCardAdditionData.charaImg under
					// gacha/spot with a .png suffix.
					list.Add("gacha/spot/" + card.gachaCardAdditionData.charaImg + ".png");
				}
				
			}
			
		}
		
		NetworkRequestManager.GetInstance().requestImagesByPath(list, OnFinishedEventGachaDownloadCharaTextureByChangeCard);	
	}
	//ターゲットのガチャのキャラ画像ダウンロードが完了した
	void OnFinishedEventGachaDownloadCharaTextureByChangeCard(int result, Texture2D[] texArray)
	{
		// This works like the card-image handler. skipped realigns texArray with the targets whose
		// charaImg was empty or whose index was out of range.
		int skipped = 0;
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedEventResourceDownloadByChangeCardDelegate != null)
			{
				m_OnFinishedEventResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}
		
		
		for(int i=0; i<m_TargetGachaEventDisplayData.Count; ++i)
		{
			GachaEventDisplayData eventDisplayData = m_TargetGachaEventDisplayData[i];
			int targetCardidx = m_TargetGachaEventDisplayIdx[i];
			
			System.Collections.ArrayList cardList = eventDisplayData.data.cardList;
			CardData card = (cardList != null && targetCardidx < cardList.Count) ? (CardData)cardList[targetCardidx] : null;
			if (card == null || string.IsNullOrEmpty(card.gachaCardAdditionData.charaImg))
			{
				++skipped;
				continue;
			}
			if(eventDisplayData.charaTextureList == null)
			{
				// The array is created lazily and sized to the full card list, the same way as
				// cardTextureList.
				eventDisplayData.charaTextureList = new Texture2D[eventDisplayData.data.cardList.Count];
			}
			
			eventDisplayData.charaTextureList[targetCardidx] = texArray[i - skipped];
			
		}	
		
		//終わりです
		
		if (m_OnFinishedEventResourceDownloadByChangeCardDelegate != null)
		{
			// This is the only place where the change-card chain reports success, after both image
			// stages have been stored.
			m_OnFinishedEventResourceDownloadByChangeCardDelegate(true);
		}
		
	}
	
	/// <summary>
	/// isFinished is true only when the card and character image stages have both completed.
	/// </summary>
	public delegate void OnFinishedEventResourceDownloadByChangeCardDelegate(bool isFinished);
	
	// カードのボイスをダウンロードする
	private void DownLoadGachaCardVoice(List<string> paths, System.Action<bool> onComplete)
	{
		// Converts SoundManager's integer result into a bool: zero or above counts as success.
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(paths, SoundManager.VOICE_GROUP.Gacha, (int result) => {
			onComplete(result >= 0);
		});
	}
	
	
	/**
	 * GachaIDからガチャ情報を検索する .
	 * 存在しないIDの場合は null を返します .
	 * @param	Consts.GACHA_ID gachaID
	 * @return GachaData
	 */
	public GachaData SearchGachaDataByGachaID(Consts.GACHA_ID gachaID)
	{
		// Linear search that returns the first entry whose id equals the enum value, or null if
		// there is none.
		foreach(GachaData data in gachaDataList)
		{
			if(data.id == (int)gachaID)
			{
				return data;
			}
		}
		return null;
	}
	

	// Multイベント

	/**
	 * マルチイベントのガチャを取得
	 * 
	 */
	public List<GachaData> GetMultGachaData()
	{
		// A new list is built on every call and is never null. Callers' null checks can only fail
		// through emptiness.
		List<GachaData> multList = new List<GachaData>();
		
		foreach (GachaData data in gachaDataList)
		{
			// Multi-event gachas are identified only by ID range. For example, ids 150 and 1500
			// are included, while 200 and 999 are not. The order of gachaDataList is kept, and the
			// download handlers depend on that order.
			if((100 <= data.id && data.id <= 199) || (1000 <= data.id && data.id <= 1999))
			{
				multList.Add(data);
			}
		}

		return multList;
	}
	
	/**
	 * マルチイベントのガチャ情報IDリスト
	 * 
	 */
	 
	public List<string> GetMultEventGachaInfoIDList()
	{
		List<GachaData> multEventGachaDataList = GetMultGachaData();

		// Returns null rather than an empty list when there are no multi-event gachas.
		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			return null;
		}

		List<string> infoIDList = new List<string>();

		foreach(GachaData data in multEventGachaDataList)
		{
			// Removes duplicates and keeps the order in which each info ID is first seen.
			if(!infoIDList.Contains(data.evGachaMultiInfoId))
			{
				infoIDList.Add(data.evGachaMultiInfoId);
			}
		}

		return infoIDList;
	}
	
	
	
	/**
	 * ガチャタイプ、ガチャ情報IDからガチャを取得する。他のガチャはnullを返す
	 * 
	 * @parsm multInfoID:ガチャ情報ID
	 * @params gachaType:ガチャタイプ
	 */
	public GachaData GetMultEventGachaDataByInfoID(string multInfoID, int gachaType)
	{
		List<GachaData> multEventGachaDataList = GetMultGachaData();

		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			return null;
		}

		foreach(GachaData data in multEventGachaDataList)
		{
			// num holds the gacha type, for example 1 for single and 10 for ten-shot. The first
			// match is returned.
			if(data.evGachaMultiInfoId == multInfoID && data.num == gachaType)
			{
				return data;
			}
		}
		
		return null;
	}
	
	
	/**
	 * ボタン、単発画像のリストを取得 (表紙)
	 */
	public List<GachaData> GetMultGachaSingleButtonCoverDataList()
	{
		List<GachaData> multEventGachaDataList = GetMultGachaData();

		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			// This getter and the three that follow have a side effect. When no multi-event gacha
			// exists, they fire the multi-event delegate with false before returning null.
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return null;
		}
		
		
		//タイプ１が単発ガチャです
		List<GachaData> list = new List<GachaData>();

		foreach(GachaData data in multEventGachaDataList)
		{
			// This filter must match the one RequestMultEventGachaDiscontTexture uses when adding
			// paths, because the handler indexes texArray by position in this list.
			if(data.num == 1 && !string.IsNullOrEmpty(data.gachaButtonCoverImageName))
			{
				list.Add(data);
			}
		}
		
		return list;
	}
	// ボタン、10連と同時に、1回分のみ確率上昇中画像(表紙)
	public List<GachaData> GetMultGachaTenShotDiscontDataList()
	{

		List<GachaData> multEventGachaDataList = GetMultGachaData();
		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return null;
		}
		
		
		//タイプ10が10連ガチャです
		List<GachaData> list = new List<GachaData>();
		
		foreach(GachaData data in multEventGachaDataList)
		{
			// Discounted ten-shot entries are included even when discountImageName is empty. The
			// request skips those entries, and the handler corrects for them by adjusting its
			// offset.
			if(data.num == 10 && data.isDiscount)
			{
				list.Add(data);
			}
		}
		
		return list;		
	}
	
	
	// ボタン、10連無料ボタン画像(表紙)
	public List<GachaData> GetMultGachaFreeTenShotButtonCoverDataList()
	{
		
		List<GachaData> multEventGachaDataList = GetMultGachaData();

		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return null;
		}
		
		
		//タイプ10が10連ガチャです
		List<GachaData> list = new List<GachaData>();
		
		foreach(GachaData data in multEventGachaDataList)
		{
			// This filter is the same as the test used when building the free ten-shot cover
			// paths, so positions line up one to one.
			if(data.num == 10 && data.gachaFree10ShotData != null && !string.IsNullOrEmpty(data.gachaFree10ShotData.gachaButtonCoverImageName))
			{
				list.Add(data);
			}
		}

		return list;	
		
	}
	
	
	// ボタン、10連無料ボタン画像
	public List<GachaData> GetMultGachaFreeTenShotButtonImageDataList()
	{
		List<GachaData> multEventGachaDataList = GetMultGachaData();

		if (multEventGachaDataList == null || multEventGachaDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return null;
		}
		
		//タイプ10が10連ガチャです
		List<GachaData> list = new List<GachaData>();
		
		foreach(GachaData data in multEventGachaDataList)
		{
			// Selects ten-shot gachas whose free ten-shot data names a button image. It is used by
			// both CheckFree10ShotGachaButtonImage and its handler.
			if(data.num == 10 && data.gachaFree10ShotData != null && !string.IsNullOrEmpty(data.gachaFree10ShotData.gachaButtonImageName))
			{
				list.Add(data);
			}
		}

		return list;
	}
	
	// マルチイベントのガチャをダウンロードする
	public delegate void OnFinishedMultiEventResourceDownloadDelegate(bool isSuccess);
	

	/**
	 * ボタン、単発画像(表紙)
	 * ボタン、10連と同時に、1回分のみ確率上昇中画像(表紙)
	 * ボタン、10連無料ボタン画像(表紙)
	 *
	 * @params result 取得結果 0以上で表示
	 * @params texArray 取得した画像
	 */
	private void OnFinishedMultEventGachaDownloadCharaTexture(int result, Texture2D[] texArray)
	{
		// Handles one display entry per call. m_multiEventGachaIndex selects which entry the
		// textures belong to.
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// The entry is read by the shared index, so this handler must run once per request, in
		// order.
		GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[m_multiEventGachaIndex];
		
		//１位のキャラだけ
		if(eventDisplayData != null)
		{
			// The previous textures are passed to Utils.DestroyTexture before a new array sized to
			// the card list is created. Only slot 0 receives the first downloaded texture.
			Utils.DestroyTexture(ref eventDisplayData.charaTextureList);
			eventDisplayData.charaTextureList = new Texture2D[eventDisplayData.data.cardList.Count];
			eventDisplayData.charaTextureList[0] = texArray[0];
		}

		// For example, with three entries the index goes 0→1→2, each time requesting the next
		// entry. After the third entry, 3 ≥ 3 resets it to 0 and moves on to the button images.
		++m_multiEventGachaIndex;
		
		if (eventDisplayData == null ||(m_multiEventGachaIndex >= m_multiEventGachaDisplayDataList.Count))
		{
			m_multiEventGachaIndex = 0;
			//NGだった場合は、次の処理へいきます
			RequestMultEventGachaDiscontTexture();
		}
		else
		{
			RequestMultEventGachaCharaTexture();
		}
		
		return;
	}
	
	/**
	 * ボタン、単発画像、ボタン、10連と同時に、1回分のみ確率上昇中画像、ボタン、10連無料ボタン画像を取得する
	 */
	private void RequestMultEventGachaDiscontTexture()
	{
		// Builds one combined path list in a fixed group order: single covers, ten-shot discount
		// images, free ten-shot covers, grab-bag covers and grab-bag dialog images.
		// OnFinishedMultEventGachaDownloadDiscontTexture reads texArray in this same order, so any
		// added or reordered group must be mirrored there.
		List<string> listGachaDiscontPath = new List<string>();

		//ボタン、単発画像
		List<GachaData> eventDataList = GetMultGachaSingleButtonCoverDataList();
		if(eventDataList !=null)
		{
			foreach(GachaData data in eventDataList)
			{
				if(data != null && !String.IsNullOrEmpty(data.gachaButtonCoverImageName))
				{
					// Button image paths use the gacha/button/ folder and a .png suffix.
					string path = "gacha/button/" + data.gachaButtonCoverImageName +".png";
					listGachaDiscontPath.Add(path);
				}
			}
		}
		
		//ボタン、10連と同時に、1回分のみ確率上昇中画像
		List<GachaData> tenShotDiscontList = GetMultGachaTenShotDiscontDataList();
		if(tenShotDiscontList != null)
		{
			foreach(GachaData data in tenShotDiscontList)
			{
				if(data != null && !String.IsNullOrEmpty(data.discountImageName) && data.discountImageName.Length > 0)
				{
					string path = "gacha/button/" + data.discountImageName +".png";
					listGachaDiscontPath.Add(path);
				}
			}	
		}
		
		//ボタン、10連無料ボタン画像(表紙)
		List<GachaData> freeTenShotButtonCoverList = GetMultGachaFreeTenShotButtonCoverDataList();
		if(freeTenShotButtonCoverList != null)
		{
			foreach(GachaData data in freeTenShotButtonCoverList)
			{
				if(data.gachaFree10ShotData != null && !String.IsNullOrEmpty(data.gachaFree10ShotData.gachaButtonCoverImageName) && data.gachaFree10ShotData.gachaButtonCoverImageName.Length > 0)
				{
					string path = "gacha/button/" + data.gachaFree10ShotData.gachaButtonCoverImageName + ".png";
					listGachaDiscontPath.Add(path);
				}
			}			
		}
		
		List<GachaData> multGachaData = GetMultGachaData();
		// With no multi-event gachas, the chain reports false and stops here.
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}


		
		//掴みとり
		// ボタン, 掴み取り画像 (表紙)
		List<GachaData> grabBagButtonCoverExistList = GetExistGrabBagButtonCoverImageGachaList();
		if (grabBagButtonCoverExistList != null && grabBagButtonCoverExistList.Count > 0)
		{
			// 掴み取りガチャが存在する
			for(int i = 0; i < grabBagButtonCoverExistList.Count; i++)
			{
				GachaData gachaData = grabBagButtonCoverExistList[i];
				// Grab-bag cover names are added as stored, without the folder prefix or extension
				// that the other groups get.
				listGachaDiscontPath.Add(gachaData.grabGachaButtonCoverImageName);	
			}
		}


		// ダイアログ, ままごとアレンジ画像(表紙)
		List<GachaData> multGachaDataList = GetMultGachaData();
		if (multGachaDataList == null || multGachaDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		List<GachaData> grabBagDialogImageList = GetExistGrabBagDialogImageGachaList();
		if (grabBagDialogImageList != null && grabBagDialogImageList.Count > 0)
		{
			for (int i = 0; i < grabBagDialogImageList.Count; i++)
			{
				GachaData gachaData = grabBagDialogImageList[i];
				listGachaDiscontPath.Add(gachaData.gachaDialogImg);	
			}
		}

		
		// When there is nothing to download, the chain skips straight to the voice stage.
		if(listGachaDiscontPath.Count > 0)
		{
		    NetworkRequestManager.GetInstance().requestImagesByPath(listGachaDiscontPath, OnFinishedMultEventGachaDownloadDiscontTexture);
		}
		else
		{
			CheckDownloadEventGachaCardVoice();
	    }
	}
	
	
	/**
	 * ボタン、単発画像
	 * ボタン、10連と同時に、1回分のみ確率上昇中画像(表紙)
	 * ボタン、10連無料ボタン画像(表紙)
	 * @params result 取得結果 0以上で表示
	 * @params texArray 取得した画像
	 */
	private void OnFinishedMultEventGachaDownloadDiscontTexture(int result, Texture2D[] texArray)
	{
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// index is the position in texArray of the current group's first texture. It grows by each
		// group's size as the groups are consumed.
		int index = 0;
		
		//ボタン、単発画像
		List<GachaData> eventDataList = GetMultGachaSingleButtonCoverDataList();
		if(eventDataList !=null)
		{
			for(int i=0; i<eventDataList.Count; i++)
			{
				// Textures are attached to the display entry found through the gacha's multi info
				// ID, so several gachas that share an info ID write to the same entry.
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(eventDataList[i].evGachaMultiInfoId);

				if(eventData == null || texArray[i] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.singleButtonCoverTexture = texArray[i];
				}
			}	
			index += eventDataList.Count;
		}

		//ボタン、10連と同時に、1回分のみ確率上昇中画像
		List<GachaData> tenShotDiscontList = GetMultGachaTenShotDiscontDataList();
		if(tenShotDiscontList !=null)
		{
			for(int i=0; i<tenShotDiscontList.Count; i++)
			{
				// Entries without a discount image added no path, so --index shifts later reads
				// back by one. For example, with 2 single covers and a discount list [A(empty),
				// B], the paths are s1, s2, B. index starts at 2, A sets it to 1, and B at i=1
				// reads texArray[2]. Afterwards index becomes 3.
				if(String.IsNullOrEmpty(tenShotDiscontList[i].discountImageName))
				{
					--index;
					continue;
				}
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(tenShotDiscontList[i].evGachaMultiInfoId);

				if(eventData == null || texArray[i + index] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.discontTexture = texArray[i + index];
				}
			}
			
			// After the loop, index has advanced by the number of discount paths actually
			// requested, because the decrements cancel the skipped entries.
			index += tenShotDiscontList.Count;
		}
		
		//ボタン、10連無料ボタン画像(表紙)
		List<GachaData> freeTenShotButtonCoverList = GetMultGachaFreeTenShotButtonCoverDataList();
		if(freeTenShotButtonCoverList != null)
		{
			for(int i=0; i<freeTenShotButtonCoverList.Count; i++)
			{
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(freeTenShotButtonCoverList[i].evGachaMultiInfoId);

				if(eventData == null || texArray[i + index] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.free10ShotButtonCoverTexture = texArray[i + index];
				}
			}
			
			// index now points at the first grab-bag cover texture.
			index += freeTenShotButtonCoverList.Count;
			
		}

		List<GachaData> multGachaData = GetMultGachaData();
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}


		// ボタン, 掴み取り画像 (表紙)
		List<GachaData> grabBagButtonCoverExistList = GetExistGrabBagButtonCoverImageGachaList();
		if (grabBagButtonCoverExistList != null && grabBagButtonCoverExistList.Count > 0)
		{
			for(int i = 0; i < grabBagButtonCoverExistList.Count; i++)
			{
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(grabBagButtonCoverExistList[i].evGachaMultiInfoId);
				if(eventData == null || texArray[i + index] == null)
				{
					if(m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.grabBagButtonCoverTexture =  texArray[i + index];
				}
			}
			// index now points at the first grab-bag dialog texture.
			index += grabBagButtonCoverExistList.Count;
		}
		

		// ダイアログ, ままごとアレンジ画像(表紙)
		List<GachaData> multGachaDataList = GetMultGachaData();
		if (multGachaDataList == null || multGachaDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
	
		List<GachaData> grabBagDialogImageList = GetExistGrabBagDialogImageGachaList();
		if (grabBagDialogImageList != null && grabBagDialogImageList.Count > 0)
		{
			for(int i = 0; i < grabBagDialogImageList.Count; i++)
			{
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(grabBagDialogImageList[i].evGachaMultiInfoId);
				if(eventData == null || texArray[i + index] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.grabBagDialogTexture = texArray[i + index];
				}
			}
			index += grabBagDialogImageList.Count;
		}

		// All button textures are attached, and the chain moves on to card voices.
		CheckDownloadEventGachaCardVoice();

		return;
	}
	
	/**
	 * カードのボイスのダウンロードチェック
	 */
	private void CheckDownloadEventGachaCardVoice()
	{
		// The voice stage needs the display list filled earlier in the chain. With no entries, the
		// chain reports false.
		if(m_multiEventGachaDisplayDataList == null || m_multiEventGachaDisplayDataList.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		List<string> gachaCardPath = new List<string>();

		// Voice paths are gathered from every card in every display entry, not only the first
		// card. Duplicates across entries are not removed.
		for(int j=0; j<m_multiEventGachaDisplayDataList.Count; j++)
		{
			GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[j];
			if(eventDisplayData != null  && eventDisplayData.data.cardList.Count > 0)
			{
				for(int i=0; i<eventDisplayData.data.cardList.Count; i++)
				{
					CardData cardData = (CardData)eventDisplayData.data.cardList[i];
					if (cardData != null && cardData.HasGachaVoice())
					{
						for(int k=0; k<cardData.gachaCardAdditionData.voiceList.Count; k++)
						{
							gachaCardPath.Add(cardData.gachaCardAdditionData.voiceList[k]);
						}
					}
				}
			}
		}
		
		// When no card has gacha voices, the chain moves straight to the effect-bundle check.
		if(gachaCardPath != null && gachaCardPath.Count > 0)
		{
			DownLoadGachaCardVoice(gachaCardPath, OnFinishedDownloadEventGachaCardVoice);
		}
		else
		{
			//無ければ次へ
			CheckDownloadEventGachaButtonEffect();
		}

		
	}
	
	/// <summary>
	/// The success flag is ignored, so the chain continues even when the voice download reports
	/// failure.
	/// </summary>
	private void OnFinishedDownloadEventGachaCardVoice(bool isFinished)
	{
		CheckDownloadEventGachaButtonEffect();
	}
	
	/**
	 * ボタン、10連無料ボタンのエフェクトチェック
	 */
	private void CheckDownloadEventGachaButtonEffect()
	{
		// Collects effect bundles for free ten-shot buttons whose first-play asset is named.
		List<GachaData> multGachaData = GetMultGachaData();
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// 10連無料ボタンのエフェクトのAssetBundleを取得する
		List<LoadCommand> lstLoadCmd = new List<LoadCommand>();
		for (int i = 0; i < multGachaData.Count; ++i)
		{
			GachaData gachaData = multGachaData[i];
			if (gachaData == null || gachaData.gachaFree10ShotData == null || string.IsNullOrEmpty(gachaData.gachaFree10ShotData.firstPlayAssetName))
			{
				continue;	
			}
			// A bundle is skipped when the player's first-play flag for that asset is nonzero. It
			// is loaded when the flag is 0 or when no PlayersStatus instance exists.
			if(EL_Singleton<PlayersStatus>.GetInstance() != null && 
			   EL_Singleton<PlayersStatus>.GetInstance().GetGachaFirstPlayAssetFlag( gachaData.gachaFree10ShotData.firstPlayAssetId )!=0)
			{
				continue; // 再生しない
			}

			// Bundle names get the eact_ prefix and are loaded with the version from the gacha
			// data.
			string assetName = "eact_" + gachaData.gachaFree10ShotData.firstPlayAssetName;
			lstLoadCmd.Add(new LoadCommand(assetName, gachaData.gachaFree10ShotData.firstPlayAssetVer, String.Empty));
		}


		// With no bundle to load, the chain goes on to the free ten-shot button images.
		if(lstLoadCmd != null && lstLoadCmd.Count >0)
		{
			EL_Singleton<ResourceManager>.GetInstance().Load(lstLoadCmd, OnFinishedDownloadEventGachaButtonEffect);
		}
		else
		{
			//ない場合は次へ
			CheckFree10ShotGachaButtonImage();
		}
	}
	/// <summary>
	/// A null or empty dictionary counts as failure. Otherwise the whole dictionary replaces
	/// m_GachaFree10ShotButtonAsset.
	/// </summary>
	private void OnFinishedDownloadEventGachaButtonEffect(Dictionary<string, ResourceHolder> dictionary)
	{
		if (dictionary == null || dictionary.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		m_GachaFree10ShotButtonAsset = dictionary;
		
		CheckFree10ShotGachaButtonImage();
		
		return;
	}


	
	/**
	 * ボタン、10連無料ボタン画像チェック
	 */
	private void CheckFree10ShotGachaButtonImage()
	{
		// The filters here are the same as in GetMultGachaFreeTenShotButtonImageDataList, so
		// texArray positions match that list in the handler.
		List<string> listGachaFree10ShotButtonImagePath = new List<string>();

		//ボタン、
		List<GachaData> freeTenShotButtonImageList = GetMultGachaFreeTenShotButtonImageDataList();
		if(freeTenShotButtonImageList !=null)
		{
			foreach(GachaData data in freeTenShotButtonImageList)
			{
				if(data.gachaFree10ShotData != null && !String.IsNullOrEmpty(data.gachaFree10ShotData.gachaButtonImageName) && data.gachaFree10ShotData.gachaButtonImageName.Length > 0)
				{

					string path = "gacha/button/" + data.gachaFree10ShotData.gachaButtonImageName + ".png";
					listGachaFree10ShotButtonImagePath.Add(path);
				}
			}			
		}
		
		// When there are no button images, the chain skips to the grab-bag bundle check.
		if(listGachaFree10ShotButtonImagePath.Count > 0)
		{
		    NetworkRequestManager.GetInstance().requestImagesByPath(listGachaFree10ShotButtonImagePath, OnFinishedEventFree10ShotButtonImageTexture);
		}
		else
		{
			//ない場合は次へ
			CheckDownloadGrabBagGachaAsset();
		}
		
		return;
	}
	
	/**
	 * ボタン、10連無料ボタン画像
	 */
	private void OnFinishedEventFree10ShotButtonImageTexture(int result, Texture2D[] texArray)
	{
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		//ボタン、10連無料ボタン画像(表紙)
		List<GachaData> freeTenShotButtonImageList = GetMultGachaFreeTenShotButtonImageDataList();
		if(freeTenShotButtonImageList != null)
		{
			// This request held only this one group, so texArray is read from position 0 with no
			// offset.
			for(int i=0; i<freeTenShotButtonImageList.Count; i++)
			{
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(freeTenShotButtonImageList[i].evGachaMultiInfoId);

				if(eventData == null || texArray[i] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.free10ShotButtonTexture = texArray[i];
				}
			}
			
		}
		
		CheckDownloadGrabBagGachaAsset();
		
		return;
	}

	/**
	 * 掴み取りままアレンジガチャAsset
	 */
	private void CheckDownloadGrabBagGachaAsset()
	{
		List<GachaData> multGachaData = GetMultGachaData();
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// 掴み取りガチャ開演演出AssetBundle取得
		List<LoadCommand> lstLoadCmd = new List<LoadCommand>();
		// Collects grab-bag bundles for gachas that have one. Bundles the player does not need to
		// play are skipped, and all of them are loaded when no PlayersStatus instance exists.
		for (int i = 0; i < multGachaData.Count; ++i)
		{
			GachaData gachaData = multGachaData[i];
			if (gachaData == null || !gachaData.IsExistGrabBagGachaAsset())
			{
				continue;	
			}

			PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
			if (player != null && !player.IsNeedPlayGrabBagGachaAsset(gachaData.grabGachaAssetId))
			{
				continue;
			}
			
			// Uses the same eact_ naming as the ten-shot effect bundles.
			string assetName = "eact_" + gachaData.grabGachaAssetName;
			lstLoadCmd.Add(new LoadCommand(assetName, gachaData.grabGachaAssetVer, String.Empty));
		}
		
		
		if(lstLoadCmd != null && lstLoadCmd.Count >0)
		{
			EL_Singleton<ResourceManager>.GetInstance().Load(lstLoadCmd, OnFinishedDownloadGrabBagGachaAsset);
		}
		else
		{
			//ない場合は次へ
			CheckDownloadGrabBagGachaButtonImage();
		}
		
		return;
	}

	private void OnFinishedDownloadGrabBagGachaAsset(Dictionary<string, ResourceHolder> dictionary)
	{
		if (dictionary == null || dictionary.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// The whole loaded dictionary replaces m_GrabBagGachaButtonAsset before the chain
		// continues to the grab-bag button images.
		m_GrabBagGachaButtonAsset = dictionary;
		
		CheckDownloadGrabBagGachaButtonImage();
		
		return;
	}

	/**
	 * 掴み取りままアレンジ
	 */
	private void CheckDownloadGrabBagGachaButtonImage()
	{
		List<string> listGachaGrabButtonImagePath = new List<string>();

		//掴み取り通常時
		List<GachaData> multGachaData = GetMultGachaData();
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		// 掴み取りボタン画像
		// ボタン, 掴み取り画像
		List<GachaData> grabButtonImageList = GetExistGrabBagButtonImageGachaList();
		if (grabButtonImageList != null && grabButtonImageList.Count > 0)
		{
			for(int i = 0; i < grabButtonImageList.Count; i++)
			{
				GachaData gachaData = grabButtonImageList[i];
				// Button image names are requested as stored, like the grab-bag cover names.
				listGachaGrabButtonImagePath.Add(gachaData.grabGachaButtonImageName);	

			}
		}

		// When there are no grab-bag button images, the multi-event chain ends here with success.
		if(listGachaGrabButtonImagePath.Count > 0)
		{
		    NetworkRequestManager.GetInstance().requestImagesByPath(listGachaGrabButtonImagePath, OnFinishedDownloadGrabBagGachaButtonImage);
		}
		else
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(true);
			}
		}
	}
	
	/**
	 * 掴み取りままアレンジ
	 */
	private void OnFinishedDownloadGrabBagGachaButtonImage(int result, Texture2D[] texArray)
	{
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		List<GachaData> multGachaData = GetMultGachaData();
		if (multGachaData == null || multGachaData.Count <= 0)
		{
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
			{
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		
		// 掴み取りボタン画像
		// ボタン, 掴み取り画像
		List<GachaData> grabButtonImageList = GetExistGrabBagButtonImageGachaList();
		if (grabButtonImageList != null && grabButtonImageList.Count > 0)
		{
			// Positions in texArray match GetExistGrabBagButtonImageGachaList, which is rebuilt
			// here in the same order as in the request.
			for(int i = 0; i < grabButtonImageList.Count; i++)
			{
				GachaEventDisplayData eventData = SearchMultiEventGachaDisplayData(grabButtonImageList[i].evGachaMultiInfoId);
				if(eventData == null || texArray[i] == null)
				{
					if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
					{
						m_OnFinishedMultiEventResourceDownloadDelegate(false);
						return;
					}
				}
				else
				{
					eventData.grabBagButtonTexture = texArray[i];
				}
			}
		}

		// This is the final success report of the multi-event chain when grab-bag button images
		// were downloaded.
		if (m_OnFinishedMultiEventResourceDownloadDelegate != null)
		{
			m_OnFinishedMultiEventResourceDownloadDelegate(true);
		}

		return;
	}
	
	/// <summary>
	/// This helper and the next two filter GetMultGachaData by a different GachaData check and keep
	/// the original order. The request builders and handlers both call them, so their lists line
	/// up.
	/// </summary>
	private List<GachaData> GetExistGrabBagButtonImageGachaList()
	{
		List<GachaData> multGachaData = GetMultGachaData();
		List<GachaData> gachaDataList = new List<GachaData>();
		
		for(int i = 0; i < multGachaData.Count; i++)
		{
			GachaData gachaData = multGachaData[i];

			if (gachaData.IsExistGrabBagGachaButtonImage())
			{
				gachaDataList.Add(gachaData);	
			}
		}
		
		return gachaDataList;
		
	}
	
	/**
	 * 掴み取りままアレンジガチャボタン, 掴み取り画像が存在するガチャリストを取得する.
	 * @return
	 */
	private List<GachaData> GetExistGrabBagButtonCoverImageGachaList()
	{
		// Selects gachas that have a grab-bag cover image. It feeds the combined button request
		// and the cover group of its handler.
		List<GachaData> multGachaData = GetMultGachaData();
		List<GachaData> gachaDataList = new List<GachaData>();
		
		for(int i = 0; i < multGachaData.Count; i++)
		{
			GachaData gachaData = multGachaData[i];

			if (gachaData.IsExistGrabBagGachaButtonCoverImage())
			{
				gachaDataList.Add(gachaData);	
			}
		}
		
		return gachaDataList;
		
	}
	
	private List<GachaData> GetExistGrabBagDialogImageGachaList()
	{
		// Selects gachas that have a grab-bag dialog image. This is the last group in the combined
		// button request.
		List<GachaData> multGachaData = GetMultGachaData();
		List<GachaData> gachaDataList = new List<GachaData>();
		
		for(int i = 0; i < multGachaData.Count; i++)
		{
			GachaData gachaData = multGachaData[i];

			if (gachaData.IsExistGrabBagGachDialogImage())
			{
				gachaDataList.Add(gachaData);	
			}
		}
		
		return gachaDataList;
	}
}
