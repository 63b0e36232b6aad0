/*
 * Drives one row of the move list. Setup stores the team and press callback, sets the portrait
 * texture, grays the portrait or shows the clear icon by team state, and enables the move button
 * only for a selectable team other than the player's. SetInputEnalbe reapplies that rule under an
 * input flag. PlayAnimation turns the button off for the boss appearance, and Update restores the
 * stored input state when the animation stops.
 */
using System;
using UnityEngine;

public class DieEventMoveItem : MonoBehaviour
{

	public const string EFFECT_APPEAR_MOVEITEM_BOSS = "Prefabs/Event/Die/Effect/DieEventMoveItem_H_Boss_EFFECT";

	#region Inspector properties
	[SerializeField] private GameObject m_rootObject = null;
	[SerializeField] private EX2D_Button m_moveButton = null;
	
	[SerializeField] private Renderer m_teamRender = null;

	[SerializeField] private GameObject m_clearIcon = null;

	[SerializeField] private GameObject m_isNowObject = null;

	[SerializeField] private Animation m_anim = null;

	[SerializeField] private EventNotify eventNotify = null;
	#endregion

	#region Private fields
	private bool m_isMyTeam;
	private DieEventTeamData m_teamData;
    private Action<DieEventTeamData> m_onPressButon;
	private bool m_isAnimPlaying = false;
	private bool m_isInputEnable = true;
	#endregion

	#region Public methods
		public void Initialize()
		{

		}

		public void Setup(DieEventTeamData teamData, Texture2D charaTex, bool isMyTeam, System.Action<DieEventTeamData> onPressButton)
		{
			if (teamData == null) {
				return;
			}
			m_isMyTeam = isMyTeam;
			m_teamData = teamData;
			
			m_onPressButon = onPressButton;

			bool isActiveButton = true;

			// States 1 and 2 clear this flag, which is the only case where the move button can be
			// on. Other states gray the portrait. For example, state 2 on another team gives an
			// enabled button, no gray and the clear icon.
			if (teamData.state == 1 || teamData.state == 2) {
				isActiveButton = false;
			}
				
			if (m_teamRender != null) {
                m_teamRender.material.mainTexture = charaTex;
				if (isActiveButton) {
                	DieEventUtils.SetRendererColor (m_teamRender, Color.gray);
				}
				
				if (teamData.state == 2 || teamData.state == 3) {
					m_clearIcon.SetActive(true);
				}
			}
			
			_SetActiveMoveButton (!isActiveButton && !m_isMyTeam);
			_SetActiveNowObject (m_isMyTeam);
		}

	#endregion
	
	#region Untiy callbacks
		
		private void Update ()
		{
			// Once the appearance animation stops, this reapplies the last input flag, except on
			// the player's own row.
			if( m_isAnimPlaying && m_anim != null && m_anim.isPlaying == false && m_isMyTeam == false)
			{
				m_isAnimPlaying = false;
				if (m_teamData != null) {
					SetInputEnalbe (m_isInputEnable);
				}
			}
		}

	#endregion

		private void OnDestroy()
		{
			this.gameObject.SetActive (false);
		}
	#region Private methods

    private void OnPressedMoveButton(EX2D_Button button)
    {
        if (m_onPressButon != null) {
            m_onPressButon(m_teamData);                
        }
    }

	// 入力の有効無効
	public void SetInputEnalbe( bool isEnable )
	{
		m_isInputEnable = isEnable;
		bool isActiveButton = true;
		
		if (m_teamData.state == 1 || m_teamData.state == 2) {
			isActiveButton = false;
		}

		// The rule is the same as in Setup: the button turns on only when isEnable is true, the
		// state is 1 or 2 and the row is not the player's.
		_SetActiveMoveButton ((isActiveButton || m_isMyTeam) ? false : isEnable);
	}

	public void PlayAnimation()
	{
		if (m_anim != null) {
			m_anim.Play();
			m_isAnimPlaying = true;

			eventNotify.AttachNotifyObject (this.gameObject, false);
			
			_SetActiveMoveButton (false);

			GameObject prefab = (GameObject)Instantiate(UnityEngine.Resources.Load(EFFECT_APPEAR_MOVEITEM_BOSS));
			prefab.transform.parent = this.gameObject.transform;
			prefab.transform.localPosition = Vector3.zero;
		}
	}

	// 移動ボタン表示・非表示
	private void _SetActiveMoveButton( bool isActive )
	{
		if (m_moveButton != null) {
            m_moveButton.ButtonEnable = isActive;
		}
	}

	// 現在の位置にいることを示すオブジェクト
	private void _SetActiveNowObject( bool isActive )
	{
		if (m_isNowObject != null) {
			m_isNowObject.SetActive(isActive);
		}
	}

	// AEV連携ユーティリティ
	private void OnRecvValueString(string value)
	{
		if (string.IsNullOrEmpty (value)) {
			return;
		}
		
		// The value is split on '|', and each piece beginning with "SE" is passed to
		// AEVCommonFunc.PlaySE.
		string[] args = value.Split ('|');
		
		foreach (string str in args) {
			if (str.IndexOf ("SE") == 0) {
				AEVCommonFunc.PlaySE(str);
			}
		}
	}

	#endregion
}
