/*
 * Runs a guided tour of the raid area map. Setup hides the UI camera, pans the map root from one
 * swipe limit to the other, and settles on the default view. It then zooms in on the home icon and
 * then on the first boss group icon, opening a confirm dialog after each zoom. m_CurrentState and
 * m_IsAnimation decide what OnPressed does next. The finish step restores the UI camera, invokes
 * the callback, re-enables effects and destroys this object. Setup must run first because every
 * later step uses the camera, anim root and area data it caches.
 */
using UnityEngine;

public class RaidAreaTutorial : MonoBehaviour
{
    /// <summary>
    /// デフォルトの座標。
    /// </summary>
    private Vector3 m_DefaultPos = Vector3.zero;

    /// <summary>
    /// Steps of the tour; OnPressed has no case for Start, so presses during the opening pan do
    /// nothing.
    /// </summary>
    enum TutorialState
    {
        Start,
        FinishHomeIntroduction,
        FinishIconIntroduction
    };

    [SerializeField]
    private GameObject m_ConfirmDialog;

    [SerializeField]
    private GameObject m_ConfirmDialogRoot;

    [SerializeField]
    private Renderer m_AreaIcon;

    [SerializeField]
    private SysFontText m_TutorialText;

    [SerializeField]
    private Camera m_TutorialCamera;

    /// <summary>
    /// チュートリアル終了時のコールバック。
    /// </summary>
    private System.Action m_OnTutorialFinishedCallback;

    private TutorialState m_CurrentState;

    /// <summary>
    /// UICamera
    /// </summary>
    private Camera m_UICamera;

    /// <summary>
    /// Pointer instance created lazily by SetTutorialFinger and destroyed in RunTutorialFinish.
    /// </summary>
    private GameObject m_Finger;

    private RaidAreaData m_RaidAreaData;

    /// <summary>
    /// 初期の奥行き
    /// </summary>
    private float m_DefaultSize;

    /// <summary>
    /// アニメーション中か
    /// </summary>
    private bool m_IsAnimation;

    /// <summary>
    /// アニメ用のルートのゲームオブジェクト。
    /// </summary>
    private GameObject m_AnimRoot;

    /// <summary>
    /// Hides the UI camera and puts the tutorial camera at its position so the view lines up, then
    /// starts the opening pan.
    /// </summary>
    public void Setup(System.Action callback, GameObject animRoot)
    {
        EX2D_SwipeController.SwipeInfo swipeInfo = EL_Singleton<EX2D_SwipeController>.GetInstance().GetSwipeInfo();
        m_AnimRoot = animRoot;
        m_RaidAreaData = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData;
        m_UICamera = EL_Singleton<GameManager>.GetInstance().UICamera;
        m_UICamera.gameObject.SetActive(false);

        m_TutorialCamera.transform.position = m_UICamera.transform.position;

        // Event data, when present, overrides the area's own first view x; y and z stay zero.
        if (EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo != null)
        {
            m_DefaultPos = new Vector3(EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.firstViewPosX, 0.0f, 0.0f);
        }
        else
        {
            m_DefaultPos = new Vector3(EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.firstViewPosX, 0.0f, 0.0f);
        }

        // Unzoomed orthographic size; zoom-in halves it, e.g. 10 becomes 5, and zoom-out restores
        // it.
        m_DefaultSize = m_TutorialCamera.orthographicSize;

        m_OnTutorialFinishedCallback = callback;
        m_CurrentState = TutorialState.Start;
        m_ConfirmDialog.SetActive(false);

        // Snaps the root to the swipe maximum x so the pan starts at one end of the map.
        Vector3 localPosition = m_AnimRoot.transform.localPosition;
        localPosition.x = swipeInfo.pos_max.x;
        m_AnimRoot.transform.localPosition = localPosition;

        RunTutorialStartView(swipeInfo.pos_min, swipeInfo.pos_max);
    }

