/*
 * Shows one awakening skill slot: its text, an active or faded state, and an awake ball loaded
 * from Resources. If the text needs more than 54 units of height, it is cut with an ellipsis and
 * the tap button is enabled. A tap then opens a basic OK dialog with the full text, and only one
 * such dialog can be open at a time.
 */
using UnityEngine;

public class CardAwakeItem : MonoBehaviour
{
	[SerializeField]
	protected SysFontText sysFontText;
	
	[SerializeField]
	private GameObject m_awakeBallParent;
	
    [SerializeField]
    private EX2D_Button m_button;

    private SkillData m_skillData;

    private GameObject m_skillDetailDialog;

    private CardAwakeBall m_awakeBall;
	/// <summary>
	/// Text that fits in 54 units of height is shown whole with tapping off. Taller text is
	/// shortened and tapping is turned on, so the full text can still be reached.
	/// </summary>
	public virtual void SetItem( SkillData awakeSkill, bool isOn)
	{
		m_skillData = awakeSkill;
		
		int preSize_x;
		int preSize_y;
		string str = awakeSkill == null ? string.Empty : awakeSkill.text;
		
		sysFontText.GetPreBoundsSize(str , out preSize_x, out preSize_y);
		
		if(preSize_y <= 54)
		{
			sysFontText.Text = awakeSkill == null ? string.Empty : awakeSkill.text;
			if( this.m_button != null )
			{
				m_button.ButtonEnable = false;
			}
		}
		else
		{
			if( this.m_button != null )
			{
				m_button.ButtonEnable = true;
			}

			Utils.AdjustLongSysFontTextWithEllipsis(sysFontText,str,54);
		}
		
		if( isOn )
		{
			sysFontText.FontColor = Color.white;
		}
		else
		{
			// Inactive slots keep white text at half opacity.
			sysFontText.FontColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}

		UnityEngine.Object ballPrefab = Resources.Load("Prefabs/Card/CardAwakeBall");
		// Each call instantiates a new ball under m_awakeBallParent.
		GameObject ballObj = (GameObject)Instantiate(ballPrefab);
		
		ballObj.transform.parent = m_awakeBallParent.transform;
		ballObj.transform.localPosition = Vector3.zero;
		ballObj.transform.localScale = Vector3.one;
		
        // Only the ball's direct children take the parent's layer.
        foreach( Transform child in ballObj.transform ){
			child.gameObject.layer = m_awakeBallParent.layer;
		}
        
        m_awakeBall = ballObj.GetComponent<CardAwakeBall>();
        m_awakeBall.SetBall(awakeSkill, isOn);
	}
    
    private void OnButtonReleased()
    {
        if(m_skillData == null){
            return;
        }
        
        if( !EL_Singleton<DialogManager>.IsValid() ){
            return;
        }
        
        if( !EL_Singleton<GameManager>.IsValid() ){
            return;
        }
        
        //ダイアログ表示中は処理なし
        if(m_skillDetailDialog != null){
            return;
        }
        
        m_skillDetailDialog = Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic")) as GameObject;

        DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
        if( dialogManager == null )
        {
            return;
        }
        
        dialogManager.SetDialogInfo((int)DialogManager.DIALOG_TYPE.OK_CLOSE,
        string.Empty, m_skillData.text, true);
        
        dialogManager.SetOnCloseCompleteDelegate(
            (_result) =>
            {
                m_skillDetailDialog = null; 
            }
        );
    }
	public void SetEnableTap(bool isEnable)
	{
		if( this.m_button != null )
		{
			m_button.ButtonEnable = isEnable;
		}
	}
    
    /// <summary>
    /// SetItem must run first, because it assigns m_awakeBall. This method changes only z.
    /// </summary>
    protected void SetAwakeBallPosZ( float posZ )
    {
        Vector3 pos = m_awakeBall.transform.localPosition;
        m_awakeBall.transform.localPosition = new Vector3( pos.x,pos.y,posZ );
    }
}
