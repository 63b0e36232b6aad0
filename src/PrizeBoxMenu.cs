using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 賞品ボックスのメニュー画面 (中身の一覧と、開封ボタン).
/// </summary>
public class PrizeBoxMenu : MonoBehaviour
{
	private const string LIST_ITEM_PREFAB_PATH = "Prefabs/Event/PrizeBox/PrizeBoxMenuListItem";

	private const float LIST_ITEM_INTERVAL = 90f;

	private const int LIST_ITEM_COLUMN = 5;

	/// <summary>タイトル画像</summary>
	[SerializeField]
	private Renderer titleRenderer;

	/// <summary>所持ポイント表示</summary>
	[SerializeField]
	private SysFontText pointText;

	/// <summary>中身一覧の親オブジェクト</summary>
	[SerializeField]
	private GameObject listRoot;

	/// <summary>1回開封ボタン</summary>
	[SerializeField]
	private EX2D_Button singleButton;

	/// <summary>1回開封のコスト表示</summary>
	[SerializeField]
	private SysFontText singleCostText;

	/// <summary>複数回開封ボタン</summary>
	[SerializeField]
	private EX2D_Button multiButton;

	/// <summary>複数回開封の回数表示</summary>
	[SerializeField]
	private exSpriteFont multiNumberText;

	/// <summary>複数回開封のコスト表示</summary>
	[SerializeField]
	private SysFontText multiCostText;

	/// <summary>空になった箱のリセットボタン</summary>
	[SerializeField]
	private EX2D_Button resetButton;

	private PrizeBoxData prizeBoxData;

	private int multiNum;

	private bool isLock;

	private Texture2D titleTexture;

	private Texture2D[] cardTextures;

	private List<PrizeBoxMenuListItem> listItems = new List<PrizeBoxMenuListItem>();

	public void Initialize(PrizeBoxData data)
	{
		this.prizeBoxData = data;
		this.multiNum = data.CalcPullNumber();
		this.pointText.Text = data.point.ToString() + data.pointUnit;
		this.singleCostText.Text = data.cost.ToString() + data.pointUnit;
		this.multiNumberText.text = this.multiNum.ToString();
		this.multiCostText.Text = (data.cost * this.multiNum).ToString() + data.pointUnit;
		bool isEmptyBox = data.IsEmptyBox();
		// Opening once needs a box that is not empty and enough points. The multi button is shown
		// only when more than one pull is possible.
		this.singleButton.ButtonEnable = !isEmptyBox && data.cost <= data.point;
		this.multiButton.gameObject.SetActive(this.multiNum > 1);
		this.multiButton.ButtonEnable = !isEmptyBox && this.multiNum > 1;
		this.resetButton.gameObject.SetActive(isEmptyBox);
		this.PlayBgm();
		// The lock stays set until the textures are loaded and the list is built, so the button
		// handlers ignore presses meanwhile. LoadTextures releases it at once when there is
		// nothing to request.
		this.isLock = true;
		this.LoadTextures();
	}

	private void PlayBgm()
	{
		// A bgmId of zero or less keeps the current BGM. The intro is set only when introId is
		// positive.
		if (this.prizeBoxData.bgmId <= 0)
		{
			return;
		}
		SoundManager.BgmParam param = new SoundManager.BgmParam();
		param.bgmId = this.prizeBoxData.bgmId;
		if (this.prizeBoxData.introId > 0)
		{
			param.introBgmId = this.prizeBoxData.introId;
			param.introSecLength = this.prizeBoxData.introLength;
		}
		PrizeBoxManager.GetInstance().SetLastPlayBgmParam(param);
		SoundManager.GetInstance().PlayBgmWithParam(param, null);
	}

