/*
 * Runs the 3D portal backdrop: it instantiates the portal map model, attaches this object to the
 * model's EventNotify components, and drives camera, gate and background animations and screen
 * fades. PrepareHierarchy finds children with exact names (camera, background, gate) and children
 * that carry the effect prefix, and starts their looping animations. Animation events arrive as
 * '|'-separated strings in OnRecvValueString and are sent by prefix to the effect, fade, sound or
 * background handlers. PlayCameraAnimation either starts Function.Main, whose Update waits for the
 * camera clip to stop and then fades out and back into the loop, or finishes the function.
 * DestroyResources sets m_isDeleted so that later animation calls return early, and it frees the
 * model and the textures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidPortalBack : CustomBehaviour
{
    public enum Function : int
    {
        None = 0,
        Main,
    }   // enum Function

    public enum CameraAnimType : int
    {
        None        = 0,
        Loop,
        Zoom,
        Start
    }   // enum CameraAnimType
//	===========================================================

    public const string PTL_OBJ_NAME_CAMERA = "CAMERA";
    public const string PTL_OBJ_NAME_MODELBG = "MODEL_BG";
    public const string PTL_OBJ_NAME_GATE = "MODEL_GATE";
    /// <summary>
    /// Children whose names contain this prefix are hidden and collected by PrepareHierarchy, then
    /// shown by event strings that start with the child's exact name.
    /// </summary>
    public const string PTL_OBJ_PREFIX_NAME_EFFECT = "EF_ONE_";
    public const string PTL_OBJ_PREFIX_NAME_FADE = "FADE_";
    public const string PTL_OBJ_PREFIX_NAME_SE = "SE_";
    public const string PTL_ANIMEVENT_MODEL_BG_ANIM = "MODELBGANIM";
    [SerializeField]	private GameObject m_portalBackCamera;
    [SerializeField]	private GameObject m_portalDefaultBack;
    [SerializeField]	private GameObject m_fadeObj;
    /// <summary>
    /// The instantiated model; DestroyResources destroys it.
    /// </summary>
    private GameObject m_fieldModel = null;
    private GameObject _weatherEffect = null;
    private Texture2D[] m_texList = null;
    private List<GameObject> m_effectList = new List<GameObject>();
    /// <summary>
    /// The model name without the clone suffix; it prefixes every camera clip name.
    /// </summary>
    private string m_mapModelName = string.Empty;
    /// <summary>
    /// Set by MoveToCastle and read by EventFuncModelBGAnim to decide which background events may
    /// play.
    /// </summary>
    private bool isCameraNearCastle = false;
    private Animation m_cameraAnim = null;
    private Animation[] m_gateAnimationList = null;
    /// <summary>
    /// Once true, camera and gate playback requests are ignored.
    /// </summary>
    private bool m_isDeleted = false;

    private Animation m_modelBgAnim = null;
	
	public void InitModel(int _type, Texture2D[] _texList)
	{
        // The fade overlay starts hidden, and resetting m_isDeleted lets animations play again
        // after an earlier DestroyResources.
        m_fadeObj.SetActive(false);
        m_texList = _texList;
        m_isDeleted = false;
		SetupModel();
	}

    private void SetupModel()
    {
        ResourceHolder holder = GameManager.GetInstance().GetResourceHolderPortalMapModel();
        // Without a holder nothing is built, so m_cameraAnim stays null.
        if (holder != null)
        {
            GameObject fieldModel = null;
            if (fieldModel == null)
            {
                fieldModel = Instantiate(holder.Resource) as GameObject;
            }
            m_fieldModel = fieldModel;
            fieldModel.layer = LayerMask.NameToLayer("3DUI");
            Transform transform = fieldModel.transform;
            transform.parent = this.transform;
            transform.localPosition = new Vector3(0f, 0f, 0f);
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            // Removing Unity's "(Clone)" suffix makes the name match the camera clip prefixes; for
            // example, model "X" with Zoom gives "X_CameraZoom".
            fieldModel.name = fieldModel.name.Replace("(Clone)", string.Empty);
            m_mapModelName = fieldModel.name;
            if (m_texList != null)
            {
                // The caller's textures are applied to the model's children; DestroyResources
                // later destroys them, so the caller must not reuse them.
                GameManager.SetModelChildTexture(fieldModel.transform, m_texList, m_texList.Length);
            }

            PrepareHierarchy(fieldModel);
        }
    }

    public void PrepareHierarchy(GameObject rootObject)
    {
        EventNotify[] eventNotifyList = rootObject.GetComponentsInChildren<EventNotify>();
        if (eventNotifyList == null)
        {
            return;
        }

        foreach (EventNotify eviter in eventNotifyList)
        {
            if (eviter != null)
            {
                // Each notifier inside the model gets this object attached as its target.
                eviter.AttachNotifyObject(gameObject, false);
            }
        }

        {
            Transform[] eltList = rootObject.GetComponentsInChildren<Transform>();
            if (eltList == null)
            {
                return;
            }

            foreach (Transform elt in eltList)
            {
                // The three named cases need an exact name match and use continue to skip the
                // effect check; every other child is tested for the effect prefix anywhere in its
                // name.
                switch (elt.name)
                {
                    case PTL_OBJ_NAME_CAMERA:
                        {
                            GameObject cameraObj = elt.gameObject;
                            m_cameraAnim = cameraObj.GetComponent<Animation>();
                            // The camera loop starts as soon as the camera child is found.
                            PlayCameraAnimation(CameraAnimType.Loop, false);
                        }
                        continue;
                    case PTL_OBJ_NAME_MODELBG:
                        {
                            GameObject cameraObj = elt.gameObject;
                            m_modelBgAnim = cameraObj.GetComponent<Animation>();
                            // Every Animation under MODEL_BG's children plays at once, while
                            // m_modelBgAnim on MODEL_BG itself is kept for clips triggered by
                            // events.
                            foreach (Transform t in cameraObj.transform)
                            {
                                Animation[] aniList = t.gameObject.GetComponentsInChildren<Animation>();
                                if (aniList != null)
                                {
                                    foreach (Animation ani in aniList)
                                    {
                                        ani.Play();
                                    }
                                }
                            }
                        }
                        continue;
                    case PTL_OBJ_NAME_GATE:
                        {
                            GameObject gateObj = elt.gameObject;
                            Animation[] gateAnimList = gateObj.GetComponentsInChildren<Animation>();
                            if (gateAnimList != null)
                            {
                                m_gateAnimationList = gateAnimList;
                            }
                            // Each gate animation plays its first clip whose name contains "Loop".
                            PlayGateAnimation("Loop");
                        }
                        continue;
                }

                if (elt.name.Contains(PTL_OBJ_PREFIX_NAME_EFFECT))
                {
                    elt.gameObject.SetActive(false);
                    m_effectList.Add(elt.gameObject);
                }
            }
        }
    }

    private void Update()
    {
        // GameFunction comes from CustomBehaviour; only Function.Main does any per-frame work.
        switch ((Function)GameFunction)
        {
            case Function.Main:
                Func_Main();
                break;
        }
    }

    private void Func_Main()
    {
        switch (GameState)
        {
            case 1:
                {
                    // Polls every frame until the camera clip ends, then starts the white fade-out
                    // and moves to the next state so this runs only once.
                    if (m_cameraAnim.isPlaying == false)
                    {
                        OnCompleteMoveCamera();
                        ForwardState();
                    }
                }
                break;
        }
    }

    //アニメーションのイベントスクリプトからの呼び出し
    private void OnRecvValueString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        // Example: "EF_ONE_A|SE_5" shows effect EF_ONE_A and then plays sound 5; IndexOf(...) == 0
        // means the piece starts with that prefix, and pieces matching no prefix are ignored.
        string[] strList = value.Split(new char[] { '|' });
        foreach (string str in strList)
        {
            //エフェクトの表示
            if (str.IndexOf(PTL_OBJ_PREFIX_NAME_EFFECT) == 0) { EventFuncEffect(str); }
            //フェード処理
            else if (str.IndexOf(PTL_OBJ_PREFIX_NAME_FADE) == 0) { EventFuncFade(str); }
            //SE再生
            else if (str.IndexOf(PTL_OBJ_PREFIX_NAME_SE) == 0) { EventFuncPlaySE(str); }
            //モデルBGのアニメーション
            else if (str.IndexOf(PTL_ANIMEVENT_MODEL_BG_ANIM) == 0) { EventFuncModelBGAnim(str); }
        }
    }

	private void OnRecvValueInt(int value)
	{
		
	}

	private void OnRecvValueFloat(float value)
	{
		
	}

    private void OnCompleteMoveCamera()
    {
        RequestFadeOut(Color.white, 0.5f, "OnCompleteFadeOut");
    }

//	===========================================================

    private void EventFuncEffect(string scriptText)
    {
        foreach (GameObject effect in m_effectList)
        {
            // Only the first effect with exactly this name is used; toggling it off and on
            // re-enables it even if it was already active.
            if (effect.name == scriptText)
            {
                effect.SetActive(false);
                effect.SetActive(true);
                break;
            }
        }
    }

    private void EventFuncPlaySE(string scriptText)
    {
        const int PRM_SE_NUM = 1;
        // Example: "SE_5" splits into "SE" and "5", so sound 5 plays; ids outside 0 to Max-1 are
        // skipped, and a non-numeric id makes int.Parse throw.
        string[] strList = scriptText.Split(new char[] { '_' });
        if (strList.Length < 2)
        {
            return;
        }
        SoundManager.SE se = (SoundManager.SE)int.Parse(strList[PRM_SE_NUM]);
        if ((int)se > -1 && (int)se < (int)SoundManager.SE.Max)
        {
            SoundManager.GetInstance().PlaySE(se);
        }
    }

    private void EventFuncModelBGAnim(string scriptText)
    {
        const int PRM_BG_ANIM_NUM = 1;
        const int PRM_CHECK_NUM = 2;
        // The format is MODELBGANIM_n_clip; for example "MODELBGANIM_2_Open" gives animNum 2 and
        // clip "Open". A missing clip part means nothing plays, and clip names containing '_' are
        // cut at the first '_'.
        string[] strList = scriptText.Split(new char[] { '_' });
        int animNum = 0;
        if (strList.Length > PRM_BG_ANIM_NUM)
        {
            animNum = int.Parse(strList[PRM_BG_ANIM_NUM]);
        }
        string aniName = string.Empty;
        if (strList.Length > PRM_CHECK_NUM)
        {
            aniName = strList[PRM_CHECK_NUM];
        }
        string zoomAnimName = m_mapModelName + "_Camera" + CameraAnimType.Zoom.ToString();
        // The camera counts as far only while the zoom clip plays and the camera is not near,
        // which is the reverse zoom from MoveToCastle(false). Events numbered 2 play only then,
        // and all other numbers play only otherwise.
        bool isFarCamera = m_cameraAnim.IsPlaying(zoomAnimName) && isCameraNearCastle == false;
        if (isFarCamera != (animNum == 2))
        {
            return;
        }
        if (aniName.Length > 0)
        {
            PlayModelBGAnimation(aniName);
        }
    }

    //フェードを行う
    private void EventFuncFade(string scriptText)
    {
        const int PRM_FD_NUM = 1;
        const int PRM_FRAME_NUM = 2;
        const int PRM_COLOR_NUM = 3;
        // The format is FADE_dir_frames_color; for example "FADE_OUT_30_WHITE" at a target frame
        // rate of 60 fades out to white over 0.5 s. Any direction other than OUT fades in, and an
        // unknown color stays black.
        string[] strList = scriptText.Split(new char[] { '_' });
        if (strList.Length < 4)
        {
            return;
        }
        string fade = strList[PRM_FD_NUM];
        float frame = float.Parse(strList[PRM_FRAME_NUM]);
        float frameTime = 1f / Application.targetFrameRate;
        float time = frame * frameTime;
        Color color = Color.black;
        switch (strList[PRM_COLOR_NUM])
        {
            case "BLACK":
                color = Color.black;
                break;
            case "WHITE":
                color = Color.white;
                break;
            case "RED":
                color = Color.red;
                break;
            case "GREEN":
                color = Color.green;
                break;
            case "YELLOW":
                color = Color.yellow;
                break;
            case "BLUE":
                color = Color.blue;
                break;
        }
        if (fade == "OUT")
        {
            RequestFadeOut(color, time, "dummy");
        }
        else
        {
            RequestFadeIn(color, time, "dummy");
        }
    }
	
//	===========================================================
	
    private void RequestFadeOut(Color color, float time = 0.5f, string callbackFunc = "OnCompleteFadeOut")
    {
        // The overlay is switched on before the tween; after a fade-in it stays active until
        // OnCompleteFadeIn hides it.
        m_fadeObj.SetActive(true);
        iTween.ColorTo(m_fadeObj, iTween.Hash("color", color, "time", time,
                    "oncomplete", callbackFunc, "oncompletetarget", gameObject));
    }

    private void RequestFadeIn(Color color, float time = 0.5f, string callbackFunc = "OnCompleteFadeIn")
    {
        // A fade-in tweens to the same color with zero alpha, leaving the overlay transparent.
        color.a = 0;
        iTween.ColorTo(m_fadeObj, iTween.Hash("color", color, "time", time,
                    "oncomplete", callbackFunc, "oncompletetarget", gameObject));
    }

    //フェードアウト終了時
    private void OnCompleteFadeOut()
    {
        // The camera loop restarts while the screen is white, and the screen then fades back in.
        RequestFadeIn(Color.white, 0.5f, "OnCompleteFadeIn");
        PlayCameraAnimation(CameraAnimType.Loop, false);
    }
    //フェードイン終了時
    private void OnCompleteFadeIn()
    {
        m_fadeObj.SetActive(false);
    }
    
    private void OnDestroy()
    {
        if (_weatherEffect != null)
        {
            Destroy(_weatherEffect);
            _weatherEffect = null;
        }
    }

//	===========================================================

    private void PlayGateAnimation(string targetKey)
    {
        if (m_gateAnimationList == null)
        {
            return;
        }
        if (m_isDeleted)
        {
            return;
        }
        foreach (Animation ani in m_gateAnimationList)
        {
            ani.Stop();
            foreach (AnimationState t in ani)
            {
                string key = t.name;
                if (key.Contains(targetKey))
                {
                    ani.Play(key);
                    break;
                }
            }
        }
    }

    //カメラのアニメーション
    private void PlayCameraAnimation(CameraAnimType animType, bool isReverse = false)
    {
        if (m_isDeleted)
        {
            return;
        }
        string key = m_mapModelName + "_Camera" + animType.ToString();
        AnimationState anim = m_cameraAnim[key];
        float time = 0f;
        float speed = 1f;
        if (isReverse)
        {
            // Reverse playback starts at the clip's end and runs at speed -1.
            time = anim.length;
            speed = -1f;
        }
        anim.time = time;
        anim.speed = speed;
        m_cameraAnim.Play(key);
        // A Loop clip whose wrap mode is not Loop would end on its own, so Function.Main is
        // started to detect its end; every other case finishes the function.
        if (animType == CameraAnimType.Loop && anim.wrapMode != WrapMode.Loop)
        {
            RequestFunction((int)Function.Main);
        }
        else
        {
            FinishFunction();
        }
    }

	private void PlayModelBGAnimation(string animationName)
	{
		if (m_modelBgAnim == null)
		{
			return;
		}
		// Clip names the background animation does not have are ignored.
		AnimationState anim = m_modelBgAnim[animationName];
		if (anim == null)
		{
			return;
		}
		anim.time = 0f;
		anim.speed = 1f;
		m_modelBgAnim.Play(animationName);
	}
	
//	===========================================================

    public void MoveToCastle(bool toNear)
    {
        // Near plays the zoom forward. Far plays it reversed and then waits in a coroutine to
        // restart the loop. With no camera, only the flag changes.
        isCameraNearCastle = toNear;
        if (m_cameraAnim != null)
        {
            if (isCameraNearCastle)
            {
                PlayCameraAnimation(CameraAnimType.Zoom);
            }
            else
            {
                PlayCameraAnimation(CameraAnimType.Zoom, true);
                StartCoroutine("CheckCompleteCameraMove");
            }
        }
    }
	
    IEnumerator CheckCompleteCameraMove()
    {
        // Checks once per frame until the reverse zoom clip stops.
        while (m_cameraAnim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        PlayCameraAnimation(CameraAnimType.Loop);
    }

    //ゲートの扉アニメーション
    public void OpenDoorAnimation()
    {
        // The fade-out callback is "dummy", so OnCompleteFadeOut does not run and the camera loop
        // does not restart here.
        RequestFadeOut(Color.white, 0.5f, "dummy");
        PlayCameraAnimation(CameraAnimType.Start);
        PlayGateAnimation("Enter");
    }

    public void DestroyResources()
    {
        // The flag is set first so that callbacks still pending skip camera and gate playback.
        m_isDeleted = true;
        FinishFunction();
        if (m_fieldModel != null)
        {
            if (m_fieldModel.renderer != null)
            {
                int c = m_fieldModel.renderer.materials.Length;
                for (int i = 0; i < c; i++)
                {
                    // Textures on the model root's renderer are destroyed along with the model.
                    Destroy(m_fieldModel.renderer.materials[i].mainTexture);
                }
            }
            Destroy(m_fieldModel);
            m_fieldModel = null;
        }
        if (m_texList != null)
        {
            int c = m_texList.Length;
            for (int i = 0; i < c; i++)
            {
                // The texture array handed to InitModel is destroyed here, so this object owns
                // those textures.
                Destroy(m_texList[i]);
                m_texList[i] = null;
            }
            m_texList = null;
        }
    }
}
