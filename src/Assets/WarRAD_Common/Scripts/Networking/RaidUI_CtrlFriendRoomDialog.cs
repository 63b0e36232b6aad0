/*
 * A dialog placed under a raid portal that offers buttons to make a friend room, join one, or
 * close. Initialize parents it to the portal, stores three callbacks and plays a vertical opening
 * animation. The make and join handlers disable all three buttons before running their callback.
 * The close handler runs its callback once, then shrinks the window and destroys the object when
 * the animation ends.
 */
using UnityEngine;

public class RaidUI_CtrlFriendRoomDialog : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_Button_MakeRoom;
	[SerializeField]
	private EX2D_Button m_Button_JoinRoom;
	[SerializeField]
	private EX2D_Button m_Button_Close;

	/// <summary>
	/// Set only in Initialize, so Initialize must run before anything that relies on the portal.
	/// </summary>
	private RaidPortal m_Portal;

	private QuestData m_QuestData;
	private Calculator m_Calculator;

	private System.Action OnPressedMakeRoomBtnAct = null;
	private System.Action OnPressedJoinRoomBtnAct = null;

	private System.Action OnPressedCloseBtn = null;


	private void Awake()
	{
		if (m_Button_MakeRoom == null
			|| m_Button_JoinRoom == null
			|| m_Button_Close == null)
		{
			return;
		}
	}

	public void Initialize( RaidPortal _portal
							, System.Action _makeBtnAction
							, System.Action _joinBtnAction
							, System.Action _OnCloseAction )
	{
		m_Portal = _portal;

		//	自分をポータル配下に配置。
		Transform t_target = transform;
		t_target.parent = m_Portal.transform;
		// Vector3.back is (0, 0, -1), so the dialog sits 410 units along negative local z from the
		// portal.
		t_target.localPosition = Vector3.back * 410.0f;
		// Local scale becomes (1, 0, 1), which flattens the dialog so the ScaleTo below can open
		// it by growing y back to 1.
		t_target.localScale = ( Vector3.one - Vector3.up );
		

		OnPressedMakeRoomBtnAct = _makeBtnAction;
		OnPressedJoinRoomBtnAct = _joinBtnAction;
		OnPressedCloseBtn = _OnCloseAction;
		

		iTween.ScaleTo( gameObject
						, iTween.Hash( "y", 1.0f
										, "time", 0.3f
										, "delay", 0.1f
										, "islocal", true
										, "easetype", iTween.EaseType.easeInOutBack ) );

	}

	/// <summary>
	/// Shrinks y to 0 over 0.3 s after a 0.1 s delay. iTween then calls OnCompleteCloseAnim on this
	/// object with _act, so _act runs only after the animation has finished.
	/// </summary>
	public void CloseWindow( System.Action _act )
	{
		iTween.ScaleTo( gameObject
						, iTween.Hash( "y", 0.0f
										, "time", 0.3f
										, "delay", 0.1f
										, "islocal", true
										, "easetype", iTween.EaseType.easeInOutBack
										, "oncompletetarget", gameObject
										, "oncomplete", "OnCompleteCloseAnim"
										, "oncompleteparams", _act ) );
	}

	private void OnCompleteCloseAnim( System.Action _act )
	{
		if( _act != null )
		{
			_act.Invoke();
		}
	}

//-- Event ---------------------------------
	private void OnPressedMakeFriendRoomButton( EX2D_Button _button )
	{
		// Disabling every button first stops a second press from firing another action; they stay
		// disabled until SetEnableButtons(true) is called.
		SetEnableButtons(false);

		if( OnPressedMakeRoomBtnAct != null )
		{
			OnPressedMakeRoomBtnAct();
		}
	}
	private void OnPressedJoinFriendRoomButton( EX2D_Button _button )
	{
		SetEnableButtons(false);

		if( OnPressedJoinRoomBtnAct != null )
		{
			OnPressedJoinRoomBtnAct();
		}
	}

	private void OnPressedClose()
	{
		//	終了アニメーション
		if (OnPressedCloseBtn != null)
		{
			OnPressedCloseBtn();
			// Clearing the callback means repeated close presses run it at most once, but each
			// press still starts a close animation.
			OnPressedCloseBtn = null;
		}
		CloseWindow(() =>
							{
								//	Close後、自身消滅
								Destroy(gameObject);
							}
		);
	}

	public void SetEnableButtons( bool _isEnabled )
	{
		m_Button_JoinRoom.ButtonEnable	= _isEnabled;
		m_Button_MakeRoom.ButtonEnable	= _isEnabled;
		m_Button_Close.ButtonEnable		= _isEnabled;
	}
}
