/*
 * Runs the sell-card screen and the sell request. Enter loads card info, plus material box info
 * when the player has a material box, before prepareEnter builds the SellCardWindow. Exit
 * refreshes the card list, frees the window and calls the stored exit callback. RequestSell
 * buffers the chosen cards and callback and sends the request. On success, OnSell removes the sold
 * cards and reloads nearby images and the user status, and then OnCompleteSell runs the callback;
 * on failure, the player can retry or go to the fatal scene. The forwarding methods use m_window,
 * so they work only between prepareEnter and Exit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SellCardScene : EL_Singleton<SellCardScene> {

	private SellCardWindow m_window;
	private Action m_onExit;
	private EditCardInfo[] m_sellInfoBuff;
	private Action m_onCompleteSell;
	private EditCardManager Manager { get{ return EL_Singleton<EditCardManager>.GetInstance();} }

	protected override void Initialize(){ }

	public void Refresh()
	{
		m_window.Refresh();
	}

	public void DisableSubmitButton()
	{
		m_window.SubmitButtonEnable(false);
	}

	public void Enter(Action onExit)
	{
		m_onExit = onExit;
		
		Manager.RequestCardInfo(() => {
			if(EL_Singleton<PlayersStatus>.GetInstance().getMaterialBoxStatus() > 0 ) {
				EL_Singleton<EditCardManager>.GetInstance().RequestMaterialBoxCardInfoFromCardInventory(false, prepareEnter, true, false);
			}else{
				prepareEnter();
			}
		}, true);
	}
	
	private void prepareEnter()
	{
		SetupEditWindow();
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		Manager.DestoryCategoryWindow();
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
		EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() => {
		}, true, null);
	}

	private void SetupEditWindow()
	{
		m_window = ((GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Sell/SellCardWindow"))).GetComponent<SellCardWindow>();
		m_window.transform.parent = Manager.transform;
		m_window.transform.localPosition = new Vector3(0, 0, -100);
		m_window.Initialize(Exit);
	}

	public void Exit()
	{
		EL_Singleton<EditCardManager>.GetInstance().RefreshCardListData();
		m_window.ReleaseSellRewardTexture();
		Destroy(m_window.gameObject);
		m_window = null;
		// The exit callback runs last, after the window has been destroyed and the field cleared.
		m_onExit();
	}

	public void RequestSell(EditCardInfo[] infos, Action onComplete)
	{
		m_sellInfoBuff = infos;	// OnSell時に消去する為にバッファしておく
		m_onCompleteSell = onComplete;

		ArrayList cardIds = new ArrayList();		
		ArrayList materialIds = new ArrayList();
		ArrayList sellCounts = new ArrayList();		
		ArrayList cardMaxHolds = new ArrayList();		
		var selected = new List<EditCardInfo>();
		// Each material box card goes in once, into three parallel lists (ID, chosen count, hold
		// count), so index i means the same card in all three; other cards send only their id.
		foreach (var info in m_sellInfoBuff) {
			if (info.isMaterialBoxCard){
				if(!(selected.Contains(info))){
					selected.Add(info);
					materialIds.Add(info.cardID);
					sellCounts.Add(info.selectCount);
					cardMaxHolds.Add(info.materiaCardHoldCount);
				}
			} else {
				cardIds.Add(info.id);
			}
		} 

		NetworkRequestManager.GetInstance().requestCardSell(
			cardIds,
			materialIds,
			sellCounts, 
			cardMaxHolds, 
			OnSell, 
			OnErrorSell);
	}

	private void OnSell(int count, int result)
	{
		var manager = EL_Singleton<EditCardManager>.GetInstance();
		List<int> ids = new List<int>();
		if (m_sellInfoBuff != null && m_sellInfoBuff.Length > 0) {
			foreach (var info in m_sellInfoBuff) {
				ids.Add(info.cardID);
			}
			// Sold cards are removed locally only in the success callback, and then the displayed
			// list is rebuilt.
			manager.RemoveCardInfosFromInfoArray(m_sellInfoBuff,false);
			manager.RefreshNowDisplayCardList();
		}

		manager.RequestImageSmallNearCurrentInventoryPage(() => {
			// The user status is fetched last, after the images, so OnCompleteSell runs at the end
			// of the chain.
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteSell);
		}, true, ids.ToArray());
	}

	private void OnCompleteSell(int result)
	{
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, result, (_result)=>{
					// No leads to the fatal scene; any other answer repeats the status request
					// with this same handler.
					if(_result == DialogManager.RESULT_NO){
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}else{
						EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteSell);
					}});
			return;
		}
		
		m_onCompleteSell();
	}

	private void OnErrorSell(int state)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.TYPE_YESNO, state, (_result)=>{
				if(_result == DialogManager.RESULT_NO){
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}else{
					// A retry resends the buffered cards with the original completion callback.
					RequestSell(m_sellInfoBuff, m_onCompleteSell);
				}});
	}

    public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
    {
        return m_window.GetSelectdMaterialBoxCardsInfo();
    }
		
	public int GetAllRewardCardCount()
	{
		return m_window.GetTotalSellRewardCount();
	}

	public List<MaterialCardData> GetAllRewardDataList()
	{
		return m_window.GetTotalSellRewardList();
	}

	public int[] GetNoReleaseCardIds()
	{
		return m_window.GetNoReleaseCardIds();
	}
	
	public bool IsMaterialCard(EditCardInfo cardInfo)
	{
		return m_window.IsMaterialCard(cardInfo);
	}
	
	public void UpdateCellsInfo(EditCardInfo info)
	{
		m_window.UpdateCellsInfo(info);
	}
}
