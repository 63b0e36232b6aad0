/*
 * Shows a labelled arrow that leads to the next world. Initialize stores the world id and click
 * callback. It hides the arrow when the id has no label or the callback is missing, and pins it to
 * the left or right screen edge according to m_alineType. StartAnimation plays an entrance
 * sequence that zooms, fades and slides the arrow in, shakes the UI camera, spawns a pop effect
 * and then runs the caller's callback. A collider prefab instanced for the sequence is removed
 * when the sequence ends or when the arrow is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;

public class NextWorldArrow : MonoBehaviour
{
	/// <summary>
	/// Indexed by worldId - 1, so only ids 1 and 2 have a label.
	/// </summary>
	private readonly string[] nextTypeLabels = {
		"newarea_label_01",
		"newarea_label_02"
	};

    //位置合わせの基準
    enum AlineType
    {
        NONE, //位置調整なし
        RIGHT,
        LEFT,
    };

    #region Member
    /// <summary>
    /// Gap kept between the arrow and the screen or letterbox edge. Multiplied by ANIMATION_SCALE
    /// it also gives the 91-unit slide distance used in PlayAnimation.
    /// </summary>
    private const float OFFSET_X     = 13.0f;
    private const float ANIMATION_SCALE = 7f;
    private const float ANIMATION_FADE_PERCENT = 0.7f;
    private const float ANIMATION_OFFSET_Z = -10f;

    private const float SHAKE_OFFSET = 10f;

    private const float ANIMATION_TIME = 1f;
    private const float SHAKE_TIME = 0.2f;
    private const float PARTICLE_DURING_TIME = 1f;

    [SerializeField]
    private GameObject m_bg = null;
    [SerializeField]
    private exSprite   m_label = null;
    [SerializeField]
    private GameObject m_arrowIcon = null;
    [SerializeField]
    private AlineType  m_alineType = AlineType.NONE;

    private int        m_nextwWorldId = 0;
    private OnPressNextWorld m_onClick = null;
    private GameObject m_worldColider = null;

    private Action onComplete;
    #endregion

    #region Delegate
    public delegate void OnPressNextWorld( int nextWorldId );
    #endregion Delegate

    #region MethodInterface
    public void Initialize( int nextWorldId, OnPressNextWorld onClick )
    {
        m_nextwWorldId = nextWorldId;
        m_onClick      = onClick;

        // Ids below 1 have no label and a null callback leaves nothing to call, so the arrow is
        // hidden; the id and callback are still stored first.
        if( 1 > nextWorldId || null == onClick )
        {
            gameObject.SetActive( false );
            return;
        }
        // SetNextWorldId may hide the arrow for ids above the label count, yet the positioning
        // below still runs.
        SetNextWorldId( nextWorldId );

        switch( m_alineType )
        {
            case AlineType.RIGHT:
                // A right-aligned arrow mirrors its icon on x.
                m_arrowIcon.transform.localScale = new Vector3( -1,1,1);
                SetRightPosition();
                break;
            case AlineType.LEFT:
                m_arrowIcon.transform.localScale = new Vector3( 1,1,1);
                SetLeftPosition();

                break;
            case AlineType.NONE:
                break;
        }
    }

    public void OnPressNextWorldButton()
    {
        if( null != m_onClick )
        {
            m_onClick( m_nextwWorldId );
        }
    }
    #endregion MethodInterface

    #region private method
    // 表示するラベルの設定
    void SetNextWorldId(int worldId)
    {
        // With two labels, worldId 2 passes and 3 is hidden. Initialize has already filtered out
        // ids below 1, so the worldId - 1 index stays in range.
        if (this.nextTypeLabels.Length < worldId) {
            gameObject.SetActive(false);
            return;
        }

		string label = this.nextTypeLabels[worldId-1];

        // Looks the label up by name in the sprite's own atlas and commits the change.
        m_label.SetSprite(m_label.atlas, m_label.atlas.GetIndexByName(label), false);
        m_label.Commit();
    }

    void SetRightPosition()
    {
        Vector3 position = transform.position;
        ResizeCamera resize = EL_Singleton<GameManager>.GetInstance().UICameraDialog.GetComponent<ResizeCamera>();
        
        float posLetterBox;
        float posCenter;
        
        Vector3 tmp;
        // ScreenToWorldPoint of (Screen.width, Screen.height) gives the right edge of the screen
        // in world x.
        tmp = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        posCenter = tmp.x;
        posLetterBox = resize.LetterBoxR.transform.position.x;
        
        // The arrow sits OFFSET_X inside whichever is further left, the screen edge or the right
        // letterbox; e.g. edge 320 and letterbox 300 give x 287.
        position.x = Mathf.Min (posCenter, posLetterBox) - OFFSET_X;
        
        transform.position = position;
    }
    
    void SetLeftPosition()
    {
        Vector3 position = transform.position;
        ResizeCamera resize = EL_Singleton<GameManager>.GetInstance().UICameraDialog.GetComponent<ResizeCamera>();
        
        float posLetterBox;
        float posCenter;
        
        Vector3 tmp;
        // Mirror of SetRightPosition: the bottom-left screen corner gives the left edge.
        tmp = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(new Vector3(0,0));
        posCenter = tmp.x;
        posLetterBox = resize.LetterBoxL.transform.position.x;

        // Takes whichever of the left edge and the left letterbox is further right and adds
        // OFFSET_X, so the arrow stays inside both.
        position.x = Mathf.Max (posCenter, posLetterBox) + OFFSET_X;
        
        transform.position = position;
    }

    public void StartAnimation(Action onComplete)
    {
        this.onComplete = onComplete;

        // Every exSprite under the arrow, inactive ones included, starts fully transparent so the
        // FadeTo in PlayAnimation can bring it to alpha 1.
        Transform[] array = this.GetComponentsInChildren<Transform>(true);
        for (int index = 0, length = array.Length; index < length; index++)
        {
            var obj = array[index].gameObject;
            var c = obj.GetComponent<exSprite>();
            if (c != null)
            {
                var color = c.color;
                color.a = 0f;
                c.color = color;
            }
        }

        // The object must be active before StartCoroutine, since Unity does not start coroutines
        // on inactive objects.
        gameObject.SetActive(true);

        StartCoroutine(PlayAnimation());
    }

    IEnumerator PlayAnimation()
    {
        // Drops any collider left from an earlier run so only one instance exists.
        Utils.SafeDestroy( ref m_worldColider );

        m_worldColider = UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/World/WorldOverlaidColider" ) ) as GameObject;


        var selfButton = GetComponent<EX2D_Button>();
        // The arrow's own button stays disabled for the whole sequence and is re-enabled after
        // onComplete runs.
        selfButton.ButtonEnable = false;

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);

        // ScaleFrom starts at 7x the current scale and shrinks back to it over ANIMATION_TIME,
        // while alpha reaches 1 after 0.7 s.
        iTween.ScaleFrom (gameObject, iTween.Hash ("scale",Vector3.one * ANIMATION_SCALE, "islocal",true,"time",ANIMATION_TIME, "easetype",iTween.EaseType.easeInExpo
                                                    , "absoluteapply",true, "absolutecomplete",true));
        iTween.FadeTo( gameObject, iTween.Hash ("a",1f, "time",ANIMATION_FADE_PERCENT, "easetype",iTween.EaseType.easeInQuart, "absoluteapply",true, "absolutecomplete",true));
        var startPos = gameObject.transform.position;
        var animationStartPosX = 0f;
        // The slide starts OFFSET_X * ANIMATION_SCALE (13 * 7 = 91 units) away from the final x.
        // It starts to the right for LEFT arrows, to the left for RIGHT arrows, and in place for
        // NONE, and always 10 units lower on z.
        switch( m_alineType )
        {
            case AlineType.LEFT:
                animationStartPosX = startPos.x + OFFSET_X * ANIMATION_SCALE;
                break; 
            case AlineType.RIGHT:
                animationStartPosX = startPos.x - OFFSET_X * ANIMATION_SCALE;
                break;
            default:
                animationStartPosX = startPos.x;
                break;
        }
        iTween.MoveFrom(gameObject, iTween.Hash("x", animationStartPosX, "z", startPos.z + ANIMATION_OFFSET_Z, "time", ANIMATION_TIME, "easetype", iTween.EaseType.easeInExpo
                                                , "absoluteapply", true, "absolutecomplete", true));

        // Matches ANIMATION_TIME, so the impact steps below start as the entrance tweens finish.
        yield return new WaitForSeconds(1f);

        iTween.ShakePosition(EL_Singleton<GameManager>.GetInstance().UICamera.gameObject, iTween.Hash( "x", SHAKE_OFFSET, "y", SHAKE_OFFSET, "islocal", true, "time", SHAKE_TIME) );
        EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );


        // The pop effect is parented to the arrow at local z -2, so it goes away with the arrow.
        GameObject effectObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/StagePopEffect"));
        effectObj.transform.parent = this.transform;
        effectObj.transform.localPosition = Vector3.back * 2.0f;
        effectObj.transform.localScale    = Vector3.one;

        yield return new WaitForSeconds(1f);

        // The callback runs before the button is re-enabled and the collider removed.
        if (onComplete != null)
            onComplete();

        selfButton.ButtonEnable = true;
        Utils.SafeDestroy( ref m_worldColider );
    }
    #endregion private method

    #region Unity Method
    void OnDestroy()
    {
        // Removes the collider if the arrow is destroyed before PlayAnimation finishes.
        Utils.SafeDestroy( ref m_worldColider );
    }
    #endregion Unity Method
}
