/*
 * Runs the tab bar that switches the deck edit screen between member selection, equipment
 * exceed-skill equipping and role-skill equipping. Initialize hides the bar entirely or drops one
 * tab and widens the other two. A tab press passes the target mode method to the window's
 * TabSwitchConfirmChanged. The two equip modes first check the player's material-box
 * auto-allocation setting; when it is off, a yes/no dialog, a server request and a one-frame delay
 * come before the switch. Every switch saves the inventory page of the old tab and restores the
 * new tab's page, and m_isButtonBusy blocks further presses until the window reports the new mode
 * is built.
 */
using UnityEngine;
using System;

/// <summary>
/// 役職スキル機能での装備品エクシードスキルのタブ管理クラス
///</summary>
public class EditDeckExAwakeEquipTabs : MonoBehaviour
{
	/// <summary>
	/// Tabの状態
	/// </summary>
	public enum TabType
	{
		/// <summary>
		/// Values double as indices into m_Tabs, m_modeChangeMethods and the page cache, so all
		/// three must follow this order.
		/// </summary>
		DeckMemberSelect,	//編集状態に
		ExAwakeEquip,		//装備品エクシードスキルの装備状態に
		ExAwakeSupporterEquip,	//役職スキルの装備状態に
	}

	#region properties
	/// <summary>
	/// 現在の状態を取得するプロパティ
	/// </summary>
	public bool IsExAwakeEquipMode{ get; private set; }

	/// <summary>
	/// 役職スキル装備を取得するプロパティ 
	/// </summary>
	public bool IsUseExAwakeSupporter{ get; private set; }
	#endregion

	#region variables
	[SerializeField] private EX2D_Button m_btnDeckMemberSelect;
	[SerializeField] private EX2D_Button m_btnExAwakeEquip;
	[SerializeField] private EX2D_Button m_btnExAwakeSupporterEquip;
	[SerializeField] private GameObject m_bar;
	[SerializeField] private Transform m_arrow;
	/// <summary>
	/// Set only by Initialize when at least one equip tab is drawn. While it is null, IsCanPress
	/// refuses every press and the mode methods do nothing.
	/// </summary>
	private EditDeckWindow m_editDeckWindow = null;

	private EX2D_Button[] m_Tabs;
	private Action[] m_modeChangeMethods;

	//エクセスキルボタンを表示し過ぎないようにするために容易したボタンタイプのIndex配列
	private int[] m_destinationIndexs = {
		(int)TabType.DeckMemberSelect,
		(int)TabType.ExAwakeEquip,
		(int)TabType.ExAwakeSupporterEquip
	};

	/// <summary>
	/// Sprite name passed to the tab border on/off helpers.
	/// </summary>
	private readonly string TAB_SPRITE_NAME = "f_btn";
	/// <summary>
	/// With only two tabs, each is resized to 185 wide and placed at x = -110 and x = 110.
	/// </summary>
	private readonly float TWO_TAB_WIDTH = 185f;
	private readonly float TWO_TAB_POS_X = 110f;

	/// <summary>
	/// Switch to run once the server confirms auto-allocation is on.
	/// </summary>
	private Action m_autoAllocationSettingCallback = null;
	/// <summary>
	/// Set when a mode switch starts and cleared by the window's completion callback; IsCanPress
	/// refuses input while it is set.
	/// </summary>
	private bool m_isButtonBusy = false;

	private TabType m_nowTabType;
	/// <summary>
	/// Tab left by the latest switch; its index is where the outgoing inventory page is saved.
	/// </summary>
	private TabType m_beforTabType;

	/// <summary>
	/// One saved inventory page per TabType, created in Initialize.
	/// </summary>
	private int[] m_eachTabInventryPageChache;

	/// <summary>
	/// Material-box setting read once in Initialize and updated locally after a successful request.
	/// </summary>
	private int m_materialBoxStatus;
	#endregion

