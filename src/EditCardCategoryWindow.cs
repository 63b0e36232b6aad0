/*
 * Drives the card-editing category menu. On Start, Refresh updates the card and warehouse count
 * labels and greys out and disables each category button whose feature is not yet unlocked, judged
 * from the player's tutorial progress or status flags. It also hides the material box and exchange
 * buttons while they are locked, and gives the tutorial manager its intro, mix and sell talk
 * callbacks. A press goes through OnPress, which switches off global GUI input. After 0.2 seconds
 * DelayedPress opens the category whose lowercased enum name appears in the pressed button's
 * object name. Initialize must supply the manager before any press, because DelayedPress calls it.
 */
using UnityEngine;
using System.Collections;

public class EditCardCategoryWindow : MonoBehaviour
{
	[SerializeField] private EX2D_Button m_btnDeck = null;
	[SerializeField] private EX2D_Button m_btnMix = null;
	[SerializeField] private EX2D_Button m_btnEvol = null;
	[SerializeField] private EX2D_Button m_btnSell = null;
	[SerializeField] private EX2D_Button m_btnPictbook = null;
	[SerializeField] private EX2D_Button m_btnLimitup = null;
    [SerializeField] private exSpriteFont m_labelLimit = null;
    [SerializeField] private EX2D_Button m_btnWarehouse = null;
    [SerializeField] private EX2D_Button m_btnWarehouseLimitup = null;
    [SerializeField] private EX2D_Button m_btnDecompo = null;
    [SerializeField] private exSpriteFont m_labelWarehouseLimit = null;

    [SerializeField] private Collider m_blocker = null;

    [SerializeField] private exSprite m_mixExpBoostIcon = null;

    [SerializeField] private EX2D_Button m_crystal = null;
    [SerializeField] private EX2D_Button m_materialBox = null;
    [SerializeField] private EX2D_Button m_btnExchange = null;

    /// <summary>
    /// Set only by Initialize; DelayedPress calls Open on it.
    /// </summary>
    private EditCardManager m_manager = null;

	public void Initialize( EditCardManager manager )
    {
		m_manager = manager;
	}

	void Start()
    {
		this.Refresh();
    }

	/// <summary> 表示情報更新 </summary>
	public void Refresh()
	{

		this.UpdateLimitLabel();
        this.UpdateWarehouseLimitLabel();

		// Refresh only ever locks buttons, and nothing in this class enables them again, so a
		// button locked once stays locked while this window exists.
		if ( !IsDeckOpen() ) this.LockButton( m_btnDeck );
		if( !IsMixOpen() ) this.LockButton( m_btnMix );
		if( !IsEvolOpen() ) this.LockButton( m_btnEvol );
		if( !IsSellOpen() ) this.LockButton( m_btnSell );
		// The limit-up button uses the same unlock check as selling.
		if( !IsSellOpen() ) this.LockButton( m_btnLimitup );
		if( !IsPictBookOpen() ) this.LockButton( m_btnPictbook );
        if( !IsDecompoOpen() ) this.LockButton( m_btnDecompo );

        if ( !IsMaterialBoxOpen()) m_materialBox.gameObject.SetActive( false );
        // The exchange button may be left unassigned; it is hidden only when it is assigned and
        // locked.
        if ( !IsCardExchangeOpen() && m_btnExchange != null ) m_btnExchange.gameObject.SetActive( false );

		//フローティングウィンドウチュートリアル用
		EditCardTutorialManager.GetInstance().TryTalkIntro( this.OnSuccessTalkIntro );
		// Each tutorial step gets its own success callback: intro and mix point a finger at their
		// button, and sell leaves the scene.
		EditCardTutorialManager.GetInstance().TryTalkAboutMix( this.OnSuccessTalkAboutMix );
		EditCardTutorialManager.GetInstance().TryTalkAboutSell( this.OnSuccessTalkAboutSell );

        // The boost icon shows only when mixExpBoost is exactly 1.
        m_mixExpBoostIcon.enabled = PlayersStatus.GetInstance().mixExpBoost == 1;
	}

	//フローティングウィンドウチュートリアル用
	private void OnSuccessTalkIntro()
	{
		// Offsets the pointer by -10 on z from the deck button.
		EditCardTutorialManager.GetInstance().FingerPoint( this.m_btnDeck.transform, new Vector3( 0f, 0f, -10f ) );
	}
	
	private void OnSuccessTalkAboutMix()
	{
		EditCardTutorialManager.GetInstance().FingerPoint( this.m_btnMix.transform, new Vector3( 0f, 0f, -10f ) );
	}
	
	private void OnSuccessTalkAboutSell()
	{
		// Once the sell talk succeeds, the scene switches to WORLD.
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
	}

	private void OnPress( EX2D_Button btn )
	{
		if ( !EX2D_GUIController.I.enable ) return;
		// The global input flag blocks further presses during the delay; this class never sets it
		// back to true.
		EX2D_GUIController.I.enable = false;

        // Started by name through the string overload, with the button's object name as the
        // argument.
        StartCoroutine("DelayedPress", btn.gameObject.name);
	}

