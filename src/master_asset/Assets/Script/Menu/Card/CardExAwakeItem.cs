/*
 * Extends the awakening slot with cost text, highlight and shadow visuals, and a second button
 * whose enabled state callers switch. Callers pass in the slot index, card id, setup info and
 * skill data through setters. A tap checks whether the card may be edited in the current context.
 * It then opens either an OK/cancel dialog wired to an ExAwakeDialog or a plain OK dialog that
 * shows the skill text.
 */
using UnityEngine;

public class CardExAwakeItem : CardAwakeItem
{
    [SerializeField]
    private EX2D_Button m_ButtonExAwake;

	[SerializeField] private GameObject m_highlightObj;
	[SerializeField] private GameObject m_shadowObj;
	[SerializeField] private GameObject m_costObj;
	[SerializeField] private SysFontText m_unitText;
	[SerializeField] private SysFontText m_valueText;

	int m_index;
	long m_baseUserCardId;

    /// <summary>
    /// This is separate from the base class's skill field. Only SetSkillData sets it, and
    /// HasSkilldata and the tap handler read it.
    /// </summary>
    SkillData m_ownSkillData;

    public SkillData SkillData { get { return m_ownSkillData; } }

    CardExAwakeInfoDialog m_parentDialog;

	SetupInfo m_info;

	/// <summary>
	/// The length of the card's extra skill array, null entries included, passed on to
	/// ExAwakeDialog.
	/// </summary>
	private int m_attachedExAwakeNum;

    public override void SetItem( SkillData awakeSkill, bool isOn )
    {
        // The base call measures the text and may shorten it. This override then restores the full
        // text and trims it again by scale.
        base.SetItem( awakeSkill, isOn );

        if( awakeSkill == null )
        {
            return;
        }

        int minusNum = 2;

        int txtLen = awakeSkill.text.Length;
        string text = awakeSkill.text;

        sysFontText.Text = text;
        sysFontText.UpdateText();

        // Each pass drops one more character and appends "...". For example, a 10-character text
        // tries its first 8 characters, then 7, and so on down to 1. Once minusNum reaches 10, the
        // full text is put back and the loop stops.
        while( true )
        {
            // After UpdateText, the loop treats the text's y scale as the height that must stay at
            // or below 50.
            if( sysFontText.transform.localScale.y > 50.0f )
            {

                text = awakeSkill.text.Substring(0, txtLen - minusNum) + "...";
                sysFontText.Text = text;
				sysFontText.UpdateText();

                minusNum++;
                
                if(minusNum >= txtLen){
					sysFontText.Text = awakeSkill.text;
                    //サイズオーバー状態で強制ストップ
                    break;
                }
            }else{
                break;
            }
        }
    }

	public void SetInfo( SetupInfo info ){
		m_info = info;
	}

	// アタッチされている覚醒ボールの数
	public void SetAttachedExAwakeNum( int num ){
		m_attachedExAwakeNum = num;
	}

	public void SetIndex( int index )
	{
		m_index = index;
	}

	public void SetUserCardId( long id ){
		m_baseUserCardId = id;
	}

	// 親を取っておく
	public void AttachParent( CardExAwakeInfoDialog _dialog )
	{
		m_parentDialog = _dialog;
		if( m_parentDialog != null )
		{
		}
	}

	public void SetSkillData( SkillData skillData ){
		m_ownSkillData = skillData;
	}

	public bool HasSkilldata(){
		return m_ownSkillData != null;
	}

	public void ActivateCostUI( bool isActive ){
		m_costObj.SetActive( isActive );
	}

	// ボタンの表示を変更
	public void ActivateButtonUI( bool isActive ){
		// Unlike ActivateButton and DeactivateButton, this also shows or hides the highlight and
		// shadow.
		m_highlightObj.SetActive( isActive );
		m_shadowObj.SetActive( isActive );
		SwitchButtonActivation( isActive );
	}

	// 点滅の処理
	public void ActivateButton(){
		SwitchButtonActivation( true );
	}

	// 点滅の処理
	public void DeactivateButton(){
		SwitchButtonActivation( false );
	}

