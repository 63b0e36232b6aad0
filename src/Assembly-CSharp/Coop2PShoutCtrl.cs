/*
 * Spawns shout balloons, either a text balloon or a texture-based one, attaches each to a member's
 * locator, plays a sound effect, and tracks it for depth stacking. Before a new shout is tracked,
 * ChangeDrawPriority closes older shouts of the same member under the same locator. Each shout's
 * close callback removes it from both lists and destroys it.
 */
using System.Collections.Generic;

using UnityEngine;

public class Coop2PShoutCtrl : MonoBehaviour
{
	private List<GameObject> m_objList = new List<GameObject>();

	private List<Coop2PShoutObj> m_shoutObjList = new List<Coop2PShoutObj>();

	private List<ShoutNewObj> m_ShoutNewObjList = new List<ShoutNewObj>();

	public void Add(int no, int index, Transform locator, Vector3 _offset)
	{
		Coop2PShoutObj component = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Coop2P/Coop2PShout"))).GetComponent<Coop2PShoutObj>();
		component.gameObject.transform.parent = base.transform;
		// Depth follows creation order. With two objects already tracked, the new one gets z = -5
		// - 2 * 2.5 = -10, and Initialize keeps this z after reparenting to the locator.
		component.gameObject.transform.localPosition = new Vector3(0f, 0f, -5f - ((float)this.m_objList.Count * 2.5f));
		component.Initialize(no, index, locator, _offset, delegate
		{
			this.m_shoutObjList.Remove(component);
			this.m_objList.Remove(component.gameObject);
			Object.Destroy(component.gameObject);
		});
		this.ChangeDrawPriority(no, locator);
		// The listed index values play the cat voice effect; any other index plays the generic
		// emote effect.
		switch (index)
		{
		case 10:
		case 68:
		case 79:
		case 35:
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CatVoice1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		default:
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidEmo, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		}
		this.m_objList.Add(component.gameObject);
		this.m_shoutObjList.Add(component);
	}

	public void AddShoutNewObj(int memberNo, int shoutID, Transform locator, Vector3 _offset, float scaleMulti)
	{
		Texture2D shoutTextureByID = EL_Singleton<GameManager>.I.GetShoutTextureByID(shoutID);
		// A shout ID with no texture creates nothing and plays no sound.
		if (shoutTextureByID == null)
		{
			return;
		}
		ShoutNewObj shoutNewObj = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/ShoutNew/ShoutNewObjCommon"))).GetComponent<ShoutNewObj>();
		shoutNewObj.gameObject.transform.parent = locator;
		shoutNewObj.gameObject.transform.localPosition = new Vector3(0f, 0f, -5f - ((float)this.m_objList.Count * 2.5f));
		shoutNewObj.Setup(memberNo, shoutTextureByID, locator, _offset, scaleMulti, delegate
		{
			this.m_ShoutNewObjList.Remove(shoutNewObj);
			this.m_objList.Remove(shoutNewObj.gameObject);
			Object.Destroy(shoutNewObj.gameObject);
		});
		this.ChangeDrawPriority(memberNo, locator);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidEmo, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		this.m_objList.Add(shoutNewObj.gameObject);
		this.m_ShoutNewObjList.Add(shoutNewObj);
	}

	/// <summary>
	/// Runs before the new shout is added to m_objList, so it never closes the new shout. Shouts
	/// still playing their close animation stay in the list, and keep their depth slot, until their
	/// callback removes them.
	/// </summary>
	private void ChangeDrawPriority(int no, Transform parent)
	{
		int num = 0;
		using (List<GameObject>.Enumerator enumerator = this.m_objList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				Coop2PShoutObj component = current.GetComponent<Coop2PShoutObj>();
				if (!(component == null) && no == component.GetNo() && !(component.transform.parent != parent))
				{
					component.Close();
				}
				ShoutNewObj component2 = current.GetComponent<ShoutNewObj>();
				if (!(component2 == null) && no == component2.GetMemberNo() && !(component2.transform.parent != parent))
				{
					component2.Close();
				}
				// Re-packs depths by list order (-5, -7.5, -10 and so on), so gaps left by removed
				// shouts close up. The next shout's Count-based z then lands right after the last
				// one.
				current.transform.localPosition = new Vector3(current.gameObject.transform.localPosition.x, current.gameObject.transform.localPosition.y, -5f - ((float)num * 2.5f));
				num++;
			}
		}
	}
}
