/*
 * Holds the deck and gacha state kept on the game manager singleton and runs the asset download
 * chains that gacha screens wait on. Most members are getters and setters over shared fields. The
 * scene jump methods store hand-off data and a flag before ChangeScene, and the get-and-clear
 * methods let the receiving screen consume that data once. The gacha and prize box background
 * downloads end by setting CurrentState to CHANGE_SCENE whether or not the asset arrived. The
 * crystal and event gacha preparations are callback chains: each completion handler checks the
 * result, stores textures in shared arrays, then issues the next request, and a failure ends the
 * chain by calling the stored delegate with false.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class GameManager : EL_Singleton<GameManager> {

	/// <summary>
	/// Cost超過時デッキ能力ダウンの種類の設定or取得
	/// </summary>
	/// <value>The type of the cost over deck status down.</value>	
	public int CostOverDeckStatusDownType {
		get{return costOverDeckStatusDownType;}
		set{costOverDeckStatusDownType = value;}
	}

	/// <summary>
	/// デッキ能力ダウンが存在するかどうか
	/// </summary>
	/// <returns><c>true</c>, デッキ能力ダウンが存在する, <c>false</c> 存在しない.</returns>
	public bool IsCostOverDeckStatusDown()
	{
		// Values 1 and 2 both mean a cost-over status reduction applies; any other value,
		// including 0, means none. Value 2 also marks that the client computes the reduction
		// itself, see IsNeedCostOverStatusDownByClient.
		return (costOverDeckStatusDownType == 1 ||
				costOverDeckStatusDownType == 2);
	}

	/// <summary>
	/// クライアント側でデッキ能力の計算が必要な場合を判定
	/// </summary>
	/// <returns><c>true</c>,　クライアント側で計算が必要, <c>false</c> クライアント側で計算が不要.</returns>
	public bool IsNeedCostOverStatusDownByClient()
	{
		// Only value 2 returns true, so a type of 1 counts as a reduction in
		// IsCostOverDeckStatusDown yet needs no client-side calculation.
		return costOverDeckStatusDownType == 2;
	}

	// 戦関連以外の操作でユーザーデッキ情報が変更された場合に、
	// ユーザデッキ情報を更新する処理
	//「指定カードIDを持つデッキ情報を、引数のモードで更新した結果で上書きする」
	public void UpdateUserMultiDeckCardData(long cardId)
	{
		//編集所マネージャーがない
		EditCardManager eMan = EL_Singleton<EditCardManager>.GetInstance();
		// Without the edit card manager there is no source for the updated card info, so the
		// stored decks are left untouched.
		if(eMan == null)
			return;

		// Each deck is rebuilt as a new array instead of being edited in place, and the whole set
		// is replaced at the end in one SetUserMultiDeckData call.
		UserDeckData[][] datas = GetUserMultiDeckData();

		List<UserDeckData[]> retList = new List<UserDeckData[]>();
		foreach (UserDeckData[] datas2 in datas){

			List<UserDeckData> retList2 = new List<UserDeckData>();
			for (int i = 0; i < datas2.Length; i++){
				
				UserDeckData Data = datas2[i];
				
				// Entries are matched by their id field against the argument, while the entry's
				// cardId is passed as the second lookup key; a card placed in several decks is
				// replaced in each deck that holds it.
				if (Data.id == cardId)
				{
					EditCardInfo ecInfo = eMan.SearchCardInfoByID(cardId, Data.cardId);

					//編集所情報から取れない場合は倉庫情報から取ってくる
					if (ecInfo == null) 
					ecInfo = eMan.SearchCardInfoFromMaterialBox(cardId, Data.cardId);
					
					// AsDeckData supplies the replacement entry; entries that don't match are
					// added unchanged, so each deck keeps its order and length.
					Data = ecInfo.AsDeckData;
				}
				
				//変更カードのみ更新
				retList2.Add (Data);
			}
			retList.Add (retList2.ToArray ());
		}
		//ゲームマネージャーのリストを更新
		SetUserMultiDeckData (retList.ToArray ());
	}
	
	/// <summary>
	/// 現在セットされているデッキ情報を取得する
	/// </summary>
	/// <returns>現在セットされているデッキ情報</returns>
	public UserDeckData GetLeaderUserDeckData()
	{
		// The leader is the first entry of the deck numbered by mainDeckNo, so GetUserDeck must
		// return a non-empty array for that number.
		return GetUserDeck(mainDeckNo)[0];
	}

	public ArrayList GetEventUserDeckDataList()
	{
		return eventUserDeckDataList; 
	}

	public void SetEventUserDeckDataList( ArrayList _list )
	{
		eventUserDeckDataList = _list; 
	}

	public int GetMainDeckNo()
	{
		return mainDeckNo;
	}

	public int GetMaxDeckNum()
	{
		return maxDeckNum;
	}

	public void SetMainDeckNo(int no)
	{
		// Only stores the number; nothing here compares it with maxDeckNum.
		mainDeckNo = no;
	}

	public void SetMaxDeckNum(int num)
	{
		maxDeckNum = num;
	}
	
	/// <summary>
	/// ストックリーダーのTexture保存
	/// </summary>
	public void StokLeaderSmallTexture()
	{
		// The leader is read from index 0 of userDeckDataList, and the cast needs that entry to be
		// a UserDeckData.
		UserDeckData Leader = (UserDeckData)userDeckDataList[0];
		if(Leader.smallTexture)
		{
			Texture2D tex = Leader.smallTexture;
			// The stock is taken only once: while stokLeaderSmallTexture is non-null, later calls
			// leave the saved texture and attribute unchanged.
			if(stokLeaderSmallTexture == null)
			{
				stokLeaderSmallTexture = new Texture2D(tex.width, tex.height);
				// The field ends up referencing the leader's own texture object, saved together
				// with the leader's attribute.
				stokLeaderSmallTexture = Leader.smallTexture;
				stokLeaderAttr = Leader.attr;
			}
		}
	}

	/// <summary>
	/// ストックリーダーTextureの復帰
	/// </summary>
	public void RecoverLeaderSmallTexture()
	{
		UserDeckData Leader = (UserDeckData)userDeckDataList[0];
		// Restores only when the leader currently has a texture; the UnityEngine.Object bool check
		// also treats a destroyed texture as absent.
		if(Leader.smallTexture)
		{
			// Pairs with StokLeaderSmallTexture: the texture and the attribute saved there are
			// written back together.
			Leader.smallTexture = stokLeaderSmallTexture;
			Leader.attr = stokLeaderAttr;
		}
	}
	
	public int MaxPlusStatusBase {
		get { return m_MaxPlusStatusBase; }
		set { m_MaxPlusStatusBase = value; }
	}

	public int MaxPlusStatus {
		get;
		set;
	}

	public bool IsEnablePlusStatus {
		// Plus status counts as enabled only when the maximum exceeds Consts.NUMERAL_ZERO;
		// MaxPlusStatusBase is stored separately and this check does not read it.
		get { return MaxPlusStatus > Consts.NUMERAL_ZERO; }
	}

	/// <summary>
	/// ガチャカードデータリストを取得
	/// </summary>
	/// <returns>The gacha card data list.</returns>
	public ArrayList GetGachaCardDataList()
	{
		// Returns the shared list itself, whose entries the crystal chains cast to CardData by
		// index.
		return gachaCardDataArrayList;
	}

	/// <summary>
	/// ガチャカード絵をゲットします
	/// </summary>
	/// <returns>The gacha card data texture.</returns>
	public Texture2D[] GetGachaCardDataTexture()
	{
		return gachaCardDataTexture;
	}
	
	/// <summary>
	/// ガチャカード下の文字をゲットします
	/// </summary>
	/// <returns>The gacha icon texture.</returns>
	public Texture2D[] GetGachaIconTexture()
	{
		return gachaCardIconTexture;
	}

	/// <summary>
	/// ガチャの割引用画像をゲットします
	/// </summary>
	/// <returns>割引用画像</returns>
	public Texture2D GetGachaDiscountIconTexture(int gachaDataIndex)
	{
		// Returns null instead of indexing when the array is absent or the index is past its end,
		// e.g. index 3 on an array of length 3 gives null.
		if (gachaDiscountIconTexture != null && gachaDiscountIconTexture.Length > gachaDataIndex) {
			return gachaDiscountIconTexture[gachaDataIndex];
		} else {
			return null;
		}
	}

	/// <summary>
	/// チュートリアルガチャを回しているかどうか
	/// 	アニメーションスキップUIの表示条件に使用
	/// 	それ以外のユースケースの場合は分かれている判定処理から条件取得
	/// </summary>
	/// <returns>チュートリアルガチャ中ならtrue</returns>
	public bool GetIsTutorialTenShot()
	{
		// Any ID other than NONE counts as an active tutorial ten-shot.
		if( m_TutorialTenShotID != Consts.GACHA_ID.NONE )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// TutorialTenshotをやめる
	/// </summary>
	public void SetOffTutorialTenShot()
	{
		m_TutorialTenShotID = Consts.GACHA_ID.NONE;
	}

	public Texture2D GetNewGachaCrystalDiscountIconTexture()
	{
		return m_NewGachaCrystalDiscountIconTexture;
	}

	public Texture2D[] GetNewGachaCrystalCardTexture()
	{
		return m_NewGachaCrystalCardTexture;
	}

	public Texture2D[] GetNewGachaCrystalCharaTexture()
	{
		return m_NewGachaCrystalCharaTexture;
	}

	public GachaNewData GetGachaNewData()
	{
		return m_GachaNewData;
	}
	
	public List<GachaTabInfoData> GetGachaTabInfoDataList()
	{
		return m_GachaTabInfoDataList;
	}

	/// <summary>
	/// Returns the dictionary stored by OnFinishedDownloadAsset or OnFinishedDownloadPrizeBoxAsset,
	/// whichever stored last; it keeps its earlier value when a download lacked the expected key.
	/// </summary>
	public Dictionary<string, ResourceHolder> GetNewGachaBgAsset()
	{
		return m_GachaBGAsset;
	}

	public Dictionary<string, ResourceHolder> GetGachaFree10ShotButtonAsset()
	{
		return m_GachaFree10ShotButtonAsset;
	}

	public Dictionary<string, ResourceHolder> GetGrabBagGachaButtonAsset()
	{
		return m_GrabBagGachaButtonAsset;
	}

	public void SetCurrentGachaTab(GachaMenuNew.GACHATAB tab)
	{
		m_CurrentGachaTab = tab;
	}

	public GachaMenuNew.GACHATAB GetCurrentGachaTab()
	{
		return m_CurrentGachaTab;
	}

	/// <summary>
	/// ガチャ結果画面から戻ってきた時に表示させるガチャのタブを設定
	/// </summary>
	/// <param name="tab">Display Tab</param>
	public void SetPreExeGachaTab(GachaMenuNew.GACHATAB tab)
	{
		m_PreExeGachaTab = tab;
	}

	/// <summary>
	/// ガチャ結果画面から戻ってきた時に表示させるガチャのタブを取得
	/// </summary>
	/// <returns>Display Tab</returns>
	public GachaMenuNew.GACHATAB GetPreExeGachaTab()
	{
		return m_PreExeGachaTab;
	}

	public void SetIsFromGachaResult(bool flag)
	{
		m_IsFromeGachaResult = flag;
	}

	public bool GetIsFromGachaResult()
	{
		return m_IsFromeGachaResult;
	}

	/// <summary>
	/// Resets both return-from-result values together: the flag to false and the tab to NONE.
	/// </summary>
	public void ClearGachaResultBackInfo()
	{
		m_IsFromeGachaResult = false;
		m_PreExeGachaTab = GachaMenuNew.GACHATAB.NONE;
	}

	//思い出ガチャオンリー
	public TravelJournalWeeklyGachaData getAndClearTravelJournalWeeklyGachaData()
	{
		// Reading consumes the data: the field is cleared, so a second call returns null until
		// ChangeSceneToGachaFromJournal stores new data.
		TravelJournalWeeklyGachaData ret = travelJournalWeeklyGachaData;
		travelJournalWeeklyGachaData = null;
		return ret;
	}

	public void SetPrizeBoxData( PrizeBoxData data )
	{
		this.prizeBoxData = data;
	}
	
	public PrizeBoxData GetPrizeBoxData()
	{
		return this.prizeBoxData;
	}

	public WorldStampLoginBonusData.LoginBonusGachaInfo GetAndClearloginBonusGachaData()
	{
		// Same consume-once pattern as the journal data: the field is cleared, so only the first
		// reader after SetLoginBonusGachaData gets the info.
		WorldStampLoginBonusData.LoginBonusGachaInfo ret = m_loginBonusGachaData;
		m_loginBonusGachaData = null;
		return ret;
	}
	
	public void SetLoginBonusGachaData( WorldStampLoginBonusData.LoginBonusGachaInfo data )
	{
		m_loginBonusGachaData = data;
	}

	public ResourceHolder GetSingleRaidPanelAsset()
	{
		return m_singleRaidPanelAsset;
	}
									
	public void SetSingleRaidPercentageAttackBase( int value )
	{
		m_singleRaidPercentageAttackBase = value;
	}

	public int GetSingleRaidPercentageAttackBase()
	{
		return m_singleRaidPercentageAttackBase;
	}

	public void SetSingleQuestPercentageAttackBase( int value )
	{
		m_singleQuestPercentageAttackBase = value;
	}

	public int GetSingleQuestPercentageAttackBase()
	{
		return m_singleQuestPercentageAttackBase;
	}

	public void SetQuizOverrideInfoList( List<QuizOverrideInfo> infoList )
	{
		m_QuizOverrideInfoList = infoList;
	}

	public List<QuizOverrideInfo> GetQuizOverrideInfoList()
	{
		return m_QuizOverrideInfoList;
	}	

	public void SetQuizOverrideOption( QuizOverrideOption data )
	{
		m_QuizOverrideOption = data;
	}

	public QuizOverrideOption GetQuizOverrideOption()
	{
		return m_QuizOverrideOption;
	}

	public void SetWholeSingleQteList( List<SingleQteData> list )
	{
		m_wholeSingleQteList = list;
	}

	public List<SingleQteData> GetWholeSingleQteList()
	{
		return m_wholeSingleQteList;
	}

	public void SetMassiveRaidData(MassiveRaidData data)
	{
		m_massiveRaidData = data;
	}

	public MassiveRaidData GetMassiveRaidData()
	{
		return m_massiveRaidData;
	}

	/// <summary>
	/// 思い出ガチャへのジャンプ指示
	/// </summary>
	/// <param name="data">思い出ガチャのデータは絶対にnullにしてはならない</param>
	public void ChangeSceneToGachaFromJournal(TravelJournalWeeklyGachaData data){
		// A null argument returns before the jump flag or data is touched, so no scene change
		// happens.
		if (data==null){
			return;
		}
		// Flag and data are set before ChangeScene so they are in place when the gacha scene reads
		// them through getAndClearTravelJournalWeeklyGachaData.
		isJumpFromJournalGacha = true;
		travelJournalWeeklyGachaData = data;
		ChangeScene(GameManager.SceneState.GACHA_MAIN);
	}

	public void ChangeSceneToGachaFromLoginBonus( WorldStampLoginBonusData.LoginBonusGachaInfo data ){
		if ( data==null ){
			return;
		}
		// Goes through SetLoginBonusGachaData, so the gacha scene picks the info up with
		// GetAndClearloginBonusGachaData.
		m_isJumpFromLoginBonusGacha = true;
		SetLoginBonusGachaData( data );
		ChangeScene(GameManager.SceneState.GACHA_MAIN);
	}

	public void ChangeSceneToGachaFromPrizeBox( PrizeBoxData data )
	{
		if(data == null) {
			return;
		}
		prizeBoxData = data;
		isJumpFromPrizeBox = true;
		// Unlike the two gacha jumps, this targets the PRIZE_BOX scene, and its data stays in
		// prizeBoxData with no get-and-clear counterpart.
		ChangeScene( SceneState.PRIZE_BOX );
	}

	public void SetCutInEffectData( CutInEffectData cutInEffectData )
	{
		m_cutInEffectData = cutInEffectData;
	}
	
	public CutInEffectData GetCutInEffectData()
	{
		return m_cutInEffectData;
	}

	public void SetSingle3dBattleData( Single3dBattleData single3dBattleData )
	{
		m_single3dBattleData = single3dBattleData;
	}

	public Single3dBattleData GetSingle3dBattleData()
	{
		return m_single3dBattleData;
	}

	public void SetTalkInBattleData( TalkInBattleData talkInBattleData )
	{
		m_talkInBattleData = talkInBattleData;
	}

	public TalkInBattleData GetTalkInBattleData()
	{
		return m_talkInBattleData;
	}

	public bool IsPlayAfterBossStartTalk
	{
		get{ return m_isPlayAfterBossStartTalk; }
		set{ m_isPlayAfterBossStartTalk = value; }
	}
	
	// ガチャ背景画像のダウンロードを開始
	private void CheckDownloadGachaResource()
	{
		// A download runs only when the data exists, names an asset and carries a non-zero
		// version; otherwise the state moves straight to CHANGE_SCENE.
		if(m_GachaNewData != null &&
		   !string.IsNullOrEmpty(m_GachaNewData.gachaBGAssetName) &&
		   m_GachaNewData.gachaBGAssetVer != 0)
		{
			DownloadNewGachaBGAsset();
		}
		else
		{
			CurrentState = State.CHANGE_SCENE;
		}
	}

	// ガチャ背景取得リクエスト処理
	private void DownloadNewGachaBGAsset()
	{
		List<LoadCommand> loadList = new List<LoadCommand>();
		// Asset names are the server name with the uip_ prefix, e.g. a name of spring loads
		// uip_spring; the completion handler rebuilds the same name to find it in the result.
		string assetName = "uip_" + m_GachaNewData.gachaBGAssetName;
		loadList.Add( new LoadCommand( assetName, m_GachaNewData.gachaBGAssetVer, string.Empty ) );
		EL_Singleton<ResourceManager>.GetInstance ().Load ( loadList, OnFinishedDownloadAsset, null, null );
	}

	// ガチャ背景取得リクエストから帰ってきた時の処理
	private void OnFinishedDownloadAsset(Dictionary<string,ResourceHolder> loadedResourceList)
	{
		// The loaded dictionary is kept only if it holds the requested key; in every case the
		// scene change proceeds, so the screen opens even without its background.
		if(loadedResourceList != null && loadedResourceList.Count > 0)
		{
			string assetName = "uip_" + m_GachaNewData.gachaBGAssetName;
			if(loadedResourceList.ContainsKey(assetName))
			{
				m_GachaBGAsset = loadedResourceList;
			}
		}

		CurrentState = State.CHANGE_SCENE;
	}

	/// <summary>
	/// 賞品ボックス背景画像のダウンロードを開始
	/// </summary>
	private void CheckDownloadPrizeBoxResource()
	{
		// Unlike the gacha check, no version test is made here; a non-empty asset name is enough
		// to start the download.
		if (prizeBoxData!=null && !string.IsNullOrEmpty(prizeBoxData.bgAssetName))
		{
			DownloadNewPrizeBoxBGAsset();
		}
		else
		{
			CurrentState = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// 賞品ボックス背景取得リクエスト処理
	/// </summary>
	private void DownloadNewPrizeBoxBGAsset()
	{
		List<LoadCommand> loadList = new List<LoadCommand>();
		string assetName = "uip_" + prizeBoxData.bgAssetName;
		int  assetVersion   = prizeBoxData.bgAssetVersion;
		loadList.Add( new LoadCommand( assetName, assetVersion, string.Empty ) );
		EL_Singleton<ResourceManager>.GetInstance().Load( loadList, OnFinishedDownloadPrizeBoxAsset, null, null );
	}

	/// <summary>
	/// 賞品ボックス背景取得リクエストから帰ってきた時の処理
	/// </summary>
	/// <param name="loadedResourceList">Loaded resource list.</param>
	private void OnFinishedDownloadPrizeBoxAsset(Dictionary<string,ResourceHolder> loadedResourceList)
	{
		if(loadedResourceList != null && loadedResourceList.Count > 0)
		{
			string assetName = "uip_" + prizeBoxData.bgAssetName;
			if(loadedResourceList.ContainsKey(assetName))
			{
				// The prize box background goes into m_GachaBGAsset, the same field the gacha
				// background uses, so GetNewGachaBgAsset returns whichever of the two loaded last.
				m_GachaBGAsset = loadedResourceList;
			}
		}

		CurrentState = State.CHANGE_SCENE;
	}

	public void PrepareCrystalGacha(OnFinishedCrystalResourceDownloadDelegate onFinishedCrystalResourceDownloadDelegate) {
		// Storing the delegate first lets every step of the chain report to it, including an
		// immediate failure when the card list is empty.
		m_OnFinishedCrystalResourceDownloadDelegate = onFinishedCrystalResourceDownloadDelegate;
		RequestCrystalGachaCardTexture();
	}

	/// <summary>
	/// クリスタルガチャのカードテクスチャを要求する
	/// </summary>
	private void RequestCrystalGachaCardTexture() {

		if (gachaCardDataArrayList == null || gachaCardDataArrayList.Count <= 0) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}

		List<string> reqTextureUrlList = new List<string>();

		// Only the first card's middle image is fetched here; other cards get theirs one at a time
		// through PrepareCrystalGachaByChangeCard.
		CardData cardData = (CardData)gachaCardDataArrayList[0];
		reqTextureUrlList.Add(Cards.GetImagePath(cardData.middleImg));

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedCrystalGachaDownloadCardTexture, 0, false);
	}

	/// <summary>
	/// クリスタルガチャのカードテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedCrystalGachaDownloadCardTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}
		// Earlier textures are destroyed before the array is replaced; the new array is sized to
		// the whole card list, but only slot 0 is filled, and the other slots stay null until the
		// change-card chain fills them.
		Utils.DestroyTexture(ref m_NewGachaCrystalCardTexture);
		m_NewGachaCrystalCardTexture = new Texture2D[gachaCardDataArrayList.Count];
		m_NewGachaCrystalCardTexture[0] = texArray[0];
		RequestCrystalGachaCharaTexture();
	}

	/// <summary>
	/// クリスタルガチャのキャラテクスチャを要求する
	/// </summary>
	private void RequestCrystalGachaCharaTexture() {

		if (gachaCardDataArrayList == null || gachaCardDataArrayList.Count <= 0) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}

		List<string> reqTextureUrlList = new List<string>();

		CardData cardData = (CardData)gachaCardDataArrayList[0];

		// Missing addition data ends the chain with false, since the chara image path is built
		// from it.
		if (cardData.gachaCardAdditionData == null) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}
		// Chara images are requested under gacha/spot/ with a .png extension, e.g. a charaImg of
		// abc requests gacha/spot/abc.png.
		reqTextureUrlList.Add("gacha/spot/" + cardData.gachaCardAdditionData.charaImg + ".png");

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedCrystalGachaDownloadCharaTexture, 0, false);
	}

	/// <summary>
	/// クリスタルガチャのキャラテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedCrystalGachaDownloadCharaTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}

		Utils.DestroyTexture(ref m_NewGachaCrystalCharaTexture);
		m_NewGachaCrystalCharaTexture = new Texture2D[gachaCardDataArrayList.Count];
		m_NewGachaCrystalCharaTexture[0] = texArray[0];

		// The ten-shot gacha decides the next step: when it is absent or not discounted, voices
		// are checked next; when it is discounted, its discount image is fetched first.
		GachaData tenShotGacha = SearchGachaDataByGachaID(Consts.GACHA_ID.CARD_10);
		if (tenShotGacha == null) {
			CheckDownloadCrystalGachaCardVoice();
		} else if (tenShotGacha.isDiscount) {

			// A discounted gacha with no discount image name ends the chain with false, so the
			// caller sees a failure instead of a screen without the icon.
			if (tenShotGacha.discountImageName != null &&
			    tenShotGacha.discountImageName.Length > 0) {
				RequestCrystalGachaDiscountTexture(tenShotGacha);
			} else {
				if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
					m_OnFinishedCrystalResourceDownloadDelegate(false);
				}
				return;
			}
		} else {
			CheckDownloadCrystalGachaCardVoice();
		}
	}

	/// <summary>
	/// クリスタルガチャの割引テクスチャ要求
	/// </summary>
	private void RequestCrystalGachaDiscountTexture(GachaData tenShotGacha) {

		List<string> reqTextureUrlList = new List<string>();

		string discountImagePath = "gacha/button/" + tenShotGacha.discountImageName + ".png";
		reqTextureUrlList.Add(discountImagePath);

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedCrystalGachaDownloadDiscountTexture, 0, false);
	}

	/// <summary>
	/// クリスタルガチャの割引テクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedCrystalGachaDownloadDiscountTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(false);
			}
			return;
		}
		// Unlike the card and chara arrays this is a single texture, destroyed and then replaced
		// by the first result.
		Utils.DestroyTexture(ref m_NewGachaCrystalDiscountIconTexture);
		m_NewGachaCrystalDiscountIconTexture = texArray[0];
		CheckDownloadCrystalGachaCardVoice();
	}

	/// <summary>
	/// クリスタルガチャのカードボイスのダウンロード確認
	/// </summary>
	private void CheckDownloadCrystalGachaCardVoice() {

		List<string> reqVoiceUrlList = new List<string>();

		// Collects every voice path of every card that HasGachaVoice, not just the first card, so
		// all voices in the list are requested in one batch.
		for (int i = 0; i < gachaCardDataArrayList.Count; i++) {
			CardData cardData = (CardData)gachaCardDataArrayList[i];
			if (cardData != null && cardData.HasGachaVoice()) {
				for (int j = 0; j < cardData.gachaCardAdditionData.voiceList.Count; j++) {
					string voicePath = cardData.gachaCardAdditionData.voiceList[j];
					reqVoiceUrlList.Add(voicePath);
				}
			}
		}

		// With no voices to fetch, the chain finishes successfully here and reports true without a
		// download.
		if (reqVoiceUrlList != null &&
		    reqVoiceUrlList.Count > 0) {
			DownLoadGachaCardVoice(reqVoiceUrlList, OnFinishedDownloadCrystalGachaCardVoice);
		} else {
			if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
				m_OnFinishedCrystalResourceDownloadDelegate(true);
			}
		}
	}

	/// <summary>
	/// ボイスダウンロード完了時のコールバック
	/// </summary>
	/// <param name="isFinished">If set to <c>true</c> is finished.</param>
	private void OnFinishedDownloadCrystalGachaCardVoice(bool isFinished) {
		// The voice download's own flag becomes the final result of the whole crystal chain.
		if (m_OnFinishedCrystalResourceDownloadDelegate != null) {
			m_OnFinishedCrystalResourceDownloadDelegate(isFinished);
		}
	}

	public void PrepareCrystalGachaByChangeCard(OnFinishedCrystalResourceDownloadByChangeCardDelegate onFinishedCrystalResourceDownloadByChangeCardDelegate, int idx) {
		m_OnFinishedCrystalResourceDownloadByChangeCardDelegate = onFinishedCrystalResourceDownloadByChangeCardDelegate;

		// The index is checked before it is stored; on a five-card list, index 5 or -1 reports
		// false at once and nothing is requested.
		if (idx < 0 ||
		    gachaCardDataArrayList == null ||
		    idx >= gachaCardDataArrayList.Count) {
			if (m_OnFinishedCrystalResourceDownloadByChangeCardDelegate != null) {
				m_OnFinishedCrystalResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}

		// All three change-card steps read this shared index when they run, so it must stay
		// unchanged until the delegate is called.
		m_CrystalTargetIdx = idx;
		RequestCrystalGachaCardTextureByChangeCard();
	}

	/// <summary>
	/// クリスタルガチャのカードテクスチャを要求する
	/// </summary>
	public void RequestCrystalGachaCardTextureByChangeCard() {
		List<string> reqTextureUrlList = new List<string>();

		// No range check is made here, so this public method relies on
		// PrepareCrystalGachaByChangeCard having stored a valid index.
		CardData cardData = (CardData)gachaCardDataArrayList[m_CrystalTargetIdx];
		reqTextureUrlList.Add( Cards.GetImagePath( cardData.middleImg ) );

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedCrystalGachaDownloadCardTextureByChangeCard, 0, false);
	}

	/// <summary>
	/// クリスタルガチャのカードテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedCrystalGachaDownloadCardTextureByChangeCard(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedCrystalResourceDownloadByChangeCardDelegate != null) {
				m_OnFinishedCrystalResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}

		// The array is created here when the first-card chain has not run, so the target slot can
		// be filled on its own; an existing array keeps the textures in its other slots.
		if (m_NewGachaCrystalCardTexture == null) {
			m_NewGachaCrystalCardTexture = new Texture2D[gachaCardDataArrayList.Count];
		}
		m_NewGachaCrystalCardTexture[m_CrystalTargetIdx] = texArray[0];
		RequestCrystalGachaCharaTextureByChangeCard();
	}

	/// <summary>
	/// クリスタルガチャのキャラテクスチャを要求する
	/// </summary>
	private void RequestCrystalGachaCharaTextureByChangeCard() {

		List<string> reqTextureUrlList = new List<string>();

		CardData cardData = (CardData)gachaCardDataArrayList[m_CrystalTargetIdx];

		if (cardData.gachaCardAdditionData == null) {
			if (m_OnFinishedCrystalResourceDownloadByChangeCardDelegate != null) {
				m_OnFinishedCrystalResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}
		reqTextureUrlList.Add("gacha/spot/" + cardData.gachaCardAdditionData.charaImg + ".png");

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedCrystalGachaDownloadCharaTextureByChangeCard, 0, false);
	}

	/// <summary>
	/// クリスタルガチャのキャラテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedCrystalGachaDownloadCharaTextureByChangeCard(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedCrystalResourceDownloadByChangeCardDelegate != null) {
				m_OnFinishedCrystalResourceDownloadByChangeCardDelegate(false);
			}
			return;
		}

		// Same lazy creation as the card array, so the chara and card arrays both match the length
		// of the card list.
		if (m_NewGachaCrystalCharaTexture == null) {
			m_NewGachaCrystalCharaTexture = new Texture2D[gachaCardDataArrayList.Count];
		}
		
		m_NewGachaCrystalCharaTexture[m_CrystalTargetIdx] = texArray[0];
		// Reaching here means both the card and chara textures for the target index were stored,
		// so the chain reports true.
		if (m_OnFinishedCrystalResourceDownloadByChangeCardDelegate != null) {
			m_OnFinishedCrystalResourceDownloadByChangeCardDelegate(true);
		}
	}

	public bool HasEventGacha() {
		// True only for a non-null, non-empty event list, the same condition the event chain
		// checks before its first request.
		return m_multiEventGachaDisplayDataList != null &&
			   m_multiEventGachaDisplayDataList.Count > 0;
	}

	public void PrepareMultiEventGacha(OnFinishedMultiEventResourceDownloadDelegate onFinishedMultiEventlResourceDownloadDelegate) {
		// The card and chara passes walk the event list through this shared index, so it is reset
		// before the chain starts.
		m_multiEventGachaIndex = 0;
		m_OnFinishedMultiEventResourceDownloadDelegate = onFinishedMultiEventlResourceDownloadDelegate;
		RequestMultEventGachaTitleTexture();
	}

	/// <summary>
	/// イベントガチャのガチャアイコンテクスチャを要求する
	/// </summary>
	public void RequestMultEventGachaTitleTexture() {

		if (m_multiEventGachaDisplayDataList == null || m_multiEventGachaDisplayDataList.Count <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		List<string> reqTextureUrlList = new List<string>();
		// One button image is requested per event, in list order, so the callback can pair
		// textures with entries by position.
		foreach (GachaEventDisplayData eventDisplayData in m_multiEventGachaDisplayDataList) {
			GachaEventData eventData = eventDisplayData.data;
			reqTextureUrlList.Add("gacha/button/" + eventData.imageName + ".png");
		}

		if (reqTextureUrlList.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedMultEventGachaDownloadTitleTexture, 0, false);
		} else {

			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
	}

	/// <summary>
	/// イベントガチャのガチャアイコンテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedMultEventGachaDownloadTitleTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		int eventGachaCount = m_multiEventGachaDisplayDataList.Count;
		// Textures are matched to entries by the loop index, so the result must hold at least as
		// many textures as there are events; Clamp wrap mode stops the edges from repeating when
		// the image is stretched.
		for (int i = 0; i < eventGachaCount; i++) {
			GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[i];
			Utils.DestroyTexture(ref eventDisplayData.ribbonTexture);
			eventDisplayData.ribbonTexture = texArray[i];
			eventDisplayData.ribbonTexture.wrapMode = TextureWrapMode.Clamp;
		}
		RequestMultEventGachaTitleBGTexture();
	}

	/// <summary>
	/// イベントガチャのガチャタイトル背景テクスチャを要求する
	/// </summary>
	public void RequestMultEventGachaTitleBGTexture() {

		if (m_multiEventGachaDisplayDataList == null || m_multiEventGachaDisplayDataList.Count <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		List<string> reqTextureUrlList = new List<string>();
		foreach (GachaEventDisplayData eventDisplayData in m_multiEventGachaDisplayDataList) {
			GachaEventData eventData = eventDisplayData.data;
			// Events without a title background are skipped, so the request list can be shorter
			// than the event list.
			if (!string.IsNullOrEmpty(eventData.titleBgImg)) {
				reqTextureUrlList.Add("gacha/title/" + eventData.titleBgImg + ".png");
			}
		}

		// If no event has a title background, the chain ends with false instead of going on to the
		// card textures.
		if (reqTextureUrlList.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedMultEventGachaDownloadTitleBgTexture, 0, false);
		} else {

			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
	}

	/// <summary>
	/// イベントガチャのガチャタイトル背景テクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedMultEventGachaDownloadTitleBgTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		// Counts the same events that were requested so the result length can be checked; a
		// mismatch ends the chain with false before any texture is assigned.
		int eventGachaCount = 0;
		foreach (GachaEventDisplayData displayData in m_multiEventGachaDisplayDataList) {
			if (!string.IsNullOrEmpty(displayData.data.titleBgImg)) {
				eventGachaCount++;
			}
		}
		if (texArray.Length != eventGachaCount) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		// texIdx advances only for events that have a title background, e.g. with events A, B and
		// C where only A and C have one, A gets texArray[0] and C gets texArray[1].
		int texIdx = 0;
		for (int i = 0; i < m_multiEventGachaDisplayDataList.Count; i++) {
			GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[i];
			if (!string.IsNullOrEmpty(eventDisplayData.data.titleBgImg)) {
				Utils.DestroyTexture(ref eventDisplayData.titleBGTexture);
				eventDisplayData.titleBGTexture = texArray[texIdx++];
				eventDisplayData.titleBGTexture.wrapMode = TextureWrapMode.Clamp;
			}
		}
		RequestMultEventGachaCardTexture();
	}

	/// <summary>
	/// イベントガチャのカードテクスチャを要求する
	/// </summary>
	public void RequestMultEventGachaCardTexture() {
		List<string> reqTextureUrlList = new List<string>();

		// Each pass handles the event at m_multiEventGachaIndex; the callback advances the index
		// and calls this method again until every event has been visited.
		GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[m_multiEventGachaIndex];
		GachaEventData eventData = eventDisplayData.data;
		if (eventData == null) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		int cardCount = eventData.cardList != null ? eventData.cardList.Count : 0;
		if (eventData.cardList == null ||
		    cardCount <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		// Only the first card of each event has its middle image fetched; an empty image name ends
		// the chain with false.
		CardData cardData = (CardData)eventData.cardList[0];
		if (cardData == null || string.IsNullOrEmpty(cardData.middleImg)) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		reqTextureUrlList.Add(Cards.GetImagePath(cardData.middleImg));

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedMultEventGachaDownloadCardTexture, 0, false);
	}

	/// <summary>
	/// イベントガチャのカードテクスチャ取得完了時のコールバック
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="texArray">Tex array.</param>
	private void OnFinishedMultEventGachaDownloadCardTexture(int result, Texture2D[] texArray) {
		if (result < 0 || texArray == null || texArray.Length <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[m_multiEventGachaIndex];
		if (eventDisplayData != null) {
			Utils.DestroyTexture(ref eventDisplayData.cardTextureList);
			// The array spans the event's whole card list with only slot 0 set; the other slots
			// stay null.
			eventDisplayData.cardTextureList = new Texture2D[eventDisplayData.data.cardList.Count];
			eventDisplayData.cardTextureList[0] = texArray[0];
		}

		// After the last event, e.g. index 2 becoming 3 on a three-event list, the index resets to
		// 0 and the chara pass starts; a null display entry also jumps straight to that pass.
		++ m_multiEventGachaIndex;
		if (eventDisplayData == null ||
		    m_multiEventGachaIndex >= m_multiEventGachaDisplayDataList.Count) {
			m_multiEventGachaIndex = 0;
			RequestMultEventGachaCharaTexture();
		} else {
			RequestMultEventGachaCardTexture();
		}
	}

	/// <summary>
	/// イベントガチャのガチャキャラテクスチャを要求する
	/// </summary>
	public void RequestMultEventGachaCharaTexture() {
		List<string> reqTextureUrlList = new List<string>();

		// Mirrors the card pass: one request per call for the event at the current index, taking
		// the chara image of that event's first card from under gacha/spot/.
		GachaEventDisplayData eventDisplayData = m_multiEventGachaDisplayDataList[m_multiEventGachaIndex];
		GachaEventData eventData = eventDisplayData.data;
		if (eventData == null) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		int cardCount = eventData.cardList != null ? eventData.cardList.Count : 0;
		if (cardCount <= 0) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}

		CardData cardData = (CardData)eventData.cardList[0];
		if (cardData == null || cardData.gachaCardAdditionData == null || string.IsNullOrEmpty(cardData.gachaCardAdditionData.charaImg)) {
			if (m_OnFinishedMultiEventResourceDownloadDelegate != null) {
				m_OnFinishedMultiEventResourceDownloadDelegate(false);
			}
			return;
		}
		reqTextureUrlList.Add("gacha/spot/" + cardData.gachaCardAdditionData.charaImg + ".png");

		NetworkRequestManager.GetInstance().requestImagesByPath(reqTextureUrlList, OnFinishedMultEventGachaDownloadCharaTexture, 0, false);
	}
}
