/*
 * Shows a yes/no sell confirmation that lists, as icons, the material cards to be received.
 * MakeWorkData pairs each card with its texture from the supplied dictionary into workList.
 * SetDialogInfo(DialogInfo) passes that list on, so MakeWorkData has to run first. The layout step
 * grows the frame by the text height plus one 90-pixel band per row of four icons, and
 * CreateRewardIcon builds each icon from the prefabs loaded in Awake. The buttons are enabled only
 * in the Opened state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SellCardAlertDialog : DialogBase
{
	/// <summary>
	/// Pairs one material card with its texture, which is null when no image was found for it.
	/// </summary>
	public class Work {
		public MaterialCardData materialData;
		public Texture2D texture;
		public Work(MaterialCardData data ,Texture2D texture)
		{
			this.materialData = data;
			this.texture = texture;
		}
	}

	private const float MAX_ICON_ONE_ROW_COUNT = 4f;
	private const int ICON_HEIGHT = 90;
	private const int ICON_WIDTH = 90;
	private const int ICON_SECOND_ROW_BASE_POS_X = -135;

	[SerializeField]
	private SysFontText m_header;
	[SerializeField]
	private SysFontText m_text;
	[SerializeField]
	private SysFontText m_addtionalText;
	[SerializeField]
	private Transform m_footerButtonRoot;
	[SerializeField]
	private GameObject m_buttonYes;
	[SerializeField]
	private GameObject m_buttonNo;

	[SerializeField]
	private Transform m_charaIcon;

	private float m_posX;
	private float m_posY;
	/// <summary>
	/// Prefabs loaded once in Awake and cloned for each icon by CreateRewardIcon.
	/// </summary>
	private UnityEngine.Object m_iconObject;
	private UnityEngine.Object m_iconAppendObject;
	private List<Work> workList;

	public SellCardAlertDialog() { }

	#region Mono
	void Awake()
	{
		Initialize();

		m_iconObject = Resources.Load("Prefabs/Card/Common/CardIcon");
		m_iconAppendObject = Resources.Load("Prefabs/Card/Common/CardIconAppend");
	}
	#endregion

	public void MakeWorkData(
		List<MaterialCardData> materialCardList,
		Dictionary<string, Texture2D> imageDict
		)
	{
		// Without both inputs there is nothing to show, so the dialog destroys itself.
		if((materialCardList == null) || (imageDict == null)) {
			Destroy(gameObject);
			return;
		}
		
		// The list is created on first use and never cleared, so repeated calls append to it.
		if(workList == null) {
			workList = new List<Work>();
		}

		var numCards = materialCardList.Count;
		for(int i = 0; i < numCards; ++i) {
			MaterialCardData data = materialCardList[i];
			if(data == null) {
				continue;
			}

			string url_path = Cards.GetImagePath(data.image);
			// A card whose image path is empty or missing from the dictionary still gets an entry,
			// with a null texture.
			if(string.IsNullOrEmpty(url_path) || !imageDict.ContainsKey(url_path)) {
				workList.Add(new Work(data, null));
			} else {
				Texture2D cardTexture = imageDict[url_path];
				workList.Add(new Work(data, cardTexture));
			}
		}
	}

	public override void SetDialogInfo(DialogInfo dialogInfo)
	{
		base.SetDialogInfo(dialogInfo);

		switch (dialogInfo.Pattern) {
		case DialogInfo.DialogPattern.BASIC:	// DialogManager.SetDialogInfo(int, ...) の渡す種類
			SetDialogInfo(
				dialogInfo.Header,
				dialogInfo.Text,
				this.workList);
			break;

		default:
			Destroy(gameObject);
			break;
		}
	}

	public void SetDialogInfo(string _header, string _text, List<Work> workList)
	{
		m_header.Text = _header ?? String.Empty;
		m_text.Text = _text ?? String.Empty;

		m_text.FontSize = 22;
		m_text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
		m_text.FontColor = Color.white;
		// The text is refreshed before AdjustScaleAndPosition reads TextHeightPixels to size the
		// frame.
		m_text.UpdateText();

		if((workList != null) && (workList.Count > 0)) {
			int numIcon = workList.Count;
			int icon_line_num = (int)Math.Ceiling(numIcon / MAX_ICON_ONE_ROW_COUNT);

			AdjustScaleAndPosition(numIcon);
			// AdjustScaleAndPosition moves the icon root instead of m_posY here; this shifts the
			// first row down by half an icon (45).
			m_posY -= (ICON_HEIGHT / 2);

			// アイコン行数が一行なら表示位置を中央に寄せる
			if (icon_line_num == 1) {
				int icon_div_half_width = ICON_WIDTH / 2;
				// One row is centred on x = 0: 3 icons give m_posX = -90 and positions -90, 0 and
				// 90.
				m_posX = -icon_div_half_width * (numIcon - 1);
			}
			else {
				// Rows of four start at -135, giving -135, -45, 45 and 135.
				m_posX = ICON_SECOND_ROW_BASE_POS_X;
			}

			CreateRewardIcon(workList);
			Utils.MoveToLayer(m_charaIcon, LayerMask.NameToLayer("Dialog"));
		}
	}

	public void SetYesButtonSE(SoundManager.SE se_no) {
		if(!m_buttonYes)
			return;

		EX2D_Button buttonYes = m_buttonYes.GetComponent<EX2D_Button>();
		if(buttonYes) {
			buttonYes.ClickSoundIndex = se_no;
		}
	}

	#region PressedCallbacks
	void OnYesButtonPressed(EX2D_Button button)
	{
		if(state == (int)DialogState.Opened || state == (int)DialogState.Waiting) {
			Close((int)DialogSelect.Yes);
		}
	}
	void OnNoButtonPressed(EX2D_Button button)
	{
		if(state == (int)DialogState.Opened || state == (int)DialogState.Waiting) {
			Close((int)DialogSelect.No);
		}
	}
	#endregion

	protected override void ChangeState(int _state)
	{
		base.ChangeState(_state);

		switch (state) {
		case (int)DialogState.Opened:
			m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
			break;

		default:
			m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
			m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;	
			break;
		}
	}

	private void CreateRewardIcon(List<Work> _workList)
	{
		int count = 0;
		
		for (int i = 0; i < _workList.Count; i++) {
			var work = _workList[i];
			
			// An empty holder at the grid slot carries the icon and its overlay, with the overlay
			// placed one unit nearer on z.
			GameObject each = new GameObject("icon"); 
			each.transform.parent = m_charaIcon;
			each.transform.localPosition = new Vector3(this.m_posX, this.m_posY, -1);

			CardIconBase iconBase = ((GameObject)Instantiate(m_iconObject)).GetComponent<CardIconBase>();
			iconBase.transform.parent = each.transform;
			iconBase.transform.localPosition = Vector3.zero;

			CardIconAppend iconAppend = ((GameObject)Instantiate(m_iconAppendObject)).GetComponent<CardIconAppend>();
			iconAppend.transform.parent = each.transform;
			iconAppend.transform.localPosition = new Vector3(0, 0, -1);
			
			SetupInfo setupinfo = new SetupInfo(work.materialData);

			iconBase.SetupCardIconParam(setupinfo, work.texture, null);

			CardIconAppend.OptionParam param = new CardIconAppend.OptionParam();
			param.isRarityIconEnabled = true;
			param.isMaterialBoxEnable = true;
			// The overlay shows rarity and a material box count taken from the card data.
			param.materialBoxCount = work.materialData.count;

			iconAppend.SetupOption(param, setupinfo.rarity, setupinfo.elem);


			
			count++;
			// Every fourth icon wraps to the left edge of the next row, 90 lower.
			if (count % MAX_ICON_ONE_ROW_COUNT == 0) {
				m_posX = ICON_SECOND_ROW_BASE_POS_X;
				m_posY -= ICON_HEIGHT;
			}
			else {
				m_posX += ICON_WIDTH;
			}
		}
	}

	private void AdjustScaleAndPosition(int iconNum)
	{
		// Example: text 40 pixels high and 6 icons give 2 rows, so 40 + 180 = 220 is added. The
		// text moves down 20, the icon root down 40 and the buttons down 220, while the window
		// rises 110.
		int icon_line_num = (int)Math.Ceiling(iconNum / MAX_ICON_ONE_ROW_COUNT);
		float beforeDialogFrameHeight = Frame.height;
		int textHeightPixels = m_text.TextHeightPixels;
		int iconHeightPixels = ICON_HEIGHT * icon_line_num;
		int additionalHeightPixels = textHeightPixels + iconHeightPixels;

		// フレームの縦幅を調整
		Frame.height = beforeDialogFrameHeight + additionalHeightPixels;
		
		// テキスト位置を調整
		Vector3 textPos = m_text.transform.localPosition;
		textPos.y = textPos.y - textHeightPixels / 2;
		m_text.transform.localPosition = textPos;

		// icon表示位置を調整
		Vector3 iconPos = m_charaIcon.localPosition;
		iconPos.y = iconPos.y - textHeightPixels;
		m_charaIcon.localPosition = iconPos;
		
		// フレーム下部のボタン位置を調整
		Vector3 buttonRootPos = this.m_footerButtonRoot.localPosition;
		buttonRootPos.y = buttonRootPos.y - additionalHeightPixels;
		this.m_footerButtonRoot.localPosition = buttonRootPos;
		
		// ダイアログ本体の座標を調整
		Vector3 dialogPos = this.window.transform.localPosition;
		dialogPos.y = dialogPos.y + additionalHeightPixels / 2;
		this.window.transform.localPosition = dialogPos;
	}
}
