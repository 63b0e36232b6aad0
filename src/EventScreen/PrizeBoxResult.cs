/*
 * Shows the outcome of opening a prize box and offers a button to open it again. Initialize takes
 * the opened card list and a texture array, picks either the single or the multiple open button,
 * and shows either one card's full status panel or a grid of tappable icons. Tapping an icon loads
 * that card's images over the network and spawns a card status view. The open-again buttons send a
 * new request through PrizeBoxManager with the stored box id and token. The m_isLock flag is
 * shared by the back button, icon taps and open requests, so only one of these can run at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrizeBoxResult : MonoBehaviour
{
	/// <summary>Prize Box表示数1桁の場合のオフセット</summary>
	private const float SINGLE_DIGIT_PRIZE_BOX_LABEL_POS_X = -25.0f;
	/// <summary>表示するガチャの最大回数</summary>
	private const int MAX_PRIZE_BOX_COUNT = 10;

	/// <summary>結果画像一覧の親オブジェクト</summary>
	[SerializeField]
	private GameObject m_cardListCtrl = null;
	/// <summary>1回プリズムゲートボタン</summary>
	[SerializeField]
	private GameObject m_oneMoreObject = null;
	/// <summary>1回プリズムゲートのコスト表示</summary>
	[SerializeField]
	private SysFontText m_singlePrizeBoxCostText = null;
	/// <summary>1回プリズムゲートのコスト単位表示</summary>
	[SerializeField]
	private SysFontText m_singlePrizeBoxCostMark = null;
	/// <summary>1回プリズムゲートのコスト単位表示(コレ)</summary>
	[SerializeField]
	private GameObject m_oneMoreMark = null;
	/// <summary>複数回プリズムゲートボタン</summary>
	[SerializeField]
	private GameObject m_multiMoreObject = null;
	/// <summary>複数プリズムゲートPrize Boxラベルオブジェ</summary>
	[SerializeField]
	private Transform m_multiPrizeBoxLabelTransform = null;
	/// <summary>複数回プリズムゲートの回数表示</summary>
	[SerializeField]
	private exSpriteFont m_multiPrizeBoxNumberText = null;
	/// <summary>複数回プリズムゲートのコスト表示</summary>
	[SerializeField]
	private SysFontText m_multiPrizeBoxCostText = null;
	/// <summary>複数回プリズムゲートのコスト単位表示</summary>
	[SerializeField]
	private SysFontText m_multiPrizeBoxCostMark = null;
	/// <summary>複数回プリズムゲートのコスト単位表示(コレ)</summary>
	[SerializeField]
	private GameObject m_multiOneMoreMark = null;

	// カードのステータス表示
	[SerializeField]
	private GameObject statusViewRoot = null;
	[SerializeField]
	private GameObject cardObject     = null;	// レアリティ10未満のカード
	[SerializeField]
	private GameObject legendCardObject = null; // 伝説カードは特殊処理が入るため個別表示
	[SerializeField]
	private SysFontText textName  = null; // カード名
	[SerializeField]
	private exSpriteFont textHp  = null; // htp
	[SerializeField]
	private exSpriteFont textAtk = null; // atk
	[SerializeField]
	private SysFontText textSpecialSkill =  null; // ベリスキル名
	[SerializeField]
	private SysFontText textAnswerSkill  = null; // アンサースキル名
	[SerializeField]
	private EX2D_Button buttonSpecialSkill = null; // ベリスキルボタン
	[SerializeField]
	private EX2D_Button buttonAnswerSkill  = null; // アンサースキルボタン
	// LobiExItemPresentAch_01_004153_手持ちカードの表示時のカード枠の追加_UNITY
	[SerializeField]
	private GameObject evolutionMark = null; // 進化超えかくしん
	[SerializeField]
	private GameObject awakeMark     = null; // 限界突破かくしん
	[SerializeField]
	private GameObject expMark       = null; // 経験値超えマーク
	[SerializeField]
	private GameObject exAwakeMark   = null; // EX限界突破かくしん

	// LobiExItemPresentAch_01_004153_手持ちカードの表示時のカード枠の追加_UNITY
	[SerializeField]
	private exSpriteFont evolText	 = null; // 進化要素計
	[SerializeField]
	private exSpriteFont breedText	 = null; // 育成数計

	private Texture2D  cardTexture  = null;

	private GameObject    m_statusObj;
	private GachaUserCardData m_statusCardData;
	/// <summary>
	/// Set while a status view is loading or open, or while an open request is pending. It is
	/// cleared by the view's close callback, by a failed image load, or by the open request's
	/// callback.
	/// </summary>
	private bool      m_isLock;
	private GameObject    m_result3D;
	private GameObject      m_resultHit;

	// ガチャの結果
	private List<GachaUserCardData> resultList = null;	//!< 引いた結果
	/// <summary>
	/// boxId, token and multiPrizeBoxNum are kept from Initialize so the open-again buttons can
	/// repeat the request without the original result data.
	/// </summary>
	private int boxId;
	private string token;
	private int multiPrizeBoxNum;

	//=========================================================================
	// カード結果用アイコン一覧
	//=========================================================================
	private List<GameObject> m_iconList = new List<GameObject>();
	/// <summary>
	/// Image paths for the tapped card, with the middle image first and the big image second. They
	/// are filled in OnPressedIcon and cleared only after a successful load, so a retry resends the
	/// same paths.
	/// </summary>
	private List<string> m_texturePath = new List<string>();

	//=========================================================================
	// PrizeBox管理
	//=========================================================================
	//-------------------------------------------------------------------------
	// 初期化処理
	//-------------------------------------------------------------------------
	public void Initialize(PrizeBoxData resultData, Texture2D[] resultTextureArray)
	{
		this.resultList = resultData.openUserCardList;
		this.boxId = resultData.boxId;
		this.token = resultData.token;
		this.multiPrizeBoxNum = resultData.CalcPullNumber();
		bool isEmptyBox = resultData.IsEmptyBox();
		// The single button is used when one card came out, when the pull count is at most 1, or
		// on the last box. Otherwise the multiple button shows the count and the total cost: a
		// count of 5 at cost 30 reads "150" followed by the point unit.
		if (this.resultList.Count == 1 || this.multiPrizeBoxNum <= 1 || resultData.isLast)
		{
			this.m_oneMoreObject.SetActive(true);
			this.m_multiMoreObject.SetActive(false);
			this.m_singlePrizeBoxCostText.Text = resultData.cost.ToString() + resultData.pointUnit;
			// When the box is empty or last, the button is disabled and its sprites and texts are
			// tinted grey with 0.4 in each colour channel.
			if(isEmptyBox || resultData.isLast)
			{
				// ガチャが引けないならボタンを押せなくしてしまいましょう
				this.m_oneMoreObject.GetComponent<EX2D_Button>().ButtonEnable = false;
				Color col = new Color(0.4f, 0.4f, 0.4f, 1.0f);
				var exSprites = m_oneMoreObject.GetComponentsInChildren<exSprite>();
				foreach (var exSp in exSprites)
				{
					exSp.color = col;
				}
				m_singlePrizeBoxCostText.FontColor = col;
				m_singlePrizeBoxCostMark.FontColor = col;
				m_oneMoreMark.SetActive(false);
			}
		}
		else
		{
			this.m_oneMoreObject.SetActive(false);
			this.m_multiMoreObject.SetActive(true);
			this.m_multiPrizeBoxNumberText.text = this.multiPrizeBoxNum.ToString();
			this.m_multiPrizeBoxCostText.Text = (this.multiPrizeBoxNum * resultData.cost).ToString() + resultData.pointUnit;
			// Counts below MAX_PRIZE_BOX_COUNT have one digit, so the label moves to a fixed x
			// offset to stay aligned with the shorter number.
			if (this.multiPrizeBoxNum < MAX_PRIZE_BOX_COUNT)
			{
				Vector3 labelPos = this.m_multiPrizeBoxLabelTransform.localPosition;
				labelPos.x = SINGLE_DIGIT_PRIZE_BOX_LABEL_POS_X;
				this.m_multiPrizeBoxLabelTransform.localPosition = labelPos;
			}
			if (isEmptyBox || resultData.isLast)
			{
				// ガチャが引けないならボタンを押せなくしてしまいましょう
				this.m_multiMoreObject.GetComponent<EX2D_Button>().ButtonEnable = false;
				Color col = new Color(0.4f, 0.4f, 0.4f, 1.0f);
				var exSprites = m_multiMoreObject.GetComponentsInChildren<exSprite>();
				foreach (var exSp in exSprites)
				{
					exSp.color = col;
				}
				m_multiPrizeBoxNumberText.topColor = col;
				m_multiPrizeBoxNumberText.botColor = col;
				m_multiPrizeBoxCostText.FontColor = col;
				m_multiPrizeBoxCostMark.FontColor = col;
				m_multiOneMoreMark.SetActive(false);
			}
		}

		// One result gets the detailed status panel; any other count gets the icon grid.
		if(this.resultList.Count == 1)
		{
			this.statusViewRoot.SetActive(true);
			this.m_cardListCtrl.SetActive(false);
			this.CreateCardStatusView( resultTextureArray );
		}
		else
		{
			this.statusViewRoot.SetActive(false);
			this.m_cardListCtrl.SetActive(true);
			this.CreateCardIconList( resultTextureArray );
		}

		// Resumes the BGM that PrizeBoxManager last recorded, and falls back to the main BGM when
		// there is none.
		SoundManager.BgmParam bgm = PrizeBoxManager.I.GetLastPlayBgmParam();
		if(bgm != null)
		{
			SoundManager.GetInstance().PlayBgmWithParam(bgm, null);
		}
		else
		{
			SoundManager.GetInstance().PlayBgm( SoundManager.BGM.Main, 0f, null, 0, false );
		}
	}

	// カードのステータス表示
	private void CreateCardStatusView( Texture2D[] resultTextureArray )
	{
		// Only the first result is read, because this path runs only when the list holds exactly
		// one card.
		GachaUserCardData data = this.resultList[0];
		UserCardData card = data.cardData;
		int hp = (int)card.health;
		int atk = (int)card.attack;
		// Under this race and material box status condition, the displayed HP and ATK switch to
		// the card's maximum values. bootStatusView applies the same condition through
		// SetMaxParam.
		if( card.race != 0 && PlayersStatus.GetInstance().getMaterialBoxStatus() == 3 )
		{	// 放置中召喚中なら上限HPに合わせておく(放置中は最大値を合わせる)
			hp = card.maxHealth;
			atk = card.maxAttack;
		}
		this.textName.Text = card.name;
		this.textHp.text = (string.Format(GameString.GetString("GACHA_HP"), hp));
		this.textHp.Commit();
		this.textAtk.text = (string.Format(GameString.GetString("GACHA_ATK"), atk));
		this.textAtk.Commit();
		this.textSpecialSkill.Text = ((card.spSkillData != null) ? card.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE"));
		this.textAnswerSkill.Text  = ((card.answerSkillData != null) ? card.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE"));
		this.buttonSpecialSkill.ButtonEnable = (card.spSkillData != null);
		this.buttonAnswerSkill.ButtonEnable  = (card.answerSkillData != null);
		this.evolutionMark.SetActive( card.isEvolutionCard() );	// 進化限界突破フラグを確認
		this.awakeMark.SetActive(     card.isAwakeCard() );
		this.expMark.SetActive(       card.isExpCard() );		// 育成限界突破フラグを確認
		this.exAwakeMark.SetActive(   card.isExAwakeCard() );

		// LobiExItemPresentAch_01_004153_手持ちカードの表示時のカード枠の追加_UNITY
		this.evolText.text = card.evoNow.ToString() + "/" + card.evoMax.ToString();
		this.breedText.text = card.breedName;

		// Destroys any texture held from an earlier call before taking the new one. In this panel
		// the card texture is read from index 1 of the array.
		Utils.DestroyTexture( ref this.cardTexture );
		this.cardTexture = resultTextureArray[1];
		this.cardObject.renderer.material.mainTexture = this.cardTexture;
		// For rarity 11 and above, the texture legendCardObject already had is copied onto every
		// material of cardObject. The card texture then moves to legendCardObject, and cardObject
		// is hidden.
		if (card.rarity >= 11)
		{
            Texture dummyTexture = this.legendCardObject.renderer.material.mainTexture;
			foreach (var material in this.cardObject.renderer.materials)
			{
				material.mainTexture = dummyTexture;
			}

			this.legendCardObject.renderer.material.mainTexture = this.cardTexture;

			this.cardObject.SetActive(false);
		}
	}

	private void CreateCardIconList( Texture2D[] resultTextureArray )
	{
		int iconNum = 0;
		// The tenth icon (index 9) is placed alone at the top instead of in the grid.
		int lastIconNum = PrizeBoxResult.MAX_PRIZE_BOX_COUNT - 1; // 最後に入れる図鑑アイコンの番目

		// カードのアイコン作る
		foreach( GachaUserCardData card in this.resultList )
		{
			GameObject iconObj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaIcon"));
			iconObj.transform.parent        = this.m_cardListCtrl.transform;
			if (iconNum == lastIconNum)
			{
				iconObj.transform.localPosition = new Vector3(0.0f, 167f, 0.0f);
			}
			else
			{
				// Icons fill rows of three. x is -90, 0 or 90 from iconNum % 3, and y starts at 67
				// and drops by 90 per row. For example, iconNum 4 lands at (0, -23).
				iconObj.transform.localPosition = new Vector3((iconNum % 3 - 1) * 90.0f, (iconNum / 3 - 0) * -90.0f + 67f, 0.0f);
			}
			iconObj.transform.localScale    = Vector3.one;
			GachaResultIcon icon            = (GachaResultIcon)iconObj.GetComponent(typeof(GachaResultIcon));
			// The card's hash code is passed as the icon id and comes back to OnPressedIcon, which
			// uses it to find the card. Textures are read at even indexes, so icon 4 uses index 8.
			// Race values 1 to 5 each set one of the boolean flags.
			icon.setIconData(
				card.cardData.GetHashCode(),
				resultTextureArray[iconNum * 2], //テクスチャを2枚はさんで送る仕組みに変わっているのでi * 2で取り出し
				(Consts.RARITY)card.cardData.rarity,
				card.cardData.attr,
				card.cardData.GetSubAttribute(),
				(card.cardData.race == 1),
				(card.cardData.race == 2),
				(card.cardData.race == 3),
				(card.cardData.race == 4),
				card.cardData.plusStatus,
				card.cardData.manaPlusLimit,
				(card.cardData.race == 5)
				);
			icon.setDelegate( OnPressedIcon );
			m_iconList.Add( iconObj );

			++iconNum;
		}
	}
	//-------------------------------------------------------------------------
	// ボタン系処理
	//-------------------------------------------------------------------------
	private void OnBackButton()
	{
		// Ignored while a status view or an open request is active.
		if( m_isLock )
			return;
		PrizeBoxManager.GetInstance().ChangeScene(PrizeBoxManager.SCENE.MENU, false);
	}

	//-------------------------------------------------------------------------
	// ステータス表示
	//-------------------------------------------------------------------------
	//! ステータスを押したとき
	private void OnPressedIcon(int hashCode)
	{
		// Locks at once, so further taps are ignored until the view closes or loading fails.
		if( m_isLock )
			return;
		m_isLock = true;

		List<GachaUserCardData> list = this.resultList;
		foreach( GachaUserCardData card in list )
		{
			// The first card whose cardData hash matches the id is used, and the loop stops there.
			if (card.cardData.GetHashCode() == hashCode)
			{
				m_statusCardData = card;
				string MiddleImagePath = null;
				// Rarity 9 and above takes its middle image path from Cards.GetExtraImagePath.
				// Lower rarities use a path built under card/middle with a .png suffix. The big
				// image path is always added second.
				if (card.cardData.rarity >= 9)
				{
					this.m_texturePath.Add(Cards.GetExtraImagePath(card.cardData.middleImg));
				}
				else
				{
					MiddleImagePath = "card/middle/" + card.cardData.middleImg + ".png";
					this.m_texturePath.Add(MiddleImagePath);
				}
				this.m_texturePath.Add(Cards.GetBigImagePath((Consts.RARITY)card.cardData.rarity, card.cardData.bigImg));

				// ロード
				this.LoadStatusTexture();
				break;
			}
		}
	}

	private void LoadStatusTexture()
	{
		// Requests all stored paths in one call; the textures arrive in
		// OnCompleteLoadStatusTexture.
		NetworkRequestManager.GetInstance().requestImagesByPath( this.m_texturePath.ToArray(), this.OnCompleteLoadStatusTexture, 0, false);
	}

	private void OnCompleteLoadStatusTexture(int result, Texture2D[] texList)
	{
		// A negative result unlocks and shows a yes/no network error dialog. Choosing yes reloads
		// the same stored paths.
		if (result < 0)
		{
			m_isLock = false;
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO, result,
				delegate(int _result)
				{
					if (_result == DialogManager.RESULT_YES)
					{	// 再試行
						this.LoadStatusTexture();
					}
				}
			);
		}
		else
		{
			// 成功したのでstatusViewを表示してやる
			this.bootStatusView(m_statusCardData, texList);
		}
	}

	/// <summary>
	/// Builds the status view's setup from the tapped card, its experience values and the loaded
	/// textures. It then spawns the cardstatusview prefab as a child at z -400. Once the view holds
	/// its textures, unreferenced atlas textures and unused assets are freed.
	/// </summary>
	private void bootStatusView(GachaUserCardData data, Texture2D[] texList)
	{
		UserCardData card = data.cardData;
		SetupInfo setupInfo = new SetupInfo((UserDeckData)card);
		setupInfo.SetExpInfo(card.nowLvExp, card.nextExp);
		setupInfo.SetImages(texList, card.rarity);

		// Same max-parameter condition as in CreateCardStatusView, so both views show matching
		// values.
		if( card.race != 0 && PlayersStatus.GetInstance().getMaterialBoxStatus() == 3 )
		{	// 放置中召喚中なら上限HPに合わせておく(放置中は最大値を合わせる)
			setupInfo.SetMaxParam(card);
		}
		
		m_statusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent           = this.gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3(0.0f, 0.0f, -400.0f);
		m_statusObj.transform.localScale   = Vector3.one;
		m_statusObj.GetComponent<cardStatusView>().Setup(
			setupInfo, 
			OnCardStatusViewCloseComplete, 
			cardStatusView.TYPE.GACHA_RESULT,
			null,
			false,
			false
		);

		AtlasBundleManager abm = AtlasBundleManager.GetInstance();
		if( abm != null )
		{
			// 関連がないatlasTextureは消してしまおう
			abm.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();

		// GCに直接回収してもらうように参照を切っておく。
		//	残ってると非初期化でも残っているResourceが消えないからと推測
		texList = null;
		// Emptied here so the next tap starts with a fresh pair of paths.
		this.m_texturePath.Clear();
	}

	//! カードステータスビューを閉じた時のコールバック
	void OnCardStatusViewCloseComplete(int result)
	{
		// Destroying the view and unlocking lets icons and buttons respond again.
		UnityEngine.Object.Destroy(m_statusObj);
		m_isLock = false;
	}

	private void OnPressedAnswerSkill(EX2D_Button button)
	{
		// Shows details for the first result only, matching the single-card panel. Without skill
		// data, both the title and the text fall back to the GACHA_SKILL_NONE string.
		UserCardData card = this.resultList[0].cardData;
		string skillName = (card.answerSkillData != null) ? card.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		string skillDetailText = (card.answerSkillData != null) ? card.answerSkillData.text : GameString.GetString("GACHA_SKILL_NONE");
		Instantiate( Resources.Load("Prefabs/System/Dialog") );
		DialogManager.GetInstance().SetDialogInfo(DialogManager.ModeOption.OK, skillName, skillDetailText);
	}

	private void OnPressedSpecialSkill(EX2D_Button button)
	{
		UserCardData card = this.resultList[0].cardData;
		// The timing is cast to int, and missing skill data counts as 0.
		int turn = (card.spSkillData != null) ? (int)card.spSkillData.timing : 0;
		string skillName       = (card.spSkillData != null) ? card.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		string skillDetailText = (card.spSkillData != null) ? card.spSkillData.text : GameString.GetString("GACHA_SKILL_NONE");
		// A timing above 0 is inserted together with the skill text into the
		// CARD_SKILL_DESCRIPTION format. A timing of 0 or less shows the text alone.
		string outputText      = (turn <= 0) ? skillDetailText : string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), skillDetailText, turn);
		Instantiate( Resources.Load("Prefabs/System/Dialog") );
		DialogManager.GetInstance().SetDialogInfo(DialogManager.ModeOption.OK, skillName, outputText);
	}

	/// <summary>
	/// プリズムゲートボタン
	/// 1回
	/// </summary>
	private void OnSinglePrizeBoxButton()
	{
		this.OnPrizeBoxButton( 1 );
	}

	/// <summary>
	/// プリズムゲートボタン
	/// 複数回
	/// </summary>
	private void OnMultiPrizeBoxButton()
	{
		// Repeats the count worked out in Initialize from the result data.
		this.OnPrizeBoxButton( this.multiPrizeBoxNum );
	}

	/// <summary>
	/// プリズムゲートボタン
	/// </summary>
	/// <param name="num">開封数</param>
	private void OnPrizeBoxButton(int num)
	{
		// Sends the open request for the stored box and token, then locks until
		// OnCompleteOpenPrizeBox runs.
		if( this.m_isLock )
			return;

		// PrizeBoxを引くリクエストを送信する
		PrizeBoxManager.GetInstance().Play( this.boxId, num, this.token, this.OnCompleteOpenPrizeBox );
		this.m_isLock = true;
	}

	/// <summary>
	/// Only a positive result switches to the EVENT scene. Every result, success or not, ends by
	/// unlocking so the buttons work again.
	/// </summary>
	private void OnCompleteOpenPrizeBox(int result)
	{
		// リクエストが成功していたら
		if( 0 < result )
		{
			// 結果表示画面から抜けてPrizeBoxを選択できるもう一度シーンで再生する
			PrizeBoxManager.GetInstance().ChangeScene(PrizeBoxManager.SCENE.EVENT, false);
		}

		this.m_isLock = false;
	}

	private void OnDestroy()
	{
		// Frees the texture taken in CreateCardStatusView when this object is destroyed.
		if( this.cardTexture != null )
		{
			Utils.DestroyTexture( ref this.cardTexture );
		}
	}
}
