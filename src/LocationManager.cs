/*
 * Singleton that acquires one device position through Unity's location service, asking for 50 m
 * accuracy and allowing 30 seconds to start. It stores the latitude, longitude and a status.
 * StartAcquiringLocation must run as a coroutine. IsCompleted starts a second coroutine that
 * callers can yield on until the status leaves ACQUIRING. The stored coordinates can then be
 * turned into an MD5 hash string.
 */
using System.Collections;
using UnityEngine;

public class LocationManager : EL_Singleton<LocationManager>
{
    [SerializeField]
    private float m_Latitude = 0.0f;
    [SerializeField]
    private float m_Longitude = 0.0f;

    public enum STATUS {
        NONE = -1,
        ACQUIRING = 0,
        TIME_OUT,
        FAILED,
        COMPLETE
    };
    [SerializeField]
    private STATUS m_CurrentStatus = STATUS.NONE;
    public STATUS CurrentStatus {
        get { return m_CurrentStatus; }
        private set { m_CurrentStatus = value; }
    }

    private const int time_out_secound = 30;
    private const float desiredAccuracyInMeters = 50f;

    /// <summary>
    /// 緯度
    /// </summary>
    public float Latitude
    {
        get { return m_Latitude; }
        private set { m_Latitude = value; }
    }

    /// <summary>
    /// 経度
    /// </summary>
    public float Longitude
    {
        get { return m_Longitude; }
        private set { m_Longitude = value; }
    }

    /// <summary>
    /// 初期化前にコールされる
    /// </summary>
    protected override void Initialize() { }

    /// <summary>
    /// 開始時一回だけコールされる。
    /// </summary>
    void Start() { }

    /// <summary>
    /// 指定精度を満たす位置情報を取得するセットアップ処理
    /// </summary>
    /// <returns>The acquiring location.</returns>
    public IEnumerator StartAcquiringLocation()
    {
        
        // Coordinates reset to zero up front, so a timeout or failure leaves 0,0 rather than an
        // earlier reading.
        Latitude = 0.0f;
        Longitude = 0.0f;
        CurrentStatus = STATUS.ACQUIRING;

        Input.location.Start(desiredAccuracyInMeters);

        // タイムアウトでエラーを出す.
        int maxWait = time_out_secound;
        // Each pass waits one second, so the service has up to 30 seconds to leave Initializing.
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            --maxWait;
        }

        // If the service leaves Initializing during the 30th wait, maxWait is already 0 and this
        // still reports TIME_OUT.
        if (maxWait < 1)
        {
            CurrentStatus = STATUS.TIME_OUT;
            yield break;
        }

        // Any state other than Running, such as Failed, ends with FAILED. Input.location.Stop is
        // reached only on the success path below.
        if (Input.location.status != LocationServiceStatus.Running)
        {
            CurrentStatus = STATUS.FAILED;
            yield break;
        }

        // The last reading is copied before Stop is called.
        Latitude = Input.location.lastData.latitude;
        Longitude = Input.location.lastData.longitude;
       
        Input.location.Stop();
        CurrentStatus = STATUS.COMPLETE;
    }

    /// <summary>
    /// 位置情報の取得が完了したかを判定する
    /// </summary>
    public YieldInstruction IsCompleted()
    {
        // Returns the Coroutine so callers can yield on it. It polls once a second, so it can
        // finish up to a second after the status changes. If the status is not ACQUIRING, it
        // finishes right away.
        return StartCoroutine(WaitCompleteAcquringLocation());
    }

    private IEnumerator WaitCompleteAcquringLocation ()
    {
		// 取得処理中はループ処理をキープしておく。
		while (CurrentStatus == STATUS.ACQUIRING) {
			yield return new WaitForSeconds(1);
		}
	}


    /// <summary>
    /// ハッシュをデータを作成します
    /// </summary>
    /// <returns>The location data hash.</returns>
    public string GenerateLocationDataHash()
    {
        // The hash input is both floats' default ToString joined with no separator: 35.5 and 139.7
        // give "35.5139.7". The text follows the current culture's number format.
        string plain_text = Latitude.ToString() + Longitude.ToString();
        return SimpleHash.GetMd5Hash(plain_text);
    }
}
