/*
 * Shows one boss banner in the filter's boss list. Initialize points its button at the filter
 * object with the boss ID, sizes the banner from the texture and fills the date label. SelfCheck
 * or clear then restyle it whenever the selection changes.
 */
using UnityEngine;

public class RaidRoomFilterBossItem : MonoBehaviour {

    [SerializeField]
    private Renderer m_BossBannerRenderer;
    [SerializeField]
    private EX2D_Button m_BannerButton;
    [SerializeField]
    private GameObject m_SelectedGO;
    [SerializeField]
    private exSpriteFont m_DateLabel;

    private int m_BossID = 0;

    public void Initialize(RaidRoomFilter raidRoomFilter, int bossID, Texture2D tex, string dateString)
    {
        m_BannerButton.CallBackClass = raidRoomFilter.gameObject;
        m_BossID = bossID;
        m_BannerButton.ButtonID = bossID;
        m_BossBannerRenderer.material.mainTexture = tex;
        m_BossBannerRenderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
        // Scale is one unit per 100 texels, so a 210×80 texture gives a scale of (2.1, 0.8, 1).
        float x = tex.width / 100f;
        float y = tex.height / 100f;
        m_BossBannerRenderer.transform.localScale = new Vector3(x, y, 1f);
        //空白でない場合は表示
        if (!string.IsNullOrEmpty(dateString))
        {
            m_DateLabel.gameObject.SetActive(true);
        }
        // The label is activated only for a non-empty dateString, but its text is formatted either
        // way.
        m_DateLabel.text = string.Format(GameString.GetString("RAID_AREA_ROOM_LIST_FILTER_TIME_LABEL"), dateString);
    }
    public void SelfCheck(int targetBossID)
    {
        SetHasBeenSelcted(targetBossID == m_BossID);
    }
    private void SetHasBeenSelcted(bool hasBeenSelected)
    {
        if (hasBeenSelected == true)
        {
            m_SelectedGO.SetActive(true);
            m_BossBannerRenderer.material.color = Color.white;
        }
        else
        {
            m_SelectedGO.SetActive(false);
            m_BossBannerRenderer.material.color = Color.gray;
        }
    }

    /// <summary>
    /// Used when no boss is chosen: every banner goes back to white with no marker, unlike the gray
    /// of an unselected banner.
    /// </summary>
    public void clear()
    {
        m_SelectedGO.SetActive(false);
        m_BossBannerRenderer.material.color = Color.white;
    }
}
