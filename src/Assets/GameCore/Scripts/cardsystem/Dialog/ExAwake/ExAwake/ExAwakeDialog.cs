/*
 * Shows ex-awake dialogs. TYPE_OK shows information only, and TYPE_YESNO asks whether to detach an
 * ex-awake skill. Before Yes is pressed, the setters must supply the base card ID, the skill data,
 * the index and the attached count. Yes sends the detach request, and its result updates the
 * EditCardManager card lists. After that the player status is refreshed, a sound plays, this
 * dialog is destroyed and a completion OK dialog appears. Each network error offers either a retry
 * or a move to the fatal scene.
 */
using UnityEngine;

public class ExAwakeDialog : DialogBase
{
	[SerializeField]	private GameObject	        m_buttonYes;
	[SerializeField]	private GameObject	        m_buttonNo;
	[SerializeField]	private GameObject	        m_buttonOK;
	[SerializeField]	private SysFontText	        m_text;
	[SerializeField]	private SysFontText	        m_confirmText;
	[SerializeField]	private SysFontText	        m_titleText;
	[SerializeField]	private GameObject	        m_fadeObject;

	private SkillData m_exAwakeSkillData;
	private int m_atachedExAwakeNum;
	private int m_index;
	private long m_baseUserCardId;
	private long m_responseUserCardId;
	