	#region private method
	/// <summary>
	/// タブ一覧生成
	/// </summary>
	private void CreateTabList()
	{
		// Order must match TabType.
		m_Tabs = new EX2D_Button[]
		{
			m_btnDeckMemberSelect,
			m_btnExAwakeEquip,
			m_btnExAwakeSupporterEquip
		};
	}

	/// <summary>
	/// モードチェンジ時に使用するメソッドを配列に格納する
	/// </summary>
	private void CreateModeChangeMethods()
	{
		// Order must match TabType, because OnPresseModeChangeButton picks the entry by tab index.
		m_modeChangeMethods = new Action[]
		{
			ChangeDeckMemberSelectMode,
			ChangeCardAwakeCrystalEquipMode,
			ChangeDeckAwakeCrystalEquipMode
		};
	}
	#endregion


	#region public method
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( bool isExAwakeSupporterDraw, bool isExAwakeEquipDraw, EditDeckWindow editDeckWindow )
	{
		// With neither equip tab drawn, the bar is hidden and no other setup runs.
		if (isExAwakeSupporterDraw == false && isExAwakeEquipDraw == false) {
			//存在もしない
			this.gameObject.SetActive (false);
			return;
		} 

		// Created before the first ChangeButtonEnableInRelatedTabs so that call can save and
		// restore pages.
		m_eachTabInventryPageChache = new int[m_destinationIndexs.Length];

		if( null == m_Tabs )
		{
			CreateTabList();
		}
		if( null == m_modeChangeMethods )
		{
			CreateModeChangeMethods();
		}
		m_bar.SetActive (true);
		this.gameObject.SetActive (true);
		// m_nowTabType starts as DeckMemberSelect, so this saves the current page into slot 0 and
		// restores that same page.
		ChangeButtonEnableInRelatedTabs( TabType.DeckMemberSelect );

		m_editDeckWindow = editDeckWindow;
		m_materialBoxStatus = EL_Singleton<PlayersStatus>.GetInstance().getMaterialBoxStatus();

		// Both flags cannot be false here, so at most one of these two branches runs.
		if (isExAwakeSupporterDraw == false) {
			m_btnExAwakeSupporterEquip.gameObject.SetActive (false);
			SetTwoButtonWidthAndPos (m_btnDeckMemberSelect.gameObject, m_btnExAwakeEquip.gameObject);
		}
		if (isExAwakeEquipDraw == false) {
			m_btnExAwakeEquip.gameObject.SetActive (false);
			SetTwoButtonWidthAndPos (m_btnDeckMemberSelect.gameObject, m_btnExAwakeSupporterEquip.gameObject);
		}
	}

	private void SetTwoButtonWidthAndPos(GameObject obj1, GameObject obj2)
	{
		// Only buttons that carry an exSpriteBorder are resized and moved.
		exSpriteBorder mainTab = obj1.GetComponent<exSpriteBorder>();
		if (mainTab != null) {
			mainTab.width = TWO_TAB_WIDTH;
			Vector3 pos = mainTab.transform.localPosition;
			pos.x = -TWO_TAB_POS_X;
			mainTab.transform.localPosition = pos;
		}
		exSpriteBorder subTab = obj2.GetComponent<exSpriteBorder>();
		if (subTab != null) {
			subTab.width = TWO_TAB_WIDTH;
			Vector3 pos = subTab.transform.localPosition;
			pos.x = TWO_TAB_POS_X;
			subTab.transform.localPosition = pos;
		}
	}


	/// <summary>
	/// 関連するタブの表示を変更する
	/// </summary>
	public void ChangeButtonEnableInRelatedTabs( TabType tabType )
	{
		// The old tab must be recorded before m_nowTabType changes, because the cache write uses
		// it.
		m_beforTabType = m_nowTabType;
		ChangeTabs( tabType );
		m_nowTabType = tabType;
		if( null != m_eachTabInventryPageChache )
		{
			EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
			int oldCachePage = manager.SelectedInventoryPage;
			// Example: on the member tab at page 3, switching to ExAwakeEquip stores 3 in slot 0
			// and restores whatever slot 1 held, which is 0 on the first visit.
			m_eachTabInventryPageChache[(int)m_beforTabType] = oldCachePage;
			int newCachePage = m_eachTabInventryPageChache[(int)m_nowTabType];
			manager.chacheInventory.SetChachePageIndex( newCachePage );
		}
	}

