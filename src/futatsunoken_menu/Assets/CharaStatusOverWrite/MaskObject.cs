using UnityEngine;

public class MaskObject : MonoBehaviour
{
    public GameObject m_LegendBG;
    public Camera m_Camera;
    public SysFontText m_NameText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetActiveBG(bool flag)
    {
        m_LegendBG.SetActive(flag);
    }

    public void SetScaleBG(Vector3 vec)
    {
        m_LegendBG.transform.localScale = vec;
    }
}
