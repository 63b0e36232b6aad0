using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ディフェンスのミニマップ（フィールドの敵の位置を縮小して表示する）
/// </summary>
public class DefenceMiniMap : MonoBehaviour {
	// ミニマップに表示するオブジェクト
	public class MapObject
	{
		public int			uniqueID;
		public GameObject	obj;
	}

	[SerializeField] private GameObject m_mapRoot;			// マーカーを置くルート
	[SerializeField] private float		m_mapSize = 320.0f;	// マップの表示の大きさ

	/// <summary>
	/// ミニマップを開く
	/// </summary>
	/// <param name="mapObjList">表示するオブジェクト</param>
	/// <param name="mapRect">フィールドの範囲（x,y が中心の x,z）</param>
	public void Open( List< MapObject > mapObjList, Rect mapRect )
	{
		foreach( var item in mapObjList ){
			if( item.obj == null ){
				continue;
			}

			// フィールドの位置をマップの位置に
			Vector3 pos = item.obj.transform.position;
			float x = ( pos.x - mapRect.x ) / mapRect.width * m_mapSize;
			float y = ( pos.z - mapRect.y ) / mapRect.height * m_mapSize;

			GameObject marker = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMiniMapMarker"));
			marker.name = "Marker" + item.uniqueID;
			marker.transform.parent = m_mapRoot.transform;
			marker.transform.localPosition = new Vector3( x, y, -1.0f );
			marker.transform.localScale = Vector3.one;
		}
	}

	private void OnCloseButton()
	{
		Destroy( gameObject );
	}
}
