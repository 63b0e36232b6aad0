/*
 * Shows the cards of one favorite clear deck in a deck holder, with its dungeon and quest titles.
 * The deck shown first comes from a saved ID, and the first list entry is used when no ID is
 * saved. Tapping a card opens its status view, going through an evolution map dialog first when
 * the card's evoHaveType is 2. While either view is open, the clear-deck dialog's scroll camera is
 * hidden. "Show all" loads any missing small textures for every favorite deck, then opens a
 * clear-deck dialog whose button switches to, saves and redraws the chosen deck.
 */
using UnityEngine;
using System;
using System.Collections;

public class EditDeckFavoriteWindow : MonoBehaviour
{
	[SerializeField] private EX2D_Button m_showAllButton;
	[SerializeField] private EX2D_Button m_closeButton;
	[SerializeField] private EX2D_Button m_autoSetButton;
	[SerializeField] private SysFontText m_dungeonName;
	[SerializeField] private SysFontText m_questName;
	[SerializeField] private DeckHolder m_deckHolder;

	/// <summary>
	/// ID of the favorite clear deck being displayed; SetupCurrentWindow treats zero or below as
	/// nothing saved.
	/// </summary>
	private long m_currentShowId;
	private FavoriteClearDeckData m_favoriteClearDeckData;

	private Action m_onClose;
	private ClearDeckDialog m_clearDeckDialog;

	private readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG = new Vector3(0.0f, 0.0f, -500.0f);
	private readonly Vector3 CLEARDECK_DIALOG_POSIRION = new Vector3(0.0f, -323.0f, -262.0f);

	public delegate void OnPressAutoSetDelegate(int[] cardIdArray);

	private OnPressAutoSetDelegate m_onPressAutoSetDeleagte;

	private UserDeckData m_currentShowUserDeckData;
	/// <summary>
	/// True while a status view opened from the evolution map dialog is up, so closing it leaves
	/// the scroll camera hidden; cleared on close whenever a clear-deck dialog exists.
	/// </summary>
	private bool m_isOpenedEvolMapDialog = false;

	/// <summary>
	/// onInitComp runs after the cards are set up, or at once when no deck is found.
	/// </summary>
	public void Initialize(FavoriteClearDeckData data, Action onInitComp, OnPressAutoSetDelegate _onPressAutoSet, Action onClose)
	{
		this.m_favoriteClearDeckData = data;
		this.m_onClose = onClose;
		this.m_onPressAutoSetDeleagte = _onPressAutoSet;

		this.m_currentShowId = PlayersStatus.GetInstance().GetSavedClearDeckFavoriteSelectID();
		SetupCurrentWindow(onInitComp);
	}

