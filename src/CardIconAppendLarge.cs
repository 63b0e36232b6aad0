using UnityEngine;

/// <summary>
/// 大きいカードアイコン(CardIconLarge)用の付与物
/// </summary>
public class CardIconAppendLarge : CardIconAppendWithParam {
    public void ChnageRarityPosition(Vector3 pos) {
        m_Rarity.transform.localPosition = pos;
    }

    public void SetPresentIcon() {
        // Present icon placement follows whether the parameter labels are currently shown.
        SetPresentIcon(m_paramField.activeSelf);
    }
}
