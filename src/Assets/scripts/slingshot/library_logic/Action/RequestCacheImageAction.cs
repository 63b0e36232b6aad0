/*
 * Downloads an image into ImageCache unless it is already cached. request2Server resets the retry
 * counter and finish flag, returns at once with isFinished set when the image exists, and
 * otherwise requires a url before connecting. doAction rejects the bare image-host path and
 * unexpected extensions, checks the download and its PNG structure, and then writes the bytes to
 * the cache.
 */
using System;
using UnityEngine;
 
public class RequestCacheImageAction : RequestImageAction 
{
	public RequestCacheImageAction()
	{
	}
	
	public override void request2Server()
	{
		retryCount = 0;
		
		isFinished = false;
		
		if(ImageCache.checkImageExists(imgName)){
			isFinished = true;
			return;
		}
		
		if(url == null || url == string.Empty){
			throw new Exception("No Image url specified " + imgName);
		}
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		if (url == AbstractNetworkAction.IMGHOST + "/img/" || !urlContainsExpectedExtensions())
		{
			disposeWWW();
			
			throw new DummyImageException("Error Cache image. Not Found texture. URL:" + url);
		}
		
		bool isNetworkError = false;
		
		try
		{
			if(wwwData == null || wwwData.isDone == false){
				isNetworkError = true;
				throw new Exception("Conncection closed by something wrong");
			}
			
			if(!String.IsNullOrEmpty(wwwData.error))
			{
				isNetworkError = true;
				throw new Exception(wwwData.error);
			}

			//上位PNG解析
			int result = PngChecker.CheckValidPng( wwwData.bytes );
			if (result != (int)PngChecker.Error.None)
			{
				isNetworkError = true;
				throw new DummyImageException("Error image. unvalid PNG. code = " + result.ToString() + " / URL:" + url);			
			}

			try
			{
				// The cache is checked again so that an existing file is not overwritten.
				if(ImageCache.checkImageExists (imgName) == false){
					ImageCache.write2Cache(imgName, wwwData.bytes, this);
				}
			}
			catch(Exception ex)
			{
				
				isNetworkError = true;
				throw ex;
			}
		}
		catch(Exception e)
		{
			// Errors flagged as network errors are rethrown after the request is disposed. Others
			// are not rethrown, and the request is disposed only once retryCount has reached
			// RETRY_MAX.
			if(retryCount >= RETRY_MAX || isNetworkError)
			{
				disposeWWW();

				if(isNetworkError) throw e;
			}

		}
		
	}
}
