/*
 * Shows only the icon under the child object named "Eve" whose name matches the current quest
 * step's eve id, and hides the others. It does nothing if the game manager or quest step data is
 * missing.
 */
using UnityEngine;

public class ButtonStartingEve : ButtonStartingBase
{
	protected static readonly string BUNDLE_ICON_NAME_EVE = "Eve";

    /// <summary>
    /// 현재 퀘스트에 해당하는 EVE이미지 아이콘을 활성화하는 함수.
    /// </summary>
    protected override void SelectActiveEveIcon()
    {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if(gameManager == null)
        {
            return;
        }

        QuestStepData questStepData = gameManager.GetCurrentQuestStepData();
        if(questStepData == null)
        {
            return;
        }

        // 현재 스테이지 진입하려는 EVE ID 가져옴.
        int eveId = questStepData.eventInfo.eveId;
        GameObject IconObject = gameObject.FindChildWithAll(BUNDLE_ICON_NAME_EVE);
        // Passing true also collects inactive children, so an icon hidden earlier can be shown
        // again.
        Transform[] child_tr_list = IconObject.GetComponentsInChildren<Transform>(true);

        foreach(Transform tr in child_tr_list)
        {
            // GetComponentsInChildren includes the container's own transform. Deactivating it
            // would hide every icon.
            if(tr.name == IconObject.name)
            {
                continue;
            }

            // For example, an eveId of 3 activates only the object named "3".
            bool state = tr.gameObject.name == eveId.ToString();
            tr.gameObject.SetActive(state);
        }
    }
}
