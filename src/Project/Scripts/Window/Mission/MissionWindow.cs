/*
 * Window for normal missions that adapts MissionData into list entries and sends item button
 * presses to handlers in this window. MissionRewardData copies mission fields into the base
 * RewardData shape plus mission-only fields such as progress and date. initialize upcasts the
 * typed lists, calls the base initialize, and wires each MissionListItem's buttons. A get press
 * goes to the callback set by SetOnGetReward; a detail press opens an OK dialog with the mission's
 * detail text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

/// <summary>
/// 通常ミッション用ウィンドウ
/// </summary>
public class MissionWindow : AbstractRewardWindow {

    /// <summary>
    /// ミッション用報酬データ表示情報
    /// </summary>
    public class MissionRewardData : RewardData
    {

		public int		m_missionID;			// ミッションID
		public string 	m_dateText;				// 日付
		public string 	m_detailText;			// 詳細
		public int		m_rewardCount;
		public bool		m_isGetReward;			// 報酬受け取り済み
		public bool		m_isNew;				// 新規ミッション
		public long	m_progressCurrent;		// 進捗度（現在）
		public long  m_progressMax;			// 進捗度（目標）

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MissionRewardData(MissionData original) {
			m_cardData = original.rewardCardData;
			// Status 2 means achieved and 3 means reward received; any other value sets neither
			// flag.
			m_isAchieve = (original.status == 2);
			m_rewardMainText = original.mainText;
			m_rewardSubText = string.Empty;
			m_rewardImage = original.rewardImage;
			m_type = original.getRewardType();
			m_rewardNum = 0;
			m_missionID = original.id;
			m_dateText = original.limitDate;
			m_detailText = original.detailText;
			// For CARD rewards m_rewardCount keeps its default of 0, and the card comes from
			// m_cardData instead.
			if(m_type != Consts.PRESENT_TYPE.CARD) {
				m_rewardCount = original.rewardCount;
			}

			m_isGetReward = (original.status == 3);
			m_isNew = (original.isNew == 1);
			m_progressCurrent = original.progressCount;
			m_progressMax = original.maxCount;
			m_rewardImage = original.rewardImage;
		}
	}



	public const int LIST_NUM = 20;

	//-----------------------------------------------------------
	// パブリック関数
	//-----------------------------------------------------------

	[SerializeField]
	private GameObject m_inputBlocker;
	public void SetTapLegendButtonAct( MissionManager.OnLegendModeTapDelegate act ){ m_onTapLegendButtonDelegate = act; }

	//一ページに表示させるリストの要素数
	protected override int ListNumPerPage { get { return LIST_NUM;} }
	//リスト内要素の間隔
	protected override float ListItemSpace { get { return 100.0f;} }
	// 1ページで表示するリストの行数
	protected override int ListNum { get { return 5; } }
	// リストの始まりのy座標
	protected override float ListPositionY{ get { return 160.0f;} }

    /// <summary>
    /// ミッション用リストアイテムを作成する
    /// </summary>
    protected override GameObject InstantiateRewardListItem()
    {
		return (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Mission/MissionListItem" ) );
    }

	/// <summary>
	/// 通常画面とレジェンド画面の変更イベント
	/// </summary>
	/// <param name="_isLegend">true仕様レジェンド状態　false仕様ノーマル状態</param>
	protected override void OnTapLegendButton( bool _isLegend )
	{
		if( m_onTapLegendButtonDelegate != null ){ m_onTapLegendButtonDelegate( _isLegend ); }
		base.OnTapLegendButton( _isLegend );
	}

    /// <summary>
    /// 初期化
    /// </summary>
    public void initialize(Texture2D[] _iconTexList,
							List<MissionRewardData> _compData,
							List<MissionRewardData> _incompData,
							bool withAnim)
    {
		List<RewardData> compData = new List<RewardData>();
		List<RewardData> incompData = new List<RewardData>();
		// List<T> is not covariant, so each typed list is copied into a new List<RewardData>
		// holding the same objects.
		compData = _compData.ConvertAll<RewardData>(inData => inData);
		incompData = _incompData.ConvertAll<RewardData>(inData => inData);
        initialize(0, _iconTexList, compData, incompData, withAnim);

		for (int i = 0; i < m_rewardList.Count; i++)
		{
			// The cast holds because InstantiateRewardListItem loads the MissionListItem prefab.
			MissionListItem item = (MissionListItem)m_rewardList[i];
			item.SetPressedGetButtonAction(OnPressedGetButton);
			item.SetPressedDetailButtonAction(OnPressedDetailButton);
		}
    }

	/// <summary>
	/// 入力ブロック
	/// </summary>
	/// <param name="isBlock"></param>
	public void SetInputBlock(bool isBlock) {
		// The blocker is optional; without one, this call does nothing.
		if (m_inputBlocker == null) {
			return;
		}
		m_inputBlocker.SetActive(isBlock);
	}

	/// <summary>
	/// 報酬受け取り時のコールバック設定
	/// </summary>
	/// <param name="cb"></param>
	public void SetOnGetReward(Action<MissionRewardData> cb) {
		m_onGetReward = cb;
	}

	//-----------------------------------------------------------
	// シグナル
	//-----------------------------------------------------------
	private void OnPressedGetButton(MissionRewardData reward)
	{
		// With no callback set, the get press is ignored.
		if (m_onGetReward != null) {
			m_onGetReward(reward);
		}
	}

	private void OnPressedDetailButton(MissionRewardData reward)
	{
		// The dialog shows the detail text with a null completion callback.
		Utils.ShowSimpleOkDialog(reward.m_detailText, null);
	}

//-----------------------------------------------------------
// プライベートパラメータ
//-----------------------------------------------------------
private Action<MissionRewardData> m_onGetReward = null;			// 報酬受け取られたらコールバックを設定
private MissionManager.OnLegendModeTapDelegate m_onTapLegendButtonDelegate;
}
