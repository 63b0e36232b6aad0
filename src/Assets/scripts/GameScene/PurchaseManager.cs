using System;
using UnityEngine;

/// <summary>
/// 課金アイテム1つの購入 (Prefabs/Shop/PurchaseManager). 福袋ガチャなど、ショップ画面の外での購入に使います.
/// ショップと同じく、年齢確認・保護者の暗証番号・月の購入上限の確認を通ってから端末の課金を呼び、
/// 結果(IPurchase)を開いた側のデリゲートに返します.
/// </summary>
public class PurchaseManager : MonoBehaviour, IPurchase
{
	public enum PURCHASE_STATE
	{
		SUCCESS,	// 購入できた
		FAILED,		// キャンセル・失敗・購入できない
	}

	private Action<PURCHASE_STATE, string> m_onComplete = null;
	private bool m_isInProcess = false;
	private string m_purchaseId = string.Empty;
	private string m_purchaseName = string.Empty;

	public void Setup(Transform parent, Action<PURCHASE_STATE, string> onComplete)
	{
		transform.parent = parent;
		transform.localPosition = new Vector3(0, 0, -100);
		transform.localScale = Vector3.one;
		m_onComplete = onComplete;
	}

	public bool IsInProcess()
	{
		return m_isInProcess;
	}

	/// <summary>
	/// 購入を始めます.
	/// </summary>
	/// <param name="item">課金アイテム</param>
	/// <param name="isCheckAge">先に年齢確認をするか</param>
	public void Purchase(PurchaseItemData item, bool isCheckAge)
	{
		m_isInProcess = true;
		m_purchaseId = item.productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		m_purchaseName = item.productName;

		if (!isCheckAge)
		{
			CheckParentPassword();
			return;
		}
		Game.User.Info.CheckAge(r0 => {
			if (r0 < 0)
			{
				Finish(PURCHASE_STATE.FAILED, string.Empty);
				return;
			}
			CheckParentPassword();
		});
	}

	// 保護者の暗証番号
	private void CheckParentPassword()
	{
		if (!EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
		{
			CheckPurchase();
			return;
		}

		GameObject safetyCheckWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckWindow"));
		safetyCheckWindow.transform.parent = transform;
		safetyCheckWindow.transform.localPosition = new Vector3(0, 0, -100);
		safetyCheckWindow.GetComponent<SafetyCheck>().Open(string.Empty, (string password) => {
			if (string.IsNullOrEmpty(password))
			{
				Finish(PURCHASE_STATE.FAILED, string.Empty);
				return;
			}
			NetworkRequestManager.GetInstance().requestCheckParentPassword(password, (int status, UserStatusData userStatusData) => {
				if (status == 1)
				{
					CheckPurchase();
				}
				else
				{
					ShowRefuseDialog(GameString.GetString("SAFETY_TITLE"), GameString.GetString("SAFETY_SHOP_BODY"));
				}
			});
		});
	}

	// 月の購入上限
	private void CheckPurchase()
	{
		NetworkRequestManager.GetInstance().requestCheckPurchase(
			m_purchaseId,
			EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == 1 ? 1 : 0, 1,
			(int result, AgeLimitData ageLimitData) => {
				if (result < 1 || ageLimitData == null)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, (int _result) => {
						Finish(PURCHASE_STATE.FAILED, string.Empty);
					});
					return;
				}
				if (!ageLimitData.canPurchase)
				{
					ShowRefuseDialog(GameString.GetString("AGELIMIT_SHOP_TITLE"), GameString.GetString("AGELIMIT_SHOP_BODY"));
					return;
				}
				ItemShop.requestPurchase(m_purchaseId, m_purchaseName);
			});
	}

	private void ShowRefuseDialog(string title, string body)
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(1, title, body);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((int result) => {
			Finish(PURCHASE_STATE.FAILED, string.Empty);
		});
	}

	private void Finish(PURCHASE_STATE state, string itemId)
	{
		m_isInProcess = false;
		if (m_onComplete != null)
		{
			m_onComplete(state, itemId);
		}
	}

	#region IPurchase
	public void BuyItemStart(string keyString)
	{
	}

	public void BuyItemComplete(string itemId)
	{
		if (!m_isInProcess)
		{
			return;
		}
		// 購入したクリスタルなどを反映してから返す
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData((int result) => {
			Finish(PURCHASE_STATE.SUCCESS, itemId);
		});
	}

	public void BuyItemError(string errType)
	{
		if (!m_isInProcess)
		{
			return;
		}
		Finish(PURCHASE_STATE.FAILED, string.Empty);
	}
	#endregion
}
