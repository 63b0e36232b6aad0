/*
 * Downloads one image through Unity's WWW, using the local image cache when the file is already
 * there, and turns the response into a Texture2D. Callers set the URL with one of the setImagePath
 * methods, then call request2Server, which resets the retry state and opens the connection.
 * WaitForNetworkConnection waits on that WWW and then runs doAction, which decodes the texture,
 * writes new images to the cache, and decides whether a failure is thrown or swallowed. The result
 * is left in imgTexture, and the callback gets the WWW before it is disposed.
 */
using UnityEngine;
using System.Collections;

public class RequestImageAction : AbstractNetworkAction
{
	/// <summary>
	/// Cache key and file name; setImagePathBySize appends ".png" to it.
	/// </summary>
	public string imgName = DEFAULT_CARD_IMG_NAME;

	/// <summary>
	/// Index into IMGSIZEDIR, so only 0 to 3 are valid.
	/// </summary>
	public int imgSize = IMG_BIG;

	public const string DUMMYDATA_PATH = "Textures/Common/image_error";
	
	public const int IMG_SMALL = 0;

	public const int IMG_MIDDLE = 1;
	
	public const int IMG_BIG = 2;

	//中々大の間のサイズ
	public const int IMG_MIDDLE2 = 3;
	
	private const string DEFAULT_CARD_IMG_NAME = "card_00001_2.png";

	public const int RETRY_MAX = 2;

	public int index;
	
	public Texture2D imgTexture;
	
	public int retryCount;

	public bool isFinished;
	
	public bool needReadable;
		
	public RequestImageAction()
	{
	}
	
	private static string[] IMGSIZEDIR = new string[]{"small","middle","big","middle2"};

	/// <summary>
	/// A cached image swaps url for the local cache path, so the same WWW path loads from disk
	/// instead of the host.
	/// </summary>
	public virtual void request2Server()
	{
		retryCount = 0;

		isFinished = false;
		
		if(ImageCache.checkImageExists(imgName)){
			url = ImageCache.getCachePath(imgName);
		}
		else if(url == null || url == string.Empty){
			throw new System.Exception("No Image url specified " + imgName);
		}
		
		openConnection();
	}

	public void cancelConnection()
	{
		disposeWWW();
	}
	
	/// <summary>
	/// A bare "IMGHOST/img/" URL or one without ".png" opens nothing; doAction then throws a
	/// DummyImageException for it.
	/// </summary>
	protected override void openConnection()
	{
		//アップデートURLなので終了
		if (url == AbstractNetworkAction.IMGHOST + "/img/" || !urlContainsExpectedExtensions())
		{
			return;
		}
		
		wwwData = new WWW(url);
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		if (url == AbstractNetworkAction.IMGHOST + "/img/" || !urlContainsExpectedExtensions())
		{
			//ここでテクスチャ生成して終了
			imgTexture = getDummyTexture();
			disposeWWW();
			
			throw new DummyImageException("Error Download image. Not Found texture. URL:" + url);
		}
		
		bool isNetworkError = false;
		bool isNotSaveCache = false;
		
		try
		{
			if(wwwData == null || wwwData.isDone == false){
				isNetworkError = true;
				throw new System.Exception("Conncection closed by something wrong");
			}
			
			if(!string.IsNullOrEmpty(wwwData.error))
			{
				imgTexture = null;
				isNetworkError = true;
				throw new System.Exception(wwwData.error);
			}
			
			// textureNonReadable keeps no CPU-side pixel copy; set needReadable when pixels must
			// be read back.
			if(needReadable == false)
			{
				imgTexture = wwwData.textureNonReadable;
			}
			else
			{
				imgTexture = wwwData.texture;
			}
			
			// An 8x8 texture is treated as a broken download: the cache entry goes to
			// FixCrushedCache and the failure counts as a network error.
			if(imgTexture == null || 
					(imgTexture.width == 8 && 
					imgTexture.height == 8))
			{
				ImageCache.FixCrushedCache(imgName);
				imgTexture = null;
				isNetworkError = true;
				throw new DummyImageException("Error image. To avoid question mark texture. URL:" + url + ". WxH:8x8. FileSize:" + wwwData.size);
			}
				
			imgTexture.name = imgName;
			
			try
			{
				// Only images not yet cached are written, so a load from the cache path is not
				// written back.
				if(ImageCache.checkImageExists (imgName) == false){
					ImageCache.write2Cache(imgName, wwwData.bytes, this);
				}
			}
			catch(System.Exception ex)
			{
				
				isNetworkError = true;
				// A cache write failure keeps the decoded texture in imgTexture instead of
				// replacing it with the dummy.
				isNotSaveCache = true;
				throw ex;
			}
		}
		catch(System.Exception e)
		{
			if(!isNotSaveCache){
				imgTexture = getDummyTexture();
			}
			
			// Network errors are always rethrown; other errors below RETRY_MAX are swallowed and
			// leave the WWW open.
			if(retryCount >= RETRY_MAX || isNetworkError)
			{
				disposeWWW();

				if(isNetworkError) throw e;
			}

		}
		
	}
	