    private IEnumerator DelayedPress(string btnName)
    {
        yield return new WaitForSeconds(0.2f);

        foreach (EditCardManager.Category type in System.Enum.GetValues(typeof(EditCardManager.Category)))
        {
            // Matches by substring on the lowercased enum name, so an object named "btn_mix" would
            // match a value named MIX. The first match in declaration order wins; if nothing
            // matches, nothing opens.
            if (btnName.Contains(type.ToString().ToLower()))
            {
                m_manager.Open(type, false);
                break;
            }
        }
    }

	/// <summary>
	/// Disables the button and, by default, tints every child sprite gray.
	/// </summary>
	private void LockButton( EX2D_Button btn, bool withSprite = true )
    {
		ExtEX2D_Button extbtn = btn.GetComponent<ExtEX2D_Button>();
		// The ExtEX2D_Button component is optional and is flagged only when it is present.
		if( extbtn != null ) extbtn.IsDisableAutoButtonEnableFunc = true;

		btn.ButtonEnable = false;
        if( withSprite )
        {
            // Passing true also gathers inactive children, so hidden sprites are greyed as well;
            // each is committed so the colour takes effect.
            exSprite[] sprs = btn.GetComponentsInChildren<exSprite>( true );
            if( sprs != null )
            {
                foreach( exSprite spr in sprs )
                {
                    spr.color = Color.gray;
                    spr.Commit();
                }
            }
        }
	}

	/// <summary>
	/// Compares the tutorial id as an int: deck opens at 16, mix at 20, sell and limit-up at 21,
	/// and evolution and picture book only above 24.
	/// </summary>
	private bool IsDeckOpen(){	return (int)PlayersStatus.GetInstance().GetTutorialId() >= 16; }
	private bool IsMixOpen(){	return (int)PlayersStatus.GetInstance().GetTutorialId() >= 20;	}
	private bool IsEvolOpen(){ return (int)PlayersStatus.GetInstance().GetTutorialId() > 24;	}
	private bool IsSellOpen(){	return (int)PlayersStatus.GetInstance().GetTutorialId() >= 21;	}
	private bool IsPictBookOpen(){ return (int)PlayersStatus.GetInstance().GetTutorialId() > 24;	}
	/// <summary>
	/// Decomposition needs exactly 1, while the material box and exchange accept any value of 1 or
	/// more.
	/// </summary>
	private bool IsDecompoOpen(){ return PlayersStatus.GetInstance().decompoStatus == 1; }
    private bool IsMaterialBoxOpen() { return PlayersStatus.GetInstance().getMaterialBoxStatus() >= 1; }
    private bool IsCardExchangeOpen() { return PlayersStatus.GetInstance().GetCardExchangeStatus() >= 1; }

    private void UpdateLimitLabel()
    {
        m_labelLimit.text = string.Format("{0}/{1}", CountCardNow(), CountCardLimit());
        m_labelLimit.Commit();

        if (this.IsLimitOver())
        {
            // Over the limit, the value ping-pongs between 0.9 and 0 every 0.5 s, and
            // UpdateLabelColor pulses the label between pale pink and full red.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.9f, "to", 0f, "time", 0.5f, "onupdate", "UpdateLabelColor", "looptype", iTween.LoopType.pingPong));
        }
        else
        {
            // Stops every iTween on this object, then restores white.
            iTween.Stop(gameObject);
            this.ResetLabelColor();
        }
    }

    private void UpdateWarehouseLimitLabel()
    {
        // The warehouse label is optional; without it the warehouse counts are not read.
        if (m_labelWarehouseLimit == null)
        {
            return;
        }
        m_labelWarehouseLimit.text = string.Format("{0}/{1}", CountWarehouseCardNow(), CountWarehouseCardLimit());
        m_labelWarehouseLimit.Commit();
    }

    private void UpdateLabelColor(float param)
    {
        // Red stays at 1 while green and blue follow param, so 0 gives pure red; top and bottom
        // colours are set together.
        m_labelLimit.topColor = new Color(1f, param, param, 1f);
        m_labelLimit.botColor = new Color(1f, param, param, 1f);
        m_labelLimit.Commit();
    }

    private void ResetLabelColor()
    {
        m_labelLimit.topColor = new Color(1f, 1f, 1f, 1f);
        m_labelLimit.botColor = new Color(1f, 1f, 1f, 1f);
        m_labelLimit.Commit();
    }

    private bool IsLimitOver()
    {
        // Strictly greater, so 100/100 is not flagged but 101/100 is.
        return this.CountCardNow() > this.CountCardLimit();
    }

    private int CountCardNow() {
        return PlayersStatus.GetInstance().UserNowCard;
    }

    private int CountCardLimit() {
        return PlayersStatus.GetInstance().UserMaxCard;
    }

    private int CountWarehouseCardNow() {
        return PlayersStatus.GetInstance().GetSumWarehouseNowCard();
    }

    private int CountWarehouseCardLimit() {
        return PlayersStatus.GetInstance().GetSumWarehouseMaxCard();
    }
}
