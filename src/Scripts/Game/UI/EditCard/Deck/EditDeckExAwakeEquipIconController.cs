/*
 * Keeps the row of exceed-skill slot icons for one card on the deck edit screen, and three lists
 * that share one slot index: the ball objects, the skill in each slot, and the card info that
 * supplies each skill. Either create method resets everything and rebuilds the row from a card.
 * ChangeExAwakeEquipIconAndGetRemovedCardInfo and RemoveIcon then put skills into slots or take
 * them out without changing the slot count, and DoLeftJustifiy packs filled slots to the left. The
 * query methods scan these parallel lists, often from the right, and look up fresh card instances
 * through the EditCardManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 装備エクシードスキルアイコンコントローラ
/// 役職スキル装備画面のアイコン管理を行う
///</summary>
public class EditDeckExAwakeEquipIconController : MonoBehaviour
{
	#region properties
	/// <summary>
	/// Resources path of the prefab that CreateEditDeckExAwakeEquipIconController instantiates; the
	/// prefab must carry this component.
	/// </summary>
	private static readonly string EX_AWAKE_ICON_CONTROLLER_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeEquipIconController";
	/// <summary>
	/// Horizontal spacing between slot centres, set in the inspector; the row is centred on this
	/// object's origin using this width.
	/// </summary>
	[SerializeField] private float m_awakeIconWidth;
	#endregion
	#region variables
	/// <summary>
	/// One ball per slot. After either create method, this list and the two lists below have the
	/// same length, so one index addresses a ball, its skill and its card info.
	/// </summary>
	private List<CardAwakeBall> m_cardAwakeBallList = new List<CardAwakeBall> ();

	private List<SkillData> m_equipExAwakeSkills = new List<SkillData> ();
	/// <summary>
	/// Returns the live list itself, so changes a caller makes show up in the controller.
	/// </summary>
	public List<SkillData> EquipExAwakeSkills { get { return m_equipExAwakeSkills; } }
	private List<EditCardInfo> m_equipExAwakeInfos = new List<EditCardInfo> ();
	public List<EditCardInfo> EquipExAwakeInfos { get { return m_equipExAwakeInfos; } }
	#endregion
	#region public method
	/// <summary>
	/// 装備品の役職スキルアイコンを生成する
	/// </summary>
	/// <returns>EditDeckExAwakeEquipIconController</returns>
	public static EditDeckExAwakeEquipIconController CreateEditDeckExAwakeEquipIconController()
	{
		// The Resources.Load result is cast to GameObject, so the prefab must exist at the path
		// above.
		return ((GameObject)GameObject.Instantiate ( Resources.Load ( EX_AWAKE_ICON_CONTROLLER_NAME ) )).GetComponent<EditDeckExAwakeEquipIconController>();
	}

	/// <summary>
	/// 親Transformと初期化
	/// </summary>
	/// <param name="parent">親Transform</param>
	public void Initialize( Transform parent )
	{
		this.transform.parent = parent;
		// Centred on the parent, with a local z offset of -1.
		this.transform.localPosition = new Vector3 ( 0f, 0f, -1f );
		this.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// エクシードスキルアイコンを生成する
	/// </summary>
	/// <param name="info">EditCardInfo</param>
	public void CreateExAwakeEquipIcon( EditCardInfo info )
	{
		// Every call starts from an empty row: old balls are destroyed and both data lists are
		// cleared.
		ResetAllExAwakeInfo ();
		if( null == info ){ return; }
		// The slot count comes from the card's slot number, not from its skill array. Slots past
		// the end of exceedAwakeSkills get a null skill and show as inactive.
		int iconNum = info.exceedAwakeSkillSlotNum;
		float totalW = m_awakeIconWidth * iconNum * -1.0f;
		// With width 100 and 3 slots, totalW is -300 and startX is -100, so the slots sit at x =
		// -100, 0 and 100.
		float startX = totalW / 2.0f + m_awakeIconWidth / 2.0f;
		for ( int i = 0; i < iconNum; i++ )
		{
			CardAwakeBall item;
			Transform itemTran;
			// The reset above empties the ball list, so a new ball is created for every slot here.
			if ( m_cardAwakeBallList.Count <= i )
			{
				item = ((GameObject)GameObject.Instantiate ( Resources.Load ( "Prefabs/Card/CardAwakeBall" ) )).GetComponent<CardAwakeBall>();
				itemTran = item.transform;
				itemTran.parent = this.gameObject.transform;
				itemTran.localPosition = new Vector3 ( ( startX + m_awakeIconWidth * i ), 0f, -1f );
				itemTran.localScale = Vector3.one;
				m_cardAwakeBallList.Add( item );
			}
			SkillData skillData = null;
			if ( null != info.exceedAwakeSkills && info.exceedAwakeSkills.Length > i )
			{
				skillData = info.exceedAwakeSkills[ i ];
			}
			bool isActive = ( null != skillData );
			m_cardAwakeBallList[ i ].SetBall ( skillData, isActive );
			m_equipExAwakeSkills.Add( skillData );
			EditCardInfo equipExAwakeInfo = null;
			// Without a valid EditCardManager, the slot's card info stays null.
			if( EL_Singleton<EditCardManager>.IsValid() )
			{
				equipExAwakeInfo = EL_Singleton<EditCardManager>.GetInstance().GetExAwakeCardInfoBySkillData( skillData );
			}
			m_equipExAwakeInfos.Add( equipExAwakeInfo );
		}
	}

	/// <summary>
	/// 役職スキル所持カード用のエクシードスキルアイコンを生成する
	/// </summary>
	/// <param name="info">役職スキル所持カードのEditCardInfo</param>
	public void CreateExAwakeEquipIconForExSupporter( EditCardInfo info )
	{
		ResetAllExAwakeInfo ();
		// For a card that owns role skills, the slot count is the length of awakeSkills. Each
		// skill fills its own slot, and null entries give inactive slots.
		if( null == info || null == info.awakeSkills ){ return; }
		int iconNum = info.awakeSkills.Length;
		float totalW = m_awakeIconWidth * iconNum * -1.0f;
		float startX = totalW / 2.0f + m_awakeIconWidth / 2.0f;
		for ( int i = 0; i < iconNum; i++ )
		{
			CardAwakeBall item;
			Transform itemTran;
			if ( m_cardAwakeBallList.Count <= i )
			{
				item = ((GameObject)GameObject.Instantiate ( Resources.Load ( "Prefabs/Card/CardAwakeBall" ) )).GetComponent<CardAwakeBall>();
				itemTran = item.transform;
				itemTran.parent = this.gameObject.transform;
				itemTran.localPosition = new Vector3 ( ( startX + m_awakeIconWidth * i ), 0f, -1f );
				itemTran.localScale = Vector3.one;
				m_cardAwakeBallList.Add( item );
			}
			SkillData skillData = null;
			if ( null != info.awakeSkills && info.awakeSkills.Length > i )
			{
				skillData = info.awakeSkills[ i ];
			}
			bool isActive = ( null != skillData );
			m_cardAwakeBallList[ i ].SetBall ( skillData, isActive );
			m_equipExAwakeSkills.Add( skillData );
			EditCardInfo equipExAwakeInfo = null;
			if( EL_Singleton<EditCardManager>.IsValid() )
			{
				equipExAwakeInfo = EL_Singleton<EditCardManager>.GetInstance().GetExAwakeCardInfoBySkillData( skillData );
			}
			m_equipExAwakeInfos.Add( equipExAwakeInfo );
		}
	}

	/// <summary>
	/// エクシードスキルを所持しているEditCardInfoから、アイコンを更新する
	/// </summary>
	/// <param name="info">EditCardInfo</param>
	public EditCardInfo ChangeExAwakeEquipIconAndGetRemovedCardInfo( EditCardInfo info, int index = -1 ){
		//外した場合
		//最後の解放を外す
		//引数がある場合はその位置のアイコンを外す

		if (info == null) {
			// A null info means unequip: clear slot index, or the rightmost filled slot when index
			// is negative.
			RemoveIcon(index);
			return null;
		}
		//装備
		//空いている場所に付ける
		//無かったら最後の解放を外す
		SkillData[] exceedSkills = info.awakeSkills;
		// Only exceed-awake cards that have a skill array can be equipped. Otherwise nothing
		// changes and null is returned.
		if ( !info.isExAwakeCard || null == exceedSkills ){ return null; }
		int skillLength = exceedSkills.Length;
		for ( int j = 0; j < skillLength; j++ )
		{
			// 解放スキルが設定されていない場合はスキップ
			if ( exceedSkills[ j ] == null ){ continue; }
			
			// At most one skill is placed per call. It is the first non-null skill of the card,
			// because every branch below returns once a slot exists.
			int itemCount = m_cardAwakeBallList.Count;
			// 空いているアイコンがある場合、空いているアイコンにエクシードスキルを設定する
			int i;
			for ( i = 0; i < itemCount; i++ )
			{
				if ( m_cardAwakeBallList[ i ].IsEmpty() )
				{
					m_cardAwakeBallList [ i ].SetBall( exceedSkills[ j ], true );
					m_equipExAwakeSkills [ i ] = exceedSkills[ j ];
					m_equipExAwakeInfos [ i ] = info;
					// Placed in the leftmost empty slot, so no card is displaced.
					return null;
				}
			}
			// 空いているアイコンがない場合、最後尾のアイコンにエクシードスキルを設定する
			int lastShotIndex = itemCount - 1;
			if( lastShotIndex >= 0 )
			{
				// All slots are full, so the rightmost slot is overwritten and its previous card
				// info is returned so the caller can release it.
				EditCardInfo removedInfo = m_equipExAwakeInfos[ lastShotIndex ];
				m_cardAwakeBallList[ lastShotIndex ].SetBall( exceedSkills[ j ], true );
				m_equipExAwakeSkills[ lastShotIndex ] = exceedSkills[ j ];
				m_equipExAwakeInfos[ lastShotIndex ] = info;
				return removedInfo;
			}
			
		}
		// Reached when the card has no non-null skill or the row has no slots.
		return null;

	}


	/// <summary>
	/// A non-negative index clears that exact slot. Otherwise the scan runs from the right and
	/// stops at the first slot that holds a skill.
	/// </summary>
	private void RemoveIcon( int index ){
		if (index >= 0) {
			RemoveIconByIndex (index);
		} else {
			//右からなめる
			int itemCount = m_cardAwakeBallList.Count;
			for (int i = itemCount - 1; i >= 0; i--) {
				if (RemoveIconByIndex (i)) {
					break;
				}	
			}
		}
	}

	/// <summary>
	/// Whether a slot is empty is judged by the skill list, not by the ball. It returns true only
	/// when something was cleared.
	/// </summary>
	private bool RemoveIconByIndex( int index ){
		//空でないなら外す
		if (m_equipExAwakeSkills [index] != null) {
			m_cardAwakeBallList [index].SetBall (null, false);
			m_equipExAwakeSkills [index] = null;
			m_equipExAwakeInfos [index] = null;
			return true;
		} else {
			return false;
		}
	}


	/// <summary>
	/// 空でないエクシードスキルリストを取得する
	/// </summary>
	/// <returns>空でないエクシードスキルリスト</returns>
	public List<SkillData> GetNotEmptyEquipExAwakeSkills()
	{
		// Keeps slot order and drops the empty slots.
		return m_equipExAwakeSkills.Where( s => null != s ).ToList();
	}

	/// <summary>
	/// 空でないEditCardInfoリストを取得する
	/// </summary>
	/// <returns>空でないEditCardInfoリスト</returns>
	public List<EditCardInfo> GetNotEmptyEquipExAwakeInfos()
	{
		return m_equipExAwakeInfos.Where( i => null != i ).ToList();
	}

	/// <summary>
	/// 逆順から検索して、最初にヒットしたもののカードIDを元に、オブジェクトにあるインスタンスを返す。
	/// 先頭が非常に使っている可能性が高いため、少し工夫して後ろから順に検索する。
	/// </summary>
	/// <returns>EditCardInfo</returns>
	public EditCardInfo GetReverseSearchFirstHitEquipExAwakeInfo()
	{
		// Scans from the rightmost slot. A slot with card info returns the manager's current
		// instance for that card ID, falling back to the stored info. A slot with only a skill
		// returns the manager's lookup of the skill's ExAwakeEquipCardId, which may be null.
		int equipExAwakeIconNum = m_equipExAwakeInfos.Count;
		for ( int i = equipExAwakeIconNum - 1; i >= 0; i-- ) {
			// スキル情報から
			if ( null != m_equipExAwakeInfos [i] ) {
				EditCardInfo updatedCardInfo = EL_Singleton<EditCardManager>.GetInstance ().SearchCardInfoByID (0, m_equipExAwakeInfos [i].cardID);
				if (null == updatedCardInfo) {
					updatedCardInfo = m_equipExAwakeInfos [i];
				}
				return updatedCardInfo;
			} else if (null != m_equipExAwakeSkills && i < m_equipExAwakeSkills.Count && null != m_equipExAwakeSkills[i])	 //Indexが入っているなら
            {
				// スキルにカード情報がある場合からDBを検索
				int CardID = m_equipExAwakeSkills [i].ExAwakeEquipCardId;
				return EL_Singleton<EditCardManager>.GetInstance ().SearchCardInfoByID (0, CardID);
			} 
		}
		return null;
	}

	/// <summary>
	/// 逆順から検索して、最初にスキルIDが入っていたもののカードIDを元に、オブジェクトにあるインスタンスを返す。
	/// 先頭が非常に使っている可能性が高いため、少し工夫して後ろから順に検索する
	/// EditWindowでのみ使用
	/// </summary>
	/// <returns>カードID</returns>
	public int GetReverseSearchFirstHitEquipExAwakeSkillCardId( EditCardInfo cellCurrentInfo )
	{
		// Scans from the right for the first slot that holds a skill. It returns the stored card's
		// ID, or else the ExAwakeEquipCardId of the same-index skill on cellCurrentInfo. Slots
		// that resolve to neither are skipped, and 0 means nothing was found.
		int equipExAwakeIconNum = m_equipExAwakeSkills.Count;
		for ( int i = equipExAwakeIconNum - 1; i >= 0; i-- ) {
			// スキル情報から
			if ( null != m_equipExAwakeSkills [i] ) {
				if (null != m_equipExAwakeInfos [i]) {
					return m_equipExAwakeInfos [i].cardID;
				}else if(null != cellCurrentInfo.exceedAwakeSkills && i < cellCurrentInfo.exceedAwakeSkills.Length){
					SkillData[] currentInfoSkillsList = cellCurrentInfo.exceedAwakeSkills;
					if(currentInfoSkillsList[i] != null) {
						return currentInfoSkillsList[i].ExAwakeEquipCardId;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 引数で受け取ったインデックスに該当するEditCardInfoを取得する
	/// </summary>
	/// <returns>EditCardInfo</returns>
	public EditCardInfo GetExAwakeInfoByIndex( int index )
	{
		// Only the upper bound is checked; an index past the end gives null.
		if (null == m_equipExAwakeInfos || m_equipExAwakeInfos.Count <= index) { return null; }
		return m_equipExAwakeInfos [index];
	}

	/// <summary>
	/// エクシードスキルアイコン用EditCardInfoが設定されているかチェック
	/// </summary>
	/// <returns>EditCardInfoの要素数がゼロ以下の場合はfalse、それ以外はtrue</returns>
	public bool ValidEquipExAwakeInfos()
	{
		// True as soon as any slot exists, even if every slot's info is null.
		if( null == EquipExAwakeInfos || EquipExAwakeInfos.Count <= 0){return false;}
		return true;
	}
	#endregion
	#region private method
	/// <summary>
	/// EditCardInfoのリセット処理
	/// </summary>
	private void ResetAllExAwakeInfo()
	{
		m_equipExAwakeSkills.Clear ();
		m_equipExAwakeInfos.Clear ();
		if ( null == m_cardAwakeBallList || m_cardAwakeBallList.Count <= 0 ){ return; }
		// Destroys balls from last to first, then empties the list.
		for (int i = m_cardAwakeBallList.Count ; 0 < i; i--)
		{
			GameObject.Destroy (m_cardAwakeBallList[i-1].gameObject);
		}
		m_cardAwakeBallList.Clear ();
	}

	/// <summary>
	/// エクシードスキルアイコンを並び替え、詰める
	/// </summary>
	public void DoLeftJustifiy()
	{
		// Swaps slot contents, not ball positions. A slot counts as empty only if its ball reports
		// empty and its skill is null; a null ball is never treated as empty.
		int equipExAwakeIconNum = m_cardAwakeBallList.Count;
		bool[] isEmptyList = new bool[equipExAwakeIconNum];
		for ( int i = 0; i < equipExAwakeIconNum; i++ )
		{
			if( null == m_cardAwakeBallList[ i ] )
			{
				continue;
			}
			if ( m_cardAwakeBallList [i].IsEmpty () && null == m_equipExAwakeSkills[ i ] )
			{
				isEmptyList [ i ] = true;
			}
        }
		
		for ( int i = 0; i < equipExAwakeIconNum; i++ )
		{
			int next = i + 1;
			if (next < equipExAwakeIconNum && isEmptyList [i] && !isEmptyList[ next ])
			{
				SkillData data = m_equipExAwakeSkills [i];
				m_equipExAwakeSkills [i] = m_equipExAwakeSkills [next];
				m_equipExAwakeSkills [next] = data;
				m_cardAwakeBallList [i].SetBall (m_equipExAwakeSkills [i], (null == m_equipExAwakeSkills [i]) ? false : true);
				m_cardAwakeBallList [next].SetBall (m_equipExAwakeSkills [next], (null == m_equipExAwakeSkills [next]) ? false : true);
				EditCardInfo info = m_equipExAwakeInfos [i];
				m_equipExAwakeInfos [i] = m_equipExAwakeInfos [next];
				m_equipExAwakeInfos [next] = info;
				isEmptyList [i] = false;
				isEmptyList [next] = true;
				// Restarts the scan from 0 after each swap. Example: A,_,B,_,C becomes A,B,_,_,C,
				// then A,B,_,C,_, then A,B,C,_,_.
				i = -1;
			}
		}
	}

	/// <summary>
	/// For every filled slot, clears selectCount and IsSelected on the manager's current instance
	/// of that card, or on the stored info when the manager has none.
	/// </summary>
	public void ResetInfosSelectCount()
	{
		int equipNum = m_equipExAwakeInfos.Count;
		for (int i=0 ; i < equipNum ; i++) {
			if(m_equipExAwakeInfos[i] != null){
				EditCardInfo updatedCardInfo = EL_Singleton<EditCardManager>.GetInstance ().SearchCardInfoByID (0, m_equipExAwakeInfos [i].cardID);
				if (null == updatedCardInfo) {
					updatedCardInfo = m_equipExAwakeInfos [i];
				}
				updatedCardInfo.selectCount=0;
				updatedCardInfo.IsSelected = false;
			}
		}
	}

	/// <summary>
	/// 更新前のCurrentInfoから渡されたExAwakeSkillにカードIDをもつカードが装備されているカードを検索
	/// </summary>
	public bool CheckEditedExceedAwakeSkillEquipCardInfo( EditCardInfo currentInfo, int skillCardid )
	{
		//カードIDが一致したがEditedCardにスキルがついていない場合はfalseを返す
		//カードIDが１致したがAppliedCardとして表示されてないものはtrueを返す
		SkillData[] exceedAwakeSkillList = currentInfo.exceedAwakeSkills;
		// For each skill on currentInfo that names skillCardid, returns true when the slot at the
		// same index here is empty or holds another card. If every match still holds that card, or
		// there is no match, the result is false.
		int skillCount = exceedAwakeSkillList.Length;
		for( int i = 0; i < skillCount; i++ )
		{
			// 指定されたカードIDのカードにエクシードスキルが付与されていない場合はスキップ
			if(exceedAwakeSkillList[ i ] == null||exceedAwakeSkillList[ i ].ExAwakeEquipCardId != skillCardid) {
				continue;	
			}
			
			// 指定されたカードIDのカードに付与されているエクシードスキルが変更されているか判定する
			if ( null == m_equipExAwakeInfos [ i ] || m_equipExAwakeInfos[ i ].cardID != skillCardid ) {
				return true;
			}
		}
		return false;
	}
	#endregion
}
