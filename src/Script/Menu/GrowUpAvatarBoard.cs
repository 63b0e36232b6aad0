/*
 * Drives a panel of grow-up buttons and circuit patterns and its open and close animations. On
 * Awake it finds children named GROW_UP_BUTTON_n and CIRCUIT_n, attaches a GrowUpAvatarButton or
 * GrowUpAvatarCircuit to each with n as its Id, and collapses the board's scale. SetGrowUpData
 * then matches growth entries to buttons and circuits by Id. Open and Close each run a coroutine
 * that chains two iTween scale tweens. A flag blocks overlapping calls, and a stored delegate is
 * invoked once the second tween finishes.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GrowUpAvatarBoard : MonoBehaviour
{
    private static readonly string NAME_CHARACTOR_SPRITE = "CHARACTOR_BIG_ICON";
    private static readonly string NAME_LINES_PARENT = "CIRCUITS";
    private static readonly string NAME_GROW_UP_BUTTON_PART = "GROW_UP_BUTTON_";
    private static readonly string NAME_CIRCUIT_PART = "CIRCUIT_";

    /// <summary>
    /// Buttons are looked up as GROW_UP_BUTTON_1 to GROW_UP_BUTTON_10 inclusive.
    /// </summary>
    private static readonly int MIN_BUTTON_INDEX = 1;
    private static readonly int MAX_BUTTON_INDEX = 10;

    /// <summary>
    /// Circuits run from CIRCUIT_0 to CIRCUIT_10 inclusive, one index more than the buttons.
    /// </summary>
    private static readonly int MIN_CIRCUIT_INDEX = 0;
    private static readonly int MAX_CIRCUIT_INDEX = 10;

    // キャラクターのイメージ。
    private exSprite m_charactorSprite;

    // 成長のパネルのリスト。
    private List<GrowUpAvatarButton> m_growUpAvatarButtonList;

    // 成長完了を表す回路模様のリスト。
    private List<GrowUpAvatarCircuit> m_circuitList;

    private exSprite m_charactorIcon;

    /// <summary>
    /// Stored by Open or Close, then invoked once and cleared when the second tween ends.
    /// </summary>
    private onCompleteAnimationDelegate m_onCompleteAnimationDelegate;

    /// <summary>
    /// m_isAnimating guards Open and Close against overlap; m_isAnimationPartRunning is the
    /// handshake between the first tween's completion callback and the coroutine waiting on it.
    /// </summary>
    private bool m_isAnimating;
    private bool m_isAnimationPartRunning;

    /// <summary>
    /// Opening first widens x from 0 to 1 with y held at 0.01, then raises y from 0.01 to 1;
    /// closing follows the same path backwards.
    /// </summary>
    private static readonly UnityEngine.Vector3 ANIMATION_MAX_VALUE = new UnityEngine.Vector3(1f, 1f, 1f);
    private static readonly UnityEngine.Vector3 ANIMATION_MID_VALUE = new UnityEngine.Vector3(1f, 0.01f, 1f);
    private static readonly UnityEngine.Vector3 ANIMATION_MIN_VALUE = new UnityEngine.Vector3(0f, 0.01f, 1f);
    private static readonly float ANIMATION_TIME = 0.1f;
    private static readonly float ANIMATION_SPEED = 10.0f;

    void Awake()
    {
        InitializeAllUI();
        // The board starts at the collapsed scale and stays that way until Open runs.
        gameObject.transform.localScale = ANIMATION_MIN_VALUE;
    }

    private void InitializeAllUI()
    {
        RegisterObjects();
    }

    private void RegisterObjects()
    {
        // Each list is built only once; later calls keep the existing lists.
        if(m_growUpAvatarButtonList == null)
        {
            m_growUpAvatarButtonList = InitializeAndGetGrowUpButtonListInChildren(this.gameObject);
        }
        
        if(m_circuitList == null)
        {
            m_circuitList = InitializeAndGetCircuitListInChildren(this.gameObject);
        }
    }

    private static List<GrowUpAvatarButton> InitializeAndGetGrowUpButtonListInChildren(GameObject obj)
    {
        List<GrowUpAvatarButton> growUpAvatarButtons = new List<GrowUpAvatarButton>();

        for(int i = MIN_BUTTON_INDEX; i <= MAX_BUTTON_INDEX; i++)
        {
            // Missing children are skipped, so a list can be shorter and its index differ from Id:
            // with GROW_UP_BUTTON_3 absent, index 2 holds Id 4. Lookups therefore go by Id.
            GameObject tempObj = GameObjectExtension.FindChildWithAll(obj, NAME_GROW_UP_BUTTON_PART + i.ToString(), true);
            if(tempObj == null)
            {
                continue;
            }
            GrowUpAvatarButton growUpButton = AttachGrowUpAvatarButtonComponent(tempObj, i);

            growUpAvatarButtons.Add(growUpButton);
        }

        return growUpAvatarButtons;
    }
    
    private static GrowUpAvatarButton AttachGrowUpAvatarButtonComponent(GameObject obj, int id)
    {
        GrowUpAvatarButton growUpButton = obj.AddComponent<GrowUpAvatarButton>();
        // The number from the child's name becomes the Id that SetGrowUpData and PlayGrowUpEffect
        // match against.
        growUpButton.Initialize(id);
        
        return growUpButton;
    }
    
    private static List<GrowUpAvatarCircuit> InitializeAndGetCircuitListInChildren(GameObject obj)
    {
        List<GrowUpAvatarCircuit> growUpAvatarCircuits = new List<GrowUpAvatarCircuit>();

        for(int i = MIN_CIRCUIT_INDEX; i <= MAX_CIRCUIT_INDEX; i++)
        {
            GameObject tempObj = GameObjectExtension.FindChildWithAll(obj, NAME_CIRCUIT_PART + i.ToString(), true);
            if(tempObj == null)
            {
                continue;
            }
            GrowUpAvatarCircuit growUpButton = AttachGrowUpAvatarCircuitComponent(tempObj, i);

            growUpAvatarCircuits.Add(growUpButton); 
        }

        return growUpAvatarCircuits;
    }
    
    private static GrowUpAvatarCircuit AttachGrowUpAvatarCircuitComponent(GameObject obj, int id)
    {
        GrowUpAvatarCircuit growUpCircuit = obj.AddComponent<GrowUpAvatarCircuit>();
        growUpCircuit.Initialize(id); 
        
        return growUpCircuit;
    }
    
    public void SetGrowUpData(List<AvatarData.GrowthData> growthList)
    {
        growthList.ForEach(growthData =>
        {
            // Each entry is matched by Id to one button and one circuit; the circuit is shown only
            // when the status is COMPLETE, and hidden for LOCK or ACTIVE.
            m_growUpAvatarButtonList.Find(button => button.Id == growthData.id).SetData(growthData);
            m_circuitList.Find(circuit => circuit.Id == growthData.id).SetActive(growthData.status == AvatarData.GrowthData.Status.COMPLETE);
        });
    }

    public void SetGrowUpButtonDelegate(GrowUpAvatarButton.OnPushedDelegate _delegate)
    {
        foreach (GrowUpAvatarButton button in m_growUpAvatarButtonList)
        {
            button.SetPushedDelegate(_delegate);
        }
    }
    
    public void SetEnableAllButtons(bool isEnabled)
    {
        // Only the grow-up buttons change; circuits are not touched.
        SetEnableGrowUpAvatarButton(isEnabled);
    }

    // グロウアップパネルの
    // 押せるようにするかどうかを設定する。
    private void SetEnableGrowUpAvatarButton(bool flag)
    {
        foreach(GrowUpAvatarButton button in m_growUpAvatarButtonList)
        {
            button.SetEnable(flag);
        }
    }

    public float PlayGrowUpEffect(int buttonId)
    {
        GrowUpAvatarButton growUpButton = m_growUpAvatarButtonList.Find(b => b.Id == buttonId);
        if (growUpButton == null)
        {
            // An unknown Id plays nothing and returns 0; otherwise the button's own return value
            // is passed through.
            return 0.0f;
        }
        
        return growUpButton.PlayGrowUpEffect();
    }
    
    public void SetActiveAllButtonEffect(bool isActive)
    {
        foreach (GrowUpAvatarButton button in m_growUpAvatarButtonList)
        {
            button.SetActiveAllButtonEffect(isActive);
        }
    }
    
    public void Close(onCompleteAnimationDelegate onCompleteDelegate)
    {
        // A call made while an animation runs is ignored, and its delegate is never invoked.
        if(m_isAnimating)
        {
            return;
        }
        
        // Button effects are switched off before shrinking; Open does not switch them back on.
        SetActiveAllButtonEffect(false);
        m_isAnimating = true;
        m_onCompleteAnimationDelegate = onCompleteDelegate;
        // The coroutine is started by name, so renaming CloseAnimation or OpenAnimation breaks
        // Open or Close without a compile error. The same applies to the iTween callback names,
        // which iTween looks up by name on gameObject.
        StartCoroutine("CloseAnimation");
    }
    
    public delegate void onCompleteAnimationDelegate();

    public IEnumerator CloseAnimation()
    {
        Hashtable iTweenparams = new Hashtable()
        {
            {"from"     , ANIMATION_MAX_VALUE},
            {"to"       , ANIMATION_MID_VALUE},
            {"time"     , ANIMATION_TIME},
            {"speed"    , ANIMATION_SPEED},
            {"delay"    , 0.0f},
            {"easeType" , iTween.EaseType.linear},
            {"loopType" , iTween.LoopType.none},
            {"onupdate" , "OnUpdateCallBack"},
            {"onupdatetarget" , gameObject},
            {"oncomplete" , "OnCompleteAnimationPart"},
            {"oncompletetarget" , gameObject},
        };
        
        // iTween calls OnUpdateCallBack with the interpolated Vector3, which becomes localScale;
        // at the end it calls OnCompleteAnimationPart, which clears the flag set just below.
        iTween.ValueTo(gameObject, iTweenparams);
        m_isAnimationPartRunning = true;

        // Polled once per frame until the first phase reports completion.
        while(m_isAnimationPartRunning)
        {
            yield return null;
        }

        {
            Hashtable iTweenpartsParams = new Hashtable()
            {
                {"from"     , ANIMATION_MID_VALUE},
                {"to"       , ANIMATION_MIN_VALUE},
                {"time"     , ANIMATION_TIME},
                {"speed"    , ANIMATION_SPEED},
                {"delay"    , 0.0f},
                {"easeType" , iTween.EaseType.linear},
                {"loopType" , iTween.LoopType.none},
                {"onupdate" , "OnUpdateCallBack"},
                {"onupdatetarget" , gameObject},
                {"oncomplete" , "OnAnimationCompleteCallBack"},
                {"oncompletetarget" , gameObject},
            };

            // This second phase ends in OnAnimationCompleteCallBack, which finishes the whole
            // close.
            iTween.ValueTo(gameObject, iTweenpartsParams);
        }
    }
    
    public void Open(onCompleteAnimationDelegate onCompleteDelegate)
    {
        if(m_isAnimating){
            return;
        }
        
        m_isAnimating = true;
        m_onCompleteAnimationDelegate = onCompleteDelegate;
        StartCoroutine("OpenAnimation");
    }
    
    public IEnumerator OpenAnimation()
    {
        {
            Hashtable iTweenpartsParams = new Hashtable()
            {
                {"from"     , ANIMATION_MIN_VALUE},
                {"to"       , ANIMATION_MID_VALUE},
                {"time"     , ANIMATION_TIME},
                {"speed"    , ANIMATION_SPEED},
                {"delay"    , 0.0f},
                {"easeType" , iTween.EaseType.linear},
                {"loopType" , iTween.LoopType.none},
                {"onupdate" , "OnUpdateCallBack"},
                {"onupdatetarget" , gameObject},
                {"oncomplete" , "OnCompleteAnimationPart"},
                {"oncompletetarget" , gameObject},
            };

            iTween.ValueTo(gameObject, iTweenpartsParams);
            m_isAnimationPartRunning = true;
        }

        while(m_isAnimationPartRunning)
        {
            yield return null;
        }

        Hashtable iTweenparams = new Hashtable()
        {
            {"from"     , ANIMATION_MID_VALUE},
            {"to"       , ANIMATION_MAX_VALUE},
            {"time"     , ANIMATION_TIME},
            {"speed"    , ANIMATION_SPEED},
            {"delay"    , 0.0f},
            {"easeType" , iTween.EaseType.linear},
            {"loopType" , iTween.LoopType.none},
            {"onupdate" , "OnUpdateCallBack"},
            {"onupdatetarget" , gameObject},
            {"oncomplete" , "OnAnimationCompleteCallBack"},
            {"oncompletetarget" , gameObject},
        };
        
        // Mirrors CloseAnimation's two steps in the opposite direction.
        iTween.ValueTo(gameObject, iTweenparams);
    }

    private void OnCompleteAnimationPart()
    {
        m_isAnimationPartRunning = false;
    }
    
    private void OnUpdateCallBack(UnityEngine.Vector3 scale){
        transform.localScale = scale;
    }

    private void OnAnimationCompleteCallBack()
    {
        if(m_onCompleteAnimationDelegate != null)
        {
            // The delegate is cleared and m_isAnimating is reset only after it returns, so an Open
            // or Close called from inside the delegate is ignored.
            m_onCompleteAnimationDelegate();
            m_onCompleteAnimationDelegate = null;
        }
        m_isAnimating = false;
    }
}
