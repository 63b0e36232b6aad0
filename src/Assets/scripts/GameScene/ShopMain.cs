/*
 * Runs a shop screen that shows card and warehouse capacity counts and a crystal badge, and spends
 * crystals to raise those limits or to recover. Each button handler is ignored while m_isBlock is
 * set; otherwise it opens a confirmation dialog. Only a close result of 1 sends a crystal request
 * to NetworkRequestManager. The request's completion callback stores any returned user status in
 * PlayersStatus, refreshes the matching label and picks a follow-up dialog by result code, where a
 * crystal shortfall can lead on to the purchase shop. Init must run first to set up labels, menus,
 * backdrop, badge and music, and unlisted error codes end in the FATAL scene.
 */
using UnityEngine;

public class ShopMain : EL_Singleton<ShopMain> {

	[SerializeField]
	private GameObject m_rootObj;
	[SerializeField]
	private exSpriteFont m_cardText;
	[SerializeField]
	private exSprite[] m_crystalBadge;
	[SerializeField]
	private exSprite m_crystalBadgeRight;
	[SerializeField]
	private exSpriteFont m_wasrehouseText;
	
	GameObject shopContainer;
	/// <summary>
	/// When true, every button handler returns at once; Init resets it to false.
	/// </summary>
	private bool m_isBlock = false;
	
	/// <summary>
	/// Crystal count formatted into the not-enough-crystal messages of the card and warehouse
	/// callbacks. It is set by the button handler before each of those requests.
	/// </summary>
	private int m_reqCrystalNum = 0;
	
	// Use this for initialization
	protected override void Initialize(){
		
	}
	
	/// <summary>
	/// Labels are filled from PlayersStatus before the menus and badge are set up, so the screen
	/// shows current counts as soon as it opens.
	/// </summary>
	public void Init(){
		this.m_isBlock = false;
		this.SetCardText ();
		this.SetWasrehouseText ();
		
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
		EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.SHOP, false);
		
		// The card back is loaded from Resources and parented to this object with unit scale, so
		// Close destroys it along with the screen.
		GameObject cardBack = (GameObject)Instantiate(Resources.Load("Prefabs/Card/CardBack"));
		cardBack.transform.parent = this.gameObject.transform;
		cardBack.transform.transform.localPosition = new Vector3(0, 0, 100);
		cardBack.transform.transform.localScale = Vector3.one;
		
		this.SetCrystalBadge ();
		