    /// <summary>
    /// 開始時の描画
    /// </summary>
    void RunTutorialStartView(Vector2 MinPos, Vector2 MaxPos)
    {
        // Linear 4 second pan to the minimum x after a 0.5 second delay, then
        // OnFinishRunTutorialStart is called on this object by name.
        iTween.MoveTo(m_AnimRoot, iTween.Hash(
            "x", MinPos.x,
            "islocal", true,
            "delay", 0.5f,
            "time", 4.0f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnFinishRunTutorialStart",
            "oncompletetarget", gameObject
        ));
    }

    /// <summary>
    /// 開始時の描画終了時のコールバック
    /// </summary>
    void OnFinishRunTutorialStart()
    {
        // Eases back to the default x, then begins the home introduction.
        iTween.MoveTo(m_AnimRoot, iTween.Hash(
            "x", m_DefaultPos.x,
            "islocal", true,
            "delay", 0.5f,
            "time", 1.0f,
            "oncomplete", "RunTutorialHomeStart",
            "easetype", iTween.EaseType.easeOutQuint,
            "oncompletetarget", gameObject
        ));
    }

    /// <summary>
    /// Advances the tour one step per press once the dialog is showing.
    /// </summary>
    void OnPressed()
    {
        // The flag stays set from a zoom-out until the following zoom-in completes, so presses
        // during either animation are dropped.
        if (m_IsAnimation == true)
        {
            return;
        }

        switch (m_CurrentState)
        {
            case TutorialState.FinishHomeIntroduction:
                RunTutorialIconStart();
                break;

            case TutorialState.FinishIconIntroduction:
                RunTutorialFinishedIconIntroduction();
                break;
        }
    }

    void RunTutorialHomeStart()
    {
        SetTutorialFinger();

        m_TutorialText.Text = "拠点では、他の魔道士が作成したチームに参加することができます。";
        // Places the finger on the home icon in the anim root's local space, with z -525 keeping
        // it in front.
        m_Finger.transform.localPosition = new Vector3(m_RaidAreaData.homeIconX, m_RaidAreaData.homeIconY, -525f);

        Texture2D texture = EL_Singleton<RaidAreaDataHolder>.I.GetAreaIcon(m_RaidAreaData.homeIconName);
        // A missing icon texture hides the icon renderer instead of showing a blank material.
        if (texture == null)
        {
            m_AreaIcon.gameObject.SetActive(false);
        }
        else
        {
            m_AreaIcon.material.mainTexture = texture;
            m_AreaIcon.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }

        RunZoomInAnimation(m_RaidAreaData.homeIconX, m_RaidAreaData.homeIconY);
        // The state is set as soon as the zoom begins, but m_IsAnimation blocks presses until the
        // dialog opens.
        m_CurrentState = TutorialState.FinishHomeIntroduction;
    }

    void RunTutorialIconStart()
    {
        ClosedDialog();
        // The dialog shrink and the zoom-out run at the same time; RunTutorialIcon runs when the
        // zoom ends.
        RunZoomOutAnimation("RunTutorialIcon");
    }

    void RunTutorialIcon()
    {
        SetTutorialFinger();

        m_TutorialText.Text = "挑みたいクエストを選んで、自分のチームを作ることができます。";
        // Only the first boss group is introduced, so bossGroupList needs at least one entry.
        RaidAreaData.BossGroup bossGroup = m_RaidAreaData.bossGroupList[0];
        m_Finger.transform.localPosition = new Vector3(bossGroup.iconX, bossGroup.iconY, -525f);

        Texture2D texture = EL_Singleton<RaidAreaDataHolder>.I.GetAreaIcon(bossGroup.iconName);
        if (texture == null)
        {
            m_AreaIcon.gameObject.SetActive(false);
        }
        else
        {
            m_AreaIcon.material.mainTexture = texture;
            m_AreaIcon.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }

        RunZoomInAnimation(bossGroup.iconX, bossGroup.iconY);
        m_CurrentState = TutorialState.FinishIconIntroduction;
    }

