using UnityEngine;

public class GachaResultTestHit : MonoBehaviour {
	System.Action<Vector3> m_hitDelegate;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void setHitDelegate(System.Action<Vector3> _delegate)
	{
		m_hitDelegate = _delegate;
	}

	private void OnPressed( Vector3 pos ) 
	{
		m_hitDelegate(GameManager.GetInstance().UICamera.WorldToScreenPoint(pos));
	}

}
