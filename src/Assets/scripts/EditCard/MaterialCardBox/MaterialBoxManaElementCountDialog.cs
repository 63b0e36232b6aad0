/*
 * Lets the player choose how many copies of a material-box card to use, with a slider that runs
 * from zero to the smaller of the held count and the allowed maximum. Initialize must run first:
 * it clamps the range and the starting value, fills the two labels and the card icon, adds an icon
 * overlay showing the remaining mana-plus count, and wires the slider to the current-value label.
 * The OK and close buttons report the slider value through the stored callback and then destroy
 * the dialog.
 */
using UnityEngine;

public class MaterialBoxManaElementCountDialog : MonoBehaviour
{
	[SerializeField]
	private CustomSlideBar				m_SlideBar = null;
	[SerializeField]
	private CardIconBase				m_IconBase = null;
	[SerializeField]
	private exSpriteFont				m_CurrentValue = null;
	[SerializeField]
	private exSpriteFont				m_MaxValue = null;

	private int							m_Current = 0;
	private EditCardInfo				m_manaEleCardInfo = null;
	private int							m_CountMax = 0;

	public enum Result
	{
		Ok,
		Cancel,
	}
	private System.Action<Result, int>	m_onClose = null;

	public void Initialize( EditCardInfo cardInfo, int ableAddMax, System.Action<Result, int> onClose )
	{
		// A non-material-box card leaves everything unset, so the callback stays null and both
		// buttons skip it.
		if( !cardInfo.isMaterialBoxCard ){
			return;
		}
		m_manaEleCardInfo = cardInfo;
		m_onClose = onClose;

		// マナ要素カードの所持数から取得する
		int maxCount = m_manaEleCardInfo.materiaCardHoldCount;
		// 最大残数を取得
		m_CountMax = Mathf.Min( maxCount, ableAddMax );
		// A negative allowed maximum would give a negative cap, so it is raised to zero: hold 5
		// and ableAddMax -2 gives Min -2, then 0, and the slider range becomes 0 to 0.
		if( m_CountMax < 0 ){
			m_CountMax = 0;
		}
		// 加算枚数は現在値から
		m_Current = m_manaEleCardInfo.selectCount;
		// A previous selection above the cap is lowered to it: selectCount 7 with hold 5 and
		// ableAddMax 3 starts at 3.
		if( m_Current > m_CountMax ){
			m_Current = m_CountMax;
		}

		m_CurrentValue.text = m_Current.ToString();
		m_MaxValue.text = m_CountMax.ToString();

		SetupInfo setupInfo = new SetupInfo( cardInfo );
		m_IconBase.SetupCardIconParam( setupInfo, cardInfo.smallTex, null );

		// The overlay is loaded at runtime and parented to the dialog, 68 units above its origin
		// and slightly in front.
		CardIconAppend append = ( Instantiate( Resources.Load( "Prefabs/Card/Common/CardIconAppend" ) ) as GameObject ).GetComponent < CardIconAppend >();
		append.transform.parent = this.transform;
		append.transform.localPosition = new Vector3( 0.0f, 68.0f , -4f );
		append.transform.localScale = new Vector3( 1.0f ,1.0f, 1.0f );
                                      
		CardIconAppend.OptionParam opt = new CardIconAppend.OptionParam();
		opt.isRarityIconEnabled = true;
		opt.isManaPlusEnabled = true;
		// マナ要素合成限度突破カードであるかどうか
		if( m_manaEleCardInfo.IsMaterialBoxBreakManaPlusLimitElement() ){
			opt.manaPlus = 0;
			opt.manaPlusLimit = m_manaEleCardInfo.materiaCardHoldCount - m_manaEleCardInfo.selectCount;
		} else {
			opt.manaPlus = m_manaEleCardInfo.materiaCardHoldCount - m_manaEleCardInfo.selectCount;
		}
		append.SetupOption( opt, setupInfo.rarity, setupInfo.elem );

		// The slider callback only rewrites the label, so m_Current keeps its initial value and
		// the buttons read the slider directly.
		m_SlideBar.Instantiate( (float)m_Current, 0.0f, (float)m_CountMax );
		m_SlideBar.SetUpdateValueCallback( UpdateCurrentValue );
	}

	private void OnButtonOK( EX2D_Button _btn )
	{
		int count = (int)m_SlideBar.GetValue();
		// An over-cap value opens a self-closing notice, and the dialog stays open without calling
		// back.
		if( count > m_CountMax ){
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton < DialogManager >.GetInstance().SetDialogInfo( DialogManager.TYPE_OK ,null
			,GameString.GetString ("PRESENT_PAGE_OVER") 	);

			// 自動で消える
			EL_Singleton < DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton < DialogManager >.GetInstance().SetOnCloseCompleteDelegate( ( _result ) =>
			{
			} );	
			return;
		}
		if ( m_onClose != null ) {
			m_onClose( Result.Ok, (int)m_SlideBar.GetValue() );
		}
	    Destroy( this.gameObject );
	}

	private void OnButtonClose( EX2D_Button _btn )
	{
		if ( m_onClose != null ) {
			// Cancel still passes the slider value, so callers must check the Result before using
			// the count.
			m_onClose( Result.Cancel, (int)m_SlideBar.GetValue() );
		}
	    Destroy( this.gameObject );
	}

	private void UpdateCurrentValue( float currentValue )
	{
		// The cast truncates the float, so 2.9 is shown as 2, which matches what the buttons
		// report.
		m_CurrentValue.text = ( (int)currentValue ).ToString();
	}

}
