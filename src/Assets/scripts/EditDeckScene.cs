/*
 * Runs the deck-editing screen. Enter clears the card cache, chooses which deck to open, starts a
 * chain of asynchronous card and image requests, and creates the deck window. Update waits until
 * both the chain and the window are ready, then initializes the window and fades in. Exit saves
 * the selected deck when needed, refreshes card data, destroys the window and calls the exit
 * callback once. RequestUpdateDeck keeps the deck number and card ids in temporary fields so a
 * failed send can be retried. Most other public methods forward to the window and need it to
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EditDeckScene : EL_Singleton<EditDeckScene>
{
	/// <summary>
	/// WAIT holds until loading and window creation are both done; MAIN means the window has been
	/// initialized and Update does nothing more.
	/// </summary>
	enum State
	{
		WAIT,
		MAIN,
	}

	System.Action m_onExit;
	EditDeckWindow m_window;

	/// <summary>
	/// Set only by the last callback of the load chain in Enter; Update needs it and m_isEntered
	/// both true before leaving WAIT.
	/// </summary>
	bool m_isLoaded = false;
	bool m_isEntered = false;
	int m_openDeckNo;

	State m_state = State.WAIT;
	/// <summary>通信用のテンポラリデータ</summary> @note 複数の通信で使いまわすような使い方はしない
	int m_deckNoTemp;

	/// <summary>通信用のテンポラリデータ</summary> @note 複数の通信で使いまわすような使い方はしない
	long[] m_deckIdArrayTemp;
	/// <summary>送信完了時のデリゲート</summary>
	System.Action m_onCompleteRequestUpdateDeck;

	EditCardManager Manager { get { return EL_Singleton<EditCardManager>.GetInstance(); } }

	#region MonobehavrMethod
	void Update()
	{
		switch (m_state) {
		case State.WAIT:
			// The load callbacks can finish before or after Enter creates the window, so both
			// flags are checked; setting MAIN at the end makes this block run once per Enter.
			if (m_isLoaded && m_isEntered) {
				if (m_window != null) m_window.Initialize(this, this.Exit, m_openDeckNo);
				EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
				Manager.DestoryCategoryWindow();
				EL_Singleton<FaderManager>.GetInstance().FadeIn_MasterWithSec(0.25f);
				m_state = State.MAIN;
			}
			break;
		case State.MAIN:
			break;
		}
	}
	#endregion
	protected override void Initialize()
	{
	}

	public void Refresh()
	{
		m_window.Refresh(new CardRefreshContext(CardRefreshContext.ContextScene.CLOSE_INVENTORY_CARD_DETAIL));
	}

	public void Enter(System.Action onExit = null)
	{
		m_onExit = onExit;
		m_state = State.WAIT;

		EL_Singleton<EditCardManager>.GetInstance().ForceCardCacheClear();

		// A deck jump opens the currently selected deck; otherwise the main deck is opened.
		if (!EL_Singleton<GameManager>.GetInstance().IsDeckJump) {
			m_openDeckNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
		} else {
			m_openDeckNo = EL_Singleton<GameManager>.GetInstance().getNowSelectedDeckNo();
		}

		// Reset so Update cannot pass WAIT on a flag left over from a previous visit.
		m_isLoaded = false;

		Manager.RequestCardInfo(
			() =>
			{
				EL_Singleton<EditCardManager>.GetInstance().RequestDeckImageMiddleLight(m_openDeckNo,
					() =>
					{
						// Small images are requested with an empty callback, so the load chain
						// does not wait for them.
						EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() => { });

						var playersStatus = PlayersStatus.GetInstance();
						// Material box card info is fetched only when the status is positive;
						// otherwise loading is marked finished immediately.
						if (playersStatus.getMaterialBoxStatus() > 0)
						{
							EL_Singleton<EditCardManager>.GetInstance().RequestMaterialBoxCardInfoFromCardInventory(false, () =>
							{
								m_isLoaded = true;
							});
						}
						else
						{
							m_isLoaded = true;
						}
					}
				);
			}, true
		);

		// The window is created right after the requests are issued, so m_isEntered is true when
		// Enter returns, even while the load chain is still pending.
		m_window = (Instantiate(Resources.Load("Prefabs/EditCard/Deck/EditDeckWindow")) as GameObject).GetComponent<EditDeckWindow>();
		m_window.transform.parent = Manager.transform;
		m_window.transform.localPosition = new Vector3(0, 0, -100);
		m_isEntered = true;
	}

	public void Exit()
	{
		// Clearing the flags keeps Update from initializing again after the next Enter resets the
		// state to WAIT.
		m_isLoaded = false;
		m_isEntered = false;

		if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
			EL_Singleton<GameManager>.GetInstance().setNowSelectedDeckNo(m_window.getNowSelectedDeckNo());
		}

		EditCardManager editMgr = EL_Singleton<EditCardManager>.GetInstance();
		editMgr.RefreshCardListData();
		editMgr.ForceCardCacheClear();

		Destroy(m_window.gameObject);

		editMgr.ReleaseMiddleCardTextureAll();

		// After this, the null-checking queries such as IsSettableAsNew and IsUseExAwakeSupporter
		// return their fallback values, while the forwarding methods must not be called.
		m_window = null;

		// The callback is cleared after the call, so a repeated Exit does not run it twice.
		if (m_onExit != null)
		{
			m_onExit();
			m_onExit = null;
		}
	}

	/// <summary>
	/// ユーザーデッキとして新規追加が可能かを判定する
	/// </summary>
	/// <param name="cost">インベントリから選択された対象Cardのコスト</param>
	/// <returns>true:新規追加OK false:追加NG</returns>
	public bool IsSettableAsNew(int cost)
	{
		// With no window open, every cost is accepted.
		if (m_window == null) {
			return true;
		}

		return m_window.IsSettableAsNew(cost);
	}

	public void RequestUpdateDeck(int deckNo, EditCardInfo[] infos, System.Action onComplete)
	{
		m_onCompleteRequestUpdateDeck = onComplete;
		m_deckNoTemp = deckNo;
		// Only ids are sent; for example, infos with ids 10, 20 and 30 give the array [10, 20,
		// 30].
		m_deckIdArrayTemp = infos.Select(i => i.id).ToArray();

		NetworkRequestUpdateDeck();
	}

	/// <summary>
	/// 通信点、tempデータを用い送信する
	/// </summary>
	void NetworkRequestUpdateDeck()
	{
		// Deck numbers are zero-based here but sent one-based, so deck 0 is sent as 1.
		NetworkRequestManager.GetInstance().requestUserDeckChange(
			m_deckIdArrayTemp,
			m_deckNoTemp + 1,
			OnFinishUpdateDeck,
			OnFinishUpdateDeckError
		);
	}

	void OnFinishUpdateDeck(int result, long[][] decks, int mainDeckNo)
	{
		// A negative result opens the error dialog; a retry resends the same temporary data.
		if (result < 0) {
			ShowFatalDialog(result, NetworkRequestUpdateDeck);
			return;
		}

		EditCardManager editMgr = EL_Singleton<EditCardManager>.GetInstance();

		// With the material inventory active, the exchange is made before the ids are looked up
		// and the same call afterwards restores it.
		var isMaterialBox = (editMgr.NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL);
		//素材インベントリの場合はデッキ設定前にバックアップと差し替えを行う
		if (isMaterialBox)
		{
			editMgr.ExchangeCardAndMaterialBoxCard();
		}

		var cardIdList = new List<int>(); //装備を含めたカードID格納用
		var userDecks = new List<UserDeckData[]>();
		foreach (var deck in decks) {
			var userDeck = new List<UserDeckData>();
			foreach (var cardId in deck) {
				// Each returned id is resolved to its card info so the deck can be stored as
				// UserDeckData.
				var info = editMgr.SearchCardInfoByID(cardId, 0);
				userDeck.Add(info.AsDeckData);
				cardIdList.Add(info.cardID);
			}
			userDecks.Add(userDeck.ToArray());
		}

		if (isMaterialBox)
		{
			//元に戻す
			editMgr.ExchangeCardAndMaterialBoxCard();
		}

		EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(userDecks.ToArray());
		// The server's one-based main deck number is converted back to zero-based; 1 becomes 0.
		EL_Singleton<GameManager>.GetInstance().SetMainDeckNo(mainDeckNo - 1);

		//-- デッキのならびが変わるので、これまでロードしていた画像を開放
		editMgr.ReleaseMiddleCardTexture();

		// コールバック内ではアップロードの完了が検知しにくいので、アップロード完了時にコールバックを行うようにした
		EL_Singleton<GameManager>.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(() => {
			// Order matters: the deck order is refreshed and textures are released only after the
			// leader card small textures are loaded, and the completion callback runs last.
			editMgr.RefreshDeckOrder();
			editMgr.ReleaseMiddleCardTexture();
			EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
			var atlasMgr = EL_Singleton<AtlasBundleManager>.GetInstance();
			if (atlasMgr != null) {
				atlasMgr.DestroyAtlasTextureHavingNoReferenceCount();
			}
			Resources.UnloadUnusedAssets();

			m_onCompleteRequestUpdateDeck();
		});
	}

	void OnFinishUpdateDeckError(int result)
	{
		ShowFatalDialog(result, NetworkRequestUpdateDeck);
	}

	void ShowFatalDialog(int result, System.Action onCancel)
	{
		// A dialog result of 0 moves the game to the FATAL scene; any other value runs onCancel,
		// which here resends the deck update.
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkDialogType.MAINTENANCE, result, (_result) => {
			if (_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				onCancel();
			}
		} );
	}

	/// <summary>
	/// 現在のデッキコンテナを更新する
	/// </summary>
	/// <param name="info">Info.</param>
	public void UpdateDeckContainer(EditCardInfo info)
	{
		// This method and the other forwarding methods below use m_window without a null check, so
		// they belong between Enter and Exit.
		m_window.UpdateCurrentDeckcontainer(info);
	}

	/// <summary>
	/// ExAwake強化設定画面から装備変更解除画面を出した時の、対象GemCardの（１）解除してたカードカバー消去（２）付け外し用カバー表示を戻す
	/// </summary>
	/// <param name="info">Info.</param>
	public void ReFocusByDetachExAwake(EditCardInfo info)
	{
		m_window.ReFocusByDetachExAwake(info);
	}

	/// <summary>
	/// 現在の編成デッキのデータ配列を返す
	/// </summary>
	/// <returns>Card info.</returns>
	public EditCardInfo[] GetCurrentDeckContainerCards()
	{
		return m_window.GetCurrentDeckContainerCards();
	}

	/// <summary>
	/// ExAwakeサポーター設定中かを返す
	/// </summary>
	public bool IsUseExAwakeSupporter()
	{
		// Returns false when no window exists, before Enter or after Exit.
		return (m_window != null && m_window.IsUseExAwakeSupporter);
	}

	/// <summary>
	/// ExAwake装備設定中かを返す
	/// </summary>
	public bool IsExAwakeEquipMode()
	{
		return (m_window != null && m_window.IsExAwakeEquipMode);
	}

	public int[] GetNoReleaseCardIds()
	{
		return m_window.GetNoReleaseCardIds();
	}

	/// <summary>
	/// 直接飛んだマブラヴ装備ExAwake変更ダイアログを出す
	/// </summary>
	/// <param name="info">次のカードマスタ情報</param>
	/// <param name="onChangeOrCloseAction">ダイアログで発生するアクション</param>
	public void ShowDirectExAwakeDescriptionDialog(EditCardInfo info, System.Action onChangeOrCloseAction)
	{
		m_window.ShowDirectExAwakeDescriptionDialog(info, onChangeOrCloseAction);
	}

	/// <summary>
	/// 直接飛んだマブラヴ装備ExAwake変更ダイアログを閉じる
	/// </summary>
	public void CloseDirectExAwakeDescriptionDialog()
	{
		m_window.CloseDirectExAwakeDescriptionDialog();
	}

	/// <summary>
	/// 直接飛んだマブラヴ装備ExAwake変更画面がら装備変更解除画面を出した時の、対象GemCardの（１）カードカバー表示　（２）付け外し用カバー消去
	/// </summary>
	/// <param name="info">Info.</param>
	public void SetNonEquipExAwakeCardCover(EditCardInfo info)
	{
		m_window.SetNonEquipExAwakeCardCover(info);
	}

	/// <summary>
	/// SetNonEquipExAwakeCardCoverを戻す
	/// </summary>
	/// <param name="info"></param>
	public void SetNonEquipExAwakeCardCoverOff(EditCardInfo info)
	{
		m_window.SetNonEquipExAwakeCardCoverOff(info);
	}

	/// <summary>
	/// 素材BOXの配置データ取得
	/// </summary>
	/// <returns></returns>
	public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
	{
		return m_window.GetSelectdMaterialBoxCardsInfo();
	}

	/// <summary>
	/// おすすめデッキボタンの表示・非表示
	/// </summary>
	public void SetActiveRecommendDeckButton(bool isActive)
	{
		m_window.SetActiveRecommendDeckButton(isActive);
	}


	/// <summary>
	/// True only while the scene singleton exists, equip mode is on and no supporter is in use.
	/// </summary>
	public static bool IsExAwakeEquipScene()
	{
		return EL_Singleton<EditDeckScene>.IsValid() &&
			EL_Singleton<EditDeckScene>.GetInstance().IsExAwakeEquipMode() &&
			!EL_Singleton<EditDeckScene>.GetInstance().IsUseExAwakeSupporter();
	}

	/// <summary>
	/// This differs from IsExAwakeEquipScene only in the supporter check, so both can never be true
	/// at once.
	/// </summary>
	public static bool IsExAwakeSupporterScene()
	{
		return EL_Singleton<EditDeckScene>.IsValid() &&
			EL_Singleton<EditDeckScene>.GetInstance().IsExAwakeEquipMode() &&
			EL_Singleton<EditDeckScene>.GetInstance().IsUseExAwakeSupporter();
	}
}
