/*
 * Collects spot-picture quiz entries, downloads their question and answer images in two chained
 * network requests, and caches the textures by image name. StartDownload destroys old textures and
 * builds de-duplicated name lists from the queued quiz data. It then requests the question images,
 * and when they arrive it stores them and requests the answer images with runtime creation on. The
 * callback kept in m_onCompleteDownload gets -1 on any failure, and 1 once both sets are stored.
 * Textures are read through the getters until ReleaseResource destroys them and clears the queued
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SpotPictureQuizResourceManager : EL_Singleton<SpotPictureQuizResourceManager>
{
	private static readonly string SPOT_PICTURE_QUIZ_IMAGE_PREFIX = "spotquiz/";

	protected List<QuizData> m_spotPictureQuizList = new List<QuizData>();
	/// <summary>
	/// Both name lists stay index-aligned with the texture arrays returned by the requests, and the
	/// delegates pair name i with texture i.
	/// </summary>
	private List<string> m_imagesNameNonReadable = new List<string>();
	private List<string> m_imagesNameReadable = new List<string>();
	private Dictionary<string, Texture2D> m_textureDictNonReadable = new Dictionary<string, Texture2D>();
	private Dictionary<string, Texture2D> m_textureDictReadable = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Set just before each request and cleared first thing in each delegate, so it is true only
	/// while a request is outstanding.
	/// </summary>
	private bool m_isDownloading = false;
	/// <summary>
	/// Kept across both requests and cleared only after success, so after a failure a later
	/// StartDownload with a null onEnd reuses it.
	/// </summary>
	private Action<int> m_onCompleteDownload = null;

	public enum DOWNLOAD_RESULT
	{
		FAILED = -1,
		SKIP = 0,
		SUCCEEDED = 1,
	}

	protected override void Initialize(){}

	// ダウンロード済みかの判定
	public bool IsDownloaded()
	{
		// True only when both dictionaries hold at least one texture, that is, after both halves
		// of a download have been stored.
		if( m_textureDictNonReadable != null && 0 < m_textureDictNonReadable.Count && 
			m_textureDictReadable != null && 0 < m_textureDictReadable.Count )
		{
			return true;
		}
		return false;
	}
	public void AddData(QuizData data)
	{
		// Entries missing either image name are dropped, so every queued entry adds to both name
		// lists.
		if (data == null || string.IsNullOrEmpty(data.spotPictureQuizImgName) || string.IsNullOrEmpty(data.spotPictureAnswerImgName)) {
			return;
		}
		m_spotPictureQuizList.Add (data);
	}

	public void ReleaseResource()
	{
		if( m_textureDictNonReadable != null )
		{
			Utils.DestroyTexture( ref m_textureDictNonReadable );
		}
		if( m_textureDictReadable != null )
		{
			Utils.DestroyTexture( ref m_textureDictReadable );
		}
		m_imagesNameNonReadable.Clear();
		m_imagesNameReadable.Clear();
		// The quiz data is cleared as well, so entries must be added again with AddData before the
		// next download.
		m_spotPictureQuizList.Clear();
	}

	#region ダウンロード
	public void StartDownload(Action<int> onEnd)
	{
		if (m_spotPictureQuizList == null)
		{
			_CallbackWithNullCheck(onEnd, DOWNLOAD_RESULT.FAILED);
			return;
		}

		// A null onEnd leaves any previously stored callback in place rather than clearing it.
		if (onEnd != null) {
			m_onCompleteDownload = onEnd;
		}

		PrepareDownload();
		StartDownloadTexture();
	}
	#endregion

	public Texture2D GetTextureNonReadable(string imageName)
	{
		if (m_textureDictNonReadable == null)
		{
			return null;
		}
		Texture2D tex  = null;
		// The result stays null when the name was not among the downloaded images.
		m_textureDictNonReadable.TryGetValue(imageName, out tex);
		return tex;
	}
	public Texture2D GetTextureReadable(string imageName)
	{
		if (m_textureDictReadable == null)
		{
			return null;
		}
		Texture2D tex  = null;
		m_textureDictReadable.TryGetValue(imageName, out tex);
		return tex;
	}

	private void PrepareDownload()
	{
		// ダウンロード済みの素材を削除
		if (m_textureDictNonReadable != null)
		{
			Utils.DestroyTexture( ref m_textureDictNonReadable );
		}
		if (m_textureDictReadable != null)
		{
			Utils.DestroyTexture( ref m_textureDictReadable );
		}
	}

	private void StartDownloadTexture()
	{
		// ファイル名登録
		m_imagesNameNonReadable = new List<string> ();
		m_imagesNameReadable = new List<string> ();
		int _length = m_spotPictureQuizList.Count;
		for (int i = 0; i < _length; i++)
		{
			var data = m_spotPictureQuizList [i];
			// Duplicates are skipped. For example, three quizzes sharing one question image and
			// using two answer images give one question path and two answer paths.
			if (!string.IsNullOrEmpty (data.spotPictureQuizImgName) && !m_imagesNameNonReadable.Contains (data.spotPictureQuizImgName)) {
				m_imagesNameNonReadable.Add (data.spotPictureQuizImgName);
			}
			if ( !string.IsNullOrEmpty (data.spotPictureAnswerImgName) && !m_imagesNameReadable.Contains (data.spotPictureAnswerImgName)) {
				m_imagesNameReadable.Add (data.spotPictureAnswerImgName);
			}
		}

		// Because AddData filters out incomplete entries, this mostly fires when no quiz data has
		// been queued.
		if( m_imagesNameNonReadable.Count <= 0 || m_imagesNameReadable.Count <= 0 )
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		// 通信中エラー
		if( m_isDownloading )
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		List< string > path_list = new List<string>();
		for (int i = 0; i < m_imagesNameNonReadable.Count; i++)
		{
			// For example, the name a1 becomes the path spotquiz/a1.png.
			path_list.Add( string.Format("{0}{1}{2}", SPOT_PICTURE_QUIZ_IMAGE_PREFIX, m_imagesNameNonReadable[i], ".png"));
		}
		
		m_isDownloading = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(path_list,
		                                                        new NetworkRequestManager.RecievedAllTextures(DelegateDownloadedTextureNonReadable),
																0, /* isRuntimeCreate = */false );
	}
	private void DelegateDownloadedTextureNonReadable(int result, Texture2D[] texArray)
	{
		m_isDownloading = false;
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		// A count mismatch would break the index pairing with the name list, so it is treated as a
		// failure.
		if (texArray.Length != m_imagesNameNonReadable.Count)
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		if (m_textureDictNonReadable == null)
		{
			m_textureDictNonReadable = new Dictionary<string, Texture2D>();
		}
		else
		{
			m_textureDictNonReadable.Clear();
		}
		for (int i = 0; i < texArray.Length; i++)
		{
			if (!m_textureDictNonReadable.ContainsKey( m_imagesNameNonReadable[i] ) )
			{
				m_textureDictNonReadable.Add(m_imagesNameNonReadable[i], texArray[i]);
			}
		}
		
		// The answer images are requested only after the question images are stored, so the two
		// requests never overlap.
		List< string > path_list = new List<string>();
		for (int i = 0; i < m_imagesNameReadable.Count; i++)
		{
			path_list.Add( string.Format("{0}{1}{2}", SPOT_PICTURE_QUIZ_IMAGE_PREFIX, m_imagesNameReadable[i], ".png"));
		}
		
		m_isDownloading = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(path_list,
		                                                        new NetworkRequestManager.RecievedAllTextures(DelegateDownloadedTextureReadable),
		                                                        0, /* isRuntimeCreate = */true  );
	}
	private void DelegateDownloadedTextureReadable(int result, Texture2D[] texArray)
	{
		m_isDownloading = false;
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		if (texArray.Length != m_imagesNameReadable.Count)
		{
			_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		if (m_textureDictReadable == null)
		{
			m_textureDictReadable = new Dictionary<string, Texture2D>();
		}
		else
		{
			m_textureDictReadable.Clear();
		}
		for (int i = 0; i < texArray.Length; i++)
		{
			if (!m_textureDictReadable.ContainsKey( m_imagesNameReadable[i] ) )
			{
				m_textureDictReadable.Add(m_imagesNameReadable[i], texArray[i]);
			}
		}

		// Success is reported only here, once both dictionaries have been filled.
		_CallbackWithNullCheck(m_onCompleteDownload, DOWNLOAD_RESULT.SUCCEEDED);
		m_onCompleteDownload = null;
	}


	#region late-initialize
	/// <summary>
	/// Converts the enum to its int value (-1, 0 or 1) for the Action&lt;int&gt; callback.
	/// </summary>
	private void _CallbackWithNullCheck(Action<int> func, DOWNLOAD_RESULT result)
	{
		_CallbackWithNullCheck(func, (int)result);
	}
	
	private void _CallbackWithNullCheck(Action<int> func, int result)
	{
		if (func != null)
		{
			func(result);
		}
	}
	#endregion
}
