/*
 * Shows a rarity popup for one gacha result under a root object; destroyRankUI uses the component
 * stored by bootRankUI, so it must only be called after a boot call.
 */
using UnityEngine;

public class GachaRankCall : MonoBehaviour {
	[SerializeField] private GameObject m_rootObj;

	private GachaEventRankUI m_rankUI;
	
	public void bootRankUI( int idx ){
		GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[idx];
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaEventRankUI"));
		obj.transform.parent = m_rootObj.transform;
		// Negating the root's own local offset cancels it, so the popup is aimed at the origin of
		// the root's parent.
		obj.transform.localPosition = - m_rootObj.transform.localPosition;
		obj.transform.localScale = Vector3.one;

		
		m_rankUI = obj.GetComponent<GachaEventRankUI>(); 
		m_rankUI.OpenRarity( (Consts.RARITY)data.cardData.rarity );
	}
	
	public void destroyRankUI( ){
		m_rankUI.CloseRarity(  );
		m_rankUI = null;
	}
}
