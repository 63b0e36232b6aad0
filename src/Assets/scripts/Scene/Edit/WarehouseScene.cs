/*
 * Runs the card storage editing screen as a singleton. Enter loads card info, then builds the
 * window and gives it Exit as its close callback; Exit destroys the window and runs the caller's
 * callback. RequestWarehouse and RequestWarehouseDraw send distinct card ids to the server. On
 * success, OnWarehouse updates EditCardManager's lists, reloads images and then user status before
 * the caller's completion runs. On failure, a dialog either switches to the FATAL scene or repeats
 * the step from the parameters saved in fields, which a second call made before the first finishes
 * overwrites. RequestAddWarehouse follows the same request, status reload and completion chain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using _SceneManager = GameManager;

public class WarehouseScene : EL_Singleton<WarehouseScene>
{
	/// <summary>
	/// Two view modes: OnPresse toggles between them and SetReturnDeck forces DECK.
	/// </summary>
	public enum Warehouse
	{
		DECK,
		WAREHOUSE,
	};
	
	private WarehouseWindow		m_window;
	private System.Action		m_onExit;
	
	/// <summary>
	/// Starts as DECK, the enum's zero value.
	/// </summary>
	private	Warehouse			state;
	
	private EditCardManager Manager{get{return EL_Singleton<EditCardManager>.GetInstance();}}
	
	/// <summary>
	/// Arguments of the last move request, kept so a retry from the error dialog can resend the
	/// same request.
	/// </summary>
	private EditCardInfo[]				m_warehouseInfoBuff;
	private int							m_warehouseNo;
	private	System.Action				m_onCompleteWarehouse;
	/// <summary>
	/// Chooses which of the two move requests OnErrorWarehouse repeats.
	/// </summary>
	private bool						m_isWarehouseDraw;
	
	/// <summary>
	/// Kept so OnAddWarehouse can resend the same add request on retry.
	/// </summary>
	private int							m_addWarehouseNo;
	private	System.Action				m_onCompleteAddWarehouse;
	
	public Warehouse GetState()
	{
		return state;
	}
	
	protected override void Initialize()
	{
		
	}
	
	public void Refresh()
	{
		m_window.Refresh();
	}
	
	/// <summary>
	/// The window exists only after the card info request completes, so Refresh and the forwarding
	/// getters below need Enter's callback to have run first.
	/// </summary>
	public void Enter(System.Action onExit)
	{
		this.m_onExit = onExit;
		
		Manager.RequestCardInfo
		(
			delegate()
			{
				SetupEditWindow();
				
				_SceneManager.GetInstance().DestroyTopMenu();
				Manager.DestoryCategoryWindow();
				FaderManager.GetInstance().FadeIn_Master( null );
			
				// 即時リクエスト発行中にダイアログを出すのはやめる。
				EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(
	                delegate
	                {
	                    // Nothing follows the image load here; the callback only satisfies the
	                    // parameter.
	                    return;
	                }
				, true);
			}
		,true);
	}
	
	public void OnPresse()
	{
		state = state == Warehouse.DECK ? Warehouse.WAREHOUSE : Warehouse.DECK;
	}
	
	/// <summary>
	/// Parents the new window under the manager's transform and sets a local z of -100, then passes
	/// Exit as the window's close callback.
	/// </summary>
	private void SetupEditWindow()
	{
		var obj = UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/EditCard/Warehouse/WarehouseWindow" ) ) as GameObject;
		m_window = obj.GetComponent< WarehouseWindow >();
		
		m_window.transform.parent       = Manager.transform;
		m_window.transform.localPosition = new Vector3( 0f, 0f, -100f );
        
		m_window.Initialize
		(
			this.Exit
		);
	}
	
	/// <summary>
	/// Needs Enter to have set m_onExit, and is also reached from the window through the callback
	/// passed in SetupEditWindow.
	/// </summary>
	public void Exit()
	{
		GameObject.Destroy( m_window.gameObject );
		m_window = null;
		
		m_onExit();
	}
	
	public void RequestWarehouse(EditCardInfo[] infos, int targetWarehouseNo, System.Action onComplete)
	{
		m_warehouseInfoBuff		= infos;
		m_warehouseNo			= targetWarehouseNo;
		m_onCompleteWarehouse	= onComplete;
		m_isWarehouseDraw		= false;
		
		// Drops repeated ids, for example ids 5, 5, 7 become [5, 7]; Contains is a linear scan, so
		// this is quadratic in the number of cards.
		ArrayList idArr = new ArrayList();
		
		foreach(EditCardInfo info in m_warehouseInfoBuff)
		{
			if (idArr.Contains(info.id)) continue;
			
			idArr.Add(info.id);
		}
		
		NetworkRequestManager.GetInstance().requestCardWarehouse	(
																		AbstractNetworkAction.userId,
																		0,
																		idArr,
																		targetWarehouseNo,
																		OnWarehouse,
																		OnErrorWarehouse
																	);
	}
	
	public void RequestWarehouseDraw(EditCardInfo[] infos, int targetWarehouseNo, System.Action onComplete)
	{
		m_warehouseInfoBuff		= infos;
		m_warehouseNo			= targetWarehouseNo;
		m_onCompleteWarehouse	= onComplete;
		m_isWarehouseDraw		= true;
		
		ArrayList idArr = new ArrayList();
		
		foreach(EditCardInfo info in m_warehouseInfoBuff)
		{
			if (idArr.Contains(info.id)) continue;
			
			idArr.Add(info.id);
		}
		
		NetworkRequestManager.GetInstance().requestCardWarehouseDraw(
			AbstractNetworkAction.userId,
			0,
			idArr,
			targetWarehouseNo,
			OnWarehouse,
			OnErrorWarehouse);
	}
	
	private void OnWarehouse()
	{
		List<int>		cardIds = new List<int>();
		
		// With a null or empty buffer the lists are left untouched, but images and user status are
		// still reloaded.
		if(m_warehouseInfoBuff != null && m_warehouseInfoBuff.Length > 0)
		{
			// cardIds gathers distinct cardID values, which go to the image request below; idArr
			// gathers distinct id values for the manager's lists.
			foreach(EditCardInfo info in m_warehouseInfoBuff)
			{
				if (cardIds.Contains(info.cardID)) continue;
				
				cardIds.Add(info.cardID);
			}
			
			List<long>		idArr = new List<long>();
			
			foreach(EditCardInfo info in m_warehouseInfoBuff)
			{
				if (idArr.Contains(info.id)) continue;
				
				idArr.Add(info.id);
			}
			
			// Moves the cards into the warehouse list, removes them from the current list, then
			// rebuilds deck order and re-sorts with the current sort type.
			Manager.AddWarehouseCardInfos(idArr);
			Manager.RemoveCardInfos(idArr);
			Manager.RefreshDeckOrder();
			Manager.Sort(Manager.GetSortType());
		}
		
		Manager.RequestImageSmallNearCurrentInventoryPage(
            delegate
            {
                EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteWarehouse);
                return;
            }
		, true, cardIds.ToArray());
	}
	
	/// <summary>
	/// A negative result means the status reload failed; retry repeats only the status reload,
	/// because the card move already succeeded.
	/// </summary>
	private void OnCompleteWarehouse(int result)
	{
		if(result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog
			(
					(int)DialogManager.Type.CLOSE_RETRY,
					result,
					(System.Action<int>)delegate(int _result)
					{
						if(_result == 0)
						{
							GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						}
						else
						{
							EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteWarehouse);
						}
					}
					,
					(int)DialogManager.Type.CLOSE
			
			);
			return;
		}
		
		m_onCompleteWarehouse();
	}
	
	/// <summary>
	/// Retry resends whichever move request was issued last, using the buffered infos, number and
	/// completion.
	/// </summary>
	private void OnErrorWarehouse(int state)
	{
		DialogManager.GetInstance().InvokeNetworkErrorDialog
		(
				(int)DialogManager.Type.CLOSE_RETRY,
				state,
				(System.Action<int>)delegate(int result)
				{
					if(result == 0)
					{
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
					else if(m_isWarehouseDraw)
					{
						RequestWarehouseDraw(m_warehouseInfoBuff, m_warehouseNo, m_onCompleteWarehouse);
					}
					else
					{
						RequestWarehouse(m_warehouseInfoBuff, m_warehouseNo, m_onCompleteWarehouse);
					}
				}
				,
				(int)DialogManager.Type.CLOSE
		);
	}
	
	public void RequestAddWarehouse(int addWarehouseNo, System.Action onComplete)
	{
		m_addWarehouseNo			= addWarehouseNo;
		m_onCompleteAddWarehouse	= onComplete;
		
		NetworkRequestManager.GetInstance().requestAddWarehouse	(
																		AbstractNetworkAction.userId,
																		0,
																		m_addWarehouseNo,
																		OnAddWarehouse
																	);
	}
	
	/// <summary>
	/// A negative result opens the error dialog; otherwise user status is reloaded before the
	/// caller's completion runs.
	/// </summary>
	private void OnAddWarehouse(int result)
	{
		if(result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog
			(
					(int)DialogManager.Type.CLOSE_RETRY,
					result,
					(System.Action<int>)delegate(int _result)
					{
						if(_result == 0)
						{
							GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						}
						else
						{
							RequestAddWarehouse(m_addWarehouseNo, m_onCompleteAddWarehouse);
						}
					}
					,
					(int)DialogManager.Type.CLOSE
			
			);
			return;
		}
		
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteAddWarehouse);
	}
	
	/// <summary>
	/// Like OnCompleteWarehouse, retry repeats only the status reload.
	/// </summary>
	private void OnCompleteAddWarehouse(int result)
	{
		if(result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog
			(
					(int)DialogManager.Type.CLOSE_RETRY,
					result,
					(System.Action<int>)delegate(int _result)
					{
						if(_result == 0)
						{
							GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
						}
						else
						{
							EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteAddWarehouse);
						}
					}
					,
					(int)DialogManager.Type.CLOSE
			
			);
			return;
		}
		
		m_onCompleteAddWarehouse();
	}
	
	/// <summary>
	/// Returns at once when already in DECK. The state is set before the request, so repeated calls
	/// do not send it again; the window refreshes only after the selected warehouse's card info is
	/// reloaded.
	/// </summary>
	public void SetReturnDeck()
	{
		if(this.state == Warehouse.DECK)
		{
			return;
		}
		
		this.state = Warehouse.DECK;
		
		EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
		
		manager.RequestWarehouseCardInfo(manager.SelectedWarehouseNo, true, true,
                                         () =>
											{
												m_window.ChangeCell();
												m_window.StopTranslation();
												m_window.Back();
											});
	}
	
	/// <summary>
	/// This and the two methods below forward to the window and need Enter to have finished.
	/// </summary>
	public EditCardInfo[] GetNowSelectedCards()
	{
		return m_window.GetNowSelectedCards();
	}
	
	public void UpdateCurrentWarehouseCells(EditCardInfo info)
	{
		m_window.UpdateCurrentWarehouseCells(info);
	}
	
	public int[] GetNoReleaseCardIds()
	{
		return m_window.GetNoReleaseCardIds();
	}
}
