/*
 * One ranking row whose icon, name, points and rank display are filled by SetupInfo; HasInfo
 * reports whether that has happened, and VotePortal uses it to decide which extra rows to show.
 */
using UnityEngine;

public class VoteRankingItem : MonoBehaviour 
{
	[SerializeField] private GameObject m_charIcon;
	[SerializeField] private exSpriteFont m_charNameSpriteFont; //!< キャラクター名表示用スプライト
	[SerializeField] private exSpriteFont m_pointSpriteFont;    //!< 獲得ポイント
	[SerializeField] private exSprite m_rankSprite;             //!< 順位挿入用

	[SerializeField] private exSpriteFont m_rankSpriteFont;

	private bool m_hasInfo = false;

	public bool HasInfo
	{
		get {
			return m_hasInfo;
		}
	}

	public void SetupInfo(Texture2D iconTexture, string charaName, int numPoint, int rank)
	{
		m_charIcon.GetComponent<MeshRenderer>().materials[0].mainTexture = iconTexture;

		m_charNameSpriteFont.text = charaName;
		m_pointSpriteFont.text = numPoint.ToString();

		// If a rank sprite is assigned, it switches to the sprite named "rank" plus the number;
		// only without it does the rank font get the formatted text.
		if (m_rankSprite != null) {
			Utils.ReplaceSpriteByName(m_rankSprite, string.Format("rank{0}", rank), false, true);
		}else if (m_rankSpriteFont != null) {
			m_rankSpriteFont.text = string.Format(GameString.GetString("AREAEVENT_RANK_FORMAT"), rank);
		}

		m_hasInfo = true;
	}
}
