using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GallerySceneManager : EL_Singleton<GallerySceneManager>
{
    private enum KeyVisualSlot
    {
        Current = 0,
        Next,

        Max,
    }

    private class KeyVisual
    {
        public GalleryKeyVisualWindow window = null;
        public GalleryKeyVisualTitleWindow title = null;
        public GameObject effectObj = null;
    }

    public const int PIECE_COLUMN = 5;
    public const int PIECE_ROW = 3;
    public const int PIECE_NUM = PIECE_COLUMN * PIECE_ROW;

    [SerializeField]
    private EX2D_Button m_returnButton = null;
    [SerializeField]
    private BoxCollider m_touchCollider = null;

    [SerializeField]
    private Transform m_keyVisualMoveObject = null;
    [SerializeField]
    private EX2D_Button m_leftButton = null;
    [SerializeField]
    private EX2D_Button m_rightButton = null;

    private const float SWIPE_LIMIT = 30f;
    private const float SLIDE_TIME = 0.3F;

    private KeyVisual[] m_keyVisual = new KeyVisual[(int)KeyVisualSlot.Max]{ new KeyVisual(), new KeyVisual() };
    private GalleryData m_data = null;
    public GalleryData Data { get { return m_data;}}

    private GameObject m_bgObj = null;
    private int m_currentKeyVisualNo = 0;
    public int CurrentKeyVisualNo { get { return m_currentKeyVisualNo; } }
    private KeyVisual CurrentKeyVisual { get { return m_keyVisual[(int)KeyVisualSlot.Current]; } }
    private GalleryImageData CurrentImageData { get { return m_data.ImageDataList[m_currentKeyVisualNo]; } }
    private bool m_isSwipe = false;
    private bool m_isZoomMode = false;
    private Texture2D m_frameTexture = null;
    private Texture2D m_pieceTexture = null;
    [SerializeField]
    private GalleryScrollViewDialog m_eventListDialog = null;

    [SerializeField]
    private GameObject m_zoomModeRoot = null;
    [SerializeField]
    private BoxCollider m_zoomModeTouchCollider = null;
    [SerializeField]
    private CardStatusViewZoomModeBackButton m_zoomModeBackButton = null;
    [SerializeField]
    private Camera m_zoomModeUICamera = null;
    [SerializeField]
    private exSprite m_zoomModeShadow = null;
    [SerializeField]
    private CardStatusViewZoomModeRotationButton m_zoomModeRotationButton = null;
    private float m_zoomModeTimer = 0f;
    private Camera m_defaultGUICamera = null;
    private int m_defaultGUILayerMask = 0;
    private bool m_isZoomModeMove = false;
    private bool m_isZoomModeTouch = false;
    private bool m_isZoomModeRotation = false;
    private Vector3 m_zoomModeBasePos = Vector3.zero;
    private Vector3 m_zoomModeMoveDir = Vector3.zero;
    private List<CardZoomMode.IZoomMode> m_zoomModeObjList = null;
    private List<CardZoomMode.IZoomMode> m_zoomModeNoEffectObjList = null;
    private CardZoomMode.ZoomModeCameraBase m_zoomModeCamera = null;

    private Transform m_cachedTransform;
    public new Transform CachedTransform { get { return m_cachedTransform; } }
    private GameObject m_keyVisualEffectPrefab = null;

    public bool IsHighQuality
    {
        get
        {
            return !RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default);
        }
    }

