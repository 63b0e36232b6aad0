/*
 * Builds a ring of ten card objects around this object and casts rays from screen points into the
 * 3D scene. initialize creates the cards, and checkHit tests a screen position against colliders.
 */
using UnityEngine;
using System.Collections.Generic;
public class GachaResultTest : MonoBehaviour {

	private List<GameObject> m_cardList = new List<GameObject> ();

	[SerializeField] private GameObject m_cardObject;
	[SerializeField] private Camera m_camera3D;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void initialize()
	{
		for (int i = 0; i < 10; ++i) {
			// Cards sit 36 degrees apart on a circle of radius 2 at height 1. For example, i = 1
			// gives x ≈ 1.18 and z ≈ 1.62.
			float rad = Mathf.Deg2Rad * (i * 36);
			GameObject card = (GameObject)Instantiate (m_cardObject);
			card.transform.parent = gameObject.transform;
			card.transform.localPosition = new Vector3(Mathf.Sin (rad) * 2.0f, 1.0f, Mathf.Cos (rad) * 2.0f);
			card.transform.localScale = Vector3.one;
			card.transform.localRotation = Quaternion.AngleAxis(i * 36 - 180,new Vector3(0,1,0));
			card.name = "board" + i;
			m_cardList.Add(card);
		}

	}

	public void checkHit(Vector2 pos)
	{
		LayerMask layer;
		layer = new LayerMask();
		// A value of -1 sets every bit, so the raycast considers all layers.
		layer = -1;

		RaycastHit hit;
		Ray ray = m_camera3D.ScreenPointToRay(new Vector3(pos.x, pos.y,0.0f));

		if (Physics.Raycast(ray, out hit, 1000, layer))
		{
			GameObject obj = hit.collider.gameObject;
		}
	}
}
