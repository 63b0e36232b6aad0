/*
 * Shows PvN event reward dialogs one at a time. Start checks whether any of four reward kinds
 * (personal, daily, total or team) has both its data and its banner in GameManager. If one does,
 * it builds a queue of entries and opens the first dialog; if none does, it goes straight to the
 * END state. Closing each GuildEventDialog calls nextPresentDialog, which opens the next entry. An
 * empty queue or the skip button sets END, which IsEnd reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildPvNPresentQueue : MonoBehaviour
{
    /// <summary>
    /// INIT is the field's default value until Start runs; MAIN is set while a dialog is open; END
    /// is set when the queue runs dry, when skip is pressed, or when there was nothing to show.
    /// </summary>
    public enum STATE
    {
        INIT,
        MAIN,
        END,
    }

    void Start()
    {
        // When no reward kind is ready, no dialog is created and IsEnd returns true right away.
        if (CheckPresentDialog()) {
            //プレゼント情報を作成して
            CreatePresentList();
            //プレゼントを表示する
            nextPresentDialog();
        }
        else
        {
            //コールバックを呼ぶ
            ChangeState(STATE.END);
        }
    }

    void Update()
    {
        switch (state) {
            case STATE.INIT:
                break;
            case STATE.MAIN:
                break;
            case STATE.END:
                break;
        }
    }

    STATE state;

    /// <summary>
    /// Returns true as soon as one reward kind is ready: its present data and banner must both be
    /// non-null, and for personal rewards both lists must also be non-empty. These are the same
    /// conditions CreatePresentList uses, so a true result means the queue gets at least one entry.
    /// </summary>
    bool CheckPresentDialog()
    {
        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent() != null &&
	        EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner() != null)
        {
            return true;
        }

        var pre_pvn_ev_present_personal = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal();
        //プレゼントが空の場合か、バナーが１枚も来てない場合はスキップ
        if (pre_pvn_ev_present_personal != null && pre_pvn_ev_present_personal.Count > 0 &&
	        EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner() != null && EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner().Count > 0)
        {
            return true;
        }

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal() != null &&
	        EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null)
        {
            return true;
        }

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresent() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresentBanner() != null)
        {
            return true;
        }

        return false;
    }

    private enum PresentType
    {
        PERSONAL,
        DAILY,
        TOTAL,
        TEAM,
    }

    /// <summary>
    /// One pending dialog. The type selects which GameManager getter nextPresentDialog reads, and
    /// the index is a position in the personal lists; the other kinds store 0.
    /// </summary>
    private class PresentQueueData
    {
        public PresentType type;
        public int index;

    }

    /// <summary>
    /// Pending dialogs in display order. CreatePresentList fills it once, and each
    /// nextPresentDialog call removes one entry.
    /// </summary>
    Queue<PresentQueueData> m_presentQue = new Queue<PresentQueueData>();

    /// <summary>
    /// Personal entries go in first, then daily, total and team, whatever the order of checks in
    /// CheckPresentDialog. Example: two personal presents plus daily and team data give PERSONAL 0,
    /// PERSONAL 1, DAILY, TEAM and a total count of 4.
    /// </summary>
    void CreatePresentList()
    {

        m_presentQue.Clear();

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count > 0 &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner().Count > 0)
        {

            // Adds one entry per personal present. The same index later picks the banner from the
            // personal banner list, so the two lists are paired by position.
            for (int i = 0; i < EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count; i++)
            {
                PresentQueueData q = new PresentQueueData();
                q.type = PresentType.PERSONAL;
                q.index = i;
                m_presentQue.Enqueue(q);
            }
        }

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner() != null)
        {
            PresentQueueData q = new PresentQueueData();
            q.type = PresentType.DAILY;
            q.index = 0;
            m_presentQue.Enqueue(q);
        }

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null)
        {
            PresentQueueData q = new PresentQueueData();
            q.type = PresentType.TOTAL;
            q.index = 0;
            m_presentQue.Enqueue(q);
        }

        if (EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresent() != null &&
            EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresentBanner() != null)
        {
            PresentQueueData q = new PresentQueueData();
            q.type = PresentType.TEAM;
            q.index = 0;
            m_presentQue.Enqueue(q);
        }

        // This is stored after every enqueue, so each dialog receives the full number of presents
        // rather than the number still pending.
        m_presentAllCount = m_presentQue.Count;
    }

    /// <summary>
    /// Shows the daily reward. It loads the GuildEventDialog prefab from Resources, parents it
    /// under this object, and centres it in x and y while reusing its world z as its local z.
    /// Closing the dialog calls nextPresentDialog, which advances the queue; the skip button only
    /// sets END and leaves the remaining entries in place.
    /// </summary>
    void CreatePvnEvPresent(PvnEventPresent pvnEvPresentData, Texture2D pvnEvPresentBanner)
    {
        GuildEventDialog itemDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
        itemDialog.transform.parent = this.gameObject.transform;
        itemDialog.transform.localPosition = new Vector3(0.0f, 0.0f, itemDialog.transform.position.z);
        itemDialog.transform.localScale = Vector3.one;
        // Daily is the only kind that passes a date; the other kinds pass 0 in that slot.
        itemDialog.initialize(GuildEventDialog.RewardType.DAILY,
                                pvnEvPresentData.present, pvnEvPresentData.rank,
                                pvnEvPresentData.date, m_presentAllCount,
                                pvnEvPresentBanner,
                                delegate()
                                {
                                    nextPresentDialog();
                                }, string.Empty);
        itemDialog.SetSkipBtnCallback(onClickSkipBtn);
    }

    /// <summary>
    /// Uses the same setup as CreatePvnEvPresent, but as a SCORE reward, passing the personal score
    /// where the other kinds pass a rank.
    /// </summary>
    void CreatePvnEvPresentPersonal(PvnEventPresentPersonalData presentData, Texture2D presentBanner)
    {
        GuildEventDialog itemDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
        itemDialog.transform.parent = this.gameObject.transform;
        itemDialog.transform.localPosition = new Vector3(0.0f, 0.0f, itemDialog.transform.position.z);
        itemDialog.transform.localScale = Vector3.one;
        itemDialog.initialize(GuildEventDialog.RewardType.SCORE,
                                presentData.present, presentData.score,
                                0, m_presentAllCount, presentBanner,
                                delegate()
                                {

                                    nextPresentDialog();

                                }, string.Empty);
        itemDialog.SetSkipBtnCallback(onClickSkipBtn);
    }

    void CreatePvnEvPresentTotal(PvnEventPresentTotalData presentData, Texture2D presentBanner)
    {
        GuildEventDialog itemDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
        itemDialog.transform.parent = this.gameObject.transform;
        itemDialog.transform.localPosition = new Vector3(0.0f, 0.0f, itemDialog.transform.position.z);
        itemDialog.transform.localScale = Vector3.one;
        itemDialog.initialize(GuildEventDialog.RewardType.TOTAL,
                                presentData.present, presentData.rank,
                                0, m_presentAllCount, presentBanner,
                                delegate()
                                {
                                    nextPresentDialog();
                                }, string.Empty);
        itemDialog.SetSkipBtnCallback(onClickSkipBtn);
    }

    /// <summary>
    /// Team rewards use the PvnEventPresentTotalData type too; this dialog differs from the total
    /// one only in its TEAM reward type and its data source.
    /// </summary>
    void CreatePvnEvTeamPresent(PvnEventPresentTotalData presentData, Texture2D presentBanner)
    {
        GuildEventDialog itemDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"))).GetComponent<GuildEventDialog>();
        itemDialog.transform.parent = this.gameObject.transform;
        itemDialog.transform.localPosition = new Vector3(0.0f, 0.0f, itemDialog.transform.position.z);
        itemDialog.transform.localScale = Vector3.one;
        itemDialog.initialize(GuildEventDialog.RewardType.TEAM,
                                presentData.present, presentData.rank,
                                0, m_presentAllCount, presentBanner,
                                delegate()
                                {
                                    nextPresentDialog();
                                }, string.Empty);
        itemDialog.SetSkipBtnCallback(onClickSkipBtn);
    }

    /// <summary>
    /// Each call dequeues one entry and opens its dialog, and that dialog's close callback calls
    /// back here. This chain means only one dialog from this queue is open at a time.
    /// </summary>
    void nextPresentDialog()
    {
        if (m_presentQue.Count > 0)
        {
            //消化する
            PresentQueueData q = m_presentQue.Dequeue();

            if (q.type == PresentType.DAILY)
            {
                CreatePvnEvPresent(EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent(),
                                    EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner());
            }
            else if (q.type == PresentType.PERSONAL)
            {
                // Personal entries read both the present list and the banner list at the stored
                // index; the other kinds read a single object.
                CreatePvnEvPresentPersonal(EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal()[q.index],
                                            EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner()[q.index]);
            }
            else if (q.type == PresentType.TOTAL)
            {
                CreatePvnEvPresentTotal(EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal(),
                                        EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner());
            }
            else if (q.type == PresentType.TEAM)
            {
                CreatePvnEvTeamPresent(EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresent(),
                                        EL_Singleton<GameManager>.GetInstance().GetPvnEvTeamPresentBanner());
            }
            else
            {
                ChangeState(STATE.END);
            }

            ChangeState(STATE.MAIN);
        }
        else
        {

            //コールバックを呼ぶ
            ChangeState(STATE.END);
        }

    }



    void ChangeState(STATE next)
    {
        state = next;
    }

    /// <summary>
    /// Lets an owner poll for completion. It is false while the state is INIT or MAIN.
    /// </summary>
    public bool IsEnd()
    {
        return state == STATE.END;
    }

    private int m_presentAllCount = 0;
    /// <summary>
    /// Every dialog registers this for its skip button. It only changes the state, so it neither
    /// dequeues entries nor destroys anything.
    /// </summary>
    public void onClickSkipBtn()
    {
        ChangeState(STATE.END);
    }
}
