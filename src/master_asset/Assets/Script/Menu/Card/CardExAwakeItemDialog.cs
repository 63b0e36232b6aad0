/*
 * Shows a popup with one extra awakening item, built from the first entry of the setup info's
 * awakeSkills. Awake attaches the dialog under the GUI manager at z -450. Setup fills in the
 * title, notice and item, and Open grows the window's height from zero. Pressing OK shrinks the
 * window to nothing; then the close action runs and the object is destroyed.
 */
using UnityEngine;
using System;

public class CardExAwakeItemDialog : MonoBehaviour {

	private const float OFFSET_X = -46.0f;
	private const float OFFSET_Z = -5.0f;
	[SerializeField] private EX2D_Button m_buttonOK;
	[SerializeField] private SysFontText m_title;
	[SerializeField] private SysFontText m_text;

	[SerializeField] private GameObject m_exAwakeRoot;

	[SerializeField] private GameObject window;
	[SerializeField] private exSpriteBorder Frame;

	private SetupInfo m_info;

	private Action m_onCloseComplete;

	public void SetOnCloseCompleteAction( Action _act ){
		m_onCloseComplete = _act;
	}

	//***************************************************************
	//***************************************************************
	// MonoBehaviour
	//***************************************************************
	//***************************************************************
	private void Awake()
	{
		// This runs in Awake, so the GameManager instance and its GuiManager must already exist
		// when the prefab is instantiated.
		this.gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		this.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);
	}

	//***************************************************************
	//***************************************************************
	// public methods
	//***************************************************************
	//***************************************************************
	public void Setup( SetupInfo info )
	{
		m_title.Text = GameString.GetString( "CARD_EX_AWAKE_ITEM_DIALOG_TITLE" );
		m_text.Text = GameString.GetString( "CARD_EX_AWAKE_ITEM_DIALOG_NOTICE" );

		// With an ex-awake supporter, the notice is hidden and the title shows the supporter
		// effect string instead.
		if (info.m_userDeckData.HasExAwakeSupporter()){
			m_text.gameObject.SetActive(false);
			m_title.Text = GameString.GetString( "EX_AWAKE_SUPPORTER_EFFECT" );
		}

		m_info = info;
		if( m_info == null )
		{
			return;
		}

		SkillData[] skillDatas = m_info.awakeSkills;
		// A null or empty awakeSkills array leaves the dialog with no item.
		if( skillDatas == null || skillDatas.Length <= 0 )
		{
			return;
		}

		// Only the first skill is shown, however many the array holds.
		UnityEngine.Object Obj = Resources.Load( "Prefabs/Card/ExAwakeItem" );
		GameObject createdObj = GameObject.Instantiate( Obj ) as GameObject;
		createdObj.transform.parent = m_exAwakeRoot.transform;
		createdObj.transform.localPosition = new Vector3( OFFSET_X, 0.0f, OFFSET_Z );
		createdObj.transform.localScale = Vector3.one;
		CardExAwakeItem cardExAwake = createdObj.GetComponent<CardExAwakeItem>();
		
		cardExAwake.SetItem( skillDatas[0], true );
		cardExAwake.ActivateButtonUI( true );
		// SetSkillData makes HasSkilldata true, so the item's tap opens its dialog. SetIndex,
		// SetUserCardId and SetAttachedExAwakeNum are not called here, so those fields stay at 0.
		cardExAwake.SetSkillData( skillDatas[0] );
		cardExAwake.SetCostUnitText();

		// A cost of 0 counts as positive and is shown as "+0".
		cardExAwake.SetCostText( skillDatas[0].cost, skillDatas[0].cost >=0 );
		cardExAwake.SetInfo( m_info );
	}

	private void OnOKButtonPressed()
	{
		Close();
	}

	public void Open(){

		window.SetActive(true);
		// The window starts flat, and the 0.3 second tween grows it to full height.
		window.transform.localScale = new Vector3(1.0f, 0.0f , 1.0f);
		
		iTween.ScaleTo(window, iTween.Hash("y", 1.0f ,
		                                   "islocal", true,
		                                   "easetype", iTween.EaseType.easeInOutQuad,
		                                   "time", 0.3f ,
		                                   "oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject
		                                   ));
	}

	private void Close()
	{
		// Unlike Open, this tween scales all three axes to zero, over 0.2 seconds.
		iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero ,
		                                   "islocal", true,
		                                   "time", 0.2f,
		                                   "oncomplete", "OnCloseComplete", "oncompletetarget", this.gameObject
		                                   ));
	}




	//***************************************************************
	//***************************************************************
	// private methods
	//***************************************************************
	//***************************************************************
	private void OnCloseComplete(){
		// The close action runs before the object is destroyed.
		if( m_onCloseComplete != null ){
			m_onCloseComplete();
		}
		GameObject.Destroy( this.gameObject );
	}


}
