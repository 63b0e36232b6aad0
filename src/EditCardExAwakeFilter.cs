/*
 * Filter panel inside the card sort dialog. Each toggle button stands for one value, keyed by its
 * ButtonID, and an extra on/off button selects or clears all of them. The selection lives in
 * m_exAwakeCountList: Initialize loads it from PlayersStatus and OnClickCloseButton saves it back.
 * A full selection is saved as an empty list, so empty and all mean the same filter. Closing with
 * nothing selected shows a dialog and keeps the panel open; otherwise the parent dialog re-sorts
 * and updates its filter button.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EditCardExAwakeFilterのクラス
/// </summary>
public class EditCardExAwakeFilter : MonoBehaviour
{
	/// <summary>
	/// コンポーネント
	/// </summary>

	[SerializeField] private EX2D_Button[] m_exAwakeCountButtons = null;			// 解放個数
	/// <summary>
	/// The on/off button's background and label sprites, swapped by SetButtonOnOffSprite.
	/// </summary>
	[SerializeField] private exSprite m_btnOnOffBG = null;
	[SerializeField] private exSprite m_btnOnOffLabel = null;
	[SerializeField] private EX2D_Button m_backButton = null;

	private EditCardSortDialog m_parentCardSortDialog;

	/// <summary>
	/// クラス変数
	/// </summary>

	// 選択したボタンのIndex
	private List<int> m_exAwakeCountList = new List<int>();

	// 現在On/OffBtnがどっちでるか
	private bool m_isBtnOn = true;


	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( EditCardSortDialog parent )
	{
		// 親の代入
		m_parentCardSortDialog = parent;

		// 選択していたボタンのListを取得
		m_exAwakeCountList = PlayersStatus.GetInstance().GetCardExAwakeCountFilterMode();

		int btnCount = m_exAwakeCountButtons.Length;
		// A stored empty list means all, so both an empty and a full list fill the selection with
		// every ID.
		if ( ( m_exAwakeCountList.Count == 0 ) || ( m_exAwakeCountList.Count == btnCount ) ) {
			this.SetAllExAwakeBtnOn();
		}
		else
		{
			for( int i = 0; i < btnCount; i++ ) {
				// Highlights only the buttons whose ID is in the list; the others keep their
				// current sprite.
				if( m_exAwakeCountList.FindIndex( x => x == m_exAwakeCountButtons[i].ButtonID ) != -1 ) {
					SetButtonSprite( m_exAwakeCountButtons[i].gameObject, true );
				}
			}

			// With a partial selection, the on/off button offers select-all.
			this.SetButtonOnOffSprite( true );
		}
	}

	/// <summary>
	/// ボタンの状態を全て選択状態にして更新
	/// </summary>
	public void SetAllExAwakeBtnOn( bool isUpdateBtnSprite = true )
	{
		// 全て選択状態からでるので、リストを空にする
		m_exAwakeCountList.Clear();

		int btnCount = m_exAwakeCountButtons.Length;
		for( int i = 0; i < btnCount; i++ ) {
			// Afterwards the list holds every ID. With isUpdateBtnSprite false, as ReOpenInit
			// passes, the sprites are left untouched.
			m_exAwakeCountList.Add( m_exAwakeCountButtons[i].ButtonID );

			if( isUpdateBtnSprite ) {
				SetButtonSprite( m_exAwakeCountButtons[i].gameObject, true );
			}
		}

		// ボタン表示をOffに
		this.SetButtonOnOffSprite( false );
	}

	/// <summary>
	/// ボタンの状態を全て非選択状態にして更新
	/// </summary>
	private void SetAllExAwakeBtnOff()
	{
		// 全て非選択状態からでるので、リストを空にする
		m_exAwakeCountList.Clear();

		
		int btnCount = m_exAwakeCountButtons.Length;
		for( int i = 0; i < btnCount; i++ ) {
			SetButtonSprite( m_exAwakeCountButtons[i].gameObject, false );
		}

		// ボタン表示をOnに
		this.SetButtonOnOffSprite( true );
	}

	/// <summary>
	/// 個別ボタンのステータス表示状態を変更する
	/// </summary>
	private void SetButtonSprite( GameObject obj, bool isEnable )
	{
		// オブジェクトがExSpriteを持ってるはず
		exSprite sprite = obj.GetComponent(typeof(exSprite)) as exSprite;

		// 選択中
		if( isEnable ) {
			Utils.ReplaceSpriteByName( sprite, "4_btn_card_ok", false, true );
			// Selected buttons are 56 high and normal ones 48.
			sprite.height = 56.0f;
		} 
		else

		//普通
		{
			Utils.ReplaceSpriteByName( sprite, "2_btn_sort", false, true );
			sprite.height = 48.0f;
		}
	}

	/// <summary>
	/// On/Offボタンの表示を切り替える
	/// </summary>
	private void SetButtonOnOffSprite( bool isBtnOn )
	{
		if( isBtnOn == true ) {
			m_btnOnOffBG.SetSprite( m_btnOnOffBG.atlas, m_btnOnOffBG.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			m_btnOnOffLabel.SetSprite( m_btnOnOffLabel.atlas, m_btnOnOffLabel.atlas.GetIndexByName( "sort_family_on" ), false );

			// m_isBtnOn is true while the button offers select-all and false while it offers
			// clear-all.
			m_isBtnOn = true;
		} 
		else
		{
			m_btnOnOffBG.SetSprite( m_btnOnOffBG.atlas, m_btnOnOffBG.atlas.GetIndexByName( "4_btn_card_ng" ), false );
			m_btnOnOffLabel.SetSprite( m_btnOnOffLabel.atlas, m_btnOnOffLabel.atlas.GetIndexByName( "sort_family_off" ), false );

			m_isBtnOn = false;
		}
	}

	/// <summary>
	/// 再度表示した時に呼ぶ初期化処理
	/// </summary>
	public void ReOpenInit()
	{
		// 選択していたボタンのListが空、又は全部押されているならonにする
		if( ( m_exAwakeCountList.Count == 0 ) || ( m_exAwakeCountList.Count == m_exAwakeCountButtons.Length ) ) {
			// Reopening with an empty or full list refills it to all IDs without repainting the
			// buttons.
			this.SetAllExAwakeBtnOn( false );
		}
		// Links the back button while open; closing unlinks it.
		Utils.SetBackButtonLink( true, m_backButton );
    }

	/// <summary>
	/// OnOffボタンを押された時の処理
	/// </summary>
	public void OnClickOnOffButton()
	{
		// もし全てがオンならオフに、オフならオンにする
		if( m_isBtnOn == true ) {
			this.SetAllExAwakeBtnOn();
		}
		else
		{
			this.SetAllExAwakeBtnOff();
		}
	}

	/// <summary>
	/// いずれかの解放個数ボタンを押された時の処理
	/// </summary>
	private void OnClickFilterButton( EX2D_Button btn )
	{
		// index取得
		int index = m_exAwakeCountList.FindIndex( x => x == btn.ButtonID );

		// リストの中に存在してなければ追加して、表示をOnにする
		if( index == -1 ) {
			m_exAwakeCountList.Add( btn.ButtonID );
			SetButtonSprite( btn.gameObject, true );

			// 全て選択状態ならボタンもOnにする
			if( m_exAwakeCountList.Count == m_exAwakeCountButtons.Length ) {
				this.SetButtonOnOffSprite( false );
			}
			else
			{
				this.SetButtonOnOffSprite( true );
			}
		} 
		else
		{
			// index調査後はリストから削除して、OffのSpriteに変更する
			m_exAwakeCountList.RemoveAt( index );
			// A removal always leaves a partial selection, so select-all is offered.
			SetButtonSprite( btn.gameObject, false );

			// 必ず全部押されているとはならないのでOnにする
			this.SetButtonOnOffSprite( true );
		}
	}

    



    /// <summary>
    /// 閉じるボタンを押された時の処理
    /// </summary>
    private void OnClickCloseButton()
	{		
		// 全部外したら表示するか確認
		if( m_exAwakeCountList.Count == 0 ) {

			// 選択肢をプレハブから使用
			UnityEngine.Object.Instantiate( Resources.Load ( "Prefabs/System/Dialog" ) );
			
			// テキスト情報を入力
			DialogManager.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, "セットされてる潜在結晶の数", "セットされてる潜在結晶の数を最低１つタイプは選択する必要があります。" );
			// The warning dialog destroys itself and its close callback does nothing. Returning
			// here keeps the panel open and nothing is saved.
			DialogManager.GetInstance().SetAutoDestroy( true );

			DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( int result ) =>
			{
			});

			// 終了
			return;
		}
		// 全部押されていたらリストを空にする
		else 
		if( m_exAwakeCountList.Count == m_exAwakeCountButtons.Length ) {
			// A full selection is saved as an empty list.
			m_exAwakeCountList.Clear();
		}

		// 現在押されているボタンの情報を渡す
		PlayersStatus.GetInstance().SetCardExAwakeCountFilterMode( m_exAwakeCountList );

		if( m_parentCardSortDialog != null ) {
			// 親のリソートをかける
			m_parentCardSortDialog.Execute( EditCardManager.GetInstance().GetSortType(), true );
			m_parentCardSortDialog.SetExAwakeButtonSprite( m_exAwakeCountList.Count == 0 );
		}


		// ダイアログを閉じる
		this.gameObject.SetActive( false );
		Utils.SetBackButtonLink( false, m_backButton );
    }
}
