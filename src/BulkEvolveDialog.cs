/*
 * Builds a scrollable dialog that lists every material card a bulk evolve needs, with the gold
 * cost, an explanation and an optional help link. Initialize stores the request data, then SetupUI
 * picks the button, the explanation text, the cost label and whether the help button shows.
 * RequestCardSmallImage then flattens the evolve materials and the compose materials into Work
 * entries. It grows the pooled icons, lays them out, and requests each card texture
 * asynchronously. Each texture callback writes into the icon at its entry's index. Release is set
 * as the completion delegate and destroys the cached textures.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulkEvolveDialog : ScrollViewDialog
{
	// 1列に表示する最大数.
	private const int CULUMN_MAX = 5;

	[SerializeField]
	private EffectableSysfontLabel m_buttomCostText;
	[SerializeField]
	private GameObject m_swipeRootObject;
	[SerializeField]
	private GameObject m_cardIconLocater;
	[SerializeField]
	private EX2D_Button m_helpButton;

	private UnityEngine.Object m_iconObject;
	private UnityEngine.Object m_iconAppendObject;
	private UnityEngine.Object m_disableCoverObject;

	// 素材カードのアイテムリスト.
	private List<GameObject> m_iconList;
	private List<CardIconBase> m_charaIconList;
	private List<CardIconAppend> m_charaIconAppendList;
	private CardBulkEvolveRequestMaterialData m_bulkEvolveMaterialData;
	private string m_cacheExplainText;

	// 全素材の一時的データリスト.
	private List<Work> m_workList;

	private void Awake() 
	{
		m_iconObject = Resources.Load("Prefabs/Card/Common/CardIcon_ScrollItem");
		m_iconAppendObject = Resources.Load("Prefabs/Card/Common/CardIconAppend");
		m_disableCoverObject = Resources.Load("Prefabs/Card/_Parts/CardList_CoverDisable");

		m_iconList = new List<GameObject>();
		m_charaIconList = new List<CardIconBase>();
		m_charaIconAppendList = new List<CardIconAppend>();
	}
	
	// 初期化.
	public void Initialize(CardBulkEvolveRequestMaterialData data)
	{
		// 破棄時に呼び出されるデリゲートをセット
		m_onCompleteDelegate = Release;

		// パラメータのセット.
		m_bulkEvolveMaterialData = data;

		SetupUI();

		RequestCardSmallImage();
	}

	// UI初期セットアップ.
	private void SetupUI()
	{
		// When evolution is not possible, the dialog is given the OK button type.
		if (!m_bulkEvolveMaterialData.CanEvol)
		{
			SetupButton(BUTTON_TYPE.OK);
		}

		// 説明文.
		if (description != null)
		{
			// A status outside these three cases, or a missing description, leaves
			// m_cacheExplainText null, and that null is what reaches the base Initialize at the
			// end of SetUpMaterialCard.
			CardBulkEvolveRequestMaterialData.ENABLE_EVOL_STATUS status = m_bulkEvolveMaterialData.EnableEvolStatus;
			switch(status)
			{
			case CardBulkEvolveRequestMaterialData.ENABLE_EVOL_STATUS.ENABLE:
				m_cacheExplainText = GameString.GetString("CARD_BULK_EVOLVE_DLG");
				break;
			case CardBulkEvolveRequestMaterialData.ENABLE_EVOL_STATUS.SHORTAGE_GOLD:
				m_cacheExplainText = GameString.GetString("CARD_BULK_EVOLVE_DLG_ERR_GOLD");
				break;
			case CardBulkEvolveRequestMaterialData.ENABLE_EVOL_STATUS.SHORTAGE_MATERIAL:
				m_cacheExplainText = GameString.GetString("CARD_BULK_EVOLVE_DLG_ERR_MATERIAL");
				break;
			}
		}

		// ボタンのゴールド.
		if (m_buttomCostText != null)
		{
			// The "#,0" format adds group separators and drops decimals, so 12345 gold becomes
			// "12,345" in a culture that uses commas.
			string costStr = string.Format(GameString.GetString("GD_QUEST_BUY"), m_bulkEvolveMaterialData.requiredGold.ToString("#,0"));
			// The cost label gets the SHORTAGE effect when the player does not have enough money.
			m_buttomCostText.SetText(costStr, Color.white, m_bulkEvolveMaterialData.IsEnoughMoney ? EffectableLabel.Effect.NONE : EffectableLabel.Effect.SHORTAGE);
		}

		// ヘルプボタン.
		// ヘルプボタンの表示はurlがカラではない時のみ.
		if (string.IsNullOrEmpty(m_bulkEvolveMaterialData.notificationUrl))
		{
			// The help button stays visible only when the URL is non-empty, because
			// OnPressHelpButton appends this value to the host.
			m_helpButton.gameObject.SetActive(false);
		}
	}

	// 素材カードのurl取得開始
	private void RequestCardSmallImage()
	{
		// urlとインデックス番号のテンポラリデータを構築
		m_workList = new List<Work>();
		// The evolve materials are added before the compose materials, and each entry's index
		// continues from the current list count. For example, 3 evolve and 2 compose materials get
		// indices 0 to 4, which match the icon list positions.
		SetupWorkList(ref m_workList, m_bulkEvolveMaterialData.allEvoMaterialDataList);
		SetupWorkList(ref m_workList, m_bulkEvolveMaterialData.allCompoMaterialDataList);

		// カード作成
		CreateCardIcon(m_workList.Count);

		// カード表示のセットアップ
		SetUpMaterialCard(m_cardIconLocater);

		// テクスチャを非同期ロード
		int i = 0;
		// Entries without an image path send no request and keep the icon set up without a
		// texture.
		int count = m_workList.Count;
		for (; i < count; i++)
		{
			Work work = m_workList[i];
			if (string.IsNullOrEmpty(work.imagePath))
			{
				continue;
			}

			RequestSmallTexture(work);
		}
	}
	
	// ワークリストの構築
	private void SetupWorkList(ref List<Work> workList, List<BulkEvolveMaterialCardData> dataList)
	{
		int i = 0;
		int totalCount = dataList.Count;
		for (; i < totalCount; i++)
		{
			Work work = new Work();
			work.index = workList.Count;
			work.data = dataList[i];
			// A new Work never has a texture, so the path is built for every entry with data and a
			// non-empty image name.
			if (work.data != null && work.texture == null)
			{
				string image = work.data.image;
				if (!string.IsNullOrEmpty(image))
				{
					work.imagePath = Cards.GetImagePath(image);
				}
			}

			// 素材カードリストに格納.
			workList.Add(work);
		}
	}

	/// <summary>
	/// Requests one texture per call; the closure keeps the Work so the result finds its icon. A
	/// negative result is dropped and the icon stays untextured.
	/// </summary>
	private void RequestSmallTexture(Work work)
	{
		// テクスチャ要求
		NetworkRequestManager nr = NetworkRequestManager.GetInstance ();
		
		// リクエスト要求
		nr.requestImagesByPath(new string[]{work.imagePath}, 
		                       (result, textureArray)=>
		                       {
			if (result < 0)
			{
				return;
			}

			Texture2D texture = textureArray[0];
			OnCompleteRequestSmallTexture(work, texture);
		},
		0, false);
		
		return;
	}
	
	// 白背景テクスチャの取得完了.
	private void OnCompleteRequestSmallTexture(Work work, Texture2D texture)
	{
		// Unity's overloaded equality makes this true once the dialog is destroyed, so a late
		// callback does not touch destroyed icons.
		if (this == null)
		{
			return;
		}
		
		if (texture != null)
		{
			// キャッシュ.
			work.texture = texture;
			
			// The texture is also kept on the Work so that Release can destroy it.
			m_charaIconList[work.index].RefreshChara(texture);
		}
	}

	// 素材カードのセットアップ.
	private void SetUpMaterialCard(GameObject startLocator)
	{
		int itemTotalCount = m_workList.Count;

		// アイコン位置をちょっと左にずらす.
		Vector3 offset = new Vector3(-165.0f, 0.0f, 0.0f);

		// The layout helper receives the item count and at most CULUMN_MAX icons per row; its
		// positionList gives each icon's position and its scale is applied to the swipe root.
		MaterialListDialog.SettingDisplay layouter = new MaterialListDialog.SettingDisplay(itemTotalCount, CULUMN_MAX);

		int i = 0;
		int totalCount = itemTotalCount;
		for (; i < totalCount; i++)
		{
			Work work = m_workList[i];

			SetupInfo setup = new SetupInfo(work.data);

			// カードアイコンセットアップ.
			m_charaIconList[i].SetupCardIconParam(setup, work.texture, null);

			// 進化素材に必要な情報をセット.
			CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
			option.isRarityIconEnabled = true;
			option.isMaterialBoxEnable = true;
			// The race value turns on at most one stamp: 1 evolve, 2 awake, 3 exp, 4 ex-awake, 5
			// mana; any other value shows none.
			option.isAwakeStampEnabled = work.data.race == 2;
			option.isEvolStampEnabled = work.data.race == 1;
			option.isExpStampEnabled = work.data.race == 3;
			option.isExAwakeStampEnabled = work.data.race == 4;
			option.isManaStampEnabled = work.data.race == 5; 
			
			// 必要素材カードのアイコンにオプションをセット.
			m_charaIconAppendList[i].SetupOption(option, setup.rarity, setup.elem);
			
			// 素材ボックスのカウントセット.
			m_charaIconAppendList[i].SetMaterialBoxCountLabel(option.isMaterialBoxEnable, work.data.requiredConut);

			// 必要数を満たしていない素材.
			if (!work.data.satisfied)
			{
				// Materials that are not satisfied get a disable cover parented to their icon root
				// at local z -10, in front of the append icon at z -1.
				GameObject coverObj = Object.Instantiate(m_disableCoverObject) as GameObject;
				coverObj.SetActive(true);
				Transform coverT = coverObj.transform;
				coverT.parent = m_iconList[i].transform;
				coverT.localPosition = Vector3.back * 10.0f;
			}

			m_iconList[i].SetActive(true);
			// Every position is shifted 165 units left of the layout position.
			m_iconList[i].transform.localPosition = layouter.positionList[i] + offset;

			Utils.SetLayerChildren(m_iconList[i], "CustomUI");
		}

		// レイアウタのスケールを反映.
		m_swipeRootObject.transform.localScale = layouter.scale;

		// Hands the title, the cached explanation and the swipe root to the base dialog, which is
		// why SetupUI must run before this.
		Initialize(GameString.GetString("CARD_BULK_EVOLVE"), m_cacheExplainText, m_swipeRootObject);
	}
	
	// カードアイコンの作成.
	private void CreateCardIcon(int count)
	{
		// The pool only grows. With 3 existing icons and a count of 5, two are created. Surplus
		// icons from an earlier, larger call stay inactive because only the first count entries
		// are activated.
		int needsCount = count - m_iconList.Count;
		
		// 足りなかった場合
		if (0 < needsCount)
		{
			for(int i = 0; i < needsCount; i++)
			{
				// Each root holds the card icon at z 0 and the append icon at z -1, and starts
				// inactive until SetUpMaterialCard places it.
				GameObject iconRoot = new GameObject("icon");
				iconRoot.transform.parent = m_swipeRootObject.transform;

				// ScrollItemアイコン.
				CardIconBase charaIcon = ((GameObject)Instantiate(m_iconObject)).GetComponent<CardIconBase>();
				charaIcon.transform.parent = iconRoot.transform;
				charaIcon.transform.localPosition = Vector3.zero;
				
				// 進化アイコン.
				CardIconAppend charaAppendIcon = ((GameObject)Instantiate(m_iconAppendObject)).GetComponent<CardIconAppend>();
				charaAppendIcon.transform.parent = iconRoot.transform;
				charaAppendIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
				
				iconRoot.SetActive(false);
				
				m_iconList.Add(iconRoot);
				m_charaIconList.Add(charaIcon);
				m_charaIconAppendList.Add(charaAppendIcon);
			}
		}
	}

	// ヘルプボタンタップ.
	private void OnPressHelpButton(EX2D_Button button)
	{
		// The notification URL is treated as a path relative to the network host.
		string url = AbstractNetworkAction.HOST + m_bulkEvolveMaterialData.notificationUrl;
		
		Utils.ShowWebView(url, m_bulkEvolveMaterialData.notificationTitle );
	}
	
	// タッチを許可.
	protected override void SetTouchEnable(bool isEnable)
	{
		// 親クラスの処理.
		base.SetTouchEnable(isEnable);

		// ヘルプボタン.
		if (m_helpButton != null)
		{
			// The help button follows the same touch enable state as the base dialog's controls.
			m_helpButton.ButtonEnable = isEnable;
		}
	}

	// 開放処理..
	private void Release()
	{
		// Passes each Work's texture field by reference to Utils.DestroyTexture, including entries
		// whose texture never arrived.
		int i = 0;
		int count = m_workList.Count;
		for (; i < count; i++)
		{
			Utils.DestroyTexture(ref m_workList[i].texture);
		}
	}

	// 一時的な素材情報データ用クラス.
	private class Work
	{
		public int index;
		public string imagePath = string.Empty;
		public BulkEvolveMaterialCardData data;
		public Texture2D texture;
	}
}
