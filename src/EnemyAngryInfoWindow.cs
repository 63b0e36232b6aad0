/*
 * Shows floating text that follows a world target. Initialize plays the named animation, sets the
 * text, and destroys the window 0.2 s after the clip ends, or 1.7 s after start when there is no
 * Animation. Update projects the target through the main camera into the GUI camera's world space
 * every frame.
 */
using UnityEngine;

public class EnemyAngryInfoWindow : CustomBehaviour
{
	private Transform m_targetTrans;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void Initialize(Transform targetTrans, string text, string animationName)
	{
		m_targetTrans = targetTrans;

		float animationLength = 1.5f;
		Animation animComp = GetComponent<Animation>();

		if (animComp != null) {
			animComp.Play (animationName);
			animationLength = animComp [animationName].length;
		}

		SysFontText fontText = GetComponentInChildren<SysFontText>();
		fontText.Text = text;

		Destroy( gameObject, animationLength + 0.2f );
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_targetTrans != null ){
			var EX2DCamera = EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera;
			var WorldToScreenPos = Camera.main.WorldToScreenPoint( m_targetTrans.position );
			var screenPos = EX2DCamera.ScreenToWorldPoint( WorldToScreenPos );
			// Overrides the projected depth with a fixed z.
			screenPos.z = 441;
			var trans = transform;
			trans.localPosition = Vector3.zero;
			trans.position = screenPos;
		}
	}
}
