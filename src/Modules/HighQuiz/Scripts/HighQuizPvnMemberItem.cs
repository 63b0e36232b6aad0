/*
 * Builds one member card for a quiz battle by cloning prefab pieces held by EventPvnBattleManager
 * under four locator transforms. Setup fetches the quest, common and character objects, then
 * copies a background, a message bubble, a school name sprite and a standing character. Any piece
 * whose source object or child is missing is skipped.
 */
using UnityEngine;

public class HighQuizPvnMemberItem : MonoBehaviour
{
	[SerializeField]
	private Transform m_bgLocator = null;

	[SerializeField]
	private Transform m_charaLocator = null;

	[SerializeField]
	private Transform m_nameLocator = null;

	[SerializeField]
	private Transform m_messageLocator = null;

	public void Setup(EventPortalMatchUserData userData)
	{
        GameObject commonObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetCommonObj();
        GameObject questObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetQuestObj();
        GameObject charaObj = EL_Singleton<EventPvnBattleManager>.GetInstance().GetCharaSet(userData.assetName);

		if(questObj != null)
		{
			Transform objBg_Player = questObj.transform.FindChild( "BG_Player" );
			// A negative userId picks the NPC background instead; if "BG_Npc" is absent, no
			// background is added even when "BG_Player" exists.
			if( userData.userId < 0 )
			{
				objBg_Player = questObj.transform.FindChild( "BG_Npc" );
			}

			if( objBg_Player != null )
			{
				GameObject goBg_Player  = (GameObject)Instantiate(objBg_Player.gameObject);
				// Assigning parent keeps the world position, so the local position and scale are
				// reset to place the clone exactly on its locator.
				goBg_Player.transform.parent = m_bgLocator;
				goBg_Player.transform.localPosition = Vector3.zero;
				goBg_Player.transform.localScale = Vector3.one;
			}

            Transform objNpcMessage = questObj.transform.FindChild("MemberMessage");
			if( objNpcMessage != null )
			{
				GameObject goNpcMessage = (GameObject)Instantiate(objNpcMessage.gameObject);
				goNpcMessage.transform.parent = m_messageLocator;
				goNpcMessage.transform.localPosition = Vector3.zero;
				goNpcMessage.transform.localScale = Vector3.one;
				// The message clone needs a SysFontText among its children, which shows the user's
				// comment.
				SysFontText sft = goNpcMessage.GetComponentInChildren<SysFontText>();
				sft.Text = userData.comment;
			}
		}

		if(commonObj != null)
		{
			// cmId is padded to two digits, so 7 looks up "name07" and 12 looks up "name12".
			Transform objSchoolName = commonObj.transform.FindChild("SchoolName_Rnadscape/name" + userData.cmId.ToString("D2"));
            if( objSchoolName != null )
            {
				GameObject goSchoolName = (GameObject)Instantiate(objSchoolName.gameObject);
				goSchoolName.transform.parent = m_nameLocator;
				goSchoolName.transform.localPosition = Vector3.zero;
				goSchoolName.transform.localScale = Vector3.one;
				goSchoolName.layer = LayerMask.NameToLayer("CustomUI");

				exSprite sprite = goSchoolName.GetComponent<exSprite>();
				// The name is anchored mid-left so it extends rightward from the locator, and
				// Commit applies the anchor change.
				sprite.anchor = exPlane.Anchor.MidLeft;
				sprite.Commit();
            }
        }

		if(charaObj != null)
		{
			// The character's "Stand" child comes from the set chosen by userData.assetName.
			Transform objCharaStand = charaObj.transform.FindChild("Stand");
			if( objCharaStand != null )
			{
				GameObject goCharaStand  = (GameObject)Instantiate(objCharaStand.gameObject);
				goCharaStand.transform.parent = m_charaLocator;
				goCharaStand.transform.localPosition = Vector3.zero;
				goCharaStand.transform.localScale = Vector3.one;
				goCharaStand.layer = LayerMask.NameToLayer("CustomUI");
			}
		}


	}
}
