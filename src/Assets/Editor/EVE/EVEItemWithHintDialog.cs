using UnityEngine;

/// <summary>
/// EVEの必要カードのアイコン. 押すと入手方法をダイアログで表示する
/// </summary>
public class EVEItemWithHintDialog : MonoBehaviour {
    [SerializeField] Renderer m_IconRenderer;
    EVEEventConditionCardData m_Data;

    public void Initialize( EVEEventConditionCardData data, Texture2D tex2d ) {
        m_Data = data;
        if ( tex2d != null ) {
            m_IconRenderer.material.mainTexture = tex2d;
            m_IconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }
    }

    void OnPressedItem( EX2D_Button button ) {
        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, m_Data.cardName, m_Data.howToGetText );
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
    }
}