	public override IEnumerator WaitForNetworkConnection(System.Action<WWW> completed)
	{	
		if (url == AbstractNetworkAction.IMGHOST + "/img/" || !urlContainsExpectedExtensions() )
		{	
			bDone = 2;
			doAction((JSONObject)null);
			completed(wwwData);
			disposeWWW();
			yield break;
		}

        // True when the image is not cached yet, that is, when it comes from the network.
        bool isCache = !ImageCache.checkImageExists(imgName);

		if(wwwData == null && retryCount < RETRY_MAX)
		{
			openConnection();
		}

		if(isCache )
		{
			GameManager.GetInstance().StartCoroutine(WaitForDoneProcessEx (30f, completed));
            yield return wwwData;
        }
		else
		{
            yield return wwwData;
		}
		
		// Unless bDone is already 1, the result is handled here once: bDone becomes 2, doAction
		// runs, the callback gets the WWW, then it is released.
		if (bDone != 1)
		{
			bDone = 2;
			doAction((JSONObject)null);
			completed(wwwData);
			disposeWWW();
		}
	}

	/// <summary>
	/// sizeType picks the folder. For example, sizeType 2 and "card_1" give imgName "card_1.png"
	/// and url IMGHOST/img/card/big/card_1.png.
	/// </summary>
	public void setImagePathBySize(int sizeType, string imgName)
	{
		imgName = string.Format("{0}.png",imgName,sizeType);

		this.imgName = imgName;

		this.imgSize = sizeType;

		url = AbstractNetworkAction.IMGHOST + "/img/card/" + IMGSIZEDIR[imgSize] + "/" + imgName + additionalInfo();
	}

	public void setImagePath(string imgPath, string imgName)
	{
		this.imgName = imgName;

		url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + "/" + imgName + additionalInfo();
	}

	public void SetImagePathForEditor(string imgPath, string imgName)
	{
		this.imgName = imgName;
		//エディタからの直接指定の場合
		if (string.IsNullOrEmpty(AbstractNetworkAction.IMGHOST))
		{
			//GAME_EXに直接飛ばす
			url = AbstractNetworkAction.ImageHostURL[5] + "/img/" + imgPath + "/" + imgName + additionalInfo();
		}
		else
		{
			url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + "/" + imgName + additionalInfo();
		}
	}

	public void setImagePath(string imgPath)
	{
		string[] array = imgPath.Split(new string[]{"/"},System.StringSplitOptions.None);

		// The last path segment becomes the cache key. For example, "tips/a.png" gives imgName
		// "a.png" and url IMGHOST/img/tips/a.png.
		imgName = array[array.Length -1];

		url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + additionalInfo();
	}

	private void loadUsingFileIO(){
		string path = ImageCache.getCachePath4FileIO(imgName);

		byte[] imgData = System.IO.File.ReadAllBytes(path);

		// LoadImage replaces this placeholder's size and format. Apply(false, true) then uploads
		// the pixels without mipmaps and drops the readable copy.
		this.imgTexture = new Texture2D(0,0,TextureFormat.RGB24,false);

		imgTexture.LoadImage(imgData);
		
		imgTexture.Apply(false, true);
	}

	/// <summary>
	/// Returns null, so every fallback path leaves imgTexture null.
	/// </summary>
	public static Texture2D getDummyTexture(){
		return null;
	}
	
	protected bool urlContainsExpectedExtensions()
	{
		// Matches ".png" anywhere in the URL, and throws if url is null.
		if (url.Contains(".png")) return true;

		return false;
	}
	
	private string additionalInfo()
	{
		return string.Empty;
	}

	// テスト用
	public string GetURL()
	{
		return url;
	}
}
