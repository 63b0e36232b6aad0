/*
 * A card-mana reset confirmation window that grows open, asks a yes/no question, sends the reset
 * request, and reports the outcome when it closes. Initalize must run before Open, because it
 * parents the window, places it and collapses it to zero height. The buttons stay disabled while
 * any animation or request is pending. The yes path chains three steps: a confirm dialog, then a
 * network request, then a finished dialog, which closes the window. Each close that carries a
 * callback passes m_IsRestedMana to the caller and then destroys the object.
 */
using System;
using System.Collections;

using UnityEngine;

public class CardManaResetDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_fadeObject;
	[SerializeField]
	private GameObject m_windowObj;
	[SerializeField]
	private EX2D_Button m_okButton;
	[SerializeField]
	private EX2D_Button m_noButton;

	private SetupInfo m_Info;
	/// <summary>
	/// Stays false until a reset succeeds, so closing by No, by cancelling the confirmation or
	/// after a failed retry reports false to the close callback.
	/// </summary>
	private bool m_IsRestedMana;

	private System.Action<bool> m_closeCallBack;

	private static readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG= new Vector3(0.0f, 0.0f, -550.0f);

	public void Initalize(SetupInfo info, Action<bool> closeCallBack = null)
	{
		if(info == null)
		{
			Destroy(gameObject);
		}

		m_Info = info;
		m_closeCallBack = closeCallBack;

		// Parents the window under the GUI controller and sets a fixed local offset, so its
		// position is relative to that controller.
		transform.parent = EL_Singleton<EX2D_GUIController>.I.transform;

		transform.localPosition = DEFAULT_POSITION_DETAIL_DIALOG;

		// Zero Y scale hides the window until Open grows it back to 1, and the buttons stay off
		// until OnOpenComplete runs.
		m_windowObj.transform.localScale = new Vector3(1f, 0, 1f);

		this.ButtonTouchAble(false);
	}

	public void Open()
	{
		iTween.ScaleTo(m_windowObj,
						iTween.Hash(
							"y", 1f,
							"islocal", true,
							"easetype", iTween.EaseType.easeInOutQuad,
							"time", 0.1f,
							"oncomplete", "OnOpenComplete",
							"oncompletetarget", gameObject
						));
	}

	private void OnOpenComplete()
	{
		this.ButtonTouchAble(true);
	}

	/// <summary>
	/// Shrinks the window to zero height over 0.2 seconds. Only when isNeedCallBack is true does
	/// completion reach OnCloseComplete, which fires the callback and destroys the object. With
	/// false, the hidden object stays alive to receive later dialog results.
	/// </summary>
	private void CloseRoot(bool isNeedCallBack)
	{
		this.ButtonTouchAble(false);

		Hashtable hash = new Hashtable();
		hash.Add("y", 0f);
		hash.Add("islocal", true);
		hash.Add("time", 0.2f);
		hash.Add("easetype", iTween.EaseType.easeInOutQuad);

		if(isNeedCallBack)
		{
			hash.Add("oncomplete", "OnCloseComplete");
			hash.Add("oncompletetarget", gameObject);
		}

		iTween.ScaleTo(m_windowObj, hash);
	}

	private void Close()
	{
		CloseRoot(true);
		if(m_fadeObject != null)
		{
			// Fades the backdrop alpha to 0 over 0.3 seconds, running alongside the 0.2-second
			// shrink.
			iTween.ColorTo(m_fadeObject, iTween.Hash("a", 0, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));		
		}
	}

	private void OnCloseComplete()
	{
		if(m_closeCallBack != null)
		{
			m_closeCallBack(m_IsRestedMana);	
		}

		Destroy(gameObject);
	}

	void ButtonTouchAble(bool flag)
	{
		m_okButton.ButtonEnable = flag;
		m_noButton.ButtonEnable = flag;
	}

	void OnPressedNO()
	{
		this.Close();
	}

	void OnPressedYES()
	{
		// Hides the window without destroying it, because ConfirmDialogCallBack on this object
		// still has to receive the confirm dialog's result.
		this.CloseRoot(false);

		string title = GameString.GetString("CARD_MANA_RESET_TITLE");
		string mes = GameString.GetString("CARD_MANA_RESET_CONFIRM");
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, mes);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(ConfirmDialogCallBack);

		Dialog dialog = EL_Singleton<DialogManager>.GetInstance().GetDialog() as Dialog;
		if (dialog != null)
		{
			dialog.SetTextAlignment(SysFont.Alignment.MIDDLE_CENTER);
		}
	}

	void ConfirmDialogCallBack(int result)
	{
		// Only a result of 1 proceeds to the request. Any other value closes the window with
		// m_IsRestedMana still false.
		if(result == 1)
		{
			if(m_Info == null)
			{
				Close();
				return;
			}

			// Keeps the buttons off while the request is in flight; OnFinishManaReset turns them
			// back on.
			this.ButtonTouchAble(false);

			NetworkRequestManager.GetInstance().requestCardResetMana(m_Info.m_userDeckData.id, OnFinishManaReset);
		}
		else
		{
			this.Close();
		}

	}

	void OnFinishManaReset(int result, UserCardData userCardData)
	{
		this.ButtonTouchAble(true);
		if (! EL_Singleton<EditCardManager>.IsValid() ) { return; }

		//問題が発生した場合は、リトライダイアログを出す
		if(result < 0 || userCardData == null)
		{
			// A negative result or missing card data opens a retry dialog. Choosing 0 closes the
			// window, and any other choice resends the same request with this same handler, so a
			// user can retry any number of times.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) => {
				if(_result == 0)
				{
					this.Close();
				}
				else
				{
					NetworkRequestManager.GetInstance().requestCardResetMana(m_Info.m_userDeckData.id, OnFinishManaReset);
				}


			}, 0);

			return;
		}
		EditCardManager edMa = EL_Singleton<EditCardManager>.GetInstance();
		// Pushes the returned card into each card list held by EditCardManager, then redraws the
		// list and the deck box.
		edMa.ReplaceCardInfo(userCardData);
		edMa.ReplaceSelectedCardInfo(userCardData);
		edMa.ReplaceSelectedCardInfoInSell(userCardData);
		edMa.RefreshNowDisplayCardList();
		edMa.RefreshDeckBoxSelectedInfo();

		// Set before the finished dialog opens, so the Close triggered by that dialog reports true
		// to the caller.
		m_IsRestedMana = true;


		string title = GameString.GetString("CARD_MANA_RESET_TITLE");
		string mes = GameString.GetString("CARD_MANA_RESET_ERR_FINISH");
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, mes);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int type) => {
			this.Close();
		} );

		Dialog dialog = EL_Singleton<DialogManager>.GetInstance().GetDialog() as Dialog;
		if (dialog != null)
		{
			dialog.SetTextAlignment(SysFont.Alignment.MIDDLE_CENTER);
		}


	}
	
}
