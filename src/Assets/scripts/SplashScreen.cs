/*
 * Shows a server-chosen splash image and fades it out while the "Main" scene loads in the
 * background. Start begins the scene load with activation held back, then asks SplashNetworkAction
 * for the image name and version. DownloadTexture loads the image from a local cache or the
 * network, falling back to the last cached image. PlaySplashAnimation then releases the scene.
 * PlayerPrefs keeps the last cached image name and its version between runs, so a newer server
 * version causes a fresh download.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.IO;

public class SplashScreen : MonoBehaviour
{
    private const float TIMEOUT_INTERVAL = 4f;
    private const float FADE_DURATION = 0.25f;
    private const float FADE_INTERVAL = 0.25f;
    private const float SPLASH_DISP_TIME = 1.25f;

    private static readonly string CACHE_PREFIX = "SPL_";
    private static readonly string IMAGE_CACHE_KEY = "SPL_IMAGE";
    private static readonly string IMAGE_VER_KEY = "SPL_VER";

    private AsyncOperation m_scene = null;

    private Material m_material = null;

    private IEnumerator Start()
    {
        // Activation stays off until PlaySplashAnimation sets it, so the loaded scene cannot
        // replace the splash early.
        m_scene = Application.LoadLevelAsync("Main");
        m_scene.allowSceneActivation = false;

        m_material = GetComponent<Renderer>().material;

        SplashNetworkAction action = new SplashNetworkAction();
        action.doAction(this, RecieveSplashData);

        yield break;
    }

    private void RecieveSplashData(string imageName, int version, bool isChangeTitleScreen)
    {
		// The title-screen flag is stored before the download starts, so it is set even if no
		// image is shown.
		TitleManager.isChangeTitleImageFlag = isChangeTitleScreen;
        StartCoroutine(DownloadTexture(imageName, version, RecieveDownloadSplashImage));
    }

    public void RecieveDownloadSplashImage(Texture2D texture)
    {
        StartCoroutine(PlaySplashAnimation(texture));
    }


    private IEnumerator DownloadTexture(string imageName, int version, Action<Texture2D> onFinished)
    {
        string url = String.Empty;
        string cachePath = String.Empty;
        bool isCached = false;

        WWW www = null;
        Texture2D texture = null;

        if (!String.IsNullOrEmpty(imageName))
        {
            // The cache name is the prefix plus the image name; for example, image "abc" is cached
            // as "SPL_abc".
            url = string.Format("{0}/{1}/{2}.png", AbstractNetworkAction.IMGHOST, "img/splash", imageName);
            cachePath = String.Format("{0}{1}", CACHE_PREFIX, imageName);
            // The cached file is reused only when the stored version is at least the server's
            // version. For example, stored 3 and server 4 forces a download.
            if (ImageCache.checkImageExists(cachePath)
                && PlayerPrefs.GetInt(IMAGE_VER_KEY) >= version)
            {
                url = ImageCache.getCachePath(cachePath);
                isCached = true;
            }

            float time = 0f;
            www = new WWW(url);

            // After TIMEOUT_INTERVAL seconds the loop breaks but still reads whatever texture the
            // request holds, leaving the checks below to reject it.
            while (!www.isDone && www.error != String.Empty)
            {
                time += Time.unscaledDeltaTime;

                if (time >= TIMEOUT_INTERVAL)
                {
                    break;
                }

                yield return null;
            }
            texture = www.textureNonReadable;
        }

        // A missing texture or one exactly 8x8 pixels counts as a failed load.
        if (texture == null || (texture.width == 8 && texture.height == 8))
        {
            cachePath = PlayerPrefs.GetString(IMAGE_CACHE_KEY);
            if (ImageCache.checkImageExists(cachePath))
            {
                url = ImageCache.getCachePath(cachePath);

                www = new WWW(url);
                // This local fallback load has no timeout.
                while (!www.isDone && www.error == null)
                {
                    yield return null;
                }

                texture = www.textureNonReadable;
                isCached = true;
            }

            if (texture == null || (texture.width == 8 && texture.height == 8))
            {
                www = null;
                // A null texture makes PlaySplashAnimation skip the image and activate the scene
                // at once.
                onFinished(null);
                yield break;
            }

        }

        // Only a fresh download replaces the cache. The previous file is deleted first, with any
        // error ignored, and the new name and version are then recorded.
        if (!isCached)
        {
            string lastCache = PlayerPrefs.GetString(IMAGE_CACHE_KEY);
            if (!String.IsNullOrEmpty(lastCache)
                && ImageCache.checkImageExists(lastCache))
            {
                try
                {
                    File.Delete(ImageCache.getCachePath(lastCache));
                }
                catch (Exception)
                {
                }
            }

            ImageCache.write2Cache(cachePath, www.bytes);
            PlayerPrefs.SetString(IMAGE_CACHE_KEY, cachePath);
            PlayerPrefs.SetInt(IMAGE_VER_KEY, version);
        }

        onFinished(texture);
        www.Dispose();
    }

    private IEnumerator PlaySplashAnimation(Texture2D texture)
    {
        if (texture == null)
        {
            m_scene.allowSceneActivation = true;
            yield break;
        }

        float alpha = 1f;
        m_material.color = new Color(1f, 1f, 1f, alpha);
        m_material.mainTexture = texture;

        yield return new WaitForSeconds(SPLASH_DISP_TIME * Time.rawTimeScale);

        // Alpha drops by unscaled frame time divided by FADE_DURATION, so the fade takes about
        // 0.25 seconds. At 60 fps it drops about 0.067 per frame, around 15 frames.
        while (alpha >= 0f)
        {
            yield return null;
            alpha -= Time.unscaledDeltaTime / FADE_DURATION;
            m_material.color = new Color(1f, 1f, 1f, alpha);
        }

        m_scene.allowSceneActivation = true;
    }
}