    void RunTutorialFinishedIconIntroduction()
    {
        ClosedDialog();
        RunZoomOutAnimation("RunFinishTutorial");
    }

    void RunFinishTutorial()
    {
        RunTutorialFinish();
    }

    /// <summary>
    /// The UI camera comes back before the callback runs; destroying this object is left until
    /// last.
    /// </summary>
    void RunTutorialFinish()
    {
        if (m_Finger != null)
        {
            Destroy(m_Finger);
            m_Finger = null;
        }
        
        m_UICamera.gameObject.SetActive(true);

        if (m_OnTutorialFinishedCallback != null)
        {
            m_OnTutorialFinishedCallback();
        }

        EL_Singleton<ex2dptContainer>.GetInstance().SetIsShowEffect(true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Does nothing if a finger already exists, so both intro steps share one instance.
    /// </summary>
    void SetTutorialFinger()
    {
        if (m_Finger != null)
        {
            return;
        }

        m_Finger = Instantiate(Resources.Load("Prefabs/Tutorial/RaidTutorialFinger")) as GameObject;
        // Parented to the anim root so the finger moves with the pans and zooms.
        m_Finger.transform.parent = m_AnimRoot.transform;
    }

    /// <summary>
    /// Zooms from half size back to the default size while returning the root to the default
    /// position, then calls the named method on this object.
    /// </summary>
    void RunZoomOutAnimation(string callback)
    {
        // Without a tutorial camera no zoom runs and no callback fires, so the tour stops here.
        if (m_TutorialCamera == null)
        {
            return;
        }

        m_IsAnimation = true;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", m_DefaultSize * 0.5,
            "to", m_DefaultSize,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "OnCameraZoomUpdate",
            "oncomplete", callback
        ));

        iTween.MoveTo(m_AnimRoot, iTween.Hash(
            "x", m_DefaultPos.x,
            "y", m_DefaultPos.y,
            "islocal", true,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutQuad
        ));
    }

    void RunZoomInAnimation(float PosX, float PosY)
    {
        if (m_TutorialCamera == null)
        {
            return;
        }

        m_IsAnimation = true;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", m_DefaultSize,
            "to", m_DefaultSize * 0.5,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "OnCameraZoomUpdate",
            "oncomplete", "OnCameraZoomInComptete"
        ));

        // Negating the icon coordinates shifts the root the opposite way so the icon moves toward
        // the view center; an icon at (120, -40) puts the root at (-120, 40).
        iTween.MoveTo(m_AnimRoot.gameObject, iTween.Hash(
            "x", -PosX,
            "y", -PosY,
            "islocal", true,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutQuad
        ));
    }

    /// <summary>
    /// Called each frame by ValueTo with the interpolated orthographic size.
    /// </summary>
    void OnCameraZoomUpdate(float param)
    {
        m_TutorialCamera.orthographicSize = param;
    }

    /// <summary>
    /// The dialog opens only after the zoom-in, and input is re-enabled together with it.
    /// </summary>
    void OnCameraZoomInComptete()
    {
        OpenDialog();
        m_IsAnimation = false;
    }

    void OpenDialog()
    {
        m_ConfirmDialog.SetActive(true);
        // Starts the dialog flat on y, then grows it to full height over 0.2 seconds.
        m_ConfirmDialogRoot.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        iTween.ScaleTo(m_ConfirmDialogRoot, iTween.Hash(
            "y", 1,
            "time", 0.2f
        ));
    }

    void ClosedDialog()
    {
        // The dialog is deactivated only after the shrink finishes, so it stays visible during the
        // collapse.
        iTween.ScaleTo(m_ConfirmDialogRoot, iTween.Hash(
            "y", 0,
            "time", 0.2f,
            "oncomplete", "OnFinishedClosedDialog",
            "oncompletetarget", gameObject
        ));
    }

    void OnFinishedClosedDialog()
    {
        m_ConfirmDialog.SetActive(false);
    }
}
