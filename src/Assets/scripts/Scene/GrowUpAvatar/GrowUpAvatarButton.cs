/*
 * Builds one grow-up node button at Awake. It loads a shared awake-ball prefab once and places a
 * copy as a child, then creates a child "Button" object that carries an EX2D_Button and a box
 * collider. It then finds the point-info and effect children and starts with every effect hidden.
 * A caller then gives the button its id with Initialize and a receiver with SetPushedDelegate; a
 * press returns through OnPushedGrowUpAvatarButton, which forwards that id. SetData pushes one
 * GrowthData entry into the ball, the effect and the point info, so all three show the same
 * status.
 */
using UnityEngine;

public class GrowUpAvatarButton : MonoBehaviour
{
    //const
    //サイズ
    private const float SIZE_BOX_COLLIDER = 50.0f;

    static private readonly string AWAKE_PREFAB_PATH = "Prefabs/Card/CardAwakeBall";
    static private readonly string NAME_BUTTON_INFO = "REQUIRED_POINT";
    static private readonly string NAME_BUTTON_EFFECT = "BUTTON_EFFECT";

    /// <summary>
    /// Handed to the EX2D_Button as the method to invoke, so it must stay equal to the name of
    /// OnPushedGrowUpAvatarButton below; renaming only one of them cuts the press callback without
    /// any compile error.
    /// </summary>
    static private readonly string NAME_ON_PUSH_DELEGATE = "OnPushedGrowUpAvatarButton";
    static private readonly string NAME_BUTTON_OBJ = "Button";
    static private readonly string NAME_BUTTON_LAYER = "QuizUI";

    /// <summary>
    /// Local offset of the ball from the button: 30 units along negative z, with no x or y shift.
    /// </summary>
    static private readonly Vector3 LOCALPOS_AWAKE_BALL = new Vector3(0f,0f,-30f);

    //data
    //覚醒ボール
    static private GameObject awakeBallPrefab;
    //id
    private int m_id;

    //ref
    private EX2D_Button m_button;

    //My compornent
    private GrowUpAvatarButtonEffect m_effect;

    private OnPushedDelegate m_onPushedDelegate;

    //Child object
    private CardAwakeBall m_awakeBall;
    private GrowUpAvatarButtonPointInfo m_buttonInfo;

    /// <summary>
    /// Loads the prefab only while the static cache is empty, so every button after the first
    /// reuses it; if loading fails the cache stays null and the next button's Awake tries again.
    /// </summary>
    static private void LoadAwakeBall()
    {
        if (awakeBallPrefab == null)
        {
            awakeBallPrefab = Resources.Load<GameObject>(AWAKE_PREFAB_PATH);
            if (awakeBallPrefab == null)
            {
                //prefabのロードに失敗
                return;
            }
        }
    }

    /// <summary>
    /// Returns null when no prefab is cached; otherwise the clone is parented under the given
    /// transform at LOCALPOS_AWAKE_BALL and its CardAwakeBall component is returned.
    /// </summary>
    static private CardAwakeBall CreateAwakeBall(Transform parent)
    {
        if (awakeBallPrefab == null)
        {
            return null;
        }

        GameObject awakeBallObj = (GameObject)GameObject.Instantiate(awakeBallPrefab);
        awakeBallObj.transform.parent = parent;
        awakeBallObj.transform.localPosition = LOCALPOS_AWAKE_BALL;

        return awakeBallObj.GetComponent<CardAwakeBall>();
    }

    //----------------------------------------------------------
    // accessor
    //----------------------------------------------------------
    public int Id
    {
        get
        {
            return m_id;
        }
    }

    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    private void Awake()
    {
        // Order matters: the prefab must be cached before CreateObjects clones it, and
        // RegisterObjects must set m_effect before SetActiveAllButtonEffect, which does nothing
        // while m_effect is null.
        LoadAwakeBall();
        CreateObjects();

        RegisterObjects();

        // All effects start hidden; a later SetData turns on the one that matches the status.
        SetActiveAllButtonEffect(false);
    }

    //----------------------------------------------------------
    // my function
    //----------------------------------------------------------
    private void RegisterObjects()
    {
        // Each lookup runs only while its field is still null, so calling this again keeps the
        // components already found.
        if (m_buttonInfo == null)
        {
            m_buttonInfo = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarButtonPointInfo>(gameObject, NAME_BUTTON_INFO);
        }

        if (m_effect == null)
        {
            m_effect = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpAvatarButtonEffect>(gameObject, NAME_BUTTON_EFFECT);
        }
    }