		EL_Singleton<GameManager>.GetInstance().PlayLastAreaBgm ();
	}
	
	/// <summary>
	/// shopStatus is a 1-based index into m_crystalBadge. For example, shopStatus 2 with three
	/// badges enables only element 1, and also enables the right badge. A value of 0, or one past
	/// the array length, disables every badge including the right one. A null or empty array leaves
	/// all badges as they are.
	/// </summary>
	private void SetCrystalBadge(){
		if (this.m_crystalBadge != null && this.m_crystalBadge.Length > 0) {
			int id = EL_Singleton<PlayersStatus>.GetInstance().shopStatus;
			if (id > 0 && id <= this.m_crystalBadge.Length) {
				for (int i = 0; i < this.m_crystalBadge.Length; i++) {
					int j = id - 1;
					if (i == j) {
						this.m_crystalBadge [i].enabled = true;
					} else {
						this.m_crystalBadge [i].enabled = false;
					}
				}
				this.m_crystalBadgeRight.enabled = true;
			} else {
				for (int i = 0; i < this.m_crystalBadge.Length; i++) {
					this.m_crystalBadge [i].enabled = false;
				}
				this.m_crystalBadgeRight.enabled = false;
			}
		}
	}
	
	private void Close(){
		Destroy (this.gameObject);
	}
	
	/// <summary>
	/// The button argument is not used by this or the other handlers; the blocked flag is their
	/// only guard.
	/// </summary>
	private void OnClose(EX2D_Button btn){
		if(this.m_isBlock) {return;}
		Close();
	}
	
	private void OnBuy(EX2D_Button btn){
		if(this.m_isBlock) {return;}
		OpenShopDialog();
	}
	
	private void OnCardUp(EX2D_Button btn){
		if(this.m_isBlock) {return;}
		// A shortfall message for this request will show this count.
		m_reqCrystalNum = 1;
		RequestCardUp ();
	}
	
	private void OnWarehouseUp(EX2D_Button btn){
		if(this.m_isBlock) {return;}
		m_reqCrystalNum = 1;
		RequestWarehouseUp ();
	}
	
	private void OnRecover(EX2D_Button btn){
		if(this.m_isBlock) {return;}
		RequestRecover ();
	}
	
	
	
	/// <summary>
	/// The body shows the player's current crystals. The dialog's close callback sends request code
	/// 2 only when it reports 1. The warehouse and recovery requests follow the same pattern with
	/// codes 5 and 3, each paired with its own completion callback.
	/// </summary>
	private void RequestCardUp(){
		string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
		string body = string.Format(GameString.GetString("CARD_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
		
		GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(2, title, body);
		dialog.SetAutoDestroy(true);
		// Any close result other than 1 sends nothing, so cancelling leaves the status unchanged.
		dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
			if(ret == 1) NetworkRequestManager.GetInstance().requestUsingCrystal(2, new NetworkRequestManager.UsingCrystalDelegate(OnCardUpComplete));
		}));
	}
	
	private void RequestWarehouseUp(){
		string title = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE");
		string body = string.Format(GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
		
		GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(2, title, body);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
			if(ret == 1) NetworkRequestManager.GetInstance().requestUsingCrystal(5, new NetworkRequestManager.UsingCrystalDelegate(OnWarehouseUpComplete));
		}));
	}
	
	private void RequestRecover(){
		GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(2, null, string.Format(GameString.GetString("SHOP_RECOVER_CHECK"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
			if(ret == 1) NetworkRequestManager.GetInstance().requestUsingCrystal(3, new NetworkRequestManager.UsingCrystalDelegate(OnRecoverComplete));
		}));
	}
	
	
	
	/// <summary>
	/// Unlike the card and warehouse callbacks, a result of 0 counts as success here. The returned
	/// status is applied without a null check. A result of -1 offers the purchase shop, -3 shows a
	/// notice, and any other negative value shows a network error that moves to the FATAL scene.
	/// </summary>
	private void OnRecoverComplete(int result, UserStatusData userStatusData){
		if (result >= 0) {
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, null, GameString.GetString("STAGE_HEAL_MP"));
			dialog.SetAutoDestroy(true);
			
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
		} else if (result == -1) {
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(2, null, GameString.GetString("STAGE_NO_CRYSTAL"));
			dialog.SetAutoDestroy(true);
			dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
				if(ret == 1) OpenShopDialog();
			}));
			
		} else if (result == -3) {
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, null, GameString.GetString("SHOP_RECOVER_MAX_MP"));
			dialog.SetAutoDestroy(true);
			
		} else {
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, 
				new System.Action<int>((int ret) => {
					EL_Singleton<GameManager>.GetInstance().ChangeScene (GameManager.SceneState.FATAL);
				}));
			
		}
	}
	
	/// <summary>
	/// Success needs a result above 0, so a result of 0 falls through to the network error branch.
	/// A null status is skipped, but the success dialog and label refresh still run using whatever
	/// PlayersStatus already holds.
	/// </summary>
	private void OnCardUpComplete(int result, UserStatusData userStatusData){
		if (result > 0) {
			if (userStatusData != null) {
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
			
			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_LIMIT_UP_SUCCESS");
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, title, body);
			dialog.SetAutoDestroy (true);
			
			// This runs after SetUserStatusData, so the label shows the new maximum.
			this.SetCardText();
		} else if (result == -1) {
			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = string.Format(GameString.GetString("CARD_LIMIT_UP_EX_CRYSTAL_ERROR"), m_reqCrystalNum);
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(2, title, body);
			dialog.SetAutoDestroy (true);
			dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
				if(ret == 1) OpenShopDialog();
			}));
		}else if (result == -2) {
			string title = GameString.GetString("CARD_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_LIMIT_UP_CARDLIMIT_ERROR");
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, title, body);
			dialog.SetAutoDestroy (true);
		}else{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, 
				new System.Action<int>((int ret) => {
					EL_Singleton<GameManager>.GetInstance().ChangeScene (GameManager.SceneState.FATAL);
				}));
		}	
	}
	
	/// <summary>
	/// This mirrors OnCardUpComplete, except that the limit-reached case is -4 instead of -2 and
	/// the warehouse label is refreshed.
	/// </summary>
	private void OnWarehouseUpComplete(int result, UserStatusData userStatusData){
		if (result > 0) {
			if (userStatusData != null) {
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			}
			
			string title = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_SUCCESS");
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, title, body);
			dialog.SetAutoDestroy (true);
			
			this.SetWasrehouseText();
		} else if (result == -1) {
			string title = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE");
			string body = string.Format(GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_EX_CRYSTAL_ERROR"), m_reqCrystalNum);
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(2, title, body);
			dialog.SetAutoDestroy (true);
			dialog.SetOnCloseCompleteDelegate (new System.Action<int>((int ret) => {
				if(ret == 1) OpenShopDialog();
			}));
		}else if (result == -4) {
			string title = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_CARDLIMIT_ERROR");
			
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetDialogInfo(1, title, body);
			dialog.SetAutoDestroy (true);
		}else{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, 
				new System.Action<int>((int ret) => {
					EL_Singleton<GameManager>.GetInstance().ChangeScene (GameManager.SceneState.FATAL);
				}));
		}	
	}
	
	/// <summary>
	/// Opens the purchase shop at z -450 under this object's transform, with no close callback.
	/// </summary>
	public void OpenShopDialog(){
		Utils.OpenShop(new Vector3(0,0,-450), null, this.gameObject.transform);
	}
	
	/// <summary>
	/// Produces "now/max" from PlayersStatus, for example 12/50. Commit is called after setting the
	/// text so the font sprite takes the new value. Unlike the warehouse label, there is no null
	/// guard.
	/// </summary>
	void SetCardText()
	{
		this.m_cardText.text = EL_Singleton<PlayersStatus>.GetInstance ().UserNowCard.ToString () + "/" + EL_Singleton<PlayersStatus>.GetInstance().UserMaxCard.ToString();
		this.m_cardText.Commit ();
	}
	
	/// <summary>
	/// Shows the warehouse totals summed by PlayersStatus, in the same "now/max" form. This method
	/// does nothing when no label is assigned.
	/// </summary>
	void SetWasrehouseText()
	{
		if (this.m_wasrehouseText == null) {
			return;
		}
		this.m_wasrehouseText.text = EL_Singleton<PlayersStatus>.GetInstance ().GetSumWarehouseNowCard ().ToString () + "/" + EL_Singleton<PlayersStatus>.GetInstance ().GetSumWarehouseMaxCard ().ToString ();
		this.m_wasrehouseText.Commit ();
	}
}
