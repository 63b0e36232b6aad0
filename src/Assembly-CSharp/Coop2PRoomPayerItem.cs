/*
 * Drives one member slot of a two-player room. Initialize and OnUpdateMember compare the member
 * data with the manager's own ID to choose a mode: the player's own deck, another member's deck,
 * or an empty waiting slot. ChangeMode then switches which deck selector is active. Update polls
 * the stored member data every frame to keep the ready icon in step with that member's sync state.
 */
using UnityEngine;

public class Coop2PRoomPayerItem : MonoBehaviour
{
	public enum Mode
	{
		None = 0,
		Player = 1,
		Member = 2,
		Waiting = 3
	}

	private const string ATLAS_NAME_NOT_READY = "dialog_btn_jyunbityu";

	private const string ATLAS_NAME_READY = "dialog_btn_jyunkanryoo";

	[SerializeField]
	private DeckSelector m_Deck;

	[SerializeField]
	private MemberDeckSelector m_GuestDeck;

	[SerializeField]
	private GameObject m_arrowRight;

	[SerializeField]
	private GameObject m_arrowLeft;

	[SerializeField]
	private GameObject m_readyIcon;

	public Mode currentMode;

	private Coop2PManager m_c2pMng;

	private Coop2PMemberData m_memberData;

	private exSprite m_readySprite;

	/// <summary>
	/// Cached atlas indices of the two ready-icon sprites. The value -1 means a name has not been
	/// looked up yet, so Update resolves each name once and afterwards only compares integers.
	/// </summary>
	private int m_notReadyAtlasIndex = -1;

	private int m_readyAtlasIndex = -1;

	private bool m_IsEnableToViewCharaStatus = true;

	public Coop2PMemberData MemberData
	{
		get
		{
			return this.m_memberData;
		}
	}

	public void Update()
	{
		// A member counts as ready only when its synced state is SyncPortalStart. A waiting slot
		// has no member data, so it is never ready.
		bool flag = this.m_memberData != null && this.m_memberData.syncData.state == Coop2PManager.State.SyncPortalStart;
		if (this.m_c2pMng == null)
		{
			this.m_c2pMng = EL_Singleton<Coop2PManager>.GetInstance();
		}
		// When a host views another member's slot, the icon is always shown and only its sprite
		// changes. In every other case, the ready flag just shows or hides the icon.
		if (this.m_c2pMng.IsHost() && this.currentMode == Mode.Member)
		{
			this.m_readyIcon.SetActive(true);
			if (this.m_readySprite == null)
			{
				this.m_readySprite = this.m_readyIcon.GetComponent<exSprite>();
			}
			if (this.m_notReadyAtlasIndex < 0)
			{
				this.m_notReadyAtlasIndex = this.m_readySprite.atlas.GetIndexByName("dialog_btn_jyunbityu");
			}
			if (this.m_readyAtlasIndex < 0)
			{
				this.m_readyAtlasIndex = this.m_readySprite.atlas.GetIndexByName("dialog_btn_jyunkanryoo");
			}
			// Checking the current index first means the sprite is replaced only when the state
			// changes, not on every frame.
			if (flag && this.m_readySprite.index != this.m_readyAtlasIndex)
			{
				Utils.ReplaceSpriteByName(this.m_readySprite, "dialog_btn_jyunkanryoo", false, true);
			}
			else if (!flag && this.m_readySprite.index != this.m_notReadyAtlasIndex)
			{
				Utils.ReplaceSpriteByName(this.m_readySprite, "dialog_btn_jyunbityu", false, true);
			}
		}
		else if (this.m_readyIcon.activeSelf != flag)
		{
			// SetActive is called only when the icon's visibility differs from the flag.
			this.m_readyIcon.SetActive(flag);
		}
	}

	/// <summary>
	/// Makes the same mode choice as OnUpdateMember, but also hides the ready icon and both arrows.
	/// The arrows return through the player-deck callback or through SetDeckLock(false).
	/// </summary>
	public void Initialize(Coop2PMemberData data)
	{
		Coop2PManager instance = EL_Singleton<Coop2PManager>.GetInstance();
		this.m_memberData = data;
		if (data == null)
		{
			this.ChangeMode(Mode.Waiting);
			this.SetupMemberDeck();
		}
		else if (instance.MyID != data.memberID)
		{
			this.ChangeMode(Mode.Member);
			this.SetupMemberDeck();
		}
		else
		{
			this.ChangeMode(Mode.Player);
		}
		this.m_readyIcon.SetActive(false);
		this.m_arrowRight.SetActive(false);
		this.m_arrowLeft.SetActive(false);
	}

	/// <summary>
	/// SetupPlayerDeck runs only when entering Player mode, because currentMode still holds the
	/// previous mode at this check. Later updates with the player's own data leave the deck alone.
	/// </summary>
	private void ChangeMode(Mode mode)
	{
		if (mode == Mode.Player)
		{
			this.m_Deck.gameObject.SetActive(true);
			this.m_GuestDeck.gameObject.SetActive(false);
			if (this.currentMode != mode)
			{
				this.SetupPlayerDeck();
			}
		}
		else
		{
			this.m_Deck.gameObject.SetActive(false);
			this.m_GuestDeck.gameObject.SetActive(true);
		}
		this.currentMode = mode;
	}

	public void OnUpdateMember(Coop2PMemberData data)
	{
		Coop2PManager instance = EL_Singleton<Coop2PManager>.GetInstance();
		this.m_memberData = data;
		if (data == null)
		{
			this.ChangeMode(Mode.Waiting);
			this.SetupMemberDeck();
		}
		else if (instance.MyID != data.memberID)
		{
			this.ChangeMode(Mode.Member);
			this.SetupMemberDeck();
		}
		else
		{
			this.ChangeMode(Mode.Player);
		}
	}

	private void SetupPlayerDeck()
	{
		// The arrows are shown only once InitDeck invokes this callback.
		this.m_Deck.InitDeck(delegate
		{
			this.m_arrowRight.SetActive(true);
			this.m_arrowLeft.SetActive(true);
		}, null, null, 0f);
	}

	private void SetupMemberDeck()
	{
		this.m_GuestDeck.Setup(this.m_memberData);
	}

	public int GetCurrentDeckNo()
	{
		return this.m_Deck.currentDeckNo;
	}

	public void SetDeckLock(bool isLock)
	{
		this.m_arrowRight.SetActive(!isLock);
		this.m_arrowLeft.SetActive(!isLock);
		this.m_Deck.lockDeck = isLock;
	}

	public void GetLocator()
	{
	}

	public void SetViewCharaStatusFlag()
	{
		this.m_IsEnableToViewCharaStatus = false;
	}

	public void ResetViewCharaStatusFlag()
	{
		this.m_IsEnableToViewCharaStatus = true;
	}

	public bool IsEnableToViewCharaStatus()
	{
		return this.m_IsEnableToViewCharaStatus;
	}

	public void SetHelperListOverLayCamera(Camera helperListOverLayCamera)
	{
	}

	public void EnableVoiceButton(bool enable)
	{
		this.m_Deck.EnableVoiceButton(enable);
	}

	public bool CheckDeckSelectorCostOver()
	{
		// Returns false when no deck selector is assigned.
		return this.m_Deck != null && this.m_Deck.IsDeckCostOver();
	}
}
