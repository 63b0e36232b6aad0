/*
 * Builds the vote-result screen from the VoteEvData held by GameManager. SetupAsync starts the
 * effect asset-bundle download and, in parallel, a chain of image requests. Each step of the chain
 * starts from the previous step's callback: title images, then left face icons, then right face
 * icons. A network error offers a retry of that same step or sends the game to the FATAL scene.
 * Once both rank lists are filled, a coroutine waits for the bundle flag, instantiates the result
 * object, picks the FIRST_EFFECT or NORMAL presentation and calls the caller's completion action.
 * VoteResultEffAudioCtrl, added to the instantiated effect, scales each child AudioSource by the
 * player's volume settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

//投票結果シーン
public class VoteResult : MonoBehaviour
{
	/// <summary>
	/// Index into voteInfoList and into the title texture array, so both need at least two
	/// elements: the first is the left side and the second the right.
	/// </summary>
	public const int TARGET_LEFT = 0;
	public const int TARGET_RIGHT = 1;
	
	/// <summary>
	/// Stays NONE until the bundle wait ends; FIRST_EFFECT or NORMAL then decides whether the
	/// effect manager or the rank animation presents the result.
	/// </summary>
	public enum STATE
	{
		NONE,
		NORMAL,
		FIRST_EFFECT,
	}
	
	[SerializeField] private exSprite m_rankingTitle_L;
	[SerializeField] private exSprite m_rankingTitle_R;
	/// <summary>
	/// Slots are filled by index from the ranking rows. PlayRankAppearAnime touches indices 0 to 2,
	/// so each array needs at least three elements.
	/// </summary>
	[SerializeField] private VoteRankingItem[] m_rankListL;
	[SerializeField] private VoteRankingItem[] m_rankListR;
	[SerializeField] private GameObject m_schoolBadge_L;		//学バッジL
	[SerializeField] private GameObject m_schoolBadge_R;		//学バッジR
	[SerializeField] private GameObject m_titleRoot;			//ランキングタイトルObj
	[SerializeField] private VoteEffectManager m_voteEffectManager;	//演出管理クラス
	/// <summary>
	/// Hidden when the first-view effect starts.
	/// </summary>
	[SerializeField] private GameObject m_resultElement;
	
	private STATE m_state = STATE.NONE;
	/// <summary>
	/// Set by SetupAsync and invoked at the end of the bundle wait that follows the right-hand
	/// face-icon download.
	/// </summary>
	private Action m_onEndDownload;		//ダウンロード完了時イベント
	private VoteEvData m_voteEvData = null;	//投票情報
	/// <summary>
	/// Set in the bundle callback's finally block, so it also turns true when loading fails;
	/// WaitEndDownloadBundle polls it.
	/// </summary>
	private bool m_isEndDownloadBundle = false;	//AssetBundle取得完了フラグ
	//AssetBundle
	private ResourceHolder m_downloadBundle = null;
	/// <summary>
	/// Stays null when the bundle fails validation, which makes InstantiateVoteResultObj and
	/// ShowRankingTitle do nothing.
	/// </summary>
	private UnityEngine.Object m_bundleRes = null;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void SetupAsync( Action onEndSetup )
	{
		// Without VoteEvData the method returns before any request is made, and onEndSetup is then
		// never called.
		var data = EL_Singleton<GameManager>.GetInstance().VoteEvData;
		if( null == data )
		{
			return;
		}
		
		// The contest's bgmId is cast directly to the BGM enum.
		EL_Singleton<SoundManager>.GetInstance().PlayBgm( (SoundManager.BGM)data.contestInfo.bgmId );
		
		m_onEndDownload = onEndSetup;
		m_voteEvData = data;
		// Both requests start at once. The image chain ends by waiting on the bundle flag, so it
		// does not matter which one finishes first.
		RequestDownloadBundle();
		RequestDownloadImage();
	}
	/// <summary>
	/// AssetBundleダウンロード要求
	/// </summary>
	private void RequestDownloadBundle()
	{
		var stageData = EL_Singleton<GameManager>.GetInstance().SpecialStageData;
		Dictionary<string,int> name_version_pair = new Dictionary<string,int>();
		// Only the special stage's asset is requested, at version 1.
		// StartDownloadEffectActAssetBundle adds the "voevm_" prefix, which is why the lookup key
		// below carries it too.
		name_version_pair.Add( stageData.assetName, 1 );
		VoteUtils.StartDownloadEffectActAssetBundle( name_version_pair,
		(loadedResourceList) => {
			//assetbundleをロードして取得.
			var key = "voevm_" + stageData.assetName;
			try
			{
				// Any exception, whether from validation or from a missing key, is swallowed. The
				// bundle fields keep their previous values (null on the first run), and the result
				// object is then skipped.
				PvnOlyUtils.ValidateAssetBundleWithException( key,loadedResourceList );
				m_downloadBundle = loadedResourceList[key];
				m_bundleRes = m_downloadBundle.Resource;
			}
			catch( System.Exception )
			{}
			finally
			{
				m_isEndDownloadBundle = true;
			}
		} );
	}
	
	private void RequestDownloadImage()
	{
		var data = m_voteEvData;
		
		//画像パス取得.
		List<string> imgResUrlList = new List<string>();
		// One title path per vote info, in list order, so texList[0] and texList[1] map to the
		// left and right vote infos.
		foreach( var voteInfo in data.voteInfoList )
		{
			imgResUrlList.Add( VoteUtils.GetImgPath( voteInfo.titleImg ) );
		}
		
		NetworkRequestManager.GetInstance().requestImagesByPath( imgResUrlList.ToArray(), 
		(result, texList) => {
			// A negative result, a null array or an empty array counts as failure. A non-empty but
			// short array passes this check.
			if( (0 > result) || ( null == texList ) || ( 0 >= texList.Length ) )
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
							DialogManager.NetworkErrorType.RETRY_OR_QUIT,
							result,
							(ret) => {
								// Dialog answer 1 reruns this whole title request; any other
								// answer goes to the FATAL scene.
								if( 1 == ret )
								{
									RequestDownloadImage();
								}else
								{
									EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
								}
							}, 0 );
				return;
			}
			
			m_rankingTitle_L.renderer.material.mainTexture = texList[ TARGET_LEFT ];
			m_rankingTitle_R.renderer.material.mainTexture = texList[ TARGET_RIGHT ];
			
			//結果キャラ画像のダウンロード.
			RequestDownloadFaceIconImages( m_voteEvData.voteInfoList[ TARGET_LEFT ], TARGET_LEFT );
		} );
	}
	/// <summary>
	/// キャラ画像ダウンロード要求
	/// </summary>
	/// <param name="voteInfo">Vote info.</param>
	/// <param name="targetType">左右どちちらの表示をするか. TARGET_LEFT, TARGET_RIGHT</param>
	private void RequestDownloadFaceIconImages( VoteEvData.VoteInfo voteInfo, int targetType )
	{
		// Characters without a face icon are left out of the path array.
		string[] imgFileNameArray = MakeCharaFaceImgPathArray( voteInfo );
		
		//顔画像のリクエスト.
		NetworkRequestManager.GetInstance().requestImagesByPath( imgFileNameArray,
			(int result, Texture2D[] texList) => {
				if( (0 > result) || 
					( null == texList ) || ( 0 >= texList.Length ) )
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
						DialogManager.NetworkErrorType.RETRY_OR_QUIT,
						result,
						(ret) => {
							if( 1 == ret )
							{
								// Retries with the same vote info and side, so the left/right
								// chain resumes where it failed.
								RequestDownloadFaceIconImages( voteInfo, targetType );
							}else
							{
								EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
							}
						}, 0 );
					return;
				}
				
				//ランキングリスト情報の用意.
				if( TARGET_LEFT == targetType )
				{
					// The right-side request starts only from here, so the right list is never
					// filled before the left one has succeeded.
					PrepareRankingItemList( m_rankListL, voteInfo, texList );
					
					//右側も生成.
					RequestDownloadFaceIconImages( m_voteEvData.voteInfoList[ TARGET_RIGHT ], TARGET_RIGHT );
				}else
				{
					// Right side done. From here both lists are complete, so visibility, the
					// bundle wait and the completion action all run on this path only.
					PrepareRankingItemList( m_rankListR, voteInfo, texList );
					
					//４位以下がいるかを確認.
					ShowRankingInfo( m_rankListL, m_schoolBadge_L );
					ShowRankingInfo( m_rankListR, m_schoolBadge_R );
					
					// Polls once per frame on this MonoBehaviour until the bundle flag is set,
					// which also happens when the bundle failed.
					StartCoroutine( WaitEndDownloadBundle( () => {
					//演出を再生するかを確認.
					if( m_isEndDownloadBundle )
					{
						// Returns early when no result object exists yet. The object is created on
						// the next line, so this first call only places a title that already
						// exists.
						ShowRankingTitle();
						//リザルトオブジェクト生成
						InstantiateVoteResultObj();
						
						if( null == m_voteEvData )
						{
							m_voteEvData = EL_Singleton<GameManager>.GetInstance().VoteEvData;
						}
						
						// A true firstViewFlg selects FIRST_EFFECT and sets up the effect manager;
						// false selects NORMAL and starts the rank animation.
						if( m_voteEvData.firstViewFlg )
						{
							//演出あり
							ChangeState( STATE.FIRST_EFFECT );
							
							if( null != m_voteEffectManager )
							{
								m_voteEffectManager.Setup();
							}
						}else
						{
							//通常出現演出
							ChangeState( STATE.NORMAL );
							PlayRankAppearAnime();
							ShowRankingTitle();
						}
					}
					
					// In FIRST_EFFECT the normal result element is hidden and the effect manager's
					// first action starts. In NORMAL nothing in this block runs.
					if( STATE.FIRST_EFFECT == m_state )
					{
						m_resultElement.SetActive( false );
						m_voteEffectManager.StartFirstAction();
					}
					
					//終了イベント呼び出し
					m_onEndDownload.Invoke();
					} ) );
				}
			} );
	}
	
	/// <summary>
	/// Builds one entry image path per ranking row whose character has a face icon. Example: rows
	/// for characters 10, 20 and 30, where 20 has no entry, give two paths.
	/// </summary>
	private string[] MakeCharaFaceImgPathArray( VoteEvData.VoteInfo voteInfo )
	{
		List<VoteEvData.RankingInfo> rankingInfoList = voteInfo.rankingInfoList;
		int rankCount = rankingInfoList.Count;
		List<string> imgFileNameList = new List<string>();
		
		for( int i=0; i<rankCount; ++i )
		{
			string imgFileName = SearchFaceIconImageName( voteInfo, rankingInfoList[ i ].charaId );
			if( !string.IsNullOrEmpty( imgFileName ) )
			{
				imgFileNameList.Add( VoteUtils.GetEntryImgPath( imgFileName ) );
			}
		}
		
		return imgFileNameList.ToArray();
	}
	
	/// <summary>
	/// Returns the matching entry's faceIcon, or null when no entry has this id.
	/// </summary>
	private string SearchFaceIconImageName( VoteEvData.VoteInfo voteInfo, int charaId )
	{
		var entryInfo = SearchEntryInfo( voteInfo,charaId );
		if( null != entryInfo )
		{
			return entryInfo.faceIcon;
		}
		return null;
	}
	
	/// <summary>
	/// Linear scan; the first entry with a matching id wins.
	/// </summary>
	private VoteEvData.EntryInfo SearchEntryInfo( VoteEvData.VoteInfo voteInfo, int charaId )
	{
		foreach( var entryInfo in voteInfo.entryInfoList )
		{
			if( entryInfo.id == charaId )
			{
				return entryInfo;
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Fills up to the smaller of the texture count and the slot count. Example: 5 textures and 3
	/// slots set up slots 0 to 2 only. Slot i gets texture i plus the name, votes and rank of
	/// ranking row i. A row with no matching entry leaves slot i untouched.
	/// </summary>
	private void PrepareRankingItemList( VoteRankingItem[] rankItemList, VoteEvData.VoteInfo voteInfo, Texture2D[] textureList )
	{
		int imgCount = textureList.Length;
		for( int i=0; (i<imgCount) && (i<rankItemList.Length); ++i )
		{
			var info = voteInfo.rankingInfoList[i];
			var entryInfo = SearchEntryInfo( voteInfo, info.charaId );
			if( null != entryInfo )
			{
				rankItemList[i].SetupInfo( textureList[i],
											entryInfo.shortName,
											info.totalVoteCount,
											info.rank );
			}
		}
	}
	
	private void ChangeState( STATE state )
	{
		m_state = state;
	}
	
	/// <summary>
	/// Yields null, so the flag is checked once per frame.
	/// </summary>
	private System.Collections.IEnumerator WaitEndDownloadBundle( Action onEnd )
	{
		while( !m_isEndDownloadBundle )
		{
			yield return null;
		}
		onEnd();
	}
	
	/// <summary>
	/// Shows slots that have info, hides the others and skips null slots. The badge is activated
	/// when 6 or fewer slots are valid: 3 valid shows it, while 7 leaves it in its current state,
	/// since nothing here deactivates it.
	/// </summary>
	private void ShowRankingInfo( VoteRankingItem[] rankItemList, GameObject budgeObj )
	{
		int validCount = 0;
		foreach( var item in rankItemList )
		{
			if( ( null != item ) && item.HasInfo )
			{
				item.gameObject.SetActive( true );
				validCount += 1;
			}else if( null != item )
			{
				item.gameObject.SetActive( false );
			}
		}
		
		if( 6 >= validCount )
		{
			budgeObj.SetActive( true );
		}
	}
	
	/// <summary>
	/// Set by InstantiateVoteResultObj; stays null when no bundle resource was loaded.
	/// </summary>
	public GameObject VoteResultObj { get; private set; }
	public GameObject VoteResultRankTitle { get; private set; }
	public GameObject VoteResultEffect { get; private set; }
	public GameObject ResultElement { get { return m_resultElement; } }
	/// <summary>
	/// Settable from outside. InstantiateVoteResultObj instantiates whatever value is held when it
	/// runs.
	/// </summary>
	public UnityEngine.Object BundleRes { get { return m_bundleRes; } set { m_bundleRes = value; } }
	/// <summary>
	/// 投票授賞式リザルトObject生成
	/// </summary>
	private void InstantiateVoteResultObj()
	{
		if( null == m_bundleRes )
		{
			return;
		}
		
		// Placed under this object with unit scale and zero offset. The prefab must contain
		// children named VoteResultRankTitle and VoteResultEffect, because Transform.Find returns
		// null otherwise and the following .gameObject access throws.
		VoteResultObj = (GameObject)Instantiate( m_bundleRes );
		VoteResultObj.transform.parent = gameObject.transform;
		VoteResultObj.transform.localScale = Vector3.one;
		VoteResultObj.transform.localPosition = Vector3.zero;
		VoteResultRankTitle = VoteResultObj.transform.Find( "VoteResultRankTitle" ).gameObject;
		VoteResultEffect = VoteResultObj.transform.Find( "VoteResultEffect" ).gameObject;
		// Its Awake runs at once, while its Start, which adjusts the volumes, runs later.
		VoteResultEffect.AddComponent<VoteResultEffAudioCtrl>();
	}
	
	public void ShowRankingTitle()
	{
		if( null == VoteResultRankTitle )
		{
			return;
		}
		
		// Moves the title out of the result object into m_titleRoot, at unit scale and the origin.
		// Calling this again repeats the same placement.
		VoteResultRankTitle.transform.parent = m_titleRoot.transform;
		VoteResultRankTitle.transform.localScale = Vector3.one;
		VoteResultRankTitle.transform.localPosition = Vector3.zero;
		VoteResultRankTitle.SetActive( true );
	}
	
	/// <summary>
	/// ランキング表示のアニメーション.
	/// </summary>
	public void PlayRankAppearAnime()
	{
		//１～３位だけアニメーションする
		for( int i=0; i<3; ++i )
		{
			// Each row starts at zero height and grows to full height in 0.2 s. The delays are
			// 0.2, 0.4 and 0.6 s for i = 0, 1 and 2 on both sides. When a row finishes, iTween
			// calls PlayRankDecolationL or PlayRankDecolationR on this gameObject with i.
			var item = m_rankListL[i];
			item.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
			iTween.ScaleTo( item.gameObject, iTween.Hash( "y",1.0f, "delay",(i * 0.2f) + 0.2f, "time",0.2f, 
											"oncompletetarget",gameObject, "oncomplete", "PlayRankDecolationL", "oncompleteparams", i ) );
			
			item = m_rankListR[i];
			item.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
			iTween.ScaleTo( item.gameObject, iTween.Hash( "y",1.0f, "delay",(i * 0.2f) + 0.2f, "time",0.2f,
											"oncompletetarget",gameObject, "oncomplete", "PlayRankDecolationR", "oncompleteparams", i ) );
		}
	}
	
	private void PlayRankDecolationL( int rank )
	{
		// rank is the list index passed by iTween, not the rank value. The prefab name uses the
		// row's rank value: a value of 2 loads "Vote_eff_Ranking02". The effect goes under the
		// row's child named "Rank", and index 0 also gets the frame prefab at local z -1.
		if( 0 > rank )
		{
			return;
		}
		
		var voteInfo = m_voteEvData.voteInfoList[ TARGET_LEFT ];
		string assetPath = "Prefabs/Event/Vote/Vote_eff_Ranking0" + voteInfo.rankingInfoList[rank].rank.ToString();
		GameObject eff = (GameObject)Instantiate( Resources.Load( assetPath ) );
		eff.transform.parent = m_rankListL[rank].transform.FindChild( "Rank" );
		eff.transform.localPosition = Vector3.zero;
		
		if( 0 == rank )
		{
			//１位
			GameObject frame = (GameObject)Instantiate( Resources.Load( "Prefabs/Event/Vote/Vote_eff_RankingFrame" ) );
			frame.transform.parent = m_rankListL[rank].gameObject.transform;
			frame.transform.localPosition = new Vector3( 0f, 0f, -1f );
		}
	}
	
	private void PlayRankDecolationR( int rank )
	{
		// Mirrors PlayRankDecolationL for the right list, using voteInfoList[TARGET_RIGHT].
		if( 0 > rank )
		{
			return;
		}
		
		var voteInfo = m_voteEvData.voteInfoList[ TARGET_RIGHT ];
		string assetPath = "Prefabs/Event/Vote/Vote_eff_Ranking0" + voteInfo.rankingInfoList[rank].rank.ToString();
		GameObject eff = (GameObject)Instantiate( Resources.Load( assetPath ) );
		eff.transform.parent = m_rankListR[rank].transform.FindChild( "Rank" );
		eff.transform.localPosition = Vector3.zero;
		
		if( 0 == rank )
		{
			//１位
			GameObject frame = (GameObject)Instantiate( Resources.Load( "Prefabs/Event/Vote/Vote_eff_RankingFrame" ) );
			frame.transform.parent = m_rankListR[rank].gameObject.transform;
			frame.transform.localPosition = new Vector3( 0f, 0f, -1f );
		}
	}
	
	
	private void OnBackButton( EX2D_Button button )
	{
		// Goes to the event quest area recorded as current, or to WORLD when none is recorded.
		AreaData currentAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
		if( null == currentAreaData )
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		}

		EL_Singleton<GameManager>.GetInstance().SetNextAreaData( currentAreaData );
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_QUEST_AREA);
	}
}

/// <summary>
/// Scales the volume of every child AudioSource once, by a player volume setting chosen from the
/// source's name.
/// </summary>
public class VoteResultEffAudioCtrl : MonoBehaviour
{
    /// <summary>
    /// Matched with StartsWith on the AudioSource's GameObject name. Voice is tested before BGM,
    /// and every other source counts as SE.
    /// </summary>
    public const string PREFIX_BGM_OBJECT   = "BGM";
    public const string PREFIX_VOICE_OBJECT = "Voice";

    private AudioSource[] m_audioSourceArray  = null;
    /// <summary>
    /// Ensures the multiplication in AdjustVolume happens only once.
    /// </summary>
    private bool m_isAdjustedVolume;
    private bool m_isSetupSETimeScalePitch = false; // SEのAudioSourceにAudioSourceTimeScalePitchを追加するかのフラグ    

    public AudioSource[] AudioSourceArray { get { return m_audioSourceArray; } }
    /// <summary>
    /// Reset to false in Awake; to take effect it must be set after AddComponent and before Start
    /// runs.
    /// </summary>
    public bool AsBattleVoice { get; set; }
    public bool IsSetupSETimeScalePitch { get { return m_isSetupSETimeScalePitch; } set { m_isSetupSETimeScalePitch = value; } }

    private void Awake()
    {
        AsBattleVoice = false;
    }

    private void Start()
    {
        AdjustVolume();
    }

    /// <summary>
    /// Multiplies each source's own volume by a config value clamped to 0..1. Example: an authored
    /// 0.8 with an SE config of 0.5 gives 0.4, and a config of 1.7 counts as 1. When PlayersStatus
    /// is null the flag stays false, so a later call can still adjust.
    /// </summary>
    public void AdjustVolume()
    {
        if (m_isAdjustedVolume)
        {
            return;
        }

        var playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
        if (null == playersStatus)
        {
            return;
        }

        float volumeSe = playersStatus.GetConfigStatus_SEVoluem();
        volumeSe = Mathf.Clamp(volumeSe, 0, 1);

        float volumeVoice = playersStatus.GetConfigStatus_VOICEVoluem();
        volumeVoice = Mathf.Clamp(volumeVoice, 0, 1);

        float volumeBgm = playersStatus.GetConfigStatus_BGMVoluem();
        volumeBgm = Mathf.Clamp(volumeBgm, 0, 1);

        // With AsBattleVoice set, voice volume is kept only when the setting returns 0; any other
        // value mutes voices.
        if (AsBattleVoice)
        {
            var battleVoice = EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BATTLEVOICE();
            var isEnableBattleVoice = battleVoice == 0;
            volumeVoice = isEnableBattleVoice ? volumeVoice : 0f;
        }

        // Includes inactive children and is cached for ForceMute.
        m_audioSourceArray = transform.GetComponentsInChildren<AudioSource>(true);
        for (int i = 0; i < m_audioSourceArray.Length; i++)
        {
            AudioSource audio = m_audioSourceArray[i];
            if (audio.name.StartsWith(PREFIX_VOICE_OBJECT))
            {
                audio.volume *= volumeVoice;
            }
            else if (audio.name.StartsWith(PREFIX_BGM_OBJECT))
            {
                audio.volume *= volumeBgm;
            }
            else
            {
                audio.volume *= volumeSe;

                // Only SE sources get the pitch component, and only when the flag was set before
                // this runs.
                if (m_isSetupSETimeScalePitch)
                {
                    audio.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                }
            }
        }

        m_isAdjustedVolume = true;
    }

    /// <summary>
    /// Zeroes every source, inactive ones included. m_isAdjustedVolume is not touched, but a later
    /// AdjustVolume multiplies 0 and so keeps the sources silent.
    /// </summary>
    public void ForceMute()
    {
        if (m_audioSourceArray == null)
        {
            m_audioSourceArray = transform.GetComponentsInChildren<AudioSource>(true);
        }

        for (int i = 0; i < m_audioSourceArray.Length; i++)
        {
            AudioSource audio = m_audioSourceArray[i];
            audio.volume = 0f;
        }

    }
}
