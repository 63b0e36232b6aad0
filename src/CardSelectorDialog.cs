/*
 * Shows a popup with up to five deck cards, marks one as selected and returns the choice through
 * callbacks. Init must run before Open: it trims the deck, clamps the starting index, fills in a
 * default enable array and draws the icons. Open and Close scale the window's height with iTween,
 * and m_isAnimeMoving blocks card and OK presses until each tween's completion message arrives.
 * The OK button hands the selected card, or null, to the close callback once and then closes,
 * while the close button closes without calling it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CardSelectorDialog : MonoBehaviour {

	protected const int DECK_CARD_NUM_MAX = 5;

	[SerializeField]
	protected GameObject m_window = null;
	[SerializeField]
	protected SysFontText m_title = null;
	[SerializeField]
	protected DeckCardSprite[] m_cardSprites = null;
	[SerializeField]
	protected GameObject m_selectedIcon = null;

	private UserDeckData[] m_deck = null;
	protected int m_currentSelectedIndex = -1;
	/// <summary>
	/// Runs parallel to the deck; a false entry grays that card and keeps it from being selected.
	/// </summary>
	protected bool[] m_isEnableArray = null;
	protected bool m_isAnimeMoving = false;

	private Action<UserDeckData> m_onPressedCardIconDelegate = null;
	private Action<UserDeckData> m_onCloseDelegate = null;

	protected readonly float[] ICON_X_POS_ARRAY = new float[] { -170, -85, 0f, 85, 170 };

	
	public void Init(string _title, UserDeckData[] _deck, int _currentSelectedIndex = -1,
					 bool[] _isEnableArray = null , Action<UserDeckData> _onPressedCardIcon = null, Action<UserDeckData> _onClose = null) {

		m_title.Text = _title;

		// Only the first five cards are kept; for example, a seven-card deck shows slots 0 to 4.
		if (_deck.Length > DECK_CARD_NUM_MAX) {
			List<UserDeckData> _deckList = new List<UserDeckData>();
			for (int i = 0; i < DECK_CARD_NUM_MAX; i++) {
				_deckList.Add(_deck[i]);
			}
			m_deck = _deckList.ToArray();
		} else {
			m_deck = _deck;
		}

		// An index of 5 or more becomes -1, meaning no selection. Negative indexes pass through
		// unchanged and also mean none.
		if (_currentSelectedIndex >= DECK_CARD_NUM_MAX) {
			m_currentSelectedIndex = -1;
		} else {
			m_currentSelectedIndex = _currentSelectedIndex;
		}

		m_isEnableArray = _isEnableArray;
		// When no array is given, every card counts as enabled.
		if (m_isEnableArray == null && m_deck != null) {
			int size = m_deck.Length;
			
			m_isEnableArray = new bool[size];
			for (int i = 0; i < size; i++) {
				m_isEnableArray[i] = true;
			}
		}

		m_onPressedCardIconDelegate = _onPressedCardIcon;
		m_onCloseDelegate = _onClose;

		SetIcons();
		ChangeSelectedIconPos();

		// 現在選択中のものが無効判定ならば、アイコンを表示しない
		if (m_isEnableArray != null && m_currentSelectedIndex >= 0 &&				
			m_currentSelectedIndex < m_isEnableArray.Length && !m_isEnableArray[m_currentSelectedIndex]) {
			
			// A disabled starting selection stays in m_currentSelectedIndex, so OK would still
			// return that card, but its marker is hidden.
			m_selectedIcon.SetActive(false);
		}

		//レイヤー設定
		Utils.MoveToLayer (transform, LayerMask.NameToLayer ("Dialog"));
	}

	public void Open() {
		m_isAnimeMoving = true;
		// The window's y scale goes to 1 over 0.3 s. iTween then sends OnCompleteOpenDialog to
		// this object, which releases input.
		iTween.ScaleTo(m_window, iTween.Hash(
						"y", 1f,
						"islocal", true,
						"easetype", iTween.EaseType.easeInOutQuad,
						"time", 0.3f,
						"oncomplete", "OnCompleteOpenDialog",
						"oncompletetarget", gameObject)
		);
	}

	protected void OnCompleteOpenDialog() {
		m_isAnimeMoving = false;
	}

	protected virtual void SetIcons() {
		if (m_deck == null) { return; }
		int deckNum = m_deck.Length;

		// Sprites beyond the deck length are hidden. Each shown icon is reset to white before it
		// may be grayed, because the sprites are reused across Init calls.
		for (int i = 0; i < m_cardSprites.Length; i++) {
			if (deckNum > i) {
				// デッキ情報を設定
				UserDeckData deck = m_deck[i];
				m_cardSprites[i].SetIconColor(Color.white);
				m_cardSprites[i].gameObject.SetActive(true);
				m_cardSprites[i].SetCard(deck.smallTexture, deck.attr, deck.GetSubAttribute(), deck.rarity, deck.IsAwokeChara(), CardData.FlashIconType.None);

				// 無効化対象なら色を変える
				if (m_isEnableArray != null && i >= 0 && i < m_isEnableArray.Length && !m_isEnableArray[i]) {
					m_cardSprites[i].SetIconColor(Color.gray);
				}

			} else {
				m_cardSprites[i].gameObject.SetActive(false);
			}
		}
	}

	protected virtual void ChangeSelectedIconPos() {
		if (m_currentSelectedIndex < 0 || m_currentSelectedIndex >= DECK_CARD_NUM_MAX) {
			m_selectedIcon.SetActive(false);
			return;
		}

		m_selectedIcon.SetActive(true);
		Vector3 iconPos = m_selectedIcon.transform.localPosition;
		// Slots sit 85 units apart around 0; for example, index 3 puts the marker at x = 85.
		iconPos.x = ICON_X_POS_ARRAY[m_currentSelectedIndex];
		m_selectedIcon.transform.localPosition = iconPos;
	}

	protected virtual void OnPressedCardIcon(EX2D_Button btn) {
		// Button IDs map directly to deck slots.
		int buttonId = btn.ButtonID;
		if (m_isAnimeMoving) { return; }
		if (m_deck == null || buttonId < 0 || buttonId >= m_deck.Length) { return; }

		// The press callback fires for every valid card, enabled or not; only enabled cards move
		// the selection.
		if (m_onPressedCardIconDelegate != null) {
			m_onPressedCardIconDelegate(m_deck[buttonId]);
		}

		if (m_isEnableArray != null && buttonId >= 0 && buttonId < m_isEnableArray.Length && m_isEnableArray[buttonId]) {
			m_currentSelectedIndex = buttonId;
			ChangeSelectedIconPos();
		}
	}

	protected virtual void OnPressedOKButton(EX2D_Button btn) {
		if (m_isAnimeMoving) { return; }

		if (m_onCloseDelegate != null) {
			if (m_deck != null && m_currentSelectedIndex >= 0 && m_currentSelectedIndex < m_deck.Length) {
				m_onCloseDelegate(m_deck[m_currentSelectedIndex]);
			}
			else
			{
				m_onCloseDelegate(null);
			}

			// Clearing the callback means a second OK before the next Init only closes the dialog.
			m_onCloseDelegate = null;
		}

		Close();
	}

	protected virtual void OnPressedCloseButton(EX2D_Button btn) {
		Close();
	}

	public void Close() {
		m_isAnimeMoving = true;
		iTween.ScaleTo(m_window, iTween.Hash(
						"y", 0f,
						"islocal", true,
						"easetype", iTween.EaseType.easeInOutQuad,
						"time", 0.2f,
						"oncomplete", "OnCompleteCloseDialog",
						"oncompletetarget", gameObject)
		);
	}

	protected virtual void OnCompleteCloseDialog() {
		m_isAnimeMoving = false;			
		// Deactivation happens after the 0.2 s shrink, leaving the window at y scale 0 for the
		// next Open.
		gameObject.SetActive(false);
	}
	
	public void ResetDialogYScaleZero() {
		if (m_window == null) { return; }
		Vector3 scale = m_window.transform.localScale;
		scale.y = 0f;
		m_window.transform.localScale = scale;
	}
}
