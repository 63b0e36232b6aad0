using UnityEngine;

/// <summary>
/// EventBannerControllerスーパークラス
/// </summary>
public abstract class EventBannerControllerBase : MonoBehaviour
{
    /// <summary>
    /// 通信中かどうか
    /// </summary>
    protected bool IsConnecting {
        get {
            return (NetworkRequestManager.GetInstance () != null) && NetworkRequestManager.GetInstance ().isConnecting ();
        }
    }

    /// <summary>
    /// イベントデータを受け取った時に呼ばれる
    /// </summary>
    /// <param name="eventDungeonQuestId">イベント用クエストID</param>
    public virtual void OnReceivedEventDungeonQuestId(int eventDungeonQuestId) {}

    /// <summary>
    /// デッキ編成画面から帰ってきたときに呼ばれる
    /// </summary>
    public virtual void OnReceivedBackFromDeckNotification() {}
}
