/*
 * Runs a notification-triggered scene jump as a per-frame state machine that ends by removing its
 * own GameObject. Start optionally fades out, then Update reads the current scene and the
 * network-request flag from GameManager on each frame. InvokeArea tries to open the first area, or
 * the raid battle, and InvokeWorld switches to the world scene as the fallback. Between steps it
 * polls WorldManager or AreaManager until they reach MAIN. When the scene matches the invoke type,
 * Delete fades back in and destroys the object once the fade finishes.
 */
using UnityEngine;
using System.Collections;

public class NotificationAreaLinkManager : EL_Singleton<NotificationAreaLinkManager>
{
    /// <summary>
    /// INIT picks the first transition, WORLD and AREA wait for their managers, END retries
    /// deletion, and DELETE idles while the fade-in runs.
    /// </summary>
    public enum STATE
    {
        INIT,
        WORLD,
        AREA,
        END,
        DELETE,
    }

    public enum INVOKE
    {
        EVENTQUEST,
        RAID,

        END,
    }

    // メンバ
    private STATE m_State;
    /// <summary>
    /// Stays EVENTQUEST (the first value) unless SetInvokeType runs before the first Update, which
    /// already branches on it through InvokeArea.
    /// </summary>
    private INVOKE m_InvokeType;
    /// <summary>
    /// Only read in Start, so setting IsFade afterwards has no effect on the fade-out.
    /// </summary>
    private bool isFade = true;

    // プロパティ
    public bool IsFade { set { isFade = value; } }

    protected override void Initialize()
    {
    }
    
    private void Start()
    {
        m_State = STATE.INIT;

        // フェードアウト開始
        if (isFade)
        {
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Notification(null);
        }
    }

    private void Update()
    {
        GameManager.SceneState scene = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
        // Sampled once per frame and shared by the WORLD and AREA cases, which skip the frame
        // while a request is running.
        bool isNetworkRequest = EL_Singleton<GameManager>.GetInstance().CurrentState == GameManager.State.NETWORKREQUEST;

        switch( m_State )
        {
            case STATE.INIT:
                {
                    if (scene == GameManager.SceneState.WORLD)
                    {
                        m_State = STATE.WORLD;
                    }
                    else if( scene == GameManager.SceneState.AREA )
                    {
                        m_State = STATE.AREA;

                        // 指定エリアへ遷移を試みる
                        if( !InvokeArea() )
                        {
                            // 失敗したので、ワールドマップへ遷移
                            m_State = STATE.WORLD;
                            InvokeWorld();
                        }
                    }
                    else if( scene == GameManager.SceneState.RAID_BATTLE )
                    {
                        // From a raid battle the flow never tries an area directly, so it always
                        // returns to the world map first.
                        m_State = STATE.WORLD;
                        InvokeWorld();
                    }
                    else
                    {
                        // 指定エリアへ遷移を試みる
                        if (InvokeArea())
                        {
                            m_State = STATE.AREA;
                        }
                        else
                        {
                            // 失敗したので、ワールドマップへ遷移
                            m_State = STATE.WORLD;
                            InvokeWorld();
                        }
                    }
                }
                break;
            case STATE.WORLD:
                {
                    // ネットワーク中の時は遷移状態が信用できないので動作しない
                    if (isNetworkRequest == true)
                        break;

                    // Until WorldManager exists and is MAIN, the state stays WORLD and is checked
                    // again next frame.
                    if (EL_Singleton<WorldManager>.GetInstance() != null)
                    {
                        if( EL_Singleton<WorldManager>.GetInstance().State == WorldManager.STATE.MAIN )
                        {
                            // 指定エリアへ遷移を試みる
                            if( InvokeArea() )
                            {
                                m_State = STATE.AREA;
                            }
                            else
                            {
                                // A failed area attempt keeps the state at WORLD, so on the next
                                // MAIN frame the area is tried again and InvokeWorld may run
                                // again.
                                InvokeWorld();
                            }
                        }
                    }
                }
                break;
            case STATE.AREA:
                {
                    // ネットワーク中の時は遷移状態が信用できないので動作しない
                    if (isNetworkRequest == true)
                        break;

                    // A raid does not wait for AreaManager, so it reaches END on the first frame
                    // without a network request.
                    if ( ( m_InvokeType == INVOKE.RAID ) ||
                         ( (EL_Singleton<AreaManager>.GetInstance() != null) && ( EL_Singleton<AreaManager>.GetInstance().State == AreaManager.STATE.MAIN ) ) )
                    {
                        m_State = STATE.END;
                    }
                }
                break;
            case STATE.END:
                {
                    // Delete refuses until the scene matches the invoke type, so END keeps
                    // retrying on each frame.
                    if( Delete() )
                    {
                        m_State = STATE.DELETE;
                    }
                }
                break;

            case STATE.DELETE:
                break;

        }
    }

    // フェードを解除して削除する
    public bool Delete()
    {
        if( IsDeleteType() == false)
            return false;

        // Destruction waits for the fade-in callback, and the DELETE state keeps Update from
        // repeating the request meanwhile.
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Notification( () =>
        {
            Destroy( gameObject );
        } );

        return true;
    }

    // 削除可能なタイプか？
    private bool IsDeleteType()
    {
        GameManager.SceneState scene = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
        // EVENTQUEST may be deleted only in AREA and RAID only in RAID_BATTLE, while END falls to
        // default and may be deleted in any scene.
        switch( m_InvokeType )
        {
            case INVOKE.EVENTQUEST:
                if( scene != GameManager.SceneState.AREA )
                {
                    return false;
                }
                break;
            case INVOKE.RAID:
                if( scene != GameManager.SceneState.RAID_BATTLE )
                {
                    return false;
                }
                break;

            default:
                break;
        }

        return true;
    }

    // ワールドを表示
    private bool InvokeWorld()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // 次のスキャンで見つかったワールドが最前面になるので、なるべく呼び出されないようにする
        if (gm.GetCurrentWorldId() != 1 && m_InvokeType != INVOKE.RAID)
        {
            gm.SetNextWorldId(1);
        }
        gm.ChangeScene(GameManager.SceneState.WORLD);

        return true;
    }

    // エリアを表示（進行可能なエリアがなければ失敗）
    private bool InvokeArea()
    {

        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // The raid path only needs a WorldManager instance, not an area list or world 1.
        if (m_InvokeType == INVOKE.RAID)
        {
            if (EL_Singleton<WorldManager>.GetInstance() != null)
            {
                gm.ChangeScene(GameManager.SceneState.RAID_BATTLE);
                return true;
            }
            return false;
        }

        // A non-raid area jump fails unless world 1 is current, which makes INIT and WORLD fall
        // back to InvokeWorld.
        if (gm.GetCurrentWorldId() != 1)
            return false;

        // エリアの一覧を取得する
        ArrayList arealist = gm.GetAreaDataList();
        if (arealist == null)
            return false;

        // 現時点では指定なしの場合、1番目に遷移する
        int locateIndex = 0;
        // The index is always 0, so the first entry is used and an empty list makes the call fail.
        if (locateIndex >= arealist.Count)
            return false;

        AreaData area = (AreaData)arealist[locateIndex];
        if( area == null )
            return false;

        if (EL_Singleton<WorldManager>.GetInstance() == null)
            return false;

        // エリアへ遷移
        gm.immediateOpenEventDungeonId = 1;
        EL_Singleton<WorldManager>.GetInstance().InvokeArea(area);
    
        return true;
    }

    // 遷移先の種類を指定する
    public void SetInvokeType(INVOKE type)
    {
        m_InvokeType = type;
    }
}
