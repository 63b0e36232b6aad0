/*
 * Displays one row of a deck list. Initialize fills in the row number, the saved deck name and the
 * cost-over alert, then starts a coroutine that adds the leader card icon once its texture is
 * ready. Deck names are kept in PlayerPrefs under a key built from the deck number, so Initialize
 * has to run before setDeckString. Both buttons carry the deck number as their ButtonID, and their
 * handlers pass the pressed button on to the DeckListManager given to Initialize.
 */
using UnityEngine;
using System.Collections;

public class DeckListItem : MonoBehaviour
{

	// テキスト
	[SerializeField] private SysFontText m_deckName = null;
	
	// ボタン
	[SerializeField] private EX2D_Button m_jumpButton = null;
	[SerializeField] private EX2D_Button m_changeDeckButton = null;
	[SerializeField] private SysFontText m_numberText = null;

	[SerializeField] private GameObject m_costOverAlert = null;

	string m_deckKey = null;

	DeckListManager m_deckListManager = null;

	private readonly string ICON_SET_S = "Prefabs/EditCard/Common/EditCardIconSet";

	public string getDeckString()
	{
		return m_deckName.Text;
	}
	public void setDeckString(string value)
	{
		// PlayerPrefs is written first so the name persists; the label only mirrors it.
		PlayerPrefs.SetString(m_deckKey, value);
		m_deckName.Text = value;
	}

	public void Initialize(int deckNo, EditCardInfo leaderCardInfo, DeckListManager deckListManager, bool isCostOver = false)
	{
		m_deckListManager = deckListManager;

		m_jumpButton.ButtonID = deckNo;
		m_changeDeckButton.ButtonID = deckNo;

		// ButtonIDs stay zero-based while the shown number is one-based: deckNo 0 displays "1" and
		// uses key "Deck0".
		m_numberText.Text = (deckNo + 1).ToString();

		if ( m_costOverAlert != null ) {
			if ( m_costOverAlert.activeInHierarchy != isCostOver ) {
				// Even for an over-cost deck, the alert stays off unless the player status enables
				// cost-over.
				if ( PlayersStatus.I.GetIsEnableCostOverStatusDown() ) {
					m_costOverAlert.SetActive(isCostOver);
				}
				else {
					m_costOverAlert.SetActive(false);
				}
			}
		}

		m_deckKey = "Deck" + deckNo;

		if(PlayerPrefs.HasKey(m_deckKey))
		{
			m_deckName.Text = PlayerPrefs.GetString(m_deckKey);
		}
		else
		{
			// On first use, the name defaults to the localized prefix plus the one-based number;
			// deckNo 2 gets the prefix followed by "3".
			PlayerPrefs.SetString(m_deckKey, GameString.GetString("CARD_DECK_NAME")+(deckNo+1));//初期値の設定
			m_deckName.Text = PlayerPrefs.GetString(m_deckKey);
		}

		StartCoroutine(WaitIconTexture(leaderCardInfo));
	}

	private IEnumerator WaitIconTexture( EditCardInfo leaderCardInfo )
	{
		// Polls every 0.1 seconds and creates the icon only after smallTex is set.
		while ( leaderCardInfo.smallTex == null ) {
			yield return new WaitForSeconds(0.1f);
		}

		EditCardIconSet iconSet = CreateIconSetS(new Vector3(-130.0f, 63f, -10f));
		iconSet.Initialize( leaderCardInfo, null );
		iconSet.ShowCaraIcon();
	}

	protected EditCardIconSet CreateIconSetS(Vector3 positionOffset, float scaleRate = 1.0f)
	{
		GameObject iconSetObj = Instantiate( Resources.Load( ICON_SET_S ) ) as GameObject;
		iconSetObj.transform.parent = this.transform;
		iconSetObj.transform.localPosition = positionOffset;
		iconSetObj.transform.localScale = new Vector3(scaleRate, scaleRate, 1.0f);

		return iconSetObj.GetComponent<EditCardIconSet>();
	}

	public void SetIsSingleButton()
	{
		Vector3 jumpButtonPos = m_jumpButton.transform.localPosition;
		m_jumpButton.gameObject.SetActive(false);
		m_changeDeckButton.transform.localPosition = jumpButtonPos;
	}

	public void DeckJump(EX2D_Button btn)
	{
		GameManager.I.setIsFromeDeckScene(true);
		GameManager.I.setNowSelectedDeckNo(btn.ButtonID);
		
		GameManager.SceneState state = GameManager.I.GetCurrentScene();
		GameManager.I.SetPrevQuestScene(state);
		m_deckListManager.GotoDeckScene(btn);
	}

	public void DeckChange(EX2D_Button btn)
	{
		m_deckListManager.DeckChange(btn);
	}
}
