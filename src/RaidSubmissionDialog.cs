/*
 * Shows a raid submission-condition dialog. Open attaches it under the GUI controller, fills text
 * slots from the received conditions, animates the window open and disables swiping. The OK
 * handler calls Close, which shrinks the window; when that finishes, the object is destroyed,
 * swiping is enabled again and the portal passed to Open adjusts its scroll camera depth.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// レイドポータルView処理
/// </summary>
public class RaidSubmissionDialog : EL_Singleton<RaidSubmissionDialog>
{
#region variable

    /// <summary>
    /// 条件文リスト
    /// </summary>
    [SerializeField]
    SysFontText[] m_conditionTextList;

    /// <summary>
    /// ウィンドウ
    /// </summary>
    [SerializeField]
    GameObject m_window;

#endregion variable

#region property

    RaidPortal m_raidPortal;

#endregion property

    /// <summary>
    /// 初期化を行う
    /// </summary>
    protected override void Initialize()
    {
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(RaidSubmissionReceiveData raidSmRecvData,RaidPortal raidPortal)
    {
        m_raidPortal = raidPortal;

        Transform myTran = transform;
        myTran.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
        // Negative z places the dialog 500 units in front of the GUI root along its local axis.
        myTran.localPosition = new Vector3(0,0,-500);

        // All slots are hidden first, so those without a condition stay hidden.
        foreach (var txt in m_conditionTextList)
        {
            txt.gameObject.SetActive(false);
        }

        RaidSubmissionCondition[] conditionList = raidSmRecvData.ConditionList;
        if(conditionList != null  &&  conditionList.Length>0)
        {
            int len = conditionList.Length;
            // There must be at least as many text slots as conditions, or indexing
            // m_conditionTextList throws.
            for (int roop = 0; roop < len; roop++)
            {
                var condition = conditionList[roop];
                string text = condition.Text;
                var sysFontTxt = m_conditionTextList[roop];
                // Each line gets a bullet prefix, and every "@@" is replaced with the raid name.
                sysFontTxt.Text = "・" + text.Replace("@@",EventRaid_2014_03_Settings.RAID_NAME);

                sysFontTxt.gameObject.SetActive(true);
            }
        }

        GameObject window = m_window;
        if (window != null)
        {
            // Opening grows y from 0 to 1 over 0.3 s.
            window.transform.localScale = new Vector3(1, 0, 1);
            Hashtable aimationData = iTween.Hash("y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f);
            iTween.ScaleTo(window, aimationData);
        }

        // Swiping stays disabled until OnCompleteCloseWindow enables it again.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,gameObject);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        GameObject window = m_window;
        if (window != null)
        {
            // iTween calls OnCompleteCloseWindow on this object when the shrink ends. With no
            // window set, that cleanup is not reached.
            iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.2f, "oncomplete", "OnCompleteCloseWindow", "oncompletetarget", this.gameObject));
        }

    }

    /// <summary>
    /// Window閉じた後に呼ばれる処理
    /// </summary>
    public void OnCompleteCloseWindow()
    {
        // Destroy takes effect at the end of the frame, so the lines below still run.
        Destroy(gameObject);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
        if(m_raidPortal != null)
        {
            m_raidPortal.AdjustScrollCameraDepthForDisplaying(true);
        }
    }


#region EventHandler

    /// <summary>
    /// Okボタン押した際
    /// </summary>
    /// <param name="button">ボタンコンポーネント情報</param>
    public void OnClickButtonOK(EX2D_Button button)
    {
        Close();
    }
#endregion EventHandler
}
