/*
 * Keeps a row of sell slots that cards are dropped into from the inventory, shows the sell total
 * and any EX awake reward card count, and sells the slotted cards on submit. Occupied slots stay
 * packed to the left: OnReceive fills the first empty slot, and OnRemove shifts later slots left
 * with an animation. On submit, the merged reward list is built and any uncached reward textures
 * are fetched. ShowDialog then picks a warning dialog, and RequestSell blocks touch until
 * OnCompleteSell empties the slots. IsSelected, IsSettableFavorite and selectCount on each
 * EditCardInfo are set on receive and undone on removal, so both paths must stay paired.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class SellCardWindow : EditCardWindowBase
{
	/// <summary>
	/// Cards at this rarity or above trigger the rarity warning in ShowDialog.
	/// </summary>
	private readonly int RARITY_CONFILM = 3;

	/// <summary>
	/// Vertical local positions used by Refresh: the money total sits at CENTER_POS_Y when shown
	/// alone. Otherwise it moves to LOW_POS_Y, with the reward card count above it at UP_POS_Y.
	/// </summary>
	private const float CENTER_POS_Y = 82f;
	private const float UP_POS_Y = 92f;
	private const float LOW_POS_Y = 75f;

	[SerializeField]
	private List<SellCardCell> m_cells;

	[SerializeField]
	private EffectableLabel m_moneyLabel;

	[SerializeField]
	private EffectableLabel m_sellTotalMoneyLabel;

	[SerializeField]
	private EffectableLabel m_sellTotalCardLabel;

	private Action m_onBack;

	/// <summary>
	/// Set by RequestSell and read by OnCompleteSell to decide whether to wait for a material box
	/// refresh before touch is unblocked.
	/// </summary>
	private bool m_makeFetch = false;

	/// <summary>
	/// Reward textures keyed by image path. They are kept across submits so already fetched paths
	/// are skipped, and are cleared only by ReleaseSellRewardTexture.
	/// </summary>
	private Dictionary<string, Texture2D> m_textureMap = null;
	/// <summary>
	/// Paths requested by the latest fetch. OnFetchSellRewardTexture pairs the returned textures
	/// with these by position, and a retry resends the same list.
	/// </summary>
	private List<string> m_pathList = null;

	public void Initialize(Action onBack)
	{
		m_onBack = onBack;
		SetupCommonUI();

		// Index follows list order, which the left shift in DoLeftJustifiy relies on.
		int index = 0;
		foreach (var cell in m_cells)
		{
			cell.Entry(this);
			cell.InitializeAsEmpty();
			cell.Index = index;
			index++;
		}

		// Sorting reorders the inventory cells, so any running slot animations are finished first.
		m_inventory.SetOnPushSortButton(() => StopTranslation());

		Refresh();

		if(EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial)
		{
			EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleSellTutorialDialog();
		}
		
		m_inventory.IsOpenMaterialBox(true);
	}

	public void OnDrag(SellCardCell cell)
	{
		StopTranslation();
	}

	private void StopTranslation()
	{
		foreach (var cell in m_cells)
		{
			cell.StopTranslation();
		}
	}

	/// <summary>
	/// Returns false, leaving info untouched, when every slot is full or the card is set in an EX
	/// awake slot. Otherwise it fills the first empty slot, so the cell argument is not necessarily
	/// the slot that receives the card.
	/// </summary>
	public bool OnReceive(SellCardCell cell, EditCardInfo info)
	{
		StopTranslation();

		SellCardCell empty = FindEmpty();
		if (empty == null)
		{
			return false;
		}

		if (HasExAwakeSlot(info) == true) {
			//スロットに設定されてる時だけエラー
			ShowErrorDialog_HasSetExAwakeSlot ();
			return false;
		}

		empty.Initialize(info);

		//マテリアルカードならselectCountを加算
		if (info.isMaterialBoxCard)
		{
			// Paired with the decrement in DoLeftJustifiy.
			info.selectCount++;
		}

		info.IsSelected = true;
		info.IsSettableFavorite = false;

		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		return true;
	}

	public void OnRemove(SellCardCell cell)
	{
		StopTranslation();
		DoLeftJustifiy(cell);
		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	/// <summary>
	/// True when at least one slot is occupied.
	/// </summary>
	private bool IsSellable()
	{
		return m_cells.Any(c => ! c.IsEmpty);
	}

	protected override void OnSubmit()
	{
		StopTranslation();

		if (! IsSellable())
		{
			return;
		}
		//ダイアログにEX進化報酬を表示してやる
		List<MaterialCardData> rewardList = GetTotalSellRewardList ();
		// A null list (no reward data) and an empty list (no slotted card with a supporter) both
		// skip the texture fetch and go straight to ShowDialog.
		if (rewardList != null && rewardList.Count > 0) {
			CheckAndFetchSellRewardTexture (rewardList);
		} else {
			ShowDialog();
		}
	}

	/// <summary>
	/// Chooses the confirmation flow. A warning dialog appears when a card has rarity at or above
	/// RARITY_CONFILM, any plus status or mana plus limit, or the reward count is nonzero; the
	/// reward variant is used when a reward exists, and YES chains the precious dialog if any card
	/// is precious. If only precious cards are present, the precious dialog appears alone.
	/// Otherwise the sale is requested at once. Example: a single rarity 2 card with plusStatus 0,
	/// manaPlusLimit 0, no reward and not precious is sold with no dialog.
	/// </summary>
	public void ShowDialog()
	{
		bool getableSellReward = GetTotalSellRewardCount () > 0;

		// The array is captured by the callbacks below, so the cards sold are the ones slotted at
		// this moment.
		var infos = m_cells
			.Where(c => ! c.IsEmpty)
				.Select(c => c.CurrentInfo)
				.ToArray();

		bool isRarityOver   = infos.Any(i => i.rarity >= RARITY_CONFILM);
		bool isManaPlus     = infos.Any(i => (i.plusStatus + i.manaPlusLimit) > 0);
		bool isPrecious     = infos.Any(i => i.IsPrecious);

		//売却ボタン押下時のアラートダイアログを決定する
		if (isRarityOver || isManaPlus || getableSellReward) {
			if (getableSellReward) {
				//バナー枠、EX進化報酬のアラートにする
				ShowSellConfirmDialogWithSellReward (isRarityOver, isManaPlus, isPrecious,
					() => RequestSell (infos, getableSellReward));
			} else {
				ShowSellConfirmDialog(isRarityOver, isManaPlus, isPrecious,
					() => RequestSell(infos, getableSellReward));
			}
		}
		else if (isPrecious)
		{
			ShowSellConfirmDialogForPrecious(() => RequestSell(infos, getableSellReward));
		}
		else
		{
			RequestSell(infos, false);
		}
	}

	/// <summary>
	/// Touch stays blocked until OnCompleteSell. The reward flag is stored so that completion knows
	/// whether to refresh the material box.
	/// </summary>
	private void RequestSell(EditCardInfo[] infos, bool makeFetch = false)
	{
		BlockTouch(true);
		m_makeFetch = makeFetch;
		EL_Singleton<SellCardScene>
			.GetInstance()
				.RequestSell(infos, OnCompleteSell);
	}

	private void OnCompleteSell()
	{
		foreach (var cell in m_cells)
		{
			cell.InitializeAsEmpty();
		}
		// Sound, refresh and unblocking are bundled so they can run after the material box refresh
		// when one is needed.
		Action onMakeSell = (()=>{
			EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SELL);
			Refresh();
			BlockTouch(false);
		});
		if (m_makeFetch) {
			//売却で増加する可能性のある断片確認をするかチェック
			EL_Singleton<EditCardManager>.GetInstance().LetMaterialBoxReflesh (onMakeSell);
		} else {
			onMakeSell.Invoke ();
		}
	}

	private SellCardCell FindEmpty()
	{
		foreach (var cell in m_cells)
		{
			if (cell.IsEmpty)
			{
				return cell;
			}
		}
		return null;
	}

	/// <summary>
	/// Besides the submit button, inventory and money, this re-lays out the total labels according
	/// to whether EX awake evolution is enabled and any slotted card yields reward cards.
	/// </summary>
	public void Refresh()
	{
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.SELL, IsSellable());
		m_inventory.Refresh();
		m_moneyLabel.SetText(GetMoneyText());

		//入れ物の位置を使う、親に対して
		Vector3 pos_sell = m_sellTotalMoneyLabel.gameObject.transform.localPosition;
		Vector3 pos_card = m_sellTotalCardLabel.gameObject.transform.localPosition;

		//exevol封印中は中央寄せにする
		if(EL_Singleton<PlayersStatus>.GetInstance().isEnableExAwakeEvol == true && GetTotalSellRewardCount () > 0 ){
			pos_sell.y = LOW_POS_Y;
			m_sellTotalMoneyLabel.gameObject.transform.localPosition = pos_sell;

			m_sellTotalCardLabel.gameObject.SetActive (true);
			pos_card.y = UP_POS_Y;
			m_sellTotalCardLabel.gameObject.transform.localPosition = pos_card;
		}else{
			//売りが中央
			pos_sell.y = CENTER_POS_Y; 
			m_sellTotalMoneyLabel.gameObject.transform.localPosition = pos_sell;

			//入手カード表示を隠す
			m_sellTotalCardLabel.gameObject.SetActive (false);
		}

		//金の数値は更新
		m_sellTotalMoneyLabel.SetText(GetSellTotalMoneyText());

		//入手カード数は更新
		m_sellTotalCardLabel.SetText (GetSellTotalCardText());

		//かならず押せる
		m_commonUI.SubmitButton.ButtonEnable = true;
	}

	/// <summary>
	/// Empties the given slot, sends its card back to the inventory, and shifts every later card
	/// one slot left. Example with slots [A,B,C,empty]: removing B empties slot 1. Slot 1 is then
	/// given C's info while C's icon animates from slot 2 to slot 1. Slot 2 is given slot 3's empty
	/// info, and finally the last slot is emptied.
	/// </summary>
	private void DoLeftJustifiy(SellCardCell cell)
	{
		// Looked up before the slot is emptied, because the search needs the cell's info.
		InventoryCardCell invCell = m_inventory.SearchCell(cell.CurrentInfo);

		//マテリアルカードならselectCountを減算
		if (cell.CurrentInfo.isMaterialBoxCard)
		{
			cell.CurrentInfo.selectCount--;
		}
		//選択フラグを解除
		cell.CurrentInfo.IsSelected = false;
		cell.CurrentInfo.IsSettableFavorite = true;

		// The icon animates back only when the card's inventory cell is found; the flags above are
		// reset either way.
		if (invCell != null)
		{
			invCell.Initialize(cell.CurrentInfo, false);
			cell.CurrentInfo.IsSettableFavorite = true;
			cell.IconTranslate(invCell.transform, () => {});
		}

		cell.InitializeAsEmpty();

		// Because occupied slots form a prefix, nothing needs shifting when the removed slot is
		// the last one or the next slot is empty.
		int curIdx = m_cells.IndexOf(cell);
		if (curIdx >= m_cells.Count - 1)
		{
			return;
		}
		if (m_cells[curIdx + 1].IsEmpty)
		{
			return;
		}

		// Stops one short of the last slot, so the last slot is cleared separately after the loop.
		for (int i = curIdx; i+1 < m_cells.Count; i++)
		{
			var current = m_cells[i];
			var next = m_cells[i+1];

			current.SetReceivableIconTrans(next.CurrentInfo);
			if(next.IsEmpty == false)
			{
				next.IconTranslate(current.transform, () => current.Refresh());
			}
		}

		m_cells.Last().InitializeAsEmpty();
	}

	/// <summary>
	/// 売却ダイアログ表示 (アイドル絆確認用)
	/// </summary>
	/// <param name="onClose">ダイアログクローズ時の処理</param>
	private void ShowSellConfirmDialogForPrecious(Action onClose)
	{
		// Only a YES response runs onClose.
		Action<int> onClosed = ((result) => 
		{
			if(result == DialogManager.DIALOG_RESPONSE_YES &&
				onClose != null)
			{
				onClose();
			}
		});

		string title = GameString.GetString("CARD_SELL_TITLE");
		string body	 = GameString.GetString("CARD_WARNING_IMPORTANT"); //大切にしているカードがあります、よろしいですか？

		List<CardCellBase> tmp = new List<CardCellBase>();
		for (int i=0, j=m_cells.Count; i<j; ++i)
		{
			tmp.Add(m_cells[i]);
		}
		// The precious cells among all slots are passed into the dialog info for display.
		var cells = GetPreciousCells(tmp);
		
		UnityEngine.Object prefab = Resources.Load("Prefabs/EditCard/Sell/PreciousCardAlertDialog");
		UnityEngine.Object.Instantiate(prefab);
		
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.DIALOG_RESPONSE_YESNO, title, body, cells);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate(onClosed);		
	}

	/// <summary>
	/// 売却確認ダイアログとアイドル絆、EXスロット、EX進化確定報酬を表示する
	/// </summary>
	/// <param name="isRarityOver">Is rarity over.</param>
	/// <param name="isManaPlus">Is mana plus.</param>
	/// <param name="isPrecious">Is precious.</param>
	/// <param name="onClose">On close.</param>
	private void ShowSellConfirmDialogWithSellReward(bool isRarityOver, bool isManaPlus, bool isPrecious, Action onClose )
	{
		// Works like ShowSellConfirmDialog but uses the reward message keys and a
		// SellCardAlertDialog filled with the merged reward list and the cached textures. On YES
		// it chains the precious dialog when needed before selling.
		Action<int> onClosed = ((result) => 
			{
				if(result == DialogManager.DIALOG_RESPONSE_YES )
				{
					if (isPrecious)
					{
						ShowSellConfirmDialogForPrecious(onClose);
					}
					else if( onClose != null)
					{
						onClose();
					}
				}
			});

		string title = GameString.GetString("CARD_SELL_TITLE");
		string body	 = string.Empty;

		// With neither flag set, which happens when only the reward triggered this dialog, the
		// mana plus message is used.
		if(isRarityOver && isManaPlus == true)
		{
			//スター３以上のカードが含まれていて、＋ステータスを振っているぞ
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE_AND_MANA_PLUS_AND_GETCARD");
		}
		else if(isRarityOver)
		{
			//スター３以上のカードが含まれているぞ
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE_AND_GETCARD");
		}
		else
		{
			//＋ステータスを振っているぞ
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_MANA_PLUS_AND_GETCARD"); 
		}

		SellCardAlertDialog dlg = ((UnityEngine.Object)Instantiate(Resources.Load("Prefabs/EditCard/Sell/SellCardAlertDialog")) as GameObject).GetComponent<SellCardAlertDialog> ();
		dlg.MakeWorkData(GetTotalSellRewardList(), m_textureMap);

		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.DIALOG_RESPONSE_YESNO, title, body);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate(onClosed);
	}

	/// <summary>
	/// 売却確認で追加される断片のテクスチャを取得する
	/// </summary>
	/// <param name="materialDataList">Material data list.</param>
	private void CheckAndFetchSellRewardTexture( List<MaterialCardData> materialDataList )
	{
		// Rebuilt on each submit, so only this round's missing paths are requested.
		m_pathList = new List<string>();
		if(m_textureMap == null)
		{
			m_textureMap = new Dictionary<string, Texture2D>();
		}

		if(materialDataList != null)
		{
			// Skips rewards with no image and paths already in the cache. If nothing is left to
			// fetch, ShowDialog runs directly; otherwise it runs once the fetch returns.
			for(int i = materialDataList.Count, j = 0; j < i; j++)
			{
				string imagePath = materialDataList[j].image;
				if(string.IsNullOrEmpty(imagePath))
				{
					continue;
				}

				string texturePath = Cards.GetImagePath(imagePath);
				if(m_textureMap.ContainsKey(texturePath))
				{
					continue;
				}
				m_pathList.Add(texturePath);
			}
		}

		if(m_pathList.Count > 0)
		{
			BlockTouch(true);
			NetworkRequestManager.GetInstance().requestImagesByPath(
				m_pathList
				, new NetworkRequestManager.RecievedAllTextures( OnFetchSellRewardTexture )
				, 0
				, false );
		}
		else
		{
			ShowDialog();
		}

	}

	/// <summary>
	/// Releases the sell reward texture.
	/// </summary>
	/// 売却確認で使用した、報酬テクスチャを破棄する
	public void ReleaseSellRewardTexture()
	{
		// Destroys every cached texture and drops the map, so the next submit fetches all reward
		// images again.
		if(m_textureMap != null)
		{
			List<string> pathList = m_textureMap.Keys.ToList<string>();
			for(int i = pathList.Count, j = 0; j < i; j++)
			{
				string key = pathList[j];
				Texture2D texture = m_textureMap[key];
				Utils.DestroyTexture( ref texture );
			}

			m_textureMap = null;
		}
	}

	private void OnFetchSellRewardTexture(int result, Texture2D[] texArray)
	{
		BlockTouch(false);

		// On an error code or a null array, the user chooses between retrying the same paths and
		// showing the dialog without the missing textures.
		if (result < 0 || texArray == null) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_RESPONSE_YESNO, result, (ret) => {
				if (ret == DialogManager.DIALOG_RESPONSE_YES) {
					BlockTouch(true);
					NetworkRequestManager.GetInstance().requestImagesByPath(
						m_pathList
						, new NetworkRequestManager.RecievedAllTextures( OnFetchSellRewardTexture )
						, 0
						, false );
				} else {
					//リトライしないなら、通常ダイアログ
					ShowDialog();
				} }, 0);
			return;
		}

		int paramCount = texArray.Length;
		int pathCount = m_pathList.Count();
		// Textures beyond the number of requested paths are ignored.
		for (int i = 0; i < paramCount; i++)
		{
			Texture2D tex = texArray[i];
			if(i < pathCount)
			{
				m_textureMap[m_pathList[i]] = tex;
			}
		}

		ShowDialog();
	}

	/// <summary>
	/// 通常の売却ダイアログ表示
	/// </summary>
	/// <param name="onClose">ダイアログクローズ時の処理</param>
	private void ShowSellConfirmDialog(bool isRarityOver, bool isManaPlus, bool isPrecious, Action onClose )
	{
		// On YES the precious dialog is chained when any card is precious; otherwise onClose
		// sells.
		Action<int> onClosed = ((result) => 
		{
			if(result == DialogManager.DIALOG_RESPONSE_YES )
			{
				if (isPrecious)
				{
					ShowSellConfirmDialogForPrecious(onClose);
				}
				else if( onClose != null)
				{
					onClose();
				}
			}
		});

		string title = GameString.GetString("CARD_SELL_TITLE");
		string body	 = string.Empty;

		if(isRarityOver && isManaPlus == true)
		{
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE_AND_MANA_PLUS");
		}
		else if(isRarityOver)
		{
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE");
		}
		else
		{
			body	= GameString.GetString("CARD_SELL_DIALOG_WARNING_MANA_PLUS"); 
		}

		UnityEngine.Object prefab = Resources.Load("Prefabs/System/Dialog");
		UnityEngine.Object.Instantiate(prefab);

		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(DialogManager.DIALOG_RESPONSE_YESNO, title, body);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate(onClosed);
	}

	protected override void OnBack()
	{
		// Ignored while a network request is in progress. Otherwise it finishes slot animations
		// and resets the inventory page before handing control back.
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}

		StopTranslation();
		m_inventory.ResetCurrentPage();
		m_onBack();
	}

		private string GetMoneyText()
		{
			int money = EL_Singleton<PlayersStatus>.GetInstance().Money;
			// Adds thousands separators, e.g. 1234567 becomes 1,234,567.
			return money.ToString("#,0");
		}

		public int GetTotalSellRewardCount()
		{
			// Sums the reward card count for the rarity of each slotted card that has an EX awake
			// supporter, and returns 0 when no reward data exists.
			int sellRewardTotal = 0;
			SellRewardData rewardData = EL_Singleton<EditCardManager>.GetInstance().GetSellRewardData();
			if( rewardData == null )
			{
				return sellRewardTotal;
			}

			int cellNum = m_cells.Count;
			for (int i = 0; i < cellNum; i++) {
				EditCardInfo info = m_cells [i].CurrentInfo;
				if (info == null || !info.HasExAwakeSupporter ()) {
					//スロット未装着の時は、取得しない
					continue;
				}
				sellRewardTotal += rewardData.GetSellRewardCardCount (info.rarity);
			}

			return sellRewardTotal;
		}

		public List<MaterialCardData> GetTotalSellRewardList()
		{
			// Merges the reward lists of all slotted cards with an EX awake supporter by material
			// id. Returns null when there is no reward data, and an empty list when no such card
			// is slotted.
			Dictionary<int,MaterialCardData> materialTotalDict = new Dictionary<int, MaterialCardData>();
			SellRewardData rewardData = EL_Singleton<EditCardManager>.GetInstance().GetSellRewardData();
			if( rewardData == null )
			{
				return null;
			}

			//売却スロットにあるスロット持ちすべて
			int cellNum = m_cells.Count;
			for (int i = 0; i < cellNum; i++) {
				EditCardInfo info = m_cells [i].CurrentInfo;
				if (info == null || !info.HasExAwakeSupporter ()) {
					//スロット未装着の時は、取得しない
					continue;
				}
				//指定したレアリティの報酬量を取得
				List<MaterialCardData> materialList = rewardData.GetSellRewardList (info.rarity);
				if (materialList == null) {
					continue;
				}

				int materialNum = materialList.Count;
				for (int j = 0; j < materialNum; j++) {
					MaterialCardData rewardCardData = materialList [j];
					// Example: two slotted cards each yielding id 10, with counts 2 and 3, give
					// one entry for id 10 with count 5. The first occurrence is stored through
					// Clone, and later counts are added onto that stored entry.
					if (materialTotalDict.ContainsKey (rewardCardData.id)) {
						//同じ断片の足し算にする
						MaterialCardData totalData = materialTotalDict [rewardCardData.id];
						totalData.count += rewardCardData.count;
					} else {
						//指定したカードを記憶
						materialTotalDict.Add (rewardCardData.id, rewardCardData.Clone());
					}
				}
			}

			return materialTotalDict.Values.ToList<MaterialCardData>(); ;
		}


		private string GetSellTotalMoneyText()
		{
			// Sums the price of every occupied slot and prefixes the total with the localized
			// label.
			int sellTotal = 0;
			var infos = m_cells
				.Where(c => ! c.IsEmpty)
					.Select(c => c.CurrentInfo);
			foreach(var info in infos)
			{
				sellTotal += info.price;
			}

			return string.Format("{0}{1}", GameString.GetString("CARD_SELL_TOTAL"), sellTotal.ToString("#,0"));
		}

		//画面上の合計
		private string GetSellTotalCardText()
		{
			//情報をまとめて
			int sellRewardTotal = GetTotalSellRewardCount ();

			//テキストにまとめて
			return string.Format("{0}{1}", GameString.GetString("CARD_SELL_TOTAL_GETCARD"), sellRewardTotal.ToString("#,0"));
		}

		public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
		{
			// Collects the occupied slots that hold material box cards.
			List<EditCardInfo> materialBoxCards = new List<EditCardInfo>();
			foreach (var cell in m_cells)
			{
				if (cell.IsEmpty)
				{
					continue;
				}
				if (cell.CurrentInfo != null && cell.CurrentInfo.isMaterialBoxCard)
				{
					materialBoxCards.Add(cell.CurrentInfo);
				}
			}
			return materialBoxCards.ToArray();
		}

		public int[] GetNoReleaseCardIds()
		{
			// Collects the card ids of all occupied slots.
			List<int> cardIds = new List<int>();
			foreach (var cell in m_cells)
			{
				if(cell != null && cell.IsEmpty == false)
				{
					cardIds.Add(cell.CurrentInfo.cardID);
				}
			}
			return cardIds.ToArray();
		}

		public bool IsMaterialCard( EditCardInfo cardInfo )
		{
			// Reports whether any slot holds a card with the same id. While scanning, it also
			// clears IsSettableFavorite on each occupied slot it visits and stops at the first
			// match, so slots after the match are left as they were.
			for(int i = 0; i < m_cells.Count; i++)
			{
				SellCardCell cell = m_cells[i];
				if( cell.CurrentInfo != null )
				{
					//持ちカードはお気に入り設定不可
					cell.CurrentInfo.IsSettableFavorite = false;

					if(cell.CurrentInfo.id == cardInfo.id)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void UpdateCellsInfo( EditCardInfo cardInfo)
		{
			// Every slot holding a card with the same id is reinitialized with the given info.
			for(int i = 0; i < m_cells.Count; i++)
			{
				SellCardCell cell = m_cells[i];
				if( cell.CurrentInfo == null ||
					cell.CurrentInfo.id != cardInfo.id)
				{
					continue;
				}
				cell.Initialize( cardInfo );
			}
		}

		private void ShowErrorDialog_HasSetExAwakeSlot()
		{
			// Shown by OnReceive when a card is rejected for being set in an EX awake slot.
			string title = GameString.GetString("CARD_SELL_TITLE");
			string body = GameString.GetString ("CARD_SELL_ERROR_EX_AWAKE_SET_TO_SLOT");
			ShowDialog(title, body);
		}
}
