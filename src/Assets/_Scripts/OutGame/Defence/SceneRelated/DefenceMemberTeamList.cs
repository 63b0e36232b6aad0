using UnityEngine;

/// <summary>
/// ディフェンス：チームランキングの一行
/// </summary>
public class DefenceMemberTeamList : MonoBehaviour
{
	/** 
	 * @brief	表示するチームの情報
	 */
	public class SetupData
	{
		public bool			isPlayer;		///< 自分のチームか
		public int			order;			///< 順位
		public string		teamName;		///< チーム名
		public int			score;			///< ポイント
	}

	[SerializeField] private SysFontText		m_teamName;			///< チーム名
	[SerializeField] private SysFontText		m_score;			///< ポイント
	[SerializeField] private GameObject			m_rankRoot;			///< 順位ルート
	[SerializeField] private GuildEventRankCtrl	m_rankCtrl;			///< 順位コントローラ
	[SerializeField] private exSpriteBorder		m_playerFrame;		///< 自分のチームの枠
	[SerializeField] private exSpriteBorder		m_otherFrame;		///< 他のチームの枠

	/** 
	 * @brief	初期化
	 * @param	_data		チームの情報
	 * @param	_isRanking	ランキングの一行か（順位を表示する）
	 */
	public void		Initialize(SetupData _data, bool _isRanking)
	{
		m_teamName.Text	= _data.teamName;
		m_score.Text	= string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), _data.score);

		// 順位
		m_rankRoot.SetActive(_isRanking && 0 < _data.order);
		if(_isRanking && 0 < _data.order){
			m_rankCtrl.setValue(_data.order);
		}

		// 自分のチームの枠か
		m_playerFrame.enabled	= _data.isPlayer;
		m_otherFrame.enabled	= !_data.isPlayer;
	}
}