	void Awake() 
	{
		base.Initialize();
	}
	
	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		switch(dialogInfo.Type)
		{
		case DialogManager.TYPE_OK://確認のみ
			m_buttonYes.SetActive(false);
			m_buttonNo.SetActive(false);
			m_titleText.Text = GameString.GetString("CARD_EX_AWAKE_ITEM_DIALOG_TITLE");
			m_confirmText.gameObject.SetActive(false);
			break;
		case DialogManager.TYPE_YESNO://野生解放剥がし
			m_buttonOK.SetActive(false);
			m_titleText.Text = GameString.GetString("CARD_EX_AWAKE_DETACH_DIALOG_TITLE");
			m_confirmText.Text = string.Format("{0}\n{1}", GameString.GetString("CARD_EX_AWAKE_DETACH_DIALOG"), GameString.GetString("CARD_EX_AWAKE_DETACH_DIALOG_NOTICE"));
			break;
		}
		// A non-empty header from the DialogInfo replaces the default title set by the switch.
		if(dialogInfo.Header != string.Empty)
		{
			m_titleText.Text = dialogInfo.Header;
		}
		m_text.Text = dialogInfo.Text;
	}

	public void SetAttachedExAwakeNum(int num)
	{
		m_atachedExAwakeNum = num;
	}

	public void SetSkillData(SkillData skillData)
	{
		m_exAwakeSkillData = skillData;
	}

	public void SetIndex(int index)
	{
		m_index = index;
	}

	public void SetBaseUserCardId(long id)
	{
		m_baseUserCardId = id;
	}

	//ボタンコールバック関数.
	private void OnYesButtonPressed()
	{
		RequestDetachExAwake();
		// Both buttons are disabled so the request cannot be sent twice. The dialog then closes
		// through OnCompleteExAwake rather than through CloseWindow.
		m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
		m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;

	}
	
	private void OnNoButtonPressed(){
		// No only acts while the dialog is waiting or opening, so a second press during closing
		// does nothing.
		if(state == STATE_WAIT || state == STATE_OPEN)
		{
			CloseWindow(DialogManager.RESULT_NO);
		}
	}
	
	private void OnOKButtonPressed(){
		CloseWindow(DialogManager.RESULT_NO);
	}
	
	//ウィンドウを閉じる.
	private void CloseWindow(int _result)
	{
		// The YES branch only shrinks the window. It does not change the state, store the result
		// or fade out.
		if(_result == DialogManager.RESULT_YES)
		{
			iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", CLOSE_TIME, "oncomplete", "OnCloseWindowComplete", "oncompletetarget", gameObject, "oncompleteparams", _result));
		}
		else
		{
			ChangeState(STATE_CLOSE);
			this.result = _result;
			if( m_fadeObject != null)
			{
				// フェードを消す
				iTween.ColorTo(m_fadeObject, iTween.Hash("a", 0, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));
			}
			
			iTween.ScaleTo(window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", CLOSE_TIME, "oncomplete", "OnCloseWindowComplete", "oncompletetarget", gameObject, "oncompleteparams", _result));
		}
	}
	
	private void OnCloseWindowComplete(int _result)
	{	
		// DialogManager is notified only when the result equals 0.
		if(_result == 0)
		{
			EL_Singleton<DialogManager>.GetInstance().OnDialogClosed();
		}
		if( m_OnCloseCompleteHandle != null)
		{
			m_OnCloseCompleteHandle(_result);
			// The handler is cleared after its call so that it runs once.
			m_OnCloseCompleteHandle = null;
		}
		
		Destroy(gameObject);
	}
	
	private void OnCloseComplete()
	{
		Destroy(gameObject);
	}

	private void RequestDetachExAwake()
	{
		// The request is skipped if the base card ID is not positive, the skill is missing, or the
		// index or count is negative. Because the ID field defaults to 0, SetBaseUserCardId must
		// be called with a positive ID.
		if(m_baseUserCardId <= 0)
		{
			return;
		}
		if(m_exAwakeSkillData == null)
		{
			return;
		}
		if(m_index < 0)
		{
			return;
		}
		if(m_atachedExAwakeNum < 0)
		{
			return;
		}
		NetworkRequestManager.GetInstance().requestCardDetachExAwake(m_baseUserCardId, m_exAwakeSkillData.id, m_index, m_atachedExAwakeNum, OnFinishDetachExAwake, OnErrorDetachExAwake);
	}

	private void OnErrorDetachExAwake(int state)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, delegate (int _result) {
			if (_result == DialogManager.RESULT_NO)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				// The retry resends the request with the same stored fields.
				RequestDetachExAwake();
			}
		});
	}

	private void OnFinishDetachExAwake(UserCardData baseUserCard, UserCardData detachedUserCard, int addPlace)
	{
		if (!EL_Singleton<EditCardManager>.IsValid())
		{
			return;
		}
		EditCardManager mana = EL_Singleton<EditCardManager>.GetInstance();
		mana.ReplaceCardInfoByDetachExAwake(baseUserCard);
		mana.ReOpenExAwakeInfoDialogByDetach(baseUserCard);
		// Stored for RefreshUserStatusData, which updates the multi-deck data for this card.
		m_responseUserCardId = baseUserCard.id;
		if(addPlace == 1/* カード一覧へ */)
		{
			// The card goes back into the material box or the normal list, depending on which view
			// is open, and the displays are then refreshed.
			if(mana.IsMaterialBox())
			{
				mana.AddCardInfo(detachedUserCard, true);
			}
			else
			{
				mana.AddCardInfo(detachedUserCard, false);
			}
			mana.RefreshNowDisplayCardList();
			mana.RefreshDeckBoxSelectedInfo();
			// On both branches the chain continues to RefreshUserStatusData only after the card or
			// material data has been refreshed.
			mana.RequestImageSmallNearCurrentInventoryPage(RefreshUserStatusData, true, mana.GetNoReleaseCardIds());
		}
		else
		{
			mana.RefreshMaterialDataAfterDetachExAwake(detachedUserCard, RefreshUserStatusData);
		}

		mana.ReplaceSelectedCardInfo(baseUserCard);

 	}
	
	/// <summary>
	/// プレイヤーステータス更新
	/// </summary>
	private void RefreshUserStatusData()
	{
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteExAwake);
		// The multi-deck update is started at the same time as the status request and does not
		// wait for it.
		EL_Singleton<GameManager>.GetInstance().UpdateUserMultiDeckCardData(m_responseUserCardId);
	}
	
	/// <summary>
	/// ステータス更新完了
	/// </summary>
	private void OnCompleteExAwake(int result)
	{
		if (result < 0) {
			
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) {
				if (_result == DialogManager.RESULT_NO)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnCompleteExAwake);
				}
			});
			
		} else {
			EditCardManager mana = (EL_Singleton<EditCardManager>.GetInstance());
			if (mana != null) {
				mana.PlaySound(EditCardManager.SE.CARD_SELL);
			}
			
			// RESULT_YES is passed on to any close handler. Unity defers Destroy until the end of
			// the frame, so the lines below still run.
			OnCloseWindowComplete(DialogManager.RESULT_YES);
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			var dialogInfo = EL_Singleton<DialogManager>.GetInstance();
			dialogInfo.SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_EX_AWAKE_DETACH_DIALOG_TITLE"), GameString.GetString("CARD_EX_AWAKE_DETACH_COMPLETE_BODY"));
			// The completion message is set up through the DialogManager instance and marked to
			// destroy itself automatically.
			dialogInfo.SetAutoDestroy(true);
		}
		
	}
}
