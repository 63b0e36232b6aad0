/*
 * Shows a confirmation panel with the team leader's message. It opens by tweening its vertical
 * scale from 0 to 1 over 0.2 seconds. The OK handler disables the move button and shrinks the
 * panel over 0.3 seconds; when that completes, it runs the close callback and destroys itself.
 */
using System;
using UnityEngine;

public class DieEventMoveConfirmDialog : MonoBehaviour
{
	[SerializeField] private GameObject m_objectRoot;
	[SerializeField] private EX2D_Button m_moveButton;
	[SerializeField] private SysFontText m_charaCommentText;

	private System.Action m_onCloseAct;
	
	private DieEventTeamData m_teamData;

	public void Initialize(DieEventTeamData teamData,System.Action onCloseAct)
	{

		m_teamData = teamData;

		m_onCloseAct = onCloseAct;

		m_charaCommentText.Text = teamData.leaderMsg;

		// 演出開始
		Vector3 tmpScale = m_objectRoot.transform.localScale;
		tmpScale.y = 0.0f;
		m_objectRoot.transform.localScale = tmpScale;

		iTween.ScaleTo( m_objectRoot,iTween.Hash("y",1.0f, "time", 0.2f,"easetype",iTween.EaseType.easeOutQuad));
	}

	private void _Close()
	{
		_SetAllButtonEnable( false );

		// 縮小
		iTween.ScaleTo( m_objectRoot,iTween.Hash("y",0.0f, "time", 0.3f,"easetype",iTween.EaseType.easeOutQuad,"oncomplete","_OnCloseComplete","oncompletetarget",gameObject));
	}

	private void _OnCloseComplete()
	{
		if(m_onCloseAct != null){
			m_onCloseAct();
		}
		// The callback runs before Destroy, so the caller is notified while this object still
		// exists.
		Destroy(gameObject);
	}

	// Button入力判定のセット
	private void _SetAllButtonEnable(bool isEnable)
	{
		m_moveButton.ButtonEnable = isEnable;
	}

	private void OnPressedOKButton()
	{
		_Close();
	}
}
