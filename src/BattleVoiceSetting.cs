/*
 * Lets the player pick which card of the current deck speaks in battle, shown as an icon over one
 * of five slots. Init records the DeckSelector and calls RefreshVoiceInfo, which rebuilds the
 * per-card voice flags, repairs the stored speak index and places the icon. Clicking the button
 * creates one CardSelectorDialog on first use and passes those flags to it as its enable array.
 * The dialog reports back through two callbacks: pressing a voiceless card shows a warning, and
 * confirming stores the chosen card's deck index in PlayersStatus and refreshes the view.
 */
using UnityEngine;
using System.Collections.Generic;


public class BattleVoiceSetting : MonoBehaviour {
	public delegate void OnCloseDialogDelegate(UserDeckData card);
	public delegate void OnPressedCardIconDelegate(UserDeckData card);

	private const string PATH_PREFAB_DIALOG = "Prefabs/System/Dialog";
	private const string PATH_PREFAB_CARD_SELECTOR = "Prefabs/Stage/CardSelectorDialog";
	private const string KEY_CARD_SELECTOR_TITLE = "BATTLE_VOICE_SETTING_DIALOG_TITLE";
	private const string KEY_WARNING_TITLE = "BATTLE_VOICE_SETTING_DIALOG_WARNING_TITLE";
	private const string KEY_WARNING_DESCRIPTION = "BATTLE_VOICE_SETTING_DIALOG_WARNING_DESCRIPTION";

	[SerializeField]
	private GameObject m_voiceSettingButtonObj = null;
	[SerializeField]
	private GameObject m_voiceIcon = null;

	/// <summary>
	/// Indexed by the speak card index kept in PlayersStatus, so it covers deck slots 0 to 4.
	/// </summary>
	private readonly float[] VOICE_ICON_X_POS_ARRAY = new float[]{ -143.3f, -58.3f, 26.7f, 111.7f, 196.7f }; // デッキ情報の選択済みアイコンは85づつ右にずれる。中央が26.7。
	private readonly Vector3 CARD_SELECTOR_LOCAL_POS = new Vector3(0f, 100f, -50f);
	private readonly Vector3 CARD_SELECTOR_LOCAL_POS_PVN = new Vector3(0f, 100f, -390f);
	private readonly Vector3 CARD_SELECTOR_LOCAL_POS_TOWERDUNGEON = new Vector3(0f, 400f, -50f);

	
	private readonly Vector3 VOICE_BUTTON_LOCAL_POS_IN_COOP2P = new Vector3(182, 50, -2);
	private readonly Vector3 VOICE_BUTTON_LOCAL_SCALE_IN_COOP2P = new Vector3(0.8f, 0.8f, 1.0f);
	private readonly Vector3 CARD_SELECTOR_LOCAL_POS_IN_COOP2P_1P = new Vector3(0f, 94, -55f);
	private readonly Vector3 CARD_SELECTOR_LOCAL_POS_IN_COOP2P_2P = new Vector3(0f, 215.5f, -55f);

	private DeckSelector m_deckSelector = null;
	private CardSelectorDialog m_cardSelector = null;
	/// <summary>
	/// Holds one flag per card of the current deck, true when that card's voice is non-null. It is
	/// rebuilt on every RefreshVoiceInfo and handed to the dialog, so Init must run before the
	/// first click.
	/// </summary>
	private bool[] m_hasVoice = null;
	private EX2D_Button m_voiceSettingButton;

	/// <summary>
	/// Hides any dialog left from an earlier use and collapses its window to zero height, so the
	/// next Open animates up from nothing.
	/// </summary>
	public void Init(DeckSelector ds) {
		m_deckSelector = ds;
		if (m_cardSelector != null) {
			m_cardSelector.gameObject.SetActive(false);
			m_cardSelector.ResetDialogYScaleZero();
		}

		RefreshVoiceInfo();
	}

