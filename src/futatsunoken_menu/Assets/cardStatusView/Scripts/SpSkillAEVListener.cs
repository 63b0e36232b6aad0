/*
 * Passes special-skill animation events to the SpecialSkill_Base given to Attach, which also
 * gathers the object's AudioSources, inactive ones included; events that arrive before Attach are
 * ignored.
 */
using UnityEngine;

public class SpSkillAEVListener : AEVListenerBase
{

    private SpecialSkill_Base target;

    public void Attach(SpecialSkill_Base skill, GameObject obj)
    {
        target = skill;
        m_Audios = obj.GetComponentsInChildren<AudioSource>(true);
    }

    #region override

    protected override void EventSpAction(string str)
    {
        if (target == null)
            return;

        target.EventFuncSpAction(str);
    }

    #endregion
}
