/*
 * Base component for a deck-edit container that keeps an ordered list of cells, each of which may
 * hold card info. Most hooks, such as initialize, submit, receive, remove, rollback, cost and
 * connection state, are empty or return defaults, so derived containers supply that behaviour. The
 * shared logic marks the cards of non-empty cells as selected, records the cell infos into a
 * buffer, collects card IDs and undoes a material-box card's selection. The buffer changes only
 * through Record, which Focus(true) calls after the selection flags are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カードを記憶するコレクション
/// </summary>
public class EditDeckContainerBase : MonoBehaviour
{
	protected bool         m_isEdit;
	public    List<EditDeckCellBase> m_cells;
	protected EditDeckWindow m_editDeckWindowScript = null;	//!< このコンテナを所持するデッキ画面のスクリプト

	[SerializeField] protected bool   m_isLoad = false;    //< 初期値セットでtrueになります

	protected string m_deckName = null;                    //< デッキ名;
	/// <summary>
	/// デッキ番号
	/// </summary>
	public int No { protected set; get; }

	/// <summary>
	/// Starts as an empty array rather than null, so the buffer can be read before the first Record
	/// call.
	/// </summary>
	protected EditCardInfo[] m_infoBuff = new EditCardInfo[0]; //< タブ切り替えの際に切断されるごとに保持するためにもの
	public    bool           IsLoad         { get { return m_isLoad;} }
	public virtual string    DeckName       { get { return m_deckName; } set { m_deckName = value; } }

	public virtual void Initialize( int deckNo, EditDeckWindow window, Action<EditDeckContainerBase> onComplete, List<EditCardInfo> cellInfos = null ) {}

	/// <summary>
	/// カードの情報配列を初期化する際に渡されるデータによって初期化する。
	/// </summary>
	/// <param name="deckNo">デッキ番号</param>
	/// <param name="script">親スクリプト</param>
	/// <param name="onComplete">完了時のコールバック</param>
	/// <param name="autoSetCellInfos">配置初期値</param>
	public virtual void InitializeByAutoSet( int deckNo, EditDeckWindow script, Action<EditDeckContainerBase> onComplete, EditCardInfo[] autoSetCellInfos = null) {}

	public virtual  void OnSubmit(){}
	public virtual  void OnBack(){}
	public virtual  bool IsEdit(){ return false; }
	public virtual  int  TotalCost(){ return 0; }

	public void SetIsEdit( bool flag )
	{
		m_isEdit = flag;
	}
	
	/// <summary>
	/// 編集内容をキャンセルして元のデッキを参照する。
	/// </summary>
	/// <param name="onComplete">経過戻り保持用コールバック</param>
	public virtual void Rollback( Action<EditDeckContainerBase> onComplete = null ) { }

	public virtual bool HasLeader(){ return false; }
	public void Focus( bool enable )
	{
		// Empty cells are skipped, so only cells that hold a card get their selection flag
		// changed.
		foreach( EditDeckCellBase c in m_cells )
		{
			if( c.IsEmpty ) continue;
			else            c.CurrentInfo.IsSelected = enable;
		}

		if ( enable )
		{
			// Recording comes after the flag loop, so the buffer is filled once the selection
			// state is set.
			Record();
		}
	}

	public int[] GetCardIDs()
	{
		// Keeps cell order and drops empty cells, e.g. cells [ID 5, empty, ID 9] give [5, 9].
		return m_cells.Where( c => !c.IsEmpty ).Select( c => c.CurrentInfo.cardID ).ToArray();
	}

	public virtual void OnRemove( EditDeckCellBase cell, EditCardInfo info = null )
	{
	}

	public virtual bool OnReceive( EditDeckCellBase cell, EditCardInfo info )
	{
		return false;
	}


	/// <summary>
	/// 遷移時にお掃除すべきものはここで
	/// </summary>
	public virtual void CleanUp()
	{
	}

	/// <summary>
	/// 解放条件を満たしていないカードのID配列
	/// </summary>
	/// <returns></returns>
	public virtual List<int> GetNoReleaseCardIdList()
	{
		return null;
	}

	public virtual void RefreshContainer( CardRefreshContext context = null )
	{
		
	}

	protected void Record()
	{
		// Unlike GetCardIDs, this takes every cell, including empty ones.
		m_infoBuff = GetInfos(); 
	}

	protected void RemoveMaterialCard( EditCardInfo info )
	{
		if( info == null )
		{
			return;
		}

		// Looks up the manager's entry for this card ID and falls back to the passed info when
		// none is found.
		var baseInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID( 0L, info.cardID );
		if(baseInfo == null)
		{
			baseInfo = info;
		}

		if(baseInfo.isMaterialBoxCard)
		{
			// Mana-element material cards have their count reset to zero; any other material card
			// loses one, e.g. a selectCount of 3 becomes 2.
			if( baseInfo.IsMateiralBoxManaElement() || baseInfo.IsMaterialBoxBreakManaPlusLimitElement() )
			{
				baseInfo.selectCount = 0;
			}
			else
			{
				baseInfo.selectCount--;
			}
		}

		baseInfo.IsSelected = false;
	}

	protected void RemoveMaterialCard( EditDeckCellBase cell )
	{
		// An empty cell's info reaches the null check above and returns without change.
		RemoveMaterialCard( cell.CurrentInfo );
	}

	public EditCardInfo[] GetInfos()
	{
		return m_cells.Select( c => c.CurrentInfo ). ToArray();
	}

	/// <summary>
	/// セット情報のView全体を作成する
	/// </summary>
	/// <param name="info">Info.</param>
	/// <returns></returns>
	public virtual GameObject CreateSimpleIconSetS( EditCardInfo info )
	{
		// The first cell is used to build the icon, so a container with no cells yields null.
		if( m_cells == null || m_cells.Count <= 0 )
		{
			return null;
		}

		return m_cells[0].CreateSimpleIconSetS( info );
	}

	public virtual void SetNonEquipExAwakeCardCover( EditCardInfo info )
	{
	}

	public virtual void SetNonEquipExAwakeCardCoverOff( EditCardInfo info )
	{
	}

	public virtual EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
	{
		return null;
	}

	/// <summary>
	/// カードダイアログの残留(デッキダイアログを開いたまま強制的に前画面に戻る)した際の対応
	/// 強制的に画面が動く場合はそれにカードダイアログを同調させる
	/// </summary>
	public virtual void ForceDialogClose()
	{
	}
	
	/// <summary>
	/// 通信中
	/// </summary>
	/// <returns>The connecting.</returns>
	public virtual bool IsConnecting()
	{
		return false;
	}
	
	/// <summary>
	/// 編集内容が有効かどうかを事前にチェックする
	/// </summary>
	public virtual void CanSubmitCheckOnSubmit( Action onCloseComplete )
	{
	}
}
