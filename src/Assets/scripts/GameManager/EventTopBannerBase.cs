using UnityEngine;

/// <summary>
/// イベントトップバナーの基底クラス.
/// エリア/ギルドイベントクエスト画面の上に出すバナーの表示・開閉アニメーションを受け持つ.
/// </summary>
public abstract class EventTopBannerBase : MonoBehaviour
{
    /// <summary>
    /// 開閉アニメーション時間
    /// </summary>
    private const float TIME_OPEN_CLOSE = 0.2f;

    /// <summary>
    /// 表示中か (閉じられた後にダウンロードが終わったら表示しない)
    /// </summary>
    protected bool m_isShow = false;

    /// <summary>
    /// 表示中か
    /// </summary>
    public bool IsShow
    {
        get { return m_isShow; }
    }

    /// <summary>
    /// バナーの表示/非表示. 非表示は閉じるアニメーションの後に破棄する.
    /// </summary>
    /// <param name="flag">表示するか</param>
    /// <param name="isAssetBundle">アセットバンドルのバナーか</param>
    public void isShowEventBanner(bool flag, bool isAssetBundle = false)
    {
        if (flag)
        {
            m_isShow = true;
            if (isAssetBundle)
            {
                ShowWithAssetBundle();
            }
            else
            {
                ShowWithEventTopData();
            }
            return;
        }

        m_isShow = false;
        Scale(0f, "OnCompleteCloseAndDestroy");
    }

    /// <summary>
    /// アセットバンドルのトップバナー初期化
    /// </summary>
    protected virtual void ShowWithAssetBundle()
    {
    }

    /// <summary>
    /// EventTopDataのトップバナー初期化
    /// </summary>
    protected virtual void ShowWithEventTopData()
    {
    }

    /// <summary>
    /// 破棄時のリソース開放
    /// </summary>
    protected virtual void Release()
    {
    }

    /// <summary>
    /// 検索したDungeonQuestIDを受け取り
    /// </summary>
    public virtual void ReceivedEventDungeonQuestId(int eventDungeonQuestId)
    {
    }

    /// <summary>
    /// デッキからの戻り通知
    /// </summary>
    public virtual void ReceivedBackFromDeckNotification()
    {
    }

    /// <summary>
    /// 準備ができたバナーを開く
    /// </summary>
    protected void Open()
    {
        if (!m_isShow)
        {
            return;
        }
        gameObject.SetActive(true);
        Scale(1f, null);
    }

    /// <summary>
    /// 開くアニメーションで表示する
    /// </summary>
    public void Appear()
    {
        m_isShow = true;
        gameObject.SetActive(true);
        transform.localScale = new Vector3(1f, 0f, 1f);
        Scale(1f, null);
    }

    /// <summary>
    /// アニメーションなしで表示する
    /// </summary>
    public void AppearImmediately()
    {
        iTween.Stop(gameObject);
        m_isShow = true;
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 閉じるアニメーションで隠す
    /// </summary>
    public void Hide()
    {
        m_isShow = false;
        Scale(0f, "OnCompleteHide");
    }

    /// <summary>
    /// アニメーションなしで隠す
    /// </summary>
    public void HideImmediately()
    {
        iTween.Stop(gameObject);
        m_isShow = false;
        transform.localScale = new Vector3(1f, 0f, 1f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 開閉アニメーションを止めて破棄する
    /// </summary>
    public void ForceCloseAnimStopAndDestroy()
    {
        iTween.Stop(gameObject);
        m_isShow = false;
        OnCompleteCloseAndDestroy();
    }

    /// <summary>
    /// バナー内の全ボタンの有効/無効
    /// </summary>
    protected void AllButtonEnabled(bool flag)
    {
        foreach (EX2D_Button button in GetComponentsInChildren<EX2D_Button>(true))
        {
            button.ButtonEnable = flag;
        }
    }

    private void Scale(float scaleY, string onComplete)
    {
        iTween.Stop(gameObject);
        if (onComplete == null)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, scaleY, 1f), "time", TIME_OPEN_CLOSE, "easetype", iTween.EaseType.easeOutQuad));
            return;
        }
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, scaleY, 1f), "time", TIME_OPEN_CLOSE, "easetype", iTween.EaseType.easeOutQuad,
                                               "oncomplete", onComplete, "oncompletetarget", gameObject));
    }

    private void OnCompleteHide()
    {
        gameObject.SetActive(false);
    }

    private void OnCompleteCloseAndDestroy()
    {
        Release();
        Destroy(gameObject);
    }
}
