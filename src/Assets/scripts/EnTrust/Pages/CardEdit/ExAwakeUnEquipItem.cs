using UnityEngine;
using System;

/// <summary>
/// 北斗一子相伝でない強化わざを付けた
/// カードを見た時に出る強化わざ発動条件の１項目
/// </summary>
public class ExAwakeUnEquipItem : CardAwakeItem
{
	/// <summary>
	/// 強化わざ選択時選択を受け付けるボタン
	/// </summary>
	[SerializeField]
	private EX2D_Button m_ButtonExAwake;
	
	/// <summary>
	/// コスト表示物
	/// </summary>
	[SerializeField]
	private GameObject m_costObj;
	
	/// <summary>
	/// コスト単位表示テキスト
	/// </summary>
	[SerializeField]
	private SysFontText m_unitText;
	
	/// <summary>
	/// コスト数値テキスト
	/// </summary>
	[SerializeField]
	private SysFontText m_valueText;
	
	/// <summary>
	/// 強化わざ選択時に選択された強化わざテキスト
	/// </summary>
	[SerializeField]
	private SysFontText m_exAwakeCardNameText;
	
	/// <summary>
	/// チェックアイコン表示物
	/// </summary>
	[SerializeField]
	private GameObject m_checkIcon;

	private bool m_isSelected;

	private CardExAwakeUnEquipDialog m_owner;

	/// <summary>
	///	選択されているかどうか 
	/// </summary>
	public bool IsSelected
	{
		get{return m_isSelected;}
	}

	public void DeactivateButton()
	{
		SwitchButtonActivation(false);
	}

	/// <summary>
	/// ボタンのオンオフ切り替え
	/// </summary>
	public void SwitchButtonActivation(bool active)
	{
		m_ButtonExAwake.ButtonEnable = active;
	}

	/// <summary>
	/// 書式指定したテキストを設定
	/// </summary>
	/// <param name="awakeSkill">わざデータ</param>
	/// <param name="isOn">選択済みか</param>
	public override void SetItem(SkillData awakeSkill, bool isOn)
	{
		SetCheckIconActive(false);
		
		if (awakeSkill == null) return;
		
		// 得意技表示のセットアップを呼ぶ
		base.SetItem(awakeSkill, isOn);
		
		string tmpText = awakeSkill.text;
		
		// テキストの更新
		sysFontText.Text = tmpText;
		sysFontText.UpdateText();

		m_exAwakeCardNameText.Text = String.Empty;
		m_exAwakeCardNameText.UpdateText();

		SetAwakeBallPosZ(-1f);
	}
	
	/// <summary>
	/// 親要素のセット
	/// </summary>
	/// <param name="owner">親要素</param>
	public void SetOwner(CardExAwakeUnEquipDialog owner)
	{
		m_owner = owner;
	}

	public void SetCheckIconActive(bool isActive)
	{
		m_checkIcon.SetActive(isActive);
		// チェックアイコンの有無で選択しているか自身が知る
		m_isSelected = isActive;
	}
	
	/// <summary>
	/// コストテキストのセット
	/// </summary>
	public void SetCostUnitText()
	{
		m_unitText.Text = GameString.GetString("CARD_COST");
	}
	
	/// <summary>
	/// コストの数値表示をセットする
	/// </summary>
	/// <param name="cost">数値</param>
	/// <param name="isPlus">符号(+-)</param>
	public void SetCostText(int cost, bool isPlus)
	{
		string _eSign = isPlus ? "+" : "-";
		string pointStr =  _eSign + Math.Abs (cost).ToString ();
		m_valueText.Text = pointStr;
	}

	/// <summary>
	/// コストのテキストを空に
	/// </summary>
	public void ClearCostText()
	{
		m_unitText.Text = string.Empty;
		m_valueText.Text = string.Empty;
	}

	public void SetExAwakeCardName(string text)
	{
		m_exAwakeCardNameText.Text = text;
		
		// テキストの更新
		m_exAwakeCardNameText.UpdateText();
	}

	private void OnButtonReleased()
	{
		bool willActive = !m_isSelected;
		SetCheckIconActive(willActive);
		
		if(m_owner != null)
		{
			m_owner.CheckChangeUnEquipButtonActive();
		}
	}
}
