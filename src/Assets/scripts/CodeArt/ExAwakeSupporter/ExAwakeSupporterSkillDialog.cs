using UnityEngine;

/// <summary>
/// 援護キャラ(覚醒サポーター)の情報ダイアログ.
/// 援護キャラのスキルと、スキルが発動するまでの条件を表示する.
/// </summary>
public class ExAwakeSupporterSkillDialog : DialogBase
{
	[SerializeField] private SysFontText m_skillNameText = null;
	[SerializeField] private SysFontText m_skillText = null;
	[SerializeField] private SysFontText m_summonConditionText = null;

	/// <summary>
	/// 表示する援護キャラを設定する.
	/// </summary>
	public void Setup( ExAwakeSupporter exAwakeSupporter )
	{
		SkillData skillData = exAwakeSupporter.GetSpSkillData();
		m_skillNameText.Text = ( skillData != null ) ? skillData.name : string.Empty;
		m_skillText.Text = ( skillData != null ) ? skillData.text : string.Empty;
		m_summonConditionText.Text = exAwakeSupporter.GetSummonConditionText();
	}

	///<summary>
	/// OKボタンが押された時のイベント処理
	///</summary>
	private void OnOKButtonPressed()
	{
		if( state != STATE_WAIT )
		{
			return;
		}
		Close( DialogManager.RESULT_YES );
	}
}
