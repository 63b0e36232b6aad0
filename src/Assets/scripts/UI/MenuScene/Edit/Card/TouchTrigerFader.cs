using UnityEngine;

// 画面をふさぎ、触れられたら通知する背景
public class TouchTrigerFader : MonoBehaviour
{
    private System.Action m_onTouched;
    private bool m_isOnce;

    public void Initialize(System.Action onTouched, bool isOnce, bool isFade)
    {
        m_onTouched = onTouched;
        m_isOnce = isOnce;

        exSprite sprite = GetComponent<exSprite>();
        if (sprite != null)
        {
            sprite.color = new Color(0f, 0f, 0f, isFade ? 0.5f : 0f);
        }
    }

    private void OnPressed(Vector3 pos)
    {
        System.Action onTouched = m_onTouched;
        if (m_isOnce)
        {
            m_onTouched = null;
        }
        if (onTouched != null)
        {
            onTouched();
        }
    }
}