    private void CreateObjects()
    {
        m_awakeBall = CreateAwakeBall(transform);
        m_button = CreateEX2D_Button(transform, gameObject, NAME_ON_PUSH_DELEGATE);
    }

    //----------------------------------------------------------
    // public function
    //----------------------------------------------------------
    /// <summary>
    /// idを設定する
    /// </summary>
    /// <param name="id"></param>
    public void Initialize(int id)
    {
        // This id is what the pushed delegate receives; until Initialize is called it is 0.
        m_id = id;
    }

    /// <summary>
    /// 押された時のdelegate
    /// </summary>
    /// <param name="id"></param>
    public void SetPushedDelegate(OnPushedDelegate dlgt)
    {
        m_onPushedDelegate = dlgt;
    }

    /// <summary>
    /// ボタンが押されたときのコールバック
    /// </summary>
    private void OnPushedGrowUpAvatarButton()
    {
        // Presses that arrive before SetPushedDelegate is called are dropped.
        if (m_onPushedDelegate == null)
        {
            return;
        }

        m_onPushedDelegate(m_id);
    }

    /// <summary>
    /// このボタンを有効にするか
    /// </summary>
    /// <param name="flag"></param>
    public void SetEnable(bool flag)
    {
        // Requires Awake to have run, since m_button is created there.
        m_button.ButtonEnable = flag;
    }

    /// <summary>
    /// 成長の要素を元にボタンの見た目を設定する
    /// </summary>
    /// <param name="data"></param>
    public void SetData(AvatarData.GrowthData data)
    {
        // Trace: a COMPLETE entry passes true as the ball's second argument, shows the COMPLETE
        // effect and shows only the complete text in the point info; LOCK and ACTIVE pass false to
        // the ball.
        SetAwakeBallStatus(data);
        //エフェクトの設定
        if (m_effect != null)
        {
            m_effect.SetStatus(data.status);
        }

        //ポイントの設定
        if (m_buttonInfo != null)
        {
            m_buttonInfo.SetStatus(data.status);
            // The point is written for every status, including COMPLETE, where the point info
            // keeps the text hidden.
            m_buttonInfo.SetPoint(data.requiredPoint);
        }
    }

    /// <summary>
    /// 覚醒球のステータスを設定する
    /// </summary>
    /// <param name="data"></param>
    private void SetAwakeBallStatus(AvatarData.GrowthData data)
    {
        //覚醒ボールの設定
        m_awakeBall.SetBall(data.growUpNodeData,(data.status == AvatarData.GrowthData.Status.COMPLETE));
    }

    /// <summary>
    /// 成長のエフェクトを生成する
    /// </summary>
    /// <returns></returns>
    public float PlayGrowUpEffect()
    {
        // Without an effect child this returns 0; otherwise it passes on the value from the
        // effect's PlayGrowUpEffect.
        if (m_effect == null)
        {
            return 0f;
        }

        return m_effect.PlayGrowUpEffect();
    }

    /// <summary>
    /// エフェクトをすべてactiveにする
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActiveAllButtonEffect(bool isActive)
    {
        if (m_effect == null)
        {
            return;
        }

        m_effect.SetActiveAll(isActive);
    }

    //----------------------------------------------------------
    // static function
    //----------------------------------------------------------

    static private EX2D_Button CreateEX2D_Button(Transform parent, GameObject callBackClass , string methodToInvoke)
    {
        GameObject buttonObj = new GameObject(NAME_BUTTON_OBJ);
        buttonObj.transform.parent = parent;
        buttonObj.transform.localPosition = Vector3.zero;
        buttonObj.layer = LayerMask.NameToLayer(NAME_BUTTON_LAYER);

        // The button is told which object and method name to call back and to play the Decide
        // sound on click.
        EX2D_Button retButton = buttonObj.AddComponent<EX2D_Button>();
        retButton.CallBackClass = callBackClass;
        retButton.MethodToInvoke = methodToInvoke;
        retButton.ClickSoundIndex = SoundManager.SE.Decide;
        retButton.UseClickSound = true;

        // The collider is the button's hit area: a 50 by 50 square centred on the button child, 1
        // deep.
        BoxCollider col = buttonObj.AddComponent<BoxCollider>();
        col.size = new Vector3(SIZE_BOX_COLLIDER, SIZE_BOX_COLLIDER, 1f);

        return retButton;
    }

    //----------------------------------------------------------
    // delegate
    //----------------------------------------------------------
    /// <summary>
    /// ボタンが押されたときのdelegate
    /// </summary>
    /// <param name="id"></param>
    public delegate void OnPushedDelegate(int id);
}
