/*
 * Spawns and tracks shout balloons for party members and the boss. Add creates a text-style
 * RaidShoutObj and AddShoutNewObj a texture-style ShoutNewObj. Each is parented here and given a
 * close callback that removes it from the lists and destroys it. Each then triggers
 * ChangeDrawPriority, which closes older shouts from the same member and restacks all shouts in
 * depth. m_objList holds every live shout in creation order, while the two typed lists each hold
 * one kind.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidShoutCtrl : MonoBehaviour {
	private List<GameObject> m_objList = new List<GameObject>();
	private List<RaidShoutObj> m_shoutObjList = new List<RaidShoutObj>();
	private List<ShoutNewObj> m_ShoutNewObjList = new List<ShoutNewObj>();

	public void Add( int no, int index, Vector3 _basePos, Vector3 _offset )
	{
		RaidShoutObj obj = ((GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/RaidShout" ) ) ).GetComponent<RaidShoutObj>();
		obj.gameObject.transform.parent = this.transform;
		// Sets a starting depth. The new object is not in m_objList yet, so ChangeDrawPriority
		// does not restack it this time.
		obj.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -330.0f-m_shoutObjList.Count*1.0f);
		// The callback keeps the lists in step with the scene once the balloon finishes closing.
		obj.Initialize(no, index, _basePos, _offset, () => {
			m_shoutObjList.Remove(obj);
			m_objList.Remove(obj.gameObject);
			Destroy( obj.gameObject );
		});
		// Runs before the new object is added, so only earlier shouts of the same member are
		// closed.
		ChangeDrawPriority( no );
		// These four shout types play CatVoice1; every other type plays RaidEmo.
		switch ( index ) {
		case 10:
		case 69:
		case 80:
		case 23:
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CatVoice1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		default:
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidEmo, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		}
		m_objList.Add( obj.gameObject );
		m_shoutObjList.Add( obj );
	}
	public void AddShoutNewObj( int memberNo, int shoutType, int shoutID, Vector3 _basePos, Vector3 _offset, ShoutNewObj.Anchor anchor = ShoutNewObj.Anchor.CENTER)
	{
		Texture2D texture = null;
		switch (shoutType) {
		case ShoutChoice.SHOUT_TYPE.CHARA_SHOUT:
		case ShoutChoice.SHOUT_TYPE.EVENT_CHARA_SHOUT:
			texture = EL_Singleton<GameManager>.I.GetEventShoutTextureByID (shoutID);
			break;
		case ShoutChoice.SHOUT_TYPE.COMMON_SHOUT:
		default:
			texture = EL_Singleton<GameManager>.I.GetShoutTextureByID (shoutID);
			break;
		}
		// With no cached texture for this ID, the shout is skipped: no object is made and no sound
		// is played.
		if (texture == null) {
			//キャッシュにテクスチャが残っているとは思わないので、とりあえず
			return;
		}
		
		ShoutNewObj shoutNewObj = null;
		float baseScale = 1.0f;
		switch (shoutType) {
		case ShoutChoice.SHOUT_TYPE.CHARA_SHOUT:
		case ShoutChoice.SHOUT_TYPE.EVENT_CHARA_SHOUT:
			shoutNewObj = ((GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Battle/RaidBattle/ShoutNew/ShoutNewObj"))).GetComponent<ShoutNewObj> ();
			break;
		case ShoutChoice.SHOUT_TYPE.COMMON_SHOUT:
		default:
			shoutNewObj = ((GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Battle/RaidBattle/ShoutNew/ShoutNewObjCommon"))).GetComponent<ShoutNewObj> ();
			// Common shouts use their own prefab and are drawn at 0.8 scale.
			baseScale = 0.8f;
			break;
		}
		shoutNewObj.gameObject.transform.parent = this.transform;
		shoutNewObj.gameObject.transform.localPosition = new Vector3 (0.0f, 0.0f, -330.0f - m_ShoutNewObjList.Count * 1.0f);
		shoutNewObj.Setup(memberNo, shoutID, texture, _basePos, _offset, baseScale, anchor, () => {
			m_ShoutNewObjList.Remove (shoutNewObj);
			m_objList.Remove (shoutNewObj.gameObject);
			Destroy (shoutNewObj.gameObject);
		});
		ChangeDrawPriority (memberNo);
		EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.RaidEmo, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		m_objList.Add (shoutNewObj.gameObject);
		m_ShoutNewObjList.Add (shoutNewObj);
	}

	public void DestroyStampObjectsByShoutIds(List<int> shoutIdList)
	{
		// Walks backwards so RemoveAt does not skip the element that moves into the freed index.
		for (int i = m_objList.Count - 1; i >= 0; --i ) {
			GameObject o = m_objList [i];
			ShoutNewObj shoutObj = o.GetComponent<ShoutNewObj> ();
			if (shoutObj != null && shoutIdList.Contains(shoutObj.GetShoutId())) {
				m_ShoutNewObjList.Remove (shoutObj);
				m_objList.RemoveAt (i);
				Destroy (o);
			}
		}
	}
	
	/// <summary>
	/// 描画優先度を変更する
	/// </summary>
	/// <param name="no">変更したい一番上に表示されるメンバーのメンバー番号（0 〜 4 = 味方のメンバー、5 = ボス）</param>
	private void ChangeDrawPriority( int no )
	{
		// Sets depths in list order, 2.5 units apart: the first shout gets z -330 and the third
		// gets -335.
		int count = 0;
		foreach ( GameObject o in m_objList ) {
			RaidShoutObj shout = o.GetComponent<RaidShoutObj>();
			if ( shout != null ) {
				// A closing shout stays in the list until its animation ends, so it is restacked
				// and matched here as well.
				if ( no == shout.GetNo() ) {
					shout.Close();
				}
			}

			ShoutNewObj shoutNewObj = o.GetComponent<ShoutNewObj> ();
			if( shoutNewObj != null ) {
				if ( no == shoutNewObj.GetMemberNo() ) {
					shoutNewObj.Close();
				}
			}

			o.transform.localPosition = new Vector3(o.gameObject.transform.localPosition.x, o.gameObject.transform.localPosition.y, -330.0f-count*2.5f);
			count++;
		}
	}
}
