/*
 * Plays a one-shot rank-change animation showing the sprite for the given zero-based rank, so rank
 * 0 gives "gd_Rank_1", and destroys its own object once m_animCtrl's animation stops playing.
 */
using UnityEngine;

public class RaidRankChangeAnim : MonoBehaviour {

    [SerializeField]
    private GameObject m_animCtrl;
    [SerializeField]
    private exSprite m_rankObj;


    public void Initialize(int rank)
    {
        this.SetRankSprite(rank);
    }

    void Update()
    {
        if (!this.m_animCtrl.animation.isPlaying)
        {
            Destroy(this.gameObject);
        }
    }

    private void SetRankSprite(int rank)
    {
        m_rankObj.SetSprite(m_rankObj.atlas, m_rankObj.atlas.GetIndexByName("gd_Rank_" + (rank + 1).ToString()));
    }
}
