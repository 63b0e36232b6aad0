using UnityEngine;
using System;

/// <summary>
/// ディフェンス：会員一行（ランキングの一行、自分の情報）
/// </summary>
public class DefenceMemberList : MonoBehaviour
{
	/** 
	 * @brief	表示する会員の情報
	 */
	public class SetupData
	{
		public int			userID;			///< UserID
		public bool			isPlayer;		///< 自分か
		public int			level;			///< レベル
		public string		name;			///< 名前
		public string		comment;		///< 一言メッセージ
		public int			order;			///< 順位
		public int			score;			///< ポイント
		public int			charaAttr;		///< リーダーキャラ属性
		public Texture2D	charaTex;		///< リーダーキャラ画像
	}

	[SerializeField] private SysFontText		m_name;				///< 名前
	[SerializeField] private SysFontText		m_level;			///< レベル
	[SerializeField] private SysFontText		m_comment;			///< 一言メッセージ
	[SerializeField] private SysFontText		m_score;			///< ポイント
	[SerializeField] private GameObject			m_rankRoot;			///< 順位ルート
	[SerializeField] private GuildEventRankCtrl	m_rankCtrl;			///< 順位コントローラ
	[SerializeField] private GameObject			m_leaderIconBase;	///< リーダーアイコンの親
	[SerializeField] private exSpriteBorder		m_playerFrame;		///< 自分の枠
	[SerializeField] private exSpriteBorder		m_otherFrame;		///< 他人の枠

	private CardIconBase						m_charaIcon;		///< リーダーアイコン
	private SetupData							m_data;
	private Action<int, Texture2D>				m_onPressed;		///< 押された時（UserID, アイコン）

	/** 
	 * @brief	初期化
	 * @param	_data		会員の情報
	 * @param	_onPressed	押された時のコールバック
	 * @param	_isRanking	ランキングの一行か（順位を表示する）
	 */
	public void		Initialize(SetupData _data, Action<int, Texture2D> _onPressed, bool _isRanking = false)
	{
		m_data		= _data;
		m_onPressed	= _onPressed;

		m_name.Text		= _data.name;
		m_level.Text	= GameString.GetString("SYS_LV") + _data.level.ToString();
		m_comment.Text	= _data.comment;
		m_score.Text	= string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), _data.score);

		// 順位
		m_rankRoot.SetActive(_isRanking && 0 < _data.order);
		if(_isRanking && 0 < _data.order){
			m_rankCtrl.setValue(_data.order);
		}

		// 自分の枠か
		m_playerFrame.enabled	= _data.isPlayer;
		m_otherFrame.enabled	= !_data.isPlayer;

		// リーダーアイコン
		if(null == m_charaIcon){
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"));
			m_charaIcon = obj.GetComponent<CardIconBase>();
			m_charaIcon.transform.parent = m_leaderIconBase.transform;
			m_charaIcon.transform.localPosition = Vector3.zero;
		}
		SetupInfo setupInfo = new SetupInfo();
		setupInfo.elem = _data.charaAttr;
		m_charaIcon.SetupCardIconParam(setupInfo, _data.charaTex);
	}

	/** 会員詳細を開く */
	private void	OnPressedBG(EX2D_Button button)
	{
		if(null != m_onPressed && null != m_data){
			m_onPressed(m_data.userID, m_data.charaTex);
		}
	}
}
