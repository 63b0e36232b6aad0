/*
 * Builds the world map scene shown when a new world opens. Start turns each area context into an
 * area object under BG and sets every area to the locked state. It then spawns an event camera and
 * an effect, and plays the effect's first Animator. When that animation ends, the world BGM starts
 * and two iTween value tweens pan BG across its full range and then to the chosen view point,
 * ending in OnCompleteBG. SetObjectAreaContext, SetFirstWorldEffectHolder and SetOnFinishDelegate
 * must be called before Start runs, because Start reads their fields. The finish delegate comes
 * from OnCompleteBG or, failing that, from OnDestroy, so callers still hear back when Start
 * destroys the object early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NewWorldController : MonoBehaviour
{
    /// <summary>
    /// Pan range for BG in tween units. OnUpdateBG negates the value, so BG's local x runs from
    /// -240 at the right limit to 240 at the left limit.
    /// </summary>
    private const float BG_LIMIT_LEFT  = -240f;
    private const float BG_LIMIT_RIGHT =  240f;

    #region SerializeField
    [SerializeField]
    private GameObject BG;
    [SerializeField]
    private GameObject worldMap;
    #endregion SerializeField

    /// <summary>
    /// Child name matched in SetWorldMapContext to pick the objects that get a RaidAreaCloud.
    /// </summary>
    private readonly string CLOUD_NAME = "AreaCloud";
    #region PrivateMemberValue
    private GameObject     m_eventCamera  = null;
    private GameObject     m_effObj       = null;
    private OnFinishDelegate m_onFinishDelegate = null;
    private ResourceHolder  m_effectHolder = null;
    /// <summary>
    /// Set just before the finish delegate is invoked, so OnDestroy skips calling it again after
    /// OnCompleteBG already did.
    /// </summary>
    private bool           m_isFinishDelegateExecuted = false;
    private List<WorldManager.WorldObjectAreaContext> m_objectAreaContextList = null;
    #endregion PrivateMemberValue
    /// <summary>
    /// Area objects created in Start, in the same order as the context list; entry i was set up
    /// with index i.
    /// </summary>
    private List<GameObject> m_objWorldArea = new List<GameObject>();
    public void SetObjectAreaContext(List<WorldManager.WorldObjectAreaContext> _contextList)
    {
        m_objectAreaContextList = _contextList;
    }

    void Start()
    {
        // With no contexts there is nothing to show. Destroying the object still triggers
        // OnDestroy, which invokes any finish delegate that was set.
        if (null == m_objectAreaContextList || 0 >= m_objectAreaContextList.Count ) {
            UnityEngine.Object.Destroy( this.gameObject );
        }
        else
        {
            int objectAreaNum = m_objectAreaContextList.Count;
            for (int areaCnt = 0; areaCnt < objectAreaNum; areaCnt++) {
                WorldManager.WorldObjectAreaContext objectContext = m_objectAreaContextList[areaCnt];
                GameObject objectArea;
                // A context without a loaded resource falls back to the stock WorldArea prefab. A
                // custom prefab gets a WorldAreaController added so it still exposes IWorldArea.
                if( null == objectContext.resHolder || null == objectContext.resHolder.Resource ) {
                    objectArea = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldArea"));
                }
                else {
                    objectArea = (GameObject)GameObject.Instantiate(objectContext.resHolder.Resource);
                    objectArea.AddComponent<WorldAreaController>();
                }
                objectArea.transform.parent = BG.transform;
                // 各ボタンの初期設定
                IWorldArea worldArea = objectArea.GetComponent<IWorldArea>();
                // No press delegate is passed, so the area buttons stay disabled here.
                // UpdateParts(LOCKED) then shows every area in the locked state, regardless of its
                // saved state.
                worldArea.Setup(areaCnt, objectContext.data, null);
                worldArea.SetLayer((int)GameManager.Layer.World);
                worldArea.UpdateParts(Consts.PROGRESS.LOCKED);
                m_objWorldArea.Add(objectArea);
            }

            m_eventCamera = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldEventCamera"));
            // m_effectHolder must already have been set through SetFirstWorldEffectHolder when
            // Start runs.
            m_effObj      = (GameObject)GameObject.Instantiate(m_effectHolder.Resource);

            Animator[] anim = m_effObj.GetComponentsInChildren<Animator>(true);
            // Only the first Animator found, inactive ones included, drives the sequence. Without
            // one the scene is torn down and OnDestroy reports completion.
            if (anim.Length < 1) {
                UnityEngine.Object.Destroy( this.gameObject );
                return;
            }
            AnimationBundleController animBundleCtrl = anim[0].gameObject.AddComponent<AnimationBundleController>();

            VoteResultEffAudioCtrl voteEffAudioCtrl = m_effObj.AddComponent<VoteResultEffAudioCtrl>();
            voteEffAudioCtrl.AdjustVolume();


            Utils.AttachNotifyObject(m_effObj, this.gameObject, true);

            // エリア解放演出
            float toPos = BG_LIMIT_RIGHT;
            ArrayList arAreaDataList = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
            // The target pan position comes from the custom view point when that is enabled.
            // Otherwise it is the x of the last area in GameManager's list, and it stays at the
            // right limit if that list is empty. The clamp keeps it inside the pan range, e.g. an
            // area at x 300 becomes 240.
            if( EL_Singleton<GameManager>.GetInstance().IsEnableCustomWorldViewPoint ) {
                toPos = EL_Singleton<GameManager>.GetInstance().WorldViewPointX;
            } else {
                int areaMax = arAreaDataList.Count;
                if( 0 < areaMax ) {
                    toPos = ((AreaData)arAreaDataList[ areaMax - 1 ]).x;
                }
            }
            toPos = Mathf.Clamp( toPos, BG_LIMIT_LEFT, BG_LIMIT_RIGHT );
            
            // Places BG at the right-limit position (local x -240) before the effect plays, so the
            // first tween starts without a jump.
            OnUpdateBG( BG_LIMIT_RIGHT );
            // Soft reset stays off until OnDestroy re-enables it.
            EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
            animBundleCtrl.Play( () =>
            {
                EL_Singleton<GameManager>.GetInstance().PlayWorldBgm();
                SoundManager.BgmParam oBgmParam = EL_Singleton<GameManager>.GetInstance().GetWorldBGM();
                // A null BGM param or a bgmId of 1 clears the stored last area BGM; any other
                // param is stored.
                if(( null == oBgmParam )||( 1 == oBgmParam.bgmId )) {
                    EL_Singleton<GameManager>.GetInstance().ClearLastPlayAreaBgm();
                } else {
                    EL_Singleton<GameManager>.GetInstance().SetLastPlayAreaBgmParam( oBgmParam );
                }

                // iTween calls OnUpdateBG and OnCompleteBG by name on this object. The first tween
                // sweeps BG over the full range in 2.5 s. The second waits 3.0 s, so BG rests at
                // the left limit for 0.5 s, then eases to toPos in 1 s; for toPos 100, BG ends at
                // local x -100.
                iTween.ValueTo (gameObject, iTween.Hash ("from", BG_LIMIT_RIGHT, "to", BG_LIMIT_LEFT, "onupdate", "OnUpdateBG", "time", 2.5f,
                                    "absoluteapply", true, "absolutecomplete", true));
                iTween.ValueTo (gameObject, iTween.Hash ("from", BG_LIMIT_LEFT, "to", toPos, "onupdate", "OnUpdateBG", "oncomplete", "OnCompleteBG",
                                    "time", 1.0f, "delay", 3.0f, "easetype", iTween.EaseType.easeInOutQuad, "absoluteapply", true, "absolutecomplete", true));
            });
        }
    }

    /// <summary>
    /// Tween callback that writes the negated value to BG's local x and leaves y and z unchanged.
    /// </summary>
    void OnUpdateBG (float x)
    {
        Vector3 pos = BG.transform.localPosition;
        pos.x = -x;
        BG.transform.localPosition = pos;
    }

    /// <summary>
    /// Runs when the second pan tween completes; the finish delegate is the caller's signal that
    /// the opening sequence is over.
    /// </summary>
    void OnCompleteBG ()
    {
        if (m_onFinishDelegate != null)
        {
            m_isFinishDelegateExecuted = true;
            m_onFinishDelegate();
        }
    }

    void OnDestroy()
    {
        // Covers the early-destroy paths in Start and destruction mid-sequence, so a set delegate
        // still runs when the sequence never reaches OnCompleteBG.
        if (m_isFinishDelegateExecuted == false && m_onFinishDelegate != null)
        {
            m_isFinishDelegateExecuted = true;
            m_onFinishDelegate();
        }
        // The event camera and effect were instantiated without a parent, so they are destroyed
        // here rather than along with this object.
        Utils.SafeDestroy( ref m_eventCamera );
        Utils.SafeDestroy( ref m_effObj      );

        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();
    }

    void Update()
    {

    }

    // Delegates

    public delegate void OnFinishDelegate();

    #region MethodInterface
    public void SetFirstWorldEffectHolder(ResourceHolder holder)
    {
        m_effectHolder = holder;
    }

    public void SetOnFinishDelegate(OnFinishDelegate handle)
    {
        m_onFinishDelegate = handle;
    }

    /// <summary>
    /// Activates worldMap even when it has no renderer or material to take the texture.
    /// </summary>
    public void SetWorldMapTexture( Texture2D tex ) {
        if( null == worldMap ) {
            return;
        }
        worldMap.SetActive( true );
        if (( null == worldMap.renderer )||( null == worldMap.renderer.material )) {
            return;
        }
        worldMap.renderer.material.mainTexture = tex;
    }

    public void SetWorldMapContext( WorldManager.WorldObjectBGContext _context)
    {
        // A custom background replaces worldMap: the default object is hidden and the new one is
        // placed under BG at worldMap's local position.
        if( null == worldMap || null == _context || null == _context.resHolder ) {
            return;
        }
        worldMap.SetActive(false);

        GameObject objectWorldMap = (GameObject)GameObject.Instantiate(_context.resHolder.Resource);
        objectWorldMap.transform.parent = BG.transform;
        objectWorldMap.transform.localPosition = worldMap.transform.localPosition;

        // All descendants, inactive ones included, move to the World layer, and each one named
        // CLOUD_NAME also gets a RaidAreaCloud.
        Transform[] aryChild = objectWorldMap.GetComponentsInChildren<Transform>(true);
        int childResMax = aryChild.Length;
        for (int childResCnt = 0; childResCnt < childResMax; childResCnt++) {
            Transform child = aryChild[childResCnt];
            child.gameObject.layer = (int)GameManager.Layer.World;
            if( child.name == CLOUD_NAME ) {
                child.gameObject.AddComponent<RaidAreaCloud>();
            }
        }
    }
    #endregion MethodInterface
}
