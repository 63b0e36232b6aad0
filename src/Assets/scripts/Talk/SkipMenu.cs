using UnityEngine;

/// <summary>
/// 会話スキップの確認.
/// TalkStoryManager が CheckResult で結果を見る.
/// </summary>
public class SkipMenu : MonoBehaviour
{
    public const int RESULT_NONE = -1;  // 選択中
    public const int RESULT_BACK = 0;   // 会話に戻る
    public const int RESULT_SKIP = 1;   // スキップする

    private const string DIALOG_PATH = "Prefabs/System/Dialog";

    private int m_result = RESULT_NONE;
    private GameObject m_dialogObj = null;

    /// <summary>
    /// 確認ダイアログを開く ( parent が null ならそのまま ).
    /// </summary>
    public void Init(Transform parent, float localPosZ)
    {
        m_result = RESULT_NONE;

        m_dialogObj = (GameObject)Instantiate(Resources.Load(DIALOG_PATH));
        if (parent != null)
        {
            Transform tf = m_dialogObj.transform;
            tf.parent = parent;
            tf.localPosition = new Vector3(0.0f, 0.0f, localPosZ);
        }

        DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
        dialogManager.SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("SKIP_MENU_HEAD"), GameString.GetString("SKIP_MENU_STR"));
        dialogManager.SetAutoDestroy(true);
        dialogManager.SetOnCloseCompleteDelegate(delegate(int result)
        {
            m_dialogObj = null;
            m_result = (result == DialogManager.RESULT_YES) ? RESULT_SKIP : RESULT_BACK;
        });
    }

    public int CheckResult()
    {
        return m_result;
    }

    /// <summary>
    /// 確認ダイアログを閉じる ( 会話が終わる時 ).
    /// </summary>
    public void ForceClose()
    {
        if (m_dialogObj != null)
        {
            Destroy(m_dialogObj);
            m_dialogObj = null;
        }
    }
}
