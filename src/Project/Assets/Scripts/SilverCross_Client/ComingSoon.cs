/*
 * Shows a full-screen texture. A press on the background fades out, then the object destroys
 * itself after running Open's callback once.
 */
using UnityEngine;

public class ComingSoon : MonoBehaviour {
    [SerializeField] MeshRenderer m_MeshRenderer;
    [SerializeField] Transform m_AdjustWindow;

    private System.Action m_OnComplete;

    public void Open(Texture2D texture, System.Action onComplete) {
        m_OnComplete = onComplete;
        m_MeshRenderer.material.mainTexture = texture;
        var aspect = Camera.main.aspect;
        // The window is scaled against a 0.75 aspect, so 0.5625 gives 0.75.
        var scale = aspect / 0.75f;
        m_AdjustWindow.localScale = new Vector3(scale, scale, 1);
    }

    void OnPressedBG(EX2D_Button button) {
        Close();
    }

    public void Close() {
        EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() => {
            SelfDestroy();
        });
    }

    private void SelfDestroy() {
        if (m_OnComplete != null) {
            m_OnComplete();
            m_OnComplete = null;
        }
        Destroy(gameObject);
    }
}
