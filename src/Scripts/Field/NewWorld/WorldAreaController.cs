/*
 * Drives an area button built from a custom prefab, finding its parts by child name instead of by
 * serialized references. Setup positions the area and collects the NAME, NEW, ICON_ON and ICON_OFF
 * objects under ROOT. It wires the ICON_ON button to call OnPressedButton by name, hides the area
 * if ROOT or that button is missing, and then applies the saved state. UpdateParts switches the
 * parts on or off for a progress state and re-evaluates the button. ChangeStateAnimationStart
 * plays a scale-in tween only for NEW.
 */
using UnityEngine;

public class WorldAreaController : IWorldArea
{
    #region SerializeField
    /// <summary>
    /// Child names that Setup looks for under the ROOT child.
    /// </summary>
    private const string KEY_ROOT    = "ROOT";
    private const string KEY_NAME    = "NAME";
    private const string KEY_NEW     = "NEW";
    private const string KEY_ICON_ON = "ICON_ON";
    private const string KEY_ICON_OFF= "ICON_OFF";
    #endregion SerializeField
    #region const
    // Area の Z 座標は変更しない。
    // AREA_POS_Z の値を変えると Z の表示順が入れ替わってしまうので、
    // それを防ぐため、下記の値に固定している。
    private const float AREA_POS_Z = -50.0f;
    #endregion
    #region public member
    #region セットアップ演出の際に使用
    /// <summary>
    /// Defaults for the NEW tween: it waits 0.25 s, then scales the whole area from 0.75 to 1 over
    /// 0.25 s.
    /// </summary>
    public float EVENT_ANIM_IN_SCALE = 0.75f;
    public float EVENT_ANIM_TIME = 0.25f;
    public float EVENT_ANIM_DELAY = 0.25f;
    #endregion
    #endregion public member
    #region private member
    private GameObject m_nameObj    = null;
    private GameObject m_newObj     = null;
    private GameObject m_iconOnObj  = null;
    private GameObject m_iconOffObj = null;

    /// <summary>
    /// The only required part; Setup hides the area when ICON_ON has no EX2D_Button.
    /// </summary>
    private EX2D_Button m_buttonIconOn = null;

    private AreaData m_data      = null;
    private int      m_index     = 0;

    private OnPressDelegate onPressDelegate = null;
    private OnChangeStateAnimationCompleteDelegate onChangeStateAnimationCompleteDelegate = null;
    #endregion private member

    // Area の座標を設定したり、エリアの解放・未解放に応じて画像を変更したりするメソッド
    public override void Setup(int index, AreaData data, OnPressDelegate onPressDelegate)
    {
        m_data   = data;
        m_index  = index;
        this.onPressDelegate = onPressDelegate;

        // 絶対座標の指定のため、 base.gameObject.transform.localPosition ではなく、こちらを使用している。
        var tmp = base.gameObject.transform.localPosition;
        tmp.x = m_data.x;
        tmp.y = m_data.y;
        tmp.z = AREA_POS_Z;
        base.gameObject.transform.localPosition = tmp;

        // Transform.Find with a plain name checks direct children only, so ROOT must sit right
        // under this object.
        var root = base.transform.Find(KEY_ROOT);
        if( null == root ) {
            base.gameObject.SetActive(false);

            return;
        }

        // The search covers all descendants of ROOT, inactive ones included. If a name appears
        // more than once, the last match in traversal order is kept.
        var array = root.GetComponentsInChildren<Transform>(true);
        int childMax = array.Length;
        for( int childCnt = 0; childCnt < childMax; childCnt++ ) {
            var child = array[ childCnt ];
            if( null == child ) {
                continue;
            }
            
            if( child.name == KEY_NAME ) {
                m_nameObj    = child.gameObject;
            } else if( child.name == KEY_NEW ) {
                m_newObj     = child.gameObject;
            } else if( child.name == KEY_ICON_ON ) {
                m_iconOnObj  = child.gameObject;
                m_buttonIconOn = child.GetComponent<EX2D_Button>();
            } else if( child.name == KEY_ICON_OFF ) {
                m_iconOffObj = child.gameObject;

            }
        }

        if( null != m_buttonIconOn ) {
            #region add
            // Points the button at OnPressedButton on this object, by name.
            m_buttonIconOn.CallBackClass = gameObject;
            m_buttonIconOn.MethodToInvoke = "OnPressedButton";
            #endregion add
        }

        // チェック
        if( null == m_buttonIconOn )
        {
            base.gameObject.SetActive(false);
            return;
        }

        // Reached only when ROOT and the button both exist, so UpdateParts can rely on
        // m_buttonIconOn.
        UpdateParts((Consts.PROGRESS)m_data.state);
    }

