using UnityEngine;

public class AdvancedInfo : MonoBehaviour {
	/// <summary>
	/// 戻り値種別.
	/// </summary>
	public enum RESULT {

		/// <summary>
		/// 戻る.
		/// </summary>
		BACK,

		/// <summary>
		/// OK.
		/// </summary>
		OK,
	}	

    /// <summary>
    /// 終了時コールバック.
    /// </summary>
    private System.Action<RESULT> m_OnCloseCompleteHandle;


    /// <summary>
    /// 開く.
    /// </summary>
    /// <param name="oCloseCompleteHandle">閉じおわったらコールバック</param>
    public void Open(System.Action<RESULT> oCloseCompleteHandle = null) {
        m_OnCloseCompleteHandle = oCloseCompleteHandle;
    }

    /// <summary>
    /// 閉じる.
    /// </summary>
	/// <param name="result">終了結果</param>
	public void Close(RESULT result) {
        if (m_OnCloseCompleteHandle != null) {
            m_OnCloseCompleteHandle(result);
            m_OnCloseCompleteHandle = null;
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// ボタンコールバック：OK.
    /// </summary>
    /// <param name="button">ボタン</param>
    private void OnPressedOK(EX2D_Button button) {
        this.Close(RESULT.OK);
    }

    /// <summary>
    /// ボタンコールバック：閉じる.
    /// </summary>
    /// <param name="button">ボタン</param>
    private void OnPressedClose(EX2D_Button button) {
        this.Close(RESULT.BACK);
    }
}
