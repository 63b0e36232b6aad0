/*
 * Collects what a battle needs and tracks readiness through the has... flags: the enemy list, the
 * quiz list, and enemy, deck and summon images. checkIsReady2Battle requires all of those flags to
 * be true. setBattleEnemyData asks NetworkRequestManager for enemy card images and, outside
 * defence and random three-player battles, for enemy sub-attribute images. The callbacks
 * setEnemyImage and setEnemySubAttrImage count arrivals, and a coroutine waits for both sets
 * before firing the stored completion callback once. Deck and summon images come through the two
 * retrieve methods, whose callbacks count against a shared deck total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleDataManager : EL_Singleton<BattleDataManager>
{
	public bool hasBattleEnemyData = false;
	public bool hasQuizData = false;
	public bool hasEnemyImageData = false;
	/// <summary>
	/// Number of entries in the last enemy list passed to setBattleEnemyData, null entries
	/// included; setEnemyImage compares its per-enemy counter against this.
	/// </summary>
	private int totalEnemyCount = 0;
	/// <summary>
	/// Number of enemies that have an ai with an angryAttr other than -1, which is the number of
	/// sub-attribute images awaited.
	/// </summary>
	private int totalEnemySubImgCount = 0;
	private int imgEnemyCount = 0;
	private int m_SubImgEnemyCount = 0;

	public bool hasDeckImageData = false;
	private int totalUserDeckCount = 0;
	private int imgDeckCount = 0;

	public bool hasSummonImageData = false;
	private int summonImgCount = 0;

	/// <summary>
	/// Each of these two flags marks one image set as finished, and the coroutine waits for both;
	/// m_OnAllImageDLCompleteAct holds the caller's receive callback until then.
	/// </summary>
	private bool m_isFinishDLEnemyImg = false;
	private bool m_isFinishDLEnemySubImg = false;
	private System.Action m_OnAllImageDLCompleteAct;

	public BattleEnemyData battleEnemyData = null;


	public ArrayList quizDataList;

	/// <summary>
	/// Typed copy of the enemy list, used to share one downloaded texture with every enemy of the
	/// same file name; setEnemyImage clears its entries once all images have arrived.
	/// </summary>
	public EnemyData[] m_totalEnemyArray;

	public void Start()
	{
	}

	public void Update()
	{
	}

	/// <summary>
	/// Runs as the singleton's initialization hook and attaches the resource managers to this same
	/// GameObject.
	/// </summary>
	protected override void Initialize()
	{
		gameObject.AddComponent<SupporterResourceManager>();
		gameObject.AddComponent<UnSupporterResourceManager>();
		gameObject.AddComponent<ExAwakeSupporterResourceManager>();
		gameObject.AddComponent<QuizOverrideInfoResourceManager>();
		gameObject.AddComponent<SpotPictureQuizResourceManager>();
	}

	/// <summary>
	/// Resets readiness flags and arrival counters only; totals and the two finish flags are reset
	/// in setBattleEnemyData and the retrieve methods.
	/// </summary>
	public void initBattleDataManager()
	{
		hasBattleEnemyData = false;
		hasQuizData = false;
		hasEnemyImageData = false;
		hasDeckImageData = false;
		hasSummonImageData = false;
		imgEnemyCount = 0;
        m_SubImgEnemyCount = 0;
		imgDeckCount = 0;
		summonImgCount = 0;
	}

	/// <summary>
	/// Only one EnemyData per distinct size-1 image file name is requested. For example, enemies
	/// with names a, a, b produce two requests, and setEnemyImage later copies each texture to
	/// every matching enemy.
	/// </summary>
	public void setBattleEnemyData(ArrayList battleEnemyDataList, NetworkRequestManager.RecieveImage recieveEnemyImage, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{
		// 待ち合わせ初期化
		m_isFinishDLEnemyImg = false;
		m_isFinishDLEnemySubImg = false;
		totalEnemySubImgCount = 0;
		m_SubImgEnemyCount = 0;

		if(battleEnemyDataList != null)
		{
			totalEnemyCount = battleEnemyDataList.Count;
		}

		// ファイル名が重複するEnemyDataを参照しない（画像ダウンロードを減らすため）
		ArrayList imageLoaderTargetDataList = new ArrayList();
		if(battleEnemyDataList != null)
		{
			// 重複チェック用
			List<string> fileNameList = new List<string>();

			// Throws InvalidCastException if any element is not an EnemyData.
			m_totalEnemyArray = (EnemyData[])battleEnemyDataList.ToArray(typeof(EnemyData));

			EnemyData[] enemies = m_totalEnemyArray;

			// An empty list returns here before the coroutine starts or any request is made, so
			// hasBattleEnemyData stays unchanged.
			if(enemies == null || enemies.Length <= 0)
			{
				return;
			}

			for (var i = 0; i < enemies.Length; i++)
			{
				if (enemies[i] == null)
				{
					continue;
				}

				var fileName = enemies[i].GetCardImagePath(1);

				if (String.IsNullOrEmpty(fileName))
				{
					continue;
				}
				
				if (fileNameList.Contains(fileName))
				{
					continue;
				}

				// 未登録の場合は登録する
				fileNameList.Add(fileName);
				imageLoaderTargetDataList.Add(enemies[i]);
			}
		}

		// 画像ロードアクションを開始
		StartCoroutine(WaitCompleteDownloadAllEnemyImg());
		NetworkRequestManager.GetInstance().requestImageData(imageLoaderTargetDataList, 1,
			new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
			new NetworkRequestManager.SetImage(setEnemyImage), recieveEnemyImage, imageRequestDelegate);

        // Sub-attribute images are requested unless a GameManager exists and reports a defence
        // battle or a random three-player battle; with a null list or no GameManager the sub set
        // is marked finished at once.
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // ディフェンス戦かランダム3人戦のときはリクエストしない
        if (battleEnemyDataList != null && gm != null && !gm.IsDefender() && !gm.IsSingle3dBattle())
        {
            // 属性エネミーの無いデータがくるとサブ属性のロードが終らなくなるのでカウントを絞る
            for (int i = 0; i < battleEnemyDataList.Count; i++)
            {
                if (((EnemyData)battleEnemyDataList[i]).ai != null && ((EnemyData)battleEnemyDataList[i]).ai.angryAttr != -1)
                {
                    totalEnemySubImgCount++;
                }
            }

            // 属性のサブアイコン画像を取得
            bool isReq = NetworkRequestManager.GetInstance().requestImageData(battleEnemyDataList, 1,
                new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createEnemySubAttrCardImageRequest),
                new NetworkRequestManager.SetImage(setEnemySubAttrImage), recieveEnemyImage, imageRequestDelegate);

            // A false return means no request was issued, so the sub set is marked finished to
            // keep the coroutine from waiting forever.
            if (!isReq)
            {
                m_isFinishDLEnemySubImg = true;
            }
        }
        else
        {
            // リクエストしない場合はフラグを立てておく
            m_isFinishDLEnemySubImg = true;
        }

		hasBattleEnemyData = true;
	}

	/// <summary>
	/// Polls once per frame until both image sets are finished, then invokes the stored callback
	/// once and clears it so it cannot fire again.
	/// </summary>
	private IEnumerator WaitCompleteDownloadAllEnemyImg()
	{
		while(!(m_isFinishDLEnemyImg && m_isFinishDLEnemySubImg))
		{
			yield return null;
		}
		
		if(m_OnAllImageDLCompleteAct != null)
		{
			m_OnAllImageDLCompleteAct();
			m_OnAllImageDLCompleteAct = null;
		}
	}

	public void setBattleQuizData(ArrayList quizDataList)
	{
		this.quizDataList = quizDataList;
		if (quizDataList == null)
		{
			hasQuizData = false;
		}
		else
		{
			hasQuizData = true;
		}
	}

	/// <summary>
	/// Maps an image file name to its texture so that duplicates within one enemy set reuse the
	/// first texture that arrived.
	/// </summary>
	public Dictionary<string, Texture2D> m_enemyTextureCache;

	 /// <summary>
	 /// Called once per requested image. It adds one to imgEnemyCount for every enemy whose file
	 /// name matches, not once per call. With a, a, b, the callback for a adds 2 and the one for b
	 /// adds 1, so the counter reaches the list length of 3.
	 /// </summary>
	 public void setEnemyImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage)
	{
		// キャッシュがなければ生成する
		if(m_enemyTextureCache == null)
		{
			m_enemyTextureCache = new Dictionary<string, Texture2D>();
		}

		// 賞味のEnemyDataのテクスチャを取得
		EnemyData targetData = (EnemyData)imgData;
		var imageName = targetData.GetCardImagePath(1);
		
		// 取得したテクスチャをキャッシュ
		Texture2D cacheTexture;
		// The first texture stored for a name wins; a later texture for the same name is ignored
		// in favour of the cached one.
		if(m_enemyTextureCache.ContainsKey(imageName))
		{
			cacheTexture = m_enemyTextureCache[imageName];
		}
		else
		{
			cacheTexture = texture;
			m_enemyTextureCache[imageName] = cacheTexture;
		}


		// ファイル名が重複する他のデータにも割り当てる
		EnemyData[] enemies = m_totalEnemyArray;
		for (var i = 0; i < enemies.Length; i++)
		{
			if (enemies[i] == null)
			{
				continue;
			}

			var fileName = enemies[i].GetCardImagePath(1);

			if (String.IsNullOrEmpty(fileName))
			{
				continue;
			}
			
			if (imageName == fileName)
			{
				enemies[i].setTextureBySizeType(cacheTexture, imageSizeType);
				imgEnemyCount++;
			}
		}
		
		
		// On completion the counter, the enemy array entries and the cache are cleared, so
		// arrivals for the next battle start from zero.
		if (imgEnemyCount >= totalEnemyCount)
		{
			imgEnemyCount = 0;
			
			Array.Clear(m_totalEnemyArray, 0, m_totalEnemyArray.Length);
			m_enemyTextureCache.Clear();
			
			hasEnemyImageData = true;
            // Whichever image set finishes first stores its receive callback with its own result
            // and size type; the other set does not replace it.
            if (m_OnAllImageDLCompleteAct == null)
            {
    			m_OnAllImageDLCompleteAct = () => { recieveImage(result, imageSizeType); };
            }
            m_isFinishDLEnemyImg = true;
		}
	}

	/// <summary>
	/// Counts one arrival per call against totalEnemySubImgCount and, on reaching it, marks the sub
	/// set finished for the waiting coroutine.
	/// </summary>
	public void setEnemySubAttrImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage)
	{
		EnemyData targetData = (EnemyData)imgData;

        targetData.setSubAttrTexture(texture);
		m_SubImgEnemyCount++;
        if (m_SubImgEnemyCount >= totalEnemySubImgCount)
        {
            hasEnemyImageData = true;
            if (m_OnAllImageDLCompleteAct == null)
            {
                m_OnAllImageDLCompleteAct = () => { recieveImage(result, imageSizeType); };
            }
            m_isFinishDLEnemySubImg = true;
        }
	}

	/// <summary>
	/// Requests size-type 0 images for the deck; setUserDeckImage calls the receive callback once
	/// imgDeckCount reaches the deck count.
	/// </summary>
	public void retrieveUserDeckImageSmall(ArrayList userDeckDataList, NetworkRequestManager.RecieveImage recieveDeckImageSmall, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{
		// totalUserDeckCount is shared with retrieveUserDeckImageBig, so whichever method runs
		// last sets the total both callbacks compare against.
		totalUserDeckCount = userDeckDataList.Count;
        NetworkRequestManager.GetInstance().requestImageData(userDeckDataList, 0,
                        new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
                        new NetworkRequestManager.SetImage(setUserDeckImage),
                        recieveDeckImageSmall, imageRequestDelegate);
	}

	/// <summary>
	/// Requests size-type 2 images and routes them through setSummonImage, so completion sets
	/// hasSummonImageData.
	/// </summary>
	public void retrieveUserDeckImageBig(ArrayList userDeckDataList, NetworkRequestManager.RecieveImage recieveDeckImageBig, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{
		totalUserDeckCount = userDeckDataList.Count;
        NetworkRequestManager.GetInstance().requestImageData(userDeckDataList, 2,
                new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
                new NetworkRequestManager.SetImage(setSummonImage),
                recieveDeckImageBig, imageRequestDelegate);
	}

	public void setUserDeckImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage)
	{
		UserDeckData targetData = (UserDeckData)imgData;
		targetData.setTextureBySizeType(texture, imageSizeType);
		imgDeckCount++;

		// The receive callback fires on the call that reaches the total and again on any later
		// call, because the counter is not reset here.
		if (imgDeckCount >= totalUserDeckCount)
		{
			hasDeckImageData = true;
			recieveImage(result, imageSizeType);
		}
	}

	public void setSummonImage(int result, Texture2D texture, object imgData, int imageSizeType, NetworkRequestManager.RecieveImage recieveImage)
	{
		UserDeckData targetData = (UserDeckData)imgData;
		targetData.setTextureBySizeType(texture, imageSizeType);
		summonImgCount++;

		if (summonImgCount >= totalUserDeckCount)
		{
			hasSummonImageData = true;
			recieveImage(result, imageSizeType);
		}
	}

	/// <summary>
	/// Besides returning the result, sets NetworkRequestManager.requestBattleStatus to 2 when
	/// everything is present.
	/// </summary>
	public bool checkIsReady2Battle()
	{
		if (hasBattleEnemyData && hasQuizData && hasEnemyImageData && hasDeckImageData && hasSummonImageData)
		{
			NetworkRequestManager.requestBattleStatus = 2;
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool checkDeckImageRecieved()
	{
		if (hasDeckImageData && hasSummonImageData)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

    /// <summary>
    /// Timer state used by cumulateTime; nothing in this class calls cumulateTime, so a caller must
    /// invoke it each frame.
    /// </summary>
    private float CUMULATIVE_TIME = 1.0f;
    private bool isTiming = false;
    private float time = 0f;
    /// <summary>
    /// Starts the timer from zero; the task argument is not used.
    /// </summary>
    public void startCoutTime(IteratorTasks.Task task)
    {
        isTiming = true;
        time = 0;
    }

    /// <summary>
    /// Adds unscaled frame time while running and below one second; the first call after time
    /// exceeds one second stops the timer. When time is exactly 1.0, neither branch runs.
    /// </summary>
    public void cumulateTime()
    {
        if (isTiming && time < CUMULATIVE_TIME)
        {
            time += Time.unscaledDeltaTime;
        }
        else if (isTiming && time > CUMULATIVE_TIME)
        {
            isTiming = false;
        }
    }

    /// <summary>
    /// Stops the timer and resets the accumulated time.
    /// </summary>
    public void endCoutTime()
    {
        isTiming = false;
        time = 0;
    }
}
