/*
 * Places a world-map shop icon from shop data and, when pressed, opens the event item shop popup
 * while swipe is disabled and the menu is masked. InitializeForItemShopIcon must run first, since
 * it stores the data and both callbacks that OnButtonPressed relies on. A press disables the
 * button's touch, runs the pressed callback and opens the popup. The popup's close callback then
 * runs the closed callback, re-enables touch, hides the new badge, re-enables swipe and fades the
 * mask back in.
 */
using System;
using UnityEngine;

public class WorldItemShopIconController : WorldChangeSceneIconController
{
	[SerializeField]
	private GameObject m_newIconObject;

	private WorldItemShopData m_data;
	private Action m_onPressedDelegate;
	private Action m_onClosedDelegate;

	private readonly string ICON_ROOT_PATH = "contest";

	public void InitializeForItemShopIcon(WorldItemShopData _data, Transform _parent, Action onPressed, Action onClosed)
	{
		m_data = _data;
		// With null data the button is hidden and no callbacks are stored, so OnButtonPressed
		// returns at its first check.
		if (m_data == null)
		{
			ButtonCtrl.gameObject.SetActive(false);
			return;
		}

		Transform tr = transform;
		tr.parent = _parent;
		Vector3 pos = tr.localPosition;
		pos.x = m_data.x;
		pos.y = m_data.y;
		pos.z = -100;
		tr.localPosition = pos;
		tr.localScale = Vector3.one;

		// Only a flag value of exactly 1 shows the badge; any other value hides it.
		bool isNewIconActive = m_data.newIconFlg == 1;
		this.SetNewIconActive(isNewIconActive);

		m_onPressedDelegate = onPressed;
		m_onClosedDelegate = onClosed;

		// For example, an img of "abc" gives "contest/icon/abc.png".
		string fileName = string.Format("{0}/icon/{1}.png", ICON_ROOT_PATH, m_data.img);
		const int ResourceType = 4;
		this.Initialize(ResourceType, fileName);
	}

	void SetNewIconActive(bool isActive)
	{
		if (m_newIconObject != null)
		{
			m_newIconObject.SetActive(isActive);
		}
	}

	protected override void OnButtonPressed()
	{
		if (m_data == null || ButtonCtrl == null)
		{
			return;
		}
		if (ButtonCtrl.IsForceDisableTouch || !ButtonCtrl.IsEnableTouchAction)
		{
			return;
		}

		// Touch stays disabled while the popup is open and is re-enabled only inside the close
		// callback below.
		ButtonCtrl.DisableTouch();

		if (m_onPressedDelegate != null)
		{
			m_onPressedDelegate();
		}

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);

		GameObject obj = Instantiate( Resources.Load("Prefabs/Event/Common/EventItemShop") ) as GameObject;
		obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		obj.transform.localPosition = new Vector3(0f, 0f, -500);
		obj.transform.localScale = Vector3.one;

		EventItemShopController ctrl = obj.GetComponent<EventItemShopController>();
		// The EventShopData passed to the close callback is not used here.
		ctrl.Setup( m_data.shopId, delegate(EventShopData eventshopData) {

			if (m_onClosedDelegate != null)
			{
				m_onClosedDelegate();
			}

			ButtonCtrl.EnableTouch();
			this.SetNewIconActive(false);

			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
			EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);

		} );
	}
}
