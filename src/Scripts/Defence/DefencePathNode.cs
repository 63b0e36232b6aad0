using UnityEngine;

public class DefencePathNode : MonoBehaviour {

	public enum Type
	{
		NORMAL	= 0,
		SPEED,
		WAIT,

		MAX
	};

	[SerializeField]
	private Type	m_type;
	[SerializeField]
	private float	m_param;	// 駆動系

	//
	//	ノードの駆動タイプの取得
	public Type	GetNodeType()	{ return m_type; }
	public float getParam()	{ return m_param; }
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
