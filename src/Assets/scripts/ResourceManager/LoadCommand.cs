using UnityEngine;

// ResourceManager へ渡す読み込み要求 1 件分.
public class LoadCommand
{
    public enum LoadStatus {
        WAIT,           // 読み込み待ち.
        DOWNLOADING,    // ダウンロード中.
        COMPLETE,       // 完了 ( 失敗時も完了扱い. ReceivedHolder が null ).
    };

    public LoadCommand( string path, int version, string cipheKey = "" )
    {
        m_path = path;
        m_version = version;
        m_cipheKey = cipheKey;
        m_status = LoadStatus.WAIT;
        m_progress = 0.0f;
        m_isLoadedFromCache = false;
    }

    // ダウンロード開始.
    public void StartDownload()
    {
        m_status = LoadStatus.DOWNLOADING;
        m_progress = 0.0f;
    }

    // キャッシュから読み込む.
    public void EnableLoadFromCache()
    {
        m_isLoadedFromCache = true;
    }

    // 完了.
    public void Complete()
    {
        m_status = LoadStatus.COMPLETE;
        m_progress = 1.0f;
    }

    //
    // Public Member.
    //
    public string Path
    {
        get { return m_path; }
    }

    public int Version
    {
        get { return m_version; }
    }

    public string CipheKey
    {
        get { return m_cipheKey; }
    }

    public LoadStatus Status
    {
        get { return m_status; }
    }

    public float Progress
    {
        get { return m_progress; }
        set { m_progress = value; }
    }

    public bool IsLoadedFromCache
    {
        get { return m_isLoadedFromCache; }
    }

    public ResourceHolder ReceivedHolder
    {
        get { return m_receivedHolder; }
        set { m_receivedHolder = value; }
    }

    //
    // Private Member.
    //
    private string m_path;
    private int m_version;
    private string m_cipheKey;
    private LoadStatus m_status;
    private float m_progress;
    private bool m_isLoadedFromCache;
    private ResourceHolder m_receivedHolder;
}
