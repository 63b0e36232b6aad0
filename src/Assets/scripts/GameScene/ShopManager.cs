/*
 * Runs the in-app purchase screen as a state machine whose state alone decides whether its buttons
 * are enabled. Init stores a close callback and fetches the item list; the labels are then filled
 * by index and icons downloaded, after which the state becomes RESTORE and Native is asked to
 * restore earlier purchases. Pressing an item sets PURCHASE and runs an age check, a parental
 * password check if one is set, and a server purchase check, then hands the product to ItemShop.
 * The store reports back through the IPurchase methods. Errors either retry or fall back to MAIN
 * or Close, and Close sets EXIT, runs the callback once and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : EL_Singleton<ShopManager> , IPurchase
{
	[SerializeField]
	private EX2D_Button[] shopButtons;
	
	[SerializeField]
	private SysFontText[] shopPriceLabels;
	
	[SerializeField]
	private SysFontText[] shopPriceShadowLabels;
	
	[SerializeField]
	private SysFontText[] shopItemNameLabels;
	
	[SerializeField]
	private SysFontText[] shopItemNameShadowLabels;
	
	[SerializeField]
	private List<string> purchaseItemProductIdList;
	
	/// <summary>
	/// Replaced by the server list in responcePurchaseItemList. SendFoxLtv searches it by full
	/// product id, and OnButtonPressed_Item reads it by button index.
	/// </summary>
	[SerializeField]
	private List<PurchaseItemData> m_purchaseItemList;
	
	[SerializeField]
	private List<exSprite> purchaseItemIconList;
	
	[SerializeField]
	private List<GameObject> downloadedItemIconList;
	
	[SerializeField] EX2D_Button m_ButtonClose;		///購入画面の閉じるボタン
	[SerializeField] EX2D_Button [] m_ButtonAgreement;	///購入画面：規約ボタン
	
	/// <summary>
	/// Set by Init, and run and cleared by Close, so it fires at most once.
	/// </summary>
	OnCloseCompleteDelegate onCloseCompleteDelegate = null;
	
	/// <summary>
	/// Product id with the bundle prefix removed and product name of the item being bought. Both
	/// are set by OnButtonPressed_Item and read by CheckPurchase and ItemShop.requestPurchase.
	/// </summary>
	private string m_PurchaseIdString = string.Empty;
	private string m_PurchaseNameString = string.Empty;
	private void SetPurchaseIdString (string in_str){m_PurchaseIdString = in_str;}
	private string GetPurchaseIdString () {return m_PurchaseIdString;}
	
	private string GetPurchaseNameString () {return m_PurchaseNameString;}
	
	/// <summary>
	/// MAIN is the only state in which ChangeState enables the buttons.
	/// </summary>
	private enum STATE {
		INIT = 0,
		RESTORE,
		MAIN,
		PURCHASE,
		EXIT
	}
	private STATE m_State;
	#region Initialization Methods
	/// <summary>
	/// Starting in INIT keeps every button disabled until loading and restore have finished.
	/// </summary>
	protected override void Initialize()
	{
		this.ChangeState (STATE.INIT);
	}
	#endregion
	
#region IPurchaseインターフェース
	/*
	 * アイテム購入が完了したらコールされる
	 */
	public void BuyItemComplete( string itemId )
	{
		// SendFoxLtv runs for every completion, but only RESTORE and PURCHASE act on it further. A
		// completion arriving in INIT, MAIN or EXIT changes no state.
		SendFoxLtv (itemId);
		switch (this.m_State) {
		case STATE.RESTORE:
			this.BuyItemComplete_Impl(itemId);
			break;
		case STATE.PURCHASE:
			this.BuyItemComplete_Impl(itemId);
			break;
		}
	}
	/*
	 * アイテム購入時に失敗したらコールされる
	 * errType
	 * ":cancel" …購入をキャンセル
	 * ":invalid" …購入ID無効
	 */
	public void BuyItemError( string errType )
	{
	}
	
	/*
	 * アイテムの購入が始まったら呼ばれる
	 * 購入開始時、キーとなる文字列を渡す
	 */
	public void BuyItemStart( string keyString )
	{
	}
	#endregion
	
	/// <summary>
	/// A non-empty item id refreshes user status before returning to MAIN. An empty id returns to
	/// MAIN at once.
	/// </summary>
	private void BuyItemComplete_Impl(string itemId)
	{
		bool isNoDone = !String.IsNullOrEmpty (itemId);
		if (isNoDone) {
			this.RefreshUserData ();
		} else {
			this.OnPurchaseComplete ();
		}
	}

	/// <summary>
	/// Sends the fox ltv.
	/// Androidの場合のみ、商品IDの末尾の数値を数量として購入イベントを送信する
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	public void SendFoxLtv(string itemId){
		// The store reports ids without the prefix that the server list stores, so the prefix is
		// added before matching. Ids not found in the list send nothing.
		if (String.IsNullOrEmpty (itemId)) {return;}
		itemId = "jp.brarovik.quizwiz." + itemId;
		PurchaseItemData item = null;
		foreach (PurchaseItemData itemData in this.m_purchaseItemList) {
			if (itemId == itemData.productId) {
				item = itemData;
				break;
			}
		}
		if (item == null) {
			return;
		}
		//IOS以外の場合（IOSのもは既に外部にデータを送信しているので、ここではAndroidのみでOK
		if (Native.GetPurchaseType () == Native.PurchaseType.ANDROID_INAPP) {
			// Takes the trailing digits that start with a non-zero digit. An id ending in 120
			// gives an amount of 120, and one ending in 05 gives 5. An id ending in 0, or with no
			// trailing digits, gives 0 and sends nothing. Digits too large for Int32 make Convert
			// throw; this is caught, and the amount stays 0.
			System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex ("[1-9][0-9]*$");
			System.Text.RegularExpressions.Match m = reg.Match (item.productId);
			int amount = 0;
			if(m.Success){
				try{
					amount = System.Convert.ToInt32(m.Value);
				}catch(System.Exception ex){
				}
			}
			if (amount == 0) {
				return;
			}//倍率が入ってなかった場合も送信しない
			int price = item.price;
			int event_code = 9600;
			int userId = AbstractNetworkAction.userId;
			// This is the price divided by the amount; for example, price 1200 with amount 120
			// gives 10.0.
			double tax = System.Convert.ToDouble (price) / amount;
			if (Native.GetPurchaseType () == Native.PurchaseType.ANDROID_INAPP) {
				FoxPlugin.addParameter ("_currency","JPY");
				FoxPlugin.addParameter ("_price", price.ToString() );
				FoxPlugin.sendLtv (event_code, userId.ToString ());
				FoxPlugin.sendEventPurchase("purchase", null, null, null,
				                            item.productId, string.Empty, tax, amount, "JPY");}
		}
	}
	
	
	/// <summary>
	/// Labels are cleared before the list request so stale prices never show while it is pending.
	/// </summary>
	public void Init(OnCloseCompleteDelegate _handle = null)
	{
		onCloseCompleteDelegate = _handle;
		
		clearPurchaseMessage();
		NetworkRequestManager.GetInstance().requestListPurchaseItem(new NetworkRequestManager.ListPurchaseItemDelegate(responcePurchaseItemList));
	}
	
	/// <summary>
	/// Downloaded icons are hidden until ReceivedPurchaseItemIconList activates the slots it fills.
	/// </summary>
	public void clearPurchaseMessage()
	{
		foreach(SysFontText label in shopPriceLabels)
		{
			label.Text = string.Empty;
		}
		foreach(SysFontText label in shopPriceShadowLabels)
		{
			label.Text = string.Empty;
		}
		foreach(SysFontText label in shopItemNameLabels)
		{
			label.Text = string.Empty;
		}
		foreach(SysFontText label in shopItemNameShadowLabels)
		{
			label.Text = string.Empty;
		}
		
		foreach(GameObject go in downloadedItemIconList)
		{
			go.gameObject.SetActive(false);
		}
	}
	
	/// <summary>購入アイテム一覧を受信し、価格と名前を表示してアイコン画像を要求する
	/// </summary>
	public void responcePurchaseItemList(int result, List<PurchaseItemData> iPurchaseItemList)
	{
		
		
		// A null list shows a retryable error. A close result of 0 closes the shop, and anything
		// else repeats the same request with this method as the callback.
		if(iPurchaseItemList == null)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, 
				new System.Action<int>((int _result) => {
					if (_result == 0) {
						this.Close();
					} else {
						NetworkRequestManager.GetInstance().requestListPurchaseItem(new NetworkRequestManager.ListPurchaseItemDelegate(responcePurchaseItemList));
					}
				}));
		}
		else
		{
			this.m_purchaseItemList = iPurchaseItemList;
			List<string> paths = new List<string>();
			int index = 0;
			// Item i is written to label slot i, so each label array must be at least as long as
			// the item list.
			foreach(PurchaseItemData data in iPurchaseItemList)
			{
				// Only non-empty icon paths are requested. Texture i goes to icon slot i, so
				// textures line up with items only when every item has an icon.
				if(data.iconImg != null && data.iconImg != string.Empty)
				{
					paths.Add(data.iconImg);
				}
				string priceIncludeTax = string.Format(GameString.GetString("ITEM_PRICE_FORMAT_IN_TAX"),data.priceIncludeTax);
				
				this.shopPriceLabels[index].Text = priceIncludeTax;
				this.shopPriceShadowLabels[index].Text = priceIncludeTax;
				
				this.shopItemNameLabels[index].Text = data.name;
				this.shopItemNameShadowLabels[index].Text = data.name;
				
				index++;
			}
			
			// When no item has an icon, the download is skipped and initialization finishes
			// directly.
			if(paths.Count > 0)
			{
				NetworkRequestManager.GetInstance().requestImagesByPath(paths.ToArray(), new NetworkRequestManager.RecievedAllTextures(ReceivedPurchaseItemIconList));
			}
			else
			{
				OnInitComplete();
			}
			
		}

	}
	
	public void ReceivedPurchaseItemIconList(int result, Texture2D[] textureArray)
	{
		// Any result below 1 is a failure, and closing its dialog always closes the shop.
		if(result < 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, 
				new System.Action<int>((int _result) => {
					this.Close();
				}));
		}
		else
		{
			// Each received texture hides the placeholder sprite in its slot and shows the
			// downloaded-icon object, with the texture set on its material.
			for(int index = 0; index < textureArray.Length; index++)
			{
				Texture2D tex = textureArray[index];
				purchaseItemIconList[index].gameObject.SetActive(false);
				downloadedItemIconList[index].gameObject.SetActive(true);
				downloadedItemIconList[index].renderer.material.mainTexture = tex;
			}
			this.OnInitComplete();
		}
	}
	
	/*
	 * 初期化実行開始
	 */
	private void OnInitComplete()
	{
		// The state becomes RESTORE before the restore starts, so completions from the restore are
		// handled by BuyItemComplete.
		this.ChangeState(STATE.RESTORE);
		Native.RestorePurchasedItem(false);
	}
	
	/*
	 * スワイプコントローラを無効化
	 */
	void Start()
	{
		// Swiping is turned off for as long as this shop exists, and OnDestroy turns it back on
		// for this object.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
	}
	
	/*
	 * スワイプコントローラを有効化
	 */
	void OnDestroy()
	{
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
	}
	
	#region 購入準備処理
	/// <summary>
	/// If the player has a parental status set, a password is required before the purchase check.
	/// </summary>
	private void ShopStart()
	{
		if (EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
		{
			this.SetParentSafeDialog();
		}
		else
		{
			this.CheckPurchase();
		}
	}
	private void SetParentSafeDialog()
	{
		GameObject safetyCheckWindow = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckWindow"));
		safetyCheckWindow.transform.parent = this.gameObject.transform;
		safetyCheckWindow.transform.localPosition = new Vector3(0, 0, -100);
		SafetyCheck script = safetyCheckWindow.GetComponent<SafetyCheck>();
		// An empty password, for example on cancel, returns to MAIN without contacting the server.
		script.Open(string.Empty, new SafetyCheck.OnCloseCompleteDelegate((string _password) => {
			if (string.IsNullOrEmpty(_password))
			{
				this.OnPurchaseComplete();
			}
			else
			{
				NetworkRequestManager.GetInstance().requestCheckParentPassword(_password, new NetworkRequestManager.ParentalPasswordDelegate(SetParentPassword_CompleteDelegate));
			}
		}));
	}
	/// <summary>
	/// Status 1 goes on to the purchase check. Status -1 shows a notice and then returns to MAIN.
	/// Any other status shows a retryable error: a close result of 0 returns to MAIN, and anything
	/// else reopens the password window.
	/// </summary>
	private void SetParentPassword_CompleteDelegate(int status, UserStatusData userStatusData)
	{
		if (status == 1)
		{
			this.CheckPurchase();
		}
		else if (status == -1)
		{
			GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			dialog.SetAutoDestroy(true);
			dialog.SetDialogInfo(1, GameString.GetString("SAFETY_TITLE"), GameString.GetString("SAFETY_SHOP_BODY"));
			dialog.SetOnCloseCompleteDelegate(delegate(int result) {
				this.OnPurchaseComplete();
			});
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, status, 
				new System.Action<int>((int _result) => {
					if (_result == 0) {
						this.OnPurchaseComplete();
					} else {
						this.SetParentSafeDialog();
					}
				}));
		}
	}
	private void CheckPurchase()
	{
		// The stopper flag is sent as 1 only when the config stopper equals 1, and as 0 otherwise.
		NetworkRequestManager.GetInstance().requestCheckPurchase(
			this.GetPurchaseIdString(),
			EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == 1 ? 1 : 0, 1,
			new NetworkRequestManager.CheckPurchaseDelegate(CheckPurchase_CompleteDelegate));
	}
	private void CheckPurchase_CompleteDelegate(int result, AgeLimitData ageLimitData)
	{
		if (result < 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, 
				new System.Action<int>((int _result) => {
					if (_result == 0) {
						this.OnPurchaseComplete();
					} else {
						CheckPurchase();
					}
				}));
		}
		else
		{
			PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
			// With isAgeLimitOver 1, a purchase goes ahead when canPurchase is true and remaining
			// is either non-negative or -1. Otherwise a stopper warning is shown, and a close
			// result of 1 still proceeds with the purchase. Any isAgeLimitOver value other than 1
			// or 0 takes neither branch, so the state stays PURCHASE.
			if (playersStatus.isAgeLimitOver == 1)
			{
				if (ageLimitData.canPurchase && (ageLimitData.remaining >= 0 || ageLimitData.remaining == -1))
				{
					ItemShop.requestPurchase(GetPurchaseIdString() , GetPurchaseNameString());
				}
				else
				{
					GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, GameString.GetString("STOPPER_TITLE"), GameString.GetString("STOPPER_SHOP_BODY"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int results) {
						if (results == 1)
						{
							ItemShop.requestPurchase(GetPurchaseIdString() , GetPurchaseNameString());
						}
						else
						{
							this.OnPurchaseComplete();
						}
					});
				}
			}
			else if (playersStatus.isAgeLimitOver == 0)
			{
				// Here canPurchase alone decides the outcome. A refusal shows a notice and then
				// returns to MAIN.
				if (ageLimitData.canPurchase)
				{
					ItemShop.requestPurchase(GetPurchaseIdString() , GetPurchaseNameString());
				}
				else
				{
					GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, GameString.GetString("AGELIMIT_SHOP_TITLE"), GameString.GetString("AGELIMIT_SHOP_BODY"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int results) {
						this.OnPurchaseComplete();
					});
				}
			}
		}
	}
	#endregion
	
	#region リフレッシュ
	private void RefreshUserData()
	{
		// A negative result repeats the request with no retry limit. Any other result returns to
		// MAIN.
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate((int result) => {
			if (result < 0) {
				this.RefreshUserData();
			}
			else
			{
				this.OnPurchaseComplete();
			}
		}));
	}
	
	private void OnPurchaseComplete()
	{
		this.ChangeState(STATE.MAIN);
	}
	#endregion
	
	/// <summary>
	/// Buttons are disabled at once by entering PURCHASE. A negative age check result returns to
	/// MAIN.
	/// </summary>
	public void OnButtonPressed_Item(EX2D_Button button)
	{
		this.ChangeState(STATE.PURCHASE);
		Game.User.Info.CheckAge(r0 =>
		                        {
			if (r0 < 0)
			{
				this.OnPurchaseComplete();
				return;
			}
			// The slot comes from the button name. For example, "image_button3" gives index 2, and
			// the product id then has its bundle identifier prefix removed.
			int index = int.Parse(button.name.Replace("image_button", string.Empty)) - 1;
			string iPurchaseIdString = m_purchaseItemList[index].productId;
			iPurchaseIdString = iPurchaseIdString.Replace(Property.BundleIdentifier + ".", string.Empty);
			this.SetPurchaseIdString(iPurchaseIdString);
			m_PurchaseNameString = m_purchaseItemList[index].productName;
			this.ShopStart();
		});
	}
	
	private void OnButtonPressed_Close(EX2D_Button button)
	{
		this.Close();
	}
	/// <summary>
	/// EXIT disables the buttons before the callback runs. The object is destroyed last, which
	/// triggers OnDestroy.
	/// </summary>
	public void Close()
	{
		this.ChangeState(STATE.EXIT);
		if(onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate.Invoke();
			onCloseCompleteDelegate = null;
		}
		GameObject.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Each terms handler instantiates the notification prefab and then opens a help page on the
	/// game host with its localized title.
	/// </summary>
	private void OnPressedTermCrystal()
	{
		GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/termscrystal", GameString.GetString("SYS_TERM_CRYSTAL"), true);
	}
	private void OnPressedTermSpecifi()
	{
		GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/commercialtransactions", GameString.GetString("SYS_TERM_SPECIFI"), true);
	}
	private void OnPressedTermSettlement()
	{
		GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/paymenthelp/", GameString.GetString("SYS_TERM_SETTLEMENT"), true);
	}
	
	/// <summary>
	/// Sets the button enable.
	/// ボタンの有効化、無効化を行います。
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	private void SetButtonEnable(bool isEnable)
	{
		foreach (EX2D_Button btn in this.shopButtons) {
			btn.ButtonEnable = isEnable;
		}
		this.m_ButtonClose.ButtonEnable = isEnable;
		foreach (EX2D_Button ag in this.m_ButtonAgreement) {
			ag.ButtonEnable = isEnable;
		}
	}
	/// <summary>
	/// This is the only place button enablement changes. Buttons are enabled only in MAIN, for
	/// example after a purchase, refresh or cancel finishes.
	/// </summary>
	private void ChangeState(STATE state){
		this.m_State = state;
		this.SetButtonEnable (this.m_State == STATE.MAIN);
	}
	
	#region Delegates
	public delegate void OnCloseCompleteDelegate();
	#endregion
}
