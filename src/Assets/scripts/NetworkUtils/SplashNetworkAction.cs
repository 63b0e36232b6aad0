/*
 * Posts the client version to the splash endpoint and reports the result through a callback. The
 * caller's SplashScreen hosts the coroutine. The coroutine sends the form, waits for the response
 * and parses its JSON. On timeout or a request error the callback gets (null, 0, false).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashNetworkAction
{
    private WWW m_wwwNetwork = null;
    private WWWForm m_wwwForm = null;

    /// <summary>
    /// Seconds of unscaled time to wait before giving up on the request.
    /// </summary>
    private readonly float TIMEOUT_INTERVAL = 2f;

    private static readonly string SPLASH_URL = "/client/splash";

    public void doAction(SplashScreen splashScreen, System.Action<string, int, bool> completed)
    {
        splashScreen.StartCoroutine(DoNetworkAction(completed));
    }

    private void setSendData()
    {
        m_wwwForm = new WWWForm();
        m_wwwForm.AddField("ver", NetworkNative.getNativeVersionName()); //クライアントバージョンを送る
    }
    private IEnumerator DoNetworkAction(System.Action<string, int, bool> completed)
    {
        setSendData();
        string url = AbstractNetworkAction.HOST + SPLASH_URL;
        float time = 0f;

        m_wwwNetwork = new WWW(url, m_wwwForm);

        // Counting Time.unscaledDeltaTime keeps the timeout running even when the game's time
        // scale is zero.
        while (!m_wwwNetwork.isDone && m_wwwNetwork.error != string.Empty)
        {
            time += Time.unscaledDeltaTime;

            if (time >= TIMEOUT_INTERVAL)
            {
                m_wwwNetwork = null;
                completed(null, 0, false);
                yield break;
            }

            yield return null;
        }

        if (!string.IsNullOrEmpty(m_wwwNetwork.error))
        {
            m_wwwNetwork.Dispose();
            m_wwwNetwork = null;
            completed(null, 0, false);
            yield break;
        }

        JSONObject json = new JSONObject(m_wwwNetwork.text);
        m_wwwNetwork.Dispose();
        m_wwwNetwork = null;

        // The title-image flag is true only when the server sends isChngStrtImg as exactly 1.
        // Missing keys fall back to an empty name and version 0.
        completed(
            json.GetString("splash", string.Empty), 
            json.GetInt("ver", 0),
			json.GetInt("isChngStrtImg", 0) == 1
			);
    }
}
