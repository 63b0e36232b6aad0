/*
 * Dialog for choosing one card, from at most five, as a skill target. InitWithCardClass trims the
 * deck, stores the callbacks and enable flags, and lays out icons with HP gauges, greying disabled
 * cards. When no card is enabled, it shows an error and reroutes the success callback to the
 * failure callback. Taps move the selection only onto enabled cards. OK passes the selected card,
 * or null, to the success callback once, and Close calls the failure callback unless ForceClose
 * was used.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillSingleTargetSelectorDialog : CardSelectorDialog
{
	[SerializeField] private SysFontText m_errorText;
	[SerializeField] private EX2D_Button m_backButton;

	protected static readonly string PATH_PREFAB_HP_GAUGE = "Prefabs/Battle/HpGauge";
	protected static readonly Vector3 POS_HP_GAUGE = new Vector3(0.0f, -50.0f, -10.0f);

	/// <summary>
	/// Indexed by deck size minus one. The first array is the x of card 0 and the second the step
	/// between cards, so a 3-card deck lays out at -120, 0 and 120.
	/// </summary>
	protected static readonly float[] DECK_LEFT_SIDE_POSITION = new float[] { 0.0f, -60.0f, -120.0f, -155.0f, -170.0f };
	protected static readonly float[] DECK_CARD_POSITION_X_INTERVAL = new float[] { 0.0f, 120.0f, 120.0f, 100.0f, 85.0f };
	private Card[] m_deck;
	/// <summary>
	/// Set only by ForceClose, so that closing skips the failure callback.
	/// </summary>
	private bool m_forceNotDoCallback;
	private System.Action<Card> m_onPressedCardIconDelegate;
	private System.Action<Card> m_onCloseSuccessDelegate;
	private System.Action m_onCloseFailedDelegate;

	private void OnDestroy()
	{
		// Unregisters the back button so the GUI controller no longer routes back presses to this
		// destroyed dialog.
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_backButton);
	}

	/// <summary>
	/// Card型のデッキを受け取る場合はこちらを使用してください
	/// </summary>
	public void InitWithCardClass(
		string _title, Card[] _deck, bool[] _isEnableSkillTarget,
		int _currentSelectedIndex = -1,
		System.Action<Card> _onPressedCardIcon = null,
		System.Action<Card> _onCloseSuccess = null, System.Action _onCloseFailed = null)
	{
		m_title.Text = _title;
		m_onPressedCardIconDelegate = _onPressedCardIcon;
		m_onCloseSuccessDelegate = _onCloseSuccess;
		m_onCloseFailedDelegate = _onCloseFailed;

		// Only the first five cards are kept, matching the five layout slots.
		if (_deck.Length > 5)
		{
			var myDeck = new List<Card>();
			for (var i = 0; i < 5; i++)
			{
				myDeck.Add(_deck[i]);
			}
			m_deck = myDeck.ToArray();
		}
		else
		{
			m_deck = _deck;
		}

		//蘇生スキル利用不可能の場合は早々に終了宣言
		if (_currentSelectedIndex >= 5)
		{
			m_currentSelectedIndex = -1;
		}
		else
		{
			m_currentSelectedIndex = _currentSelectedIndex;
		}

		//有効フラグ設定
		m_isEnableArray = _isEnableSkillTarget;

		// A null flag array counts as all enabled. Otherwise at least one true is needed: {false,
		// false} takes the error path.
		bool isEnabled = _isEnableSkillTarget == null;
		for (int i = 0; _isEnableSkillTarget != null && i < _isEnableSkillTarget.Length; i++)
			isEnabled |= m_isEnableArray[i];
		if (isEnabled == false)
		{
			// With nothing selectable, pressing OK calls the failure callback instead of returning
			// a card.
			m_onCloseSuccessDelegate = ((Card c)
				=>
			{
				if (null != _onCloseFailed)
				{
					_onCloseFailed();
				}
			});
			m_onCloseFailedDelegate = _onCloseFailed;
			m_errorText.Text = GameString.GetString("SPECIAL_SKILL_DISABLE_RERAISE");
			m_selectedIcon.SetActive(false);
			return;
		}

		//有効フラグが設定されていない場合は、全て有効にする
		if (m_isEnableArray == null && m_deck != null)
		{
			var length = m_deck.Length;
			m_isEnableArray = new bool[length];

			for (var i = 0; i < length; i++)
			{
				m_isEnableArray[i] = true;
			}
		}

		SetIcons();
		ChangeSelectedIconPos();

		//有効フラグで表示を切り替え
		if (null != m_isEnableArray
			&& 0 <= m_currentSelectedIndex
			&& m_currentSelectedIndex < m_isEnableArray.Length
			&& m_isEnableArray[m_currentSelectedIndex] == false)
		{
			m_selectedIcon.SetActive(false);
		}

		Utils.MoveToLayer(this.transform, LayerMask.NameToLayer("Dialog"));
	}

	protected override void SetIcons()
	{
		if (m_deck == null)
		{
			return;
		}
		UnityEngine.Object hpGaugePrefab = Resources.Load(PATH_PREFAB_HP_GAUGE);

		int cardCount = m_deck.Length;
		// Loops over every sprite slot. Slots beyond the deck size are hidden.
		for (int i = 0; i < m_cardSprites.Length; i++)
		{
			if (cardCount > i)
			{
				var param = m_deck[i].param;

				m_cardSprites[i].SetIconColor(Color.white);
				m_cardSprites[i].gameObject.SetActive(true);
				m_cardSprites[i].SetCard(param.smallTexture, param.attr, param.GetSubAttribute(), param.rarity, false, CardData.FlashIconType.None);
				m_cardSprites[i].transform.localPosition = Vector3.right * GetPosition(m_deck.Length, i);

				// HPゲージセット
				var hpGaugeObj = Instantiate(hpGaugePrefab) as GameObject;
				Card_HpGauge HpGauge = hpGaugeObj.GetComponent<Card_HpGauge>();
				if (HpGauge != null)
				{
					HpGauge.Initialize(param.attr);
					// HPゲージアップデート
					HpGauge.UpdateHpGauge((float)param.currentHp / param.health);
				}
				hpGaugeObj.transform.parent = m_cardSprites[i].transform;
				hpGaugeObj.transform.localPosition = POS_HP_GAUGE;
				hpGaugeObj.transform.localScale = Vector3.one;

				//有効フラグで表示を切り替え
				if (null != m_isEnableArray
					&& 0 <= i
					&& i < m_isEnableArray.Length
					&& m_isEnableArray[i] == false)
				{
					m_cardSprites[i].SetIconColor(Color.gray);
				}
			}
			else
			{
				m_cardSprites[i].gameObject.SetActive(false);
			}
		}
	}

	protected override void ChangeSelectedIconPos()
	{
		// Out-of-range indices, including -1 for no selection, hide the marker.
		if (m_currentSelectedIndex < 0 || m_currentSelectedIndex >= 5)
		{
			m_selectedIcon.SetActive(false);
			return;
		}
		m_selectedIcon.SetActive(true);
		Vector3 Position = m_selectedIcon.transform.localPosition;
		Position.x = GetPosition(m_deck.Length, m_currentSelectedIndex);
		m_selectedIcon.transform.localPosition = Position;
	}

	#region callbacks

	/// <summary>
	/// Taps are ignored while animating, when out of range, or on a disabled card. The tap delegate
	/// is notified before the selection marker moves.
	/// </summary>
	protected override void OnPressedCardIcon(EX2D_Button btn)
	{
		var selectedID = btn.ButtonID;

		if (m_isAnimeMoving)
		{
			return;
		}

		if (null == m_deck
			|| selectedID < 0
			|| selectedID >= m_deck.Length)
		{
			return;
		}

		if (null == m_isEnableArray
			|| selectedID >= m_isEnableArray.Length)
		{
			return;
		}

		//蘇生不可能の場合はクリックしても選択状態にしない
		if (m_isEnableArray[selectedID] == false)
			return;

		if (null != m_onPressedCardIconDelegate)
		{
			m_onPressedCardIconDelegate(m_deck[selectedID]);
		}

		m_currentSelectedIndex = selectedID;
		ChangeSelectedIconPos();
	}

	protected override void OnPressedOKButton(EX2D_Button btn)
	{
		if (m_isAnimeMoving)
		{
			return;
		}

		// The callback is cleared after its first call so it cannot fire twice.
		if (null != m_onCloseSuccessDelegate)
		{
			if (null != m_deck && 0 <= m_currentSelectedIndex && m_currentSelectedIndex < m_deck.Length)
			{
				m_onCloseSuccessDelegate(m_deck[m_currentSelectedIndex]);
			}
			else
			{
				m_onCloseSuccessDelegate(null);
			}

			m_onCloseSuccessDelegate = null;
		}
		Close();
	}

	protected override void OnPressedCloseButton(EX2D_Button btn)
	{
		if (null != m_onCloseFailedDelegate && !m_forceNotDoCallback)
		{
			m_onCloseFailedDelegate();
		}
		Close();
	}

	#endregion callbacks

	#region Public

	public void ForceClose()
	{
		m_forceNotDoCallback = true;
		OnPressedCloseButton(null);
	}

	#endregion Public

	protected override void OnCompleteCloseDialog()
	{
		OnCompleteOpenDialog();
		Destroy(this.gameObject);
	}

	protected float GetPosition(int deckNum, int index)
	{
		// Both arguments are clamped before indexing. For example, a 4-card deck at index 3 gives
		// -155 + 3 × 100 = 145.
		int deckNumIndex = Mathf.Clamp(deckNum - 1, 0, 5);
		int cardIndex = Mathf.Clamp(index, 0, 5);
		return DECK_LEFT_SIDE_POSITION[deckNumIndex] + cardIndex * DECK_CARD_POSITION_X_INTERVAL[deckNumIndex];
	}
}