	/// <summary>
	/// ボタン表示を変更する
	/// </summary>
	/// <param name="tabType">TabType</param>
	private void ChangeButtons( TabType tabType )
	{
		int buttonCnt = m_Tabs.Length;
		for( int i = 0; i < buttonCnt; i++ )
		{
			// Only the button of the given tab stays active.
			m_Tabs[i].gameObject.SetActive( i == (int)tabType );
		}
	}
	
	/// <summary>
	/// タブ表示を変更する
	/// </summary>
	/// <param name="tabType">TabType</param>
	private void ChangeTabs( TabType tabType )
	{
		int tabCnt = m_Tabs.Length;
		for( int i = 0; i < tabCnt; i++ )
		{
			if( i == (int)tabType )
			{
				Utils.TabButtonBorderOn( m_Tabs[i], TAB_SPRITE_NAME );
				// Moves the arrow under the selected tab and centres it horizontally while keeping
				// its y and z.
				m_arrow.parent = m_Tabs[i].transform;
				m_arrow.transform.localPosition = new Vector3 ( 0, m_arrow.transform.localPosition.y, m_arrow.transform.localPosition.z );
			}
			else
			{
				Utils.TabButtonBorderOff( m_Tabs[i], TAB_SPRITE_NAME );
			}
		}
	}

	/// <summary>
	/// 押下可能か判定する
	/// </summary>
	/// <return>押下できる場合はtrue、それ以外はfalse</return>
	private bool IsCanPress()
	{
		EditCardManager inventoryManager = EL_Singleton<EditCardManager>.GetInstance();
		// A press is refused while the deck slides, a switch is in progress, the inventory is
		// changing, the manager disallows taps or small images are still being requested.
		if( null == m_editDeckWindow || 
			m_editDeckWindow.IsDeckSliding || 
				m_isButtonBusy ||
					m_editDeckWindow.IsInventoryChanging ||
						!inventoryManager.isAllowTap () ||
							inventoryManager.GetIsRequestSmallImage () )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 役職スキル素材自動振り分け設定ダイアログを開く
	/// </summary>
	/// <param name="callback">設定処理完了コールバック</param>
	/// <param name="tabType">該当のタブ種別</param>
	/// <return>ダイアログを表示する場合はtrue、それ以外の場合はfalse</return>
	private bool OpenCheckAutoAllocationSettingsDialog( Action callback, TabType tabType )
	{
		//役職スキル素材自動振り分けがオンの場合は、そのまま処理を終了する
		if( (int)PlayersStatus.MaterialBoxSetting.AutoAwakeOn == m_materialBoxStatus )
		{
			// False tells the caller to switch right away without a dialog.
			return false;
		}

		//自動振り分け処理完了後に実行されるコールバック
		m_autoAllocationSettingCallback = callback;
		
		//自動振り分けをオンにするかどうかの確認ダイアログを呼び出す
		SoundManager.I.PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			
		// The dialog prefab is instantiated before DialogManager is configured below.
		UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog/DialogBasic" ) );
		
		string title = GameString.GetString("EX_AWAKE_SUPPORTER_AUTO_MATELIALBOX_ON_DIALOG_TITLE");
		string tabNameCaption = GameString.GetString("EX_AWAKE_EQUIP_TAB_NAME");
		if (tabType == EditDeckExAwakeEquipTabs.TabType.ExAwakeSupporterEquip) {
			tabNameCaption = GameString.GetString("EX_AWAKE_SUPPORTER_TAB_NAME");
		}
		// The tab name shown in the message depends on which equip tab was pressed.
		string message = String.Format(GameString.GetString("EX_AWAKE_SUPPORTER_AUTO_MATELIALBOX_ON_DIALOG"), tabNameCaption);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.YESNO, title, message, true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( OnCompleteCloseDialog );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );

		return true;
	}

