/*
 * Shows a row of candidate cards, lets the user pick one, and asks the server to detach an
 * enhancement skill from the picked card. Initalize stores the cards, the skill data and the
 * calling windows; Open sets the texts and starts a coroutine that builds one icon per card,
 * waiting for each small image to load. Pressing an icon records that card and enables the unequip
 * button. Pressing the unequip button updates the deck window, sends the detach request and
 * disables every close path. On success the deck data is replaced, user status is refreshed, the
 * owner dialog is closed and a completion dialog is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// わざ者カード以外の強化わざ外し時の対象選択ダイアログ
/// </summary>
public class ExAwakeUnEquipCardSearchDialog : CardCellBase
{
	/// <summary>
	/// カード本体とターゲットカードのウィンドウ全体
	/// </summary>
	[SerializeField]
	private GameObject m_windowObj;

	/// <summary>
	/// 画面後方を暗転させるカバー
	/// </summary>
	[SerializeField]
	private GameObject m_fadeObject;

	[SerializeField]
	private GameObject m_selectIcon;

	[SerializeField]
	private GameObject m_cardIconRoot;

	[SerializeField]
	private GameObject m_cardListRoot;

	[SerializeField]
	private GameObject m_closeButton;

	[SerializeField]
	private EX2D_Button m_unEquipButton;
	
	[SerializeField]
	private SysFontText m_titleText;

	[SerializeField]
	private SysFontText m_descriptionText;
	
	/// <summary>
	/// 閉じる時の処理
	/// </summary>
	System.Action m_closeCallBack;

	/// <summary>
	/// レベル強化状態・通常状態のみで判断する場合
	/// 対象となる元のレベル強化カード(素材となるカード)
	/// </summary>
	EditCardInfo m_baseUserCardInfo;

	/// <summary>
	/// レベル強化状態を判断しない場合
	/// 対象となる所持カードID(北斗一子相伝ではないレベル強化カードを含む)
	/// </summary>
	long m_baseUserCardId;

	/// <summary>
	/// 昇華データ
	/// </summary>
	SkillData m_exAwakeSkillData;

	/// <summary>
	/// 強化わざ情報から取得するカードID
	/// </summary>
	int m_setupInfoCardId;

	/// <summary>
	/// サーバーからの返信カードID
	/// </summary>
	long m_responseUserCardId;

	/// <summary>
	/// 誰から呼ばれたか
	/// </summary>
	DirectExAwakeDescriptionDialog m_ownerDialog;

	/// <summary>
	/// 呼び出した親画面
	/// </summary>
	EditDeckWindow m_editDeckWindow;

	/// <summary>
	/// わざ者カードID
	/// </summary>
	int m_exAwakeSkillCardId;

	/// <summary>
	/// 通信中か
	/// </summary>
	bool m_isDetaching;

	/// <summary>
	/// 通信中か
	/// </summary>
	public bool IsDetaching { get { return m_isDetaching; } }

	/// <summary>
	/// 画像ロード中か
	/// </summary>
	bool m_isLoadingImage = false;

	/// <summary>
	/// カードリストをマテリアルボックスの
	/// カードリストに入れ替えたかどうか
	/// </summary>
	bool m_isExchangeCardAndMaterialBoxCard = false;

	/// <summary>
	/// カードリスト
	/// </summary>
	EditCardInfo[] m_cardInfos;

	/// <summary>
	/// Horizontal gap in local units between neighbouring icons; used both to place each icon and
	/// to centre the whole row.
	/// </summary>
	const float CARD_ICON_WIDTH = 90;

	/// <summary>
	/// Filled together with m_infoList in InitCardIcon, so index i in one list matches index i in
	/// the other; OnCardButtonPressed depends on this pairing.
	/// </summary>
	List<GameObject> m_cardIconList = new List<GameObject>();
	List<EditCardInfo> m_infoList = new List<EditCardInfo>();

	/// <summary>
	/// Runs once after a successful status refresh, then is cleared; it is only set when the
	/// server's addPlace is not 1.
	/// </summary>
	System.Action m_onCompleteDetachedAddFunc;

	/// <summary>
	/// 強化わざ者カードの背景選択ダイアログ初期化
	/// </summary>
	public void Initalize(Transform parent, Vector3 _position, EditCardInfo[] infos, 
		SetupInfo setupInfo, DirectExAwakeDescriptionDialog ownerDialog, EditDeckWindow editDeckWindow)
	{
		m_editDeckWindow = editDeckWindow;
		m_cardInfos = infos;
		m_cardIconRoot.SetActive(false);
		m_selectIcon.SetActive(false);
		m_cardListRoot.SetActive(false);

		// The unequip button stays grayed out until a card is selected.
		SetUnEquipButtonActive(false);

		this.transform.parent = parent;
		this.transform.localPosition = _position;
		m_windowObj.SetActive(true);
		
		// 強化わざ付与枠
		m_exAwakeSkillCardId = setupInfo.m_userDeckData.cardId;
		// 強化わざ情報
		m_exAwakeSkillData = GetExAwakeSkillData(setupInfo);
		// Used later to find where the skill sits in the selected card's exceedAwakeSkills.
		m_setupInfoCardId = setupInfo.m_userDeckData.cardId;
		m_ownerDialog = ownerDialog;
	}

	/// <summary>
	/// 強化わざ者カードの背景選択ダイアログオープン
	/// </summary>
	public void Open(System.Action closeCallBack)
	{
		m_closeCallBack = closeCallBack;

		m_titleText.Text = GameString.GetString("STATUS_NAME_EX_AWAKE_SKILL");
		m_descriptionText.Text = string.Empty;

		// The description is shown only when there is at least one card to choose from.
		if (!IscardInfosEmpty())
		{
			m_descriptionText.Text = GameString.GetString("EX_AWAKE_EQUIP_OTHER_CARD_UNEQUIP_TITLE");
		}

		OnOpenComplete();
	}

	private void OnOpenComplete()
	{
		// With no cards, nothing is built, so the list root stays hidden and the unequip button
		// stays gray.
		if (IscardInfosEmpty()) return;

		StartCoroutine(CreateSmallCardIconList(m_cardInfos));
	}

	/// <summary>
	/// 初期化時のカードリストにHaveCardかRemovedCardが入っているか
	/// </summary>
	private bool IscardInfosEmpty()
	{
		// True for both a null array and a zero-length array.
		return m_cardInfos == null || !(m_cardInfos.Length > 0);
	}

	private void OnCardButtonPressed(EX2D_Button button)
	{
		for (int i = 0, cnt = m_cardIconList.Count; i < cnt; ++i)
		{
			// Each icon is parented under a clone of m_cardIconRoot that carries the button, so
			// the pressed button is matched against the icon's parent.
			if(m_cardIconList[i].transform.parent.gameObject == button.gameObject)
			{
				SetSelectedIconON(button.transform, m_infoList[i]);
				break;
			}
		}
	}

	/// <summary>
	/// カード剥がすボタンが押されたときのハンドラ
	/// </summary>
	private void OnUnEquipButtonPressed()
	{
		m_isDetaching = true;
		// The deck window's local data is updated before the request is sent, not after the server
		// answers.
		m_editDeckWindow.DetachExAwakeInfo(
			m_baseUserCardInfo, 
			m_exAwakeSkillCardId);
		// Returns without sending when no card is selected, the skill data is missing or an index
		// lookup fails; the buttons below are disabled either way.
		RequestDetachExAwake();

		// Disabling this button, the close button and the owner's close button blocks a second
		// request and closing while communication is in progress.
		m_unEquipButton.ButtonEnable = false;
		m_closeButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		m_ownerDialog.DisableCloseButton();
	}

	/// <summary>
	/// 閉じるボタンが押されたときのハンドラ
	/// </summary>
	void OnCloseButtonPressed()
	{
		Close();
	}

	/// <summary>
	/// カードを剥ぎ取る選択ダイアログを閉じる
	/// </summary>
	void Close()
	{
		// If the dialog closes while icons are still being built, the card list is still swapped;
		// this swaps it back before the object is destroyed.
		ReturnMaterialBoxCard();
		OnCloseComplete();
	}

	private void OnCloseComplete()
	{
		// 閉じる際の処理追加
		if(m_closeCallBack != null)
			m_closeCallBack();

		// The callback runs before the object is destroyed.
		Destroy (gameObject);
	}

	/// <summary>
	///	強制的に終了
	/// </summary>
	public void ForceClose()
	{
		OnCloseButtonPressed();
	}
	#region カード一覧の作成

	/// <summary>
	/// カード一覧をマテリアルボックスではない物に切り替え
	/// </summary>
	private void ChangeNormalCardList()
	{
		// The same manager call swaps the lists in both directions, so this flag keeps the swaps
		// paired; without it, a second call would undo the first.
		if(!m_isExchangeCardAndMaterialBoxCard)
		{
			EL_Singleton<EditCardManager>.GetInstance ().ExchangeCardAndMaterialBoxCard ();
			m_isExchangeCardAndMaterialBoxCard = true;
		}
	}

	/// <summary>
	/// カード一覧をマテリアルボックスに切り替え
	/// </summary>
	private void ReturnMaterialBoxCard()
	{
		if(m_isExchangeCardAndMaterialBoxCard)
		{
			EL_Singleton<EditCardManager>.GetInstance ().ExchangeCardAndMaterialBoxCard ();
			m_isExchangeCardAndMaterialBoxCard = false;
		}
	}

	/// <summary>
	/// リストに入ったカードの小画像アイコンの作成をリスト要素分作る
	/// </summary>
	IEnumerator CreateSmallCardIconList(EditCardInfo[] infos)
	{
		ChangeNormalCardList();
		m_isLoadingImage = false;
		// リストに入ったカード分回す
		for (int count = infos.Length, i = 0; i < count; i++)
		{
			CreateSmallCardIcon(infos[i]);
			
			// 小画像ロードが終わるまで待つ
			while(m_isLoadingImage) {
				// Waits frame by frame while an image request is pending, so icons are created one
				// at a time in array order.
				yield return null;
			}
		}
		
		// 小画像表示物の位置調整
		Vector3 nowPos = m_cardListRoot.transform.localPosition;
		// Icons sit at x = 0, 90, 180 for three cards; the shift is 90*(3-1)/2 = 90, which centres
		// them at -90, 0 and 90. For two cards the shift is 45.
		float movePosX = CARD_ICON_WIDTH * (m_cardIconList.Count - 1)/2;
		nowPos.x -= movePosX;
		m_cardListRoot.transform.localPosition = nowPos;
		
		// アクティブ化
		m_cardListRoot.SetActive (true);
		
		// カード一覧TABを戻しておく
		ReturnMaterialBoxCard();
	}

	/// <summary>
	/// カードの小画像アイコンのインスタンス作成
	/// 作った小画像アイコンを予め用意した親要素に配置
	/// </summary>
	private void CreateSmallCardIcon(EditCardInfo info)
	{
		// Skips creation while a load is pending; the coroutine waits first, so this guard does
		// not trigger there.
		if(m_isLoadingImage) return;
						
		// The icon is created before its image is ready; when a load is needed, it is set up in
		// the load callback.
		EditCardIconSet icon = CreateIconSetS(Vector3.zero, DRAGGING_ICON_SCALE);
		// 画像のロード
		if (info != null && info.smallTex == null)
		{
			m_isLoadingImage = true;
			var arr = new EditCardInfo[1] { info };
			EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(arr
				, delegate {
					InitCardIcon(info, icon);
					// Clearing the flag releases the waiting loop in CreateSmallCardIconList.
					m_isLoadingImage = false;
				});
		}
		else
		{
			// A null card, or a card whose texture is already loaded, is set up at once, so the
			// coroutine does not wait.
			InitCardIcon(info, icon);
		}

		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
	}

	/// <summary>
	/// カードアイコンの位置調整をする
	/// </summary>
	private void InitCardIcon(EditCardInfo info, EditCardIconSet icon)
	{
		// With a null icon nothing is added, which keeps the two lists aligned.
		if(icon == null)return;
        
        // リストに画像が入ったカードの場合に初期化（改修時に画像を何度もロードしない為）
		if (info != null)
		{
			icon.Initialize(info, null);
		}
		
		m_cardIconList.Add(icon.gameObject);
		m_infoList.Add(info);
		
		GameObject instance = Instantiate(m_cardIconRoot) as GameObject;
		instance.SetActive(true);
		instance.transform.parent = m_cardListRoot.transform;
		// Count is read after the Add, so the first icon goes to x 0 and the second to x 90.
		float posX = CARD_ICON_WIDTH * (m_cardIconList.Count - 1);
		instance.transform.localPosition = new Vector3(posX, 0, 0);
		
		icon.transform.parent = instance.transform;
		// Vector3.back moves the icon one unit toward the camera, in front of its root.
		icon.transform.localPosition = Vector3.back;

		// インスタンス化したオブジェクトのボタンが前提として持つステータス側の戻る処理へのリンク切り
		EX2D_Button exButton = instance.GetComponent<EX2D_Button>();
		if(exButton != null)
		{
			exButton.IsLinkedInBackButton = false;
		}
	}

	private void SetSelectedIconON(Transform targetIcon, EditCardInfo info)
	{
		m_selectIcon.SetActive(true);
		// The check mark is reparented to the pressed button; selecting another card moves the
		// same mark.
		m_selectIcon.transform.parent = targetIcon;
		m_selectIcon.transform.localPosition = Vector3.zero;

		SetUnEquipButtonActive(true);

		m_baseUserCardInfo = info;
		// This id is sent in the request; a value of 0 or less stops the request.
		m_baseUserCardId = info.id;
	}

	private void SetUnEquipButtonActive(bool isActive)
	{
		if (isActive)
		{
			Utils.SetButtonEnableFromGrayScale(m_unEquipButton);
		}
		else
		{
			Utils.SetButtonEnableWithGrayScale(m_unEquipButton);
		}
	}

	/// <summary>
	/// 強化わざデータの取得
	/// </summary>
	/// <param name="setupInfo"></param>
	/// <returns></returns>
	private SkillData GetExAwakeSkillData(SetupInfo setupInfo)
	{
		// Only the first awake skill is used. The result is null when setupInfo is null, is not an
		// ex awake card, or has no awake skills.
		if(setupInfo != null && setupInfo.m_userDeckData.isExAwakeCard())
		{
			SkillData[] awakeSkills = setupInfo.awakeSkills;
			if(awakeSkills != null && awakeSkills.Length > 0)
			{
				return awakeSkills[0];
			}
		}
		return null;
	}

	/// <summary>
	/// 装備した強化わざの場所を取得
	/// </summary>
	/// <returns>-1で失敗</returns>
	private int GetEquippedExAwakeIndex()
	{
		if (!EL_Singleton<EditCardManager>.IsValid()
			|| m_baseUserCardInfo == null) return -1;

		// Looks up m_setupInfoCardId in the selected card's exceedAwakeSkills; a negative result
		// blocks the request.
		return EL_Singleton<EditCardManager>.GetInstance().GetCheckHasAwakeIndex(m_setupInfoCardId, m_baseUserCardInfo.exceedAwakeSkills);
	}

	/// <summary>
	/// 強化わざの付与されている数
	/// </summary>
	/// <returns>-1で失敗</returns>
	private int GetAtachedExAwakeNum()
	{
		if (m_baseUserCardInfo == null
			|| m_baseUserCardInfo.exceedAwakeSkills == null) return -1;

		// This count is taken before the detach and is sent to the server.
		return m_baseUserCardInfo.exceedAwakeSkills.Length;
	}
	#endregion

	#region カード剥がし時のサーバーとの通信
	/// <summary>
	/// カード剥がし時の通信
	/// </summary>
	private void RequestDetachExAwake()
	{
		if (m_baseUserCardId <= 0) return;

		if(m_exAwakeSkillData == null) return;

		// どのカードにレベル強化を付与するか
		int _placeIndex = GetEquippedExAwakeIndex();
		if (_placeIndex < 0) return;

		// 付与される前に既に付与していた数
		int _origSkillNum = GetAtachedExAwakeNum();
		if (_origSkillNum < 0) return;

		NetworkRequestManager.GetInstance().requestCardDetachExAwake(
			m_baseUserCardId, 
			m_exAwakeSkillData.id, 
			_placeIndex, 
			_origSkillNum, 
			new NetworkRequestManager.CardDetachExAwakeDelegate(OnFinishDetachExAwake), 
			new NetworkRequestManager.CardDetachExAwakeErrorDelegate(OnErrorDetachExAwake));
	}

	/// <summary>
	/// 強化わざ通信のエラー処理
	/// </summary>
	private void OnErrorDetachExAwake(int state)
	{
		// On the yes/no error dialog, a result of 0 moves to the fatal scene; any other result
		// resends the request with the current selection.
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, (int _result)=>{
			if(_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				RequestDetachExAwake();
			}
		}, 0);
	}

	/// <summary>
	/// 強化わざ終了時の処理
	/// </summary>
	private void OnFinishDetachExAwake(UserCardData baseUserCard, UserCardData detachedUserCard, int addPlace)
	{
		// If the manager no longer exists, the server result is dropped and the dialog stays open
		// with its buttons disabled.
		if(!EL_Singleton<EditCardManager>.IsValid()) return;

		EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
		instance.ReplaceUserDeckData(baseUserCard);
		instance.ReOpenExAwakeInfoDialogByDetach(baseUserCard);

		m_windowObj.SetActive(false);

		m_responseUserCardId = baseUserCard.id;

		// When addPlace is 1, the detached card is added to whichever list is showing, the lists
		// are refreshed, and status is refreshed after nearby images load. Otherwise the owner's
		// unequip action is queued to run after the status refresh.
		if(addPlace == 1)
		{
			bool isMaterial;
			if(instance.IsMaterialBox())
			{
				isMaterial = true;
			}
			else
			{
				isMaterial = false;
			}
			instance.AddCardInfo(detachedUserCard, isMaterial);
			instance.RefreshNowDisplayCardList();
			instance.RefreshDeckBoxSelectedInfo();
			instance.RequestImageSmallNearCurrentInventoryPage(RefreshUserStatusData, true, instance.GetNoReleaseCardIds());
		}
		else
		{
			m_onCompleteDetachedAddFunc = m_ownerDialog.ExeUnEquipCardPressAction;
			RefreshUserStatusData();
		}
	}

	private void RefreshUserStatusData()
	{
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData (OnCompleteExAwake);
		// This runs right after the status request is started, not after it completes.
		EL_Singleton<GameManager>.GetInstance().UpdateUserMultiDeckCardData(m_responseUserCardId);
	}

	/// <summary>
	/// ステータス情報を改修した時に呼ぶコールバック
	/// </summary>
	private void OnCompleteExAwake(int result)
	{
		// A negative result is an error; the user can retry until the request succeeds or the game
		// moves to the fatal scene.
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result)=>{
				if(_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData (OnCompleteExAwake);
				}
			}, 0);
			return;
		}

		m_editDeckWindow.RefreshSubmitButtonAndIsEdit();

		// The action is cleared after the call, so it runs only once.
		if(m_onCompleteDetachedAddFunc != null)
		{
			m_onCompleteDetachedAddFunc();
			m_onCompleteDetachedAddFunc = null;
		}

		EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
		if(instance != null)
		{
			instance.PlaySound(EditCardManager.SE.CARD_SELL);
		}
		// 合成対象選択と強化わざ選択画面を閉じる
		m_ownerDialog.ForceClose();
		// 改修完了画面
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialogInstance = EL_Singleton<DialogManager>.GetInstance();
		dialogInstance.SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_EX_AWAKE_DETACH_DIALOG_TITLE"),
			GameString.GetString("CARD_EX_AWAKE_DETACH_COMPLETE_BODY"));
		// The completion dialog destroys itself, because this dialog's object is destroyed through
		// the owner's close.
		dialogInstance.SetAutoDestroy(true);
	}

	#endregion
}
