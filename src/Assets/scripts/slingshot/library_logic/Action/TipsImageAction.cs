/*
 * Loads one image through Unity's WWW, using ImageSave's local copy when it exists, and exposes it
 * as a readable Texture2D. Callers set the URL with setImagePath, call request2Server, then run
 * WaitForNetworkConnection, which waits on the WWW, runs doAction and passes the WWW to the
 * callback. Any failure clears imgTexture, disposes the WWW and is rethrown, with no retries.
 * isFinished is set on both success and failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class TipsImageAction : AbstractNetworkAction 
{
	public Texture2D imgTexture;
	
	public bool isFinished;

	public int index;

	public string imgName = string.Empty;

	public TipsImageAction()
	{
	}
	
	public void request2Server()
	{
		isFinished = false;
		
		// A saved image swaps url for its local path, so no network request is made.
		if( ImageSave.Exists(imgName) )
		{
			url = ImageSave.GetImagePath(imgName);
		}
		else if(url == null || url == string.Empty)
		{
			throw new System.Exception("No Image url specified " + imgName);
		}
		
		openConnection();
	}

	public void cancelConnection()
	{
		disposeWWW();
	}
	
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
		//URLのチェック
		if (url == AbstractNetworkAction.IMGHOST + "/img/" || !urlContainsExpectedExtensions())
		{
			imgTexture = null;
			disposeWWW();
			
			throw new DummyImageException("Error Download image. Not Found texture. URL:" + url);
		}
		
		try
		{
			// Not-done or missing WWW data counts as a failure, like a reported error.
			if(wwwData == null || wwwData.isDone == false)
			{
				throw new System.Exception("Conncection closed by something wrong");
			}
			
			if(!String.IsNullOrEmpty(wwwData.error))
			{
				throw new System.Exception(wwwData.error);
			}
			
			imgTexture = wwwData.texture;
			
			// An 8x8 texture is rejected as a failed image.
			if(imgTexture != null && imgTexture.width == 8 && imgTexture.height == 8)
			{
				throw new DummyImageException("Error image. To avoid question mark texture. URL:" + url + ". WxH:8x8. FileSize:" + wwwData.size);
			}
				
			imgTexture.name = imgName;
			
			isFinished = true;
		}
		catch(Exception e)
		{
			imgTexture = null;
			disposeWWW();
			isFinished = true;
			
			throw e;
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
		
		// If request2Server already opened the WWW, it is reused and not opened a second time.
		if(wwwData == null)
		{
			openConnection();
		}
		
		yield return wwwData;
		
		if (bDone != 1)
		{
			bDone = 2;
			doAction((JSONObject)null);
			completed(wwwData);
			disposeWWW();
		}
	}
	
	public void setImagePath(string imgPath, string imgName)
	{
		this.imgName = imgName;

		url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + "/" + imgName + additionalInfo();
	}

	public void setImagePath(string imgPath)
	{
		string[] array = imgPath.Split(new string[]{"/"},System.StringSplitOptions.None);

		// The last path segment becomes imgName. For example, "tips/b.png" gives imgName "b.png"
		// and url IMGHOST/img/tips/b.png.
		imgName = array[array.Length -1];

		url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + additionalInfo();
	}

	protected bool urlContainsExpectedExtensions()
	{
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
