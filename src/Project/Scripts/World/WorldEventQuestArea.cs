/*
 * Positions a quest-area or event-portal marker from its data, hides its icon until an image
 * request for it returns, then enables the button. Both SetInfo overloads set IsEnable; the first
 * stores area data and a handler taking it, and the second switches to portal mode with a
 * no-argument handler. On a press, the area handler receives the stored data if one is set, and
 * the portal handler runs only in portal mode. Unlike WorldEventArea, the handlers stay set across
 * presses.
 */
using UnityEngine;
using System;

/// <summary>
/// ワールド用スプライト
/// </summary>
public class WorldEventQuestArea : MonoBehaviour
{
	/// <summary>
	/// Depth for quest areas; the portal overload uses -100 instead.
	/// </summary>
	private const float AREA_POS_Z = -50;

	[SerializeField] private exSprite m_spriteName = null;
	[SerializeField] private EX2D_Button m_buttonIcon = null;
    [SerializeField] private GameObject m_areaIcon = null;

	public bool IsEnable { private set; get; }
	private AreaData m_areaData = null;
	private bool m_isEventPortal = false;
	
	private void Awake(){
		// Stays false until a SetInfo call.
		IsEnable = false;
	}

	private event Action<AreaData> onPressHandle;
	private event Action			onPressPortalHandle;

	public void SetInfo( int _index, AreaData _data, Action<AreaData> _onPressHandle)
	{
		m_areaData = _data;
		// Plain assignment replaces any earlier handler rather than adding to it.
		onPressHandle = _onPressHandle;
		IsEnable = true;

		gameObject.transform.localPosition = new Vector3( m_areaData.x, m_areaData.y, AREA_POS_Z );

		m_areaIcon.SetActive(false);

		string[] pathArray = new string[] {VoteUtils.GetEventQuestAreaIconPath(m_areaData.iconImg)};
		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (int result, Texture2D[] texList) => {

			// A negative result leaves the icon hidden.
			if (result < 0) return;
			
			// An empty list still shows the icon with its existing texture.
			if (texList.Length > 0) {
				m_areaIcon.GetComponent<Renderer>().material.mainTexture = texList[0];
			}
			m_areaIcon.SetActive(true);

		}, 0, false);

		SetButtonEnable(IsEnable);
	}

    public void SetInfo(DataRequestAction.EventPortalAreaData data, Action _onPressHandle)
	{
		onPressPortalHandle = _onPressHandle;
		m_isEventPortal = true;
		IsEnable = true;

		gameObject.transform.localPosition = new Vector3((float)data.x, (float)data.y, -100);

		m_areaIcon.SetActive(false);

		// The portal's icon name has ".png" appended before the path is built.
		string[] pathArray = new string[] {VoteUtils.GetEventQuestAreaIconPath(data.ic + ".png")};
		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (int result, Texture2D[] texList) => {

			if (result < 0) return;
			
			if (texList.Length > 0) {
				m_areaIcon.GetComponent<Renderer>().material.mainTexture = texList[0];
			}
			m_areaIcon.SetActive(true);

		}, 0, false);

		SetButtonEnable(IsEnable);
	}

	public void SetButtonEnable(bool isEnable){
		// The button reference is optional, so this is a no-op when it is unset.
		if( m_buttonIcon != null ){
			m_buttonIcon.ButtonEnable = isEnable;
		}
	}
	
	private void OnPressedButton( EX2D_Button button )
	{
		if (onPressHandle != null){
			onPressHandle(m_areaData);
		}

		if (m_isEventPortal && onPressPortalHandle != null) {
			onPressPortalHandle();
		}
	}
}
