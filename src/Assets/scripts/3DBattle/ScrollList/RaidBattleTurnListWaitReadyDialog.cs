/*
 * Runs the raid waiting dialog before battle: one ready item per member slides in, each is marked
 * as its member reports ready, then all animate into the turn list. Initialize must run before
 * show. show waits three seconds, tweens the title, text and background height, then slides the
 * items in; when the first one arrives it sends the ready message through QuizManager and clears
 * the opening flag. StartMoveToTurnList slides the dialog away and plays each item's animation,
 * and a coroutine polls every frame until none is playing before clearing the closing flag.
 * IsOpening and IsClosing let callers wait out these two phases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleTurnListWaitReadyDialog : MonoBehaviour
{
    [SerializeField] GameObject m_cover;
    [SerializeField] GameObject m_titleBG;
    [SerializeField] GameObject m_text;
    [SerializeField] exSpriteBorder m_bg;
    [SerializeField] GameObject m_numbers;
    [SerializeField] GameObject m_dialog;

    /// <summary>
    /// Stays true until the first item finishes sliding in.
    /// </summary>
    bool m_isOpening = true;
    bool m_isClosing = false;
    List<RaidBattleWaitReadyItem> m_waitList = new List<RaidBattleWaitReadyItem>();

    public void Initialize()
    {
        m_isOpening = true;

        List<RaidManager.RaidMemberCtrlData> memberList = EL_Singleton<RaidManager>.GetInstance().MemberDataList;

        int index = 0;
        for (int i = 0, num = memberList.Count; i < num; i++)
        {
            // Members with id 0 are skipped and take no slot, so index counts only real members.
            if (memberList[i].memberID == 0)
                continue;

            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleWaitReadyItem"));
            obj.transform.parent = this.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;
            // Items stack downward 89 units apart from y 159: index 0 at 159, 1 at 70, 2 at -19;
            // they start at x 700 and are later slid to x 0.
            float y = 159f - 89f * index;
            obj.transform.localPosition = new Vector3(700f, y, -260f);
            RaidBattleWaitReadyItem ready = obj.GetComponent<RaidBattleWaitReadyItem>();
            ready.SetData(memberList[i], index);

            // The number icon for each used slot, "Icon0", "Icon1" and so on, is made opaque; a
            // missing icon is skipped.
            Transform numberIcon = m_numbers.transform.FindChild("Icon" + index);
            if (numberIcon != null)
            {
                numberIcon.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 1f);
                numberIcon.FindChild("IconArrow").GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 1f);
            }

            m_waitList.Add(ready);
            index++;
        }

        m_numbers.SetActive(false);

        m_cover.renderer.material.color = new Color(0f, 0f, 0f, 1f);
    }

    public void show()
    {
        StartCoroutine("OpenDialog");
    }

    IEnumerator OpenDialog()
    {
        yield return new WaitForSeconds(3f);

        iTween.MoveTo(m_titleBG, iTween.Hash("y", 277f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        iTween.MoveTo(m_text, iTween.Hash("y", 228f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        // iTween calls OnUpdateBGHeight by name at each step, from the current height up to 567,
        // then OnCompleteBGHeight on this object.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", m_bg.height, "to", 567, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateBGHeight", "oncomplete", "OnCompleteBGHeight", "oncompletetarget", this.gameObject));
    }

    void OnUpdateBGHeight(float value)
    {
        m_bg.height = value;
        m_bg.Commit();
    }

    void OnCompleteBGHeight()
    {
        for (int i = 0, num = m_waitList.Count; i < num; i++)
        {
            // Only the first item carries the completion callback, so the ready message is sent
            // once; all items share the same 0.2 second duration.
            if (i == 0)
                iTween.MoveTo(m_waitList[i].gameObject, iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteMemberSlideIn", "oncompletetarget", this.gameObject));
            else
                iTween.MoveTo(m_waitList[i].gameObject, iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
        }

        m_numbers.SetActive(true);
    }

    void OnCompleteMemberSlideIn()
    {
        m_isOpening = false;

        QuizManager quizMng = EL_Singleton<QuizManager>.GetInstance();
        quizMng.SendReadyToBattle();
    }

    public bool IsOpening()
    {
        return m_isOpening;
    }

    public void SetReady(long memberId)
    {
        for (int i = 0, num = m_waitList.Count; i < num; i++)
        {
            // Stops at the first match; an unknown id changes nothing.
            if (m_waitList[i].GetMemberId() == memberId)
            {
                m_waitList[i].SetReady();
                break;
            }
        }
    }

    public void StartMoveToTurnList()
    {
        m_isClosing = true;

        iTween.MoveTo(m_dialog, iTween.Hash("x", -600f, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
        for (int i = 0, num = m_waitList.Count; i < num; i++)
        {
            m_waitList[i].hideArrow();
            // The animation name is the turn number plus one, e.g. turn 0 plays "MoveToTurnList1".
            m_waitList[i].GetComponent<Animation>().Play("MoveToTurnList" + (m_waitList[i].GetTurnNo() + 1));
        }

        StartCoroutine("CheckCompleteMoveToTurnList");        
    }

    IEnumerator CheckCompleteMoveToTurnList()
    {
        bool isComplete = false;

        // The first check happens a frame later, once the animations have started; an empty list
        // finishes after one frame.
        while (!isComplete)
        {
            yield return null;

            isComplete = true;
            for (int i = 0, num = m_waitList.Count; i < num; i++)
            {
                if (m_waitList[i].GetComponent<Animation>().IsPlaying("MoveToTurnList" + (m_waitList[i].GetTurnNo() + 1)))
                {
                    isComplete = false;
                    break;
                }
            }
        }

        m_isClosing = false;
    }

    public bool IsClosing()
    {
        return m_isClosing;
    }
}
