/*
 * Keeps a list of QuizOverrideInfo entries, downloads the panel images they name, and answers
 * per-id lookups for textures and offsets. Callers add entries with AddData, then call
 * StartDownload. StartDownload destroys the textures held before, collects each distinct non-empty
 * image name, and asks NetworkRequestManager for all of them in one batch under the supporter/
 * path. The batch callback pairs the returned textures with the names by index, stores them in a
 * dictionary keyed by name, and reports an int result to the stored callback. m_isDownloading
 * stays true from the request until its callback, so a StartDownload in that window gets FAILED.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuizOverrideInfoResourceManager : EL_Singleton<QuizOverrideInfoResourceManager>
{
	/// <summary>
	/// Callbacks receive the int value: -1 on failure and 1 on success.
	/// </summary>
	public enum DOWNLOAD_RESULT
	{
		FAILED = -1,
		SKIP,
		SUCCEEDED
	}

	private const string QUIZ_OVERRIDE_INFO_PANEL_IMAGE_PREFIX = "supporter/";

	private bool m_isDownloading;

	/// <summary>
	/// StartDownload sets this only when it gets a non-null callback, so a null argument keeps the
	/// earlier one. It is cleared only after a successful download.
	/// </summary>
	private Action<int> m_onCompleteDownload;

	protected List<QuizOverrideInfo> m_QuizOverrideInfoList = new List<QuizOverrideInfo>();

	/// <summary>
	/// Holds the distinct image names in request order. The texture array from the batch is matched
	/// against this list by index.
	/// </summary>
	private List<string> m_ImagesName = new List<string>();

	private Dictionary<string, Texture2D> m_textureDict = new Dictionary<string, Texture2D>();

	protected override void Initialize()
	{
	}

	/// <summary>
	/// True when the dictionary holds at least one texture, whichever entries it came from.
	/// </summary>
	public bool IsDownloaded()
	{
		if (this.m_textureDict != null && this.m_textureDict.Count > 0)
		{
			return true;
		}
		return false;
	}

	public void AddData(QuizOverrideInfo data)
	{
		if (data == null)
		{
			return;
		}
		this.m_QuizOverrideInfoList.Add(data);
	}

	/// <summary>
	/// Drops both the textures and the info list, so entries must be added again before the next
	/// StartDownload.
	/// </summary>
	public void ReleaseResource()
	{
		if (this.m_textureDict != null)
		{
			Utils.DestroyTexture(ref this.m_textureDict);
		}
		this.m_QuizOverrideInfoList.Clear();
	}

	public void StartDownload(Action<int> onEnd)
	{
		if (this.m_QuizOverrideInfoList == null)
		{
			this._CallbackWithNullCheck(onEnd, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		if (this.m_isDownloading)
		{
			this._CallbackWithNullCheck(onEnd, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		if (onEnd != null)
		{
			this.m_onCompleteDownload = onEnd;
		}
		this.PrepareDownload();
		this.StartDownloadTexture();
	}

	/// <summary>
	/// Scans in insertion order. If two entries share an id, the one added first wins. Returns null
	/// when no entry matches.
	/// </summary>
	public QuizOverrideInfo GetInfo(int ssid)
	{
		if (this.m_QuizOverrideInfoList == null)
		{
			return null;
		}
		for (int i = 0; i < this.m_QuizOverrideInfoList.Count; i++)
		{
			if (this.m_QuizOverrideInfoList[i].id == ssid)
			{
				return this.m_QuizOverrideInfoList[i];
			}
		}
		return null;
	}

	public Texture2D GetPanelTextByID(int ssid)
	{
		QuizOverrideInfo info = this.GetInfo(ssid);
		return (info != null) ? this.GetTexture(info.panelTextImg) : null;
	}

	public Texture2D GetPanelIconByID(int ssid)
	{
		QuizOverrideInfo info = this.GetInfo(ssid);
		return (info != null) ? this.GetTexture(info.panelImg) : null;
	}

	/// <summary>
	/// Returns Vector2.zero when no entry has this id, which looks the same as an entry whose
	/// offsets are both zero.
	/// </summary>
	public Vector2 GetIconOffSet(int ssid)
	{
		QuizOverrideInfo info = this.GetInfo(ssid);
		return (info != null) ? new Vector2(info.xOffset, info.yOffset) : Vector2.zero;
	}

	public Vector2 GetGenreTextOffset(int ssid)
	{
		QuizOverrideInfo info = this.GetInfo(ssid);
		return (info != null) ? new Vector2(info.genreTextOffsetX, info.genreTextOffsetY) : Vector2.zero;
	}

	public Texture2D GetPanelBgByID(int ssid)
	{
		QuizOverrideInfo info = this.GetInfo(ssid);
		return (info != null) ? this.GetTexture(info.panelBgImg) : null;
	}

	/// <summary>
	/// Returns null when the name is null or was not among the downloaded images.
	/// </summary>
	public Texture2D GetTexture(string imageName)
	{
		if (this.m_textureDict == null || imageName == null)
		{
			return null;
		}
		return (!this.m_textureDict.ContainsKey(imageName)) ? null : this.m_textureDict[imageName];
	}

	private void PrepareDownload()
	{
		if (this.m_textureDict != null)
		{
			Utils.DestroyTexture(ref this.m_textureDict);
		}
	}

	private void StartDownloadTexture()
	{
		// Rebuilt on each download so the by-index pairing in DelegateDownloadedTexture matches
		// this request.
		this.m_ImagesName = new List<string>();
		foreach (QuizOverrideInfo quizOverrideInfo in this.m_QuizOverrideInfoList)
		{
			if (quizOverrideInfo.hasImgName())
			{
				// The Contains checks keep one request per image. For example, two entries with
				// the same panelBgImg add it only once.
				if (!string.IsNullOrEmpty(quizOverrideInfo.panelImg) && !this.m_ImagesName.Contains(quizOverrideInfo.panelImg))
				{
					this.m_ImagesName.Add(quizOverrideInfo.panelImg);
				}
				if (!string.IsNullOrEmpty(quizOverrideInfo.panelTextImg) && !this.m_ImagesName.Contains(quizOverrideInfo.panelTextImg))
				{
					this.m_ImagesName.Add(quizOverrideInfo.panelTextImg);
				}
				if (!string.IsNullOrEmpty(quizOverrideInfo.panelBgImg) && !this.m_ImagesName.Contains(quizOverrideInfo.panelBgImg))
				{
					this.m_ImagesName.Add(quizOverrideInfo.panelBgImg);
				}
			}
		}
		if (this.m_ImagesName == null || this.m_ImagesName.Count <= 0)
		{
			// No entry names any image, so nothing is requested and the caller gets FAILED.
			this._CallbackWithNullCheck(this.m_onCompleteDownload, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		if (this.m_isDownloading)
		{
			this._CallbackWithNullCheck(this.m_onCompleteDownload, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		List<string> list = new List<string>();
		for (int i = 0; i < this.m_ImagesName.Count; i++)
		{
			// Builds the request path. For example, the name abc becomes supporter/abc.png.
			list.Add(string.Format("{0}{1}{2}", "supporter/", this.m_ImagesName[i], ".png"));
		}
		// Set before the request so that a repeated StartDownload is refused until the callback
		// runs.
		this.m_isDownloading = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(list, new NetworkRequestManager.RecievedAllTextures(this.DelegateDownloadedTexture), 0, false);
	}

	private void DelegateDownloadedTexture(int result, Texture2D[] texArray)
	{
		// Cleared first so that every outcome, including failures, allows a new download.
		this.m_isDownloading = false;
		if (result < 0 || texArray == null || texArray.Length <= 0)
		{
			this._CallbackWithNullCheck(this.m_onCompleteDownload, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		// Textures are matched to names by position. A count mismatch would attach images to the
		// wrong names, so it is rejected.
		if (texArray.Length != this.m_ImagesName.Count)
		{
			this._CallbackWithNullCheck(this.m_onCompleteDownload, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.FAILED);
			return;
		}
		if (this.m_textureDict == null)
		{
			this.m_textureDict = new Dictionary<string, Texture2D>();
		}
		else
		{
			this.m_textureDict.Clear();
		}
		for (int i = 0; i < texArray.Length; i++)
		{
			// Guards the Add call, which throws on a duplicate key.
			if (!this.m_textureDict.ContainsKey(this.m_ImagesName[i]))
			{
				this.m_textureDict.Add(this.m_ImagesName[i], texArray[i]);
			}
		}
		this._CallbackWithNullCheck(this.m_onCompleteDownload, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT.SUCCEEDED);
		this.m_onCompleteDownload = null;
	}

	/// <summary>
	/// Converts the enum to its int value before invoking the callback.
	/// </summary>
	private void _CallbackWithNullCheck(Action<int> func, QuizOverrideInfoResourceManager.DOWNLOAD_RESULT result)
	{
		this._CallbackWithNullCheck(func, (int)result);
	}

	private void _CallbackWithNullCheck(Action<int> func, int result)
	{
		if (func != null)
		{
			func(result);
		}
	}
}