	/// <summary>
	/// 役職スキル素材自動振り分け設定ダイアログを閉じた後の処理
	/// </summary>
	/// <param name="result">選択した処理種別</param>
	private void OnCompleteCloseDialog( int result )
	{
		// Only YES sends the request. Any other answer sends nothing, and the tab is not switched.
		if( (int)Consts.DIALOG_RESULT.YES == result )
		{
			//役職スキル素材自動振り分けをONに更新
			m_materialBoxStatus = (int)PlayersStatus.MaterialBoxSetting.AutoAwakeOn;
			// The local status is updated before the request, so a retry sends the same value.
			NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus( 
			                                                                 m_materialBoxStatus
			                                                                 , SetAutoAllocationSettingsComplete);
			return;
		}
	}
	
	/// <summary>
	/// 役職スキル素材自動振り分け設定完了後の処理
	/// </summary>
	/// <param name="status">API通信結果</param>
	private void SetAutoAllocationSettingsComplete( int status)
	{
		// Any status other than 1 shows the network error dialog.
		if (status == 1) {
			//監獄ステータスを更新
			EL_Singleton<PlayersStatus>.GetInstance().setMaterialBoxStatus(m_materialBoxStatus);
			if( null != m_autoAllocationSettingCallback )
			{
				// Runs the pending switch once and clears it.
				m_autoAllocationSettingCallback();
				m_autoAllocationSettingCallback = null;
			}
		} else {
			//failed
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, 
			                                         (int result) => 
			                                         { 
				// Closing the error dialog resends the request with the same handler, so a failed
				// request is retried until it succeeds.
				NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus(
					m_materialBoxStatus
					,SetAutoAllocationSettingsComplete);
				}, 0);
		}
	}
	
	/// <summary>
	/// モード変更ボタンを押したときの処理
	/// </summary>
	/// <param name="button">押されたボタン</param>
	public void OnPresseModeChangeButton( EX2D_Button button )
	{
		// The dialog above is closed before switching.
		if ( !IsCanPress() )
		{
			return;
		}

		int buttonCnt = m_Tabs.Length;
		for( int i = 0; i < buttonCnt; i++ )
		{
			if( m_Tabs[i] == button )
			{
				// The selected mode method is handed to the window, which decides whether and when
				// to run it.
				m_editDeckWindow.CloseDirectExAwakeDescriptionDialog();

				//m_destinationIndexsのインデックスは、1つ目のボタンがTabType.DeckMemberSelectを示し、
				//2つ目のボタンが2つ目にあるものがあるTabType.ExAwakeEquipを指している。
					m_editDeckWindow.TabSwitchConfirmChanged(m_modeChangeMethods[ m_destinationIndexs[ i ] ]);
				break;
			}
		}
	}

	/// <summary>
	/// モードを変更を変更する
	/// </summary>
	private void ChangeDeckMemberSelectMode()
	{
		if( null == m_editDeckWindow )
		{
			return;
		}

		ChangeButtonEnableInRelatedTabs( TabType.DeckMemberSelect );
		
		IsExAwakeEquipMode = false;
		IsUseExAwakeSupporter = false;
		
		// Stays busy until the window finishes building member selection.
		m_isButtonBusy = true;
		
		m_editDeckWindow.ChangeCardBox (EditCardInventory.CardBoxType.CardBoxTypeDECK);
		m_editDeckWindow.CreateDeckMemberSelect( () => { m_isButtonBusy = false; } );
	}

	/// <summary>
	/// 装備品の役職スキルの装備状態に変更する
	/// </summary>
	private void ChangeCardAwakeCrystalEquipMode()
	{
		if( null == m_editDeckWindow )
		{
			return;
		}

		// True means a dialog is shown, and the switch then happens only after a confirmed
		// request.
		bool isOpenDialog = OpenCheckAutoAllocationSettingsDialog( SwitchToCardAwakeCrystalEquipModeAfterRequestFinished, TabType.ExAwakeEquip );
		if( isOpenDialog )
		{
			return;
		}
		SwitchToCardAwakeCrystalEquipMode();
	}

	/// <summary>
	/// 装備品の役職スキルの装備状態に変更する
	/// </summary>
	private void SwitchToCardAwakeCrystalEquipMode()
	{
		ChangeButtonEnableInRelatedTabs( TabType.ExAwakeEquip );
		
		IsExAwakeEquipMode = true;
		IsUseExAwakeSupporter = false;
		
		m_isButtonBusy = true;
		
		// The material filter and card box change only after the window finishes building the
		// equip view.
		m_editDeckWindow.CreateCardAwakeEquip( () => 
		{ 
			PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
			//復帰時に問題になるので、一度取得して格納する
			playerStatus.GetMaterialFilterSettings ();
			playerStatus.MaterialBoxFilterCategoryID = (int)MaterialBoxDefine.Category.Exawake;
			playerStatus.SetMaterialFilterSettings ();
			m_editDeckWindow.ChangeCardBox (EditCardInventory.CardBoxType.CardBoxTypeMATERIAL);
			m_isButtonBusy = false; 
		} );
	}

	/// <summary>
	/// 役職スキルリクエスト完了後に装備品の役職スキルの装備状態に変更する
	/// </summary>
	private void SwitchToCardAwakeCrystalEquipModeAfterRequestFinished()
	{
		// Switches one frame after the request completes. This runs as a coroutine on this
		// component, so the component must still be active.
		StartCoroutine( Utils.WaitForOneFrame( SwitchToCardAwakeCrystalEquipMode ) );
	}
	
	/// <summary>
	/// 役職スキル所持カード専用の役職スキル装備状態に変更する
	/// </summary>
	private void ChangeDeckAwakeCrystalEquipMode()
	{
		if(null == m_editDeckWindow )
		{
			return;
		}

		bool isOpenDialog = OpenCheckAutoAllocationSettingsDialog( SwitchToDeckAwakeCrystalEquipModeAfterRequestFinished, TabType.ExAwakeSupporterEquip );
		if( isOpenDialog )
		{
			return;
		}
		SwitchToDeckAwakeCrystalEquipMode();
	}
	
	/// <summary>
	/// 役職スキル所持カード専用の役職スキル装備状態に変更する
	/// </summary>
	private void SwitchToDeckAwakeCrystalEquipMode()
	{
		ChangeButtonEnableInRelatedTabs( TabType.ExAwakeSupporterEquip );
		
		IsExAwakeEquipMode = true;
		IsUseExAwakeSupporter = true;
		
		m_isButtonBusy = true;
		
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.GetMaterialFilterSettings();
		// The filter category depends on isEnableExAwakeEvol, and the settings are read before
		// being changed and saved.
		if ( playerStatus.isEnableExAwakeEvol ) {
			//復帰時に問題になるので、一度取得して格納する
			playerStatus.MaterialBoxFilterCategoryID = (int)MaterialBoxDefine.Category.ExAwakeSupporter;
		} else {
			playerStatus.MaterialBoxFilterCategoryID = (int)MaterialBoxDefine.Category.Exawake;
		}
		playerStatus.SetMaterialFilterSettings();
		m_editDeckWindow.ChangeCardBox (EditCardInventory.CardBoxType.CardBoxTypeMATERIAL);
		m_editDeckWindow.CreateDeckAwakeCrystalEquip(() => { m_isButtonBusy = false; } );
	}
	
	/// <summary>
	/// 役職スキルリクエスト完了後に装備品の役職スキルの装備状態に変更する
	/// </summary>
	private void SwitchToDeckAwakeCrystalEquipModeAfterRequestFinished()
	{
		StartCoroutine( Utils.WaitForOneFrame( SwitchToDeckAwakeCrystalEquipMode ) );
	}

	/// <summary>
	/// 時減時の処理
	/// </summary>
	private void OnDestroy()
	{
		// Clears the manager's cached inventory page when the tab bar is destroyed.
		EL_Singleton<EditCardManager>.GetInstance().chacheInventory.ResetChachePageIndex();
	}
	#endregion
}
