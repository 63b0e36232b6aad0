using UnityEngine;

/// <summary>
/// UI上のEVE Event開始ボタン.
/// </summary>
public class EVEEventButton : MonoBehaviour {

    // アイコン表示用Renderer
    [SerializeField]
    private Renderer m_Icon;


    /// <summary>
    /// アイコンテクスチャを設定.
    /// </summary>
    public void SetIconTexture(Texture2D iconTexture)
    {
        m_Icon.material.mainTexture = iconTexture;
        m_Icon.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
    }

}