	public void SwitchButtonActivation( bool active ){
		m_ButtonExAwake.ButtonEnable = active;
	}

	public void SetCostUnitText(){
		m_unitText.Text = GameString.GetString( "CARD_COST" );
	}

	public void SetCostText( int cost, bool isPlus ){

		// The sign comes from isPlus and the digits from the absolute value. Cost -3 with isPlus
		// false gives "-3", and cost 5 with isPlus true gives "+5".
		string unit = isPlus ? "+" : "-";

		string str = unit + System.Math.Abs( cost ).ToString();

		m_valueText.Text = str;
	}

	public void ClearCostText(){
		m_unitText.Text = string.Empty;
		m_valueText.Text = string.Empty;
	}
    private void OnButtonReleased()
    {
		if(m_ownSkillData == null){
			return;
		}

		if( !EL_Singleton<DialogManager>.IsValid() ){
            return;
        }
        
        if( !EL_Singleton<GameManager>.IsValid() ){
            return;
        }

		// The dialog prefab is created before the edit check. Its ExAwakeDialog component is
		// configured only when editing is allowed.
		GameObject dialog = Instantiate( Resources.Load( "Prefabs/EditCard/Decompo/ExAwakeDialog" ) ) as GameObject;

		// 今見てるのが自分のカードかどうか、分解でなくて強化かどうか、編集中かどうか、などなど自分に関係して編集が可能かどうかチェック
		bool feasible = true;

		// 詳細でボタンを消した方が簡潔
		if ( EL_Singleton<PlayersStatus>.GetInstance().detachStatus != (int)PlayersStatus.DETACH_STATUS.ENABLE ) feasible = false;
		// Along with the detach check above, editing is refused outside the deck and card main
		// scenes, in view-only mode, and for a friend's card.
		if ( EL_Singleton<GameManager>.GetInstance().GetCurrentScene() != GameManager.SceneState.CARD_DECK &&
		     EL_Singleton<GameManager>.GetInstance().GetCurrentScene() != GameManager.SceneState.CARD_MAIN ) feasible = false;

		EditCardManager editCardManager = EL_Singleton<EditCardManager>.GetInstance();
		if(editCardManager != null)if (editCardManager.statusViewType == EditCardManager.CardViewType.ONLY_VIEW) feasible = false;

		// フレンド貰ったバージョンのチェック
		if (m_info != null)if (m_info.race == (int)Consts.CARD_RACE.FRIEND) feasible = false;

        DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
        if( dialogManager == null )
        {
            return;
        }

		// If the card has an ex-awake supporter, its effect string fills the argument before the
		// skill text. Otherwise that argument is empty.
		string exAwakeSupporterStr = string.Empty;
		if (m_info.m_userDeckData.HasExAwakeSupporter()){
			exAwakeSupporterStr = GameString.GetString("EX_AWAKE_SUPPORTER_EFFECT");
		}

		if (feasible){
	        dialogManager.SetDialogInfo( (int)(DialogManager.DIALOG_TYPE.OK_CANCEL),
	                                    exAwakeSupporterStr, m_ownSkillData.text );

			ExAwakeDialog component = dialog.GetComponent<ExAwakeDialog>();
			component.SetSkillData( m_ownSkillData );
			component.SetIndex( m_index );
			component.SetBaseUserCardId( m_baseUserCardId );
			component.SetAttachedExAwakeNum( m_attachedExAwakeNum );
		}
		else {
			dialogManager.SetDialogInfo( (int)(DialogManager.DIALOG_TYPE.OK_CLOSE),
			                            exAwakeSupporterStr, m_ownSkillData.text );
		}

        dialogManager.SetOnCloseCompleteDelegate( OnCloseDelegate );

        // The handler unsubscribes itself when it runs, so each tap adds one subscription that
        // lasts until that dialog closes.
        dialogManager.OnCloseDialogEvent += OnSkillTextDialogClosed;
    }

    void OnSkillTextDialogClosed(){
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= OnSkillTextDialogClosed;
    }


    void OnCloseDelegate( int _result )
    {
        if( _result == 0 )
        {
        }
    }

}