	private void SetupCurrentWindow(Action OnComp)
	{
		// When the saved ID is zero or below and the list has entries, the first entry is shown
		// and its ID adopted; e.g. saved 0 with entries [7, 9] shows 7 and m_currentShowId becomes
		// 7.
		FavoriteClearDeckUserData firstShowData = GetClearDeckUserData(m_currentShowId);
		if (m_currentShowId <= 0 && m_favoriteClearDeckData != null && m_favoriteClearDeckData.clearDeckUserDataList != null && m_favoriteClearDeckData.clearDeckUserDataList.Count > 0)
		{
			firstShowData = m_favoriteClearDeckData.clearDeckUserDataList[0];
			this.m_currentShowId = firstShowData.id;
		}

		if (firstShowData == null)
		{
			if (OnComp != null) OnComp();
			return;
		}

		// Only entries still lacking a small texture are requested; the result code is ignored and
		// the cards are set up either way.
		ArrayList requestData = new ArrayList();
		for (int i = 0; i < firstShowData.deckCardDataList.Count; i++)
		{
			UserDeckData tmpUserDeckData = firstShowData.deckCardDataList[i];

			if (tmpUserDeckData.smallTexture == null)
			{
				requestData.Add(tmpUserDeckData);
			}
		}

		if (requestData.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestData,
			(int _result_s) =>
			{
				this.m_deckHolder.SetupCards(firstShowData.deckCardDataList, OnPressCardDelegate, null);
				if (firstShowData.questInfo != null)
				{
					this.m_dungeonName.Text = firstShowData.questInfo.title1;
					this.m_questName.Text = firstShowData.questInfo.title2;
				}
				if (OnComp != null) OnComp();
			}
			);
		}
		else
		{
			this.m_deckHolder.SetupCards(firstShowData.deckCardDataList, OnPressCardDelegate, null);
			if (firstShowData.questInfo != null)
			{
				this.m_dungeonName.Text = firstShowData.questInfo.title1;
				this.m_questName.Text = firstShowData.questInfo.title2;
			}
			if (OnComp != null) OnComp();
		}
	}

	private void OnPressCardDelegate(UserDeckData data)
	{
		this.m_currentShowUserDeckData = data;

		// The scroll camera stays hidden while a card detail or evolution map is open, and the
		// close callbacks turn it back on.
		if (this.m_clearDeckDialog != null)
		{
			this.m_clearDeckDialog.scrollCamera.SetActive(false);
		}

		// Cards with evoHaveType 2 fetch their evolution map data first; every other card goes
		// straight to the status view.
		if (data.evoHaveType == 2)
		{
			var networkRequest = NetworkRequestManager.GetInstance();
			networkRequest.requestEvolMapData(data.cardId,
				OnRecieveEvolMapData
			);
		}
		else
		{
			this.RequestOpenCardStatus(false, data);
		}
	}

	/// <summary>
	/// Wraps the deck entry in a UserCardData and EditCardInfo for the status view.
	/// EvoHaveMapDialog also receives it as a callback, which is how isOpenedEvolMapDialog can
	/// arrive as true.
	/// </summary>
	private void RequestOpenCardStatus(bool isOpenedEvolMapDialog, UserDeckData data, System.Action onClose = null)
	{
		this.m_isOpenedEvolMapDialog = isOpenedEvolMapDialog;

		UserCardData userCardData = new UserCardData();
		userCardData.setDataWithUserDeckData(data);

		EditCardInfo info = new EditCardInfo(userCardData);

		EditCardManager editMgr = EL_Singleton<EditCardManager>.GetInstance();
		editMgr.RequestStatusViewImageAndShowByClearDeck(info, () =>
		{

			// The status window object is destroyed by this close handler.
			UnityEngine.Object.Destroy(editMgr.CardStatusWindow);

			if (this.m_clearDeckDialog != null)
			{
				if (!this.m_isOpenedEvolMapDialog)
				{
					this.m_clearDeckDialog.scrollCamera.SetActive(true);
				}
				this.m_isOpenedEvolMapDialog = false;
			}

			if (onClose != null)
			{
				onClose();
			}
		});
	}

	private void OnRecieveEvolMapData(int result, EvolMapData data)
	{
		// On a negative result or missing data, a Yes/No network error dialog appears; any answer
		// except CANCEL retries the whole card press with the stored entry.
		if (result < 0 || data == null)
		{
			DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
			dialogManager.InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) =>
			{
				if (_result == (int)DialogManager.DialogButtonIndex.CANCEL)
				{
					return;
				}

				this.OnPressCardDelegate(this.m_currentShowUserDeckData);
			});
		}
		else
		{
			this.RequestEvolMapCardIconTexture(data, OnCompleteEvolMapSmallImage);
		}
	}

	/// <summary>
	/// Requests the small image of haveCardData when present, then calls onComp; nulling the
	/// captured onComp keeps this closure from calling it a second time.
	/// </summary>
	private void RequestEvolMapCardIconTexture(EvolMapData data, System.Action<EvolMapData> onComp)
	{
		ArrayList requestData = new ArrayList();
		if (data.haveCardData != null)
		{
			requestData.Add(data.haveCardData);
		}

		if (requestData.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestData,
			(int _result_s) =>
			{
				if (onComp != null)
				{
					onComp(data);
					onComp = null;
				}
			}
			);
		}
		else
		{
			if (onComp != null)
			{
				onComp(data);
				onComp = null;
			}
		}
	}

	private void OnCompleteEvolMapSmallImage(EvolMapData data)
	{
		// Parented to the GUI controller root rather than to this window, at the fixed
		// detail-dialog position.
		GameObject evoHaveMapDialog = Instantiate(Resources.Load("Prefabs/ClearDeck/EvoHaveMapDialog")) as GameObject;
		Transform tf = evoHaveMapDialog.transform;

		tf.parent = EL_Singleton<EX2D_GUIController>.I.transform;
		tf.localPosition = DEFAULT_POSITION_DETAIL_DIALOG;

		EvoHaveMapDialog dialog = evoHaveMapDialog.GetComponent<EvoHaveMapDialog>();
		dialog.Initialize(data, this.m_currentShowUserDeckData, this.RequestOpenCardStatus);

		// When the map dialog closes, the clear-deck dialog's scroll camera is turned back on.
		dialog.Open(() =>
		{
			if (this.m_clearDeckDialog != null)
			{
				this.m_clearDeckDialog.scrollCamera.SetActive(true);
			}
		}
		);
	}

	/// <summary>
	/// Acts only while a clear-deck dialog exists: it closes that dialog, saves the new ID so the
	/// next Initialize restores it, and redraws without a completion callback.
	/// </summary>
	private void OnPressButtonDelegate(long id)
	{
		if (this.m_clearDeckDialog != null)
		{
			this.m_clearDeckDialog.Close();
			this.m_currentShowId = id;
			PlayersStatus.GetInstance().SaveClearDeckFavoriteSelectID(m_currentShowId);
			SetupCurrentWindow(null);
		}
	}

	/// <summary>
	/// Gathers missing textures across every entry of every favorite deck, so the clear-deck dialog
	/// can show all thumbnails together.
	/// </summary>
	private void GetAllSmallTexture(Action onComp)
	{
		ArrayList requestData = new ArrayList();
		if (this.m_favoriteClearDeckData != null && this.m_favoriteClearDeckData.clearDeckUserDataList != null)
		{
			// 各クリアデッキデータ
			foreach (var clearDeckUserData in this.m_favoriteClearDeckData.clearDeckUserDataList)
			{
				// 各クリアデッキに含まれるユーザーデッキ
				foreach (var userDeckData in clearDeckUserData.deckCardDataList)
				{
					if (userDeckData.smallTexture == null)
					{
						requestData.Add(userDeckData);
					}
				}
			}
		}

		if (requestData.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestData,
			(int _result_s) =>
			{
				if (onComp != null) onComp();
			}
			);
		}
		else
		{
			if (onComp != null) onComp();
			return;
		}
	}

	/// <summary>
	/// Linear search by ID that skips null entries; when nothing matches and validateData passes,
	/// the first list entry is returned instead.
	/// </summary>
	private FavoriteClearDeckUserData GetClearDeckUserData(long id)
	{
		if (this.m_favoriteClearDeckData == null || this.m_favoriteClearDeckData.clearDeckUserDataList == null)
		{
			return null;
		}

		FavoriteClearDeckUserData retData = null;
		int num = m_favoriteClearDeckData.clearDeckUserDataList.Count;
		for (int i = 0; i < num; ++i)
		{
			FavoriteClearDeckUserData tmpData = m_favoriteClearDeckData.clearDeckUserDataList[i];
			if (tmpData == null)
			{
				continue;
			}
			if (tmpData.id == id)
			{
				retData = tmpData;
				break;
			}
		}
		// 失敗した場合、リストの0番目のクリアデッキのデータを返す
		if (retData == null && m_favoriteClearDeckData.validateData())
		{
			return m_favoriteClearDeckData.clearDeckUserDataList[0];
		}
		return retData;
	}

	/// <summary>
	/// The prefab is loaded once and kept under this window; InitializeOnDeckEdit runs on every
	/// call, so a reopened dialog reflects the current selection.
	/// </summary>
	private void CreateClearDeckDialog()
	{
		if (this.m_clearDeckDialog == null)
		{
			UnityEngine.Object clearDeckDialogObject = Resources.Load("Prefabs/ClearDeck/ClearDeckDialog");
			GameObject clearDeckDialog = Instantiate(clearDeckDialogObject) as GameObject;
			clearDeckDialog.transform.parent = this.gameObject.transform;
			clearDeckDialog.transform.localPosition = CLEARDECK_DIALOG_POSIRION;
			this.m_clearDeckDialog = clearDeckDialog.GetComponent<ClearDeckDialog>();
		}
		this.m_clearDeckDialog.InitializeOnDeckEdit(m_currentShowId, m_favoriteClearDeckData, OnPressCardDelegate, this.OnPressButtonDelegate);
	}

	private void OnDestroy()
	{
		// Card textures held by the favorite data are released when this window is destroyed.
		if (this.m_favoriteClearDeckData != null)
		{
			this.m_favoriteClearDeckData.ReleaseCardTexture();
		}
	}
	private void OnPressShowAll(EX2D_Button button)
	{
		GetAllSmallTexture(CreateClearDeckDialog);
	}
	private void OnPressAutoSet(EX2D_Button button)
	{
		// The array has the deck's length, and null entries leave 0 at their index; e.g. cards
		// [101, null, 205] give [101, 0, 205].
		FavoriteClearDeckUserData tmpCurData = GetClearDeckUserData(this.m_currentShowId);

		int max = tmpCurData.deckCardDataList.Count;
		int[] cardIdArray = new int[max];
		for (int i = 0; i < max; i++)
		{
			var data = tmpCurData.deckCardDataList[i];
			if (data != null)
			{
				cardIdArray[i] = data.cardId;
			}
		}

		if (this.m_onPressAutoSetDeleagte != null)
		{
			this.m_onPressAutoSetDeleagte(cardIdArray);
		}
	}
	/// <summary>
	/// Only forwards to the caller's close callback; this window is not destroyed here.
	/// </summary>
	private void OnPressClose(EX2D_Button button)
	{
		if (this.m_onClose != null)
		{
			this.m_onClose();
		}
	}
}