	private void LoadTextures()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < this.prizeBoxData.itemInfoList.Count; i++)
		{
			list.Add(Cards.GetImagePath(this.prizeBoxData.itemInfoList[i].cardData.smallImg));
		}
		if (!string.IsNullOrEmpty(this.prizeBoxData.titleImg))
		{
			list.Add(this.prizeBoxData.titleImg);
		}
		if (list.Count == 0)
		{
			this.isLock = false;
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(list.ToArray(), new NetworkRequestManager.RecievedAllTextures(this.OnImagesByPathComplete), 0, false);
	}

	private void OnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		if (result < 0)
		{
			// On error the lock stays set: Yes repeats the whole request, and any other answer
			// leaves for the fatal scene.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_YES)
				{
					this.LoadTextures();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			}, 0);
			return;
		}
		// Card paths are requested first and the optional title last, so index count holds the
		// title only when one was requested.
		int count = this.prizeBoxData.itemInfoList.Count;
		this.cardTextures = new Texture2D[count];
		// If fewer textures come back than there are items, the remaining card slots stay null.
		Array.Copy(textureArray, this.cardTextures, Mathf.Min(count, textureArray.Length));
		if (textureArray.Length > count)
		{
			this.titleTexture = textureArray[count];
			this.titleRenderer.material.mainTexture = this.titleTexture;
		}
		this.CreateList();
		this.isLock = false;
	}

	private void CreateList()
	{
		for (int i = 0; i < this.prizeBoxData.itemInfoList.Count; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(LIST_ITEM_PREFAB_PATH)) as GameObject;
			Transform transform = gameObject.transform;
			transform.SetParent(this.listRoot.transform);
			// Lays items out in rows of LIST_ITEM_COLUMN, centred on listRoot. LIST_ITEM_COLUMN /
			// 2 is integer division (2), so columns sit at -180, -90, 0, 90 and 180; item 7 lands
			// in column 2, row 1, at (0, -90).
			transform.localPosition = new Vector3((float)(i % LIST_ITEM_COLUMN - LIST_ITEM_COLUMN / 2) * LIST_ITEM_INTERVAL, (float)(i / LIST_ITEM_COLUMN) * -LIST_ITEM_INTERVAL, 0f);
			transform.localScale = Vector3.one;
			PrizeBoxMenuListItem component = gameObject.GetComponent<PrizeBoxMenuListItem>();
			component.Setup(this.prizeBoxData.itemInfoList[i], this.cardTextures[i], new Action<string>(this.OnPressedDetailButton));
			this.listItems.Add(component);
		}
	}

	public void PrepareDestroy()
	{
		for (int i = 0; i < this.listItems.Count; i++)
		{
			// Items already destroyed elsewhere compare equal to null under Unity's overloaded
			// operator and are skipped.
			if (this.listItems[i] != null)
			{
				UnityEngine.Object.Destroy(this.listItems[i].gameObject);
			}
		}
		this.listItems.Clear();
		Utils.DestroyTexture(ref this.cardTextures);
		Utils.DestroyTexture(ref this.titleTexture);
	}

	private void OnSinglePrizeBoxButton()
	{
		this.OnPrizeBoxButton(1);
	}

	private void OnMultiPrizeBoxButton()
	{
		this.OnPrizeBoxButton(this.multiNum);
	}

	private void OnPrizeBoxButton(int num)
	{
		// Presses are ignored while a request is pending or while the manager disallows input.
		if (this.isLock || !PrizeBoxManager.GetInstance().canPressButton)
		{
			return;
		}
		this.isLock = true;
		PrizeBoxManager.GetInstance().Play(this.prizeBoxData.boxId, num, this.prizeBoxData.token, new PrizeBoxManager.OnPlayCompleteDelegate(this.OnCompleteOpenPrizeBox));
	}

	private void OnCompleteOpenPrizeBox(int result)
	{
		if (0 < result)
		{
			PrizeBoxManager.GetInstance().ChangeScene(PrizeBoxManager.SCENE.EVENT, false);
		}
		// The lock is released whatever the result; only a positive result moves on to the event
		// scene.
		this.isLock = false;
	}

	private void OnResetButton()
	{
		if (this.isLock || !PrizeBoxManager.GetInstance().canPressButton)
		{
			return;
		}
		this.isLock = true;
		NetworkRequestManager.GetInstance().RequestResetPrizeBox(new NetworkRequestManager.ResetPrizeBoxDelegate(this.OnResetPrizeBoxComplete), this.prizeBoxData.boxId, this.prizeBoxData.token);
	}

	private void OnResetPrizeBoxComplete(int result, PrizeBoxData data)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result)
			{
				// A failure releases the lock only after the dialog is closed. On success the lock
				// stays set while the menu scene is rebuilt with the new box data.
				this.isLock = false;
			}, 0);
			return;
		}
		// 新しい箱でメニューを作り直す
		PrizeBoxManager.GetInstance().prizeBoxData = data;
		PrizeBoxManager.GetInstance().ChangeScene(PrizeBoxManager.SCENE.MENU, false);
	}

	private void OnBackButton()
	{
		if (this.isLock)
		{
			return;
		}
		PrizeBoxManager.GetInstance().ChangeScene(PrizeBoxManager.SCENE.EXIT, false);
	}

	private void OnRuleButton()
	{
		if (this.isLock || string.IsNullOrEmpty(this.prizeBoxData.ruleUrl))
		{
			return;
		}
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		// ruleUrl is relative and is appended to AbstractNetworkAction.HOST. An empty ruleUrl
		// makes this button do nothing.
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + this.prizeBoxData.ruleUrl, this.prizeBoxData.ruleTitle, true);
	}

	private void OnPressedDetailButton(string url)
	{
		if (this.isLock)
		{
			return;
		}
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + url, this.prizeBoxData.ruleTitle, true);
	}
}
