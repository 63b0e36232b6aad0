/*
 * Collects, downloads and holds everything a battle needs, in three chained stages: asset bundles
 * through ResourceManager, speech-bubble voices through SoundManager, then UI textures through
 * NetworkRequestManager. StartDownload resets three success flags and starts the bundle stage.
 * Each stage's completion handler starts the next one whether it succeeded, skipped or failed, and
 * the texture stage always ends in FinishAllDownload, which reports SUCCEEDED only if all three
 * flags are set. What to fetch is read from GameManager's current quest, step and event data, plus
 * the enemies registered beforehand through AddEnemy. Loaded bundles stay in the resource holder
 * dictionary and textures in per-kind containers keyed by ids or names, served by lookup and
 * instantiate helpers until ReleaseAllResources frees them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

/// <summary>
/// Reached through EL_Singleton, so one instance holds the busy flags, the pending completion
/// callback and all downloaded battle resources, and every caller shares that state.
/// </summary>
public class BattleBundleManager : EL_Singleton<BattleBundleManager> {
	#region Variable
	/// <summary>
	/// Kind tag for each requested texture. The gather methods store these as ints in
	/// m_requestUITypeList, in step with the path list, and OnCompleteDownloadlTexture casts each
	/// back to decide which container the returned texture goes into.
	/// </summary>
	public enum TEXTURE_TYPE
	{ 
		DROP_ICON_TEX,
		TREASURE_TEX,
		SUPPORTER_PANEL_TEX,
		SUPPORTER_PANEL_BG_TEX,
		TIMEATTACK_CHARA_TEX,
		TIMEATTACK_RANK_TEX,
		GENRE_PANEL_SPRITE,
		SCOREATTACK_UP_CHARA_TEX,
		SCOREATTACK_DOWN_CHARA_TEX,
		SCOREATTACK_RANK_TEX,
		SCOREATTACK_BG_TEX,
		TREASURE_BOX_TEX,
		DESIGNED_PANEL_BG_TEX,		//!< 比較対象デザインパネル背景テクスチャ
		OVERKILL_CHARA_TEX,         // !< オーバーキル用のキャラ絵
        OVERKILL_RANK_TEX,          // !< オーバーキル用のランク絵
        OTHER_TEX,
		TALKINBATTLE_TEX,			// !< 戦闘中会話システム
	};

	/// <summary>
	/// Slots of m_eventDropUITexture; MAX (2) sets the array length, so GetEventDropUITexture
	/// accepts only index 0 (drop icon) and 1 (treasure).
	/// </summary>
	public enum EVENT_DROP_UI_TEXTURE_INDEX
	{ 
		DROP_ICON = 0,
		TREASURE_TEX,
		
		MAX,
	}
	
	//! 各ダウンロード状態
	public enum DOWNLOAD_RESULT
	{
		/// <summary>
		/// These values travel as plain ints. The final callback receives 1 or -1, while the bundle
		/// stage's handler counts both 0 (SKIP) and 1 as success.
		/// </summary>
		FAILED = -1,		//!< 失敗
		SKIP,						//!< ダウンロードせずスキップ
		SUCCEEDED,			//!< 成功
	};
	
	//! アセットバンドルファイル情報
	public class BattleAssetFileData : AssetFileData
	{
		/// <summary>
		/// Selects the name prefix that RequestDownloadAsset puts in front of the file name.
		/// INVALID and MAX match no case there, so entries of those types get an empty path and are
		/// dropped.
		/// </summary>
		public enum BattleAssetType
		{
			INVALID = -1,
			ATK_EFFECT,		//!< カードエフェクト
			SCENE_EFFECT,		//!< シーンエフェクト
			ENEMY_AVATAR,		//!< 敵アバター
			BATTLE_CAMEARA ,
			EVE_UI ,
			EVENT_PORTAL ,
			UI_PARTS ,          //!< バトルUIパーツ
			NAVIGATOR ,
      TREASURE_BOX, //!< 宝箱
			MASSIVE_RAID,		// !< 大規模レイドで使用するアセット
			EFFECT_ACT,			// !< エフェクトアニメ再生アセット
			SUPPORTER,			// !< サポーター用アセット
			MAX,
		}
		
		//! バトルアセット種別
		protected BattleAssetType	m_assetType = BattleAssetType.INVALID;
		
		/// <summary>
		/// Name and version are stored by AssetFileData; the type is kept here and exposed
		/// read-only through AssetType.
		/// </summary>
		public BattleAssetFileData(string _name, int _id, BattleAssetType _assetType)
		: base(_name, _id)
		{
			m_assetType = _assetType;
		}
		
		public BattleAssetType AssetType
		{
			get
			{
				return this.m_assetType;
			}
		}
	}
	#endregion	//Variable

#region Variable

	//! アセットダウンロードが完了したか
	bool m_isDownloadAssetSucceeded = false;

	//! 吹き出しボイスのダウンロードが完了したか
	bool m_isDownloadVoiceSucceeded = false;

	//! ダウンロードした吹き出しボイスのアセットバンドルファイル
	bool m_isDownloadVoiceAsset = false;

	//! ダウンロードしたテクスチャが完了したか
	bool m_isDownloadTextureSucceeded = false;

	//! ダウンロード完了した際のコールバック
	System.Action<int> m_onCompleteAllDownload = null;

	//! ダウンロードしたアセットバンドルファイル
	bool m_isDownloadAsset = false;

	//! テクスチャダウンロード中か
	bool m_isDownloadTextures = false;

	//! リクエストしたテクスチャの種別
	List<int> m_requestUITypeList;

	//! ドロップイベントのUIテクスチャ
	Texture2D[] m_eventDropUITexture;

	//! サポーターパネルのテクスチャ
	Dictionary<int, Texture2D> m_supporterPanelUITexture;

	//! サポーターパネル背景のテクスチャ
	Dictionary<int, Texture2D> m_supporterPanelBgUITexture;

	//! タイムアタックのキャラ絵
	Dictionary<int, Texture2D> m_timeAttackCharaTexture;

	//! タイムアタックのランク絵
	Dictionary<int, Texture2D> m_timeAttackRankTexture;

	//! オーバーキルのキャラ絵
	Dictionary<int, Texture2D> m_overKillCharaTexture;

	//! オーバーキルのランク絵
	Dictionary<int, Texture2D> m_overKillRankTexture;

	//! スコアアタック上方修正のキャラ絵
	Dictionary<int, Texture2D> m_scoreAttackUpCharaTexture;

	//! スコアアタック下方修正のキャラ絵
	Dictionary<int, Texture2D> m_scoreAttackDownCharaTexture;

	//! スコアアタックのランク絵
	Dictionary<int, Texture2D> m_scoreAttackRankTexture;

	//! スコアアタック結果の背景
	Texture2D m_scoreAttackBGTexture;

	//! ジャンルパネル
	Dictionary<int, Texture2D> m_newGenrePanelTextureList;

	//! 宝箱のテクスチャ
	List<Texture2D> m_treasureBoxTextureList;

	//! 比較対象デザインパネルの背景テクスチャ
	Texture2D m_designedPanelBGTexture;

	//! その他のテクスチャ
	Dictionary<string, Texture2D> m_otherTexture;

	//! 全てのダウンロードが成功したか
	bool IsAllDownloadSucceeded()
	{
		// StartDownload clears all three flags and the stage handlers set them, so this is true
		// only when bundles, voices and textures each ended in success or skip during the current
		// run.
		return m_isDownloadAssetSucceeded && m_isDownloadVoiceSucceeded && m_isDownloadTextureSucceeded;
	}

	//! ダウンロードしたアセットバンドルファイル
	bool IsDownloadAsset{
		get{
			return this.m_isDownloadAsset;
		}
	}
	/// <summary>
	/// Set just before ResourceManager.Load is issued and cleared only in FinishAllDownload or
	/// ReleaseAllResources, so it stays true through the voice and texture stages. While it is set,
	/// RequestDownloadAsset rejects new requests with FAILED.
	/// </summary>
	void StartAssetDownLoad()
	{
		m_isDownloadAsset = true;
	}

	void FinishAssetDownLoad()
	{
		m_isDownloadAsset = false;
	}


	//! ダウンロードしたアセットバンドルファイル
	bool IsDownloadVoiceAsset{
		get{
			return this.m_isDownloadVoiceAsset;
		}
	}

	/// <summary>
	/// Set just before SoundManager is asked for voices and cleared with the other busy flags.
	/// While it is set, RequestDownloadVoiceAsset reports failure instead of issuing a second
	/// request.
	/// </summary>
	void StartVoiceDownLoad()
	{
		m_isDownloadVoiceAsset = true;
	}

	void FinishVoiceDownLoad()
	{
		m_isDownloadVoiceAsset = false;
	}

	/// <summary>
	/// True when no bundles are held or the texture containers checked by
	/// IsNecessaryDownloadTexture are unset. Voices play no part in this test.
	/// </summary>
	public bool IsRequiredResourceDownload
	{
		get { return IsNecessaryDownloadAssetBundle() || IsNecessaryDownloadTexture(); }
	}

	/// <summary>
	/// FinishAllDownload clears the three busy flags only after it invokes the completion callback,
	/// so this still reads true inside that callback.
	/// </summary>
	public bool IsDownloading
	{
		get{ return IsDownloadAsset || IsDownloadVoiceAsset || IsDownloadTextures; }
	}

	//! カード情報
	List<UserDeckData> m_userCardDataList = new List<UserDeckData>();

	//! 敵情報
	List<EnemyData> m_enemyList = new List<EnemyData>();


	//! ダウンロードしたアセットバンドルファイル
	Dictionary<string, ResourceHolder> m_resourceHolderList = new Dictionary<string, ResourceHolder>();
	/// <summary>
	/// Can be null after ReleaseBattleResourceHolderAll, and OnCompleteDownloadAsset replaces it
	/// with ResourceManager's dictionary. A reference kept across downloads may point to a
	/// dictionary that has since been disposed and cleared.
	/// </summary>
	public Dictionary<string, ResourceHolder> ResourceHolderList
	{
		get { return m_resourceHolderList; }
	}
	
	//! ダウンロードしたEVEイベントUIリソース
	public Object GetEventUIResource(string prefix, string assetName)
	{
		// The key is prefix and assetName joined with nothing between them; for example, prefix
		// "uip_" and name "skill" look up "uip_skill".
		string key = prefix+assetName;
		// ResourceManager.IsValidAssetBundle decides whether the key is usable. On false, null is
		// returned instead of indexing the dictionary.
		if(!ResourceManager.IsValidAssetBundle(ResourceHolderList, key)) { return null; }
		
		return ResourceHolderList[key].Resource;
	}

#endregion	//Variable

#region Method
	/// <summary>
	/// Runs when the singleton is set up. Only the party and enemy lists are reset; the flags and
	/// resources keep their field initialisers.
	/// </summary>
	protected override void Initialize()
	{
		m_userCardDataList.Clear();
		m_enemyList.Clear();
	}

	//パーティー情報
	public void AddUserCard(UserDeckData card)
	{
		// Null cards are ignored, so the list never holds null.
		if(card == null){ return; }

		m_userCardDataList.Add(card);
	}

	//敵情報
	public void AddEnemy(EnemyData enemy)
	{
		// Null enemies are ignored, which lets GetEnemyAvatar read every element without a null
		// check.
		if(enemy == null){ return; }

		m_enemyList.Add(enemy);
	}

	/// <summary>
	/// バトルアセットダウンロード
	/// </summary>
	public void StartDownload(System.Action<int> onEnd)
	{
		// The success flags are reset first so that a previous run cannot affect this result. A
		// callback still pending from an unfinished run is overwritten here and is never called.
		// onEnd later receives (int)SUCCEEDED or (int)FAILED.
		m_isDownloadAssetSucceeded = false;
		m_isDownloadVoiceSucceeded = false;
		m_isDownloadTextureSucceeded = false;
		m_onCompleteAllDownload = onEnd;

		// Starts the bundle stage only. Voices and textures follow from its completion handler, so
		// this single call drives the whole chain.
		DownloadBattleAssets();
	}
	
	//! ダウンロードの終了処理
	void FinishAllDownload()
	{
		// コールバック前に終了処理
		if( m_onCompleteAllDownload != null )
		{
			// The result is taken from the three flags at this moment. For example, bundles
			// skipped (flag true), voices failed (false) and textures succeeded (true) give
			// FAILED.
			DOWNLOAD_RESULT result = (IsAllDownloadSucceeded()
			                                ? DOWNLOAD_RESULT.SUCCEEDED
			                                : DOWNLOAD_RESULT.FAILED);
			m_onCompleteAllDownload((int)result);
			// Cleared right after the call, so the callback runs at most once per StartDownload.
			m_onCompleteAllDownload = null;
		}
		
		// ダウンロードフラグ
		FinishAssetDownLoad();
		// The busy flags are cleared even when no callback was registered.
		FinishVoiceDownLoad();
		FinishDownloadTexture();
	}

	/// <summary>
	/// バトルアセットダウンロード
	/// </summary>
	public void DownloadBattleAssets()
	{

		//ダウンロードしてない場合はスキップ
		if(!IsNecessaryDownloadAssetBundle())
		{
			// Bundles are already held, so the stage reports 0 (SKIP).
			// CallbackOnCompleteDownloadAsset counts that as success, and the voice stage runs
			// next.
			CallbackOnCompleteDownloadAsset(0);
			return ;
		}

		// Each helper below appends the entries for one battle feature, read from the current
		// quest state. Their order carries no meaning once the list passes through the HashSet
		// step.
		List<BattleAssetFileData> downloadList = new List<BattleAssetFileData>();

		// カード攻撃
		GetAttackAssetList( ref downloadList );
		
		// シーンエフェクト
		GetBattleSceneAssetList( ref downloadList );

		// 敵アバター
		GetEnemyAvatar( ref downloadList);

		// カメラ
		GetCameraAsset( ref downloadList );

		// イベント
		GetEventAreaAsset( ref downloadList );

		// Event Portal
		GetEventPortalAsset( ref downloadList );

		// バトルUI
		GetQuestStepDataUiPartsAsset( ref downloadList );
		GetScoreAttackUIPartsAsset( ref downloadList );
		// Victory UI entries are typed NAVIGATOR, so they load with the nvg_ prefix rather than
		// uip_.
		GetQuestDataUIPartsAssets( downloadList );

		// ナビゲータ
		GetNavigatorAssetList( ref downloadList );

		//宝箱
		GetTreasureBoxAssetList(downloadList);

		//大規模レイド
		GetMassiveRaidAssetList(downloadList);

		//エンドレスバトル
		GetEndlessBattleAssetList(downloadList);

		//カットイン演出アニメ
		AddCutInEffectAsset(ref downloadList);
		
		//ターン開始のカットイン演出アニメ。
		GetTurnStartCutInAssetList(downloadList);

		//単発QTE
		AddSingle3dBattleAsset(ref downloadList);

		// イベント素材アセット
		GetEventAssetList( downloadList );

		// 戦闘時の会話
		AddTalkInBattleAsset(ref downloadList);
		
		// 同じクエストチェック等で空になっていたらスキップ
		if(downloadList.Count <= 0) {
			// Nothing to fetch for this quest. It takes the same SKIP path as above, and
			// ResourceManager is not called.
			CallbackOnCompleteDownloadAsset(0);
			return ;
		}
		
		// ダウンロード前に破棄
		ReleaseBattleResourceHolderAll();
		
		//ダウンロードリストの重複要素排除
		HashSet<BattleAssetFileData> assetHash = new HashSet<BattleAssetFileData>(downloadList);
		// The release just before disposes the holders, sets the holder dictionary to null and
		// empties the card and enemy lists, which is why every gatherer above must run first.
		// Entries that compare equal under BattleAssetFileData's equality are collapsed before the
		// list is handed on, with CallbackOnCompleteDownloadAsset as the completion.
		RequestDownloadAsset(assetHash.ToList(), CallbackOnCompleteDownloadAsset);
	}

	/// <summary>
	/// Apply download assets
	/// </summary>
	void RequestDownloadAsset(List<BattleAssetFileData> downloadList, System.Action<int> onComplete)
	{
		// リクエストをかける
		if( IsDownloadAsset ) {
			// ダウンロード途中で呼んだ場合は無視。
			onComplete((int)DOWNLOAD_RESULT.FAILED);
			// A request while a bundle load is marked running reports FAILED. In the normal chain
			// this still continues to voices, but the bundle success flag stays false.
			return ;
		}
		
		if( downloadList == null || downloadList.Count <= 0 ) {
			// A null or empty list is reported as SKIP, which the bundle handler counts as
			// success.
			onComplete((int)DOWNLOAD_RESULT.SKIP);
			return ;
		}
		
		// ダウンロード依頼を積む
		List<LoadCommand> list = new List<LoadCommand>();
		// Builds one LoadCommand per entry; entries with no file name are skipped before any
		// prefix is applied.
		foreach( BattleAssetFileData itemData in downloadList )
		{
			if(string.IsNullOrEmpty(itemData.FileName)){ continue; }
			
			string path = string.Empty;
			// Example: ENEMY_AVATAR "boss01" becomes "eam_boss01". EVENT_PORTAL names pass
			// unchanged because GetEventPortalAsset already ran them through
			// Utils.MakeEventPortalCommonString. INVALID or MAX leave path empty.
			switch(itemData.AssetType)
			{
			case BattleAssetFileData.BattleAssetType.ATK_EFFECT:
				path = MakeCardAttackAssetPath(itemData.FileName);		//カードエフェクト
				break;
			case BattleAssetFileData.BattleAssetType.SCENE_EFFECT:
				path = MakeSceneEffectAssetPath(itemData.FileName);		//シーンエフェクト
				break;
			case BattleAssetFileData.BattleAssetType.ENEMY_AVATAR:
				path = MakeEnemyAvatarAssetPath(itemData.FileName);		//敵アバター
				break;
			case BattleAssetFileData.BattleAssetType.BATTLE_CAMEARA:
				path = MakeBattleCameraAssetPath(itemData.FileName);	//カメラ（バトル）
				break;
			case BattleAssetFileData.BattleAssetType.EVE_UI:
			case BattleAssetFileData.BattleAssetType.UI_PARTS:
				path = MakeBattleUIAssetPath(itemData.FileName);		//UIパーツ／EVE救出UIパーツ
				break;
			case BattleAssetFileData.BattleAssetType.EVENT_PORTAL:	//Event Portal
				path = itemData.FileName;
				break;
			case BattleAssetFileData.BattleAssetType.NAVIGATOR:
				path = MakeNaviAssetPath(itemData.FileName);			//ナビゲーター
				break;
			case BattleAssetFileData.BattleAssetType.TREASURE_BOX:
				path = MakeTreasureBoxAssetPath(itemData.FileName);			//宝箱
				break;
			case BattleAssetFileData.BattleAssetType.MASSIVE_RAID:
				path = "msr_" + itemData.FileName;			//大規模レイド
				break;
				case BattleAssetFileData.BattleAssetType.EFFECT_ACT:
				path = MakeEffectActPath(itemData.FileName);			//エフェクトアニメ
				break;
			case BattleAssetFileData.BattleAssetType.SUPPORTER:
				path = "spt_" + itemData.FileName;			//サポーター
				break;
			}
			
			// Types with no case leave path empty and are dropped here instead of being sent to
			// ResourceManager.
			if(string.IsNullOrEmpty(path)){ continue; }
			
			// 共通プレフィックス文字列
			list.Add(new LoadCommand( path, itemData.VersionId, string.Empty ));
		}
		
		// ダウンロードがなければ終了
		if( list.Count <= 0 ) {
			// Every entry was dropped, so the result is SKIP and no busy flag has been set.
			onComplete((int)DOWNLOAD_RESULT.SKIP);
			return ;
		}
		
		// ダウンロードを開始
		ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
		// ResourceManager is running its own full download, so FAILED is reported instead of
		// queuing behind it. The busy flag is not set on this path.
		if(resourceManager.IsDownloadingAll == true)
		{
			onComplete((int)DOWNLOAD_RESULT.FAILED);
			return;
		}

		//ダウンロードフラグ
		StartAssetDownLoad();
		// The busy flag is set before Load so that re-entry during the load is rejected. The
		// result comes back through OnCompleteDownloadAsset, not through onComplete, which is used
		// only on the early exits above.
		resourceManager.Load(	list, 
		                     (ResourceManager.DelegateComplete)OnCompleteDownloadAsset, 
		                     null,
		                     null );
	}
	
	//! リソースマネージャのコールバックを受けて変数格納
	void OnCompleteDownloadAsset(Dictionary<string, ResourceHolder> resourceHolderList)
	{
		// ナル、からっぽならエラー
		if( resourceHolderList == null || resourceHolderList.Count <= 0)
		{
			// A null or empty result counts as failure. m_resourceHolderList stays null from the
			// earlier release, so the next StartDownload tries the bundle stage again.
			CallbackOnCompleteDownloadAsset((int)DOWNLOAD_RESULT.FAILED);
			return ;
		}
		
		// The dictionary from ResourceManager is adopted as it is. Once it is non-empty,
		// IsNecessaryDownloadAssetBundle returns false, and later runs skip the bundle stage until
		// ReleaseBattleResourceHolderAll runs.
		m_resourceHolderList = resourceHolderList;
		CallbackOnCompleteDownloadAsset((int)DOWNLOAD_RESULT.SUCCEEDED);
	}
	
	
	//! アセットダウンロード終了時に呼ばれる
	void CallbackOnCompleteDownloadAsset(int state)
	{
		// 成否を格納
		if(state == 0 || state == 1)
		{
			// State 0 (SKIP) and 1 (SUCCEEDED) both set the flag; -1 leaves it false. The voice
			// stage runs in every case.
			m_isDownloadAssetSucceeded = true;
		}

		// 会話に使われる音声ファイルも取得する
		DownLoadVoice ();
	}

	/// <summary>
	/// 吹き出しボイスアセットダウンロード
	/// </summary>
	void DownLoadVoice()
	{
		// Gathers the voice files for each feature present in the current quest. Unlike bundle
		// entries, these are plain AssetFileData with no type or prefix.
		List<AssetFileData> downloadList = new List<AssetFileData>();
		GetTimeAttackVoiceList(ref downloadList);
		GetOverKillVoiceList(ref downloadList);
		GetScoreAttackVoiceList(ref downloadList);
		GetTalkInBattleVoiceList(ref downloadList);
		GetTreasureBoxVoiceList (downloadList);
		GetSingleQTEVoiceList (downloadList); // 単発QTE
		GetEndlessBattleVoiceList (downloadList);
		GetCollectPieceOfWishVoiceList(downloadList);
		EventVoiceList(downloadList);
		GetCollectVariousPieceVoiceList(downloadList);
		if(downloadList.Count <= 0)
		{
			// Nothing to fetch, so 1 is reported, which OnCompleteVoiceAssetDownload counts as
			// success. UI voices from an earlier battle are not released on this path.
			OnCompleteVoiceAssetDownload(1);
			return;
		}

		// ダウンロードリストの重複要素排除
		HashSet<AssetFileData> assetHash = new HashSet<AssetFileData>(downloadList);
		// Entries equal under AssetFileData's equality are collapsed, as in the bundle stage.
		RequestDownloadVoiceAsset(assetHash.ToList());
	}
	/// <summary>
	/// Apply download assets
	/// </summary>
	void RequestDownloadVoiceAsset(List<AssetFileData> downloadList)
	{
		// リクエストをかける
		if( IsDownloadVoiceAsset ) {
			// ダウンロード途中で呼んだ場合は無視。
			OnCompleteVoiceAssetDownload(0);
			// Here 0 means failure, unlike the bundle stage where 0 is SKIP.
			return ;
		}
		
		if( downloadList == null || downloadList.Count <= 0 ) {
			// 1 stands for success with nothing loaded.
			OnCompleteVoiceAssetDownload(1);
			return ;
		}
		
		// The busy checks come before the UI voice group is released, so a rejected request keeps
		// the voices of an earlier battle. Once past them, the busy flag is set, old UI voices are
		// released, and SoundManager reports back to OnCompleteVoiceAssetDownload.
		ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
		if(resourceManager.IsDownloadingAll == true)
		{
			// ResourceManager is busy, so the result is failure; the voice flag stays false and
			// textures still follow.
			OnCompleteVoiceAssetDownload(0);
			return ;
		}

		//ダウンロードフラグ
		StartVoiceDownLoad();

		// 会話用ボイスはダウンロード前に破棄
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.UI );

		//音声データのロード開始
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(
				downloadList,
				SoundManager.VOICE_GROUP.UI,
				OnCompleteVoiceAssetDownload,
				false);
	}
	
	
	//! アセットダウンロード終了時に呼ばれる
	void OnCompleteVoiceAssetDownload(int state)
	{
		// 成否を格納
		DOWNLOAD_RESULT result = DOWNLOAD_RESULT.SUCCEEDED;
		// Any state other than 0 counts as success, such as the 1 from the skip paths or any
		// nonzero value SoundManager passes back.
		if(state == 0)
		{
			result = DOWNLOAD_RESULT.FAILED;
		}

		if(result == DOWNLOAD_RESULT.SUCCEEDED)
		{
			m_isDownloadVoiceSucceeded = true;
		}

		// The texture stage always follows, even after a voice failure; that failure shows only in
		// the final result.
		DownloadTexture();
	}
	
	/// <summary>
	/// 攻撃エフェクト情報
	/// </summary>
	private void GetAttackAssetList(ref List<BattleAssetFileData> dlList)
	{
		if(m_userCardDataList == null || m_userCardDataList.Count <= 0){ return; }
	
		for(int i = 0; i < m_userCardDataList.Count; i ++)
		{
		}
	}
	
	/// <summary>
	/// シーンエフェクト情報
	/// </summary>
	private void GetBattleSceneAssetList(ref List<BattleAssetFileData> dlList)
	{
		QuestData questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
		if( questData == null ) { return; }

		if(questData.musouAppendData == null || questData.musouAppendData.assetDict == null || questData.musouAppendData.assetDict.Count < 1)
		{
			return ;
		}
		
		// Needs a non-empty asset dictionary. Its keys are ignored, each value is a file name, and
		// all of them share the single assetVersion; they load with the scene_ prefix.
		int assetVersion = questData.musouAppendData.assetVersion;
		foreach(KeyValuePair<string, string> pair in questData.musouAppendData.assetDict)
		{
			dlList.Add (new BattleAssetFileData (pair.Value, assetVersion, BattleAssetFileData.BattleAssetType.SCENE_EFFECT));
		}
	}
	/// <summary>
	/// 敵アバター
	/// </summary>
	private void GetEnemyAvatar( ref List<BattleAssetFileData> dlList)
	{
		if(m_enemyList == null || m_enemyList.Count <= 0){ return; }

		//敵アバターを調べる
		for(int i = 0; i < m_enemyList.Count; i++)
		{
			// Enemies without an avatar name add nothing. Several enemies with the same avatar
			// each add an entry, and those repeats reach the HashSet step.
			if( string.IsNullOrEmpty(m_enemyList[i].GetAvatarName) ) continue;;
			dlList.Add(new BattleAssetFileData(m_enemyList[i].GetAvatarName, 
			                                   m_enemyList[i].GetAvatarVersion,
			                                   BattleAssetFileData.BattleAssetType.ENEMY_AVATAR ));
		}
	}

	/// <summary>
	/// カメラアセット情報
	/// </summary>
	private void GetCameraAsset( ref List<BattleAssetFileData> dlList )
	{
		QuestData questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
		if( questData == null || questData.musouAppendData == null ) { return ; }
		
		string cameraAssetName = string.Empty;
		int assetVersion = 0;
		// Adds at most one camera asset, using the same version field as the scene effects.
		cameraAssetName = questData.musouAppendData.GetCameraAssetName();
		assetVersion = questData.musouAppendData.assetVersion;
		if(!string.IsNullOrEmpty(cameraAssetName))
		{
			dlList.Add(new BattleAssetFileData(cameraAssetName, assetVersion, BattleAssetFileData.BattleAssetType.BATTLE_CAMEARA));
		}
	}

	// イベント素材情報
	private void GetEventAreaAsset( ref List<BattleAssetFileData> dlList )
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if( gm == null ) { return ; }
		
		AreaData areaData = gm.GetCurrentAreaData();
		QuestData questData = gm.GetCurrentQuestData();
		if(areaData == null ||
		   questData == null){
			return;
		}

		// eventAreaType is stored as an int and cast here; only EVE areas add anything.
		Consts.EVENT_AREA_TYPE eventAreaType = (Consts.EVENT_AREA_TYPE)areaData.eventAreaType;

		switch( eventAreaType )
		{
		case Consts.EVENT_AREA_TYPE.EVE:
			{
				// The EVE UI is requested only when the quest has a supporter list, even though
				// the asset name comes from the EVE event data.
				if(questData.supporterList == null){ break; }
	
				EVEQuestData eventData = gm.GetEVEEventQuestData();
				if( eventData == null ) { break; }

				//バトルUIアセット追加
				if( !string.IsNullOrEmpty(eventData.uiAssetName) )
				{
					dlList.Add(new BattleAssetFileData(eventData.uiAssetName, eventData.uiAssetVer, BattleAssetFileData.BattleAssetType.EVE_UI));
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// EventPortalアセット情報
	/// </summary>
	private void GetEventPortalAsset(ref List<BattleAssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.I;
		// Only tournament battles in HIGH_QUIZ mode carry event portal assets; every other mode
		// returns without adding.
		if((gm == null) || (gm.IsTournament() == false))
		{
			return;
		}

		GameManager.PVN_EX_MODE pvnEXMode = gm.GetPvnExMode();
		switch(pvnEXMode)
		{
		case GameManager.PVN_EX_MODE.HIGH_QUIZ:
		{
			List<string> matchUserAssetNameList = new List<string>();
			EventPortalPvnData epData = gm.GetEventPortalPvnData();
			if(epData != null)
			{
				if(epData.commonAssetName != string.Empty)
				{
					// Each name goes through Utils.MakeEventPortalCommonString here, which is why
					// RequestDownloadAsset adds no prefix for EVENT_PORTAL.
					string assetName = Utils.MakeEventPortalCommonString(epData.commonAssetName);
					dlList.Add(new BattleAssetFileData(assetName, epData.commonAssetVer, BattleAssetFileData.BattleAssetType.EVENT_PORTAL));
				}
				if(epData.questAssetName != string.Empty)
				{
					string assetName = Utils.MakeEventPortalCommonString(epData.questAssetName);
					dlList.Add(new BattleAssetFileData(assetName, epData.questAssetVer, BattleAssetFileData.BattleAssetType.EVENT_PORTAL));
				}
				if(epData.bgAssetName != string.Empty)
				{
					string assetName = Utils.MakeEventPortalCommonString(epData.bgAssetName);
					dlList.Add(new BattleAssetFileData(assetName, epData.bgAssetVer, BattleAssetFileData.BattleAssetType.EVENT_PORTAL));
				}
				if(epData.resultAssetName != string.Empty)
				{
					string assetName = Utils.MakeEventPortalCommonString(epData.resultAssetName);
					dlList.Add(new BattleAssetFileData(assetName, epData.resultAssetVer, BattleAssetFileData.BattleAssetType.EVENT_PORTAL));
				}

				List<EventPortalMatchUserData> matchDataList = epData.matchDataList;
				// Adds one entry per matched user, each with that user's own version.
				foreach (EventPortalMatchUserData matchData in matchDataList)
				{
					string assetName = Utils.MakeEventPortalCommonString(matchData.assetName);
					if(matchUserAssetNameList.Contains(assetName) == false)
					{
						dlList.Add(new BattleAssetFileData(assetName, matchData.assetVer, BattleAssetFileData.BattleAssetType.EVENT_PORTAL));
					}
				}
			}
		}
			break;
		case GameManager.PVN_EX_MODE.NONE:
		default:
			break;
		}
	}
	
	/// <summary>
	/// クエストステップから スキルUI、通常攻撃エフェクトを調べる
	/// </summary>
	private void GetQuestStepDataUiPartsAsset( ref List<BattleAssetFileData> dlList )
	{
		QuestStepData currentQuestStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		if( currentQuestStepData == null || currentQuestStepData.eventInfo == null ) { return ; }

		// Adds the step's battle UI asset. GetTurnStartCutInAssetList can add the same name and
		// version again when turn-start data exists.
		QuestStepEventInfo eventInfo = currentQuestStepData.eventInfo;
		if( eventInfo != null )
		{
			// 敵側 UIパーツ
			if( !string.IsNullOrEmpty(eventInfo.battleUIAssetName) )
			{
				dlList.Add(new BattleAssetFileData(eventInfo.battleUIAssetName, eventInfo.battleUIAssetVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}
	}

	// スキャアタのUIパーツ
	private void GetScoreAttackUIPartsAsset( ref List<BattleAssetFileData> dlList )
	{
		// スキャア
		CollectCoinsScoreData collectScoreData = EL_Singleton<GameManager>.I.GetCollectCoinsScoreData();
		// Each of five independent data sources adds its own UI asset when GameManager returns it
		// with a name. All of them use UI_PARTS and load with the uip_ prefix.
		if( collectScoreData != null )
		{
			if( !string.IsNullOrEmpty(collectScoreData.assetName) )
			{
				dlList.Add(new BattleAssetFileData(collectScoreData.assetName, collectScoreData.astVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}

		//願いの欠片集め
		CollectPieceOfWishQuestData wishQuestData = EL_Singleton<GameManager>.I.GetCollectPieceOfWishQuestData();
		if( wishQuestData != null )
		{
			if( !string.IsNullOrEmpty(wishQuestData.assetName) )
			{
				dlList.Add(new BattleAssetFileData(wishQuestData.assetName, wishQuestData.astVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}

		// GvG
		IngameRuleData inGameRuleData = EL_Singleton<GameManager>.I.GetIngameRuleData();
		if( inGameRuleData != null )
		{
			if( !string.IsNullOrEmpty(inGameRuleData.assetName) )
			{
				dlList.Add(new BattleAssetFileData(inGameRuleData.assetName, inGameRuleData.astVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}

		// 塔
		TowerDungeonFloorData towerDungeonFloorData = EL_Singleton<GameManager>.I.GetTowerDungeonFloorData();
		if( towerDungeonFloorData != null )
		{
			if( !string.IsNullOrEmpty(towerDungeonFloorData.assetName) )
			{
				dlList.Add(new BattleAssetFileData(towerDungeonFloorData.assetName, towerDungeonFloorData.astVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}
		
		// 願いの欠片集め(様々な欠片)
		CollectVariousPieceQuestData wishVariousQuestData = EL_Singleton<GameManager>.I.GetCollectVariousPieceQuestData();
		if( wishVariousQuestData != null )
		{
			if( !string.IsNullOrEmpty(wishVariousQuestData.assetName) )
			{
				dlList.Add(new BattleAssetFileData(wishVariousQuestData.assetName, wishVariousQuestData.astVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
		}
	}

	/// <summary>
	/// クエストデータから ビクトリーUI を調べる 
	/// </summary>
	public void GetQuestDataUIPartsAssets(List<BattleAssetFileData> dlList)
	{
		QuestData questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
		if(questData == null){ return; }

		if(!string.IsNullOrEmpty(questData.victoryAssetName))
		{
			dlList.Add(new BattleAssetFileData(questData.victoryAssetName, questData.victoryAssetVer, BattleAssetFileData.BattleAssetType.NAVIGATOR));
		}

	}

	/// <summary>
	/// ナビゲーター情報
	/// </summary>
	private void GetNavigatorAssetList(ref List<BattleAssetFileData> dlList)
	{
		QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if( questData == null || questData.nvgAssetList == null || questData.nvgAssetList.Count < 1 ) { return ; }

		Dictionary<string, string> naviAssetList = questData.nvgAssetList;
		
		int assetVersion = 1;
		string assetName = string.Empty;
		// Only the boss encounter effect entry is read from the navigator map; other keys are
		// ignored.
		if(naviAssetList.TryGetValue("bossEncntEffctAst", out assetName))
		{
			// The version stays 1 when the version key is absent. When the key exists,
			// int.TryParse overwrites it with the parsed number, or with 0 if the text does not
			// parse. For example, "3" gives 3 and "abc" gives 0.
			if(naviAssetList.ContainsKey("bossEncntEffctAstVer") && !int.TryParse(naviAssetList["bossEncntEffctAstVer"], out assetVersion)) {
				// 失敗しなのでデフォ値を使う
			}
			dlList.Add (new BattleAssetFileData(assetName, assetVersion, BattleAssetFileData.BattleAssetType.NAVIGATOR));
		}
	}

	private void GetTreasureBoxAssetList(List<BattleAssetFileData> dlList) {
		List<TreasureBoxData> treasureBoxList = EL_Singleton<GameManager>.GetInstance().TreasureBoxDataList;
		if (treasureBoxList == null || treasureBoxList.Count <= 0) return;
		// Adds one entry per box, even for boxes that share an asset. Names are not checked here,
		// but RequestDownloadAsset skips empty file names.
		for (int i = 0; i < treasureBoxList.Count; i++) {
			TreasureBoxData data = treasureBoxList[i];
			dlList.Add(new BattleAssetFileData (data.assetName, data.assetVer, BattleAssetFileData.BattleAssetType.TREASURE_BOX));
		}
	}
	
	/// <summary>
	/// 大規模レイドアセット情報
	/// </summary>
	private void GetMassiveRaidAssetList( List<BattleAssetFileData> dlList )
	{
		MassiveRaidData mrd  = EL_Singleton<GameManager>.I.GetMassiveRaidData();
		if(mrd == null)
		{
			return;
		}
		//	出現演出
		if(string.IsNullOrEmpty(mrd.battleStartAssetName) == false)
		{
			dlList.Add(new BattleAssetFileData(mrd.battleStartAssetName, mrd.assetVersion, BattleAssetFileData.BattleAssetType.MASSIVE_RAID));
		}
		//	空へ常岐する演出
		if(string.IsNullOrEmpty(mrd.escapeVictoryAssetName) == false)
		{
			dlList.Add(new BattleAssetFileData(mrd.escapeVictoryAssetName, mrd.assetVersion, BattleAssetFileData.BattleAssetType.MASSIVE_RAID));
		}
	}

	/// <summary>
	/// エンドレスバトルアセット情報
	/// </summary>
	private void GetEndlessBattleAssetList( List<BattleAssetFileData> dlList )
	{
		EndlessBattleData data  = EL_Singleton<GameManager>.I.GetEndlessBattleData();
		if(data != null)
		{
			// The UI asset goes in as UI_PARTS (uip_) and the cut-in as EFFECT_ACT (eact_), each
			// with its own version.
			if( string.IsNullOrEmpty(data.battleUIAssetName) == false)
			{
				dlList.Add(new BattleAssetFileData(data.battleUIAssetName, data.battleUIAssetVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
			}
			if( string.IsNullOrEmpty(data.cutinAssetName) == false)
			{
				dlList.Add(new BattleAssetFileData(data.cutinAssetName, data.cutinAssetVer, BattleAssetFileData.BattleAssetType.EFFECT_ACT));
			}
		}
	}


	/// <summary>
	/// タ-ンスタートカットインの演出アセット
	/// </summary>
	private void GetTurnStartCutInAssetList( List<BattleAssetFileData> dlList )
	{
		QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		if( questStepData == null ) { return ; }
		
		QuestStepEventInfo eventInfo = questStepData.eventInfo;
		if( eventInfo == null ) { return; }
		
		TurnStartActionData tnStActData = eventInfo.tnStActData;
		// Nothing is added unless turn-start action data exists, even if the step has UI or cut-in
		// names.
		if( tnStActData == null ) { return; }
		
		if( string.IsNullOrEmpty(eventInfo.battleUIAssetName) == false)
		{
			dlList.Add(new BattleAssetFileData(eventInfo.battleUIAssetName, eventInfo.battleUIAssetVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
		}

		if( string.IsNullOrEmpty(eventInfo.cutInAssetName) == false)
		{
			dlList.Add(new BattleAssetFileData(eventInfo.cutInAssetName, eventInfo.cutInAssetVer, BattleAssetFileData.BattleAssetType.EFFECT_ACT));
		}
		
		if( string.IsNullOrEmpty(tnStActData.cardEffectAssetName) == false)
		{
			// The card and panel effects read their versions from the fields ending in AssetVar.
			dlList.Add(new BattleAssetFileData(tnStActData.cardEffectAssetName, tnStActData.cardEffectAssetVar, BattleAssetFileData.BattleAssetType.EFFECT_ACT));
		}

		if( string.IsNullOrEmpty(tnStActData.panelEffectAssetName) == false)
		{
			dlList.Add(new BattleAssetFileData(tnStActData.panelEffectAssetName, tnStActData.panelEffectAssetVar, BattleAssetFileData.BattleAssetType.EFFECT_ACT));
		}

	}

	
	/// <summary>
	/// カットイン演出アセット
	/// </summary>
	private void AddCutInEffectAsset(ref List<BattleAssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		CutInEffectData cutInEffectData = gm.GetCutInEffectData();
		if( cutInEffectData == null ){
			return;
		}
		// Adds a single EFFECT_ACT entry, loaded with the eact_ prefix.
		if(string.IsNullOrEmpty(cutInEffectData.assetName) == false)
		{
			dlList.Add(new BattleAssetFileData(cutInEffectData.assetName, cutInEffectData.assetVer, BattleAssetFileData.BattleAssetType.EFFECT_ACT));
		}
	}

	/// <summary>
	/// 単発QTE
	/// </summary>
	private void AddSingle3dBattleAsset(ref List<BattleAssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		Single3dBattleData single3dBattleData = gm.GetSingle3dBattleData();
		if( single3dBattleData == null ){
			return;
		}

		// Two optional UI parts, each with its own version getter; the name getters are called
		// twice, once for the check and once for the entry.
		if(string.IsNullOrEmpty(single3dBattleData.GetEnemyLayerHpAssetName()) == false)
		{
			dlList.Add(new BattleAssetFileData(single3dBattleData.GetEnemyLayerHpAssetName(), single3dBattleData.GetEnemyLayerHpAssetVer(), BattleAssetFileData.BattleAssetType.UI_PARTS));
		}
		
		if(string.IsNullOrEmpty(single3dBattleData.GetProgressBarAssetName()) == false)
		{
			dlList.Add(new BattleAssetFileData(single3dBattleData.GetProgressBarAssetName(), single3dBattleData.GetProgressBarAssetVer(), BattleAssetFileData.BattleAssetType.UI_PARTS));
		}
	}

	// イベント素材アセット
	void GetEventAssetList( List<BattleAssetFileData> downloadList )
	{
		QuestStepEventInfo eventInfo = EL_Singleton<GameManager>.I.GetCurrentQuestEventInfo();
		if( eventInfo == null ) return ;
		
		Consts.EVENT_AREA_TYPE eventAreaType = eventInfo.eventAreaType;
		Consts.EVENT_DUNGEON_PLAY_TYPE playType = eventInfo.eventDungeonPlayType;
		// Only the CPC and HAGAN_PANIC play types add assets; other play types fall through the
		// switch.
		switch( playType )
		{
		case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
		{
			if(string.IsNullOrEmpty(eventInfo.cutInAssetName) == false)
			{
				// The step's cut-in goes in as SUPPORTER, so it loads with the spt_ prefix like
				// the CPC assets below.
				downloadList.Add(new BattleAssetFileData(eventInfo.cutInAssetName, eventInfo.cutInAssetVer, BattleAssetFileData.BattleAssetType.SUPPORTER));
			}

			EventData_CPC data = eventInfo.eventData as EventData_CPC;
			if( data != null )
			{
				// This helper adds a name only when it is non-empty, and every name uses the CPC
				// data's shared assetVersion.
				System.Action<string>addList 
					= (assetName)=>{
						if(string.IsNullOrEmpty(assetName))return;
						downloadList.Add( new BattleAssetFileData(assetName, data.assetVersion, BattleAssetFileData.BattleAssetType.SUPPORTER) );
					};

				// アセットを列挙
				addList(data.cameraAssetName);
				addList(data.cutInCommonAssetName);
				addList(data.magicCircleAssetName);
				addList(data.cardPositionAssetName);
				addList(data.selectEffectAssetName);

				// UI
				if(string.IsNullOrEmpty(data.onDialogAssetName) == false)
				{
					downloadList.Add(new BattleAssetFileData(data.onDialogAssetName, data.assetVersion, BattleAssetFileData.BattleAssetType.UI_PARTS));
				}
			}
			break;
		}
		// Asset selection for this play type is left to EventData_Hagan4.GetBattleAssets, which
		// receives the raw event data; its whole result is appended.
		case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
		{
			// HAGAN救済イベント用の独自実装
			downloadList.AddRange( EventData_Hagan4.GetBattleAssets(eventInfo.eventData) );
		}
			break;
		}
	}
	
	/// <summary>
	/// 戦闘時会話で使われるボイスの取得
	/// </summary>
	private void AddTalkInBattleAsset(ref List<BattleAssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		
		TalkInBattleData talkData = gm.GetTalkInBattleData();
		if( talkData == null ){
			return;
		}
		
		// Only the talk UI bundle is added here; its voices and images come from the voice and
		// texture stages.
		if(string.IsNullOrEmpty(talkData.uiAssetName) == false)
		{
			dlList.Add (new BattleAssetFileData (talkData.uiAssetName, talkData.uiAssetVer, BattleAssetFileData.BattleAssetType.UI_PARTS));
		}
	}


	/// <summary>
	/// 吹き出しボイスアセット情報
	/// ダウンロードリストに吹き出しボイス用ファイルパスを追加
	/// </summary>
	private void GetTimeAttackVoiceList(ref List<AssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		TimeAttackQuestData timeAttackData = gm.GetTimeAttackData();
		if( timeAttackData == null ){
			return;
		}

		// Every rank's voice uses the quest's astVer, not a per-rank version.
		foreach( TimeAttackQuestData.TimeAttackRankInfo rankInfo in timeAttackData.rankInfoList)
		{	//ボイスファイル名のみの場合があります	
			if(!string.IsNullOrEmpty(rankInfo.voice))	//アセット名が入ってKて
			{
				dlList.Add (new AssetFileData(rankInfo.voice, timeAttackData.astVer));
			}
		}
	}

	/// <summary>
	/// 吹き出しボイスアセット情報
	/// ダウンロードリストに吹き出しボイス用ファイルパスを追加
	/// </summary>
	private void GetOverKillVoiceList(ref List<AssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		OverKillQuestData overKillData = gm.GetOverKillQuestData();
		if( overKillData == null ){
			return;
		}
		
		// Walks RankInfoList by index, with the count read once; all voices share astVer.
		for(int i = 0, cnt = overKillData.RankInfoList.Count; i < cnt; ++i)
		{
			OverKillQuestData.OverKillRankInfo rankInfo = overKillData.RankInfoList[i];
			if(string.IsNullOrEmpty(rankInfo.voice) == false)
			{
				dlList.Add(new AssetFileData(rankInfo.voice, overKillData.astVer));
			}
		}
	}

	/// <summary>
	/// 吹き出しボイスアセット情報
	/// ダウンロードリストに吹き出しボイス用ファイルパスを追加
	/// </summary>
	private void GetScoreAttackVoiceList(ref List<AssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		ScoreAttackQuestData scoreAttackData = gm.GetScoreAttackQuestData();
		if( scoreAttackData == null ){
			return;
		}
		
		// Each rank can add two voices, up and down, both with astVer.
		foreach( ScoreAttackQuestData.ScoreAttackRankInfo rankInfo in scoreAttackData.rankInfoList)
		{
			if(string.IsNullOrEmpty(rankInfo.voiceUp) == false)
			{
				dlList.Add(new AssetFileData(rankInfo.voiceUp, scoreAttackData.astVer));
			}
			if(string.IsNullOrEmpty(rankInfo.voiceDown) == false)
			{
				dlList.Add(new AssetFileData(rankInfo.voiceDown, scoreAttackData.astVer));
			}
		}
	}

	/// <summary>
	/// 戦闘時会話で使われるボイスの取得
	/// </summary>
	private void GetTalkInBattleVoiceList(ref List<AssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		
		TalkInBattleData talkData = gm.GetTalkInBattleData();
		if( talkData == null || talkData.InfoList == null){
			return;
		}
		
		// Walks the info entries and then their contents, skipping entries without a contents
		// list. Every voice shares uiAssetVer, the same version as the talk UI bundle.
		for( int i = 0; i < talkData.InfoList.Count; i++)
		{
			TalkInBattleInfoData infoData = talkData.InfoList[i];
			if(infoData.ContentsList == null)
			{
				continue;
			}
			
			for(int j = 0; j < infoData.ContentsList.Count; j++)
			{
				TalkInBattleContentsData conData = infoData.ContentsList[j];
				if(string.IsNullOrEmpty(conData.voiceFileName) == false)
				{
					dlList.Add (new AssetFileData(conData.voiceFileName, talkData.uiAssetVer));
				}
			}
		}
		
	}

 void GetTreasureBoxVoiceList (List<AssetFileData> dlList) {
 	List<TreasureBoxData> treasureBoxList = EL_Singleton<GameManager>.I.TreasureBoxDataList;
 	if (treasureBoxList == null || treasureBoxList.Count <= 0) return;
 	for (int i = 0; i < treasureBoxList.Count; i++) {
 		TreasureBoxData data = treasureBoxList[i];
 		// The success and failure voice lists are optional for each box, and every entry uses the
 		// box's characterVoiceVer.
 		if (data.successCharacterVoice != null) {
 			for (int j = 0; j < data.successCharacterVoice.Count; j++) {
 				string voice = data.successCharacterVoice[j];
 				dlList.Add(new AssetFileData(voice, data.characterVoiceVer));
 			}
 		}
 		if (data.failedCharacterVoice != null) {
 			for (int k = 0; k < data.failedCharacterVoice.Count; k++) {
 				string voice = data.failedCharacterVoice[k];
 				dlList.Add(new AssetFileData(voice, data.characterVoiceVer));
 			}
 		}
 	}
 }

	/// <summary>
	/// 単発QTEで使うボイスのリストを取得
	/// </summary>
	private void GetSingleQTEVoiceList(List<AssetFileData> dlList)
	{
		// Merges the current single-QTE data with the whole-list data. Each getter is called
		// twice, once for the null check and once to copy.
		List<SingleQteData> qteDataList = new List<SingleQteData>();
		if(EL_Singleton<GameManager>.I.GetSingleQteData()!=null){
			qteDataList.AddRange( EL_Singleton<GameManager>.I.GetSingleQteData() );
		}
		if(EL_Singleton<GameManager>.I.GetWholeSingleQteList() != null){
			qteDataList.AddRange( EL_Singleton<GameManager>.I.GetWholeSingleQteList() );
		}
		for(int i = 0; i < qteDataList.Count; i++){
			SingleQteData data = qteDataList[i];
			// スキルの回想シーンのボイス
			foreach(KeyValuePair<string, string>pair in data.voiceAssetNames){
				dlList.Add(new AssetFileData(pair.Value, data.assetVer));
			}
		}
	}

	/// <summary>
	/// エンドレスバトル
	/// </summary>
	private void GetEndlessBattleVoiceList(List<AssetFileData> dlList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	

		EndlessBattleData data = gm.GetEndlessBattleData();
		if(data == null)return;

		// Each kill voice carries its own version. killVoiceList is iterated without a null check,
		// so it has to exist whenever endless data exists.
		List<EndlessBattleData.VoiceInfo> voiceInfoList = data.killVoiceList;
		for(int i = 0; i < voiceInfoList.Count; i++){
			EndlessBattleData.VoiceInfo voicetInfo = voiceInfoList[i];
			if(!string.IsNullOrEmpty(voicetInfo.voiceAssetName)){
				dlList.Add ( new AssetFileData(voicetInfo.voiceAssetName, voicetInfo.voiceAssetVersion));
			}
		}
	}

	/// <summary>
	/// 願いの欠片集めフィーバータイム
	/// </summary>
	private void GetCollectPieceOfWishVoiceList( List<AssetFileData> dlList )
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}
		
		QuestData questData = gm.GetCurrentQuestData();
		if(questData == null)
		{
			return;
		}
		QuestData.AdditionalEventType addType = (QuestData.AdditionalEventType)questData.additionalEventType;
		// Only Estrella2 quests add voices here; additionalEventType is an int cast to the enum.
		if(addType != QuestData.AdditionalEventType.Estrella2)return;	//!<願いの欠片集めではない
		
		//! ここから先はmasterData有り前提
		CollectPieceOfWishQuestData cpow = gm.GetCollectPieceOfWishQuestData();
		if( cpow == null || cpow.voiceInfo == null){
			return;
		}
		//!FTV開始マスボイス準備
		Dictionary<string,int >battleStartBossBossIdList = cpow.voiceInfo.GetPieceOfWishVoiceDict();
		// The dictionary keys are file names and the values their versions. For example, an entry
		// ("voice_a", 2) adds voice_a at version 2.
		foreach(KeyValuePair<string,int>kvp in battleStartBossBossIdList)
		{	
			if(!string.IsNullOrEmpty(kvp.Key))	//ファイル名が入っていて
			{
				dlList.Add ( new AssetFileData(kvp.Key, kvp.Value));
			}
			
		}
	}

	/// <summary>
	/// 欠片ステップ確認用のイベント系音素材ダウンロードリスト作成
	/// </summary>
	private void EventVoiceList( List<AssetFileData> dlList )
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if( gm == null ){
			return;
		}

		QuestStepData stepData = gm.GetCurrentQuestStepData();
		if( stepData == null ){
			return;
		}

		QuestStepEventInfo stepEvent = stepData.eventInfo;
		if( stepEvent == null ){
			return;
		}

		//欠片演出用のイベント素材
		if( !string.IsNullOrEmpty( stepEvent.cutInVoiceAssetName ) ){
			// The version is fixed at 1 for the step's cut-in voice.
			dlList.Add(new AssetFileData( stepEvent.cutInVoiceAssetName,1 ) );
		}
	}
	
	//! 様々な欠片集めフィーバータイム
	private void GetCollectVariousPieceVoiceList( List<AssetFileData> dlList )
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}
		
		QuestData questData = gm.GetCurrentQuestData();
		if(questData == null)
		{
			return;
		}
		QuestData.AdditionalEventType addType = (QuestData.AdditionalEventType)questData.additionalEventType;
		// Only CollectVariousPiece quests add voices here.
		if(addType != QuestData.AdditionalEventType.CollectVariousPiece)return;	//!<様々な欠片集め ではない
		
		//! ここから先はmasterData有り前提
		CollectVariousPieceQuestData cpow = gm.GetCollectVariousPieceQuestData();
		if( cpow == null || cpow.voiceInfo == null){
			return;
		}

		// Same key and value layout as in GetCollectPieceOfWishVoiceList: key is the file name,
		// value is the version.
		Dictionary<string,int > battleVoiceList = cpow.voiceInfo.GetVariousPieceQuestCharaVoiceDict();
		foreach(KeyValuePair<string,int>kvp in battleVoiceList)
		{	
			if(!string.IsNullOrEmpty(kvp.Key))
			{
				dlList.Add ( new AssetFileData(kvp.Key, kvp.Value));
			}
		}
	}

	/// <summary>
	/// アセットバンドル名にバージョン取得するためのパスに仮変換
	/// </summary>
	public string MakeAssetPath(string path)
	{
		return string.Format("ss_" + path);
	}
	
	/// <summary>
	/// These helpers are used both by RequestDownloadAsset to build load paths and by the
	/// SearchAndInstantiate helpers to build lookup keys, so changing a prefix affects both sides.
	/// </summary>
	public string MakeCardAttackAssetPath(string path)
	{
		return string.Format("atk_" + path);
	}
	
	public string MakeSceneEffectAssetPath(string path)
	{
		return string.Format("scene_" + path);
	}
	
	public string MakeEnemyAvatarAssetPath(string path)
	{
		return string.Format("eam_" + path);
	}
	
	public string MakeBattleCameraAssetPath(string path)
	{
		return string.Format("btlcam_" + path);
	}
	
	public string MakeBattleUIAssetPath(string path)
	{
		return string.Format("uip_" + path);
	}
	
	public string MakeNaviAssetPath(string path)
	{
		return string.Format("nvg_" + path);
	}

	public string MakeTreasureBoxAssetPath(string path)
	{
		return "tbx_" + path;
	}

	public string MakeEffectActPath(string path)
	{
		return "eact_" + path;
	}

	//! 戦闘終了時のリソースの破棄
	public void ReleaseAllResources()
	{
		//戦闘で確保したリソース解放
		ReleaseBattleResourceHolderAll();

		//音声リソースの解放
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.UI );

		// Bundles, UI voices and textures are freed in turn. The busy flags are then cleared
		// without invoking a pending completion callback.
		ReleaseAllTexture();

		FinishAssetDownLoad();
		FinishVoiceDownLoad();
		FinishDownloadTexture();
	}
	
	/// <summary>
	/// ダウンロードしたアセットバンドル破棄
	/// </summary>
	public void ReleaseBattleResourceHolderAll()
	{
		// Besides disposing holders, this empties the card and enemy lists, so AddUserCard and
		// AddEnemy have to be called again before the next download.
		if(ResourceHolderList != null)
		{
			foreach(var resourceHolder in ResourceHolderList.Values)
			{
				if(resourceHolder != null)
				{
					// Each holder is disposed before the dictionary is cleared; null entries are
					// skipped.
					resourceHolder.Dispose();
				}
			}
			m_resourceHolderList.Clear();
			// Setting the dictionary to null makes IsNecessaryDownloadAssetBundle true again, so
			// the next StartDownload reloads bundles.
			m_resourceHolderList = null;
		}

		//カード情報
		m_userCardDataList.Clear();

		//敵情報
		m_enemyList.Clear();
	}

	//戦闘中必要アセットがダウンロードされているかをチェック
	public bool IsNecessaryDownloadAssetBundle()
	{
		//更新フラグとリソースの有無
		if( ResourceHolderList != null && ResourceHolderList.Count > 0) { return false; }
		// True when the holder dictionary is null (after a release) or empty. Any held bundle at
		// all makes the whole bundle stage skip, whichever quest it was loaded for.
		return true;
	}
	
	/// <summary>
	/// アセットから取得
	/// </summary>
	public GameObject SearchAndInstantiateFromResourceHolder(string assetName)
	{
		// Returns null for a missing dictionary, missing key or missing resource, so callers need
		// only one null check.
		if(ResourceHolderList == null || ResourceHolderList.Count <= 0){ return null; }
		if(!ResourceHolderList.ContainsKey(assetName)){ return null; }

		Object obj = ResourceHolderList[assetName].Resource;
		if(obj == null){ return null; }
		
		// The cast from UnityEngine.Object throws InvalidCastException if the held resource is not
		// a GameObject.
		GameObject ins = (GameObject)Object.Instantiate(obj);
		if(ins == null){ return null; }
		
		return ins;
	}
	
	public GameObject SearchAndInstantiateEnemyFromResourceHolder(string assetName)
	{
		if(string.IsNullOrEmpty(assetName)){ return null;}

		// The name is prefixed with eam_ before lookup, so callers pass the bare avatar name, the
		// same one GetEnemyAvatar queued.
		return SearchAndInstantiateFromResourceHolder( MakeEnemyAvatarAssetPath(assetName) );
	}
	
	public GameObject SearchAndInstantiateEffectFromResourceHolder(string assetName)
	{
		if(string.IsNullOrEmpty(assetName)){ return null; }
		// The name is prefixed with scene_, matching SCENE_EFFECT entries.
		return SearchAndInstantiateFromResourceHolder( MakeSceneEffectAssetPath(assetName) );
	}
	
	public GameObject SearchAndInstantiateNaviFromResourceHolder(string assetName)
	{
		if(string.IsNullOrEmpty(assetName)){ return null; }
		// The name is prefixed with nvg_, which covers NAVIGATOR entries including the victory UI.
		return SearchAndInstantiateFromResourceHolder( MakeNaviAssetPath(assetName) );
	}


	// バトル画面のテクスチャダウンロードに関する処理

	/// <summary>
	/// テクスチャダウンロードしたか
	/// </summary>
	public bool IsDownloadTextures{
		get{
			return m_isDownloadTextures;
		}
	}
	
	/// <summary>
	/// Set only when an image request is actually sent; cleared in FinishAllDownload or
	/// ReleaseAllResources.
	/// </summary>
	void StartDownloadTexture()
	{
		m_isDownloadTextures = true;
	}
	
	void FinishDownloadTexture()
	{
		m_isDownloadTextures = false;
	}

	/// <summary>
	/// ドロップイベントのUIテクスチャ
	/// </summary>
	public Texture2D GetEventDropUITexture(int num) {
		if( m_eventDropUITexture == null ) return null ;
		// Returns null before the first texture download or for an index outside 0 and 1.
		if( 0 <= num && num < m_eventDropUITexture.Length ) return m_eventDropUITexture[num] ;
		return null;
	}

	/// <summary>
	/// 東海支援キャラのUIテクスチャ
	/// </summary>
	public Texture2D GetSupporterUITexture(int id) {
		if( m_supporterPanelUITexture == null ) return null ;
		if( m_supporterPanelUITexture.Count <= 0 ) return null ;
		// Keyed by supporter id as mapped in OnCompleteDownloadlTexture. Returns null before the
		// first texture download or for supporters without a panel image.
		if( !m_supporterPanelUITexture.ContainsKey(id) ) return null ;
		return m_supporterPanelUITexture[id] ;
	}

	/// <summary>
	/// 東海支援キャラの背景のUIテクスチャ
	/// </summary>
	public Texture2D GetSupporterBgUITexture(int id) {
		if( m_supporterPanelBgUITexture == null ) return null ;
		if( m_supporterPanelBgUITexture.Count <= 0 ) return null ;
		if( !m_supporterPanelBgUITexture.ContainsKey(id) ) return null ;
		return m_supporterPanelBgUITexture[id] ;
	}

	/// <summary>
	/// タイムアタックのキャラ絵のテクスチャ
	/// </summary>
	public Texture2D GetTimeAttackCharaTexture(int id) {
		if( m_timeAttackCharaTexture == null ) return null ;
		if( m_timeAttackCharaTexture.Count <= 0 ) return null ;
		if( !m_timeAttackCharaTexture.ContainsKey(id) ) return null ;
		// Keyed by rank info id; ranks without a character image have no entry.
		return m_timeAttackCharaTexture[id] ;
	}

	/// <summary>
	/// タイムアタックのランク絵のテクスチャ
	/// </summary>
	public Texture2D GetTimeAttackRankTexture(int id) {
		if( m_timeAttackRankTexture == null ) return null ;
		if( m_timeAttackRankTexture.Count <= 0 ) return null ;
		if( !m_timeAttackRankTexture.ContainsKey(id) ) return null ;
		// Keyed by rank info id; ranks without a rank image have no entry.
		return m_timeAttackRankTexture[id] ;
	}

    /// <summary>
    /// オーバーキルのキャラ絵のテクスチャ
    /// </summary>
    public Texture2D GetOverKillCharaTexture(int id)
	{
		if( m_overKillCharaTexture == null ) return null ;
		if( m_overKillCharaTexture.Count <= 0 ) return null ;
		if( !m_overKillCharaTexture.ContainsKey(id) ) return null ;
		// Keyed by the overkill rank info id, filled by the same cursor walk as time attack.
		return m_overKillCharaTexture[id] ;
	}
    
	/// <summary>
    /// オーバーキルのランク絵のテクスチャ
    /// </summary>
    public Texture2D GetOverKillRankTexture(int id)
    {
		if( m_overKillRankTexture == null ) return null ;
		if( m_overKillRankTexture.Count <= 0 ) return null ;
		if( !m_overKillRankTexture.ContainsKey(id) ) return null ;
		return m_overKillRankTexture[id] ;
	}
    
	/// <summary>
	/// スコアアタック上方修正のキャラ絵のテクスチャ
	/// </summary>
	public Texture2D GetScoreAttackUpCharaTexture(int id) {
		if( m_scoreAttackUpCharaTexture == null ) return null ;
		if( m_scoreAttackUpCharaTexture.Count <= 0 ) return null ;
		if( !m_scoreAttackUpCharaTexture.ContainsKey(id) ) return null ;
		// Keyed by score attack rank id, for ranks with an up image.
		return m_scoreAttackUpCharaTexture[id] ;
	}
	
	/// <summary>
	/// スコアアタック下方修正のキャラ絵のテクスチャ
	/// </summary>
	public Texture2D GetScoreAttackDownCharaTexture(int id) {
		if( m_scoreAttackDownCharaTexture == null ) return null ;
		if( m_scoreAttackDownCharaTexture.Count <= 0 ) return null ;
		if( !m_scoreAttackDownCharaTexture.ContainsKey(id) ) return null ;
		return m_scoreAttackDownCharaTexture[id] ;
	}
	
	/// <summary>
	/// スコアアタックのランク絵のテクスチャ
	/// </summary>
	public Texture2D GetScoreAttackRankTexture(int id) {
		if( m_scoreAttackRankTexture == null ) return null ;
		if( m_scoreAttackRankTexture.Count <= 0 ) return null ;
		if( !m_scoreAttackRankTexture.ContainsKey(id) ) return null ;
		return m_scoreAttackRankTexture[id] ;
	}
	
    /// <summary>
    /// スコアアタック結果の背景テクスチャ
    /// </summary>
    public Texture2D GetScoreAttackBGTexture() {
		// Null until a score attack background has been downloaded.
		return m_scoreAttackBGTexture;
	}

	/// <summary>
	/// ジャンルパネルの縞模様画像
	/// </summary>
	public Texture2D GetGenrePanelTexture(int genreId) {
		if( m_newGenrePanelTextureList == null ) return null ;
		if( m_newGenrePanelTextureList.Count == 0 ) return null ;
		if( !m_newGenrePanelTextureList.ContainsKey(genreId) ) return null ;
		// Keyed by the GenreId of each genre panel entry that has a texture path.
		return m_newGenrePanelTextureList[genreId];
	}

	/// <summary>
	/// 宝箱の画像
	/// </summary>
	public Texture2D GetTresureBoxTexture(TreasureBoxData data) {
		if (m_treasureBoxTextureList == null || m_treasureBoxTextureList.Count <= 0) return null;
		for(int i = 0; i < m_treasureBoxTextureList.Count; i++) {
			Texture2D tex = m_treasureBoxTextureList[i];
			// Matches by name: the texture's name with directory and extension removed must equal
			// data.textureName, so a texture named "box_gold.png" matches textureName "box_gold".
			// data must not be null while textures are held.
			if (data.textureName == Path.GetFileNameWithoutExtension(tex.name))	return tex;
		}
		return null;
	}

	/// <summary>
	/// デザインパネル背景のテクスチャ
	/// </summary>
	public Texture2D GetDesignedPanelBGTexture() {
		// Holds whichever panel background GetDesignedPanelBGTextureList chose; null when none was
		// requested.
		return m_designedPanelBGTexture;
	}

	public Texture2D GetOtherTexture(string fileName) {
		// The keys are texture names without directory or extension, as stored for OTHER_TEX. The
		// CPC icon and button images are the only source.
		if (m_otherTexture != null && m_otherTexture.ContainsKey(fileName)) {
			return m_otherTexture[fileName];
		}
		return null;
	}

	/// <summary>
	/// バトル画面のテクスチャダウンロード
	/// </summary>
	public void DownloadTexture()
	{
		// Textures are counted as already present, so the stage is marked successful and the run
		// ends at once.
		if( !IsNecessaryDownloadTexture() )
		{
			m_isDownloadTextureSucceeded = true;
			FinishAllDownload();
			return;
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		QuestData questData = gm.GetCurrentQuestData();

		// textureList and m_requestUITypeList grow in step, one type per path, so index i of the
		// returned texture array is read through m_requestUITypeList[i]. Every gatherer must add
		// to both lists or to neither.
		List<string> textureList = new List<string>();
		m_requestUITypeList = new List<int>();
		GetEventDropItemTextureList(ref textureList, ref m_requestUITypeList);
		// questData may be null here; this gatherer then returns without adding.
		GetGenrePanelSupporterTextureList(ref textureList, ref m_requestUITypeList, questData);
		GetTimeAttackTextureList(ref textureList, ref m_requestUITypeList);
		GetOverKillTextureList(ref textureList, ref m_requestUITypeList);
		GetGenrePanelTextureList(ref textureList, ref m_requestUITypeList);
		GetScoreAttackTextureList(ref textureList, ref m_requestUITypeList);
		GetTreasureBoxTextureList(textureList, m_requestUITypeList);
		GetDesignedPanelBGTextureList(textureList, m_requestUITypeList);
		GetEventDataTexture(textureList, m_requestUITypeList);
		GetTalkInBattleTextureList(ref textureList, ref m_requestUITypeList);

		if( textureList != null && textureList.Count > 0 )
		{
			// ダウンロード前に破棄
			ReleaseAllTexture();
			// The old textures are destroyed just before the new request, so textures from a
			// previous battle are gone even if this request fails.
			StartDownloadTexture();
			// The path order given here is the order in which the callback's array is read.
			NetworkRequestManager.GetInstance().requestImagesByPath(textureList, new NetworkRequestManager.RecievedAllTextures(OnCompleteDownloadlTexture), 0, false);
		}
		else
		{
			// Nothing was requested, so the stage succeeds without any network call.
			m_isDownloadTextureSucceeded = true;
			FinishAllDownload();
		}
	}

	/// <summary>
	/// テクスチャダウンロード完了時に種別ごとに格納
	/// </summary>
	void OnCompleteDownloadlTexture(int result, Texture2D[] texList)
	{
		// A negative result ends the run without setting the texture flag, so FinishAllDownload
		// reports FAILED; the containers stay as ReleaseAllTexture left them.
		if( result < 0 )
		{
			FinishAllDownload();
			return;
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		QuestData questData = gm.GetCurrentQuestData();
		ExGenrePanelData genrePanelData = gm.GetExGenrePanelData();

		// Per-kind cursors into the quest data lists. Each one walks forward past entries the
		// matching gatherer skipped, so the nth texture of a kind lands on the nth entry that has
		// a non-empty image.
		int supporterIndex = 0;
		int supporterBgIndex = 0;
		int timeAttackCharaIndex = 0;
		int timeAttackRankIndex = 0;
		int overKillCharaIndex = 0;
		int overKillRankIndex = 0;
		int genrePanelIndex = 0;
		int scoreAttackRankIndex = 0;

		// Every container is recreated before filling. This also makes IsNecessaryDownloadTexture
		// return false from here on.
		m_eventDropUITexture = new Texture2D[(int)EVENT_DROP_UI_TEXTURE_INDEX.MAX];
		m_supporterPanelUITexture = new Dictionary<int, Texture2D>();
		m_supporterPanelBgUITexture = new Dictionary<int, Texture2D>();
		m_timeAttackCharaTexture = new Dictionary<int, Texture2D>();
		m_timeAttackRankTexture = new Dictionary<int, Texture2D>();
		m_overKillCharaTexture = new Dictionary<int, Texture2D>();
		m_overKillRankTexture = new Dictionary<int, Texture2D>();
		m_scoreAttackUpCharaTexture = new Dictionary<int, Texture2D>();
		m_scoreAttackDownCharaTexture = new Dictionary<int, Texture2D>();
		m_scoreAttackRankTexture = new Dictionary<int, Texture2D>();
		m_newGenrePanelTextureList = new Dictionary<int, Texture2D>();
		m_treasureBoxTextureList = new List<Texture2D>();
		m_otherTexture = new Dictionary<string, Texture2D>();

		// texList is indexed by the same i as m_requestUITypeList, so it has to hold at least as
		// many textures as were requested.
		for( int i = 0; i < m_requestUITypeList.Count; i++ )
		{
			switch( (TEXTURE_TYPE)m_requestUITypeList[i] )
			{
			case TEXTURE_TYPE.DROP_ICON_TEX:
				m_eventDropUITexture[(int)EVENT_DROP_UI_TEXTURE_INDEX.DROP_ICON] = texList[i];
				break;
			case TEXTURE_TYPE.TREASURE_TEX:
				m_eventDropUITexture[(int)EVENT_DROP_UI_TEXTURE_INDEX.TREASURE_TEX] = texList[i];
				break;
			case TEXTURE_TYPE.SUPPORTER_PANEL_TEX:
			{
				// Example: supporters A (no panelImg), B ("x") and C ("y") produce two
				// SUPPORTER_PANEL_TEX requests. The first skips A, maps to B.id and leaves the
				// cursor at 2; the second maps to C.id. A repeated supporter id keeps its first
				// texture.
				while( string.IsNullOrEmpty(questData.supporterList[supporterIndex].battleAction.panelImg) ) { supporterIndex++; }
				SupporterData supporter = questData.supporterList[supporterIndex];
				if( !m_supporterPanelUITexture.ContainsKey(supporter.id) )
				{
					m_supporterPanelUITexture.Add(supporter.id, texList[i]);
				}
				supporterIndex++;
			}
				break;
			case TEXTURE_TYPE.SUPPORTER_PANEL_BG_TEX:
			{
				// Same walk with its own cursor over panelBgImg, matching the background check in
				// GetGenrePanelSupporterTextureList.
				while( string.IsNullOrEmpty(questData.supporterList[supporterBgIndex].battleAction.panelBgImg) ) { supporterBgIndex++; }
				SupporterData supporter = questData.supporterList[supporterBgIndex];
				if( !m_supporterPanelBgUITexture.ContainsKey(supporter.id) )
				{
					m_supporterPanelBgUITexture.Add(supporter.id, texList[i]);
				}
				supporterBgIndex++;
			}
				break;
			case TEXTURE_TYPE.TIMEATTACK_CHARA_TEX:
			{
				TimeAttackQuestData timeAttackData = gm.GetTimeAttackData();
				// Same cursor walk over rankInfoList for character images, in the order
				// GetTimeAttackTextureList added them.
				while( string.IsNullOrEmpty(timeAttackData.rankInfoList[timeAttackCharaIndex].charaImage) ) { timeAttackCharaIndex++; }
				TimeAttackQuestData.TimeAttackRankInfo rankInfo = timeAttackData.rankInfoList[timeAttackCharaIndex];
				if( !m_timeAttackCharaTexture.ContainsKey(rankInfo.id) )
				{
					m_timeAttackCharaTexture.Add(rankInfo.id, texList[i]);
				}
				timeAttackCharaIndex++;
			}
				break;
			case TEXTURE_TYPE.TIMEATTACK_RANK_TEX:
			{
				TimeAttackQuestData timeAttackData = gm.GetTimeAttackData();
				// Example: ranks r1 (rankImage "S"), r2 (empty) and r3 ("A") request two grade
				// images. The first maps to r1.id; the second skips r2 and maps to r3.id.
				while( string.IsNullOrEmpty(timeAttackData.rankInfoList[timeAttackRankIndex].rankImage) ) { timeAttackRankIndex++; }
				TimeAttackQuestData.TimeAttackRankInfo rankInfo = timeAttackData.rankInfoList[timeAttackRankIndex];
				if( !m_timeAttackRankTexture.ContainsKey(rankInfo.id) )
				{
					m_timeAttackRankTexture.Add(rankInfo.id, texList[i]);
				}
				timeAttackRankIndex++;
			}
				break;
			case TEXTURE_TYPE.OVERKILL_CHARA_TEX:
			{
				OverKillQuestData overKillData = gm.GetOverKillQuestData();
				// Same walk as time attack, over the overkill rank list.
				while( string.IsNullOrEmpty(overKillData.RankInfoList[overKillCharaIndex].charaImage) ) { overKillCharaIndex++; }
				OverKillQuestData.OverKillRankInfo rankInfo = overKillData.RankInfoList[overKillCharaIndex];
				if( !m_overKillCharaTexture.ContainsKey(rankInfo.id) )
				{
					m_overKillCharaTexture.Add(rankInfo.id, texList[i]);
				}
				overKillCharaIndex++;
			}
				break;
			case TEXTURE_TYPE.OVERKILL_RANK_TEX:
			{
				OverKillQuestData overKillData = gm.GetOverKillQuestData();
				while( string.IsNullOrEmpty(overKillData.RankInfoList[overKillRankIndex].rankImage) ) { overKillRankIndex++; }
				OverKillQuestData.OverKillRankInfo rankInfo = overKillData.RankInfoList[overKillRankIndex];
				if( !m_overKillRankTexture.ContainsKey(rankInfo.id) )
				{
					m_overKillRankTexture.Add(rankInfo.id, texList[i]);
				}
				overKillRankIndex++;
			}
				break;
			case TEXTURE_TYPE.GENRE_PANEL_SPRITE:
			{
				// Skipped if the genre panel data is gone. Otherwise the search resumes after the
				// last matched panel and the texture is added under its GenreId; Dictionary.Add
				// throws if two panels with textures share a GenreId.
				if( genrePanelData == null || genrePanelData.exGenrePanelInfoList == null ) { break; }

				List<ExGenrePanelData.ExGenrePanel> panelList = genrePanelData.exGenrePanelInfoList;
				for( int j = genrePanelIndex; j < panelList.Count; j++ )
				{
					ExGenrePanelData.ExGenrePanel panel = panelList[j];
					if( string.IsNullOrEmpty(panel.TexturePath) ) { continue; }
					m_newGenrePanelTextureList.Add(panel.GenreId, texList[i]);
					genrePanelIndex = j + 1;
					break;
				}
			}
				break;
			case TEXTURE_TYPE.SCOREATTACK_UP_CHARA_TEX:
			{
				ScoreAttackQuestData scoreAttackData = gm.GetScoreAttackQuestData();
				// No cursor here: the texture goes to the first rank that has an up image and
				// whose id has no texture yet, which follows the request order when the ids
				// differ.
				foreach( ScoreAttackQuestData.ScoreAttackRankInfo rankInfo in scoreAttackData.rankInfoList )
				{
					if( !string.IsNullOrEmpty(rankInfo.charaImageUp) && !m_scoreAttackUpCharaTexture.ContainsKey(rankInfo.id) )
					{
						m_scoreAttackUpCharaTexture.Add(rankInfo.id, texList[i]);
						break;
					}
				}
			}
				break;
			case TEXTURE_TYPE.SCOREATTACK_DOWN_CHARA_TEX:
			{
				ScoreAttackQuestData scoreAttackData = gm.GetScoreAttackQuestData();
				// Same first-unfilled search as the up images, using charaImageDown.
				foreach( ScoreAttackQuestData.ScoreAttackRankInfo rankInfo in scoreAttackData.rankInfoList )
				{
					if( !string.IsNullOrEmpty(rankInfo.charaImageDown) && !m_scoreAttackDownCharaTexture.ContainsKey(rankInfo.id) )
					{
						m_scoreAttackDownCharaTexture.Add(rankInfo.id, texList[i]);
						break;
					}
				}
			}
				break;
			case TEXTURE_TYPE.SCOREATTACK_RANK_TEX:
			{
				ScoreAttackQuestData scoreAttackData = gm.GetScoreAttackQuestData();
				// Cursor walk over rank images, in the order GetScoreAttackTextureList added them.
				while( string.IsNullOrEmpty(scoreAttackData.rankInfoList[scoreAttackRankIndex].rankImage) ) { scoreAttackRankIndex++; }
				ScoreAttackQuestData.ScoreAttackRankInfo rankInfo = scoreAttackData.rankInfoList[scoreAttackRankIndex];
				if( !m_scoreAttackRankTexture.ContainsKey(rankInfo.id) )
				{
					m_scoreAttackRankTexture.Add(rankInfo.id, texList[i]);
				}
				scoreAttackRankIndex++;
			}
				break;
			case TEXTURE_TYPE.SCOREATTACK_BG_TEX:
				// Only one background is requested, so a plain assignment is enough.
				m_scoreAttackBGTexture = texList[i];
				break;
			case TEXTURE_TYPE.TREASURE_BOX_TEX:
				// Appended in request order; GetTresureBoxTexture later finds textures by name, so
				// the order does not matter.
				m_treasureBoxTextureList.Add(texList[i]);
				break;
			case TEXTURE_TYPE.DESIGNED_PANEL_BG_TEX:
				m_designedPanelBGTexture = texList[i];
				break;
			case TEXTURE_TYPE.OTHER_TEX:
			{
				// Keyed by name without directory or extension; a repeated name keeps its first
				// texture.
				string fileName = Path.GetFileNameWithoutExtension(texList[i].name);
				if( !m_otherTexture.ContainsKey(fileName) )
				{
					m_otherTexture.Add(fileName, texList[i]);
				}
			}
				break;
			case TEXTURE_TYPE.TALKINBATTLE_TEX:
			{
				// Talk textures go to the talk data itself in request order: for each contents
				// entry, the image comes before the info image.
				TalkInBattleData talkData = gm.GetTalkInBattleData();
				if( talkData != null )
				{
					talkData.AddTexture(texList[i]);
				}
			}
				break;
			default:
				break;
			}
		}

		// Reached after every requested texture has been placed.
		m_isDownloadTextureSucceeded = true;
		FinishAllDownload();
	}

	/// <summary>
	/// ドロップアイテム取得の演出の利用テクスチャ取得
	/// </summary>
	void GetEventDropItemTextureList(ref List<string> _textureList, ref List<int> _textureTypeList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		
		QuestData data = gm.GetCurrentQuestData();
		if(data == null){ return; }
		
		// ドロップ演出に表示するかどうか
		if(!gm.IsEventDropUiDraw()) { return ; }
		
		// Names get ".png" appended and no folder, so "drop01" requests "drop01.png".
		if(!string.IsNullOrEmpty(data.DropIconTexture))
		{
			_textureList.Add(data.DropIconTexture+".png");
			_textureTypeList.Add(((int)TEXTURE_TYPE.DROP_ICON_TEX));
		}
		if(!string.IsNullOrEmpty(data.DropTreasureTexture))
		{
			_textureList.Add(data.DropTreasureTexture + ".png");
			_textureTypeList.Add(((int)TEXTURE_TYPE.TREASURE_TEX));
		}
	}
	
	/// <summary>
	/// ゲノムパネル, サポーターの利用テクスチャ取得
	/// </summary>
	void GetGenrePanelSupporterTextureList(ref List<string> _textureList, ref List<int> _textureTypeList, QuestData _questData)
	{
		if(_questData == null){ return; }
		if(_questData.supporterList == null || _questData.supporterList.Count <= 0){ return; }

		// For each supporter the panel image comes before the background. The callback walks each
		// kind with its own cursor, so only the order within a kind matters. Every supporter must
		// have battleAction set.
		foreach(SupporterData supporter in _questData.supporterList)
		{
			if( !string.IsNullOrEmpty(supporter.battleAction.panelImg) ) 
			{
				_textureList.Add("supporter/"+supporter.battleAction.panelImg+".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.SUPPORTER_PANEL_TEX));
			}
			
			if(!string.IsNullOrEmpty(supporter.battleAction.panelBgImg))
			{
				_textureList.Add("supporter/"+supporter.battleAction.panelBgImg+".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.SUPPORTER_PANEL_BG_TEX));
			}
		}
	}
	
	/// <summary>
	/// タイムアタックの利用テクスチャ取得
	/// </summary>
	void GetTimeAttackTextureList(ref List<string> _textureList, ref List<int> _textureTypeList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		TimeAttackQuestData timeAttackData = gm.GetTimeAttackData();
		if( timeAttackData == null ){
			return;
		}

		// Example: a rank with charaImage "c1" and rankImage "r1" adds "event/timeAttack/c1.png"
		// and then "event/grade/r1.png".
		foreach( TimeAttackQuestData.TimeAttackRankInfo rankInfo in timeAttackData.rankInfoList )
		{
			if( !string.IsNullOrEmpty(rankInfo.charaImage) )
			{
				_textureList.Add("event/timeAttack/" + rankInfo.charaImage + ".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.TIMEATTACK_CHARA_TEX));
			}
			
			if( !string.IsNullOrEmpty(rankInfo.rankImage) )
			{
				_textureList.Add("event/grade/" + rankInfo.rankImage + ".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.TIMEATTACK_RANK_TEX));
			}
		}
	}

	void GetOverKillTextureList(ref List<string> _textureList, ref List<int> _textureTypeList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		OverKillQuestData overKillData = gm.GetOverKillQuestData();
		if(overKillData == null){
			return;
		}
		
		// Uses the same folders as time attack; the OVERKILL tags keep these textures apart in the
		// callback.
		for(int i = 0, cnt = overKillData.RankInfoList.Count; i < cnt; ++i )
		{
			OverKillQuestData.OverKillRankInfo rankInfo = overKillData.RankInfoList[i];
			if(string.IsNullOrEmpty(rankInfo.charaImage) == false)
			{
				_textureList.Add(string.Format("event/timeAttack/{0}.png", rankInfo.charaImage));
				_textureTypeList.Add((int)TEXTURE_TYPE.OVERKILL_CHARA_TEX);
			}

			if(string.IsNullOrEmpty(rankInfo.rankImage) == false)
			{
				_textureList.Add(string.Format("event/grade/{0}.png", rankInfo.rankImage));
				_textureTypeList.Add((int)TEXTURE_TYPE.OVERKILL_RANK_TEX);
			}
		}
	}

	/// <summary>
	/// スコアアタックの利用テクスチャ取得
	/// </summary>
	void GetScoreAttackTextureList(ref List<string> _textureList, ref List<int> _textureTypeList)
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm == null){
			return;
		}	
		ScoreAttackQuestData scoreAttackData = gm.GetScoreAttackQuestData();
		if( scoreAttackData == null )
		{
			return;
		}
		
		foreach( ScoreAttackQuestData.ScoreAttackRankInfo rankInfo in scoreAttackData.rankInfoList )
		{
			if( !string.IsNullOrEmpty(rankInfo.charaImageUp) )
			{
				_textureList.Add("event/timeAttack/" + rankInfo.charaImageUp + ".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.SCOREATTACK_UP_CHARA_TEX));
			}
			
			if( !string.IsNullOrEmpty(rankInfo.charaImageDown) )
			{
				_textureList.Add("event/timeAttack/" + rankInfo.charaImageDown + ".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.SCOREATTACK_DOWN_CHARA_TEX));
			}
			
			if( !string.IsNullOrEmpty(rankInfo.rankImage) )
			{
				_textureList.Add("event/grade/" + rankInfo.rankImage + ".png");
				_textureTypeList.Add(((int)TEXTURE_TYPE.SCOREATTACK_RANK_TEX));
			}
		}
		
		// The background is added once, after all ranks.
		if( !string.IsNullOrEmpty(scoreAttackData.bgImage) )
		{
			_textureList.Add("event/timeAttack/" + scoreAttackData.bgImage + ".png");
			_textureTypeList.Add(((int)TEXTURE_TYPE.SCOREATTACK_BG_TEX));
		}
	}
	
	/// <summary>
	/// ゲノム・ジャンルの利用テクスチャ取得
	/// </summary>
	void GetGenrePanelTextureList(ref List<string> dlList, ref List<int> _uiTypeList)
	{
		// Unlike most gatherers, this checks EL_Singleton.IsValid first and returns when no
		// GameManager exists.
		if( !EL_Singleton<GameManager>.IsValid() ) { return ; }
		
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		ExGenrePanelData data = gm.GetExGenrePanelData();
		if( data == null || data.exGenrePanelInfoList == null)
		{
			return ;
		}
		
		for(int i = 0; i < data.exGenrePanelInfoList.Count; i++)
		{
			if( string.IsNullOrEmpty(data.exGenrePanelInfoList[i].TexturePath) ) { continue; }
			// Entries with no texture path are skipped here and by the genre cursor in the
			// callback, which keeps both in step.
			dlList.Add( "quest/quizGenre/" + data.exGenrePanelInfoList[i].TexturePath + ".png" );
			_uiTypeList.Add((int)TEXTURE_TYPE.GENRE_PANEL_SPRITE);
		}
	}

	void GetTreasureBoxTextureList(List<string> downloadList, List<int> downloadTypeList)
	{
		List<TreasureBoxData> treasureBoxList = EL_Singleton<GameManager>.I.TreasureBoxDataList;
		if (treasureBoxList == null || treasureBoxList.Count <= 0) return;

		// Distinct texture names only: three boxes sharing "gold" request
		// "quest/treasureBox/gold.png" once, and GetTresureBoxTexture finds it by name for all
		// three.
		HashSet<string> textureHash = new HashSet<string>();
		
		for(int i = 0; i < treasureBoxList.Count; i++) {
			if (string.IsNullOrEmpty(treasureBoxList[i].textureName)) continue;
			textureHash.Add(treasureBoxList[i].textureName);
		}

		var textureList = textureHash.ToList();
		for(int i = 0; i < textureList.Count; i++) {
			downloadList.Add("quest/treasureBox/" + textureList[i] + ".png");
			downloadTypeList.Add((int)TEXTURE_TYPE.TREASURE_BOX_TEX);
		}
	}

	void GetDesignedPanelBGTextureList(List<string> _textureList, List<int> _textureTypeList) {
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if (gm == null) {
			return;
		}
		string fileName = string.Empty;

		CollectPieceOfWishQuestData cpow = gm.GetCollectPieceOfWishQuestData();
		if (cpow != null) 
			fileName = cpow.panelBgImage;

		// Whenever various-piece data exists, its value replaces the wish value, even if it is
		// empty. With "bgA" and "bgB" the request is "supporter/bgB.png".
		CollectVariousPieceQuestData cpvq = gm.GetCollectVariousPieceQuestData();
		if (cpvq != null)
			fileName = cpvq.panelBgImage;

		if (string.IsNullOrEmpty(fileName) == false) {
			var path = new StringBuilder();
			path.Append("supporter/");
			path.Append(fileName);
			path.Append(".png");
			_textureList.Add(path.ToString());
			_textureTypeList.Add((int)TEXTURE_TYPE.DESIGNED_PANEL_BG_TEX);
		}
	}

	void GetEventDataTexture(List<string> downloadList, List<int> downloadTypeList) {
		QuestStepEventInfo stepEventInfo = EL_Singleton<GameManager>.I.GetCurrentQuestEventInfo();
		if (stepEventInfo == null) {
			return;
		}
		Consts.EVENT_AREA_TYPE _eventAreaType = stepEventInfo.eventAreaType;
		Consts.EVENT_DUNGEON_PLAY_TYPE playType = stepEventInfo.eventDungeonPlayType;
		// Only CPC steps add textures: the icon and the button on and off images under supporter/,
		// tagged OTHER_TEX and later looked up by file name.
		switch (playType) {
		case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
		{
			EventData_CPC data = stepEventInfo.eventData as EventData_CPC;
			if (data != null) {
				System.Action<string> addList 
				= (imageName) => {
					if (string.IsNullOrEmpty(imageName)) return;
					downloadList.Add("supporter/" + imageName + ".png");
					downloadTypeList.Add((int)TEXTURE_TYPE.OTHER_TEX);
				};
				
				addList(data.iconImgName);
				addList(data.buttonOnImgName);
				addList(data.buttonOffImgName);
			}
		}
			break;
		default:
			break;
		}
	}

	/// <summary>
	///  戦闘時会話の利用テクスチャ取得
	/// </summary>
	void GetTalkInBattleTextureList(ref List<string> dlList, ref List<int> _uiTypeList)
	{
		if( !EL_Singleton<GameManager>.IsValid() ) { return ; }
		
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		TalkInBattleData data = gm.GetTalkInBattleData();
		if( data == null || data.InfoList == null)
		{
			return ;
		}
		for (int i = 0; i < data.InfoList.Count; i++) {
			TalkInBattleInfoData info = data.InfoList[i];
			if (info.ContentsList == null) continue;
			for (int j = 0; j < info.ContentsList.Count; j++) {
				TalkInBattleContentsData model = info.ContentsList[j];
				if (!string.IsNullOrEmpty(model.imgFilePath))
				{
					// Paths are used exactly as stored, with no folder or extension added.
					dlList.Add(model.imgFilePath);
					_uiTypeList.Add((int)TEXTURE_TYPE.TALKINBATTLE_TEX);
				}
				if (!string.IsNullOrEmpty(model.infoImgFilePath))
				{
					dlList.Add(model.infoImgFilePath);
					_uiTypeList.Add((int)TEXTURE_TYPE.TALKINBATTLE_TEX);
				}
			}
		}
	}

	/// <summary>
	/// バトル画面のテクスチャダウンロードが必要か
	/// </summary>
	/// <returns></returns>
	public bool IsNecessaryDownloadTexture()
	{
		//更新フラグとリソースの有無
		if( m_eventDropUITexture != null ) return false ;
		if( m_supporterPanelBgUITexture != null || m_supporterPanelBgUITexture != null ) return false ;
		if( m_timeAttackCharaTexture != null || m_timeAttackRankTexture != null ) return false;
		
		// Any checked container being set counts as textures already present.
		// OnCompleteDownloadlTexture creates them all together, so after one successful texture
		// callback this stays false until they are null again.
		return true;
	}
	
	/// <summary>
	/// ダウンロードしたテクスチャの解放
	/// </summary>
	public void ReleaseAllTexture()
	{
		// ドロップアイテム
		if( m_eventDropUITexture != null ) { 
			// Each container is handed by ref to Utils.DestroyTexture. Textures given to
			// TalkInBattleData are not destroyed here, and m_otherTexture holds the CPC images.
			Utils.DestroyTexture( ref m_eventDropUITexture ); 
		}
		
		// サポータパネル
		if( m_supporterPanelUITexture != null ) { 
			Utils.DestroyTexture( ref m_supporterPanelUITexture ); 
		}
		
		// サポータパネル背景
		if( m_supporterPanelBgUITexture != null ) { 
			Utils.DestroyTexture( ref m_supporterPanelBgUITexture ); 
		}
		
		// タイムアタックのキャラ絵
		if( m_timeAttackCharaTexture != null ) { 
			Utils.DestroyTexture( ref m_timeAttackCharaTexture ); 
		}
		
		// タイムアタックのランク絵
		if( m_timeAttackRankTexture != null ) { 
			Utils.DestroyTexture( ref m_timeAttackRankTexture ); 
		}

		// オーバーキル用のキャラ絵
		Utils.DestroyTexture(ref m_overKillCharaTexture);

		// オーバーキル用のランク絵
		Utils.DestroyTexture(ref m_overKillRankTexture);
		
		// ジャンルパネル
		if( m_newGenrePanelTextureList != null ) { 
			Utils.DestroyTexture( ref m_newGenrePanelTextureList ); 
		}
		
		// スコアアタック上方修正のキャラ絵
		Utils.DestroyTexture( ref m_scoreAttackUpCharaTexture );
		
		// スコアアタック下方修正のキャラ絵
		Utils.DestroyTexture( ref m_scoreAttackDownCharaTexture );
		
		// スコアアタックのランク絵
		Utils.DestroyTexture( ref m_scoreAttackRankTexture );
		
		// スコアアタックの背景
		Utils.DestroyTexture( ref m_scoreAttackBGTexture );

		//宝箱のテクスチャ
		Utils.DestroyTexture(ref m_treasureBoxTextureList);

		//比較対象デザインパネルの背景テクスチャ
		Utils.DestroyTexture(ref m_designedPanelBGTexture);

		//会話システムのテクスチャ 
		Utils.DestroyTexture(ref m_otherTexture);
	}

#endregion	//Method
}