    // ワールドマップアトラスの main_01ボタンのスプライトを選択するメソッド
    // (未開放の時は、エリアボタンがグレーで表示される。初期化時に行う。)
    public override void UpdateParts(Consts.PROGRESS state)
    {
        bool isIconObjActive = false;
        bool isNameObjActive = false;
        bool isNewObjActive  = false;
        var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

        var allReleaseTutorial = (playerStatus.GetTutorialId() >= Consts.TUTORIAL_ID.ALL_RELEASE_AREA);
        var allReleaseFlag     = (UserStatusData.RELEASE_ALLAREA_STATUS.ON == playerStatus.releaseAllAreaStatus);
        // Same release-all rule as WorldArea: a locked area shows as open when the tutorial has
        // reached ALL_RELEASE_AREA and the release-all status is ON.
        var isExceptionAreaOpen = (allReleaseTutorial && allReleaseFlag);

        switch( state )
        {
            case Consts.PROGRESS.LOCKED:
                isIconObjActive = isExceptionAreaOpen;
                isNewObjActive  = false;
                isNameObjActive = isExceptionAreaOpen;
                break;
            case Consts.PROGRESS.NEW:
                isIconObjActive = true;
                isNewObjActive  = true;
                isNameObjActive = true;
                break;
            case Consts.PROGRESS.NORMAL:
            case Consts.PROGRESS.JUST_CLEARD:
            case Consts.PROGRESS.CLEARD:
                isIconObjActive = true;
                isNewObjActive  = false;
                isNameObjActive = true;
                break;
        }


        // ICON_OFF is optional and is shown exactly when ICON_ON is hidden, e.g. a locked area
        // without the release-all condition shows only ICON_OFF.
        Utils.DeactivateChildren( m_iconOnObj, isIconObjActive );
        if( null != m_iconOffObj ) {
            Utils.DeactivateChildren( m_iconOffObj, !isIconObjActive);
        }
        Utils.DeactivateChildren( m_nameObj, isNameObjActive );
        // After the parts, the button is re-evaluated with a true argument. SetButtonEnable(bool)
        // reads m_data.state, not the state passed to UpdateParts.
        Utils.DeactivateChildren( m_newObj, isNewObjActive );
                 
        // ボタンの有効・無効設定
        SetButtonEnable( true );
    }

    // ボタンの操作( Buttonプレハブのコンポーネント EX2D_Button の有効／無効状態を切り替える)
    // isEnable : true ( 表示する ユーザーの好きなタイミングで操作できる状態 ( 非アニメーション時は操作可能 ) )
    //            false( 表示しない ユーザーが操作できない状態 ( アニメーション時に操作不能にしておく為に使用 ) )
    public override void SetButtonEnable(bool isEnable)
    {
        // Falls back to the saved area state, so a LOCKED area stays unpressable even while a
        // running tween shows it as NEW, unless the release-all condition holds.
        SetButtonEnable(isEnable, (Consts.PROGRESS)m_data.state);
    }

    public void SetButtonEnable(bool isEnable, Consts.PROGRESS state)
    {
        switch (state)
        {
            case Consts.PROGRESS.LOCKED: // 未開放
                {
                    var playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

                    var allReleaseTutorial = (playerStatus.GetTutorialId() >= Consts.TUTORIAL_ID.ALL_RELEASE_AREA);
                    var allReleaseFlag     = (UserStatusData.RELEASE_ALLAREA_STATUS.ON == playerStatus.releaseAllAreaStatus);
                    var isExceptionAreaOpen= (allReleaseTutorial && allReleaseFlag);
                    // A locked area needs the release-all condition as well as a press delegate
                    // and a true argument.
                    m_buttonIconOn.ButtonEnable = (isEnable == true && onPressDelegate != null && isExceptionAreaOpen);
                }
                break;
            default:
                {
                    m_buttonIconOn.ButtonEnable = (isEnable == true && onPressDelegate != null);
                }
                break;
        }
    }

    // エリアボタンが押された時のイベントハンドル
    private void OnPressedButton(EX2D_Button button)
    {
        if (onPressDelegate != null)
        {
            // Reports the area data and its index to whoever passed the delegate to Setup.
            onPressDelegate(m_data, m_index);
        }
    }

    // ワールドマップに軌跡が増えていく演出
    public override void ChangeStateAnimationStart(Consts.PROGRESS new_state, OnChangeStateAnimationCompleteDelegate handle)
    {
        onChangeStateAnimationCompleteDelegate = handle;

        switch (new_state)
        {
            // The tween's onstart calls UpdateParts(new_state) once the delay ends, then the
            // update callback scales the whole area toward 1.
            case Consts.PROGRESS.NEW: // 新規解放演出
                {
                    iTween.ValueTo(gameObject,
                                    iTween.Hash("from", EVENT_ANIM_IN_SCALE, "to", 1, "time", EVENT_ANIM_TIME, "delay", EVENT_ANIM_DELAY,
                                                 "easetype", iTween.EaseType.easeInOutBack,
                                                 "onstart", "OnChangeStateAnimationStart", "onstartparams", new_state,
                                                 "onupdate", "OnChangeStateAnimationNewUpdate", "oncomplete", "OnChangeStateAnimationComplete"));
                }
                break;
            // JUST_CLEARD and every other state skip the tween and complete at once, calling the
            // handle before this method returns.
            case Consts.PROGRESS.NORMAL: // 通常イベント演出
            default: // アニメーションなし
                OnChangeStateAnimationComplete();
                break;
        }
    }

    // アニメーション開始
    private void OnChangeStateAnimationStart(Consts.PROGRESS state)
    {
        UpdateParts(state);
    }

    // アニメーション更新 (NEWの状態から、新規解放演出の時)
    private void OnChangeStateAnimationNewUpdate(float param)
    {
        // Scales the whole area object, unlike WorldArea, which scales individual sprites.
        gameObject.transform.localScale = new Vector3(param, param, 1);
    }

    // アニメーション終了
    private void OnChangeStateAnimationComplete()
    {
        if (onChangeStateAnimationCompleteDelegate != null)
        {
            onChangeStateAnimationCompleteDelegate();
        }
    }

    // レイヤー一括設定
    public override void SetLayer(int layer)
    {
        // GetComponentsInChildren includes this object and inactive descendants, so every part
        // ends up on the layer.
        Transform[] ary = GetComponentsInChildren<Transform>(true);
        int childMax = ary.Length;
        for( int childCnt = 0; childCnt < childMax; childCnt++ ) {
            var child = ary[ childCnt ];

            child.gameObject.layer = layer;
        }

        base.gameObject.layer = layer;
    }
}