#region Instantiate

    public static void CreateInstance()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gallery/GallerySceneManager"));
    }

    protected override void Initialize()
    {
        m_cachedTransform = this.transform;
        m_cachedTransform.parent = EL_Singleton<EX2D_GUIController>.I.transform;
        Utils.InitTransform(m_cachedTransform);

        var gameManager = EL_Singleton<GameManager>.GetInstance();
        m_data = gameManager.GetGalleryData();
        gameManager.SetGalleryData(null);
    }

    IEnumerator Start()
    {
        bool isLoadEnd = true;

        m_currentKeyVisualNo = 0;

        if(CurrentImageData.BGMParam.IsValid())
        {
            isLoadEnd = false;
            EL_Singleton<SoundManager>.I.PlayBgmWithParam(CurrentImageData.BGMParam, ()=>
            {
                isLoadEnd = true;
            });

            while(!isLoadEnd)
            {
                yield return null;
            }
        }

        var texturePathList = new List<string>();

        texturePathList.Add(m_data.GetFrameImagePath());
        texturePathList.Add(m_data.GetPieceImagePath());
        for ( int i=0, n =m_data.ImageDataList.Count ; i < n ; ++i )
        {
            var imageData = m_data.ImageDataList[i];
            if(IsHighQuality)
            {
                if(!imageData.IsCachedHighImage())
                {
                    texturePathList.Add(imageData.GetHighImagePath());
                }
            }
            else
            {
                if(!imageData.IsCachedImage())
                {
                    texturePathList.Add(imageData.GetImagePath());
                }
            }
        }

        if(texturePathList.Count > 0)
        {
            isLoadEnd = false;

            // ゲーム画像テクスチャ
            ResourceManager.LoadTextures(texturePathList , delegate(int result , Texture2D[] textureArray){
                if(result < 0)
                {
                    // ダウンロード失敗
                    this.ErrorExit(result);
                }
                else
                {
                    m_frameTexture = textureArray[0];
                    m_pieceTexture = textureArray[1];
                    isLoadEnd = true;
                }
            });

            while(!isLoadEnd)
            {
                yield return null;
            }
        }

        var commandList = new List<LoadCommand>();

        if(!string.IsNullOrEmpty(m_data.bgAsset))
        {
            commandList.Add(new LoadCommand(m_data.GetBGAssetPath() , m_data.bgAssetVer));
        }

        if(!string.IsNullOrEmpty(m_data.effGlyCompleteAssetName))
        {
            commandList.Add(new LoadCommand(m_data.GetGlyCompleteAssetPath() , m_data.effGlyCompleteAssetVer));
        }
        
        if( commandList.Count > 0 )
        {
            yield return EL_Singleton<ResourceManager>.I.Load(commandList , delegate( Dictionary<string, ResourceHolder> loadDatas ){
                try
                {
                    string path;
                    UnityEngine.Object assetData;

                    if(!string.IsNullOrEmpty(m_data.bgAsset))
                    {
                    path = m_data.GetBGAssetPath();
                    if(!loadDatas.ContainsKey(path))
                    {
                        throw new Exception("error!! download asset " + path );
                    }
                    assetData = loadDatas[ path ].Resource;
                    if(assetData != null)
                    {
                        m_bgObj = UnityEngine.Object.Instantiate(assetData) as GameObject;
                        Utils.InitTransform(m_bgObj.transform);
                        Utils.SetLayerChildren(m_bgObj, "3DUI");

                        var camera = m_bgObj.GetComponentInChildren<Camera>();
                        if(camera == null)
                        {
                            throw new Exception("error!! not found bg camera " + path );
                        }
                        camera.cullingMask = 1 << LayerMask.NameToLayer("3DUI");
                    }
                    else
                    {
                        throw new Exception("error!! load asset " + path );
                    }
                    }

                    if(!string.IsNullOrEmpty(m_data.effGlyCompleteAssetName))
                    {
                    path = m_data.GetGlyCompleteAssetPath();
                    if(!loadDatas.ContainsKey(path))
                    {
                        throw new Exception("error!! download asset " + path );
                    }
                    m_keyVisualEffectPrefab = loadDatas[ path ].Resource as GameObject;
                    if(m_keyVisualEffectPrefab == null)
                    {
                        throw new Exception("error!! load asset " + path );
                    }
                    }
                }
                catch(Exception)
                {
                    this.ErrorExit();
                }
            });
        }

        UnityEngine.Resources.UnloadUnusedAssets();

        for(int i=0;i<(int)KeyVisualSlot.Max;++i)
        {
            var window = GameObject.Instantiate(Resources.Load("Prefabs/Gallery/GalleryKeyVisualWindow"));
            if(window == null)
            {
                this.ErrorExit();
                yield break;
            }

            var windowComponent = m_keyVisual[i].window = (window as GameObject).GetComponent<GalleryKeyVisualWindow>();
            if(windowComponent == null)
            {
                this.ErrorExit();
                yield break;
            }
            windowComponent.CachedTransform.parent = m_keyVisualMoveObject;
            Utils.InitTransform(windowComponent.CachedTransform.transform);
            while(!windowComponent.IsInitialize)
            {
                yield return null;
            }
            windowComponent.SetUITexture(m_frameTexture, m_pieceTexture);

            var title = GameObject.Instantiate(Resources.Load("Prefabs/Gallery/GalleryKeyVisualTitleWindow"));
            if(title == null)
            {
                this.ErrorExit();
                yield break;
            }

            var titleComponent = m_keyVisual[i].title = (title as GameObject).GetComponent<GalleryKeyVisualTitleWindow>();
            if(titleComponent == null)
            {
                this.ErrorExit();
                yield break;
            }
            titleComponent.onClick = OpenListDialog;
            Vector3 pos = titleComponent.CachedTransform.localPosition;
            titleComponent.CachedTransform.parent = windowComponent.CachedTransform;
            titleComponent.CachedTransform.localPosition = pos;
        }

        // 現在のキービジュアルを開いたものにする
        isLoadEnd = false;
        m_currentKeyVisualNo = 0;
        ChangeKeyVisual(m_keyVisual[0], m_currentKeyVisualNo, () =>{
            isLoadEnd = true;
        });
        while (!isLoadEnd)
        {
            yield return null;
        }

        // 次のキービジュアルは右の画面外にしておく
        var trans = m_keyVisual[1].window.CachedTransform;
        var nextWindowPos = trans.localPosition;
        nextWindowPos.x = Screen.width * 2f;
        trans.localPosition = nextWindowPos;

        m_eventListDialog.gameObject.SetActive(true);
        m_eventListDialog.Initialize(CloseListDialog);
        m_eventListDialog.gameObject.SetActive(false);

        EL_Singleton<EX2D_GUIController>.I.PushBackButton(m_returnButton);

        m_zoomModeRoot.SetActive(false);

        EL_Singleton<GameManager>.I.ActiveTopMenu(false);

        EL_Singleton<FaderManager>.I.FadeIn_Master(null);
    }

    private void ChangeKeyVisual(KeyVisual keyVisual, int keyVisualNo, Action onComplete)
    {
        var imageData = m_data.ImageDataList[keyVisualNo];

        if (imageData.BGMParam.IsValid())
        {
            EL_Singleton<SoundManager>.I.PlayBgmWithParam(imageData.BGMParam);
        }

        if (m_keyVisualEffectPrefab != null && imageData.IsFullOpenPiece())
        {
            if (keyVisual.effectObj == null)
            {
                keyVisual.effectObj = UnityEngine.Object.Instantiate(m_keyVisualEffectPrefab) as GameObject;
                var trans = keyVisual.effectObj.transform;
                trans.parent = keyVisual.window.CachedTransform;
                Utils.InitTransform(trans);
            }
            else
            {
                keyVisual.effectObj.SetActive(true);
            }
        }
        else
        {
            if(keyVisual.effectObj != null)
            {
                keyVisual.effectObj.SetActive(false);
            }
        }

        keyVisual.title.Text = imageData.title;
        keyVisual.window.SetPiece(imageData.pieceFlags);
        if( keyVisual.window.IsSameTexture(imageData,IsHighQuality))
        {
            onComplete();
        }
        else
        {
            keyVisual.window.UnloadImage();
            keyVisual.window.LoadImage(imageData, IsHighQuality, onComplete);
        }
    }

    private void ErrorExit(int result = -1)
    {
        EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
            (int)DialogManager.DIALOG_TYPE.OK, result,
            (status) => 
            {
                EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
                this.Release();
            }
        );
    }

    private void Release()
    {
        Utils.SafeDestroy(ref m_bgObj);
        EL_Singleton<FaderManager>.I.ResetForceDisableUpdateFlag();
        EL_Singleton<GameManager>.I.ActiveTopMenu(true);
        GameObject.Destroy(this.gameObject);
    }
