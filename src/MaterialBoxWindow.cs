/*
 * Lets the player place hand cards into a fixed row of slot cells and then send them all to the
 * material box. A plain card goes straight into the first empty cell. A card that can be bulk
 * evolve-decomposed first gets decomposition data from the server and its small image, and then a
 * derived card fills the cell. Removing a card returns it to its inventory cell and shifts later
 * cells left with icon flights. Submitting runs a chain: a card-init warning, an allocation
 * warning, a decomposition confirmation, then the put-in request. Each dialog callback resumes the
 * chain, and flags keep a dialog from showing twice until OnCompleteMaterialBoxOperating resets
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// 手持ちカードをマテボックスへ送るウィンドウ
/// </summary>
public class MaterialBoxWindow : EditCardWindowBase
{
	/// <summary> フィールドカバー </summary>
	[SerializeField] private MaterialFieldCover m_materialFieldCover;

	/// <summary>マテボックスのセル配列</summary>
	[SerializeField] private List<MaterialBoxCardCell> m_cells;

	//コールバック
	private System.Action m_onBack;

	/// <summary> カード初期化の警告ダイアログを出した </summary>
	private bool isDisplayedCardInitWarningDialog = false;

	/// <summary> マテボックス振り分けの警告ダイアログを出した </summary>
	private bool isDisplayedMaterialBoxAllocationWarningDialog = false;

	/// <summary> マテボックスの状態 </summary>
	private UserStatusData.MATERIALBOX_STATUS m_materialBoxStatus;

	/// <summary> 進化分解通信中に保持する値 </summary>
	private EditCardInfo m_checkEvolveDecompoBuff = null;

	/// <summary> 進化分解成功時に使用するカードデータ </summary>
	private EditCardInfo m_checkEvolveDecompedBuff = null;

	/// <summary> 進化分解用のマテボックスセルにあるカードデータ(重複して分解できない為) </summary>
	private List<EditCardInfo> m_evolveDecompoInfoList = null;

	/// <summary> 進化分解用の確認ダイアログを表示していた </summary>
	private bool m_isAlreadyConfirmDecompoDialog = false;

	/// <summary>
	/// Exposes the live list of derived decomposition cards; it stays null until the first
	/// decomposition response arrives.
	/// </summary>
	public List<EditCardInfo> evolveDecompoInfoList { get { return m_evolveDecompoInfoList; } }

	/// <summary>
	/// ビューの初期化(set parameter)
	/// </summary>
	public void Initialize(System.Action onBack)
	{
		// Invoked by OnBack after the inventory page is reset.
		m_onBack = onBack;

		SetupCommonUI();

		//マテボックスのセルを初期化する
		int index = 0;
		// Each cell is registered with this window, emptied, and given its position in m_cells as
		// Index, so the third cell gets 2.
		foreach (var cell in m_cells)
		{
			cell.Entry(this);
			cell.InitializeAsEmpty();
			cell.Index = index;
			index++;
		}

		// Sorting the inventory first halts any icon still flying between cells.
		m_inventory.SetOnPushSortButton(StopTranslation);

		Refresh();

		m_inventory.IsOpenMaterialBox(true);
	}

	/// <summary>
	/// 各セルのアイコンが飛行中ならば停止させる
	/// </summary>
	public void StopTranslation()
	{
		foreach (var cell in m_cells)
		{
			cell.StopTranslation();
		}
	}

	/// <summary>
	/// このウィンドウを最新情報に更新する
	/// </summary>
	public void Refresh()
	{
		//決定ボタンは1枚でも有効なカードを配置していて配置可能である場合に有効になる
		RefreshSubmitBtn(
			EditCardCommonUI.SubmitType.MATERIALBOX,
			m_cells.Any(c => !c.IsEmpty) && !EditCardManager.GetInstance().IsMaterialBox(),
			WarehouseScene.Warehouse.DECK,
			null);

		// Redraws the inventory so the IsSelected and favorite flags changed here show up on its
		// cells.
		m_inventory.Refresh(false);
	}

	/// <summary>
	/// マテボックススロットからドラッグされた
	/// </summary>
	public void OnDrag(MaterialBoxCardCell cell)
	{
		// Freezes in-flight icons so the dragged cell's icon starts from a settled position.
		StopTranslation();
	}

	/// <summary>
	/// マテボックススロットにカードを受け取る
	/// </summary>
	public bool OnReceive(MaterialBoxCardCell cell, EditCardInfo info)
	{
		// Rejects the drop while the material box view is shown or when every cell is full; false
		// tells the caller the card was not taken.
		StopTranslation();

		//マテボックス利用中は受け付けない
		if (EditCardManager.GetInstance().IsMaterialBox())
		{
			return false;
		}

		//空を取得する
		var emptyCell = FindEmpty();
		if (emptyCell == null)
		{
			return false;
		}

		//進化分解可能状態ではない
		if (info.canBulkEvolveDecompo == false)
		{
			// The card goes into the first empty cell from the left, whichever cell received the
			// drop, so filled cells stay packed at the front.
			emptyCell.Initialize(info);
			info.IsSelected = true;
			info.IsSettableFavorite = false;	//マテボックスにあると、お気に入り登録できないように
			Refresh();
		}
		//進化分解情報の取得通信を行う
		else
		{
			// The cell is filled later, after the server reply and image load, with touch blocked
			// in the meantime.
			RequestCheckEvolveDecompo(info);
		}

		//カード配置SEを鳴らす
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		// Returns true and plays the sound even when placement is still pending on the network.
		return true;
	}

	/// <summary>
	/// 空のセルを取得する
	/// </summary>
	private MaterialBoxCardCell FindEmpty()
	{
		// Scans left to right, so the leftmost free cell wins; null means all cells are occupied.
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
	/// マテボックススロットから外して手持ちカードに戻す
	/// </summary>
	public void OnRemove(MaterialBoxCardCell cell)
	{
		StopTranslation();
		// The cell is emptied and shifted before Refresh, so the submit button reflects the new
		// card count.
		DoLeftJustifiy(cell);
		Refresh();

		//カード除去SEを鳴らす
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	/// <summary>
	/// セルのカードを手持ちカードへ戻し、残りのセルを左詰めする
	/// </summary>
	private void DoLeftJustifiy(MaterialBoxCardCell cell)
	{
		// A decomposition cell holds a derived card, so the card to restore must be looked up
		// separately.
		var info = cell.CurrentInfo;
		InventoryCardCell invCell = null;	//戻す先の手持ちカード
		EditCardManager instance = EditCardManager.GetInstance();
		//進化分解データの場合は持っているセルへ
		if (cell.CurrentInfo.isDecompoInfo)
		{
			// The derived card leaves the list. Its base card is found by decompoBaseUserCardID,
			// from material box data (with cardID) or from the card list.
			m_evolveDecompoInfoList.Remove(info);
			invCell = m_inventory.SearchCell(info.decompoBaseUserCardID);

			//進化分解は元になるカードを必ず探す必要がある
			if(instance.IsMaterialBox())
			{
				info = instance.SearchCardInfoFromMaterialBox(info.decompoBaseUserCardID, info.cardID);
			}
			else
			{
				info = instance.SearchCardInfoByID(info.decompoBaseUserCardID, 0);
			}
		}
		else
		{
			invCell = m_inventory.SearchCell(info);
		}

		// Clearing these flags makes the restored card selectable and favoritable again in the
		// inventory.
		info.IsSelected = false;
		info.IsSettableFavorite = true;	//マテボからセルが空になったのでお気に入り登録できるように

		// When the card's inventory cell is not on the current page, no icon flies; only the flags
		// are reset.
		if (invCell != null)
		{
			invCell.Initialize(info, false);
			info.IsSettableFavorite = true;	//マテボからセルが空になったのでお気に入り登録できるように

			//手持ちカードセルのトランスフォームを取得し、そこに向けてアイコンを飛ばす
			cell.IconTranslate(invCell.transform, () => {});
		}

		// The vacated cell is emptied before shifting so it can take the next cell's card.
		cell.InitializeAsEmpty();

		//左づめを行う
		int index = m_cells.IndexOf(cell);
		// The last cell has nothing to its right to shift.
		if (index >= m_cells.Count - 1)
		{
			return;
		}

		//一つ右側のセルにカードが入っていない場合も、つめるまでもない。
		if (m_cells[index + 1].IsEmpty)
		{
			// Cells fill from the left, so an empty right neighbour means every later cell is
			// empty too.
			return;
		}

		//手前にひたすら持ってくる。最後尾は空になる
		for (int i = index; i + 1 < m_cells.Count; i++)
		{
			// Each cell is primed with its right neighbour's card, whose icon flies over and
			// refreshes it on arrival. For example, removing A from [A,B,C,empty] leaves
			// [B,C,empty,empty].
			var lhs = m_cells[i];
			var rhs = m_cells[i + 1];

			lhs.SetReceivableIconTrans(rhs.CurrentInfo);

			if (!rhs.IsEmpty)
			{
				rhs.IconTranslate(lhs.transform, () => { lhs.Refresh(); });
			}
		}

		//例の持ってくる処理で最後尾は上書きされずに放置されているので、空にする
		m_cells.Last().InitializeAsEmpty();
	}

	/// <summary>
	/// 1枚以上配置されていて、送ることのできるカードがあるか
	/// </summary>
	private bool IsApproved()
	{
		// Submitting needs at least one placed card.
		if (!m_cells.Any(c => !c.IsEmpty))
		{
			return false;
		}

		var empolyedCardList = m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
		// At least one placed card must be neither favorite (1) nor in any deck. For example, two
		// cards that are both in decks give false, and the submit silently does nothing.
		return empolyedCardList.Any(info => info.favorite != 1 && !info.IsInAnyDeck());
	}

	/// <summary>
	/// カード所持枠が空いているか
	/// </summary>
	private bool checkTakeOutAble(int count)
	{
		// Fits when current plus count stays within the maximum; with max 100 and now 98, a count
		// of 3 gives 101 and fails.
		bool ret = true;
		var player = PlayersStatus.GetInstance();
		if (player.UserMaxCard < (player.UserNowCard + count))
		{
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// 決定ボタンを押す
	/// </summary>
	protected override void OnSubmit()
	{
		// Stops icon flights first, then exits quietly unless the placed cards pass IsApproved and
		// the material box view is closed.
		StopTranslation();

		if (!IsApproved() || EditCardManager.GetInstance().IsMaterialBox())
		{
			return;
		}

		//カード初期化の警告ダイアログを表示するか判定する
		CheckBoxDialog.CheckBoxDisplayType showType = (CheckBoxDialog.CheckBoxDisplayType) PlayersStatus.GetInstance().GetCardInitWarningDialogDisplayType();
		// Shown unless the saved setting is NEVERAGAIN or it was already accepted this round; its
		// callback resumes the chain.
		if (showType != CheckBoxDialog.CheckBoxDisplayType.NEVERAGAIN && isDisplayedCardInitWarningDialog == false)
		{
			// マテボックスに置こうとするとき、置いた後にカードが初期状態になる旨の警告を表示する
			var dlg = Instantiate(Resources.Load("Prefabs/EditCard/MaterialBox/CardInitWarningDialog")) as GameObject;
			dlg.GetComponent<CheckBoxDialog>().Open(OnCardInitWarningDialogCloseComplete);
			// 終わった後でOnCardInitWarningDialogCloseCompleteを呼び出す
			return;
		}

		// False means the allocation dialog was opened, and its callback continues the chain.
		if (!CheckAllocationWarningDialog())
		{
			return;
		}

		// 警告メッセージを全て表示しきった後にマテボ送り処理をする
		RequestMaterialBoxPutIn();
	}

	/// <summary>
	/// マテボ送り要求
	/// </summary>
	public void RequestMaterialBoxPutIn()
	{
		// Returns before touch is blocked, so nothing is left locked.
		if (EditCardManager.GetInstance().IsViewing)
		{
			return;
		}

		// Touch stays blocked until the put-in completes or the decomposition dialog is declined.
		BlockTouch(true);

		//分解データがあるかチェック
		if (CheckOpenDecompoDialog() && m_isAlreadyConfirmDecompoDialog == false)
		{
			// The decomposition confirmation appears once per submission; answering yes sets the
			// flag and re-enters this method.
			CreateDecompoDialog();
			return;
		}

		// Collects the cards to send, skipping empty cells.
		int length = m_cells.Count;
		List<EditCardInfo> putInCards = new List<EditCardInfo>(length);
		for (int i = 0; i < length; ++i)
		{
			MaterialBoxCardCell cell = m_cells[i];
			if (cell.IsEmpty)
			{
				continue;
			}

			EditCardInfo info = cell.CurrentInfo;
			if(cell.CurrentInfo.isDecompoInfo)
			{
				// For a decomposition cell, the base card is sent instead of the derived one; a
				// failed lookup is skipped.
				info = EditCardManager.GetInstance().SearchCardInfoByID(info.decompoBaseUserCardID, 0);
			}

			if (info != null)
			{
				putInCards.Add(info);
			}
		}

		// OnCompleteMaterialBoxOperating runs when the scene reports the put-in done.
		MaterialBoxScene.GetInstance().RequestMaterialBoxPutIn(putInCards.ToArray(), OnCompleteMaterialBoxOperating);
	}

	/// <summary>
	/// マテボックス送り完了時
	/// </summary>
	private void OnCompleteMaterialBoxOperating()
	{
		// Every cell is emptied, since the placed cards have now left the hand.
		foreach (var cell in m_cells)
		{
			cell.InitializeAsEmpty();
		}

		if (m_inventory != null)
		{
			// Sending cards can shrink the page count. For example, if the user is on page 3 and
			// only 2 pages remain, the inventory jumps to page 1; otherwise a normal Refresh runs.
			int pageMax = EditCardManager.GetInstance().GetPageMax(EditCardInventoryPage.CELL_MAX);
			int page = m_inventory.Page;

			//もし、管轄するページが最大ページを超えているならば、１ページ目まで引き戻す
			if (page > pageMax)
			{
				m_inventory.SetFirstPage(false, false);
			}
			//管轄するページの変更が無ければ最新のデータで更新
			else
			{
				Refresh();
			}
		}

		// ブロック外す(ブロック外しとくとまた戻ってきた瞬間タッチできるのでいろいろ世話が楽)
		BlockTouch(false);

		// Resetting these lets the next submission show the dialogs again, subject to the saved
		// settings.
		m_isAlreadyConfirmDecompoDialog = false;
		isDisplayedCardInitWarningDialog = false;
		isDisplayedMaterialBoxAllocationWarningDialog = false;
	}

	/// <summary>
	/// 進化分解情報の取得通信を行う
	/// </summary>
	private void RequestCheckEvolveDecompo(EditCardInfo info)
	{
		// The card is kept in a single buffer so the retry path can resend the same request.
		BlockTouch(true);

		NetworkRequestManager networkManager = NetworkRequestManager.GetInstance();
		m_checkEvolveDecompoBuff = info;
		networkManager.requestCheckEvolveDecompo(m_checkEvolveDecompoBuff.id, OnCompleteCheckEvolveDecompo);
	}

	/// <summary>
	/// 取得時
	/// </summary>
	private void OnCompleteCheckEvolveDecompo(int result, DecompoMaterialCardData data)
	{
		//情報が無い場合、エラーにする
		if (result < 0 || data == null)
		{
			// Answering 0 moves to the FATAL scene; any other answer retries with the buffered
			// card.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
			                                                                   result,
			                                                                   (_result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestCheckEvolveDecompo(m_checkEvolveDecompoBuff);
				}
			}, 0);
			return;
		}

		// The list is created lazily on the first successful response.
		if (m_evolveDecompoInfoList == null)
		{
			m_evolveDecompoInfoList = new List<EditCardInfo>();
		}

		//取得したデータからEditCardInfo作成
		m_checkEvolveDecompedBuff = new EditCardInfo(data, m_checkEvolveDecompoBuff.id);

		//小画像をロード
		if (m_checkEvolveDecompedBuff.smallTex != null)
		{
			// A texture already present fills the cell at once; otherwise one image path is
			// requested and loading continues in OnCompleteRequestSmallImage.
			CreateDecompoIcon(m_checkEvolveDecompedBuff.smallTex);
		}
		else
		{
			List<string> requestImagePath = new List<string>(1);
			requestImagePath.Add(Cards.GetImagePath(m_checkEvolveDecompedBuff.imageNameSmall));
			NetworkRequestManager.GetInstance().requestImagesByPath(requestImagePath, OnCompleteRequestSmallImage, 0, false);
		}
	}

	/// <summary>
	/// 小画像ロード完了時
	/// </summary>
	private void OnCompleteRequestSmallImage(int result, Texture2D[] texArray)
	{
		//画像取得に失敗した時
		if (result < 0)
		{
			// Same retry pattern as the data request: 0 moves to FATAL, anything else requests the
			// same image again.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
			                                                                   result,
			                                                                   (_result) =>
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					List<string> requestImagePath = new List<string>(1);
					requestImagePath.Add(Cards.GetImagePath(m_checkEvolveDecompedBuff.imageNameSmall));
					NetworkRequestManager.GetInstance().requestImagesByPath(requestImagePath, OnCompleteRequestSmallImage, 0, false);
				}
			}, 0);
			return;
		}

		// Only one path was requested, so the first texture is used.
		CreateDecompoIcon(texArray[0]);
	}

	/// <summary>
	/// 小画像とデータの整合性を取って、セルにデータを取り込む
	/// </summary>
	private void CreateDecompoIcon(Texture2D smallTex)
	{
		//空を取得する
		var emptyCell = FindEmpty();
		//万が一空がなかったら終了
		if (emptyCell == null)
		{
			// If cells filled up during the round trip, the fetched card is not placed and touch
			// is released.
			BlockTouch(false);
			return;
		}

		//成功したデータを分解リストに入れる
		m_checkEvolveDecompedBuff.smallTex = smallTex;
		// The list gets the card in step with the cell, and DoLeftJustifiy removes it again on
		// removal.
		m_evolveDecompoInfoList.Add(m_checkEvolveDecompedBuff);
		emptyCell.Initialize(m_checkEvolveDecompedBuff);
		m_checkEvolveDecompedBuff = null;

		//装備品を持っているか
		bool isWeapon = !IsExAwakeCard(m_checkEvolveDecompoBuff) && HasExAwakeSlot(m_checkEvolveDecompoBuff);

		// Warns when the original card fails IsExAwakeCard but passes HasExAwakeSlot; placement
		// goes on either way.
		if(isWeapon)
		{
			CreateExAwakeWarningDialog();
		}

		// The original inventory card, not the derived one, is marked as placed and loses favorite
		// toggling.
		m_checkEvolveDecompoBuff.IsSelected = true;
		m_checkEvolveDecompoBuff.IsSettableFavorite = false;	//マテボックスにあると、お気に入り登録できないように
		m_checkEvolveDecompoBuff = null;
		Refresh();
		BlockTouch(false);
	}

	/// <summary>
	/// 戻る
	/// </summary>
	protected override void OnBack()
	{
		//リクエスト通信中はキャンセルしない
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			// Back is ignored while any request is in flight, so callbacks never land on a closed
			// window.
			return;
		}

		m_inventory.ResetCurrentPage();

		if (m_onBack != null)
		{
			m_onBack();
		}
	}

	/// <summary>
	/// マテボックス警告ダイアログが終わったあと
	/// </summary>
	private void OnCardInitWarningDialogCloseComplete(int result, int displayType)
	{
		// 「はい」を押したとき
		if (result == 1)
		{
			// Only a yes answer (1) continues; the display preference is saved only then.
			isDisplayedCardInitWarningDialog = true;

			//ダイアログの表示設定を保存する
			PlayersStatus.GetInstance().SetCardInitWarningDialogDisplayType(displayType);

			// Either opens the allocation dialog or goes straight to the put-in.
			if (CheckAllocationWarningDialog())
			{
				RequestMaterialBoxPutIn();
			}
		}
	}

	/// <summary>
	/// マテボックス設定(振り分け)警告ダイアログが終わったあと
	/// </summary>
	private void OnMaterialBoxAllocationWarningDialogCloseComplete(int result, int displayType)
	{
		// ダイアログによってマテボックスに振り分けるかどうかをステータス変更する
		if (result == 1)
		{
			// Either answer continues: the chosen priority is sent to the server and the display
			// preference is saved in both cases.
			isDisplayedMaterialBoxAllocationWarningDialog = true;

			// 「マテボックスに振り分ける」を押したとき
			m_materialBoxStatus = UserStatusData.MATERIALBOX_STATUS.MATERIALBOXHAVEPRIORITY;
		}
		else
		{
			// 「カードボックスに振り分ける」を押したとき
			m_materialBoxStatus = UserStatusData.MATERIALBOX_STATUS.CARDBOXHAVEPRIORITY;
		}

		PlayersStatus.GetInstance().SetAllocationWarningDialogDisplayType(displayType);
		NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus((int)m_materialBoxStatus, SetAutoAllocationSettingsComplete);
	}

	/// <summary>
	/// 自動振り分け設定リクエスト通信終了
	/// </summary>
	private void SetAutoAllocationSettingsComplete(int status)
	{
		// Status 1 stores the priority locally and resumes the put-in; any other status shows an
		// OK error dialog that resends the same setting.
		if (status == 1)
		{
			PlayersStatus.GetInstance().setMaterialBoxStatus((int)m_materialBoxStatus);
			RequestMaterialBoxPutIn();
		}
		else
		{
			DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
			manager.InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (int result)=>{
				NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus((int)m_materialBoxStatus, SetAutoAllocationSettingsComplete);
			}, 0);
		}
	}

	/// <summary>
	/// マテボックス警告ダイアログを出すか判定する
	/// </summary>
	private bool CheckAllocationWarningDialog()
	{
		// 表示しない設定でなく、まだ表示していなければ
		CheckBoxDialog.CheckBoxDisplayType showType = (CheckBoxDialog.CheckBoxDisplayType) PlayersStatus.GetInstance().GetAllocationWarningDialogDisplayType();
		// Returns false when it opens the dialog, so callers stop and wait for its callback.
		if (showType != CheckBoxDialog.CheckBoxDisplayType.NEVERAGAIN &&
			isDisplayedMaterialBoxAllocationWarningDialog == false)
		{
			// マテボ振り分け設定を確認するための警告ダイアログを出す
			var dlg = Instantiate(Resources.Load("Prefabs/EditCard/MaterialBox/MaterialBoxAllocationWarningDialog")) as GameObject;
			dlg.GetComponent<CheckBoxDialog>().Open(OnMaterialBoxAllocationWarningDialogCloseComplete);

			return false;
		}

		return true;
	}

	/// <summary>
	/// 分解ダイアログが必要か判定する
	/// </summary>
	private bool CheckOpenDecompoDialog()
	{
		// Null or empty cells are skipped; one decomposition cell is enough to require
		// confirmation.
		int length = m_cells.Count;
		for (int i = 0; i < length; ++i)
		{
			MaterialBoxCardCell cell = m_cells[i];
			if (cell == null || cell.IsEmpty)
			{
				continue;
			}

			if (cell.CurrentInfo.isDecompoInfo)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 分解ダイアログを作成する
	/// </summary>
	private void CreateDecompoDialog()
	{
		// Hold counts are summed per formatted name, so two cells for the same name holding 3 and
		// 2 give one line with 5.
		Dictionary<string, int> chechDict = new Dictionary<string, int>();
		//ダイアログの幅は400デフォルト。文字は大きめの22
		const int fixDialogWidth = 400;
		const int dialogFontSize = 22;
		string spaceLineText = string.Empty;

		int length = m_cells.Count;
		for (int iLoop = 0; iLoop < length; ++iLoop)
		{
			MaterialBoxCardCell cell = m_cells[iLoop];
			if (cell == null || cell.IsEmpty)
			{
				continue;
			}

			EditCardInfo info = cell.CurrentInfo;
			if (info.isDecompoInfo)
			{
				string name = Utils.GetCardNameWithRarityFormat(info.rarity, info.name);
				if (chechDict.ContainsKey(name))
				{
					int count = chechDict[name];
					chechDict[name] = count + info.materiaCardHoldCount;
				}
				else
				{
					chechDict.Add(name, info.materiaCardHoldCount);
				}
			}
		}

		//警告文
		StringBuilder buff = new StringBuilder();
		buff.AppendLine(GameString.GetString("MATERIALBOX_CARD_CARD_SPLIT"));
		buff.AppendLine(string.Empty);
		//分解素材ごとの行を追加する
		string formatText = GameString.GetString("MATERIALBOX_CARD_CARD_SPLIT_PARTS");
		foreach (var checkItem in chechDict)
		{
			string addLine = string.Format(formatText, checkItem.Key, checkItem.Value);
			buff.AppendLine(addLine);
			//一番長い行を文字サイズ調整の基準にする
			if (spaceLineText.Length < addLine.Length)
			{
				// The longest line by character count sets the font size, so it fits a width of
				// 400 starting from size 22.
				spaceLineText = addLine;
			}
		}

		//横幅に合わせた文字サイズを求める
		int setFontSize = Utils.AdjustWidthSysFontTextFontSize(spaceLineText, fixDialogWidth, dialogFontSize);

		//文を作ってダイアログを作成する
		Utils.ShowSimpleYesNoDialogBasic(GameString.GetString("MATERIALBOX_CARD_INIT_WARNING_TITLE"), buff.ToString(), OnCloseDecompoDialog);

		//文字サイズと揃えを設定する
		DialogBasic dialogBasic = EL_Singleton<DialogManager>.GetInstance().GetDialog() as DialogBasic;
		// The dialog is fetched after it is shown; if it is not a DialogBasic, the default size
		// and alignment remain.
		if (dialogBasic != null)
		{
			dialogBasic.SetTextSize(setFontSize);
			dialogBasic.SetTextAlignment(SysFont.Alignment.LEFT);
		}
	}

	/// <summary>
	/// 分解ダイアログが終わった後に呼ぶ
	/// </summary>
	private void OnCloseDecompoDialog(int result)
	{
		//「はい」を押した
		if(result == 1)
		{
			// The flag lets the re-entered RequestMaterialBoxPutIn skip this dialog.
			m_isAlreadyConfirmDecompoDialog = true;
			RequestMaterialBoxPutIn();
		}
		//「いいえ」を押した場合、ブロックを解除する
		else
		{
			// Declining ends the chain here, so the touch block set in RequestMaterialBoxPutIn
			// must be lifted.
			BlockTouch(false);
		}
	}

	/// <summary>
	/// カードボックスとマテボックスを切り替えて表示する
	/// </summary>
	public void changeCardBox()
	{
		// The material box view covers the field and disables submit; the card box view enables
		// submit when any cell is filled.
		if (EditCardManager.GetInstance().IsMaterialBox())
		{
			m_materialFieldCover.gameObject.SetActive(true);
			RefreshSubmitBtn(
			EditCardCommonUI.SubmitType.MATERIALBOX,
			false,
			WarehouseScene.Warehouse.DECK,
			null);
		}
		else
		{
			m_materialFieldCover.gameObject.SetActive(false);
			RefreshSubmitBtn(
				EditCardCommonUI.SubmitType.MATERIALBOX,
				m_cells.Any(c => !c.IsEmpty),
				WarehouseScene.Warehouse.DECK,
				null);
		}
	}

	/// <summary>
	/// 配置されているカードのカードIDを取得
	/// </summary>
	public int[] GetNoReleaseCardIds()
	{
		// Returns null, not an empty array, when no cell holds a card.
		if (m_cells.Where(c => !c.IsEmpty).Count() <= 0)
		{
			return null;
		}

		List<int> cardIds = new List<int>();
		foreach (var cell in m_cells)
		{
			if (cell != null && !cell.IsEmpty)
			{
				// Collects cardID, not id; a decomposition cell contributes its derived card's
				// cardID.
				cardIds.Add(cell.CurrentInfo.cardID);
			}
		}

		return cardIds.ToArray();
	}

	//マテボックスに配置済みのカードはお気に入りにできないように
	public bool IsMaterialCard(EditCardInfo cardInfo)
	{
		// Matches a card placed directly or the base of a decomposition cell, and disables
		// favorites on the passed card as a side effect.
		for (int iLoop = 0; iLoop < m_cells.Count; ++iLoop)
		{
			MaterialBoxCardCell materialBoxCardCell = m_cells[iLoop];
			if (materialBoxCardCell.CurrentInfo != null)
			{
				if (materialBoxCardCell.CurrentInfo.id == cardInfo.id)
				{
					cardInfo.IsSettableFavorite = false;
					return true;
				}
				//分解素材の場合は、自分が分解対象のIDと一致する時
				if (materialBoxCardCell.CurrentInfo.isDecompoInfo &&
					materialBoxCardCell.CurrentInfo.decompoBaseUserCardID == cardInfo.id)
				{
					cardInfo.IsSettableFavorite = false;
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 警告ダイアログ
	/// </summary>
	private void CreateExAwakeWarningDialog()
	{
		// Joins the two warning texts into one OK dialog with no close callback.
		string warningExAwakeText = GameString.GetString("CARD_MIX_DIALOG_MULTI_WARNING_INHERIT_EX_AWAKE");
		StringBuilder multiWarning = new StringBuilder(warningExAwakeText);
		multiWarning.Append(GameString.GetString("CARD_MIX_DIALOG_MULTI_WARNING"));

		Utils.ShowSimpleOkDialog(GameString.GetString("MATERIALBOX_CARD_INIT_WARNING_TITLE"), multiWarning.ToString(), null);
	}
}
