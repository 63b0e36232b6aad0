/*
 * Shows one extra-awake skill entry: the base CardAwakeItem setup plus the skill text, the
 * equipping card's name and a cost line. The dialog calls SetItem first, which clears the name,
 * then sets the name and cost. One of the two size methods picks between a compact layout without
 * the cost line and the default one.
 */
using UnityEngine;
using System;

/// <summary>
/// ex覚醒スキル説明項目
/// </summary>
public class DirectExAwakeDescriptionItem : CardAwakeItem
{
    #region
    [SerializeField] private GameObject m_costObj;
    [SerializeField] private SysFontText m_unitText;
    [SerializeField] private SysFontText m_valueText;
    /// <summary>
    /// ExAwakeカード名表示テキスト
    /// </summary>
    [SerializeField] private SysFontText m_exAwakeCardNameText;
    #endregion

    /// <summary>
    /// スキルの追加設定
    /// </summary>
    /// <param name="awakeSkill"></param>
    /// <param name="isOn">Extra覚醒カードが入ると点灯？</param>
    public override void SetItem(SkillData awakeSkill, bool isOn)
    {
        // Base setup runs even for a null skill; only the text updates below are skipped.
        base.SetItem(awakeSkill, isOn);
        //スキル情報なければreturn
        if (awakeSkill == null)
        {
            return;
        }
        //テキスト取ってスキル文反映
        string text = awakeSkill.text;
        this.sysFontText.Text = text;
        this.sysFontText.UpdateText();
        //初期時点でカード名は空
        this.m_exAwakeCardNameText.Text = string.Empty;
        this.m_exAwakeCardNameText.UpdateText();
        //強化素材選択ウィンドウ作成時にこの処理持って来ないとおかしくなるかも
        SetAwakeBallPosZ(-1);
    }

    /// <summary>
    /// コスト表示を頭だし
    /// </summary>
    /// <param name="isActive"></param>
    public void ActivateCostUI(bool isActive)
    {
        this.m_costObj.SetActive(isActive);
    }

    /// <summary>
    /// COST：だけ先に表示させておく
    /// （ナニコレ、一時的にダサ過ぎ）
    /// </summary>
    public void SetCostUnitText()
    {
        this.m_unitText.Text = GameString.GetString("CARD_COST");
    }

    /// <summary>
    /// コスト増減だけセットしておく
    /// </summary>
    /// <param name="cost">補正値</param>
    /// <param name="isPlus">プラスなら趣旨１つ目</param>
    public void SetCostText(int cost, bool isPlus)
    {
        // The sign comes from isPlus and the digits from Math.Abs, so cost -3 with isPlus false
        // gives "-3", while -3 with isPlus true gives "+3".
        string bufPlusOrMinus = isPlus ? "+" : "-";
        string bufPlusStatus = bufPlusOrMinus + Math.Abs(cost).ToString();
        this.m_valueText.Text = bufPlusStatus;
    }

    /// <summary>
    /// COSTの文言をクリアする
    /// </summary>
    public void ClearCostText()
    {
        this.m_unitText.Text = string.Empty;
        this.m_valueText.Text = string.Empty;
    }

    /// <summary>
    /// 他カードからダイアログ開く場合のテキストサイズ変更
    /// =強化合成のみ通る処理
    /// </summary>
    public void SetExAwakeSupporterTextSize()
    {
        // The compact layout hides the cost object and moves the text to y -40 at size 16;
        // ResetExAwakeTextSize restores y -65, size 20 and the cost object.
        this.m_costObj.SetActive(false);
        var bufAwakeLocalPos = this.sysFontText.transform.localPosition;
        bufAwakeLocalPos.y = -40f;
        this.sysFontText.transform.localPosition = bufAwakeLocalPos;
        this.sysFontText.FontSize = 16;
    }

    /// <summary>
    /// 逆にテキスト戻す
    /// </summary>
    public void ResetExAwakeTextSize()
    {
        this.m_costObj.SetActive(true);
        var bufAwakeLocalPos = this.sysFontText.transform.localPosition;
        bufAwakeLocalPos.y = -65f;
        this.sysFontText.transform.localPosition = bufAwakeLocalPos;
        this.sysFontText.FontSize = 20;
    }

    /// <summary>
    /// カード名文言だけ更新
    /// </summary>
    /// <param name="text"></param>
    public void SetExAwakeCardNameText(string text)
    {
        this.m_exAwakeCardNameText.Text = text;
        this.m_exAwakeCardNameText.UpdateText();
    }
}
