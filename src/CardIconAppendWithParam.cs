using UnityEngine;

/// <summary>
/// HP・攻撃力・コストの数値ラベルを持つカードアイコン付与物
/// </summary>
public class CardIconAppendWithParam : CardIconAppend {
    [SerializeField] protected GameObject m_paramField;      // 数値ラベルの親
    [SerializeField] protected exSpriteFont m_hpLabel;
    [SerializeField] protected exSpriteFont m_atkLabel;
    [SerializeField] protected exSpriteFont m_costLabel;

    public override void SetupOption(OptionParam _param, int rarity, int mainAttr) {
        base.SetupOption(_param, rarity, mainAttr);

        // The label parent follows the option flag; when it is off, the label texts keep whatever
        // they last showed.
        m_paramField.SetActive(_param.isParamLabelEnabled);
        if(!_param.isParamLabelEnabled) {
            return;
        }
        // デッキの覚醒スキルによる加算も含めて表示
        SetTextObject(m_hpLabel, (_param.valueHp + _param.deckAwakeSkillHpAddition).ToString());
        SetTextObject(m_atkLabel, (_param.valueAtk + _param.deckAwakeSkillAtkAddition).ToString());
        // Cost gets no deck awakening addition, unlike HP and attack.
        SetTextObject(m_costLabel, _param.valueCost.ToString());
    }

    public void SetActiveParamField(bool flag) {
        m_paramField.SetActive(flag);
    }
}
