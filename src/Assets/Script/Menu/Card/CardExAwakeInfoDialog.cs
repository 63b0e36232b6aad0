/*
 * Builds and runs a popup that lists a card's extra awakening slots, one CardExAwakeItem per slot,
 * stacked down under a root object. Initalize must run first, because it parents the dialog and
 * flattens the window to zero height. Open then tweens the window back to full height while it
 * creates the items and sizes the frame, title, item root and OK button from the slot count. Item
 * buttons are switched on only when the opening tween ends, and off again before the closing
 * tween. When the close finishes, the callback runs and the dialog destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CardExAwakeInfoDialog : MonoBehaviour {

	private const float DIALOG_BASE_Z = -450.0f;
	private const float DISTANCE_EXAWAKE_ITEM = 80.0f;
	private const float MERGIN_TOP_TO_TITLE = 60.0f;
	private const float MERGIN_TITLE_TO_ITEM = 50.0f;
	private const float MERGIN_TITLE_TO_ITEM_ADJUST = 10.0f;
	private const float MERGIN_ITEM_TO_BUTTON = 50.0f;
	private const float MERGIN_BUTTON_TO_BOTTOM = 15.0f;

	[SerializeField] private GameObject m_windowObj;
	[SerializeField] private exSpriteBorder m_windowSprite;
	[SerializeField] private GameObject m_okButtonObj;

	[SerializeField] private GameObject m_titleObj;
	[SerializeField] private SysFontText m_titleText;

	[SerializeField] private GameObject m_exAwakeObjRoot;
	[SerializeField] private CardExAwakeItem m_exAwakePrefab;

	[SerializeField] private GameObject m_fadeObject;

	/// <summary>
	/// Set by Open and invoked from OnCloseComplete just before the dialog object is destroyed.
	/// </summary>
	private Action m_closeCallBack;

	/// <summary>
	/// Open appends to this list without clearing it, so ClearExAwakeItemList is what removes items
	/// from an earlier Open.
	/// </summary>
	private List<CardExAwakeItem> m_exAwakeList = new List<CardExAwakeItem>();

	void Awake(){
	}

	public void Initalize( Transform parent, Vector3 _position ){
		this.transform.parent = parent;
		this.transform.localPosition = _position;

		// A y scale of zero is the starting point that the tween in Open grows to 1.
		m_windowObj.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f ); 
	}

	public void Open( SetupInfo info, Action closeCallBack ){

		m_closeCallBack = closeCallBack;

		// iTween calls OnOpenComplete by name on this object when the 0.1 second growth ends.
		iTween.ScaleTo( m_windowObj, iTween.Hash(
			"y", 1.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.1f,
			"oncomplete", "OnOpenComplete",
			"oncompletetarget", gameObject 
		)); 

		// With no skill array, every slot is drawn empty, with no cost text and its button UI off.
		if( info.exceedAwakeSkills == null ){
			// 開発中のエラー対策
			for( int i = 0; i < info.exceedAwakeSkillSlotNum; ++i ){
				CardExAwakeItem exAwake = Instantiate( m_exAwakePrefab ) as CardExAwakeItem;
				float yDis = -DISTANCE_EXAWAKE_ITEM * i;
				exAwake.transform.parent = m_exAwakeObjRoot.transform;
				exAwake.transform.localPosition = new Vector3( 0, yDis , -5.0f );
				exAwake.transform.localScale = Vector3.one;

				exAwake.SetItem( null, false );
				exAwake.ClearCostText();
				exAwake.ActivateButtonUI( false );
				exAwake.SetIndex( i );

				m_exAwakeList.Add( exAwake );
			}

		} else {
			for( int i = 0; i < info.exceedAwakeSkillSlotNum; ++i ){
				CardExAwakeItem exAwake = Instantiate( m_exAwakePrefab ) as CardExAwakeItem;

				// Skillデータがある場合はボタンを付ける
				if( i < info.exceedAwakeSkills.Length ){
					SkillData skillData = info.exceedAwakeSkills[i];
					if( skillData != null ){
						exAwake.SetItem( skillData, true );
						exAwake.SetCostUnitText();
						exAwake.SetCostText( skillData.cost, skillData.cost >= 0 );
						exAwake.SetSkillData( skillData );
						exAwake.AttachParent( this );
						exAwake.SetIndex( i );
						exAwake.SetUserCardId( info.m_userDeckData.id );
						exAwake.SetAttachedExAwakeNum( info.exceedAwakeSkills.Length );
					}

				} else {
					// スキルデータがない場合は覚醒ボールがつかない状態に & ボタン不可
					exAwake.SetItem( null, false );
					exAwake.ClearCostText();
					exAwake.ActivateButtonUI( false );
					exAwake.SetIndex( i );
					exAwake.DeactivateButton();
				}

				exAwake.SetInfo( info );

				m_exAwakeList.Add( exAwake );

				float yDis = -DISTANCE_EXAWAKE_ITEM * i;
				exAwake.transform.parent = m_exAwakeObjRoot.transform;
				exAwake.transform.localPosition = new Vector3( 0, yDis, -5.0f );
				exAwake.transform.localScale = Vector3.one;
			}
		}

		// The window is 175 units tall plus 80 per slot. For 3 slots that is 60+50+240+50+15 =
		// 415.
		float height = MERGIN_TOP_TO_TITLE + MERGIN_TITLE_TO_ITEM + DISTANCE_EXAWAKE_ITEM * info.exceedAwakeSkillSlotNum + MERGIN_ITEM_TO_BUTTON + MERGIN_BUTTON_TO_BOTTOM;

		m_windowSprite.height = height;
		m_windowSprite.Commit();

		Vector3 pos = m_okButtonObj.transform.localPosition;
		// This puts the button 15 units above the bottom edge. With a height of 415 it is at
		// -207.5 + 15 = -192.5.
		pos.y = -height * 0.5f + MERGIN_BUTTON_TO_BOTTOM;
		m_okButtonObj.transform.localPosition = pos;

		pos = m_titleObj.transform.localPosition;
		// The title sits 60 units below the top edge, so a height of 415 puts it at 147.5.
		pos.y = height * 0.5f - MERGIN_TOP_TO_TITLE;
		m_titleObj.transform.localPosition = pos;

		// pos still holds the title's y and z. The item root keeps its own x, takes the title's z,
		// and is placed 60 units below the title (87.5 for a height of 415).
		pos.x = m_exAwakeObjRoot.transform.localPosition.x;
		pos.y -= (MERGIN_TITLE_TO_ITEM + MERGIN_TITLE_TO_ITEM_ADJUST);
		m_exAwakeObjRoot.transform.localPosition = pos;

		m_titleText.Text = GameString.GetString( "STATUS_NAME_EX_AWAKE_SKILL" );
	}

	/// <summary>
	/// Only items given skill data through SetSkillData are enabled, so empty slots stay
	/// untappable.
	/// </summary>
	private void OnOpenComplete(){
		if( m_exAwakeObjRoot != null ){
			for( int i = 0; i < m_exAwakeList.Count; ++i ){
				CardExAwakeItem exAwake = m_exAwakeList[i];
				if( exAwake.HasSkilldata() ){
					exAwake.ActivateButton();
				}
			}
		}
	}

	private void OnOKButtonPressed(){
		// The buttons go off first so that no item can be tapped while the window shrinks.
		for( int i = 0; i < m_exAwakeList.Count; ++i ){
			m_exAwakeList[i].DeactivateButton();
		}
		Close();
	}

	private void Close(){
		// iTween calls OnCloseComplete by name when the 0.2 second shrink ends.
		iTween.ScaleTo( m_windowObj, iTween.Hash(
			"y", 0.0f,
			"islocal", true,
			"time", 0.2f,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject, 
			"easetype", iTween.EaseType.easeInOutQuad
		)); 

		if( m_fadeObject != null ){
			iTween.ColorTo( m_fadeObject,
			               iTween.Hash( "a", 0
			                           , "time", 0.3f
			                           , "easetype", iTween.EaseType.easeInOutQuad
			              ) );
		}
	}


	private void OnCloseComplete(){
		if( m_closeCallBack != null ){
			m_closeCallBack();
		}
		GameObject.Destroy( this.gameObject );
	}

	public void ClearExAwakeItemList(){
		if( m_exAwakeList == null ){
			return;
		}
		foreach( var item in m_exAwakeList ){
			GameObject.Destroy( item.gameObject );
		}
		m_exAwakeList.Clear();
	}

}
