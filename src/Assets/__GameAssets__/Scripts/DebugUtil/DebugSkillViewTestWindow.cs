/*
 * Debug window (id 9) listing placeholder skills, one for each index 0 to 127 cast to
 * SkillData.Type, shown either all together or filtered to the design types. Start parents an
 * object with a 1000 by 1000 box collider one unit in front of the battle and UI cameras; the UI
 * one also gets an EX2D_Button on the Dialog layer. OnDestroy removes both objects. Pressing a
 * listed skill passes it to SetupLeaderSkill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugSkillViewTestWindow : DebugMenuBase
{
    /// <summary>
    /// The id, type and name of each entry all come from the same index. The name is the enum
    /// member name, or the bare number when SkillData.Type has no member with that value.
    /// </summary>
    public DebugSkillViewTestWindow()
    {
        id = 9;
        window_title = "Skill View Test";
        windowRect = new Rect(20, 20, 300, 480);

        for (int skillId = 0; skillId < 128; ++skillId)
        {
            m_skillList.Add(new SkillData
            {
                id = skillId,
                type = skillId,
                timing = (XorInt)1,
                astVerId = 1,
                fire = 1,
                name = ((SkillData.Type)skillId).ToString(),
                text = string.Empty,
                paramType = 1,
                param = 1,
                param2 = 1,
                param3 = 1,
                param4 = 1,
            });
        }
    }

    /// <summary>
    /// Each blocker object is made only when GameManager is valid and that camera exists. The shown
    /// list starts as a copy of the full list.
    /// </summary>
    void Start()
    {
        if (GameManager.IsValid())
        {
            var btlCam = GameManager.GetInstance().BattleCamera;
            if (btlCam != null)
            {
                m_inputBlockBtlCam = CreateInputBlockForCamera(btlCam.gameObject);
            }
            var uiCam = GameManager.GetInstance().UICamera;
            if (uiCam != null)
            {
                m_inputBlockUiCam = CreateInputBlockForCamera(uiCam.gameObject);
                if (m_inputBlockUiCam != null)
                {
                    var btn = m_inputBlockUiCam.AddComponent<EX2D_Button>();
                    btn.CallBackClass = null;
                    btn.Pressed = string.Empty;
                    btn.Released = string.Empty;
                    btn.Removed = string.Empty;
                    btn.Moved = string.Empty;
                    btn.MethodToInvoke = string.Empty;
                    btn.gameObject.layer = LayerMask.NameToLayer("Dialog");
                }
            }
        }

        m_dispList = new List<SkillData>(m_skillList);
    }

    /// <summary>
    /// The blockers are children of the cameras, not of this object, so they must be destroyed here
    /// or they would outlive the window.
    /// </summary>
    void OnDestroy()
    {
        if (m_inputBlockBtlCam != null)
        {
            GameObject.Destroy(m_inputBlockBtlCam);
            m_inputBlockBtlCam = null;
        }
        if (m_inputBlockUiCam != null)
        {
            GameObject.Destroy(m_inputBlockUiCam);
            m_inputBlockUiCam = null;
        }
    }

    /// <summary>
    /// Does not call the base method: Exit buttons in the header and footer take the place of
    /// Close, and dragging is done here.
    /// </summary>
    protected override void WindowFunction(int windowID)
    {
        OnGUI_Header();

        OnGUI_SkillList();

        OnGUI_Footer();

        GUI.DragWindow();
    }

    protected virtual void OnGUI_Header()
    {
        // Destroying the component triggers OnDestroy, which removes the camera blockers.
        if (GUILayout.Button("Exit"))
        {
            GameObject.Destroy(this);
        }

        GUILayout.BeginHorizontal();
        {
            // Both filters assign a new list to m_dispList, so m_skillList is never changed by
            // filtering.
            if (GUILayout.Button("ALL"))
            {
                m_dispList = new List<SkillData>(m_skillList);
            }
            if (GUILayout.Button("Design"))
            {
                // Keeps only the skills whose type appears in DESIGN_TYPES.
                m_dispList = new List<SkillData>(m_skillList.Where(skill => DESIGN_TYPES.Contains((SkillData.Type)skill.type)));
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            m_isTargetAll = GUILayout.Toggle(m_isTargetAll, "target all");
            m_isOnlyOverride = GUILayout.Toggle(m_isOnlyOverride, "override only");
        }
        GUILayout.EndHorizontal();
    }

    protected virtual void OnGUI_SkillList()
    {
        m_scrollPos = GUILayout.BeginScrollView(m_scrollPos);

        string btnLabel = string.Empty;
        foreach (var skill in m_dispList)
        {
            btnLabel = string.Format("{0} : {1}", skill.id, skill.name);

            // Each button is 20 px narrower than the window and a tenth of its height: 280 by 48
            // for the default 300 by 480 rect.
            if (GUILayout.Button(btnLabel, GUILayout.Width(windowRect.width - 20), GUILayout.Height(windowRect.height * 0.1f)))
            {
                this.SetupLeaderSkill(skill);
            }
        }

        GUILayout.EndScrollView();
    }

    protected virtual void OnGUI_Footer()
    {
        if (GUILayout.Button("Exit"))
        {
            GameObject.Destroy(this);
        }
    }

    private void SetupLeaderSkill(SkillData skill)
    {
    }

    /// <summary>
    /// Returns null for a null camera. Otherwise it returns a new child object at local z 1, with
    /// no local rotation and unit scale, carrying a 1000 by 1000 by 1 collider.
    /// </summary>
    private GameObject CreateInputBlockForCamera(GameObject cameraObj)
    {
        if (cameraObj == null)
        {
            return null;
        }

        var obj = new GameObject();

        var boxCollider = obj.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(1000, 1000, 1);

        var trans = obj.transform;
        trans.parent = cameraObj.transform;
        trans.localPosition = new Vector3(0, 0, 1);
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;

        return obj;
    }

    private Vector2 m_scrollPos = Vector2.zero;
    private List<SkillData> m_skillList = new List<SkillData>();
    /// <summary>
    /// The skill types the Design filter keeps.
    /// </summary>
    private readonly List<SkillData.Type> DESIGN_TYPES = new List<SkillData.Type>() {
		SkillData.Type.Attack,
        SkillData.Type.Slowly,
        SkillData.Type.ShufflePanel,
        SkillData.Type.DeathWarrant,
	};
    private List<SkillData> m_dispList = new List<SkillData>();

    private bool m_isDownloadingSkill = false;
    private bool m_isTargetAll = false;
    private bool m_isOnlyOverride = false;

    /// <summary>
    /// Created in Start and left null when their camera is missing. OnDestroy destroys and clears
    /// them.
    /// </summary>
    private GameObject m_inputBlockBtlCam = null;
    private GameObject m_inputBlockUiCam = null;
}