#endregion

    public void OnSoftwareReset()
    {
        this.Release();
        EL_Singleton<GameManager>.I.ResetBackFromDeckData();
        EL_Singleton<GameManager>.I.reOpenEventDungeonIndex = -1;
        EL_Singleton<PlayersStatus>.GetInstance().isLastOpenTalkQuest = false;
    }

    void OnClickReturn()
    {
        EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() =>
        {
            // 前のシーンに戻る
            EL_Singleton<GameManager>.GetInstance().ChangeAreaScene(true);
            this.Release();
        });
    }

    void OpenListDialog()
    {
        EL_Singleton<EX2D_GUIController>.I.RemoveBackButton(m_returnButton);

        m_eventListDialog.gameObject.SetActive(true);
        m_eventListDialog.Open();
    }

    void CloseListDialog(int no)
    {
        m_eventListDialog.gameObject.SetActive(false);
        EL_Singleton<EX2D_GUIController>.I.PushBackButton(m_returnButton);

        if(m_currentKeyVisualNo != no)
        {
            bool isMoveLeft = (no < m_currentKeyVisualNo);
            m_currentKeyVisualNo = no;

            MoveChangeKeyVisual(isMoveLeft);
        }
    }

    void OnClickLeft()
    {
        if (m_currentKeyVisualNo-1 >= 0)
        {
            m_currentKeyVisualNo--;
        }
        else
        {
            m_currentKeyVisualNo = m_data.ImageDataList.Count - 1;
        }

        MoveChangeKeyVisual(true);
    }

    void OnClickRight()
    {
        m_currentKeyVisualNo = (m_currentKeyVisualNo + 1) % m_data.ImageDataList.Count;

        MoveChangeKeyVisual(false);
    }

    void OnPressKeyVisual(Vector3 pos)
    {
        iTween.Stop(m_keyVisualMoveObject.gameObject);
        m_isSwipe = false;
    }

    void OnReleaseKeyVisual(Vector3 pos)
    {
        var gui = EL_Singleton<EX2D_GUIController>.GetInstance();

        var dis = gui.ReleasePos1.x - gui.PressedPos1.x;

        if (Mathf.Abs(dis) > SWIPE_LIMIT)
        {
            var isMoveLeft = (dis >= 0);
            if (isMoveLeft) { OnClickLeft(); return; }
            else { OnClickRight(); return; }
        }
    }

    void MoveChangeKeyVisual(bool isMoveLeft)
    {
        m_isSwipe = true;
        SetActiveTouchObuject(false);

        var nextWindow = m_keyVisual[(int)KeyVisualSlot.Next].window;
        nextWindow.gameObject.SetActive(true);

        var pos = nextWindow.CachedTransform.localPosition;
        pos.x = Mathf.Abs(pos.x);
        if (isMoveLeft)
        {
            pos.x *= -1f;
        }
        nextWindow.CachedTransform.localPosition = pos;

        ChangeKeyVisual(m_keyVisual[(int)KeyVisualSlot.Next], this.m_currentKeyVisualNo, () =>
        {
            iTween.MoveTo(this.m_keyVisualMoveObject.gameObject, iTween.Hash(
                "x", -pos.x,
                "islocal", true,
                "time", SLIDE_TIME,
                "easetype", iTween.EaseType.easeOutQuad,
                "oncomplete", (Action)(()=>
                {
                    var tmp = nextWindow.CachedTransform.localPosition;

                    // カレントのキービジュアル位置をネクストと同じ位置に移動
                    m_keyVisual[(int)KeyVisualSlot.Current].window.CachedTransform.localPosition = tmp;
                    
                    pos = tmp;
                    pos.x = 0f;
                    nextWindow.CachedTransform.localPosition = pos;

                    // スロット入れ替え
                    var tmpKeyVisual = m_keyVisual[(int)KeyVisualSlot.Next];
                    m_keyVisual[(int)KeyVisualSlot.Next] = m_keyVisual[(int)KeyVisualSlot.Current];
                    m_keyVisual[(int)KeyVisualSlot.Current] = tmpKeyVisual;

                    // スライドしたものを元に戻す
                    pos = m_keyVisualMoveObject.localPosition;
                    pos.x = 0f;
                    m_keyVisualMoveObject.localPosition = pos;

                    m_keyVisual[(int)KeyVisualSlot.Next].window.gameObject.SetActive(false);

                    this.SetActiveTouchObuject(true);
                })
            ));
        });
    }

    private void SetActiveTouchObuject(bool isEnabled)
    {
        m_touchCollider.enabled = isEnabled;
		m_keyVisual[0].title.IsEnabledTouch = isEnabled;
        m_leftButton.gameObject.SetActive(isEnabled);
        m_rightButton.gameObject.SetActive(isEnabled);
    }

    
    #region Zoom
    void OnClickKeyVisual(EX2D_Button button)
    {
        if (m_isSwipe)
        {
            return;
        }

        if (CurrentImageData.IsFullOpenPiece())
        {
            // 全開
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.Decide);
            StartZoomMode();
        }
        else
        {
            // アイテム取得説明
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.Decide);
            GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.GetDialogType.OK, string.Empty, CurrentImageData.hintMessage, true);

            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        }
    }

    #region ZoomMode
    private void StartZoomMode()
    {
        SetActiveTouchObuject(false);

        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
        EL_Singleton<EX2D_GUIController>.I.RemoveBackButton(m_returnButton);

        StartCoroutine(StartZoomModeWork());

        PhoneTypeAdjustManager.GetInstance().SetFillInBlankActive(false);
    }

    private IEnumerator StartZoomModeWork()
    {
        EL_Singleton<EX2D_GUIController>.I.IsEnabledDoubleTouchMode = true;
        EL_Singleton<EX2D_GUIController>.I.enable = false;

        m_zoomModeTouchCollider.enabled = false;

        m_zoomModeObjList = new List<CardZoomMode.IZoomMode>();
        m_zoomModeNoEffectObjList = new List<CardZoomMode.IZoomMode>();

        var window = CurrentKeyVisual.window;

        window.SetZoomMode();

        var target = window.ImageRenderer.transform;

        var zoomModeCamera = m_zoomModeCamera = new CardZoomMode.ZoomModeCameraOrthographic(
            EL_Singleton<EX2D_GUIController>.I.GUICamera,
            target,
            160f,
            target.position.z - 50,
            250.0f
        );

        CardZoomMode.SetupZoomModeCamera(
                this.gameObject,
                zoomModeCamera,
                m_zoomModeObjList,
#if UNITY_WEBPLAYER
                0f, // モーションブレンドするとおかしくなる
#else
                0.35f,
#endif
                0f, 0.35f, 0.1f, false
        );

        var zoomModeObj = new CardZoomMode.ZoomModeObject(m_zoomModeShadow.transform, true);
        zoomModeObj.onStart = (obj) =>
        {
            obj.Trans.gameObject.SetActive(true);

            obj.time = 0.15f;
            OnUpdateZoomModeShadow(0f);

            iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
            iTween.ValueTo(obj.Trans.gameObject, iTween.Hash(
                "name", obj.Trans.name,
                "from", 0f,
                "to", 1f,
                "time", obj.time,
                "easetype", iTween.EaseType.linear,
                "onupdate", (Action<float>)(OnUpdateZoomModeShadow)
            ));
        };

        zoomModeObj.onEnd = (obj) =>
        {
            obj.time = 0.2f;

            iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
            iTween.ValueTo(obj.Trans.gameObject, iTween.Hash(
                "name", obj.Trans.name,
                "from", 1f,
                "to", 0f,
                "time", obj.time,
                "easetype", iTween.EaseType.linear,
                "onupdate", (Action<float>)(OnUpdateZoomModeShadow),
                "oncomplete", (Action)(() =>
                {
                    obj.Trans.gameObject.SetActive(false);
                })
            ));
        };

        m_zoomModeObjList.Add(zoomModeObj);

        if (CurrentKeyVisual.effectObj != null)
        {
            zoomModeObj = new CardZoomMode.ZoomModeObject(CurrentKeyVisual.effectObj.transform, true);
            zoomModeObj.onStart = (obj) =>
            {
                obj.time = 0.15f;
                this.StartCoroutine (Utils.WaitForSecondsCallback(obj.time, () =>
                {
                    obj.Trans.gameObject.SetActive(false);
                }));
            };
            zoomModeObj.onEnd = (obj) =>
            {
                obj.time = 0.15f;
                this.StartCoroutine (Utils.WaitForSecondsCallback(obj.time, () =>
                {
                    obj.Trans.gameObject.SetActive(true);
                }));
            };
            m_zoomModeObjList.Add(zoomModeObj);
        }

        float waitTime = 0f;
        for (int i = 0; i < m_zoomModeObjList.Count; ++i)
        {
            m_zoomModeObjList[i].OnStart();

            if (m_zoomModeObjList[i].Time > waitTime)
            {
                waitTime = m_zoomModeObjList[i].Time;
            }
        }

        for (int i = 0; i < m_zoomModeNoEffectObjList.Count; ++i)
        {
            m_zoomModeNoEffectObjList[i].OnStart();
        }

        m_zoomModeRoot.gameObject.SetActive(true);
        m_zoomModeBackButton.Initialize(OnEndZoomMode);
        m_zoomModeRotationButton.Initialize( OnClickRotation );

        EL_Singleton<GameManager>.I.ActiveBottomMenu(false);

        yield return new WaitForSeconds(waitTime + 0.1f);
        yield return new WaitForEndOfFrame();

        m_zoomModeCamera.CreateAreaObject();

        EL_Singleton<EX2D_GUIController>.I.enable = true;

        m_isZoomMode = true;

        m_zoomModeBackButton.PlayMoveIn(
            CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME,
            0f, iTween.EaseType.easeOutCirc);

        m_zoomModeRotationButton.PlayMoveIn(
            CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME,
            0f, iTween.EaseType.easeOutCirc);

        m_zoomModeTimer = 0f;
        m_zoomModeTouchCollider.enabled = true;

        ChangeZoomModeGUICamera();
    }

    private void OnUpdateZoomModeShadow(float val)
    {
        Color color = m_zoomModeShadow.color;
        color.a = val;
        m_zoomModeShadow.color = color;
    }

    private void ChangeZoomModeGUICamera()
    {
        m_defaultGUICamera = EL_Singleton<EX2D_GUIController>.I.GUICamera;
        EL_Singleton<EX2D_GUIController>.I.SetGUICamera(m_zoomModeUICamera);

        m_defaultGUILayerMask = (int)EL_Singleton<EX2D_GUIController>.I.GUILayerMask;
        EL_Singleton<EX2D_GUIController>.I.GUILayerMask = (LayerMask)(1 << LayerMask.NameToLayer("CustomUI"));
    }

    private void OnEndZoomMode(EX2D_Button button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        if (m_isZoomModeRotation)
        {
            return;
        }

        StartCoroutine(OnEndZoomModeWork());

        PhoneTypeAdjustManager.GetInstance().SetFillInBlankActive(true);
    }

    private IEnumerator OnEndZoomModeWork()
    {
        m_isZoomMode = false;

        EL_Singleton<EX2D_GUIController>.I.SetGUICamera(m_defaultGUICamera);
        EL_Singleton<EX2D_GUIController>.I.GUILayerMask = (LayerMask)m_defaultGUILayerMask;

        CardZoomMode.StopCameraTween(this.gameObject);

        float waitTime = 0f;
        for (int i = 0; i < m_zoomModeObjList.Count; ++i)
        {
            m_zoomModeObjList[i].OnEnd();

            if (m_zoomModeObjList[i].Time > waitTime)
            {
                waitTime = m_zoomModeObjList[i].Time;
            }
        }
        float delay = 0.2f;
        if (!m_zoomModeBackButton.collider.enabled)
        {
            delay = 0f;
        }
        m_zoomModeBackButton.PlayMoveOut(
            CardZoomMode.ZOOM_MODE_BACK_BUTTON_OUT_TIME,
            delay,
            iTween.EaseType.easeOutExpo);

        m_zoomModeRotationButton.PlayMoveOut(
            CardZoomMode.ZOOM_MODE_BACK_BUTTON_OUT_TIME,
            delay,
            iTween.EaseType.easeOutExpo);

        EL_Singleton<EX2D_GUIController>.I.IsEnabledDoubleTouchMode = false;
        EL_Singleton<EX2D_GUIController>.I.enable = false;

        m_zoomModeTouchCollider.enabled = false;

        yield return new WaitForSeconds(waitTime + 0.1f);
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < m_zoomModeNoEffectObjList.Count; ++i)
        {
            m_zoomModeNoEffectObjList[i].OnEnd();
        }

        EL_Singleton<EX2D_GUIController>.I.enable = true;

        this.SetActiveTouchObuject(true);
        EL_Singleton<GameManager>.I.ActiveBottomMenu(true);

        m_zoomModeRoot.gameObject.SetActive(false);
        m_zoomModeObjList = null;

        m_zoomModeCamera.Destroy();
        m_zoomModeCamera = null;

        CurrentKeyVisual.window.ResetZoomMode();

        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();
        EL_Singleton<EX2D_GUIController>.I.PushBackButton(m_returnButton);
    }

    private void OnUpdateZoomModeCameraSize(float value)
    {
        CardZoomMode.OnUpdateZoomModeCameraSize(m_zoomModeCamera, value);
    }
    private void OnUpdateZoomModeCameraRate(float rate)
    {
        CardZoomMode.OnUpdateZoomModeCameraRate(m_zoomModeCamera, rate);
    }

    private void OnPressedZoomModeCard(Vector3 pos)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnPressedZoomModeCard(
            this.gameObject,
            m_zoomModeCamera,
            out m_isZoomModeMove,
            out m_isZoomModeTouch,
            out m_zoomModeTimer,
            m_zoomModeBackButton,
            m_zoomModeRotationButton
        );
    }

    private void OnReleaseZoomModeCard(Vector3 pos)
    {
        if (!m_isZoomMode || !m_isZoomModeTouch)
        {
            return;
        }

        CardZoomMode.OnReleaseZoomModeCard(
            this.gameObject,
            m_zoomModeCamera,
            out m_isZoomModeTouch,
            out m_zoomModeTimer,
            ref m_zoomModeBasePos,
            ref m_zoomModeMoveDir
        );
        this.CheckCameraSizeLimit();
    }

    private void OnClickZoomModeCard(EX2D_Button button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnClickZoomModeCard(
            this.gameObject,
            m_zoomModeCamera,
            ref m_isZoomModeMove,
            ref m_zoomModeBasePos,
            ref m_zoomModeMoveDir
        );
    }

    private void OnMoveZoomModeCard(Vector3 pos)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnMoveZoomModeCard(
            m_zoomModeCamera,
            out m_isZoomModeMove
        );
    }

    private void OnPressedZoomModeCardSecond(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.StopCameraTween(this.gameObject);
    }

    private void OnReleasedZoomModeCardSecond(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        this.CheckCameraSizeLimit();
    }

    private void CheckCameraSizeLimit()
    {
        CardZoomMode.CheckCameraSizeLimit(this.gameObject, m_zoomModeCamera);
    }

    private void OnMultiMoveZoomModeCard(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnMultiMoveZoomModeCard(
            m_zoomModeCamera,
            out m_isZoomModeMove
        );
    }

    private void OnClickRotation( EX2D_Button button )
    {
        if ( !m_isZoomMode )
        {
            return;
        }

        if ( m_isZoomModeRotation )
        {
            return;
        }

        m_isZoomModeTouch = false;
        m_isZoomModeRotation = true;
        m_zoomModeBackButton.IsClickEnabled = false;

        CardZoomMode.OnClickRotation(
            this.gameObject,
            m_zoomModeCamera,
            ref m_isZoomModeMove,
            ref m_zoomModeBasePos,
            ref m_zoomModeMoveDir,
            () =>
            {
                m_isZoomModeRotation = false;
                m_zoomModeBackButton.IsClickEnabled = true;
            }
        );
    }

    private void Update()
    {
        if (m_isZoomMode)
        {
            CardZoomMode.UpdateZoomMode(
                m_zoomModeCamera,
                m_isZoomModeTouch,
                ref m_zoomModeTimer,
                ref m_zoomModeBasePos,
                ref m_zoomModeMoveDir,
                m_zoomModeBackButton,
                m_isZoomModeRotation,
                m_zoomModeRotationButton
            );
        }
    }
    #endregion
    #endregion
}