	private void OnClickBattleVoice(EX2D_Button btn) {
		// Input is ignored while the deck selector moves, while a card status view is open or
		// while a network request is in flight.
		if (m_deckSelector == null) { return; }
		if (m_deckSelector.isMoving) { return; }
		if (m_deckSelector.IsOpenCardStatusView || NetworkRequestManager.GetInstance().isConnecting()) { return; }

		int deckNo = m_deckSelector.currentDeckNo;
		UserDeckData[] deckData = GameManager.GetInstance().GetUserDeck(deckNo);
		int currentSelectedIndex = PlayersStatus.GetInstance().GetSpeakCardIndex(deckNo);

		// インスタンス作成
		if (m_cardSelector == null) {
			// The dialog is built once and reused; later clicks only run Init and Open on it
			// again.
			GameObject cardSelector = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_CARD_SELECTOR));
			Utils.InitTransform(cardSelector.transform);
			cardSelector.transform.parent = transform;

			//位置調整
			if (GameManager.GetInstance().IsCoop2P()) {
				// In two-player co-op the host gets the 1P position and the other player gets the
				// 2P one. Otherwise the checks run in order: guild main without PvnOlyEv data,
				// then tower dungeon, then the default offset.
				if (Coop2PManager.GetInstance().IsHost()) {
					cardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS_IN_COOP2P_1P;
				} else {
					cardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS_IN_COOP2P_2P;
				}
			} else if (GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.GUILD_MAIN && GameManager.GetInstance().GetPvnOlyEvData() == null) {
				cardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS_PVN;
			} else if (GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.TOWER_DUNGEON) {
				cardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS_TOWERDUNGEON;
			}
			else {
				cardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS;
			}
			m_cardSelector = cardSelector.GetComponent<CardSelectorDialog>();
			// If the prefab lacks the component, the new object is destroyed and the click does
			// nothing; m_cardSelector stays null, so the next click tries again.
			if (m_cardSelector == null) {
				Destroy(cardSelector);
				return;
			}
		}

		// 初期化
		m_cardSelector.Init(
			GameString.GetString(KEY_CARD_SELECTOR_TITLE),
			 deckData,
			 currentSelectedIndex,
			 m_hasVoice,
			 OnPressedCardIconInDialog,
			 OnCloseBattleVoiceSettingDialog);

		// Passing m_hasVoice as the enable array grays out voiceless cards and keeps them from
		// becoming the selection. The dialog still reports presses on them to
		// OnPressedCardIconInDialog.
		m_cardSelector.gameObject.SetActive(true);
		m_cardSelector.Open();

	}

	public void RefreshVoiceInfo() {
		// Both objects are reactivated first, so the checks below decide afresh what to hide for
		// the current deck.
		m_voiceSettingButtonObj.SetActive(true);
		m_voiceIcon.SetActive(true);

		// ボイスを持っているかのフラグ配列を作る
		UserDeckData[] deckData = GameManager.GetInstance().GetUserDeck(m_deckSelector.currentDeckNo);
		List<bool> voiceFlagList = new List<bool>();
		for (int i = 0, max = deckData.Length; i < max; i++) {
			voiceFlagList.Add(deckData[i].voice != null ? true : false);
		}
		m_hasVoice = voiceFlagList.ToArray();

		PlayersStatus ps = PlayersStatus.GetInstance();
		int index = ps.GetSpeakCardIndex(m_deckSelector.currentDeckNo);
		// The stored index falls back to slot 0 when it is past the end of the deck or points at a
		// voiceless card; for example, a saved index 3 on a three-card deck becomes 0.
		if (deckData.Length <= index || deckData[index].voice == null) {
			// 選択中のカードがボイスを持たない場合は先頭のカードに戻す
			ps.SetSpeakCardIndex(0, m_deckSelector.currentDeckNo);

			// ボイスがない場合はアイコンを隠す。
			if (deckData[0].voice == null) {
				// When slot 0 also has no voice the icon is hidden, though it is still positioned
				// below.
				m_voiceIcon.SetActive(false);
			}
		}

		// 選択ボイスアイコンの位置を合わせる
		index = ps.GetSpeakCardIndex(m_deckSelector.currentDeckNo);
		// Reads the index again because the block above may have just reset it to 0.
		Vector3 iconPos = m_voiceIcon.transform.localPosition;
		iconPos.x = VOICE_ICON_X_POS_ARRAY[index];
		m_voiceIcon.transform.localPosition = iconPos;

		//協力Co-opの場合は位置を調整する
		if (GameManager.GetInstance().IsCoop2P() && m_voiceSettingButtonObj != null) {
			m_voiceSettingButtonObj.transform.localPosition = VOICE_BUTTON_LOCAL_POS_IN_COOP2P;
			m_voiceSettingButtonObj.transform.localScale	= VOICE_BUTTON_LOCAL_SCALE_IN_COOP2P;
		}

		// ボイスを持っているカードがない場合は、変更ボタンは無効にしておく。
		bool isHasNoVoice = true;
		// Uses the same voice != null test as the flag loop; a single voiced card is enough to
		// keep the button visible.
		for (int i = 0, max = deckData.Length; i < max; i++) {
			if (deckData[i].voice != null) {
				isHasNoVoice = false;
				break;
			}
		}
		if (isHasNoVoice) {
			m_voiceSettingButtonObj.SetActive(false);
		}
	}

	public void SetIconActive(bool enable){
		m_voiceIcon.SetActive(enable);
	}


	/// <summary>
	/// Called from the dialog's OK button. A null card gives index -1, so nothing is stored or
	/// refreshed.
	/// </summary>
	private void OnCloseBattleVoiceSettingDialog(UserDeckData card) {
		int index = SearchIndexByDeckData(card);
		if (index >= 0) {
			PlayersStatus.GetInstance().SetSpeakCardIndex(index, m_deckSelector.currentDeckNo);
			RefreshVoiceInfo();
		}
	}

	private void OnPressedCardIconInDialog(UserDeckData card) {
		int index = SearchIndexByDeckData(card);
		// Only voiceless cards trigger the warning; presses on voiced cards are left to the dialog
		// to select. The dialog prefab is instantiated before the DialogManager singleton is
		// fetched and configured.
		if (index >= 0 && !m_hasVoice[index]) {
			Instantiate(Resources.Load(PATH_PREFAB_DIALOG));
			DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
			dialogManager.SetDialogInfo(
						DialogManager.TYPE_OK,
						GameString.GetString(KEY_WARNING_TITLE),
						GameString.GetString(KEY_WARNING_DESCRIPTION)
			);

			dialogManager.SetAutoDestroy(true);

			dialogManager.SetOnCloseCompleteDelegate((int result) => {
				//Do Nothing
			});
		}
	}

	/// <summary>
	/// Matches by card id against the deck currently shown and returns the first slot with that id,
	/// or -1 for a null card or no match.
	/// </summary>
	private int SearchIndexByDeckData(UserDeckData card) {
		int result = -1;
	
		if (card == null) {
			return result;
		}

		UserDeckData[] deckData = GameManager.GetInstance().GetUserDeck(m_deckSelector.currentDeckNo);
		for (int i = 0; i < deckData.Length; i++) {
			if (deckData[i].id == card.id) {
				result = i;
				break;
			}
		}

		return result;
	}
	
	public void EnableSettingButton(bool enable)
	{
		// The button component is looked up on first use and then cached.
		if(null == m_voiceSettingButton)
		{
			m_voiceSettingButton = m_voiceSettingButtonObj.GetComponent<EX2D_Button>();
		}
		
		if(enable)
		{
			Utils.SetButtonEnableFromGrayScale(m_voiceSettingButton);
		}
		else
		{
			Utils.SetButtonEnableWithGrayScale(m_voiceSettingButton);
		}
	}
}
