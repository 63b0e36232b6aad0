/*
 * Shows a character's line of text: Initialize sets it and Update does nothing.
 */
using UnityEngine;

public class RaidCharaWordWindow : MonoBehaviour
{
    [SerializeField]
    private SysFontText m_displayText;

    public void Initialize(string text)
    {
        this.m_displayText.Text = text;
    }

    void Update()
    {
    }
}
