/*
 * Shows one raid party member's row in the battle turn list: a card icon whose picture is
 * downloaded, a turn-order badge, an HP bar, an elapsed-time readout and a resurrection counter.
 * SetData must run first, because it creates the card icon and stores the member data that the
 * getters, IsMe and UpdateRecoverTimer read. After that, battle code updates the row in place:
 * SetTime for the time, UpdateHpGauge for HP, SetDie and Revive to grey out or restore the card,
 * and UpdateRecoverTimer for the counter. The downloaded texture and the chosen badge name are
 * kept so other code can read them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidBattleTurnListItem : ScrollListItem
{
    [SerializeField] GameObject m_arrow;
    [SerializeField] exSprite m_icon;
    [SerializeField] GameObject m_myIcon;
    [SerializeField] GameObject m_card;
    [SerializeField] GameObject m_deadCover;
    [SerializeField] exSprite m_hpGaugeBG;
    [SerializeField] exSprite m_hpGauge;
    [SerializeField] exSprite m_timeFrame;
    [SerializeField] exSpriteFont m_timeText;
    [SerializeField] exSprite m_bg;
    [SerializeField] GameObject m_recoverTimer;
    [SerializeField] exSprite m_recoverCount;

    CardIconBase m_CharaIcon = null;
    Texture2D m_charaTexture = null;
    string m_iconName = null;

    /// <summary>
    /// Indexed by the number passed to SetData, so that number must be 0 to 4; for example 0 gives
    /// the sprite "gd_icon_1".
    /// </summary>
    string[] ICON = { "1", "2", "3", "4", "5" };

    /// <summary>
    /// The last time shown; SetTime subtracts it from the new time to get the amount added.
    /// </summary>
    float m_curTime = 0;
    RaidManager.RaidMemberCtrlData m_memberData;

    public void SetData(RaidManager.RaidMemberCtrlData data, int number)
    {
        m_memberData = data;

        // The icon is created once and reused when SetData is called again on the same row.
        if (null == m_CharaIcon)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = m_card.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_CharaIcon.transform.localScale = Vector3.one;
        }

        SetupInfo cardIconData = new SetupInfo();
        cardIconData.rarity = data.cardRarity;
        cardIconData.elem = data.cardAttr;
        cardIconData.subElem = data.cardSubAttr;             

        // The icon is first set up with a null texture; the real picture is applied in
        // LoadCardImgCompleted once the download finishes.
        Texture2D texture = null;
        m_CharaIcon.SetupCardIconParam(cardIconData, texture);

        List<string> loadPathList = new List<string> { Utils.GetCardIconPath(data.cardName) };
        // The request is asynchronous, so the callback can arrive after SetData has returned or
        // after a later SetData call.
        NetworkRequestManager.GetInstance().requestImagesByPath(loadPathList.ToArray(), new NetworkRequestManager.RecievedAllTextures(LoadCardImgCompleted), 0, false);

        m_myIcon.SetActive(data.isMe);

        if (data.isMe)
        {
            m_hpGaugeBG.gameObject.SetActive(false);
        }
        else
        {
            string hp = "own_frame1_hpgauge";
            // Attributes 0, 1 and 2 pick frames 3, 1 and 2; any other value keeps frame 1.
            switch (data.cardAttr)
            {
                case 0:
                    hp = "own_frame3_hpgauge";
                    break;
                case 1:
                    hp = "own_frame1_hpgauge";
                    break;
                case 2:
                    hp = "own_frame2_hpgauge";
                    break;
            }
            m_hpGaugeBG.SetSprite(m_hpGaugeBG.atlas, m_hpGaugeBG.atlas.GetIndexByName(hp), false);
        }

        exAtlas atlas = m_icon.atlas;
        m_iconName = "gd_icon_" + ICON[number];
        m_icon.SetSprite(atlas, atlas.GetIndexByName(m_iconName), false);
        m_icon.Commit();

        // The first slot hides its arrow.
        if (0 == number)
            m_arrow.SetActive(false);

        m_deadCover.SetActive(false);
        // Resets the readout to "0.00" without spawning an added-time popup.
        SetTime(0, false);

		// When raid ranking is off, the row uses a smaller background and hides the time frame and
		// text.
		if (EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking() == false)
		{
            atlas = m_bg.atlas;
			m_bg.SetSprite(atlas, atlas.GetIndexByName("gd_player_base_small"), false);
			m_bg.transform.localPosition = new Vector3(m_bg.transform.localPosition.x, -3, m_bg.transform.localPosition.z);
			m_bg.transform.localScale = new Vector3(0.9f, 0.95f, 1);
			m_timeFrame.gameObject.SetActive(false);
			m_timeText.gameObject.SetActive(false);
		}
    }

    void LoadCardImgCompleted(int result, Texture2D[] tex)
    {
        // An empty array leaves the icon as it was set up; otherwise only the first texture is
        // used and kept.
        if (tex.Length > 0)
        {
            if (null != m_CharaIcon)
                m_CharaIcon.RefreshChara(tex[0]);

            m_charaTexture = tex[0];
        }
    }

    public long GetMemberId()
    {
        return m_memberData.memberID;
    }

    public Texture2D GetCharaTexture()
    {
        return m_charaTexture;
    }

    public string GetIconName()
    {
        return m_iconName;
    }

    public int GetRarity()
    {
        return m_memberData.cardRarity;
    }

    public int GetMainAttr()
    {
        return m_memberData.cardAttr;
    }

    public int GetSubAttr()
    {
        return m_memberData.cardSubAttr;
    }

    /// <summary>
    /// With isShowAdd the difference from the previous time is spawned as a popup, e.g. previous
    /// 3.50 and new 5.25 spawns 1.75; the text always shows two decimals.
    /// </summary>
    public void SetTime(float time, bool isShowAdd)
    {
        if (isShowAdd)
        {
            float addTime = time - m_curTime;
                
            CreateTimeCount(addTime);
        }
        
        m_timeText.text = time.ToString("f2");
        m_curTime = time;
    }

    public void SetFrame(int rank)
    {
    }

    public void SetActiveArrow(bool active)
    {
        m_arrow.SetActive(active);
    }

    public void SetDie()
    {
        // Every child of the card holder is tinted to half brightness, through exSprite color and
        // Commit when it has one, otherwise through its renderer's material.
        int num = m_card.transform.childCount;
        for (int i = 0; i < num; ++i)
        {
            Transform card = m_card.transform.GetChild(i);
            if (card.GetComponent<exSprite>() != null)
            {
                var spr = card.GetComponent<exSprite>();
                spr.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                spr.Commit();
            }
            else if (card.renderer != null && card.renderer.material != null)
            {
                card.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            }
        }

        m_myIcon.transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

        // The dead cover is shown at half alpha over the greyed card.
        m_deadCover.GetComponent<exSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        m_deadCover.GetComponent<exSprite>().Commit();
        m_deadCover.SetActive(true);

        m_hpGauge.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        m_hpGauge.Commit();

        m_hpGaugeBG.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        m_hpGaugeBG.Commit();
    }

    public void Revive()
    {
        // Reverses SetDie: children and gauges go back to white and the cover is hidden again,
        // with its half-alpha color set once more.
        int num = m_card.transform.childCount;
        for (int i = 0; i < num; ++i)
        {
            Transform card = m_card.transform.GetChild(i);
            if (card.GetComponent<exSprite>() != null)
            {
                var spr = card.GetComponent<exSprite>();
                spr.color = Color.white;
                spr.Commit();
            }
            else if (card.renderer != null && card.renderer.material != null)
            {
                card.renderer.material.color = Color.white;
            }
        }
                
        m_myIcon.transform.renderer.material.color = Color.white;

        m_deadCover.GetComponent<exSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        m_deadCover.GetComponent<exSprite>().Commit();
        m_deadCover.SetActive(false);

        m_hpGauge.color = Color.white;
        m_hpGauge.Commit();

        m_hpGaugeBG.color = Color.white;
        m_hpGaugeBG.Commit();
    }

    public void UpdateHpGauge(float ratio)
    {
        // Only the x scale changes, so a ratio of 0.25 draws the bar at a quarter of its width;
        // the ratio is used as given, without clamping.
        m_hpGauge.scale = new Vector2(ratio, 1f);
        m_hpGauge.Commit();
    }

    public void ShowEffectedSkill()
    {
        // The sweep effect is parented to this row at a fixed offset and rotated 90 degrees;
        // nothing here removes it.
        GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/CardSweep"));
        effect.transform.parent = this.transform;
        effect.transform.localPosition = new Vector3(0f, -10.2f, -180f);
        effect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        effect.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);

    }

    public bool IsMe()
    {
        return m_memberData.isMe;
    }

    private void CreateTimeCount(float time)
    {
        // The popup is placed under the time frame, slightly in front of it, and initialised with
        // the added amount.
        RaidTimeCount timeCount = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidTimeCount"))).GetComponent<RaidTimeCount>() as RaidTimeCount;
        timeCount.gameObject.transform.parent = m_timeFrame.transform;
        timeCount.gameObject.transform.localPosition = new Vector3(0f, 0f, -5f);
        timeCount.gameObject.transform.localScale = Vector3.one;
        timeCount.Initialize(time);
    }

    public void UpdateRecoverTimer()
    {   
        // With no data, or once the member has logged out, the timer is hidden and the count is
        // not read.
        if (m_memberData == null || m_memberData.isLogout)
        {   
            if (m_recoverTimer.activeSelf)
                m_recoverTimer.SetActive(false);

            return;
        }

        if (m_memberData.resurrectionCount > 0)
        {
            if (!m_recoverTimer.activeSelf)
                m_recoverTimer.SetActive(true);

            // The sprite name is "q" plus the count, e.g. a count of 2 picks "q2".
            string file = "q" + m_memberData.resurrectionCount.ToString();
            m_recoverCount.SetSprite(m_recoverCount.atlas, m_recoverCount.atlas.GetIndexByName(file), false);
        }
        else if (m_recoverTimer.activeSelf)
        {
            m_recoverTimer.SetActive(false);
        }
    }

    public void RecoverTimerSetEnable(bool enabled)
    {
        // SetActive is called only when the state actually changes.
        if (m_recoverTimer.activeSelf != enabled)
            m_recoverTimer.SetActive(enabled);
    }
}
